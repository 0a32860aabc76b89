using System;
using System.Runtime.InteropServices;

namespace RalvaTia
{
    /// <summary>
    /// Wraps one SetupAPI device info list. Call Initialize, then EnumInterfaces, then Destroy. The
    /// GUID stored by Initialize is reused for enumeration.
    /// </summary>
    class FSSetupApiDeviceInfoSet
    {
        private Guid      m_DeviceGuid;     //! device class id
        private IntPtr    m_hDeviceInfoSet; //! device info handle
        
        /// <summary>
        /// This routine will initialize instance object. This routine must be called before
        /// any operation on instance of this class.
        /// </summary>
        /// <param name="GuidSetupClass">GUID of requested device class</param>
        /// <param name="flags">flags as specified by SetupAPI</param>
        /// <returns>false if device info list could not be created</returns>
        public bool Initialize(Guid GuidSetupClass, int flags)
        {
           m_hDeviceInfoSet = Win32.SetupDiGetClassDevs(ref GuidSetupClass, IntPtr.Zero, 
                                                         IntPtr.Zero, flags);
           if (IntPtr.Zero == m_hDeviceInfoSet || new IntPtr(-1) == m_hDeviceInfoSet)
           {
             m_hDeviceInfoSet = IntPtr.Zero;
             return false;
           }

           m_DeviceGuid = GuidSetupClass;
           return true;
        }

        /// <summary>
        /// This routine destroys device info list. This must be called when interogation
        /// of list is complete.
        /// </summary>
        /// <returns>false if device info list has invalid handle</returns>
        public bool Destroy()
        {
          if (IntPtr.Zero == m_hDeviceInfoSet)
          {
            return false;
          }

          Win32.SetupDiDestroyDeviceInfoList(m_hDeviceInfoSet);
          // Zeroing makes a second Destroy return false instead of destroying the list twice.
          m_hDeviceInfoSet = IntPtr.Zero;

          return true;
        }

        /// <summary>
        /// This routine is used to enumerate over device info list. 
        /// After enumeration it will attempt to gather interfaces attached to
        /// each device.
        /// </summary>
        /// <param name="devicePathName">array which will hold device path name</param>
        /// <returns>false if device info list has invalid handle</returns>
        public bool EnumInterfaces(ref string[] devicePathName)
        {
          IntPtr buffer                 = IntPtr.Zero;
          int nCount                    = 0;
          int nSize                     = 0;
          bool bDone                    = false;
          bool bResult                  = false;
          Win32.SP_DEVICE_INTERFACE_DATA interfaceData;
          interfaceData                 = new Win32.SP_DEVICE_INTERFACE_DATA();

          // check if device info list has valid handle
          if (IntPtr.Zero == m_hDeviceInfoSet)
          {
            return false;
          }

          // update per device info element  structure
          interfaceData.cbSize = Marshal.SizeOf(typeof(Win32.SP_DEVICE_INTERFACE_DATA));

          // this loop will enumerate over all devices
          do
          {
            // Enumeration stops at the first index the API rejects. nCount is also the output
            // slot, so the array needs room for every interface.
            if (!Win32.SetupDiEnumDeviceInterfaces(m_hDeviceInfoSet, IntPtr.Zero, 
                                                   ref m_DeviceGuid, nCount, ref interfaceData))
            {
              bDone = true;
            }
            else
            {
              // first find out how much memory needs to be allocated
              Win32.SetupDiGetDeviceInterfaceDetail(m_hDeviceInfoSet, ref interfaceData, 
                                                       IntPtr.Zero, 0, ref nSize, IntPtr.Zero);
              buffer = Marshal.AllocHGlobal(nSize);

              // cbSize is the detail structure's fixed size, not nSize: 4 + 2 = 6 on 32-bit with
              // two-byte chars, and 8 on 64-bit. A wrong value makes the second call fail.
              Marshal.WriteInt32(buffer, IntPtr.Size == 4 ? 
                                         4 + Marshal.SystemDefaultCharSize : 8);
            
              // this call actually fills information we need
              Win32.SetupDiGetDeviceInterfaceDetail(m_hDeviceInfoSet, ref interfaceData, 
                                                       buffer, nSize, ref nSize, IntPtr.Zero);

              // actual string containing device path name starts at 5th byte in buffer
              try
              {
                // The path begins right after the four-byte cbSize field.
                IntPtr pDevicePathName = new IntPtr(buffer.ToInt64() + 4);
                devicePathName[nCount] = Marshal.PtrToStringAuto(pDevicePathName);

                bResult = true;
              }
              catch (Exception)
              {
              }
              finally
              {
                if (buffer != IntPtr.Zero)
                {
                  Marshal.FreeHGlobal(buffer);
                }
              }

            }
              // get ready for next device
              nCount++;
          } while (!bDone);

          // True once at least one path was read; later failures do not reset it.
          return bResult;
        }
    }
}
