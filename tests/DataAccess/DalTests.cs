using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using com.belterel;
using com.belterel.models;
using com.belterel.models.Enums;
using com.belterel.utils.MSSQL;
using Xunit;

namespace MobileSyncService.Tests.DataAccess
{
    public class DalTests : IClassFixture<CrmDatabase>
    {
        private static readonly Guid Anna = Guid.Parse("b0000000-0000-0000-0000-00000000000a");
        private static readonly Guid Ben = Guid.Parse("b0000000-0000-0000-0000-00000000000b");
        private static readonly Guid Korn = Guid.Parse("ad000000-0000-0000-0000-000000000001");
        private static readonly Guid MobileAnna = Guid.Parse("c0000000-0000-0000-0000-00000000a001");
        private static readonly Guid MobileBen = Guid.Parse("c0000000-0000-0000-0000-00000000b001");
        private static readonly Guid Room = Guid.Parse("f1000000-0000-0000-0000-000000000001");
        private static readonly Guid AnnasActivity = Guid.Parse("a0000000-0000-0000-0000-00000000000a");
        private static readonly Guid BensActivity = Guid.Parse("a0000000-0000-0000-0000-00000000000b");
        private static readonly Guid AnnasRoom = Guid.Parse("ad100000-0000-0000-0000-00000000000a");
        private static readonly Guid OwnerlessRoom = Guid.Parse("ad100000-0000-0000-0000-000000000001");

        private readonly CrmDatabase _crm;

        public DalTests(CrmDatabase crm)
        {
            _crm = crm;
        }

