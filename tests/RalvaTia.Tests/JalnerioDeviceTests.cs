/*
 * Drives JalnerioDevice against the shared Devices list. Each test fills the list with device
 * records built by SimulatedDevices, calls Enumerate, and asserts what the device object reports:
 * found flags, product names, firmware states, tuning menu slots and wheel settings changes. The
 * constructor and Dispose both clear the list, and Dispose also releases the device, so no records
 * carry from one test into the next. Some tests change a record in Devices after enumerating, to
 * check whether the device object sees the change with or without a new Enumerate call.
 */
using System;
using Xunit;
using static RalvaTia.Tests.SimulatedDevices;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace RalvaTia.Tests
{
    public class JalnerioDeviceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test starts with a fresh
        /// device object.
        /// </summary>
        private readonly JalnerioDevice m_Device = new JalnerioDevice();
        private bool m_IsWheelBaseFound = false;
        private bool m_IsPedalsFound = false;
        /// <summary>
        /// Starts null and is filled by Enumerate; the tests expect three entries, one per adapter
        /// position.
        /// </summary>
        private bool[] m_IsUsbAdapterFound = null;

        public JalnerioDeviceTests()
        {
            Devices.Clear();
        }

        public void Dispose()
        {
            m_Device.Release();
            Devices.Clear();
        }

        private void Enumerate()
        {
            // Releasing before each enumeration lets a test enumerate more than once on the same
            // object, as the first test does after changing Devices.
            m_Device.Release();
            m_Device.Enumerate(ref m_IsWheelBaseFound, ref m_IsPedalsFound, ref m_IsUsbAdapterFound);
        }

        private static FS_DEVICE_INFO DirectDriveWithHubAndModule()
        {
            FS_DEVICE_INFO wheel = WheelBase(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, Version(1, 0, 0, 1));
            wheel.u.Wheel.SteeringWheelType = FS_WHEEL_SWTYPE.PHUB;
            wheel.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = Version(25);
            wheel.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor = Version(1, 0, 0, 2);
            wheel.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = Version(5);
            wheel.u.Wheel.WheelExtInfo.SteeringWheelModuleType = FS_WHEEL_SW_MODULETYPE.PBME;
            wheel.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = Version(30);
            return wheel;
        }

        [Fact]
        public void EnumerateReportsDevicesNamesAndFirmwareStatus()
        {
            Devices.Add(DirectDriveWithHubAndModule());
            Devices.Add(UsbPedals(FS_PEDALSTYPE.CSPV3, Version(1, 5)));
            // The records sit at indices 0, 1 and 2; the test later replaces index 2 and reads
            // index 0 back.
            Devices.Add(UsbAdapter(USB_ADAPER_PID, 0, Version(0, 9)));

            Enumerate();

            Assert.True(m_IsWheelBaseFound);
            Assert.True(m_IsPedalsFound);
            Assert.Equal(new[] { true, false, false }, m_IsUsbAdapterFound);
            Assert.True(m_Device.IsWheelRimConnected);
            Assert.True(m_Device.IsWheelRimButtonModuleConnected);
            Assert.Equal("Wheel Base " + FS_WHEEL_TYPE.DD10, m_Device.WheelBaseProductNameGet());
            Assert.Equal("Steering Wheel " + FS_WHEEL_SWTYPE.PHUB, m_Device.WheelRimProductNameGet());
            Assert.Equal("Button Module " + FS_WHEEL_SW_MODULETYPE.PBME, m_Device.WheelRimProductNameGet(true));
            Assert.Equal("Pedals " + FS_PEDALSTYPE.CSPV3, m_Device.PedalsProductNameGet());
            Assert.Equal("ClubSport USB Adapter (Shifter mode)", m_Device.UsbAdapterProductNameGet(0));
            // Version(1, 5) over USB is shown in two parts as "1.5", while pedals on the base
            // later show all four parts.
            Assert.Equal("1.5", m_Device.FirmwareVersionPedals);
            Assert.Equal("0.9", m_Device.FirmwareVersionUsbAdapter(0));
            Assert.True(m_Device.AllFirmwareVersionsAcquired());
            Assert.False(m_Device.AllFirmwaresUpdated());

            // Only the adapter changes, from 0.9 to 1.0, so AllFirmwaresUpdated turning true shows
            // the adapter was the one device the test expects to be outdated.
            Devices[2] = UsbAdapter(USB_ADAPER_PID, 0, Version(1, 0));
            Enumerate();

            Assert.True(m_Device.AllFirmwaresUpdated());

            // Pedals on the base keep their own version, and an unplugged adapter is gone.
            FS_DEVICE_INFO wheel = Devices[0];
            // The local copy is changed and then added back as the only record, which drops the
            // USB pedals and the adapter.
            wheel.u.Wheel.WheelBasePedalsType = FS_PEDALSTYPE.PODIUMPEDALS;
            wheel.u.Wheel.WheelExtInfo.FirmwareVersionPedals = Version(1, 0, 4, 1);
            Devices.Clear();
            Devices.Add(wheel);
            Enumerate();

            Assert.Equal("1.0.4.1", m_Device.FirmwareVersionPedals);
            Assert.Equal(new[] { false, false, false }, m_IsUsbAdapterFound);
        }

        [Fact]
        public void TuningMenuReloadMapsEverySlotOnceWhenAutoSetupAvailabilityChanged()
        {
            Devices.Add(WheelBase(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, Version(1, 0, 0, 0)));
            Enumerate();
            IntPtr pTuningMenu = TuningMenuOpen(0);
            // Rows are slots 1 to 5 in order, and the loops index rows as slot - 1, so the row
            // count has to match MAX_SETUPS. Each stored value has a fixed reloaded counterpart:
            // FFS ON and OFF swap, and MPS LINEAR, LINEAR_POWER and CLASSIC become LINEAR_POWER,
            // CLASSIC and LINEAR.
            FS_WHEEL_TUNING_MENU[,] slots =
            {
                // stored FFS, stored MPS, reloaded FFS, reloaded MPS
                { FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR, FS_WHEEL_TUNING_MENU.TM_FFS_OFF, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR_POWER },
                { FS_WHEEL_TUNING_MENU.TM_FFS_OFF, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_CLASSIC, FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR },
                { FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR_POWER, FS_WHEEL_TUNING_MENU.TM_FFS_OFF, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_CLASSIC },
                { FS_WHEEL_TUNING_MENU.TM_FFS_OFF, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR, FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR_POWER },
                { FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_CLASSIC, FS_WHEEL_TUNING_MENU.TM_FFS_OFF, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR },
            };
            for (int slot = 1; slot <= FS_WHEEL_TUNING_MENU_DATA.MAX_SETUPS; slot++)
            {
                TuningMenuSlotSet(pTuningMenu, slot, slots[slot - 1, 0], slots[slot - 1, 1]);
            }

            m_Device.WheelTuningMenuDataSave();
            // The base firmware update brings auto setup.
            Devices[0] = WheelBase(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, Version(1, 0, 0, 1));
            m_Device.WheelTuningMenuDataReload();

            for (int slot = 1; slot <= FS_WHEEL_TUNING_MENU_DATA.MAX_SETUPS; slot++)
            {
                // Example: slot 1 was stored as FFS ON with LINEAR and is expected back as FFS OFF
                // with LINEAR_POWER.
                Assert.Equal(Tuple.Create(slots[slot - 1, 2], slots[slot - 1, 3]), TuningMenuSlotGet(pTuningMenu, slot));
            }

            // Slot 1 is written back as ON with LINEAR and then reloaded with the base unchanged.
            // It is expected to stay as written, so the mapping applies only on the reload that
            // follows the firmware change.
            TuningMenuSlotSet(pTuningMenu, 1, FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR);
            m_Device.WheelTuningMenuDataReload();

            Assert.Equal(Tuple.Create(FS_WHEEL_TUNING_MENU.TM_FFS_ON, FS_WHEEL_TUNING_MENU.TM_MULTIMODE_LINEAR), TuningMenuSlotGet(pTuningMenu, 1));
            // Releases the interface that TuningMenuOpen returned.
            FSInterfaceDestroy(pTuningMenu);
        }

        [Theory]
        [InlineData(FS_WHEEL_BASETYPE.PDD2, true)]
        [InlineData(FS_WHEEL_BASETYPE.CSWV25, false)]
        public void CswV25WheelTypeIsReadFromTheBaseType(uint baseType, bool isPodiumDD)
        {
            // The wheel type is CSWV25 in both cases, so only the base type decides the podium
            // flag and the semantic versioning flag.
            Devices.Add(WheelBase(FS_WHEEL_TYPE.CSWV25, baseType, Version(1, 0, 0, 1)));

            Enumerate();

            Assert.Equal(isPodiumDD, m_Device.IsWheelBasePodiumDD);
            Assert.Equal(isPodiumDD, m_Device.HasSemanticVersioning);
        }

        [Fact]
        public void Gt4AdapterIsSkippedAsPedalsButTakenAsAdapter()
        {
            // The GT4 adapter product id is given the pedals device type.
            Devices.Add(UsbAdapter(USB_ADAPER_GT4_PID, FS_DEVICE_TYPE.PEDAL, Version(1, 0)));

            Enumerate();

            // The record is not counted as pedals even though its type is PEDAL; it is found as
            // the first adapter and named in pedals mode.
            Assert.False(m_IsPedalsFound);
            Assert.Equal(new[] { true, false, false }, m_IsUsbAdapterFound);
            Assert.Equal("ClubSport USB Adapter (Pedals mode)", m_Device.UsbAdapterProductNameGet(0));
        }

        [Fact]
        public void WheelSettingsChangeOnlyWhenTheRimChanges()
        {
            Devices.Add(DirectDriveWithHubAndModule());
            Enumerate();

            Assert.False(m_Device.HasWheelSettingsChanged());

            // The record is edited on a local copy and written back, with no new Enumerate call.
            FS_DEVICE_INFO wheel = Devices[0];
            wheel.u.Wheel.SteeringWheelType = FS_WHEEL_SWTYPE.CSLRMCL;
            Devices[0] = wheel;

            // The rim type change alone should make this true. The call is expected to take in the
            // new rim: SteeringWheelType then reports it, and a second call returns false.
            Assert.True(m_Device.HasWheelSettingsChanged());
            Assert.Equal(FS_WHEEL_SWTYPE.CSLRMCL, m_Device.SteeringWheelType);
            Assert.False(m_Device.HasWheelSettingsChanged());
        }

        [Theory]
        [InlineData(FS_WHEEL_TYPE.DDCSL, FS_WHEEL_BASETYPE.CSLDD, 6, true)]
        [InlineData(FS_WHEEL_TYPE.DDCSL, FS_WHEEL_BASETYPE.CSLDD, 7, false)]
        [InlineData(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, 6, false)]
        public void BrokenButtonModuleFirmwareIsOnlyVersion1006OnCslDD(uint wheelType, uint baseType, ushort moduleRevision, bool isBroken)
        {
            FS_DEVICE_INFO wheel = WheelBase(wheelType, baseType, Version(1, 0, 0, 1));
            wheel.u.Wheel.WheelExtInfo.SteeringWheelModuleType = FS_WHEEL_SW_MODULETYPE.PBMR;
            wheel.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = Version(1, 0, 0, moduleRevision);
            Devices.Add(wheel);

            Enumerate();

            Assert.Equal(isBroken, m_Device.IsBrokenBMRFw());
        }
    }
}
