// Stand-in for the Thought.vCards library, NOT the real one: the card model with the members that com.belterel.mobilesync AdConverter
// and com.belterel.mobilesync.artifacts AddressSyncModel use. Text members start empty (never null), as the callers call Replace/Trim on them.

using System;
using System.IO;

namespace Thought.vCards
{
    /// <summary>A vCard 3.0 (RFC 2426) contact.</summary>
    public class vCard
    {
        public vCard()
        {
        }

        /// <summary>Reads the first card from vCard text.</summary>
        public vCard(TextReader input)
        {
            new vCardStandardReader().Read(this, input);
        }

        // N: family; given; additional; prefix (the suffix is not kept)
        public string FamilyName { get; set; } = string.Empty;
        public string GivenName { get; set; } = string.Empty;
        public string AdditionalNames { get; set; } = string.Empty;
        public string NamePrefix { get; set; } = string.Empty;

        /// <summary>FN</summary>
        public string FormattedName { get; set; } = string.Empty;
        /// <summary>ORG (the organization name, first component)</summary>
        public string Organization { get; set; } = string.Empty;
        /// <summary>TITLE</summary>
        public string Title { get; set; } = string.Empty;
        /// <summary>UID</summary>
        public string UniqueId { get; set; } = string.Empty;
        /// <summary>REV, written in UTC</summary>
        public DateTime? RevisionDate { get; set; }
        /// <summary>BDAY, a date</summary>
        public DateTime? BirthDate { get; set; }
        /// <summary>X-GENDER</summary>
        public vCardGender Gender { get; set; }

        // Settable, so that Misc.IsEqual (CompareNETObjects with CompareReadOnly = false) compares them;
        // Photos stays get-only and is skipped there: AdConverter adds the photo only after comparing.
        public vCardDeliveryAddressCollection DeliveryAddresses { get; set; } = new vCardDeliveryAddressCollection();
        public vCardPhoneCollection Phones { get; set; } = new vCardPhoneCollection();
        public vCardEmailAddressCollection EmailAddresses { get; set; } = new vCardEmailAddressCollection();
        public vCardWebsiteCollection Websites { get; set; } = new vCardWebsiteCollection();
        public vCardNoteCollection Notes { get; set; } = new vCardNoteCollection();
        public vCardPhotoCollection Photos { get; } = new vCardPhotoCollection();
    }
}
