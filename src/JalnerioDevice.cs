using System;
using System.Linq;

using System.Runtime.InteropServices;
using System.Threading;
using WelmeniaJalnerioSdkDll;

namespace RalvaTia
{
    /// <summary>
    /// The adapter state is kept in four parallel arrays: m_hDeviceUsbAdapter, m_pCmdUsbAdapter,
    /// m_DeviceUsbAdapterInfo and m_IsDeviceUsbAdapterFound. All four share one slot number, which
    /// follows the order the adapters were found in. Every index argument on the public adapter
    /// members must be below MAX_USB_ADAPTER, or the array access throws IndexOutOfRangeException.
    /// </summary>
    public class JalnerioDevice
    {
        /// <summary>
        /// Handle of the wheel-type device that WheelBaseEnumerate keeps. The enumeration loop
        /// assigns it on every pass and only breaks out on a match, so it ends as zero when no
        /// wheel was found.
        /// </summary>
        private IntPtr m_hDeviceWheel = IntPtr.Zero;
        /// <summary>
        /// Handle of the kept USB pedal device. Like the wheel handle, it ends as zero when
        /// PedalsEnumerate finds no match.
        /// </summary>
        private IntPtr m_hDevicePedals = IntPtr.Zero;
        /// <summary>
        /// One handle per adapter slot, filled from slot zero upward.
        /// DeviceUsbAdapterInterfaceQuery skips any slot that is still zero.
        /// </summary>
        private IntPtr[] m_hDeviceUsbAdapter = new IntPtr[UtilFirmwareVersion.MAX_USB_ADAPTER];

        /// <summary>
        /// Wheel command interface queried from m_hDeviceWheel. Nearly every wheel command checks
        /// it for zero and logs instead of calling the SDK, and HardwareExtFlagsGet returns 0
        /// without it.
        /// </summary>
        private IntPtr m_pCmdWheel = IntPtr.Zero;
        /// <summary>
        /// Pedal command interface, opened as PODIUM_PEDALS or WHEEL_PERIPHERAL depending on the
        /// USB pedals type.
        /// </summary>
        private IntPtr m_pCmdPedals = IntPtr.Zero;
        /// <summary>
        /// Per-slot adapter interfaces, each opened as WHEEL_PERIPHERAL.
        /// </summary>
        private IntPtr[] m_pCmdUsbAdapter = new IntPtr[UtilFirmwareVersion.MAX_USB_ADAPTER];
        /// <summary>
        /// Tuning menu interface, queried from the same wheel handle as m_pCmdWheel. The save,
        /// reload and store methods return early when it is zero.
        /// </summary>
        private IntPtr m_pCmdTuningMenu = IntPtr.Zero;

        /// <summary>
        /// Last info block read for the wheel base, and the source for almost every property
        /// through its u.Wheel view. DeviceInfoGet may have rewritten its WheelType and firmware
        /// fields after the raw read, so it is not always exactly what the device reported.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceWheelBaseInfo;
        /// <summary>
        /// Info block of the USB pedals. Its u.Pedals.UsbPedalsType decides the pedal type whenever
        /// pedals were found via USB.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DevicePedalsInfo;
        /// <summary>
        /// Info block per adapter slot. ProductId selects the product name and the latest firmware
        /// for that slot.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO[] m_DeviceUsbAdapterInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO[UtilFirmwareVersion.MAX_USB_ADAPTER];

        /// <summary>
        /// Result of the last WheelBaseEnumerate. Release does not reset it, so command methods
        /// also check the interface pointer.
        /// </summary>
        private bool m_IsDeviceWheelBaseFound = false;
        /// <summary>
        /// Result of the last PedalsEnumerate. PedalsTypeGet, FirmwareVersionPedals and the pedal
        /// name and picture lookups switch on it.
        /// </summary>
        private bool m_IsDevicePedalsViaUsbFound = false;
        /// <summary>
        /// Found flag per adapter slot. Enumerate hands this same array instance to its caller, so
        /// later enumerations change the caller's view in place.
        /// </summary>
        private bool[] m_IsDeviceUsbAdapterFound = new bool[UtilFirmwareVersion.MAX_USB_ADAPTER];

        /// <summary>
        /// Auto setup availability captured by WheelTuningMenuDataSave. WheelTuningMenuDataReload
        /// compares it with the current value to decide whether the stored FFS and MPS values are
        /// remapped.
        /// </summary>
        private bool m_IsPrevAutoSetupAvailable = false;
        /// <summary>
        /// Gate between save and reload. It is set after a save pass and cleared after a reload, so
        /// a reload without a fresh save is refused.
        /// </summary>
        private bool m_IsTuningMenuSaved = false;
        /// <summary>
        /// Stored tuning setups, with setup number i kept in slot i-1.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[] m_TmData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA.MAX_MAX_STORING_COUNT];

        /// <summary>
        /// Holds TM_SETUP_DEFAULT or TM_SETUP_SIMPLIFIED once WheelTuningMenuDataSave has run.
        /// Reload only reads it after a completed save, so the initial value never reaches reload.
        /// </summary>
        private int m_IsSimplifiedMode = 1;

        /// <summary>
        /// Cached rim version from the Eufe query. An all-zero value means it has not been read
        /// yet, which makes DeviceInfoGet query again. EufeSwVersionRecheck restores that state,
        /// and Release leaves the value in place.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeSteeringWheel;
        /// <summary>
        /// Cached button module version, with the same all-zero "not read" rule. It is reset by
        /// EufeSwExtVersionRecheck.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeSWModule;
        /// <summary>
        /// Cached QR version, with the same all-zero "not read" rule. It is reset by
        /// EufeQrVersionRecheck.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeQR;
        /// <summary>
        /// Video rim version. Only EufeUsbSwVersionGet sets it, so it stays zero until that runs.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeSWVideo;

        //------------------ For external use START

        //--- Comm

        [StructLayout(LayoutKind.Sequential)]
        public struct
        FW_HID_COMMAND
        {
            /// <summary>
            /// Marshals as a fixed 64-byte inline array rather than a pointer, so the native struct
            /// is 64 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Value;
        };

        /// <summary>
        /// Mode bytes for CDCModeSet, which passes them unchanged to FSWheelCDCModeSet on the wheel
        /// interface.
        /// </summary>
        public struct CDC_MODE
        {
            public static byte MOTOR = 0x00;
            public static byte WQR = 0x01;
            public static byte STEERING_WHEEL = 0x02;
            public static byte BUTTON_MODULE = 0x03;
            public static byte STEERING_WHEEL_USB = 0x04;
            public static byte STEERING_WHEEL_VIDEO_USB = 0x05;
            public static byte PEDALS = 0x06;
        };

        /// <summary>
        /// Names for the adapter slots. Release uses their values 0, 1 and 2 as indices, so it
        /// needs MAX_USB_ADAPTER to be at least three. UsbAdaptersEnumerate fills slots in
        /// discovery order, not by these names.
        /// </summary>
        public enum USB_ADAPTER { LOWER, UPPER, PODIUM_DSQ };

        //--- Device general
        public uint SteeringWheelType
        {
            // Raw rim type from the wheel base block. Enumerate also uses it to decide
            // IsSteeringWheelEufe.
            get { return m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType; }
        }

