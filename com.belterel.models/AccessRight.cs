using com.belterel.models.Enums;
using System;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    /// <summary>
    /// One entry of an ACL: a user (U{DSN}) or a group (G{DSN}) with read (R) or write (X) access
    /// </summary>
    [DataContract]
    public class AccessRight
    {
        [DataMember]
        public Guid DSN { get; set; }

        [DataMember]
        public AclType Type { get; set; }

        [DataMember]
        public AclAccessType AccessType { get; set; }

        public override string ToString()
        {
            var type = Type == AclType.Group ? "G" : "U";
            var access = AccessType == AclAccessType.Read ? "R" : "X";
            return $"{type}{DSN.ToString("B").ToUpper()}{access}";
        }

        public override int GetHashCode()
        {
            return new AccessRightComparer().GetHashCode(this);
        }
    }
}