        [Fact]
        public void DalByServerLogsTheUserInWithTheCompanySettings()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                Assert.Equal(Anna, dal.CurrentUserDsn);
                Assert.Equal(new[] {MobileAnna}, dal.CurrentUser.OutlookContactCharacteristicDsnList.Where(g => g != Guid.Empty));
                Assert.Equal("DEU", dal.CompanySettings.Country);
                Assert.Equal(400, dal.VersionDao.DBVersion);
            }
        }

        [Fact]
        public void DalByBelteRelPathReadsTheServerAndTheCodedPasswordFromSqlIni()
        {
            var path = _crm.WriteBelteRelPath("belterel");

            using (var dal = new Dal(path, "tests"))
            {
                dal.Init("ben");
                Assert.Equal(Ben, dal.CurrentUserDsn);
                Assert.Equal(CrmDatabase.Password, dal.DatabasePassword);
                Assert.Equal(CrmDatabase.Database, dal.DatabaseName);
            }
        }

        [Fact]
        public void AddressesAreLoadedSavedAndDeletedWithTheirDeleteLog()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                var korn = dal.Address.GetById(Korn);
                Assert.Equal("Bäckerei Korn", korn.Company);
                Assert.Equal("Korn", korn.Surname);
                Assert.Contains(dal.Address.GetAll(), a => a.DSN == Korn);

                var address = dal.Address.NewEntity();
                address.Company = "Neu GmbH";
                address.Email = "info@neu.example";
                address.Salutation = "Frau";
                address.FirstName = "Nina";
                address.Surname = "Neu";
                dal.Address.Save(address);

                var saved = dal.Address.GetByColumnValue("email", "INFO@neu.example").Single();
                Assert.Equal(address.DSN, saved.DSN);
                Assert.Equal("Neu", saved.Surname);
                Assert.Equal(Anna, saved.OwnerDSN);
                Assert.NotEqual(DateTime.MinValue, saved.Created);
                Assert.False(string.IsNullOrEmpty(saved.BelteRelID));

                saved.City = "Köln";
                dal.Address.Save(saved);
                Assert.Equal("Köln", dal.Address.GetById(address.DSN).City);

                dal.Address.Delete(saved);
                Assert.Null(dal.Address.GetById(address.DSN));
                var log = new SqlCommand("SELECT COUNT(*) FROM DELLOG WHERE DEL_DSN = @dsn AND TABELLE = 'AD'");
                log.Parameters.AddWithValue("@dsn", address.DSN);
                Assert.Equal(1, dal.DataManager.ExecuteScalar<int>(log));
            }
        }

        [Fact]
        public void CharacteristicsAreAddedAndSynchronisedThroughTheDataManager()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                Assert.Equal(new[] {MobileAnna}, dal.AddressCharacteristic.GetByEntityId(Korn).Select(c => c.DSN));
                Assert.Equal("Mobil Anna", dal.AddressCharacteristic.GetByEntityId(Korn).Single().Name);

                dal.AddressCharacteristic.AddCharacteristic(Korn, MobileBen);
                Assert.True(dal.AddressCharacteristic.HasCharacteristic(Korn, MobileBen));

                dal.AddressCharacteristic.SyncCharacteristics(Korn, new[] {MobileAnna}.ToList());
                Assert.Equal(new[] {MobileAnna}, dal.AddressCharacteristic.GetByEntityId(Korn).Select(c => c.DSN));
            }
        }

        [Fact]
        public void UsersGroupsBasicSettingsAndIniValuesAreRead()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                Assert.Equal("Ben Berg", dal.Users.GetByLoginName("BEN").Name);
                Assert.Equal("Vertrieb", dal.UserGroup.GetGroupsOfUser(Anna).Single().GroupName);
                Assert.Empty(dal.UserGroup.GetGroupsOfUser(Ben));
                Assert.Equal("AD", dal.BasicSettings.GetFirst().AddressIdPrefix);

                Assert.True(dal.Ini.SetIniValue(IniType.USERINI, "MobileSync", "Token", Anna, "42"));
                Assert.Equal("42", dal.Ini.GetIniValue(IniType.USERINI, "MobileSync", "Token", Anna));
                Assert.Equal("-", dal.Ini.GetIniValue(IniType.USERINI, "MobileSync", "Token", Ben, "-"));
                Assert.True(dal.Ini.SetIniValue(IniType.ffw, "Mandant", "Branche", Guid.Empty, "Handwerk"));
                Assert.Equal("Handwerk", dal.Ini.GetIniValue(IniType.ffw, "Mandant", "Branche", Guid.Empty));
            }
        }

        [Fact]
        public void TheServersDatabasesAreListed()
        {
            var databases = SystemHelper.GetAllDatabases(_crm.Server, CrmDatabase.User, CrmDatabase.Password);

            Assert.Contains(databases, d => d.Name == CrmDatabase.Database && d.Server.ServerName == _crm.Server);
        }

        [Fact]
        public void AnUnknownLoginAndASaveWithoutWriteRightsAreRefused()
        {
            var ex = Assert.Throws<Exception>(() => _crm.NewDal("nobody"));
            Assert.Contains("nobody", ex.Message);

            using (var dal = _crm.NewDal("ben", aclOff: false))
            {
                var korn = dal.Address.GetById(Korn);
                Assert.Null(korn);

                using (var anna = _crm.NewDal("anna", aclOff: false))
                {
                    korn = anna.Address.GetById(Korn);
                }

                korn.City = "Potsdam";
                var denied = Assert.ThrowsAny<Exception>(() => dal.Address.Save(korn));
                Assert.Contains("Access Denied", denied.ToString());
            }
        }

        [Fact]
        public void ActivityDetailsAreWrittenAndDeletedByTheRightsOfTheirOwnActivity()
        {
            using (var ben = _crm.NewDal("ben", aclOff: false))
            using (var anna = _crm.NewDal("anna", aclOff: false))
            {
                var details = new DetailCollection<ActivityDet>(BensActivity)
                {
                    ben.ActivityDet.NewEntity(Room, BensActivity),
                    ben.ActivityDet.NewEntity(Room, AnnasActivity)
                };
                details[0].Value = "Raum 3";
                details[1].Value = "Raum 4";
                ben.ActivityDet.AddOrUpdate(details);

                Assert.Equal(new[] {"Raum 3"}, ben.ActivityDet.GetAllDetailsById(BensActivity).Select(d => d.Value));
                Assert.Equal(new[] {AnnasRoom}, anna.ActivityDet.GetAllDetailsById(AnnasActivity).Select(d => d.DSN));

                ben.ActivityDet.Delete(ben.ActivityDet.GetById(OwnerlessRoom));
                Assert.Null(anna.ActivityDet.GetById(OwnerlessRoom));
            }
        }

        [Fact]
        public void TheHistoryOfADetailIsShownOnlyToUsersWhoMaySeeTheDetail()
        {
            using (var anna = _crm.NewDal("anna", aclOff: false))
            using (var ben = _crm.NewDal("ben", aclOff: false))
            {
                anna.History.CreateTables();
                var change = new SqlCommand("INSERT INTO X_HISTORY_DET (DSN, TOUCH_ART, TOUCH, TABELLE, BEN_DSN, HAUPT_DSN, DET_DSN, WERT) " +
                                            "VALUES (NEWID(), 'UPDATE', GETDATE(), 'AKTDET', @ben, @main, @det, N'Raum 1')");
                change.Parameters.AddWithValue("@ben", Anna);
                change.Parameters.AddWithValue("@main", AnnasActivity);
                change.Parameters.AddWithValue("@det", AnnasRoom);
                anna.DataManager.ExecuteNonQuery(change);

                var history = anna.History.GetById(AnnasActivity);
                Assert.Equal(AnnasRoom, history.DetailDsn);
                Assert.Equal("Raum 1", history.NewValue);
                Assert.Null(ben.History.GetById(AnnasActivity));
            }
        }

        [Fact]
        public void TheMandantIsLoadedOnlyWhenInstalledAndItsSaveKeepsItsKeysAndReportsErrors()
        {
            using (var crm = new CrmDatabase())
            using (var dal = crm.NewDal("anna"))
            {
                Assert.False(dal.Mandant.IsInstalled());
                Assert.Throws<NotSupportedException>(() => dal.Mandant.Entity());

                void Create(string table) => dal.DataManager.ExecuteNonQuery(new SqlCommand("CREATE TABLE " + table));
                int Count(string table) => dal.DataManager.ExecuteScalar<int>(new SqlCommand("SELECT COUNT(*) FROM " + table));
                Create("X_COMBO_REC ([Version] nvarchar(20) NULL, [Registrierungscode] nvarchar(50) NULL)");
                Create("X_COMBO ([DSN] int NOT NULL PRIMARY KEY, [ComboName] nvarchar(254) NULL)");
                Create("X_COMBOEINTRAG ([DSN] int NOT NULL PRIMARY KEY, [DSN_X_COMBO] int NULL, [COMBOEINTRAG] nvarchar(254) NULL)");
                Create("X_COMBOFELD ([DSN] int NOT NULL PRIMARY KEY, [DSN_X_COMBO] int NULL, [COMBOFELD] nvarchar(254) NULL)");

                var mandant = dal.Mandant.Entity();
                mandant.Themes.Add("7", "Branche");
                mandant.Entries.Add("7-3", "Handwerk");
                mandant.Fields.Add("7-5", "Kürzel");
                mandant.FieldValues.Add("3-5", "HW");
                Assert.ThrowsAny<Exception>(() => dal.Mandant.Save());

                Create("X_ComboFeldWert ([DSN] int NOT NULL PRIMARY KEY, [DSN_X_COMBOEINTRAG] int NULL, [DSN_X_COMBOFELD] int NULL, [COMBOFELDWERT] nvarchar(254) NULL)");
                dal.Mandant.Save();
                dal.Mandant.Save();

                Assert.Equal(new[] {1, 1, 1, 1}, new[] {"X_COMBO", "X_COMBOEINTRAG", "X_COMBOFELD", "X_ComboFeldWert"}.Select(Count));
                dal.Mandant.Initalize();
                Assert.Equal("Branche", dal.Mandant.getTheme("7"));
                Assert.Equal(new[] {"Handwerk"}, dal.Mandant.getEntries("7"));
                Assert.Equal("Kürzel", dal.Mandant.getField("7", "5"));
                Assert.Equal("HW", dal.Mandant.getFieldValue("3", "5"));
            }
        }
    }
}
