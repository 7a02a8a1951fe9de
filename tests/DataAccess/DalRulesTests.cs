using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using com.belterel.crypt;
using com.belterel.dal.BelteRelDAL;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Daos.Utils;
using com.belterel.dal.BelteRelDAL.Extensions;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.attributes.Converter;
using com.belterel.models.Enums;
using Xunit;

namespace MobileSyncService.Tests.DataAccess
{
    public class DalRulesTests : IClassFixture<CrmDatabase>
    {
        private static readonly Guid Anna = Guid.Parse("b0000000-0000-0000-0000-00000000000a");
        private static readonly Guid Korn = Guid.Parse("ad000000-0000-0000-0000-000000000001");

        private readonly CrmDatabase _crm;

        public DalRulesTests(CrmDatabase crm)
        {
            _crm = crm;
        }

        [Fact]
        public void DataMapperTurnsEmptyValuesIntoNullAndBack()
        {
            Assert.Equal(DBNull.Value, DataMapper.Map(Guid.Empty));
            Assert.Equal(DBNull.Value, DataMapper.Map(""));
            Assert.Equal(DBNull.Value, DataMapper.Map(DateTime.MinValue));
            Assert.Equal(1, DataMapper.Map(true));
            Assert.Equal("abc", DataMapper.Map("abcdef", 3));
            var address = new Address {DSN = Guid.NewGuid()};
            Assert.Equal(address.DSN, DataMapper.Map((object) address));

            Assert.Equal(Guid.Empty, DBNull.Value.MapToGuid());
            Assert.Equal(string.Empty, DBNull.Value.MapToString());
            Assert.Equal(new DateTime(2000, 1, 1), DBNull.Value.MapToDateTime(new DateTime(2000, 1, 1)));

            var color = Color.FromArgb(0x12, 0x34, 0x56);
            var stored = DataMapper.Map(color);
            Assert.Equal(0x563412, stored);
            var read = stored.MapToColor();
            Assert.Equal((color.R, color.G, color.B), (read.R, read.G, read.B));
        }

        [Fact]
        public void AttributeHelperReadsTheColumnMapOfAModel()
        {
            var map = AttributeHelper.GetPropertyAttributes<User>(null);

            var dsn = map.First();
            Assert.Equal("DSN", dsn.Value.ColumnName);
            Assert.Contains(dsn.Value.Attributes, a => a is PrimaryKeyAttribute);
            Assert.Contains(dsn.Value.Attributes, a => a is NewGuidWhenEmptyAttribute);
            Assert.True(dsn.Value.ShouldStoreInBag);

            var touch = map.Single(e => e.Key.Name == nameof(User.Modified));
            Assert.Equal("Touch", touch.Value.ColumnName);
            Assert.IsType<CurrentTimeAttribute>(touch.Value.Attributes.Single());

            var characteristics = map.Single(e => e.Key.Name == nameof(User.StandardCharacteristicDsnList));
            Assert.IsType<MultiColumnGuidConverterAttribute>(characteristics.Value.Converter);
            Assert.Equal("STD_MKM1", characteristics.Value.ColumnName);

            Assert.DoesNotContain(map, e => e.Key.Name == nameof(User.ACLTemplates));
        }

        [Fact]
        public void ArrayParametersReplaceThePlaceholderOfTheCommand()
        {
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();
            var command = new SqlCommand("DELETE FROM AD WHERE DSN IN ({DSN})");

            var parameters = command.AddArrayParameters("DSN", new[] {first, second}, SqlDbType.UniqueIdentifier);

            Assert.Equal("DELETE FROM AD WHERE DSN IN (@DSN1,@DSN2)", command.CommandText);
            Assert.Equal(new object[] {first, second}, parameters.Select(p => p.Value));
            Assert.All(command.Parameters.Cast<SqlParameter>(), p => Assert.Equal(SqlDbType.UniqueIdentifier, p.SqlDbType));
        }

