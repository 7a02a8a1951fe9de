/*
 * Keeps the TAPI contact rows of an address: phone numbers, fax and email addresses, each stored
 * as a row keyed by AD_DSN with a contact type DSN. Save replaces all rows of one address by
 * deleting them and then building fresh rows in an empty DataTable, which one UpdateRow call
 * writes. DeleteAllFor removes the rows of several addresses in one statement. GetByPhoneNumber
 * goes the other way and finds addresses through their stored numbers via the address DAO.
 */
using com.belterel.dal.Constants;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using com.belterel.models.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    //Tapi should normaly only exist via address so you cant instance it by locator
    internal class TapiDao : LocatorClient, ITapiDao
    {
        #region Delete Query Constructs

        /// <summary>
        /// {0} receives a comma-separated list of parameter names built in DeleteAllFor.
        /// </summary>
        private const string m_DeleteMultiQuery = "DELETE FROM TAPI WHERE AD_DSN in ({0})";
        #endregion

        #region Dependency Injection

        private IAddressDao AddressDao => OnRequestDao<IAddressDao>(this);

        #endregion

        internal TapiDao()
        {
        }

        public string GetTableName()
        {
            return "TAPI";
        }
        
        internal DbCommand GetCommandForGetById(Guid dsn)
        {
            SqlCommand command = new SqlCommand("SELECT * FROM Tapi WHERE dsn=@DSN")
            {
                Parameters = { { "DSN", SqlDbType.UniqueIdentifier} }
            };

            command.Parameters["DSN"].Value = dsn;
            return command;
        }

        /// <summary>
        /// The column name is placed into the SQL text as given, while value travels as a
        /// parameter.
        /// </summary>
        internal DbCommand GetCommandForGetByColumnValue(string whereColumn, Object value)
        {
            String query = String.Format("SELECT * FROM {0} WHERE {1} = @value", GetTableName(), whereColumn);

            SqlCommand command = new SqlCommand(query);
            command.Parameters.AddWithValue("@value", value);

            return command;
        }

        public void DeleteAllFor(List<Address> addresses)
        {
            if (addresses == null || addresses.Count == 0)
                return;

            SqlCommand command = new SqlCommand();
            var dsns = addresses.Select(address => address.DSN).ToArray();
            for (int i = 0; i < dsns.Length; i++)
            {
                command.Parameters.AddWithValue("@dsn_" + i, dsns[i]);
            }

            var dsnParameters = string.Join(",", Enumerable.Range(0, dsns.Length).Select(index => "@dsn_" + index).ToArray());
            command.CommandText = string.Format(m_DeleteMultiQuery, dsnParameters);
            DataManager.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Wraps a single address in a list for the batch overload.
        /// </summary>
        public void DeleteAllFor(com.belterel.models.Address address)
        {
            DeleteAllFor(new List<Address>{ address });
        }

        public void Save(com.belterel.models.Address entity)
        {
            SqlCommand command;

            // Every existing row for the address is deleted first, so Save rewrites the full set
            // rather than merging, and the new rows get fresh DSNs on each save.
            command = new SqlCommand("DELETE TAPI WHERE AD_DSN=@DSN");
            command.Parameters.Add("DSN", SqlDbType.UniqueIdentifier);
            command.Parameters["DSN"].Value = entity.DSN;
            DataManager.ExecuteNonQuery(command);

            DataTable table = DataManager.GetEmptyTable(GetTableName());

            if (entity.PhoneNumbers != null)
            {
                // Positions run from 0 to GetMaxPosition inclusive; gaps and entries without a
                // formatted number are skipped, and the position decides the contact type.
                for (int i = 0; i <= entity.PhoneNumbers.GetMaxPosition(); i++)
                {
                    var entry = entity.PhoneNumbers.ContainsKey(i)? entity.PhoneNumbers[i] : null;

                    if (entry != null && !String.IsNullOrEmpty(entry.FormatedNumber))
                    {
                        var newDsn = Guid.NewGuid();
                        var row = DataManager.NewRowAndInit(table);
                        // command ends up holding the lookup built for the last row added, and
                        // that is the command UpdateRow receives.
                        command = (SqlCommand)GetCommandForGetById(newDsn);

                        // A plus sign becomes 00 before non-digits are stripped, so "+49 (30) 123"
                        // turns into "004930123".
                        var number = ExtractNumbers(entry.FormatedNumber.Replace("+", "00"));

                        row["DSN"] = DataMapper.MapToGuid(newDsn);
                        row["AD_DSN"] = DataMapper.MapToGuid(entity.DSN);
                        row["NUMMER"] = DataMapper.Map(number, 100);
                        row["BEMERKUNG"] = DataMapper.Map(entry.Description, 200);
                        row["contactTypeDsn"] = DataMapper.MapToGuid(GetTapiContactTypeDsn(i));
                    }
                }
            }

            //Additional Email Addresses
            if (entity.AdditionalEmail != null)
            {
                // Additional emails are stored as they are in NUMMER, with no remark and the Email
                // contact type.
                foreach (var email in entity.AdditionalEmail)
                {
                    var newDsn = Guid.NewGuid();
                    var row = DataManager.NewRowAndInit(table);
                    command = (SqlCommand)GetCommandForGetById(newDsn);

                    row["DSN"] = DataMapper.MapToGuid(newDsn);
                    row["AD_DSN"] = DataMapper.MapToGuid(entity.DSN);
                    row["NUMMER"] = DataMapper.Map(DataMapper.MapToString(email), 100);
                    row["BEMERKUNG"] = DBNull.Value;
                    row["contactTypeDsn"] = DataMapper.MapToGuid(ContactTypeConstants.Email);
                }
            }

            if (entity.FaxNumber != null && !String.IsNullOrEmpty(entity.FaxNumber.FormatedNumber))
            {
                var newDsn = Guid.NewGuid();
                var row = DataManager.NewRowAndInit(table);
                command = (SqlCommand)GetCommandForGetById(newDsn);
                
                var number = ExtractNumbers(entity.FaxNumber.FormatedNumber.Replace("+", "00"));

                row["DSN"] = DataMapper.MapToGuid(newDsn);
                row["AD_DSN"] = DataMapper.MapToGuid(entity.DSN);
                row["NUMMER"] = DataMapper.Map(number, 100);
                // Fax rows carry the fixed remark Fax and the Fax contact type.
                row["BEMERKUNG"] = DataMapper.MapToString("Fax");
                row["contactTypeDsn"] = DataMapper.MapToGuid(ContactTypeConstants.Fax);
            }

            if (entity.Email != null && !string.IsNullOrEmpty(entity.Email))
            {
                var newDsn = Guid.NewGuid();
                var row = DataManager.NewRowAndInit(table);
                command = (SqlCommand)GetCommandForGetById(newDsn);

                row["DSN"] = DataMapper.MapToGuid(newDsn);
                row["AD_DSN"] = DataMapper.MapToGuid(entity.DSN);
                row["NUMMER"] = DataMapper.Map(entity.Email, 100);
                row["BEMERKUNG"] = DBNull.Value;
                row["contactTypeDsn"] = DataMapper.MapToGuid(ContactTypeConstants.Email);
            }

            // Nothing is written when no phone, fax or email produced a row; the earlier delete
            // still stands.
            if (table.Rows.Count > 0)
                DataManager.UpdateRow(table, command);
        }
        
        /// <summary>
        /// Runs an inner query for matching AD_DSN values and wraps it in a select on AD, so each
        /// address appears once even when several of its numbers match. With like set, the number
        /// matches anywhere in NUMMER, so "123" finds "004930123". A null or empty number returns
        /// an empty list.
        /// </summary>
        public List<Address> GetByPhoneNumber(string number, bool like = false)
        {
            List<Address> addresseList = new List<Address>();

            if (!String.IsNullOrEmpty(number))
            {
                string query = "";
                if (!like)
                {
                    query = String.Format("SELECT AD_DSN FROM {0} WHERE NUMMER = @number", GetTableName());
                }
                else
                {
                    query = String.Format("SELECT AD_DSN FROM {0} WHERE NUMMER like '%' + @number + '%'", GetTableName());
                }

                query = String.Format("SELECT * FROM AD where DSN in ({0})", query);
                SqlCommand command = new SqlCommand(query);
                command.Parameters.AddWithValue("@number", number);

                addresseList.AddRange(AddressDao.GetByCommand(command));
            }

            return addresseList;
        }

        /// <summary>
        /// Keeps only the characters char.IsNumber accepts; empty input, or input with no digits,
        /// yields an empty string.
        /// </summary>
        private string ExtractNumbers(string strValue)
        {
            string number = string.Empty;
            if (strValue.Length == 0)
            {
                return "";
            }

            foreach (char character in strValue.ToCharArray())
            {
                if (char.IsNumber(character))
                {
                    number += character.ToString();
                }
            }

            if (number == string.Empty)
            {
                return "";
            }

            return number;
        }

        /// <summary>
        /// Positions 0 to 3 map to distinct types and 4 to 7 all map to Sonst; any other position
        /// gets a new random Guid on every call.
        /// </summary>
        private Guid GetTapiContactTypeDsn(int type)
        {
            switch (type)
            {
                case 0: return ContactTypeConstants.Office;
                case 1: return ContactTypeConstants.Secretary;
                case 2: return ContactTypeConstants.Mobile;
                case 3: return ContactTypeConstants.Private;
                case 4: return ContactTypeConstants.Sonst;
                case 5: return ContactTypeConstants.Sonst;
                case 6: return ContactTypeConstants.Sonst;
                case 7: return ContactTypeConstants.Sonst;
                default: return Guid.NewGuid();
            }
        }
    }
}
