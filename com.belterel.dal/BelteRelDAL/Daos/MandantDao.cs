/*
 * Loads and saves a mandant's combo configuration from the X_COMBO tables and keeps it in one
 * cached Mandant object. Initalize first uses IsInstalled to check that X_COMBO_REC exists. It
 * then reads the record row and the themes, and, when any theme exists, the entries, fields and
 * field values, into string-keyed collections whose composite keys join two DSNs with a hyphen.
 * Entity and the get methods load that cache on first use and then search it case-insensitively
 * without querying again. Save writes the cached values back, updating each row by its key and
 * inserting it when no row was updated.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    /// <summary>
    ///     Data Access Object for the data object Mandant that implements the specific actions for the
    ///     data in the FFDB. Known by interface IMandantDao. The constructor is restricted internal. Only factory classes from the
    ///     same project can create objects through constructors of this class. External Projects uses the
    ///     IDaoAccess to obtain an instance of this class for database access, because
    ///     the factory method is public.
    /// </summary>
    internal class MandantDao : LocatorClient, IMandantDao
    {
        internal MandantDao()
        {
            // Restricted to internal for initialize for own usage only.
        }

        /// <summary>
        /// Cached mandant shared by every method here; null means nothing has been loaded yet or
        /// the last Initalize failed, so Entity and the getters load again on their next call.
        /// </summary>
        private Mandant _mandant;

        /// <summary>
        /// Entities this instance.
        /// </summary>
        /// <returns>The Mandant entity based upon the db table values</returns>
        public Mandant Entity()
        {
            // Loads only on first use; after a successful Initalize the same cached object is
            // returned without any further query, so later database changes are not seen until
            // Initalize runs again.
            if (_mandant == null)
            {
                Initalize();
            }

            return _mandant;
        }

        /// <summary>
        /// Determines whether this instance is installed.
        /// </summary>
        /// <returns>True if the mandant is installed in the db.</returns>
        public bool IsInstalled()
        {
            try
            {
                // OBJECT_ID with type N'U' looks for a user table named X_COMBO_REC, so the query
                // yields a single row whose Result is 1 when the table exists and 0 otherwise.
                var command = new SqlCommand("IF OBJECT_ID (N'X_COMBO_REC', N'U') IS NOT NULL SELECT 1 AS Result ELSE SELECT 0 AS Result;");
                var result = DataManager.FillDataTable(command);

                if (result.Rows.Count > 0)
                {
                    return DataMapper.MapToBool(result.Rows[0]["Result"]);
                }
            }
            catch
            {
                throw;
            }

            // Reached only when the existence query returns no rows.
            return false;
        }

        /// <summary>
        /// Initalizes this instance.
        /// </summary>
        /// <returns>The Mandant entity based upon the db table values</returns>
        public Mandant Initalize()
        {
            try
            {
                // Installation is checked before any read so that a missing table ends in the
                // NotSupportedException below instead of a SQL error on the first SELECT.
                if (IsInstalled())
                {
                    // A fresh object replaces any earlier cache, so calling Initalize again
                    // reloads everything instead of adding to collections that are already filled.
                    _mandant = new Mandant();

                    // Read Mandant
                    var command = new SqlCommand("SELECT * FROM X_COMBO_REC");
                    var result = DataManager.FillDataTable(command);

                    // Each row overwrites Version and RegistryCode, so if X_COMBO_REC holds
                    // several rows the last one read wins; with no rows both keep the values a new
                    // Mandant starts with.
                    foreach (DataRow r in result.Rows)
                    {
                        _mandant.Version = DataMapper.MapToString(r["Version"]);
                        _mandant.RegistryCode = DataMapper.MapToString(r["Registrierungscode"]);
                    }

                    // Read Themes
                    command = new SqlCommand("SELECT * FROM X_COMBO");
                    result = DataManager.FillDataTable(command);

                    foreach (DataRow r in result.Rows)
                    {
                        var dsn = DataMapper.MapToString(r["DSN"]);
                        var key = DataMapper.MapToString(r["ComboName"]);
                        // Themes are keyed by their DSN as text, with ComboName as the value, so
                        // getTheme finds a theme name by its DSN; for example, DSN 5 is stored
                        // under key "5".
                        _mandant.Themes.Add(dsn, key);
                    }

                    // Read Entries, Fields and FieldValues
                    if (_mandant.Themes.Count > 0)
                    {
                        // Entries, fields and field values are read only when at least one theme
                        // was found; otherwise those collections stay as a new Mandant leaves
                        // them.
                        command = new SqlCommand("SELECT * FROM X_COMBOEINTRAG");
                        result = DataManager.FillDataTable(command);

                        foreach (DataRow r in result.Rows)
                        {
                            var dsn = DataMapper.MapToString(r["DSN"]);
                            // Entry keys join the theme DSN and the entry DSN with a hyphen, so
                            // theme 5 and entry 12 give "5-12"; getEntry, getEntries and Save all
                            // rely on this layout.
                            var key = DataMapper.MapToString(r["DSN_X_COMBO"]) + "-" + dsn;
                            _mandant.Entries.Add(key, DataMapper.MapToString(r["COMBOEINTRAG"]));
                        }

                        command = new SqlCommand("SELECT * FROM X_COMBOFELD");
                        result = DataManager.FillDataTable(command);

                        foreach (DataRow r in result.Rows)
                        {
                            var dsn = DataMapper.MapToString(r["DSN"]);
                            var key = DataMapper.MapToString(r["DSN_X_COMBO"]) + "-" + dsn;
                            // Field keys use the same theme-hyphen-field layout as entries, so
                            // theme 5 and field 7 give "5-7".
                            _mandant.Fields.Add(key, DataMapper.MapToString(r["COMBOFELD"]));
                        }

                        command = new SqlCommand("SELECT * FROM X_ComboFeldWert");
                        result = DataManager.FillDataTable(command);

                        foreach (DataRow r in result.Rows)
                        {
                            var dsnEntries = DataMapper.MapToString(r["DSN_X_COMBOEINTRAG"]);
                            var dsnField = DataMapper.MapToString(r["DSN_X_COMBOFELD"]);
                            // Field values are keyed by entry DSN first and field DSN second, so
                            // entry 12 and field 7 give "12-7", the order that getFieldValue and
                            // Save expect.
                            var key = dsnEntries + "-" + dsnField;
                            _mandant.FieldValues.Add(key, DataMapper.MapToString(r["COMBOFELDWERT"]));
                        }
                    }
                }
                else
                {
                    // Thrown inside the try so that the catch below still clears the cache before
                    // the exception propagates.
                    throw new NotSupportedException("BELTEREL Mandant ist nicht installiert.");
                }
            }
            catch
            {
                // Clearing the cache on any failure keeps a half-filled Mandant from being served
                // and lets the next getter or Entity call try the load again.
                _mandant = null;
                throw;
            }

            return _mandant;
        }

        /// <summary>
        /// Gets a theme key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value of the theme.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public string getTheme(string key)
        {
            try
            {
                if (_mandant == null)
                {
                    Initalize();
                }

                // Both sides are upper-cased, so the match ignores case, and every theme is
                // scanned instead of using a keyed lookup; a null key throws inside the lambda.
                var value = _mandant.Themes.FirstOrDefault(p => p.Key.ToUpper() == key.ToUpper());

                return value.Value;
            }
            catch
            {
                // Any failure here, including a failed Initalize or the NotSupportedException for
                // a missing installation, is reported as a NullReferenceException with this
                // message, and the original exception is not attached.
                throw new NullReferenceException("The Theme couldn´t be found for the Key " + key);
            }
        }

        /// <summary>
        /// Gets an entry.
        /// </summary>
        /// <param name="themeKey">The theme key.</param>
        /// <param name="entryKey">The entry key.</param>
        /// <returns>The value of the entry.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public string getEntry(string themeKey, string entryKey)
        {
            try
            {
                if (_mandant == null)
                {
                    Initalize();
                }

                // The composite key is rebuilt from both arguments in the same theme-hyphen-entry
                // form as at load, so getEntry("5", "12") matches "5-12" regardless of letter
                // case.
                var value = _mandant.Entries.FirstOrDefault(p => p.Key.ToUpper() == (themeKey + "-" + entryKey).ToUpper());

                return value.Value;
            }
            catch
            {
                throw new NullReferenceException("The Entry couldn´t be found.");
            }
        }

        /// <summary>
        /// Gets all entries.
        /// </summary>
        /// <param name="themeKey">The theme key.</param>
        /// <returns>A list of all entries of a theme.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public IEnumerable<string> getEntries(string themeKey)
        {
            try
            {
                if (_mandant == null)
                {
                    Initalize();
                }

                // The hyphen after the theme key prevents a prefix clash: for theme "5" the filter
                // matches "5-12" but not "51-3". The result is a deferred query, so the filter
                // runs when the caller enumerates it, outside this try block.
                return _mandant.Entries.Where(p => p.Key.ToUpper().StartsWith(themeKey.ToUpper() + "-")).Select(x => x.Value);
            }
            catch
            {
                throw new NullReferenceException("The Entries couldn´t be found.");
            }
        }

        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="themeKey">The theme key.</param>
        /// <param name="fieldKey">The field key.</param>
        /// <returns>The value of the specified field.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public string getField(string themeKey, string fieldKey)
        {
            try
            {
                if (_mandant == null)
                {
                    Initalize();
                }

                // Uses the same key form as getEntry but searches Fields, so getField("5", "7")
                // matches "5-7".
                var value = _mandant.Fields.FirstOrDefault(p => p.Key.ToUpper() == (themeKey + "-" + fieldKey).ToUpper());

                return value.Value;
            }
            catch
            {
                throw new NullReferenceException("The Field couldn´t be found.");
            }
        }

        /// <summary>
        /// Gets a list of all fields for a theme
        /// </summary>
        /// <param name="themeKey">The theme key.</param>
        /// <returns>A list of all fields of a theme.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public IEnumerable<string> getFields(string themeKey)
        {
            try
            {
                if (_mandant == null)
                {
                    Initalize();
                }

                // Applies the same hyphen-terminated prefix rule and deferred evaluation as
                // getEntries, but over Fields.
                return _mandant.Fields.Where(p => p.Key.ToUpper().StartsWith(themeKey.ToUpper() + "-")).Select(x => x.Value);
            }
            catch
            {
                throw new NullReferenceException("The Fields couldn´t be found.");
            }
        }

        /// <summary>
        /// Gets the field value for an entry and a field.
        /// </summary>
        /// <param name="entryKey">The entry key.</param>
        /// <param name="fieldKey">The field key.</param>
        /// <returns>A fieldValue.</returns>
        /// <exception cref="NullReferenceException"></exception>
        public string getFieldValue(string entryKey, string fieldKey)
        {
            try
            {
                if (_mandant == null)
                {
                    Initalize();
                }

                // The first argument is the entry DSN and the second is the field DSN, matching
                // the key order built at load, so ("12", "7") matches "12-7".
                var value = _mandant.FieldValues.FirstOrDefault(p => p.Key.ToUpper() == (entryKey + "-" + fieldKey).ToUpper());

                return value.Value;
            }
            catch
            {
                throw new NullReferenceException("The Field couldn´t be found.");
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <exception cref="NullReferenceException">the mandant is not initalized.</exception>
        public void Save()
        {
            // Unlike the getters, Save does not load on demand; Initalize, Entity or a getter must
            // have filled the cache first.
            if (_mandant == null)
            {
                throw new NullReferenceException("The Mandant is not initalized.");
            }

            try
            {
                // Themes
                foreach (var theme in _mandant.Themes)
                {
                    // Writes go from themes to entries and fields, whose keys carry theme DSNs,
                    // and then to field values, whose keys carry entry and field DSNs.
                    var query = "UPDATE [dbo].[X_Combo] SET [ComboName] = @NAME WHERE [DSN] = @DSN";
                    var komm = new SqlCommand(query);
                    komm.Parameters.Add("NAME", System.Data.SqlDbType.VarChar);
                    komm.Parameters["NAME"].Value = DataMapper.MapToString(theme.Value);
                    komm.Parameters.Add("DSN", System.Data.SqlDbType.Int);
                    // The DSN parameters are typed Int but receive the key text, so the string is
                    // converted when the command runs, and a non-numeric key makes the command
                    // fail.
                    komm.Parameters["DSN"].Value = DataMapper.MapToString(theme.Key);

                    // An update that touches no row means this theme DSN is not in the table yet,
                    // so the row is inserted with the same DSN and name.
                    if (DataManager.ExecuteNonQuery(komm) == 0)
                    {
                        InsertTheme(theme.Key, theme.Value);
                    }
                }

                // Entries
                foreach (var entry in _mandant.Entries)
                {
                    var query = "UPDATE [dbo].[X_ComboEintrag] SET [DSN_X_Combo] = @DSNCOMBO ,[ComboEintrag] = @ENTRYVAL WHERE [DSN] = @DSN";
                    // Splitting the composite key on the hyphen puts the theme DSN at index 0 and
                    // the entry DSN at index 1, so "5-12" gives 5 and 12; the update also rewrites
                    // the theme reference of an existing entry.
                    var temp = entry.Key.Split('-');

                    var komm = new SqlCommand(query);
                    komm.Parameters.Add("DSNCOMBO", System.Data.SqlDbType.VarChar);
                    komm.Parameters["DSNCOMBO"].Value = DataMapper.MapToString(temp[0]);
                    komm.Parameters.Add("ENTRYVAL", System.Data.SqlDbType.VarChar);
                    komm.Parameters["ENTRYVAL"].Value = DataMapper.MapToString(entry.Value);
                    komm.Parameters.Add("DSN", System.Data.SqlDbType.Int);
                    komm.Parameters["DSN"].Value = DataMapper.MapToString(temp[1]);

                    if (DataManager.ExecuteNonQuery(komm) == 0)
                    {
                        // InsertEntry takes the entry DSN first and the theme DSN second, the
                        // reverse of the key order.
                        InsertEntry(temp[1], temp[0], entry.Value);
                    }
                }

                // Fields
                foreach (var field in _mandant.Fields)
                {
                    var query = "UPDATE [dbo].[X_ComboFeld] SET [DSN_X_Combo] = @DSNCOMBO ,[ComboFeld] = @FIELDVAL WHERE [DSN] = @DSN";
                    var temp = field.Key.Split('-');

                    var komm = new SqlCommand(query);
                    komm.Parameters.Add("DSNCOMBO", System.Data.SqlDbType.VarChar);
                    komm.Parameters["DSNCOMBO"].Value = DataMapper.MapToString(temp[0]);
                    komm.Parameters.Add("FIELDVAL", System.Data.SqlDbType.VarChar);
                    komm.Parameters["FIELDVAL"].Value = DataMapper.MapToString(field.Value);
                    komm.Parameters.Add("DSN", System.Data.SqlDbType.Int);
                    komm.Parameters["DSN"].Value = DataMapper.MapToString(temp[1]);

                    if (DataManager.ExecuteNonQuery(komm) == 0)
                    {
                        // Uses the same update-or-insert fallback as entries, passing the field
                        // DSN first and the theme DSN second.
                        InsertField(temp[1], temp[0], field.Value);
                    }
                }

                // FieldValues
                foreach (var fieldVal in _mandant.FieldValues)
                {
                    var query = "UPDATE [dbo].[X_ComboFeldWert] SET [ComboFeldWert] = @Value ";
                    query += "WHERE [DSN_X_ComboEintrag] = @ENTRYDSN AND [DSN_X_ComboFeld] = @FIELDDSN";
                    // Field value rows are matched by the pair of entry and field DSNs instead of
                    // by their own DSN, because that DSN is not part of the cached key.
                    var key = fieldVal.Key.Split('-');
                    var entryDsn = key[0];
                    var fieldDsn = key[1];

                    var komm = new SqlCommand(query);
                    komm.Parameters.Add("Value", System.Data.SqlDbType.VarChar);
                    komm.Parameters["Value"].Value = DataMapper.MapToString(fieldVal.Value);
                    komm.Parameters.Add("ENTRYDSN", System.Data.SqlDbType.Int);
                    komm.Parameters["ENTRYDSN"].Value = DataMapper.MapToString(entryDsn);
                    komm.Parameters.Add("FIELDDSN", System.Data.SqlDbType.Int);
                    komm.Parameters["FIELDDSN"].Value = DataMapper.MapToString(fieldDsn);

                    if (DataManager.ExecuteNonQuery(komm) == 0)
                    {
                        // The insert receives the field DSN first and the entry DSN second, the
                        // reverse of the key order; InsertFieldVal binds each one to its own named
                        // parameter.
                        InsertFieldVal(fieldDsn, entryDsn, fieldVal.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the loops stops the remaining writes and surfaces as a plain
                // Exception prefixed with this text, with the original kept as the inner
                // exception.
                throw new Exception("ERROR WHILE SAVING: " + ex.Message, ex);
            }
        }

        private void InsertFieldVal(string fieldDsn, string entryDsn, string value)
        {
            // The new row's DSN is computed in the same statement as one more than the current
            // maximum, or 1 for an empty table; UPDLOCK and HOLDLOCK keep the range read for MAX
            // locked until the transaction ends, so concurrent inserts of this kind wait instead
            // of reading the same maximum.
            SqlCommand command = new SqlCommand(@""
            + @"INSERT INTO [dbo].[X_ComboFeldWert]                                   
            (DSN                                                           
		   ,[DSN_X_ComboEintrag]                                          
           ,[DSN_X_ComboFeld]                                             
           ,[ComboFeldWert])                                              
     VALUES                                                               
           ((Select ISNULL(MAX(DSN), 0) + 1 from [dbo].[X_ComboFeldWert] WITH (UPDLOCK, HOLDLOCK))            
		   ,@ENTRYDSN                                                     
           ,@FIELDDSN                                                     
           ,@VAL)");

            command.Parameters.Add("VAL", System.Data.SqlDbType.VarChar);
            command.Parameters["VAL"].Value = DataMapper.MapToString(value);
            command.Parameters.Add("ENTRYDSN", System.Data.SqlDbType.Int);
            command.Parameters["ENTRYDSN"].Value = DataMapper.MapToString(entryDsn);
            command.Parameters.Add("FIELDDSN", System.Data.SqlDbType.Int);
            command.Parameters["FIELDDSN"].Value = DataMapper.MapToString(fieldDsn);
            DataManager.ExecuteNonQuery(command);
        }

        private void InsertField(string dsn, string themeDsn, string value)
        {
            // Unlike field values, fields are inserted with the DSN taken from the cached key, so
            // the new row keeps the identifier the cache already uses.
            SqlCommand command = new SqlCommand(@""
            + @"INSERT INTO [dbo].[X_ComboFeld]                                   
            (DSN                                                           
		   ,[DSN_X_Combo]                                          
           ,[ComboFeld])                                           
     VALUES                                                               
           (@DSN            
		   ,@THEMEDSN                                                     
           ,@VAL)");

            command.Parameters.Add("VAL", System.Data.SqlDbType.VarChar);
            command.Parameters["VAL"].Value = DataMapper.MapToString(value);
            command.Parameters.Add("THEMEDSN", System.Data.SqlDbType.Int);
            command.Parameters["THEMEDSN"].Value = DataMapper.MapToString(themeDsn);
            command.Parameters.Add("DSN", System.Data.SqlDbType.Int);
            command.Parameters["DSN"].Value = DataMapper.MapToString(dsn);
            DataManager.ExecuteNonQuery(command);
        }

        private void InsertEntry(string dsn, string themeDsn, string value)
        {
            // Entries are likewise inserted with the DSN from the cached key, together with the
            // theme DSN it was split from.
            SqlCommand command = new SqlCommand(@""
            + @"INSERT INTO [dbo].[X_ComboEintrag]                                   
            (DSN                                                           
		   ,[DSN_X_Combo]                                          
           ,[ComboEintrag])                                           
     VALUES                                                               
           (@DSN            
		   ,@THEMEDSN                                                     
           ,@VAL)");

            command.Parameters.Add("VAL", System.Data.SqlDbType.VarChar);
            command.Parameters["VAL"].Value = DataMapper.MapToString(value);
            command.Parameters.Add("THEMEDSN", System.Data.SqlDbType.Int);
            command.Parameters["THEMEDSN"].Value = DataMapper.MapToString(themeDsn);
            command.Parameters.Add("DSN", System.Data.SqlDbType.Int);
            command.Parameters["DSN"].Value = DataMapper.MapToString(dsn);
            DataManager.ExecuteNonQuery(command);
        }

        private void InsertTheme(string dsn, string value)
        {
            // Themes are inserted with the DSN from the cached key and with the cached name stored
            // as ComboName.
            SqlCommand command = new SqlCommand(@""
            + @"INSERT INTO [dbo].[X_Combo]                                   
            (DSN                                                           
		   ,[ComboName])                                        
     VALUES                                                               
           (@DSN            
           ,@VAL)");

            command.Parameters.Add("VAL", System.Data.SqlDbType.VarChar);
            command.Parameters["VAL"].Value = DataMapper.MapToString(value);
            command.Parameters.Add("DSN", System.Data.SqlDbType.Int);
            command.Parameters["DSN"].Value = DataMapper.MapToString(dsn);
            DataManager.ExecuteNonQuery(command);
        }
    }
}
