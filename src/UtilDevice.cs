/*
 * Turns numeric device codes from the SDK adapter into yes/no answers, display names and relative
 * image paths. The codes cover wheel base type, base type, rim type, button module type, pedals
 * type, shifter state, USB product id and shifter gear index. The class has no fields, so each
 * method stands alone and can be called in any order. The three pedals methods share one rule:
 * when the USB flag is set they read the USB-reported type, otherwise the wheel-base-reported
 * type. Name lookups give the adapter a 512-character string to fill through ref and return it
 * untrimmed. Picture lookups walk an if/else chain of type comparisons and fall back to a blank or
 * default image.
 */
using WelmeniaJalnerioSdkDll;
using System;
using System.Linq;

namespace RalvaTia
{
    /// <summary>
    /// Every result depends only on the arguments and on what the adapter returns or writes,
    /// because the class keeps no state between calls.
    /// </summary>
    public static class UtilDevice
    {
        /// <summary>
        /// Get if the steering wheel is update able via the usb connection
        /// </summary>
        public static bool IsSteeringWheelUpdateViaUsb(uint RimType)
        {
            // Only the two rim types compared here return true; every other code, including
            // unknown or out-of-range values, returns false.
            if ((RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW) || 
                (RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT))
            {
                // Wheel rim can support usb update
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get if there is a wheel rim connected
        /// </summary>
        public static bool IsWheelRimConnected(uint RimType)
        {
            // Both bounds are strict, so UNKNOWN and MAX themselves count as not connected. The
            // test works as an open interval on the numeric codes: a value counts as connected
            // only if it is greater than UNKNOWN and less than MAX, whether or not a named rim has
            // that value.
            if ((RimType > JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN) &&
                (RimType < JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.MAX))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get if the wheel rim use rumble motors
        /// </summary>
        public static bool IsWheelRimRumbleMotorsActive(uint RimType)
        {
            // A single rim type counts as having rumble motors; any other code, including a valid
            // rim, gives false.
            if (RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2)
            {
                // Wheel have rumble motors
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get if shifter is in H mode
        /// </summary>
        public static bool IsShifterModeHConnected(uint WheelBaseShifterState)
        {
            // This is an exact equality test against the H-pattern constant, so any other state
            // value returns false.
            if (JalnerioSdkLibAdapter.FS_SHIFTERSTATE.MODE_HPATTERN == WheelBaseShifterState)
            {
                // Shifter is in H mode
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get if the pedals is connected
        /// </summary>
        public static bool IsPedalsConnected(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            // Both branches below overwrite this ANALOG start value, so the flag alone picks the
            // source. When pedals are found over USB the wheel base value is ignored, and when
            // they are not the USB value is ignored.
            uint PedalsType = JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;

            // Pedals type connected via the wheel base
            if (false == IsDevicePedalsViaUsbFound)
            {
                // Only pedals connected via the wheel base can be updated and has a valid id
                PedalsType = WheelBasePedalsType;
            }
            else
            {
                // In USB adapter getting the pedals type directly with this function
                // indicate a pedal is connected via the ClubSport USB adapter
                PedalsType = UsbPedalsType;
            }

            // Check if device is valid and not just an analog pedals set
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS == PedalsType)
            {
                // Only the five pedal types listed count as connected. ANALOG and any other value
                // return false. That includes CSLEP, which PicPedalsGet maps to its own image but
                // which is absent from this list.
                return true;
            }

            // Reached for ANALOG and for every type not in the list above, whichever source
            // supplied it.
            return false;
        }

        /// <summary>
        /// Get the product name
        /// </summary>
        public static string WheelBaseProductNameGet(uint WheelType)
        {
            // A 512-character string of null characters is passed by ref for the adapter to write
            // the name into.
            string ProductName = new String('\0', 512);
            // The string is returned exactly as the adapter leaves it, with no trimming of
            // trailing characters.
            JalnerioSdkLibAdapter.FSUtilWheelBaseProductNameGet(WheelType, ref ProductName);

            // Return result
            return ProductName;
        }

        /// <summary>
        /// Get the steering wheel rim product name from RimType or ButtonModuleType
        /// </summary>
        public static string WheelRimProductNameGet(uint RimType, uint ButtonModuleType = 0, bool bModuleOnly = false, bool bSteeringWheelOnly = false)
        {
            // Rim can be in unknown state at this moment so we manage this case manually
            // In this case we cannot take the module type as no module can be compatible with
            // an unknown wheel rim
            if (true == bModuleOnly)
            {
                // With bModuleOnly set and no module type (0), the literal "Module" is returned
                // without calling the adapter. For example, WheelRimProductNameGet(r, 0, true)
                // gives "Module" for any r. With bModuleOnly set and a non-zero module type,
                // execution continues to the adapter call.
                if (0 == ButtonModuleType)
                {
                    return "Module";
                }
            }

            // The same 512-character ref buffer is used for both branches. The module type reaches
            // the adapter only when bModuleOnly is true; otherwise 0 is passed in its place, so
            // the name is resolved from the rim type alone, and a module type given without
            // bModuleOnly has no effect.
            string ProductName = new String('\0', 512);

            // We are querying the dll to get the product name
            if (true == bModuleOnly)
            {
                // Revolve the buttons module name using the buttons module id
                JalnerioSdkLibAdapter.FSUtilWheelRimProductNameGet(RimType, ref ProductName, ButtonModuleType);
            }
            else
            {
                // Revolve the steering wheel name using the steering wheel id
                JalnerioSdkLibAdapter.FSUtilWheelRimProductNameGet(RimType, ref ProductName, 0);
            }

            // Return final result
            return ProductName;
        }

        /// <summary>
        /// Get the product name
        /// </summary>
        public static string PedalsProductNameGet(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, int UsbPedalsType)
        {
            // The same source selection is used as in IsPedalsConnected, except that the USB type
            // arrives as an int and is cast to uint. An unchecked cast turns a negative value into
            // a large one, for example -1 becomes 4294967295, which the adapter then receives as
            // the pedals type.
            uint PedalsType = JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;

            // Pedals type connected via the wheel base
            if (false == IsDevicePedalsViaUsbFound)
            {
                // Only pedals connected via the wheel base can be updated and has a valid id
                PedalsType = WheelBasePedalsType;
            }
            else
            {
                // In USB adapter getting the pedals type directly with this function
                // indicate a pedal is connected via the ClubSport USB adapter
                PedalsType = (uint)UsbPedalsType;
            }

            // The adapter writes the pedals name into this 512-character buffer by ref.
            string ProductName = new String('\0', 512);
            JalnerioSdkLibAdapter.FSUtilPedalsProductNameGet(PedalsType, ref ProductName);
            // The buffer is returned as left by the adapter, without trimming.
            return ProductName;
        }

        /// <summary>
        /// Get the usb adapter product name
        /// </summary>
        public static string UsbAdapterProductNameGet(int ProductId)
        {
            // The base name keeps a trailing space so a mode suffix can be appended directly. For
            // example, 6805 gives "ClubSport USB Adapter (Pedals mode)". An id outside the three
            // handled here returns the base name, trailing space included.
            string ProductName = "ClubSport USB Adapter ";
            if (6802 == ProductId)
            {
                ProductName += "(Shifter mode)";
            }
            else if (6803 == ProductId)
            {
                ProductName += "(Handbrake mode)";
            }
            else if (6805 == ProductId)
            {
                ProductName += "(Pedals mode)";
            }

            return ProductName;
        }

        /// <summary>
        /// Get the corresponding wheel base picture
        /// </summary>
        public static string PicWheelBaseGet(uint WheelType, uint BaseType)
        {
            // The wheel type is tested first and the base type only where a wheel type has
            // sub-cases. CSW and CSWV2 share one image; a wheel type not in the chain ends at the
            // BLANK.png return at the bottom.
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV2 == WheelType)
            {
                return "Image/DEVICE_BASE/CSWV2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                return "Image/DEVICE_BASE/CSWV25.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == WheelType)
            {
                return "Image/DEVICE_BASE/CSLE.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType)
            {
                return "Image/DEVICE_BASE/CSLEPS4.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType)
            {
                // A DD10 wheel type is split by base type: base PDD1_PS4 gets the PS4 image, and
                // every other base type gets the DD10 image.
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1_PS4 == BaseType)
                {
                    return "Image/DEVICE_BASE/DDPS4.jpg";
                }
                return "Image/DEVICE_BASE/DD10.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return "Image/DEVICE_BASE/DD20.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType)
            {
                return "Image/DEVICE_BASE/WB1.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return "Image/DEVICE_BASE/WB2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                // For GENERIC wheel types the base type picks the image: CSDD or CSDDPLUS gives
                // the CSDD image, and PDD25 or PDD25PLUS gives the PDD25 image.
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == BaseType ||
                JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == BaseType)
                {
                    return "Image/DEVICE_BASE/CSDD.jpg";
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD25 == BaseType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD25PLUS == BaseType)
                {
                    return "Image/DEVICE_BASE/PDD25.jpg";
                }
                // Any other base type under GENERIC falls back to the CSDD image rather than the
                // blank one.
                return "Image/DEVICE_BASE/CSDD.jpg";
            }

            // Return result
            return "Image/DEVICE_BASE/BLANK.png";
        }

        /// <summary>
        /// Get the corresponding wheel base motor picture
        /// </summary>
        public static string PicWheelBaseMotorGet(bool bCanFirmwareUpdateWheelMotor, uint WheelType)
        {
            // The flag picks between two image sets, blank motor images when firmware update is
            // not possible and full ones when it is. The two sets group wheel types differently.
            // For example, CSWV25 with the flag false is not matched below and gets
            // MOTOR_DD_BLANK, while with the flag true it gets MOTOR_CSW.
            if (false == bCanFirmwareUpdateWheelMotor)
            {
                // In the blank set only CSW, CSWV2 and CSLE are matched; CSLEPS4 and every other
                // wheel type fall to the DD blank image.
                if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV2 == WheelType)
                {
                    return "Image/DEVICE_MOTOR/MOTOR_CSW_BLANK.jpg";
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == WheelType)
                {
                    return "Image/DEVICE_MOTOR/MOTOR_CSL_BLANK.jpg";
                }
                else
                {
                    return "Image/DEVICE_MOTOR/MOTOR_DD_BLANK.jpg";
                }
            }
            else
            {
                // In the full set CSW and CSWV2 are not matched, so they receive the DD image,
                // while CSLEPS4 and CSLE share the CSL image.
                if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
                {
                    return "Image/DEVICE_MOTOR/MOTOR_CSW.jpg";
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == WheelType)
                {
                    return "Image/DEVICE_MOTOR/MOTOR_CSL.jpg";
                }
                else
                {
                    return "Image/DEVICE_MOTOR/MOTOR_DD.jpg";
                }
            }
        }

        /// <summary>
        /// Get the corresponding wheel rim picture
        /// </summary>
        public static string PicWheelRimGet(uint RimType, uint SteeringWheelModuleType = 0, bool IsWheelRimButtonModuleCompatible = false, bool bButtonModuleIgnore = false)
        {
            // The module picture takes priority only when the rim accepts a button module and the
            // module is not being ignored. PBME and PBMR return their own images, and a module
            // value at or above MAX returns the blank module image. Any other value below MAX
            // drops through to the rim lookup, as do all calls where the two flags do not allow
            // the module check.
            if ((true == IsWheelRimButtonModuleCompatible) &&
                (false == bButtonModuleIgnore))
            {
                if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == SteeringWheelModuleType)
                {
                    return "Image/DEVICE_RIM/PBME.jpg";
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
                {
                    return "Image/DEVICE_RIM/PBMR.jpg";
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.MAX <= SteeringWheelModuleType)
                {
                    return "Image/DEVICE_RIM/PBME_BLANK.jpg";
                }
            }
            // Each rim type maps to one image, and some images do not match the type's name (for
            // example CSSWRS uses the Porsche V2 image). CSWRUHX and CSWRUH share one image. A rim
            // type not in the chain, including unknown codes, ends at the BLANK.jpg return below.
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == RimType)
            {
                return "Image/DEVICE_RIM/CSWRFORMBLACK.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
            {
                return "Image/DEVICE_RIM/CSSWF1ESV2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == RimType)
            {
                return "Image/DEVICE_RIM/CSWRPORSCHE.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType)
            {
                return "Image/DEVICE_RIM/CSWRPORSCHEV2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == RimType)
            {
                return "Image/DEVICE_RIM/CSWRBMW.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType)
            {
                return "Image/DEVICE_RIM/CSWRBMWV2.jpg";
            }
            else if ((JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == RimType) ||
                     (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH  == RimType))
            {
                // Two rim codes share this image, so both show the same picture.
                return "Image/DEVICE_RIM/CSWRUH.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType)
            {
                return "Image/DEVICE_RIM/CSWRUHV2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == RimType)
            {
                return "Image/DEVICE_RIM/CSLRP1X_ALCANTARA.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == RimType)
            {
                return "Image/DEVICE_RIM/CSLRP1PS4.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType)
            {
                return "Image/DEVICE_RIM/CSLRMCL.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
            {
                return "Image/DEVICE_RIM/CSLRMCL_V2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
            {
                return "Image/DEVICE_RIM/CSWRFORMV2_CAD.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == RimType)
            {
                return "Image/DEVICE_RIM/CSLRWRC.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == RimType)
            {
                return "Image/DEVICE_RIM/PRH.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == RimType)
            {
                return "Image/DEVICE_RIM/SW2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == RimType)
            {
                return "Image/DEVICE_RIM/SW1.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == RimType)
            {
                return "Image/DEVICE_RIM/PSWBMW.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == RimType)
            {
                return "Image/DEVICE_RIM/SW3.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX == RimType)
            {
                return "Image/DEVICE_RIM/SW4.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT == RimType)
            {
                return "Image/DEVICE_RIM/SW_PVGT.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWFORMV3 == RimType)
            {
                return "Image/DEVICE_RIM/CSSWFORMV3.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLSWGT3 == RimType)
            {
                return "Image/DEVICE_RIM/SW_CSLSWGT3.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.SIDESWIPE == RimType)
            {
                // This is the last comparison. Past it, every unmatched rim type gets the blank
                // rim image.
                return "Image/DEVICE_RIM/SW_SIDESWIPE.jpg";
            }

            // Return result
            return "Image/DEVICE_RIM/BLANK.jpg";
        }

        /// <summary>
        /// Get the corresponding wheel rim module picture
        /// </summary>
        public static string PicWheelRimModuleGet(uint SteeringWheelModuleType)
        {
            // Unlike PicWheelRimGet this ignores the rim entirely. Only PBME and PBMR have images,
            // and any other module value, including 0 or MAX, gets the blank module image.
            if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == SteeringWheelModuleType)
            {
                return "Image/DEVICE_RIM/PBME.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                return "Image/DEVICE_RIM/PBMR.jpg";
            }

            // Return result
            return "Image/DEVICE_RIM/PBME_BLANK.jpg";
        }

        /// <summary>
        /// Get the corresponding wheel rim video picture
        /// </summary>
        public static string PicWheelRimVideoGet(bool IsConnected)
        {
            return "Image/DEVICE_RIM/SW_Video.jpg";
        }

        /// <summary>
        /// Get the corresponding pedals picture
        /// </summary>
        public static string PicPedalsGet(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            string PicPath;
            // The pedals type comes from USB or from the wheel base according to the flag, with
            // the same rule as IsPedalsConnected and PedalsProductNameGet.
            uint PedalsType = JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;

            // Pedals type connected via the wheel base
            if (false == IsDevicePedalsViaUsbFound)
            {
                // Only pedals connected via the wheel base can be updated and has a valid id
                PedalsType = WheelBasePedalsType;
            }
            else
            {
                // In USB adapter getting the pedals type directly with this function
                // indicate a pedal is connected via the ClubSport USB adapter
                PedalsType = UsbPedalsType;
            }

            // ANALOG and every unlisted type both end at BLANK.jpg, so a blank image does not say
            // which of the two it was.
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == PedalsType)
            {
                PicPath = "Image/DEVICE_PEDALS/BLANK.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType)
            {
                PicPath = "Image/DEVICE_PEDALS/CSPV3.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == PedalsType)
            {
                PicPath = "Image/DEVICE_PEDALS/CSLEPLC.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == PedalsType)
            {
                PicPath = "Image/DEVICE_PEDALS/CSLEPV2.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == PedalsType)
            {
                PicPath = "Image/DEVICE_PEDALS/CSLPLCK.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == PedalsType)
            {
                // CSLEP has its own image here even though IsPedalsConnected does not count it as
                // connected.
                PicPath = "Image/DEVICE_PEDALS/CSLEP.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.PODIUMPEDALS == PedalsType)
            {
                PicPath = "Image/DEVICE_PEDALS/PodiumPedals.jpg";
            }
            else
            {
                PicPath = "Image/DEVICE_PEDALS/BLANK.jpg";
            }

            // The single return serves every branch, since each one above sets PicPath.
            return PicPath;
        }

        /// <summary>
        /// Get the corresponding usb adapter picture
        /// </summary>
        public static string PicUsbAdapterGet(int ProductId = 0)
        {
            return "Image/DEVICE_OTHERS/CS_USB_Adapter.jpg";
        }

        /// <summary>
        /// Get the corresponding quick release picture
        /// </summary>
        public static string PicWQRGet(uint WheelType)
        {
            // The choice rests entirely on the adapter's direct-drive check for this wheel type,
            // called with a second argument of 0. Direct-drive bases get the quick release image
            // and all others the blank one.
            if (JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(WheelType, 0))
            {
                return "Image/DEVICE_OTHERS/OTHERS_WQR.jpg";
            }

            return "Image/DEVICE_OTHERS/OTHERS_WQR_BLANK.jpg";
        }

        // ---------------------------------------------------
        // --------------- XBOX TO PC ------------------------
        // ---------------------------------------------------

        /// <summary>
        /// Get Xbox mode rim picture
        /// </summary>
        public static string PicXboxToPcWheelRimGet(uint XboModeSwType, bool IsBMEPreviouslyConnected)
        {
            // A previously connected BME overrides the rim type, so its tip is shown whatever
            // XboModeSwType holds.
            if (IsBMEPreviouslyConnected == true)
            {
                return "Image/XBO_TO_PC/TIP_RBME_XBO.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == XboModeSwType ||
                     JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RMCL_XBO.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RP1X_XBO.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RUHX_XBO.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RWRC_XBO.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RFORMV2_XBO.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLSWGT3 == XboModeSwType)
            {
                // The CSLSWGT3 rim maps to a combined GT3 and MCL tip image.
                return "Image/XBO_TO_PC/TIP_CSLSWGT3_MCL_XBO.jpg";
            }
            else
            {
                // Rim types not matched above fall back to the RUHX tip, which is the same image
                // CSWRUHX gets explicitly.
                return "Image/XBO_TO_PC/TIP_RUHX_XBO.jpg";
            }
        }

        // ---------------------------------------------------
        // ----------------- PS4 To PC -----------------------
        // ---------------------------------------------------

        /// <summary>
        /// Get PS4 mode picture
        /// </summary>
        public static string PicPs4ToPcWheelRimGet(uint WheelType, uint BaseType)
        {
            // Only the wheel type decides the PS4-to-PC tip. CSLEPS4 and DD10 each get their own
            // image, while GTDDPRO and GENERIC both get the P1904B image.
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType)
            {
                return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType)
            {
                return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_DD.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return "Image/PS4_TO_PC/TIP_PS_TO_PC_MODE_P1904B.jpg";
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == BaseType ||
                JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == BaseType)
                {
                    return "Image/PS4_TO_PC/TIP_PS_TO_PC_MODE_P1904B.jpg";
                }
                return "Image/PS4_TO_PC/TIP_PS_TO_PC_MODE_P1904B.jpg";
            }
            // Wheel types not matched above fall back to the CSL tip, the same image CSLEPS4 gets.
            return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
        }

        // ---------------------------------------------------
        // ----------------- Calibration ---------------------
        // ---------------------------------------------------

        public static string PicShifterCalGet(int gear)
        {
            // Gear indexes map as -1 to neutral, 0 to reverse and 1 to 7 to the numbered gears.
            // Any other value, for example 8 or -2, returns the finished image, so running past 7
            // doubles as the end marker for the sequence.
            if (-1 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_N.jpg";
            }
            else if (0 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_R.jpg";
            }
            else if (1 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_1.jpg";
            }
            else if (2 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_2.jpg";
            }
            else if (3 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_3.jpg";
            }
            else if (4 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_4.jpg";
            }
            else if (5 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_5.jpg";
            }
            else if (6 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_6.jpg";
            }
            else if (7 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_7.jpg";
            }
            else
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_FINISHED.jpg";
            }
        }

        /// <summary>
        /// Get if the wheel base is a pdd
        /// </summary>
        public static bool IsWheelBasePodiumDD(uint BaseType, uint WheelType = 0)
        {
            // The base type is checked first, and PDD1, PDD1_PS4 or PDD2 is enough on its own.
            // Only when it does not match is the wheel type tested against DD10, DD10_PS4 and
            // DD20. WheelType defaults to 0, so a caller that knows only the base type can omit
            // it.
            if (((JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1 == BaseType) ||
                 (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1_PS4 == BaseType) ||
                 (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2 == BaseType)))
            {
                return true;
            }
            else if (((JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType) ||
                      (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType) ||
                      (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType)))
            {
                return true;
            }
            return false;
        }
    }
}
