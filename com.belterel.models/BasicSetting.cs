/*
 * Holds one record of system-wide settings as a flat data-contract entity. Each property maps to a
 * named database column through [Column], and most also carry [DataMember] so that
 * DataContractSerializer includes them. String lengths are capped with [MaxLength], which schema
 * generation and DataAnnotations validation both read. The class has no behaviour beyond the
 * dictionary-backed Departments property. Members without [DataMember] keep their column mapping
 * but are left out of data-contract serialization.
 */
using com.belterel.models.attributes;
using com.belterel.models.Base;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    /// <summary>
    /// [DataContract] makes serialization opt-in, so only members marked [DataMember] are written;
    /// a new property added without that attribute stays out of serialized output.
    /// </summary>
    [DataContract]
    public class BasicSetting : BaseModel
    {
        /// <summary>
        /// Overrides the DSN member declared on BaseModel so that it can carry a column name; the
        /// getter and setter are plain auto-property accessors.
        /// </summary>
        [DataMember]
        [Column("DSN")]
        public override Guid DSN { get; set; }
        /// <summary>
        /// The column name differs from the property name, so renaming the property leaves the
        /// database mapping in place, while changing the string points it at another column.
        /// </summary>
        [DataMember]
        [Column("WÄHRUNG")]
        [MaxLength(10)]
        public string Currency { get; set; }
        [DataMember]
        [Column("LAND")]
        [MaxLength(10)]
        public string Country { get; set; }
        /// <summary>
        /// Like the other prefix properties below, this is limited to 10 characters by [MaxLength];
        /// a longer value fails DataAnnotations validation.
        /// </summary>
        [DataMember]
        [Column("KENNUNG_AD")]
        [MaxLength(10)]
        public string AddressIdPrefix { get; set; }
        [DataMember]
        [Column("ETEXTSYSTEM")]
        public int ETEXTSYSTEM { get; set; }
        [DataMember]
        [Column("KENNUNG_ANF")]
        [MaxLength(10)]
        public string InquiryIdPrefix { get; set; }
        [DataMember]
        [Column("KENNUNG_OBJ")]
        [MaxLength(10)]
        public string EstateIdPrefix { get; set; }
        [DataMember]
        [Column("KENNUNG_AKT")]
        [MaxLength(10)]
        public string ActivityIdPrefix { get; set; }
        [DataMember]
        [Column("KENNUNG_AKTEN")]
        [MaxLength(10)]
        public string DocumentIdPrefix { get; set; }
        [DataMember]
        [Column("KENNUNG_Verträge")]
        [MaxLength(10)]
        public string ContractIdPrefix { get; set; }
        /// <summary>
        /// Keeps the column name as its property name, unlike the prefix properties around it, so
        /// code must refer to it by this name.
        /// </summary>
        [DataMember]
        [Column("KENNUNG_ARCHIV")]
        [MaxLength(10)]
        public string KENNUNG_ARCHIV { get; set; }
        [DataMember]
        [Column("KENNUNG_PROJEKTE")]
        [MaxLength(10)]
        public string ProjectIdPrefix { get; set; }
        /// <summary>
        /// Stored as float, like the next three settings, so whole numbers are exact but fractions
        /// such as 0.1 are only approximated; arithmetic on these values carries single-precision
        /// rounding.
        /// </summary>
        [DataMember]
        [Column("MWST")]
        public float MWST { get; set; }
        [DataMember]
        [Column("LANG_AB")]
        public float LANG_AB { get; set; }
        [DataMember]
        [Column("KURZ_AB")]
        public float KURZ_AB { get; set; }
        [DataMember]
        [Column("LISTE_AB")]
        public float LISTE_AB { get; set; }
        /// <summary>
        /// A plain int, so an unset company number reads as 0 rather than null.
        /// </summary>
        [DataMember]
        [Column("FIRMEN_NR")]
        public int CompanyNumber { get; set; }
        /// <summary>
        /// No [MaxLength] here, so annotations put no limit on the length of this text.
        /// </summary>
        [DataMember]
        [Column("ABTEILUNGEN")]
        public string ABTEILUNGEN { get; set; }
        /// <summary>
        /// Has [DataMember] but no [Column], so it carries no explicit column name. It reads and
        /// writes _departments directly, so the setter accepts null and later reads then return
        /// null.
        /// </summary>
        [DataMember]
        public Dictionary<int, string> Departments
        {
            get { return _departments; }
            set { _departments = value; }
        }

        /// <summary>
        /// The initializer gives a constructed instance an empty dictionary. DataContractSerializer
        /// creates objects without running field initializers, so after deserialization this field
        /// stays null unless Departments appears in the data. The internal access lets code in the
        /// same assembly reach the dictionary without going through the property.
        /// </summary>
        internal Dictionary<int, string> _departments = new Dictionary<int, string>();
        /// <summary>
        /// Capped at 4 characters, the tightest string limit in the class.
        /// </summary>
        [DataMember]
        [Column("ZICOM_NR")]
        [MaxLength(4)]
        public string ZICOM_NR { get; set; }
        /// <summary>
        /// Like the other bool settings, this reads as false when the column or the serialized data
        /// gives no value.
        /// </summary>
        [DataMember]
        [Column("KURZEXPOSESBUCHEN")]
        public bool KURZEXPOSESBUCHEN { get; set; }
        [DataMember]
        [Column("LIZENZCODE")]
        [MaxLength(254)]
        public string LicenseCode { get; set; }
        [DataMember]
        [Column("ANREDE")]
        public string Salutation { get; set; }
        [DataMember]
        [Column("TITEL")]
        public string Title { get; set; }
        [DataMember]
        [Column("CALLBYCALL")]
        public string CALLBYCALL { get; set; }
        [DataMember]
        [Column("CALLBYCALLFAX")]
        public bool CALLBYCALLFAX { get; set; }
        [DataMember]
        [Column("FIRMA_NAME")]
        [MaxLength(254)]
        public string CompanyName { get; set; }
        [DataMember]
        [Column("FIRMA_ORT")]
        [MaxLength(254)]
        public string FIRMA_ORT { get; set; }
        [DataMember]
        [Column("FIRMENCODE")]
        public int FIRMENCODE { get; set; }
        [DataMember]
        [Column("STDOLE")]
        public string STDOLE { get; set; }
        /// <summary>
        /// This property and the following login and password columns through HE_PASSWORT have no
        /// [DataMember]. Data-contract serialization therefore omits them, and they are null on a
        /// deserialized copy; only the column mapping carries them.
        /// </summary>
        [Column("IMMONET_BEN_ID")]
        [MaxLength(50)]
        public string IMMONET_BEN_ID { get; set; }
        [Column("IMMONET_PASSWORT")]
        [MaxLength(50)]
        public string IMMONET_PASSWORT { get; set; }
        [Column("IMMONET_PZPSERVER")]
        [MaxLength(254)]
        public string IMMONET_PZPSERVER { get; set; }
        [Column("DIB_BEN_ID")]
        [MaxLength(50)]
        public string DIB_BEN_ID { get; set; }
        [Column("DIB_PASSWORT")]
        [MaxLength(50)]
        public string DIB_PASSWORT { get; set; }
        [Column("SCOUT_BEN_ID")]
        [MaxLength(50)]
        public string SCOUT_BEN_ID { get; set; }
        [Column("SCOUT_PASSWORT")]
        [MaxLength(50)]
        public string SCOUT_PASSWORT { get; set; }
        [Column("PG_BEN_ID")]
        [MaxLength(50)]
        public string PG_BEN_ID { get; set; }
        [Column("PG_PASSWORT")]
        [MaxLength(50)]
        public string PG_PASSWORT { get; set; }
        [Column("HE_BEN_ID")]
        [MaxLength(50)]
        public string HE_BEN_ID { get; set; }
        [Column("HE_PASSWORT")]
        [MaxLength(50)]
        public string HE_PASSWORT { get; set; }
        [DataMember]
        [Column("TIMEVON")]
        [MaxLength(50)]
        public string TIMEVON { get; set; }
        [DataMember]
        [Column("PRIORITAET")]
        public string Priorities { get; set; }
        [DataMember]
        [Column("AUTOTEXT")]
        public string AUTOTEXT { get; set; }
        [DataMember]
        [Column("blnKennungennichteditierbar")]
        public bool CanChangeBelteRelId { get; set; }
        [DataMember]
        [Column("blnDateifeldNichtEditierbar")]
        public bool blnDateifeldNichtEditierbar { get; set; }
        [DataMember]
        [Column("blnNurAdminDarfLoeschen")]
        public bool blnNurAdminDarfLoeschen { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset value reads as DateTime.MinValue.
        /// </summary>
        [DataMember]
        [Column("TOUCH")]
        public DateTime TOUCH { get; set; }
        /// <summary>
        /// Every Firma1 string column from here to Firma1Sonderinfo3 shares the same 250-character
        /// limit, whatever the value holds.
        /// </summary>
        [DataMember]
        [Column("Firma1Name")]
        [MaxLength(250)]
        public string Firma1Name { get; set; }
        [DataMember]
        [Column("Firma1Zusatz")]
        [MaxLength(250)]
        public string Firma1Zusatz { get; set; }
        [DataMember]
        [Column("Firma1Ort")]
        [MaxLength(250)]
        public string Firma1Ort { get; set; }
        [DataMember]
        [Column("Firma1Strasse")]
        [MaxLength(250)]
        public string Firma1Strasse { get; set; }
        [DataMember]
        [Column("Firma1PLZ")]
        [MaxLength(250)]
        public string Firma1PLZ { get; set; }
        [DataMember]
        [Column("Firma1Postfach")]
        [MaxLength(250)]
        public string Firma1Postfach { get; set; }
        [DataMember]
        [Column("Firma1PFPLZ")]
        [MaxLength(250)]
        public string Firma1PFPLZ { get; set; }
        [DataMember]
        [Column("Firma1Telefon")]
        [MaxLength(250)]
        public string Firma1Telefon { get; set; }
        [DataMember]
        [Column("Firma1Fax")]
        [MaxLength(250)]
        public string Firma1Fax { get; set; }
        [DataMember]
        [Column("Firma1Email")]
        [MaxLength(250)]
        public string Firma1Email { get; set; }
        [DataMember]
        [Column("Firma1Internet")]
        [MaxLength(250)]
        public string Firma1Internet { get; set; }
        [DataMember]
        [Column("Firma1Oeffnungszeiten")]
        [MaxLength(250)]
        public string Firma1Oeffnungszeiten { get; set; }
        [DataMember]
        [Column("Firma1Bank")]
        [MaxLength(250)]
        public string Firma1Bank { get; set; }
        [DataMember]
        [Column("Firma1BLZ")]
        [MaxLength(250)]
        public string Firma1BLZ { get; set; }
        [DataMember]
        [Column("Firma1Kontonummer")]
        [MaxLength(250)]
        public string Firma1Kontonummer { get; set; }
        [DataMember]
        [Column("Firma1Geschaeftsfuehrer1")]
        [MaxLength(250)]
        public string Firma1Geschaeftsfuehrer1 { get; set; }
        [DataMember]
        [Column("Firma1Geschaeftsfuehrer2")]
        [MaxLength(250)]
        public string Firma1Geschaeftsfuehrer2 { get; set; }
        [DataMember]
        [Column("Firma1Geschaeftsfuehrer3")]
        [MaxLength(250)]
        public string Firma1Geschaeftsfuehrer3 { get; set; }
        [DataMember]
        [Column("Firma1HRAmtsgericht")]
        [MaxLength(250)]
        public string Firma1HRAmtsgericht { get; set; }
        [DataMember]
        [Column("Firma1HROrt")]
        [MaxLength(250)]
        public string Firma1HROrt { get; set; }
        [DataMember]
        [Column("Firma1HRNummer")]
        [MaxLength(250)]
        public string Firma1HRNummer { get; set; }
        [DataMember]
        [Column("Firma1USTIdentNummer")]
        [MaxLength(250)]
        public string Firma1USTIdentNummer { get; set; }
        [DataMember]
        [Column("Firma1Logo1")]
        [MaxLength(250)]
        public string Firma1Logo1 { get; set; }
        [DataMember]
        [Column("Firma1Logo2")]
        [MaxLength(250)]
        public string Firma1Logo2 { get; set; }
        [DataMember]
        [Column("Firma1Logo3")]
        [MaxLength(250)]
        public string Firma1Logo3 { get; set; }
        [DataMember]
        [Column("Firma1AbsenderzeileBrief")]
        [MaxLength(250)]
        public string Firma1AbsenderzeileBrief { get; set; }
        [DataMember]
        [Column("Firma1AGBHinweis")]
        [MaxLength(250)]
        public string Firma1AGBHinweis { get; set; }
        [DataMember]
        [Column("Firma1Sonderinfo1")]
        [MaxLength(250)]
        public string Firma1Sonderinfo1 { get; set; }
        [DataMember]
        [Column("Firma1Sonderinfo2")]
        [MaxLength(250)]
        public string Firma1Sonderinfo2 { get; set; }
        [DataMember]
        [Column("Firma1Sonderinfo3")]
        [MaxLength(250)]
        public string Firma1Sonderinfo3 { get; set; }
        /// <summary>
        /// The short and long file names are each limited to 50 characters.
        /// </summary>
        [DataMember]
        [Column("MMDateiKurz")]
        [MaxLength(50)]
        public string MMFileShort { get; set; }
        [DataMember]
        [Column("MMDateiLang")]
        [MaxLength(50)]
        public string MMFileLong { get; set; }
        /// <summary>
        /// The server and login are serialized, but smtp_password below has no [DataMember], so a
        /// serialized copy carries the server and login without the password.
        /// </summary>
        [DataMember]
        [Column("smtp_server")]
        [MaxLength(250)]
        public string smtp_server { get; set; }
        [DataMember]
        [Column("smtp_login")]
        [MaxLength(250)]
        public string smtp_login { get; set; }
        /// <summary>
        /// Mapped to its column only; on a deserialized copy this is null.
        /// </summary>
        [Column("smtp_password")]
        [MaxLength(250)]
        public string smtp_password { get; set; }
        [DataMember]
        [Column("immoxml_anid")]
        [MaxLength(50)]
        public string immoxml_anid { get; set; }
        [DataMember]
        [Column("WSEMAIL")]
        [MaxLength(100)]
        public string WSEMAIL { get; set; }
        /// <summary>
        /// The WS text and logo columns from here on have no [MaxLength], so their length is
        /// unconstrained by annotations.
        /// </summary>
        [DataMember]
        [Column("WSLOGOBANNER")]
        public string WSLOGOBANNER { get; set; }
        [DataMember]
        [Column("WSLOGOMENUE")]
        public string WSLOGOMENUE { get; set; }
        [DataMember]
        [Column("WSLOGOWILLKOMMEN")]
        public string WSLOGOWILLKOMMEN { get; set; }
        [DataMember]
        [Column("WSWIRUEBERUNS")]
        public string WSWIRUEBERUNS { get; set; }
        [DataMember]
        [Column("WSHOME")]
        public string WSHOME { get; set; }
        [DataMember]
        [Column("WSAKTUELL")]
        public string WSAKTUELL { get; set; }
        [DataMember]
        [Column("WSCSSDATEI")]
        public string WSCSSDATEI { get; set; }
        [DataMember]
        [Column("WSTEXTBANNER")]
        public string WSTEXTBANNER { get; set; }
        [DataMember]
        [Column("WSTEXTIMPRESSUM")]
        public string WSTEXTIMPRESSUM { get; set; }
        [DataMember]
        [Column("COPYRIGHT")]
        public string Copyright { get; set; }
        [DataMember]
        [Column("SIGNATUR_HTML")]
        public string HtmlSignature { get; set; }
        [DataMember]
        [Column("SIGNATUR")]
        public string PlainSignature { get; set; }
        [DataMember]
        [Column("Firma1LogoPortal")]
        public string Firma1LogoPortal { get; set; }
        /// <summary>
        /// Capped at 5 characters by [MaxLength].
        /// </summary>
        [DataMember]
        [Column("PhoneCountryPrefix")]
        [MaxLength(5)]
        public string PhoneCountryPrefix { get; set; }
        /// <summary>
        /// Kept as an int rather than a bool, so callers compare it against numbers; this class
        /// gives those numbers no meaning.
        /// </summary>
        [DataMember]
        [Column("smtp_ssl")]
        public int smtp_ssl { get; set; }
        /// <summary>
        /// The BIC and IBAN columns have separate limits of 15 and 30 characters.
        /// </summary>
        [DataMember]
        [Column("Firma1Bic")]
        [MaxLength(15)]
        public string Firma1Bic { get; set; }
        [DataMember]
        [Column("Firma1IBan")]
        [MaxLength(30)]
        public string Firma1IBan { get; set; }
    }
}
