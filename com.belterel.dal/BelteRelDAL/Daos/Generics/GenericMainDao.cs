/*
 * Runs the generic read and save logic for entities keyed by a DSN, using SQL built against the
 * subclass's TableName and executed through DataManager. Reads go through the overridable
 * GetCommandFor... builders into GetByCommand, which fills a DataTable and passes its rows to
 * PrepareAndProcessRow with MapWhenHasRights as the per-row mapper. Saves first ask the current
 * user's extended permissions about the model type, then hand over to InternalSave. New entities
 * start with the current user's default ACL when one is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using com.belterel.models.Base;
using NLog;

namespace com.belterel.dal.BelteRelDAL.Daos.Generics
{
    abstract class GenericMainDao<T> : BaseDao<T>, IGenericDao<T> where T : MainBaseModel, new()
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected GenericMainDao()
        {
        }

        /// <summary>
        /// Builds the base entity, then overwrites AccessRights with the current user's DefaultACL
        /// only when that value is non-empty; a null user or an empty default leaves the base value
        /// in place.
        /// </summary>
        public override T NewEntity()
        {
            T entity = base.NewEntity();

            var user = OnRequestCurrentUser(this);

            if (!String.IsNullOrEmpty(user?.DefaultACL))
            {
                entity.AccessRights = user.DefaultACL;
            }

            return entity;
        }
        
        public void UpdateModifiedDate(T entity, DateTime dateTime)
        {
            UpdateModifiedDate(entity.DSN, dateTime);
        }
        
        /// <summary>
        /// Sets TOUCH for the single row whose dsn matches, with the time passed through Map()
        /// before binding; an unknown DSN updates no row and raises no error.
        /// </summary>
        public void UpdateModifiedDate(System.Guid entityDsn, DateTime dateTime)
        {
            var command = new SqlCommand($"UPDATE {TableName} SET TOUCH = @newDate WHERE dsn = @dsn");
            command.Parameters.Add("@newDate", SqlDbType.DateTime).Value = dateTime.Map();
            command.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = entityDsn;
            DataManager.ExecuteNonQuery(command);
        }

        internal virtual DbCommand GetCommandForGetById(Guid dsn)
        {
            var command = new SqlCommand($"SELECT * FROM {TableName} WHERE dsn=@DSN");
            command.Parameters.Add("DSN", SqlDbType.UniqueIdentifier);
            command.Parameters["DSN"].Value = dsn;

            return command;
        }

        /// <summary>
        /// With maxCount null the text is "SELECT  * FROM table"; with 5 it becomes "SELECT TOP 5 *
        /// FROM table".
        /// </summary>
        internal virtual DbCommand GetCommandForGetAll(int? maxCount = null)
        {
            var command = new SqlCommand($"SELECT {(maxCount.HasValue ? $"TOP {maxCount}" : "")} * FROM {TableName}");

            return command;
        }
        
        /// <summary>
        /// The column name becomes part of the SQL text, while only the value is bound as a
        /// parameter, so whereColumn must name an existing column of TableName.
        /// </summary>
        internal virtual DbCommand GetCommandForGetByColumnValue(string whereColumn, object value)
        {
            var command = new SqlCommand($"SELECT * FROM {TableName} WHERE {whereColumn} = @value");
            command.Parameters.AddWithValue("@value", value);

            return command; 
        }
        
        /// <summary>
        /// Returns null when no row has the given DSN.
        /// </summary>
        public virtual T GetById(Guid dsn)
        {
            DbCommand command = GetCommandForGetById(dsn);
            return this.GetByCommand(command).FirstOrDefault();
        }

        public virtual List<T> GetByColumnValue(string whereColumn, object value)
        {
            DbCommand command = GetCommandForGetByColumnValue(whereColumn,value);
            return this.GetByCommand(command);
        }

        public virtual List<T> GetAll(int? maxCount = null)
        {
            DbCommand command = GetCommandForGetAll(maxCount);
            return this.GetByCommand(command);
        }

        /// <summary>
        /// The command is cast to SqlCommand before FillDataTable, so callers must pass a
        /// SqlCommand. Any failure is logged and rethrown as a plain Exception with the message
        /// prefixed "The Query is not valid:" and the original kept as the inner exception.
        /// </summary>
        public virtual List<T> GetByCommand(DbCommand dbCommand)
        {
            var entities = new List<T>();

            try
            {
                var command = dbCommand as SqlCommand;
                
                var table = DataManager.FillDataTable(command);

                var preparedRows = PrepareAndProcessRow(table.Rows.Cast<DataRow>(), command, MapWhenHasRights);

                entities.AddRange(preparedRows);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                throw new Exception("The Query is not valid: " + ex.Message, ex);
            }

            return entities;
        }
        
        /// <summary>
        /// Because of short-circuit evaluation, the ACL and NEU_BEN_DSN columns are read only while
        /// IsAclOff is false, so queries need those columns only when the check is active. Rows
        /// that fail the check yield null instead of an entity.
        /// </summary>
        private T MapWhenHasRights(DataRow row)
        {
            if (IsAclOff || CheckAClRead(row["ACL"].MapToString(), row["NEU_BEN_DSN"].MapToGuid()))
            {
                // Mapping into NewEntity means the current user's default ACL is applied before
                // the row values are written.
                return this.MapToDataObject(row, NewEntity());
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// When the user's permission for T is false, nothing is written and null is returned. Any
        /// exception is wrapped, and the message is taken from the inner exception when there is
        /// one.
        /// </summary>
        public virtual T Save(T entity)
        {
            try
            {
                if (!OnRequestCurrentUser(this).ExtendedUserPermissions.GetForModel<T>())
                {
                    return default(T);
                }

                InternalSave(entity);
            }
            catch (Exception ex)
            {
                throw new Exception("ERROR WHILE SAVING: " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message), ex);
            }

            return entity;
        }

        /// <summary>
        /// An empty list comes back as the same instance. Otherwise a new list is returned without
        /// the entities that were refused, so its length and positions may differ from the input.
        /// An exception stops the loop after the earlier entities have already been saved.
        /// </summary>
        public virtual List<T> Save(List<T> entities)
        {
            if (entities.Count == 0)
                return entities;

            return entities.Select(s => Save(s)).Where(s => s != null).ToList();
        }
    }
}
