/*
 * Helpers shared by the test classes. RegistryKeyScope writes under HKEY_LOCAL_MACHINE and undoes
 * its changes on Dispose. LatestVersionScope swaps a private static latest-version field of
 * UtilFirmwareVersion through reflection for the length of a using block. SimulatedDevices builds
 * FS_DEVICE_INFO records and firmware versions, and reads and writes tuning menu slots through the
 * SDK calls. Both scopes restore state only in Dispose, so they are used in using blocks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

// The working folder, the registry and the stand-in's device list are shared by the tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvaTia.Tests
{
    /// <summary>
    /// Creates a LocalMachine key as an installer would, and on Dispose removes what it created
    /// and puts back the values the key held before.
    /// </summary>
    sealed class RegistryKeyScope : IDisposable
    {
        public const string Settings = "SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel";

        private readonly string m_Path;
        private readonly string m_FirstCreated;
        private readonly Dictionary<string, Tuple<object, RegistryValueKind>> m_Saved = new Dictionary<string, Tuple<object, RegistryValueKind>>();

        public RegistryKeyScope(string path)
        {
            m_Path = path;
            string[] parts = path.Split('\\');
            // Walks the path prefixes from shortest to full and stops at the first one that is
            // missing. Example: if SOFTWARE exists but SOFTWARE\Jalnerio Welmenia AG does not,
            // m_FirstCreated becomes that second prefix; if the whole path already exists, it
            // stays null.
            for (int i = 1; i <= parts.Length && m_FirstCreated == null; i++)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(string.Join("\\", parts, 0, i)))
                {
                    if (key == null)
                    {
                        m_FirstCreated = string.Join("\\", parts, 0, i);
                    }
                }
            }

            // Creates any missing keys and opens the key; values already there are saved with
            // their kinds so Dispose can write them back.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                foreach (string name in key.GetValueNames())
                {
                    m_Saved[name] = Tuple.Create(key.GetValue(name), key.GetValueKind(name));
                }
            }
        }

        /// <summary>
        /// Reads from the key at m_Path; RegistryKey.GetValue returns null for a name the key does
        /// not hold.
        /// </summary>
        public object this[string name]
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(m_Path))
                {
                    return key.GetValue(name);
                }
            }
        }

        /// <summary>
        /// Writes as DWord unless told otherwise, so a string value needs RegistryValueKind.String,
        /// as in the registry test.
        /// </summary>
        public void Set(string name, object value, RegistryValueKind kind = RegistryValueKind.DWord)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(m_Path, true))
            {
                key.SetValue(name, value, kind);
            }
        }

        public void Dispose()
        {
            // When the scope created keys, deleting the tree from the first created key removes
            // everything below it, values included, so no values need to be restored.
            if (m_FirstCreated != null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(m_FirstCreated);
                return;
            }

            // Otherwise the key existed before, so every current value is deleted and the saved
            // ones are written back. Subkeys created under the key are not removed here, which is
            // why the driver test deletes its own entry.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(m_Path, true))
            {
                foreach (string name in key.GetValueNames())
                {
                    key.DeleteValue(name);
                }
                foreach (KeyValuePair<string, Tuple<object, RegistryValueKind>> saved in m_Saved)
                {
                    key.SetValue(saved.Key, saved.Value.Item1, saved.Value.Item2);
                }
            }
        }
    }

    /// <summary>
    /// Gives a latest version of UtilFirmwareVersion a value, as versions.xml would, and puts the
    /// old one back on Dispose. LatestFirmwareVersionRead itself shows a WPF message box on
    /// failure, so it cannot run under Mono.
    /// </summary>
    sealed class LatestVersionScope : IDisposable
    {
        private readonly FieldInfo m_Field;
        private readonly object m_Old;

        public LatestVersionScope(string field, object value)
        {
            // The name must match a private static field; otherwise GetField returns null and the
            // next line throws.
            m_Field = typeof(UtilFirmwareVersion).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
            m_Old = m_Field.GetValue(null);
            m_Field.SetValue(null, value);
        }

        public void Dispose()
        {
            m_Field.SetValue(null, m_Old);
        }
    }

    static class SimulatedDevices
    {
        public static FS_FIRMWARE_VERSION Version(ushort major, ushort minor = 0, ushort patch = 0, ushort revision = 0)
        {
            return new FS_FIRMWARE_VERSION { Major = major, Minor = minor, Patch = patch, Revision = revision };
        }

        /// <summary>
        /// Sets only the device type, product id, name, firmware, wheel type and base type; tests
        /// fill the rim and extended fields themselves.
        /// </summary>
        public static FS_DEVICE_INFO WheelBase(uint wheelType, uint baseType, FS_FIRMWARE_VERSION firmware)
        {
            FS_DEVICE_INFO info = new FS_DEVICE_INFO { Type = FS_DEVICE_TYPE.WHEEL, ProductId = 0x0006, Name = "Wheel Base", FirmwareVersion = firmware };
            info.u.Wheel.WheelType = wheelType;
            info.u.Wheel.BaseType = baseType;
            return info;
        }

        public static FS_DEVICE_INFO UsbPedals(uint pedalsType, FS_FIRMWARE_VERSION firmware)
        {
            FS_DEVICE_INFO info = new FS_DEVICE_INFO { Type = FS_DEVICE_TYPE.PEDAL, ProductId = 0x0183, Name = "Pedals", FirmwareVersion = firmware };
            info.u.Pedals.UsbPedalsType = (int)pedalsType;
            return info;
        }

        /// <summary>
        /// The type is passed through as given, so the same product id can be given type 0 or PEDAL
        /// to test both adapter modes.
        /// </summary>
        public static FS_DEVICE_INFO UsbAdapter(int productId, uint type, FS_FIRMWARE_VERSION firmware)
        {
            return new FS_DEVICE_INFO { Type = type, ProductId = productId, Name = "USB Adapter", FirmwareVersion = firmware };
        }

        /// <summary>
        /// Opens the simulated device's tuning menu the way the program does, for reading and
        /// writing its slots directly.
        /// </summary>
        public static IntPtr TuningMenuOpen(int device)
        {
            int instance = 0;
            IntPtr pTuningMenu = IntPtr.Zero;
            // Return values of both calls are ignored; the result is whatever the query writes
            // into pTuningMenu, and callers release it with FSInterfaceDestroy.
            FSDeviceQueryInterface(FSEnumerateInstance(device, ref instance), (int)FS_INTERFACETYPE.TUNING_MENU, ref pTuningMenu);
            return pTuningMenu;
        }

        public static void TuningMenuSlotSet(IntPtr pTuningMenu, int slot, FS_WHEEL_TUNING_MENU ffs, FS_WHEEL_TUNING_MENU mps)
        {
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FS_WHEEL_TUNING_MENU_DATA)));
            // fDeleteOld is false because the buffer is newly allocated and holds no earlier
            // structure to free.
            Marshal.StructureToPtr(new FS_WHEEL_TUNING_MENU_DATA { UserSetup = slot, FFS = (uint)ffs, MPS = (uint)mps }, buffer, false);
            FSTmDataSet(pTuningMenu, buffer);
            Marshal.FreeHGlobal(buffer);
        }

        public static Tuple<FS_WHEEL_TUNING_MENU, FS_WHEEL_TUNING_MENU> TuningMenuSlotGet(IntPtr pTuningMenu, int slot)
        {
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FS_WHEEL_TUNING_MENU_DATA)));
            // The slot is selected first so that the report read next belongs to that slot.
            FSTmUserSetupSet(pTuningMenu, slot);
            FSTmDataReportRead(pTuningMenu, buffer);
            FS_WHEEL_TUNING_MENU_DATA data = new FS_WHEEL_TUNING_MENU_DATA();
            // This overload fills an existing object, which requires FS_WHEEL_TUNING_MENU_DATA to
            // be a formatted class.
            Marshal.PtrToStructure(buffer, data);
            Marshal.FreeHGlobal(buffer);
            return Tuple.Create((FS_WHEEL_TUNING_MENU)data.FFS, (FS_WHEEL_TUNING_MENU)data.MPS);
        }
    }
}
