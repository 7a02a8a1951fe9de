// Stand-in for the Thought.vCards library, NOT the real one: reads vCard 3.0 text (RFC 2425/2426) as phones and
// mail programs send it: unfolds lines, drops groups (item1.EMAIL), reads parameters in 3.0 form (TYPE=CELL,VOICE,
// type=pref repeated) and 2.1 form (TEL;CELL), unescapes text and decodes base64 photos.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Thought.vCards
{
    /// <summary>Reads vCard text into a <see cref="vCard"/>.</summary>
    public class vCardStandardReader
    {
        /// <summary>Reads the first card of the text.</summary>
        public vCard Read(TextReader input)
        {
            var card = new vCard();
            Read(card, input);
            return card;
        }

        /// <summary>Reads the first card of the text into <paramref name="card"/>.</summary>
        public void Read(vCard card, TextReader input)
        {
            if (card == null) throw new ArgumentNullException(nameof(card));
            if (input == null) throw new ArgumentNullException(nameof(input));

            bool inCard = false;
            foreach (string line in Unfold(input.ReadToEnd()))
            {
                if (!TryParseLine(line, out string name, out Dictionary<string, List<string>> parameters, out string value)) continue;
                if (!inCard)
                {
                    inCard = name == "BEGIN" && value.Trim().Equals("VCARD", StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                if (name == "END" && value.Trim().Equals("VCARD", StringComparison.OrdinalIgnoreCase)) return;
                ReadProperty(card, name, parameters, value);
            }
            if (!inCard) throw new FormatException("The text holds no BEGIN:VCARD.");
        }

        private static void ReadProperty(vCard card, string name, Dictionary<string, List<string>> parameters, string value)
        {
            var types = new HashSet<string>(Param(parameters, "TYPE").Select(t => t.ToUpperInvariant()));
            switch (name)
            {
                case "N":
                    string[] n = Components(value);
                    card.FamilyName = At(n, 0);
                    card.GivenName = At(n, 1);
                    card.AdditionalNames = At(n, 2);
                    card.NamePrefix = At(n, 3);
                    break;
                case "FN": card.FormattedName = Unescape(value); break;
                case "ORG": card.Organization = At(Components(value), 0); break;
                case "TITLE": card.Title = Unescape(value); break;
                case "UID": card.UniqueId = Unescape(value); break;
                case "NOTE": card.Notes.Add(new vCardNote(Unescape(value))); break;
                case "REV": card.RevisionDate = ParseDate(value, true) ?? card.RevisionDate; break;
                case "BDAY": card.BirthDate = ParseDate(value, false) ?? card.BirthDate; break;
                case "X-GENDER":
                case "GENDER":
                case "X-WAB-GENDER":
                    string g = value.Trim().ToUpperInvariant();
                    if (g.StartsWith("F") || (name == "X-WAB-GENDER" && g == "1")) card.Gender = vCardGender.Female;
                    else if (g.StartsWith("M") || (name == "X-WAB-GENDER" && g == "2")) card.Gender = vCardGender.Male;
                    break;
                case "ADR":
                    string[] a = Components(value);
                    card.DeliveryAddresses.Add(new vCardDeliveryAddress
                    {
                        Street = At(a, 2), City = At(a, 3), Region = At(a, 4), PostalCode = At(a, 5), Country = At(a, 6),
                        IsHome = types.Contains("HOME"), IsWork = types.Contains("WORK"), IsDomestic = types.Contains("DOM"),
                        IsInternational = types.Contains("INTL"), IsPostal = types.Contains("POSTAL"), IsParcel = types.Contains("PARCEL")
                    });
                    break;
                case "TEL":
                    vCardPhoneTypes phoneType = vCardPhoneTypes.Default;
                    foreach (var t in vCardStandardWriter.PhoneTypeNames)
                        if (types.Contains(t.Value)) phoneType |= t.Key;
                    card.Phones.Add(new vCardPhone(Unescape(value).Trim(), phoneType));
                    break;
                case "EMAIL":
                    var emailType = vCardStandardWriter.EmailTypeNames.FirstOrDefault(t => t.Key != vCardEmailAddressType.Internet && types.Contains(t.Value));
                    card.EmailAddresses.Add(new vCardEmailAddress(Unescape(value).Trim(), emailType.Value == null ? vCardEmailAddressType.Internet : emailType.Key));
                    break;
                case "URL":
                    card.Websites.Add(new vCardWebsite(Unescape(value).Trim(), types.Contains("WORK") ? vCardWebsiteTypes.Work : vCardWebsiteTypes.Default));
                    break;
                case "PHOTO":
                    byte[] data = PhotoData(parameters, value);
                    if (data != null) card.Photos.Add(new vCardPhoto(data));
                    break;
            }
        }

        /// <summary>Joins folded lines: a line break followed by a space or tab continues the line.</summary>
        private static IEnumerable<string> Unfold(string text)
        {
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            var current = new StringBuilder();
            foreach (string line in lines)
            {
                if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
                {
                    current.Append(line, 1, line.Length - 1);
                    continue;
                }
                if (current.Length > 0) yield return current.ToString();
                current.Clear().Append(line);
            }
            if (current.Length > 0) yield return current.ToString();
        }

        /// <summary>Splits "group.NAME;param=a,b;PARAM:value"; the name comes back upper case without its group.</summary>
        private static bool TryParseLine(string line, out string name, out Dictionary<string, List<string>> parameters, out string value)
        {
            name = value = null;
            parameters = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var parts = new List<string>();
            var part = new StringBuilder();
            bool quoted = false;
            int i = 0;
            for (; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == ';') { parts.Add(part.ToString()); part.Clear(); }
                else if (!quoted && c == ':') break;
                else part.Append(c);
            }
            if (i >= line.Length) return false;
            parts.Add(part.ToString());
            value = line.Substring(i + 1);

            name = parts[0].Trim().ToUpperInvariant();
            int dot = name.LastIndexOf('.');
            if (dot >= 0) name = name.Substring(dot + 1);
            foreach (string p in parts.Skip(1))
            {
                int eq = p.IndexOf('=');
                string key = eq < 0 ? "TYPE" : p.Substring(0, eq).Trim();
                string values = eq < 0 ? p : p.Substring(eq + 1);
                if (!parameters.TryGetValue(key, out List<string> list)) parameters[key] = list = new List<string>();
                list.AddRange(values.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
            }
            return name.Length > 0;
        }

        private static IEnumerable<string> Param(Dictionary<string, List<string>> parameters, string key)
        {
            return parameters.TryGetValue(key, out List<string> list) ? list : Enumerable.Empty<string>();
        }

        /// <summary>Splits a structured value (N, ADR, ORG) at unescaped semicolons and unescapes each part.</summary>
        private static string[] Components(string value)
        {
            var result = new List<string>();
            int start = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\') i++;
                else if (value[i] == ';')
                {
                    result.Add(Unescape(value.Substring(start, i - start)));
                    start = i + 1;
                }
            }
            result.Add(Unescape(value.Substring(start)));
            return result.ToArray();
        }

        private static string At(string[] parts, int index) => index < parts.Length ? parts[index] : string.Empty;

        /// <summary>Undoes the text escapes: \n or \N is a line break, \x is x.</summary>
        internal static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0) return value;
            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char next = value[++i];
                    sb.Append(next == 'n' || next == 'N' ? '\n' : next);
                }
                else sb.Append(value[i]);
            }
            return sb.ToString();
        }

        private static readonly string[] DateFormats =
        {
            "yyyy-MM-dd'T'HH:mm:ssK", "yyyy-MM-dd'T'HH:mm:ss.fffK", "yyyyMMdd'T'HHmmssK", "yyyy-MM-dd'T'HH:mm:ss",
            "yyyyMMdd'T'HHmmss", "yyyy-MM-dd", "yyyyMMdd"
        };

        /// <summary>REV comes back in UTC; BDAY as a plain date (a time part is dropped).</summary>
        private static DateTime? ParseDate(string value, bool utc)
        {
            string s = value.Trim();
            if (!utc && s.Length >= 10 && s[4] == '-') s = s.Substring(0, 10);
            else if (!utc && s.Length > 8 && s[8] == 'T') s = s.Substring(0, 8);
            var styles = utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
            if (DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, styles, out DateTime date)) return date;
            return null;
        }

        /// <summary>Inline data: ENCODING=b (3.0), ENCODING=BASE64 (2.1) or a data: URI (4.0). Links are not fetched.</summary>
        private static byte[] PhotoData(Dictionary<string, List<string>> parameters, string value)
        {
            string encoding = Param(parameters, "ENCODING").FirstOrDefault()?.ToUpperInvariant();
            string base64 = null;
            if (encoding == "B" || encoding == "BASE64") base64 = value;
            else if (value.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && value.IndexOf(";base64,", StringComparison.OrdinalIgnoreCase) > 0)
                base64 = value.Substring(value.IndexOf(',') + 1);
            if (base64 == null) return null;
            try
            {
                return Convert.FromBase64String(new string(base64.Where(c => !char.IsWhiteSpace(c)).ToArray()));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
