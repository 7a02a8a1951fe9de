/*
 * Runs background synchronisation passes between the local database (the left side) and a DAV web
 * server (the right side) for addresses and appointments. Initialize must run before StartAsync:
 * it stores the settings, builds the DavConnector and decrypts the API user's password once.
 * StartAsync sets the parallelism limits and starts the BackgroundWorker. Its DoSync handler
 * fetches the job list and fans out in parallel over jobs, then over each job's users, then over
 * the two data kinds at once. For each kind, both sides are read, CompareLists assigns a SyncType
 * to each entry, and the entries are applied in parallel before the sync token is advanced.
 * StopSync cancels the shared token source that all these parallel loops observe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CardDav.Response;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.artifacts.Enums;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.artifacts.Models.Base;
using com.belterel.mobilesync.configuration;
using com.belterel.mobilesync.Converter;
using com.belterel.mobilesync.davconnector;
using com.belterel.mobilesync.davconnector.Authenticator;
using com.belterel.mobilesync.elnevik;
using NLog;

namespace com.belterel.mobilesync
{
    /// <summary>
    /// One instance holds the connector, converters, cached job list and cancellation source across
    /// successive passes; a new pass can only start while the BackgroundWorker is idle.
    /// </summary>
    public class JobWorker
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so every JobWorker instance reads the settings last passed to any Initialize
        /// call; DoSync and both Sync methods read it on worker threads.
        /// </summary>
        public static SyncSettings SyncSettings;
        public event Notify OnNotify;
        public BackgroundWorker Worker { get; private set; }
        /// <summary>
        /// True only while DoSync is running on the BackgroundWorker; StartAsync uses it to decide
        /// whether a cancelled token source may be replaced.
        /// </summary>
        public bool IsWorking => Worker != null && Worker.IsBusy;
        /// <summary>
        /// Checked by StartAsync; setting it to false makes StartAsync return false without
        /// starting a pass.
        /// </summary>
        public bool CanStartWorking { get; set; } = true;

        /// <summary>
        /// Company number of the first BasicSettings record, looked up once in RequestWebJobs and
        /// reused by later passes.
        /// </summary>
        private string CompanyId { get; set; }

        /// <summary>
        /// A single converter instance per data kind is shared by all parallel item workers of all
        /// users and jobs.
        /// </summary>
        private AdConverter adConverter = new AdConverter();
        private AppointmentConverter appConverter = new AppointmentConverter();

        /// <summary>
        /// Replaced by every successful RequestWebJobs call; DoSync iterates it right after the
        /// request.
        /// </summary>
        private List<Job> webJobs = new List<Job>();
        private System.Version CurrentVersion = null;

        /// <summary>
        /// Created in Initialize; every DAV read, write and token update goes through it, so
        /// Initialize has to succeed before a pass.
        /// </summary>
        private DavConnector davConnector = null;

        /// <summary>
        /// Guards the one-time decryption in Initialize, so a repeated call does not decrypt the
        /// already plain password a second time.
        /// </summary>
        private bool alreadyGotPlainPassword = false;

        /// <summary>
        /// Shared by the job, user and item loops; once cancelled it stays cancelled, so StartAsync
        /// swaps in a new source before the next pass.
        /// </summary>
        private CancellationTokenSource cancelToken = new CancellationTokenSource();

        /// <summary>
        /// Time-of-day window compared against the current local time in CalculateWorkerCount.
        /// </summary>
        private TimeSpan ecoModeStart = new TimeSpan(6, 0, 0);
        private TimeSpan ecoModeEnd = new TimeSpan(19, 0, 0);

        /// <summary>
        /// Effective limits for the job, user and item Parallel.ForEach loops; CalculateWorkerCount
        /// overwrites them before each pass, except that the job limit keeps its value outside the
        /// cloud case.
        /// </summary>
        private int ParallelJobWorker = 1;
        private int ParallelUserWorker = 2;
        private int ParallelItemWorkers = 2;

        /// <summary>
        /// Cloud defaults scale with the machine: with 8 logical processors the user limit is 8 and
        /// the item limit 16.
        /// </summary>
        private int ParallelJobWorkerDefault = 5;
        private int ParallelUserWorkerDefault = Environment.ProcessorCount;
        private int ParallelItemWorkersDefault = Environment.ProcessorCount * 2;

        public JobWorker(string version)
        {
            // If the string does not parse, TryParse leaves CurrentVersion null.
            Version.TryParse(version, out CurrentVersion);
            Worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            // DoSync runs on a thread-pool thread each time RunWorkerAsync is called.
            Worker.DoWork += DoSync;
        }

        /// <summary>
        /// Returns false when the settings are null, have no API user name, or Dev.Init throws;
        /// errors while building the connector are only logged.
        /// </summary>
        public bool Initialize(SyncSettings syncSettings)
        {
            // Assigned before the try, so a null argument makes the property reads below throw;
            // that is logged, and the null check after the catch then returns false.
            SyncSettings = syncSettings;
            try
            {
                davConnector = new DavConnector(
                    new DavConnectorSettings
                    {
                        BaikalUrl = SyncSettings.BaikalUrl,
                        CompanyUrl = SyncSettings.CompanyServiceUrl
                    });
                // The static managers get the same URLs, so every client and auth call in the
                // process uses the endpoints from the last Initialize.
                ClientManager.BaikalUrl = SyncSettings.BaikalUrl;
                AuthManager.CompanyServiceUrl = SyncSettings.CompanyServiceUrl;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Could not load Config");
            }
            if (SyncSettings == null) return false;

            if (SyncSettings.SyncAPIUser == null || string.IsNullOrEmpty(SyncSettings.SyncAPIUser.Username))
            {
                Logger.Error("Es wurde noch kein Benutzer hinterlegt.");
                return false;
            }
            if (!alreadyGotPlainPassword)
            {
                // The stored password is encrypted; from here on the settings object holds the
                // plain text for the rest of the process.
                SyncSettings.SyncAPIUser.Password = Misc.DecryptRJ256(SyncSettings.SyncAPIUser.Password);
                alreadyGotPlainPassword = true;
            }
            try
            {
                // Dev is initialised only when a path is configured; RequestWebJobs then reads the
                // company number through Dev.Dal on that same condition.
                if (!string.IsNullOrEmpty(SyncSettings.BelteRelPath))
                {
                    Dev.Init(new ByPathConfig
                    {
                        BelteRelPath = SyncSettings.BelteRelPath,
                        LoginName = "ffadmin"
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only logs warnings for missing pieces; it returns nothing, so RequestWebJobs carries on
        /// after it.
        /// </summary>
        private void PreValidate()
        {
            if (davConnector == null) Logger.Warn("davConnector is not initialized");

            if (davConnector.Authenticator == null) Logger.Warn("authenticator not initialized");

            if (SyncSettings == null) Logger.Warn("syncSettings not initialized");

            if (SyncSettings.SyncAPIUser == null || string.IsNullOrEmpty(SyncSettings.SyncAPIUser.Username) ||
                string.IsNullOrEmpty(SyncSettings.SyncAPIUser.Password)) Logger.Warn("syncAPIUser not initialized");
            if (AuthManager.RestClient == null) Logger.Warn("AuthManager.RestClient not initialized");
        }

        public void RequestWebJobs()
        {
            Logger.Info("Synchronisationsdaten werden abgefragt...");
            try
            {
                PreValidate();

                // With a local path, jobs are requested for the single company read from the local
                // database, and its sync version is reported once.
                if (!string.IsNullOrEmpty(SyncSettings.BelteRelPath))
                {
                    if (string.IsNullOrEmpty(CompanyId))
                    {
                        // Looked up only on the first call; later calls reuse the cached
                        // CompanyId.
                        CompanyId = Dev.Dal.BasicSettings.GetFirst().CompanyNumber.ToString();
                    }
                    webJobs = davConnector.Authenticator.AskForJobs(CompanyId, SyncSettings.SyncAPIUser, null);
                    davConnector.Authenticator.UpdateSyncVersion(CompanyId, SyncSettings.SyncAPIUser);
                }
                else
                {
                    // Without a local path, jobs are requested for the configured service group,
                    // and the sync version is reported per job using the company id of its first
                    // user, which is null when the job has no users.
                    webJobs = davConnector.Authenticator.AskForJobs(null, SyncSettings.SyncAPIUser, SyncSettings.ServiceGroupNumber);

                    webJobs.ForEach(job =>
                        davConnector.Authenticator.UpdateSyncVersion(job.Users.FirstOrDefault()?.CompanyId?.ToString(), SyncSettings.SyncAPIUser));
                }
            }
            catch (Exception e)
            {
                // On failure webJobs keeps the list from the previous call, or the empty initial
                // list.
                Logger.Error(e, "Während der Abfrage ist ein Fehler aufgetreten. - Bitte versuchen Sie es in ein paar Minuten noch einmal");
            }
        }

        /// <summary>
        /// Returns false without starting when no API user name is configured or CanStartWorking is
        /// false; BackgroundWorker.RunWorkerAsync throws InvalidOperationException if a pass is
        /// already running.
        /// </summary>
        public bool StartAsync()
        {
            if (SyncSettings == null || SyncSettings.SyncAPIUser == null ||
                string.IsNullOrEmpty(SyncSettings.SyncAPIUser.Username)) return false;
            if (!CanStartWorking)
            {
                Logger.Info("job could not be started, because 'CanStartWorking' is set ");
                return false;
            }

            CalculateWorkerCount();
            // A cancelled source cannot be reset, so a fresh one is created, but only when no pass
            // is still running and observing the old token.
            if (cancelToken.IsCancellationRequested && !IsWorking)
            {
                cancelToken = new CancellationTokenSource();
            }
            Worker.RunWorkerAsync();
            return true;
        }

        private void CalculateWorkerCount()
        {
            // Cloud mode is detected solely by the environment variable being non-empty.
            bool isCloud = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BELTEREL_MOBS_CLOUD"));
            bool ecoMode = false;

            if (ecoMode)
            {
                TimeSpan now = DateTime.Now.TimeOfDay;
                ecoMode = ecoModeStart <= now && now <= ecoModeEnd;
            }

            // When ecoMode is false and there are 8 logical processors, the cloud case gives 5
            // jobs, 8 users and 16 items in parallel; otherwise users are capped at min(8, 4) = 4
            // and items at min(8, 8) = 8, with the job limit unchanged.
            if (isCloud)
            {
                ParallelJobWorker = ecoMode ? 3 : ParallelJobWorkerDefault;
                ParallelUserWorker = ecoMode ? ParallelUserWorkerDefault / 2 : ParallelUserWorkerDefault;
                ParallelItemWorkers = ecoMode ? ParallelItemWorkersDefault / 2 : ParallelItemWorkersDefault;
            }
            else
            {
                ParallelUserWorker = ecoMode ? Math.Min(Environment.ProcessorCount, 2) : Math.Min(Environment.ProcessorCount, 4);
                ParallelItemWorkers = ecoMode ? Math.Min(Environment.ProcessorCount, 2) : Math.Min(Environment.ProcessorCount, 8);
            }

            Logger.Debug($"Eco: {ecoMode}, Cloud: {isCloud}, Worker: {ParallelJobWorker}, uWorker: {ParallelUserWorker}, iWorker: {ParallelItemWorkers}");
        }

        /// <summary>
        /// CancelAsync only sets the BackgroundWorker's pending flag; the parallel loops stop
        /// through cancelToken, whose cancellation makes their next iteration throw
        /// OperationCanceledException.
        /// </summary>
        public void StopSync()
        {
            Worker.CancelAsync();
            cancelToken.Cancel();
        }

        /// <summary>
        /// Runs one pass: it requests jobs, then nests three Parallel.ForEach levels (jobs, users
        /// of a job, changed items of a user) under the limits from CalculateWorkerCount. Each
        /// level cleans up its own caches in finally blocks, and the outermost finally clears all
        /// shared managers and caches even after cancellation.
        /// </summary>
        private void DoSync(object sender, DoWorkEventArgs e)
        {
            // Nothing to do when both address and activity sync are switched off; no jobs are
            // requested in that case.
            if (!SyncSettings.SyncAddress && !SyncSettings.SyncAkt) return;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            RequestWebJobs();
            // When the list is null or empty the pass ends here, so the cache clearing in the
            // finally below does not run.
            if (webJobs == null || webJobs.Count == 0)
            {
                Logger.Warn("Für die von Ihnen hinterlegten Daten wurden keine freigeschalteten Postfächer gefunden.");
            }
            else
            {
                ParallelOptions jobParallelOptions = new ParallelOptions
                {
                    MaxDegreeOfParallelism = ParallelJobWorker,
                    CancellationToken = cancelToken.Token
                };
                try
                {
                    // These counters only feed the trace messages; Interlocked keeps them
                    // consistent across threads.
                    int jobWorkerCount = 0;
                    int userWorkerCount = 0;

                    Parallel.ForEach(webJobs, jobParallelOptions, job =>
                    {
                        Interlocked.Increment(ref jobWorkerCount);
                        // Checked before the try, so a cancellation here leaves the job loop
                        // instead of being logged as a job error.
                        jobParallelOptions.CancellationToken.ThrowIfCancellationRequested();

                        Logger.Trace("Current Active JobWorkerThreads : " + jobWorkerCount);
                        try
                        {
                            // Builds the job's user list and database details; if this throws, the
                            // whole job is logged and skipped.
                            SynchronisationJob syncJob = davConnector.Authenticator.Initialize(job, SyncSettings);
                            Logger.Info($"[{job.Database}] Synchronisationsjob wird gestartet. Anzahl Benutzer: {syncJob.Users.Count}");

                            try
                            {
                                // Cloud jobs pass the job's own database server and credentials to
                                // ElneVik.CheckXTables, local jobs pass those of the Dev DAL; a
                                // failure here is logged and the job still continues.
                                if (syncJob.IsCloud)
                                {
                                    ElneVik.CheckXTables(syncJob.DbModel.Server.ServerName, syncJob.DbModel.Name, syncJob.DbModel.Server.User, syncJob.DbModel.Server.Password);
                                }
                                else
                                {
                                    ElneVik.CheckXTables(Dev.Dal.DatabaseServer, Dev.Dal.DatabaseName, Dev.Dal.DatabaseUser, Dev.Dal.DatabasePassword);
                                }
                            }
                            catch (Exception connex)
                            {
                                Logger.Error(connex);
                            }


                            // New options per job, but the same token, so StopSync reaches every
                            // nesting level.
                            ParallelOptions userParallelOptions = new ParallelOptions { MaxDegreeOfParallelism = ParallelUserWorker, CancellationToken = cancelToken.Token };
                            Parallel.ForEach(syncJob.Users, userParallelOptions, user =>
                            {
                                Interlocked.Increment(ref userWorkerCount);
                                userParallelOptions.CancellationToken.ThrowIfCancellationRequested();
                                ElneVik elneVik = null;
                                Logger.Trace("Current Active UserWorkerTheads: " + userWorkerCount);
                                try
                                {
                                    // user.LastChange.Value needs LastChange to be set; if it is
                                    // null, this throws and is caught below as a user error.
                                    Logger.Info(
                                        $"{Helper.FormatUserPrefix(user)} Änderungen für Benutzer zwischen " +
                                        $"dem {user.LastChange.Value.ToLocalTime()} und dem {DateTime.Now} werden gesucht...");

                                    // Each user gets its own ElneVik and DAL, shared by the
                                    // address and appointment tasks below and disposed in the
                                    // finally block.
                                    elneVik = new ElneVik(syncJob, user.Username);
                                    // Taken before any data is read, so changes made while this
                                    // user syncs fall after the stamp and are picked up by the
                                    // next pass.
                                    var syncStamp = DateTime.UtcNow;

                                    // Runs one sync method and turns its exception into a log
                                    // entry plus a reset stamp, so one kind failing does not stop
                                    // the other.
                                    Action<string, SyncMode, Action<SyncUser, DateTime, DateTime, DateTime, SyncMode, ElneVik>> wrapper = (type, syncMode, executer) =>
                                    {
                                        try
                                        {
                                            executer(user, user.LastChange.Value, SyncSettings.AktivityFrom, SyncSettings.AktivityTo, syncMode, elneVik);
                                        }
                                        catch (Exception internalEx)
                                        {
                                            // Marks this user's pass as failed; the check after
                                            // WaitAll then leaves the server-side stamp unchanged,
                                            // so the same range is covered again next time.
                                            syncStamp = DateTime.MinValue;
                                            Logger.Error(internalEx, $"{Helper.FormatUserPrefix(user)} Beim Synchronisieren {type} ist ein Fehler aufgetreten");
                                        }
                                    };

                                    // Addresses and appointments run concurrently on the shared
                                    // ElneVik; since the wrapper catches everything, WaitAll
                                    // returns normally once both finish.
                                    Task.WaitAll(Task.Run(() => wrapper("der Adressen", SyncSettings.SyncModeAd, SyncAddresses)), Task.Run(() => wrapper("des Kalenders", SyncSettings.SyncModeAkt, SyncAppointments)));
                                    if (syncStamp != DateTime.MinValue)
                                    {
                                        davConnector.Authenticator.UpdateSyncStamp(user, SyncSettings.SyncAPIUser, syncStamp);
                                    }
                                }
                                catch (Exception exUser)
                                {
                                    Logger.Error(exUser, $"{Helper.FormatUserPrefix(user)} Beim Synchronisieren ist ein Fehler aufgetreten");
                                }
                                finally
                                {
                                    // Runs for success and failure alike, freeing per-user clients
                                    // and caches and disposing the DAL so connections are not held
                                    // across users.
                                    ClientManager.RemoveByUser(user);
                                    ElneVikCaching.RemoveByUser(user);

                                    if (elneVik?.Dal != null)
                                    {
                                        SyncDalCache.ClearByDal(elneVik.Dal);
                                        elneVik.Dal.Dispose();
                                    }
                                    elneVik = null;
                                }

                                Interlocked.Decrement(ref userWorkerCount);
                            }
                            );
                        }
                        catch (Exception exJob)
                        {
                            Logger.Error(exJob, $"[{job.Database}] Bei der Jobinitialisierung für den Job  ist ein Fehler aufgetreten");
                        }
                        finally
                        {
                            // Per-database caches are dropped once all users of the job are done.
                            ElneVikCaching.RemoveByDatabase(job.Database);
                            ConverterCaching.RemoveByDatabase(job.Database);
                        }

                        Interlocked.Decrement(ref jobWorkerCount);
                    }
                    );
                }
                catch (OperationCanceledException)
                {
                    // Cancellation from StopSync ends up here and is logged as information, not as
                    // an error.
                    Logger.Info("Synchronisationsprozess abgebrochen");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Fehler beim Synchronisieren");
                }
                finally
                {
                    // Static managers and caches are cleared after every pass that had jobs, so
                    // the next pass starts without state from this one.
                    AuthManager.ClearAll();
                    ClientManager.ClearAll();
                    ElneVikCaching.ClearAll();
                    ConverterCaching.ClearAll();

                    sw.Stop();
                    Logger.Info("Synchronisationsprozess beendet. -> " + sw.ElapsedMilliseconds);
                }
            }
        }

        /// <summary>
        /// Syncs one user's contacts: it reads both sides, stops if the local set is over the
        /// limit, diffs them with CompareLists, applies each change in parallel and then advances
        /// the address token. Per-item exceptions are caught inside the loop, so they do not
        /// prevent the token update at the end.
        /// </summary>
        public void SyncAddresses(SyncUser syncUser, DateTime lastSyncTime, DateTime syncRangeFrom, DateTime syncRangeTo, SyncMode syncModeAd, ElneVik elneVik)
        {
            if (!SyncSettings.SyncAddress) return;

            int ffAddressCount = 0;

            // A LastChange equal to the system minimum marks an account that is synced for the
            // first time or was reset; all its address mapping rows are then deleted, and the flag
            // is passed on to the web read.
            bool isFirstTryUpdate = syncUser.LastChange == Misc.SystemDateTimeMinValue;
            if (isFirstTryUpdate)
            {
                //Log
                Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Konto wird zurückgesetzt...");
                //clear all
                elneVik.MobileSyncDao.Address.DeleteAllEntriesForRightUserId(syncUser.BaikalAccount);
            }
            //get data
            Logger.Trace($"{Helper.FormatUserPrefix(syncUser)} Webserver-Adressen werden eingelesen...");
            List<AddressSyncModel> webAddresses = davConnector.GetContacts(syncUser, isFirstTryUpdate);
            Logger.Trace($"{Helper.FormatUserPrefix(syncUser)} BELTEREL-Adressen werden eingelesen...");
            // The web list is read first because the local read takes it as input; ffAddressCount
            // is filled through the ref parameter and is the number the limit check uses.
            List<AddressSyncModel> ffAddresses = elneVik.GetAddresses(syncUser, syncRangeFrom, syncRangeTo, ref ffAddressCount, webAddresses);
            //Log Counts
            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Anzahl Adressen in BELTEREL ({(isFirstTryUpdate ? "Initial" : "Update")}): {ffAddressCount}");

            // Over the limit the method returns before diffing and before the address token is
            // updated, so none of this user's addresses are synced in this pass.
            if (SkipWhenAddressCountGreaterOrEqualsThen(ffAddressCount, syncUser, elneVik))
            {
                return;
            }

            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Anzahl Adressänderungen auf dem Webserver: {webAddresses.Count}");

            // One DAV client per user from ClientManager, shared by all item workers below; DoSync
            // removes it after the user finishes.
            var DavClient = ClientManager.GetByUser(syncUser);
            // CompareLists returns only entries whose type is not Skip and whose LastChange is at
            // or after lastSyncTime.
            var diffAddressList = CompareLists(syncUser, ffAddresses, webAddresses, lastSyncTime, syncModeAd);

            //SYNC
            if (diffAddressList.Count == 0)
            {
                Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Keine Änderungen zu synchronisieren...");
            }
            else
            {
                Logger.Trace($"{Helper.FormatUserPrefix(syncUser)} Beginne Datenabgleich - Anzahl zu synchronisierender Kontakte: " + diffAddressList.Count);
            }

            ParallelOptions syncAddressParallelOptions = new ParallelOptions { MaxDegreeOfParallelism = ParallelItemWorkers, CancellationToken = cancelToken.Token };

            Parallel.ForEach(diffAddressList, syncAddressParallelOptions, model =>
            {
                syncAddressParallelOptions.CancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // Entries marked Skip or blocked by the sync mode are left untouched,
                    // including their mapping row.
                    if (IsSyncEntrySkippable(syncModeAd, model.SyncType))
                        return;

                    switch (model.SyncType)
                    {
                        case SyncType.AddLeft:
                            // A null result means the converter found nothing to change, so
                            // neither side nor the mapping is written.
                            Address leftItem = adConverter.ConvertToLeftItem(model, DavClient, elneVik, null);

                            // An empty LeftItemId means no local address exists yet; otherwise the
                            // web contact belongs to an existing address, and the true flag passed
                            // to SaveAddress handles that case.
                            bool isNewAd = model.LeftItemId == Guid.Empty;
                            if (leftItem == null)
                            {
                                Logger.Trace(
                                    $"{Helper.FormatUserPrefix(syncUser)} Adresse wird nicht aktualisiert, da keine Änderung festgestellt wurde. [AddLeft]");
                                return;
                            }

                            model.SetLeftEntity(leftItem);
                            if (isNewAd)
                            {
                                Logger.Info(
                                    $"{Helper.FormatUserPrefix(syncUser)} Adresse wird in BELTEREL hizugefügt: {model.RightItemId} - {(model.LeftEntity.Value as Address).FullAddressDetailsString}");
                                elneVik.SaveAddress(model, syncUser, false);
                            }
                            else
                            {
                                Logger.Info(
                                    $"{Helper.FormatUserPrefix(syncUser)} Adressmerkmal wird in BELTEREL hizugefügt: {model.RightItemId} - {(model.LeftEntity.Value as Address).FullAddressDetailsString}");
                                elneVik.SaveAddress(model, syncUser, true);
                            }
                            // The mapping row is saved after the write, so the next pass sees this
                            // pair as linked.
                            elneVik.MobileSyncDao.Address.Save(model, syncUser);
                            break;
                        case SyncType.AddRight:
                            // The vCard is built from the local entity and then pushed with
                            // SaveContact.
                            model.VCard = adConverter.ConvertToRightItem(model, DavClient, elneVik.Dal);

                            Logger.Info(
                                $"{Helper.FormatUserPrefix(syncUser)} Adresse wird dem Webserver hizugefügt: {model.LeftItemId} - {(model.LeftEntity.Value as Address).FullAddressDetailsString}");
                            davConnector.SaveContact(model, syncUser);
                            elneVik.MobileSyncDao.Address.Save(model, syncUser);
                            break;
                        case SyncType.DeleteRight:
                        case SyncType.DeleteLeft:
                            // DeleteLeft is handled on the local side through ElneVik and
                            // DeleteRight on the web through the connector; either way the mapping
                            // row is deleted afterwards.
                            bool isLeftSelfDeletion = model.SyncType == SyncType.DeleteLeft;
                            Logger.Info(
                                $"{Helper.FormatUserPrefix(syncUser)} {(isLeftSelfDeletion ? "Adressmerkmal wird in BELTEREL" : "Adresse wird im Webserver")} entfernt: " +
                                $"{(isLeftSelfDeletion ? model.LeftItemId.ToString() : model.RightItemId)}");
                            if (isLeftSelfDeletion)
                            {
                                elneVik.DeleteAddress(model, syncUser);
                            }
                            else
                            {
                                davConnector.DeleteContact(model, syncUser);
                            }

                            // RightUserId is set to the account first because the mapping delete
                            // uses it as a key together with LeftItemId.
                            model.RightUserId = syncUser.BaikalAccount;
                            elneVik.MobileSyncDao.Address.DeleteByRightUserIdAndLeftItemId(model.RightUserId, model.LeftItemId);
                            break;
                        case SyncType.UpdateLeft:
                        case SyncType.UpdateRight:
                            bool isLeftUpdate = model.SyncType == SyncType.UpdateLeft;

                            if (isLeftUpdate)
                            {
                                // Null again means no detectable change, and the item is dropped
                                // without saving.
                                Address leftItemUpdate = adConverter.ConvertToLeftItem(model, DavClient, elneVik, null);
                                if (leftItemUpdate == null)
                                {
                                    Logger.Info(
                                        $"{Helper.FormatUserPrefix(syncUser)} Adresse wird nicht aktualisiert, da keine Änderung festgestellt wurde.");
                                    return;
                                }
                                model.SetLeftEntity(leftItemUpdate);
                            }
                            else
                            {
                                model.VCard = adConverter.ConvertToRightItem(model, DavClient, elneVik.Dal);
                                if (model.VCard == null)
                                {
                                    Logger.Info(
                                        $"{Helper.FormatUserPrefix(syncUser)} Adresse wird nicht aktualisiert, da keine Änderung festgestellt wurde.");
                                    return;
                                }
                            }

                            string logEntry = $"{(isLeftUpdate ? model.LeftItemId.ToString() : model.RightItemId)} - {(model.LeftEntity.Value as Address).FullAddressDetailsString}";
                            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Adresse wird {(isLeftUpdate ? "in BELTEREL" : "im Webserver")} aktualisiert: {logEntry}");

                            if (isLeftUpdate)
                            {
                                // Keeps LeftItemId in step with the DSN of the entity the
                                // converter produced, before both the local save and the mapping
                                // save.
                                model.LeftItemId = model.LeftEntity.Value.DSN;
                                elneVik.SaveAddress(model, syncUser, false);
                            }
                            else
                            {
                                davConnector.SaveContact(model, syncUser);                                
                            }

                            elneVik.MobileSyncDao.Address.Save(model, syncUser);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"{Helper.FormatUserPrefix(syncUser)} Bei der Synchronisation des Datensatzes: {model.LeftItemId} ist ein Fehler aufgetreten");
                }
            }
            );

            // Runs after the loop even when individual items failed, because their exceptions are
            // caught per item.
            davConnector.Authenticator.UpdateAddressToken(syncUser, SyncSettings.SyncAPIUser);
            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Adressdaten für Benutzer erfolgreich synchronisiert");
        }

        /// <summary>
        /// Same flow as SyncAddresses for activities, without the count limit; the converters
        /// receive activity type, done-flag and subject settings from SyncSettings.
        /// </summary>
        public void SyncAppointments(SyncUser syncUser, DateTime lastSyncTime, DateTime syncRangeFrom, DateTime syncRangeTo, SyncMode syncModeAkt, ElneVik elneVik)
        {
            if (!SyncSettings.SyncAkt) return;

            // Same reset rule as for addresses: a LastChange equal to the system minimum deletes
            // all appointment mapping rows of the account.
            bool isFirstTryUpdate = syncUser.LastChange == Misc.SystemDateTimeMinValue;
            if (isFirstTryUpdate)
            {
                //Log
                Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Konto wird zurückgesetzt...");
                //clear all
                elneVik.MobileSyncDao.Appointment.DeleteAllEntriesForRightUserId(syncUser.BaikalAccount);
            }
            //get webdata
            Logger.Trace($"{Helper.FormatUserPrefix(syncUser)} Webserver-Termine werden eingelesen...");
            List<AppointmentSyncModel> webAppointments = davConnector.GetAppointments(syncUser, isFirstTryUpdate);
            //get ffdata
            Logger.Trace($"{Helper.FormatUserPrefix(syncUser)} BELTEREL-Termine werden eingelesen...");
            // Like the address read, the local activity read takes the web list as input.
            List<AppointmentSyncModel> ffAppointments = elneVik.GetAppointments(syncUser, syncRangeFrom, syncRangeTo, webAppointments);
            //Log Counts
            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Anzahl Termine in BELTEREL ({(isFirstTryUpdate ? "Initial" : "Update")}) : {ffAppointments.Count}");
            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Anzahl Terminänderungen auf dem Webserver: {webAppointments.Count}");

            var diffAppointmentsList = CompareLists(syncUser, ffAppointments, webAppointments, lastSyncTime, syncModeAkt);

            //SYNC
            if (diffAppointmentsList.Count == 0)
            {
                Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Keine Änderungen zu synchronisieren...");
            }
            else
            {
                Logger.Trace($"{Helper.FormatUserPrefix(syncUser)} Beginne Datenabgleich - Anzahl zu synchronisierender Datensätze: {diffAppointmentsList.Count}");
            }

            var DavClient = ClientManager.GetByUser(syncUser);

            ParallelOptions syncAppointmentsOptions = new ParallelOptions { MaxDegreeOfParallelism = ParallelItemWorkers, CancellationToken = cancelToken.Token };

            Parallel.ForEach(diffAppointmentsList, syncAppointmentsOptions, model =>
            {
                syncAppointmentsOptions.CancellationToken.ThrowIfCancellationRequested();
                try
                {
                    if (IsSyncEntrySkippable(syncModeAkt, model.SyncType))
                        return;
                    switch (model.SyncType)
                    {
                        case SyncType.AddLeft:
                            // A null result means no change; an empty LeftItemId separates a new
                            // activity from adding the characteristic to an existing one.
                            Activity leftItem = appConverter.ConvertToLeftItem(model, DavClient, elneVik, SyncSettings.AllowSetDone, SyncSettings.AktivityTypeIntern, SyncSettings.AktivityTypeExtern, "__FFDATA__", " | ");

                            bool isNewApp = model.LeftItemId == Guid.Empty;
                            if (leftItem == null)
                            {
                                Logger.Trace(
                                    $"{Helper.FormatUserPrefix(syncUser)} Termin wird nicht aktualisiert, da keine Änderung festgestellt wurde. [AddLeft]");
                                return;
                            }

                            model.SetLeftEntity(leftItem);
                            if (isNewApp)
                            {
                                Logger.Info(
                                    $"{Helper.FormatUserPrefix(syncUser)} Termin wird in BELTEREL hizugefügt: {model.RightItemId} - {(model.LeftEntity.Value as Activity).Subject}");
                                elneVik.SaveAppointment(model, syncUser, false);
                            }
                            else
                            {
                                Logger.Info(
                                    $"{Helper.FormatUserPrefix(syncUser)} Terminmerkmal wird in BELTEREL hizugefügt: {model.RightItemId} - {(model.LeftEntity.Value as Activity).Subject}");
                                elneVik.SaveAppointment(model, syncUser, true);
                            }
                            elneVik.MobileSyncDao.Appointment.Save(model, syncUser);
                            break;
                        case SyncType.AddRight:
                            // Builds the calendar item sent by SaveAppointment from the local
                            // activity.
                            model.DDayAppointment = appConverter.ConvertToRightItem(
                                model, DavClient, elneVik,
                                SyncSettings.IncludeTypeInSubject,
                                true, true, " | ", "__FFDATA__", false, true, true, true);

                            Logger.Info(
                                $"{Helper.FormatUserPrefix(syncUser)} Termin wird dem Webserver hizugefügt: {model.LeftItemId} - {(model.LeftEntity.Value as Activity).Subject}");
                            davConnector.SaveAppointment(model, syncUser);
                            elneVik.MobileSyncDao.Appointment.Save(model, syncUser);
                            break;
                        case SyncType.DeleteRight:
                        case SyncType.DeleteLeft:
                            // DeleteLeft is handled through ElneVik and DeleteRight through the
                            // connector; the mapping row is then removed.
                            bool isLeftSelfDeletion = (model.SyncType == SyncType.DeleteLeft);
                            Logger.Info(
                                $"{Helper.FormatUserPrefix(syncUser)} {(isLeftSelfDeletion ? "Terminmerkmal wird in BELTEREL" : "Termin wird im Webserver")} entfernt: {(isLeftSelfDeletion ? model.LeftItemId.ToString() : model.RightItemId)}");
                            if (isLeftSelfDeletion)
                            {
                                elneVik.DeleteAppointment(model, syncUser);
                            }
                            else
                            {
                                davConnector.DeleteAppointment(model, syncUser);
                            }
                            // Locates the mapping row by the model's current RightUserId and
                            // LeftItemId.
                            elneVik.MobileSyncDao.Appointment.DeleteByRightUserIdAndLeftItemId(model.RightUserId, model.LeftItemId);
                            break;
                        case SyncType.UpdateLeft:
                        case SyncType.UpdateRight:
                            bool isLeftUpdate = model.SyncType == SyncType.UpdateLeft;

                            if (isLeftUpdate)
                            {
                                Activity leftItemUpdate = appConverter.ConvertToLeftItem(model, DavClient, elneVik, SyncSettings.AllowSetDone, SyncSettings.AktivityTypeIntern, SyncSettings.AktivityTypeExtern, "__FFDATA__", " | ");
                                if (leftItemUpdate == null)
                                {
                                    Logger.Trace(
                                        $"{Helper.FormatUserPrefix(syncUser)} Termin wird nicht aktualisiert, da keine Änderung festgestellt wurde. ");
                                    return;
                                }
                                model.SetLeftEntity(leftItemUpdate);

                                Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Termin wird in BELTEREL aktualisiert: {model.LeftItemId} - {(model.LeftEntity.Value as Activity).Subject}");
                                // Aligns LeftItemId with the saved entity's DSN before the local
                                // save and the mapping save below.
                                model.LeftItemId = model.LeftEntity.Value.DSN;
                                elneVik.SaveAppointment(model, syncUser, false);
                            }
                            else
                            {
                                model.DDayAppointment = appConverter.ConvertToRightItem(model, DavClient, elneVik, SyncSettings.IncludeTypeInSubject, true, true, " | ", "__FFDATA__", false, true, true, true);

                                // A null calendar item means no change, and nothing is written for
                                // this entry.
                                if (model.DDayAppointment == null)
                                {
                                    Logger.Trace(
                                        $"{Helper.FormatUserPrefix(syncUser)} Termin wird nicht aktualisiert, da keine Änderung festgestellt wurde. ");
                                    return;
                                }

                                Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Termin wird im Webserver aktualisiert: {model.RightItemId} - {(model.LeftEntity.Value as Activity).Subject}");
                                davConnector.SaveAppointment(model, syncUser);
                            }
                            elneVik.MobileSyncDao.Appointment.Save(model, syncUser);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"{Helper.FormatUserPrefix(syncUser)} Bei der Synchronisation des Datensatzes: {model.LeftItemId} ist ein Fehler aufgetreten");
                }
            }
            );
            // Advanced after the loop regardless of per-item failures, which are caught inside it.
            davConnector.Authenticator.UpdateCalendarToken(syncUser, SyncSettings.SyncAPIUser);
            Logger.Info($"{Helper.FormatUserPrefix(syncUser)} Termindaten für Benutzer erfolgreich synchronisiert");
        }

        /// <summary>
        /// Skip is always blocked; ImportLeft blocks the three Left types and ImportRight the three
        /// Right types. Example: ImportLeft with UpdateRight returns false, so the web side is
        /// updated; under any other mode only Skip is blocked.
        /// </summary>
        private bool IsSyncEntrySkippable(SyncMode syncMode, SyncType modelSyncType)
        {
            if (modelSyncType == SyncType.Skip) return true;
            switch (syncMode)
            {
                case SyncMode.ImportLeft:
                    if (modelSyncType == SyncType.AddLeft
                        || modelSyncType == SyncType.UpdateLeft
                        || modelSyncType == SyncType.DeleteLeft)
                        return true;
                    break;
                case SyncMode.ImportRight:
                    if (modelSyncType == SyncType.AddRight
                        || modelSyncType == SyncType.UpdateRight
                        || modelSyncType == SyncType.DeleteRight)
                        return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns false when addressCount is at most maxAddressCount, so 5000 proceeds and 5001 is
        /// skipped. Above the limit it tries to leave a warning activity for the user and returns
        /// true even if that attempt throws.
        /// </summary>
        private bool SkipWhenAddressCountGreaterOrEqualsThen(int addressCount, SyncUser syncUser, ElneVik elnevik, int maxAddressCount = 5000)
        {
            if (addressCount <= maxAddressCount)
            {
                return false;
            }

            try
            {
                // Without a current user no note is written, but the sync is still skipped.
                if (elnevik.CurrentUser != null)
                {
                    // use SQL request here directly, because performance is extremly poor if using regular join entity through generic code.
                    var amountOfExistingActivitiesRequestFilter = $"SELECT * FROM AKT WHERE STICHWORT2 = 'Sync-Note: {elnevik.CurrentUser.DSN.ToString("B")}' AND " +
                                                                  $"((ERLEDIGT = 0 AND EXISTS (SELECT DSN FROM aktmkm WHERE aktmkm.link_dsn = AKT.DSN and aktmkm.mkm_dsn in ('{string.Join("','", elnevik.CurrentUser.ToDoListCharacteristicDsnList)}'))) or cast(ANGELEGT as date) = cast(getdate() as date))";
                    // The query counts earlier warning notes for this user, matched by the keyword
                    // marker, that are either still open and carry one of the user's to-do
                    // characteristics or were created today; a new note is written only when none
                    // exist, so at most one per day and none while an open one remains.
                    var sqlCommand = new SqlCommand(amountOfExistingActivitiesRequestFilter);
                    var count = elnevik.Dal.Activity.GetByCommand(sqlCommand).Count;


                    if (count == 0)
                    {
                        //not done and no other activty for this user created today, so we need to create a note now (or the day before if sync was not running at the day transition)

                        // set to reminder type if exists, but not to meeting type, hence reminder is special e-Mail blue icon entry. 
                        com.belterel.models.ActivityType activityType = elnevik.Dal.ActivityType.GetById(new Guid("10000200-0000-4072-0011-00001B3B30F6"));
                        //if not, fetch first type from list
                        if (activityType == null)
                        {
                            activityType = elnevik.Dal.ActivityType.GetById(new Guid("10000100-0000-0202-0011-00001B3B30F6"));
                        }
                        //if still not, fetch another type from list
                        if (activityType == null)
                        {
                            activityType = elnevik.Dal.ActivityType.GetByName("interne Nachricht");
                        }
                        //if still not, fetch another type
                        if (activityType == null)
                        {
                            activityType = elnevik.Dal.ActivityType.GetByName("Notiz");
                        }
                        //if still not, give up and leave default 
                        if (activityType == null)
                        {
                            activityType = elnevik.Dal.ActivityType.GetAll().FirstOrDefault();
                        }

                        // If no activity type can be found at all, no note is written.
                        if (activityType != null)
                        {
                            // create note
                            var note = elnevik.Dal.Activity.NewEntity(activityType.DSN);
                            note.Subject = "Überschreitung der zulässigen Synchronisationsmenge!";
                            note.Note = $"Derzeit synchronisieren Sie {addressCount} Adressdatensätze. " +
                                        "Die Anzahl ist auf maximal 5000 Adressen beschränkt. " +
                                        "Bitte reduzieren Sie die Anzahl an Adressen mit ihren Synchronisationsmerkmalen oder deaktivieren Sie Ihren Benutzer in der Baikal Weboberfläche! " +
                                        "Diese Aktivität wird solange täglich automatisch erzeugt, bis Sie Ihre Adressanzahl reduziert oder Ihren Benutzer deaktiviert haben.";
                            // The same marker the count query matches, which ties later passes to
                            // this note.
                            note.Keywords2 = $"Sync-Note: {elnevik.CurrentUser.DSN.ToString("B")}";
                            
                            // Attaching the user's to-do characteristics makes the note match the
                            // EXISTS part of the count query for as long as it stays open.
                            var request = new SqlCommand($"SELECT * FROM MKM WHERE DSN IN ('{string.Join("','", elnevik.CurrentUser.ToDoListCharacteristicDsnList)}')");
                            var list = elnevik.Dal.Characteristic.GetByCommand(request);
                            if (list.Count > 0)
                            {
                                note.Characteristics.Value.AddRange(list);
                            }

                            elnevik.Dal.Activity.Save(note);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return true;
        }

        /// <summary>
        /// Assigns a SyncType to each entry and returns the ones to apply. The first pass walks the
        /// local list; the second appends web entries with status OK and no local match as AddLeft,
        /// which changes the caller's leftList. The result drops Skip entries and any whose
        /// LastChange is before from.
        /// </summary>
        private List<T> CompareLists<T>(SyncUser syncUser, List<T> leftList, List<T> rightList, DateTime from, SyncMode syncMode)
            where T : BaseSyncModel
        {
            foreach (T leftModel in leftList)
            {
                try
                {
                    // Entries without FoundInX go to the else branch and become AddRight, stamped
                    // with the current time so they pass the final filter.
                    if (leftModel.FoundInX)
                    {
                        // A DeleteRight set before this method gets a synthetic DAV element so the
                        // delete has a target href, and a current stamp so it survives the filter.
                        if (leftModel.SyncType == SyncType.DeleteRight)
                        {
                            leftModel.DavElement = GetRightElement(syncUser, Misc.SystemDateTimeMinValue, leftModel);
                            leftModel.LastChange = DateTime.UtcNow;
                            continue;
                        }

                        // No local entity is loaded, so there is nothing to compare or push.
                        if (leftModel.LeftEntity.Value == null)
                        {
                            leftModel.SyncType = SyncType.Skip;
                            continue;
                        }

                        //Equal found - no lastchance check for now
                        T rightModel = rightList.FirstOrDefault(p =>
                            string.Equals(p.RightItemId, leftModel.RightItemId, StringComparison.OrdinalIgnoreCase));

                        // Matching is by RightItemId, case-insensitive, first match wins. With no
                        // web counterpart the item is pushed only if the local record changed
                        // after the user's last sync, compared in local time: last sync 08:00 and
                        // Modified 09:30 gives UpdateRight, Modified 07:00 stays Skip.
                        if (rightModel == null)
                        {
                            leftModel.SyncType = SyncType.Skip;
                            if (leftModel.LeftEntity.Value is MainBaseModel ad &&
                                ad.Modified > syncUser.LastChange.Value.ToLocalTime())
                            {
                                //sync only in parent direction if 
                                //lastchanged is after last sync
                                // left entity is not being deleted on right side
                                leftModel.DavElement = GetRightElement(syncUser, ad.Modified, leftModel);
                                leftModel.SyncType = SyncType.UpdateRight;
                            }
                            continue;
                        }

                        // A web entry without a DAV element, or with any other status, leaves the
                        // SyncType as it was.
                        if (rightModel.DavElement != null)
                        {
                            if (rightModel.DavElement.Status == System.Net.HttpStatusCode.OK)
                            {
                                leftModel.DavElement = rightModel.DavElement;
                                ValidateSyncMode(leftModel, rightModel, syncMode);
                            }
                            else if (rightModel.DavElement.Status == System.Net.HttpStatusCode.NotFound)
                            {
                                // The web item is gone, so the local side is deleted, stamped with
                                // the current time to pass the filter.
                                leftModel.LastChange = DateTime.UtcNow;
                                leftModel.SyncType = SyncType.DeleteLeft;
                            }
                        }
                    }
                    else
                    {
                        leftModel.LastChange = DateTime.UtcNow;
                        leftModel.SyncType = SyncType.AddRight;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            foreach (T rightModel in rightList)
            {
                try
                {
                    // The null check keeps unlinked local entries from matching. Because matched
                    // web entries are appended to leftList, a second web entry with the same id
                    // matches the first one and is not added twice.
                    T leftModel = leftList.FirstOrDefault(p => p.RightItemId != null && string.Equals(p.RightItemId, rightModel.RightItemId, StringComparison.OrdinalIgnoreCase));
                    if (leftModel == null
                        && rightModel.DavElement != null
                        && rightModel.DavElement.Status == System.Net.HttpStatusCode.OK)
                    {
                        // Only web entries with status OK are imported; one with another status
                        // and no local counterpart is ignored.
                        rightModel.SyncType = SyncType.AddLeft;
                        rightModel.LastChange = DateTime.UtcNow;
                        leftList.Add(rightModel);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
            // Example: with from = 08:00, an entry stamped with the current time passes, while an
            // UpdateLeft whose LastChange became 07:00 in ValidateSyncMode is dropped.
            return leftList.Where(p => p.LastChange >= from).Where(s => s.SyncType != SyncType.Skip).ToList();
        }

        /// <summary>
        /// Builds a DAV element pointing at the item without a server round trip. Example:
        /// RightItemId "x.ics" for account "a" gives /dav.php/calendars/a/&lt;fixed
        /// collection&gt;/x.ics, and any other ending uses addressbooks; the status is always OK.
        /// </summary>
        private DavElement GetRightElement(SyncUser syncUser, DateTime ffModelLastModified, BaseSyncModel leftModel)
        {
            return new DavElement
            {
                Href = $"/dav.php/{(leftModel.RightItemId.EndsWith("ics", StringComparison.OrdinalIgnoreCase) ? "calendars" : "addressbooks")}/{syncUser.BaikalAccount}/BELTEREL/{leftModel.RightItemId}",
                DavName = leftModel.RightItemId,
                Modified = ffModelLastModified.ToUniversalTime(),
                Status = System.Net.HttpStatusCode.OK
            };
        }

        /// <summary>
        /// The newer side wins. If left is later, the result is UpdateRight and the right model
        /// gets the left stamp; otherwise UpdateLeft, and the left model takes the right stamp.
        /// Example: left 10:00 and right 11:00 gives UpdateLeft with the left LastChange set to
        /// 11:00.
        /// </summary>
        private void ValidateSyncMode(BaseSyncModel leftModel, BaseSyncModel rightModel, SyncMode syncMode)
        {
            if (leftModel.LastChange > rightModel.LastChange)
            {
                leftModel.SyncType = SyncType.UpdateRight;
                rightModel.LastChange = leftModel.LastChange;
            }
            else
            {
                leftModel.SyncType = SyncType.UpdateLeft;
                // On a tie, MasterLeft turns the result into UpdateRight, while MasterRight and
                // any other mode keep UpdateLeft; for example, both at 10:00 under MasterLeft
                // gives UpdateRight, and both stamps stay 10:00.
                if (leftModel.LastChange == rightModel.LastChange)
                {
                    if (syncMode == SyncMode.MasterLeft)
                    {
                        leftModel.SyncType = SyncType.UpdateRight;
                        rightModel.LastChange = leftModel.LastChange;
                    }
                    else if (syncMode == SyncMode.MasterRight)
                    {
                        leftModel.SyncType = SyncType.UpdateLeft;
                    }
                }
                leftModel.LastChange = rightModel.LastChange;
            }
        }
    }
}
