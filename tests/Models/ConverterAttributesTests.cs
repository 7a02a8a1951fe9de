using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.attributes.Converter;
using com.belterel.models.attributes.HelperToDB;
using com.belterel.models.SubModels;
using Xunit;

namespace MobileSyncService.Tests.Models
{
    public class ConverterAttributesTests
    {
        private static readonly Guid First = Guid.Parse("11111111-2222-3333-4444-555555555555");
        private static readonly Guid Second = Guid.Parse("66666666-7777-8888-9999-aaaaaaaaaaaa");

        [Fact]
        public void ColumnConvertersMapModelValuesToTheDatabaseAndBack()
        {
            Assert.Equal((byte) 1, new BooleanConverterAttribute().ToDB(true));
            Assert.Equal(false, new BooleanConverterAttribute().ToModel((byte) 0));

            var guids = new GuidListConverterAttribute();
            var guidColumn = guids.ToDB(new List<Guid> {First, Second});
            Assert.Equal("{11111111-2222-3333-4444-555555555555},{66666666-7777-8888-9999-AAAAAAAAAAAA}", guidColumn);
            Assert.Equal(new List<Guid> {First, Second}, guids.ToModel(guidColumn + ",no guid"));

            var mails = new MailFieldsConverterAttribute();
            var mailColumn = mails.ToDB(new List<MailField> {new MailField("a@example.org", "Anna A"), new MailField("b@example.org")});
            Assert.Equal("\"Anna A\" <a@example.org>; b@example.org", mailColumn);
            var mailList = (List<MailField>) mails.ToModel(mailColumn);
            Assert.Equal(new[] {"a@example.org", "b@example.org"}, mailList.Select(m => m.Email));
            Assert.Equal("Anna A", mailList[0].Name);

            var strings = new StringListConverterAttribute();
            Assert.Equal(new List<string> {"x@example.org", "y@example.org"},
                         strings.ToModel(strings.ToDB(new List<string> {"x@example.org", "", "y@example.org"})));

            var headers = new HeaderConverterAttribute();
            var header = new List<(string, string)> {("X-Mailer", "BELTEREL"), ("Subject", "a: b")};
            Assert.Equal(header, headers.ToModel(headers.ToDB(header)));

            var rights = (AccessRights) new AccessRightsConverterAttribute().ToModel(DBNull.Value);
            Assert.Null(new AccessRightsConverterAttribute().ToDB(rights));
        }

        [Fact]
        public void MultiColumnConverterSpreadsTheListOverItsColumns()
        {
            var property = typeof(User).GetProperty(nameof(User.StandardCharacteristicDsnList));
            var converter = property.GetCustomAttribute<MultiColumnGuidConverterAttribute>();
            var user = new User {StandardCharacteristicDsnList = new List<Guid> {First, Second}};

            List<SqlParameter> parameters = converter.ToDb(ref user, property);
            Assert.Equal(new[] {"@STD_MKM1", "@STD_MKM2", "@STD_MKM3", "@STD_MKM4", "@STD_MKM5"}, parameters.Select(p => p.ParameterName));
            Assert.Equal(Second, parameters[1].Value);
            Assert.Equal(DBNull.Value, parameters[2].Value);

            var table = new DataTable();
            foreach (var column in converter.ColumnList) table.Columns.Add(column, typeof(object));
            table.Rows.Add(Second, DBNull.Value, First.ToString(), Guid.Empty, DBNull.Value);
            var loaded = new User();
            converter.ToModel(ref loaded, table.Rows[0], property);
            Assert.Equal(new List<Guid> {Second, First}, loaded.StandardCharacteristicDsnList);
        }

        [Fact]
        public void HelperAttributesPrepareValuesBeforeTheyAreWritten()
        {
            var user = new User {DSN = First};
            Assert.Equal(First, new CurrentUserDsnAttribute().Do(Second, user));
            Assert.Equal(Second, new CurrentUserDsnAttribute {OnlyWhen = ChangeModifier.OnlyWhenEmpty}.Do(Second, user));
            Assert.Equal(First, new CurrentUserDsnAttribute {OnlyWhen = ChangeModifier.OnlyWhenEmpty}.Do(Guid.Empty, user));

            var created = new DateTime(2020, 1, 2);
            Assert.Equal(created, new CurrentTimeAttribute {OnlyWhenValue = ECurrentTimeValue.MinValue}.Do(created, null, null));
            Assert.NotEqual(DateTime.MinValue, new CurrentTimeAttribute {OnlyWhenValue = ECurrentTimeValue.MinValue}.Do(DateTime.MinValue, null, null));

            var activity = new Activity();
            Assert.NotEqual(created, new CurrentTimeAttribute {OnlyWhenValue = ECurrentTimeValue.WasNotChanged}.Do(created, null, activity));
            activity.Modified = created;
            Assert.Equal(created, new CurrentTimeAttribute {OnlyWhenValue = ECurrentTimeValue.WasNotChanged}.Do(created, null, activity));

            Assert.NotEqual(Guid.Empty, new NewGuidWhenEmptyAttribute().Do(Guid.Empty, null, null));
            Assert.Equal(First, new NewGuidWhenEmptyAttribute().Do(First, null, null));

            var activityType = typeof(Activity).GetProperty(nameof(Activity.ActivityTypeDSN));
            var ex = Assert.Throws<ArgumentException>(() => activityType.GetCustomAttribute<WhenGuidIsAttribute>().Do(Guid.Empty, activityType, activity));
            Assert.Equal("ActivityTypeDSN is Empty", ex.Message);

            var generate = new GenerateBelteRelIDAttribute();
            Assert.Equal("AD 17", generate.Do(new Address(), null, () => "AD 17"));
            Assert.Equal("AD 3", generate.Do(new Address {BelteRelID = "AD 3"}, null, () => "AD 17"));
        }

        [Fact]
        public void ColumnsWithASingleHeaderOrPlainNamesAreReadBack()
        {
            var headers = new HeaderConverterAttribute();
            Assert.Equal(new List<(string, string)> {("X-Mailer", "BELTEREL")}, headers.ToModel("X-Mailer: BELTEREL"));

            var mailList = (List<MailField>) new MailFieldsConverterAttribute().ToModel("\"Anna A\" <a@example.org>; Bob Berg <b@example.org>");
            Assert.Equal("Bob Berg", mailList[1].Name);
            Assert.Equal("b@example.org", mailList[1].Email);

            var bare = new MailFieldConverterAttribute();
            Assert.Equal("c@example.org", bare.ToDB(bare.ToModel("<c@example.org>")));
        }
    }
}
