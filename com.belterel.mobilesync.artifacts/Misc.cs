/*
 * Static helpers for the sync code: HTML detection and conversion to plain text through
 * HtmlToText, read and write checks against an entity's access-rights string, a fixed UTC floor
 * date, deep comparison of two objects that skips bookkeeping members, digit extraction, and
 * encryption and decryption of app tokens. The methods share no state. EncryptRJ256 and
 * DecryptRJ256 only round-trip while their key, padding and mode settings stay identical.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.mobilesync.artifacts.Helper;
using KellermanSoftware.CompareNetObjects;
using HtmlAgilityPack;

namespace com.belterel.mobilesync.artifacts
{
    public static class Misc
    {
        /// <summary>
        /// checks whether text is html or not
        /// </summary>
        /// html text
        public static bool IsHtml(this string text)
        {
            // Substring test on the lower-cased text: true if "<!doctype" or "<html" appears
            // anywhere, so a fragment such as "<p>hi</p>" returns false. Null text throws on
            // ToLower.
            if ( text.ToLower().IndexOf("<!doctype") != -1 ||
                 text.ToLower().IndexOf("<html") != -1 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// converts html text to plain text
        /// </summary>
        /// html text
        public static string GetPlainTextMessage(this string text)
        {
            // HtmlToText drops comments and script or style text, and writes a CRLF for each
            // paragraph element.
            return HtmlToText.ConvertHtml(text);
        }

        /// <summary>
        /// checks whether user can read entity or not
        /// </summary>
        public static bool CheckAClRead(User currentUser, MainBaseModel entity, IDal Dal)
        {
            // Grants are markers inside this string, such as U{id} for a user or G{id} for a
            // group. The checks run cheapest first, and the group lookup runs last.
            string acl = entity.AccessRights.ToString();

            // The owner can always read, whatever the ACL says.
            if (currentUser.DSN.CompareTo(entity.OwnerDSN) == 0)
                return true;
            // An empty ACL places no restriction, so any user may read.
            if (string.IsNullOrEmpty(acl))
                return true;

            // This marker grants read to any user. It is matched case-sensitively, unlike the user
            // and group markers below.
            if (acl.Contains("G{1}R"))
                return true;
            // Both sides are upper-cased so GUID letter case does not matter. Any U{id} marker
            // grants read, including one followed by X for write.
            if (acl.ToUpper().Contains("U{" + currentUser.DSN.ToString().ToUpper() + "}"))
                return true;

            // This runs only after the cheaper checks fail. It loads the user's groups through Dal
            // and returns true if any group's G{id} marker appears.
            return Dal.UserGroup.GetGroupsOfUser(currentUser.DSN).Any(userGroup => acl.ToUpper().Contains("G{" + userGroup.DSN.ToString().ToUpper() + "}"));
        }

        /// <summary>
        /// checks wther user can write or not
        /// </summary>
        public static bool CheckAClWrite(User currentUser, MainBaseModel entity, IDal Dal)
        {
            string acl = entity.AccessRights.ToString();

            if (currentUser.DSN.CompareTo(entity.OwnerDSN) == 0)
                return true;
            if (string.IsNullOrEmpty(acl))
                return true;

            // Write needs the marker followed directly by X. "U{id}X" passes, but "U{id}" or
            // "U{id}R" passes only CheckAClRead. Write has no G{1} shortcut.
            if (acl.ToUpper().Contains("U{" + currentUser.DSN.ToString().ToUpper() + "}X"))
                return true;

            return Dal.UserGroup.GetGroupsOfUser(currentUser.DSN).Any(userGroup => acl.ToUpper().Contains("G{" + userGroup.DSN.ToString().ToUpper() + "}X"));
        }

        /// <summary>
        /// equals system.datetime.minvalue
        /// </summary>
        public static DateTime SystemDateTimeMinValue
        {
            get
            {
                // This is not DateTime.MinValue (year 1). Each get builds a new value of
                // 1900-01-01 00:00 UTC.
                return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            }
        }

        /// value which should be return you return string.empty if the paramter is null, else you receive value without line breaks
        public static string GetStringValue(this string value)
        {
            // Null and empty both become string.Empty, so callers never get null.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            // Only the CRLF pair is replaced, and lone "\r" or "\n" remain. For example,
            // "a\r\nb\nc" becomes "a b\nc".
            return value.Replace("\r\n", " ");
        }

        /// <summary>
        /// compares two objects
        /// </summary>
        /// first object
        /// second object
        /// true if both objects are equal otherwise false
        public static bool IsEqual(object a, object b)
        {
            try
            {
                // Public fields and properties are compared recursively, stopping at the first
                // difference. Null and "" count as equal. The listed member names are skipped at
                // every depth, so two items that differ only in DSN or Modified compare equal.
                var config = new ComparisonConfig()
                {
                    CompareChildren = true,
                    CompareFields = true,
                    CompareReadOnly = false,
                    IgnoreUnknownObjectTypes = false,
                    ComparePrivateFields = false,
                    ComparePrivateProperties = false,
                    CompareProperties = true,
                    MaxDifferences = 1,
                    TreatStringEmptyAndNullTheSame = true,
                    MembersToIgnore = new System.Collections.Generic.List<string>
                    {
                        "RevisionDate",
                        "DSN",
                        "ContactPictures",
                        "Modified",
                        "ProductId",
                        "Phones"
                    }
                };
                return new CompareLogic(config).Compare(a, b).AreEqual;
            }
            catch (Exception)
            {
                // Any exception from the comparison counts as unequal.
                return false;
            }
        }

        /// <summary>
        /// extract numbers from string
        /// </summary>
        public static string GetNumbersOnly(string number)
        {
            // Null becomes "", and CRLF becomes a space, which the loop then drops.
            number = GetStringValue(number);
            string response = "";
            foreach (var letter in number.ToCharArray())
            {
                int t = 0;
                // Each character is parsed on its own, so only single digits survive. For example,
                // "+49 (0) 89-12" gives "4908912".
                if (int.TryParse(letter + "", out t))
                {
                    response += letter.ToString();
                }
            }

            return response;
        }
        /// <summary>
        /// used for encrypt app token
        /// </summary>
        public static string EncryptRJ256(string plain)
        {
            string key = "VQnTSspkEdFcq9yBTcL1pyo3Hcqf3M0nMFHHqOIv7Xc=";
            // Rijndael is set up with a 256-bit key, a 128-bit block, zero padding and ECB mode.
            // DecryptRJ256 must use the same settings and key.
            RijndaelManaged rjm = new RijndaelManaged
            {
                KeySize = 256,
                BlockSize = 128,
                Padding = PaddingMode.Zeros,
                Mode = CipherMode.ECB,
                Key = Convert.FromBase64String(key)
            };

            rjm.GenerateIV();
            ICryptoTransform ce = rjm.CreateEncryptor();
            using (var ms = new MemoryStream())
            using (var cs = new CryptoStream(ms, ce, CryptoStreamMode.Write))
            using (var sw = new StreamWriter(cs))
            {
                // StreamWriter encodes the text as UTF-8. Flushing it pushes the bytes into the
                // CryptoStream.
                sw.Write(plain);
                sw.Flush();
                // FlushFinalBlock must run before ms.ToArray, otherwise the last padded block is
                // missing from the output.
                cs.FlushFinalBlock();
                var buf = ms.ToArray();
                ms.Close();
                return Convert.ToBase64String(buf);
            }
        }

        /// <summary>
        /// decrypts app token
        /// </summary>
        public static string DecryptRJ256(string str)
        {
            string key = "VQnTSspkEdFcq9yBTcL1pyo3Hcqf3M0nMFHHqOIv7Xc=";
            // Invalid Base64 throws a FormatException here, before any cipher object exists.
            var b = Convert.FromBase64String(str);
            string plaintext = "";
            using (var rjm = new RijndaelManaged())
            {
                try
                {
                    rjm.KeySize = 256;
                    rjm.BlockSize = 128;
                    rjm.Padding = PaddingMode.Zeros;
                    rjm.Mode = CipherMode.ECB;
                    rjm.Key = Convert.FromBase64String(key);
                    rjm.GenerateIV();
                    ICryptoTransform cd = rjm.CreateDecryptor(rjm.Key, rjm.IV);

                    using (var ms = new MemoryStream(b))
                    using (CryptoStream cs = new CryptoStream(ms, cd, CryptoStreamMode.Read))
                    using (StreamReader sw = new StreamReader(cs))
                    {
                        // Only the text up to the first line break is returned, so a token
                        // containing a newline is cut at it.
                        plaintext = sw.ReadLine();
                    }
                }
                finally
                {
                    // Clear runs even when decryption throws.
                    rjm.Clear();
                }
            }
            // Zero padding leaves trailing '\0' characters, which are trimmed here, so a plaintext
            // that itself ended in NULs loses them. Empty ciphertext makes ReadLine return null,
            // and null is passed on.
            return plaintext?.TrimEnd('\0');
        }
    }
}
