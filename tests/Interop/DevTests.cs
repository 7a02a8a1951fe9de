using System;
using System.Data;
using System.IO;
using System.Reflection;
using com.belterel;
using com.belterel.utils.MSSQL.Models;
using MobileSyncService.Tests.DataAccess;
using Xunit;

namespace MobileSyncService.Tests.Interop
{
    public class DevTests : IClassFixture<CrmDatabase>
    {
        private readonly CrmDatabase _crm;

        public DevTests(CrmDatabase crm)
        {
            _crm = crm;
        }

        [Fact]
        public void InitByDatabaseModelGivesEachUserItsOwnCachedDal()
        {
            var server = new ServerModel {ServerName = _crm.Server, User = CrmDatabase.User, Password = CrmDatabase.Password};
            Dev.Init(new DataBaseModel {Server = server, Name = CrmDatabase.Database}, "devtests", "anna");
            Assert.Equal("anna", Dev.Username);

            var ben = Dev.ContextDal("ben");
            Assert.Equal("ben", ben.CurrentUserName);
            Assert.False(ben.AclOff);
            Assert.Same(ben, Dev.ContextDal("BEN"));
            Assert.Same(ben, Dev.ContextDal(Dev.Dal.Users.GetByLoginName("ben")));
            Assert.Equal("anna", Dev.Dal.CurrentUserName);
        }

        [Fact]
        public void InitByPathReadsSqlIniAndTheApiUrlAndWritesTheLog()
        {
            var path = _crm.WriteBelteRelPath("devpath");
            typeof(Dev).GetField("_apiBaseUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Dev).GetField("fflogger", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Dev.Init(new ByPathConfig {BelteRelPath = path, AppName = "devtests", LoginName = "ben"});

            Assert.Equal(path + Path.DirectorySeparatorChar, Dev.BelterelPath);
            Assert.Equal("ben", Dev.Username);
            Assert.Equal("http://127.0.0.1:5005/api", Dev.ApiBaseUrl);

            Dev.Logger().WriteLog("tests", "Synchronisation gestartet");
            var log = File.ReadAllText(Path.Combine(path, "system", "Controls", "devtests.log"));
            Assert.Contains("Synchronisation gestartet", log);
        }

        [Fact]
        public void RecordsetBridgeCarriesTheRowOfTheMainDsnAndItsChanges()
        {
            var dsn = Guid.NewGuid();
            var table = new DataTable("AD");
            table.Columns.Add("DSN", typeof(Guid));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(Guid.NewGuid(), "Andere");
            table.Rows.Add(dsn, "Korn");

            var rs = com.belterel.dev.Interop.Impl.RecordsetBridge.ConvertDataTableToRecordset(table, dsn);
            Assert.Equal(1, rs.RecordCount);
            Assert.Equal(dsn.ToString("B").ToUpper(), rs.Fields["DSN"].Value);
            Assert.Equal(ADODB.DataTypeEnum.adGUID, rs.Fields["DSN"].Type);

            rs.Fields["name"].Value = "Korn & Söhne";
            rs.Fields["DSN"].Properties["KEYCOLUMN"].Value = true;
            rs.Fields[0].Properties["BASETABLENAME"].Value = "AD";
            var back = com.belterel.dev.Interop.Impl.RecordsetBridge.ConvertRecordsetToDataTable(rs);

            Assert.Equal("AD", back.TableName);
            Assert.Equal("DSN", back.PrimaryKey[0].ColumnName);
            var row = back.Rows[0];
            Assert.Equal(DataRowState.Modified, row.RowState);
            Assert.Equal("Korn", row["name", DataRowVersion.Original]);
            Assert.Equal("Korn & Söhne", row["name"]);
        }
    }
}
