/*
 * Supplies generic read and save operations for entities keyed by a Guid DSN in the table a
 * subclass names. Each query builder returns a SqlCommand that GetByCommand runs through
 * DataManager; it maps the rows with TryMap and afterwards closes any connection attached to the
 * command. The Save methods delegate to InternalSave and wrap its errors.
 */
#region Including

using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using com.belterel.models.Base;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

#endregion Including

namespace com.belterel.dal.BelteRelDAL.Daos
{
	public abstract class GenericDao<T> : BaseDao<T>, IGenericDao<T>
		where T : IPrimaryKey, new()
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public GenericDao()
		{
		}

		public void UpdateModifiedDate(T entity, DateTime dateTime)
		{
			throw new NotImplementedException("touch column does not exists");
		}

		public void UpdateModifiedDate(Guid entityDsn, DateTime dateTime)
		{
			throw new NotImplementedException("touch column does not exists");
		}

		internal virtual DbCommand GetCommandForGetById(Guid dsn)
		{
			var command = new SqlCommand($"SELECT * FROM {TableName} WHERE dsn=@DSN")
			{
				Parameters = { { "DSN", SqlDbType.UniqueIdentifier } }
			};
			command.Parameters["DSN"].Value = dsn;
			return command;
		}

		internal virtual DbCommand GetCommandForGetAll(int? maxCount = null)
		{
			// With maxCount 10 the text becomes "SELECT TOP 10 * FROM table"; with null it selects
			// every row.
			return new SqlCommand($"SELECT {(maxCount != null ? $"TOP {maxCount}" : "")} * FROM {TableName}");
		}

		internal virtual DbCommand GetCommandForGetByColumnValue(string whereColumn, object value)
		{
			// The column name is placed into the SQL text as given, while the value travels as the
			// @value parameter.
			var command = new SqlCommand($"SELECT * FROM {TableName} WHERE {whereColumn} = @value");
			command.Parameters.AddWithValue("@value", value);
			return command;
		}

		public virtual T GetById(Guid dsn)
		{
			var command = GetCommandForGetById(dsn);
			// Returns default(T) when no row matches.
			return GetByCommand(command).FirstOrDefault();
		}

		public virtual List<T> GetByColumnValue(string whereColumn, object value)
		{
			var command = GetCommandForGetByColumnValue(whereColumn, value);
			return GetByCommand(command);
		}

		public virtual List<T> GetAll(int? maxCount = null)
		{
			var command = GetCommandForGetAll(maxCount);
			return GetByCommand(command);
		}

		public virtual List<T> GetByCommand(DbCommand dbCommand)
		{
			var entities = new List<T>();
			try
			{
				var command = (SqlCommand)dbCommand;
				var rows = DataManager.FillDataTable(command).Rows.Cast<DataRow>();
				entities.AddRange(PrepareAndProcessRow(rows, command, TryMap));
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				throw new Exception("The Query is not valid: " + ex.Message, ex);
			}
			finally
			{
				// Runs on success and on failure alike; a command without a connection is skipped.
				dbCommand.Connection?.Close();
			}
			return entities;
		}

		public virtual T Save(T entity)
		{
			try
			{
				InternalSave(entity);
			}
			catch (Exception ex)
			{
				// The message carries the inner exception's text when there is one, else the
				// exception's own; the original stays attached.
				throw new Exception("ERROR WHILE SAVING: " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message), ex);
			}

			return entity;
		}

		public virtual List<T> Save(List<T> entities)
		{
			if (entities.Count == 0)
			{
				return entities;
			}

			// Entities are saved in list order and the same list instance is returned; an
			// exception stops the loop at that entity.
			entities.ForEach(s =>
					 {
						 Save(s);
					 });

			return entities;
		}
	}
}
