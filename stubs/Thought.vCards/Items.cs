// Stand-in for the Thought.vCards library, NOT the real one: the parts of a card (phone, e-mail, delivery address,
// website, note, photo) and their collections, with the members that com.belterel.mobilesync AdConverter uses. Collections are lists,
// so Add, Clear, Count, RemoveAt, indexers, ForEach and LINQ work as the callers use them.

using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Thought.vCards
{
    /// <summary>A telephone number (TEL).</summary>
    public class vCardPhone
    {
        public vCardPhone(string fullNumber, vCardPhoneTypes phoneType)
        {
            FullNumber = fullNumber;
            PhoneType = phoneType;
        }

        public string FullNumber { get; set; }
        public vCardPhoneTypes PhoneType { get; set; }
    }

    /// <summary>An e-mail address (EMAIL).</summary>
    public class vCardEmailAddress
    {
        public vCardEmailAddress(string address, vCardEmailAddressType emailType)
        {
            Address = address;
            EmailType = emailType;
        }

        public string Address { get; set; }
        public vCardEmailAddressType EmailType { get; set; }
    }

    /// <summary>A postal address (ADR); the Is* flags are its TYPE parameters.</summary>
    public class vCardDeliveryAddress
    {
        public string Street { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string Region { get; set; } = string.Empty;
        public string PostalCode { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        public bool IsHome { get; set; }
        public bool IsWork { get; set; }
        public bool IsDomestic { get; set; }
        public bool IsInternational { get; set; }
        public bool IsPostal { get; set; }
        public bool IsParcel { get; set; }
    }

    /// <summary>A web address (URL).</summary>
    public class vCardWebsite
    {
        public vCardWebsite(string url, vCardWebsiteTypes websiteType)
        {
            Url = url;
            WebsiteType = websiteType;
        }

        public string Url { get; set; }
        public vCardWebsiteTypes WebsiteType { get; set; }
    }

    /// <summary>A note (NOTE).</summary>
    public class vCardNote
    {
        public vCardNote(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    /// <summary>A picture embedded in the card (PHOTO;ENCODING=b).</summary>
    public class vCardPhoto
    {
        private readonly byte[] data;

        public vCardPhoto(byte[] buffer)
        {
            data = buffer ?? new byte[0];
        }

        /// <summary>The picture as a bitmap (JPEG, PNG, GIF or BMP data).</summary>
        public Bitmap GetBitmap()
        {
            // GDI+ needs the stream for the bitmap's lifetime, so it is not disposed here.
            return new Bitmap(new MemoryStream(data));
        }

        internal byte[] Data => data;

        /// <summary>The image type for the TYPE parameter, from the data's signature.</summary>
        internal string ImageType
        {
            get
            {
                if (data.Length > 3 && data[0] == 0x89 && data[1] == (byte)'P') return "PNG";
                if (data.Length > 3 && data[0] == (byte)'G' && data[1] == (byte)'I') return "GIF";
                if (data.Length > 1 && data[0] == (byte)'B' && data[1] == (byte)'M') return "BMP";
                return "JPEG";
            }
        }
    }

    public class vCardPhoneCollection : List<vCardPhone> { }
    public class vCardEmailAddressCollection : List<vCardEmailAddress> { }
    public class vCardDeliveryAddressCollection : List<vCardDeliveryAddress> { }
    public class vCardWebsiteCollection : List<vCardWebsite> { }
    public class vCardNoteCollection : List<vCardNote> { }
    public class vCardPhotoCollection : List<vCardPhoto> { }
}
