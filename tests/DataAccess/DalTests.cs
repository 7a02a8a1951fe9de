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
    }
}
