/*
 * Tests Util helpers that read files from the working folder or read and write HKEY_LOCAL_MACHINE.
 * The working folder is restored in a finally block, and registry values are restored through
 * RegistryKeyScope.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace RalvaTia.Tests
{
    public class UtilTests
    {
        private const string Uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        [Fact]
        public void ChangelogIsReadFromTheWorkingFolder()
        {
            // The working folder is process-wide, so it is saved here and restored in finally even
            // when an assertion fails.
            string previousFolder = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                string top, full;
                Util.ChangelogTopGet(out top);
                Util.ChangelogFullGet(out full);

                Assert.Contains("tuning menu settings are saved", top);
                Assert.Contains("Manual update mode", full);

                // The temp folder is expected to hold no changelog, so the read returns the error
                // text.
                Directory.SetCurrentDirectory(Path.GetTempPath());
                Util.ChangelogTopGet(out top);

                Assert.Equal("A problem has been encountered while reading changelog." + Environment.NewLine, top);
            }
            finally
            {
                Directory.SetCurrentDirectory(previousFolder);
            }
        }

        [Fact]
        public void DriverVersionJoinsTheSecondAndThirdPartsLessTen()
        {
            using (new RegistryKeyScope(Uninstall))
            {
                // A DisplayVersion of 1.2.3 is expected to give 13: 2 and 3 joined as 23, less 10.
                using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(Uninstall + "\\RalvaTiaTestDriver"))
                {
                    entry.SetValue("DisplayName", "JALNERIO driver package");
                    entry.SetValue("DisplayVersion", "1.2.3");
                }

                Assert.Equal("13", Util.DriverVersionGet());

                // RegistryKeyScope restores only the values of an existing key, so the entry is
                // deleted here; with no such entry the result is expected to be "-10".
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "\\RalvaTiaTestDriver");

                Assert.Equal("-10", Util.DriverVersionGet());
            }
        }

        [Fact]
        public void RegistryAccessIgnoresEmptyNamesAndMissingKeys()
        {
            using (RegistryKeyScope settings = new RegistryKeyScope(RegistryKeyScope.Settings))
            {
                // Sets the key's default value, named by the empty string, so the test can check
                // it is neither read nor overwritten.
                settings.Set("", "default", RegistryValueKind.String);

                Assert.Null(Util.RegistryValueGet(RegistryKeyScope.Settings, ""));
                Util.RegistryValueSet(RegistryKeyScope.Settings, "", 5);
                Assert.Equal("default", settings[""]);

                // A missing subkey reads as null, and setting a value there is expected not to
                // create the key.
                Assert.Null(Util.RegistryValueGet(RegistryKeyScope.Settings + "\\Missing", "DelayDisabled"));
                Util.RegistryValueSet(RegistryKeyScope.Settings + "\\Missing", "DelayDisabled", 1);
                Assert.Null(Registry.LocalMachine.OpenSubKey(RegistryKeyScope.Settings + "\\Missing"));
            }
        }
    }
}
