using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using CardDav.Response;
using com.belterel.mobilesync;
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.artifacts.Enums;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.configuration;
using com.belterel.models;
using com.belterel.models.Base;
using Xunit;

namespace MobileSyncService.Tests.Sync
{
    public class CompareListsTests
    {
        private static readonly DateTime LastSync = new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc);
        private readonly SyncUser _user = new SyncUser {BaikalAccount = "anna", LastChange = LastSync};

        private static AddressSyncModel Left(string rightId, bool inX, DateTime changed, DateTime? modified = null)
        {
            var model = new AddressSyncModel(new Address {DSN = Guid.NewGuid(), Modified = (modified ?? changed).ToLocalTime()})
            {
                RightItemId = rightId, FoundInX = inX
            };
            model.LastChange = changed;
            return model;
        }

        private static AddressSyncModel Right(string rightId, DateTime changed, HttpStatusCode status = HttpStatusCode.OK) =>
            new AddressSyncModel
            {
                RightItemId = rightId, LastChange = changed,
                DavElement = new DavElement {DavName = rightId, Status = status, Modified = changed}
            };

        private List<AddressSyncModel> Compare(List<AddressSyncModel> left, List<AddressSyncModel> right, SyncMode mode)
        {
            var method = typeof(JobWorker).GetMethod("CompareLists", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(typeof(AddressSyncModel));
            return (List<AddressSyncModel>) method.Invoke(new JobWorker("1.0.0.0"), new object[] {_user, left, right, LastSync, mode});
        }

        [Fact]
        public void AddsUpdatesAndDeletesOnTheSideThatDidNotChange()
        {
            var newInCrm = Left(null, false, LastSync.AddHours(1));
            var changedInCrm = Left("a.vcf", true, LastSync.AddHours(2));
            var changedOnPhone = Left("b.vcf", true, LastSync.AddHours(1));
            var deletedOnPhone = Left("c.vcf", true, LastSync.AddHours(1));
            var deletedInCrm = Left("d.vcf", true, LastSync.AddHours(1));
            deletedInCrm.SyncType = SyncType.DeleteRight;
            var goneFromCrm = Left("e.vcf", true, LastSync.AddHours(1));
            goneFromCrm.LeftEntity.Value = null;
            var right = new List<AddressSyncModel>
            {
                Right("a.vcf", LastSync.AddHours(1)), Right("b.vcf", LastSync.AddHours(3)),
                Right("c.vcf", LastSync.AddHours(1), HttpStatusCode.NotFound), Right("new.vcf", LastSync.AddHours(1))
            };

            var result = Compare(new List<AddressSyncModel> {newInCrm, changedInCrm, changedOnPhone, deletedOnPhone, deletedInCrm, goneFromCrm}, right, SyncMode.Peer);

            Assert.Equal(SyncType.AddRight, newInCrm.SyncType);
            Assert.Equal(SyncType.UpdateRight, changedInCrm.SyncType);
            Assert.Equal(SyncType.UpdateLeft, changedOnPhone.SyncType);
            Assert.Equal(SyncType.DeleteLeft, deletedOnPhone.SyncType);
            Assert.Equal(SyncType.DeleteRight, deletedInCrm.SyncType);
            Assert.Equal("/dav.php/addressbooks/anna/BELTEREL/d.vcf", deletedInCrm.DavElement.Href);
            Assert.Equal(SyncType.AddLeft, result.Single(m => m.RightItemId == "new.vcf").SyncType);
            Assert.DoesNotContain(goneFromCrm, result);
            Assert.Equal(6, result.Count);
        }

        [Fact]
        public void AChangeOnBothSidesAtTheSameTimeGoesToTheMasterAndOldChangesAreLeftOut()
        {
            var same = LastSync.AddHours(1);
            var forMasterLeft = Left("a.vcf", true, same);
            var forMasterRight = Left("a.vcf", true, same);
            Compare(new List<AddressSyncModel> {forMasterLeft}, new List<AddressSyncModel> {Right("a.vcf", same)}, SyncMode.MasterLeft);
            Compare(new List<AddressSyncModel> {forMasterRight}, new List<AddressSyncModel> {Right("a.vcf", same)}, SyncMode.MasterRight);
            Assert.Equal(SyncType.UpdateRight, forMasterLeft.SyncType);
            Assert.Equal(SyncType.UpdateLeft, forMasterRight.SyncType);

            var untouched = Left("x.vcf", true, LastSync.AddDays(-3), LastSync.AddDays(-3));
            var onlyInX = Left("y.vcf", true, LastSync.AddHours(1));
            var result = Compare(new List<AddressSyncModel> {untouched, onlyInX}, new List<AddressSyncModel>(), SyncMode.Peer);
            Assert.Equal(SyncType.Skip, untouched.SyncType);
            Assert.Equal(SyncType.UpdateRight, onlyInX.SyncType);
            Assert.Equal(new[] {onlyInX}, result);
        }

        [Fact]
        public void OneWayModesSkipTheChangesForTheOtherSide()
        {
            var skippable = typeof(JobWorker).GetMethod("IsSyncEntrySkippable", BindingFlags.Instance | BindingFlags.NonPublic);
            bool Skips(SyncMode mode, SyncType type) => (bool) skippable.Invoke(new JobWorker("1.0.0.0"), new object[] {mode, type});

            Assert.True(Skips(SyncMode.ImportLeft, SyncType.UpdateLeft));
            Assert.False(Skips(SyncMode.ImportLeft, SyncType.AddRight));
            Assert.True(Skips(SyncMode.ImportRight, SyncType.DeleteRight));
            Assert.False(Skips(SyncMode.ImportRight, SyncType.AddLeft));
            Assert.False(Skips(SyncMode.Peer, SyncType.DeleteLeft));
            Assert.True(Skips(SyncMode.Peer, SyncType.Skip));
        }

        [Fact]
        public void ApiTokensAreDecryptedWithTheKeyTheyWereEncryptedWith()
        {
            var coded = Misc.EncryptRJ256("api-secret");
            Assert.NotEqual("api-secret", coded);
            Assert.Equal("api-secret", Misc.DecryptRJ256(coded));
        }
    }
}
