/*
 * Checks the static version rules of UtilFirmwareVersion case by case with xUnit theories,
 * building FS_FIRMWARE_VERSION values with SimulatedDevices.Version. The rim and motor rules read
 * latest versions held in private static fields, so those tests set them with LatestVersionScope
 * inside a using block, which puts the old values back afterwards. The other rules take the latest
 * version as an argument.
 */
using Xunit;
using static RalvaTia.Tests.SimulatedDevices;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace RalvaTia.Tests
{
    public class UtilFirmwareVersionTests
    {
        [Theory]
        [InlineData(1, 2, 3, 4, false, false, true)]
        [InlineData(0, 9, 9, 9, false, false, false)]
        [InlineData(2, 0, 0, 0, false, false, true)]
        [InlineData(1, 1, 9, 9, false, false, false)]
        [InlineData(1, 3, 0, 0, false, false, true)]
        [InlineData(1, 2, 2, 9, false, false, false)]
        [InlineData(1, 2, 4, 0, false, false, true)]
        [InlineData(1, 2, 3, 3, false, false, false)]
        [InlineData(2, 0, 0, 0, true, true, false)]
        [InlineData(2, 0, 0, 1, true, true, true)]
        [InlineData(2, 0, 0, 0, false, true, true)]
        public void CurrentVersionIsComparedPartByPartAgainst1234(ushort major, ushort minor, ushort patch, ushort revision, bool isSemantic, bool isPodiumDD, bool isLatest)
        {
            Assert.Equal(isLatest, UtilFirmwareVersion.IsLatestFirmwareVersion(Version(major, minor, patch, revision), Version(1, 2, 3, 4), isSemantic, isPodiumDD));
        }

        [Theory]
        [InlineData(FS_WHEEL_TYPE.DDCSL, FS_WHEEL_BASETYPE.CSLDD, 1, 1, 9, 1, true)]
        [InlineData(FS_WHEEL_TYPE.GTDDPRO, FS_WHEEL_BASETYPE.GTDDPRO, 1, 1, 9, 0, false)]
        [InlineData(FS_WHEEL_TYPE.DD20, FS_WHEEL_BASETYPE.PDD2, 3, 0, 2, 1, true)]
        [InlineData(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, 3, 0, 1, 9, false)]
        [InlineData(FS_WHEEL_TYPE.GENERIC, FS_WHEEL_BASETYPE.PDD25, 0, 0, 0, 0, true)]
        [InlineData(FS_WHEEL_TYPE.GENERIC, FS_WHEEL_BASETYPE.CSLDD, 9, 0, 0, 1, false)]
        [InlineData(FS_WHEEL_TYPE.CSLE, FS_WHEEL_BASETYPE.UNINITIALIZED, 9, 0, 0, 1, false)]
        public void QuickReleaseUpdateNeedsTheBaseFirmwareThreshold(uint wheelType, uint baseType, ushort major, ushort minor, ushort patch, ushort revision, bool isAllowed)
        {
            Assert.Equal(isAllowed, UtilFirmwareVersion.IsQRUpdateAllowed(wheelType, baseType, Version(major, minor, patch, revision)));
        }

        [Theory]
        [InlineData(FS_PEDALSTYPE.PODIUMPEDALS, true, "1.0.4.1", 1, 0, 4, 0, false)]
        [InlineData(FS_PEDALSTYPE.PODIUMPEDALS, true, "1.0", 0, 0, 0, 0, true)]
        [InlineData(FS_PEDALSTYPE.CSPV3, true, "1.3", 1, 2, 0, 0, false)]
        [InlineData(FS_PEDALSTYPE.CSPV3, true, "1", 0, 0, 0, 0, true)]
        [InlineData(FS_PEDALSTYPE.CSPV3, false, "1.3", 0, 0, 0, 0, true)]
        public void PedalsFirmwareIsComparedOnlyOverUsb(uint pedalsType, bool isViaUsb, string latest, ushort major, ushort minor, ushort patch, ushort revision, bool isUpdated)
        {
            Assert.Equal(isUpdated, UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(pedalsType, isViaUsb, latest, Version(major, minor, patch, revision)));
        }

        /// <summary>
        /// Only major and minor are built, so patch and revision stay zero; "1" against 0.1 is
        /// still expected to count as updated.
        /// </summary>
        [Theory]
        [InlineData("1.2", 1, 1, false)]
        [InlineData("1.2", 1, 2, true)]
        [InlineData("1", 0, 1, true)]
        public void UsbAdapterFirmwareIsComparedOnMajorAndMinor(string latest, ushort major, ushort minor, bool isUpdated)
        {
            FS_DEVICE_INFO adapter = UsbAdapter(USB_ADAPER_PID, 0, Version(major, minor));

            Assert.Equal(isUpdated, UtilFirmwareVersion.IsFirmwareVersionUsbAdapterUpdated(USB_ADAPER_PID, latest, adapter));
        }

        /// <summary>
        /// With the latest PHUB version set to 25, PHUB at 24 is outdated, PHUB at 0 counts as
        /// updated and CSSWRS at 41 is outdated.
        /// </summary>
        [Theory]
        [InlineData(FS_WHEEL_SWTYPE.CSSWRS, 41, false)]
        [InlineData(FS_WHEEL_SWTYPE.PHUB, 0, true)]
        [InlineData(FS_WHEEL_SWTYPE.PHUB, 24, false)]
        public void RimInBootloaderIsOutdatedAndUnreadRimIsNot(uint rimType, ushort major, bool isUpdated)
        {
            using (new LatestVersionScope("LATEST_PHUB_FW", Version(25)))
            {
                Assert.Equal(isUpdated, UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(FS_WHEEL_BASETYPE.PDD1, rimType, Version(major), false));
            }
        }

        [Theory]
        [InlineData(FS_WHEEL_TYPE.GENERIC, FS_WHEEL_BASETYPE.CSDD, 1, 1, true)]
        [InlineData(FS_WHEEL_TYPE.GENERIC, FS_WHEEL_BASETYPE.CSLDD, 1, 1, false)]
        [InlineData(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, 0, 1, true)]
        [InlineData(FS_WHEEL_TYPE.DD10, FS_WHEEL_BASETYPE.PDD1, 1, 1, false)]
        [InlineData(FS_WHEEL_TYPE.DD10_PS4, FS_WHEEL_BASETYPE.PDD1_PS4, 1, 1, false)]
        public void MotorRulesForGenericBasesAndOldBaseFirmware(uint wheelType, uint baseType, ushort baseRevision, ushort motorRevision, bool isUpdated)
        {
            using (new LatestVersionScope("LATEST_EBLDC_DD_FW", Version(1, 2, 0, 3)))
            using (new LatestVersionScope("LATEST_EBLDC_DDCSL_FW", Version(1, 2, 0, 3)))
            {
                Assert.Equal(isUpdated, UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated(wheelType, baseType, Version(1, 0, 0, motorRevision), Version(1, 0, 0, baseRevision), true));
            }
        }
    }
}
