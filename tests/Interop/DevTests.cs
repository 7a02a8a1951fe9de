using System;
using System.Data;
using System.IO;
using System.Reflection;
using com.belterel;
using com.belterel.dev.Interop.Impl;
using com.belterel.dev.Interop.Impl.FFInjection;
using com.belterel.models;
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

        [Fact]
        public void RecordsetBridgeCarriesABinaryColumnAsBinaryBothWays()
        {
            var dsn = Guid.NewGuid();
            var table = new DataTable("AKTEN");
            table.Columns.Add("DSN", typeof(Guid));
            table.Columns.Add("Blob", typeof(byte[]));
            table.Rows.Add(dsn, new byte[] {0x25, 0x50, 0x44, 0x46});

            var rs = RecordsetBridge.ConvertDataTableToRecordset(table, dsn);
            Assert.Equal(ADODB.DataTypeEnum.adLongVarBinary, rs.Fields["Blob"].Type);

            var back = RecordsetBridge.ConvertRecordsetToDataTable(rs);
            Assert.Equal(new byte[] {0x25, 0x50, 0x44, 0x46}, back.Rows[0]["Blob"]);
        }

        [Fact]
        public void RecordsetBridgeReadsAFixedLengthCharacterFieldAsText()
        {
            ADODB.Recordset rs = new ADODB.RecordsetClass();
            rs.Fields.Append("DSN", ADODB.DataTypeEnum.adGUID, 38, ADODB.FieldAttributeEnum.adFldMayBeNull);
            rs.Fields.Append("PLZ", ADODB.DataTypeEnum.adChar, 5, ADODB.FieldAttributeEnum.adFldMayBeNull);
            rs.Open(Missing.Value, Missing.Value, ADODB.CursorTypeEnum.adOpenUnspecified, ADODB.LockTypeEnum.adLockUnspecified, 0);
            rs.AddNew();
            rs.Fields["DSN"].Value = Guid.NewGuid().ToString("B").ToUpper();
            rs.Fields["PLZ"].Value = "80331";
            rs.UpdateBatch();

            var table = RecordsetBridge.ConvertRecordsetToDataTable(rs);

            Assert.Equal("80331", table.Rows[0]["PLZ"]);
        }

        [Fact]
        public void BeforeExecuteCommandHandsTheCancelOfTheHandlerBackToTheHost()
        {
            var events = new FFEvents();
            events.OnEventCalled += (name, param) =>
            {
                param[2] = "Löschen".Equals(param[1]);
                return "";
            };

            object cancel = false;
            events.BeforeExecuteCommand("F_AD", "Löschen", ref cancel);
            Assert.Equal(true, cancel);

            events.BeforeExecuteCommand("F_AD", "Drucken", ref cancel);
            Assert.Equal(false, cancel);
        }

        [Fact]
        public void SelectRowOfAnAddressNotInTheListSelectsNoRow()
        {
            var host = new PaneHost();
            host.Pane.list.MaxRows = 2;
            host.Pane.list.Col = 1;
            host.Pane.list.Row = 1;
            host.Pane.list.Text = Guid.NewGuid().ToString("B");
            host.Pane.list.Row = 2;
            var listed = Guid.NewGuid();
            host.Pane.list.Text = listed.ToString("B");
            var pane = new FFPane<Address>(host);

            pane.SelectRow(new Address {DSN = Guid.NewGuid()});
            Assert.Equal(-1, host.Pane.list.GetMultiSelItem(0));

            pane.SelectRow(new Address {DSN = listed});
            Assert.Equal(2, host.Pane.list.GetMultiSelItem(0));
            Assert.Equal(-1, host.Pane.list.GetMultiSelItem(2));
        }

        public class PaneHost
        {
            public FakePane Pane = new FakePane();

            public object Panes(string name) => Pane;
        }

        public class FakePane
        {
            public FPUSpreadADO.fpSpread list = new FPUSpreadADO.fpSpread();
        }
    }
}
