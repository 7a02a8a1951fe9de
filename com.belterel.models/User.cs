/*
 * Maps one row of the BEN table to a user: named columns for identity, contact, signatures and
 * default activity types, three Guid lists each spread over five columns through
 * MultiColumnGuidConverter, and a block of permission columns named after their properties. Only
 * members marked DataMember belong to the data contract, so the password pair and the Groups field
 * stay out of it. Permission flags start false or 0 except aktualisieren, which starts at 10.
 * GetLinkCaption gives a one-line display name, and Groups, ACLTemplates and
 * ExtendedUserPermissions start empty rather than null.
 */
using com.belterel.models.SubModels;
using com.belterel.models.attributes.Converter;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
namespace com.belterel.models
{
    /// <summary>
    /// Public members without DataMember are left out when DataContractSerializer handles this
    /// type.
    /// </summary>
    [DataContract]
    [Table(TableName)]
    public class User : Base.BaseModel
    {
        /// <summary>
        /// Declared as a constant because attribute arguments, such as the Table attribute's, must
        /// be compile-time values.
        /// </summary>
        public const string TableName = "BEN";
        #region Columns
        /// <summary>
        /// Column names differ from property names here: Touch holds the modification time and
        /// Angelegt the creation time, and both carry the same CurrentTime setting.
        /// </summary>
        [DataMember]
        [Column("Touch")]
        [attributes.CurrentTime(OnlyWhenValue = attributes.ECurrentTimeValue.MinValue)]
        public DateTime Modified { get; set; }
        [DataMember]
        [Column("Angelegt")]
        [attributes.CurrentTime(OnlyWhenValue = attributes.ECurrentTimeValue.MinValue)]
        public DateTime Created { get; set; }
        /// <summary>
        /// Length limits in this block: Name and LoginName allow 50 characters, UserID 200, and
        /// most other limited text columns 250.
        /// </summary>
        [DataMember]
        [Column("name")]
        [MaxLength(50)]
        public string Name { get; set; }
        [DataMember]
        [Column("titel")]
        [MaxLength(250)]
        public string Title { get; set; }
        /// <summary>
        /// Autotext carries no MaxLength, like PhoneNumberOffice and both signature columns.
        /// </summary>
        [DataMember]
        [Column("Autotext")]
        public string AutoText { get; set; }
        /// <summary>
        /// Stored in login_name and separate from UserID, which maps to the ID column.
        /// </summary>
        [DataMember]
        [Column("login_name")]
        [MaxLength(50)]
        public string LoginName { get; set; }
        /// <summary>
        /// These two have neither Column nor DataMember, so they are not part of the data contract,
        /// and nothing in this class sets them.
        /// </summary>
        public string PasswordEncrypted { get; set; }
        public string PasswordDecrypted { get; set; }
        [DataMember]
        [Column("aktiv")]
        public bool IsActive { get; set; }
        [DataMember]
        [Column("chef")]
        public bool IsAdministrator { get; set; }
        /// <summary>
        /// Guid keys read from the AD_DSN, SCANART_DSN, TERMINART_DSN and FAXART_DSN columns.
        /// </summary>
        [DataMember]
        [Column("AD_DSN")]
        public Guid AddressDsn { get; set; }
        [DataMember]
        [Column("SCANART_DSN")]
        public Guid DefaultScanActivityTypeDsn { get; set; }
        [DataMember]
        [Column("TERMINART_DSN")]
        public Guid DefaultAppointmentActivityTypeDsn { get; set; }
        [DataMember]
        [Column("FAXART_DSN")]
        public Guid DefaultSendMailActivityTypeDsn { get; set; }
        [DataMember]
        [Column("PROFILE")]
        [MaxLength(250)]
        public string Profile { get; set; }
        /// <summary>
        /// The office phone has no MaxLength, while cell phone, fax and email each allow 250.
        /// </summary>
        [DataMember]
        [Column("TelefonBuero")]
        public string PhoneNumberOffice { get; set; }
        [DataMember]
        [Column("TelefonFunk")]
        [MaxLength(250)]
        public string PhoneNumberCellPhone { get; set; }
        [DataMember]
        [Column("Fax")]
        [MaxLength(250)]
        public string Telefax { get; set; }
        [DataMember]
        [Column("Email")]
        [MaxLength(250)]
        public string Email { get; set; }
        /// <summary>
        /// Department is a plain integer from ABTEILUNGS_NR, not a Guid key like the DSN columns.
        /// </summary>
        [DataMember]
        [Column("ABTEILUNGS_NR")]
        public int Department { get; set; }
        /// <summary>
        /// No Column attribute and an internal setter: only code in this assembly or
        /// deserialization fills it, and it is null until then.
        /// </summary>
        [DataMember]
        public List<string> AclTemplateLines { get; internal set; }
        [DataMember]
        [Column("Position")]
        [MaxLength(250)]
        public string Position { get; set; }
        /// <summary>
        /// Three free-text columns, Sonderinfo1 to Sonderinfo3, each up to 250 characters.
        /// </summary>
        [DataMember]
        [Column("Sonderinfo1")]
        [MaxLength(250)]
        public string SpecialInformation1 { get; set; }
        [DataMember]
        [Column("Sonderinfo2")]
        [MaxLength(250)]
        public string SpecialInformation2 { get; set; }
        [DataMember]
        [Column("Sonderinfo3")]
        [MaxLength(250)]
        public string SpecialInformation3 { get; set; }
        /// <summary>
        /// The signature is held twice, as plain text and as HTML, in separate columns without
        /// length limits.
        /// </summary>
        [DataMember]
        [Column("SIGNATUR")]
        public string SignaturePlain { get; set; }
        [DataMember]
        [Column("SIGNATUR_HTML")]
        public string SignatureHtml { get; set; }
        /// <summary>
        /// DefaultACL is part of the data contract but has no Column attribute.
        /// </summary>
        [DataMember]
        public string DefaultACL { get; set; }
        /// <summary>
        /// Login name in Windows Domain
        /// </summary>
        [DataMember]
        [Column("ID")]
        [MaxLength(200)]
        public string UserID { get; set; }
        #endregion Columns
        #region Tabletranslations
        /// <summary>
        /// The converter attribute ties this list to the five columns STD_MKM1 to STD_MKM5; the
        /// initializer makes the list empty rather than null after construction.
        /// </summary>
        [DataMember]
        [MultiColumnGuidConverter(ColumnList = new string[] { "STD_MKM1", "STD_MKM2", "STD_MKM3", "STD_MKM4", "STD_MKM5" })]
        public List<Guid> StandardCharacteristicDsnList { get; set; } = new List<Guid>();
        /// <summary>
        /// Same five-column pattern with the VOR_MKM columns.
        /// </summary>
        [DataMember]
        [MultiColumnGuidConverter(ColumnList = new string[] { "VOR_MKM1", "VOR_MKM2", "VOR_MKM3", "VOR_MKM4", "VOR_MKM5" })]
        public List<Guid> ToDoListCharacteristicDsnList { get; set; } = new List<Guid>();
        /// <summary>
        /// Same pattern with the PALMPILOT_MKM columns.
        /// </summary>
        [DataMember]
        [MultiColumnGuidConverter(ColumnList = new string[] { "PALMPILOT_MKM1", "PALMPILOT_MKM2", "PALMPILOT_MKM3", "PALMPILOT_MKM4", "PALMPILOT_MKM5" })]
        public List<Guid> OutlookContactCharacteristicDsnList { get; set; } = new List<Guid>();
        #endregion Tabletranslations
        #region UserPermission
        /// <summary>
        /// Ed 4
        /// </summary>
        [Column]
        [DataMember]
        public int FVOR { get; set; }//FVOR
        /// <summary>
        /// Ed 5
        /// </summary>
        [Column]
        [DataMember]
        public int ZEILEN { get; set; }//ZEILEN
        /// <summary>
        /// Ed 11
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_I { get; set; }//MODUL_I
        /// <summary>
        /// Ed 12
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_V { get; set; }//MODUL_V
        /// <summary>
        /// Ed 13
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_G { get; set; }//MODUL_G
        /// <summary>
        /// Ed 14
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_A { get; set; }//MODUL_A
        /// <summary>
        /// Ed 15
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_H { get; set; }//MODUL_H
        /// <summary>
        /// Ed 16
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_X { get; set; }//MODUL_X
        /// <summary>
        /// Ed 17
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_O { get; set; }//MODUL_O
        /// <summary>
        /// Ed 18
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_D { get; set; }//MODUL_D
        /// <summary>
        /// Ed 19
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_R { get; set; }//MODUL_R
        /// <summary>
        /// Ed 20
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_F { get; set; }//MODUL_F
        /// <summary>
        /// Ed 21
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_N { get; set; }//MODUL_N
        /// <summary>
        /// Ed 22
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_B { get; set; }//MODUL_B
        /// <summary>
        /// Ed 23
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_S { get; set; }//MODUL_S
        /// <summary>
        /// Ed 24
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_K { get; set; }//MODUL_K
        /// <summary>
        /// Ed 25
        /// </summary>
        [Column]
        [DataMember]
        public bool MODUL_E { get; set; }//MODUL_E
        /// <summary>
        /// Ed 26
        /// </summary>
        [Column]
        [DataMember]
        public bool FENSTER_CONNEX { get; set; }//FENSTER_CONNEX
        /// <summary>
        /// Ed 28
        /// </summary>
        [Column]
        [DataMember]
        public int aktualisieren { get; set; } = 10; //aktualisieren
        /// <summary>
        /// Ed 29
        /// </summary>
        [Column]
        [DataMember]
        public bool WATCHOCR { get; set; }//WATCHOCR
        /// <summary>
        /// Ed 36
        /// </summary>
        [Column]
        [DataMember]
        public bool DIENSTEADMIN { get; set; }//DIENSTEADMIN
        /// <summary>
        /// Ed 38
        /// </summary>
        [Column]
        [DataMember]
        public bool WATCHINDEXSERVER { get; set; }//WATCHINDEXSERVER
        /// <summary>
        /// Ed 39
        /// </summary>
        [Column]
        [DataMember]
        public bool WATCHCONNEX { get; set; }//WATCHCONNEX
        /// <summary>
        /// Ed 40
        /// </summary>
        [Column]
        [DataMember]
        public bool WATCHNETSCAN { get; set; }//WATCHNETSCAN
        /// <summary>
        /// Ed 41
        /// </summary>
        [Column]
        [DataMember]
        public bool WATCHDAVID { get; set; }//WATCHDAVID
        /// <summary>
        /// Ed 43
        /// </summary>
        [Column]
        [DataMember]
        public bool FENSTER_FELDARTEN { get; set; }//FENSTER_FELDARTEN
        /// <summary>
        /// Ed 44
        /// </summary>
        [Column]
        [DataMember]
        public bool FENSTER_IMPORT { get; set; }
        /// <summary>
        /// Ed 159
        /// </summary>
        [Column]
        [DataMember]
        public bool GlobalChange { get; set; }
        /// <summary>
        /// Ed 258
        /// </summary>
        [Column]
        [DataMember]
        public bool AllowDesignProcess { get; set; }
        #endregion UserPermission
        #region HelperMethodes
        /// <summary>
        /// Removes carriage returns and line feeds without inserting spaces, so a name with a line
        /// break between A and B becomes "AB", then trims; a null or whitespace-only name gives an
        /// empty string.
        /// </summary>
        public override string GetLinkCaption()
        {
            string linkCaption = string.Empty;
            if (!string.IsNullOrWhiteSpace(Name))
            {
                linkCaption = Name.Replace("\r", "").Replace("\n", "").Trim();
            }
            return linkCaption;
        }
        #endregion HelperMethodes
        #region StaticLists
        /// <summary>
        /// List, which will be used by the UI to hold Audit items anmed AclTemplates.
        /// </summary>
        [DataMember]
        public List<string> ACLTemplates { get; set; } = new List<string>();
        #endregion StaticLists
        /// <summary>
        /// A public field rather than a property, with no DataMember, so it stays out of the
        /// contract; its factory yields an empty List&lt;UserGroup&gt;.
        /// </summary>
        public LazyCollection<UserGroup> Groups = new LazyCollection<UserGroup>(() => new List<UserGroup>());
        #region New User Permissions List
        /// <summary>
        /// List, which will be used by the UI to hold 42-51 UserPermission items, and the individual UserPermission : User
        /// </summary>
        [DataMember]
        public ExtendedUserPermissions ExtendedUserPermissions { get; set; } = new ExtendedUserPermissions();
        #endregion
    }
}
