using System.Collections.Generic;
using Microsoft.Win32;

namespace LorvaBex
{
    //Provides classes that handle required ODBC related tasks
    public class ODBC
    {
        /// <summary>
        /// This function will get list of all system drivers
        /// </summary>
        public static List<string> GetSystemDrivers()
        {
            List<string> Drivers = new List<string>();

            RegistryKey HKLM = Registry.LocalMachine.OpenSubKey("Software");
            if (HKLM != null)
            {
                using (RegistryKey Parent = HKLM) HKLM = Parent.OpenSubKey("ODBC");
                if (HKLM != null)
                {
                    using (RegistryKey Parent = HKLM) HKLM = Parent.OpenSubKey("ODBCINST.INI");
                    if (HKLM != null)
                    {
                        using (RegistryKey Parent = HKLM) HKLM = Parent.OpenSubKey("ODBC Drivers");
                        if (HKLM != null)
                        {
                            // Only the value names are taken; each name is a driver name, in the
                            // order the registry returns them.
                            foreach (string Driver in HKLM.GetValueNames())
                            {
                                Drivers.Add(Driver);
                            }
                        }

                        // If "ODBC Drivers" was not found, HKLM is null here and the empty catch
                        // absorbs the resulting exception, so the method still returns an empty
                        // list.
                        try { HKLM.Close(); }
                        catch { }
                    }
                }
            }
            return Drivers;
        }

        /// <summary>
        /// This function retrieves a list of all DSNs from the registry
        /// </summary>
        public static List<string> GetRegistryDSNs(RegistryKey PrimaryKey)
        {
            List<string> DSNs = new List<string>();

            // PrimaryKey must not be null; a missing subkey at any level gives an empty list
            // instead of an error.
            RegistryKey Key = PrimaryKey.OpenSubKey("Software");
            if (Key != null)
            {
                using (RegistryKey Parent = Key) Key = Parent.OpenSubKey("ODBC");
                if (Key != null)
                {
                    using (RegistryKey Parent = Key) Key = Parent.OpenSubKey("ODBC.INI");
                    if (Key != null)
                    {
                        using (RegistryKey Parent = Key) Key = Parent.OpenSubKey("ODBC Data Sources");
                        if (Key != null)
                        {
                            // Each value name is a DSN name; the value data is not read.
                            foreach (string DSN in Key.GetValueNames())
                            {
                                DSNs.Add(DSN);
                            }
                        }

                        // If "ODBC Data Sources" was not found, Key is null here and the empty
                        // catch absorbs the exception from Close.
                        try { Key.Close(); }
                        catch { }
                    }
                }
            }
            return DSNs;
        }

        /// <summary>
        /// This function retrieves a list of all SYSTEM DSNs
        /// </summary>
        public static List<string> GetSystemDSNs()
        {
            // Machine-wide DSNs live under HKEY_LOCAL_MACHINE.
            return GetRegistryDSNs(Registry.LocalMachine);
        }

        /// <summary>
        /// This function retieves a list of all USER DSNs
        /// </summary>
        public static List<string> GetUserDSNs()
        {
            // Per-user DSNs live under HKEY_CURRENT_USER.
            return GetRegistryDSNs(Registry.CurrentUser);
        }

        /// <summary>
        /// This function retrieves a list of all system and user DSNs
        /// </summary>
        public static List<string> GetAllDSNs()
        {
            List<string> Items = GetSystemDSNs();

            // User DSNs follow the system DSNs, and a name defined in both hives appears twice
            // because duplicates are not removed.
            Items.AddRange(GetUserDSNs());

            return Items;
        }
    }
}
