/*
 * Reads and writes detail rows that belong to a main entity. Each detail table is paired with a
 * main table whose name is derived from the detail table's name. Reads use SQL from the command
 * builders, which joins the main table, the detail table and FLDART. GetByCommand then checks both
 * ACLs for each row, maps it and normalizes it. Writes go through SynchronizeAllDets, which loads
 * the current rows, optionally marks missing ones as deleted, then normalizes, maps and saves each
 * permitted entity before passing the table to DataManager.UpdateRow. Normalization derives Value,
 * FromInput/ToInput and FromNumber/ToNumber from the field type, including "ab"/"bis" ranges for
 * numbers and dates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Extensions;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.models.Enums;
using com.belterel.models.Helper;
using Detail = com.belterel.models.Base.Detail;

namespace com.belterel.dal.BelteRelDAL.Daos {
  
  /// <summary>
  /// Base class for Details entities
  /// </summary>
  internal abstract class GenericDetDao<T> : BaseDao<T>, IGenericDetDao<T> where T : Detail, new() {

        #region Properties
        /// <summary>
        /// Currency Smybol from CompanySettings
        /// </summary>
        private string m_currencySmybol;

        /// <summary>
        /// CompanySettings from IoC
        /// </summary>
        private BasicSetting CompanySettings {
            // Resolved through the OnRequestCompanySettings callback on every access; nothing is
            // cached here.
            get { return OnRequestCompanySettings(this); }
        }

        /// <summary>
        /// Fields DAO from IoC
        /// </summary>
        private IFieldTypeDao FieldTypeDao {
            // Resolved through OnRequestDao on each access; Normalize calls it once for every
            // entity it handles.
            get { return OnRequestDao<IFieldTypeDao>(this); }
        }

        /// <summary>
        /// FieldTypeOptions DAO from IoC
        /// </summary>
        private IFieldTypeOptionDao FieldTypeOptionsDao {
            // Resolved through OnRequestDao on each access; used for both option lookup paths in
            // NormalizeOptionField.
            get { return OnRequestDao<IFieldTypeOptionDao>(this); }
        }

        /// <summary>
        /// lazy property of Currency Smybol from CompanySettings
        /// </summary>
        private string CurrencySmybol {
            // Caches the currency after the first non-null read. If the settings or their Currency
            // are null, the field stays null and the settings are requested again on the next
            // access.
            get { return m_currencySmybol ?? (m_currencySmybol = CompanySettings?.Currency); }
        }

        /// <summary>
        /// Addresses DAO from IoC
        /// </summary>
        private IAddressDao AddressDao {
            // Resolved through OnRequestDao on each access; only NormalizeAddressField uses it.
            get { return OnRequestDao<IAddressDao>(this); }
        }

        /// <summary>
        /// Static Logger class from NLog
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Column of the Parent Entity's DSN in the detail table (is used for several methods)
        /// </summary>
        private readonly string MainTableDsnColumn;

        /// <summary>
        /// TableName from Parent Entity (is used for several methods)
        /// </summary>
        private readonly string MainTableColumn;
        #endregion Properties

        /// <summary>
        /// Assumes TableName ends in a three-character suffix and derives the main table name by
        /// cutting it off. For example, a detail table "XYZDET" gives MainTableColumn "XYZ" and
        /// MainTableDsnColumn "XYZ_DSN". A TableName shorter than three characters makes Substring
        /// throw here.
        /// </summary>
        protected GenericDetDao() {
            var detTableName = TableName;
            MainTableColumn = detTableName.Substring(0, detTableName.Length - 3);
            MainTableDsnColumn = $"{MainTableColumn}_DSN";

        }

        #region Methods

        /// <summary>
        /// FieldTypeDsn is set before the check, so an empty mainTableDsn throws after the base
        /// entity has been created. Nothing checks fieldTypeDsn, so Guid.Empty is allowed and later
        /// makes Normalize skip the entity.
        /// </summary>
        public virtual T NewEntity(Guid fieldTypeDsn, Guid mainTableDsn) {
            var newE      = NewEntity();
            newE.FieldTypeDsn = fieldTypeDsn;

            if (mainTableDsn == Guid.Empty) throw new Exception("MainTableDsn cant be empty");
            newE.MainTableDsn = mainTableDsn;
            return newE;
        }

        internal virtual DbCommand GetCommandForGetById(Guid dsn) {
            var dbCommand = new SqlCommand(@"SELECT @mainTable.ACL as MAINACL, @mainTable.NEU_BEN_DSN,@detTable.* FROM @mainTable INNER JOIN @detTable ON @mainTable.DSN = @detTable.@mainTable_DSN INNER JOIN FLDART ON @detTable.FLDART_DSN = FLDART.DSN WHERE @detTable.DSN = @DSN ORDER BY FLDART.SORTIERUNG".Replace(
                                                          "@detTable", TableName).Replace("@mainTable",
                                                          MainTableColumn)) {
                Parameters = {{"DSN", SqlDbType.UniqueIdentifier}}
            };
            dbCommand.Parameters["DSN"].Value = dsn;
            return dbCommand;
        }

        /// <summary>
        /// Same join as the single-detail query, but it filters on the main entity's DSN, so it
        /// returns every detail of one main entity. The rows are ordered by FLDART.SORTIERUNG.
        /// </summary>
        internal virtual DbCommand GetCommandForGetAllDetailsById(Guid dsn) {
            var dbCommand = new SqlCommand(@"SELECT @mainTable.ACL as MAINACL, @mainTable.NEU_BEN_DSN,@detTable.* FROM @mainTable INNER JOIN @detTable ON @mainTable.DSN = @detTable.@mainTable_DSN INNER JOIN FLDART ON @detTable.FLDART_DSN = FLDART.DSN WHERE @mainTable.DSN = @DSN ORDER BY FLDART.SORTIERUNG".Replace(
                                                          "@mainTable", MainTableColumn).Replace("@detTable",
                                                          TableName)) {
                Parameters = {{"DSN", SqlDbType.UniqueIdentifier}}
            };
            dbCommand.Parameters["DSN"].Value = dsn;
            return dbCommand;
        }

        internal virtual DbCommand GetCommandForGetByFieldAndDsn(Guid dsn, Guid fieldDsn) {
            var dbCommand =
                new SqlCommand(
                    @"SELECT @mainTable.ACL as MAINACL, @mainTable.NEU_BEN_DSN, @detTable.* FROM @mainTable INNER JOIN @detTable ON @mainTable.DSN = @detTable.@mainTable_DSN INNER JOIN FLDART ON @detTable.FLDART_DSN = FLDART.DSN WHERE @mainTable.DSN = @DSN AND @detTable.FLDART_DSN = @fldDsn ORDER BY @mainTable.DSN".Replace(
                        "@mainTable", MainTableColumn).Replace("@detTable", TableName)) {
                        Parameters = {{"DSN", SqlDbType.UniqueIdentifier}}
                    };
            dbCommand.Parameters["DSN"].Value = dsn;
            dbCommand.Parameters.Add("fldDsn", SqlDbType.UniqueIdentifier);
            dbCommand.Parameters["fldDsn"].Value = fieldDsn;
            return dbCommand;
        }

        public T GetById(Guid dsn) {
            DbCommand dbCommand = GetCommandForGetById(dsn);

            // Returns null when no row exists or when the only row is refused by MapWhenHasRights
            // and comes back as null.
            return GetByCommand(dbCommand).FirstOrDefault();
        }

        public DetailCollection<T> GetAllDetailsById(Guid dsn) {
            DbCommand dbCommand = GetCommandForGetAllDetailsById(dsn);
            return GetByCommand(dbCommand);
        }

        /// <summary>
        /// This method returns all Details from a Field (identified by the fieldDsn) of a mainDataObject (identified by the dsn)
        /// </summary>
        public virtual DetailCollection<T> GetByFieldAndDsn(Guid dsn, Guid fieldDsn) {
            DbCommand dbCommand = GetCommandForGetByFieldAndDsn(dsn, fieldDsn);
            return GetByCommand(dbCommand);
        }

        /// <summary>
        /// The command must be a SqlCommand; any other DbCommand fails the cast inside the try.
        /// Every failure (cast, fill or mapping) is logged and rethrown wrapped, with the original
        /// as the inner exception. Each row goes through PrepareAndProcessRow with MapWhenHasRights
        /// as the per-row mapper.
        /// </summary>
        public virtual DetailCollection<T> GetByCommand(DbCommand dbCommand) {
            var list = new DetailCollection<T>();
            try {
                var cmd = (SqlCommand) dbCommand;
                var enumerableRows = DataManager.FillDataTable(cmd).Rows.Cast<DataRow>();
                list.AddRange(PrepareAndProcessRow(enumerableRows, cmd, MapWhenHasRights));
            } catch (Exception e) {
                Logger.Error(e);
                throw new Exception("The Query is not valid: " + e.Message, e);
            }

            return list;
        }

        /// <summary>
        /// Returns null for a row that fails the check. Because &amp;&amp; binds tighter than ||,
        /// the rule is IsAclOff OR (main ACL readable AND detail ACL readable), and both checks use
        /// the main entity's NEU_BEN_DSN. FLDART_DSN and the main DSN column are cast straight to
        /// Guid, so a DBNull in either throws. Normalize runs on read too, so returned entities
        /// always show normalized values.
        /// </summary>
        private T MapWhenHasRights(DataRow row)
        {
            if (IsAclOff || CheckAClRead(DataMapper.MapToString(row["MAINACL"]), DataMapper.MapToGuid(row["NEU_BEN_DSN"])) &&
                    CheckAClRead(DataMapper.MapToString(row["ACL"]), DataMapper.MapToGuid(row["NEU_BEN_DSN"])))
            {
                var t = MapToDataObject(row, NewEntity((Guid)row["FLDART_DSN"], (Guid)row[MainTableDsnColumn]));
                Normalize(t);
                return t;
            }
            return null;
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call compiles as an error; the body only
        /// runs through reflection.
        /// </summary>
        [Obsolete("You can't use this method anymore, use AddOrUpdate. Beware that AddOrUpdate does not delete, for a whole sync (Insert, Update, Delete) use SynchronizeAllDets!", true)]
        public T Save(T entity) {
            throw new NotImplementedException("Obsolete du Nas!!");
        }

        [Obsolete("You can't use this method anymore, use AddOrUpdate. Beware that AddOrUpdate does not delete, for a whole sync (Insert, Update, Delete) use SynchronizeAllDets!", true)]
        public virtual DetailCollection<T> Save(DetailCollection<T> entities) {
            throw new NotImplementedException("Obsolete du Nas!!");
        }

        /// <summary>
        /// Returns null for null input. Otherwise it wraps the entity in a collection keyed by its
        /// own MainTableDsn. Since SynchronizeAllDets returns the collection it was given, the
        /// result is the same entity instance, normalized in place if its ACLs allowed the save.
        /// </summary>
        public virtual T AddOrUpdate(T entity) {
            if (entity == null) return null;
            var col = new DetailCollection<T>(entity.MainTableDsn);
            col.Add(entity);
            return AddOrUpdate(col).FirstOrDefault();
        }

        /// <summary>
        /// Runs a sync without the delete phase, so details that are missing from the list remain
        /// in the database.
        /// </summary>
        public virtual DetailCollection<T> AddOrUpdate(DetailCollection<T> entities) {
            return SynchronizeAllDets(entities, false);
        }

        /// <summary>
        /// Null input is returned as is. An empty list returns early unless deletion is requested;
        /// in that case all detail rows of entities.MainTableDsn are loaded, and every one the ACLs
        /// allow is marked for deletion, which clears the main entity's details. Both the
        /// collection and every entity must carry a main DSN, otherwise it throws before any query
        /// runs.
        /// </summary>
        public virtual DetailCollection<T> SynchronizeAllDets(DetailCollection<T> entities, bool deleteAllDetailsNotInList = true) {
            if (entities == null) return entities;
            if (entities.Count == 0 && !deleteAllDetailsNotInList) return entities;
            if (entities.MainTableDsn == Guid.Empty) throw new Exception("MainTableDsn cant be empty on the list of entities");
            if (entities.Any(s => s.MainTableDsn == Guid.Empty)) throw new Exception("MainTableDsn cant be empty on entities");

            // This is a deferred Select, so it is evaluated again for every table row tested in
            // the delete filter below.
            var alldetEntityDsnsEnumerable = entities.Select(s => s.DSN);

            IEnumerable<Guid> mainEntityDsns;
            string updtSqlStr = string.Empty, mainGetSql = string.Empty;
            if (entities.Count == 0) {
                mainEntityDsns = new List<Guid> {entities.MainTableDsn};
                updtSqlStr =
                    $"SELECT * FROM {TableName} WHERE {MainTableDsnColumn} = '{entities.MainTableDsn}'";
                mainGetSql =
                    $"SELECT DSN, ACL, NEU_BEN_DSN FROM {MainTableColumn} WHERE DSN = '{entities.MainTableDsn}'";
            }
            else {
                // A list may span several main entities. Each distinct main DSN becomes one quoted
                // entry in the IN clause, and each is handled separately in the save loop.
                mainEntityDsns = entities.Select(s => s.MainTableDsn).Distinct();
                string mainEntityDsnsStr = string.Join(",", mainEntityDsns.Select(s => $"'{s}'"));
                // With deletion requested, every existing detail of the involved main entities is
                // loaded so the missing ones can be found. Without it, only rows whose DSN appears
                // in the list are loaded, enough to read their ACLs.
                if (deleteAllDetailsNotInList) {
                    updtSqlStr =
                        $"SELECT * FROM {TableName} WHERE {MainTableDsnColumn} IN ({mainEntityDsnsStr})";
                } else {
                    var allDetEntityDsns = entities.Select(s => s.DSN);
                    var allDetEntityDsnsStr = string.Join(",", allDetEntityDsns.Select(s => $"'{s}'"));
                    updtSqlStr =
                        $"SELECT * FROM {TableName} WHERE DSN IN ({allDetEntityDsnsStr})";
                }

                mainGetSql =
                    $"SELECT DSN, ACL, NEU_BEN_DSN FROM {MainTableColumn} WHERE DSN IN ({mainEntityDsnsStr})";
            }


            var dbCommand = new SqlCommand(updtSqlStr);
            var table = DataManager.FillDataTable(dbCommand);
            // The main rows provide ACL and NEU_BEN_DSN for the write checks. A main DSN that is
            // missing here makes the save loop throw.
            var dbCommandMain = new SqlCommand(mainGetSql);
            var tableMainEntities = DataManager.FillDataTable(dbCommandMain);
            if (deleteAllDetailsNotInList) {
                // A loaded row whose DSN is not in the incoming list counts as removed. Only rows
                // that pass the ACL test below are marked.
                var toDelDetailRows = table.AsEnumerable().Where(row => !alldetEntityDsnsEnumerable.Contains(DataMapper.MapToGuid(row["DSN"])));
                foreach (var row in toDelDetailRows)
                {
                    var mainRow =
                       tableMainEntities.Select(string.Format("DSN = '{0}'", row[MainTableDsnColumn])).FirstOrDefault();
                    Guid? neuBenDsn = null;
                    Guid outGuid;
                    if (mainRow != null && Guid.TryParse(DataMapper.MapToString(mainRow["NEU_BEN_DSN"]), out outGuid)) neuBenDsn = outGuid;

                    // The detail ACL is checked with Guid.Empty as the owner, while the main ACL
                    // gets the main row's NEU_BEN_DSN, or Guid.Empty when it is missing or does
                    // not parse.
                    var dUPerm = CheckAClWrite(row["ACL"].ToString(), Guid.Empty);
                    var mUPerm = mainRow != null
                        ? CheckAClWrite(mainRow["ACL"].ToString(), neuBenDsn ?? Guid.Empty)
                        : true;

                    // row.Delete only marks the DataRow as Deleted. Nothing touches the database
                    // until the table goes to DataManager.UpdateRow at the end. A row is also
                    // marked when its main row is missing and the detail ACL alone allows the
                    // write.
                    if (IsAclOff || (mUPerm && dUPerm) || IsAclOff || (mainRow == null && dUPerm)) row.Delete();
                }
            }

            foreach (var entDsn in mainEntityDsns) {
                var mainRow =
                    tableMainEntities.Select(string.Format("DSN = '{0}'", entDsn)).FirstOrDefault();
                // This throw happens before UpdateRow, so deletions marked above are never passed
                // on. Entities already handed to InternalSave in earlier iterations have been
                // handed over by then.
                if (mainRow == null) throw new Exception($"cant synchronize dets - main entity does not exists - {MainTableColumn}-> {entDsn}");
                foreach (var tDaDetModel in entities.Where(s => s.MainTableDsn == entDsn)) {
                    var detailRow =
                        table.Select(string.Format("DSN = '{0}'", tDaDetModel.DSN)).FirstOrDefault();

                    Guid neuBenDsn = Guid.Empty;
                    Guid outGuid;
                    if (Guid.TryParse(DataMapper.MapToString(mainRow["NEU_BEN_DSN"]), out outGuid)) neuBenDsn = outGuid;

                    // A detail with no existing row is new, so only the main ACL decides whether
                    // it is written.
                    var dUPerm = detailRow != null
                        ? CheckAClWrite(detailRow["ACL"].ToString(), Guid.Empty)
                        : true;
                    var mUPerm = mainRow != null
                        ? CheckAClWrite(mainRow["ACL"].ToString(), neuBenDsn)
                        : true;



                    // The order matters: normalization has to finish before MapToDatabase, so the
                    // derived inputs and numbers are what get mapped and saved. An entity refused
                    // by the ACLs is skipped without an error, and it is still returned in the
                    // result.
                    if (IsAclOff || (mUPerm && dUPerm)) {
                        Normalize(tDaDetModel);
                        MapToDatabase(tDaDetModel);
                        InternalSave(tDaDetModel);
                    }
                }
            }

            // Runs once, after all saves. It receives the table holding the deletion marks
            // together with the select command that loaded it.
            DataManager.UpdateRow(table, dbCommand);

            return entities;
        }

        /// <summary>
        /// Returns without changes when the entity is null, has no field type, or its field type is
        /// not found. A field type value that matches none of the cases throws
        /// ArgumentOutOfRangeException. The type is read through FieldTypeDao once for every
        /// entity, on reads as well as writes.
        /// </summary>
        private void Normalize(T entity) {
            if (entity == null || entity.FieldTypeDsn == Guid.Empty) return;
            var fieldType = FieldTypeDao.GetById(entity.FieldTypeDsn);
            if (fieldType == null) return;


            switch (fieldType.Type) {
                case FieldTypeType.Option:
                    NormalizeOptionField(entity);
                    break;
                case FieldTypeType.Currency:
                    NormalizeCurrencyField(entity, fieldType.Format);
                    break;
                case FieldTypeType.Number:
                    NormalizeNumberField(entity, fieldType.Format);
                    break;
                case FieldTypeType.Text:
                    NormalizeTextField(entity);
                    break;
                case FieldTypeType.YesNo:
                    NormalizeYesNoField(entity);
                    break;
                case FieldTypeType.Date:
                    NormalizeDateField(entity, fieldType.Format);
                    break;
                case FieldTypeType.Multiple:
                    // A Multiple field counts as a numeric range when FromNumber and ToNumber
                    // differ. When they are equal, even both 0, it is handled as text, which
                    // resets both numbers to 0 if Value is set.
                    if (entity.FromNumber != entity.ToNumber) NormalizeNumberField(entity, fieldType.Format);
                    else NormalizeTextField(entity);
                    break;
                case FieldTypeType.Address:
                    NormalizeAddressField(entity);
                    break;
                case FieldTypeType.Projekt:
                    NormalizeProjektField(entity);
                    break;
                case FieldTypeType.Estate:
                    NormalizeEstateField(entity);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// An option DSN already set on the entity wins, and the entity takes on that option's
        /// description. If the option is missing or its description is empty, the entity stays
        /// unchanged. Without a DSN, Value is matched against the field's option descriptions, and
        /// a match sets the DSN. Either way, a description that parses as a double also sets both
        /// numbers; for example, description "3" gives FromNumber = ToNumber = 3.
        /// </summary>
        private void NormalizeOptionField(T entity) {
            string input = string.Empty;
            if (entity.FieldTypeOptionDsn != default(Guid)) {
                Guid guid = entity.FieldTypeOptionDsn;
                input = GetFieldOptionInput(guid);
                if (!string.IsNullOrEmpty(input)) {


                    entity.Value      = input;
                    entity.FromInput  = input.ToUpper();
                    entity.ToInput    = input.ToUpper();
                    double parsedDbl;
                    if (double.TryParse(input, out parsedDbl)) {
                        entity.FromNumber = parsedDbl;
                        entity.ToNumber = parsedDbl;
                    }

                }
            }
            else {
                var fieldType = FindFieldOptionForField(entity.FieldTypeDsn, entity.Value);
                if (fieldType != null) {
                    entity.FieldTypeOptionDsn = fieldType.DSN;
                    input = fieldType.Description;

                    entity.Value = input;
                    entity.FromInput = input.ToUpper();
                    entity.ToInput = input.ToUpper();
                    double parsedDbl;
                    if (!double.TryParse(input, out parsedDbl)) return;
                    entity.FromNumber = parsedDbl;
                    entity.ToNumber   = parsedDbl;
                }
            }
        }

        /// <summary>
        /// Runs the numeric normalization first and then prefixes the company currency when Value
        /// does not already contain it. With currency "EUR" and a normalized value "12,50", the
        /// result is "EUR 12,50".
        /// </summary>
        private void NormalizeCurrencyField(T entity, string format) {
            CastFromTo(entity, format);
            if ( !entity.Value.Contains(CurrencySmybol) )
                entity.Value = CurrencySmybol + " " + entity.Value;
        }

        private void NormalizeNumberField(T entity, string format) {
            CastFromTo(entity, format);
        }

        /// <summary>
        /// An empty Value leaves the entity untouched, numbers included. Otherwise the upper-cased
        /// text becomes both inputs and the numbers are zeroed, so text fields never carry a
        /// numeric range.
        /// </summary>
        private void NormalizeTextField(T entity) {
            if (string.IsNullOrEmpty(entity.Value)) return;
            entity.FromInput  = entity.Value.ToUpper();
            entity.ToInput    = entity.Value.ToUpper();
            entity.FromNumber = 0;
            entity.ToNumber   = 0;
        }

        private void NormalizeYesNoField(T entity) {
            // Counts as yes when either number is 1 or when Value, upper-cased, is "JA" or "X".
            // Everything else counts as no, including an empty Value or any other number. The
            // result is always one of exactly two states, with the inputs holding the upper-cased
            // label.
            if (entity.FromNumber==1 || entity.ToNumber==1 || !string.IsNullOrEmpty(entity.Value) && ( entity.Value.ToUpper() == "JA" || entity.Value.ToUpper().Equals("X")) ) {
                entity.Value = "Ja";
                entity.FromNumber = 1;
                entity.ToNumber = 1;
            }
            else {
                entity.Value      = "Nein";
                entity.FromNumber = 0;
                entity.ToNumber   = 0;
            }
            entity.FromInput = entity.Value.ToUpper();
            entity.ToInput   = entity.Value.ToUpper();
        }

        /// <summary>
        /// Recognizes four shapes, each parsed with DateTime.TryParse in the current culture: "ab
        /// &lt;date&gt;" (open end), "bis &lt;date&gt;" (open start), "&lt;date&gt; bis
        /// &lt;date&gt;" and a single date. An open end is stored as a fixed far-future sentinel
        /// date, and an open start as DateTime.MinValue. An empty Value returns with no change.
        /// </summary>
        private void NormalizeDateField(T entity, string format) {
            if (string.IsNullOrEmpty(entity.Value)) return;
            DateTime dateFrom = DateTime.MinValue;
            DateTime dateTo   = DateTime.MinValue;
            var      gotIt    = false;

            // The prefix tests use the lower-cased Value, but Substring cuts the original string,
            // so "AB <date>" works as well.
            if (entity.Value.ToLower().StartsWith("ab ")) {
                if (DateTime.TryParse(entity.Value.Substring(3), out dateFrom)) {
                    if (DateTime.TryParse("31.12.2070", out dateTo)) gotIt = true;
                }
            } else if (entity.Value.ToLower().StartsWith("bis ")) {
                if (DateTime.TryParse(entity.Value.Substring(4), out dateTo)) {
                    dateFrom = DateTime.MinValue;
                    gotIt    = true;
                }
            } else if (entity.Value.ToLower().Contains(" bis ")) {
                // The string is split at the first " bis ". Both halves must parse, or the value
                // counts as unparsed.
                if (DateTime.TryParse(entity.Value.Substring(0, entity.Value.ToLower().IndexOf(" bis ")),
                    out dateFrom)) {
                    if (DateTime.TryParse(
                        entity.Value.Substring(entity.Value.ToLower().IndexOf(" bis ") + " bis ".Length),
                        out dateTo)) gotIt = true;
                }
            } else if (DateTime.TryParse(entity.Value, out dateFrom)) {
                dateTo = dateFrom;
                gotIt  = true;
            }


            // The branch order decides the label. Equal dates (including "d bis d") give a single
            // date. Next come MinValue as the start ("bis"), then the sentinel as the end ("ab"),
            // and otherwise a range. The numbers are OLE automation dates narrowed to float, so at
            // present-day values (about 45000 days) they step in about 2^-8 of a day, roughly 5.6
            // minutes.
            if (gotIt) {
                try {
                    if (dateFrom == dateTo) {
                        entity.FromNumber = Convert.ToSingle(dateFrom.ToOADate());
                        entity.ToNumber   = Convert.ToSingle(dateFrom.ToOADate());
                        entity.FromInput  = dateFrom.ToString(format);
                        entity.ToInput    = dateFrom.ToString(format);
                        entity.Value      = dateFrom.ToString(format);
                    } else if (dateFrom == DateTime.MinValue) {
                        entity.FromNumber = 0;
                        entity.ToNumber   = Convert.ToSingle(dateTo.ToOADate());
                        entity.FromInput  = null;
                        entity.ToInput    = dateTo.ToString(format);
                        entity.Value      = @"bis " + entity.ToInput;
                    } else if (dateTo == DateTime.Parse("31.12.2070")) {
                        entity.FromNumber = Convert.ToSingle(dateFrom.ToOADate());
                        entity.ToNumber   = Convert.ToSingle(dateTo.ToOADate());
                        entity.FromInput  = dateFrom.ToString(format);
                        entity.ToInput    = dateTo.ToString(format);
                        entity.Value      = @"ab " + entity.FromInput;
                    } else {
                        entity.FromNumber = Convert.ToSingle(dateFrom.ToOADate());
                        entity.ToNumber   = Convert.ToSingle(dateTo.ToOADate());
                        entity.FromInput  = dateFrom.ToString(format);
                        entity.ToInput    = dateTo.ToString(format);
                        entity.Value      = entity.FromInput + @" bis " + entity.ToInput;
                    }
                } catch {
                    var minOAValue  = Convert.ToSingle(DateTime.MinValue.ToOADate());
                    entity.FromNumber = minOAValue;
                    entity.ToNumber   = minOAValue;
                    entity.FromInput  = dateFrom.ToString(format);
                    entity.ToInput    = dateFrom.ToString(format);
                    entity.Value      = dateFrom.ToString(format);
                }
            } else {
                // Unparsed text is replaced rather than kept. Value and both inputs become
                // DateTime.MinValue formatted with the field's format, and both numbers become 0.
                var minOAValue  = Convert.ToSingle(DateTime.MinValue.ToOADate());
                entity.FromNumber = minOAValue;
                entity.ToNumber   = minOAValue;
                entity.FromInput  = dateFrom.ToString(format);
                entity.ToInput    = dateFrom.ToString(format);
                entity.Value      = dateFrom.ToString(format);
            }
        }

        /// <summary>
        /// Runs only when a linked address is set. The address text comes from AddressHelper and
        /// overwrites Value only when it is non-empty, so an address that is missing or blank keeps
        /// the stored Value. Numbers are always zeroed.
        /// </summary>
        private void NormalizeAddressField(T entity) {
            if (entity.LinkDsn == default(Guid)) return;

            string address = AddressHelper.GetAdressDetailsString(AddressDao.GetById(entity.LinkDsn));
            if (!string.IsNullOrEmpty(address))
                entity.Value = address;

            if (!string.IsNullOrEmpty(entity.Value)) {
                entity.FromInput = entity.Value.ToUpper();
                entity.ToInput = entity.Value.ToUpper();
            }
            entity.FromNumber = 0;
            entity.ToNumber = 0;
        }

        /// <summary>
        /// Same pattern as addresses. The linked project's description replaces Value when one is
        /// found, and the inputs mirror the upper-cased Value.
        /// </summary>
        private void NormalizeProjektField(T entity) {
            if (entity.LinkDsn == default(Guid)) return;

            string projekt = GetProjekteBezeichnung(entity.LinkDsn);
            if (!string.IsNullOrEmpty(projekt))
                entity.Value = projekt;

            if (!string.IsNullOrEmpty(entity.Value)) {
                entity.FromInput = entity.Value.ToUpper();
                entity.ToInput = entity.Value.ToUpper();
            }
            entity.FromNumber = 0;
            entity.ToNumber = 0;
        }

        /// <summary>
        /// Same pattern as addresses and projects, using the combined estate name from
        /// GetEstateBezeichnung.
        /// </summary>
        private void NormalizeEstateField(T entity) {
            if (entity.LinkDsn == default(Guid)) return;

            string estate = GetEstateBezeichnung(entity.LinkDsn);
            if (!string.IsNullOrEmpty(estate))
                entity.Value = estate;

            if (!string.IsNullOrEmpty(entity.Value)) {
                entity.FromInput = entity.Value.ToUpper();
                entity.ToInput = entity.Value.ToUpper();
            }
            entity.FromNumber = 0;
            entity.ToNumber = 0;
        }

        /// <summary>
        /// Wraps the entity in a collection keyed by its MainTableDsn so the ACL-aware bulk delete
        /// handles it. A null entity throws here when its MainTableDsn is read.
        /// </summary>
        public override void Delete(T entity) {
            var col = new DetailCollection<T>(entity.MainTableDsn);
            col.Add(entity);
            Delete(col);
        }

        /// <summary>
        /// A plain list carries no main DSN, so this overload always throws, which sends callers to
        /// the DetailCollection overload.
        /// </summary>
        public override void Delete(System.Collections.Generic.List<T> entities) {
            throw new NotImplementedException("Use 'Delete(DetailCollection<T> entities)' Method");
        }

        public virtual void Delete(DetailCollection<T> entities) {
            if (entities == null || entities.Count == 0) return;
            var sb = new StringBuilder();
            sb.Append("DELETE FROM " + TableName);
            sb.Append(" WHERE dsn IN (");
            var cDet = 0;
            var toDelete = new List<T>();
            foreach (var detailsModel in entities) {
                if (!IsAclOff) {
                    var mainValues = GetMainEntityValues(detailsModel.MainTableDsn);
                    if (mainValues != null && CheckAClWrite(mainValues.Item1, DataMapper.MapToGuid(mainValues.Item2)) && detailsModel.DSN != Guid.Empty) {
                        if (cDet > 0) sb.Append(" ,");
                        sb.Append("@DSN" + cDet);
                        cDet++;
                        toDelete.Add(detailsModel);
                    }
                } else {
                    if (detailsModel.DSN != Guid.Empty) {
                        if (cDet > 0) sb.Append(" ,");
                        sb.Append("@DSN" + cDet);
                        cDet++;
                        toDelete.Add(detailsModel);
                    }
                }
                
            }
            sb.Append(")");

            // When nothing qualified, the statement would end with "IN ()", so it is never
            // executed.
            if (cDet == 0) return;
            var cmd = new SqlCommand(sb.ToString());

            var i = 0;
            // toDelete holds only non-empty DSNs, so i counts in step with cDet, and every
            // placeholder built above gets exactly one value.
            foreach (var detailsModel in toDelete)
            {
                if (detailsModel.DSN != Guid.Empty)
                {
                    cmd.Parameters.Add("DSN" + i, SqlDbType.UniqueIdentifier);
                    cmd.Parameters["DSN" + i].Value = detailsModel.DSN;
                    i++;
                }
            }
            DataManager.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// The options are fetched even when input is empty. Matching uses the description,
        /// ignoring case under the current culture, and the first match wins. It returns null when
        /// nothing matches or input is null or empty.
        /// </summary>
        internal FieldTypeOption FindFieldOptionForField(Guid fieldTypeDSN, string input) {
            var fieldTypeOptions = FieldTypeOptionsDao.GetByFieldTypeDsn(fieldTypeDSN);
            if (!string.IsNullOrEmpty(input))
                return fieldTypeOptions.FirstOrDefault(option => input.Equals(option.Description, StringComparison.CurrentCultureIgnoreCase));
            return null;
        }

        /// <summary>
        /// Returns an empty string when the option is not found, which makes NormalizeOptionField
        /// leave the entity unchanged.
        /// </summary>
        private string GetFieldOptionInput(Guid guid) {
            FieldTypeOption fieldOption = FieldTypeOptionsDao.GetById(guid);
            return fieldOption != null ? fieldOption.Description : "";
        }

        /// <summary>
        /// Equal numbers mean a single value. An empty Value is filled from the number. When the
        /// number is 0, the first numeric token in the text is parsed instead; for example, "12,5"
        /// in "ca. 12,5 m" is parsed in the current culture, and the text stays as it is if parsing
        /// fails. Unequal numbers mean a range: 0 as from gives "bis", 0 or 1e+100 as to gives "ab"
        /// with 1e+100 as the open upper bound, and any other pair gives "from bis to".
        /// </summary>
        protected void CastFromTo(T entity, string format) {
            var from = entity.FromNumber;
            var to   = entity.ToNumber;

            if (from == to) {
                if (string.IsNullOrEmpty(entity.Value)) entity.Value = DoubleExtension.ToFormattedString(from, format);
                else if (from == 0) {
                    double valueDbl;
                    // The alternatives are tried in order. The first allows digits before an
                    // optional fraction after "." or ",", the second a leading separator such as
                    // ".5", and the third plain digits.
                    Match match = Regex.Match(entity.Value, @"(\d+[.,]\d*)|(\d*[.,]\d+)|(\d+)");
                    if (match.Success && double.TryParse(match.Captures[0].Value, out valueDbl)) {
                        entity.FromNumber = valueDbl;
                        entity.ToNumber   = valueDbl;
                        entity.Value      = DoubleExtension.ToFormattedString(valueDbl, format);
                    }
                } else {
                    entity.Value = DoubleExtension.ToFormattedString(from, format);
                }
                // In the single-value case both inputs copy the final Value text. In the range
                // cases below they use double.ToString with the format instead of DoubleExtension.
                entity.FromInput = entity.Value;
                entity.ToInput = entity.Value;
            } else {
                if (from == 0) {
                    entity.Value = @"bis " + DoubleExtension.ToFormattedString(to, format);
                    entity.FromInput = "";
                    entity.ToInput = to.ToString(format);
                } else {
                    if (to == 0) {
                        entity.Value = @"ab " + DoubleExtension.ToFormattedString(from, format);
                        entity.FromInput = from.ToString(format);
                        entity.ToInput = from.ToString(format);
                        // A to of 0 alongside a non-zero from is turned into the open-bound
                        // sentinel, so a later pass takes the 1e+100 branch and yields the same
                        // "ab" text again.
                        entity.ToNumber = 1e+100;
                    } else {
                        if (to == 1e+100) {
                            entity.Value = @"ab " + DoubleExtension.ToFormattedString(from, format);
                            entity.FromInput = from.ToString(format);
                            entity.ToInput = from.ToString(format);
                            entity.ToNumber = 1e+100;
                        } else {
                            entity.Value = DoubleExtension.ToFormattedString(from, format) + @" bis " + DoubleExtension.ToFormattedString(to, format);
                            entity.FromInput = from.ToString(format);
                            entity.ToInput = to.ToString(format);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string for null. The text is assembled as company (line breaks turned
        /// into spaces), salutation, then name (line breaks turned into " / "), and postal code and
        /// city are added only when something came before them. The leading and trailing spaces and
        /// commas are trimmed at the end. For example, Company "K" and City "C" give "K, C", while
        /// Name "N" alone gives ", N, ", trimmed to "N".
        /// </summary>
        public string GetAdressDetailsString(Address ad) {
            string adr = "";
            if (ad == null) return adr;
                    
            if (!string.IsNullOrEmpty(ad.Company)) 
                adr = adr + ad.Company.Replace("\r\n", " ");
            
            if (!string.IsNullOrEmpty(ad.Salutation)) 
                adr = adr + ", " + ad.Salutation;
            
            if (!string.IsNullOrEmpty(ad.Name)) {
                if (!string.IsNullOrEmpty(ad.Salutation)) 
                    adr += " ";
                else 
                    adr += ", ";
                
                adr = adr + ad.Name.Replace("\r\n", " / ") + ", ";
            }
            
            if (!string.IsNullOrEmpty(adr)) {
                if (!string.IsNullOrEmpty(ad.CountryPostalCode)) {
                    adr =  adr + ", " + ad.CountryPostalCode;
                   if (!string.IsNullOrEmpty(ad.City))
                       adr = adr + " " + ad.City;
                }
                else if (!string.IsNullOrEmpty(ad.City))
                    adr = adr + ", " + ad.City;
            }
            if (adr.Length > 0) {
                adr = adr.Trim(' ', ',');
            }
            return adr;
        }


        /// <summary>
        /// Returns an empty string for an empty DSN or a missing row. A NULL description becomes an
        /// empty string through DBNull.ToString.
        /// </summary>
        public string GetProjekteBezeichnung(Guid prjDsn) {
            string prj = "";
            if (prjDsn != Guid.Empty)
            {
                const string strSql = "SELECT Bezeichnung FROM Projekte WHERE DSN = @DSN";
                SqlCommand dbCommand = new SqlCommand(strSql);
                dbCommand.Parameters.Add("DSN", SqlDbType.UniqueIdentifier);
                dbCommand.Parameters["DSN"].Value = prjDsn;

                DataRow row = DataManager.FillDataRow(dbCommand);
                if (row != null) {
                    prj += row["Bezeichnung"].ToString();
                }

                return prj;
            }
            return prj;

        }

        public string GetEstateBezeichnung(Guid objDSN) {
            string obj = "";
            if (objDSN != Guid.Empty)
            {
                // In SQL, NULL parts become empty strings, and the space-joined result loses only
                // leading spaces. KENNUNG NULL with INTERN "I" gives "I", while KENNUNG "K" with
                // INTERN NULL keeps a trailing space, "K ".
                const string strSql = "SELECT ltrim(ltrim(isnull(KENNUNG, '')) + ' ' + isnull(INTERN, '')) AS NAME FROM OBJ WHERE DSN = @DSN";
                SqlCommand dbCommand = new SqlCommand(strSql);
                dbCommand.Parameters.Add("DSN", SqlDbType.UniqueIdentifier);
                dbCommand.Parameters["DSN"].Value = objDSN;

                DataRow row = DataManager.FillDataRow(dbCommand);
                if (row != null) {
                    obj += row["NAME"].ToString();
                }
            }
            return obj;
        }

        public Tuple<string, string> GetMainEntityValues(Guid mainDsn)
        {
            Tuple<string, string> listItems = null;
            string strSql;
            if (mainDsn != Guid.Empty)
            {
                strSql = "SELECT ACL,NEU_BEN_DSN FROM @mainTable WHERE @mainTable.DSN = @DSN";
                if (TableName.ToUpper() == "DETAILSDET")
                {
                    strSql = strSql.Replace("@mainTable", "DETAILS");
                }
                else
                {
                    strSql = strSql.Replace("@mainTable", TableName.Replace("DET", ""));
                }


                SqlCommand dbCommand = new SqlCommand(strSql);
                dbCommand.Parameters.Add("DSN", SqlDbType.UniqueIdentifier);
                dbCommand.Parameters["DSN"].Value = mainDsn;

                DataRow row = DataManager.FillDataRow(dbCommand);
                if (row != null)
                {
                    listItems = new Tuple<string, string>(row["ACL"].ToString(), row["NEU_BEN_DSN"].ToString());
                }
                return listItems;
            }
            return listItems;
        }
        #endregion Methods
}
}
