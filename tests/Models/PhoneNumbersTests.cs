using com.belterel.models.attributes;
using com.belterel.models.Enums;
using com.belterel.models.Helper;
using Xunit;

namespace MobileSyncService.Tests.Models
{
    public class PhoneNumbersTests
    {
        [Fact]
        public void NumberIsSplitIntoCityCodeAndNumberAndStoredAtItsTypesLine()
        {
            FFPhoneNumbers.Country = "DE";
            var numbers = new FFPhoneNumbers();
            numbers.AddPhoneNumber("+49 30 1234567", PhoneType.Mobil);

            var mobile = numbers[(int) PhoneType.Mobil];
            Assert.Equal("+49", mobile.CountryCode);
            Assert.Equal("+49(30)", mobile.CityCode);
            Assert.Equal("1234567", mobile.Number);

            var converter = new PhoneNumbersConverterAttribute();
            var column = (string) converter.ToDB(numbers);
            Assert.Equal("+49(30)\t1234567\t", column.Replace("\r", "").Split('\n')[(int) PhoneType.Mobil]);

            var read = (FFPhoneNumbers) converter.ToModel(column);
            Assert.Equal("+49(30) 1234567", read[(int) PhoneType.Mobil].FormatedNumber);
            Assert.Equal(string.Empty, read[(int) PhoneType.Work].FormatedNumber);
        }

        [Fact]
        public void FaxColumnIsSplitAtTheFirstBlank()
        {
            var converter = new FaxNumbersConverterAttribute();

            var fax = (PhoneEntry) converter.ToModel("030 123 456");
            Assert.Equal("030", fax.CityCode);
            Assert.Equal("123 456", fax.Number);
            Assert.Equal("030 123 456", converter.ToDB(fax));
            Assert.Null(converter.ToModel("  "));
        }

        [Fact]
        public void TextDirectlyAfterTheNumberBecomesItsDescription()
        {
            FFPhoneNumbers.Country = "DE";

            var entry = FFPhoneNumbers.BuildPhoneEntry("+49 30 1234567privat");
            Assert.Equal("+49(30)", entry.CityCode);
            Assert.Equal("1234567", entry.Number);
            Assert.Equal("privat", entry.Description);
        }
    }
}
