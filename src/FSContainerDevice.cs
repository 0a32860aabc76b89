/*
 * Tracks which matching HID devices are attached and works out a device mode from the product-id
 * digits in each device path. The constructor subscribes the given window to HID interface
 * notifications and registers the devices already present. The window must then pass each
 * WM_DEVICECHANGE to OnDeviceChange. That method adds arriving devices to the shared path list,
 * drops removed ones, and reports the mode through ref arguments. FindProductId queries the same
 * list, and CleanUp empties it and revokes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalvaTia
{
    public class FSContainerDevice
    {
        /// <summary>
        /// Holds full symbolic link paths of accepted devices, not bare product ids, which is why
        /// FindProductId matches by substring.
        /// </summary>
        protected List<string> m_listProductId;

        //! handle for upper window which is requesting DBT notification
        protected IntPtr m_frmMainHandle;
        //! handle for device interface 
        protected IntPtr m_hDeviceInterface;

        /// parameter      : hFrmMainHandle - handle of the window receiving device notifications
        /// description    : Constructor
        public FSContainerDevice(IntPtr hFrmMainHandle)
        {
            m_listProductId = new List<string>();
            m_hDeviceInterface = IntPtr.Zero;

            //register event handle
            m_frmMainHandle = hFrmMainHandle;

            // Runs after m_frmMainHandle is set because the notification subscription inside needs
            // the window handle.
            AttachedDeviceGet();
        }

        // Callback function to process WM_DEVICECHANGE message
        // to track device attach/removal
        public void OnDeviceChange(int msg, IntPtr wParam, IntPtr lParam,
            ref int DeviceMode, ref bool bJalnerioDeviceDetected,
            ref uint XboSwType)
        {
            Win32.DEV_BROADCAST_HDR DevBoadcastHdr = new Win32.DEV_BROADCAST_HDR();
            string strSymbolicLinkName = string.Empty;
            // Stays 0 when lParam is null, so the removal case below then does nothing.
            int nDeviceType = 0;

            if (lParam != IntPtr.Zero)
            {
                DevBoadcastHdr =
                    (Win32.DEV_BROADCAST_HDR)
                        System.Runtime.InteropServices.Marshal.PtrToStructure(lParam,
                            typeof (Win32.DEV_BROADCAST_HDR));
                nDeviceType = (int) DevBoadcastHdr.dbch_devicetype;
                UtilLogger.Log("OnDeviceChange: DevBoadcastHdr.dbch_devicetype = " + nDeviceType, true);
            }

            // The ref arguments are written only for accepted devices; for other events or devices
            // the caller's values stay as they were.
            switch (wParam.ToInt32())
            {
                case Win32.DBT_DEVICEQUERYREMOVE:
                    if ((int) DevBoadcastHdr.dbch_devicetype == Win32.DBT_DEVTYP_HANDLE)
                    {
                        UtilLogger.Log(">> OnDeviceChange::DBT_DEVICEQUERYREMOVE" + strSymbolicLinkName, true);
                        var deviceNameStruct = (Win32.DEV_BROADCAST_HANDLE)
                            System.Runtime.InteropServices.Marshal.PtrToStructure(lParam,
                            typeof(Win32.DEV_BROADCAST_HANDLE));
                        UtilLogger.Log("<< OnDeviceChange::DBT_DEVICEQUERYREMOVE", true);
                    }
                    break;

                case Win32.DBT_DEVICEARRIVAL:
                {
                    // There is no device-type check here: for non-interface broadcasts the
                    // returned name is empty, and RegisterDevice rejects it because it lacks
                    // "0eb7".
                    strSymbolicLinkName = FSDevNotification.GetAttachedDeviceName(lParam);
                    UtilLogger.Log(">> OnDeviceChange::DBT_DEVICEARRIVAL: " + strSymbolicLinkName, true);
                    if (RegisterDevice(strSymbolicLinkName))
                    {
                        bJalnerioDeviceDetected = true;
                        DeviceMode = DeviceModeGet(strSymbolicLinkName, ref XboSwType);
                    }
                    UtilLogger.Log("<< OnDeviceChange::DBT_DEVICEARRIVAL", true);
                    break;
                }

                case Win32.DBT_DEVICEREMOVECOMPLETE:
                    if (nDeviceType == Win32.DBT_DEVTYP_DEVICEINTERFACE)
                    {
                        strSymbolicLinkName = FSDevNotification.GetAttachedDeviceName(lParam);

                        UtilLogger.Log(">> OnDeviceChange::DBT_DEVICEREMOVECOMPLETE: " + strSymbolicLinkName, true);
                        UnregisterDevice(strSymbolicLinkName);
                        // The mode is recomputed from the removed device's own path, so DeviceMode
                        // describes that device, not the ones still listed.
                        if (strSymbolicLinkName.ToLower().Contains("0eb7"))
                        {
                            DeviceMode = DeviceModeGet(strSymbolicLinkName, ref XboSwType);
                        }
                        UtilLogger.Log("<< OnDeviceChange::DBT_DEVICEREMOVECOMPLETE", true);
                    }
                    break;
            }
        }

        // Start looking for the device 
        public void AttachedDeviceGet()
        {
            Guid guidInterface = Guid.Empty;
            string[] strDevicePathName = new string[128];
            int nCount = 0;
            int nMaxCount;

            // Find Hid Device first
            Win32.HidD_GetHidGuid(ref guidInterface);
            // The subscription is made even when the enumeration below finds nothing, so later
            // arrivals still reach OnDeviceChange; the handle is kept for CleanUp.
            FSDevNotification.SubscribeDeviceInterface(m_frmMainHandle, guidInterface, out m_hDeviceInterface);

            if (!FSDevNotification.FindDeviceFromGuid(guidInterface, ref strDevicePathName))
            {
                return;
            }

            // Counts the filled slots and treats them as the first nMaxCount entries, since
            // EnumInterfaces writes paths by index starting at 0.
            nMaxCount = strDevicePathName.Count(x => x != null);
            for (nCount = 0; nCount < nMaxCount; nCount++)
            {
                RegisterDevice(strDevicePathName[nCount]);
            }
        }

        private void UnregisterDevice(string SymbolicLinkName)
        {
            int nIndex = 0;

            foreach(string strProductId in m_listProductId)
            {
                if (string.Compare(SymbolicLinkName, strProductId, true) == 0)
                {
                    m_listProductId.RemoveAt(nIndex);
                    // Returning right after RemoveAt is required, because continuing a foreach
                    // over a modified List would throw. Only the first case-insensitive exact
                    // match is removed.
                    return;
                }

                nIndex++;
            }
        }

        private bool RegisterDevice(string strSymbolicLinkName)
        {
            // validating is given device is matching 
            if (strSymbolicLinkName.ToLower().Contains("0eb7") == false)
                return false;

            // Paths containing col02 or col03, in any case, are rejected even when they pass the
            // "0eb7" check above.
            if (strSymbolicLinkName.ToLower().Contains("col02") ||
                strSymbolicLinkName.ToLower().Contains("col03"))
                return false;

            // There is no duplicate check, so the same path can be listed twice, and each
            // UnregisterDevice call removes only one copy.
            m_listProductId.Add(strSymbolicLinkName);

            return true;
        }

        /// <summary>
        /// Presets CSWRUHX so every return path leaves XboSwType assigned. Example: for a path
        /// containing "pid_0f03", adding 4 to the index of "pid" skips "pid_", and strPid "0f03"
        /// parses to 0xF03. That value is in [0xF00, 0xFA0) and strPid[3] is '3', so the type is
        /// CSLSWGT3 and the mode is XBO.
        /// </summary>
        private int DeviceModeGet(string strSymbolicLinkName, ref uint XboSwType)
        {
            XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                
            int nPosition = strSymbolicLinkName.ToLower().IndexOf("pid");
            // Assumes exactly one separator after "pid" followed by four hex digits; the index
            // found in the lowercased string is reused on the original.
            string strPid = strSymbolicLinkName.Substring(nPosition + 4, 4);
            UtilLogger.Log("FWheelEnumerator::DeviceModeGet strPid: " + strPid, true);
            int nPid = int.Parse(strPid, System.Globalization.NumberStyles.HexNumber);

            // Only this range picks a sub-type, taken from the last pid character; any character
            // other than 1, 3 or 4 keeps CSWRUHX.
            if (nPid >= 0xF00 && nPid < 0xFA0)
            {
                // XBO
                if ('0' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                else if ('1' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X;
                }
                else if ('2' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                else if ('3' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLSWGT3;
                }
                else if ('4' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2;
                }
                else
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }

                return FirmwareManager.MODE_PID.XBO;
            }
            else if (nPid >= 0xE04 && nPid < 0xEA0)
            {
                // Covers pids 0xE04 to 0xE9F; here and in every later branch XboSwType keeps its
                // preset CSWRUHX.
                return FirmwareManager.MODE_PID.PS;
            }
            else if(nPid >= 0xA700 && nPid <= 0xA701)
            {
                return FirmwareManager.MODE_PID.PC_USB_SW;
            }
            else if (nPid == 0xA702) // PSW BENTLAY
            {
                return FirmwareManager.MODE_PID.PC_USB_SW_BENTLEY;
            }
            // Any pid outside the ranges above, such as 0xA703, falls back to PC.
            return FirmwareManager.MODE_PID.PC;
        }

        // Given valid product id it verifies if device is attached and 
        // returns true, else returns false
        public bool FindProductId(string ProductId)
        {
            bool bStatus = false;
            var lowerProductId = ProductId.ToLower();

            foreach (var productId in m_listProductId)
            {
                // A case-insensitive substring match, so a partial id such as "pid_0f03" is
                // enough; the first hit ends the loop. ProductId must not be null.
                if (productId.ToLower().Contains(lowerProductId))
                {
                    bStatus = true;
                    break;
                }
            }
            return bStatus;
        }

        // Clean up list when object is getting destroyed
        public void CleanUp()
        {
            m_listProductId.Clear();

            // The handle is passed by ref, so the call itself zeroes it when it was set; after
            // this the window gets no notifications from this subscription.
            FSDevNotification.UnsubscribeDeviceInterface(ref m_hDeviceInterface);
            m_hDeviceInterface = IntPtr.Zero;
        }
    }
}
