/*
 * Maps one row of the AD table to an address record for one or two persons plus company, contact,
 * bank and postal data, with column names and lengths given by attributes. Titles and given names
 * are kept in lists. Name builds the display name from those lists and the surnames, and FirstName
 * and FirstName2 read and replace the first given name. GetLinkCaption and GetPostalAddress join
 * company, name, street, postal code and city into one line. Details, contact type and picture are
 * lazy wrappers whose factories yield empty instances.
 */
using com.belterel.models.attributes;
using com.belterel.models.Base;
using com.belterel.models.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [DataContract]
    [Table(TableName)]
    public class Address : MainBaseModel
    {
        #region Constants

        public const string TableName = "AD"; // Name of the physical table in the database

        #endregion Constants

        #region Fields

        private string _company;

        #endregion Fields

        #region Properties

        [DataMember]
        [Column("AD_DSN")]
        public Guid ParentDSN { get; set; }

        [DataMember]
        [Column("firma")]
        [MaxLength(254)]
        public string Company
        {
            get
            {
                return _company;
            }
            // Every assignment, null included, is copied to IDX_Company; assigning IDX_Company
            // directly is not copied back.
            set
            {
                _company = value;
                this.IDX_Company = _company;
            }
        }

        [DataMember]
        [Column("idx_firma")]
        [MaxLength(254)]
        public string IDX_Company { get; set; }

        [DataMember]
        [Column("Anredekurz", Order = 99)]
        [MaxLength(50)]
        public string Salutation { get; set; }

        [DataMember]
        [Column("Briefanrede", Order = 99)]
        [MaxLength(200)]
        public string PostalSalutation { get; set; }

        [DataMember]
        public string FirstName
        {
            // Returns "" when the list is empty or its first entry is null or empty.
            get
            {
                string returnVal = "";
                if (Givennames.Count > 0 && Givennames[0] != null && !string.IsNullOrEmpty(Givennames[0].ToString()))
                {
                    returnVal = Givennames[0].ToString();
                }
                return returnVal;
            }
            // Replaces the first given name and drops one other copy of the value. Example:
            // ["A","B"] set to "B" becomes ["B"], and set to "C" becomes ["C","B"].
            set
            {
                if (Givennames.Count > 0)
                {
                    Givennames.RemoveAt(0);
                }
                Givennames.Remove(value);
                Givennames.Insert(0, value);
            }
        }

        [DataMember]
        [Column("idx_name", Order = 0)]
        [MaxLength(254)]
        public string Surname { get; set; }

        /// <summary>
        /// Works like FirstName but on Givennames2, the second person's given names.
        /// </summary>
        [DataMember]
        public string FirstName2
        {
            get
            {
                string returnVal = "";
                if (Givennames2.Count > 0 && Givennames2[0] != null && !string.IsNullOrEmpty(Givennames2[0].ToString()))
                {
                    returnVal = Givennames2[0].ToString();
                }
                return returnVal;
            }
            // Same replacement as FirstName: remove index 0, remove one equal entry, then insert
            // at the front.
            set
            {
                if (Givennames2.Count > 0)
                {
                    Givennames2.RemoveAt(0);
                }
                Givennames2.Remove(value);
                Givennames2.Insert(0, value);
            }
        }

        [DataMember]
        [Column("idx_name2", Order = 0)]
        [MaxLength(254)]
        public string Surname2 { get; set; }

        /// <summary>
        /// Built by AddressHelper on every read, since nothing is stored for it.
        /// </summary>
        [DataMember]
        public string FullAddressDetailsString
        {
            get
            {
                return AddressHelper.GetAdressDetailsString(this);
            }
        }

        [DataMember]
        [Column("stichwort")]
        [MaxLength(100)]
        public string Keyword1 { get; set; }

        [DataMember]
        [Column("stichwort2")]
        [MaxLength(100)]
        public string Keyword2 { get; set; }

        [DataMember]
        [Column("position")]
        [MinDB(DBVersion = 333, MatchMode = eMatchMode.IsNewer)]
        [MaxLength(40)]
        public string Position { get; set; }

        [DataMember]
        [Column("email")]
        [MaxLength(254)]
        public string Email { get; set; }

        [DataMember]
        [Column("internet")]
        [MaxLength(254)]
        public string Website { get; set; }

        [DataMember]
        [Column("extra")]
        [MaxLength(254)]
        public string Extra { get; set; }

        [DataMember]
        [Column("farchiv")]
        public bool IsArchived { get; set; }

        [DataMember]
        [Column("achtung")]
        public bool Attention { get; set; }

        [DataMember]
        [Column("suchname")]
        [MaxLength(50)]
        public string Searchname { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an unset birthday holds DateTime's default value.
        /// </summary>
        [DataMember]
        [Column("birthday")]
        public DateTime Birthday { get; set; }

        [DataMember]
        [Column("blz")]
        [MaxLength(8)]
        public string BankCode { get; set; }

        [DataMember]
        [Column("kontonr")]
        [MaxLength(20)]
        public string AccountNumber { get; set; }

        [DataMember]
        [Column("bank")]
        [MaxLength(40)]
        public string Institute { get; set; }

        [DataMember]
        [Column("iban")]
        [MaxLength(34)]
        public string Iban { get; set; }

        [DataMember]
        [Column("bic")]
        [MaxLength(11)]
        public string Bic { get; set; }

        [DataMember]
        [Column("lcid")]
        public int LCID { get; set; }

        [DataMember]
        [Column("MandateID")]
        public string MandateID { get; set; }

        [DataMember]
        [Column("Gruppe")]
        public string Group { get; set; }

        [DataMember]
        [Column("Straße")]
        [MaxLength(254)]
        public string Street { get; set; }

        [DataMember]
        [Column("ort")]
        [MaxLength(50)]
        public string City { get; set; }

        [DataMember]
        [Column("land_plz")]
        [MaxLength(50)]
        public string CountryPostalCode { get; set; }

        [DataMember]
        [Column("land")]
        [MaxLength(100)]
        public string Country { get; set; }

        [DataMember]
        [Column("ortsteil")]
        [MaxLength(100)]
        public string District { get; set; }

        [DataMember]
        [Column("postfach")]
        [MaxLength(30)]
        public string Postbox { get; set; }

        [DataMember]
        [Column("PF_PLZ")]
        public string Postbox_ZipCode { get; set; }

        [DataMember]
        [Column("anrede", Order = 99)]
        [MaxLength(40)]
        public string SalutationLong { get; set; }

        [DataMember]
        [Column("name", Order = 0)]
        [AddressNameConverter]
        [MaxLength(100)]
        public String Name
        {
            // Titles and given names are each followed by a space. Example: Titel ["Dr."],
            // Givennames ["A"], Surname "B" gives "Dr. A B", and without a surname a trailing
            // space remains.
            get
            {
                String fullname = "";
                foreach (string tit in Titel)
                    fullname += tit + " ";
                foreach (string vorname in Givennames)
                    fullname += vorname + " ";
                if (!string.IsNullOrEmpty(Surname))
                    fullname += Surname;
                // A line break separates the second person, and it is written only when that
                // person has a surname, a title or a given name.
                if (!string.IsNullOrEmpty(Surname2) || Titel2.Count > 0 || Givennames2.Count > 0)
                    fullname += Environment.NewLine;
                foreach (string tit in Titel2)
                    fullname += tit + " ";
                foreach (string vorname in Givennames2)
                    fullname += vorname + " ";
                if (!string.IsNullOrEmpty(Surname2))
                    fullname += Surname2;
                return fullname;
            }
        }

        /// <summary>
        /// The name lists start empty, so a new instance yields an empty Name and an empty
        /// FirstName.
        /// </summary>
        [DataMember]
        public List<string> Titel { get; set; } = new List<string>();

        [DataMember]
        public List<string> Givennames { get; set; } = new List<string>();

        [DataMember]
        public List<string> Titel2 { get; set; } = new List<string>();

        [DataMember]
        public List<string> Givennames2 { get; set; } = new List<string>();

        [DataMember]
        [Column("Telefon")]
        [PhoneNumbersConverter]
        public FFPhoneNumbers PhoneNumbers { get; set; } = new FFPhoneNumbers();

        [DataMember]
        [Column("Fax")]
        [MaxLength(40)]
        [FaxNumbersConverter]
        public PhoneEntry FaxNumber { get; set; } = new models.Helper.PhoneEntry();

        [DataMember]
        [Column("WeitEmail")]
        [StringListConverter]
        public List<string> AdditionalEmail { get; set; } = new List<string>();

        /// <summary>
        /// The factories given here yield an empty list, a new ContactType and a new Blob.
        /// </summary>
        public LazyCollection<Details> AddressDetails { get; set; } = new LazyCollection<Details>(() => { return new List<Details>(); });

        public LazyProperty<ContactType> ContactType { get; set; } = new LazyProperty<ContactType>(() => { return new ContactType(); });

        public LazyProperty<Blob> ContactPicture { get; set; } = new LazyProperty<Blob>(() => { return new Blob(); });

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Joins company, name and "postal code city" with ", ". Line breaks inside the company
        /// become spaces and those inside the name become " / ", so a two-person name stays on one
        /// line.
        /// </summary>
        public override string GetLinkCaption()
        {
            string listString = string.Empty;
            if (!string.IsNullOrWhiteSpace(Company))
            {
                listString = Company.Replace("\r\n", " ").Trim();
            }
            if (!string.IsNullOrWhiteSpace(Name))
            {
                if (!string.IsNullOrWhiteSpace(listString))
                {
                    listString = listString + ", " + Name.Replace("\r\n", " / ").Trim();
                }
                else
                {
                    listString = Name.Replace("\r\n", " / ").Trim();
                }
            }
            // The separator is added only when something precedes the city; without a city no
            // postal code is written either.
            if (!string.IsNullOrWhiteSpace(City))
            {
                if (!string.IsNullOrWhiteSpace(listString))
                {
                    listString = listString + ", ";
                }
                if (!string.IsNullOrWhiteSpace(CountryPostalCode))
                {
                    listString = listString + CountryPostalCode + " " + City.Trim();
                }
                else
                {
                    listString = listString + City.Trim();
                }
                listString = listString.Trim();
            }
            return listString;
        }

        /// <summary>
        /// Gives "Street, PostalCode City". The comma appears only when a street is present, and
        /// the postal code only together with a city.
        /// </summary>
        public string GetPostalAddress()
        {
            string listString = string.Empty;
            if (!string.IsNullOrWhiteSpace(Street))
            {
                listString = listString + Street;
            }
            if (!string.IsNullOrWhiteSpace(City))
            {
                if (!string.IsNullOrWhiteSpace(listString))
                {
                    listString = listString + ", ";
                }
                if (!string.IsNullOrWhiteSpace(CountryPostalCode))
                {
                    listString = listString + CountryPostalCode + " " + City.Trim();
                }
                else
                {
                    listString = listString + City.Trim();
                }
                listString = listString.Trim();
            }
            return listString;
        }

        /// <summary>
        /// Returns Name, or "" when Name is null or empty.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            if (!(string.IsNullOrEmpty(this.Name)))
                s = this.Name;
            return s;
        }
        #endregion Public Methods
    }
}