        /// <summary>
        /// USB pedals take precedence: when a pedal device was found, its own type is returned.
        /// Otherwise the method returns the type the wheel base reports for pedals attached to it.
        /// With neither set, both sources hold whatever the info blocks contain; UNINITIALIZED is
        /// only the starting value and is always overwritten.
        /// </summary>
        public uint PedalsTypeGet()
        {
            uint PedalsType = JalnerioSdkLibAdapter.FS_PEDALSTYPE.UNINITIALIZED;

            if (m_IsDevicePedalsViaUsbFound)
                PedalsType = (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType;
            else
                PedalsType = m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType;

            return PedalsType;
        }

        /// <summary>
        /// The format depends on the pedal type. Podium pedals give four parts, read from the USB
        /// pedal block when found via USB and otherwise from the wheel base's WheelExtInfo copy,
        /// for example 1.2.3.4. Any other type gives Major.Minor from the USB pedals, or "0.0" when
        /// no USB pedals were found. AllFirmwareVersionsAcquired parses this string as a number.
        /// </summary>
        public string FirmwareVersionPedals
        {
            get
            {
                if (PedalsTypeGet() == (uint)JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS)
                {
                    if (m_IsDevicePedalsViaUsbFound)
                        return m_DevicePedalsInfo.FirmwareVersion.Major.ToString() + "." + m_DevicePedalsInfo.FirmwareVersion.Minor.ToString() + "." + m_DevicePedalsInfo.FirmwareVersion.Patch.ToString() + "." + m_DevicePedalsInfo.FirmwareVersion.Revision.ToString();
                    else
                        return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Major.ToString() + "." + m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Minor.ToString() + "." + m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Patch.ToString() + "." + m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Revision.ToString();
                }
                else
                {
                    if (!m_IsDevicePedalsViaUsbFound)
                        return "0.0";
                    else
                        return m_DevicePedalsInfo.FirmwareVersion.Major.ToString() + "." + m_DevicePedalsInfo.FirmwareVersion.Minor.ToString();
                }
            }
        }

        /// <summary>
        /// Base firmware as stored. For CSWV25-typed blocks the WheelType beside it may already
        /// have been remapped by DeviceInfoGet.
        /// </summary>
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBase
        {
            get { return m_DeviceWheelBaseInfo.FirmwareVersion; }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBaseMotor
        {
            // Motor firmware as reported in WheelExtInfo. IsWheelBaseMotorFirmwareUpdateCapable
            // also passes its Major to the SDK.
            get { return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor; }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBaseWQR
        {
            // On bases at or above CSDD, DeviceInfoGet overwrites this WheelExtInfo field with the
            // cached Eufe QR version.
            get { return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR; }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheel
        {
            // On bases at or above CSDD this field can come from the cached Eufe rim query or from
            // EufeUsbSwVersionGet instead of the device block.
            get { return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel; }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheelUsb
        {
            // Returns the cache only, so it reads all zero until a rim query succeeds.
            get { return m_FSFirmwareVersionEufeSteeringWheel; }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSwVideo
        {
            // All zero until EufeUsbSwVersionGet reads the video firmware.
            get { return m_FSFirmwareVersionEufeSWVideo; }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelButtonModule
        {
            // For PBMR and PBME modules on bases at or above CSDD, DeviceInfoGet fills this field
            // from the cached module query.
            get { return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule; }
        }

        /// <summary>
        /// Returns "0.0" for a slot with no adapter, otherwise Major.Minor of that slot's firmware.
        /// The index must be below MAX_USB_ADAPTER.
        /// </summary>
        public string FirmwareVersionUsbAdapter(int index)
        {
            if (!m_IsDeviceUsbAdapterFound[index])
                return "0.0";
            else
                return m_DeviceUsbAdapterInfo[index].FirmwareVersion.Major.ToString() + "." + m_DeviceUsbAdapterInfo[index].FirmwareVersion.Minor.ToString();
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase
        {
            // The latest version is picked from WheelType and BaseType, so it depends on the
            // WheelType remap in DeviceInfoGet. IsFirstUpdateToSemanticVersioning builds on this
            // value.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType); }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor
        {
            // Keyed on WheelType only; BaseType is not passed.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR
        {
            // Keyed on the same pair of types as the base lookup.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseWQR(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType); }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim
        {
            // Also takes IsSteeringWheelEufe, which only Enumerate sets, so the result can change
            // after a re-enumeration even when the rim type stays the same.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelRim(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel, IsSteeringWheelEufe); }
        }

        /// <summary>
        /// Not derived from the device. Callers set it, and IsFirmwareVersionWheelRimVideoUpdated
        /// compares the cached video version against it, so it has to be set before that comparison
        /// is used.
        /// </summary>
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimVideo
        {
            get;
            set;
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule
        {
            // Keyed on the module type alone.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelRimButtonModule(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType); }
        }

        public string LatestFirmwareVersionPedals
        {
            // Gets the USB flag together with both pedal type sources, and returns a string rather
            // than a version struct.
            get { return UtilFirmwareVersion.LatestFirmwareVersionPedals(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType); }
        }

        public string LatestFirmwareVersionUsbAdapter(int index)
        {
            // Keyed on the slot's ProductId. An empty slot passes whatever ProductId its info
            // block holds.
            return UtilFirmwareVersion.LatestFirmwareVersionUsbAdapter(m_DeviceUsbAdapterInfo[index].ProductId);
        }

        public bool IsFirmwareVersionWheelBaseUpdated
        {
            // HasSemanticVersioning selects how the stored base version is compared.
            get { return UtilFirmwareVersion.IsFirmwareVersionWheelBaseUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.FirmwareVersion, HasSemanticVersioning); }
        }

        public bool IsFirmwareVersionWheelBaseMotorUpdated
        {
            // Gets the base firmware alongside the motor firmware, so the motor result can depend
            // on the base version too.
            get { return UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor, m_DeviceWheelBaseInfo.FirmwareVersion, HasSemanticVersioning); }
        }

        public bool IsFirmwareVersionWheelBaseWQRUpdated
        {
            // The semantic flag is forced off for podium DD bases. Their WQR version is therefore
            // judged without semantic versioning even though HasSemanticVersioning is true for
            // them.
            get { return UtilFirmwareVersion.IsFirmwareVersionWheelBaseWQRUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR, HasSemanticVersioning && !IsWheelBasePodiumDD); }
        }

        public bool IsFirmwareVersionWheelRimUpdated
        {
            // Passes BaseType, rim type, the stored rim version and the Eufe flag.
            // AllFirmwaresUpdated makes a second rim call with fixed arguments when a video rim is
            // connected.
            get { return UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel, IsSteeringWheelEufe); }
        }

        public bool IsFirmwareVersionWheelRimVideoUpdated
        {
            // Compares the cached video version with the value callers stored in
            // LatestFirmwareVersionWheelRimVideo.
            get { return UtilFirmwareVersion.IsLatestFirmwareVersion(m_FSFirmwareVersionEufeSWVideo, LatestFirmwareVersionWheelRimVideo, true); }
        }

        public bool IsFirmwareVersionWheelRimButtonModuleUpdated
        {
            // Keyed on module type and stored module version.
            get { return UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule); }
        }

        public bool IsFirmwareVersionPedalsUpdated
        {
            // Combines the pedal type, the USB flag, the latest version string and the USB pedal
            // block's own version.
            get { return UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(PedalsTypeGet(), m_IsDevicePedalsViaUsbFound, LatestFirmwareVersionPedals, m_DevicePedalsInfo.FirmwareVersion); }
        }

        public bool IsFirmwareVersionUsbAdapterUpdated(int index)
        {
            // Passes the slot's ProductId, the latest version text for it and the whole info
            // block.
            return UtilFirmwareVersion.IsFirmwareVersionUsbAdapterUpdated(m_DeviceUsbAdapterInfo[index].ProductId, LatestFirmwareVersionUsbAdapter(index), m_DeviceUsbAdapterInfo[index]);
        }

        public bool IsWheelBaseEufe
        {
            // Any BaseType at or above CSDD counts, which relies on the SDK's enum order.
            // DeviceInfoGet and IsWheelBaseMotorFirmwareUpdateCapable use the same threshold.
            get { return m_DeviceWheelBaseInfo.u.Wheel.BaseType >= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD; }
        }

        public bool IsWheelBaseCSWV1
        {
            // Matches only the CSW wheel type itself.
            get { return (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public bool IsWheelBasePodiumDD
        {
            get
            {
                // Inclusive range from DD10 to DD10_PS4 by enum order. A CSWV25 block remapped
                // from PDD1 or PDD2 lands inside this range.
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType < JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) ||
                    (m_DeviceWheelBaseInfo.u.Wheel.WheelType > JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsWheelBaseDD
        {
            // The second argument to the SDK helper is always 0 here.
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(m_DeviceWheelBaseInfo.u.Wheel.WheelType, 0); }
        }

        public bool IsWheelBaseButtonModuleUpdateCapable
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public bool IsWheelBaseConnected
        {
            // Reflects the last enumeration only; it is not refreshed by HasWheelSettingsChanged.
            get { return m_IsDeviceWheelBaseFound; }
        }

        public bool IsWheelBasePS4Compatible
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBasePlayStationCompatible(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public bool IsWheelBaseFirmwareUpdateCapable
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            // Bases at or above CSDD are never motor-update capable. For others the SDK decides
            // from WheelType and the motor firmware's Major, so the answer can change once the
            // motor version has been read.
            get { return (m_DeviceWheelBaseInfo.u.Wheel.BaseType >= (uint)JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD ? false : JalnerioSdkLibAdapter.FSUtilIsWheelBaseMotorFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major)); }
        }

        public bool IsWheelBaseWQRFirmwareUpdateCapable
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseWQRFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public bool IsWheelBaseQRFirmwareUpdateAllowed
        {
            // Decided from both types and the current base firmware, through UtilFirmwareVersion
            // rather than the SDK.
            get { return UtilFirmwareVersion.IsQRUpdateAllowed(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.FirmwareVersion); }
        }

        public bool IsWheelRimButtonModuleConnected
        {
            // A module counts as connected when its type is anything other than UNITIALIZED,
            // spelled as in the SDK.
            get { return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType != JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.UNITIALIZED; }
        }

        public bool IsWheelRimButtonModuleCompatible
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelRimButtonModuleCompatible(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType); }
        }

        public bool IsWheelRimFirmwareUpdateCapable
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelRimFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType); }
        }

        public bool IsWheelRimConnected
        {
            get { return UtilDevice.IsWheelRimConnected(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType); }
        }

        public bool IsWheelRimVideoUpdateCapable
        {
            // Only the PSWBENT rim counts.
            get { return m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT; }
        }

        /// <summary>
        /// Set by callers, not by enumeration. It drives PicWheelRimVideoGet and the video checks
        /// in AllFirmwaresUpdated.
        /// </summary>
        public bool IsWheelRimVideoConnected
        {
            get;
            set;
        }

        public bool IsWheelRimRumbleMotorsActive
        {
            get { return UtilDevice.IsWheelRimRumbleMotorsActive(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType); }
        }

        public bool IsWheelRimXboxOneCompatible
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelRimXboxCompatible(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType); }
        }

        public bool IsWheelRimViaUsbUpdate
        {
            get { return UtilDevice.IsSteeringWheelUpdateViaUsb(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType); }
        }

        /// <summary>
        /// Only Enumerate sets this, and only when a wheel base is found. It is true when the
        /// hardware ext flags carry RIMEUFETYPE, or when the rim type is PSWBENT or later but not
        /// CSLSWGT3. If no wheel base is found, it keeps its previous value.
        /// </summary>
        public bool IsSteeringWheelEufe
        {
            get;
            private set;
        }

        public bool IsWheelModuleEufe
        {
            // Module types from PBMR upward count, again by enum order.
            get { return (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType >= JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR); }
        }

        public bool IsShifterModeHConnected
        {
            get { return UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState); }
        }

        public bool IsPedalsConnected
        {
            // Same inputs as PedalsTypeGet, which UtilDevice combines in its own way.
            get { return UtilDevice.IsPedalsConnected(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType); }
        }

        public bool IsPedalsConnectedViaUsb
        {
            // True only for pedals on their own USB connection, not for pedals attached to the
            // base.
            get { return m_IsDevicePedalsViaUsbFound; }
        }

        public bool IsUsbAdapterConnected(int index)
        {
            // The index must be below MAX_USB_ADAPTER.
            return m_IsDeviceUsbAdapterFound[index];
        }

        public bool HasWheelBaseMultipleTopLevelCollection
        {
            get { return JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }

        public bool HasSemanticVersioning
        {
            get
            {
                // Inclusive range from DD10 to GENERIC. Any CSWV25 block that DeviceInfoGet
                // remaps, including the GENERIC fallback, falls inside it.
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType >= JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) && (m_DeviceWheelBaseInfo.u.Wheel.WheelType <= JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC ))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsFirstUpdateToSemanticVersioning
        {
            // Based on the latest available base version, not the one installed.
            get { return UtilFirmwareVersion.IsFirstSemanticVersionedFirmware(LatestFirmwareVersionWheelBase); }
        }

        public bool IsWheelBaseMotorCalibrationRequired
        {
            get
            {
                // Uses the same DD10 to DD10_PS4 range as IsWheelBasePodiumDD, so both are always
                // equal.
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType < JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) ||
                    (m_DeviceWheelBaseInfo.u.Wheel.WheelType > JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4))
                {
                    return false;
                }

                return true;
            }
        }

        //--------- pictures and product name

        public string WheelBaseProductNameGet()
        {
            // The name follows WheelType, so a remapped CSWV25 block is named after its real base.
            return UtilDevice.WheelBaseProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string WheelRimProductNameGet(bool bModuleOnly = false, bool bSteeringWheelOnly = false)
        {
            // The two flags narrow the name to the module or the rim alone. Their handling is up
            // to UtilDevice.
            return UtilDevice.WheelRimProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                                        m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, bModuleOnly, bSteeringWheelOnly);
        }

        public string PedalsProductNameGet()
        {
            // Passes the USB pedal type unconverted, unlike the picture lookup, which casts it to
            // uint.
            return UtilDevice.PedalsProductNameGet(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }

        public string UsbAdapterProductNameGet(int index)
        {
            return UtilDevice.UsbAdapterProductNameGet(m_DeviceUsbAdapterInfo[index].ProductId);
        }

        public int UsbAdapterProductIdGet(int index)
        {
            // Raw ProductId of the slot, which is also what the name and latest-version lookups
            // key on.
            return m_DeviceUsbAdapterInfo[index].ProductId;
        }

        public string PicWheelBaseGet()
        {
            // The picture depends on both wheel and base type.
            return UtilDevice.PicWheelBaseGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
        }

        public string PicWheelBaseMotorGet()
        {
            // Takes the motor capability, so every base at or above CSDD is passed false here.
            return UtilDevice.PicWheelBaseMotorGet(IsWheelBaseMotorFirmwareUpdateCapable, m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string PicWheelRimGet(bool bButtonModuleIgnore = false)
        {
            // The button module compatibility is computed from the rim type before the lookup.
            return UtilDevice.PicWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, IsWheelRimButtonModuleCompatible, bButtonModuleIgnore);
        }

        public string PicWheelRimModuleGet()
        {
            return UtilDevice.PicWheelRimModuleGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
        }

        public string PicPedalsGet()
        {
            return UtilDevice.PicPedalsGet(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }

        public string PicUsbAdapterGet()
        {
            // Always asks for the picture with argument 0; no slot or product id is passed.
            return UtilDevice.PicUsbAdapterGet(0);
        }

        public string PicWQRGet()
        {
            return UtilDevice.PicWQRGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string PicPs4ToPcWheelRimGet()
        {
            return UtilDevice.PicPs4ToPcWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
        }

        public string PicShifterCalGet(int gear)
        {
            // The gear number is passed through unchecked.
            return UtilDevice.PicShifterCalGet(gear);
        }

        public string PicWheelRimVideoGet()
        {
            // Depends on the caller-set IsWheelRimVideoConnected rather than on device data.
            return UtilDevice.PicWheelRimVideoGet(IsWheelRimVideoConnected);
        }

        //------------------ For external use END

        public JalnerioDevice()
        {

        }

        /// <summary>
        /// Always returns true. Whether each device was found is reported only through the ref
        /// arguments, and exceptions in the pedal or adapter stages are logged instead of thrown.
        /// </summary>
        public Boolean Enumerate(ref bool IsDeviceWheelBaseFound, ref bool IsDevicePedalsFound, ref bool[] IsDeviceUsbAdapterFound)
        {
            UtilLogger.Log("JalnerioDevice::Enumerate ", true);


            // The wheel base goes first for two reasons. DeviceInfoGet for later devices checks
            // m_DeviceWheelBaseInfo's pedal type, and the ext flags below need m_pCmdWheel from
            // DeviceInterfaceQuery.
            m_IsDeviceWheelBaseFound = WheelBaseEnumerate();
            if (m_IsDeviceWheelBaseFound)
            {
                DeviceInterfaceQuery();

                // Returns 0 when the wheel interface could not be opened. IsSteeringWheelEufe then
                // rests only on the rim type test below.
                UInt32 wheelExtFlags = HardwareExtFlagsGet();
                IsSteeringWheelEufe = ((wheelExtFlags & (UInt32)JalnerioSdkLibAdapter.FS_HW_EXT_FLAGS.RIMEUFETYPE) != 0);

                // E08 has RIMTYPE not RIMEUFETYPE but the firmware type is EUFE
                if ((m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType >= JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT) &&
                    (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType != JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLSWGT3) )
                    IsSteeringWheelEufe = true;
            }

            // The pedal and adapter stages are wrapped separately, so an exception in one still
            // lets the other run and the wheel result reach the caller.
            try
            {
                m_IsDevicePedalsViaUsbFound = PedalsEnumerate();
                if (m_IsDevicePedalsViaUsbFound)
                {
                    DevicePedalsInterfaceQuery();
                }
            }
            catch (Exception err)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + err.ToString(), true);
            }

            try
            {
                // Fills m_IsDeviceUsbAdapterFound in place. Interfaces are then opened for every
                // slot whose handle is nonzero.
                UsbAdaptersEnumerate(ref m_IsDeviceUsbAdapterFound);
                DeviceUsbAdapterInterfaceQuery();
            }
            catch (Exception err)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + err.ToString(), true);
            }

            IsDeviceWheelBaseFound = m_IsDeviceWheelBaseFound;
            IsDevicePedalsFound = m_IsDevicePedalsViaUsbFound;
            // Hands out the field's array itself, not a copy.
            IsDeviceUsbAdapterFound = m_IsDeviceUsbAdapterFound;

            return true;
        }

        private Boolean WheelBaseEnumerate()
        {
            // Passed by ref on every call; its value is not read afterwards in this method.
            Int32 deviceInstance = 0;
            Int32 index = 0;

            Boolean bDeviceFound = false;
            // Each pass overwrites both m_hDeviceWheel and m_DeviceWheelBaseInfo. When no wheel is
            // found, the handle ends as zero while the info holds whatever the last non-wheel
            // device reported.
            while (IntPtr.Zero != (m_hDeviceWheel = JalnerioSdkLibAdapter.FSEnumerateInstance(index++, ref deviceInstance)))
            {
                // The ref argument is the field itself, so DeviceInfoGet's post-processing writes
                // straight into m_DeviceWheelBaseInfo.
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);

                if (m_DeviceWheelBaseInfo.Type == JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
                {
                    bDeviceFound = true;
                    break;
                }

                // Some peripherals like the CSL Pedals or the CSR Elite Pedals are recognized as wheel peripherals
                // So in case we don't need this peripheral device we have to close it
                // to avoid blocking it
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            }

            UtilLogger.Log("JalnerioDevice::WheelBaseEnumerate bDeviceFound=" + bDeviceFound.ToString(), true);

            return bDeviceFound;
        }

        private Boolean PedalsEnumerate()
        {
            Int32 deviceInstance = 0;
            Int32 index = 0;
            Boolean bDeviceFound = false;

            // Same walk as for the wheel base, restarting at index 0, so devices already kept by
            // the wheel stage are enumerated again and released when they do not match.
            while (IntPtr.Zero != (m_hDevicePedals = JalnerioSdkLibAdapter.FSEnumerateInstance(index++, ref deviceInstance)))
            {
                DeviceInfoGet(m_hDevicePedals, ref m_DevicePedalsInfo);

                if (m_DevicePedalsInfo.Type == JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL)
                {
                    // A pedal-type device with the GT4 adapter PID is released and skipped here.
                    // UsbAdaptersEnumerate accepts that PID as an adapter.
                    if (m_DevicePedalsInfo.ProductId == JalnerioSdkLibAdapter.USB_ADAPER_GT4_PID)
                    {
                        UtilLogger.Log("JalnerioDevice::PedalsEnumerate USB Adapter skipped.", true);
                        JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
                        continue;
                    }
                    else
                    {
                        bDeviceFound = true;
                        break;
                    }
                }
                // Every device that is not pedal-type is released before the next instance is
                // tried.
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            }

            UtilLogger.Log("JalnerioDevice::PedalsEnumerate bDeviceFound=" + bDeviceFound.ToString(), true);

            return bDeviceFound;
        }

        private void UsbAdaptersEnumerate(ref bool[] IsDeviceUsbAdapterFound)
        {
            Int32 deviceInstance = 0;
            Int32 index = 0;
            // Serves as both the count of adapters found and the slot the next candidate is
            // written to.
            int adaptersFound = 0;

            // Only the found flags are cleared here. Handles and info in slots above the last
            // match keep whatever they held before.
            Array.Clear(IsDeviceUsbAdapterFound, 0, IsDeviceUsbAdapterFound.Length);
            // The current slot is reused for each candidate until one matches, so a rejected
            // device is released from that slot and the next one overwrites it. When enumeration
            // runs out, that slot is left as zero.
            while (IntPtr.Zero != (m_hDeviceUsbAdapter[adaptersFound] = JalnerioSdkLibAdapter.FSEnumerateInstance(index++, ref deviceInstance)))
            {
                DeviceInfoGet(m_hDeviceUsbAdapter[adaptersFound], ref m_DeviceUsbAdapterInfo[adaptersFound]);

                // Any of the three adapter PIDs is accepted. For example, a GT4 adapter found
                // first takes slot 0 and moves the next match to slot 1.
                if ((m_DeviceUsbAdapterInfo[adaptersFound].ProductId == JalnerioSdkLibAdapter.USB_ADAPER_PID) || 
                    (m_DeviceUsbAdapterInfo[adaptersFound].ProductId == JalnerioSdkLibAdapter.USB_ADAPER_GT3_PID) || 
                    (m_DeviceUsbAdapterInfo[adaptersFound].ProductId == JalnerioSdkLibAdapter.USB_ADAPER_GT4_PID))
                {
                    IsDeviceUsbAdapterFound[adaptersFound] = true;
                    adaptersFound++;

                    // Stops once every slot is used, so the assignment in the loop condition can
                    // never index past the arrays.
                    if (adaptersFound >= UtilFirmwareVersion.MAX_USB_ADAPTER)
                        break;
                }
                else
                {
                    JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceUsbAdapter[adaptersFound]);
                }                
            }

            UtilLogger.Log("JalnerioDevice::UsbAdaptersEnumerate >>", true);
        }

