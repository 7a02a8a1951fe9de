using System;
using System.IO;
using com.belterel.crypt;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.utils.MSSQL.Models;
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

        /// <summary>
        /// A BELTEREL folder whose SQL\SQL.INI names this database, with the password coded as the desktop application codes it
        /// </summary>
        public string WriteBelteRelPath(string name)
        {
            var path = Path.Combine(_folder, name);
            Directory.CreateDirectory(Path.Combine(path, "SQL"));
            File.WriteAllLines(Path.Combine(path, "SQL", "SQL.INI"), new[]
            {
                "[LOGIN]", $"SERVERNAME={Server}", $"LOGINNAME={CrmDatabase.User}",
                $"PASSWORD={CodingStringBelteRel.EnCryptString(CrmDatabase.Password)}", $"DATABASENAME={CrmDatabase.Database}"
            });
            return path;
        }

        /// <summary>
        /// A sync job of the cloud kind that names this database
        /// </summary>
        public SynchronisationJob Job => new SynchronisationJob
        {
            DbModel = new DataBaseModel {Name = Database, Server = new ServerModel {ServerName = Server, User = User, Password = Password}}
        };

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
