/*
 * Represents a stored file in the blob table. It is tied to a row of another table through
 * LinkTable and LinkDsn, and its bytes are kept in a LazyProperty. The constructors fill the
 * metadata either from a file on disk or from a byte array. For the BlobAttachmentLink type they
 * keep a name and date but store no bytes. IsSameFile compares two blobs by metadata alone, and
 * FileDataConverter writes FileData to JSON only when its value has already been created.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Runtime.Serialization;
using com.belterel.models.attributes;
using com.belterel.models.Base;
using com.belterel.models.Base.Lazy;
using com.belterel.models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.belterel.models
{
    [Table(TableName)]
    public class Blob : BaseModel
    {
        public const string TableName = "blob";

        [DataMember]
        [Column("strSourceFilename")]
        public string FileName { get; set; }

        [DataMember]
        [Column("lngSize")]
        public long FileSize { get; set; }

        [DataMember]
        [Column("lngTyp")]
        public AttachmentType FileType { get; set; }

        [DataMember]
        [Column("strFullText")]
        public string FullText { get; set; }

        [DataMember]
        [Column("strLinkTable")]
        public string LinkTable { get; set; }

        [DataMember]
        [Column("uidLINK_DSN")]
        public Guid LinkDsn { get; set; }

        [DataMember]
        [Column("CHECKOUT_BEN_DSN")]
        public Guid CheckOutDSN { get; set; }

        [DataMember]
        [Column("dtmFileDate")]
        public DateTime FileDate { get; set; }

        [DataMember]
        [Column("blnFulltextIsUpToDate")]
        public bool IsFulltextUpToDate { get; set; }

        [DataMember]
        [Column("mail_attachment")]
        public bool IsMailAttachment { get; set; }

        [DataMember]
        [Column("CID")]
        public string ContentId { get; set; }


        [DataMember]
        [Column("remoteLocation")]
        [MinDB(DBVersion = 350)]
        [MaxLength(1000)]
        public string RemoteLocation { get; set; }

        [DataMember]
        [Column("hash")]
        [MinDB(DBVersion = 351)]
        [MaxLength(100)]
        public string Hash { get; set; }

        /// <summary>
        /// Each Blob starts with its own empty LazyProperty. JSON output goes through
        /// FileDataConverter, which writes null instead of loading a value that was not created.
        /// </summary>
        [JsonConverter(typeof(FileDataConverter))]
        [DataMember]
        [Column("Blob")]
        public virtual LazyProperty<byte[]> FileData { get; set; } = new LazyProperty<byte[]>();

        public Blob()
        { }

        /// <summary>
        /// Sets only the type and link fields; FileName, FileSize, FileDate and FileData keep their
        /// defaults.
        /// </summary>
        public Blob(AttachmentType blobType, Guid linkDsn = default(Guid), string linkTable = null, bool isMailAttachment = false)
        {
            this.FileType = blobType;
            this.LinkDsn = linkDsn;
            this.LinkTable = linkTable;
            this.IsMailAttachment = isMailAttachment;
        }

        public Blob(string fileName, AttachmentType blobType,
            Guid linkDsn = default(Guid), string linkTable = null, bool isMailAttachment = false)
            : this(blobType, linkDsn, linkTable, isMailAttachment)
        {
            // If the path does not exist, the blob keeps the given name unchanged, size 0, no data
            // and the current time as FileDate.
            byte[] buffer = new byte[0];
            var lastWriteTime = DateTime.Now;
            var fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists)
            {
                buffer = File.ReadAllBytes(fileInfo.FullName);
                // A link keeps the absolute path as FileName and leaves FileSize at 0. Other types
                // keep only the name part, so "C:\docs\a.pdf" holding 10 bytes becomes FileName
                // "a.pdf" with FileSize 10.
                if (blobType == AttachmentType.BlobAttachmentLink)
                {
                    fileName = fileInfo.FullName;
                }
                else
                {
                    fileName = fileInfo.Name;
                    this.FileData.Value = buffer;
                    this.FileSize = buffer.Length;
                }
                lastWriteTime = fileInfo.LastWriteTime;
            }
            this.FileDate = lastWriteTime;
            this.FileName = fileName;
        }

        public Blob(string fileName, byte[] content, DateTime lastWriteTime, AttachmentType blobType,
            Guid linkDsn = default(Guid), string linkTable = null, bool isMailAttachment = false) 
            : this(blobType, linkDsn, linkTable, isMailAttachment)
        {
            this.FileName = fileName;
            this.FileDate = lastWriteTime;
            // A link returns before content is touched, so its size is 0 and no bytes are stored,
            // even when content is null.
            if (blobType == AttachmentType.BlobAttachmentLink)
            {
                this.FileSize = 0;
                return;
            }

            // For other types a null content throws NullReferenceException. An empty array leaves
            // FileData unset and FileSize at 0.
            if (content.Length > 0)
            {
                this.FileData.Value = content;
                this.FileSize = content.Length;
            }
        }

        /// <summary>
        /// Returns false if either blob is null, including both. Otherwise it compares five
        /// metadata fields with ordinal string equality and ignores the bytes and link fields, so
        /// two blobs with null Hash and matching name, size, type and location count as the same
        /// file.
        /// </summary>
        public static bool IsSameFile(Blob baseBlob, Blob newBlob)
        {
            if (baseBlob == null || newBlob == null)
            {
                return false;
            }
            return baseBlob.FileName == newBlob.FileName && baseBlob.FileSize == newBlob.FileSize &&
                   baseBlob.Hash == newBlob.Hash && baseBlob.FileType == newBlob.FileType &&
                   baseBlob.RemoteLocation == newBlob.RemoteLocation;
        }
    }

    class FileDataConverter : JsonConverter
    {
        /// <summary>
        /// Accepts any type; it takes effect where a JsonConverter attribute names it, here on
        /// FileData.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        /// <summary>
        /// Since CanRead returns false, Json.NET reads FileData without this converter and does not
        /// reach this exception through that path.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writing an unloaded value as JSON null means serializing a Blob never forces its bytes
        /// to load. A created byte[] becomes a base64 string through Json.NET's default handling.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var lazyValue = value as IAmLazy;
            if (lazyValue != null && lazyValue.IsValueCreated)
            {
                JToken.FromObject(lazyValue.Value).WriteTo(writer);
            }
            else
            {
                JToken.FromObject(new JValue((object)null)).WriteTo(writer);
            }
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

    }
}
