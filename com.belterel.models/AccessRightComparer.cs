/*
 * Defines value equality for AccessRight so that two rights match when their Type, AccessType and
 * DSN are all equal, and gives a matching hash code for use in hash-based collections.
 */
using System.Collections.Generic;

namespace com.belterel.models
{
    public class AccessRightComparer : IEqualityComparer<AccessRight>
    {
        private const int Seed = 23;
        private const int Cont = 29;
        public bool Equals(AccessRight x, AccessRight y)
        {
            // Two nulls count as equal, and a null never equals a non-null right.
            if (x is null && y is null)
            {
                return true;
            }
            if (x is null || y is null)
            {
                return false;
            }
            return x.Type == y.Type && x.AccessType == y.AccessType && x.DSN == y.DSN;
        }

        public int GetHashCode(AccessRight obj)
        {
            // The hash starts at 23 and, for each field, multiplies by 29 and adds the field's
            // hash; a null right keeps 23, which stays consistent with two nulls being equal.
            unchecked // Overflow is fine, just wrap
            {
                int hash = Seed;
                if (obj != null)
                {
                    hash = hash * Cont + obj.Type.GetHashCode();
                    hash = hash * Cont + obj.AccessType.GetHashCode();
                    hash = hash * Cont + obj.DSN.GetHashCode();
                }
                return hash;
            }
        }
    }
}
