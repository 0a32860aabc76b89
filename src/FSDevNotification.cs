using System;
using Microsoft.Win32.SafeHandles;

namespace RalvaTia
{
	/// <summary>
	/// Static helpers around RegisterDeviceNotification and SetupAPI enumeration. The instance
	/// constructor does nothing.
	/// </summary>
	class FSDevNotification
	{
    public FSDevNotification()
    {
    }

    /// <summary>
    /// This routine is used to find all devices for specific device class GUID
    /// </summary>
    /// <param name="GuidSetupClass">GUID of interested device class</param>
    /// <param name="devicePathName">this array will holds device path name attached to specified device class</param>
    /// <returns>true if all devices are found, otherwise returns false</returns>
    internal static bool FindDeviceFromGuid(Guid GuidSetupClass, ref string[] devicePathName)
    {
        // DIGCF_PRESENT limits the list to devices connected now, and DIGCF_DEVICEINTERFACE treats
        // the GUID as an interface class. Initialize's result is ignored; if it fails,
        // EnumInterfaces sees a zero handle and returns false. Otherwise the result is true as
        // soon as any path was read.
        var deviceInfoSet               = new FSSetupApiDeviceInfoSet();
        bool bResult                    = false;

        // initialize device info for specified device class
        deviceInfoSet.Initialize(GuidSetupClass, (Win32.DIGCF_PRESENT | Win32.DIGCF_DEVICEINTERFACE));

        // enumerate over device interfaces within given device class
        // this will fill devicePathName array 
        bResult = deviceInfoSet.EnumInterfaces(ref devicePathName);

        // destroy device info for specified device class
        deviceInfoSet.Destroy();

        return bResult;
    }

    /// <summary>
    /// This routine will issue request for getting DBT notifications for specified GUID class
    /// </summary>
    /// <param name="formHandle">windows form handle where DBT message will get posted</param>
    /// <returns>true on success, otherwise false</returns>
    internal static bool SubscribeDeviceInterface(IntPtr formHandle, Guid classGuid, out IntPtr hDeviceInterface)
    {
        IntPtr buffer = IntPtr.Zero;
        var NotificationFilter = new Win32.DEV_BROADCAST_DEVICEINTERFACE();

        int size;
        bool bSucess = true;
        hDeviceInterface = IntPtr.Zero;

        try
        {
            // first calculate how much we need to allocate for buffer
            size = System.Runtime.InteropServices.Marshal.SizeOf(NotificationFilter);

            // dbcc_size is set to the marshalled size computed above, so the header describes
            // exactly this buffer.
            NotificationFilter.dbcc_size       = size;
            NotificationFilter.dbcc_devicetype = Win32.DBT_DEVTYP_DEVICEINTERFACE;
            NotificationFilter.dbcc_reserved   = 0;
            NotificationFilter.dbcc_classguid  = classGuid;

            // now allocate buffer
            buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);

            // now copy structure to unmanaged memory
            System.Runtime.InteropServices.Marshal.StructureToPtr(NotificationFilter,buffer, true);

            // call register API to start getting notification
            hDeviceInterface = Win32.RegisterDeviceNotification(formHandle, buffer, 0);

            // copy structure back from buffer and store it locally
            System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, NotificationFilter);

            // A zero handle means registration failed. The flag 0 above requests messages to a
            // window handle.
            if (hDeviceInterface == IntPtr.Zero)
            {
                bSucess = false;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // The filter buffer is freed on every path once the call has returned; only the
            // notification handle is kept.
            if (buffer != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }

        return bSucess;
    }

