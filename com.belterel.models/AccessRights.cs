/*
 * Holds an access-control list made of an "everybody" level plus explicit user and group rights,
 * and converts it to and from a comma-separated ACL string. Cast and the implicit string
 * conversion parse a string, the + and - operators merge tokens, rights, users or groups into an
 * existing instance and return that same instance, and ToString or the explicit conversion writes
 * the string back. SafeAdd and SafeRemove keep EverybodyAccessType tied to whether Rights is
 * empty: Write means an empty list, and None means explicit rights apply.
 */
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [DataContract]
    public class AccessRights
    {
        #region Fields

        /// <summary>
        /// Starts at Write to match the empty Rights list; the field initializer bypasses the
        /// property setter, so nothing is cleared here.
        /// </summary>
        private AclAccessType m_EverybodyAccessType = AclAccessType.Write;
        /// <summary>
        /// These are the everybody-read and everybody-write tokens searched for in ACL strings.
        /// </summary>
        private const string AllReadACL = "G{1}R";
        private const string AllWriteACL = "G{1}X";

        #endregion Fields

        #region Properties

        [DataMember]
        public List<models.AccessRight> Rights { get; set; } = new List<models.AccessRight>();

        [DataMember]
        public AclAccessType EverybodyAccessType
        {
            get { return m_EverybodyAccessType; }
            // Setting Write always empties Rights, so "everybody may write" and an explicit list
            // are never kept together by this setter.
            set
            {
                m_EverybodyAccessType = value;
                if (value == AclAccessType.Write)
                {
                    Rights.Clear();
                }
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// An existing entry with the same DSN only gets its access type changed, so no duplicate
        /// entry is added.
        /// </summary>
        public void AddUser(User user, AclAccessType accessType = AclAccessType.Write)
        {
            if (user is null)
            {
                return;
            }
            if (this.Contains(user.DSN, AclType.User))
            {
                Rights.FirstOrDefault(s => s.DSN == user.DSN).AccessType = accessType;
            }
            else
            {
                SafeAdd((d) => d.Rights.Add((new AccessRight() { AccessType = accessType, DSN = user.DSN, Type = AclType.User })), this);
            }
        }

        /// <summary>
        /// Takes a User but stores the DSN as a Group entry; a null argument is ignored.
        /// </summary>
        public void AddUserGroup(User userGroup, AclAccessType accessType = AclAccessType.Write)
        {
            if (userGroup is null)
            {
                return;
            }
            if (this.Contains(userGroup.DSN, AclType.Group))
            {
                Rights.FirstOrDefault(s => s.DSN == userGroup.DSN).AccessType = accessType;
            }
            else
            {
                SafeAdd((d) => d.Rights.Add((new AccessRight() { AccessType = accessType, DSN = userGroup.DSN, Type = AclType.Group })), this);
            }
        }

        public void Clear()
        {
            Rights.Clear();
            // Going through the setter with Write also clears Rights again, which leaves the
            // default state.
            EverybodyAccessType = AclAccessType.Write;
        }
        #endregion Public Methods

        public static implicit operator AccessRights(string value)
        {
            return Cast(value);
        }

        #region Operator overlading

        /// <summary>
        /// A string with an everybody token first resets EverybodyAccessType (Write also clears
        /// Rights), and then each parsed right is merged through the AccessRight overload.
        /// </summary>
        public static AccessRights operator +(AccessRights value, string aclString)
        {
            if (string.IsNullOrWhiteSpace(aclString))
            {
                return value;
            }
            if (aclString.Contains(AllWriteACL) || aclString.Contains(AllReadACL))
            {
                SetEveryBodyIfExist(value, aclString);
            }
            ConvertToAccessRight(aclString).ForEach((d) => { value += d; });
            return value;
        }

        /// <summary>
        /// Only the read token lowers the level, and only from Read to None; parsed rights are then
        /// removed one by one.
        /// </summary>
        public static AccessRights operator -(AccessRights value, string aclString)
        {
            if (string.IsNullOrWhiteSpace(aclString))
            {
                return value;
            }
            if (aclString.Contains(AllReadACL) && value.EverybodyAccessType == AclAccessType.Read)
            {
                value.EverybodyAccessType = AclAccessType.None;
            }
            ConvertToAccessRight(aclString).ForEach((d) => { value -= d; });
            return value;
        }

        /// <summary>
        /// If Contains reports the DSN and type, the first entry with that DSN takes the new access
        /// type; otherwise the right is appended through SafeAdd, which may change the everybody
        /// level.
        /// </summary>
        public static AccessRights operator +(AccessRights value, AccessRight accessRight)
        {
            if (accessRight is null)
            {
                return value;
            }
            if (value.Contains(accessRight.DSN, accessRight.Type))
            {
                value.Rights.FirstOrDefault(s => s.DSN == accessRight.DSN).AccessType = accessRight.AccessType;
            }
            else
            {
                SafeAdd((d) => d.Rights.Add(accessRight), value);
            }
            return value;
        }

        /// <summary>
        /// All entries matching both type and DSN are removed, and SafeRemove returns the level to
        /// Write once the list becomes empty.
        /// </summary>
        public static AccessRights operator -(AccessRights value, AccessRight accessRight)
        {
            if (accessRight is null || !value.Contains(accessRight.DSN, accessRight.Type))
            {
                return value;
            }
            SafeRemove((d) => d.Rights.RemoveAll(s => s.Type == accessRight.Type && s.DSN == accessRight.DSN), value);
            return value;
        }

        public static AccessRights operator -(AccessRights value, User user)
        {
            if (user is null || !value.Contains(user.DSN, AclType.User))
            {
                return value;
            }
            SafeRemove((d) => d.Rights.RemoveAll(s => s.Type == AclType.User && s.DSN == user.DSN), value);
            return value;
        }

        public static AccessRights operator -(AccessRights value, UserGroup group)
        {
            if (group is null || !value.Contains(group.DSN, AclType.Group))
            {
                return value;
            }
            SafeRemove((d) => d.Rights.RemoveAll(s => s.Type == AclType.Group && s.DSN == group.DSN), value);
            return value;
        }

        /// <summary>
        /// A null instance gives null, and so does a Write instance, because ToString returns null
        /// for it.
        /// </summary>
        public static explicit operator string(AccessRights v)
        {
            if (v is null)
            {
                return null;
            }
            else
            {
                return v.ToString();
            }
        }

        /// <summary>
        /// Write serializes to null. Read adds the read token in front, and the explicit rights
        /// follow, joined by commas.
        /// </summary>
        public override string ToString()
        {
            if (EverybodyAccessType == AclAccessType.Write)
            {
                return null;
            }
            var retVal = "";
            if (EverybodyAccessType == AclAccessType.Read)
            {
                retVal += AllReadACL + ",";
            }

            // For every DSN that occurs more than once, entries matching the first of its group
            // are removed from Rights itself, so calling ToString changes the list.
            var rightsToRemove = Rights.GroupBy(s => s.DSN).Where(s => s.Skip(1).Any()).Select(s => s.FirstOrDefault()).ToList();
            Rights.RemoveAll(right => rightsToRemove.Contains(right));
            retVal += string.Join(",", Rights.Select(right => $"{right}"));
            // Example: Read with no rights gives the read token plus a comma, and TrimEnd leaves
            // just the token.
            if (retVal.Length > 0)
                retVal = retVal.TrimEnd(',');

            return retVal;
        }

        /// <summary>
        /// An empty or whitespace string gives Write. Otherwise rights are added with AddRange,
        /// which bypasses SafeAdd, so the level stays as SetEveryBodyIfExist chose it: None when
        /// neither token is present.
        /// </summary>
        public static AccessRights Cast(string Acl)
        {
            var rights = new AccessRights();
            if (!string.IsNullOrWhiteSpace(Acl))
            {
                SetEveryBodyIfExist(rights, Acl);
                rights.Rights.AddRange(AccessRights.ConvertToAccessRight(Acl));
            }
            else
            {
                rights.EverybodyAccessType = AclAccessType.Write;
            }
            return rights;
        }

        /// <summary>
        /// Resets to None first, and the write token takes precedence over the read token when both
        /// are present.
        /// </summary>
        private static void SetEveryBodyIfExist(AccessRights rights, string acl)
        {
            rights.EverybodyAccessType = AclAccessType.None;
            if (acl.Contains(AllWriteACL))
            {
                rights.EverybodyAccessType = AclAccessType.Write;
            }
            else if (acl.Contains(AllReadACL))
            {
                rights.EverybodyAccessType = AclAccessType.Read;
            }
        }

        /// <summary>
        /// Each comma-separated token becomes one right. "G{" marks a group and anything else a
        /// user, "}R" marks Read and anything else Write, and the prefix and suffix are stripped
        /// before the rest is parsed as a Guid.
        /// </summary>
        private static List<AccessRight> ConvertToAccessRight(string acl)
        {
            var retVal = new List<AccessRight>();
            foreach (var right in acl.Split(',').Where(s => s != AllReadACL))
            {
                try
                {
                    retVal.Add(new AccessRight()
                    {
                        Type = right.Contains("G{") ? AclType.Group : AclType.User,
                        AccessType = right.Contains("}R") ? AclAccessType.Read : AclAccessType.Write,
                        DSN = Guid.Parse(right.Replace("G{", "").Replace("U{", "").Replace("}X", "").Replace("}R", ""))
                    });
                }
                catch { }
            }
            return retVal;
        }

        /// <summary>
        /// Only an add that takes Rights from empty to non-empty lowers the level to None, and a
        /// Read level is left as it is.
        /// </summary>
        private static void SafeAdd(Action<AccessRights> doAction, AccessRights value)
        {
            var hasNoInnerRights = value.Rights.Count == 0;
            doAction(value);
            if (hasNoInnerRights && value.Rights.Count > 0 && value.EverybodyAccessType != AclAccessType.Read)
            {
                value.EverybodyAccessType = AclAccessType.None;
            }
        }

        /// <summary>
        /// Only a removal that empties a non-empty list restores Write; a Read level is left as it
        /// is.
        /// </summary>
        private static void SafeRemove(Action<AccessRights> doAction, AccessRights value)
        {
            var hasNoInnerRights = value.Rights.Count == 0;
            doAction(value);
            if (!hasNoInnerRights && value.Rights.Count == 0 && value.EverybodyAccessType != AclAccessType.Read)
            {
                value.EverybodyAccessType = AclAccessType.Write;
            }
        }
        #endregion Operator overlading

        public override int GetHashCode()
        {
            // Folds the right hashes in list order starting at 23 and multiplying by 29, then adds
            // the level's hash, so the same rights in a different order usually hash differently.
            return this.EverybodyAccessType.GetHashCode() + this.Rights.Aggregate(23, (acc, r) => acc * 29 + r.GetHashCode());
        }
    }
}
