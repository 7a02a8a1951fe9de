/*
 * Generic data access for entities keyed by a GUID DSN, built on table metadata read through
 * AttributeHelper.GetPropertyAttributes<T>(VersionDao). Reads go from a DataRow through UseMapper,
 * the property's converter and, for bag-tracked properties, the PropertyBag, then onto the entity;
 * InitLazyFields runs after the entity is marked unmodified. Writes run CheckHasWriteRights first,
 * then the MapToDatabase hook, then per-property conversion and attribute preparation, and end in
 * one IF EXISTS UPDATE ELSE INSERT batch. Write checks read an owner and ACL string from the row
 * and match them against the current user and that user's groups. Deletes log a DELLOG row and
 * then remove the record, while InternalDelete removes many rows in one statement without rights
 * checks or logging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Daos.Utils;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.attributes.Converter;
using com.belterel.models.attributes.HelperToDB;
using com.belterel.models.Base;
using com.belterel.models.Base.Lazy;
using com.belterel.utils.Extensions;
using NLog;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    public abstract partial class BaseDao<T> : LocatorClient, IBaseDao<T> where T : IPrimaryKey, new()
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string insertIntoDellogCommand = "INSERT INTO DELLOG(DSN, DEL_DSN, TOUCH, TABELLE, BEN_DSN) SELECT NEWID(), @DSN, GETDATE(), @TableName, @UserDsn";

        public abstract string TableName { get; }

        
        /// <summary>
        /// Only these tables are read for owner and ACL columns; GetAccessRights compares TableName
        /// against them case-insensitively and returns an empty result for any other table.
        /// </summary>
        private static string[] TablesWithAclColumns = { "AD", "AKT", "DETAILS", "VERTRÄGE", "AKTEN", "OBJ", "ANF", "PROJEKTE" };

        /// <summary>
        /// Resolved through OnRequestDao on every access; it supplies the server version for
        /// GetAccessRights and is the key for the attribute lookups.
        /// </summary>
        private IVersionDao VersionDao => OnRequestDao<IVersionDao>(this);

        #region Public methods

        /// <summary>
        /// Builds an entity with a fresh DSN, then round-trips each writable, converter-less column
        /// property's current default through DataMapper.Map and UseMapper so the starting values
        /// match what mapping would produce; if there is no attribute metadata, only the DSN is
        /// set.
        /// </summary>
        public virtual T NewEntity()
        {
            var result = (T)Activator.CreateInstance(typeof(T));
            result.DSN = Guid.NewGuid();

            var propertyInfos = AttributeHelper.GetPropertyAttributes<T>(VersionDao);
            if (propertyInfos == null)
                return result;

            propertyInfos.Where(s => s.Value.Column != null).ForEach(pair =>
            {
                var value = pair.Key.GetValue(result);

                if (pair.Key.CanWrite && pair.Value.Converter == null)
                {
                    pair.Key.SetValue(result, AttributeHelper.UseMapper(pair.Key, DataMapper.Map(value)));

                    // Assigning through the setter can flag a MainBaseModel as modified, so the
                    // flag is cleared after each write and a brand-new entity starts clean.
                    if (result is MainBaseModel man)
                        man.ModifiedWasChanged = false;
                }
            });

            return result;
        }

        /// <summary>
        /// Null or default input gets a fully initialized new entity; otherwise the same instance
        /// is returned, given a new DSN only when its DSN is Guid.Empty.
        /// </summary>
        protected internal T NewEntity(T dataObject)
        {
            if (EqualityComparer<T>.Default.Equals(dataObject, default(T)))
            {
                return NewEntity();
            }

            if (dataObject.DSN == Guid.Empty)
            {
                dataObject.DSN = Guid.NewGuid();
            }

            return dataObject;
        }

        /// <summary>
        /// When the user lacks create permission for T, removes in place every entity that looks
        /// new: DSN is Guid.Empty, or the DSN held in the BaseModel property bag is Guid.Empty. The
        /// warning is logged whenever permission is missing, even if nothing was removed.
        /// </summary>
        protected virtual void RemoveEntititesWhenIsNotAllowedToCreate(ref List<T> entities)
        {
            if (!OnRequestCurrentUser(this).ExtendedUserPermissions.GetForModel<T>())
            {
                entities.RemoveAll(x => x.DSN == Guid.Empty || (x as BaseModel)?.GetValueFromBag<BaseModel, Guid>(a => a.DSN) == Guid.Empty);
                Logger.Warn(String.Format("User {0} is not allowed to create [{1}]", OnRequestCurrentUser(this).LoginName, typeof(T)));
            }
        }

        /// <summary>
        /// Read access is granted to the owner, to any row with no ACL, to an ACL holding the
        /// literal token G{1}R, or to one naming the user or one of their groups. Comparison is
        /// case-insensitive through ToUpper, and ids use the braced "B" format, e.g.
        /// U{3F2504E0-4F89-11D3-9A0C-0305E82C3301}.
        /// </summary>
        protected virtual bool CheckAClRead(string acl, Guid owner)
        {
            var user = OnRequestCurrentUser(this);
            if (user.DSN.CompareTo(owner) == 0)
                return true;

            if (string.IsNullOrEmpty(acl))
                return true;

            return acl.ToUpper().Contains("G{1}R") ||
                   acl.ToUpper().Contains("U" + user.DSN.ToString("B").ToUpper()) ||
                   user.Groups.Value.Any(userGroup => acl.ToUpper().Contains("G" + userGroup.DSN.ToString("B").ToUpper()));
        }

        /// <summary>
        /// Same owner and empty-ACL rules as CheckAClRead, but a user or group token only grants
        /// write when followed by X. For example, "U{...}X" allows writing, while "U{...}" alone
        /// allows only reading.
        /// </summary>
        protected virtual bool CheckAClWrite(string acl, Guid owner)
        {
            var user = OnRequestCurrentUser(this);
            if (user.DSN.CompareTo(owner) == 0)
                return true;

            if (string.IsNullOrEmpty(acl))
                return true;

            if (acl.ToUpper().Contains("U" + user.DSN.ToString("B").ToUpper() + "X"))
                return true;

            return user.Groups.Value.Any(userGroup => acl.ToUpper().Contains("G" + userGroup.DSN.ToString("B").ToUpper() + "X"));
        }

        /// <summary>
        /// Returns (Guid.Empty, null) when the key is empty, the table is not ACL-enabled, or no
        /// value comes back; otherwise it reads the owner (NEU_BEN_DSN) and ACL of one row as a
        /// single "owner|acl" string.
        /// </summary>
        public (Guid neuBen, AccessRights acl) GetAccessRights(Guid mainDsn)
        {
            var result = (neuBen: Guid.Empty, acl: (AccessRights)null);

            if (mainDsn == Guid.Empty || !TablesWithAclColumns.Contains(TableName, StringComparer.OrdinalIgnoreCase))
                return result;

            SqlCommand cmd = null;
            // Both queries yield the same "owner|acl" shape with NULLs as empty text: before major
            // version 11 via ISNULL and CAST, from 11 on via CONCAT, which treats NULL as empty.
            if (VersionDao.SqlServerMajorVersion < 11)
            { // SQL Server 2008 & SQL Server 2008 R2, KISS
                cmd = new SqlCommand($"SELECT (ISNULL(CAST(NEU_BEN_DSN AS varchar(36)), '') + '|' + ISNULL(CAST(ACL AS varchar(max)), '')) FROM {TableName} WHERE DSN = @dsn");
            }
            else
            { // SQL Server 2012 & SQL Server 2014 & SQL Server 2016, use native CONCAT function
                cmd = new SqlCommand($"SELECT CONCAT(NEU_BEN_DSN, '|', ACL) FROM {TableName} WHERE DSN = @dsn");
            }
            cmd.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = mainDsn;

            var aclAndNeuBenDsn = DataManager.ExecuteScalar<string>(cmd);
            if (string.IsNullOrEmpty(aclAndNeuBenDsn))
                return result;

            var aclAndNeuBenDsnSplitBy = aclAndNeuBenDsn.Split('|');
            // The query always puts a '|' between the two parts, so a row with no owner but an ACL
            // gives "|U{...}X", which yields neuBen Guid.Empty; only the segment after the first
            // '|' is parsed as the ACL.
            return (neuBen: string.IsNullOrEmpty(aclAndNeuBenDsnSplitBy[0]) ? Guid.Empty : Guid.Parse(aclAndNeuBenDsnSplitBy[0]), acl: aclAndNeuBenDsnSplitBy.Length > 1 ? AccessRights.Cast(aclAndNeuBenDsnSplitBy[1]) : null);
        }

        /// <summary>
        /// Checks the write rights of the target entity for the current user
        /// </summary>
        /// <param name="entity">The entity to save.</param>
        /// <param name="throwException">If <c>true</c> an exception is thrown on failed access.</param>
        /// <returns><c>true</c> if <c>entity</c> can be written or <c>throwException</c> is <c>false</c>, <c>false</c> if <c>entity</c> cannot be written and <c>throwException</c> is <c>false</c></returns>
        /// <exception cref="Exception">Throws an Exception on failed <c>entity</c> write access when <c>throwException</c> is <c>true</c></exception>
        protected virtual bool CheckHasWriteRights(T entity, bool throwException = true)
        {
            // With ACL checking switched off, every write is allowed without querying the
            // database.
            if (IsAclOff)
            {
                return true;
            }

            var aclResult = GetAccessRights(entity.DSN);
            // A record without an owner is writable regardless of its ACL; when an owner exists,
            // the returned string held a '|', so the ACL is parsed from the second segment.
            if (aclResult.neuBen != Guid.Empty && !CheckAClWrite(aclResult.acl.ToString(), aclResult.neuBen))
            {
                if (throwException)
                {
                    throw new Exception($"Access Denied: '{entity.DSN}'");
                }

                return false;
            }

            return true;
        }

        public virtual bool Exists(Guid dsn)
        {
            // COUNT always returns one row, so the scalar is never null and an unknown key gives 0
            // and false.
            var command = new SqlCommand($"SELECT Count(DSN) from {TableName} where dsn = @dsn");
            command.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = dsn;
            return (int)DataManager.ExecuteScalar(command) > 0;
        }

        public virtual T TryMap(DataRow row)
        {
            // Starts from NewEntity so properties the row does not cover keep their normalized
            // defaults.
            return MapToDataObject(row, NewEntity());
        }

        protected virtual void InitLazyFields(T dataObject)
        {

        }

        /// <summary>
        /// Maps the columns of the row onto the properties of the data object, through their converters
        /// </summary>
        protected virtual T MapToDataObject(DataRow row, T dataObject)
        {
            foreach (var propEntry in AttributeHelper.GetPropertyAttributes<T>(VersionDao))
            {
                // Columns missing from the row's table are skipped, so partial SELECTs leave those
                // properties at their defaults.
                if (!row.Table.Columns.Contains(propEntry.Value.ColumnName))
                    continue;

                var propValue = GetValueFromRow(row, propEntry);
                // Converters that fill the entity themselves set continueLoop, and the plain
                // property assignment is then skipped.
                ApplyConverterToModel(dataObject, row, propEntry.Key, propEntry.Value, ConverterWay.DBToModel, ref propValue, out bool continueLoop);
                if (continueLoop || !propEntry.Key.CanWrite)
                    continue;

                // The bag keeps the value as loaded; RemoveEntititesWhenIsNotAllowedToCreate reads
                // the DSN back from this bag.
                if (propEntry.Value.ShouldStoreInBag && dataObject is BaseModel bagModel)
                    bagModel.PropertyBag[propEntry.Key] = propValue;

                propEntry.Key.SetValue(dataObject, propValue);
            }

            // Cleared after all setters ran, so an entity fresh from the database is not reported
            // as modified.
            if (dataObject is MainBaseModel model)
                model.ModifiedWasChanged = false;

            // Runs last so lazy initializers can depend on the mapped values.
            InitLazyFields(dataObject);
            return dataObject;
        }


        /// <summary>
        /// Empty hook; GenerateInsertUpdateStatement calls it after the write-rights check and
        /// before any property value is read.
        /// </summary>
        protected virtual void MapToDatabase(T dataObject)
        {
        }

        public virtual void Delete(T dataObject)
        {
            // A null entity is ignored silently.
            if (dataObject == null)
            {
                return;
            }

            // With the default throwException, a denied user gets an exception before anything is
            // logged or deleted.
            if (CheckHasWriteRights(dataObject))
            {
                // The DELLOG row is written before the DELETE, as two separate commands.
                var deleteStmt = new SqlCommand(insertIntoDellogCommand);
                deleteStmt.Parameters.Add("@DSN", SqlDbType.UniqueIdentifier).Value = dataObject.DSN;
                deleteStmt.Parameters.Add("@TableName", SqlDbType.VarChar).Value = TableName;
                deleteStmt.Parameters.Add("@UserDsn", SqlDbType.UniqueIdentifier).Value = OnRequestCurrentUser(this).DSN;
                DataManager.ExecuteNonQuery(deleteStmt);

                deleteStmt = new SqlCommand($"DELETE FROM {TableName} WHERE DSN = @mainDsn");
                deleteStmt.Parameters.Add("@mainDsn", SqlDbType.UniqueIdentifier).Value = dataObject.DSN;

                DataManager.ExecuteNonQuery(deleteStmt);
            }
        }

        /// <summary>
        /// Each entity is deleted on its own, with its own rights check and DELLOG row.
        /// </summary>
        public virtual void Delete(List<T> entities)
        {
            entities.ForEach(Delete);
        }


        protected virtual void InternalDelete(List<T> entities, Func<T, bool> interceptBeforeExecute = null)
        {
            // Skips unsaved entities (empty DSN) and those the interceptor returns true for. The
            // query is deferred, so Any() and AddArrayParameters each enumerate it, and the
            // interceptor runs once per enumeration.
            var dsnArray = entities.Where(entity => entity.DSN != Guid.Empty && (interceptBeforeExecute == null || !interceptBeforeExecute(entity))).Select(entity => entity.DSN);

            if (!dsnArray.Any())
                return;

            // The doubled braces leave a literal {DSN} in the SQL text, and the name DSN is then
            // passed to AddArrayParameters with the key list.
            var recordDeleteCommand = new SqlCommand($"DELETE FROM {TableName} WHERE DSN IN ({{DSN}})");
            recordDeleteCommand.AddArrayParameters("DSN", dsnArray, SqlDbType.UniqueIdentifier);

            DataManager.ExecuteNonQuery(recordDeleteCommand);
        }

        protected virtual void InternalSave(T dataObject)
        {
            InternalSave(dataObject, null);
        }

        /// <summary>
        /// The command is built before the interceptor runs, so the interceptor sees the entity
        /// after MapToDatabase and attribute preparation have changed it; returning true suppresses
        /// execution.
        /// </summary>
        protected virtual void InternalSave(T dataObject, Func<T, bool> interceptBeforeExecute = null)
        {
            var cmd = GenerateInsertUpdateStatement(dataObject);
            if (interceptBeforeExecute == null || !interceptBeforeExecute(dataObject))
            {
                DataManager.ExecuteNonQuery(cmd);
            }
        }

        protected virtual SqlCommand GenerateInsertUpdateStatement(T dataObject)
        {

            // With the default throwException, a denied write throws here rather than returning
            // null.
            if (!CheckHasWriteRights(dataObject))
            {
                return null;
            }

            MapToDatabase(dataObject);

            var attributesDictionary = AttributeHelper.GetPropertyAttributes<T>(VersionDao);
            if (attributesDictionary == null)
            {
                return null;
            }

            // Exactly one property is expected to carry PrimaryKeyAttribute; without one no
            // statement can be built, so an exception is thrown.
            var primaryKeyInfo = attributesDictionary.FirstOrDefault(s => s.Value.Attributes.Any(x => x is PrimaryKeyAttribute));
            if (primaryKeyInfo.Key == null || primaryKeyInfo.Value == null)
            {
                throw new Exception("could not resolve primary key");
            }

            var primaryKeyColumn = primaryKeyInfo.Value.ColumnName;

            var sqlParametersToInject = new List<SqlParameter>();

            // Table schema drives the statement: only properties with a matching column, compared
            // case-insensitively, become parameters.
            var columnsFromDataTable = DataManager.GetColumsnForTable(TableName);

            // Select is deferred, so the lambda runs and fills sqlParametersToInject only during
            // ToList; the AddRange below must therefore stay after it.
            var listOfSqlParams = attributesDictionary.Select(propEntry =>
            {
                try
                {

                    if (!columnsFromDataTable.Any(col => string.Equals(col.ColumnName, propEntry.Value.ColumnName, StringComparison.OrdinalIgnoreCase)))
                    {
                        Logger.Warn($"[NeedFix] property [{typeof(T)}].[{propEntry.Key.Name}] should not be on the model");
                        return null;
                    }

                    var propItem = propEntry.Key;
                    var attributesContainer = propEntry.Value;

                    var notNullAttribute = attributesContainer.Attributes.FirstOrDefault(s => s is NotNullAttribute) as NotNullAttribute;
                    var propValue = GetValueFromDataObject(dataObject, propEntry);

                    var lazyValue = propValue as IAmLazy;
                    // A lazy property never loaded is left out of both INSERT and UPDATE, so an
                    // existing row keeps its stored value.
                    if (lazyValue != null && !lazyValue.IsValueCreated)
                        return null;

                    var sqlParameterList = ApplyConverterToDB(dataObject, propItem, attributesContainer, ConverterWay.ModelToDB, ref propValue, out bool stopMapping);

                    if (sqlParameterList?.Count > 0)
                        sqlParametersToInject.AddRange(sqlParameterList);

                    // A converter that wrote its own parameters, such as the multi-column GUID
                    // converter, replaces the property's own parameter.
                    if (stopMapping)
                        return null;

                    PreapareForDB(dataObject, propItem, attributesContainer, ref propValue);

                    propValue = DataMapper.Map(propValue);

                    // A null or DBNull value becomes the NotNullAttribute default when the
                    // property has one; otherwise it goes out as is.
                    if (propValue == null || propValue == DBNull.Value)
                    {
                        if (notNullAttribute != null)
                            propValue = notNullAttribute.Value;
                    }

                    return new SqlParameter($"@{attributesContainer.ColumnName}", propValue);
                }
                catch (Exception ex)
                {
                    // Any failure for a single property aborts building the whole statement, with
                    // the cause kept as the inner exception.
                    throw new Exception("[ToDB] failed ", ex);
                }
            }).Where(s => s != null).ToList();
            listOfSqlParams.AddRange(sqlParametersToInject);

            if (dataObject is BaseModel model)
            {
                if (model.LcidColumns?.Count > 0)
                {
                    listOfSqlParams.AddRange(model.LcidColumns.Select(item => new SqlParameter($"@{item.Key}", item.Value)));
                }
            }

            
            // Table columns still without a parameter are checked by name; int, byte and double
            // ones get 0 so the INSERT fills them.
            var columnsNotMapped = columnsFromDataTable.Where(dtColumn => !listOfSqlParams.Any(sParams => string.Equals(sParams.ParameterName, $"@{dtColumn.ColumnName}", StringComparison.OrdinalIgnoreCase)));
            var columnsnNeedToMap = columnsNotMapped.Where(s => s.DataType == typeof(int) || s.DataType == typeof(byte) || s.DataType == typeof(double)).ToList();
            listOfSqlParams.AddRange(columnsnNeedToMap.Select(col => new SqlParameter($"@{col.ColumnName}", (object) 0)));

            var fieldNames = listOfSqlParams.Select(propEntry => $"{propEntry.ParameterName.Replace("@", "")}");
            var columnsNames = fieldNames.Select(propEntry => $"[{propEntry}]");

            var parameterNames = listOfSqlParams.Select(c => c.ParameterName);

            var insertStatement = $"INSERT INTO {TableName} ({String.Join(", ", columnsNames)}) " +
                                  $"VALUES ({String.Join(",", parameterNames)})";

           
            // Those zero-filled numeric columns are left out of the UPDATE. For example, an int
            // column PRIO absent from the model is written as 0 on insert and untouched on update;
            // unmapped non-numeric columns appear in neither statement.
            var columnsForUpdate = fieldNames
                .Where(plColumn => !columnsnNeedToMap.Any(col => string.Equals(col.ColumnName, plColumn, StringComparison.OrdinalIgnoreCase)))
                .Select(s => $"[{s}] = @{s}");
            var updateStatement = $"UPDATE {TableName} " +
                                  $"SET {String.Join(", ", columnsForUpdate)} " +
                                  $"WHERE {primaryKeyColumn} = @{primaryKeyColumn}";

            var ifExistsStatement = $"SELECT {primaryKeyColumn} FROM {TableName} WHERE {primaryKeyColumn} = @{primaryKeyColumn}";
            // One batch tests for the key and then runs either the UPDATE or the INSERT; both use
            // the same parameter set, and the padding only formats the SQL text.
            var cmd = new SqlCommand($"if Exists({ifExistsStatement}) \r\n\t" +
                                    $"{"                                "}BEGIN\r\n\t\t" +
                                    $"{"                                "}{updateStatement}\r\n\t" +
                                    $"{"                                "}END\r\n" +
                                    $"{"                                "}else \r\n\t" +
                                    $"{"                                "}BEGIN\r\n\t\t" +
                                    $"{"                                "}{insertStatement}\r\n\t" +
                                    $"{"                                "}END");

            cmd.Parameters.AddRange(listOfSqlParams.ToArray());

            return cmd;

        }

        /// <summary>
        /// A lazy wrapper whose value was created is unwrapped; an uncreated one is returned as the
        /// wrapper itself, which the caller then skips.
        /// </summary>
        private static object GetValueFromDataObject(T objectModel, KeyValuePair<System.Reflection.PropertyInfo, AttributeHelper.AttributeContainer> infos)
        {
            object propValue = infos.Key.GetValue(objectModel);
            if (propValue is IAmLazy lazy && lazy.IsValueCreated)
            {
                propValue = lazy.Value;
            }

            return propValue;
        }

        /// <summary>
        /// Reads the raw column value and passes it through the property's mapper before any
        /// converter is applied.
        /// </summary>
        private static object GetValueFromRow(DataRow row, KeyValuePair<System.Reflection.PropertyInfo, AttributeHelper.AttributeContainer> infos)
        {
            object objectValue = row[infos.Value.ColumnName];
            return AttributeHelper.UseMapper(infos.Key, objectValue);

        }

        private void PreapareForDB(T dataObject, System.Reflection.PropertyInfo propItem, AttributeHelper.AttributeContainer attributesContainer, ref object propValue)
        {
            // For a MainBaseModel, the BelteRelId attribute derives the value from company
            // settings and a callback that seeks the next key, and the result is also written to
            // BelteRelID.
            if (attributesContainer.BelteRelIdAttribute != null)
            {
                if (dataObject is MainBaseModel model)
                {
                    propValue = attributesContainer.BelteRelIdAttribute.Do(model, CompanySettings, () => BelteRelIdDao.SeekNextKennung<T>(this));
                    model.BelteRelID = propValue?.ToString();
                }
            }

            // Attributes are applied in order, each transforming the output of the previous one.
            foreach (var attribute in attributesContainer.Attributes)
            {
                if (attribute != null)
                {
                    //Trunkates the lenght of the proprety-value
                    if (attribute is MaxLengthAttribute attMaxLen)
                    {
                        if (propValue is string value)
                            propValue = DataMapper.Map(value, attMaxLen.Length);
                    }
                    //sets an associated current UserDsn value
                    else if (attribute is CurrentUserDsnAttribute attCurrentUser)
                    {
                        propValue = attCurrentUser.Do(propValue, OnRequestCurrentUser(this));
                    }
                    //All attributes inheriting from HelperAttribute
                    else if (attribute is HelperAttribute attHelper)
                    {
                        propValue = attHelper.Do(propValue, propItem, dataObject);
                    }
                }

                // Written back after each attribute, so the entity ends up holding exactly what is
                // sent to the database.
                propItem.SetValue(dataObject, propValue);
            }
        }

        /// <summary>
        /// Only acts on DBToModel. The address-name and multi-column GUID converters write into the
        /// entity themselves and set continueLoop; any other converter only transforms the value.
        /// </summary>
        private void ApplyConverterToModel(T dataObject, DataRow row, System.Reflection.PropertyInfo propInfo, AttributeHelper.AttributeContainer attributesContainer, ConverterWay operation, ref object propValue, out bool continueLoop)
        {
            continueLoop = false;

            if (attributesContainer.Converter != null && operation == ConverterWay.DBToModel)
            {
                var converter = attributesContainer.Converter;
                switch (converter)
                {
                    case AddressNameConverterAttribute attr:
                        // Reading uses the address DAO's title list, while writing in
                        // ApplyConverterToDB uses its salutation list.
                        attr.ToModel(propValue, dataObject as Address, OnRequestDao<IAddressDao>(this).GetTitelList());
                        continueLoop = true;
                        break;

                    case MultiColumnGuidConverterAttribute attr:
                        attr.ToModel(ref dataObject, row, propInfo);
                        continueLoop = true;
                        break;

                    default:
                        propValue = attributesContainer.Converter.ToModel(propValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Only acts on ModelToDB. The returned list is non-null only for the multi-column GUID
        /// converter, whose parameters stand in for the property's own; the address-name and
        /// default converters replace propValue instead.
        /// </summary>
        private List<SqlParameter> ApplyConverterToDB(T dataObject, System.Reflection.PropertyInfo propInfo, AttributeHelper.AttributeContainer attributesContainer, ConverterWay operation, ref object propValue, out bool continueLoop)
        {
            List<SqlParameter> tempParams = null;
            continueLoop = false;
            if (attributesContainer.Converter != null && operation == ConverterWay.ModelToDB)
            {
                var converter = attributesContainer.Converter;
                switch (converter)
                {
                    case AddressNameConverterAttribute attr:
                        propValue = attr.ToDb(dataObject as Address, OnRequestDao<IAddressDao>(this).GetSalutationList());
                        break;

                    case MultiColumnGuidConverterAttribute attr:
                        tempParams = attr.ToDb(ref dataObject, propInfo);
                        continueLoop = true;
                        break;

                    default:
                        propValue = attributesContainer.Converter.ToDB(propValue);
                        break;

                }

            }

            return tempParams;
        }

        /// <summary>
        /// MAP rows into objects, but first order a bit
        /// </summary>
        protected IEnumerable<T0> PrepareAndProcessRow<T0>(IEnumerable<DataRow> rowsAsArray, SqlCommand sqlCommand, Func<DataRow, T0> mapperFunction)
        {
            IEnumerable<T0> result = null;


            // Fewer than 5 rows are mapped sequentially, since starting parallel work would cost
            // more than it saves.
            if (rowsAsArray.Count() < 5)
            {
                result = rowsAsArray.Select(mapperFunction);
            }
            else
            {
                // With 5 or more rows, the mapper runs on up to 10 threads at once, so it is
                // called concurrently.
                ParallelQuery<DataRow> parallelRows = rowsAsArray.AsParallel();
                // Order is kept only when indexOfIgnoreCase reports ORDER BY in the command text;
                // otherwise results may come out in a different order than the rows.
                if (sqlCommand.CommandText.indexOfIgnoreCase("ORDER BY") > 0)
                {
                    parallelRows = parallelRows.AsOrdered();
                }

                result = parallelRows.WithDegreeOfParallelism(10).Select(mapperFunction);
            }

            // The result is deferred, so mapping happens when the caller enumerates it, and
            // entries the mapper returned as null are dropped.
            return result?.Where(s => s != null);
        }

        #endregion
    }
}
