/*
 * Manages blob records, which are files linked to other records by a table name and a DSN. The
 * queries used for listing select every mapped column except the blob column itself. The base
 * command builders are overridden to use that reduced column list, and the file bytes are read
 * later through a lazy property backed by GetFileData. NewEntity builds entities either from a
 * file on disk or from a byte array and sets their size and hash. SynchronizeBlobs makes the
 * stored blobs for one link match a given list by deleting the rows that are not in it and saving
 * the rest.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    #region

    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.dal.BelteRelDAL.Daos.Utils;
    using com.belterel.models;
    using com.belterel.models.Enums;
    using com.belterel.utils.Extentions;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    #endregion
    class BlobDao : GenericDao<Blob>, IBlobDao
    {
        /// <summary>
        /// Cache for the reduced column list, built on first use; it is rebuilt on later accesses
        /// only while it is still empty.
        /// </summary>
        private string m_Internal_LazyColumns;

        private string m_LazyColumns
        {
            get
            {
                if (string.IsNullOrEmpty(m_Internal_LazyColumns))
                {
                    // Column names come from the attribute metadata of Blob, looked up with
                    // VersionDao, and "blob" is excluded ignoring case. For example, the columns
                    // DSN, uidLINK_DSN and blob give "DSN,uidLINK_DSN".
                    m_Internal_LazyColumns = string.Join(",", AttributeHelper.GetPropertyAttributes<Blob>(VersionDao)
                        .Select(container => container.Value.Column.Name)
                        .Where(column => !string.Equals(column, "blob", StringComparison.OrdinalIgnoreCase))
                        .ToArray());
                }

                return m_Internal_LazyColumns;
            }
        }

        /// <summary>
        /// Every list query below builds on this text, so none of them transfers the file contents.
        /// </summary>
        private string m_SelectQuery => $"SELECT {m_LazyColumns} FROM BLOB";

        private string m_SelectByLinkDsnQuery => $"{m_SelectQuery} WHERE uidLINK_DSN = @LinkDsn";

        private string m_SelectQueryByDsn => $"{m_SelectQuery} WHERE DSN = @dsn";

        private string m_SelectQueryWithBlobByDsn => $"SELECT {m_LazyColumns},blob FROM BLOB WHERE DSN = @dsn";

        #region Constructors

        internal BlobDao()
        {
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public override string TableName => "BLOB";

        #endregion

        #region Methods

        /// <inheritdoc />
        internal override DbCommand GetCommandForGetById(Guid dsn)
        {
            // The base command is kept and only its text is replaced, so the @dsn used here has to
            // be a parameter the base command already carries.
            var command = base.GetCommandForGetById(dsn);
            command.CommandText = m_SelectQueryByDsn;
            return command;
        }

        /// <inheritdoc />
        internal override DbCommand GetCommandForGetAll(int? maxCount = null)
        {
            // Swaps in the reduced column list so that reading all blobs does not load any file
            // contents.
            var command = base.GetCommandForGetAll(maxCount);
            command.CommandText = m_SelectQuery;
            return command;
        }

        /// <inheritdoc />
        internal override DbCommand GetCommandForGetByColumnValue(string whereColumn, object value)
        {
            var command = base.GetCommandForGetByColumnValue(whereColumn, value);
            // The column name is placed into the text as given, while the value travels as the
            // @value parameter of the base command.
            command.CommandText = $"{m_SelectQuery} WHERE {whereColumn} = @value";
            return command;
        }
        #endregion

        #region Methods

        protected override void InitLazyFields(Blob dataObject)
        {
            // The bytes are fetched by a separate query only when FileData.Value is first read.
            dataObject.FileData = new LazyProperty<byte[]>(() => GetFileData(dataObject.DSN));
        }

        /// <summary>
        ///     Generates a new instance of <see cref="Blob" />
        /// </summary>
        /// <param name="fileName">
        ///     The name of the File
        /// </param>
        /// <param name="blobType">
        ///     The type of the Blob
        /// </param>
        /// <param name="linkDsn">
        ///     The DSN to which the File is belonging to
        /// </param>
        /// <param name="linkTable">
        ///     The Table which the File is belonging to
        /// </param>
        /// <param name="isMailAttachment">
        /// </param>
        /// <returns>
        ///     The newly created entity of Blob
        /// </returns>
        public Blob NewEntity(string fileName, AttachmentType blobType, Guid linkDsn = default(Guid), string linkTable = null, bool isMailAttachment = false)
        {
            // If the file does not exist, the entity is built with empty content and the current
            // time, and the file name is kept as passed in.
            var content = new byte[0];

            var lastModifiedTime = DateTime.Now;
            var f = new FileInfo(fileName);

            if (f.Exists)
            {
                content = File.ReadAllBytes(f.FullName);
                // URL attachments keep the full path; every other type keeps only the bare file
                // name.
                if (blobType == AttachmentType.URL)
                {
                    fileName = f.FullName;
                }
                else
                {
                    fileName = f.Name;
                }

                lastModifiedTime = f.LastWriteTime;
            }

            return NewEntity(fileName, content, lastModifiedTime, blobType, linkDsn, linkTable, isMailAttachment);
        }

        public Blob NewEntity(string fileName, byte[] content, DateTime lastWriteTime, AttachmentType blobType, Guid linkDsn = default(Guid), string linkTable = null, bool isMailAttachment = false)
        {
            Blob entity = base.NewEntity();
            entity.FileType = blobType;
            entity.LinkDsn = linkDsn;
            entity.LinkTable = linkTable;
            entity.FileName = fileName;
            entity.IsMailAttachment = isMailAttachment;
            entity.ContentId = string.Empty;
            // URL entries carry no content, so they are returned with size 0 and without a hash or
            // file date.
            if (blobType == AttachmentType.URL)
            {
                entity.FileSize = 0;
                return entity;
            }
            // Non-empty content is hashed from its bytes. Empty content instead gets a random GUID
            // string in braces as its hash, so two empty blobs never share the same hash value in
            // GetByLinkDsnAndHash lookups.
            if (content.Length > 0)
            {
                entity.FileData.Value = content;
                entity.FileSize = content.Length;
                entity.Hash = entity.FileData.Value?.GetHashString();
            }
            else
            {
                entity.Hash = Guid.NewGuid().ToString("B"); 
            }

            entity.FileDate = lastWriteTime;
            return entity;
        }

        /// <summary>
        ///     Selects all Blobs with the given LinkDsn without the LOB
        /// </summary>
        /// <param name="linkDsn">
        ///     The Dsn the Blob is belonging to
        /// </param>
        /// <returns>
        ///     A list of blobs
        /// </returns>
        public List<Blob> GetBlobsByLinkDsn(Guid linkDsn)
        {
            // Returns every blob linked to this DSN, whatever its link table, without file
            // contents.
            var cmd = new SqlCommand(m_SelectByLinkDsnQuery);
            cmd.Parameters.Add("LinkDsn", SqlDbType.UniqueIdentifier);
            cmd.Parameters["LinkDsn"].Value = linkDsn;
            return GetByCommand(cmd);
        }

        public bool BlobExists(Guid linkDsn, string filename, string tabelle)
        {
            var sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "SELECT dsn FROM BLOB WHERE uidLINK_DSN = @LinkDsn and strLinkTable = @table and strSourceFilename = @file ";
            sqlCommand.Parameters.Add("LinkDsn", SqlDbType.UniqueIdentifier);
            sqlCommand.Parameters["LinkDsn"].Value = linkDsn;
            sqlCommand.Parameters.Add("table", SqlDbType.VarChar);
            sqlCommand.Parameters["table"].Value = tabelle;
            sqlCommand.Parameters.Add("file", SqlDbType.VarChar);
            sqlCommand.Parameters["file"].Value = filename;
            // True when at least one row matches the link DSN, the table and the source file name
            // together.
            var result = DataManager.FillDataTable(sqlCommand);


            if (result.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        public void UpdateRemoteLocation(Guid dsn, string remoteLocation)
        {

                SqlCommand command = new SqlCommand("UPDATE BLOB SET [remoteLocation] = @remoteLocation where dsn = @dsn");
                command.Parameters.Add("@remoteLocation", SqlDbType.VarChar).Value = remoteLocation;
                command.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = dsn;
                DataManager.ExecuteNonQuery( command);
        }

        public Blob GetByLinkDsnAndCid(Guid linkDsn, string cid)
        {
            // Both arguments are checked before any query runs; an empty GUID or a blank cid
            // throws.
            if(linkDsn == Guid.Empty)
                throw new Exception("linkDsn cant be empty");
            if(string.IsNullOrWhiteSpace(cid))
                throw new Exception("cid cant be empty ( or white space ) ");

            // Narrows the link query by content id; if several rows match, the first returned is
            // used.
            var command = new SqlCommand(string.Format("{0} and CID = @cid", m_SelectByLinkDsnQuery));
            command.Parameters.Add("LinkDsn", SqlDbType.UniqueIdentifier).Value = linkDsn;
            command.Parameters.Add("cid", SqlDbType.VarChar).Value = cid;
            return this.GetByCommand(command).FirstOrDefault();
        }

        public Blob GetByLinkDsnAndHash(Guid linkDsn, string hash)
        {
            if (linkDsn == Guid.Empty)
                throw new Exception("linkDsn cant be empty");
            if (string.IsNullOrWhiteSpace(hash))
                throw new Exception("hash cant be empty ( or white space ) ");

            // Narrows the link query by hash; if several rows match, the first returned is used.
            var command = new SqlCommand(string.Format("{0} and hash = @hash", m_SelectByLinkDsnQuery));
            command.Parameters.Add("@LinkDsn", SqlDbType.UniqueIdentifier).Value = linkDsn;
            command.Parameters.Add("@hash", SqlDbType.VarChar).Value = hash;
            return this.GetByCommand(command).FirstOrDefault();
        }

        /// <summary>
        ///     Loads the FileData of the blob with the given DSN
        /// </summary>
        /// <param name="blobDsn">
        ///     The DSN of the Blob
        /// </param>
        /// <returns>
        ///     The FileData as Byte[]
        /// </returns>
        public byte[] GetFileData(Guid blobDsn)
        {
            var dbcommand = new SqlCommand("SELECT [Blob] from Blob where DSN = @dsn");
            dbcommand.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = blobDsn;
            var result = DataManager.FillDataTable(dbcommand);

            // Null when no row has this DSN; a row whose blob column is null also yields null.
            if (result.Rows.Count == 0)
            {
                return null;
            }

            return result.Rows[0].Field<byte[]>("blob");
        }

        /// <summary>
        ///     Deletes a all the Blobs in the given table with the given LinkDsn
        /// </summary>
        /// <param name="tableName">
        ///     The name of the table
        /// </param>
        /// <param name="linkDsn">
        ///     The LinkDsn of the blobs
        /// </param>
        public void DeleteByLinkTableAndLinkDsn(string tableName, Guid linkDsn)
        {
            var dbcommand = new SqlCommand("DELETE FROM BLOB WHERE strLinkTable = @table AND uidLINK_DSN = @linkDSN");
            dbcommand.Parameters.Add("@table", SqlDbType.VarChar).Value = tableName;
            dbcommand.Parameters.Add("@linkDSN", SqlDbType.UniqueIdentifier).Value = linkDsn;

            DataManager.ExecuteNonQuery(dbcommand);
        }

        /// <summary>
        ///     Synchronizes list of blob entities in database with the given <paramref name="entities" /> . Removes unused entries
        ///     if <paramref name="entities" /> is <c>null</c> or empty.
        /// </summary>
        /// <param name="linkTable">
        ///     Table in which the blob is used
        /// </param>
        /// <param name="linkDsn">
        ///     DSN of given linkTable
        /// </param>
        /// <param name="entities">
        ///     List of Blob
        /// </param>
        public void SynchronizeBlobs(string linkTable, Guid linkDsn, List<Blob> entities)
        {

            // Both link arguments are required; the list itself may be null or empty.
            if (string.IsNullOrEmpty(linkTable))
            {
                throw new Exception("The linkTable parameter has to be filled");
            }

            if (linkDsn == Guid.Empty)
            {
                throw new Exception("A LinkDsn is not filled");
            }


            // A missing or empty list means the link should have no blobs, so every row for this
            // table and DSN is deleted.
            if (entities == null || entities.Count == 0)
            {
                var query = new SqlCommand("DELETE FROM BLOB WHERE strLinkTable = @LinkTable AND uidLink_DSN = @LinkDsn");
                query.Parameters.Add("@LinkTable", SqlDbType.VarChar).Value = linkTable;
                query.Parameters.Add("@LinkDsn", SqlDbType.UniqueIdentifier).Value = linkDsn;
                DataManager.ExecuteNonQuery(query);
            }
            else
            {

                // The entities must all carry one non-empty LinkTable and one non-empty LinkDsn.
                // These values are not compared with the arguments, because both fields are
                // overwritten with the argument values further down.
                if (entities.Any(x => string.IsNullOrEmpty(x.LinkTable)))
                {
                    throw new Exception("At least one linkTable is not filled");
                }

                if (entities.GroupBy(x => x.LinkTable).Count() > 1)
                {
                    throw new Exception("Sync is only possible on distinct linktable");
                }


                if (entities.Any(x => x.LinkDsn == Guid.Empty))
                {
                    throw new Exception("At least one LinkDsn is not filled");
                }

                if (entities.GroupBy(x => x.LinkDsn).Count() > 1)
                {
                    throw new Exception("Sync is only possible on distinct entities");
                }

                // The entity DSNs become a quoted, comma-separated list, for example "'a…','b…'".
                // Rows for this link whose DSN is not in the list are deleted before the remaining
                // entities are saved.
                var dsns = string.Join(",", entities.Select(s => $"'{s.DSN}'"));
                var query = new SqlCommand($"DELETE FROM BLOB WHERE strLinkTable = @LinkTable AND uidLink_DSN = @LinkDsn AND DSN NOT IN ({dsns})");
                query.Parameters.Add("@LinkTable", SqlDbType.VarChar).Value = linkTable;
                query.Parameters.Add("@LinkDsn", SqlDbType.UniqueIdentifier).Value = linkDsn;
                DataManager.ExecuteNonQuery(query);

                // The link fields are set from the arguments before saving, so the saved rows
                // belong to the same link that was just cleaned up.
                entities.ForEach(blob =>
                {
                    blob.LinkDsn = linkDsn;
                    blob.LinkTable = linkTable;
                }
                     );
                Save(entities);
            }
        }

        #endregion
    }
}
