using com.belterel.models.Enums;
using System;
using System.Linq;

namespace com.belterel.models
{
    public static class AccessRightsExtensions
    {
        /// <summary>
        /// Whether the ACL holds a right for the user or group with the DSN
        /// </summary>
        public static bool Contains(this AccessRights accessRights, Guid dsn, AclType type)
        {
            return accessRights.Rights.Any(right => right.DSN == dsn && right.Type == type);
        }
    }
}
