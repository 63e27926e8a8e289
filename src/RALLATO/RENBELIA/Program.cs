/*
 * Entry point of RENBELIA.exe. With no arguments it hands a RENBELIAService to the Service
 * Manager, whose OnStart and OnStop drive one shared ExportClass instance. With arguments it runs
 * a single ExportClass job at the console and returns an exit code.
 */
using System;
using System.ServiceProcess;
using NLog;

namespace RALLATO.RENBELIA
{
    /// <summary>The Windows service: the Service Manager starts and stops the export through it</summary>
    public class RENBELIAService : ServiceBase
    {
        private static Logger s_log = LogManager.GetCurrentClassLogger();
        private ExportClass _Export = new ExportClass();

        public RENBELIAService() { ServiceName = "RENBELIA"; }

        protected override void OnStart(string[] args)
        {
            // The exception is logged as Fatal and then rethrown, so the start fails instead of
            // leaving a running service with no export. The tests wait for this exact message.
            try { _Export.Start(); }
            catch (Exception ex) { s_log.Fatal("Service cannot start: {0}", ex.Message); throw; }
        }

        protected override void OnStop() { _Export.Stop(); }
    }

    public static class Program
    {
        /// <summary>No arguments: run as the service. /force "query" or /testsub invoice field: run that job once</summary>
        public static int Main(string[] args)
        {
            // Exit codes are 0 after a job, 2 for an unknown command or wrong argument count, and
            // 1 when the job throws. For example, /force given with three arguments prints the
            // usage line and returns 2.
            if (args.Length == 0)
            {
                ServiceBase.Run(new RENBELIAService());
                return 0;
            }
            try
            {
                // Each command builds its own ExportClass, so nothing is shared with an instance
                // the service may be running.
                if (args[0] == "/force" && args.Length == 2) new ExportClass().ForceProcessQuery(args[1]);
                else if (args[0] == "/testsub" && args.Length == 3) Console.WriteLine(new ExportClass().TestSubQuery(args[1], args[2]));
                else
                {
                    Console.Error.WriteLine("Usage: RENBELIA.exe [/force \"query\" | /testsub invoice field]");
                    return 2;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
