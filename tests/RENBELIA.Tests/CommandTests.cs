/*
 * Runs RENBELIA.exe once with /force and once with /testsub in a fresh Install. It checks the exit
 * codes and printed output against the orders.db built from orders.sql.
 */
using System;
using Xunit;

namespace RENBELIA.Tests
{
    /// <summary>The two jobs that RENBELIA.exe runs once when given arguments</summary>
    public class CommandTests
    {
        [Fact]
        public void ForceResendsOrdersAlreadyInTheHash()
        {
            using (Install install = new Install())
            {
                // Both invoices are already in today's hash file, yet /force must post each
                // exactly once. So a forced run must not skip orders that are already hashed.
                install.WriteHashFile(DateTime.Today, "INV1001", "INV1002");
                install.StartImportService();
                var (exitCode, output) = install.Run("/force \"SELECT * FROM SO WHERE SO_STORE_CD IN (@STORELIST@)\"");
                Assert.Equal(0, exitCode);
                Assert.Contains("DB returned 3 rows", output);
                Assert.Single(install.Imported, line => line.Contains("Invoice_ID=INV1001\t"));
                Assert.Single(install.Imported, line => line.Contains("Invoice_ID=INV1002\t"));
            }
        }

        [Fact]
        public void TestSubPrintsTheFieldRoundedAndAFailureAsItsMessage()
        {
            using (Install install = new Install())
            {
                var (exitCode, output) = install.Run("/testsub INV1001 UNIT_PRC");
                Assert.Equal(0, exitCode);
                // The output must end with 500 on its own line. The unknown invoice INV9999 must
                // give exit code 1 with the message printed, which is how Main reports any
                // exception thrown by a job.
                Assert.EndsWith("\n500\n", output);

                (exitCode, output) = install.Run("/testsub INV9999 UNIT_PRC");
                Assert.Equal(1, exitCode);
                Assert.Contains("Sub query results did not contain any rows", output);
            }
        }
    }
}
