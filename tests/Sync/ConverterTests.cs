using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CardDav.Response;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.Converter;
using com.belterel.mobilesync.elnevik;
using com.belterel.models;
using com.belterel.models.Helper;
using Ical.Net;
using Ical.Net.Serialization.iCalendar.Serializers;
using Thought.vCards;
using Xunit;

namespace MobileSyncService.Tests.Sync
{
    public class ConverterTests : IClassFixture<SyncBackends>
    {
        private static readonly Guid Korn = Guid.Parse("ad000000-0000-0000-0000-000000000001");
        private readonly SyncBackends _backends;

        public ConverterTests(SyncBackends backends)
        {
            _backends = backends;
        }

        [Fact]
        public void TheXTablesAreCreatedOnceAndKeptWhenCheckedAgain()
        {
            var count = new SqlCommand("SELECT COUNT(*) FROM sys.tables WHERE name IN ('X_MobileSync_Contacts', 'X_MobileSync_Appointments')");
            var elneVik = new ElneVik(_backends.Job, "anna");
            Assert.Equal(2, elneVik.Dal.DataManager.ExecuteScalar<int>(count));

            var address = elneVik.Dal.Address.GetById(Korn);
            var model = new AddressSyncModel(address) {RightItemId = "kept.vcf"};
            elneVik.MobileSyncDao.Address.Save(model, new SyncUser {BaikalAccount = "anna"});
            ElneVik.CheckXTables(_backends.Crm.Server, "BELTEREL", "sa", "crm-test");
            Assert.Equal(Korn, elneVik.MobileSyncDao.Address.GetByRightItemId("kept.vcf").LeftItemId);
        }

        [Fact]
        public void AnAddressBecomesAVCardAndComesBackFromIt()
        {
            var elneVik = new ElneVik(_backends.Job, "anna");
            var client = _backends.Client("anna");
            var korn = elneVik.Dal.Address.GetById(Korn);
            korn.Street = "Hauptstraße 1";
            korn.CountryPostalCode = "10115";
            korn.Note = "Stammkunde, liefert € 50,- Ware";
            korn.PhoneNumbers.AddPhoneNumber("+49 30 1234567", com.belterel.models.Enums.PhoneType.Work);

            var card = new AdConverter().ConvertToRightItem(new AddressSyncModel(korn), client, elneVik.Dal);
            Assert.Equal("Korn", card.FamilyName);
            Assert.Equal("Karl", card.GivenName);
            Assert.Equal("Bäckerei Korn", card.Organization);
            Assert.Equal("Berlin", card.DeliveryAddresses.Single().City);
            Assert.Contains(card.Phones, p => new string(p.FullNumber.Where(char.IsDigit).ToArray()) == "49301234567");

            var put = client.AddThoughtVcard(card, "korn.vcf");
            var phoneModel = new AddressSyncModel
            {
                RightItemId = "korn.vcf",
                DavElement = new DavElement {DavName = "korn.vcf", Etag = put["etag"], Modified = DateTime.UtcNow, Status = System.Net.HttpStatusCode.OK}
            };
            var back = new AdConverter().ConvertToLeftItem(phoneModel, client, elneVik);

            Assert.Equal("Korn", back.Surname);
            Assert.Equal("Karl", back.FirstName);
            Assert.Equal("Bäckerei Korn", back.Company);
            Assert.Equal("Hauptstraße 1", back.Street);
            Assert.Equal("karl@korn.example", back.Email);
            Assert.Equal("Stammkunde, liefert  EUR  50,- Ware", back.Note);
            Assert.Contains(back.PhoneNumbers.Values, p => new string((p.CityCode + p.Number).Where(char.IsDigit).ToArray()) == "49301234567");
        }

