/*
 * Builds a throwaway install of RENBELIA.exe in a temp folder and drives it as external processes.
 * The constructor copies the binaries, runs sqlite3 to create orders.db, and writes a config whose
 * ServiceURL points at a free loopback port. Tests then start the import service program, which
 * appends each received record to imported.txt, and run RENBELIA either once with Run or under
 * mono-service with StartService. Afterwards they read back imported.txt, the hash files and
 * RENBELIA.log. Dispose stops the service, kills the import service and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace RENBELIA.Tests
{
    /// <summary>
    /// The built RENBELIA.exe copied to a folder of its own, with a RENBELIA.exe.config made from the
    /// built one, a fresh orders.db from stubs/orders.sql and a port for the import stand-in.
    /// </summary>
    sealed class Install : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each Install's files, log and service.lock apart from
        /// those of other tests.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "renbelia-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        Process importService;

        /// <summary>Settings over the built config; a null value removes the key</summary>
        public Install(params (string Key, string Value)[] settings)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Dir);
            foreach (string file in new[] { "RENBELIA.exe", "NLog.dll", "orders.sql" }) File.Copy(Path.Combine(bin, file), Path.Combine(Dir, file));
            Process database = Exec("sqlite3", "orders.db \".read orders.sql\"");
            Assert.True(database.WaitForExit(30000) && database.ExitCode == 0);
            // Port 0 lets the OS pick a free port. The listener is stopped right away so the
            // import service can bind that port later.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/Import_WebService/Import_Cust.asmx";
            free.Stop();

            XDocument config = XDocument.Load(Path.Combine(bin, "RENBELIA.exe.config"));
            XElement appSettings = config.Root.Element("appSettings");
            // Interval=1 and ServiceURL are applied first, then the caller's settings, so a caller
            // can override or remove them. Every existing entry with the key is removed first; for
            // example, ("Interval", null) leaves no Interval key at all.
            foreach (var (key, value) in new[] { ("Interval", "1"), ("ServiceURL", Url) }.Concat(settings))
            {
                appSettings.Elements("add").Where(e => (string)e.Attribute("key") == key).Remove();
                if (value != null) appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value)));
            }
            // Every logger rule is lowered to Trace so that all levels reach the log the tests
            // search.
            foreach (XElement rule in config.Descendants().Where(e => e.Name.LocalName == "logger")) rule.SetAttributeValue("minlevel", "Trace");
            config.Save(Path.Combine(Dir, "RENBELIA.exe.config"));
        }

        public string HashFile(DateTime day) => Path.Combine(Dir, "hash", $"Hash-{day:yyyyMMdd}.txt");

        /// <summary>A hash file of that day holding these invoices, as HashManager writes it</summary>
        public string WriteHashFile(DateTime day, params string[] invoices)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "hash"));
            File.WriteAllLines(HashFile(day), invoices);
            return HashFile(day);
        }
        public string[] Imported => ReadLines("imported.txt");
        public string Log => File.Exists(Path.Combine(Dir, "RENBELIA.log")) ? File.ReadAllText(Path.Combine(Dir, "RENBELIA.log")) : "";
        /// <summary>
        /// Counts occurrences by splitting. For example, "a x a" split on "a" gives three pieces,
        /// so the count is 2.
        /// </summary>
        public static int Count(string text, string value) => text.Split(new[] { value }, StringSplitOptions.None).Length - 1;

        public string[] ReadLines(string file) =>
            File.Exists(Path.Combine(Dir, file)) ? File.ReadAllLines(Path.Combine(Dir, file)) : new string[0];

        /// <summary>mono RENBELIA.exe ARGS in the install folder: the exit code and what it printed</summary>
        public (int ExitCode, string Output) Run(string args)
        {
            Process run = Exec("mono", "RENBELIA.exe " + args);
            // Output is stdout followed by stderr, not interleaved, so usage and exception
            // messages come after anything printed normally.
            string output = run.StandardOutput.ReadToEnd() + run.StandardError.ReadToEnd();
            Assert.True(run.WaitForExit(60000));
            return (run.ExitCode, output);
        }

        public void StartImportService()
        {
            importService = Exec("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportService.exe")}\" {Url} imported.txt");
            // Polls until a TCP connect to the URL's port succeeds, which means the import
            // service's HttpListener is accepting.
            WaitFor(() => { try { new TcpClient("127.0.0.1", new Uri(Url).Port).Close(); return true; } catch (SocketException) { return false; } });
        }

        /// <summary>As the README starts it: mono-service with a lock file; given a time, its clock runs on from there (libfaketime)</summary>
        public void StartService(DateTime? clock = null)
        {
            // FAKETIME gets a signed offset in whole seconds from now. For example, a clock 90
            // seconds behind gives "-90", and the format +0;-0 always writes the sign.
            var fakeClock = new[] { ("LD_PRELOAD", "/usr/$LIB/faketime/libfaketime.so.1"), ("FAKETIME", $"{(clock - DateTime.Now)?.TotalSeconds:+0;-0}") };
            // The fake clock variables go only to the mono-service child. -l:service.lock names
            // the file that StopService reads the process id from and waits to disappear.
            Assert.True(Exec("mono-service", $"-l:service.lock -d:{Dir} {Dir}/RENBELIA.exe", clock.HasValue ? fakeClock : new (string, string)[0]).WaitForExit(30000));
        }

        public void StopService()
        {
            string lockFile = Path.Combine(Dir, "service.lock");
            // With no lock file there is nothing to kill, and the wait below returns at once.
            if (File.Exists(lockFile)) Exec("kill", File.ReadAllText(lockFile).Trim()).WaitForExit(10000);
            WaitFor(() => !File.Exists(lockFile));
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            // Checks the condition every 200 ms and fails the test with "timed out" once the
            // deadline has passed.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(200))
                Assert.True(DateTime.Now < end, "timed out");
        }

        Process Exec(string program, string args, params (string Name, string Value)[] environment)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, args)
            {
                WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // These entries are set on top of the inherited environment, so the libfaketime
            // preload affects only that child process.
            foreach (var (name, value) in environment) start.Environment[name] = value;
            return Process.Start(start);
        }

        public void Dispose()
        {
            // The service is stopped before the folder holding its files is deleted.
            StopService();
            if (importService != null && !importService.HasExited) importService.Kill();
            Directory.Delete(Dir, true);
        }
    }
}
