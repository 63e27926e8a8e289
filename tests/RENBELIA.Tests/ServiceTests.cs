/*
 * Runs RENBELIA.exe under mono-service with Interval=1 and checks imported.txt, the daily hash
 * files and RENBELIA.log. The tests cover sending each order once, retrying failed posts, keeping
 * to the hours window and requiring settings. Each test waits on log text or imported lines rather
 * than fixed sleeps. It stops the service before asserting so the files are no longer being
 * written.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RENBELIA.Tests
{
    /// <summary>The service as the service host runs it: mono-service with a config of the test's own</summary>
    public class ServiceTests
    {
        [Fact]
        public void ExportsTodaysOrdersOfTheConfiguredStoresOnceEachAndClearsOldHashFiles()
        {
            using (Install install = new Install())
            {
                // The file is named for a day 40 days back and also given a 40-day-old write time.
                // Either way of judging its age finds it old.
                string old = install.WriteHashFile(DateTime.Today.AddDays(-40), "INV0001");
                File.SetLastWriteTime(old, DateTime.Now.AddDays(-40));
                install.StartImportService();
                install.StartService();
                // Waiting for three rounds of query results gives later ticks the chance to post a
                // duplicate, which the count below would catch.
                Install.WaitFor(() => Install.Count(install.Log, "DB returned") >= 3);
                install.StopService();

                string[] imported = install.Imported;
                // Exactly two lines even after several ticks, so later ticks skipped both
                // invoices.
                Assert.Equal(2, imported.Length);
                Assert.Contains(imported, line => line.Contains("Showroom_id=11\t") && line.Contains("Invoice_ID=INV1001\t") && line.Contains("Sale_Amount=499.99\t"));
                Assert.Contains(imported, line => line.Contains("Showroom_id=12\t") && line.Contains("Invoice_ID=INV1002\t"));
                Assert.Equal(new[] { "INV1001", "INV1002" }, install.ReadLines(install.HashFile(DateTime.Today)).OrderBy(s => s));
                Assert.False(File.Exists(old));
            }
        }

        [Fact]
        public void AnOrderDueJustAfterMidnightIsSentOnceAndHashedUnderItsDay()
        {
            // Started seconds before the day of INV0900 (yesterday's order), so the first ticks find nothing
            DateTime day = DateTime.Today.AddDays(-1);
            using (Install install = new Install())
            {
                install.StartImportService();
                install.StartService(day.AddSeconds(-4));
                // This line shows a tick after the post found INV0900 already hashed and did not
                // send it again.
                Install.WaitFor(() => install.Log.Contains("1 already existed, 0 were new"));
                install.StopService();
                Assert.Single(install.Imported, line => line.Contains("Invoice_ID=INV0900\t"));
                Assert.Equal(new[] { "INV0900" }, install.ReadLines(install.HashFile(day)));
                // No hash file may be written for the day before, even though the service started
                // on it.
                Assert.False(File.Exists(install.HashFile(day.AddDays(-1))));
            }
        }

        [Fact]
        public void PostsNothingOutsideItsHours()
        {
            // StartTime and StopTime are both two hours ahead, and the modulo keeps the hour in
            // 0-23. For example, at 23:xx both are 1, so the current hour falls outside the
            // window.
            int hour = (DateTime.Now.Hour + 2) % 24;
            using (Install install = new Install(("StartTime", hour.ToString()), ("StopTime", hour.ToString())))
            {
                install.StartImportService();
                install.StartService();
                Install.WaitFor(() => Install.Count(install.Log, "Outside of processing window") >= 2);
                install.StopService();
                Assert.Empty(install.Imported);
                Assert.DoesNotContain("DB returned", install.Log);
            }
        }

        [Fact]
        public void AFailedPostIsNotHashedAndALaterTickSendsIt()
        {
            using (Install install = new Install())
            {
                install.StartService();
                // Four failed posts with nothing listening means at least two ticks for the two
                // orders. None of them may reach the hash file.
                Install.WaitFor(() => Install.Count(install.Log, "Unable to post to WS, not added to hash") >= 4);
                Assert.Empty(install.ReadLines(install.HashFile(DateTime.Today)));
                install.StartImportService();
                Install.WaitFor(() => install.Imported.Length >= 2);
                // Waiting for this line proves a tick after the retry saw both invoices as hashed.
                // The final count then shows that no extra post was made.
                Install.WaitFor(() => install.Log.Contains("2 already existed, 0 were new"));
                install.StopService();
                Assert.Equal(2, install.Imported.Length);
            }
        }

        [Fact]
        public void AMissingRequiredSettingStopsTheStartWithItsMessage()
        {
            using (Install install = new Install(("DealerID", null)))
            {
                install.StartImportService();
                install.StartService();
                // With DealerID removed, OnStart logs this message and rethrows. The lock file
                // must then disappear, showing the service did not stay up.
                Install.WaitFor(() => install.Log.Contains("Service cannot start: DealerID parameter cannot be null"));
                Install.WaitFor(() => !File.Exists(Path.Combine(install.Dir, "service.lock")));
                Assert.Empty(install.Imported);
            }
        }

        [Fact]
        public void WithoutAnIntervalTheServiceStartsOnATenSecondTimer()
        {
            using (Install install = new Install(("Interval", null)))
            {
                install.StartService();
                // Removing Interval, which Install otherwise sets to 1, must give a 10-second
                // timer rather than a failed start.
                Install.WaitFor(() => install.Log.Contains("Initialize timer to 10.0 seconds"));
                Assert.DoesNotContain("Service cannot start", install.Log);
            }
        }
    }
}
