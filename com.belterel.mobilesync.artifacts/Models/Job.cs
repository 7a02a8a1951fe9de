/*
 * Data-contract types that describe sync work. SyncUser holds one account with its role and
 * address and calendar sync tokens. Job groups users under one SQL server connection, and
 * SynchronisationJob groups users with a database model and a path. These types hold data only,
 * apart from the IsCloud check.
 */
using System.Collections.Generic;
using com.belterel.utils.MSSQL.Models;
using System.Diagnostics;
using System.Runtime.Serialization;
using com.belterel.mobilesync.artifacts.Enums;

namespace com.belterel.mobilesync.artifacts.Models
{
    /// <summary>
    /// defines the information about sql server and company
    /// </summary>
    [DataContract]
    [DebuggerDisplay("Username = {Username}, BaikalAccount = {BaikalAccount}")]
    public class SyncUser
    {
        [DataMember]
        public int? Id { get; set; }

        [DataMember]
        public int? CompanyId { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string BaikalAccount { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        /// <summary>
        /// This value is nullable, unlike the non-nullable LastChange on BaseSyncModel.
        /// </summary>
        [DataMember]
        public System.DateTime? LastChange { get; set; }

        [DataMember]
        public ERole UserRole { get; set; }

        /// <summary>
        /// Address and calendar sync tokens are kept as two separate integer counters.
        /// </summary>
        [DataMember]
        public int AddressSyncToken { get; set; }

        [DataMember]
        public int CalendarSyncToken { get; set; }

    }

    /// <summary>
    /// defines the information about sql server and company
    /// </summary>
    [DataContract]
    [DebuggerDisplay("Server = {Server}, DbUser = {DbUser}, User.Count = {Users.Count}")]
    public class Job
    {
        [DataMember]
        public string Server { get; set; }

        [DataMember]
        public string DbUser { get; set; }

        [DataMember]
        public string DbPassword { get; set; }

        [DataMember]
        public string Database { get; set; }

        [DataMember]
        public string SyncVersion { get; set; }

        [DataMember]
        public List<SyncUser> Users { get; set; }
    }

    public class SynchronisationJob
    {
        public string JobID { get; set; }

        public string BelteRelPath { get; set; }

        public List<SyncUser> Users { get; set; }

        public DataBaseModel DbModel { get; set; }

        /// <summary>
        /// True whenever BelteRelPath is null or empty, so any non-empty path, even whitespace,
        /// marks the job as not cloud.
        /// </summary>
        public bool IsCloud => string.IsNullOrEmpty(BelteRelPath);
    }
}
