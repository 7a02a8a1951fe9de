/*
 * Holds salutation entries parsed from a tab-separated text table and uses them to fill an
 * address's salutation fields. Each entry has a short form, a long form and a letter-opening
 * template. SetSalutation finds the entry by short form and copies both forms onto the address. It
 * then fills the template's {VORNAME}, {NACHNAME} and {TITEL} placeholders from one or two persons
 * on the address. A null or empty short form selects the generic entry whose opening is the
 * all-recipients greeting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.belterel.models.Helper
{
    public class SalutationList
    {
        private readonly List<SalutationEntry> _salutationEntries = new List<SalutationEntry>();

        /// <summary>
        /// The input must not be null or empty. Each non-empty line needs at least three
        /// tab-separated fields (short, long, opening), and a "/" in the opening becomes a line
        /// break. For example, "A\tB\tC/D" gives the opening "C", a newline, then "D".
        /// </summary>
        internal SalutationList(String salutations)
        {
            if (String.IsNullOrEmpty(salutations))
            {
                throw new ArgumentNullException("salutations");
            }

            foreach (var s in salutations.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries))
            {
                var split = s.Split('\t');
                _salutationEntries.Add(new SalutationEntry(split[0], split[1], split[2].Replace("/", Environment.NewLine)));
            }
        }

        internal void SetSalutation(String salutationShort, Address address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            // If no entry matches, only the fallback greeting is set, and the other salutation
            // fields keep their values. Titel and Titel2 must not be null past this point, because
            // their Count is read.
            var salutationEntry = GetByShortSalutation(salutationShort);
            if (salutationEntry == null)
            {
                address.PostalSalutation = "Sehr geehrte Damen und Herren,";
                return;
            }

            address.SalutationLong = salutationEntry.Salutation;
            address.Salutation = salutationEntry.SalutationShort;

            var postalSalutation = salutationEntry.StandardOpening;

            // Titles are concatenated with a space after each, so ["Dr.", "Prof."] gives "Dr.
            // Prof. ", which fits directly before the surname in "{TITEL}{NACHNAME}". If the
            // template has no TITEL text, a title marker is inserted before every {NACHNAME}.
            var titel1 = "";
            if (address.Titel.Count > 0)
            {
                if (!postalSalutation.Contains("TITEL"))
                {
                    postalSalutation = postalSalutation.Replace("{NACHNAME}", "{TITEL}{NACHNAME}");
                }
                foreach (var title in address.Titel)
                {
                    titel1 += title + " ";
                }
            }

            // The second person's titles are joined the same way, but they are used only when a
            // second surname or first name exists.
            var titel2 = "";
            if (address.Titel2.Count > 0)
            {
                foreach (var title in address.Titel2)
                {
                    titel2 += title + " ";
                }
            }

            //nur das erste vorkommen Verwenden
            var regex1 = new Regex(Regex.Escape("{NACHNAME}"));
            // Renaming only the first occurrence of each placeholder with a trailing 0 lets that
            // first one take the first person's data and the rest take the second person's. For
            // example, "{VORNAME} und {VORNAME}" becomes "{VORNAME0} und {VORNAME}".
            postalSalutation = regex1.Replace(postalSalutation, "{NACHNAME0}", 1);
            var regex2 = new Regex(Regex.Escape("{TITEL}"));
            postalSalutation = regex2.Replace(postalSalutation, "{TITEL0}", 1);
            var regex3 = new Regex(Regex.Escape("{VORNAME}"));
            postalSalutation = regex3.Replace(postalSalutation, "{VORNAME0}", 1);

            // With a second surname, the later placeholders get the second person's first name,
            // surname and titles.
            if (!String.IsNullOrEmpty(address.Surname2))
            {
                address.PostalSalutation = postalSalutation.Replace("{VORNAME0}", address.FirstName)
                                                           .Replace("{VORNAME}", address.FirstName2)
                                                           .Replace("{NACHNAME0}", address.Surname)
                                                           .Replace("{NACHNAME}", address.Surname2)
                                                           .Replace("{TITEL0}", titel1)
                                                           .Replace("{TITEL}", titel2);
            }
            else if (!String.IsNullOrEmpty(address.FirstName2))
            {
                 // With a second first name but no second surname, the later placeholders get the
                 // second first name, and both surname placeholders get the first surname.
                 address.PostalSalutation = postalSalutation.Replace("{VORNAME0}", address.FirstName)
                                                            .Replace("{VORNAME}", address.FirstName2)
                                                            .Replace("{NACHNAME0}", address.Surname)
                                                            .Replace("{NACHNAME}", address.Surname)
                                                            .Replace("{TITEL0}", titel1)
                                                            .Replace("{TITEL}", titel2);
            }
            else
            {
                // With only one person, both the renamed and the plain placeholders get the first
                // person's names and titles.
                address.PostalSalutation = postalSalutation.Replace("{VORNAME0}", address.FirstName)
                                                            .Replace("{VORNAME}", address.FirstName)
                                                            .Replace("{NACHNAME0}", address.Surname)
                                                            .Replace("{NACHNAME}", address.Surname)
                                                            .Replace("{TITEL0}", titel1)
                                                            .Replace("{TITEL}", titel1);
            }
        }

        /// <summary>
        /// Matches the long form, ignoring case. Null or empty input selects the generic entry, and
        /// no match returns null.
        /// </summary>
        internal SalutationEntry GetBySalutation(String salutation)
        {
            return string.IsNullOrEmpty(salutation) ? _salutationEntries.FirstOrDefault(p => p.StandardOpening.ToLower().Equals("sehr geehrte damen und herren")) : _salutationEntries.FirstOrDefault(p => p.Salutation.ToLower().Equals(salutation.ToLower()));
        }

        /// <summary>
        /// The same lookup by short form. A null result makes SetSalutation fall back to the
        /// generic greeting.
        /// </summary>
        internal SalutationEntry GetByShortSalutation(String salutation)
        {
            return String.IsNullOrEmpty(salutation) ? _salutationEntries.FirstOrDefault(p => p.StandardOpening.ToLower().Equals("sehr geehrte damen und herren")) : _salutationEntries.FirstOrDefault(p => p.SalutationShort.ToLower().Equals(salutation.ToLower()));
        }

        /// <summary>
        /// An immutable row of the parsed table.
        /// </summary>
        internal class SalutationEntry
        {
            public SalutationEntry(String salutationShort, String salutation, String standardOpening)
            {
                Salutation = salutation;
                SalutationShort = salutationShort;
                StandardOpening = standardOpening;
            }

            internal String Salutation { get; private set; }

            internal String SalutationShort { get; private set; }

            internal String StandardOpening { get; private set; }
        }
    }
}
