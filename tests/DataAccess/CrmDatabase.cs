using System;
using System.IO;
using SqlServer;

namespace MobileSyncService.Tests.DataAccess
{
    /// <summary>
    /// The SQL Server stand-in, started in-process on a free port with the CRM schema and the tests' own data
    /// </summary>
    public sealed class CrmDatabase : IDisposable
    {
        public const string User = "sa";
        public const string Password = "crm-test";
        public const string Database = "BELTEREL";

        private readonly string _folder;
        private readonly SqlServerStandIn _server;

        public CrmDatabase() : this(Path.Combine("DataAccess", "TestData.sql"))
        {
        }

        internal CrmDatabase(string dataScript)
        {
            _folder = Path.Combine(Path.GetTempPath(), "crm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            _server = SqlServerStandIn.Start(0, Path.Combine(_folder, Database + ".db"),
                                             Path.Combine(bin, "sql", "CrmSchema.sql"), Path.Combine(bin, dataScript));
        }

        public string Server => $"127.0.0.1,{_server.Port}";

        public string Folder => _folder;

        public com.belterel.Dal NewDal(string login = "anna", bool aclOff = true)
        {
            var dal = new com.belterel.Dal(Server, User, Password, Database, "tests");
            dal.Init(login);
            dal.AclOff = aclOff;
            return dal;
        }

        public void Dispose()
        {
            _server.Dispose();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
