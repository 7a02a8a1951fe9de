// Stand-in for the Thought.vCards library, NOT the real one: writes a vCard as RFC 2426 (vCard 3.0) text:
// CRLF line ends, lines folded at 75 octets of UTF-8, text values escaped (\\ \, \; \n).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Thought.vCards
{
    /// <summary>Writes vCard 3.0 text.</summary>
    public class vCardStandardWriter
    {
        internal static readonly KeyValuePair<vCardPhoneTypes, string>[] PhoneTypeNames =
        {
            Pair(vCardPhoneTypes.Home, "HOME"), Pair(vCardPhoneTypes.Work, "WORK"), Pair(vCardPhoneTypes.Cellular, "CELL"),
            Pair(vCardPhoneTypes.Fax, "FAX"), Pair(vCardPhoneTypes.Voice, "VOICE"), Pair(vCardPhoneTypes.MessagingService, "MSG"),
            Pair(vCardPhoneTypes.Pager, "PAGER"), Pair(vCardPhoneTypes.BBS, "BBS"), Pair(vCardPhoneTypes.Car, "CAR"),
            Pair(vCardPhoneTypes.IPhone, "IPHONE"), Pair(vCardPhoneTypes.Preferred, "PREF")
        };

        internal static readonly KeyValuePair<vCardEmailAddressType, string>[] EmailTypeNames =
        {
            Pair(vCardEmailAddressType.Internet, "INTERNET"), Pair(vCardEmailAddressType.AOL, "AOL"),
            Pair(vCardEmailAddressType.AttMail, "ATTMAIL"), Pair(vCardEmailAddressType.X400, "X400")
        };

        private static KeyValuePair<TKey, string> Pair<TKey>(TKey key, string name) => new KeyValuePair<TKey, string>(key, name);

        /// <summary>Writes one card, BEGIN:VCARD to END:VCARD.</summary>
        public void Write(vCard card, TextWriter output)
        {
            if (card == null) throw new ArgumentNullException(nameof(card));
            if (output == null) throw new ArgumentNullException(nameof(output));

            Line(output, "BEGIN:VCARD");
            Line(output, "VERSION:3.0");
            Line(output, "N:" + Join(card.FamilyName, card.GivenName, card.AdditionalNames, card.NamePrefix, ""));
            Line(output, "FN:" + Escape(card.FormattedName));
            if (!string.IsNullOrEmpty(card.Organization)) Line(output, "ORG:" + Escape(card.Organization));
            if (!string.IsNullOrEmpty(card.Title)) Line(output, "TITLE:" + Escape(card.Title));

            // Every item of a collection is written, empty ones too, so that a card reads back as it was built.
            foreach (vCardDeliveryAddress a in card.DeliveryAddresses ?? new vCardDeliveryAddressCollection())
            {
                var types = new List<string>();
                if (a.IsHome) types.Add("HOME");
                if (a.IsWork) types.Add("WORK");
                if (a.IsDomestic) types.Add("DOM");
                if (a.IsInternational) types.Add("INTL");
                if (a.IsPostal) types.Add("POSTAL");
                if (a.IsParcel) types.Add("PARCEL");
                Line(output, "ADR" + TypeParam(types) + ":" + Join("", "", a.Street, a.City, a.Region, a.PostalCode, a.Country));
            }
            foreach (vCardPhone p in card.Phones ?? new vCardPhoneCollection())
            {
                var types = PhoneTypeNames.Where(t => (p.PhoneType & t.Key) != 0).Select(t => t.Value);
                Line(output, "TEL" + TypeParam(types) + ":" + Escape(p.FullNumber));
            }
            foreach (vCardEmailAddress e in card.EmailAddresses ?? new vCardEmailAddressCollection())
            {
                var types = EmailTypeNames.Where(t => t.Key == e.EmailType).Select(t => t.Value);
                Line(output, "EMAIL" + TypeParam(types) + ":" + Escape(e.Address));
            }
            foreach (vCardWebsite w in card.Websites ?? new vCardWebsiteCollection())
            {
                // A URI value: not escaped, only kept on one logical line.
                string url = (w.Url ?? "").Replace("\r", "").Replace("\n", "");
                Line(output, "URL" + (w.WebsiteType == vCardWebsiteTypes.Work ? ";TYPE=WORK" : "") + ":" + url);
            }
            foreach (vCardNote n in card.Notes ?? new vCardNoteCollection())
            {
                Line(output, "NOTE:" + Escape(n.Text));
            }
            if (card.BirthDate.HasValue)
            {
                Line(output, "BDAY;VALUE=date:" + card.BirthDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            if (card.Gender != vCardGender.Unknown)
            {
                Line(output, "X-GENDER:" + card.Gender);
            }
            foreach (vCardPhoto photo in card.Photos)
            {
                Line(output, "PHOTO;ENCODING=b;TYPE=" + photo.ImageType + ":" + Convert.ToBase64String(photo.Data));
            }
            if (!string.IsNullOrEmpty(card.UniqueId)) Line(output, "UID:" + Escape(card.UniqueId));
            if (card.RevisionDate.HasValue)
            {
                DateTime rev = card.RevisionDate.Value;
                if (rev.Kind == DateTimeKind.Local) rev = rev.ToUniversalTime();
                Line(output, "REV:" + rev.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
            }
            Line(output, "END:VCARD");
        }

        private static string TypeParam(IEnumerable<string> types)
        {
            string list = string.Join(",", types);
            return list.Length == 0 ? "" : ";TYPE=" + list;
        }

        private static string Join(params string[] components)
        {
            return string.Join(";", components.Select(Escape));
        }

        /// <summary>Escapes a text value: backslash, comma, semicolon and line breaks.</summary>
        internal static string Escape(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            var sb = new StringBuilder(value.Length + 8);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case ',': sb.Append("\\,"); break;
                    case ';': sb.Append("\\;"); break;
                    case '\r':
                        if (i + 1 < value.Length && value[i + 1] == '\n') i++;
                        sb.Append("\\n");
                        break;
                    case '\n': sb.Append("\\n"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Writes a content line, folded so no physical line is longer than 75 octets (UTF-8).</summary>
        private static void Line(TextWriter output, string line)
        {
            int octets = 0;
            for (int i = 0; i < line.Length; i++)
            {
                bool pair = char.IsHighSurrogate(line[i]) && i + 1 < line.Length && char.IsLowSurrogate(line[i + 1]);
                int size = pair ? 4 : line[i] < 0x80 ? 1 : line[i] < 0x800 ? 2 : 3;
                if (octets + size > 75)
                {
                    output.Write("\r\n ");
                    octets = 1;
                }
                output.Write(line[i]);
                if (pair) output.Write(line[++i]);
                octets += size;
            }
            output.Write("\r\n");
        }
    }
}