        [Fact]
        public void AnAppointmentWithReminderAndParticipantsBecomesAnEventAndComesBackFromIt()
        {
            var elneVik = new ElneVik(_backends.Job, "anna");
            var client = _backends.Client("anna");
            var start = DateTime.Today.AddDays(3).AddHours(10);
            var activity = elneVik.Dal.Activity.NewEntity(Guid.Parse("10000100-0000-0362-0011-00001B3B30F6"));
            activity.Subject = "Besprechung Korn";
            activity.Location = "Berlin";
            activity.ActivityDateFrom = start;
            activity.ActivityDateTo = start.AddHours(1);
            activity.Reminder = start.AddMinutes(-15);
            activity.Note = "Angebot mitbringen";
            elneVik.Dal.Activity.Save(activity);
            var ical = new SqlCommand("INSERT INTO iCalEvent (DSN, activityDsn, BEN_DSN, myParticipationStatus) VALUES (@e, @a, @b, 0);" +
                                      "INSERT INTO iCalAttendee (DSN, iCalEventDsn, name, email, participationStatus, isOrganizer) VALUES (NEWID(), @e, 'Karl Korn', 'karl@korn.example', 3, 0)");
            ical.Parameters.AddWithValue("@e", Guid.NewGuid());
            ical.Parameters.AddWithValue("@a", activity.DSN);
            ical.Parameters.AddWithValue("@b", elneVik.CurrentUser.DSN);
            elneVik.Dal.DataManager.ExecuteNonQuery(ical);

            var calendar = new AppointmentConverter().ConvertToRightItem(new AppointmentSyncModel {LeftEntity = {Value = activity}}, client, elneVik);
            var evt = calendar.Events.Single();
            Assert.Equal("Termin extern | Besprechung Korn (SCHREIBGESCHÜTZT Termineinladung Status: zugesagt)", evt.Summary);
            Assert.Equal("Berlin", evt.Location);
            Assert.Equal(start, evt.Start.Value);
            Assert.Equal(TimeSpan.FromMinutes(-15), evt.Alarms.Single().Trigger.Duration);
            Assert.Contains("Karl Korn", evt.Description);

            var put = client.AddICal(new CalendarSerializer().SerializeToString(calendar), "korn.ics");
            var phoneModel = new AppointmentSyncModel
            {
                RightItemId = "korn.ics",
                DavElement = new DavElement {DavName = "korn.ics", Etag = put["etag"], Modified = DateTime.UtcNow, Status = System.Net.HttpStatusCode.OK}
            };
            var back = new AppointmentConverter().ConvertToLeftItem(phoneModel, client, elneVik);

            Assert.Equal("Besprechung Korn", back.Subject);
            Assert.Equal("Berlin", back.Location);
            Assert.Equal(start, back.ActivityDateFrom);
            Assert.Equal(start.AddHours(1), back.ActivityDateTo);
            Assert.Equal("Angebot mitbringen", back.Note);
            Assert.Equal(start.AddMinutes(-15), back.Reminder);
        }

        [Fact]
        public void AReminderSetInTheCrmLaterReachesTheEventThatHadNone()
        {
            var elneVik = new ElneVik(_backends.Job, "anna");
            var client = _backends.Client("anna");
            var start = DateTime.Today.AddDays(4).AddHours(10);
            var activity = elneVik.Dal.Activity.NewEntity(Guid.Parse("10000100-0000-0362-0011-00001B3B30F6"));
            activity.Subject = "Rückruf Lind";
            activity.ActivityDateFrom = start;
            activity.ActivityDateTo = start.AddHours(1);
            var calendar = new AppointmentConverter().ConvertToRightItem(new AppointmentSyncModel {LeftEntity = {Value = activity}}, client, elneVik);
            Assert.Empty(calendar.Events.Single().Alarms);
            var put = client.AddICal(new CalendarSerializer().SerializeToString(calendar), "lind.ics");

            activity.Reminder = start.AddMinutes(-10);
            var model = new AppointmentSyncModel
            {
                LeftEntity = {Value = activity}, RightItemId = "lind.ics",
                DavElement = new DavElement {DavName = "lind.ics", Etag = put["etag"], Modified = DateTime.UtcNow, Status = System.Net.HttpStatusCode.OK}
            };
            var updated = new AppointmentConverter().ConvertToRightItem(model, client, elneVik);

            Assert.NotNull(updated);
            Assert.Equal(TimeSpan.FromMinutes(-10), updated.Events.Single().Alarms.Single().Trigger.Duration);
        }

