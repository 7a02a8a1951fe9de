/*
 * Keeps a list of known titles and uses it to split a free-text name into titles and given names
 * on an address. The text may hold one person per line. The first line fills Titel and Givennames,
 * and the second fills Titel2 and Givennames2. Before that, a trailing surname that is already
 * stored on the address is cut off.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.belterel.models.Helper
{
    public class TitelList
    {
        private readonly List<String> _titels = new List<string>();

        /// <summary>
        /// Each non-empty line of the text is one title; null or empty input throws.
        /// </summary>
        internal TitelList(String titles)
        {
            if (string.IsNullOrEmpty(titles))
            {
                throw new ArgumentNullException("titles");
            }

            foreach (var s in titles.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries))
            {
                _titels.Add(s);
            }
        }

        internal TitelList(List<String> titles)
        {
            foreach (var s in titles)
            {
                _titels.Add(s);
            }
        }

        /// <summary>
        /// A null or empty name leaves the address unchanged, and lines after the second are
        /// ignored.
        /// </summary>
        public void SetTitlesAndGivenNames(Address address, String fullname)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (String.IsNullOrEmpty(fullname))
            {
                return;
            }

            var nameParts = fullname.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts != null && nameParts.Length > 0)
            {
                if (!String.IsNullOrEmpty(nameParts[0]))
                {
                    // For example, "Dr. First Middle Last" with Surname "Last" and "Dr." in the
                    // list gives Titel ["Dr."] and Givennames ["First", "Middle"].
                    var passedPersonFullName = nameParts[0];
                    //first see whether the surname was passed and remove it
                    if (!String.IsNullOrEmpty(address.Surname) && passedPersonFullName.EndsWith(address.Surname))
                    {
                        //we rip of the surname from the fullname
                        passedPersonFullName = passedPersonFullName.Substring(0, passedPersonFullName.LastIndexOf(address.Surname, StringComparison.OrdinalIgnoreCase)).Trim();
                    }

                    // Each found title is removed by plain text replacement, so every occurrence
                    // of that text is cut out before the rest is trimmed.
                    var namesTitles = FindTitles(passedPersonFullName);
                    address.Titel = namesTitles;
                    passedPersonFullName = namesTitles.Aggregate(passedPersonFullName, (current, t) => current.Replace(t, "").Trim());
                    // The remaining text is split on spaces, and the parts become the given names
                    // in order.
                    var givenNames = passedPersonFullName.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                    address.Givennames = givenNames.ToList();
                }
            }

            // The second line gets the same treatment for the second person. Without a second
            // line, Titel2 and Givennames2 keep their values.
            if (nameParts.Length > 1 && !String.IsNullOrEmpty(nameParts[1]))
            {
                var passedPersonFullName = nameParts[1];
                //first see whether the surname was passed and remove it
                if (!String.IsNullOrEmpty(address.Surname2) && passedPersonFullName.EndsWith(address.Surname2))
                {
                    //we rip of the surname from the fullname
                    passedPersonFullName = passedPersonFullName.Substring(0, passedPersonFullName.LastIndexOf(address.Surname2, StringComparison.OrdinalIgnoreCase)).Trim();
                }

                var namesTitles = FindTitles(passedPersonFullName);
                address.Titel2 = namesTitles;
                passedPersonFullName = namesTitles.Aggregate(passedPersonFullName, (current, t) => current.Replace(t, "").Trim());
                var givenNames = passedPersonFullName.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                address.Givennames2 = givenNames.ToList();
            }
        }

        /// <summary>
        /// Returns the space-separated tokens that equal a known title, ignoring case. They come
        /// back in text order with their original spelling, and a repeated title appears
        /// repeatedly.
        /// </summary>
        internal List<String> FindTitles(String fullname)
        {
            var nameTitle = new List<String>();
            var givenNames = fullname.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < givenNames.Length; i++)
            {
                var namePart = givenNames[i];
                if (_titels.Any(p => p.ToLower() == namePart.ToLower()))
                {
                    nameTitle.Add(namePart);
                }
            }

            return nameTitle;
        }

        public List<String> GetTitleFromAnyString(String fullname)
        {
            return FindTitles(fullname);
        }
    }
}
