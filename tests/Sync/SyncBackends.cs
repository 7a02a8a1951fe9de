using System;
using System.IO;
using Baikal;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.elnevik;
using MobileSyncService.Tests.DataAccess;

namespace MobileSyncService.Tests.Sync
{
    /// <summary>
    /// The CRM on the SQL Server stand-in with the X tables, and the Baikal stand-in with the accounts anna and ben
    /// </summary>
    public sealed class SyncBackends : IDisposable
    {
        public CrmDatabase Crm { get; } = new CrmDatabase();

        public BaikalStandIn Baikal { get; }

        public SyncBackends()
        {
            Baikal = BaikalStandIn.Start(0, Path.Combine(Crm.Folder, "baikal"), ("anna", "anna-pass"), ("ben", "ben-pass"));
            ElneVik.CheckXTables(Crm.Server, CrmDatabase.Database, CrmDatabase.User, CrmDatabase.Password);
        }

        public SynchronisationJob Job => Crm.Job;

        public CardDav.Client Client(string account)
        {
            var client = new CardDav.Client(account, account + "-pass");
            client.SetServer(Baikal.Url);
            return client;
        }

        public void Dispose()
        {
            Baikal.Dispose();
            Crm.Dispose();
        }
    }
}
