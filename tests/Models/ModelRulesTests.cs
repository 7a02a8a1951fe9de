using System;
using System.IO;
using System.Runtime.Serialization;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.Enums;
using MobileSyncService.Tests.DataAccess;
using Xunit;

namespace MobileSyncService.Tests.Models
{
    public class ModelRulesTests : IClassFixture<CrmDatabase>
    {
        private readonly CrmDatabase _crm;

        public ModelRulesTests(CrmDatabase crm)
        {
            _crm = crm;
        }

        [Fact]
        public void SettingAFirstNameReplacesTheFirstGivenNameOfEachPerson()
        {
            var address = new Address {Surname = "Korn", Surname2 = "Berg"};
            address.Givennames.AddRange(new[] {"Anna", "Maria"});
            address.Givennames2.AddRange(new[] {"Hans", "Peter"});

            address.FirstName = "Berta";
            address.FirstName2 = "Peter";

            Assert.Equal("Berta", address.FirstName);
            Assert.Equal("Peter", address.FirstName2);
            Assert.Equal("Berta Maria Korn" + Environment.NewLine + "Peter Berg", address.Name);
        }

        [Fact]
        public void PostalSalutationCarriesTheTitlesOfBothPersons()
        {
            using (var dal = _crm.NewDal("anna"))
            {
                dal.CompanySettings.Salutation += Environment.NewLine + "Eheleute\tEheleute\tSehr geehrte Frau {NACHNAME},/sehr geehrter Herr {NACHNAME},";
                var salutations = dal.Address.GetSalutationList();
                var converter = new AddressNameConverterAttribute();

                var single = new Address {Salutation = "Herr", Surname = "Korn"};
                single.Titel.Add("Dr.");
                converter.ToDb(single, salutations);
                Assert.Equal("Sehr geehrter Herr Dr. Korn,", single.PostalSalutation);

                var couple = new Address {Salutation = "Eheleute", Surname = "Korn", Surname2 = "Berg"};
                couple.Titel.Add("Dr.");
                couple.Titel2.Add("Prof.");
                converter.ToDb(couple, salutations);
                Assert.Equal("Sehr geehrte Frau Dr. Korn," + Environment.NewLine + "sehr geehrter Herr Prof. Berg,", couple.PostalSalutation);
            }
        }

        [Fact]
        public void DateDetailIsReadBackAsTheDateThatWasSet()
        {
            var detail = new DetailsDet();
            detail.SetValue(new DateTime(2024, 5, 17));

            Assert.Equal(new DateTime(2024, 5, 17), detail.GetValue<DateTime>());
        }

        [Fact]
        public void BlobKeepsTheFilesContentAndTheLinksDate()
        {
            var path = Path.Combine(_crm.Folder, "note.txt");
            File.WriteAllBytes(path, new byte[] {1, 2, 3});

            var file = new Blob(path, AttachmentType.File);
            Assert.Equal("note.txt", file.FileName);
            Assert.Equal(new byte[] {1, 2, 3}, file.FileData.Value);
            Assert.Equal(3, file.FileSize);

            var written = new DateTime(2023, 3, 4, 5, 6, 7);
            var link = new Blob(path, new byte[] {1, 2, 3}, written, AttachmentType.BlobAttachmentLink);
            Assert.Equal(written, link.FileDate);
            Assert.Equal(0, link.FileSize);
        }

        [Fact]
        public void CompanySettingsContractLeavesTheSmtpPasswordOut()
        {
            var settings = new BasicSetting {smtp_login = "mailer", smtp_password = "mail-secret"};
            var stream = new MemoryStream();
            new DataContractSerializer(typeof(BasicSetting)).WriteObject(stream, settings);
            var written = System.Text.Encoding.UTF8.GetString(stream.ToArray());

            Assert.Contains("mailer", written);
            Assert.DoesNotContain("mail-secret", written);
        }
    }
}
