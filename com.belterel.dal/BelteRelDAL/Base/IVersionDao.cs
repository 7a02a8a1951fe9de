/*
 * Declares the database version as an int, the SQL Server version as a string and as a major
 * number, and comparisons of a version given as a string or an int.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IVersionDao : ILocatorClient
    {
        int DBVersion { get; }

        string SqlServerVersion { get; }

        int SqlServerMajorVersion { get; }

        bool IsNewerVersion(string version);

        bool IsNewerVersion(int version);

        bool IsNewerVersionOrEquals(int version);
    }
}
