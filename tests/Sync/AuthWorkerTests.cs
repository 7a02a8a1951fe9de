using System;
using System.IO;
using System.Threading;
using com.belterel.mobilesync.configuration;
using com.belterel.mobilesync.davconnector.Authenticator;
using CompanyService;
using Xunit;

namespace MobileSyncService.Tests.Sync
{
    [Collection("JobWorker")]
    public class AuthWorkerTests
    {
        [Fact]
        public void AJobRequestAfterTheTokensExpiryStillGetsTheJobs()
        {
            var data = Path.Combine(Path.GetTempPath(), "company-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example", "company-data.json"), data);
            using (var company = CompanyServiceStandIn.Start(0, data))
            {
                company.TokenLifetime = TimeSpan.FromSeconds(2);
                AuthManager.ClearAll();
                AuthManager.CompanyServiceUrl = company.Url;
                var worker = new AuthWorker();
                var apiUser = new SyncAPIUser {Username = "syncapi", Password = "api-secret"};

                Assert.Single(worker.AskForJobs(null, apiUser, "0"));
                Thread.Sleep(3000);
                Assert.Single(worker.AskForJobs(null, apiUser, "0"));
            }
            File.Delete(data);
        }

        [Fact]
        public void ASyncStartedAfterAStopRunsItsJobs()
        {
            using (var env = new SyncEnvironment())
            {
                env.Worker.StopSync();
                env.Pass();
                Assert.Equal(2, env.Baikal.Resources("anna", "addressbooks").Count);
            }
        }
    }
}