    /// <summary>
    /// This routine is called to revoke request for DBT notification
    /// </summary>
    /// <returns>true on success, otherwise false</returns>
    internal static bool UnsubscribeDeviceInterface(ref IntPtr hDeviceInterface)
    {
        try
        {
            // A zero handle returns false without calling the API. On success the caller's handle
            // is zeroed through ref, so a repeated call does nothing.
            if (hDeviceInterface == IntPtr.Zero)
            {
                return false;
            }

            // call windows API to revoke notification
            bool bResult = Win32.UnregisterDeviceNotification(hDeviceInterface);

            // we do not need to free memory required for notification handle as called API
            // will do that
            hDeviceInterface = IntPtr.Zero;
            return bResult;
        }
        catch(Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// This routine is used to find attached device name for DBT message
    /// </summary>
    /// <param name="lParam">this is all the data we get whenever we get DBT message</param>
    /// <returns>device name which got notification</returns>
    internal static string GetAttachedDeviceName(IntPtr lParam)
    {
        int nLength;
        string strDeviceName = string.Empty;

        try
        {
            var DevBoardcastDeviceInterface = new Win32.DEV_BROADCAST_DEVICEINTERFACE_1();
            var DevBoadcastHdr              = new Win32.DEV_BROADCAST_HDR();

            if (lParam == IntPtr.Zero)
            {
                return strDeviceName;
            }

            // get header for standard DBT data e.g. type of notification
            System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, DevBoadcastHdr);

            // Only device interface broadcasts yield a name here; any other type, or a zero
            // lParam, returns an empty string.
            if (DevBoadcastHdr.dbch_devicetype == Win32.DBT_DEVTYP_DEVICEINTERFACE)
            {
                // this was registered DBT e.g. we have requested for notification
                nLength = Convert.ToInt32((DevBoadcastHdr.dbch_size - 32)/2);
                // Example: dbch_size 132 gives (132 - 32) / 2 = 50 chars. The array gets one spare
                // slot, and the string is built from the first 50.
                DevBoardcastDeviceInterface.dbcc_name = new char[nLength + 1];

                // now copy all data from pointer lParam to structure DevBoardcastDeviceInterface
                System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, DevBoardcastDeviceInterface);

                // copy name of device string from dbcc_name
                strDeviceName = new string(DevBoardcastDeviceInterface.dbcc_name, 0, nLength);
            }
        }
        catch (Exception)
        {
            // Exceptions are rethrown, so callers see marshalling failures.
            throw ;
        }

        return strDeviceName;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    // following routines are responsible for getting and revoking DBT notification
    // which will be received when open device handle is about to get closed
    // we need to take these actions before we close device
    ////////////////////////////////////////////////////////////////////////////////////////////

    ////////////////////////////////////////////////////////////////////////////////////////////
    internal static bool SubscribeDeviceHandle(IntPtr hMainForm, SafeFileHandle hDevice, 
                                                out IntPtr hDevicehandle)
    {
        // Registers for notifications on one open device handle. DangerousGetHandle takes no
        // reference, so hDevice must stay open while registered. Any exception returns false.
        Win32.DEV_BROADCAST_HANDLE devBroadcastHandle;
        devBroadcastHandle = new Win32.DEV_BROADCAST_HANDLE();
        IntPtr buffer      = IntPtr.Zero;
        bool bResult       = true;
        int nSize          = 0;
        hDevicehandle      = IntPtr.Zero;	

        try
        {
            nSize = System.Runtime.InteropServices.Marshal.SizeOf(devBroadcastHandle);
        
            devBroadcastHandle.dbch_size       = nSize;
            devBroadcastHandle.dbch_devicetype = Win32.DBT_DEVTYP_HANDLE;
            devBroadcastHandle.dbch_reserved   = 0;
            devBroadcastHandle.dbch_nameoffset = 0;
            devBroadcastHandle.dbch_handle     = hDevice.DangerousGetHandle();
            // Always zero at this point, because the out parameter was cleared above.
            devBroadcastHandle.dbch_hdevnotify = hDevicehandle;

            // allocate memory
            buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(nSize);

            // copy structure to unmanaged memory
            System.Runtime.InteropServices.Marshal.StructureToPtr(devBroadcastHandle, buffer, true);

            // call API to subscribe for notification
            hDevicehandle = Win32.RegisterDeviceNotification(hMainForm, buffer, 0);

            if (hDevicehandle == IntPtr.Zero)
            {
                bResult = false;
            }
            else
            {
                bResult = true;
            }
        }
        catch (Exception)
        {
            bResult = false;
        }
        finally
        {
            if (buffer != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }

        return bResult;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    internal static bool UnsubscribeDeviceHandle(IntPtr hDevicehandle)
    {
        // hDevicehandle is passed by value, so zeroing it below leaves the caller's copy
        // unchanged; the caller must discard it itself.
        if (hDevicehandle == IntPtr.Zero)
        {
            return false;
        }

        // call windows API to revoke notification
        bool bResult = Win32.UnregisterDeviceNotification(hDevicehandle);

        // we do not need to free memory required for notification handle as called API
        // will do that
        hDevicehandle = IntPtr.Zero;

        return bResult;
    }
	}
}