        public void Release()
        {
            // Clears the info blocks, so the properties read default values afterwards. The found
            // flags, IsSteeringWheelEufe and the cached Eufe versions are kept.
            m_DeviceWheelBaseInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DevicePedalsInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo[(int)USB_ADAPTER.LOWER] = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo[(int)USB_ADAPTER.UPPER] = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo[(int)USB_ADAPTER.PODIUM_DSQ] = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();

            // Interfaces are destroyed before the device handles they were queried from are
            // released.
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheel);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdTuningMenu);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdPedals);

            for (int i = 0; i < UtilFirmwareVersion.MAX_USB_ADAPTER; i++)
            {
                JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbAdapter[i]);
            }

            // Every handle is passed to the SDK, including slots and handles that were never set
            // and are still zero.
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            for (int i = 0; i < UtilFirmwareVersion.MAX_USB_ADAPTER; i++)
            {
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceUsbAdapter[i]);
            }

            // Zeroing the pointers makes the pointer checks in the command methods reject calls
            // until the next Enumerate opens new ones.
            for (int i = 0; i < UtilFirmwareVersion.MAX_USB_ADAPTER; i++)
            {
                m_pCmdUsbAdapter[i] = IntPtr.Zero;
            }

            m_pCmdPedals = IntPtr.Zero;
            m_pCmdWheel = IntPtr.Zero;
            m_pCmdTuningMenu = IntPtr.Zero;
            m_hDeviceWheel = IntPtr.Zero;
            m_hDevicePedals = IntPtr.Zero;

            for (int i = 0; i < UtilFirmwareVersion.MAX_USB_ADAPTER; i++)
            {
                m_hDeviceUsbAdapter[i] = IntPtr.Zero;
            }
        }

        //------------------------------------

        private void DeviceInterfaceQuery()
        {
            // Without a wheel handle there is nothing to query, and both interface fields are left
            // untouched.
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDeviceWheel", true);
                return;
            }

            // WheelPeripheral
            int result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL, ref m_pCmdWheel);
            // A failed query is only logged. Each command method checks its own interface pointer
            // before use.
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! " + result.ToString(), true);
            }

            // TuningMenu
            result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.TUNING_MENU, ref m_pCmdTuningMenu);
            // The tuning menu interface is still requested when the wheel interface failed.
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {                
                UtilLogger.Log("DeviceInterfaceQuery TUNING_MENU failed! " + result.ToString(), true);
            }
        }

        private void DevicePedalsInterfaceQuery()
        {
            // Guards against a missing pedal handle, which PedalsEnumerate leaves as zero when
            // nothing matched.
            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("DevicePedalsInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDevicePedals", true);
                return;
            }

            int result;
            // Podium pedals are opened through the PODIUM_PEDALS interface; every other USB pedal
            // is opened as a generic wheel peripheral.
            if (m_DevicePedalsInfo.u.Pedals.UsbPedalsType == (uint)JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS)
            {
                result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.PODIUM_PEDALS, ref m_pCmdPedals);
            }
            else
            {
                result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdPedals);
            }

            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("DevicePedalsInterfaceQuery PEDALS failed! " + result.ToString(), true);
            }
        }

        private void DeviceUsbAdapterInterfaceQuery()
        {
            // Walks every slot, not just the count found, and skips zero handles with a log line.
            for (int i = 0; i < UtilFirmwareVersion.MAX_USB_ADAPTER; i++)
            {
                if (IntPtr.Zero == m_hDeviceUsbAdapter[i])
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDeviceUsbAdapter[" + i.ToString() + "]", true);
                    continue;
                }

                int result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceUsbAdapter[i], (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapter[i]);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery PEDALS failed! " + result.ToString(), true);
                }
            }
        }

        /// <summary>
        /// DeviceInfo is always passed by ref to one of the info fields, so every change made after
        /// the read lands directly in that field. The podium and Eufe checks below also read the
        /// stored fields, so their results depend on which devices were read earlier.
        /// </summary>
        private void DeviceInfoGet(IntPtr hDevice, ref JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            // The buffer is sized from the struct's marshaled size and seeded with the current
            // contents before the native call fills it.
            IntPtr deviceInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceInfo));
            Marshal.StructureToPtr(DeviceInfo, deviceInfoPtr, true);

            // If the native read or the unmarshal throws, the error is logged and DeviceInfo keeps
            // its previous contents, which the rest of the method then processes.
            try
            {
                JalnerioSdkLibAdapter.FSDeviceInfoGet(hDevice, deviceInfoPtr);
                DeviceInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(deviceInfoPtr, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));
            }
            catch (Exception e)
            {
                UtilLogger.Log("JalnerioDevice::DeviceInfoGet failed! " + e.ToString(), true);
            }

            UtilLogger.Log("JalnerioDevice::DeviceInfoGet", true);
            UtilLogger.Log("Device Product ID: " + DeviceInfo.ProductId.ToString(), true);
            UtilLogger.Log("Device Name: " + DeviceInfo.Name?.ToString(), true);
            UtilLogger.Log("Device Type: " + DeviceInfo.Type.ToString(), true);

            string versionText = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                                                    DeviceInfo.FirmwareVersion.Major, DeviceInfo.FirmwareVersion.Minor,
                                                    DeviceInfo.FirmwareVersion.Patch, DeviceInfo.FirmwareVersion.Revision, DeviceInfo.FirmwareVersion.Status);

            UtilLogger.Log("Firmware Version Wheel Base: " + versionText, true);

            // The wheel-specific fields are only logged for wheel-type blocks. The remap and Eufe
            // steps below read u.Wheel for every device type.
            if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                UtilLogger.Log("Wheel Type: " + DeviceInfo.u.Wheel.WheelType.ToString(), true);
                UtilLogger.Log("Base Type: " + DeviceInfo.u.Wheel.BaseType.ToString(), true);
                UtilLogger.Log("Steering Wheel Type: " + DeviceInfo.u.Wheel.SteeringWheelType.ToString(), true);
                UtilLogger.Log("Pedal Type: " + DeviceInfo.u.Wheel.WheelBasePedalsType.ToString(), true);
                UtilLogger.Log("Shifter State: " + DeviceInfo.u.Wheel.WheelBaseShifterState.ToString(), true);

                var rimFirmware = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Status);

                var motorMajorFirmware = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Minor,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Status);

                var WQRFirmware = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Status);

                var pedalsFirmware = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Minor,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Revision,
                                                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals.Status);

                UtilLogger.Log("Firmware Version Rim: " + rimFirmware, true);
                UtilLogger.Log("Firmware Version Motor Major: " + motorMajorFirmware, true);
                UtilLogger.Log("Firmware Version WQR: " + WQRFirmware, true);
                UtilLogger.Log("Firmware Version Pedals: " + pedalsFirmware, true);

                UtilLogger.Log("IsAPMConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected.ToString(), true);

                UtilLogger.Log("ModuleType: " + DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType.ToString(), true);
                var moduleFirmware = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                                                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor,
                                                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision,
                                                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Status);
                UtilLogger.Log("FirmwareVersionRimModule: " + moduleFirmware, true);
            }

            // A WheelType of CSWV25 on a base that is not CSWV25 is rewritten from BaseType: PDD1
            // becomes DD10, PDD2 becomes DD20, GTDDPRO keeps its name, CSLDD becomes DDCSL, and
            // anything else becomes GENERIC. A PDD1 base, for example, then falls inside the DD10
            // to DD10_PS4 range checked by IsWheelBasePodiumDD.
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == DeviceInfo.u.Wheel.WheelType && JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSWV25 != DeviceInfo.u.Wheel.BaseType)
            {
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1 == DeviceInfo.u.Wheel.BaseType)
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10;
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2 == DeviceInfo.u.Wheel.BaseType)
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20;
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.GTDDPRO == DeviceInfo.u.Wheel.BaseType)
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO;
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSLDD == DeviceInfo.u.Wheel.BaseType)
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL;
                else
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC;
            }

            // The buffer is freed here; the Eufe queries below do not use it.
            if (IntPtr.Zero != deviceInfoPtr)
            {
                Marshal.FreeHGlobal(deviceInfoPtr);
                deviceInfoPtr = IntPtr.Zero;
            }

            // Either the USB pedals or the base-reported pedals being podium triggers this block.
            // Because DeviceInfo aliases one of the tested fields, the block just read counts for
            // its own side.
            if ((m_DevicePedalsInfo.u.Pedals.UsbPedalsType == (uint)JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS) ||
                (m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType == JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS))
            {
                // An all-zero version means the device reported none. Up to three queries are
                // made, with 50 ms pauses after each failure, so about 150 ms at worst; if all
                // three fail, the version stays zero.
                if ((DeviceInfo.FirmwareVersion.Major == 0) &&
                    (DeviceInfo.FirmwareVersion.Minor == 0) &&
                    (DeviceInfo.FirmwareVersion.Patch == 0) &&
                    (DeviceInfo.FirmwareVersion.Revision == 0))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION firmwareVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                        if (Util.EufePedalsFirmwareVersionGet(ref firmwareVersion))
                        {
                            DeviceInfo.FirmwareVersion = firmwareVersion;

                            string firmwareVersionText = string.Format("{0}.{1}.{2}.{3} Status:{4}", firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Patch, firmwareVersion.Revision, firmwareVersion.Status);
                            UtilLogger.Log("Firmware Version Eufe Pedals > " + firmwareVersionText, true);

                            break;
                        }
                        else
                        {
                            UtilLogger.Log("Firmware Version Eufe Pedals retrying... ", true);
                            Thread.Sleep(50);
                        }
                    }
                }
                else if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL != DeviceInfo.Type)
                {
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionPedals = DeviceInfo.FirmwareVersion;
                    string firmwareVersionText = string.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.FirmwareVersion.Major, DeviceInfo.FirmwareVersion.Minor, DeviceInfo.FirmwareVersion.Patch, DeviceInfo.FirmwareVersion.Revision, DeviceInfo.FirmwareVersion.Status);
                    UtilLogger.Log("Firmware Version Eufe Pedals >> " + firmwareVersionText, true);
                }
            }
            
            // EUFE likes these commands and has to be handled slightly different
            if (DeviceInfo.u.Wheel.BaseType >= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD)
            {
                // The QR version is queried once and then cached. Later calls copy the cache into
                // WheelExtInfo until EufeQrVersionRecheck zeroes it.
                if ((m_FSFirmwareVersionEufeQR.Major == 0) && (m_FSFirmwareVersionEufeQR.Minor == 0) && (m_FSFirmwareVersionEufeQR.Patch == 0) && (m_FSFirmwareVersionEufeQR.Revision == 0))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION EufeQrFirmwareVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                        if (Util.EufeQrFirmwareVersionGet(ref EufeQrFirmwareVersion))
                        {
                            m_FSFirmwareVersionEufeQR = EufeQrFirmwareVersion;
                            DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = m_FSFirmwareVersionEufeQR;

                            string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", EufeQrFirmwareVersion.Major, EufeQrFirmwareVersion.Minor, EufeQrFirmwareVersion.Patch, EufeQrFirmwareVersion.Revision, EufeQrFirmwareVersion.Status);
                            UtilLogger.Log("Firmware Version Eufe WQR > " + firmVersion, true);
                            break;
                        }
                        else
                        {
                            UtilLogger.Log("Firmware Version Eufe WQR retrying... ", true);
                            Thread.Sleep(50);
                        }
                    }
                }
                else
                {
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = m_FSFirmwareVersionEufeQR;
                    string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", m_FSFirmwareVersionEufeQR.Major, m_FSFirmwareVersionEufeQR.Minor, m_FSFirmwareVersionEufeQR.Patch, m_FSFirmwareVersionEufeQR.Revision, m_FSFirmwareVersionEufeQR.Status);
                    UtilLogger.Log("Firmware Version Eufe WQR >> " + firmVersion, true);
                }

                //If steering wheel is USB, use version from the device
                bool bRimUsbParsing = false;
                if ( (DeviceInfo.u.Wheel.SteeringWheelType > JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major > 0) && 
                        (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor == 0) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch == 0) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision == 0))
                    bRimUsbParsing = true;

                if (!bRimUsbParsing)
                {
                    // The rim is queried only when its type is known and the cache is empty.
                    // Otherwise the cache is copied in, which also happens for unknown rim types
                    // and then writes whatever the cache holds, possibly all zero.
                    if ((DeviceInfo.u.Wheel.SteeringWheelType > JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN)
                        && (m_FSFirmwareVersionEufeSteeringWheel.Major == 0) && (m_FSFirmwareVersionEufeSteeringWheel.Minor == 0) && (m_FSFirmwareVersionEufeSteeringWheel.Patch == 0) && (m_FSFirmwareVersionEufeSteeringWheel.Revision == 0))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION EufeSwFirmwareVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                            // Called with only the version argument, unlike the module query below
                            // and the USB queries in EufeUsbSwVersionGet, which pass extra flags.
                            if (Util.EufeSwFirmwareVersionGet(ref EufeSwFirmwareVersion))
                            {
                                m_FSFirmwareVersionEufeSteeringWheel = EufeSwFirmwareVersion;
                                DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = m_FSFirmwareVersionEufeSteeringWheel;

                                string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", EufeSwFirmwareVersion.Major, EufeSwFirmwareVersion.Minor, EufeSwFirmwareVersion.Patch, EufeSwFirmwareVersion.Revision, EufeSwFirmwareVersion.Status);
                                UtilLogger.Log("Firmware Version Eufe SW > " + firmVersion, true);
                                break;
                            }
                            else
                            {
                                UtilLogger.Log("Firmware Version Eufe SW retrying... ", true);
                                Thread.Sleep(50);
                            }
                        }
                    }
                    else
                    {
                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = m_FSFirmwareVersionEufeSteeringWheel;
                        string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", m_FSFirmwareVersionEufeSteeringWheel.Major, m_FSFirmwareVersionEufeSteeringWheel.Minor, m_FSFirmwareVersionEufeSteeringWheel.Patch, m_FSFirmwareVersionEufeSteeringWheel.Revision, m_FSFirmwareVersionEufeSteeringWheel.Status);
                        UtilLogger.Log("Firmware Version Eufe SW >> " + firmVersion, true);
                    }
                }

                // Module versions are read only for PBMR and PBME modules, using the module
                // variant of the rim query.
                if ((JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType) ||
                    (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType))
                {
                    if ((m_FSFirmwareVersionEufeSWModule.Major == 0) && (m_FSFirmwareVersionEufeSWModule.Minor == 0) && (m_FSFirmwareVersionEufeSWModule.Patch == 0) && (m_FSFirmwareVersionEufeSWModule.Revision == 0))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION EufeFirmwareVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

                            if (Util.EufeSwFirmwareVersionGet(ref EufeFirmwareVersion, true))
                            {
                                // On success the module version is written into
                                // m_DeviceWheelBaseInfo, whichever field DeviceInfo refers to, and
                                // the method returns at once. For a wheel-base read the two are
                                // the same field.
                                m_FSFirmwareVersionEufeSWModule = EufeFirmwareVersion;
                                m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = m_FSFirmwareVersionEufeSWModule;

                                string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", EufeFirmwareVersion.Major, EufeFirmwareVersion.Minor, EufeFirmwareVersion.Patch, EufeFirmwareVersion.Revision, EufeFirmwareVersion.Status);
                                UtilLogger.Log("Firmware Version Eufe SW EXT > " + firmVersion, true);

                                return;
                            }
                            else
                            {
                                UtilLogger.Log("Firmware Version Eufe SW EXT retrying... ", true);
                                Thread.Sleep(50);
                            }
                        }
                    }
                    else
                    {
                        // A cached module version is copied into DeviceInfo instead, the field the
                        // caller passed.
                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = m_FSFirmwareVersionEufeSWModule;
                        string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", m_FSFirmwareVersionEufeSWModule.Major, m_FSFirmwareVersionEufeSWModule.Minor, m_FSFirmwareVersionEufeSWModule.Patch, m_FSFirmwareVersionEufeSWModule.Revision, m_FSFirmwareVersionEufeSWModule.Status);
                        UtilLogger.Log("Firmware Version Eufe SW EXT > " + firmVersion, true);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Polls the wheel base for a change in rim, rim firmware, button module firmware, QR
        /// firmware or shifter state. When any changed, it re-reads m_DeviceWheelBaseInfo through
        /// DeviceInfoGet so the properties show the new state.
        /// </summary>
        public bool HasWheelSettingsChanged()
        {
            // Without a wheel base it returns false without touching the device.
            if (false == m_IsDeviceWheelBaseFound)
                return false;

            // Trigger for system report (wheel setting changes) only for checking reboot events and for updating rim firmware version
            if (IntPtr.Zero != m_pCmdWheel)
                JalnerioSdkLibAdapter.FSWheelUsbReportTrigger(m_pCmdWheel, 0);

            // The fresh block is read raw, without DeviceInfoGet's remap or Eufe queries. The
            // remap only changes WheelType, and WheelType is not among the compared fields.
            JalnerioSdkLibAdapter.FS_DEVICE_INFO deviceInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            IntPtr deviceInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(deviceInfo));
            Marshal.StructureToPtr(deviceInfo, deviceInfoPtr, true);

            JalnerioSdkLibAdapter.FSDeviceInfoGet(m_hDeviceWheel, deviceInfoPtr);
            deviceInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(deviceInfoPtr, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));

            bool bHasRimChange = !(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == deviceInfo.u.Wheel.SteeringWheelType);
            bool bHasRimFirmwareVersionChange = false;
            bool bHasButtonModuleFirmwareVersionChange = false;

            bool bHasWQRFirmwareVersionChange = false;

            // On bases at or above CSDD the stored rim, QR and module versions can come from
            // cached Eufe queries rather than the device block, so firmware fields are compared
            // only on other bases. Rim type and shifter state are compared on all bases.
            if (!IsWheelBaseEufe)
            {
                // Rim firmware is compared only while the fresh block reports a rim type above
                // UNINITIALIZED.
                if (deviceInfo.u.Wheel.SteeringWheelType > JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNINITIALIZED)
                {
                    if ((m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision))
                    {
                        bHasRimFirmwareVersionChange = true;
                    }
                }

                // The module version is compared whether or not a module is fitted.
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision))
                {
                    bHasButtonModuleFirmwareVersionChange = true;
                }

                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch) ||
                       (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision != deviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision))
                {
                    bHasWQRFirmwareVersionChange = true;
                }
            }

            bool bHasShifterStateChange = false;
            if (m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState != deviceInfo.u.Wheel.WheelBaseShifterState)
            {
                UtilLogger.Log("Shifter State changed!", true);
                bHasShifterStateChange = true;
            }

            if (IntPtr.Zero != deviceInfoPtr)
            {
                Marshal.FreeHGlobal(deviceInfoPtr);
                deviceInfoPtr = IntPtr.Zero;
            }

            // Any single difference counts as a change.
            bool bHasChanged = bHasRimChange || bHasRimFirmwareVersionChange || bHasButtonModuleFirmwareVersionChange || bHasWQRFirmwareVersionChange || bHasShifterStateChange;

            if ( bHasChanged )
            {
                UtilLogger.Log("JalnerioDevice::HasRimSettingsChanged HasRimChange:" + bHasRimChange.ToString() + ", HasRimFirmwareVersionChange:" + bHasRimFirmwareVersionChange.ToString() + ", HasButtonModuleFirmwareVersionChange:" + bHasButtonModuleFirmwareVersionChange.ToString(), true);
                // Re-reading through DeviceInfoGet reapplies the remap and, on bases at or above
                // CSDD, the cached or newly queried versions.
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);
            }

            return bHasChanged;
        }

        public void WheelButtonModuleDetectionRefresh()
        {
            // Needs both a found wheel base and an open wheel interface.
            if (false == m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelButtonModuleDetectionRefresh false == m_IsDeviceFound!", true);
                return;
            }

            JalnerioSdkLibAdapter.FSWheelButtonModuleDetectionRefresh(m_pCmdWheel);
        }

        public void WheelBaseBootloaderModeSet()
        {
            if (false == m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseBootloaderModeSet false == m_IsDeviceFound!", true);
                return;
            }

            JalnerioSdkLibAdapter.FSWheelBootloaderModeSet(m_pCmdWheel);
        }

        public void CDCModeSet(byte Mode)
        {
            if (false == m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::CDCModeSet false == m_IsDeviceFound || m_pCmdWheel == IntPtr.Zero!", true);
                return;
            }

            // The SDK's result is not checked.
            JalnerioSdkLibAdapter.FSWheelCDCModeSet(m_pCmdWheel, Mode);
        }

        public void PedalsUsbBootloaderModeSet()
        {
            // Needs the found flag, the pedal handle and the pedal interface. This is the only
            // bootloader command here whose SDK result is logged on failure.
            if ((false == m_IsDevicePedalsViaUsbFound) || (m_hDevicePedals == IntPtr.Zero) || (m_pCmdPedals == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::PedalsUsbBootloaderModeSet false == m_IsDeviceFound || m_hDevicePedals == IntPtr.Zero!", true);
                return;
            }

            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdPedals))
            {
                UtilLogger.Log("JalnerioDevice::PedalsUsbBootloaderModeSet failed!", true);
            }
        }

        public void UsbAdapterBootloaderModeSet(int index)
        {
            // The index must be below MAX_USB_ADAPTER before any of the three checks can run.
            if ((false == m_IsDeviceUsbAdapterFound[index]) || (m_hDeviceUsbAdapter[index] == IntPtr.Zero) || (m_pCmdUsbAdapter[index] == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::UsbAdapterBootloaderModeSet false == m_IsDeviceUsbAdapterFound || m_hDeviceUsbAdapter == IntPtr.Zero! || m_pCmdUsbAdapter == IntPtr.Zero [" + index.ToString() + "]", true);
                return;
            }

            JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapter[index]);
        }

        public void WheelBaseMotorCalibrationStart()
        {
            // Checks only the interface pointer, not the found flag. Release zeroes the pointer,
            // which is what stops calls after it.
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseMotorCalibrationStart m_pCmdWheel == IntPtr.Zero!", true);
                return;
            }

            JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrate(m_pCmdWheel);
        }

        public void WheelBaseCenterCalibrate()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseCenterCalibration m_pCmdWheel == IntPtr.Zero!", true);
                return;
            }

            JalnerioSdkLibAdapter.FSWheelCenterCalibrate(m_pCmdWheel);
        }

        public void WheelBaseShifterCalibrate(int gear)
        {
            // Values above 8 are rejected; there is no lower bound.
            if ((gear > 8) ||
                (m_pCmdWheel == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseShifterCalibrate gear > 8 || m_pCmdWheel == IntPtr.Zero!", true);
                return;
            }

            // Only start or stop is sent: -1 sends false, and any other value up to 8, including
            // 0, sends true. The gear number itself only reaches the log.
            if (-1 == gear)
                JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, false);
            else
                JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, true);

            UtilLogger.Log("WheelBaseShifterCalibrate gear=" + gear.ToString(), true);
        }

        public void WheelDebugDataReportTrigger()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelDebugDataReportTrigger m_pCmdWheel == IntPtr.Zero!", true);
                return;
            }

            // Sends the system report trigger, not the USB report trigger used by
            // HasWheelSettingsChanged.
            JalnerioSdkLibAdapter.FSWheelSystemReportTrigger(m_pCmdWheel);
        }

        /// <summary>
        /// Returns true once the command is sent; the SDK's result is not read.
        /// </summary>
        public bool WheelMotorSensorCalibrationErase()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::MotorCalibrationErase m_pCmdWheel == IntPtr.Zero!", true);
                return false;
            }

            JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrationErase(m_pCmdWheel);
            return true;
        }

        public void WheelTuningMenuDataSave()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningSave >>", true);

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningSave m_pCmdTuningMenu == IntPtr.Zero!", true);
                return;
            }

            Int32 autoSetupStatus = 0;
            // Starts as true, so a failed query that leaves it unwritten records TM_SETUP_DEFAULT.
            Boolean isStandard = true;
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != JalnerioSdkLibAdapter.FSTmIsSetupModeStandard(m_pCmdTuningMenu, ref isStandard))
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningSave FSTmIsSetupModeStandard failed!", true);
            }
            // Despite its name, the field holds the mode constant, not a yes-or-no flag.
            m_IsSimplifiedMode = (isStandard == true) ? (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_SETUP_DEFAULT : (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_SETUP_SIMPLIFIED;

            // A nonzero SDK result counts as available; autoSetupStatus is not used afterwards.
            m_IsPrevAutoSetupAvailable = JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(m_pCmdTuningMenu, ref autoSetupStatus) != 0;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave prev AutoSetupAvailable:" + m_IsPrevAutoSetupAvailable.ToString(), true);

            IntPtr tmDataPtr = IntPtr.Zero;
            // One buffer is reused for every setup and freed after the loop.
            tmDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));

            // Walks setups MIN_STORE_INDEX_1 through MAX_SETUPS inclusive, selecting each in turn.
            // Slot i-1 requires MAX_SETUPS to fit in m_TmData. After the loop, the last setup
            // selected stays selected on the device.
            for (int i = (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA.MIN_STORE_INDEX_1; i <= (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA.MAX_SETUPS; i++)
            {
                Thread.Sleep(10);
                JalnerioSdkLibAdapter.FSTmUserSetupSet(m_pCmdTuningMenu, i);
                Thread.Sleep(10);

                // Get current setup
                Marshal.StructureToPtr(new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA(), tmDataPtr, true);
                var tmData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();
                // The buffer was reset to an empty block just before, so each read starts from a
                // clean buffer.
                var result = JalnerioSdkLibAdapter.FSTmDataReportRead(m_pCmdTuningMenu, tmDataPtr);
                // A failed read leaves that slot with whatever an earlier save stored, and the
                // save still counts as complete.
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataSave FSTmDataReportRead failed! " + result.ToString(), true);
                    continue;
                }

                Marshal.PtrToStructure(tmDataPtr, tmData);
                m_TmData[i - 1] = tmData;
            }

            if (IntPtr.Zero != tmDataPtr)
            {
                Marshal.FreeHGlobal(tmDataPtr);
                tmDataPtr = IntPtr.Zero;
            }

            // Set even when some reads failed, which lets WheelTuningMenuDataReload go ahead.
            m_IsTuningMenuSaved = true;

            UtilLogger.Log("JalnerioDevice::WheelTuningSave <<", true);
        }

        public void WheelTuningMenuDataReload()
        {
             UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload >>", true);

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload m_pCmdTuningMenu == IntPtr.Zero!", true);
                return;
            }

            // Refuses without a prior save. The flag is cleared at the end, so each save permits
            // one reload.
            if (false == m_IsTuningMenuSaved)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload false == m_IsTuningMenuSaved!", true);
                return;
            }

            Int32 autoSetupStatus = 0;
            // Read fresh here and compared with the value captured at save time.
            Boolean isCurrentAutoSetupAvailable = JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(m_pCmdTuningMenu, ref autoSetupStatus) != 0;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave curr AutoSetupAvailable:" + isCurrentAutoSetupAvailable.ToString(), true);

            IntPtr tmDataPtr = IntPtr.Zero;
            tmDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));

            // Writes slots from MAX_MAX_STORING_COUNT down to MIN_STORE_INDEX_1, covering every
            // array slot, including any the save loop did not fill. No setup is selected first;
            // each stored block is passed to FSTmDataSet as it is.
            for (int i = (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA.MAX_MAX_STORING_COUNT; i >= (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA.MIN_STORE_INDEX_1; i--)
            {
                JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA storedTmData = m_TmData[i - 1];
                // Only when auto setup availability differs between save and reload, FFS ON and
                // OFF are swapped and MPS is rotated: LINEAR to LINEAR_POWER, CLASSIC to LINEAR,
                // LINEAR_POWER to CLASSIC. Other values pass unchanged.
                if (m_IsPrevAutoSetupAvailable != isCurrentAutoSetupAvailable)
                {
                    // The else nesting applies at most one mapping per field; with two separate
                    // ifs, ON would become OFF and then ON again.
                    if ((int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_FFS_ON == storedTmData.FFS)
                        storedTmData.FFS = (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_FFS_OFF;
                    else
                    {
                        if (storedTmData.FFS == (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_FFS_OFF)
                            storedTmData.FFS = (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_FFS_ON;
                    }

                    // A stored LINEAR, for example, becomes LINEAR_POWER and is not then turned
                    // into CLASSIC by the next test.
                    if (storedTmData.MPS == (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR)
                        storedTmData.MPS = (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR_POWER;
                    else
                    {
                        if ((uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_MULTIMODE_CLASSIC == storedTmData.MPS)
                            storedTmData.MPS = (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR;
                        else
                        {
                            if ((uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR_POWER == storedTmData.MPS)
                                storedTmData.MPS = (uint)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_MULTIMODE_CLASSIC;
                        }
                    }
                }
                // The remapped copy is written; m_TmData is read into a local first.
                Marshal.StructureToPtr(storedTmData, tmDataPtr, true);

                // A failed write is logged and the loop moves on to the next slot.
                var result = JalnerioSdkLibAdapter.FSTmDataSet(m_pCmdTuningMenu, tmDataPtr);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload FSTmDataSet failed! " + result.ToString(), true);
                }

                Thread.Sleep(10);
            }

            if (IntPtr.Zero != tmDataPtr)
            {
                Marshal.FreeHGlobal(tmDataPtr);
                tmDataPtr = IntPtr.Zero;
            }

            // One toggle is sent, and only when the saved mode was simplified. A saved default
            // mode sends nothing.
            if (m_IsSimplifiedMode == (int)JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU.TM_SETUP_SIMPLIFIED)
                JalnerioSdkLibAdapter.FSTmSetupModeToggle(m_pCmdTuningMenu);

            // Cleared even if some writes failed.
            m_IsTuningMenuSaved = false;

            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload <<", true);
        }

        public void WheelTuningMenuSettingStore()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore", true);
            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore m_pCmdTuningMenu == IntPtr.Zero!", true);
                return;
            }

            // Sends the save command on its own. Reload does not call it, so storing is a separate
            // step for the caller.
            int result = JalnerioSdkLibAdapter.FSTmDataSave(m_pCmdTuningMenu);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore FSTmDataSave failed! " + result.ToString(), true);
            }
        }

        public Boolean AllFirmwareVersionsAcquired()
        {
            // Every part is checked even after one fails, so each missing version gets its own log
            // line.
            Boolean bAllFirmwareVersionsAcquired = true;

            if (IsWheelBaseConnected)
            {
                // The base counts as read once its Major is nonzero.
                if (FirmwareVersionWheelBase.Major == 0)
                {
                    bAllFirmwareVersionsAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBase", true);
                }
            }

            if (IsWheelBaseMotorFirmwareUpdateCapable)
            {
                if (FirmwareVersionWheelBaseMotor.Major == 0)
                {
                    // A CSLE base is allowed a zero motor Major.
                    if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE != m_DeviceWheelBaseInfo.u.Wheel.WheelType)
                    {
                        bAllFirmwareVersionsAcquired = false;
                        UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseMotor", true);
                    }
                }
            }

            if (IsWheelBaseWQRFirmwareUpdateCapable)
            {
                // The QR and rim checks below need all four parts to be zero before they count as
                // missing.
                if ((FirmwareVersionWheelBaseWQR.Major == 0) &&
                    (FirmwareVersionWheelBaseWQR.Minor == 0) &&
                    (FirmwareVersionWheelBaseWQR.Patch == 0) &&
                    (FirmwareVersionWheelBaseWQR.Revision == 0))
                {
                    bAllFirmwareVersionsAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseWQR", true);
                }
            }

            if (IsWheelRimFirmwareUpdateCapable)
            {
                if (FirmwareVersionWheelSteeringWheel.Major == 0 && FirmwareVersionWheelSteeringWheel.Minor == 0 && FirmwareVersionWheelSteeringWheel.Patch == 0 && FirmwareVersionWheelSteeringWheel.Revision == 0)
                {
                    bAllFirmwareVersionsAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelSteeringWheel", true);
                }
            }

            if (IsWheelBaseButtonModuleUpdateCapable && IsWheelRimButtonModuleConnected)
            {
                // A Major equal to the BML_MEM_INFO command byte also counts as not acquired.
                if ((FirmwareVersionWheelButtonModule.Major == 0) || (FirmwareVersionWheelButtonModule.Major == (byte)JalnerioSdkLibAdapter.BOOT_CMD.BML_MEM_INFO))
                {
                    bAllFirmwareVersionsAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelButtonModule", true);
                }
            }

            if (IsPedalsConnectedViaUsb)
            {
                float PedalsFirmware = 1;
                // Only checks that FirmwareVersionPedals parses as one invariant-culture number.
                // "2.5" parses to 2.5 and passes; text that is not a single number fails.
                if (!float.TryParse( FirmwareVersionPedals, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out PedalsFirmware))
                {
                    bAllFirmwareVersionsAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! TryParse FirmwareVersionPedals", true);
                }
            }
            
            return bAllFirmwareVersionsAcquired;
        }

        public Boolean AllFirmwaresUpdated()
        {
            // Each part is gated by the same capability or connection tests as
            // AllFirmwareVersionsAcquired.
            Boolean bAllFirmwariesUpdated = true;

            if (IsWheelBaseConnected)
            {
                if (!IsFirmwareVersionWheelBaseUpdated)
                    bAllFirmwariesUpdated = false;
            }

            if (IsWheelBaseMotorFirmwareUpdateCapable)
            {
                if (!IsFirmwareVersionWheelBaseMotorUpdated)
                    bAllFirmwariesUpdated = false;
            }

            if (IsWheelBaseWQRFirmwareUpdateCapable)
            {
                if (!IsFirmwareVersionWheelBaseWQRUpdated)
                    bAllFirmwariesUpdated = false;
            }

            if (IsWheelRimFirmwareUpdateCapable)
            {
                if (!IsFirmwareVersionWheelRimUpdated)
                    bAllFirmwariesUpdated = false;
            }

            if (IsWheelRimVideoConnected)
            {
                // A connected video rim also has its rim version checked with fixed arguments: an
                // UNINITIALIZED base type, the PSWBENT rim type and the Eufe flag set. The video
                // version is then checked as well.
                if (!UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.UNINITIALIZED, JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT, FirmwareVersionWheelSteeringWheel, true))
                    bAllFirmwariesUpdated = false;

                if (!IsFirmwareVersionWheelRimVideoUpdated)
                    bAllFirmwariesUpdated = false;
            }

            if (IsWheelBaseButtonModuleUpdateCapable && IsWheelRimButtonModuleConnected)
            {
                if (!IsFirmwareVersionWheelRimButtonModuleUpdated)
                    bAllFirmwariesUpdated = false;
            }

            if (IsPedalsConnectedViaUsb)
            {
                if (!IsFirmwareVersionPedalsUpdated)
                    bAllFirmwariesUpdated = false;
            }

            // Stops at the first connected adapter that is out of date, since one is enough to
            // make the result false.
            for (int i = 0; i < m_IsDeviceUsbAdapterFound.Length; i++ )
            {
                if (IsUsbAdapterConnected(i))
                {
                    if (!IsFirmwareVersionUsbAdapterUpdated(i))
                    {
                        bAllFirmwariesUpdated = false;
                        break;
                    }
                }
            }

            return bAllFirmwariesUpdated;
        }

        public Boolean IsUpgradingFirmwareWithTMV2()
        {
            if (IsWheelBaseConnected)
            {
                if (!IsFirmwareVersionWheelBaseUpdated || !IsFirmwareVersionWheelBaseMotorUpdated)
                {
                    // True only when base or motor firmware is out of date and the SDK reports
                    // that the base's current firmware does not support auto setup.
                    return (!JalnerioSdkLibAdapter.FSUtilIsWheelBaseAutoSetupSupported(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.FirmwareVersion));
                }
            }
            return false;
        }

        public Boolean IsPddUpgradingToSemanticVersioning()
        {
            if (IsWheelBaseConnected)
            {
                if (IsWheelBasePodiumDD)
                {
                    if (!IsFirmwareVersionWheelBaseUpdated || !IsFirmwareVersionWheelBaseMotorUpdated)
                    {
                        // Applies only to podium DD bases with outdated base or motor firmware. It
                        // also needs a zero Revision in either the base or the motor version.
                        if (FirmwareVersionWheelBase.Revision == 0 || FirmwareVersionWheelBaseMotor.Revision == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public UInt32 HardwareExtFlagsGet()
        {
            UtilLogger.Log("FSDeviceSdk::HardwareExtFlagsGet", true);
            // Returns 0 without an open wheel interface, which Enumerate reads as no flags set.
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::HardwareExtFlagsGet failed! IntPtr.Zero", true);
                return 0;
            }

            return (UInt32)JalnerioSdkLibAdapter.FSWheelHardwareExtFlagsGet(m_pCmdWheel);
        }

        public void EufeUsbSwVersionGet(int target = 0)
        {
            // A target of 0 reads both the rim and the video; otherwise only the matching
            // FIRMWARE_UPDATE_STEP value is read.
            if (target == 0 || FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE == target)
            {
                JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION EufeSwFirmwareVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                // A failed query leaves the cached and stored versions unchanged.
                if (Util.EufeSwFirmwareVersionGet(ref EufeSwFirmwareVersion, false, false, true))
                {
                    m_FSFirmwareVersionEufeSteeringWheel = EufeSwFirmwareVersion;
                    // The rim version goes into both the cache and m_DeviceWheelBaseInfo, while
                    // the video version below goes only into its cache.
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = EufeSwFirmwareVersion;
                    string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", EufeSwFirmwareVersion.Major, EufeSwFirmwareVersion.Minor, EufeSwFirmwareVersion.Patch, EufeSwFirmwareVersion.Revision, EufeSwFirmwareVersion.Status);
                    UtilLogger.Log("Firmware Version Eufe SW > " + firmVersion, true);
                }
            }

            if (target == 0 || FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == target)
            {
                JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION EufeSwFirmwareVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                if (Util.EufeSwFirmwareVersionGet(ref EufeSwFirmwareVersion, false, true))
                {
                    m_FSFirmwareVersionEufeSWVideo = EufeSwFirmwareVersion;
                    string firmVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", EufeSwFirmwareVersion.Major, EufeSwFirmwareVersion.Minor, EufeSwFirmwareVersion.Patch, EufeSwFirmwareVersion.Revision, EufeSwFirmwareVersion.Status);
                    UtilLogger.Log("Firmware Version Eufe SW Video > " + firmVersion, true);
                }
            }
        }

        public bool IsBrokenBMRFw()
        {
            // Applies only when a wheel base is connected and the stored block is wheel-type.
            if (IsWheelBaseConnected && m_DeviceWheelBaseInfo.Type == JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
            {
                if (m_DeviceWheelBaseInfo.u.Wheel.BaseType == JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSLDD || m_DeviceWheelBaseInfo.u.Wheel.BaseType == JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.GTDDPRO)
                {
                    if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType == JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR)
                    {
                        var FWMbmr = FirmwareVersionWheelButtonModule;

                        if (FWMbmr.Major == 1 && FWMbmr.Minor == 0 && FWMbmr.Patch == 0 && FWMbmr.Revision == 6)
                            return true;
                    }
                }
            }
            return false;
        }

        public void EufeQrVersionRecheck()
        {
            // Zeroing the cache makes the next DeviceInfoGet on a base at or above CSDD query the
            // QR version again.
            m_FSFirmwareVersionEufeQR = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        }

        public void EufeSwVersionRecheck()
        {
            // Zeroing the cache makes the next DeviceInfoGet query the rim version again, unless
            // the device block's rim version already has the form that skips the query.
            m_FSFirmwareVersionEufeSteeringWheel = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        }

        public void EufeSwExtVersionRecheck()
        {
            // Zeroing the cache makes the next DeviceInfoGet with a PBMR or PBME module query the
            // module version again.
            m_FSFirmwareVersionEufeSWModule = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        }
    };
}
