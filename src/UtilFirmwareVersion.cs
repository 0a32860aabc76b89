/*
 * Decides whether each part of a wheel setup (wheelbase, its motor, QR, rim, rim video, button
 * module, pedals, USB adapter) runs the newest firmware. LatestFirmwareVersionRead loads the
 * newest versions from versions.xml into shared private static fields. The LatestFirmwareVersion*
 * getters pick one of those fields from type codes. The IsFirmwareVersion*Updated checks compare a
 * current version with that pick, mostly through IsLatestFirmwareVersion. The read must run first;
 * otherwise the getters return construction defaults and the declared string literals. Some checks
 * compare only Major, matching entries for which the file fills only Major.
 */
using System;
using System.Web;
using System.Xml;
using System.Web.Helpers;
using System.Windows;
using System.Windows.Media.Effects;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace RalvaTia
{
    /// <summary>
    /// This is a utility class for firmware version management.
    /// </summary>
    public static class UtilFirmwareVersion
    {
        public const int MAX_USB_ADAPTER = 3;

        #region Private variables
        /// <summary>
        /// Newest wheelbase versions, one per wheelbase group, handed out by
        /// LatestFirmwareVersionWheelBase. LatestFirmwareVersionRead sets only Major on
        /// LATEST_WB_FW_BELT and all four parts on the other four. They are shared mutable statics,
        /// so a second read overwrites them in place and every later lookup sees the new values.
        /// </summary>
        private static FS_FIRMWARE_VERSION LATEST_WB_FW_BELT = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WB_FW_PDD = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WB_DDCSL_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WB_P1920_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WB_PDD25_FW = new FS_FIRMWARE_VERSION();

        /// <summary>
        /// Newest motor versions used by LatestFirmwareVersionWheelBaseMotor. The read fills only
        /// Major of LATEST_EBLDC_FW and all four parts of the DD and DDCSL entries.
        /// </summary>
        private static FS_FIRMWARE_VERSION LATEST_EBLDC_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_EBLDC_DD_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_EBLDC_DDCSL_FW = new FS_FIRMWARE_VERSION();

        /// <summary>
        /// Newest rim and button-module versions. The read fills only Major on the plain-number
        /// entries: RMCL, RMCLV2, RFORMV2, PHUB, PBME, RWRC, RUH, DDGT, CSLSWGT3, the four
        /// P20xx-fed rims and PSWBMW. It fills all four parts on the optional dotted entries: the
        /// PSWBENT pair, the Z_ set, PBMR, PVGT, CSSWFORMV3 and SIDESWIPE. Those keep their earlier
        /// value when the file lacks them.
        /// </summary>
        private static FS_FIRMWARE_VERSION LATEST_RMCL_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_RMCLV2_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_RFORMV2_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PHUB_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PBME_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PBMR_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_RWRC_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_RUH_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_DDGT_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_CSLSWGT3_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_SIDESWIPE_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_CSSWRS_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_CSSWBMWV2_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_CSUHV2_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_CSSWF1ESV2_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PSWBENT_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PSWBENT_VIDEO_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PSWBMW_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_Z_RFORMV2_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_Z_DDGT_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_Z_GTSWX_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_PVGT_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_CSSWFORMV3_FW = new FS_FIRMWARE_VERSION();

        /// <summary>
        /// Fallback returned by LatestFirmwareVersionWheelRim for rim types it does not list. The
        /// read sets all its parts, Status included, to zero. An all-zero latest version makes
        /// IsLatestFirmwareVersion return true for every current version at or above 0.0.0.0.
        /// </summary>
        private static FS_FIRMWARE_VERSION DUMMY_VER = new FS_FIRMWARE_VERSION();

        /// <summary>
        /// Newest USB adapter versions kept as the file's raw dotted text, not parsed into parts.
        /// They are picked by product ID in LatestFirmwareVersionUsbAdapter and stay "1.0" until
        /// the read replaces them.
        /// </summary>
        private static String LATEST_CSUSB_P_FW = "1.0";
        private static String LATEST_CSUSB_GS_FW = "1.0";
        private static String LATEST_CSUSB_HB_FW = "1.0";

        /// <summary>
        /// Newest pedal versions as raw text, returned by LatestFirmwareVersionPedals.
        /// LATEST_PODIUMPEDALS_FW starts at "0.0", which has only two parts. Fed that string,
        /// IsFirmwareVersionPedalsUpdated logs it and reports Podium pedals as up to date.
        /// </summary>
        private static String LATEST_CSPV3_FW = "1.0";
        private static String LATEST_CSLP_FW = "1.0";
        private static String LATEST_CSLP_LCK_FW = "1.0";
        private static String LATEST_CSL_EP_V2_FW = "1.0";
        private static String LATEST_PODIUMPEDALS_FW = "0.0";

        /// <summary>
        /// Newest QR versions used by LatestFirmwareVersionWheelBaseWQR. The read fills only Major
        /// of LATEST_WQR_PDD_FW and all four parts of the DDCSL, P1920 and PDD25 entries.
        /// </summary>
        private static FS_FIRMWARE_VERSION LATEST_WQR_PDD_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WQR_DDCSL_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WQR_P1920_FW = new FS_FIRMWARE_VERSION();
        private static FS_FIRMWARE_VERSION LATEST_WQR_PDD25_FW = new FS_FIRMWARE_VERSION();
        #endregion

        /// <summary>
        /// This method returns the latest firmware version for wheelbase.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase(uint WheelType, uint BaseType)
        {
            // DDCSL and GTDDPRO share one entry. This check comes first, so these wheel types
            // never reach the GENERIC base-type split below.
            if (FS_WHEEL_TYPE.DDCSL == WheelType || FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return LATEST_WB_DDCSL_FW;
            }
            else if (FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                // For GENERIC wheels the base type decides the entry. Example: BaseType PDD25PLUS
                // returns LATEST_WB_PDD25_FW, while an unlisted base type falls through to the
                // same P1920 entry as CSDD.
                if (FS_WHEEL_BASETYPE.CSDD == BaseType || FS_WHEEL_BASETYPE.CSDDPLUS == BaseType)
                {
                    return LATEST_WB_P1920_FW;
                }
                else if (FS_WHEEL_BASETYPE.PDD25 == BaseType || FS_WHEEL_BASETYPE.PDD25PLUS == BaseType)
                {
                    return LATEST_WB_PDD25_FW;
                }
                return LATEST_WB_P1920_FW;
            }
            else if (FS_WHEEL_TYPE.DD10 == WheelType || FS_WHEEL_TYPE.DD10_PS4 == WheelType || FS_WHEEL_TYPE.DD20 == WheelType)
            {
                // DD10, DD10_PS4 and DD20 share the PDD entry. Any wheel type not matched above
                // gets the belt entry, which carries only a Major part from the file.
                return LATEST_WB_FW_PDD;
            }
            return LATEST_WB_FW_BELT;
        }

        /// <summary>
        /// This method returns the latest firmware version for wheelbase motor.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor(uint WheelType)
        {
            // Mirrors the grouping in LatestFirmwareVersionWheelBase. GENERIC, however, maps to
            // the DDCSL motor entry for every base type, because this method takes no base type.
            if (FS_WHEEL_TYPE.DD10 == WheelType || FS_WHEEL_TYPE.DD10_PS4 == WheelType || FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return LATEST_EBLDC_DD_FW;
            }
            else if (FS_WHEEL_TYPE.DDCSL == WheelType || FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return LATEST_EBLDC_DDCSL_FW;
            }

            //For compatibility with custom wheels - We take the Podium DD latest version as reference.
            else if (FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                return LATEST_EBLDC_DDCSL_FW;
            }
            // Any wheel type outside the DD, DDCSL/GTDDPRO and GENERIC groups gets
            // LATEST_EBLDC_FW, whose Major is the only part the read fills.
            return LATEST_EBLDC_FW;
        }

        /// <summary>
        /// This method returns the latest firmware version for wheelbase QR.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR(uint WheelType, uint BaseType)
        {
            // Same first two groups as LatestFirmwareVersionWheelBase. Unlike that method, there
            // is no separate DD branch before the final fallback.
            if (FS_WHEEL_TYPE.DDCSL == WheelType || FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return LATEST_WQR_DDCSL_FW;
            }
            else if (FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if (FS_WHEEL_BASETYPE.CSDD == BaseType || FS_WHEEL_BASETYPE.CSDDPLUS == BaseType)
                {
                    return LATEST_WQR_P1920_FW;
                }
                else if (FS_WHEEL_BASETYPE.PDD25 == BaseType || FS_WHEEL_BASETYPE.PDD25PLUS == BaseType)
                {
                    return LATEST_WQR_PDD25_FW;
                }
                return LATEST_WQR_P1920_FW;
            }
            // DD wheels and every other type not matched above end here. Only the Major of this
            // entry comes from the file.
            return LATEST_WQR_PDD_FW;
        }

        /// <summary>
        /// This method returns the latest firmware version for wheelrim.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim(uint RimType, FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsEufe)
        {
            if (CurrentFirmwareVersion.Minor > 0 || CurrentFirmwareVersion.Patch > 0 || // addded to resolve the compatibility issue between < 1.1.4.1(x.1.y.z format) and >= 1.1.4.1(x.y.z.r format) for CSL and Pro
                CurrentFirmwareVersion.Revision > 0 || IsEufe || RimType >= FS_WHEEL_SWTYPE.PSWBENT) //Snafu is detected after pushing updates so the check on RimType must be removed for Snafu wheels.
            {
                // Only these three rim types have a Z_ entry. Any other type that passes the
                // condition above continues to the ordinary table below.
                if (RimType == FS_WHEEL_SWTYPE.CSWRFORMV2)
                {
                    return LATEST_Z_RFORMV2_FW;
                }
                else if (RimType == FS_WHEEL_SWTYPE.DDRGT)
                {
                    return LATEST_Z_DDGT_FW;
                }
                else if (RimType == FS_WHEEL_SWTYPE.GTSWX)
                {
                    return LATEST_Z_GTSWX_FW;
                }
            }

            // Ordinary table, reached when the condition above fails or the rim has no Z_ entry.
            // GTSWX appears only in the Z_ branch, so a GTSWX rim that fails the condition falls
            // through to DUMMY_VER.
            if (RimType == FS_WHEEL_SWTYPE.CSLRMCL)
            {
                return LATEST_RMCL_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSLRMCLV1_1)
            {
                return LATEST_RMCLV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSWRFORMV2)
            {
                return LATEST_RFORMV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.PHUB)
            {
                return LATEST_PHUB_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSLRWRC)
            {
                return LATEST_RWRC_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSLRUH)
            {
                return LATEST_RUH_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.DDRGT)
            {
                return LATEST_DDGT_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSSWBMWV2)
            {
                return LATEST_CSSWBMWV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSSWRS)
            {
                return LATEST_CSSWRS_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSUHV2)
            {
                return LATEST_CSUHV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSSWF1ESV2)
            {
                return LATEST_CSSWF1ESV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.PSWBMW)
            {
                return LATEST_PSWBMW_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.PSWBENT)
            {
                return LATEST_PSWBENT_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSSWPVGT)
            {
                return LATEST_PVGT_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSSWFORMV3)
            {
                return LATEST_CSSWFORMV3_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSLSWGT3)
            {
                return LATEST_CSLSWGT3_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.SIDESWIPE)
            {
                return LATEST_SIDESWIPE_FW;
            }

            // Unlisted rim types get DUMMY_VER. Once the read has zeroed it,
            // IsFirmwareVersionWheelRimUpdated treats them as up to date.
            return DUMMY_VER;
        }

        /// <summary>
        /// This method returns the latest firmware version for wheelrim video.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimVideo()
        {
            // Single entry, filled from the optional P1705_VIDEO node. If that node is absent, it
            // keeps its earlier value.
            return LATEST_PSWBENT_VIDEO_FW;
        }

        /// <summary>
        /// This method returns the latest firmware version for button module.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule(uint SteeringWheelModuleType)
        {
            // Only PBMR has its own entry. Every other module type, PBME included, gets
            // LATEST_PBME_FW, whose Major alone comes from the file.
            if (FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                return LATEST_PBMR_FW;
            }
            return LATEST_PBME_FW;
        }

        /// <summary>
        /// This method returns the latest fw version for pedals
        /// </summary>
        public static String LatestFirmwareVersionPedals(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            // The initial ANALOG value is always replaced. The USB pedals' type wins when
            // IsDevicePedalsViaUsbFound is set; otherwise the type reported through the wheelbase
            // is used.
            uint PedalsType = FS_PEDALSTYPE.ANALOG;
            if (!IsDevicePedalsViaUsbFound)
            {
                PedalsType = WheelBasePedalsType;
            }
            else
            {
                PedalsType = UsbPedalsType;
            }
            
            // Maps the chosen type to a version string. ANALOG, CSLEP and any unlisted type all
            // yield "0.0", so the returned text alone does not tell them apart.
            String FirmwareVer = "0.0";
            if (FS_PEDALSTYPE.ANALOG == PedalsType)
            {
                FirmwareVer = "0.0";
            }
            else if (FS_PEDALSTYPE.CSPV3 == PedalsType)
            {
                FirmwareVer = LATEST_CSPV3_FW;
            }
            else if (FS_PEDALSTYPE.CSLEPLC == PedalsType)
            {
                FirmwareVer = LATEST_CSLP_FW;
            }
            else if (FS_PEDALSTYPE.CSLPLCK == PedalsType)
            {
                FirmwareVer = LATEST_CSLP_LCK_FW;
            }
            else if (FS_PEDALSTYPE.CSLEPV2 == PedalsType)
            {
                FirmwareVer = LATEST_CSL_EP_V2_FW;
            }
            else if (FS_PEDALSTYPE.CSLEP == PedalsType)
            {
                FirmwareVer = "0.0"; //No firmware
            }
            else if(FS_PEDALSTYPE.PODIUMPEDALS == PedalsType)
            {
                FirmwareVer = LATEST_PODIUMPEDALS_FW;
            }

            // Logs the chosen type and version on every call, including the "0.0" cases.
            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionPedals PedalsType:" + PedalsType.ToString() + ", version:" + FirmwareVer, true);
            return FirmwareVer;
        }

        /// <summary>
        /// This method returns the latest fw version for USB Adapter
        /// </summary>
        public static String LatestFirmwareVersionUsbAdapter(int ProductId)
        {
            // The product ID selects the adapter. Any ID other than the three listed returns "0.0"
            // and is still logged.
            String FirmwareVer = "0.0";
            if (6802 == ProductId) //GearShift
            {
                FirmwareVer = LATEST_CSUSB_GS_FW;
            }
            else if (6803 == ProductId) //Handbrake
            {
                FirmwareVer = LATEST_CSUSB_HB_FW;
            }
            else if (6805 == ProductId) //Pedals
            {
                FirmwareVer = LATEST_CSUSB_P_FW;
            }

            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionUsbAdapter ProductId:" + ProductId.ToString() + ", version:" + FirmwareVer, true);
            return FirmwareVer;
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for wheelbase.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseUpdated(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic)
        {
            // The latest entry depends on both wheel type and base type, as chosen by
            // LatestFirmwareVersionWheelBase.
            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelBase(WheelType, BaseType);
            // In the semantic path all four parts are compared. The Podium DD flag from UtilDevice
            // switches on the Revision-zero rule in IsLatestFirmwareVersion.
            if (IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersion, LatestFirmwareVersion, IsVersionSemantic, UtilDevice.IsWheelBasePodiumDD(BaseType, WheelType));
            }
            return LatestFirmwareVersion.Major <= CurrentFirmwareVersion.Major;
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for wheelbase motor.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseMotorUpdated(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseMotor, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBase, bool IsVersionSemantic)
        {
            //For compatibility with custom wheels
            if (FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                // GENERIC wheels on these four base types report up to date without any
                // comparison. GENERIC on any other base type goes on to compare against the DDCSL
                // motor entry.
                if (FS_WHEEL_BASETYPE.CSDD == BaseType || FS_WHEEL_BASETYPE.CSDDPLUS == BaseType ||
                   FS_WHEEL_BASETYPE.PDD25 == BaseType || FS_WHEEL_BASETYPE.PDD25PLUS == BaseType)
                {
                    return true; //No valid firmware for comparison
                }
            }

            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelBaseMotor(WheelType);
            if (IsVersionSemantic)
            {
                //If WheelBaseMotor firmware was introduced before WheelBase firmware, assume that user has no new firmare (Eg:DD < CSL DD) if he has old WheelBase firmare.
                if (CurrentFirmwareVersionWheelBase.Revision == 0 && CurrentFirmwareVersionWheelBaseMotor.Revision > 0)
                {
                    return true; 
                }
                // Otherwise the motor's four parts are compared with the entry for its wheel type,
                // and the Podium DD rule is derived from base and wheel type.
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseMotor, LatestFirmwareVersion, IsVersionSemantic, UtilDevice.IsWheelBasePodiumDD(BaseType, WheelType));
            }
            // The non-semantic path ignores the wheelbase version and compares Majors only.
            return LatestFirmwareVersion.Major <= CurrentFirmwareVersionWheelBaseMotor.Major;
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for wheelbase QR.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseWQRUpdated(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseWQR, bool IsVersionSemantic)
        {
            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelBaseWQR(WheelType, BaseType);
            if (IsVersionSemantic)
            {
                //If QR firmware was not initialized, assume it as updated (by-default)
                if (CurrentFirmwareVersionWheelBaseWQR.Major == 0 && CurrentFirmwareVersionWheelBaseWQR.Minor == 0 && 
                    CurrentFirmwareVersionWheelBaseWQR.Revision == 0 && CurrentFirmwareVersionWheelBaseWQR.Patch == 0)
                {
                    return true;
                }
                // IsVersionSemantic is passed on, but with the Podium DD flag left at its default
                // false it does not change the outcome.
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseWQR, LatestFirmwareVersion, IsVersionSemantic);
            }

            //If QR firmware was not initialized, assume it as updated (by-default)
            if (CurrentFirmwareVersionWheelBaseWQR.Major == 0)
            {
                // In the non-semantic path a zero Major alone counts as uninitialised, whatever
                // the other parts hold. Otherwise only Majors are compared.
                return true;
            }
            return LatestFirmwareVersion.Major <= CurrentFirmwareVersionWheelBaseWQR.Major;
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for wheelrim.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimUpdated(uint BaseType, uint RimType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelRim, bool IsEufe)
        {
            // Applies only to these four rim types and runs before everything else. A Major of 41
            // or 42 therefore yields false even if the latest entry's Major is lower, and even
            // before the all-zero check.
            if (RimType == FS_WHEEL_SWTYPE.CSSWBMWV2 || RimType == FS_WHEEL_SWTYPE.CSSWRS ||
                RimType == FS_WHEEL_SWTYPE.CSUHV2 || RimType == FS_WHEEL_SWTYPE.CSSWF1ESV2)
            {
                if (41 == CurrentFirmwareVersionWheelRim.Major || 42 == CurrentFirmwareVersionWheelRim.Major) //If it is Bootloader, then return false. In IFU code, we enter to the bootloader, after updating firmware
                {
                    return false;
                }
            }

            if (CurrentFirmwareVersionWheelRim.Major == 0 && CurrentFirmwareVersionWheelRim.Minor == 0 && 
                CurrentFirmwareVersionWheelRim.Patch == 0 && CurrentFirmwareVersionWheelRim.Revision == 0)
            {
                return true;
            }

            // The lookup needs the current version too, because LatestFirmwareVersionWheelRim uses
            // its Minor, Patch and Revision to choose between the Z_ and ordinary entries.
            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelRim(RimType, CurrentFirmwareVersionWheelRim, IsEufe);
            // IsEufe is passed as IsSemanticVersion, but with the Podium DD flag false it has no
            // effect on the comparison. It matters only in the lookup above.
            return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelRim, LatestFirmwareVersion, IsEufe);
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for wheelrim video.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimVideoUpdated(FS_FIRMWARE_VERSION FirmwareVersionWheelRimVideo)
        {
            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelRimVideo();
            // Full four-part comparison against the single video entry. The true argument has no
            // effect because the Podium DD flag stays false.
            return IsLatestFirmwareVersion(FirmwareVersionWheelRimVideo, LatestFirmwareVersion, true);
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for wheelrim button module.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimButtonModuleUpdated(uint SteeringWheelModuleType, FS_FIRMWARE_VERSION FirmwareVersionWheelRimButtonModule)
        {
            // Starts as true, so any module type other than PBME and PBMR reports up to date.
            bool IsLatestFirmware = true;
            if (FS_WHEEL_SW_MODULETYPE.PBME == SteeringWheelModuleType)
            {
                IsLatestFirmware = LATEST_PBME_FW.Major <= FirmwareVersionWheelRimButtonModule.Major;
            }
            else if (FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                // PBMR compares all four parts against LATEST_PBMR_FW. The Revision-derived flag
                // only feeds the Podium DD rule, which is off here, so it does not change the
                // result.
                bool IsVersionSemantic = FirmwareVersionWheelRimButtonModule.Revision > 0;
                IsLatestFirmware = IsLatestFirmwareVersion(FirmwareVersionWheelRimButtonModule, LatestFirmwareVersionWheelRimButtonModule(SteeringWheelModuleType), IsVersionSemantic);
            }

            return IsLatestFirmware;
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for pedals
        /// </summary>
        public static bool IsFirmwareVersionPedalsUpdated(uint PedalsType, bool IsDevicePedalsViaUsbFound, String LatestFwVersionPedals, FS_FIRMWARE_VERSION CurrentFwVersionPedals)
        {
            // Pedals not found over USB are reported up to date without any comparison. Only the
            // USB path parses LatestFwVersionPedals.
            bool IsFirmwareUpToDate = true;
            if (IsDevicePedalsViaUsbFound)
            {
                if (PedalsType == FS_PEDALSTYPE.PODIUMPEDALS)
                {
                    String[] VersionSplit = LatestFwVersionPedals.Split(new Char[] { '.' });
                    if (VersionSplit.Length >= 4)
                    {
                        FS_FIRMWARE_VERSION FirmwareVersionPodiumPedals = new FS_FIRMWARE_VERSION();
                        // A part that is not a number, or that exceeds 65535, makes
                        // Convert.ToUInt16 throw, and this method does not catch it.
                        FirmwareVersionPodiumPedals.Major = Convert.ToUInt16(VersionSplit[0]);
                        FirmwareVersionPodiumPedals.Minor = Convert.ToUInt16(VersionSplit[1]);
                        FirmwareVersionPodiumPedals.Patch = Convert.ToUInt16(VersionSplit[2]);
                        FirmwareVersionPodiumPedals.Revision = Convert.ToUInt16(VersionSplit[3]);
                        IsFirmwareUpToDate = IsLatestFirmwareVersion(CurrentFwVersionPedals, FirmwareVersionPodiumPedals, false);
                    }
                    else
                    {
                        // Too few parts leaves the result at true after logging the text. The
                        // "0.0" default of LATEST_PODIUMPEDALS_FW takes this path.
                        UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionPedals: " + LatestFwVersionPedals, true);
                    }
                }
                else
                {
                    String[] VersionSplit = LatestFwVersionPedals.Split(new Char[] { '.' });
                    if (VersionSplit.Length >= 2)
                    {
                        FS_FIRMWARE_VERSION FirmwareVersionPedals = new FS_FIRMWARE_VERSION();
                        FirmwareVersionPedals.Major = Convert.ToUInt16(VersionSplit[0]);
                        FirmwareVersionPedals.Minor = Convert.ToUInt16(VersionSplit[1]);
                        FirmwareVersionPedals.Patch = 0;
                        FirmwareVersionPedals.Revision = 0;
                        // IsSemanticVersion is false here, so the Podium DD rule never applies.
                        IsFirmwareUpToDate = IsLatestFirmwareVersion(CurrentFwVersionPedals, FirmwareVersionPedals, false);
                    }
                    else
                    {
                        UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionPedals: " + LatestFwVersionPedals, true);
                    }
                }
            }

            return IsFirmwareUpToDate;
        }

        /// <summary>
        /// This method determines if the latest firmware is available or not for USB Adapter
        /// </summary>
        public static bool IsFirmwareVersionUsbAdapterUpdated(int ProductId, String LatestFwVersionUsbAdapter, FS_DEVICE_INFO DeviceUsbAdapterInfo)
        {
            bool IsFirmwareUpToDate = true;
            String[] VersionSplit = LatestFwVersionUsbAdapter.Split(new Char[] { '.' });
            if (VersionSplit.Length >= 2)
            {
                FS_FIRMWARE_VERSION FirmwareVersionUsbAdapter = new FS_FIRMWARE_VERSION();
                // Non-numeric or too-large parts make Convert.ToUInt16 throw out of this method.
                FirmwareVersionUsbAdapter.Major = Convert.ToUInt16(VersionSplit[0]);
                FirmwareVersionUsbAdapter.Minor = Convert.ToUInt16(VersionSplit[1]);
                FirmwareVersionUsbAdapter.Patch = 0;
                FirmwareVersionUsbAdapter.Revision = 0;
                IsFirmwareUpToDate = IsLatestFirmwareVersion(DeviceUsbAdapterInfo.FirmwareVersion, FirmwareVersionUsbAdapter, false);
            }
            else
            {
                UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionUsbAdapter: " + LatestFwVersionUsbAdapter, true);
            }

            return IsFirmwareUpToDate;
        }

        /// <summary>
        /// This method determines if the current version is the latest or not.
        /// </summary>
        public static bool IsLatestFirmwareVersion(FS_FIRMWARE_VERSION CurrentVersion, FS_FIRMWARE_VERSION LatestVersion, 
            bool IsSemanticVersion, bool IsWheelBasePodiumDD = false)
        {
            bool IsLatest = true;

            if (CurrentVersion.Major < LatestVersion.Major)
            {
                IsLatest = false;
            }
            else if (CurrentVersion.Major > LatestVersion.Major)
            {
                //For a CSL DD (Podium DD also) within 1.0.0.x firmware version Revision must be 0. Eg: 1.0.0.x(x = 0-999)
                if (IsWheelBasePodiumDD && IsSemanticVersion && CurrentVersion.Revision == 0)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // Reached only when neither Major is below the other, so this test always holds.
                // The inner chains likewise always end in one of their branches, and IsLatest only
                // ever changes to false, on a lower part.
                if (CurrentVersion.Major == LatestVersion.Major)
                {
                    if (CurrentVersion.Minor < LatestVersion.Minor)
                    {
                        IsLatest = false;
                    }
                    else if (CurrentVersion.Minor > LatestVersion.Minor)
                    {
                        return true;
                    }
                    else if (CurrentVersion.Minor == LatestVersion.Minor)
                    {
                        if (CurrentVersion.Patch < LatestVersion.Patch)
                        {
                            IsLatest = false;
                        }
                        else if (CurrentVersion.Patch > LatestVersion.Patch)
                        {
                            return true;
                        }
                        else if (CurrentVersion.Patch == LatestVersion.Patch)
                        {
                            // Revision is the last part, so equal Revisions, meaning an identical
                            // version, count as up to date.
                            if (CurrentVersion.Revision < LatestVersion.Revision)
                            {
                                IsLatest = false;
                            }
                            else if (CurrentVersion.Revision >= LatestVersion.Revision)
                            {
                                return true;
                            }
                        }
                    }  
                }
            }
     
            return IsLatest;
        }

        /// <summary>
        /// This method determines if the semantic firmware version is of base semantic version or not.
        /// Base semantic version is defined as 1.0.0.1.
        /// </summary>
        public static bool IsFirstSemanticVersionedFirmware(FS_FIRMWARE_VERSION Version)
        {
            //First upddate for firmware release version V2 i.e. 1.0.0.1
            if (1 == Version.Major && 0 == Version.Minor && 0 == Version.Patch && 1 == Version.Revision)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method determines if QR firmware update is required not for a given wheelbase type.
        /// QR firmware update is not required for < 1.1.9.1 for CSL/Pro and < 3.0.2.1 for DD/Podium-DD wheelbases.
        /// </summary>
        public static bool IsQRUpdateAllowed(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBase)
        {
            // Builds a fixed threshold for each wheel-type group and asks whether the current
            // wheelbase version is at or above it.
            FS_FIRMWARE_VERSION LatestVersion = new FS_FIRMWARE_VERSION();
            if (FS_WHEEL_TYPE.DDCSL == WheelType || FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                LatestVersion.Major = 1;
                LatestVersion.Minor = 1;
                LatestVersion.Patch = 9;
                LatestVersion.Revision = 1;
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBase, LatestVersion, true);
            }
            else if (FS_WHEEL_TYPE.DD10 == WheelType || FS_WHEEL_TYPE.DD20 == WheelType || FS_WHEEL_TYPE.DD10_PS4 == WheelType)
            {
                LatestVersion.Major = 3;
                LatestVersion.Minor = 0;
                LatestVersion.Patch = 2;
                LatestVersion.Revision = 1;
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBase, LatestVersion, true);
            }
            else if (FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if (FS_WHEEL_BASETYPE.CSDD == BaseType || FS_WHEEL_BASETYPE.CSDDPLUS == BaseType || 
                   FS_WHEEL_BASETYPE.PDD25 == BaseType || FS_WHEEL_BASETYPE.PDD25PLUS == BaseType)
                {
                    // GENERIC wheels on these four base types are allowed without any version
                    // check.
                    return true;
                }
            }
            // Every other combination, including GENERIC on an unlisted base type and any wheel
            // type not named above, is not allowed.
            return false;
        }


        #region Private Functions
        /// <summary>
        /// This method gets the latest version from the version file(versions.xml).
        /// </summary>
        public static void LatestFirmwareVersionRead()
        {
            // Must run before the getters and checks above are relied on; it overwrites the shared
            // static fields in place, so calling it again reloads from the file. Any failure jumps
            // to the catch. Fields assigned before the failing node keep their new values, and all
            // later ones keep their previous values.
            try
            {
                XmlDocument XmlDoc = new XmlDocument();
                // A relative file name, resolved against the current directory, so the working
                // directory decides which versions.xml is loaded.
                XmlDoc.Load("versions.xml");

                #region WheelBase
                // Required node. If WheelBase or any child read below without a null check is
                // missing, SelectSingleNode returns null and the InnerText access throws into the
                // catch.
                XmlNode WheelBase = XmlDoc.DocumentElement.SelectSingleNode("WheelBase");
                // BELT is read as a single number into Major; Minor, Patch and Revision keep
                // whatever they held.
                LATEST_WB_FW_BELT.Major = Convert.ToUInt16(WheelBase.SelectSingleNode("BELT").InnerText);

                // Dotted entries need at least four parts. "3.0.2" throws IndexOutOfRangeException
                // on index 3, while extra parts are ignored.
                String[] PDDVersionSplit = WheelBase.SelectSingleNode("PDD").InnerText.Split(new Char[] { '.' });
                LATEST_WB_FW_PDD.Major = Convert.ToUInt16(PDDVersionSplit[0]);
                LATEST_WB_FW_PDD.Minor = Convert.ToUInt16(PDDVersionSplit[1]);
                LATEST_WB_FW_PDD.Patch = Convert.ToUInt16(PDDVersionSplit[2]);
                LATEST_WB_FW_PDD.Revision = Convert.ToUInt16(PDDVersionSplit[3]);

                String[] DDCSLVersionSplit = WheelBase.SelectSingleNode("CSLDD").InnerText.Split(new Char[] { '.' });
                LATEST_WB_DDCSL_FW.Major = Convert.ToUInt16(DDCSLVersionSplit[0]);
                LATEST_WB_DDCSL_FW.Minor = Convert.ToUInt16(DDCSLVersionSplit[1]);
                LATEST_WB_DDCSL_FW.Patch = Convert.ToUInt16(DDCSLVersionSplit[2]);
                LATEST_WB_DDCSL_FW.Revision = Convert.ToUInt16(DDCSLVersionSplit[3]);

                String[] P1920VersionSplit = WheelBase.SelectSingleNode("CSDD").InnerText.Split(new Char[] { '.' });
                LATEST_WB_P1920_FW.Major = Convert.ToUInt16(P1920VersionSplit[0]);
                LATEST_WB_P1920_FW.Minor = Convert.ToUInt16(P1920VersionSplit[1]);
                LATEST_WB_P1920_FW.Patch = Convert.ToUInt16(P1920VersionSplit[2]);
                LATEST_WB_P1920_FW.Revision = Convert.ToUInt16(P1920VersionSplit[3]);

                String[] PDD25VersionSplit = WheelBase.SelectSingleNode("PDD25").InnerText.Split(new Char[] { '.' });
                LATEST_WB_PDD25_FW.Major = Convert.ToUInt16(PDD25VersionSplit[0]);
                LATEST_WB_PDD25_FW.Minor = Convert.ToUInt16(PDD25VersionSplit[1]);
                LATEST_WB_PDD25_FW.Patch = Convert.ToUInt16(PDD25VersionSplit[2]);
                LATEST_WB_PDD25_FW.Revision = Convert.ToUInt16(PDD25VersionSplit[3]);
                #endregion

                #region WheelBaseMotor
                // The motor section follows the same pattern: EBLDC is a single Major, and the
                // other two are four-part versions.
                XmlNode WheelBaseMotor = XmlDoc.DocumentElement.SelectSingleNode("WheelBaseMotor");
                LATEST_EBLDC_FW.Major = Convert.ToUInt16(WheelBaseMotor.SelectSingleNode("EBLDC").InnerText);

                String[] EBLDC_DDVersionSplit = WheelBaseMotor.SelectSingleNode("EBLDC_DD").InnerText.Split(new Char[] { '.' });
                LATEST_EBLDC_DD_FW.Major = Convert.ToUInt16(EBLDC_DDVersionSplit[0]);
                LATEST_EBLDC_DD_FW.Minor = Convert.ToUInt16(EBLDC_DDVersionSplit[1]);
                LATEST_EBLDC_DD_FW.Patch = Convert.ToUInt16(EBLDC_DDVersionSplit[2]);
                LATEST_EBLDC_DD_FW.Revision = Convert.ToUInt16(EBLDC_DDVersionSplit[3]);

                String[] EBLDC_DDCSLVersionSplit = WheelBaseMotor.SelectSingleNode("EBLDC_DDCSL").InnerText.Split(new Char[] { '.' });
                LATEST_EBLDC_DDCSL_FW.Major = Convert.ToUInt16(EBLDC_DDCSLVersionSplit[0]);
                LATEST_EBLDC_DDCSL_FW.Minor = Convert.ToUInt16(EBLDC_DDCSLVersionSplit[1]);
                LATEST_EBLDC_DDCSL_FW.Patch = Convert.ToUInt16(EBLDC_DDCSLVersionSplit[2]);
                LATEST_EBLDC_DDCSL_FW.Revision = Convert.ToUInt16(EBLDC_DDCSLVersionSplit[3]);
                #endregion

                #region WheelRim
                // Rim entries from CSLRMCL through PSWBMW are required single numbers stored as
                // Major. The file names P2013, P2014, P2015 and P2017 feed CSSWRS, CSSWBMWV2,
                // CSUHV2 and CSSWF1ESV2.
                XmlNode WheelRim = XmlDoc.DocumentElement.SelectSingleNode("SteeringWheels");
                LATEST_RMCL_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("CSLRMCL").InnerText);
                LATEST_RMCLV2_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("CSLRMCLV2").InnerText);
                LATEST_RFORMV2_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("CSWRFORMV2").InnerText);
                LATEST_PHUB_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("PHUB").InnerText);
                // PBME sits in the SteeringWheels section, although its value is used by the
                // button-module methods.
                LATEST_PBME_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("PBME").InnerText);
                LATEST_RWRC_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("CSLRWRC").InnerText);
                LATEST_RUH_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("CSLRUH").InnerText);
                LATEST_CSLSWGT3_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("CSLSWGT3").InnerText);
                LATEST_CSSWRS_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("P2013").InnerText);
                LATEST_CSSWBMWV2_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("P2014").InnerText);
                LATEST_CSUHV2_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("P2015").InnerText);
                LATEST_CSSWF1ESV2_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("P2017").InnerText);
                LATEST_DDGT_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("DDGT").InnerText);
                LATEST_PSWBMW_FW.Major = Convert.ToUInt16(WheelRim.SelectSingleNode("PSWBMW").InnerText);

                // Optional four-part entries are parsed only when their node exists. A file
                // without one leaves that field's earlier value in place.
                if (WheelRim.SelectSingleNode("P1705") != null)
                {
                    String[] PSWBENTSplit = WheelRim.SelectSingleNode("P1705").InnerText.Split(new Char[] { '.' });
                    LATEST_PSWBENT_FW.Major = Convert.ToUInt16(PSWBENTSplit[0]);
                    LATEST_PSWBENT_FW.Minor = Convert.ToUInt16(PSWBENTSplit[1]);
                    LATEST_PSWBENT_FW.Patch = Convert.ToUInt16(PSWBENTSplit[2]);
                    LATEST_PSWBENT_FW.Revision = Convert.ToUInt16(PSWBENTSplit[3]);
                }
                if (WheelRim.SelectSingleNode("P1705_VIDEO") != null)
                {
                    String[] PSWBENTVideoSplit = WheelRim.SelectSingleNode("P1705_VIDEO").InnerText.Split(new Char[] { '.' });
                    LATEST_PSWBENT_VIDEO_FW.Major = Convert.ToUInt16(PSWBENTVideoSplit[0]);
                    LATEST_PSWBENT_VIDEO_FW.Minor = Convert.ToUInt16(PSWBENTVideoSplit[1]);
                    LATEST_PSWBENT_VIDEO_FW.Patch = Convert.ToUInt16(PSWBENTVideoSplit[2]);
                    LATEST_PSWBENT_VIDEO_FW.Revision = Convert.ToUInt16(PSWBENTVideoSplit[3]);
                }
                if (WheelRim.SelectSingleNode("ZFORMV2") != null)
                {
                    String[] RFORMV2Split = WheelRim.SelectSingleNode("ZFORMV2").InnerText.Split(new Char[] { '.' });
                    LATEST_Z_RFORMV2_FW.Major = Convert.ToUInt16(RFORMV2Split[0]);
                    LATEST_Z_RFORMV2_FW.Minor = Convert.ToUInt16(RFORMV2Split[1]);
                    LATEST_Z_RFORMV2_FW.Patch = Convert.ToUInt16(RFORMV2Split[2]);
                    LATEST_Z_RFORMV2_FW.Revision = Convert.ToUInt16(RFORMV2Split[3]);
                }
                if (WheelRim.SelectSingleNode("ZDDGT") != null)
                {
                    String[] DDGTSplit = WheelRim.SelectSingleNode("ZDDGT").InnerText.Split(new Char[] { '.' });
                    LATEST_Z_DDGT_FW.Major = Convert.ToUInt16(DDGTSplit[0]);
                    LATEST_Z_DDGT_FW.Minor = Convert.ToUInt16(DDGTSplit[1]);
                    LATEST_Z_DDGT_FW.Patch = Convert.ToUInt16(DDGTSplit[2]);
                    LATEST_Z_DDGT_FW.Revision = Convert.ToUInt16(DDGTSplit[3]);
                }
                if (WheelRim.SelectSingleNode("GTSWX") != null)
                {
                    String[] GTSWXSplit = WheelRim.SelectSingleNode("GTSWX").InnerText.Split(new Char[] { '.' });
                    LATEST_Z_GTSWX_FW.Major = Convert.ToUInt16(GTSWXSplit[0]);
                    LATEST_Z_GTSWX_FW.Minor = Convert.ToUInt16(GTSWXSplit[1]);
                    LATEST_Z_GTSWX_FW.Patch = Convert.ToUInt16(GTSWXSplit[2]);
                    LATEST_Z_GTSWX_FW.Revision = Convert.ToUInt16(GTSWXSplit[3]);
                }

                // PBMR is optional like the entries above. Without it,
                // LatestFirmwareVersionWheelRimButtonModule returns LATEST_PBMR_FW unchanged from
                // its earlier value.
                if (WheelRim.SelectSingleNode("PBMR") != null)
                {
                    String[] PBMRSplit = WheelRim.SelectSingleNode("PBMR").InnerText.Split(new Char[] { '.' });
                    LATEST_PBMR_FW.Major = Convert.ToUInt16(PBMRSplit[0]);
                    LATEST_PBMR_FW.Minor = Convert.ToUInt16(PBMRSplit[1]);
                    LATEST_PBMR_FW.Patch = Convert.ToUInt16(PBMRSplit[2]);
                    LATEST_PBMR_FW.Revision = Convert.ToUInt16(PBMRSplit[3]);
                }

                if (WheelRim.SelectSingleNode("PVGT") != null)
                {
                    String[] PVGTSplit = WheelRim.SelectSingleNode("PVGT").InnerText.Split(new Char[] { '.' });
                    LATEST_PVGT_FW.Major = Convert.ToUInt16(PVGTSplit[0]);
                    LATEST_PVGT_FW.Minor = Convert.ToUInt16(PVGTSplit[1]);
                    LATEST_PVGT_FW.Patch = Convert.ToUInt16(PVGTSplit[2]);
                    LATEST_PVGT_FW.Revision = Convert.ToUInt16(PVGTSplit[3]);
                }
                if (WheelRim.SelectSingleNode("CSSWFORMV3") != null)
                {
                    String[] CSSWFORMV3Split = WheelRim.SelectSingleNode("CSSWFORMV3").InnerText.Split(new Char[] { '.' });
                    LATEST_CSSWFORMV3_FW.Major = Convert.ToUInt16(CSSWFORMV3Split[0]);
                    LATEST_CSSWFORMV3_FW.Minor = Convert.ToUInt16(CSSWFORMV3Split[1]);
                    LATEST_CSSWFORMV3_FW.Patch = Convert.ToUInt16(CSSWFORMV3Split[2]);
                    LATEST_CSSWFORMV3_FW.Revision = Convert.ToUInt16(CSSWFORMV3Split[3]);
                }

                // SIDESWIPE is the last optional rim entry. Its absence leaves LATEST_SIDESWIPE_FW
                // as it was.
                if (WheelRim.SelectSingleNode("SIDESWIPE") != null)
                {
                    String[] SIDESWIPESplit = WheelRim.SelectSingleNode("SIDESWIPE").InnerText.Split(new Char[] { '.' });
                    LATEST_SIDESWIPE_FW.Major = Convert.ToUInt16(SIDESWIPESplit[0]);
                    LATEST_SIDESWIPE_FW.Minor = Convert.ToUInt16(SIDESWIPESplit[1]);
                    LATEST_SIDESWIPE_FW.Patch = Convert.ToUInt16(SIDESWIPESplit[2]);
                    LATEST_SIDESWIPE_FW.Revision = Convert.ToUInt16(SIDESWIPESplit[3]);
                }
                #endregion

                #region Pedals
                // Pedal entries are required but stored as raw text and not checked here.
                // Malformed text only causes trouble when a comparison method splits and converts
                // it.
                XmlNode Pedals = XmlDoc.DocumentElement.SelectSingleNode("Pedals");
                LATEST_CSPV3_FW = Pedals.SelectSingleNode("CSPV3").InnerText;
                LATEST_CSLP_FW = Pedals.SelectSingleNode("CSLEPLC").InnerText;
                LATEST_CSLP_LCK_FW = Pedals.SelectSingleNode("CSLP_LCK").InnerText;
                LATEST_CSL_EP_V2_FW = Pedals.SelectSingleNode("CSL_EP_V2").InnerText;
                LATEST_PODIUMPEDALS_FW = Pedals.SelectSingleNode("PODIUMPEDALS").InnerText;
                #endregion

                #region USBAdapter
                // Element names differ from the field names: Pedals, Shifter and Handbrake feed
                // the adapter fields that LatestFirmwareVersionUsbAdapter picks by product ID.
                XmlNode USBAdapter = XmlDoc.DocumentElement.SelectSingleNode("USBAdapter");
                LATEST_CSUSB_P_FW = USBAdapter.SelectSingleNode("Pedals").InnerText;
                LATEST_CSUSB_GS_FW = USBAdapter.SelectSingleNode("Shifter").InnerText;
                LATEST_CSUSB_HB_FW = USBAdapter.SelectSingleNode("Handbrake").InnerText;
                #endregion

                #region Others
                // QR entries live under Others. WQR is a single Major used as the fallback QR
                // entry; the other three are four-part versions.
                XmlNode Others = XmlDoc.DocumentElement.SelectSingleNode("Others");
                LATEST_WQR_PDD_FW.Major = Convert.ToUInt16(Others.SelectSingleNode("WQR").InnerText);

                String[] WQR_DDCSLVersionSplit = Others.SelectSingleNode("WQR_DDCSL").InnerText.Split(new Char[] { '.' });
                LATEST_WQR_DDCSL_FW.Major = Convert.ToUInt16(WQR_DDCSLVersionSplit[0]);
                LATEST_WQR_DDCSL_FW.Minor = Convert.ToUInt16(WQR_DDCSLVersionSplit[1]);
                LATEST_WQR_DDCSL_FW.Patch = Convert.ToUInt16(WQR_DDCSLVersionSplit[2]);
                LATEST_WQR_DDCSL_FW.Revision = Convert.ToUInt16(WQR_DDCSLVersionSplit[3]);

                String[] WQR_CSDDVersionSplit = Others.SelectSingleNode("WQR_CSDD").InnerText.Split(new Char[] { '.' });
                LATEST_WQR_P1920_FW.Major = Convert.ToUInt16(WQR_CSDDVersionSplit[0]);
                LATEST_WQR_P1920_FW.Minor = Convert.ToUInt16(WQR_CSDDVersionSplit[1]);
                LATEST_WQR_P1920_FW.Patch = Convert.ToUInt16(WQR_CSDDVersionSplit[2]);
                LATEST_WQR_P1920_FW.Revision = Convert.ToUInt16(WQR_CSDDVersionSplit[3]);

                String[] WQR_PDD25VersionSplit = Others.SelectSingleNode("WQR_PDD25").InnerText.Split(new Char[] { '.' });
                LATEST_WQR_PDD25_FW.Major = Convert.ToUInt16(WQR_PDD25VersionSplit[0]);
                LATEST_WQR_PDD25_FW.Minor = Convert.ToUInt16(WQR_PDD25VersionSplit[1]);
                LATEST_WQR_PDD25_FW.Patch = Convert.ToUInt16(WQR_PDD25VersionSplit[2]);
                LATEST_WQR_PDD25_FW.Revision = Convert.ToUInt16(WQR_PDD25VersionSplit[3]);
                #endregion

                #region Dummy
                // Resetting DUMMY_VER is the last step inside the try, so it runs only when every
                // earlier read succeeds.
                DUMMY_VER.Major = 0;
                DUMMY_VER.Minor = 0;
                DUMMY_VER.Patch = 0;
                DUMMY_VER.Revision = 0;
                DUMMY_VER.Status = 0;
                #endregion
            }
            catch(Exception Ex)
            {
                // Errors are logged with the full exception text and shown in a WPF message box.
                // The method then returns normally without rethrowing, so callers get no signal
                // that the read failed.
                UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionRead error: " + Environment.NewLine + Ex.ToString(), true);
                MessageBox.Show("A problem has been encountered while reading versions.xml!" + Environment.NewLine +
                                "Please contact JALNERIO support for help.", "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
