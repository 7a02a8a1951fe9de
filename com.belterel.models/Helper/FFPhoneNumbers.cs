/*
 * Turns free-text phone numbers into PhoneEntry records held in a dictionary keyed by slot
 * position, and converts that dictionary to and from tab-separated text with one line per slot.
 * BuildPhoneEntry splits trailing text off as the description and reduces the rest to digits. It
 * takes the country code from a leading + or 00, or else from the static Country region shared by
 * all calls, and lets libphonenumber split the number into fields. Parse and ToFfDbString carry
 * only city code, number and description, so CountryCode does not survive a round trip.
 */
using com.belterel.models.Enums;
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace com.belterel.models.Helper
{
    /// <summary>
    /// One phone slot; all fields start as empty strings, so a fresh entry formats as empty and
    /// serializes as two tabs.
    /// </summary>
    [DebuggerDisplay("Number = {Number}")]
    public class PhoneEntry
    {
        public const char Seperator = '\t';

        public string CountryCode { get; set; }
        public string CityCode { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }

        public PhoneEntry()
        {
            CountryCode = string.Empty;
            CityCode = string.Empty;
            Number = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// City code and number joined by one space, e.g. "+49(30)" and "1234567" give "+49(30)
        /// 1234567"; without a city code only the number.
        /// </summary>
        public string FormatedNumber
        {
            get
            {
                if (string.IsNullOrEmpty(CityCode))
                {
                    return Number;
                }
                return $"{CityCode}{" "}{Number}";

            }
        }

        public string ToFfDbString()
        {
            return $"{CityCode}{Seperator}{Number}{Seperator}{Description}";
        }

    }

    [DebuggerDisplay("Count = {count}")]
    public class FFPhoneNumbers : Dictionary<int, PhoneEntry>
    {
        public static string Country { get; set; }

        /// <summary>
        /// Line j becomes the entry at key j, with tab-separated columns read as city code, number
        /// and description; missing columns stay empty.
        /// </summary>
        public static FFPhoneNumbers Parse(string ffDbPhoneString)
        {
            FFPhoneNumbers phones = new FFPhoneNumbers();
            PhoneEntry currentphone;
            // The new instance already holds one empty slot per PhoneType name, so the first
            // phoneCnt lines overwrite those slots and later lines are added.
            int phoneCnt = phones.Keys.Count;
            // Dropping carriage returns lets CRLF text split cleanly, and TrimEnd keeps the final
            // newline from adding an empty entry; null or empty input still gives one empty line
            // for slot 0.
            string[] lines = (ffDbPhoneString ?? String.Empty).Replace("\r", "").TrimEnd().Split('\n');

            for (int j = 0; j < lines.Length; j++)
            {
                string[] parts = lines[j].Split('\t');
                currentphone = new PhoneEntry();
                if (parts.Length > 0) { currentphone.CityCode = parts[0]; }
                if (parts.Length > 1) { currentphone.Number = parts[1]; }
                if (parts.Length > 2) { currentphone.Description = parts[2]; }

                if (j < phoneCnt)
                {
                    phones[j] = currentphone;
                }
                else
                {
                    phones.Add(j, currentphone);
                }
            }
            return phones;
        }

        /// <summary>
        /// Convert Phone-String to a PhoneEntry
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static PhoneEntry BuildPhoneEntry(string number)
        {
            int countryCode = GetCountryCode(number, FFPhoneNumbers.Country);
            PhoneEntry phone = new PhoneEntry();
            try
            {
                string description = GetDescription(number);

                PhoneNumberUtil phoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
                string defaultRregion = phoneUtil.GetRegionCodeForCountryCode(countryCode);

                // Digits only with a leading country code removed, e.g. "030 1234 Büro" with 49
                // gives "0301234", and GetDescription gives "Büro".
                string preparedNumber = PrepareNumber(number, countryCode.ToString()); //Nummer bereinigen
                PhoneNumber formatedNumber = phoneUtil.Parse(preparedNumber, defaultRregion);

                // INTERNATIONAL output separates groups by spaces, e.g. "+49 30 1234567": country
                // prefix, area code, then the remaining groups.
                string[] parts = phoneUtil.Format(formatedNumber, PhoneNumberFormat.INTERNATIONAL).Split(' ');
                // Three or more groups give CountryCode "+49", CityCode "+49(30)" and the
                // remaining groups rejoined with single spaces as Number; with two groups
                // CountryCode stays empty, and with one only Description is set.
                if (parts.Length >= 3)
                {
                    phone.CountryCode = parts[0];
                    phone.CityCode = $"{parts[0]}({parts[1]})";
                    for (int i = 2; i <= parts.Length - 1; i++) { phone.Number += parts[i] + " "; } //Rest der Felder der Nummer
                    if (phone.Number != null) { phone.Number = phone.Number.TrimEnd(); } //letzes Leerz. entf.
                }
                else if (parts.Length >= 2)
                {
                    phone.CityCode = parts[0];
                    phone.Number = parts[1].Trim();
                }
                phone.Description = description;
            }
            catch (Exception)
            {
                // Parse can throw, e.g. for input starting with text; the raw input is then kept
                // as Number with every other field empty.
                phone.Number = number;
            }
            return phone;
        }

        /// <summary>
        /// Fügt dem FfPhoneObjekt eine neue PhoneNumber hinzu.
        /// </summary>
        /// <param name="number">Nummernangabe als String. Diese wird anschließend in einer PhoneEntry ausgestaltet.</param>
        /// <param name="type">Der Typ der Telefonnummer. Bestimmt, an welcher Stelle diese im FfPhoneFormat eingetragen wird.</param>
        public void AddPhoneNumber(string number, PhoneType type)
        {
            // Replaces the entry at the slot equal to the enum's integer value; this matches the
            // constructor's slots 0 to name count minus one when the enum values run consecutively
            // from 0.
            PhoneEntry entry = BuildPhoneEntry(number);

            int enumIndex = Convert.ToInt32(type);
            if (this.ContainsKey(enumIndex))
                this.Remove(enumIndex);
            this.Add(enumIndex, entry);
        }

        /// <summary>
        /// Erstellt eine neue leere Liste von Nummern
        /// </summary>
        public FFPhoneNumbers()
        {
            // One empty entry per PhoneType name, keyed 0, 1, 2 and so on, so every slot is
            // written even when unset.
            int cnt = Enum.GetNames(typeof(PhoneType)).Length;

            for (int i = 0; i < cnt; i++)
            {
                this.Add(i, new PhoneEntry());
            }
        }

        /// <summary>
        /// Generiert aus dem vorhandenen Object einen string im FfFormat.
        /// </summary>
        /// <returns>FfFormatierter String mit den derzeitigen Nummern.</returns>
        public string ToFfDbString()
        {
            StringBuilder sb = new StringBuilder();
            // Writes keys 0 through the highest key, filling gaps with empty entries so each
            // line's position equals its key when parsed again.
            int maxPosition = this.GetMaxPosition();

            for (int i = 0; i <= maxPosition; i++)
            {
                PhoneEntry entry = this.ContainsKey(i) ? this[i] : new PhoneEntry();
                sb.AppendLine(entry.ToFfDbString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generiert aus der übergebenen FfFphoneConfig einen string im FfFormat. Alle leeren Positionen bis zur maximmalen Position n werden mit leeren Feldern entsprechend befüllt.
        /// </summary>
        /// <param name="numbers">Numben, aus welchen der FFFormatierte String generiert werden soll. </param>
        /// <returns></returns>
        public static string ToFfDbString(FFPhoneNumbers numbers)
        {
            StringBuilder sb = new StringBuilder();
            int maxPosition = numbers.GetMaxPosition();

            for (int i = 0; i <= maxPosition; i++)
            {
                PhoneEntry entry = numbers.ContainsKey(i) ? numbers[i] : new PhoneEntry();
                sb.AppendLine(entry.ToFfDbString());
            }

            return sb.ToString();
        }

        public int GetMaxPosition()
        {
            int maxPosition = 0;
            foreach (int key in Keys)
            {
                maxPosition = maxPosition < key ? key : maxPosition;
            }
            return maxPosition;
        }

        private static int GetCountryCode(string number, string defaultRregion)
        {
            string normalisedNumber = PhoneNumberUtil.NormalizeDigitsOnly(number);

            //Default
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            // Default is the country code of the given region; only a leading + or 00 triggers the
            // scan below.
            int countryCode = phoneUtil.GetCountryCodeForRegion(defaultRregion);

            //Ident by compare number start with country code
            if (number.StartsWith("+") || number.StartsWith("00"))
            {
                foreach (string region in phoneUtil.GetSupportedRegions())
                {
                    int regionCountryCode = phoneUtil.GetCountryCodeForRegion(region);
                    // Digits are compared as prefixes, e.g. "+49 30 1234" normalizes to "49301234"
                    // and matches 49, while a 00 prefix keeps its zeros and matches "0049"; the
                    // loop never breaks, so the last matching region wins.
                    if (normalisedNumber.StartsWith(regionCountryCode.ToString()) || normalisedNumber.StartsWith("00" + regionCountryCode.ToString()))
                    {
                        countryCode = regionCountryCode;
                    }
                }
            }

            return countryCode;
        }

        private static string GetDescription(string number)
        {
            string description = "";
            // Masking "/ -" and "/-" as "#" and "$", characters outside the separator list, makes
            // either sequence start the description; the returned text restores them.
            number = number.Replace("/ -", "#").Replace("/-", "$");

            try
            {
                int i = 0;
                foreach (char c in number)
                {
                    if (Char.IsNumber(c) == false) //Buchstabe
                    {
                        string chr = c.ToString();
                        if (chr != " " && chr != "�" && chr != "(" && chr != ")" && chr != "/" && chr != @"\" && chr != "-" && chr != "+")
                        {
                            return number.Substring(i).Replace("#", "/ -").Replace("$", "/-");
                        }
                    }
                    i++;
                }
            }
            catch {}

            return description.Trim();
        }

        /// <summary>
        /// Cuts the number before its first text character and keeps digits only; text at position
        /// 0 leaves the whole input, trimmed, for libphonenumber to parse.
        /// </summary>
        private static string PrepareNumber(string number, string countryCode)
        {
            number = number.Replace("/ -", "#").Replace("/-", "$");
            try
            {
                int i = 0;
                foreach (char c in number)
                {
                    if (Char.IsNumber(c) == false) //Buchstabe
                    {
                        string chr = c.ToString();
                        if (chr != " " && chr != "�" && chr != "(" && chr != ")" && chr != "/" && chr != @"\" && chr != "-" && chr != "+")
                        {
                            if (i == 0) break; //Text vor der Nummer: die ganze Angabe parsen
                            number = PhoneNumberUtil.NormalizeDigitsOnly(number.Substring(0, i));
                            return RemoveCountryCodeFromNumber(number, countryCode);
                        }
                    }
                    i++;
                }
            }
            catch {}

            // This path keeps separators and any +, so "+49 30 1234" does not start with "49" and
            // reaches Parse unchanged.
            number = number.Trim();
            return RemoveCountryCodeFromNumber(number, countryCode);
        }

        private static string RemoveCountryCodeFromNumber(string number, string countryCode)
        {
            if (number.StartsWith(countryCode))
            {
                number = number.Substring(countryCode.Length);
            }

            return number;
        }

    }
}
