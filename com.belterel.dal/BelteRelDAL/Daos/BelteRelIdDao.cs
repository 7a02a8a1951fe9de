/*
 * Generates the next ten-character Kennung for a main table. It reads the highest existing key
 * that starts with a given prefix, increments its number and fills the gap between prefix and
 * number with spaces. Each public overload maps an entity kind to its table name and takes the
 * prefix either from the caller or from the company settings. The generic overload picks the
 * overload by model type. All paths end in SeekNextKennung(table, pattern), which uses
 * GetNextKennungFromDb for the number and MakeKennung for the string, and rejects any result that
 * is not ten characters long.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    /// <summary>
    /// this dao cannot use the generic base dao because it gets only one value via executescalar. take a look at #SeekNextKennung
    /// </summary>
    public class BelteRelIdDao: LocatorClient, IBelteRelIdDao
    {
        /// <summary>
        /// Pads the prefix with spaces so prefix plus number is exactly ten characters: "VEL" and
        /// 42 give "VEL" padded to 8 characters plus "42", which is "VEL     42". When prefix plus
        /// number already reaches ten or more characters, it is returned unpadded and the caller's
        /// length check decides.
        /// </summary>
        internal string MakeKennung(string prefix, int zahl)
        {
            var zahlRichtig = zahl.ToString();
            var neueKennung = prefix + zahlRichtig;
            if (neueKennung.Length < 10)
                neueKennung = prefix.PadRight(10 - zahlRichtig.Length, ' ') + zahlRichtig;

            return neueKennung;
        }

        /// <summary>
        /// Re-evaluated through OnRequestCompanySettings on every access. When it yields null, the
        /// parameterless overloads pass a null prefix, which GetNextKennungFromDb turns into an
        /// empty pattern.
        /// </summary>
        private BasicSetting CompanySettings { get { return OnRequestCompanySettings(this); } }

        /// <summary>
        /// Mit aktuellem Muster den Datenbestand abrufen und Kennung generieren.
        /// </summary>
        /// <param name="tableName">velöbjekt ok</param>
        /// <param name="pattern">VEL:100620110001 --> Muster = VEL: </param>
        /// <param name="zahl"></param>
        /// <returns></returns>
        private void GetNextKennungFromDb(string tableName, ref string pattern, ref int zahl)
        {
            //Schlüssel so setzen, dass auch ein Musterwechsel möglich ist und trotzdem fortlaufende KEnnung gewährleistet wird.
            if (!string.IsNullOrEmpty(pattern))
            {
                // Everything from the first '#' on is dropped and the rest is trimmed, so "VEL #"
                // becomes "VEL". The trimmed value goes back through the ref parameter and is what
                // MakeKennung later pads.
                var zahlIndex = pattern.IndexOf('#');
                if (zahlIndex >= 0)  pattern = pattern.Substring(0, zahlIndex).Trim();
            }
            else pattern = "";
            // The search bound is the prefix followed by ':'. The query returns the greatest
            // Kennung not above it, and the StartsWith check below accepts that key only when the
            // prefix is followed by a space.
            var seek = pattern + ":";

            const string cmdTextTemplate = @"SELECT TOP 1 Kennung FROM [{0}] WHERE Kennung <= @SeekPattern ORDER BY Kennung DESC";
            // Closing brackets are doubled so the table name stays inside the bracketed
            // identifier, since a table name cannot be passed as a SQL parameter.
            var cmdText = string.Format(cmdTextTemplate, tableName.Replace("]", "]]"));

            var searchCmd = new SqlCommand(cmdText);
            searchCmd.Parameters.Add("SeekPattern", System.Data.SqlDbType.VarChar);
            searchCmd.Parameters["SeekPattern"].Value = seek;

            var fillDataTable = DataManager.FillDataTable(searchCmd);

            // Used when the table has no matching row or the found key belongs to another prefix,
            // so a new prefix starts at 1.
            zahl = 1;
            
            if(fillDataTable.Rows.Count > 0)
            {
                var lastSeeked = DataMapper.MapToString(fillDataTable.Rows[0]["Kennung"]);

                // Requiring a space after the prefix stops prefix "VE" from continuing the
                // numbering of "VEL" keys.
                if(lastSeeked.StartsWith(pattern + " ", StringComparison.OrdinalIgnoreCase))
                {
                    // Non-digits after the prefix become '0', so "     42" turns into "0000042",
                    // which parses to 42 and makes the next number 43.
                    lastSeeked = NurZahlen2(lastSeeked.Substring(pattern.Length), "0");
                    zahl = int.Parse(lastSeeked);
                    zahl = zahl + 1;
                }
            }
        }

        private string NurZahlen2(string nr, string strReplace)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in nr)
            {
                if (char.IsDigit(c))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append(strReplace);
                }
            }

            return sb.ToString();
        }
        
        public string SeekNextKennungAd(string pattern)
        {
            return SeekNextKennung("Ad", pattern);
        }

        public string SeekNextKennungAnf(string pattern)
        {
            return SeekNextKennung("Anf", pattern);
        }

        public string SeekNextKennungAkt(string pattern)
        {
            return SeekNextKennung("AKT", pattern);
        }

        public string SeekNextKennungObj(string pattern)
        {
            return SeekNextKennung("Obj", pattern);
        }

        public string SeekNextKennungCon(string pattern)
        {
            return SeekNextKennung("Verträge", pattern);
        }

        public string SeekNextKennungDoc(string pattern)
        {
            return SeekNextKennung("Akten", pattern);
        }

        public string SeekNextKennungPrj(string pattern)
        {
            return SeekNextKennung("Projekte", pattern);
        }

        public string SeekNextKennungAd()
        {
            return SeekNextKennung("Ad", CompanySettings?.AddressIdPrefix);
        }

        public string SeekNextKennungAnf()
        {
            return SeekNextKennung("Anf", CompanySettings?.InquiryIdPrefix);
        }

        public string SeekNextKennungAkt()
        {
            return SeekNextKennung("AKT", CompanySettings?.ActivityIdPrefix);
        }

        public string SeekNextKennungObj()
        {
            return SeekNextKennung("Obj", CompanySettings?.EstateIdPrefix);
        }

        public string SeekNextKennungCon()
        {
            return SeekNextKennung("Verträge", CompanySettings?.ContractIdPrefix);
        }

        public string SeekNextKennungDoc()
        {
            return SeekNextKennung("Akten", CompanySettings?.DocumentIdPrefix);
        }

        public string SeekNextKennungPrj()
        {
            return SeekNextKennung("Projekte", CompanySettings?.ProjectIdPrefix);
        }

        /// <summary>
        /// Dispatches to the parameterless overload for the model, so the prefix comes from the
        /// company settings. Any other model type throws.
        /// </summary>
        public string SeekNextKennung<Model>(IBaseDao dao) where Model : IPrimaryKey
        {
            Func<string> SeekMethod = null;

            if (typeof(Model) == typeof(Address))
                SeekMethod = SeekNextKennungAd;
            else if (typeof(Model) == typeof(Inquiry))
                SeekMethod = SeekNextKennungAnf;
            else if (typeof(Model) == typeof(Activity))
                SeekMethod = SeekNextKennungAkt;
            else if (typeof(Model) == typeof(Estate))
                SeekMethod = SeekNextKennungObj;
            else if (typeof(Model) == typeof(Contract))
                SeekMethod = SeekNextKennungCon;
            else if (typeof(Model) == typeof(Document))
                SeekMethod = SeekNextKennungDoc;
            else if (typeof(Model) == typeof(Project))
                SeekMethod = SeekNextKennungPrj;

            if (SeekMethod == null)
                throw new Exception("unknown model - cant get belterelid");

            return SeekMethod();
        }

        public string SeekNextKennung(string table, string pattern)
        {
            if (String.IsNullOrEmpty(table))
                throw new ArgumentNullException("table");

            int newNr = 0;

            // newNr is only a placeholder that GetNextKennungFromDb always assigns. The pattern
            // comes back stripped of its '#' suffix.
            GetNextKennungFromDb(table, ref pattern, ref newNr);

            var newIdentifier = MakeKennung(pattern, newNr);
            // Enforces the fixed width: a nine-character prefix with number 12 yields eleven
            // characters and throws here.
            if (newIdentifier.Length != 10)
                throw new Exception("MakeKennung ist fehlgeschlagen (Länge>10): '" + newIdentifier + "'");

            return newIdentifier;

        }
    }
}
