/*
 * Loads the sync settings and, if auto update is on, starts a timer that checks for self-updates.
 * It then hosts MobileSyncServiceStarter through Topshelf as an automatically starting LocalSystem
 * service named after the configured ServiceName. The starter that Topshelf builds is stored in
 * SyncServiceStarter, so the timer callback can skip busy passes and block new ones while
 * Updater.Do runs. ShouldNotClashWithSyncIntervall picks an update interval in minutes that does
 * not line up with the sync interval.
 */
using com.belterel.mobilesync.configuration;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;
using Topshelf;

namespace ZalmeNia
{
    /// <summary>
    /// programm start
    /// </summary>
    internal class Program
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by the Topshelf service factory; while it is null, DoUpdate returns without doing
        /// anything.
        /// </summary>
        public static MobileSyncServiceStarter SyncServiceStarter = null;

        /// <summary>
        /// Held in a static field so the timer stays referenced for the life of the process.
        /// </summary>
        private static Timer timer;

        /// <summary>
        /// Sync interval in minutes, used wherever IntervalInMinutes is -1.
        /// </summary>
        internal const int DefaultIntervall = 30;
        /// <summary>
        /// Update-check interval in minutes, used when AutoCheckUpdatesIntervall is -1.
        /// </summary>
        private const int DefaultIntervallUpdate = 10;

        /// <summary>
        /// main methode
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // settings laden
                var _syncSettings = SyncSettings.Load(null);
                if(_syncSettings != null)
                {
                    // A stored service URL equal to the first literal is replaced by the second
                    // and saved; if the save fails, the error is only logged and the new value
                    // still applies to this run.
                    if (_syncSettings.CompanyServiceUrl == "https://sync.production.example:5000")
                    {
                        _syncSettings.CompanyServiceUrl = "https://syncbackend.example";

                        try
                        {
                            _syncSettings.Save();
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e);
                        }
                    }
                }
                

                // updater
                if (_syncSettings.AutoUpdate)
                {
                    var updateIntervall = ShouldNotClashWithSyncIntervall(_syncSettings);
                    int syncIntervall = _syncSettings.IntervalInMinutes == -1 ? DefaultIntervall : _syncSettings.IntervalInMinutes;

                    Logger.Info($"using syncIntervall: {syncIntervall} and updateIntervall: {updateIntervall}");

                    // The first update check runs after 45 seconds, then one runs every
                    // updateIntervall minutes.
                    timer = new Timer(UpdateChecker_Callback, null, TimeSpan.FromSeconds(45), TimeSpan.FromMinutes(updateIntervall));
                }

                // Must be set before the host runs, because GetUpdater passes it to the update
                // manager as the product name.
                Updater.ServiceName = _syncSettings.ServiceName;

                // service starten
                var rc = HostFactory.Run(config =>
                {
                    config.SetServiceName(_syncSettings.ServiceName);
                    config.SetDisplayName(_syncSettings.ServiceName);
                    config.SetDescription(_syncSettings.ServiceName);

                    config.Service<MobileSyncServiceStarter>(service =>
                    {
                        // Keeping the instance lets DoUpdate reach the worker and Updater.Do reach
                        // the HostControl.
                        return SyncServiceStarter = new MobileSyncServiceStarter(_syncSettings);
                    });

                    // als was der service starten?
                    config.RunAsLocalSystem();

                    // wann starten
                    config.StartAutomatically();


                });
            }
            catch (Exception Ex)
            {
                // Startup errors only go to the console.
                Console.WriteLine("Fehler beim starten des dienstes :" + Ex.Message);
            }
        }

        /// <summary>
        /// Timer callbacks are synchronous, so DoUpdate is started and not awaited; it catches and
        /// logs its own exceptions.
        /// </summary>
        private static void UpdateChecker_Callback(object state)
        {
            DoUpdate();
        }

        private static async Task DoUpdate()
        {
            if (SyncServiceStarter == null)
            {
                return;
            }

            try
            {
                // No update runs while a sync pass is in progress.
                if (SyncServiceStarter.Worker == null || SyncServiceStarter.Worker.IsWorking)
                {
                    Logger.Trace("abort update timer, worker is busy or not initialized");
                    return;
                }

                // Blocks new passes during the update; the finally block sets the flag back
                // whether no update was found, the update failed, or it threw.
                SyncServiceStarter.Worker.CanStartWorking = false;                 

                await Updater.Do();
            }
            catch (Exception e)
            {
                Logger.Fatal(e);
            }
            finally
            {
                if (SyncServiceStarter.Worker != null)
                {
                    SyncServiceStarter.Worker.CanStartWorking = true;
                }
            }
        }

        /// <summary>
        /// determine correct sync and update intervall, not concurrent.
        /// if they are clashing - calculate another intervall
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static int ShouldNotClashWithSyncIntervall(SyncSettings settings)
        {
            // Tries each candidate from the update interval up to 59 and takes the first whose
            // remainder against the sync interval lies between 3 and 7. For example, sync 30 and
            // update 10: 30%10=0, 30%11=8, 30%12=6, so 12 is returned. A zero interval makes the
            // modulo throw, and the catch then returns 7.
            try
            {
                int syncIntervall = settings.IntervalInMinutes;
                int updateIntervall = settings.AutoCheckUpdatesIntervall;

                if (syncIntervall == -1)
                {
                    syncIntervall = DefaultIntervall;
                }

                if (updateIntervall == -1)
                {
                    updateIntervall = DefaultIntervallUpdate;
                }

                for (int i = updateIntervall; i < 60; i++)
                {
                    int remainder = syncIntervall > i ? syncIntervall % i : i % syncIntervall;

                    if (remainder > 2 && remainder < 8)
                    {
                        return i;
                    }
                }

                // Used only when no candidate below 60 gives a remainder of 3 to 7, or when the
                // update interval is 60 or more.
                return syncIntervall % updateIntervall;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return 7;
            }
        }
    }
}
