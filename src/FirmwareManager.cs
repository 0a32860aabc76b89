/*
 * Drives the application side of a firmware update: it launches external updater and control-panel
 * programs, and checks for or waits on named processes. A named mutex keeps a second instance from
 * running, and modal prompts are shown owned by a given window. Every prompt helper except the
 * downgrade warning first reads the DelayDisabled registry value and, when it is 1, forces the
 * proceed delay to 0. Other methods read and write DWORD or string values under one registry
 * subkey path through Util. Integer code structs define the step, display, mode and target values.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace RalvaTia
{
  public class FirmwareManager
  {
    /// <summary>
    /// Assigned only when IsCurrentInstanceRunning finds no existing mutex of that name; keeping
    /// the reference holds the named mutex open while this object is alive.
    /// </summary>
    Mutex m_SingleInstanceMutex = null;

    /// <summary>
    /// Update step codes numbered consecutively from 0; MAX is one past the last step, usable as a
    /// count or loop bound.
    /// </summary>
    public struct FIRMWARE_UPDATE_STEP
    {
      public static int START                  = 0;
      public static int WHEEL_BASE_MOTOR_UPDATE= 1;
      public static int WHEEL_BASE_UPDATE      = 2;
      public static int CONSOLE_COMPATIBILITY_CHECK = 3;
      public static int WHEEL_BASE_MOTOR_CALIBRATION   = 4;
      public static int CENTER_CALIBRATION     = 5;
      public static int TUNING_MENU_RELOAD     = 6;
      public static int SHIFTER_CALIBRATION    = 7;
      public static int WHEEL_BASE_WQR         = 8;
      public static int WHEEL_RIM_UPDATE       = 9;
      public static int WHEEL_RIM_MODULE_UPDATE= 10;
      public static int USB_WHEEL_RIM_UPDATE   = 11;
      public static int USB_WHEEL_RIM_VIDEO_UPDATE = 12;
      public static int PEDALS                 = 13;
      public static int USB_ADAPTER            = 14;
      public static int MAX                    = 15; // last index+1
    };

    public struct DISPLAY_INSTRUCTION
    {
      public static int NONE                   = 0;

      public static int SCREEN_WHITE           = 1;
      public static int SCREEN_WAIT            = 3;

      public static int MODE_SWITCH_PS         = 4;
      public static int MODE_SWITCH_XB         = 5;
      public static int CALIBRATE_SHIFTER      = 6;
      public static int MAX                    = 7;
    };

    public struct MODE_PID
    {
      public static int UNINITIALIZED = 0;
      public static int PC = 1;
      public static int PS = 2;
      public static int XBO = 3;
      public static int PC_USB_SW = 4;
      public static int PC_USB_SW_BENTLEY = 5;
      public static int MAX = 5;
    };

    /// <summary>
    /// Target codes; EufeUpdaterStart passes the chosen value as the first command-line argument,
    /// so USB_SW gives "9".
    /// </summary>
    public struct EUFE_TARGET
    {
      public static int UNINITIALIZED = 0;
      public static int WB            = 1;
      public static int QR            = 2;
      public static int SW            = 3;
      public static int SW_EXT        = 4;
      public static int RESERVED1     = 5;
      public static int RESERVED2     = 6;
      public static int RESERVED3     = 7;
      public static int PEDALS        = 8;
      public static int USB_SW        = 9;
      public static int USB_VIDEO     = 10;
      public static int MAX           = 11;

    };

    public FirmwareManager()
    {
    }

    /// <summary>
    /// Polls once per second for up to MaxWaitInSeconds checks, sleeping before each one, so the
    /// first check comes after one second. Once the process is found, it blocks with no time limit
    /// until that process exits and then returns true. Example with the default of 60: a process
    /// that starts 4.5 seconds in is found on the fifth check, and the call then lasts as long as
    /// that process runs.
    /// </summary>
    public bool UpdaterWait(string ProcessName, int MaxWaitInSeconds = 60)
    {
      Process fwUpdater = new Process();

      UtilLogger.Log("FirmwareManager::UpdaterWait Checking for " + ProcessName + " in " + MaxWaitInSeconds.ToString() + " seconds...", logEnabled: true);

      int i = 0;
      for (; i < MaxWaitInSeconds; i++)
      {
        System.Threading.Thread.Sleep(1000);
        // check the condition below
        if (Util.UtilProcessFind(ProcessName, ref fwUpdater))
        {
          UtilLogger.Log("waiting for " + ProcessName + " exit...", logEnabled: true);
          fwUpdater.WaitForExit();
          UtilLogger.Log(ProcessName + " exited....", logEnabled: true);
          break;
        }
      }

      // i reaches MaxWaitInSeconds only when the loop ran out without a break; a MaxWaitInSeconds
      // of 0 or less also lands here and returns false without any check.
      if (i >= MaxWaitInSeconds)
      {
        UtilLogger.Log("FirmwareManager::UpdaterWait Max waiting time for " + ProcessName + " has been reached....", logEnabled: true);
        return false;
      }

      return true;
    }

    /// <summary>
    /// A single immediate check with no waiting; the result is whatever Util.UtilProcessFind
    /// reports, and both outcomes are logged.
    /// </summary>
    public bool IsUpdaterRunning(string ProcessName)
    {
      Process fwUpdater = new Process();

      bool bRet = Util.UtilProcessFind(ProcessName, ref fwUpdater);

      if (false == bRet)
      {
        UtilLogger.Log(ProcessName + " is NOT running....", logEnabled: true);
        return bRet; // process doesn't exist
      }

      UtilLogger.Log(ProcessName + " is now running....", logEnabled: true);

      return bRet;
    }
    /// <summary>
    /// Starts a helper executable one directory up, chosen by whether the operating system (not
    /// this process) is 64-bit, with joy.cpl as its argument; start failures are only logged.
    /// </summary>
    public void CplLaunch()
    {
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.CreateNoWindow = false;
      startInfo.UseShellExecute = false;
      bool Is64Bits = Environment.Is64BitOperatingSystem;
      startInfo.FileName = Is64Bits ? "..\\controlXp64.exe" : "..\\controlXp32.exe";
      startInfo.WindowStyle = ProcessWindowStyle.Hidden;
      startInfo.Arguments = "joy.cpl"; // this command line will launch the target CPL applet

      try
      {
        // The call does not wait; disposing the Process object only releases this side's handle
        // while the started program keeps running.
        using (Process exeProcess = Process.Start(startInfo))
        {
          UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Started!", logEnabled: true);
        }
      }
      catch (Exception e)
      {
        UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Start failed! " + e.ToString(), logEnabled: true);
      }
    }

    // launch updated v2 CPL
    public void CplV2Launch()
    {
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.CreateNoWindow = false;
      startInfo.UseShellExecute = false;
      startInfo.WindowStyle = ProcessWindowStyle.Hidden;

      // look for old UI first
      {
        // Both paths are relative and built with the platform separator, so File.Exists resolves
        // them against the current directory.
        string path = ".." + System.IO.Path.DirectorySeparatorChar + "ui" + System.IO.Path.DirectorySeparatorChar;
        string fileName = "FendaTor.exe";

        path += fileName;

        if (System.IO.File.Exists(path))
        {
          UtilLogger.Log("FirmwareManager::CplV2Launch(): CPL is outdated and will not be started!", logEnabled: true);
          return;
        }
      }
      // look for new UI then
      {
        string path = ".." + System.IO.Path.DirectorySeparatorChar + ".." + System.IO.Path.DirectorySeparatorChar + "JalnerioUI" + System.IO.Path.DirectorySeparatorChar + "UI" + System.IO.Path.DirectorySeparatorChar;
        string fileName = "Jalnerio.exe";

        path += fileName;

        if (System.IO.File.Exists(path))
        {
          startInfo.FileName = path;
        }
        else
        {
          UtilLogger.Log("FirmwareManager::CplV2Launch(): cannot find UI EXE!", logEnabled: true);
          return;
        }
      }

      try
      {
        using (Process exeProcess = Process.Start(startInfo))
        {
          UtilLogger.Log("FirmwareManager::CplV2Launch UtilCommandLineAppLaunch Process.Started!", logEnabled: true);
        }
      }
      catch (Exception e)
      {
        UtilLogger.Log("FirmwareManager::CplV2Launch UtilCommandLineAppLaunch Process.Start failed! " + e.ToString(), logEnabled: true);
      }
    }

    /// <summary>
    /// Starts the updater with two arguments, the target code and then 1 or 0 for auto mode; target
    /// 1 in auto mode gives "1 1". Returns true as soon as the process starts, so completion has to
    /// be awaited separately, for example with UpdaterWait.
    /// </summary>
    public bool EufeUpdaterStart(int target, bool IsAutoMode)
    {
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.CreateNoWindow = false;
      startInfo.UseShellExecute = false;
      startInfo.FileName = "FirmwareUpdaterEufe.exe";
      startInfo.WindowStyle = ProcessWindowStyle.Hidden;
      startInfo.Arguments = target.ToString() + (IsAutoMode ? " 1" : " 0");

      try
      {
        using (Process exeProcess = Process.Start(startInfo))
        {
          UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process.Started!", logEnabled: true);
          // we don't wait here
        }
      }
      catch (Exception e)
      {
        UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process.Start failed! " + e.ToString(), logEnabled: true);
        return false;
      }

      return true;
    }

    /// <summary>
    /// OpenExisting succeeds only if a mutex with this name already exists, which is reported as
    /// another instance running. Any exception counts as no instance: the mutex is then created and
    /// kept in m_SingleInstanceMutex, so later checks by other processes find it, and this caller
    /// gets false.
    /// </summary>
    public bool IsCurrentInstanceRunning()
    {
      try
      {
        Mutex mtx = Mutex.OpenExisting("_JALNERIOFWUPDATER_");
        UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning Trying to open mutex (_JALNERIOFWUPDATER_)", logEnabled: true);
      }
      catch (Exception ex)
      {
        m_SingleInstanceMutex = new Mutex(false, "_JALNERIOFWUPDATER_");
        UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning(): No instance found. " + ex.ToString(), logEnabled: true);
        return false; // no other instances found
      }

      UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning Instance found, already running", logEnabled: true);
      return true; // another process is currently running
    }

    /// <summary>
    /// Returns true only when the left button was clicked. IsXCancelButtonPressed receives the
    /// dialog's flag, so a false return paired with false means the right button, and paired with
    /// true means the window was closed another way.
    /// </summary>
    public bool CustomMessageBoxShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel, ref bool IsXCancelButtonPressed)
    {
      if (IsMessageBoxDelayDisabled())
      {
        iDelayToProceed = 0;
      }

      DlgCustom dlgCustom = new DlgCustom(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel);

      dlgCustom.Owner = winOwner;
      dlgCustom.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      System.Media.SystemSounds.Exclamation.Play();
      bool? result = dlgCustom.ShowDialog();

      IsXCancelButtonPressed = dlgCustom.IsXCancelButtonPressed;
      return result == true;
    }

    /// <summary>
    /// Same flow with DlgUpdatePrompt; bSaveTuningMenu is assigned from the dialog's
    /// bReloadTuningMenu after it closes, whichever way it was closed.
    /// </summary>
    public bool UpdatePromptShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, out bool bSaveTuningMenu, bool hasMultiTLC, bool bFanWarningShow, int MessageLevel, bool bShowTuningMenuReload = true)
    {
      if (IsMessageBoxDelayDisabled())
      {
        iDelayToProceed = 0;
      }

      DlgUpdatePrompt dlgUpdatePrompt = new DlgUpdatePrompt(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel, hasMultiTLC, bFanWarningShow, bShowTuningMenuReload);

      dlgUpdatePrompt.Owner = winOwner;
      dlgUpdatePrompt.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      System.Media.SystemSounds.Exclamation.Play();
      bool? result = dlgUpdatePrompt.ShowDialog();
      bSaveTuningMenu = dlgUpdatePrompt.bReloadTuningMenu;
      return result == true;
    }

    /// <summary>
    /// DialogResult is ignored here: clicking either button, including a negative one, returns
    /// true, and only a close without a button returns false.
    /// </summary>
    public bool TopChangelogMessageBoxShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel = 0)
    {
      if (IsMessageBoxDelayDisabled())
      {
        iDelayToProceed = 0;
      }
      var dlgCustom = new DlgCustom(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel) {Owner = winOwner, WindowStartupLocation = WindowStartupLocation.CenterOwner};

      System.Media.SystemSounds.Exclamation.Play();
      dlgCustom.ShowDialog();
      if (dlgCustom.IsXCancelButtonPressed)
      {
        return false;
      }

      return true;
    }

    public void ManualFirmwareUpdateFlagSet(bool bEnable)
    {
      // Stored as a DWORD of 1 or 0 under the shared registry subkey.
      int value = bEnable ? 1 : 0;
      Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "ManualFirmwareUpdate", value, RegistryValueKind.DWord);
      UtilLogger.Log("FirmwareManager::ManualFirmwareUpdateFlagSet bEnable=" + bEnable, logEnabled: true);
    }

    public void FirmwareDowngradeLevelSet(int level)
    {
      // The level is written unchanged as a DWORD.
      Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "DowngradeLevel", level, RegistryValueKind.DWord);
      UtilLogger.Log("FirmwareManager::FirmwareDowngradeLevelSet FirmwareDowngradeLevelSet=" + level, logEnabled: true);
    }

    public void UsbAdapterModeSet(int PID)
    {
      // The PID value is written unchanged as the UsbAdapterMode DWORD.
      Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "UsbAdapterMode", PID, RegistryValueKind.DWord);
      UtilLogger.Log("FirmwareManager::UsbAdapterModeSet UsbAdapterMode=" + PID, logEnabled: true);
    }

    public void BentleyVideoFilePathSet(string path)
    {
      // Written as a string value and logged in full.
      Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "VideoFile", path , RegistryValueKind.String);
      UtilLogger.Log("FirmwareManager::BentleyVideoFilePathSet path=" + path, logEnabled: true);
    }

    /// <summary>
    /// Returns true only when DelayDisabled exists and holds 1; a missing value gives false. The
    /// unboxing cast needs the stored value to be an int, as a DWORD read yields.
    /// </summary>
    public bool IsMessageBoxDelayDisabled()
    {
      var objValue = Util.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "DelayDisabled");
      UtilLogger.Log("FirmwareManager::IsMessageBoxDelayDisabled disabled=" + (objValue != null ? objValue.ToString() : null), logEnabled: true);

      if (null == objValue)
      {
        return false;
      }

      if (1 == (int)objValue)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Same rule as IsMessageBoxDelayDisabled: true only for a stored 1, false when the value is
    /// missing.
    /// </summary>
    public bool IsManualUpdateEnableOnStartup()
    {
      var objValue = Util.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "IsManualUpdateEnableOnStartup");
      UtilLogger.Log("FirmwareManager::IsManualUpdateEnableOnStartup objValue=" + (objValue != null ? objValue.ToString() : null), logEnabled: true);

      if (null == objValue)
      {
        return false;
      }

      if (1 == (int)objValue)
      {
        return true;
      }

      return false;
    }

    public void ManualUpdateDisableOnStartup()
    {
      // Writing 0 makes IsManualUpdateEnableOnStartup return false from then on.
      Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "IsManualUpdateEnableOnStartup", 0 , RegistryValueKind.DWord);
    }
    /// <summary>
    /// Builds a note with a blank line after each paragraph and shows it with a single OK button,
    /// no delay and the orange icon; the close-by-other-means flag is read into result and then
    /// discarded.
    /// </summary>
    public void MessageTMV2Show(Window winOwner)
    {
      bool result = false;
      string Content =
        "■ After this firmware update the tuning menu will be in a new \"Standard Mode\" which limits the functionality to only the most essential settings." + Environment.NewLine + Environment.NewLine;
      Content +=
        "■ With the following button combination you will be able to switch to \"Advanced Mode\" which will give you access to all settings like usual." + Environment.NewLine + Environment.NewLine;
      Content +=
        "1. Go into the tuning menu by pressing the tuning menu button." + Environment.NewLine + Environment.NewLine;
      Content +=
        "2. While in the tuning menu: Press and hold the tuning menu button for 3 seconds (Info on wheel display is blinking during the change)." + Environment.NewLine + Environment.NewLine;
      Content +=
        "3. Release the tuning menu button after the display indicates the mode was changed (Info on wheel display stopped blinking)." + Environment.NewLine + Environment.NewLine;
      Content +=
        "4. Now you've switched the mode. The same process also switches back to standard mode if you prefer it simplified." + Environment.NewLine + Environment.NewLine;

      CustomMessageBoxShow(winOwner, "Note:", Content, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref result);
    }

    public void DowngradeWarningShow(Window winOwner)
    {
      // Shown modally after the exclamation sound; no delay setting applies, and its result is not
      // read.
      DlgDowngradeWarning dlgDowngradeWarning = new DlgDowngradeWarning();
      dlgDowngradeWarning.Owner = winOwner;
      dlgDowngradeWarning.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      System.Media.SystemSounds.Exclamation.Play();
      dlgDowngradeWarning.ShowDialog();
    }
  }
}
