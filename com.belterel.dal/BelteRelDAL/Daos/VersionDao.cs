/*
 * Reports the database schema version from the Version table and the SQL Server version from a
 * live connection. Each value is fetched once per instance and kept in a field. The comparison
 * methods that AttributeHelper's MinDB filter calls are built on DBVersion.
 */
using System;
using System.Data.SqlClient;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    public class VersionDao : LocatorClient, IVersionDao
    {
        public int DBVersion
        {
            get { return GetVersion(); }
        }
        public String SqlServerVersion
        {
            get { return GetSqlServerVersion(); }
        }
        /// <summary>
        /// Takes the first two characters of the server version, so "15.00.2000" gives 15.
        /// </summary>
        public int SqlServerMajorVersion
        {
            get
            {
                return Convert.ToInt32(SqlServerVersion.Substring(0, 2));
            }
        }

        /// <summary>
        /// Parses the text with Convert.ToInt32 before comparing, so a null string compares as 0.
        /// </summary>
        public bool IsNewerVersion(string version)
        {
            int versionInt = Convert.ToInt32(version);

            return IsNewerVersion(versionInt);
        }

        public bool IsNewerVersion(int version)
        {
            return DBVersion > version;
        }

        public bool IsNewerVersionOrEquals(int version)
        {
            return DBVersion >= version;
        }

        private String m_SqlServerVersion = "";
        /// <summary>
        /// -1 marks the value as not loaded. If the Version table has no rows, it stays -1, the
        /// query reruns on every read, and DBVersion returns -1.
        /// </summary>
        private int m_DBVersion = -1;

        private int GetVersion()
        {
            if (m_DBVersion == -1)
            {
                string cmd = "Select TOP 1 Version from Version";
                var rows = DataManager.FillDataTable(new SqlCommand(cmd));

                if (rows.Rows.Count > 0)
                {
                    m_DBVersion = Convert.ToInt32(rows.Rows[0]["Version"].MapToString());
                }
            }

            return m_DBVersion;
        }

        /// <summary>
        /// Opens a connection only to read ServerVersion. An empty field means not loaded, so the
        /// connection is made once per instance.
        /// </summary>
        private String GetSqlServerVersion()
        {
            if (string.IsNullOrEmpty(m_SqlServerVersion))
            {
                using (SqlConnection dbConnection = new SqlConnection(DataManager.ConnectionString))
                {
                    dbConnection.Open();

                    m_SqlServerVersion = dbConnection.ServerVersion;

                    dbConnection.Close();
                }
            }
            return m_SqlServerVersion;
        }
    }
}
