using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace RalvaTia.Tests
{
    public class FirmwareManagerTests
    {
        private readonly FirmwareManager m_Manager = new FirmwareManager();

        [Fact]
        public void UpdaterStartsFromTheWorkingFolderAndIsWaitedFor()
        {
            string previousFolder = Directory.GetCurrentDirectory();
            string folder = Path.Combine(Path.GetTempPath(), "RalvaTiaUpdater" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The updater records its arguments, then runs as a program of its own name for 3 s.
            File.Copy("/bin/sleep", Path.Combine(folder, "FirmwareUpdaterEufe"));
            File.WriteAllText(Path.Combine(folder, "FirmwareUpdaterEufe.exe"), "#!/bin/sh\necho \"$@\" > arguments.txt\nexec ./FirmwareUpdaterEufe 3\n");
            Process.Start("chmod", "+x " + Path.Combine(folder, "FirmwareUpdaterEufe.exe")).WaitForExit();
            try
            {
                Directory.SetCurrentDirectory(folder);

                Assert.True(m_Manager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.USB_SW, true));

                string name = null;
                for (int i = 0; i < 50 && name == null; i++)
                {
                    Thread.Sleep(100);
                    name = Process.GetProcesses().Select(p => p.ProcessName).FirstOrDefault(n => n.EndsWith("FirmwareUpdaterEufe"));
                }
                Assert.True(m_Manager.IsUpdaterRunning(name));
                Assert.True(m_Manager.UpdaterWait(name, 5));
                Assert.False(m_Manager.IsUpdaterRunning(name));
                Assert.Equal("9 1", File.ReadAllText("arguments.txt").Trim());
                Assert.False(m_Manager.UpdaterWait("NoSuchUpdater", 1));

                File.Delete("FirmwareUpdaterEufe.exe");

                Assert.False(m_Manager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.WB, false));
            }
            finally
            {
                Directory.SetCurrentDirectory(previousFolder);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UpdateDowngradeAndCloseSettingsLandInTheRegistry()
        {
            using (RegistryKeyScope settings = new RegistryKeyScope(RegistryKeyScope.Settings))
            {
                m_Manager.ManualFirmwareUpdateFlagSet(true);
                m_Manager.FirmwareDowngradeLevelSet(2);
                m_Manager.UsbAdapterModeSet(6805);
                m_Manager.BentleyVideoFilePathSet(@"C:\Video\video.zip");

                Assert.Equal(1, settings["ManualFirmwareUpdate"]);
                Assert.Equal(2, settings["DowngradeLevel"]);
                Assert.Equal(6805, settings["UsbAdapterMode"]);
                Assert.Equal(@"C:\Video\video.zip", settings["VideoFile"]);
            }
        }

        [Fact]
        public void DelayAndStartupFlagsAreTrueOnlyForDwordOne()
        {
            using (RegistryKeyScope settings = new RegistryKeyScope(RegistryKeyScope.Settings))
            {
                Assert.False(m_Manager.IsMessageBoxDelayDisabled());
                settings.Set("DelayDisabled", 2);
                Assert.False(m_Manager.IsMessageBoxDelayDisabled());
                settings.Set("DelayDisabled", 1);
                Assert.True(m_Manager.IsMessageBoxDelayDisabled());

                Assert.False(m_Manager.IsManualUpdateEnableOnStartup());
                settings.Set("IsManualUpdateEnableOnStartup", 1);
                Assert.True(m_Manager.IsManualUpdateEnableOnStartup());
                m_Manager.ManualUpdateDisableOnStartup();
                Assert.False(m_Manager.IsManualUpdateEnableOnStartup());
            }
        }

        [Fact]
        public void SecondInstanceCheckFindsTheFirst()
        {
            Assert.False(m_Manager.IsCurrentInstanceRunning());
            Assert.True(m_Manager.IsCurrentInstanceRunning());
        }
    }
}