        [Fact]
        public void MandantComboboxValuesAreReadFromTheClientSectionOfTheIni()
        {
            var ini = new RecordingIni();
            var user = Guid.NewGuid();

            Assert.Equal("MANDANT/Branche", ini.MandantComboboxValue("Branche", user, "-"));
            Assert.Equal((IniType.ffw, user, "-"), ini.Asked.Single());
        }

        [Fact]
        public void ComboboxValuesAreReadFromTheSectionTheCallerNames()
        {
            var ini = new RecordingIni();
            var user = Guid.NewGuid();

            Assert.Equal("Rechnung/Zahlart", ini.ComboboxValue("Rechnung", "Zahlart", user));
            Assert.Equal("Projekt/Status", ini.ComboboxValue("Projekt", "Status", user, "-"));
        }

        [Fact]
        public void AnIniValueSetBackToItsDefaultIsReadAsTheDefaultAgain()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                Assert.True(dal.Ini.SetIniValue(IniType.USERINI, "MobileSync", "Stamp", Anna, "7"));
                Assert.Equal("7", dal.Ini.GetIniValue(IniType.USERINI, "MobileSync", "Stamp", Anna));

                Assert.True(dal.Ini.SetIniValue(IniType.USERINI, "MobileSync", "Stamp", Anna, ""));
                Assert.Equal("", dal.Ini.GetIniValue(IniType.USERINI, "MobileSync", "Stamp", Anna));
            }
        }

        [Fact]
        public void AnUnknownLoginNameHasNoUserDsn()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                Assert.Equal(Anna, dal.Users.GetUserDsnByLoginName("anna"));
                Assert.Equal(Guid.Empty, dal.Users.GetUserDsnByLoginName("nobody"));
            }
        }

        [Fact]
        public void TheNextIdentifierCountsOnFromTheLastOneOfItsPrefix()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                Execute(dal, "INSERT INTO AD (DSN, firma, Kennung) VALUES (@dsn, 'Klein KG', 'Kd       7')", Guid.NewGuid());
                Execute(dal, "INSERT INTO AD (DSN, firma, Kennung) VALUES (@dsn, 'Filiale 1', 'K1       4')", Guid.NewGuid());

                Assert.Equal("Kd       8", dal.BelteRelId.SeekNextKennung("AD", "Kd"));
                Assert.Equal("K1       5", dal.BelteRelId.SeekNextKennung("AD", "K1"));
            }
        }

        [Fact]
        public void SavingAnAddressKeepsTheColumnsItsModelDoesNotMap()
        {
            var dsn = Guid.NewGuid();
            using (var dal = _crm.NewDal("anna"))
            {
                dal.DataManager.ExecuteNonQuery(new SqlCommand("ALTER TABLE AD ADD [Umsatzklasse] int NULL"));
                Execute(dal, "INSERT INTO AD (DSN, firma, Kennung, Umsatzklasse) VALUES (@dsn, 'Stamm AG', 'AD      80', 3)", dsn);

                var address = dal.Address.GetById(dsn);
                address.City = "Halle";
                dal.Address.Save(address);

                var added = dal.Address.NewEntity();
                added.Company = "Neu AG";
                dal.Address.Save(added);

                var read = new SqlCommand("SELECT DSN, ort, Umsatzklasse FROM AD WHERE DSN IN (@dsn, @added)");
                read.Parameters.AddWithValue("@dsn", dsn);
                read.Parameters.AddWithValue("@added", added.DSN);
                var rows = dal.DataManager.FillDataTable(read).Rows.Cast<DataRow>().ToDictionary(r => (Guid) r["DSN"]);
                Assert.Equal(("Halle", 3), ((string) rows[dsn]["ort"], Convert.ToInt32(rows[dsn]["Umsatzklasse"])));
                Assert.Equal(0, Convert.ToInt32(rows[added.DSN]["Umsatzklasse"]));
            }
        }

        [Fact]
        public void AnAddressWithoutOwnerIsSavedAndDeletedWithRightsChecked()
        {
            var dsn = Guid.NewGuid();
            using (var dal = _crm.NewDal("anna", aclOff: false))
            {
                Execute(dal, "INSERT INTO AD (DSN, firma, Kennung) VALUES (@dsn, 'Ohne Besitzer', 'AD      90')", dsn);

                var address = dal.Address.GetById(dsn);
                address.City = "Leipzig";
                dal.Address.Save(address);
                Assert.Equal("Leipzig", dal.Address.GetById(dsn).City);

                dal.Address.Delete(address);
                Assert.Null(dal.Address.GetById(dsn));
            }
        }

        [Fact]
        public void SavingAListReturnsOnlyTheEntriesTheUserMaySave()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                var cmd = new SqlCommand("INSERT INTO BEN (DSN, name, login_name, aktiv, RECHTE_FENSTER) VALUES (@dsn, 'Dora Dorn', 'dora', 1, @rights)");
                cmd.Parameters.AddWithValue("@dsn", Guid.NewGuid());
                cmd.Parameters.AddWithValue("@rights", string.Join("\r\n", "1", "0", "0", "0", "0", "0", "0", "0", "0"));
                dal.DataManager.ExecuteNonQuery(cmd);
            }

            using (var dora = _crm.NewDal("dora"))
            {
                var address = dora.Address.NewEntity();
                address.Company = "Nicht Erlaubt GmbH";

                Assert.Empty(dora.Address.Save(new List<Address> {address}));
                Assert.Null(dora.Address.GetById(address.DSN));
            }
        }

        [Fact]
        public void TheContactPictureOfAnAddressIsOnlyABlobLinkedToTheAddressTable()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                var cmd = new SqlCommand("INSERT INTO BLOB (DSN, strSourceFilename, strLinkTable, uidLINK_DSN) VALUES (@dsn, 'protokoll.pdf', 'AKT', @link)");
                cmd.Parameters.AddWithValue("@dsn", Guid.NewGuid());
                cmd.Parameters.AddWithValue("@link", Korn);
                dal.DataManager.ExecuteNonQuery(cmd);

                Assert.Null(dal.Address.GetById(Korn).ContactPicture.Value);
            }
        }

        private static void Execute(com.belterel.Dal dal, string sql, Guid dsn)
        {
            var cmd = new SqlCommand(sql);
            cmd.Parameters.AddWithValue("@dsn", dsn);
            dal.DataManager.ExecuteNonQuery(cmd);
        }

        [Fact]
        public void CodedStringsOfTheIniAreDecodedAndUserPasswordsKeepTheirFormat()
        {
            var coded = CodingStringBelteRel.EnCryptString("Geheim#1ä");
            Assert.NotEqual("Geheim#1ä", coded);
            Assert.Matches("^[0-9A-F]+$", coded);
            Assert.Equal("Geheim#1ä", CodingStringBelteRel.DeCryptString(coded));

            Assert.Equal("Geheim#1ä", FFCryptConverter.DeCryptUserPassword(FFCryptConverter.Prefix + coded));
            Assert.Equal(string.Empty, FFCryptConverter.DeCryptUserPassword(coded));
        }

        private class RecordingIni : IIniDao
        {
            public List<(IniType, Guid, string)> Asked { get; } = new List<(IniType, Guid, string)>();

            public string GetIniValue(IniType type, string section, string key, Guid userDSN, string sDefault = "")
            {
                Asked.Add((type, userDSN, sDefault));
                return $"{section}/{key}";
            }

            public string GetPreferenceValue(IniType type, string key, Guid userDSN, string sDefault = "") => throw new NotSupportedException();

            public bool SetPreferenceValue(IniType type, string key, Guid userDSN, string value, string sDefault = "") => throw new NotSupportedException();

            public bool SetIniValue(IniType type, string section, string key, Guid userDSN, string value, string sDefault = "") => throw new NotSupportedException();
        }
    }
}
