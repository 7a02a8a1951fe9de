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
    public class DalRulesTests
    {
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

            Assert.Equal("Mandant/Branche", ini.MandantComboboxValue("Branche", user, "-"));
            Assert.Equal((IniType.ffw, user, "-"), ini.Asked.Single());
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