        private static AddressSyncModel EditedOnThePhone(Address stored) =>
            new AddressSyncModel(stored) {RightItemId = "edited.vcf", DavElement = new DavElement {DavName = "edited.vcf", Modified = DateTime.UtcNow}};

        private static string Digits(PhoneEntry phone) => new string((phone.CityCode + phone.Number).Where(char.IsDigit).ToArray());

        [Fact]
        public void AGivenNameAPhotoOrARemovedEmailChangedOnThePhoneReachesTheStoredAddress()
        {
            var elneVik = new ElneVik(_backends.Job, "anna");
            var client = _backends.Client("anna");
            var korn = elneVik.Dal.Address.GetById(Korn);
            korn.FaxNumber = FFPhoneNumbers.BuildPhoneEntry("+49 30 1234568");
            var card = new AdConverter().ConvertToRightItem(new AddressSyncModel(korn), client, elneVik.Dal);
            card.GivenName = "Karla";
            var renamed = new AdConverter().ConvertToLeftItem(EditedOnThePhone(korn), client, elneVik, card);
            Assert.NotNull(renamed);
            Assert.Equal("Karla", renamed.FirstName);

            korn = elneVik.Dal.Address.GetById(Korn);
            korn.FaxNumber = FFPhoneNumbers.BuildPhoneEntry("+49 30 1234568");
            card = new AdConverter().ConvertToRightItem(new AddressSyncModel(korn), client, elneVik.Dal);
            using (var picture = new Bitmap(2, 2))
            using (var png = new MemoryStream())
            {
                picture.Save(png, ImageFormat.Png);
                card.Photos.Add(new vCardPhoto(png.ToArray()));
            }
            var withPhoto = new AdConverter().ConvertToLeftItem(EditedOnThePhone(korn), client, elneVik, card);
            Assert.NotNull(withPhoto?.ContactPicture.Value);

            korn = elneVik.Dal.Address.GetById(Korn);
            korn.AdditionalEmail = new List<string> {"laden@korn.example", "privat@korn.example"};
            card = new AdConverter().ConvertToRightItem(new AddressSyncModel(korn), client, elneVik.Dal);
            card.EmailAddresses.Remove(card.EmailAddresses.Single(e => e.Address == "privat@korn.example"));
            var withoutPrivate = new AdConverter().ConvertToLeftItem(EditedOnThePhone(korn), client, elneVik, card);
            Assert.Equal(new[] {"laden@korn.example"}, withoutPrivate.AdditionalEmail);
        }

        [Fact]
        public void PhoneNumbersKeepTheirSlotAndUntypedOnesFillTheFreeSlots()
        {
            var elneVik = new ElneVik(_backends.Job, "anna");
            var client = _backends.Client("anna");
            var korn = elneVik.Dal.Address.GetById(Korn);
            korn.PhoneNumbers.AddPhoneNumber("+49 30 7654321", com.belterel.models.Enums.PhoneType.Home);
            var card = new AdConverter().ConvertToRightItem(new AddressSyncModel(korn), client, elneVik.Dal);
            card.Phones.Add(new vCardPhone("+49 341 111111", vCardPhoneTypes.Default));
            card.Phones.Add(new vCardPhone("+49 341 222222", vCardPhoneTypes.Default));

            var back = new AdConverter().ConvertToLeftItem(EditedOnThePhone(korn), client, elneVik, card);

            Assert.Equal("49307654321", Digits(back.PhoneNumbers[(int) com.belterel.models.Enums.PhoneType.Home]));
            Assert.Single(back.PhoneNumbers.Values, p => Digits(p) == "49307654321");
            Assert.Contains(back.PhoneNumbers.Values, p => Digits(p) == "49341111111");
            Assert.Contains(back.PhoneNumbers.Values, p => Digits(p) == "49341222222");
        }
    }
}
