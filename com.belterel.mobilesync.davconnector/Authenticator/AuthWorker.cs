/*
 * Talks to the company web service on behalf of the sync process: it fetches sync jobs, prepares
 * them for a run, and reports the sync version, sync tokens and sync stamps back per user. Every
 * request goes through BaseQuery, which takes a bearer token from AuthManager and runs on
 * AuthManager's shared RestClient, so AuthManager.CompanyServiceUrl must be set before any call.
 * Job queries return null on failure, and the update methods only log their errors, so a failed
 * report does not stop a sync.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using RestSharp;
using Newtonsoft.Json;
using NLog;
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.artifacts.Models;
using System.Collections.Generic;
using System.Reflection;
using com.belterel.mobilesync.configuration;

namespace com.belterel.mobilesync.davconnector.Authenticator
{
    public class ResolveUriResponse
    {
        public string Uri { get; set; }
    }
    public class AuthWorker
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public AuthWorker()
        {
            // The callback is process-wide on ServicePointManager, so from here on HTTPS
            // connections in the process are accepted only when certificate validation raised no
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, error) =>
            {
                return error == SslPolicyErrors.None;
            };
        }

        public List<Job> AskForJobs(string companyID, SyncAPIUser apiUser, string ServiceGroupNumber = null)
        {
            // A company ID takes precedence, and the service group number is used only when the ID
            // is null or empty.
            if (!string.IsNullOrEmpty(companyID))
            {
                return Query($"/api/sync/byCompany/{companyID}",apiUser);
            }
            else
            {
                return Query($"/api/sync/byServiceGroup/{ServiceGroupNumber}", apiUser);
            }
        }
        public SynchronisationJob Initialize(Job job,SyncSettings settings)
        {
            var retJob = new SynchronisationJob();
            retJob.BelteRelPath = "";

            // Without a server name or database password, the job works against the configured
            // BelteRel path. Otherwise it gets a database model with the password decrypted, and
            // BelteRelPath stays empty.
            if (string.IsNullOrEmpty(job.Server) || string.IsNullOrEmpty(job.DbPassword))
            {
                retJob.BelteRelPath = settings.BelteRelPath;
            }
            else
            {
                retJob.DbModel = new utils.MSSQL.Models.DataBaseModel()
                {
                    Name = job.Database,
                    Server = new utils.MSSQL.Models.ServerModel()
                    {
                        ServerName = job.Server,
                        User = job.DbUser,
                        Password = Misc.DecryptRJ256(job.DbPassword)
                    }
                };
            }
            retJob.Users = ValidateAccount(job);
            return retJob;
        }
        public void UpdateSyncVersion(string CompanyId,SyncAPIUser apiUser)
        {
            if (string.IsNullOrEmpty(CompanyId))
                return;
            try
            {
                var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                var response = BaseQuery($"/api/company/{CompanyId}/updateSyncVersion/{ver}", apiUser, Method.POST);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.Error($"Update sync version failed: {response.ErrorMessage} - {response.Content}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        public void UpdateAddressToken(SyncUser user,SyncAPIUser apiUser)
        {
            try
            {
                var response = BaseQuery($"/api/user/{user.Id}/updateSyncToken?addressSyncToken={user.AddressSyncToken}",apiUser, Method.POST);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.Error($"Update Token failed: {response.ErrorMessage} - {response.Content}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        public void UpdateCalendarToken(SyncUser user,SyncAPIUser apiUser)
        {
            try
            {
                var url = $"/api/user/{user.Id}/updateSyncToken?calendarSyncToken={user.CalendarSyncToken}";
                var response = BaseQuery(url, apiUser, Method.POST);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.Trace($"Query: {url}");
                    Logger.Error($"Update Token failed: status: {response.StatusCode} - {response.ErrorMessage} - {response.Content}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        public void UpdateSyncStamp(SyncUser user, SyncAPIUser apiUser, DateTime syncStamp)
        {
            try
            {
                // The stamp is sent with a 24-hour clock and no time zone, so a time of 2:05:09 PM
                // is written as 14:05:09.
                var response = BaseQuery($"/api/user/{user.Id}/updateSyncStamp?syncStamp={syncStamp.ToString("yyyy-MM-dd HH:mm:ss")}", apiUser, Method.POST);
                if(response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.Error($"Update SyncStamp(lastChange) failed: {response.ErrorMessage} - {response.Content}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        private List<SyncUser> ValidateAccount(Job webServerJob)
        {
            // The filter is deferred. Parallel.ForEach evaluates it once and ToList evaluates it
            // again over webServerJob.Users, so the returned list holds the active users in their
            // original order.
            var allUserTasks = webServerJob.Users.Where(s => s.IsActive);

            System.Threading.Tasks.Parallel.ForEach(allUserTasks, (user) =>
            {
                try
                {
                    // If decryption throws, the error is logged and the user is still returned,
                    // with Password and LastChange left as they were.
                    user.Password = Misc.DecryptRJ256(user.Password);
                    // A missing LastChange is replaced by Misc.SystemDateTimeMinValue so that
                    // later comparisons get a value.
                    user.LastChange = user.LastChange.HasValue? user.LastChange.Value : Misc.SystemDateTimeMinValue;
                }
                catch(Exception ex)
                {
                    Logger.Error(ex,string.Format("[{0}/{1}] Fehler beim entschlüsseln des Passwords", webServerJob.Server, user.Username));
                }
            });
            return allUserTasks.ToList();
        }
        private List<Job> Query(string urlPart, SyncAPIUser apiUser,Method method = Method.GET)
        {
            try
            {
                var response = BaseQuery(urlPart, apiUser, method);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<List<Job>>(response.Content);
                }
                else
                {
                    Logger.Error($"Query failed: {response.ErrorMessage} - {response.Content}");
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
            // A non-OK status and any exception, including a failed login inside AuthManager, both
            // end here with null.
            return null;
        }
        private IRestResponse BaseQuery(string urlPart, SyncAPIUser apiUser,Method method = Method.GET)
        {
            var request = new RestRequest(urlPart, method);
            request.AddHeader("Accept", "application/json");
            // ResponseToken.ToString yields the bare token string, so the header reads Bearer
            // followed by the token.
            request.AddHeader("Authorization", $"Bearer {AuthManager.Get(apiUser)}");
            return AuthManager.RestClient.Execute(request);
        }
    }
}
