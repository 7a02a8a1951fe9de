/*
 * Describes an estate record mapped to the OBJ table. It holds Guid keys to related rows, several
 * long text and advertisement columns, commission fields, coordinates and status flags. Each
 * persisted property names its column through a Column attribute, while PropertyAssistName has
 * none. GetLinkCaption turns BelteRelID and Title into a single-line caption for display.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.attributes;
using com.belterel.models.attributes.HelperToDB;
using com.belterel.models.Base;
using com.belterel.models.Enums;

namespace com.belterel.models
{
    [DataContract]
    [Table(TableName)]
    public class Estate: MainBaseModel<EstateDet>
    {
        public const string TableName = "OBJ";

        [DataMember]
        [Column("OBJ_DSN")]
        public Guid ParentDSN { get; set; }

        [DataMember]
        [Column("intern")]
        public string Title { get; set; }

        /// <summary>
        /// The only property here that also carries the EstateFileHelper attribute.
        /// </summary>
        [DataMember]
        [Column("datei")]
        [EstateFileHelper]
        public string File{ get; set; }

        [DataMember]
        [Column("ad_anbieter_dsn")]
        public Guid AdVendorDSN { get; set; }

        [DataMember]
        [Column("ad_kollege_dsn")]
        public Guid AdWhistleDsn { get; set; }

        [DataMember]
        [Column("emsk_dsn")]
        public Guid PropertyAssistDSN { get; set; }

        /// <summary>
        /// Has DataMember but no Column, so it is serialized next to PropertyAssistDSN without a
        /// column mapping of its own.
        /// </summary>
        [DataMember]
        public string PropertyAssistName { get; set; }

        [DataMember]
        [Column("Aktiv")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Declared as int here, while Activity, Document, Inquiry and Project use bool for their
        /// FARCHIV column, so code testing it here needs a numeric comparison.
        /// </summary>
        [DataMember]
        [Column("FArchiv")]
        public int IsArchived { get; set; }

        [DataMember]
        [Column("Stichwort")]
        public string Keyword { get; set; }

        [DataMember]
        [Column("TEXTAUSSTATTUNG")]
        public string TextEquipment { get; set; }

        [DataMember]
        [Column("TEXTERSCHLIESSUNG")]
        public string TextDevelopment { get; set; }

        [DataMember]
        [Column("TEXTBEBAUBARKEIT")]
        public string TextDevelopmentReadiness { get; set; }

        [DataMember]
        [Column("TEXTEXTRA1")]
        public string TextExtra1 { get; set; }

        [DataMember]
        [Column("TEXTEXTRA2")]
        public string TextExtra2 { get; set; }

        [DataMember]
        [Column("TEXTEXTRA3")]
        public string TextExtra3 { get; set; }

        [DataMember]
        [Column("TEXTEXTRA4")]
        public string TextExtra4 { get; set; }

        [DataMember]
        [Column("ADVERTISEMENT1")]
        public string TextAdvertisement1 { get; set; }

        [DataMember]
        [Column("ADVERTISEMENT2")]
        public string TextAdvertisement2 { get; set; }

        [DataMember]
        [Column("ADVERTISEMENT3")]
        public string TextAdvertisement3 { get; set; }

        [DataMember]
        [Column("ADVERTISEMENT4")]
        public string TextAdvertisement4 { get; set; }

        [DataMember]
        [Column("TEXTFREI")]
        public string TextFree { get; set; }

        [DataMember]
        [Column("TEXTLAGE")]
        public string TextLocation { get; set; }

        [DataMember]
        [Column("TEXTOBJEKT")]
        public string TextEstate { get; set; }

        [DataMember]
        [Column("PROVINFO")]
        public string TextCommission { get; set; }
        
        /// <summary>
        /// The property shares its name with its enum type; Inquiry maps a column of the same name
        /// to TradeType.
        /// </summary>
        [DataMember]
        [Column("EART")]
        public EART EART { get; set; }

        /// <summary>
        /// Commission values are strings, so the type enforces no numeric format.
        /// </summary>
        [DataMember]
        [Column("PROV_ANB")]
        public string CommissionInternal { get; set; }

        [DataMember]
        [Column("PROV_INT")]
        public string CommissionExternal { get; set; }

        [DataMember]
        [Column("COMMISSIONFLAG")]
        public bool CommissionFlag { get; set; }

        /// <summary>
        /// Latitude and Longitude default to 0, so an unset position cannot be told apart from the
        /// point 0,0 by value alone.
        /// </summary>
        [DataMember]
        [Column("LATITUDE")]
        public double Latitude { get; set; }

        [DataMember]
        [Column("LONGITUDE")]
        public double Longitude { get; set; }

        [DataMember]
        [Column("PRIORITÄT")]
        public int Priority { get; set; }

        [DataMember]
        [Column("ABTEILUNG")]
        public int Department { get; set; }

        /// <summary>
        /// For example, ID "O-15" and Title "Flat,\r\n 3 rooms" give "O-15 - Flat, 3 rooms"; a
        /// blank Title gives just "O-15".
        /// </summary>
        public override string GetLinkCaption()
        {
            string caption = string.Empty;
            if (!string.IsNullOrWhiteSpace(this.BelteRelID))
            {
                caption = this.BelteRelID.Replace("\r", "").Replace("\n", "").Trim();
            }
            if (!string.IsNullOrWhiteSpace(this.Title))
            {
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    caption = caption + " - " + this.Title.Replace("\r", "").Replace("\n", "").Trim();
                }
                else
                {
                    caption = this.Title.Replace("\r", "").Replace("\n", "").Trim();
                }
            }
            return caption;
        }
    }
}
