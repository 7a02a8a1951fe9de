/*
 * Maps one row of the "accounts" table to a data-contract model of a mail account. Each mapped
 * property pairs a DataMember with a Column name. Boolean flags go through BooleanConverter, the
 * default ACL through AccessRightsConverter and the DSN list through GuidListConverter. Signature
 * and the users allowed to send are not mapped to columns. They sit in lazy wrappers whose default
 * factories build an empty signature and an empty list, so reading them on a fresh instance gives
 * empty values instead of null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.ComponentModel;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.Base;
using com.belterel.models.Enums;

namespace com.belterel.models
{
	[DataContract]
	[Table("accounts")]
    public class Account : BaseModel
    {
		[DataMember]
		[Column("email")]
		[MaxLength(250)]
		public string Email { get; set; } 
		[DataMember]
		[Column("login")]
		public string Login { get; set; } 
		[DataMember]
		[Column("MailReplyTo")]
		[MaxLength(320)]
		public string MailReplyTo { get; set; } 
		[DataMember]
		[Column("weiterleitung_aktiv")]
		[BooleanConverter]
		public bool ForwardingIsActive { get; set; } 
		[DataMember]
		[Column("autoreply_aktiv")]
		[BooleanConverter]
		public bool AutoReplyIsActive { get; set; } 
		[DataMember]
		[Column("port_pop")]
		public int PopPort { get; set; }
		[DataMember]
		[Column("port_smtp")]
		public int PortSmtp { get; set; }
		[DataMember]
		[Column("port_imap")]
		public int PortImap { get; set; }
		[DataMember]
		[Column("delete_after_days")]
		public int DeleteMailsAfterXDays { get; set; }
		[DataMember]
		[Column("skip_mailservice")]
		[BooleanConverter]
		public bool DontBeProcessByMailService { get; set; } = false;
		[DataMember]
		[Column("pop_before_smtp")]
		[BooleanConverter]
		public bool PopBeforeSmtp { get; set; } = false;
		[DataMember]
		[Column("enabled")]
		[BooleanConverter]
		public bool IsEnabled { get; set; } = true;
		[DataMember]
		[Column("smtp_ssl")]
		public int SmtpSSL { get; set; }
		[DataMember]
		[Column("imap_ssl")]
		public int ImapSSL { get; set; }
		[DataMember]
		[Column("pop_ssl")]
		public int PopSSL { get; set; }
		[DataMember]
		[Column("keep_popMails")]
		[BooleanConverter]
		public bool KeepPopMails { get; set; }
		[DataMember]
		[Column("default_acl")]
		[AccessRightsConverter]
		public AccessRights DefaultAcl { get; set; } = new AccessRights();
		[DataMember]
		[Column("imap_uidvalidity")]
		public int ImapUidvalidity { get; set; }
		[DataMember]
		[Column("autoreply_end_date_enabled")]
		[BooleanConverter]
		public bool AutoReplyEndDateEnabled { get; set; }
		[DataMember]
		[Column("imap_emails_mark_read")]
		public int ImapEmailsMarkAsRead { get; set; }
		[DataMember]
		[Column("trustServerCertificates")]
		public int TrustServerCertificates { get; set; }
		[DataMember]
		[Column("IsDefault")]
		[BooleanConverter]
		public bool IsDefault { get; set; } = false;
		[DataMember]
		[Column("default_mkm_dsnlist")]
		[GuidListConverter]
		public List<Guid> StandardCharacteristicDsnList { get; set; } = new List<Guid>();
		[DataMember]
		[Column("allow_public_use")]
		[BooleanConverter]
		public bool CanEveryoneSendWithMe { get; set; } = false;
		[DataMember]
		[Column("default_owner_dsn")]
		public Guid DefaultUserDsn { get; set; }
		[DataMember]
		[Column("default_art_dsn")]
		public Guid DefaultReceiveMailActivityTypeDsn { get; set; }
		[DataMember]
		[Column("SignatureType")]
		public AccountSignatureType SignatureType { get; set; }

		/// <summary>
		/// Because it is NotMapped, no column backs this property. The first read of Value runs the
		/// factory and yields a new Signature.
		/// </summary>
		[NotMapped]
		public LazyProperty<Signature> Signature { get; set; } = new LazyProperty<Signature>(() => new Signature());
		/// <summary>
		/// This follows the same pattern as Signature: the first read of Value yields an empty list
		/// of users.
		/// </summary>
		[NotMapped]
		public LazyCollection<User> AllowedUserToSend { get; set; } = new LazyCollection<User>(() => new List<User>());
		[DataMember]
		[Column("failedLogins")]
		public int FailedLogins { get; set; }
	}
}
