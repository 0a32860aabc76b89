/*
 * Static helpers for this desktop tool. They check for a companion app at a relative path and read
 * installed versions from the uninstall registry keys. They also find or bring forward processes,
 * read and write HKLM values, read changelog XML, name mode bytes and create a local data folder.
 * Firmware versions come from starting an external updater with a numeric argument, waiting up to
 * two seconds, then parsing a dotted string it leaves under a fixed HKLM key.
 * IsJalnerioAppInstalled picks both the label from DriverNameGet and the branch DriverVersionGet
 * takes, so those two always agree. No state is kept between calls, and most methods catch
 * exceptions, log them through UtilLogger and return a fallback value.
 */
using System;
using System.IO;
using WelmeniaJalnerioSdkDll;
using Microsoft.Win32;
using System.Windows;
using System.Web.Helpers;
using System.Xml;
using System.Windows.Markup;
using System.Resources;
using System.Reflection;
using System.Windows.Resources;

namespace RalvaTia
{
    public static class Util
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's current working directory,
        /// not the executable's folder. Starting the program from another directory changes the
        /// answer. File.Exists gives false for a missing file and for any error.
        /// </summary>
        public static bool IsJalnerioAppInstalled()
        {
            bool bReturn = false;

            if (File.Exists(@"..\..\JalnerioUI\UI\Jalnerio.exe"))
            {
                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>
        /// Only the label differs between the two cases; the number itself comes from
        /// DriverVersionGet, which uses the same install check.
        /// </summary>
        public static string DriverNameGet()
        {
            string driverName = "PC Driver Version: ";

            if(Util.IsJalnerioAppInstalled() == true)
            {
                driverName = "JalnerioApp Version: ";
            }

            return driverName;
        }

        /// <summary>
        /// With the app installed, returns the DisplayVersion of the first uninstall entry named
        /// either app name, lowercased. Otherwise, returns a number built from the driver package's
        /// DisplayVersion. "unknown" is returned when nothing matches in the first branch or when
        /// any exception is caught.
        /// </summary>
        public static string DriverVersionGet()
        {
            UtilLogger.Log("Util::DriverVersionGet >> ", true);

            string driverVersion = "unknown";

            try
            {
                if(Util.IsJalnerioAppInstalled() == true)
                {
                    using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        // The WOW6432Node path is read through the explicit 64-bit view, so it
                        // hits the 32-bit uninstall list whatever the bitness of this process. A
                        // missing key leaves the result "unknown".
                        using (RegistryKey subKey = localMachine64.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
                        {
                            if (subKey != null)
                            {
                                foreach (string keyName in subKey.GetSubKeyNames())
                                {
                                    using (RegistryKey key = subKey.OpenSubKey(keyName))
                                    {
                                        // GetValue yields null for entries without a DisplayName,
                                        // so those entries are skipped rather than converted.
                                        if (key.GetValue("DisplayName") != null)
                                        {
                                            string installedProgramName = Convert.ToString(key.GetValue("DisplayName")).ToLower();
                                            // Both sides are lowercase, so the match ignores case;
                                            // the break keeps the first matching entry in
                                            // enumeration order.
                                            if (installedProgramName == "jalnerioappinstaller" || installedProgramName == "jalnerioapp")
                                            {
                                                // If the entry has no DisplayVersion,
                                                // Convert.ToString(null) gives an empty string, so
                                                // "" is returned instead of "unknown".
                                                driverVersion = Convert.ToString(key.GetValue("DisplayVersion")).ToLower();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    int driverVersionInt = 0;

                    string subkeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

                    using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        // If this key is absent, OpenSubKey returns null and the foreach throws.
                        // The catch below then logs the error, and "unknown" is returned without
                        // the -10 step.
                        using (RegistryKey subKey = localMachine64.OpenSubKey(subkeyPath))
                        {
                            foreach (string keyName in subKey.GetSubKeyNames())
                            {
                                // Unlike the other branch, this name test is exact and
                                // case-sensitive.
                                if (subKey.OpenSubKey(keyName).GetValue("DisplayName") != null && subKey.OpenSubKey(keyName).GetValue("DisplayName").ToString() == "JALNERIO driver package")
                                {
                                    string[] driverVersionSplitted = subKey.OpenSubKey(keyName).GetValue("DisplayVersion").ToString().Split('.');
                                    if (driverVersionSplitted.Length == 0)
                                    {
                                        break;
                                    }

                                    // The second and third parts are joined as text, not added:
                                    // "1.10.4" gives "104", not 14. A version with fewer than
                                    // three parts throws on the index, which ends in "unknown".
                                    // TryParse's result is ignored, so a non-numeric join leaves
                                    // 0.
                                    int.TryParse(driverVersionSplitted[1] + driverVersionSplitted[2], out driverVersionInt);
                                    break;
                                }
                            }
                        }

                        // Lands here whether or not the entry was found. With no "JALNERIO driver
                        // package" entry, or a version that fails to parse, the int stays 0 and
                        // the result is "-10". Example: DisplayVersion "1.2.3" gives "2"+"3" = 23,
                        // minus 10 = 13, returned as "13".
                        driverVersionInt -= 10;
                        driverVersion = driverVersionInt.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                // driverVersion keeps whatever it held when the exception hit, which on every
                // throwing path above is still "unknown".
                UtilLogger.Log("Util::DriverVersionGet failed! " + e.ToString(), true);
            }

            UtilLogger.Log("Util::DriverVersionGet << ", true);

            return driverVersion;
        }

        /// <summary>
        /// Linear scan of every running process. The name is compared whole and ignoring case,
        /// without the ".exe" extension, since Process.ProcessName has none. Only the first match
        /// is stored; when none is found OutProcess is left as the caller passed it and false is
        /// returned.
        /// </summary>
        public static bool UtilProcessFind(string ProcessName, ref System.Diagnostics.Process OutProcess)
        {
            bool bReturn = false;

            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process proc in processes)
            {
                if (string.Equals(ProcessName, proc.ProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    OutProcess = proc;
                    bReturn = true;
                    UtilLogger.Log("Util::UtilProcessFind " + ProcessName + " DETECTED!!!", true);
                    break;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Looks for other processes with this process's own name and brings the first one that is
        /// not this process to the front. Nothing happens if no other instance exists.
        /// </summary>
        public static void UtilExistingInstanceShow()
        {
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);

            if (processes.Length < 1)
            {
                return;
            }

            for (int i = 0; i < processes.Length; i++)
            {
                if (processes[i].Id != current.Id)
                {
                    // MainWindowHandle reflects the other process's main window at this moment and
                    // can be zero if it has none.
                    IntPtr windowHandle = processes[i].MainWindowHandle;
                    // Restoring runs only for a minimized window and comes before Show and
                    // SetForegroundWindow, so a minimized window is first brought back to its
                    // normal size.
                    if (Win32.IsIconic(windowHandle))
                    {
                        Win32.ShowWindowAsync(windowHandle, (int)Win32.ShowWindowCommands.Restore);
                    }

                    Win32.ShowWindow(windowHandle, Win32.ShowWindowCommands.Show);
                    Win32.SetForegroundWindow(windowHandle);
                    // Stops after the first other instance; any further instances are left alone.
                    break;
                }
            }
        }

        /// <summary>
        /// Writes a value under an existing HKLM subkey; the key is not created. The default kind
        /// is DWord, so Value must be convertible to a 32-bit integer unless another kind is
        /// passed. Null or empty arguments are logged and ignored.
        /// </summary>
        public static void RegistryValueSet(string Subkey, string Name, object Value, RegistryValueKind valueKind = RegistryValueKind.DWord)
        {
            if (string.IsNullOrEmpty(Subkey) || string.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueSet [int] IsNullOrEmpty = true!", true);
                return;
            }

            try
            {
                // The @ is a verbatim identifier, so this is just the Subkey parameter. Opening
                // for writing under HKLM usually needs elevation; failures land in the catch.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@Subkey, true))
                {
                    // A missing subkey makes OpenSubKey return null, so this call throws and the
                    // error is only logged; callers get no signal that nothing was written.
                    key.SetValue(Name, Value, valueKind);
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::RegistryValueSet [int] | Subkey: " + Subkey + "Name: " + Name + " | " + e.ToString(), true);
            }
        }

        /// <summary>
        /// Reads from HKLM in the registry view that matches this process's bitness. Null is
        /// returned for empty arguments, a missing value, or any exception, including a missing
        /// subkey, so callers cannot tell these cases apart.
        /// </summary>
        public static object RegistryValueGet(string Subkey, string Name)
        {
            object retVal = null;
            if (string.IsNullOrEmpty(Subkey) || string.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueGet [int] IsNullOrEmpty = true!", true);
                return null;
            }

            try
            {
                RegistryKey key;
                key = Registry.LocalMachine.OpenSubKey(@Subkey);
                retVal = key.GetValue(Name);
                key.Close();
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::RegistryValueGet [int] | Subkey: " + Subkey + "Name: " + Name + " | " + e.ToString(), true);
                return null;
            }

            return retVal;
        }

        /// <summary>
        /// Reads changelog.xml from the current working directory and returns the text of the
        /// root's Top child. InnerText joins the text of all nested elements. A missing file, bad
        /// XML or no Top node throws, and message becomes the fixed error text, so the out value is
        /// never null.
        /// </summary>
        public static void ChangelogTopGet(out string message)
        {
            message = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(@"changelog.xml");
                XmlNode node = doc.DocumentElement.SelectSingleNode("Top");
                message = node.InnerText;
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::ChangelogTopGet error: " + Environment.NewLine + e.ToString(), true);
                message = "A problem has been encountered while reading changelog." + Environment.NewLine;
            }
        }

        /// <summary>
        /// Same as ChangelogTopGet but takes the root's Full child; errors give the same fixed
        /// message.
        /// </summary>
        public static void ChangelogFullGet(out string message)
        {
            message = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(@"changelog.xml");
                XmlNode node = doc.DocumentElement.SelectSingleNode("Full");
                message = node.InnerText;
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::ChangelogTopGet error: " + Environment.NewLine + e.ToString(), true);
                message = "A problem has been encountered while reading changelog." + Environment.NewLine;
            }
        }

        /// <summary>
        /// The checks run in order, so if two CDC_MODE constants shared a value the earlier name
        /// would win. Any unmatched byte gives the string "0", not an empty string.
        /// </summary>
        public static string UpdateModeStringNameGet(byte mode)
        {
            if (JalnerioDevice.CDC_MODE.MOTOR == mode)
            {
                return "Motor";
            }

            if (JalnerioDevice.CDC_MODE.STEERING_WHEEL == mode)
            {
                return "Steering Wheel";
            }

            if (JalnerioDevice.CDC_MODE.WQR == mode)
            {
                return "WQR";
            }

            if (JalnerioDevice.CDC_MODE.BUTTON_MODULE == mode)
            {
                return "Button Module";
            }

            return "0";
        }

        /// <summary>
        /// Exists only picks which message is logged; CreateDirectory would also create any missing
        /// parent folders. Errors such as denied access are logged and swallowed.
        /// </summary>
        public static void AppDataFolderInitialize()
        {
            try
            {
                string appDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Jalnerio";
                if (!Directory.Exists(appDataFolder))
                {
                    Directory.CreateDirectory(appDataFolder);
                    UtilLogger.Log("FirmwareManager::AppDataFolderInitialize local folder created...", true);
                }
                else
                {
                    UtilLogger.Log("FirmwareManager::DataFolderInitialize local folder checked...", true);
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::AppDataFolderInitialize failed! " + e.ToString(), true);
            }
        }

        /// <summary>
        /// Puts the high argument above the low one: high 0x12 and low 0x34 give 0x1234, which is
        /// 4660. Both arguments are ushort and the low one is not masked to 8 bits. With high 1 and
        /// low 0x1FF, the result is 0x100 | 0x1FF = 0x1FF.
        /// </summary>
        public static uint BytesValueGet(ushort ucHighByte, ushort ucLowByte)
        {
            uint ulValue = 0;
            ulValue = (uint)((ucHighByte << 8) | ucLowByte);
            return ulValue;
        }

        /// <summary>
        /// Runs the updater with "241 0", then parses EufeFwVerQR into tempQrVer. Returns true only
        /// when five parts parse and Major through Revision are not all zero; Status is left out of
        /// that zero test. If a conversion throws partway, the fields already set stay changed and
        /// false is returned.
        /// </summary>
        public static bool EufeQrFirmwareVersionGet(ref JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempQrVer)
        {
            bool bReturn = false;
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            // Relative to the current working directory, like the other paths in this class.
            startInfo.FileName = @"..\fw\FirmwareUpdaterEufe.exe";
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            startInfo.Arguments = "241 0";
            // This later assignment overrides the false set above, so the process is started
            // through the shell, where WindowStyle is used and CreateNoWindow has no effect.
            startInfo.UseShellExecute = true;

            try
            {
                using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo))
                {
                    UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process.Started!", true);

                    // Waits at most 2000 ms. On timeout the process keeps running, since disposing
                    // the Process object does not end it. The registry is read anyway and gives
                    // whatever value is present at that moment.
                    if (proc.WaitForExit(2000) == false)
                    {
                        UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process WaitForExit false!", true);
                    }
                    else
                    {
                        UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process WaitForExit succeed!", true);
                    }

                    // Default view follows this process's bitness, unlike the explicit 64-bit view
                    // in DriverVersionGet.
                    using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                    {
                        string subKeyPath = "SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel";
                        using (RegistryKey subKey = localMachine.OpenSubKey(subKeyPath))
                        {
                            if (subKey != null)
                            {
                                object temp = subKey.GetValue("EufeFwVerQR");
                                if (temp != null)
                                {
                                    // Trim removes NUL characters at either end before splitting.
                                    // "1.2.3.4.0" gives Major 1, Minor 2, Patch 3, Revision 4,
                                    // Status 0 and returns true.
                                    string[] tempStr = temp.ToString().Trim('\0').Split('.');

                                    // Fewer than five parts leaves tempQrVer untouched and returns
                                    // false; extra parts are ignored. A non-numeric part or one
                                    // above 65535 throws and ends in the catch.
                                    if (tempStr.Length >= 5)
                                    {
                                        tempQrVer.Major   = System.Convert.ToUInt16(tempStr[0]);
                                        tempQrVer.Minor    = System.Convert.ToUInt16(tempStr[1]);
                                        tempQrVer.Patch    = System.Convert.ToUInt16(tempStr[2]);
                                        tempQrVer.Revision = System.Convert.ToUInt16(tempStr[3]);
                                        tempQrVer.Status   = System.Convert.ToUInt16(tempStr[4]);

                                        // "0.0.0.0.7" counts as no version here because Status is
                                        // not tested.
                                        if (tempQrVer.Major == 0 && tempQrVer.Minor == 0 && tempQrVer.Patch == 0 && tempQrVer.Revision == 0)
                                        {
                                            bReturn = false;
                                            UtilLogger.Log("Util::EufeQrFirmwareVersionGet bReturn = false!", true);
                                        }
                                        else
                                        {
                                            bReturn = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process.Start failed! " + e.ToString(), true);
                return false;
            }

            return bReturn;
        }

        /// <summary>
        /// The argument and the registry value are both chosen by flag precedence: IsSwVideo first,
        /// then IsExtension, then IsViaUsbSw, then the default. Only the first true flag counts.
        /// </summary>
        public static bool EufeSwFirmwareVersionGet(ref JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempSwVer, bool IsExtension = false, bool IsSwVideo = false, bool IsViaUsbSw = false)
        {
            UtilLogger.Log("Util::EufeSwFirmwareVersionGet IsExtension: " + IsExtension.ToString(), true);

            bool bReturn = false;
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = @"..\fw\FirmwareUpdaterEufe.exe";
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

            if (IsSwVideo == true)
            {
                startInfo.Arguments = "244 0";
            }
            else if (IsExtension == true)
            {
                startInfo.Arguments = "243 0";
            }
            else if (IsViaUsbSw == true)
            {
                startInfo.Arguments = "245 0";
            }
            else
            {
                startInfo.Arguments = "242 0";
            }

            startInfo.UseShellExecute = true;

            try
            {
                using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo))
                {
                    UtilLogger.Log("Util::EufeSwFirmwareVersionGet Process.Started!", true);

                    // Unlike the QR and pedal methods, a successful exit is not logged here.
                    if (proc.WaitForExit(2000) == false)
                    {
                        UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process WaitForExit false!", true);
                    }

                    using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                    {
                        string subKeyPath = "SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel";
                        using (RegistryKey subKey = localMachine.OpenSubKey(subKeyPath))
                        {
                            if (subKey != null)
                            {
                                object temp = null;

                                // IsViaUsbSw has no value of its own: with only that flag set, the
                                // code reads EufeFwVerSW, the same value as the default case.
                                if (IsSwVideo == true)
                                {
                                    temp = subKey.GetValue("EufeFwVerVideo");
                                }
                                else if (IsExtension == true)
                                {
                                    temp = subKey.GetValue("EufeFwVerSWEXT");
                                }
                                else
                                {
                                    temp = subKey.GetValue("EufeFwVerSW");
                                }

                                if (temp != null)
                                {
                                    string[] tempStr = temp.ToString().Trim('\0').Split('.');

                                    if (tempStr.Length >= 5)
                                    {
                                        tempSwVer.Major    = System.Convert.ToUInt16(tempStr[0]);
                                        tempSwVer.Minor    = System.Convert.ToUInt16(tempStr[1]);
                                        tempSwVer.Patch    = System.Convert.ToUInt16(tempStr[2]);
                                        tempSwVer.Revision = System.Convert.ToUInt16(tempStr[3]);
                                        tempSwVer.Status   = System.Convert.ToUInt16(tempStr[4]);

                                        // Here Status is part of the zero test, so "0.0.0.0.1"
                                        // returns true, while the QR method would return false for
                                        // it.
                                        if (tempSwVer.Major == 0 && tempSwVer.Minor == 0 && tempSwVer.Patch == 0 && tempSwVer.Revision == 0 && tempSwVer.Status == 0)
                                        {
                                            bReturn = false;
                                            UtilLogger.Log("Util::EufeSwFirmwareVersionGet bReturn = false!", true);
                                        }
                                        else
                                        {
                                            bReturn = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::EufeSwFirmwareVersionGet Process.Start failed! " + e.ToString(), true);
                return false;
            }

            return bReturn;
        }

        /// <summary>
        /// Runs the updater with the single argument "246", then parses EufeFwVerPedals into
        /// tempPedalsVer. Returns true when four parts parse and are not all zero.
        /// </summary>
        public static bool EufePedalsFirmwareVersionGet(ref JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempPedalsVer)
        {
            bool bReturn = false;
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = @"..\fw\FirmwareUpdaterEufe.exe";
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            startInfo.Arguments = "246";
            startInfo.UseShellExecute = true;

            try
            {
                using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo))
                {
                    UtilLogger.Log("Util::EufePedalsFirmwareVersionGet Process.Started!", true);

                    if (proc.WaitForExit(2000) == false)
                    {
                        UtilLogger.Log("Util::EufePedalsFirmwareVersionGet Process WaitForExit false!", true);
                    }
                    else
                    {
                        UtilLogger.Log("Util::EufePedalsFirmwareVersionGet Process WaitForExit succeed!", true);
                    }

                    using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                    {
                        string subKeyPath = "SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel";
                        using (RegistryKey subKey = localMachine.OpenSubKey(subKeyPath))
                        {
                            if (subKey != null)
                            {
                                object temp = subKey.GetValue("EufeFwVerPedals");
                                if (temp != null)
                                {
                                    string[] tempStr = temp.ToString().Trim('\0').Split('.');

                                    // Only four parts are needed; a fifth part, if present, is
                                    // ignored.
                                    if (tempStr.Length >= 4)
                                    {
                                        tempPedalsVer.Major   = System.Convert.ToUInt16(tempStr[0]);
                                        tempPedalsVer.Minor    = System.Convert.ToUInt16(tempStr[1]);
                                        tempPedalsVer.Patch    = System.Convert.ToUInt16(tempStr[2]);
                                        tempPedalsVer.Revision = System.Convert.ToUInt16(tempStr[3]);
                                        // Status is always forced to 0 because the pedal string
                                        // gives no Status field, so any value the caller passed in
                                        // is overwritten.
                                        tempPedalsVer.Status    = 0;

                                        if (tempPedalsVer.Major == 0 && tempPedalsVer.Minor == 0 && tempPedalsVer.Patch == 0 && tempPedalsVer.Revision == 0)
                                        {
                                            bReturn = false;
                                            UtilLogger.Log("Util::EufePedalsFirmwareVersionGet bReturn = false!", true);
                                        }
                                        else
                                        {
                                            bReturn = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, from starting the updater or from parsing, lands here and returns
                // false. Fields set before the throw stay changed.
                UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process.Start failed! " + e.ToString(), true);

                return false;
            }

            return bReturn;
        }
    }
}
