using System;
using System.Linq;
using System.Reflection;
using com.belterel.mobilesync;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.elnevik;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MobileSyncService.Tests.Sync
{
    [Collection("JobWorker")]
    public class SyncPassTests
    {
        private static readonly Guid Korn = Guid.Parse("ad000000-0000-0000-0000-000000000001");
        private static readonly Guid Lind = Guid.Parse("ad000000-0000-0000-0000-000000000002");
        private static readonly Guid MobileAnna = Guid.Parse("c0000000-0000-0000-0000-00000000a001");
        private static readonly Guid AppointmentsAnna = Guid.Parse("c0000000-0000-0000-0000-00000000a002");
        private static readonly Guid BesprechungKorn = Guid.Parse("a0000000-0000-0000-0000-000000000001");
        private static readonly Guid BesichtigungLind = Guid.Parse("a0000000-0000-0000-0000-000000000002");

        private const string PhoneCard = "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Neu;Nora;;;\r\nFN:Nora Neu\r\nORG:Neu & Partner\r\n" +
                                         "ADR;TYPE=WORK:;;Ring 7;Leipzig;;04109;\r\nEMAIL;TYPE=INTERNET:nora@neu.example\r\nUID:phone-1\r\nEND:VCARD\r\n";

        private static string PhoneEvent(string summary, DateTime start) =>
            "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Phone//EN\r\nBEGIN:VEVENT\r\nUID:phone-event-1\r\n" +
            $"DTSTAMP:{DateTime.UtcNow:yyyyMMdd'T'HHmmss'Z'}\r\nDTSTART:{start.ToUniversalTime():yyyyMMdd'T'HHmmss'Z'}\r\n" +
            $"DTEND:{start.AddHours(1).ToUniversalTime():yyyyMMdd'T'HHmmss'Z'}\r\nSUMMARY:{summary}\r\nLOCATION:Leipzig\r\n" +
            "BEGIN:VALARM\r\nACTION:DISPLAY\r\nDESCRIPTION:Erinnerung\r\nTRIGGER:-PT30M\r\nEND:VALARM\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

        [Fact]
        public void AddressesGoToBaikalAndComeBackWithTheirChanges()
        {
            using (var env = new SyncEnvironment())
            {
                env.Pass();
                var anna = env.Baikal.Resources("anna", "addressbooks");
                Assert.Equal(2, anna.Count);
                Assert.Contains("ORG:Bäckerei Korn", anna[Korn.ToString().ToUpper() + ".vcf"]);
                Assert.Single(env.Baikal.Resources("ben", "addressbooks"));

                env.Baikal.PutResource("anna", "addressbooks", "phone-1.vcf", PhoneCard);
                env.Pass();
                using (var dal = env.Dal())
                {
                    var nora = dal.Address.GetByColumnValue("email", "nora@neu.example").Single();
                    Assert.Equal("Neu & Partner", nora.Company);
                    Assert.Equal("Leipzig", nora.City);
                    Assert.Contains(MobileAnna, dal.AddressCharacteristic.GetByEntityId(nora.DSN).Select(c => c.DSN));

                    var korn = dal.Address.GetById(Korn);
                    korn.City = "Potsdam";
                    dal.Address.Save(korn);
                }

                env.Baikal.PutResource("anna", "addressbooks", "phone-1.vcf", PhoneCard.Replace("Leipzig", "Halle"));
                env.Pass();
                using (var dal = env.Dal())
                {
                    Assert.Equal("Halle", dal.Address.GetByColumnValue("email", "nora@neu.example").Single().City);
                }
                Assert.Contains("Potsdam", env.Baikal.Resources("anna", "addressbooks")[Korn.ToString().ToUpper() + ".vcf"]);

                var reported = JObject.Parse(env.Company.ReadData());
                var annaUser = reported.SelectToken("$..Users[?(@.Username == 'anna')]");
                Assert.True((int) annaUser["AddressSyncToken"] > 0);
                Assert.NotEqual(JTokenType.Null, annaUser["LastChange"].Type);
                Assert.Equal("1.0.0.0", (string) reported.SelectToken("Companies[0].SyncVersion"));
            }
        }

        [Fact]
        public void OnABelteRelPathTheJobsOfTheCompanyNumberRunAgainstItsCrm()
        {
            using (var env = new SyncEnvironment(onBelteRelPath: true))
            {
                env.Pass();
                Assert.Equal(2, env.Baikal.Resources("anna", "addressbooks").Count);
                Assert.Equal(2, env.Baikal.Resources("anna", "calendars").Count);
                Assert.Equal("1.0.0.0", (string) JObject.Parse(env.Company.ReadData()).SelectToken("Companies[0].SyncVersion"));
                Assert.Equal("ffadmin", com.belterel.Dev.Username);
            }
        }

        [Fact]
        public void AppointmentsGoToBaikalAndComeBackWithTheirChanges()
        {
            using (var env = new SyncEnvironment())
            {
                env.Pass();
                var calendar = env.Baikal.Resources("anna", "calendars");
                Assert.Equal(2, calendar.Count);
                Assert.Contains("SUMMARY:Besprechung Korn", calendar[BesprechungKorn.ToString().ToUpper() + ".ics"]);

                var start = DateTime.Today.AddDays(4).AddHours(9);
                env.Baikal.PutResource("anna", "calendars", "phone-event-1.ics", PhoneEvent("Zahnarzt", start));
                env.Pass();
                using (var dal = env.Dal())
                {
                    var dentist = dal.Activity.GetByColumnValue("Subject", "Zahnarzt").Single();
                    Assert.Equal(start, dentist.ActivityDateFrom);
                    Assert.Equal("Leipzig", dentist.Location);
                    Assert.Contains(AppointmentsAnna, dal.ActivityCharacteristic.GetByEntityId(dentist.DSN).Select(c => c.DSN));

                    var besprechung = dal.Activity.GetById(BesprechungKorn);
                    besprechung.Location = "Potsdam";
                    dal.Activity.Save(besprechung);
                }

                env.Baikal.PutResource("anna", "calendars", "phone-event-1.ics", PhoneEvent("Zahnarzt Kontrolle", start));
                env.Pass();
                using (var dal = env.Dal())
                {
                    Assert.Single(dal.Activity.GetByColumnValue("Subject", "Zahnarzt Kontrolle"));
                }
                Assert.Contains("LOCATION:Potsdam", env.Baikal.Resources("anna", "calendars")[BesprechungKorn.ToString().ToUpper() + ".ics"]);
            }
        }

        [Fact]
        public void AnEventFromThePhoneGetsTheUsersAppointmentCharacteristicWhenNoCharacteristicBelongsToTheUser()
        {
            using (var env = new SyncEnvironment())
            {
                using (var dal = env.Dal())
                {
                    var termineAnna = dal.Characteristic.GetById(AppointmentsAnna);
                    termineAnna.UserName = null;
                    dal.Characteristic.Save(termineAnna);
                }
                env.Pass();

                env.Baikal.PutResource("anna", "calendars", "phone-event-1.ics", PhoneEvent("Zahnarzt", DateTime.Today.AddDays(4).AddHours(9)));
                env.Pass();
                using (var dal = env.Dal())
                {
                    var dentist = dal.Activity.GetByColumnValue("Subject", "Zahnarzt").Single();
                    Assert.Contains(AppointmentsAnna, dal.ActivityCharacteristic.GetByEntityId(dentist.DSN).Select(c => c.DSN));
                }
            }
        }

        [Fact]
        public void ALinkedContactLeavesThePhoneWhenItsAppointmentNoLongerSyncs()
        {
            using (var env = new SyncEnvironment())
            {
                Guid west;
                using (var dal = env.Dal())
                {
                    var address = dal.Address.NewEntity();
                    address.Company = "West KG";
                    address.Surname = "West";
                    dal.Address.Save(address);
                    west = address.DSN;
                    var besichtigung = dal.Activity.GetById(BesichtigungLind);
                    besichtigung.Address1DSN = west;
                    dal.Activity.Save(besichtigung);
                }
                env.Pass();
                var westCard = west.ToString().ToUpper() + ".vcf";
                Assert.True(env.Baikal.Resources("anna", "addressbooks").ContainsKey(westCard));

                using (var dal = env.Dal())
                {
                    dal.ActivityCharacteristic.RemoveCharacteristic(BesichtigungLind, AppointmentsAnna);
                    dal.Activity.Save(dal.Activity.GetById(BesichtigungLind));
                }
                // the event leaves the phone on the pass after the phone reported it back; the contact on the pass after that
                env.Pass();
                env.Pass();
                env.Pass();
                Assert.False(env.Baikal.Resources("anna", "addressbooks").ContainsKey(westCard));
                Assert.True(env.Baikal.Resources("anna", "addressbooks").ContainsKey(Korn.ToString().ToUpper() + ".vcf"));
            }
        }

        [Fact]
        public void ADeleteOnEitherSideReachesTheOther()
        {
            using (var env = new SyncEnvironment())
            {
                Guid ost;
                using (var dal = env.Dal())
                {
                    var address = dal.Address.NewEntity();
                    address.Company = "Ost GmbH";
                    address.Surname = "Ost";
                    dal.Address.Save(address);
                    dal.AddressCharacteristic.AddCharacteristic(address.DSN, MobileAnna);
                    ost = address.DSN;
                }
                // the phone reports the cards written by a pass once more on the next pass; after three passes both sides are settled
                env.Pass();
                env.Pass();
                env.Pass();
                var lindCard = Lind.ToString().ToUpper() + ".vcf";
                var ostCard = ost.ToString().ToUpper() + ".vcf";
                Assert.True(env.Baikal.Resources("anna", "addressbooks").ContainsKey(ostCard));
                Assert.True(env.Baikal.DeleteResource("anna", "addressbooks", lindCard));
                Assert.True(env.Baikal.DeleteResource("anna", "calendars", BesichtigungLind.ToString().ToUpper() + ".ics"));
                using (var dal = env.Dal())
                {
                    dal.AddressCharacteristic.RemoveCharacteristic(ost, MobileAnna);
                    dal.Address.Save(dal.Address.GetById(ost));
                    dal.ActivityCharacteristic.RemoveCharacteristic(BesprechungKorn, AppointmentsAnna);
                    dal.Activity.Save(dal.Activity.GetById(BesprechungKorn));
                }

                env.Pass();
                using (var dal = env.Dal())
                {
                    Assert.NotNull(dal.Address.GetById(Lind));
                    Assert.DoesNotContain(MobileAnna, dal.AddressCharacteristic.GetByEntityId(Lind).Select(c => c.DSN));
                    Assert.NotNull(dal.Activity.GetById(BesichtigungLind));
                    Assert.DoesNotContain(AppointmentsAnna, dal.ActivityCharacteristic.GetByEntityId(BesichtigungLind).Select(c => c.DSN));
                }
                Assert.False(env.Baikal.Resources("anna", "addressbooks").ContainsKey(ostCard));
                Assert.False(env.Baikal.Resources("anna", "calendars").ContainsKey(BesprechungKorn.ToString().ToUpper() + ".ics"));
                Assert.True(env.Baikal.Resources("anna", "addressbooks").ContainsKey(Korn.ToString().ToUpper() + ".vcf"));
            }
        }

        [Fact]
        public void MoreThan5000AddressesLeaveTheUserOneNoteADay()
        {
            using (var env = new SyncEnvironment())
            {
                var skip = typeof(JobWorker).GetMethod("SkipWhenAddressCountGreaterOrEqualsThen", BindingFlags.Instance | BindingFlags.NonPublic);
                var elneVik = new ElneVik(env.Crm.Job, "anna");
                var user = new SyncUser {Username = "anna", BaikalAccount = "anna"};

                Assert.False((bool) skip.Invoke(env.Worker, new object[] {5000, user, elneVik, 5000}));
                Assert.True((bool) skip.Invoke(env.Worker, new object[] {5001, user, elneVik, 5000}));
                Assert.True((bool) skip.Invoke(env.Worker, new object[] {5002, user, elneVik, 5000}));

                using (var dal = env.Dal())
                {
                    var note = dal.Activity.GetByColumnValue("STICHWORT2", $"Sync-Note: {dal.CurrentUserDsn:B}").Single();
                    Assert.Contains("5001 Adressdatensätze", note.Note);
                    Assert.Contains(AppointmentsAnna, dal.ActivityCharacteristic.GetByEntityId(note.DSN).Select(c => c.DSN));
                }
            }
        }
    }
}
