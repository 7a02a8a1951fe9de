using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    /// <summary>
    /// A blob belongs to another row through a link DSN and a link table name, and most lookups
    /// here select by that link. Argument order varies: NewEntity and BlobExists take the DSN
    /// before the table, while SynchronizeBlobs and DeleteByLinkTableAndLinkDsn take the table
    /// first.
    /// </summary>
    public interface IBlobDao : IGenericDao<Blob>
    {
        /// <summary>
        /// Creates a new Blob instance.
        ///
        /// It is the creator job to save this Instance.
        /// </summary>
        /// <param name="fileName">A unique filename for this blob.</param>
        /// <param name="linkDsn">The DSN to link at. This may be an Object (with Boby), an Activity (with Activity) or an ActivityDet (with ActivityDet).</param>
        /// <param name="linkTable">The Name of the Entity that this Blob belongs to. </param>
        /// <param name="isMailAttachment">Indicates whether this blob is attached to an email activity. Default: false.</param>
        /// <returns>The new instance.</returns>
        Blob NewEntity(string fileName, AttachmentType blobType, Guid linkDsn = new Guid(), string linkTable = null, bool isMailAttachment = false);

        /// <summary>
        /// Returns a Blob instance of a given file.
        ///
        /// It is the creator job to save this Instance.
        /// </summary>
        /// <param name="fileName">The file name of the file (fully qualified).</param>
        /// <param name="content">The file content.</param>
        /// <param name="linkDsn">The DSN to link at. This may be an Object (with Boby), an Activity (with Activity) or an ActivityDet (with ActivityDet).</param>
        /// <param name="linkTable">The Name of the Entity that this Blob belongs to. </param>
        /// <param name="isMailAttachment">Indicates whether this blob is attached to an email activity. Default: false. Be carefull, the value is not saved in database...</param>
        /// <returns>The new instance.</returns>
        Blob NewEntity(string fileName, byte[] content, DateTime lastWriteTime, AttachmentType blobType, Guid linkDsn = new Guid(), string linkTable = null, bool isMailAttachment = false);

        /// <summary>
        /// Returns all blob instances of a given link dsn.
        /// </summary>
        /// <param name="linkDsn">The link dsn.</param>
        /// <returns>A list of Blob instances.</returns>
        List<Blob> GetBlobsByLinkDsn(Guid linkDsn);

        /// <summary>
        /// Checks if a Blob entry exists in database.
        /// </summary>
        /// <param name="linkDsn">The link's DSN.</param>
        /// <param name="filename">The filename to lock for.</param>
        /// <param name="tabelle">The link's table name.</param>
        /// <returns>True if an entry is found, otherwise false.</returns>
        bool BlobExists(Guid linkDsn, string filename, string tabelle);

        /// <summary>
        /// Inserts or updates Blob instances.
        /// </summary>
        /// <param name="linkTable">The link's table name.</param>
        /// <param name="linkDsn">The link's DSN.</param>
        /// <param name="entities">The list of blob instances.</param>
        void SynchronizeBlobs(string linkTable, Guid linkDsn, List<Blob> entities);

        /// <summary>
        ///Get a blob by it's Content ID.
        /// </summary>
        /// <param name="linkDsn">The link's DSN.</param>
        /// <param name="cid">The Content ID.</param>
        /// <returns>The Blob instance.</returns>
        Blob GetByLinkDsnAndCid(Guid linkDsn, string cid);
        /// <summary>
        /// Looks up by the blob's own DSN, unlike the lookups above that go by linkDsn. It returns
        /// only the content bytes, not a Blob.
        /// </summary>
        byte[] GetFileData(Guid blobDsn);
        /// <summary>
        /// Returns a single Blob, as GetByLinkDsnAndCid does, and searches only within one link.
        /// </summary>
        Blob GetByLinkDsnAndHash(Guid linkDsn, string hash);

        /// <summary>
        /// Keyed by DSN alone, so no Blob instance is passed.
        /// </summary>
        void UpdateRemoteLocation(Guid dsn, string remoteLocation);
        /// <summary>
        /// Removes every blob of one link, matched by both table and DSN.
        /// </summary>
        void DeleteByLinkTableAndLinkDsn(string tableName, Guid linkDsn);
    }
}
