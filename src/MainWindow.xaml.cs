/*
 * Shows the installed and the latest firmware for a connected wheel base, its motor and quick
 * release (WQR), the steering wheel rim, the button module, the pedals, up to three USB adapters
 * and a USB-connected video wheel, and flashes them in automatic or manual mode. The automatic
 * update is a state machine: m_step holds a FIRMWARE_UPDATE_STEP value, and
 * PrivateFirmwareUpdateNextStep hands it to PrivateStep* helpers. Each helper either advances
 * m_step and lets the chain fall through, or stops to wait for the user (btnNext_Click) or for the
 * device to come back. The wait for the device is resumed by TimerRimChange_Tick, a one-second
 * dispatcher timer that reads static fields which the static WndProc fills from device-change
 * messages through FSContainerDevice. Manual buttons run one step each with m_ModeManualUpdate
 * set, and IsManualUpdateModeFinished ends them once m_step passes that mode's last step.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Reflection;
using System.Net;
using System.IO.Compression;

using FendaTor;


using static RalvaTia.UtilDevice;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Indexes into gridMain.RowDefinitions. ControlInitialize hides a row by giving it a star
        /// height of 0 and shows it again with 1, so each constant must match the position of its
        /// row in gridMain.
        /// </summary>
        private const int PBL_ROW_WHEEL_BASE_MOTOR_FIRMWARE = 2;
        private const int PBL_ROW_WHEEL_RIM_VIDEO_FIRMWARE = 5;
        private const int PBL_ROW_WHEEL_BASE_WQR_FIRMWARE_STATUS = 7;
        private const int PBL_ROW_USB_ADAPTER_0_FIRMWARE = 9;
        private const int PBL_ROW_USB_ADAPTER_1_FIRMWARE = 10;
        private const int PBL_ROW_USB_ADAPTER_2_FIRMWARE = 11;

        /// <summary>
        /// The device facade that every step reads. RefreshFirmwareInfo releases it and enumerates
        /// it again, so its flags are only as fresh as the last refresh or
        /// WheelBaseConnectionCheck.
        /// </summary>
        public JalnerioDevice m_Device = null;
        /// <summary>
        /// Online version check. Its FirmwareUpdateDetected event fills in the latest video
        /// version, and its LinkToZip is the source that VideoDownloadStart downloads from.
        /// </summary>
        public static FSWebUpdate m_WebUpdate = null;
        private FirmwareManager m_FirmwareManager = new FirmwareManager();
        /// <summary>
        /// The one-second polling timer that TimerRimChangeStart wires to TimerRimChange_Tick.
        /// Window_Closing stops it before releasing the device, so no tick can query a released
        /// device.
        /// </summary>
        private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Current step of the automatic flow. START means idle, and a value between START and MAX
        /// means a run is in progress (PrivatePrematureExitCheck tests that range). Helpers move on
        /// with m_step++, so the numeric order of FIRMWARE_UPDATE_STEP values is the order of the
        /// flow.
        /// </summary>
        private int m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
        /// <summary>
        /// Shifter gear under calibration. It is -1 before the first gear; btnNext_Click
        /// pre-increments it, so the calibrated gears run from 0 up to 8. Skipping jumps straight
        /// to 8.
        /// </summary>
        private int m_gear = -1;
        /// <summary>
        /// -1 when no manual action is running. Otherwise it holds the FIRMWARE_UPDATE_STEP
        /// constant of the manual button in use. IsManualUpdateModeFinished, btnNext_Click and the
        /// timer branch on it.
        /// </summary>
        private int m_ModeManualUpdate = -1;
        /// <summary>
        /// Derived from the instruction picture's Uri by PrivateCurrentDisplayInstructionSet. While
        /// a PS or XBO mode-switch picture is showing, the timer does not treat a device arrival as
        /// the end of the console check.
        /// </summary>
        private int m_CurrentDisplayInstruction = FirmwareManager.DISPLAY_INSTRUCTION.NONE;
        /// <summary>
        /// Filled through the out parameter of UpdatePromptShow. When true,
        /// PrivateWheelBaseFirmwareUpdate saves the tuning menu before flashing and
        /// PrivateStepTuningMenuReload restores it afterwards.
        /// </summary>
        private bool m_bTuningMenuSaveAndReload = true;
        /// <summary>
        /// Set once a wheel base flash has started successfully in this run. It gates center
        /// calibration, shifter calibration, the tuning menu store and the EUFE re-detection in the
        /// timer. PrivateStepFinish clears it.
        /// </summary>
        private bool m_bWheelBaseGetsUpdated = false;
        /// <summary>
        /// Set after a motor flash. PrivateStepWheelBaseMotorCalibrate shows the calibration
        /// overlay only while it is true. It is cleared when calibration progress reaches 100, or
        /// in PrivateStepFinish.
        /// </summary>
        private bool m_bWheelBaseMotorGetsUpdated = false;
        /// <summary>
        /// Set when PrivateStepWheelBaseUpdate finds a base. PrivateStepFinish then waits for the
        /// base with retries instead of doing a single refresh.
        /// </summary>
        private bool m_IsWheelBaseIncludedInUpdates = false;
        /// <summary>
        /// Kept in a field so that TimerRimChange_Tick can close this modal dialog once the base
        /// updater window appears.
        /// </summary>
        private DlgWheelBaseV1 m_CswV1dlg = null;
        /// <summary>
        /// Second half of the two-pass first update to semantic versioning. It is set by
        /// btnNext_Click after the WQR-first pass, so that the restarted update skips the WQR-first
        /// branch in PrivateAutoFirmwareUpdateStart.
        /// </summary>
        private bool m_IsWqrAndMotorUpdatedToSemanticVersion = false;
        /// <summary>
        /// True during the WQR-first pass. btnNext_Click sees it, flips both flags and calls
        /// btnUpdateFirmware_Click again for the second pass.
        /// </summary>
        private bool m_IsCurrentlyUpdatingToSemanticVersion = false;
        /// <summary>
        /// Makes the motor, base and WQR steps flash even when the versions are current. It
        /// suppresses the "all up to date" message, and FirmwareDowngradeFinished ends the run once
        /// m_step passes SHIFTER_CALIBRATION.
        /// </summary>
        private bool m_IsCurrentlyDowngradingFirmware = false;
        /// <summary>
        /// Set by the special case in btnUpdateFirmware_Click, which starts at WHEEL_BASE_UPDATE.
        /// While it is set, PrivateFirmwareUpdateNextStep stops after the console check; once the
        /// base is back, the timer clears it and runs the motor update.
        /// </summary>
        private bool m_IsCurrentlyUpgradingFromPDDMotorV38 = false;
        /// <summary>
        /// Set when downgrade level 3 is chosen. The first motor pass raises the downgrade level to
        /// 3, and the timer clears this flag after the base reconnects to start a second motor
        /// pass.
        /// </summary>
        private bool m_IsCurrentlyDowngradingToPDDMotorV30 = false;
        /// <summary>
        /// Defaults to true, so the else-if in the motor block of PrivateFirmwareUpdateNextStep
        /// does nothing outside the level-3 downgrade. That second motor pass sends the flow to
        /// motor calibration and sets it back to true.
        /// </summary>
        private bool m_IsDowngradeToPDDMotorV30Finished = true;
        /// <summary>
        /// When set, PrivateStepFinish shows DowngradeWarningShow at the end of the run.
        /// btnUpdateFirmware_Click sets it when IsPddUpgradingToSemanticVersioning reports true.
        /// </summary>
        private bool m_bShowPddDowngradeWarning = false;
        /// <summary>
        /// Driver range picked in DlgDowngradeSelection. It is shown in the closing message of
        /// FirmwareDowngradeFinished, and an empty value selects the generic text.
        /// </summary>
        private string m_DriverRangeFwDowngrade = string.Empty;
        private static FSContainerDevice m_DeviceList = null;       // WinDeviceList instance
        /// <summary>
        /// Static because the static WndProc passes it by ref to OnDeviceChange. It stays
        /// UNINITIALIZED until a device-change message sets it. The console check and the timer
        /// compare it with the PS, XBO, PC and USB wheel modes.
        /// </summary>
        private static int m_DeviceMode = FirmwareManager.MODE_PID.UNINITIALIZED;
        /// <summary>
        /// Raised by device-change handling in WndProc, or by the EUFE check in the timer, and
        /// cleared once a branch consumes it so that each arrival is handled once. It is also
        /// cleared just before flashes, so only arrivals after the flash count.
        /// </summary>
        private static bool m_bJalnerioDeviceDetected = false;
        /// <summary>
        /// Rim type reported along with XBO mode. PrivateStepSWXboxModeChangePrompt uses it to
        /// choose the instruction picture.
        /// </summary>
        private static uint m_XboModeSwType = FS_WHEEL_SWTYPE.UNINITIALIZED;
        /// <summary>
        /// Snapshot taken before a base flash and consumed once by
        /// PrivateStepSWXboxModeChangePrompt, which resets it to false.
        /// </summary>
        private bool m_IsBMEPreviouslyConnected = false;

        /// <summary>
        /// Set when the changelog dialog is declined. PrivateAutoFirmwareUpdateStart consumes it
        /// and resets it, so it cancels at most one start.
        /// </summary>
        private bool m_CancelUpdate = false;
        /// <summary>
        /// Edge detector for the FwUsbSteeringWheelUpdater process, so that the timer reacts once
        /// when it starts and once when it stops instead of on every tick.
        /// </summary>
        private bool m_IsRunningFwUsbSteeringWheelUpdater = false;
        /// <summary>
        /// Held so that the timer can call NextPageShow when the USB steering wheel updater closes,
        /// and so that the finished handler can unsubscribe.
        /// </summary>
        private pagePBMWFirmwareUpdate m_pagePBMWFirmwareUpdate = null;
        /// <summary>
        /// Same role as m_pagePBMWFirmwareUpdate, for the PSWBENT wheel page, which also raises a
        /// cancel event.
        /// </summary>
        private pagePSWBENTFirmwareUpdate m_pagePSWBENTFirmwareUpdate = null;
        /// <summary>
        /// Full path of the downloaded video file. VideoDownloadStart sets it and
        /// VideoDownloadCompleted reads it.
        /// </summary>
        private string m_BentleyVideoFileDownload = string.Empty;
        /// <summary>
        /// By-ref output shared by every CustomMessageBoxShow call in this class. It must be read
        /// right after the call that filled it, because the next call overwrites it.
        /// </summary>
        private bool IsXCancelButtonPressed = false;
        /// <summary>
        /// A request for the timer to launch the USB steering wheel updater once the wheel shows up
        /// in PC_USB_SW_BENTLEY mode. The timer clears it on use.
        /// </summary>
        private bool m_EufeUsbSteeringUpdaterShow = false;
        /// <summary>
        /// Passed as the automatic flag to the EUFE updater for the USB wheel and video modes. The
        /// cancel handler of the PSWBENT page also reads it to decide whether an automatic run must
        /// be reset.
        /// </summary>
        private bool m_EufeUsbSteeringUpdateAuto = false;


        /// <summary>
        /// Builds the window, enumerates devices, fills the rows, starts the polling timer and the
        /// online check. If another instance is already running, it brings that one forward and
        /// shuts down instead.
        /// </summary>
        public MainWindow()
        {
            // Single-instance guard. The return skips everything below, so none of the fields
            // initialised later are set in this case.
            if (m_FirmwareManager.IsCurrentInstanceRunning())
            {
                Util.UtilExistingInstanceShow();

                System.Windows.Application.Current.Shutdown();
                Close();
                return;
            }

            // Makes the executable's folder the working directory, so relative file paths used by
            // helpers resolve there no matter where the program was launched from.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            string driverName = Util.DriverNameGet();
            string driverVersion = Util.DriverVersionGet();

            // The logger is set up first because nearly every later call logs through UtilLogger.
            UtilLogger.Initialize(driverVersion);
            UtilFirmwareVersion.LatestFirmwareVersionRead();

            // InitializeComponent must run before Initialize, because Initialize ends in
            // DisplayInfoUpdate, which writes to the named controls.
            InitializeComponent();
            Util.AppDataFolderInitialize();

            // The device object has to exist before Initialize enumerates it and before any timer
            // tick reads it.
            m_Device = new JalnerioDevice();
            Initialize();

            txtDriverName.Text = driverName;
            txtDriverVersion.Text = driverVersion;

            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);    // Reset update flag
            m_FirmwareManager.FirmwareDowngradeLevelSet(0);          // Reset downgrade level flag
            m_FirmwareManager.UsbAdapterModeSet(0);                  // Disable USB Adapter update

            // The timer's first tick is dispatched on the UI thread only after this constructor
            // returns, so the tick handler sees a fully built window.
            TimerRimChangeStart();
            // A manual-mode request stored for this start is applied once and then cleared, so the
            // next launch opens in automatic mode again.
            if (m_FirmwareManager.IsManualUpdateEnableOnStartup())
            {
                // Window_Closing, the EUFE launch paths and SteeringWheelViaUsbInstructionShow
                // read this checkbox to tell manual mode from automatic mode.
                chkManualUpdateMode.IsChecked = true;
                m_FirmwareManager.ManualUpdateDisableOnStartup();
            }

            m_WebUpdate = new FSWebUpdate();
            // The handler is attached before NewVersionCheck runs, so a result reported by the
            // check is not missed.
            m_WebUpdate.FirmwareUpdateDetected += WebUpdate_FirmwareUpdateDetected;

            m_WebUpdate.NewVersionCheck();
        }

        /// <summary>
        /// The window handle exists only from this point on, so the device-change listener is
        /// created here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            // FSContainerDevice gets the window handle, and the static field makes it reachable
            // from the static WndProc.
            m_DeviceList = new FSContainerDevice(source.Handle);

            // Assigns the result of FindProductId to IsWheelRimVideoConnected and tests it in one
            // go; the video row is filled only when that id is present.
            if (m_Device.IsWheelRimVideoConnected = m_DeviceList.FindProductId("A702"))
            {
                BentleyVideoFirmwareInfoUpdate();
            }

            // The hook is added after m_DeviceList exists, because WndProc dereferences it for
            // every device-change message.
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Static because it writes to the static fields by ref. It never sets handled, so WPF
        /// continues processing each message normally.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            if (msg == 0x0219)   // WM_DEVICECHANGE
            {
                // OnDeviceChange updates the mode, the arrival flag and the XBO rim type in place;
                // TimerRimChange_Tick picks them up on its next tick.
                m_DeviceList.OnDeviceChange(msg, wParam, lParam, ref m_DeviceMode, ref m_bJalnerioDeviceDetected, ref m_XboModeSwType);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Enumerates the devices, waits briefly for their versions, then refreshes every row. It
        /// returns whether a wheel base was found, which is what WheelBaseConnectionCheck retries
        /// on.
        /// </summary>
        private bool Initialize()
        {
            bool bIsDeviceWheelBaseFound = false;

            bool bIsDevicePedalsFound = false;
            bool[] bIsDeviceUsbAdapterFound = new bool[UtilFirmwareVersion.MAX_USB_ADAPTER];

            // Enumerate fills the base flag and one flag per USB adapter index. The adapter array
            // has UtilFirmwareVersion.MAX_USB_ADAPTER entries.
            m_Device.Enumerate(ref bIsDeviceWheelBaseFound, ref bIsDevicePedalsFound, ref bIsDeviceUsbAdapterFound);

            int iRetry = 0;
            // Polls until every version is reported or the retry limit trips. iRetry runs from 0
            // to 10 with a 100 ms sleep each, so this waits at most about 1.1 s on the UI thread
            // before showing whatever was acquired.
            while (false == m_Device.AllFirmwareVersionsAcquired())   // wait until all device done populating data
            {
                if (iRetry > 10)
                {
                    break;  // abort in case of timeout
                }
                // These three device queries run on each pass so that AllFirmwareVersionsAcquired
                // gets a chance to turn true before the next check.
                m_Device.WheelDebugDataReportTrigger();
                m_Device.WheelButtonModuleDetectionRefresh();
                m_Device.HasWheelSettingsChanged();
                Thread.Sleep(100);

                ++iRetry;
            }
            BmeFirmwareVersionBugCheck();

            // The pedals flag is taken from m_Device after the wait loop rather than from the
            // local that Enumerate filled.
            DisplayInfoUpdate(bIsDeviceWheelBaseFound, m_Device.IsPedalsConnected, bIsDeviceUsbAdapterFound);

            // Callers use this to decide whether the base is reachable, for example after a flash
            // made it reboot.
            return bIsDeviceWheelBaseFound;
        }

        /// <summary>
        /// Order matters: ControlInitialize sets the layout and names, FirmwareVersionShow writes
        /// the installed versions, and FirmwareVersionSet writes the status texts and the final
        /// enabled state of the update button.
        /// </summary>
        private void DisplayInfoUpdate(bool IsDeviceWheelBaseFound,
            bool IsDevicePedalsFound, bool[] IsDeviceUsbAdapterFound)
        {
            ControlInitialize(IsDeviceWheelBaseFound);
            FirmwareVersionShow(IsDeviceWheelBaseFound, IsDevicePedalsFound, IsDeviceUsbAdapterFound);
            FirmwareVersionSet(IsDeviceWheelBaseFound, IsDevicePedalsFound, IsDeviceUsbAdapterFound);
        }

        /// <summary>
        /// Confirms or cancels the close, then resets the firmware manager flags, stops polling,
        /// releases the device and runs CplV2Launch.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reached when the constructor returned early for a second instance, so only the
            // logger is shut down.
            if (null == m_Device)
            {
                UtilLogger.Log("Window_Closing null == m_Device!", true);
                UtilLogger.Exit();
                return;
            }

            // In manual mode no exit warning is shown. Otherwise a true result from
            // PrivatePrematureExitCheck keeps the window open and leaves all state untouched.
            if (chkManualUpdateMode.IsChecked == false &&
                PrivatePrematureExitCheck())
            {
                e.Cancel = true;    // cancel closing in case of unexpected exit
                return;
            }

            // Unlike the constructor, closing sets the manual update flag to true while resetting
            // the downgrade level and the USB adapter mode.
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(true);
            m_FirmwareManager.FirmwareDowngradeLevelSet(0);          // Reset downgrade level flag
            m_FirmwareManager.UsbAdapterModeSet(0);                  // Disable USB Adapter update

            // The timer is stopped before Release so that no tick can call into a released device.
            m_DispatcherTimer.Stop();
            m_Device.Release();

            // Detaches from the static m_WebUpdate so that a late version result does not reach a
            // closed window.
            m_WebUpdate.FirmwareUpdateDetected -= WebUpdate_FirmwareUpdateDetected;
            m_FirmwareManager.CplV2Launch();

            UtilLogger.Exit();
        }

        /// <summary>
        /// Returns true to cancel closing. During an automatic run it asks with a red warning. When
        /// idle and not everything is current, it asks only if a base or USB pedals are attached.
        /// Answering No in either prompt returns true.
        /// </summary>
        private bool PrivatePrematureExitCheck()
        {
            UtilLogger.Log("PrivatePrematureExitCheck m_step=" + m_step, true);

            // Special case: Wheel Base is not found
            if (!m_Device.IsWheelBaseConnected && !m_Device.IsWheelRimVideoConnected)
            {
                UtilLogger.Log("PrivatePrematureExitCheck m_step=" + m_step +
                    ", m_Device.IsWheelBaseConnected=false!", true);
                return false;   // nothing to do, must be standalone Pedal device
            }
            // START and MAX themselves count as idle, so a finished or never-started run falls to
            // the up-to-date check below.
            if (m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.START &&
                m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX)
            {
                if (!m_FirmwareManager.CustomMessageBoxShow(this, "Premature exit warning:",
                    "Exiting in the middle of automatic update procedure is not recommended!" +
                    "\n\nAre you sure you want to exit now?\n\n",
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                    0, DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_RED, ref IsXCancelButtonPressed))
                {
                    return true;
                }
            }
            else
            {
                if (!m_Device.AllFirmwaresUpdated())
                {
                    // Outdated firmware on other devices alone does not trigger the prompt; it
                    // needs a base or USB-connected pedals.
                    if (m_Device.IsWheelBaseConnected || m_Device.IsPedalsConnectedViaUsb)
                    {
                        if (!m_FirmwareManager.CustomMessageBoxShow(this, "Not all firmwares are up to date.",
                            "Are you sure you want to exit now?\n\n",
                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,0, 0, ref IsXCancelButtonPressed))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Closes the device handles, waits 50 ms, then runs Initialize, which enumerates again and
        /// redraws every row. It returns whether a base was found.
        /// </summary>
        private bool RefreshFirmwareInfo()
        {
            m_Device.Release();
            Thread.Sleep(50);   // wait a bit between device open/close

            return Initialize();
        }

        // Show version and direct user to proper guides
        private void ControlInitialize(bool IsDeviceWheelBaseConnected)
        {
            // This method only enables the downgrade button; it is disabled by
            // btnUpdateFirmware_Click, the timer and the video step.
            if (IsDeviceWheelBaseConnected &&
                m_Device.IsFirmwareVersionWheelBaseUpdated && m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
            {
                btnDowngradeFirmware.IsEnabled = true;
            }
            // This is overwritten at the end of FirmwareVersionSet with the result of
            // AllFirmwaresUpdated.
            btnUpdateFirmware.IsEnabled = IsDeviceWheelBaseConnected;

            // Picture paths come from the device, so the images change with the detected models.
            // All three USB adapter images share one picture.
            imgWheelBase.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseGet(), UriKind.Relative));
            imgWheelBaseMotor.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseMotorGet(), UriKind.Relative));
            imgWheelBaseWQR.Source = new BitmapImage(new Uri(m_Device.PicWQRGet(), UriKind.Relative));
            imgWheelRim.Source = new BitmapImage(new Uri(m_Device.PicWheelRimGet(true), UriKind.Relative));
            imgWheelRimVideo.Source = new BitmapImage(new Uri(m_Device.PicWheelRimVideoGet(), UriKind.Relative));
            imgWheelRimModule.Source = new BitmapImage(new Uri(m_Device.PicWheelRimModuleGet(), UriKind.Relative));
            imgPedals.Source = new BitmapImage(new Uri(m_Device.PicPedalsGet(), UriKind.Relative));
            imgUsbAdapter.Source =
                imgUsbAdapter2.Source =
                imgUsbAdapter3.Source = new BitmapImage(new Uri(m_Device.PicUsbAdapterGet(), UriKind.Relative));

            // The wheel base panel follows the parameter rather than m_Device, so callers such as
            // the timer refresh, which pass true, keep it visible.
            pnlWheelBase.Visibility = (IsDeviceWheelBaseConnected) ? Visibility.Visible : Visibility.Collapsed;
            pnlWheelBaseMotor.Visibility = (m_Device.IsWheelBaseMotorFirmwareUpdateCapable) ? Visibility.Visible : Visibility.Collapsed;
            pnlWheelRimVideo.Visibility = (m_Device.IsWheelRimVideoConnected) ? Visibility.Visible : Visibility.Collapsed;
            pnlWheelRimModule.Visibility = (m_Device.IsWheelRimButtonModuleConnected) ? Visibility.Visible : Visibility.Collapsed;

            // Reapplies the manual or automatic button layout on every refresh, because enabled
            // states depend on the devices just enumerated.
            PrivateManualUpdateModeSettingSet(chkManualUpdateMode.IsChecked.Value);
            if (false == IsDeviceWheelBaseConnected)
            {
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBase, "[not connected]", Brushes.Black,
                    FontWeights.SemiBold, 16);
            }
            else
            {
                txtNameWheelBase.Text = m_Device.WheelBaseProductNameGet() + " Firmware: ";
            }
            // A base whose motor cannot be flashed gets its motor row collapsed to zero height,
            // and its info text is set to "[not applicable]".
            if (!m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
            {
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBaseMotor, "[not applicable]", Brushes.Black,
                    FontWeights.SemiBold, 16);
                // non updateable motor, hide it
                gridMain.RowDefinitions[PBL_ROW_WHEEL_BASE_MOTOR_FIRMWARE].Height = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                txtNameWheelBaseMotor.Text = m_Device.WheelBaseProductNameGet() + " Motor Firmware: ";
                // Restores the row, in case an earlier refresh with a different base collapsed it.
                gridMain.RowDefinitions[PBL_ROW_WHEEL_BASE_MOTOR_FIRMWARE].Height = new GridLength(1, GridUnitType.Star);
            }
             // non updateable Wheel Base, hide it
            if (!m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
            {
                // The WQR status row is hidden for bases that report no WQR update capability.
                string buf;
                buf = "[Only available for Jalnerio Direct Drive Wheel Bases]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBaseWQR, buf, Brushes.Black,
                    FontWeights.Regular, 12);
                gridMain.RowDefinitions[PBL_ROW_WHEEL_BASE_WQR_FIRMWARE_STATUS].Height = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                // Set Height (in case it was previously hidden)
                gridMain.RowDefinitions[PBL_ROW_WHEEL_BASE_WQR_FIRMWARE_STATUS].Height = new GridLength(1, GridUnitType.Star);
            }

            // The rim name follows the connection, and the rim version follows the update
            // capability; the video wheel branch below can override both.
            txtNameWheelRim.Visibility = m_Device.IsWheelRimConnected ? Visibility.Visible : Visibility.Collapsed;
            txtFirmwareVersionWheelRim.Visibility = m_Device.IsWheelRimFirmwareUpdateCapable ? Visibility.Visible : Visibility.Collapsed;

            if (!m_Device.IsWheelRimFirmwareUpdateCapable)
            {
                txtNameWheelRim.Text = m_Device.WheelRimProductNameGet(false, true) + " : No update required";
                string buf;
                buf = "[Formula V2, McLaren GT3 V1/V2, WRC, Podium Hub and CSL UH can be updated when connected to the Wheel Base]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRim, buf, Brushes.Black,
                    FontWeights.Regular, 12);
            }
            else
            {
                // A smaller font is used when SteeringWheelType is CSSWPVGT, otherwise 13.8.
                txtNameWheelRim.FontSize = FS_WHEEL_SWTYPE.CSSWPVGT == m_Device.SteeringWheelType ? 12.5 : 13.8;
                txtNameWheelRim.Text = m_Device.WheelRimProductNameGet(false, true) + " Firmware: ";
                // Passing null keeps the current text and only resets the style;
                // FirmwareVersionSet writes the actual status afterwards.
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRim, null, Brushes.Black,
                    FontWeights.SemiBold, 16);
            }

            // The video row is shown when the rim can take a video update or the video wheel is
            // attached over USB; otherwise it collapses.
            if (m_Device.IsWheelRimVideoUpdateCapable || m_Device.IsWheelRimVideoConnected)
            {
                gridMain.RowDefinitions[PBL_ROW_WHEEL_RIM_VIDEO_FIRMWARE].Height = new GridLength(1, GridUnitType.Star);
                if (!m_Device.IsWheelRimVideoConnected)
                {
                    string buf;
                    buf = "[To check if a new video is available, please connect the Bentley GT3 Steering Wheel directly to the PC using the USB-C cable]";
                    PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimVideo, buf, Brushes.Black,
                        FontWeights.Regular, 12);
                }
                else
                {
                    // This uses the static UtilDevice helpers with PSWBENT rather than m_Device,
                    // because the USB video wheel is not a rim on the base.
                    string name = WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT);
                    txtNameWheelRimVideo.Text = name + " Video Firmware: ";
                    imgWheelRim.Source = new BitmapImage(new Uri(PicWheelRimGet(FS_WHEEL_SWTYPE.PSWBENT), UriKind.Relative));

                    // If Bentley Wheel Video is connected, overrule wheel firmware display
                    txtNameWheelRim.Visibility = txtFirmwareVersionWheelRim.Visibility = Visibility.Visible;
                    // Runs after the generic rim lines above, so for the video wheel the rim row
                    // always shows the PSWBENT name and version.
                    txtNameWheelRim.Text = WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT) + " Firmware: ";
                }
            }
            else
            {
                gridMain.RowDefinitions[PBL_ROW_WHEEL_RIM_VIDEO_FIRMWARE].Height = new GridLength(0, GridUnitType.Star);
            }

            // Without a connected button module only the guidance text is shown; with one, the
            // name is set and the status is filled later by FirmwareVersionSet.
            if (!m_Device.IsWheelRimButtonModuleConnected)
            {
                string buf;
                buf = "[Button Module Endurance can be updated when connected to the Wheel base via ClubSport Universal Hub or Podium Hub]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimButtonModule, buf, Brushes.Black,
                    FontWeights.Regular, 12);
            }
            else
            {
                // Show BME firmware control
                txtNameWheelRimModule.Text = m_Device.WheelRimProductNameGet(true, false) +
                    " Firmware: ";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimButtonModule, null, Brushes.Black,
                    FontWeights.SemiBold, 16);
            }

            // The pedals guidance text is written unconditionally; FirmwareVersionSet replaces it
            // with a status only for USB-connected pedals.
            txtNamePedals.Text = m_Device.PedalsProductNameGet() + " Firmware: ";
            {
                string buf;
                buf = "[Podium Pedals, ClubSport Pedals V3 and CSL Elite Pedals LC can only be updated when connected to the PC directly via USB]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionPedals, buf, Brushes.Black,
                    FontWeights.Regular, 12);

                // Each adapter index 0 to 2 has its own row that is shown or collapsed
                // independently.
                if (m_Device.IsUsbAdapterConnected(0))
                {
                    // Show USB adapter #1 firmware control
                    txtNameUsbAdapter.Text = m_Device.UsbAdapterProductNameGet(0) + " Firmware: ";
                    gridMain.RowDefinitions[PBL_ROW_USB_ADAPTER_0_FIRMWARE].Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    gridMain.RowDefinitions[PBL_ROW_USB_ADAPTER_0_FIRMWARE].Height = new GridLength(0, GridUnitType.Star);
                }

                if (m_Device.IsUsbAdapterConnected(1))
                {
                    // Show USB adapter #2 firmware control
                    txtNameUsbAdapter2.Text = m_Device.UsbAdapterProductNameGet(1) + " Firmware: ";
                    gridMain.RowDefinitions[PBL_ROW_USB_ADAPTER_1_FIRMWARE].Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    gridMain.RowDefinitions[PBL_ROW_USB_ADAPTER_1_FIRMWARE].Height = new GridLength(0, GridUnitType.Star);
                }

                if (m_Device.IsUsbAdapterConnected(2))
                {
                    // Show USB adapter #3 firmware control
                    txtNameUsbAdapter3.Text = m_Device.UsbAdapterProductNameGet(2) + " Firmware: ";
                    gridMain.RowDefinitions[PBL_ROW_USB_ADAPTER_2_FIRMWARE].Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    gridMain.RowDefinitions[PBL_ROW_USB_ADAPTER_2_FIRMWARE].Height = new GridLength(0, GridUnitType.Star);
                }
            }
        }

        private void FirmwareVersionShow(bool IsDeviceWheelBaseFound,
            bool IsDevicePedalsFound, bool[] IsDeviceUsbAdapterFound)
        {
            // Display installed version
            if (IsDeviceWheelBaseFound)
            {
                string buf1, buf2, buf3, buf4, buf5;
                // Defaults are the major numbers only. The blocks below replace them with
                // four-part strings where the version needs it.
                buf1 = m_Device.FirmwareVersionWheelBase.Major.ToString();
                buf2 = m_Device.FirmwareVersionWheelBaseMotor.Major.ToString();
                // A base without WQR capability shows "n/a", but the semantic block below rewrites
                // buf3 either way.
                buf3 = !m_Device.IsWheelBaseWQRFirmwareUpdateCapable ? "n/a" : m_Device.FirmwareVersionWheelBaseWQR.Major.ToString();
                buf4 = m_Device.FirmwareVersionWheelSteeringWheel.Major.ToString();
                buf5 = m_Device.FirmwareVersionWheelButtonModule.Major.ToString();

                // Only bases with semantic versioning get four-part base, motor and WQR strings.
                if (m_Device.HasSemanticVersioning)
                {
                    if (m_Device.FirmwareVersionWheelBase.Minor > 0 ||
                        m_Device.FirmwareVersionWheelBase.Patch > 0 ||
                        m_Device.FirmwareVersionWheelBase.Revision > 0)
                    {
                        buf1 = m_Device.FirmwareVersionWheelBase.Major.ToString() + "." +
                            m_Device.FirmwareVersionWheelBase.Minor.ToString() + "." +
                            m_Device.FirmwareVersionWheelBase.Patch.ToString() + "." +
                            m_Device.FirmwareVersionWheelBase.Revision.ToString();
                    }

                    // Special update case: WB Motor Rev.0 plus Motor Rev.1 or delayed WheelBase Motor update
                    if (m_Device.FirmwareVersionWheelBase.Revision == 0 &&
                        m_Device.FirmwareVersionWheelBaseMotor.Revision > 0)
                    {
                        buf2 = m_Device.LatestFirmwareVersionWheelBaseMotor.Major.ToString() + "." +
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Minor.ToString() + "." +
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Patch.ToString() + "." +
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Revision.ToString();
                    }
                    else if (m_Device.FirmwareVersionWheelBaseMotor.Revision > 0)
                    {
                        buf2 = m_Device.FirmwareVersionWheelBaseMotor.Major.ToString() + "." +
                            m_Device.FirmwareVersionWheelBaseMotor.Minor.ToString() + "." +
                            m_Device.FirmwareVersionWheelBaseMotor.Patch.ToString() + "." +
                            m_Device.FirmwareVersionWheelBaseMotor.Revision.ToString();
                    }

                    if (m_Device.FirmwareVersionWheelBaseWQR.Major != 0 &&
                        m_Device.FirmwareVersionWheelBaseWQR.Minor == 0 &&
                        m_Device.FirmwareVersionWheelBaseWQR.Patch == 0 &&
                        m_Device.FirmwareVersionWheelBaseWQR.Revision == 0)
                    {
                        buf3 = m_Device.FirmwareVersionWheelBaseWQR.Major.ToString();
                    }
                    else
                    {
                        buf3 = m_Device.FirmwareVersionWheelBaseWQR.Major.ToString() + "." +
                            m_Device.FirmwareVersionWheelBaseWQR.Minor.ToString() + "." +
                            m_Device.FirmwareVersionWheelBaseWQR.Patch.ToString() + "." +
                            m_Device.FirmwareVersionWheelBaseWQR.Revision.ToString();
                    }
                }
                // EUFE rims always show four parts; other rims only when Minor, Patch or Revision
                // is non-zero.
                if (m_Device.IsSteeringWheelEufe ||
                    m_Device.FirmwareVersionWheelSteeringWheel.Minor > 0 ||
                    m_Device.FirmwareVersionWheelSteeringWheel.Patch > 0 ||
                    m_Device.FirmwareVersionWheelSteeringWheel.Revision > 0)
                {
                    buf4 = m_Device.FirmwareVersionWheelSteeringWheel.Major.ToString() + "." +
                        m_Device.FirmwareVersionWheelSteeringWheel.Minor.ToString() + "." +
                        m_Device.FirmwareVersionWheelSteeringWheel.Patch.ToString() + "." +
                        m_Device.FirmwareVersionWheelSteeringWheel.Revision.ToString();
                }
                // Only an EUFE button module shows a four-part version; others keep the major
                // number.
                if (m_Device.IsWheelModuleEufe)
                {
                    buf5 = m_Device.FirmwareVersionWheelButtonModule.Major.ToString() + "." +
                        m_Device.FirmwareVersionWheelButtonModule.Minor.ToString() + "." +
                        m_Device.FirmwareVersionWheelButtonModule.Patch.ToString() + "." +
                        m_Device.FirmwareVersionWheelButtonModule.Revision.ToString();
                }

                txtFirmwareVersionWheelBase.Text = buf1;
                txtFirmwareVersionWheelBaseMotor.Text = buf2;
                txtFirmwareVersionWheelBaseWQR.Text = buf3;
                txtFirmwareVersionWheelRim.Text = buf4;
                txtFirmwareVersionWheelRimButtonModule.Text = buf5;
            }
            // The video wheel fills the video row and also overwrites the rim row with its USB
            // steering wheel version, even if a rim on the base was written above.
            if (m_Device.IsWheelRimVideoConnected)
            {
                string buf = string.Format("{0}.{1}.{2}.{3}",
                    m_Device.FirmwareVersionWheelSwVideo.Major,
                    m_Device.FirmwareVersionWheelSwVideo.Minor,
                    m_Device.FirmwareVersionWheelSwVideo.Patch,
                    m_Device.FirmwareVersionWheelSwVideo.Revision);
                txtFirmwareVersionWheelRimVideo.Text = buf;
                buf = string.Format("{0}.{1}.{2}.{3}",
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Major,
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Minor,
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Patch,
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Revision);
                txtFirmwareVersionWheelRim.Text = buf;
            }
            // Pedals that are found but not on USB show "n/a", since their version is only read
            // over USB.
            if (IsDevicePedalsFound)
            {
                string buf = "n/a";

                if (m_Device.IsPedalsConnectedViaUsb)
                {
                    buf = m_Device.FirmwareVersionPedals;
                }
                txtFirmwareVersionPedals.Text = buf;
            }
            // The adapter flags come from the caller. Refresh paths that pass a fresh all-false
            // array leave the adapter version texts as they are.
            if (IsDeviceUsbAdapterFound[0])
            {
                txtFirmwareVersionUsbAdapter.Text = m_Device.FirmwareVersionUsbAdapter(0);
            }
            if (IsDeviceUsbAdapterFound[1])
            {
                txtFirmwareVersionUsbAdapter2.Text = m_Device.FirmwareVersionUsbAdapter(1);
            }
            if (IsDeviceUsbAdapterFound[2])
            {
                txtFirmwareVersionUsbAdapter3.Text = m_Device.FirmwareVersionUsbAdapter(2);
            }
        }

        /// <summary>
        /// Writes the status line ("up to date" or "V... is available") for each row from the
        /// latest known versions, then enables the update button if anything is outdated.
        /// </summary>
        private void FirmwareVersionSet(bool IsDeviceWheelBaseFound,
            bool IsDevicePedalsFound, bool[] IsDeviceUsbAdapterFound)
        {
            // Set status info
            if (IsDeviceWheelBaseFound)
            {
                string buf1, buf2, buf3, buf4, buf5;
                // Latest versions default to their major number, matching the installed display
                // rules of FirmwareVersionShow.
                buf1 = m_Device.LatestFirmwareVersionWheelBase.Major.ToString();
                buf2 = m_Device.LatestFirmwareVersionWheelBaseMotor.Major.ToString();
                buf3 = m_Device.LatestFirmwareVersionWheelBaseWQR.Major.ToString();
                buf4 = m_Device.LatestFirmwareVersionWheelRim.Major.ToString();

                buf5 = m_Device.LatestFirmwareVersionWheelRimButtonModule.Major.ToString();

                // With semantic versioning, base and motor always show four parts, whatever their
                // values.
                if (m_Device.HasSemanticVersioning)
                {
                    buf1 = m_Device.LatestFirmwareVersionWheelBase.Major.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelBase.Minor.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelBase.Patch.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelBase.Revision.ToString();
                    buf2 = m_Device.LatestFirmwareVersionWheelBaseMotor.Major.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Minor.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Patch.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Revision.ToString();

                    // On IsWheelBasePodiumDD bases the WQR latest version stays at the major
                    // number only.
                    if (!m_Device.IsWheelBasePodiumDD)     // No downgrade for Podium Direct Drive
                    {
                        buf3 = m_Device.LatestFirmwareVersionWheelBaseWQR.Major.ToString() + "." +
                            m_Device.LatestFirmwareVersionWheelBaseWQR.Minor.ToString() + "." +
                            m_Device.LatestFirmwareVersionWheelBaseWQR.Patch.ToString() + "." +
                            m_Device.LatestFirmwareVersionWheelBaseWQR.Revision.ToString();
                    }

                }
                // The rim format follows the installed rim version, or the EUFE flag, so the
                // status line uses the same style as the installed version.
                if (m_Device.FirmwareVersionWheelSteeringWheel.Minor > 0 ||
                    m_Device.FirmwareVersionWheelSteeringWheel.Patch > 0 ||
                    m_Device.FirmwareVersionWheelSteeringWheel.Revision > 0 ||
                    m_Device.IsSteeringWheelEufe)
                {
                    buf4 = m_Device.LatestFirmwareVersionWheelRim.Major.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelRim.Minor.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelRim.Patch.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelRim.Revision.ToString();
                }
                if (m_Device.LatestFirmwareVersionWheelRimButtonModule.Minor > 0 ||
                    m_Device.LatestFirmwareVersionWheelRimButtonModule.Patch > 0 ||
                    m_Device.LatestFirmwareVersionWheelRimButtonModule.Revision > 0)
                {
                    buf5 = m_Device.LatestFirmwareVersionWheelRimButtonModule.Major.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelRimButtonModule.Minor.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelRimButtonModule.Patch.ToString() + "." +
                        m_Device.LatestFirmwareVersionWheelRimButtonModule.Revision.ToString();
                }

                // The base status is always written when a base is found; motor, WQR, rim and
                // module statuses depend on capability or connection.
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBase,
                    m_Device.IsFirmwareVersionWheelBaseUpdated, buf1);

                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBaseMotor,
                        m_Device.IsFirmwareVersionWheelBaseMotorUpdated, buf2);
                }
                if (m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBaseWQR,
                        m_Device.IsFirmwareVersionWheelBaseWQRUpdated, buf3);
                }
                if (m_Device.IsWheelRimFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRim,
                        m_Device.IsFirmwareVersionWheelRimUpdated, buf4);
                }
                if (m_Device.IsWheelRimButtonModuleConnected)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimButtonModule,
                        m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated, buf5);

                    if (!m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated)
                    {
                        // The broken-firmware workaround button appears only for a module that is
                        // outdated and reported by IsBrokenBMRFw.
                        btnModuleUpdateBrokenFirmware.Visibility = m_Device.IsBrokenBMRFw() ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            // For the video wheel, both the video status and the rim status are computed from
            // PSWBENT data rather than from the base-attached rim.
            if (m_Device.IsWheelRimVideoConnected)
            {
                // Until the online check has delivered a video version, the row shows a blue
                // "checking" note; WebUpdate_FirmwareUpdateDetected later replaces it.
                if (m_WebUpdate.IsBentleyVideoVersionAcquired)
                {
                    string buf1 = string.Format("{0}.{1}.{2}.{3}",
                        m_Device.LatestFirmwareVersionWheelRimVideo.Major,
                        m_Device.LatestFirmwareVersionWheelRimVideo.Minor,
                        m_Device.LatestFirmwareVersionWheelRimVideo.Patch,
                        m_Device.LatestFirmwareVersionWheelRimVideo.Revision);

                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimVideo,
                        m_Device.IsFirmwareVersionWheelRimVideoUpdated, buf1);
                }
                else
                {
                    string buf = "Checking online, please wait...";
                    PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimVideo, buf, Brushes.Blue,
                        FontWeights.SemiBold, 16);
                }

                // The latest PSWBENT version comes from UtilFirmwareVersion with a default
                // installed version, so it does not depend on any rim on the base.
                FS_FIRMWARE_VERSION latestfingerPrint = UtilFirmwareVersion.LatestFirmwareVersionWheelRim(
                    FS_WHEEL_SWTYPE.PSWBENT, default(FS_FIRMWARE_VERSION), true);
                string fwUpd = string.Format("{0}.{1}.{2}.{3}",
                    latestfingerPrint.Major,
                    latestfingerPrint.Minor,
                    latestfingerPrint.Patch,
                    latestfingerPrint.Revision);
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRim,
                    UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(
                        FS_WHEEL_BASETYPE.UNINITIALIZED, FS_WHEEL_SWTYPE.PSWBENT,
                        m_Device.FirmwareVersionWheelSteeringWheelUsb,
                        true),
                        fwUpd);
            }
            // Pedals get a status only when connected over USB, matching the "n/a" rule in
            // FirmwareVersionShow.
            if (IsDevicePedalsFound && m_Device.IsPedalsConnectedViaUsb)
            {
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionPedals,
                    m_Device.IsFirmwareVersionPedalsUpdated, m_Device.LatestFirmwareVersionPedals);
            }
            if (IsDeviceUsbAdapterFound[0])
            {
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionUsbAdapter,
                    m_Device.IsFirmwareVersionUsbAdapterUpdated(0), m_Device.LatestFirmwareVersionUsbAdapter(0));
            }
            if (IsDeviceUsbAdapterFound[1])
            {
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionUsbAdapter2,
                    m_Device.IsFirmwareVersionUsbAdapterUpdated(1), m_Device.LatestFirmwareVersionUsbAdapter(1));
            }
            if (IsDeviceUsbAdapterFound[2])
            {
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionUsbAdapter3,
                    m_Device.IsFirmwareVersionUsbAdapterUpdated(2), m_Device.LatestFirmwareVersionUsbAdapter(2));
            }

            // Final word on the update button, overriding ControlInitialize; when every device is
            // current, the button is disabled.
            btnUpdateFirmware.IsEnabled = !m_Device.AllFirmwaresUpdated();
        }

        private void FirmwareVersionInfoUpdate(TextBlock txtInfo, bool IsUpdated, string LatestFirmware)
        {
            // Check if update needed
            if (IsUpdated || "0.0.0.0" == LatestFirmware)
            {
                string buf;
                buf = "Firmware is up to date!";
                PrivateTextBlockPropertySet(txtInfo, buf, Brushes.Green, FontWeights.SemiBold, 16);
            }
            else
            {
                string buf;
                buf = "Firmware V" + LatestFirmware + " is available!";
                PrivateTextBlockPropertySet(txtInfo, buf, Brushes.Red, FontWeights.SemiBold, 16);
            }
        }

        /// <summary>
        /// Null or empty text keeps the current text, so callers can restyle a line without
        /// changing its content.
        /// </summary>
        private void PrivateTextBlockPropertySet(TextBlock txtInfo, string text, SolidColorBrush Foreground,
            FontWeight FontWeight, int FontSize)
        {
            if (!(String.IsNullOrEmpty(text)))
            {
                txtInfo.Text = text;
            }
            txtInfo.Foreground = Foreground;
            txtInfo.FontWeight = FontWeight;
            txtInfo.FontSize = FontSize;
        }

        /// <summary>
        /// Retries RefreshFirmwareInfo until a base is found. With the default 20, it tries up to
        /// 20 times with 1 s sleeps, each try also costing up to about 1.15 s inside Initialize,
        /// all on the UI thread. On failure it can show guidance and collect logs.
        /// </summary>
        private bool WheelBaseConnectionCheck(int iWaitInSec = 20, bool bErrorMessageShow = true)
        {
            bool retValue = false;

            // A failed try sleeps 1 s even when it is the last one, so (7, false) can take about 7
            // s before returning false.
            for (int iRetryCount = 0; iRetryCount < iWaitInSec; iRetryCount++)
            {
                if (RefreshFirmwareInfo())
                {
                    retValue = true;
                    UtilLogger.Log("DeviceConnectionCheck true == bDeviceConnected", true);
                    break;
                }
                UtilLogger.Log("DeviceConnectionCheck...waiting", true);
                System.Threading.Thread.Sleep(1000);
            }
            // With bErrorMessageShow false, a failure returns false silently; callers use this for
            // optional re-detection, such as after XBO rim updates or failed recovery attempts.
            if (false == retValue)
            {
                if (bErrorMessageShow)
                {
                    UtilLogger.Log("ERROR: WheelBaseConnectionCheck DeviceConnectionCheck false == bDeviceConnected <---", true);
                    MessageBox.Show("Failed to detect Jalnerio Wheel Base or has been disconnected from PC!" +
                            Environment.NewLine + Environment.NewLine +
                            "Please note of the following details:" + Environment.NewLine +
                            " - Is the Tuning Menu still working properly?" + Environment.NewLine +
                            " - What is the color of the LED power indicator? Is it flashing?" + Environment.NewLine +
                            " - Is the Wheel Base listed in the Game Controllers Panel?" + Environment.NewLine + Environment.NewLine +
                            "Please close the Firmware Manager, restart the Wheel Base and retry the update." + Environment.NewLine + Environment.NewLine +
                            "If the problem persists, please contact JALNERIO support and send the latest \"JalnerioDiag_<date>_<time>.zip\" for analysis." +
                            Environment.NewLine + Environment.NewLine + "Click \"OK\" to show folder with \"JalnerioDiag_<date>_<time>.zip\"", "RalvaTia",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Logs are collected after the user dismisses the message, which tells them a
                    // diagnostics folder will be shown.
                    UtilLogger.LogsCollect();
                    return retValue;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Shows the pre-flash notes and captures whether the tuning menu will be saved. It returns
        /// false and resets m_step and m_ModeManualUpdate when the user declines. On success the
        /// wait screen stays up for the caller.
        /// </summary>
        private bool PrivateWheelBaseNoteShow(int iNoteDisplayDelay = 5)
        {
            string textNotes = string.Empty;
            bool IsUnplugRequired = false;

            // The console note is chosen from the base's PS flag first, then the rim's XBO flag.
            if (m_Device.IsWheelBasePS4Compatible)
            {
                textNotes += "- [PlayStation Version only] Wheel Base will reboot into PlayStation Mode after firmware update." + Environment.NewLine + Environment.NewLine;
            }
            else if (m_Device.IsWheelRimXboxOneCompatible)
            {
                textNotes += "- [Xbox Version only] Wheel Base will reboot into Xbox One Mode after firmware update." + Environment.NewLine + Environment.NewLine;
            }
            // Direct-drive bases need an unplug when the motor is outdated or a downgrade is
            // running; the flag goes to UpdatePromptShow.
            if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated || m_IsCurrentlyDowngradingFirmware)
            {
                if (m_Device.IsWheelBaseDD)
                {
                    IsUnplugRequired = true;
                }
            }
            WaitScreenDisplay(true);

            bool bOkCancel = true;
            if (m_Device.IsWheelBasePodiumDD &&
                m_Device.FirmwareVersionWheelBase.Major < 669 &&
                m_Device.FirmwareVersionWheelBase.Revision == 0)
            {
                bOkCancel = false;
            }

            // UpdatePromptShow also writes m_bTuningMenuSaveAndReload through its out parameter,
            // so the flag is decided here for the whole run.
            if (!m_FirmwareManager.UpdatePromptShow(this, "Please Note:", textNotes,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                iNoteDisplayDelay, out m_bTuningMenuSaveAndReload, m_Device.HasWheelBaseMultipleTopLevelCollection,
                IsUnplugRequired, 0, bOkCancel))
            {
                WaitScreenDisplay(false);
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                m_ModeManualUpdate = -1;
                return false;
            }
            // Overrides whatever the prompt returned, so no tuning menu save or reload happens for
            // the restricted case above.
            if (!bOkCancel)
            {
                m_bTuningMenuSaveAndReload = false;
            }
            return true;
        }

        /// <summary>
        /// Entry point of the automatic update. It handles one special base/motor combination,
        /// shows the changelog (which can cancel), shows optional notices, then starts the state
        /// machine.
        /// </summary>
        private void btnUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnUpdateFirmware_Click >> ", true);

            // The downgrade button stays off for the rest of the run; PrivateStepFinish re-enables
            // it when base and motor are current.
            btnDowngradeFirmware.IsEnabled = false;

            // Matches motor Major 0x26 together with base Major 669 to 672. For example, base 670
            // with that motor takes the two-pass path, where the base is flashed first at
            // downgrade level 1.
            if (0x26 == m_Device.FirmwareVersionWheelBaseMotor.Major &&
                m_Device.FirmwareVersionWheelBase.Major >= 669 && m_Device.FirmwareVersionWheelBase.Major <= 672)
            {
                m_FirmwareManager.CustomMessageBoxShow(this, "Please be informed: ",
    "Due to recent internal hardware communication changes,\n" +
    "your Podium Direct Direct will be updated first to Wheel Base firwmare V687 before being updated to the latest firmwares.\n\n",
    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                // Closing the notice with the X button cancels the whole update before any state
                // is changed.
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("btnUpdateFirmware_Click true == IsXCancelButtonPressed", true);
                    return; // exit update
                }

                // Level 1 and the flag make PrivateAutoFirmwareUpdateStart begin at
                // WHEEL_BASE_UPDATE; the timer later runs the motor update and resets the level to
                // 0.
                m_FirmwareManager.FirmwareDowngradeLevelSet(1);
                m_IsCurrentlyUpgradingFromPDDMotorV38 = true;
            }

            // Called with null arguments, which makes the changelog use a 10-step countdown;
            // declining it sets m_CancelUpdate, which the start method checks next.
            lnkViewChangelog_Click(null, null);
            if (m_Device.IsUpgradingFirmwareWithTMV2())
            {
                m_FirmwareManager.MessageTMV2Show(this);
            }

            // Only records the request; the warning itself is shown by PrivateStepFinish at the
            // end of the run.
            if (m_Device.IsPddUpgradingToSemanticVersioning())
            {
                m_bShowPddDowngradeWarning = true;
            }

            PrivateAutoFirmwareUpdateStart();
        }

        /// <summary>
        /// Chooses the first step from what is connected (base, then USB video wheel, then USB
        /// pedals, then USB adapters), locks the mode controls and kicks off
        /// PrivateFirmwareUpdateNextStep.
        /// </summary>
        private void PrivateAutoFirmwareUpdateStart()
        {
            UtilLogger.Log("btnUpdateFirmware_Click >> ", true);
            // A declined changelog stops here and also clears any downgrade level set earlier in
            // this click.
            if (m_CancelUpdate)
            {
                m_CancelUpdate = false;

                UtilLogger.Log("lnkViewChangelog_Click = false. Update Cancelled. ", true);
                m_FirmwareManager.FirmwareDowngradeLevelSet(0);
                return;
            }
            // Start update process
            if (m_Device.IsWheelBaseConnected)
            {
                // Refreshes device state before the step is chosen; its result is not checked
                // here, because each step checks the connection again.
                WheelBaseConnectionCheck();
                // The special case from btnUpdateFirmware_Click starts with the base, and this
                // assignment is overridden below only by the motor-capability branches.
                if (m_IsCurrentlyUpgradingFromPDDMotorV38)
                {
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                }
                else
                {
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                }

                // Motor capable and outdated (or downgrading) leaves the step at
                // WHEEL_BASE_MOTOR_UPDATE. Motor capable and current, or not capable, moves it to
                // WHEEL_BASE_UPDATE.
                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable &&
                    (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated || m_IsCurrentlyDowngradingFirmware))
                {
                    // On a base's first move to semantic versioning, the WQR is flashed first.
                    // PrivateStepWheelBaseWQRUpdate leaves m_step one past
                    // WHEEL_BASE_MOTOR_UPDATE, and btnNext_Click later restarts the update for the
                    // second pass.
                    if (!m_IsWqrAndMotorUpdatedToSemanticVersion &&
                        m_Device.HasSemanticVersioning && m_Device.IsFirstUpdateToSemanticVersioning)
                    {
                        m_IsCurrentlyUpdatingToSemanticVersion = true;
                        PrivateStepWheelBaseWQRUpdate();
                        PrivateFirmwareUpdateNextStep();
                        return;
                    }
                }
                else if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable && m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
                {
                    UtilLogger.Log("MainWindow::PrivateAutoFirmwareUpdateStart BaseMotorUpdated. step=WHEEL_BASE_UPDATE", true);
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                }
                else if (!m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
                {
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                }
            }
            else if (m_Device.IsWheelRimVideoConnected)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE;
            }
            else if (m_Device.IsPedalsConnectedViaUsb)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.PEDALS;
            }
            else if (m_Device.IsUsbAdapterConnected(0) || m_Device.IsUsbAdapterConnected(1) || m_Device.IsUsbAdapterConnected(2))
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            }
            // From here until PrivateStepFinish or a manual-mode end, the manual checkbox and the
            // update button stay disabled.
            chkManualUpdateMode.IsEnabled = false;
            btnUpdateFirmware.IsEnabled = false;

            // If no device branch matched, m_step keeps its previous value and the dispatcher
            // below finds nothing to run.
            PrivateFirmwareUpdateNextStep();

        }

        /// <summary>
        /// Dispatches m_step through a fixed sequence of checks. A helper that advances m_step lets
        /// the next matching block run in the same call, while a helper that returns false, or a
        /// block that returns, leaves the continuation to btnNext_Click, the timer, a page event or
        /// the download callback.
        /// </summary>
        private void PrivateFirmwareUpdateNextStep()
        {
            UtilLogger.Log("PrivateFirmwareUpdateNextStep >> " + m_step.ToString(), true);
            // After a motor flash, the level-3 downgrade raises the firmware manager's level. On
            // the second motor pass of that downgrade, the step jumps straight to motor
            // calibration.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_step)
            {
                if (!PrivateStepWheelBaseMotorUpdate()) { return; }

                if (m_IsCurrentlyDowngradingToPDDMotorV30)
                {
                    m_FirmwareManager.FirmwareDowngradeLevelSet(3);
                }
                // Special case: update with MOTOR V38 when Base FW is v668 or older. Applies to both Podium DD and Wheel Base too
                else if (!m_IsDowngradeToPDDMotorV30Finished)
                {
                    // Go to motor calibration after WB is updated to v669
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION;
                    m_IsDowngradeToPDDMotorV30Finished = true;
                }
            }

            // Common update methods, priortiy is just for consistency, NOT for specific device
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_step)
            {
                // The motor is flashed before the base whenever it is capable and outdated. If
                // that fails or is cancelled, the base is not touched.
                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable && !m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
                {
                    UtilLogger.Log("PrivateFirmwareUpdateNextStep updating MOTOR before WB update........", true);
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;

                    if (!PrivateStepWheelBaseMotorUpdate()) { return; }
                }

                // Returns right after starting the base flash; the base reboots, and the flow
                // resumes from the timer or from PrivateStepWheelBaseUpdate's own recursion when
                // no flash happened.
                PrivateStepWheelBaseUpdate();
                return;
            }

            // The console check may show a mode-switch picture and wait, or advance m_step when
            // the base is already in PC mode.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                PrivateStepWheelBaseConsoleCheck();
            }

            // The two special PDD runs stop after the console check; the timer then starts their
            // second motor pass.
            if (m_IsCurrentlyUpgradingFromPDDMotorV38 || m_IsCurrentlyDowngradingToPDDMotorV30)
            {
                return;
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION == m_step)
            {
                PrivateStepWheelBaseMotorCalibrate();
            }

            // This check follows every group of steps, so a manual action ends as soon as m_step
            // passes its last step.
            if (IsManualUpdateModeFinished(m_step))
            {
                return;
            }


            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step)
            {
                PrivateStepWheelBaseCenterCalibrate();
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.TUNING_MENU_RELOAD == m_step)
            {
                PrivateStepTuningMenuReload();
            }

            if (IsManualUpdateModeFinished(m_step))
            {
                return;
            }

            // Shifter calibration is only Podium Wheel Base feature but there is no harm running this for other Wheel Base
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step)
            {
                // A true result means the shifter picture is showing, and the gear in m_gear is
                // calibrated now; btnNext_Click handles the following gears.
                if (PrivateStepWheelBaseShifterCalibrate())
                {
                    m_Device.WheelBaseShifterCalibrate(m_gear);
                }
            }

            if (IsManualUpdateModeFinished(m_step))
            {
                return;
            }

            // A downgrade covers base, motor and calibrations only; once m_step is past
            // SHIFTER_CALIBRATION, the rim and accessory steps are skipped.
            if (m_IsCurrentlyDowngradingFirmware && m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION)
            {
                // Downgrade firmware finished
                FirmwareDowngradeFinished();
                return;
            }

            // Steering Wheel update ordering
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_step && !PrivateStepWheelBaseWQRUpdate())
            { return; }

            // Each of these helpers returns false when it needs to wait or has failed, which stops
            // the chain here.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_step && !PrivateStepWheelRimUpdate())
            { return; }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_step && !PrivateStepWheelRimModuleUpdate())
            { return; }

            // The USB video wheel steps follow the base-attached rim steps, so a USB-only video
            // wheel run reaches them directly.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE == m_step && !PrivateStepUsbWheelRimUpdate())
            { return; }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step && !PrivateStepUsbWheelRimVideoUpdate())
            { return; }

            // Common update methods, priortiy is just for consistency, NOT for specific device
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.PEDALS == m_step && !PrivateStepPedalsUpdate(m_Device.PedalsTypeGet()))
            {
                return;
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER == m_step && !PrivateStepUsbAdapterUpdate())
            {
                return;
            }

            // Reached only when the last helper advanced m_step to MAX within this call.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.MAX == m_step)
            {
                PrivateStepFinish();    // All devices done
            }
        }

        /// <summary>
        /// Flashes the wheel base. It shows the note prompt, optionally saves the tuning menu, puts
        /// the base into update mode by one of three routes, and waits for the updater window. It
        /// returns true only when that window appeared.
        /// </summary>
        public bool PrivateWheelBaseFirmwareUpdate(int iNoteDisplayDelay = 5)
        {
            UtilLogger.Log("--------------------------------->> WheelBaseFirmwareUpdate initiated", true);
            // Cleared up front so that a cancelled or failed attempt never leaves the "base
            // updated" flag set from an earlier run.
            m_bWheelBaseGetsUpdated = false;

            if (!PrivateWheelBaseNoteShow(iNoteDisplayDelay))
            {
                return false;
            }

            if (m_bTuningMenuSaveAndReload)
            {
                // Save current data before update
                m_Device.WheelTuningMenuDataSave();
            }

            // Store BME status, since the Wheel Base will restart to a state where the BME is not recognized, but it is actually connected
            m_IsBMEPreviouslyConnected = m_Device.IsWheelRimButtonModuleConnected;

            // CSW V1 Counterfit
            if (m_Device.IsWheelBaseCSWV1)
            {
                // CSW V1 bases go through a modal dialog instead of a device command; it returns
                // false when the base updater did not come up.
                if (!CSWV1UpdateModeSet())
                {
                    WaitScreenDisplay(false);
                    return false;
                }
            }
            else
            {
                // The EUFE updater is hidden in automatic mode and shown when manual mode is
                // checked.
                bool IsEufeAutomaticUpdateHide = chkManualUpdateMode.IsChecked == false;

                if (m_Device.IsWheelBaseEufe)
                {
                    m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.WB, IsEufeAutomaticUpdateHide);
                }
                else
                {
                    m_Device.WheelBaseBootloaderModeSet();
                }
            }
            // The window name to wait for depends on the route: EUFE bases use the EUFE updater,
            // all others the base updater.
            string driverWindowName = m_Device.IsWheelBaseEufe ? "FirmwareUpdaterEufe" : "FwClubSportBaseUpdater";
            if (!m_FirmwareManager.UpdaterWait(driverWindowName, 60))
            {
                // After a timeout the device is re-detected so that the rows reflect its state,
                // then the wait screen is removed.
                WheelBaseConnectionCheck();
                WaitScreenDisplay(false);
                UtilLogger.Log("PrivateWheelBaseFirmwareUpdate UpdaterWait for FwClubSportBaseUpdater failed!", true);
                return false;
            }

            WaitScreenDisplay(false);

            // Reset now, for some reason within "pagePSWBENTFirmwareUpdate::pctSteeringWheelVia..." didn't work
            m_bJalnerioDeviceDetected = false;
            // From here the timer may run its EUFE re-detection and the calibration steps apply.
            m_bWheelBaseGetsUpdated = true;

            UtilLogger.Log("<<--------------------------------- WheelBaseFirmwareUpdate ended", true);
            return true;
        }

        /// <summary>
        /// Shows the CSW V1 instructions modally. TimerRimChange_Tick closes the dialog when the
        /// "FwBaseUpdateWindow" updater appears, because dispatcher timer ticks keep running inside
        /// ShowDialog's message loop.
        /// </summary>
        private bool CSWV1UpdateModeSet()
        {
            UtilLogger.Log("CSWV1UpdateModeSet", true);
            m_CswV1dlg = new DlgWheelBaseV1();
            m_CswV1dlg.Owner = this;
            m_CswV1dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_CswV1dlg.ShowDialog();

            // Checked again after the dialog closes, because the user can also close it by hand
            // before the updater runs.
            bool IsCSWV1InUpdateMode = m_FirmwareManager.IsUpdaterRunning("FwBaseUpdateWindow");
            UtilLogger.Log("CSWV1UpdateModeSet IsCSWV1InUpdateMode = " + IsCSWV1InUpdateMode, true);

            return IsCSWV1InUpdateMode;
        }

        /// <summary>
        /// Starts the updater for the motor, WQR, rim, button module or USB video wheel and waits
        /// for its window. It returns false after showing guidance and collecting logs when the
        /// window does not appear. IsRecoveryAttempt only changes the wording of the failure text.
        /// </summary>
        private bool PrivateWheelBaseMotorOrRimUpdate(byte mode, bool IsRecoveryAttempt = false)
        {
            UtilLogger.Log("--------------------------------->> WheelBaseMotorOrRimUpdate initiated > MODE: " + mode, true);

            // Automatic mode hides the EUFE updater window; the USB wheel modes use
            // m_EufeUsbSteeringUpdateAuto instead.
            bool IsEufeAutomaticUpdateHide = chkManualUpdateMode.IsChecked == false;
            // On EUFE bases each target first re-reads its own version, so the updater starts from
            // current data.
            if (m_Device.IsWheelBaseEufe && JalnerioDevice.CDC_MODE.WQR == mode)
            {
                m_Device.EufeQrVersionRecheck();
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.QR, IsEufeAutomaticUpdateHide);
            }
            else if (m_Device.IsWheelBaseEufe && JalnerioDevice.CDC_MODE.STEERING_WHEEL == mode)
            {
                m_Device.EufeSwVersionRecheck();
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.SW, IsEufeAutomaticUpdateHide);
            }
            else if (m_Device.IsWheelBaseEufe && JalnerioDevice.CDC_MODE.BUTTON_MODULE == mode)
            {
                m_Device.EufeSwExtVersionRecheck();
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.SW_EXT, IsEufeAutomaticUpdateHide);
            }
            else if (m_Device.IsWheelRimVideoConnected && JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB == mode)
            {
                // USB video wheel modes require the video wheel to be connected; otherwise these
                // modes fall through to CDCModeSet.
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.USB_SW, m_EufeUsbSteeringUpdateAuto);
            }
            else if (m_Device.IsWheelRimVideoConnected && JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB == mode)
            {
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.USB_VIDEO, m_EufeUsbSteeringUpdateAuto);
            }
            else
            {
                // Non-EUFE devices are switched into update mode by a device command for the given
                // mode.
                m_Device.CDCModeSet(mode);
            }

            // The window name follows the device flags rather than the mode: if either the base is
            // EUFE or the video wheel is attached, the EUFE updater name is used.
            string driverWindowName =
                (!m_Device.IsWheelBaseEufe && !m_Device.IsWheelRimVideoConnected) ? "FwBaseMotorUpdater" :
                "FirmwareUpdaterEufe";
            if (!m_FirmwareManager.UpdaterWait(driverWindowName, 60))
            {
                UtilLogger.Log("ERROR: PrivateWheelBaseMotorOrRimUpdate failed! A problem has been encountered while starting Update Mode", true);
                string m = string.Empty;
                // Recovery failures tell the user to restart the base by hand; normal failures
                // list the checks to make before retrying.
                if (IsRecoveryAttempt)
                {
                    m = "Firmware Manager failed to recover and restart the " + Util.UpdateModeStringNameGet(mode) + " to Update Mode." +
                        Environment.NewLine + Environment.NewLine;
                    m += "Wheel Base must be manually restarted to return to normal mode." + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    m = "A problem has been encountered while starting Update Mode (" + Util.UpdateModeStringNameGet(mode) + ")." +
                        Environment.NewLine + Environment.NewLine;
                    m += "Please note of the following details:" + Environment.NewLine;
                    m += " - Is the Tuning Menu still working properly?" + Environment.NewLine;
                    m += " - What is the color of the LED power indicator? Is it flashing?" + Environment.NewLine;
                    m += " - Is the Wheel Base listed in the Game Controllers Panel?" + Environment.NewLine + Environment.NewLine;
                    m += "Please close the Firmware Manager, restart the Wheel Base and retry the update." + Environment.NewLine + Environment.NewLine;
                }
                m += "If the problem persists, please contact JALNERIO support and send the latest \"JalnerioDiag_<date>_<time>.zip\" for analysis." +
                    Environment.NewLine + Environment.NewLine;
                m += "Click \"OK\" to show folder with \"JalnerioDiag_<date>_<time>.zip\"";

                MessageBox.Show(m, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand);
                UtilLogger.LogsCollect();
                return false;
            }

            UtilLogger.Log("<<--------------------------------- WheelBaseMotorOrRimUpdate ended", true);
            return true;
        }

        /// <summary>
        /// Flashes USB pedals. PODIUMPEDALS use the EUFE updater, other types are put into
        /// bootloader mode. On a timeout the devices are re-enumerated and false is returned.
        /// </summary>
        private bool PrivatePedalsViaUsbUpdate()
        {
            UtilLogger.Log("PrivatePedalsViaUsbUpdate >>", true);

            bool IsEufeAutomaticUpdateHide = chkManualUpdateMode.IsChecked == false;
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS == m_Device.PedalsTypeGet())
            {
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.PEDALS, IsEufeAutomaticUpdateHide);
                // The pedal updaters are waited on with 10 as the argument, against 60 for the
                // base and motor updaters.
                if (!m_FirmwareManager.UpdaterWait("FirmwareUpdaterEufe", 10))
                {
                    RefreshFirmwareInfo();
                    UtilLogger.Log("PrivateStepUsbPedalsUpdate UpdaterWait for FirmwareUpdaterEufe failed!", true);
                    return false;
                }
            }
            else
            {
                m_Device.PedalsUsbBootloaderModeSet();
                if (!m_FirmwareManager.UpdaterWait("FwPedalsUpdater", 10))
                {
                    RefreshFirmwareInfo();
                    UtilLogger.Log("PrivateStepUsbPedalsUpdate UpdaterWait for FwPedalsUpdater failed!", true);
                    return false;
                }
            }
            UtilLogger.Log("PrivatePedalsViaUsbUpdate <<", true);
            return true;
        }

        /// <summary>
        /// Puts the USB adapter at index (0 to 2) into bootloader mode and waits for the adapter
        /// updater; on a timeout it re-enumerates and returns false.
        /// </summary>
        private bool PrivateUsbAdapterUpdate(int index)
        {
            UtilLogger.Log("PrivateUsbAdapterUpdate >> index:" + index, true);

            m_Device.UsbAdapterBootloaderModeSet(index);
            if (!m_FirmwareManager.UpdaterWait("FwClubSportUsbUpdater", 10))
            {
                RefreshFirmwareInfo();
                UtilLogger.Log("PrivateStepUsbPedalsUpdate UpdaterWait for FwClubSportUsbUpdater failed!", true);
                return false;
            }

            UtilLogger.Log("PrivateUsbAdapterUpdate <<", true);
            return true;
        }

        /// <summary>
        /// Shows or hides the instruction overlay and the Next button, swaps the picture when a Uri
        /// is given, and records which mode-switch instruction is showing.
        /// </summary>
        private void PrivateInstructionsPropertySet(Visibility visInstruction, Uri uriPicInstruction,
            Visibility visBtnNext, bool bBtnNextEnabled = true)
        {
            cnvInstruction.Visibility = visInstruction;
            picInstruction.Visibility = visInstruction;
            btnNext.Visibility = visBtnNext;

            // Focus moves to Next only when it is enabled; calibration steps pass false and enable
            // it later.
            btnNext.IsEnabled = bBtnNextEnabled;
            if (bBtnNextEnabled)
            {
                btnNext.Focus();
            }
            if (null != uriPicInstruction)
            {
                picInstruction.Source = new BitmapImage(uriPicInstruction);
            }

            // Recomputed on every call, so hiding the overlay with a null Uri, or showing the wait
            // picture, resets it to NONE.
            m_CurrentDisplayInstruction = PrivateCurrentDisplayInstructionSet(uriPicInstruction);
        }
        /// <summary>
        /// Classifies the instruction picture by substring: a path containing "XBO" maps to
        /// MODE_SWITCH_XB, one containing "TIP_PS4_TO_PC_MODE_CSL" to MODE_SWITCH_PS, anything else
        /// to NONE. "XBO" is tested first.
        /// </summary>
        private int PrivateCurrentDisplayInstructionSet(Uri uriPicInstruction)
        {
            if (null == uriPicInstruction)
            {
                return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
            }
            else if (uriPicInstruction.OriginalString.Contains("XBO"))
            {
                return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB;
            }
            else if (uriPicInstruction.OriginalString.Contains("TIP_PS4_TO_PC_MODE_CSL"))
            {
                return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS;
            }

            return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
        }

        /// <summary>
        /// Decides whether the base needs a console-to-PC mode switch before continuing. It returns
        /// the current m_DeviceMode so that the timer can tell when PC mode has been reached.
        /// </summary>
        private int PrivateStepWheelBaseConsoleCheck(int iWaitDeviceConnectionCheck = 2)
        {
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck >>", true);
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck m_DeviceMode:" + m_DeviceMode, true);
            // The wait screen is removed first so that the mode picture, or the next step, is
            // visible.
            WaitScreenDisplay(false);
            // Dispay PS mode transition prompt if needed
            if (FirmwareManager.MODE_PID.PS == m_DeviceMode)
            {
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing PS mode instruction", true);
                // The PS picture is shown without a Next button; the timer presses Next itself
                // once m_DeviceMode reports PC.
                Uri uri = new Uri(m_Device.PicPs4ToPcWheelRimGet(), UriKind.Relative);
                PrivateInstructionsPropertySet(Visibility.Visible, uri, Visibility.Collapsed);
            }
            else if (FirmwareManager.MODE_PID.XBO == m_DeviceMode)
            {
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing XBO mode instruction", true);
                // The XBO picture comes with a Next button, so the user confirms the switch.
                PrivateStepSWXboxModeChangePrompt();
            }
            else
            {
                // Already in PC mode: refresh the device data and move on in the same call chain.
                RefreshFirmwareInfo();
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck proceeding to next step", true);
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck <<", true);
            return m_DeviceMode;
        }

        /// <summary>
        /// Shows the XBO-to-PC picture for the rim type reported with the mode, and uses the button
        /// module snapshot once.
        /// </summary>
        private void PrivateStepSWXboxModeChangePrompt()
        {
            // The snapshot is cleared right after use, so a later XBO prompt in the same session
            // picks the picture without the module.
            string strBuf = UtilDevice.PicXboxToPcWheelRimGet(m_XboModeSwType, m_IsBMEPreviouslyConnected);
            m_IsBMEPreviouslyConnected = false;
            Uri uri = new Uri(strBuf, UriKind.Relative);
            PrivateInstructionsPropertySet(Visibility.Visible, uri, Visibility.Visible);
        }

        /// <summary>
        /// Shows center calibration when a rim is attached after a base flash. It waits briefly for
        /// the rim, then asks the user to attach one. Without a rim, or without a base flash, it
        /// advances m_step instead.
        /// </summary>
        private bool PrivateStepWheelBaseCenterCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate >>", true);
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate failed! false == DeviceConnectionCheck", true);
                return false;
            }
            // Display steering wheel state, if needed
            const int RETRY_COUNT_ROTATION_WHEEL_CALIBRATION = 3;
            // Three rounds: the first two sleep 50 ms and poll settings, and the third asks the
            // user to attach a rim and re-detects. Once a rim is seen, the remaining rounds do
            // nothing.
            for (int iRetryCount = 0; iRetryCount < RETRY_COUNT_ROTATION_WHEEL_CALIBRATION; iRetryCount++)
            {
                if (!m_Device.IsWheelRimConnected && m_bWheelBaseGetsUpdated)
                {
                    if (iRetryCount < RETRY_COUNT_ROTATION_WHEEL_CALIBRATION - 1)
                    {
                        UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate iRetryCount:" + iRetryCount, true);
                        System.Threading.Thread.Sleep(50);
                        if (m_Device.HasWheelSettingsChanged())
                        {
                            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate true == HasRimSettingsChanged", true);
                        }
                    }
                    else
                    {
                        m_FirmwareManager.CustomMessageBoxShow(this, "Steering wheel is not attached.",
                            "Please attach a steering wheel now to perform center calibration.\n\n" +
                            "Click 'OK' after a steering wheel has been attached.\n\n",
                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                        WheelBaseConnectionCheck();
                    }
                }
            }
            // The overlay keeps Next disabled until btnWheelBaseCenterCalibrate_Click runs the
            // calibration.
            if (m_Device.IsWheelRimConnected && m_bWheelBaseGetsUpdated)
            {
                // Display steering wheel calibration
                Uri uri = new Uri("Image/OTHERS/BLANK.jpg", UriKind.Relative);
                // A blank picture fills the instruction canvas while the separate rim image and
                // text panel carry the content.
                PrivateInstructionsPropertySet(Visibility.Visible, uri, Visibility.Visible, false);
                pnlTextWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                picRimWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                picRimWheelBaseCenterCalibrate.Source = new BitmapImage(new Uri(m_Device.PicWheelRimGet(false), UriKind.Relative));
                btnWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                btnWheelBaseCenterCalibrate.IsEnabled = true;
                SteeringWheelCentreAnimation();
                // In manual WQR mode the user may skip calibration, so Next is enabled at once and
                // relabelled.
                if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate)
                {
                    btnNext.IsEnabled = true;
                    txtBtnNext.Text = "S K I P";
                }
            }
            else
            {
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate <<", true);
            return true;
        }

        /// <summary>
        /// Restores the saved tuning menu if the prompt asked for it, stores the setting when the
        /// base was flashed, then advances m_step.
        /// </summary>
        private void PrivateStepTuningMenuReload()
        {
            UtilLogger.Log("PrivateStepTuningMenuReload >>", true);
            if (m_bTuningMenuSaveAndReload)
            {
                // Reload data saved before update
                m_Device.WheelTuningMenuDataReload();
            }
            if (m_bWheelBaseGetsUpdated)
            {
                m_Device.WheelTuningMenuSettingStore();
            }
            m_step++;
            UtilLogger.Log("PrivateStepTuningMenuReload <<", true);
        }

        /// <summary>
        /// Shows the picture for gear m_gear when an H-mode shifter is connected after a base
        /// flash, and returns true; otherwise it advances m_step and returns false. The caller and
        /// btnNext_Click drive the actual gear calibration.
        /// </summary>
        private bool PrivateStepWheelBaseShifterCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate >>", true);
            bool retValue = false;
            if (m_Device.IsShifterModeHConnected && m_bWheelBaseGetsUpdated)
            {
                // Display gear instruction (H mode only), if Wheel Base is found after update
                const int RETRY_COUNT_SETTINGS_CHANGE = 3;
                // Polls up to three times, 10 ms apart, so a shifter that drops out of H mode
                // after the reboot is noticed before the picture is shown.
                for (int iRetryCount = 0; iRetryCount < RETRY_COUNT_SETTINGS_CHANGE; iRetryCount++)
                {
                    UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate iRetryCount:" + iRetryCount, true);
                    System.Threading.Thread.Sleep(10);
                    if (m_Device.HasWheelSettingsChanged())
                    {
                        UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate true == HasWheelSettingsChanged", true);
                        if (!m_Device.IsShifterModeHConnected)
                        { break; }  // shifter mode lost, do not continue retry
                    }
                }

            }
            if (m_Device.IsShifterModeHConnected && m_bWheelBaseGetsUpdated)
            {
                Uri uri = new Uri(m_Device.PicShifterCalGet(m_gear), UriKind.Relative);
                PrivateInstructionsPropertySet(Visibility.Visible, uri, Visibility.Visible);
                btnShifterCalibrateSkip.Visibility = Visibility.Visible;
                retValue = true;
                // After gear 7 has been passed (m_gear 8), the button reads FINISH; the next click
                // leaves the calibration.
                if (m_gear > 7)
                {
                    txtBtnNext.Text = "F I N I S H";
                }
            }
            else
            {
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate <<", true);
            return retValue;
        }

        /// <summary>
        /// Flashes the base when it is outdated or a downgrade is running, then advances m_step.
        /// After a flash it leaves the wait screen up for the reboot; otherwise it recurses into
        /// PrivateFirmwareUpdateNextStep.
        /// </summary>
        private void PrivateStepWheelBaseUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseUpdate >>", true);
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseUpdate failed! false == DeviceConnectionCheck", true);
                WaitScreenDisplay(false);
                return;
            }
            if (m_Device.IsWheelBaseConnected)
            {
                m_IsWheelBaseIncludedInUpdates = true;
                // On a failed or declined flash, the manual checkbox is re-enabled and the
                // downgrade level reset, and m_step is left unchanged.
                if (!m_Device.IsFirmwareVersionWheelBaseUpdated || m_IsCurrentlyDowngradingFirmware)
                {
                    if (!PrivateWheelBaseFirmwareUpdate(5))
                    {
                        UtilLogger.Log("PrivateStepWheelBaseUpdate PrivateWheelBaseFirmwareUpdate failed!", true);
                        chkManualUpdateMode.IsEnabled = true;
                        m_FirmwareManager.FirmwareDowngradeLevelSet(0);
                        return;
                    }
                }
                m_step++;
            }
            // A started flash ends this call chain here, so nothing runs against a base that is
            // rebooting.
            if (m_bWheelBaseGetsUpdated)
            {
                WaitScreenDisplay(true);
            }
            else    // in case the Wheel Base does not get updated, initiate update for next device
            {
                PrivateFirmwareUpdateNextStep();
            }
            UtilLogger.Log("PrivateStepWheelBaseUpdate <<", true);
        }

        /// <summary>
        /// Handles the motor step. It fails when the base is gone, passes EUFE bases through
        /// unchanged, redirects bases that are not capable or already current, and otherwise
        /// flashes the motor after an info box and advances m_step.
        /// </summary>
        private bool PrivateStepWheelBaseMotorUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate >>", true);
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorUpdate failed! false == DeviceConnectionCheck", true);
                WaitScreenDisplay(false);
                return false;
            }
            else if (m_Device.IsWheelBaseEufe)
            {
                // EUFE bases return true without touching m_step.
                UtilLogger.Log("PrivateStepWheelBaseMotorUpdate IsWheelBaseEufe", true);
                return true;
            }

            else if (!m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
            {
                // Bases without an updatable motor go straight to the WQR step.
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
            }
            else if (m_Device.IsFirmwareVersionWheelBaseMotorUpdated && !m_IsCurrentlyDowngradingFirmware)
            {
                // Current motor (and no downgrade) hands over to the base step.
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
            }
            else
            {
                WaitScreenDisplay(true);
                string infoMsg = "Info:";
                string vendorMsg = " - " + m_Device.WheelBaseProductNameGet() + " Motor firmware will be updated." + Environment.NewLine;

                if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated || m_IsCurrentlyDowngradingFirmware)
                {
                    if (m_Device.IsWheelBasePodiumDD)
                    {
                        infoMsg += Environment.NewLine + Environment.NewLine + " - Fan may run at full speed after Motor firmware update." +
                            " Fan will return to normal speed after the Wheel Base firmware update.";
                    }
                }
                // Closing the info box with X aborts the whole run through PrivateStepFinish.
                m_FirmwareManager.CustomMessageBoxShow(this, infoMsg, vendorMsg,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("PrivateStepWheelBaseMotorUpdate true == IsXCancelButtonPressed", true);
                    PrivateStepFinish();    // exit update
                    WaitScreenDisplay(false);
                    return false;
                }

                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.MOTOR", true);
                if (!PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR))
                {
                    WaitScreenDisplay(false);
                    return false;
                }
                // Marks the motor as flashed so that PrivateStepWheelBaseMotorCalibrate will show
                // its overlay.
                m_bWheelBaseMotorGetsUpdated = true;
                m_step++;
            }

            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate m_step=" + m_step, true);
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate <<", true);
            return true;
        }

        /// <summary>
        /// Flashes the quick release on semantic-versioned bases when it is outdated and allowed.
        /// It makes the user remove the rim first, then waits for the reboot. It advances m_step
        /// whether or not a flash happened, and returns false only when the base is not found.
        /// </summary>
        private bool PrivateStepWheelBaseWQRUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate >>", true);

            m_Device.EufeQrVersionRecheck();
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseWQRUpdate failed! false == DeviceConnectionCheck", true);
                WaitScreenDisplay(false);
                return false;
            }
            // Bases without semantic versioning, or with a current WQR, skip straight to the
            // m_step++ below.
            if (m_Device.HasSemanticVersioning && !m_Device.IsFirmwareVersionWheelBaseWQRUpdated)
            {
                // Cannot update WQR firmware without Wheel Base firmware update first
                if (!m_Device.IsWheelBaseQRFirmwareUpdateAllowed)
                {
                    // When the base firmware does not yet allow a QR update, the user is told and
                    // the step is still counted as done.
                    MessageBox.Show("Cannot update the QR firmware." + Environment.NewLine +
                        "Wheel Base firmware must be updated first!" + Environment.NewLine + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    WaitScreenDisplay(true);
                    // Loops until the rim is removed: each pass shows a message, then re-detects,
                    // so the loop ends only after the user has detached the rim.
                    while (m_Device.IsWheelRimConnected)
                    {

                        if (m_Device.IsWheelRimConnected)
                        {
                            MessageBox.Show("Please remove the Steering Wheel before WQR firmware update." +
                                Environment.NewLine + Environment.NewLine +
                                "Click \"OK\" after removing the Steering Wheel to start WQR firmware update." +
                                Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }

                        WheelBaseConnectionCheck();
                        if (!m_Device.IsWheelRimConnected)
                        {
                            MessageBox.Show(m_Device.WheelBaseProductNameGet() + " Quick Release will be updated." +
                                Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            break;
                        }
                    }
                    // Do WQR update here
                    PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.WQR);

                    // WQR update triggers reboot. Continue update
                    WheelBaseConnectionCheck();

                    WaitScreenDisplay(false);

                }
            }

            // Runs on every path that got past the connection check.
            m_step++;   // proceed to next device

            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate m_step=" + m_step, true);
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate <<", true);
            return true;
        }

        /// <summary>
        /// Shows the motor sensor calibration overlay for direct-drive bases whose motor was just
        /// flashed and needs it. Otherwise it erases old calibration data on semantic,
        /// non-IsWheelBasePodiumDD bases and advances m_step.
        /// </summary>
        private bool PrivateStepWheelBaseMotorCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate >>", true);
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate failed! false == DeviceConnectionCheck", true);
                WaitScreenDisplay(false);
                return false;
            }
            WaitScreenDisplay(false);
            // All four conditions must hold; a motor left unflashed in this run
            // (m_bWheelBaseMotorGetsUpdated false) never shows the overlay.
            if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable &&
                m_Device.IsWheelBaseDD && m_Device.IsWheelBaseMotorCalibrationRequired && m_bWheelBaseMotorGetsUpdated)
            {
                PrivateInstructionsPropertySet(Visibility.Visible, null, Visibility.Visible, false);
                txtMotorSensorCalibrateStatus.Visibility = Visibility.Visible;
                txtMotorSensorCalibrateStatus.Text = "";
                btnMotorSensorCalibrate.Visibility = Visibility.Visible;
                btnMotorSensorCalibrate.IsEnabled = true;
                // Removing any earlier progress animation first lets Value = 0 take effect,
                // because an active animation overrides a local value.
                pbrMotorSensorCalibrate.BeginAnimation(ProgressBar.ValueProperty, null);
                pbrMotorSensorCalibrate.Visibility = Visibility.Visible;
                pbrMotorSensorCalibrate.Value = 0;

                picInstruction.Source = new BitmapImage(new Uri("Image/CAL/MOTOR_SENSOR_CAL.jpg", UriKind.Relative));
                picMotorSensorCalibrate.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseGet(), UriKind.Relative));
                picMotorSensorCalibrate.Visibility = Visibility.Visible;

                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate true == m_Device.CanFirmwareUpdateWheelMotor", true);
            }
            else
            {
                // Cleanup old calibration data
                if (m_Device.HasSemanticVersioning && !m_Device.IsWheelBasePodiumDD)
                {
                    m_Device.WheelMotorSensorCalibrationErase();
                }
                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate false == m_Device.CanFirmwareUpdateWheelMotor", true);
                // Without the overlay there is nothing to wait for, so the step ends here.
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate <<", true);
            return true;
        }

        /// <summary>
        /// Loop that handles, one per pass, an outdated button module, pedals or USB adapters, and
        /// otherwise the rim itself. It ends when DlgSteeringWheel confirms, when a USB-only rim
        /// hands over to its instruction page, or when an XBO rim does not reappear.
        /// </summary>
        private bool PrivateStepWheelRimUpdate()
        {
            UtilLogger.Log("PrivateStepWheelRimUpdate >>", true);

            bool bStepFinished = false;
            WaitScreenDisplay(true);
            while (true)
            {
                // The USB video wheel is handled by its own steps, so this step counts as finished
                // at once.
                if (m_Device.IsWheelRimVideoConnected)
                {
                    UtilLogger.Log("PrivateStepUsbWheelRimUpdate skipping... true == m_Device.IsWheelRimVideoConnected", true);
                    bStepFinished = true;
                    break;
                }

                // Versions are re-read on each pass, so a device flashed in the previous pass is
                // seen as current.
                m_Device.EufeSwVersionRecheck();
                m_Device.EufeSwExtVersionRecheck();
                if (!WheelBaseConnectionCheck())
                {
                    UtilLogger.Log("PrivateStepWheelRimUpdate failed! false == DeviceConnectionCheck", true);
                    return false;
                }
                else if (m_Device.IsWheelRimButtonModuleConnected && m_Device.IsWheelBaseButtonModuleUpdateCapable &&
                    !m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated && !m_Device.IsBrokenBMRFw())
                {
                    // Special case: Update Button Module immediately after Wheel Base FW update
                    UtilLogger.Log("PrivateStepWheelRimUpdate updating BME first...", true);
                    // Passing false keeps m_step unchanged, so the loop comes back here for the
                    // rim.
                    if (!PrivateStepWheelRimModuleUpdate(false))
                    {
                        return false;
                    }
                }
                else if (!m_Device.IsFirmwareVersionPedalsUpdated)
                {
                    // Special case: Update Pedals immediately after Wheel Base FW update
                    UtilLogger.Log("PrivateStepWheelRimUpdate updating Pedals first...", true);
                    // Pedals are flashed from within the rim step as well, again without advancing
                    // m_step.
                    if (!PrivateStepPedalsUpdate(m_Device.PedalsTypeGet(), false))
                    {
                        return false;
                    }
                }
                else
                {
                    // If any of the three adapters is outdated and the adapter updater started,
                    // the loop starts over; a failed start falls through to the rim handling.
                    if (!m_Device.IsFirmwareVersionUsbAdapterUpdated(0) ||
                        !m_Device.IsFirmwareVersionUsbAdapterUpdated(1) ||
                        !m_Device.IsFirmwareVersionUsbAdapterUpdated(2))
                    {
                        UtilLogger.Log("PrivateStepWheelRimUpdate updating USB adapter first...", true);
                        if (PrivateStepUsbAdapterUpdate(false))
                        {
                            continue;
                        }
                    }

                    // When there is nothing left to flash on the rim, DlgSteeringWheel lets the
                    // user confirm or swap rims; confirming ends the step, anything else
                    // re-enumerates and re-checks below.
                    if (!m_Device.IsWheelRimConnected ||
                        !m_Device.IsWheelRimFirmwareUpdateCapable || m_Device.IsFirmwareVersionWheelRimUpdated)
                    {
                        // Wheel Rim Firmware cannot be updated, display message
                        DlgSteeringWheel dlgSteeringWheel = new DlgSteeringWheel();
                        dlgSteeringWheel.Owner = this;
                        dlgSteeringWheel.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        bool? result = dlgSteeringWheel.ShowDialog();
                        if (true == result)
                        {
                            WaitScreenDisplay(false);
                            bStepFinished = true;
                            break;
                        }
                        RefreshFirmwareInfo();
                    }

                    // These messages explain why the rim was not flashed; the loop then runs
                    // again.
                    if (!m_Device.IsWheelRimConnected)
                    {
                        MessageBox.Show("Steering wheel is not connected." +
                            Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (m_Device.IsWheelRimConnected && !m_Device.IsWheelRimFirmwareUpdateCapable)
                    {
                        MessageBox.Show("Connected " + m_Device.WheelRimProductNameGet(false, true) +
                            " does not need firmware update." +
                            Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (m_Device.IsWheelRimConnected &&
                         m_Device.IsWheelRimFirmwareUpdateCapable && m_Device.IsFirmwareVersionWheelRimUpdated)
                    {
                        MessageBox.Show("Connected " + m_Device.WheelRimProductNameGet(false, true) +
                            " firmware is already up to date." +
                            Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (m_Device.IsWheelRimConnected)
                    {
                        if (m_Device.IsWheelRimFirmwareUpdateCapable)
                        {
                            if (!m_Device.IsFirmwareVersionWheelRimUpdated)
                            {
                                // Rims flashed over USB leave the automatic chain here; the
                                // instruction page's finished event calls
                                // PrivateFirmwareUpdateNextStep again.
                                if (m_Device.IsWheelRimViaUsbUpdate)
                                {
                                    UtilLogger.Log("PrivateStepWheelRimUpdate IsWheelRimViaUsbUpdate", true);
                                    m_EufeUsbSteeringUpdateAuto = true;
                                    SteeringWheelViaUsbInstructionShow();
                                    WaitScreenDisplay(false);
                                    return false;   // break from the update process and continue in pagePBMWFirmwareUpdate
                                }

                                string infoMsg = m_Device.WheelRimProductNameGet(false, true) + " firmware will be updated." +
                                    Environment.NewLine;

                                if (m_Device.IsWheelRimRumbleMotorsActive)
                                {
                                    infoMsg += Environment.NewLine + "PLEASE NOTE:" + Environment.NewLine +
"- For ClubSport Steering Wheel Formula V2 Xbox Version only, the rumble motors will be active during the steering wheel firmware update process." +
                                        Environment.NewLine + Environment.NewLine;
                                }
                                m_FirmwareManager.CustomMessageBoxShow(this, "Info:", infoMsg,
                                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                                if (IsXCancelButtonPressed)
                                {
                                    UtilLogger.Log("PrivateStepWheelRimUpdate true == IsXCancelButtonPressed", true);
                                    PrivateStepFinish();    // exit update
                                    WaitScreenDisplay(false);
                                    return false;
                                }

                                // Cleared before the flash so that the timer reacts only to the
                                // device arrival that follows it.
                                m_bJalnerioDeviceDetected = false;

                                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL", true);
                                // The result is not checked; the next pass re-reads the rim
                                // version to see whether the flash took.
                                PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL);

                                // WB restart only needs to be checked for XBox One wheels
                                if (m_Device.IsWheelRimXboxOneCompatible)
                                {
                                    // WheelBaseConnectionCheck fails when it is an automatic discovery during Manual Firmware mode.
                                    if (!WheelBaseConnectionCheck(7, false))
                                    {
                                        // An XBO rim that does not reappear within 7 attempts ends
                                        // the loop, which sends the flow to the console check
                                        // below.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only the confirmed or skipped paths advance m_step by one.
            if (bStepFinished)
            {
                m_step++;
                UtilLogger.Log("PrivateStepWheelRimUpdate <<", true);
                return true;
            }

            // auto continue to Xbox One switch mode in case it's connected
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            // Any other exit from the loop hands over to the console check, and the false result
            // stops PrivateFirmwareUpdateNextStep until the timer resumes it.
            return false;
        }

        /// <summary>
        /// Flashes the USB-connected video wheel's steering firmware when it is attached and
        /// outdated. It advances m_step in every case except an X-closed info box, which aborts the
        /// run.
        /// </summary>
        private bool PrivateStepUsbWheelRimUpdate()
        {
            UtilLogger.Log("PrivateStepUsbWheelRimUpdate >>", true);

            if (!m_Device.IsWheelRimVideoConnected)
            {
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimUpdate false == m_Device.IsWheelRimVideoConnected", true);
                return true;
            }

            // The check uses the PSWBENT type and the USB-reported version, independent of any
            // base type.
            if (UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(FS_WHEEL_BASETYPE.UNINITIALIZED,
                FS_WHEEL_SWTYPE.PSWBENT, m_Device.FirmwareVersionWheelSteeringWheelUsb,
                true))
            {
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimUpdate true == m_Device.IsFirmwareVersionWheelRimUpdated", true);
                return true;
            }

            string infoMsg = WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT) + " firmware will be updated." + Environment.NewLine;

            m_FirmwareManager.CustomMessageBoxShow(this, "Info:", infoMsg,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
            if (IsXCancelButtonPressed)
            {
                UtilLogger.Log("PrivateStepWheelRimUpdate true == IsXCancelButtonPressed", true);
                PrivateStepFinish();    // exit update
                WaitScreenDisplay(false);
                return false;
            }

            // Marks the updater start as automatic, which PrivateWheelBaseMotorOrRimUpdate passes
            // on to the EUFE updater.
            m_EufeUsbSteeringUpdateAuto = true;
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB);

            m_step++;
            UtilLogger.Log("PrivateStepUsbWheelRimUpdate <<", true);
            return true;
        }

        /// <summary>
        /// Asks before downloading the video image and starts the download. m_step stays at
        /// USB_WHEEL_RIM_VIDEO_UPDATE, and VideoDownloadCompleted advances it and continues the
        /// chain.
        /// </summary>
        private bool PrivateStepUsbWheelRimVideoUpdate()
        {
            UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate >>", true);

            if (!m_Device.IsWheelRimVideoConnected)
            {
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate false == m_Device.IsWheelRimVideoConnected", true);
                return true;
            }

            if (m_Device.IsFirmwareVersionWheelRimVideoUpdated)
            {
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate true == m_Device.IsFirmwareVersionWheelRimVideoUpdated", true);
                return true;
            }
            string device = WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT);

            string infoMsg = "Before updating " + device + " video, Firmware Manager will download the update file online." + Environment.NewLine + Environment.NewLine;
            infoMsg += "Depending on the speed of your internet connection, download time may vary." + Environment.NewLine + Environment.NewLine;
            infoMsg += "After the download has been completed, update will automatically start." + Environment.NewLine + Environment.NewLine;

            // Both Cancel and the X button abort the whole run.
            bool bOkPressed = m_FirmwareManager.CustomMessageBoxShow(this, "Video Update:", infoMsg,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                0, 0, ref IsXCancelButtonPressed);
            if (IsXCancelButtonPressed || false == bOkPressed)
            {
                UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed", true);
                PrivateStepFinish();    // exit update
                WaitScreenDisplay(false);
                return false;
            }

            VideoDownloadStart();

            // The update and downgrade buttons stay off while the download runs.
            btnUpdateFirmware.IsEnabled = false;
            btnDowngradeFirmware.IsEnabled = false;
            UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate <<", true);
            return true;
        }

        /// <summary>
        /// Flashes the button module when it and a rim are connected, the module is outdated and
        /// the base supports it. With bStepWheelRimUpdateFinished false (the call from the rim
        /// step), m_step is left alone.
        /// </summary>
        private bool PrivateStepWheelRimModuleUpdate(bool bStepWheelRimUpdateFinished = true)
        {
            UtilLogger.Log("PrivateStepWheelRimModuleUpdate >> bStepWheelRimUpdateFinished = " + bStepWheelRimUpdateFinished, true);
            m_Device.EufeSwExtVersionRecheck();
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelRimModuleUpdate failed! false == DeviceConnectionCheck", true);
                return false;
            }
            // Modules reported by IsBrokenBMRFw are skipped by the automatic flow;
            // btnModuleUpdateBrokenFirmware_Click offers the manual workaround.
            if (m_Device.IsBrokenBMRFw())
            {
                UtilLogger.Log("CLSDD with PBMR with FW 1.0.0.6 detected. Skip BMR auto-update!", true);
                if (bStepWheelRimUpdateFinished)
                {
                    m_step++;
                }
                UtilLogger.Log("PrivateStepWheelRimModuleUpdate <<", true);
                return true;    // skip Button Module update
            }
            // A module Major of 192 triggers a forced re-detection, polled up to four times 500 ms
            // apart (at most about 2 s) until the settings report a change.
            if (192 == m_Device.FirmwareVersionWheelButtonModule.Major) // we must enforce refreshing BME version
            {
                m_Device.WheelButtonModuleDetectionRefresh();
                for (int i = 0; i < 4; i++)
                {
                    if (m_Device.HasWheelSettingsChanged())
                    {
                        UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == HasRimSettingsChanged", true);
                        break;
                    }
                    UtilLogger.Log("PrivateStepWheelRimModuleUpdate HasRimSettingsChanged...waiting", true);
                    System.Threading.Thread.Sleep(500);
                }
            }
            BmeFirmwareVersionBugCheck();

            // BME is updateable, update it
            if (m_Device.IsWheelRimConnected && m_Device.IsWheelRimButtonModuleConnected &&
                !m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated)
            {
                // On a base that cannot flash modules, the user is told why, and the step still
                // continues.
                if (m_Device.IsWheelBaseButtonModuleUpdateCapable)
                {
                    string infoMsg = m_Device.WheelRimProductNameGet(true, false) + " firmware will be updated." + Environment.NewLine;

                    m_FirmwareManager.CustomMessageBoxShow(this, "Info:", infoMsg,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                    if (IsXCancelButtonPressed)
                    {
                        UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed", true);
                        PrivateStepFinish();    // exit update
                        WaitScreenDisplay(false);
                        return false;
                    }

                    UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.BUTTON_MODULE", true);
                    PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.BUTTON_MODULE);
                }
                else
                {
                    MessageBox.Show("Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive or CSW V2.5.",
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            UtilLogger.Log("PrivateStepWheelRimModuleUpdate <<", true);

            if (!bStepWheelRimUpdateFinished) { return true; }

            // auto continue to next Wheel Rim device
            m_step++;
            return true;
        }

        /// <summary>
        /// Flashes USB pedals after an info box when they are outdated. As with the module step, a
        /// false flag keeps m_step for the rim step's loop.
        /// </summary>
        private bool PrivateStepPedalsUpdate(uint PedalsType, bool bStepWheelRimUpdateFinished = true)
        {
            UtilLogger.Log("PrivateStepPedalsUpdate >>", true);

            // Base must have HIDUSB after plugging in USB, no special restart procedure needed
            if (!m_Device.IsFirmwareVersionPedalsUpdated)
            {
                string infoMsg = m_Device.PedalsProductNameGet() + " firmware will be updated." + Environment.NewLine;

                m_FirmwareManager.CustomMessageBoxShow(this, "Info:", infoMsg,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("PrivateStepPedalsUpdate true == IsXCancelButtonPressed", true);
                    PrivateStepFinish();    // exit update
                    WaitScreenDisplay(false);
                    return false;
                }
                PrivatePedalsViaUsbUpdate();
            }

            UtilLogger.Log("PrivateStepPedalsUpdate <<", true);

            if (!bStepWheelRimUpdateFinished) { return true; }

            // auto continue to next USB mode device
            m_step++;
            return true;
        }

        /// <summary>
        /// Flashes each outdated USB adapter in index order, asking before each. It stops at the
        /// first updater that fails to start. The return value reports that failure only when
        /// called from the rim step.
        /// </summary>
        private bool PrivateStepUsbAdapterUpdate(bool bStepWheelRimUpdateFinished = true)
        {
            UtilLogger.Log("PrivateStepUsbAdapterUpdate >>", true);
            bool bUpdaterStarted = true;
            WaitScreenDisplay(true);
            for (int adapterIndex = 0; adapterIndex < UtilFirmwareVersion.MAX_USB_ADAPTER; adapterIndex++)
            {
                if (m_Device.IsFirmwareVersionUsbAdapterUpdated(adapterIndex))
                {
                    continue;
                }

                string infoMsg = m_Device.UsbAdapterProductNameGet(adapterIndex) + " firmware will be updated." + Environment.NewLine;

                m_FirmwareManager.CustomMessageBoxShow(this, "Info:", infoMsg,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("PrivateStepUsbAdapterUpdate true == IsXCancelButtonPressed", true);
                    PrivateStepFinish();    // exit update
                    WaitScreenDisplay(false);
                    return false;
                }
                // Tells the firmware manager which adapter product is being flashed before
                // bootloader mode is entered.
                m_FirmwareManager.UsbAdapterModeSet(m_Device.UsbAdapterProductIdGet(adapterIndex));
                if(!PrivateUsbAdapterUpdate(adapterIndex))
                {
                    bUpdaterStarted = false;
                    break;
                }
                // Re-enumerating after each adapter makes the next index's updated flag current.
                RefreshFirmwareInfo();
            }

            WaitScreenDisplay(false);

            UtilLogger.Log("PrivateStepUsbAdapterUpdate <<", true);

            // The rim step uses this result: true makes it loop again, false lets it fall through
            // to the rim.
            if (!bStepWheelRimUpdateFinished) { return bUpdaterStarted; }

            // auto continue to next device
            m_step++;
            return true;
        }

        /// <summary>
        /// Ends a run or an aborted run. It re-detects the devices, shows the pending downgrade
        /// warning and the "all current" message, then resets every run flag and the downgrade
        /// level. If a base was part of the run and cannot be found, it returns before any reset.
        /// </summary>
        private void PrivateStepFinish()
        {
            UtilLogger.Log("PrivateStepFinish >>", true);

            // Runs that flashed a base wait for it with retries; other runs do a single refresh.
            if (m_IsWheelBaseIncludedInUpdates)
            {
                if (!WheelBaseConnectionCheck())
                {
                    UtilLogger.Log("PrivateStepFinish failed! false == DeviceConnectionCheck", true);
                    return;
                }
            }
            else
            {
                RefreshFirmwareInfo();
            }

            if (m_bShowPddDowngradeWarning)
            {
                m_FirmwareManager.DowngradeWarningShow(this);
            }

            // Suppressed during a downgrade, because FirmwareDowngradeFinished shows its own
            // closing message.
            if (m_Device.AllFirmwaresUpdated() && !m_IsCurrentlyDowngradingFirmware)
            {
                btnUpdateFirmware.IsEnabled = false;

                MessageBox.Show("All JALNERIO device(s) are now up to date!" + Environment.NewLine +
                    Environment.NewLine + "RalvaTia can now be closed." + Environment.NewLine, "RalvaTia",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // Back to idle, so the timer resumes its background refresh and
            // PrivatePrematureExitCheck treats the app as idle.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
            m_gear = -1;
            chkManualUpdateMode.IsEnabled = true;

            m_bWheelBaseGetsUpdated = false;
            m_bWheelBaseMotorGetsUpdated = false;
            m_IsWheelBaseIncludedInUpdates = false;
            m_IsWqrAndMotorUpdatedToSemanticVersion = false;
            m_IsCurrentlyUpdatingToSemanticVersion = false;

            m_IsCurrentlyUpgradingFromPDDMotorV38 = false;
            m_IsCurrentlyDowngradingToPDDMotorV30 = false;
            m_IsDowngradeToPDDMotorV30Finished = true;
            m_FirmwareManager.FirmwareDowngradeLevelSet(0);
            m_bShowPddDowngradeWarning = false;

            // Wheel Base and Motor are up to date, allow downgrade
            if (m_Device.IsFirmwareVersionWheelBaseUpdated && m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
            {
                btnDowngradeFirmware.IsEnabled = true;
            }

            UtilLogger.Log("PrivateStepFinish <<", true);
        }

        /// <summary>
        /// Shows or hides the semi-transparent "please wait" overlay. Because it passes the wait
        /// picture's Uri, it also resets m_CurrentDisplayInstruction to NONE.
        /// </summary>
        private void WaitScreenDisplay(bool bShow)
        {
            Visibility visInstruction = (bShow) ? Visibility.Visible : Visibility.Collapsed;
            Visibility visBtnNext = (bShow) ? Visibility.Collapsed : Visibility.Visible;

            Uri uri = new Uri("Image/OTHERS/TIP_PLEASE_WAIT.jpg", UriKind.Relative);
            PrivateInstructionsPropertySet(visInstruction, uri, visBtnNext);

            // Opacity 0.9 lets the window show faintly through the overlay; 1 restores it fully
            // for instruction pictures.
            cnvInstruction.Opacity = (bShow) ? 0.9 : 1;
        }

        /// <summary>
        /// Advances the flow when the user presses Next. It steps through the shifter gears, clears
        /// the calibration controls, ends a manual rim run at the console check, restarts the
        /// update for the second semantic pass, or advances m_step and dispatches the next step.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Shifter calibration
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step)
            {
                // Gears run from 0 to 8; each click calibrates the next gear and redraws the
                // picture, and returns without leaving the shifter step.
                if (m_gear < 8)
                {
                    m_Device.WheelBaseShifterCalibrate(++m_gear);
                    PrivateStepWheelBaseShifterCalibrate();
                    return;
                }
                else
                {
                    txtBtnNext.Text = "N E X T";
                }
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step)
            {
                txtBtnNext.Text = "N E X T";
            }

            // Hides the overlay and Next with a null picture, which also clears the recorded
            // mode-switch instruction.
            PrivateInstructionsPropertySet(Visibility.Collapsed, null, Visibility.Collapsed);

            // Reset wheel base calibration prompt picture
            if (Visibility.Visible == btnWheelBaseCenterCalibrate.Visibility)
            {
                btnWheelBaseCenterCalibrate.Visibility = Visibility.Collapsed;
                picRimWheelBaseCenterCalibrate.Visibility = Visibility.Collapsed;
                pnlTextWheelBaseCenterCalibrate.Visibility = Visibility.Collapsed;
            }
            if (Visibility.Visible == btnShifterCalibrateSkip.Visibility)
            {
                btnShifterCalibrateSkip.Visibility = Visibility.Collapsed;
            }
            if (Visibility.Visible == btnMotorSensorCalibrate.Visibility)
            {
                btnMotorSensorCalibrate.Visibility = Visibility.Collapsed;
            }
            if (Visibility.Visible == pbrMotorSensorCalibrate.Visibility)
            {
                pbrMotorSensorCalibrate.Visibility = Visibility.Collapsed;
            }
            if (Visibility.Visible == txtMotorSensorCalibrateStatus.Visibility)
            {
                txtMotorSensorCalibrateStatus.Visibility = Visibility.Collapsed;
            }
            if (Visibility.Visible == picMotorSensorCalibrate.Visibility)
            {
                picMotorSensorCalibrate.Visibility = Visibility.Collapsed;
            }

            // A manual rim update that was parked at the console check (by
            // btnManualRimUpdateFirmware_Click for XBO rims) ends here and returns to idle.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                m_ModeManualUpdate = -1;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                return;
            }
            // The end of the WQR-first pass: mark it done and rerun the full update click, which
            // now takes the normal motor and base path.
            if (!m_IsWqrAndMotorUpdatedToSemanticVersion && m_IsCurrentlyUpdatingToSemanticVersion &&
                m_Device.HasSemanticVersioning && m_Device.IsFirstUpdateToSemanticVersioning)
            {
                m_IsWqrAndMotorUpdatedToSemanticVersion = true;
                m_IsCurrentlyUpdatingToSemanticVersion = false;
                btnUpdateFirmware_Click(null, null);
                return;
            }

            // Moves past the step whose instruction was just confirmed; reaching MAX here ends the
            // run without calling PrivateStepFinish.
            m_step++;
            if (m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX)
            {
                // Go to next step
                PrivateFirmwareUpdateNextStep();
            }
        }

        /// <summary>
        /// Returns true, and resets to idle after re-detecting the base, once m_step has passed the
        /// last step of the active manual mode. For example, in manual WHEEL_BASE_MOTOR_UPDATE
        /// mode, any step after WHEEL_BASE_MOTOR_CALIBRATION finishes it.
        /// </summary>
        private bool IsManualUpdateModeFinished(int CurrentStep)
        {
            bool bFinished = false;
            // Manual base updates run through the console check, calibrations and tuning reload,
            // and finish once m_step passes SHIFTER_CALIBRATION.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION < CurrentStep)
            {
                bFinished = true;

                if (false==m_bShowPddDowngradeWarning && m_Device.IsPddUpgradingToSemanticVersioning())
                {
                    m_FirmwareManager.DowngradeWarningShow(this);
                }
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION < CurrentStep)
            {
                bFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION < CurrentStep)
            {
                bFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate)
            {
                // Manual rim updates finish at the first check, whatever the step.
                bFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE < CurrentStep)
            {
                bFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.PEDALS == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.PEDALS < CurrentStep)
            {
                bFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER < CurrentStep)
            {
                bFinished = true;
            }

            if (bFinished)
            {
                WheelBaseConnectionCheck();
                m_ModeManualUpdate = -1;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                chkManualUpdateMode.IsEnabled = true;
            }

            return bFinished;
        }

        /// <summary>
        /// Starts motor sensor calibration once no rim is attached, and animates the progress bar
        /// from 0 to 200 over 36 s. It is linear, so the bar passes 100 after about 18 s, which is
        /// when the ValueChanged handler enables Next.
        /// </summary>
        private void btnMotorSensorCalibrate_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnMotorSensorCalibrate_Click >>", true);
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("btnMotorSensorCalibrate_Click failed! false == DeviceConnectionCheck", true);
                return;
            }

            // The user gets one chance to remove the rim; if it is still detected after the
            // refresh, calibration is not started.
            if (m_Device.IsWheelRimConnected)
            {
                MessageBox.Show("Click \"OK\" after removing the Steering Wheel to start Motor Sensor calibration."
                    + Environment.NewLine, "RalvaTia",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);

                RefreshFirmwareInfo();
                if (m_Device.IsWheelRimConnected)
                {
                    return;
                }
            }
            pbrMotorSensorCalibrate.Value = 0;

            // original wb_motor_updater is 36 seconds
            Duration duration = new Duration(TimeSpan.FromSeconds(36));
            DoubleAnimation doubleanimation = new DoubleAnimation(200.0, duration);

            btnMotorSensorCalibrate.IsEnabled = false;
            // The calibration command is sent before the animation begins; the bar is time-based
            // and does not read progress from the device.
            m_Device.WheelBaseMotorCalibrationStart();
            pbrMotorSensorCalibrate.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
            UtilLogger.Log("btnMotorSensorCalibrate_Click <<", true);
        }

        /// <summary>
        /// Mirrors the animated value as a percentage and unlocks Next at 100. Clearing the motor
        /// flag keeps a later motor calibration step from showing the overlay again.
        /// </summary>
        private void pbrMotorSensorCalibrate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int progress = (int)pbrMotorSensorCalibrate.Value;
            txtMotorSensorCalibrateStatus.Text = "Status: " + progress + "%";
            if (progress >= 100)
            {
                btnNext.IsEnabled = true;
                btnNext.Focus();
                m_bWheelBaseMotorGetsUpdated = false;

            }
        }

        /// <summary>
        /// After confirmation, setting m_gear to 8 makes btnNext_Click skip the remaining gears and
        /// continue the flow.
        /// </summary>
        private void btnShifterCalibrateSkip_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you really want to skip the shifter calibration?" +
                Environment.NewLine + Environment.NewLine +
                "NOTE: Shifter can also be calibrated later in Jalnerio Wheel Property Page \"Settings\" tab." , "RalvaTia",
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (MessageBoxResult.No == result)
            {
                return;
            }
            m_gear = 8;
            btnNext_Click(null, null);
        }

        /// <summary>
        /// Runs center calibration once and unlocks Next; disabling the button prevents a second
        /// run on the same screen.
        /// </summary>
        private void btnWheelBaseCenterCalibrate_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnWheelBaseCenterCalibrate_Click", true);
            m_Device.WheelBaseCenterCalibrate();
            btnNext.IsEnabled = true;
            btnNext.Focus();
            btnWheelBaseCenterCalibrate.IsEnabled = false;

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate)
            {
                txtBtnNext.Text = "N E X T";
            }
        }

        /// <summary>
        /// Manual base flash. The button's preview handler shows the wait screen before this runs,
        /// so each early exit hides it again. On success the flow continues from
        /// CONSOLE_COMPATIBILITY_CHECK through the calibrations, until IsManualUpdateModeFinished
        /// ends it.
        /// </summary>
        private void btnManualBaseUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualBaseUpdateFirmware_Click", true);

            // Re-detects the base first, so the IsWheelBasePodiumDD check below uses current data.
            WheelBaseConnectionCheck();
            if (m_Device.IsWheelBasePodiumDD && !m_FirmwareManager.CustomMessageBoxShow(this, "Podium Direct Drive",
                "IMPORTANT [For Advance Users only!]:\n\nFor wheel base firmware UPGRADE from " +
                "V692(or older) going to latest 3.0.0.1+(or newer), make sure the Wheel Base Motor firmware has been updated first!\n\nIncorrect firmware flash will risk bricking of the wheel base." +
                "\n\nIMPORTANT: For all firmware upgrade, we recommend using the \"UPDATE\" button instead.\n\n" +
                "***\n\nFor wheel base firmware DOWNGRADE to V692(or older),\n" +
                "Wheel Base Motor firmware MUST be downgraded first to V42 or older.\n\nIncorrect firmware flash will risk bricking of the wheel base.\n\n" +
                "***\n\nAre you sure you want to continue?\n",
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO, 0, DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_ORANGE, ref IsXCancelButtonPressed))
            {
                WaitScreenDisplay(false);
                return;
            }

            m_gear = -1;
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
            chkManualUpdateMode.IsEnabled = false;
            if (m_Device.IsUpgradingFirmwareWithTMV2())
            {
                m_FirmwareManager.MessageTMV2Show(this);
            }

            if (!PrivateWheelBaseFirmwareUpdate(0))
            {
                WaitScreenDisplay(false);
                return;
            }

            // Resumed by the timer after the base reboots; the reset arrival flag ensures that
            // only a later arrival counts.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            m_bJalnerioDeviceDetected = false;
            if (m_bWheelBaseGetsUpdated)
            {
                WaitScreenDisplay(true);
            }
            else
            {
                PrivateFirmwareUpdateNextStep();
            }
        }

        /// <summary>
        /// Manual motor flash, then motor calibration through the state machine. On
        /// IsWheelBasePodiumDD bases whose motor is already current, a downgrade warning must be
        /// accepted first.
        /// </summary>
        private void btnManualMotorUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualMotorUpdateFirmware_Click", true);

            WheelBaseConnectionCheck();
            if( m_Device.IsWheelBasePodiumDD && m_Device.IsFirmwareVersionWheelBaseMotorUpdated && !m_FirmwareManager.CustomMessageBoxShow(this, "Podium Direct Drive",
                "IMPORTANT [For Advance Users only!]:\n\nFor wheel base firmware downgrade to V692 or older,\n" +
                "Motor firmware MUST be downgraded first to V42 or lower.\n\nIncorrect firmware flash will risk bricking of the wheel base.\n\n" +
                "Are you sure you want to continue?\n\n",
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO, 0, DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_ORANGE, ref IsXCancelButtonPressed))
            {
                WaitScreenDisplay(false);
                return;
            }
            // The info box appears only for direct-drive bases with an outdated motor; the X
            // button aborts there.
            if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated && m_Device.IsWheelBaseDD)
            {
                string infoMsg = "Info:" + Environment.NewLine + Environment.NewLine;
                if (m_Device.IsWheelBasePodiumDD)
                {
                    infoMsg += " - Fan may run at full speed after Motor firmware update. Fan will return to normal speed after the Wheel Base firmware update.";
                }
                string vendorMsg = " - " + m_Device.WheelBaseProductNameGet() + " Motor firmware will be updated." + Environment.NewLine;

                m_FirmwareManager.CustomMessageBoxShow(this, infoMsg, vendorMsg,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("btnManualMotorUpdateFirmware_Click true == IsXCancelButtonPressed", true);
                    WaitScreenDisplay(false);
                    return; // exit update
                }
            }
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;

            UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.MOTOR", true);
            // The updater result is not checked; the calibration step re-detects the base and
            // decides on its own.
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR);
            m_bWheelBaseMotorGetsUpdated = true;
            // With m_ModeManualUpdate set to the motor mode, the run ends once m_step passes
            // WHEEL_BASE_MOTOR_CALIBRATION.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION;
            PrivateFirmwareUpdateNextStep();
        }


        /// <summary>
        /// Manual video update. Yes starts the updater with an empty file path, No downloads the
        /// image first (and VideoDownloadCompleted asks before flashing), and Cancel does nothing.
        /// </summary>
        private void btnManualRimVideoUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualRimVideoUpdateFirmware_Click", true);

            if(!m_Device.IsWheelRimVideoConnected)
            {
                WaitScreenDisplay(false);
                return;
            }

            string device = WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT);
            MessageBoxResult result = MessageBox.Show("Is the image file for " + device + " video already downloaded?" +
                Environment.NewLine + Environment.NewLine +
                "Click \"Yes\" to start Firmware Updater" + Environment.NewLine + Environment.NewLine +
                "Click \"No\" to start download of the image file" + Environment.NewLine + Environment.NewLine,
                "RalvaTia", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (MessageBoxResult.Cancel == result)
            {
                WaitScreenDisplay(false);
                return;
            }
            else if (MessageBoxResult.No == result)
            {
                ManualControlsDisabled(true);

                // Waits up to 5 s for the online check to report a video version before the
                // download starts.
                for (int i = 0; i < 5; i++)
                {
                    if (m_WebUpdate.IsBentleyVideoVersionAcquired)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                VideoDownloadStart();
                return;
            }

            // An empty path is passed to the updater for the "already downloaded" case, instead of
            // a stale downloaded path.
            m_FirmwareManager.BentleyVideoFilePathSet("");
            // Start driver update
            m_EufeUsbSteeringUpdaterShow = false;
            m_EufeUsbSteeringUpdateAuto = false;
            WaitScreenDisplay(false);
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB);
            // Reads the video wheel version again for the video target and redraws the rows.
            BentleyVideoFirmwareInfoUpdate(FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE);
        }

        /// <summary>
        /// Starts an asynchronous download of m_WebUpdate.LinkToZip into the user's downloads
        /// folder and shows the progress panel. WebClient raises its events through the UI thread's
        /// context when started from it, so the handlers can touch controls.
        /// </summary>
        private void VideoDownloadStart()
        {
            WebClient client = new WebClient();
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(VideoDownloadCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(VideoDownloadProgressChanged);
            string destinationFile = Path.GetFileName(m_WebUpdate.LinkToZip);
            // For links that match the host check on this line, the query is cut at the last '?'.
            // For example, "video.zip?dl=1" becomes "video.zip".
            destinationFile = m_WebUpdate.LinkToZip.Contains("dropbox") ? destinationFile.Remove(destinationFile.LastIndexOf("?")) : destinationFile;
            // The file name is kept, so a later download of the same link writes to the same path.
            m_BentleyVideoFileDownload = Environment.ExpandEnvironmentVariables("%userprofile%\\downloads\\" + destinationFile);

            client.DownloadFileAsync(new Uri(m_WebUpdate.LinkToZip), m_BentleyVideoFileDownload);

            pnlVideoDownload.Visibility = Visibility.Visible;
            WaitScreenDisplay(false);
        }

        /// <summary>
        /// Copies the reported percentage to the bar and the label.
        /// </summary>
        private void VideoDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            int progress = e.ProgressPercentage;
            pbrVideoFileDownload.Value = progress;
            txtDownloadProgress.Text = progress + "%";
        }

        /// <summary>
        /// Finishes the video download. On error or cancel it hides the panel and ends an automatic
        /// run. On success it resolves the file to flash (extracting zips), asks first only in
        /// manual mode, runs the updater, refreshes, and resumes the automatic chain.
        /// </summary>
        private void VideoDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Cancelled || null != e.Error)
            {
                UtilLogger.Log("VideoDownloadCompleted failed! " + e.Error, true);
                pnlVideoDownload.Visibility = Visibility.Collapsed;
                // Only the automatic video step is aborted; a manual download just re-enables the
                // controls.
                if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
                {
                    PrivateStepFinish();    // exit update
                }
                ManualControlsDisabled(false);
                WaitScreenDisplay(false);
                return;
            }

            WaitScreenDisplay(true);
            // Start driver update
            m_EufeUsbSteeringUpdaterShow = false;
            m_EufeUsbSteeringUpdateAuto = false;
            string device = WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT);
            string infoMsg = "Image file for " + device + " has been downloaded." + Environment.NewLine + Environment.NewLine;
            infoMsg += "Start update now?" + Environment.NewLine + Environment.NewLine;

            // A zip is extracted into a new folder beside it, and the updater is pointed at
            // "<name>.eff" inside. For example, "video.zip" gives "<timestamp>_video\video.eff".
            // Other files are passed as downloaded.
            if (m_BentleyVideoFileDownload.Contains(".zip"))
            {
                // UNZIP+COPY to Video/Update
                string unzipPath = Path.GetDirectoryName(m_BentleyVideoFileDownload) + "\\" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_") +
                    Path.GetFileNameWithoutExtension(m_BentleyVideoFileDownload);

                // The timestamp prefix gives each extraction its own folder; ExtractToDirectory
                // throws if a target file already exists.
                ZipFile.ExtractToDirectory(m_BentleyVideoFileDownload, unzipPath);

                string eufFileName = unzipPath + "\\" + Path.GetFileNameWithoutExtension(m_BentleyVideoFileDownload) + ".eff";
                m_FirmwareManager.BentleyVideoFilePathSet(eufFileName);
            }
            else
            {
                m_FirmwareManager.BentleyVideoFilePathSet(m_BentleyVideoFileDownload);
            }

            pnlVideoDownload.Visibility = Visibility.Collapsed;

            // Automatic runs flash without a second prompt and mark the updater start as
            // automatic.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
            {
                m_EufeUsbSteeringUpdateAuto = true;
            }
            else
            {
                bool bOkPressed = m_FirmwareManager.CustomMessageBoxShow(this, "RalvaTia", infoMsg,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                    0, 0, ref IsXCancelButtonPressed);
                if ((IsXCancelButtonPressed || false == bOkPressed))
                {
                    m_EufeUsbSteeringUpdaterShow = false;
                    m_EufeUsbSteeringUpdateAuto = false;
                    ManualControlsDisabled(false);
                    WaitScreenDisplay(false);
                    return;
                }
            }
            // Perform Update
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB);
            // Reads the video version again after the updater so the rows show the result.
            BentleyVideoFirmwareInfoUpdate(FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE);

            ManualControlsDisabled(false);
            WaitScreenDisplay(false);

            // The automatic video step finishes here, because PrivateStepUsbWheelRimVideoUpdate
            // left m_step unchanged.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
            {
                m_step++;
                PrivateFirmwareUpdateNextStep();
            }

        }

        /// <summary>
        /// Manual rim update or recovery. USB-only rims get the instruction page. With neither a
        /// rim nor the video wheel present, a recovery prompt comes first. XBO rims on non-EUFE
        /// bases then wait in the console check for the timer.
        /// </summary>
        private void btnManualRimUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualRimUpdateFirmware_Click", true);

            // Check if wheel is connected, BMR/BME Aio are USB only so move on
            if (m_Device.IsWheelRimViaUsbUpdate)
            {
                // The instruction page takes over; in manual mode its finished event is not
                // subscribed, so the automatic chain does not resume.
                UtilLogger.Log("btnManualRimUpdateFirmware_Click m_Device.IsWheelRimViaUsbUpdate", true);
                SteeringWheelViaUsbInstructionShow();
                WaitScreenDisplay(false);
                return;
            }

            if (!m_Device.IsWheelRimVideoConnected)
            {
                WheelBaseConnectionCheck();
            }

            // Recovery is offered when neither a base-attached rim nor the video wheel is detected
            // after the re-check above.
            bool recoveryMode = !(m_Device.IsWheelRimConnected || m_Device.IsWheelRimVideoConnected);
            if (recoveryMode)
            {
                string message = "This feature will try to recover the steering wheel and is only meant for cases where it is not working after a firmware update or appears to be bricked.\n\n";
                message += "INSTRUCTION:\n";
                message += "1. Please disconnect the steering wheel now from the wheel base.\n\n";
                message += "2.  After clicking \"OK\", please reconnect/connect the steering wheel which you want to recover.\n\n";

                message += "\nNOTE:\n";
                message += "▪ If recovery started successfully, Firmware Updater application will open and you can now click \"Flash Firmware\" to finish the Steering Wheel recovery.\n\n";
                message += "▪ If recovery failed, a message will be displayed for the further instructions.\n\n";
                message += "Click 'OK' to continue.\n\n";

                bool OkPressed = m_FirmwareManager.CustomMessageBoxShow(this, "Steering Wheel firmware update recovery", message,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL, 0, 0, ref IsXCancelButtonPressed);
                if (IsXCancelButtonPressed || !OkPressed)
                {
                    WaitScreenDisplay(false);
                    return;
                }
            }

            // Set before the flash so that the timer's console-check branch knows to press Next
            // for a manual rim run.
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE;
            m_bJalnerioDeviceDetected = false;
            bool bRetValue = false;

            WaitScreenDisplay(false);
            if (m_Device.IsWheelRimVideoConnected)
            {
                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB", true);
                bRetValue = PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB, recoveryMode);
            }
            else
            {
                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL, bSwRecoveryAttempt: " + recoveryMode, true);
                bRetValue = PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL, recoveryMode);
            }
            // XBO rims on non-EUFE bases leave m_ModeManualUpdate set; the timer calls
            // btnNext_Click on the next device arrival, which resets everything.
            if (m_Device.IsWheelRimXboxOneCompatible && !m_Device.IsWheelBaseEufe)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
                return;
            }
            else if (!m_Device.IsWheelRimVideoConnected)
            {
                // A failed start, typical in recovery, only gets one silent re-detection instead
                // of the full retry loop.
                if (bRetValue)
                {
                    WheelBaseConnectionCheck();
                }
                else
                {
                    WheelBaseConnectionCheck(1, false);
                }
            }
            else
            {
                BentleyVideoFirmwareInfoUpdate(FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE);
            }


            // Every path except the XBO one ends the manual mode here.
            m_ModeManualUpdate = -1;
        }

        /// <summary>
        /// Manual button module update, or recovery when no module is detected; base support is
        /// required. Success is followed by a full re-detection, failure by a single silent one.
        /// </summary>
        private void btnManualModuleUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualModuleUpdateFirmware_Click", true);

            // Re-detects first, so that the capability and connection checks use current data.
            WheelBaseConnectionCheck();
            if (!m_Device.IsWheelBaseButtonModuleUpdateCapable)
            {
                MessageBox.Show("Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive, CSW V2.5, CSLE and CSLE+.", "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                WaitScreenDisplay(false);
                return;
            }

            bool moduleRecoveryMode = false == m_Device.IsWheelRimButtonModuleConnected;
            if (moduleRecoveryMode)
            {
                string message = "This feature will try to restart the Button Module only for cases where it is not working after a firmware update or appears to be bricked.\n\n";
                message += "▪ If recovery started successfully, Firmware Updater application will open and you can now click \"Flash Firmware\" to finish the Button Module recovery.\n\n";
                message += "▪ If recovery failed, a message will be displayed for the further instructions.\n\n";
                message += "Click 'OK' to continue.\n\n";

                bool OkPressed = m_FirmwareManager.CustomMessageBoxShow(this, "Button Module firmware update recovery", message,
                   DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL, 0, 0, ref IsXCancelButtonPressed);
                if (IsXCancelButtonPressed || !OkPressed)
                {
                    WaitScreenDisplay(false);
                    return;
                }
            }

            UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.BUTTON_MODULE, bModuleRecoveryAttempt: " + moduleRecoveryMode, true);
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE;
            if (PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.BUTTON_MODULE, moduleRecoveryMode))
            {
                WheelBaseConnectionCheck();
            }
            else
            {
                WheelBaseConnectionCheck(1, false);
            }

            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }
        /// <summary>
        /// Workaround for modules that need a manual flash. After two confirmations it puts the
        /// base into module update mode and exits the process at once.
        /// </summary>
        private void btnModuleUpdateBrokenFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnModuleUpdateBrokenFirmware_Click", true);

            string message = "Follow these steps to manually update your BMR:\n\n";
            message += "1. Click on \"OK\" button in this message box.\n";
            message += "    The update will not start, but the base will go into update mode\n";
            message += "2. Remove the steering wheel and connect it again.\n";
            message += "    The updater window will open\n";
            message += "3. Click on \"Flash Firmware\" to perform the update\n";
            if (m_FirmwareManager.CustomMessageBoxShow(this, "Workaround for Button Module Firmware update not starting", message,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                0, 0, ref IsXCancelButtonPressed) && !IsXCancelButtonPressed)
            {
                message = "Press START to close Firmware Manager.\n";
                message += "Then remove the steering wheel and connect it again!\n";
                if (m_FirmwareManager.CustomMessageBoxShow(this, "Firmware Manager will be closed now!", message,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.START,
                0, 0, ref IsXCancelButtonPressed))
                {
                    m_Device.CDCModeSet(JalnerioDevice.CDC_MODE.BUTTON_MODULE);
                    // Environment.Exit ends the process directly, so Window_Closing's resets, the
                    // device release and the CplV2Launch call do not run.
                    System.Environment.Exit(0);
                }
            }

            WaitScreenDisplay(false);
        }

        /// <summary>
        /// Manual USB pedals flash, followed by a refresh; the manual mode marker is set only for
        /// the duration of this handler.
        /// </summary>
        private void btnManualPedalsUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualPedalsUpdateFirmware_Click", true);

            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.PEDALS;
            PrivatePedalsViaUsbUpdate();

            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }

        /// <summary>
        /// Manual WQR flash for semantic-versioned bases whose firmware allows it. After a warning,
        /// it makes the user remove the rim, flashes, waits for the reboot, then continues through
        /// the console check and the calibrations.
        /// </summary>
        private void btnManualWQRUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualWQRUpdateFirmware_Click", true);

            WheelBaseConnectionCheck();
            if (!m_Device.HasSemanticVersioning)
            {
                WaitScreenDisplay(false);
                return;
            }

            // Cannot update WQR firmware without Wheel Base firmware update first
            if (!m_Device.IsWheelBaseQRFirmwareUpdateAllowed)
            {
                MessageBox.Show("Cannot update the QR firmware." + Environment.NewLine +
                    "Wheel Base firmware must be updated first!" + Environment.NewLine + Environment.NewLine,
                    "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand);
                WaitScreenDisplay(false);
                return;
            }
            string bufMessage = "If loading a firmware via \"...\" button, please make sure it is the correct firmware for your Wheel Base.\n\n" +
                "Selecting incorrect firmware will risk damage or permanently bricking your Wheel Base!\n\nAre you sure you want to continue?\n\n";
            if (!m_FirmwareManager.CustomMessageBoxShow(this, "QR Firmware Update Warning:", bufMessage,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO, 0, DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_ORANGE, ref IsXCancelButtonPressed))
            {
                WaitScreenDisplay(false);
                return;
            }
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
            // Repeats until the re-detection no longer sees a rim.
            while (m_Device.IsWheelRimConnected)
            {

                if (m_Device.IsWheelRimConnected)
                {
                    MessageBox.Show("Please remove the Steering Wheel before WQR firmware update." +
                        Environment.NewLine + Environment.NewLine +
                        "Click \"OK\" after removing the Steering Wheel to start WQR firmware update." +
                        Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                WheelBaseConnectionCheck();
            }

            UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.WQR", true);
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.WQR);

            // WQR update triggers reboot. Continue update
            WheelBaseConnectionCheck();

            // continue to Xbox One switch mode in case it's connected
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            // Cleared so that the calibration steps that follow, which require a base flash, are
            // skipped; center calibration therefore also advances without its overlay.
            m_bWheelBaseGetsUpdated = false;

            WaitScreenDisplay(false);
            // Runs the chain from the console check; IsManualUpdateModeFinished ends it after
            // CENTER_CALIBRATION.
            PrivateFirmwareUpdateNextStep();
        }

        /// <summary>
        /// Manual flash of USB adapter index 0; the handlers for indexes 1 and 2 below follow the
        /// same pattern.
        /// </summary>
        private void btnManualUsbAdapterUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualUsbAdapterUpdateFirmware_Click", true);
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            PrivateUsbAdapterUpdate(0);

            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }

        private void btnManualUsbAdapterUpdateFirmware2_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualUsbAdapterUpdateFirmware2_Click", true);
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            PrivateUsbAdapterUpdate(1);

            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }

        private void btnManualUsbAdapterUpdateFirmware3_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualUsbAdapterUpdateFirmware3_Click", true);
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            PrivateUsbAdapterUpdate(2);

            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }

        private void WQRInfoRefresh()
        {
            if (!m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
            {
                return;
            }
            m_Device.WheelDebugDataReportTrigger();
            bool[] bIsDeviceUsbAdapterFound = new bool[UtilFirmwareVersion.MAX_USB_ADAPTER];

            DisplayInfoUpdate(true, m_Device.IsPedalsConnected, bIsDeviceUsbAdapterFound);
        }

        /// <summary>
        /// Records manual mode with the firmware manager and swaps in the manual buttons.
        /// </summary>
        private void chkManualUpdateMode_Checked(object sender, RoutedEventArgs e)
        {
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(true);
            PrivateManualUpdateModeSettingSet(true);
        }

        private void chkManualUpdateMode_Unchecked(object sender, RoutedEventArgs e)
        {
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);    // Reset update flag
            PrivateManualUpdateModeSettingSet(false);
            // Leaving manual mode also returns the flow to idle.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
        }

        /// <summary>
        /// Swaps the automatic and manual button sets, then enables each manual button from the
        /// device state and picks recovery or normal labels. Hidden (not Collapsed) keeps the
        /// layout space, so the rows do not shift when the mode changes.
        /// </summary>
        private void PrivateManualUpdateModeSettingSet(bool IsVisible)
        {
            Visibility visibility = (IsVisible) ? Visibility.Visible : Visibility.Hidden;

            // The update button is the inverse of the manual buttons; the downgrade button follows
            // the same rule but only on IsWheelBasePodiumDD bases.
            btnUpdateFirmware.Visibility = (!IsVisible) ? Visibility.Visible : Visibility.Hidden;
            btnModuleUpdateBrokenFirmware.Visibility = m_Device.IsBrokenBMRFw() ? Visibility.Visible : Visibility.Hidden;
            if (m_Device.IsWheelBasePodiumDD)
            {
                btnDowngradeFirmware.Visibility = (!IsVisible) ? Visibility.Visible : Visibility.Hidden;
            }
            btnManualBaseUpdateFirmware.Visibility = visibility;
            btnManualMotorUpdateFirmware.Visibility = visibility;
            btnManualWQRUpdateFirmware.Visibility = visibility;
            btnManualRimUpdateFirmware.Visibility = visibility;
            btnManualModuleUpdateFirmware.Visibility = visibility;
            btnManualPedalsUpdateFirmware.Visibility = visibility;
            btnManualUsbAdapterUpdateFirmware.Visibility = visibility;
            btnManualUsbAdapterUpdateFirmware2.Visibility = visibility;
            btnManualUsbAdapterUpdateFirmware3.Visibility = visibility;

            btnManualBaseUpdateFirmware.IsEnabled = m_Device.IsWheelBaseConnected;
            btnManualBaseUpdateFirmware.Opacity = (m_Device.IsWheelBaseConnected) ? 1 : 0.6;
            btnManualMotorUpdateFirmware.IsEnabled = m_Device.IsWheelBaseMotorFirmwareUpdateCapable;
            btnManualMotorUpdateFirmware.Opacity = (m_Device.IsWheelBaseMotorFirmwareUpdateCapable) ? 1 : 0.6;

            btnManualRimVideoUpdateFirmware.Visibility = visibility;
            btnManualRimVideoUpdateFirmware.IsEnabled = m_Device.IsWheelRimVideoConnected;
            btnManualRimVideoUpdateFirmware.Opacity = (m_Device.IsWheelRimVideoConnected) ? 1 : 0.6;

            // A non-EUFE base without a rim or video wheel turns the rim button into the recovery
            // entry, always enabled.
            if (m_Device.IsWheelBaseConnected && !m_Device.IsWheelRimConnected && !m_Device.IsWheelBaseEufe && !m_Device.IsWheelRimVideoConnected)
            {
                txtManualRimUpdateFirmware.Text = "Steering Wheel Firmware Update Recovery";
                txtManualRimUpdateFirmware.Foreground = Brushes.RoyalBlue;
                btnManualRimUpdateFirmware.IsEnabled = true;
                btnManualRimUpdateFirmware.Opacity = 1;
                btnManualRimUpdateFirmware.ToolTip = "This feature will try to recover the steering wheel and is only meant for cases\nwhere it is not working after a firmware update or appears to be bricked.";
            }
            else
            {
                txtManualRimUpdateFirmware.Text = "Manual Steering Wheel Firmware Update";
                txtManualRimUpdateFirmware.Foreground = Brushes.ForestGreen;
                btnManualRimUpdateFirmware.IsEnabled = m_Device.IsWheelRimFirmwareUpdateCapable || m_Device.IsWheelRimVideoConnected;
                btnManualRimUpdateFirmware.Opacity = (m_Device.IsWheelRimFirmwareUpdateCapable || m_Device.IsWheelRimVideoConnected) ? 1 : 0.6;
                btnManualRimUpdateFirmware.ToolTip = "NOTE: For Advance Users only. Risks may include damage on the device or gets bricked permanently.";
            }
            // A base that can flash modules, with a compatible rim but no module detected, turns
            // the module button into the recovery entry.
            if (m_Device.IsWheelBaseConnected && m_Device.IsWheelBaseButtonModuleUpdateCapable && m_Device.IsWheelRimButtonModuleCompatible && !m_Device.IsWheelRimButtonModuleConnected && !m_Device.IsWheelBaseEufe)
            {
                txtManualModuleUpdateFirmware.Text = "Button Module Firmware Update Recovery";
                txtManualModuleUpdateFirmware.Foreground = Brushes.RoyalBlue;
                btnManualModuleUpdateFirmware.IsEnabled = true;
                btnManualModuleUpdateFirmware.Opacity = 1;
                btnManualModuleUpdateFirmware.ToolTip = "Attempt to restart the Button Module into Update Mode in case of error/failure after firmware update\nor if Button Module appears to be bricked.";
            }
            else
            {
                txtManualModuleUpdateFirmware.Text = "Manual Button Module Firmware Update";
                txtManualModuleUpdateFirmware.Foreground = Brushes.ForestGreen;
                btnManualModuleUpdateFirmware.IsEnabled = m_Device.IsWheelRimButtonModuleConnected;
                btnManualModuleUpdateFirmware.Opacity = (m_Device.IsWheelRimButtonModuleConnected) ? 1 : 0.6;
                btnManualModuleUpdateFirmware.ToolTip = "NOTE: For Advance Users only. Risks may include damage on the device or gets bricked permanently.";
            }

            btnManualPedalsUpdateFirmware.IsEnabled = m_Device.IsPedalsConnectedViaUsb;

            btnManualPedalsUpdateFirmware.Opacity = (btnManualPedalsUpdateFirmware.IsEnabled) ? 1 : 0.6;
            btnManualUsbAdapterUpdateFirmware.IsEnabled = m_Device.IsUsbAdapterConnected(0);
            btnManualUsbAdapterUpdateFirmware.Opacity = (m_Device.IsUsbAdapterConnected(0)) ? 1 : 0.6;
            btnManualUsbAdapterUpdateFirmware2.IsEnabled = m_Device.IsUsbAdapterConnected(1);
            btnManualUsbAdapterUpdateFirmware2.Opacity = (m_Device.IsUsbAdapterConnected(1)) ? 1 : 0.6;
            btnManualUsbAdapterUpdateFirmware3.IsEnabled = m_Device.IsUsbAdapterConnected(2);
            btnManualUsbAdapterUpdateFirmware3.Opacity = (m_Device.IsUsbAdapterConnected(2)) ? 1 : 0.6;

            // Non-short-circuit & on two bools, so both properties are read; the button is enabled
            // only when both are true.
            btnManualWQRUpdateFirmware.IsEnabled = m_Device.HasSemanticVersioning & m_Device.IsWheelBaseQRFirmwareUpdateAllowed;
            btnManualWQRUpdateFirmware.Opacity = (m_Device.HasSemanticVersioning & m_Device.IsWheelBaseQRFirmwareUpdateAllowed) ? 1 : 0.6;

            // The WQR button is collapsed unless this registry value is non-zero; a missing value
            // counts as 0.
            object dwordValue = Util.RegistryValueGet("SOFTWARE\\WOW6432Node\\Jalnerio Welmenia AG\\JalnerioWheel", "ManualFirmwareUpdateWQR");
            Int32 result = (dwordValue == null) ? 0 : (Int32)dwordValue;
            btnManualWQRUpdateFirmware.Visibility = (0 == result) ? Visibility.Collapsed : visibility;

            // hide motor manual update button for EUFE
            if (m_Device.IsWheelBaseEufe)
            {
                // EUFE bases have no manual motor button and always get the WQR button in the
                // current mode's visibility, overriding the registry rule above.
                btnManualMotorUpdateFirmware.Visibility = Visibility.Collapsed;
                btnManualWQRUpdateFirmware.Visibility = visibility;
            }

            if (IsVisible && m_Device.IsWheelBasePodiumDD)
            {
                // In manual mode on an IsWheelBasePodiumDD base, with base and motor revisions
                // both 0, the manual base flash is disabled and its tooltip says why. The return
                // skips the generic tooltip.
                if (0 == m_Device.FirmwareVersionWheelBase.Revision && 0 == m_Device.FirmwareVersionWheelBaseMotor.Revision)
                {
                    btnManualBaseUpdateFirmware.IsEnabled = false;
                    btnManualBaseUpdateFirmware.Opacity = 0.6;
                    btnManualBaseUpdateFirmware.ToolTip = "IMPORTANT: For wheel base firmware UPGRADE from V692(or older) going to latest 3.0.0.1+(or newer),\nmake sure the Wheel Base Motor firmware has been updated first!" +
                        "\nIncorrect firmware flash will risk bricking of the wheel base.";
                    return;
                }
            }
            else
            {
                btnManualBaseUpdateFirmware.ToolTip = "NOTE: For Advance Users only. Risks may include damage on the device or gets bricked permanently.";
            }
        }

        /// <summary>
        /// First reapplies the manual layout, then optionally disables every manual button and the
        /// mode checkbox; passing false only re-enables the checkbox.
        /// </summary>
        private void ManualControlsDisabled(bool disabled)
        {
            PrivateManualUpdateModeSettingSet(true);
            if (disabled)
            {
                btnManualBaseUpdateFirmware.IsEnabled = false;
                btnManualMotorUpdateFirmware.IsEnabled = false;
                btnManualWQRUpdateFirmware.IsEnabled = false;
                btnManualRimUpdateFirmware.IsEnabled = false;
                btnManualModuleUpdateFirmware.IsEnabled = false;
                btnManualPedalsUpdateFirmware.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware2.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware3.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware3.IsEnabled = false;
                btnManualRimVideoUpdateFirmware.IsEnabled = false;
                btnManualBaseUpdateFirmware.Opacity = 0.6;
                btnManualMotorUpdateFirmware.Opacity = 0.6;
                btnManualWQRUpdateFirmware.Opacity = 0.6;
                btnManualRimUpdateFirmware.Opacity = 0.6;
                btnManualModuleUpdateFirmware.Opacity = 0.6;
                btnManualPedalsUpdateFirmware.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware2.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware3.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware3.Opacity = 0.6;
                btnManualRimVideoUpdateFirmware.Opacity = 0.6;
                chkManualUpdateMode.IsEnabled = false;
            }
            else
            {
                chkManualUpdateMode.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the wait screen on mouse-down, before the Click handler's blocking work starts.
        /// </summary>
        private void btnManualBaseUpdateFirmware_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WaitScreenDisplay(true);
        }

        /// <summary>
        /// Wires and starts the one-second poll; it is called once from the constructor.
        /// </summary>
        private void TimerRimChangeStart()
        {
            m_DispatcherTimer.Tick += new EventHandler(TimerRimChange_Tick);
            m_DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            m_DispatcherTimer.Start();
        }

        /// <summary>
        /// Runs once a second on the UI thread. It closes the CSW V1 dialog, tracks the video wheel
        /// and its updater, resumes the console check on device arrival, tracks the USB steering
        /// updater, re-detects EUFE bases after a flash and, when idle, refreshes the rows on
        /// settings changes. Several branches call blocking waits.
        /// </summary>
        private void TimerRimChange_Tick(object sender, EventArgs e)
        {

            // This is what ends CSWV1UpdateModeSet's ShowDialog once the base updater appears.
            if (m_CswV1dlg != null)
            {
                if (m_CswV1dlg.IsVisible && m_FirmwareManager.IsUpdaterRunning("FwBaseUpdateWindow"))
                {
                    m_CswV1dlg.Close();
                }
            }
            // Downgrade process will be done through timer, disable downgrade button after process has been initiated
            if (m_IsCurrentlyDowngradingFirmware)
            {
                // Keeps the downgrade button off for the whole downgrade, since ControlInitialize
                // may re-enable it during refreshes.
                if (btnDowngradeFirmware.IsEnabled)
                {
                    btnDowngradeFirmware.IsEnabled = false;
                }
            }

            // Bentley Wheel Video detection
            if (FirmwareManager.MODE_PID.PC_USB_SW_BENTLEY == m_DeviceMode)
            {
                // Video wheel presence is polled only while the device mode reports the PSWBENT
                // USB mode. Losing the id also resets the mode to UNINITIALIZED, which stops this
                // polling.
                bool findProductId = m_DeviceList.FindProductId("A702");
                if (!m_Device.IsWheelRimVideoConnected && false != findProductId)
                {
                    m_Device.IsWheelRimVideoConnected = true;
                    BentleyVideoFirmwareInfoUpdate();
                }
                else if (m_Device.IsWheelRimVideoConnected && !findProductId)
                {
                    m_DeviceMode = FirmwareManager.MODE_PID.UNINITIALIZED;
                    m_Device.IsWheelRimVideoConnected = false;
                    BentleyVideoFirmwareInfoUpdate();
                }

                // A pending request from SteeringWheelViaUsbInstructionShow starts the USB
                // steering updater once, in non-automatic mode, then refreshes the rows.
                if (m_EufeUsbSteeringUpdaterShow)
                {
                    m_EufeUsbSteeringUpdaterShow = false;
                    PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB);
                    m_EufeUsbSteeringUpdateAuto = false;
                    BentleyVideoFirmwareInfoUpdate();
                }

                // Check if the USB steering wheel updater has been closed
                if (m_bJalnerioDeviceDetected && !m_FirmwareManager.IsUpdaterRunning("FirmwareUpdaterEufe"))
                {
                    // When the EUFE updater has closed after a device arrival, the instruction
                    // frame is unlocked and the PSWBENT page moves on.
                    UtilLogger.Log("TimerRimChange_Tick FwUsbSteeringWheelUpdater NOT running...", true);
                    m_bJalnerioDeviceDetected = false;

                    frameInstructions.IsEnabled = true;
                    if (null != m_pagePSWBENTFirmwareUpdate)
                    {
                        m_pagePSWBENTFirmwareUpdate.NextPageShow(true);
                    }
                }
            }

            // Check newly appeared JALNERIO devices from CSLE+ Ps version
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                // Check newly appeared JALNERIO device
                UtilLogger.Log("TimerRimChange_Tick waiting for device arrival...", true);
                // If PS mode driver is disconnected and in PS mode, show PC mode switch

                if (m_bJalnerioDeviceDetected &&
                FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS != m_CurrentDisplayInstruction &&
                FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB != m_CurrentDisplayInstruction)
                {
                    // An arrival while no mode-switch picture is showing: manual rim runs press
                    // Next, and automatic runs re-run the console check and continue when it
                    // reports PC.
                    UtilLogger.Log("TimerRimChange_Tick JalnerioDeviceDetected", true);
                    if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate)
                    {
                        btnNext_Click(null, null);
                    }
                    else if (
                        FirmwareManager.MODE_PID.PC == PrivateStepWheelBaseConsoleCheck())
                    {
                        // For the two special PDD runs this call stops right after the console
                        // check; the branches below then start their second motor pass.
                        PrivateFirmwareUpdateNextStep();

                        // Second half of the motor-major 0x26 path: the base is done, so reset the
                        // downgrade level and flash the motor.
                        if (m_IsCurrentlyUpgradingFromPDDMotorV38)
                        {
                            m_IsCurrentlyUpgradingFromPDDMotorV38 = false;
                            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                            m_FirmwareManager.FirmwareDowngradeLevelSet(0);
                            PrivateFirmwareUpdateNextStep();
                        }
                        else if (m_IsCurrentlyDowngradingToPDDMotorV30)
                        {
                            // Second motor pass of the level-3 downgrade; the motor block then
                            // jumps to motor calibration, because the finished flag is still
                            // false.
                            m_IsCurrentlyDowngradingToPDDMotorV30 = false;
                            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                            PrivateFirmwareUpdateNextStep();
                        }

                    }
                    // Consumed whether or not it led anywhere, so one arrival triggers this branch
                    // once.
                    m_bJalnerioDeviceDetected = false;
                }
                else if (FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS == m_CurrentDisplayInstruction &&
                    FirmwareManager.MODE_PID.PC == m_DeviceMode)
                {
                    // The PS instruction has no Next button; this presses it automatically once
                    // the device reports PC mode.
                    UtilLogger.Log("TimerRimChange_Tick auto mode switch of driver from PS to PC", true);
                    btnNext_Click(null, null);
                }

            }

            // Check if USB SW manual update has been finished
            if (FirmwareManager.MODE_PID.PC_USB_SW == m_DeviceMode && m_bJalnerioDeviceDetected)
            {
                // Edge-triggered: the first tick that sees the updater running locks the
                // instruction frame, and the first tick after it closes unlocks it and advances
                // the page.
                if (m_FirmwareManager.IsUpdaterRunning("FwUsbSteeringWheelUpdater") && !m_IsRunningFwUsbSteeringWheelUpdater)
                {
                    UtilLogger.Log("TimerRimChange_Tick FwUsbSteeringWheelUpdater running...", true);
                    m_IsRunningFwUsbSteeringWheelUpdater = true;
                    if (frameInstructions.IsEnabled)
                    {
                        frameInstructions.IsEnabled = false;
                    }
                }
                if (!m_FirmwareManager.IsUpdaterRunning("FwUsbSteeringWheelUpdater") && m_IsRunningFwUsbSteeringWheelUpdater)
                {
                    UtilLogger.Log("TimerRimChange_Tick FwUsbSteeringWheelUpdater NOT running...", true);
                    m_IsRunningFwUsbSteeringWheelUpdater = false;
                    m_bJalnerioDeviceDetected = false;
                    frameInstructions.IsEnabled = true;
                    if (null != m_pagePBMWFirmwareUpdate)
                    {
                        m_pagePBMWFirmwareUpdate.NextPageShow(true);
                    }
                }
            }
            // Check newly appeared WheelBase for Eufe. No driver is needed for Eufe
            if (m_Device.IsWheelBaseEufe && m_bWheelBaseGetsUpdated && !m_bJalnerioDeviceDetected)
            {
                // EUFE bases are re-detected by polling after a flash. This blocks for up to the
                // default 20 attempts, and success raises the arrival flag for the console-check
                // branch on the next tick.
                if (WheelBaseConnectionCheck())
                {
                    m_bJalnerioDeviceDetected = true;
                }
            }

            // When no command is in progress and no update mode or manual mode activated, check if device change was detected
            if (m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.START || -1 != m_ModeManualUpdate)
            {
                // Everything below runs only when idle, so it cannot redraw rows in the middle of
                // an update.
                return;
            }
            UtilLogger.Log("TimerRimChange_Tick...", true);

            BmeFirmwareVersionBugCheck();
            if (m_Device.HasWheelSettingsChanged())
            {
                // A fresh all-false array means the adapter rows are not rewritten by this
                // refresh.
                bool[] bIsDeviceUsbAdapterFound = new bool[UtilFirmwareVersion.MAX_USB_ADAPTER];

                DisplayInfoUpdate(true, m_Device.IsPedalsConnected, bIsDeviceUsbAdapterFound);
            }
        }

        private void BmeFirmwareVersionBugCheck()
        {
        }

        /// <summary>
        /// Shows the top changelog entries. A null sender and args (the call from
        /// btnUpdateFirmware_Click) select a 10-step countdown; declining the dialog sets
        /// m_CancelUpdate.
        /// </summary>
        private void lnkViewChangelog_Click(object sender, RoutedEventArgs e)
        {
            int nCountDown = 0;
            // Force highlight release without countdown
            if (null == sender && null == e)
            {
                nCountDown = 10;
            }

            string s;
            Util.ChangelogTopGet(out s);
            if (!m_FirmwareManager.TopChangelogMessageBoxShow(this, "Highlights:", s,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG,
                nCountDown, 0))
            {
                // Only set here, never cleared, so the flag stays set until
                // PrivateAutoFirmwareUpdateStart consumes it.
                m_CancelUpdate = true;
            }
        }

        /// <summary>
        /// Shows the rim picture turning back to center: it starts tilted 60 degrees on
        /// direct-drive bases, -60 on others, and after a 1600 ms delay rotates to 0 over 1500 ms.
        /// </summary>
        private void SteeringWheelCentreAnimation()
        {
            Storyboard storyboard = new Storyboard();
            storyboard.Duration = new Duration(TimeSpan.FromMilliseconds(1500));

            int start = m_Device.IsWheelBaseDD ? 60 : -60;
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = start,
                To = 0,
                Duration = storyboard.Duration
            };

            // The rotation pivots on the image center, and the transform is created with the start
            // angle so the picture is already tilted during the delay.
            picRimWheelBaseCenterCalibrate.RenderTransformOrigin = new Point(0.5, 0.5);
            picRimWheelBaseCenterCalibrate.RenderTransform = new RotateTransform(start);

            Storyboard.SetTarget(animation, picRimWheelBaseCenterCalibrate);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
            storyboard.Children.Add(animation);

            // The delay timer is started before its handler is attached; this is harmless, because
            // ticks are dispatched on this thread only after the method returns.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1600);
            timer.Start();

            timer.Tick += (object sender, EventArgs args) =>
            {
                timer.Stop();
                storyboard.Begin();
            };
        }

        /// <summary>
        /// Opens the USB instruction page for the rim in frameInstructions: the PSWBENT page for
        /// that wheel type, the PBMW page for others. The finished event is hooked only in
        /// automatic mode, so it can resume the update chain.
        /// </summary>
        private bool SteeringWheelViaUsbInstructionShow()
        {
            //Show steering wheel update instructions page
            if (FS_WHEEL_SWTYPE.PSWBENT == m_Device.SteeringWheelType)
            {
                // Asks the timer to launch the USB steering updater once the wheel shows up over
                // USB.
                m_EufeUsbSteeringUpdaterShow = true;
                m_pagePSWBENTFirmwareUpdate = new pagePSWBENTFirmwareUpdate(frameInstructions);
                if (false == chkManualUpdateMode.IsChecked)
                {
                    m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateFinished += pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished;
                }
                // The cancel event is hooked in both modes; its handler decides from
                // m_EufeUsbSteeringUpdateAuto whether to reset the run.
                m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateCancelled += pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled;
                frameInstructions.Visibility = Visibility.Visible;
                frameInstructions.Content = m_pagePSWBENTFirmwareUpdate;
            }
            else
            {
                m_pagePBMWFirmwareUpdate = new pagePBMWFirmwareUpdate(frameInstructions);
                if (false == chkManualUpdateMode.IsChecked)
                {
                    m_pagePBMWFirmwareUpdate.EvtPBMWFirmwareUpdateFinished += pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished;
                }
                frameInstructions.Visibility = Visibility.Visible;
                frameInstructions.Content = m_pagePBMWFirmwareUpdate;
            }

            return true;
        }

        /// <summary>
        /// The page finished: unhook so that a later page instance does not call this twice, then
        /// continue the automatic chain.
        /// </summary>
        private void pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished()
        {
            m_pagePBMWFirmwareUpdate.EvtPBMWFirmwareUpdateFinished -= pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished;

            UtilLogger.Log("pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished", true);
            PrivateFirmwareUpdateNextStep();
        }
        private void pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished()
        {
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateFinished -= pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished;
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateCancelled -= pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled;

            UtilLogger.Log("pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished", true);
            PrivateFirmwareUpdateNextStep();
        }
        /// <summary>
        /// Unhooks both events and drops the pending updater request. If the run was automatic, it
        /// returns to idle and unlocks the manual checkbox.
        /// </summary>
        private void pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled()
        {
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateFinished -= pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished;
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateCancelled -= pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled;

            UtilLogger.Log("pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled", true);
            m_EufeUsbSteeringUpdaterShow = false;

            if (m_EufeUsbSteeringUpdateAuto)
            {
                m_EufeUsbSteeringUpdateAuto = false;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                chkManualUpdateMode.IsEnabled = true;
            }
        }

        /// <summary>
        /// Lets the user pick a downgrade target, records its driver range and, for level 3, arms
        /// the two-pass motor downgrade before starting.
        /// </summary>
        private void btnDowngradeFirmware_Click(object sender, RoutedEventArgs e)
        {
            DlgDowngradeSelection dlgDowngradeSelection = new DlgDowngradeSelection();
            dlgDowngradeSelection.Owner = this;
            dlgDowngradeSelection.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            System.Media.SystemSounds.Question.Play();
            bool? result = dlgDowngradeSelection.ShowDialog();
            if (true == result)
            {
                m_DriverRangeFwDowngrade = dlgDowngradeSelection.m_FwDriverRange;
                // Level 3 starts at firmware manager level 1; the first motor pass in
                // PrivateFirmwareUpdateNextStep raises it to 3.
                if (3 == dlgDowngradeSelection.m_DowngradeLevel)
                {
                    m_FirmwareManager.FirmwareDowngradeLevelSet(1);
                    m_IsCurrentlyDowngradingToPDDMotorV30 = true;
                    m_IsDowngradeToPDDMotorV30Finished = false;
                }

                PrivateAutoFirmwareDowngradeStart();
            }
        }

        /// <summary>
        /// Runs the normal update start with the downgrade flag set, which makes the motor, base
        /// and WQR steps flash even current firmware.
        /// </summary>
        private void PrivateAutoFirmwareDowngradeStart()
        {
            m_IsCurrentlyDowngradingFirmware = true;

            UtilLogger.Log("PrivateFirmwareUpdateNextStep firmware downgrade started.", true);
            PrivateAutoFirmwareUpdateStart();
        }

        /// <summary>
        /// Ends a downgrade. PrivateStepFinish runs while the downgrade flag is still set, so its
        /// "all up to date" message is skipped. The user then gets driver instructions, with the
        /// selected range when known.
        /// </summary>
        private void FirmwareDowngradeFinished()
        {
            UtilLogger.Log("FirmwareDowngradeFinished firmware downgrade finished.", true);

            PrivateStepFinish();
            m_IsCurrentlyDowngradingFirmware = false;
       
            if (string.IsNullOrEmpty(m_DriverRangeFwDowngrade))
            {
                m_FirmwareManager.CustomMessageBoxShow(this, "Firmware downgrade finished.",
                "Please uninstall the current driver now and install the driver within the previously selected range.\n\nJalnerio Firmware Manager can now be closed.\n\n",
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
            }
            else
            {
                m_FirmwareManager.CustomMessageBoxShow(this, "Firmware downgrade finished.",
                "Please uninstall the current driver now and install the driver within V" + m_DriverRangeFwDowngrade +
                " range.\n\nJalnerio Firmware Manager can now be closed.\n\n",
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
            }

        }

        /// <summary>
        /// Re-reads the video wheel's USB version for the given step target (0 when no step is
        /// given) and redraws all rows. A fresh all-false adapter array leaves the adapter rows
        /// untouched.
        /// </summary>
        private void BentleyVideoFirmwareInfoUpdate(int target = 0)
        {
            if (m_Device.IsWheelRimVideoConnected)
            {
                m_Device.EufeUsbSwVersionGet(target);
            }

            bool[] bIsDeviceUsbAdapterFound = new bool[UtilFirmwareVersion.MAX_USB_ADAPTER];

            DisplayInfoUpdate(m_Device.IsWheelBaseConnected, m_Device.IsPedalsConnected, bIsDeviceUsbAdapterFound);
        }

        /// <summary>
        /// Handles the online version result. The work is marshalled onto the UI thread through the
        /// application dispatcher at Background priority, because it writes to controls. It parses
        /// the video version, stores it on the device and updates the video row.
        /// </summary>
        private void WebUpdate_FirmwareUpdateDetected()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
            System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() =>
            {
                string bentleyVideoVersion = m_WebUpdate.BentleyVideoVersion;
                FS_FIRMWARE_VERSION latestFingerPrint = new FS_FIRMWARE_VERSION();
                string[] versionListStr = bentleyVideoVersion.Trim('\0').Split(new char[] { '.' });
                if (4 <= versionListStr.Length)
                {
                    latestFingerPrint.Major = Convert.ToUInt16(versionListStr[0]);
                    latestFingerPrint.Minor = Convert.ToUInt16(versionListStr[1]);
                    latestFingerPrint.Patch = Convert.ToUInt16(versionListStr[2]);
                    latestFingerPrint.Revision = Convert.ToUInt16(versionListStr[3]);
                    latestFingerPrint.Status = 0;
                }

                m_Device.LatestFirmwareVersionWheelRimVideo = latestFingerPrint;

                // The up-to-date test uses the parsed version, but the status text shows the raw
                // string from the web check.
                bool isUpdated = UtilFirmwareVersion.IsLatestFirmwareVersion(m_Device.FirmwareVersionWheelSwVideo, latestFingerPrint, true, false);

                if (m_Device.IsWheelRimVideoConnected)
                {
                    // The row and the update button change only while the video wheel is attached;
                    // otherwise just the stored latest version is updated.
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimVideo, isUpdated, bentleyVideoVersion);

                    btnUpdateFirmware.IsEnabled = !m_Device.AllFirmwaresUpdated();
                }
            }));
        }

    }
}
