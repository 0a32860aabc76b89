// STAND-IN for the maker's native device SDK (JalnerioSdkLibAdapter), which talks to the wheel
// hardware and cannot be had here. It is not the real SDK: it is written from the program's own
// calls only and simulates the devices put into Devices, so that the program's code can run
// without hardware. Type codes and error values are its own, chosen to keep the order the
// program relies on.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelmeniaJalnerioSdkDll
{
    public static class JalnerioSdkLibAdapter
    {
        public static class FS_ERROR
        {
            public const int SUCCESS = 0;
        }

        private const int ERROR_INVALID_POINTER = -1;

        public static class FS_DEVICE_TYPE
        {
            public const uint WHEEL = 1;
            public const uint PEDAL = 2;
        }

        /// <summary>
        /// Wheel types start above the pedal types, because FS_DEVICE_INFO.u lays a wheel's
        /// WheelType over a pedal set's UsbPedalsType.
        /// </summary>
        public static class FS_WHEEL_TYPE
        {
            public const uint CSW = 10;
            public const uint CSWV2 = 11;
            public const uint CSWV25 = 12;
            public const uint CSLE = 13;
            public const uint CSLEPS4 = 14;
            public const uint DD10 = 15;
            public const uint DD20 = 16;
            public const uint DD10_PS4 = 17;
            public const uint DDCSL = 18;
            public const uint GTDDPRO = 19;
            public const uint GENERIC = 20;
        }

        public static class FS_WHEEL_BASETYPE
        {
            public const uint UNINITIALIZED = 0;
            public const uint CSWV25 = 1;
            public const uint PDD1 = 2;
            public const uint PDD1_PS4 = 3;
            public const uint PDD2 = 4;
            public const uint GTDDPRO = 5;
            public const uint CSLDD = 6;
            public const uint CSDD = 7;
            public const uint CSDDPLUS = 8;
            public const uint PDD25 = 9;
            public const uint PDD25PLUS = 10;
        }

        public static class FS_WHEEL_SWTYPE
        {
            public const uint UNINITIALIZED = 0;
            public const uint UNKNOWN = 1;
            public const uint CSWRFORM = 2;
            public const uint CSSWF1ESV2 = 3;
            public const uint CSWRPORSCHE = 4;
            public const uint CSSWRS = 5;
            public const uint CSWRBMW = 6;
            public const uint CSSWBMWV2 = 7;
            public const uint CSWRUHX = 8;
            public const uint CSWRUH = 9;
            public const uint CSUHV2 = 10;
            public const uint CSLRP1X = 11;
            public const uint CSLRP1PS4 = 12;
            public const uint CSLRMCL = 13;
            public const uint CSLRMCLV1_1 = 14;
            public const uint CSWRFORMV2 = 15;
            public const uint CSLRWRC = 16;
            public const uint PHUB = 17;
            public const uint CSLRUH = 18;
            public const uint DDRGT = 19;
            public const uint PSWBMW = 20;
            public const uint PSWBENT = 21;
            public const uint GTSWX = 22;
            public const uint CSSWPVGT = 23;
            public const uint CSSWFORMV3 = 24;
            public const uint CSLSWGT3 = 25;
            public const uint SIDESWIPE = 26;
            public const uint MAX = 27;
        }

        public static class FS_WHEEL_SW_MODULETYPE
        {
            public const uint UNITIALIZED = 0;
            public const uint PBME = 1;
            public const uint PBMR = 2;
            public const uint MAX = 3;
        }

        public static class FS_PEDALSTYPE
        {
            public const uint UNINITIALIZED = 0;
            public const uint ANALOG = 1;
            public const uint CSPV3 = 2;
            public const uint CSLEPLC = 3;
            public const uint CSLPLCK = 4;
            public const uint CSLEPV2 = 5;
            public const uint CSLEP = 6;
            public const uint PODIUMPEDALS = 7;
        }

        public static class FS_SHIFTERSTATE
        {
            public const uint MODE_HPATTERN = 1;
        }

        public enum FS_INTERFACETYPE { WHEEL = 1, TUNING_MENU, PODIUM_PEDALS, WHEEL_PERIPHERAL }

        [Flags]
        public enum FS_HW_EXT_FLAGS : uint { RIMEUFETYPE = 0x01 }

        public enum FS_WHEEL_TUNING_MENU
        {
            TM_SETUP_DEFAULT, TM_SETUP_SIMPLIFIED, TM_FFS_ON, TM_FFS_OFF,
            TM_MULTIMODE_LINEAR, TM_MULTIMODE_LINEAR_POWER, TM_MULTIMODE_CLASSIC
        }

        /// <summary>
        /// A button module that answers with this boot command byte as its Major has not been read
        /// yet.
        /// </summary>
        public enum BOOT_CMD : byte { BML_MEM_INFO = 0xC0 }

        /// <summary>
        /// Product ids of the USB adapter: shifter, handbrake and pedals mode. The pedals mode
        /// (GT4) adapter reports itself as a pedal device.
        /// </summary>
        public const int USB_ADAPER_PID = 6802;
        public const int USB_ADAPER_GT3_PID = 6803;
        public const int USB_ADAPER_GT4_PID = 6805;

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_FIRMWARE_VERSION
        {
            public ushort Major;
            public ushort Minor;
            public ushort Patch;
            public ushort Revision;
            public ushort Status;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_WHEEL_EXT_INFO
        {
            public FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheel;
            public FS_FIRMWARE_VERSION FirmwareVersionWheelBaseMotor;
            public FS_FIRMWARE_VERSION FirmwareVersionWheelBaseWQR;
            public FS_FIRMWARE_VERSION FirmwareVersionPedals;
            public FS_FIRMWARE_VERSION FirmwareVersionWheelButtonModule;
            public uint SteeringWheelModuleType;
            public bool bSwAdvancedPaddleConnected;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_WHEEL_INFO
        {
            public uint WheelType;
            public uint BaseType;
            public uint SteeringWheelType;
            public uint WheelBasePedalsType;
            public uint WheelBaseShifterState;
            public FS_WHEEL_EXT_INFO WheelExtInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_PEDALS_INFO
        {
            public int UsbPedalsType;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct FS_DEVICE_INFO_UNION
        {
            [FieldOffset(0)] public FS_WHEEL_INFO Wheel;
            [FieldOffset(0)] public FS_PEDALS_INFO Pedals;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct FS_DEVICE_INFO
        {
            public uint Type;
            public int ProductId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Name;
            public FS_FIRMWARE_VERSION FirmwareVersion;
            public FS_DEVICE_INFO_UNION u;
        }

        /// <summary>
        /// One tuning-menu setup. UserSetup is the slot it was read from and is stored into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FS_WHEEL_TUNING_MENU_DATA
        {
            public const int MIN_STORE_INDEX_1 = 1;
            public const int MAX_SETUPS = 5;
            public const int MAX_MAX_STORING_COUNT = MAX_SETUPS;

            public int UserSetup;
            public uint FFS = (uint)FS_WHEEL_TUNING_MENU.TM_FFS_OFF;
            public uint MPS = (uint)FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR;
        }

        private class TuningMenu
        {
            public FS_WHEEL_TUNING_MENU_DATA[] Setups = new FS_WHEEL_TUNING_MENU_DATA[FS_WHEEL_TUNING_MENU_DATA.MAX_MAX_STORING_COUNT];
            public int UserSetup = FS_WHEEL_TUNING_MENU_DATA.MIN_STORE_INDEX_1;
            public bool IsStandard = true;
        }

        /// <summary>
        /// The simulated devices, in enumeration order. An entry may be changed while it is open;
        /// FSDeviceInfoGet always reports its current value.
        /// </summary>
        public static List<FS_DEVICE_INFO> Devices = new List<FS_DEVICE_INFO>();

        private static long m_NextPointer = 0;
        private static Dictionary<IntPtr, int> m_DeviceHandles = new Dictionary<IntPtr, int>();
        private static Dictionary<IntPtr, int> m_Interfaces = new Dictionary<IntPtr, int>();
        private static Dictionary<int, TuningMenu> m_TuningMenus = new Dictionary<int, TuningMenu>();

        private static IntPtr PointerNew(Dictionary<IntPtr, int> owner, int device)
        {
            IntPtr p = new IntPtr(++m_NextPointer);
            owner[p] = device;
            return p;
        }

        private static bool DeviceGet(IntPtr pInterface, out FS_DEVICE_INFO info)
        {
            int device;
            info = new FS_DEVICE_INFO();
            if (!m_Interfaces.TryGetValue(pInterface, out device) || device >= Devices.Count)
            {
                return false;
            }

            info = Devices[device];
            return true;
        }

        private static int Command(IntPtr pInterface)
        {
            return m_Interfaces.ContainsKey(pInterface) ? FS_ERROR.SUCCESS : ERROR_INVALID_POINTER;
        }

        private static TuningMenu TuningMenuGet(IntPtr pInterface)
        {
            int device;
            if (!m_Interfaces.TryGetValue(pInterface, out device))
            {
                return null;
            }

            TuningMenu tm;
            if (!m_TuningMenus.TryGetValue(device, out tm))
            {
                tm = new TuningMenu();
                for (int i = 0; i < tm.Setups.Length; i++)
                {
                    tm.Setups[i] = new FS_WHEEL_TUNING_MENU_DATA { UserSetup = i + FS_WHEEL_TUNING_MENU_DATA.MIN_STORE_INDEX_1 };
                }
                m_TuningMenus[device] = tm;
            }

            return tm;
        }

        //--- Devices

        public static IntPtr FSEnumerateInstance(int index, ref int deviceInstance)
        {
            if (index < 0 || index >= Devices.Count)
            {
                return IntPtr.Zero;
            }

            deviceInstance = index;
            return PointerNew(m_DeviceHandles, index);
        }

        public static int FSDeviceInfoGet(IntPtr hDevice, IntPtr pDeviceInfo)
        {
            int device;
            if (!m_DeviceHandles.TryGetValue(hDevice, out device) || device >= Devices.Count)
            {
                return ERROR_INVALID_POINTER;
            }

            Marshal.StructureToPtr(Devices[device], pDeviceInfo, false);
            return FS_ERROR.SUCCESS;
        }

        public static int FSDeviceQueryInterface(IntPtr hDevice, int interfaceType, ref IntPtr pInterface)
        {
            int device;
            if (!m_DeviceHandles.TryGetValue(hDevice, out device))
            {
                return ERROR_INVALID_POINTER;
            }

            pInterface = PointerNew(m_Interfaces, device);
            return FS_ERROR.SUCCESS;
        }

        public static void FSDeviceRelease(IntPtr hDevice)
        {
            m_DeviceHandles.Remove(hDevice);
        }

        public static void FSInterfaceDestroy(IntPtr pInterface)
        {
            m_Interfaces.Remove(pInterface);
        }

        //--- Capabilities and names, derived from the type codes

        public static bool FSUtilIsWheelBaseDirectDrive(uint WheelType, int ProductId)
        {
            return WheelType >= FS_WHEEL_TYPE.DD10 && WheelType <= FS_WHEEL_TYPE.GENERIC;
        }

        public static bool FSUtilIsWheelBaseWQRFirmwareUpdateCapable(uint WheelType)
        {
            return FSUtilIsWheelBaseDirectDrive(WheelType, 0);
        }

        public static bool FSUtilHasWheelBaseMultipleTopLevelCollection(uint WheelType)
        {
            return WheelType == FS_WHEEL_TYPE.CSLEPS4 || WheelType == FS_WHEEL_TYPE.CSWV25 || FSUtilIsWheelBaseDirectDrive(WheelType, 0);
        }

        public static bool FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable(uint WheelType)
        {
            return (WheelType >= FS_WHEEL_TYPE.DD10 && WheelType <= FS_WHEEL_TYPE.DD10_PS4) ||
                   WheelType == FS_WHEEL_TYPE.CSWV25 || WheelType == FS_WHEEL_TYPE.CSLE || WheelType == FS_WHEEL_TYPE.CSLEPS4;
        }

        public static bool FSUtilIsWheelBasePlayStationCompatible(uint WheelType)
        {
            return WheelType == FS_WHEEL_TYPE.CSLEPS4 || WheelType == FS_WHEEL_TYPE.DD10 ||
                   WheelType == FS_WHEEL_TYPE.GTDDPRO || WheelType == FS_WHEEL_TYPE.GENERIC;
        }

        public static bool FSUtilIsWheelBaseFirmwareUpdateCapable(uint WheelType)
        {
            return WheelType >= FS_WHEEL_TYPE.CSW && WheelType <= FS_WHEEL_TYPE.GENERIC;
        }

        /// <summary>
        /// The motor Major does not matter: a CSLE motor may report 0 and is still updated.
        /// </summary>
        public static bool FSUtilIsWheelBaseMotorFirmwareUpdateCapable(uint WheelType, ushort MotorMajor)
        {
            return WheelType >= FS_WHEEL_TYPE.CSWV25 && WheelType <= FS_WHEEL_TYPE.GENERIC;
        }

        /// <summary>
        /// Auto setup comes with the semantic-versioned firmware (Revision above 0) of the direct
        /// drive bases.
        /// </summary>
        public static bool FSUtilIsWheelBaseAutoSetupSupported(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION FirmwareVersion)
        {
            return FSUtilIsWheelBaseDirectDrive(WheelType, 0) && FirmwareVersion.Revision > 0;
        }

        public static bool FSUtilIsWheelRimFirmwareUpdateCapable(uint RimType)
        {
            return Array.IndexOf(new uint[] {
                FS_WHEEL_SWTYPE.CSLRMCL, FS_WHEEL_SWTYPE.CSLRMCLV1_1, FS_WHEEL_SWTYPE.CSWRFORMV2, FS_WHEEL_SWTYPE.PHUB,
                FS_WHEEL_SWTYPE.CSLRWRC, FS_WHEEL_SWTYPE.CSLRUH, FS_WHEEL_SWTYPE.DDRGT, FS_WHEEL_SWTYPE.CSSWBMWV2,
                FS_WHEEL_SWTYPE.CSSWRS, FS_WHEEL_SWTYPE.CSUHV2, FS_WHEEL_SWTYPE.CSSWF1ESV2, FS_WHEEL_SWTYPE.PSWBMW,
                FS_WHEEL_SWTYPE.PSWBENT, FS_WHEEL_SWTYPE.GTSWX, FS_WHEEL_SWTYPE.CSSWPVGT, FS_WHEEL_SWTYPE.CSSWFORMV3,
                FS_WHEEL_SWTYPE.CSLSWGT3, FS_WHEEL_SWTYPE.SIDESWIPE }, RimType) >= 0;
        }

        public static bool FSUtilIsWheelRimButtonModuleCompatible(uint RimType)
        {
            return RimType == FS_WHEEL_SWTYPE.CSWRUHX || RimType == FS_WHEEL_SWTYPE.CSWRUH ||
                   RimType == FS_WHEEL_SWTYPE.CSUHV2 || RimType == FS_WHEEL_SWTYPE.PHUB;
        }

        public static bool FSUtilIsWheelRimXboxCompatible(uint RimType)
        {
            return Array.IndexOf(new uint[] {
                FS_WHEEL_SWTYPE.CSLRMCL, FS_WHEEL_SWTYPE.CSLRMCLV1_1, FS_WHEEL_SWTYPE.CSLRP1X, FS_WHEEL_SWTYPE.CSWRUHX,
                FS_WHEEL_SWTYPE.CSLRWRC, FS_WHEEL_SWTYPE.CSWRFORMV2, FS_WHEEL_SWTYPE.CSLSWGT3 }, RimType) >= 0;
        }

        public static void FSUtilWheelBaseProductNameGet(uint WheelType, ref string ProductName)
        {
            ProductName = "Wheel Base " + WheelType;
        }

        public static void FSUtilWheelRimProductNameGet(uint RimType, ref string ProductName, uint ButtonModuleType)
        {
            ProductName = (0 != ButtonModuleType) ? "Button Module " + ButtonModuleType : "Steering Wheel " + RimType;
        }

        public static void FSUtilPedalsProductNameGet(uint PedalsType, ref string ProductName)
        {
            ProductName = "Pedals " + PedalsType;
        }

        //--- Commands on an interface

        public static int FSWheelUsbReportTrigger(IntPtr pInterface, int report) { return Command(pInterface); }
        public static int FSWheelSystemReportTrigger(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelButtonModuleDetectionRefresh(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelBootloaderModeSet(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelCDCModeSet(IntPtr pInterface, byte Mode) { return Command(pInterface); }
        public static int FSWheelPeripheralBootloaderModeSet(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelMotorSensorCalibrate(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelMotorSensorCalibrationErase(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelCenterCalibrate(IntPtr pInterface) { return Command(pInterface); }
        public static int FSWheelShifterCalibrate(IntPtr pInterface, bool bStart) { return Command(pInterface); }

        /// <summary>
        /// A rim on an EUFE base (CSDD and later) runs EUFE firmware.
        /// </summary>
        public static uint FSWheelHardwareExtFlagsGet(IntPtr pInterface)
        {
            FS_DEVICE_INFO info;
            if (!DeviceGet(pInterface, out info))
            {
                return 0;
            }

            bool isRimEufe = info.u.Wheel.BaseType >= FS_WHEEL_BASETYPE.CSDD && info.u.Wheel.SteeringWheelType > FS_WHEEL_SWTYPE.UNKNOWN;
            return isRimEufe ? (uint)FS_HW_EXT_FLAGS.RIMEUFETYPE : 0;
        }

        //--- Tuning menu

        public static int FSTmUserSetupSet(IntPtr pInterface, int UserSetup)
        {
            TuningMenu tm = TuningMenuGet(pInterface);
            if (null == tm || UserSetup < FS_WHEEL_TUNING_MENU_DATA.MIN_STORE_INDEX_1 || UserSetup > FS_WHEEL_TUNING_MENU_DATA.MAX_MAX_STORING_COUNT)
            {
                return ERROR_INVALID_POINTER;
            }

            tm.UserSetup = UserSetup;
            return FS_ERROR.SUCCESS;
        }

        public static int FSTmDataReportRead(IntPtr pInterface, IntPtr pData)
        {
            TuningMenu tm = TuningMenuGet(pInterface);
            if (null == tm)
            {
                return ERROR_INVALID_POINTER;
            }

            Marshal.StructureToPtr(tm.Setups[tm.UserSetup - 1], pData, false);
            return FS_ERROR.SUCCESS;
        }

        public static int FSTmDataSet(IntPtr pInterface, IntPtr pData)
        {
            TuningMenu tm = TuningMenuGet(pInterface);
            if (null == tm)
            {
                return ERROR_INVALID_POINTER;
            }

            FS_WHEEL_TUNING_MENU_DATA data = new FS_WHEEL_TUNING_MENU_DATA();
            Marshal.PtrToStructure(pData, data);
            if (data.UserSetup < FS_WHEEL_TUNING_MENU_DATA.MIN_STORE_INDEX_1 || data.UserSetup > FS_WHEEL_TUNING_MENU_DATA.MAX_MAX_STORING_COUNT)
            {
                return ERROR_INVALID_POINTER;
            }

            tm.Setups[data.UserSetup - 1] = data;
            return FS_ERROR.SUCCESS;
        }

        public static int FSTmDataSave(IntPtr pInterface)
        {
            return Command(pInterface);
        }

        public static int FSTmIsSetupModeStandard(IntPtr pInterface, ref bool isStandard)
        {
            TuningMenu tm = TuningMenuGet(pInterface);
            if (null == tm)
            {
                return ERROR_INVALID_POINTER;
            }

            isStandard = tm.IsStandard;
            return FS_ERROR.SUCCESS;
        }

        public static int FSTmSetupModeToggle(IntPtr pInterface)
        {
            TuningMenu tm = TuningMenuGet(pInterface);
            if (null == tm)
            {
                return ERROR_INVALID_POINTER;
            }

            tm.IsStandard = !tm.IsStandard;
            return FS_ERROR.SUCCESS;
        }

        /// <summary>
        /// Non-zero when the device's current base firmware supports auto setup.
        /// </summary>
        public static int FSTmIsAutoSetupAvailable(IntPtr pInterface, ref int autoSetupStatus)
        {
            FS_DEVICE_INFO info;
            bool isAvailable = DeviceGet(pInterface, out info) &&
                               FSUtilIsWheelBaseAutoSetupSupported(info.u.Wheel.WheelType, info.u.Wheel.BaseType, info.FirmwareVersion);
            autoSetupStatus = isAvailable ? 1 : 0;
            return autoSetupStatus;
        }
    }
}
