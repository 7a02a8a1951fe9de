using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Runtime.Serialization;
using com.belterel.models;
using com.belterel.models.Base;
using CardDav.Response;
using com.belterel.mobilesync.artifacts.Enums;

namespace com.belterel.mobilesync.artifacts.Models.Base
{
    /// <summary>
    /// defines the base for each sync model
    /// </summary>
    [DebuggerDisplay("LeftItemId = {LeftItemId}, FoundInX = {FoundInX}, SyncType = {SyncType}")]
    public class BaseSyncModel : BaseModel
    {

        /// <summary>
        /// contains the DSN of left item
        /// </summary>
        [DataMember]
        [Column("LeftItemId")]
        public Guid LeftItemId { get; set; }

        /// <summary>
        /// contains the DSN of left user
        /// </summary>
        [DataMember]
        [Column("LeftUserId")]
        public Guid LeftUserId { get; set; }
        
        /// <summary>
        /// contains the DSN of right item
        /// </summary>
        [DataMember]
        [Column("RightItemId")] 
        public string RightItemId { get; set; }

        /// <summary>
        /// contains the DSN of right user
        /// </summary>
        [DataMember]
        [Column("RightUserId")]
        public string RightUserId { get; set; }

        /// <summary>
        /// contains the DSN of X_addresses.tablesDSN/ X_activity_attendee.activity_dsn
        /// </summary>
        public Guid MainTableDSN { get; set; }

        /// <summary>
        /// contains the DSN of X_addresses.DSN/ X_activity_attendee.DSN
        /// </summary>
        public Guid MkmLinkDSN { get; set; }

        /// <summary>
        /// contains the ETag of the dav element
        /// </summary>
        [DataMember]
        [Column("Etag")]
        public string Etag { get; set; }

        /// <summary>
        /// contains the SyncType
        /// </summary>
        [DataMember]
        public SyncType SyncType { get; set; }

        /// <summary>
        /// contains the last change
        /// </summary>
        [DataMember]
        public DateTime LastChange { get; set; }

        /// <summary>
        /// contains dav element
        /// </summary>
        [DataMember]
        public IDavElement DavElement { get; set; }

        /// <summary>
        /// detemines whether the item was in the X_Table or in the normal table
        /// </summary>
        [DataMember]
        public bool FoundInX { get; set; }

        /// <summary>
        /// The default factory returns null, so LeftEntity yields null until SetLeftEntity has run.
        /// </summary>
        [DataMember]
        public LazyProperty<MainBaseModel> LeftEntity { get; set; } = new LazyProperty<MainBaseModel>(() => null);

        /// <summary>
        /// Sets the given model to the leftEntity property of this instance.
        /// </summary>
        public virtual void SetLeftEntity(MainBaseModel model)
        {
            // The model must not be null. LeftEntity.Value is assigned before DSN is read, so a
            // null model throws only after this line has run.
            LeftEntity.Value = model;
            LeftItemId = model.DSN;
            // ToUniversalTime treats an Unspecified Kind as local time. On a UTC+2 host, 10:00
            // becomes 08:00 UTC.
            LastChange = model.Modified.ToUniversalTime();
        }
    }
}
