/*
 * Runs sync passes over and over as a Topshelf service. The constructor builds a JobWorker and
 * subscribes to its RunWorkerCompleted event. Start sets up the worker and launches one pass. When
 * a pass completes, or when setup, launch or Start itself fails, WaitAndThenRun sleeps for the
 * configured interval on a pool thread and then calls Start again. The HostControl from the first
 * Topshelf start is kept so the updater can stop the host later. Stop halts the worker and ends
 * the process.
 */
using System;
using System.Threading.Tasks;
using Topshelf;
using com.belterel.mobilesync;
using System.ComponentModel;
using com.belterel.mobilesync.configuration;
using NLog;

namespace ZalmeNia
{
    /// <summary>
    /// klasse zum steuern des windows service
    /// </summary>
    public class MobileSyncServiceStarter : ServiceControl
    {
        #region propertys

        /// <summary>
        /// shared logger
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// event pfad
        /// </summary>
        private string eventLogPath;
        /// <summary>
        /// settings
        /// </summary>
        private SyncSettings _syncSettings;

        /// <summary>
        /// zd verarbeitung
        /// </summary>
        public JobWorker Worker { get; private set; }

        /// <summary>
        /// host klasse
        /// </summary>
        public HostControl HostControl { get; set; }

        #endregion propertys

        /// <summary>
        /// konstruktor
        /// </summary>
        /// <param name="syncSettings"></param>
        public MobileSyncServiceStarter(SyncSettings syncSettings)
        {
            _syncSettings = syncSettings;
            // This is the folder taken from the executing assembly's CodeBase; it is only written
            // to the log when a pass starts.
            eventLogPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            var version = System.Reflection.Assembly.GetExecutingAssembly()
                            .GetName().Version.ToString();
            // The worker receives the assembly version string.
            Worker = new JobWorker(version);
            // The handler is added once, in the constructor, so each finished pass schedules
            // exactly one next pass; adding it in Start would stack a handler on every restart.
            Worker.Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        /// <summary>
        /// es geht weiter ...
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.Info($"Der Synchronisationsdurchgang ist beendet. In {_syncSettings.IntervalInMinutes} Minuten beginnt ein neuer Durchlauf.");
            WaitAndThenRun();
        }

        /// <summary>
        /// nach intervall einen neuen anfang starten
        /// </summary>
        private void WaitAndThenRun()
        {
            Task.Run(() =>
            {
                // An interval of -1 falls back to Program.DefaultIntervall (30 minutes); for
                // example, 15 gives 900000 ms. The blocking sleep runs inside Task.Run, so the
                // event handler or Start that called this returns at once.
                System.Threading.Thread.Sleep(Convert.ToInt32(TimeSpan.FromMinutes(_syncSettings.IntervalInMinutes == -1 ? Program.DefaultIntervall : _syncSettings.IntervalInMinutes).TotalMilliseconds));
                // Passing null keeps the HostControl stored by the first Topshelf start.
                Start(null);
            });
        }

        #region ServiceControl

        /// <summary>
        /// start the game
        /// </summary>
        public bool Start(HostControl hostControl)
        {
            // Restarts from WaitAndThenRun pass null and must not overwrite the stored host.
            if (hostControl != null)
            {
                this.HostControl = hostControl;
            }

            try
            {
                // A failed setup is logged, a retry is scheduled, and true is still returned so
                // Topshelf treats the service as running.
                if (!Worker.Initialize(_syncSettings))
                {
                    Logger.Fatal("worker could not be initialized");
                    WaitAndThenRun();
                    return true;
                }

                Logger.Info("Synchronisationsvorgang gestartet..." + Environment.NewLine + eventLogPath);
                // A false result schedules the next attempt directly instead of waiting for a
                // completion event.
                bool success = Worker.StartAsync();
                if (!success)
                {
                    WaitAndThenRun();
                }
            }
            catch (Exception E)
            {
                // An exception also schedules a retry, so the loop keeps going after errors.
                Logger.Error(E);
                WaitAndThenRun();
            }
            return true;
        }

        /// <summary>
        /// hoppla .. schluss ist aus
        /// </summary>
        public bool Stop(HostControl hostControl)
        {
            try
            {
                // Environment.Exit(0) ends the process right after StopSync, so the return below
                // is reached only when an exception is caught.
                Worker?.StopSync();
                Environment.Exit(0);
            }
            catch (Exception E)
            {
                Logger.Error(E);
            }
            return true;
        }

        #endregion ServiceControl
    }
}
