/*
 * Checks LorvaBex.ODBC's listing methods by writing driver and data source values through
 * Microsoft.Win32.Registry, which Mono backs with its own store, and deleting them in finally.
 * RenbeliaBoth is put in both HKLM and HKCU so the test can see that GetAllDSNs keeps duplicates.
 * It also checks that GetAllDSNs lists system names before user names.
 */
using System.Linq;
using LorvaBex;
using Microsoft.Win32;
using Xunit;

namespace RENBELIA.Tests
{
    /// <summary>LorvaBex.ODBC against value names put into Mono's registry, and removed after</summary>
    public class OdbcTests
    {
        const string Drivers = @"Software\ODBC\ODBCINST.INI\ODBC Drivers";
        const string DataSources = @"Software\ODBC\ODBC.INI\ODBC Data Sources";

        [Fact]
        public void ListsDriversAndSystemThenUserDataSources()
        {
            using (RegistryKey drivers = Registry.LocalMachine.CreateSubKey(Drivers))
            using (RegistryKey system = Registry.LocalMachine.CreateSubKey(DataSources))
            using (RegistryKey user = Registry.CurrentUser.CreateSubKey(DataSources))
            using (RegistryKey bare = Registry.CurrentUser.CreateSubKey(@"Software\RenbeliaTest\Software\ODBC\ODBC.INI"))
            {
                // The value names are what the lists are expected to return. The data is
                // "Installed" for the driver and the driver's name for each data source.
                drivers.SetValue("Renbelia Test Driver", "Installed");
                system.SetValue("RenbeliaSystem", "Renbelia Test Driver");
                system.SetValue("RenbeliaBoth", "Renbelia Test Driver");
                user.SetValue("RenbeliaUser", "Renbelia Test Driver");
                user.SetValue("RenbeliaBoth", "Renbelia Test Driver");
                try
                {
                    Assert.Contains("Renbelia Test Driver", ODBC.GetSystemDrivers());
                    Assert.Contains("RenbeliaSystem", ODBC.GetSystemDSNs());
                    Assert.DoesNotContain("RenbeliaSystem", ODBC.GetUserDSNs());
                    var all = ODBC.GetAllDSNs();
                    Assert.True(all.IndexOf("RenbeliaSystem") < all.IndexOf("RenbeliaUser"));
                    Assert.Equal(2, all.Count(name => name == "RenbeliaBoth"));
                    // Under this root, ODBC.INI exists but has no ODBC Data Sources subkey, so
                    // GetRegistryDSNs must return an empty list.
                    Assert.Empty(ODBC.GetRegistryDSNs(Registry.CurrentUser.OpenSubKey(@"Software\RenbeliaTest")));
                }
                finally
                {
                    // Cleanup deletes only the values this test added, so other entries under the
                    // shared ODBC keys stay. The test's own subtree is deleted whole.
                    drivers.DeleteValue("Renbelia Test Driver");
                    foreach (string name in new[] { "RenbeliaSystem", "RenbeliaBoth" }) system.DeleteValue(name);
                    foreach (string name in new[] { "RenbeliaUser", "RenbeliaBoth" }) user.DeleteValue(name);
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\RenbeliaTest");
                }
            }
        }
    }
}
