using System;
using System.IO;
using System.Threading;
using Baikal;
using com.belterel.mobilesync;
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.configuration;
using CompanyService;
using MobileSyncService.Tests.DataAccess;
using Xunit;

namespace MobileSyncService.Tests.Sync
{
    /// <summary>
    /// All stand-ins in-process with the README's example: the CRM with the example data, Baikal with the accounts of
    /// anna and ben, the company service with the example jobs; and a JobWorker set up as the service sets it up
    /// </summary>
    public sealed class SyncEnvironment : IDisposable
    {
        public CrmDatabase Crm { get; } = new CrmDatabase(Path.Combine("sql", "ExampleData.sql"));
        public BaikalStandIn Baikal { get; }
        public CompanyServiceStandIn Company { get; }
        public JobWorker Worker { get; } = new JobWorker("1.0.0.0");
        public SyncSettings Settings { get; }

        /// <param name="onBelteRelPath">the service runs on a BELTEREL path: the company's jobs name no SQL server, the CRM is
        /// found through {path}/SQL/SQL.INI and the jobs are asked for by the company number of the basic settings</param>
        public SyncEnvironment(bool onBelteRelPath = false)
        {
            Baikal = BaikalStandIn.Start(0, Path.Combine(Crm.Folder, "baikal"), ("anna", "anna-pass"), ("ben", "ben-pass"));
            var data = Path.Combine(Crm.Folder, "company-data.json");
            File.WriteAllText(data, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example", "company-data.json"))
                                        .Replace("127.0.0.1,14333", onBelteRelPath ? "" : Crm.Server));
            Company = CompanyServiceStandIn.Start(0, data);
            Settings = new SyncSettings
            {
                BaikalUrl = Baikal.Url, CompanyServiceUrl = Company.Url, ServiceGroupNumber = "0", IntervalInMinutes = 1,
                SyncAPIUser = new SyncAPIUser {Username = "syncapi", Password = Misc.EncryptRJ256("api-secret")}
            };
            if (onBelteRelPath)
            {
                Settings.BelteRelPath = Crm.WriteBelteRelPath("belterel");
            }
        }

        /// <summary>
        /// One sync pass as the service runs it: Initialize, then the background worker until it completes
        /// </summary>
        public void Pass()
        {
            using (var done = new ManualResetEventSlim())
            {
                void Completed(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) => done.Set();
                Worker.Worker.RunWorkerCompleted += Completed;
                try
                {
                    Assert.True(Worker.Initialize(Settings));
                    Assert.True(Worker.StartAsync());
                    Assert.True(done.Wait(TimeSpan.FromSeconds(90)), "the sync pass did not end");
                }
                finally
                {
                    Worker.Worker.RunWorkerCompleted -= Completed;
                }
            }
            Thread.Sleep(1100);
        }

        public com.belterel.Dal Dal(string login = "anna") => Crm.NewDal(login);

        public void Dispose()
        {
            Company.Dispose();
            Baikal.Dispose();
            Crm.Dispose();
        }
    }
}
