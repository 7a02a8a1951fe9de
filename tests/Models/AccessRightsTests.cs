using System;
using com.belterel.models;
using com.belterel.models.Enums;
using Xunit;

namespace MobileSyncService.Tests.Models
{
    public class AccessRightsTests
    {
        private static readonly Guid UserDsn = Guid.Parse("0b6a9f3e-7f4e-4c39-9a35-4f3b1a1c2d01");
        private static readonly Guid GroupDsn = Guid.Parse("5d2f0c1a-93b4-4e0b-8a55-6f7e8d9c0b02");

        [Fact]
        public void AclStringRoundTripsWithUsersGroupsAndEverybody()
        {
            var acl = $"G{{1}}R,U{{{UserDsn.ToString().ToUpper()}}}X,G{{{GroupDsn.ToString().ToUpper()}}}R";

            var rights = AccessRights.Cast(acl);

            Assert.Equal(AclAccessType.Read, rights.EverybodyAccessType);
            Assert.Equal(2, rights.Rights.Count);
            Assert.Contains(rights.Rights, r => r.DSN == UserDsn && r.Type == AclType.User && r.AccessType == AclAccessType.Write);
            Assert.Contains(rights.Rights, r => r.DSN == GroupDsn && r.Type == AclType.Group && r.AccessType == AclAccessType.Read);
            Assert.Equal(acl, rights.ToString());
        }

        [Fact]
        public void EmptyAclMeansEverybodyWritesAndAddingAUserRestrictsIt()
        {
            var rights = AccessRights.Cast("");
            Assert.Equal(AclAccessType.Write, rights.EverybodyAccessType);
            Assert.Null(rights.ToString());

            rights.AddUser(new User { DSN = UserDsn }, AclAccessType.Read);
            Assert.Equal(AclAccessType.None, rights.EverybodyAccessType);
            Assert.Equal($"U{{{UserDsn.ToString().ToUpper()}}}R", rights.ToString());

            rights -= new User { DSN = UserDsn };
            Assert.Equal(AclAccessType.Write, rights.EverybodyAccessType);
            Assert.Empty(rights.Rights);
        }

        [Fact]
        public void AddedUserRightsKeepEverybodysReadAndADuplicateUserKeepsOneEntry()
        {
            var user = UserDsn.ToString().ToUpper();
            var rights = AccessRights.Cast("G{1}R");

            rights += $"U{{{user}}}X";
            Assert.Equal(AclAccessType.Read, rights.EverybodyAccessType);
            Assert.Equal($"G{{1}}R,U{{{user}}}X", rights.ToString());

            var twice = AccessRights.Cast($"U{{{user}}}R,U{{{user}}}X");
            Assert.Equal($"U{{{user}}}X", twice.ToString());
            Assert.Single(twice.Rights);
        }
    }
}
