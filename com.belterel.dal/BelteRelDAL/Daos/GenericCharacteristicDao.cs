/*
 * Manages link rows between an owning entity and its characteristics, in a table named by the
 * subclass, where LINK_DSN holds the entity and MKM_DSN the characteristic. Reads go through
 * GetByCommand, which fills a DataTable through DataManager and maps each row with TryMap. Writes
 * either edit that DataTable and hand it back to DataManager.UpdateRow, or run direct DELETE
 * statements. SyncCharacteristics replaces the whole set for one entity, while AddCharacteristic,
 * HasCharacteristic and RemoveCharacteristic act on a single entity and characteristic pair.
 */
#region Including

using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.utils;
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
	internal abstract class GenericCharacteristicDao<T> : BaseDao<T>, IGenericCharacteristicDao<T>
		where T : IEntityCharacteristic, new()
	{
		private ICharacteristicDao CharacteristicsDao => OnRequestDao<ICharacteristicDao>(this);

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected GenericCharacteristicDao()
		{
		}

		public override void Delete(List<T> entities)
		{
			// Link rows are not deleted as entities; both Delete overloads throw and point callers
			// to SyncCharacteristics, with the Remove methods as the other way out.
			throw new NotImplementedException("Use 'SyncCharacteristics' Method");
		}

		public override void Delete(T dataObject)
		{
			throw new NotImplementedException("Use 'SyncCharacteristics' Method");
		}

		internal virtual DbCommand GetCommandForGetById(Guid dsn)
		{
			var command = new SqlCommand($"SELECT * FROM {TableName} WHERE DSN = @DSN ")
			{
				Parameters = { { "DSN", SqlDbType.UniqueIdentifier } }
			};
			command.Parameters["DSN"].Value = dsn;
			return command;
		}

		internal virtual DbCommand GetCommandForGetByEntityId(Guid entityDsn)
		{
			// Joins to MKM and returns the characteristic rows themselves rather than the link
			// rows, so the mapped T values describe the linked characteristics.
			var command = new SqlCommand($"SELECT MKM.* FROM {TableName} INNER JOIN MKM ON MKM.DSN = {TableName}.MKM_DSN WHERE {TableName}.LINK_DSN = @DSN ")
			{
				Parameters = { { "DSN", SqlDbType.UniqueIdentifier } }
			};
			command.Parameters["DSN"].Value = entityDsn;
			return command;
		}

		internal virtual DbCommand GetCommandForGetByEntityIdAndCharacteristicId(Guid entityDsn, Guid characteristicDsn)
		{
			var command = new SqlCommand($"SELECT * FROM {TableName} WHERE LINK_DSN = @DSN AND MKM_DSN = @MKMDSN")
			{
				Parameters = { { "DSN", SqlDbType.UniqueIdentifier } }
			};
			command.Parameters["DSN"].Value = entityDsn;
			command.Parameters.Add("MKMDSN", SqlDbType.UniqueIdentifier);
			command.Parameters["MKMDSN"].Value = characteristicDsn;
			return command;
		}

		public void SyncCharacteristics(Guid entityId, List<Characteristic> characteristics)
		{
			// A null list leaves the stored links untouched, while an empty list removes every
			// link of the entity.
			if (characteristics == null) return;
			if (characteristics.Count == 0)
			{
				RemoveAllCharacteristics(entityId);
				return;
			}
			// Null entries are dropped before taking DSNs; a list holding only nulls becomes an
			// empty Guid list, which the other overload treats as remove all.
			SyncCharacteristics(entityId, characteristics.Where(s => s != null).Select(s => s.DSN).ToList());
		}

		public void SyncCharacteristics(Guid entityId, List<Guid> characteristicsIds)
		{
			if (characteristicsIds == null) return;

			if (characteristicsIds.Count == 0)
			{
				RemoveAllCharacteristics(entityId);
				return;
			}

			var command = new SqlCommand($"SELECT * FROM {TableName} WHERE LINK_DSN = @DSN");
			command.Parameters.AddWithValue("@dsn", entityId);
			// Loads every current link row of the entity so the diff below runs in memory.
			var table = DataManager.FillDataTable(command);

			// Rows whose characteristic is no longer requested are marked deleted. Example: with
			// {A, B} stored and {B, C} requested, the A row is marked here, C gets a new row below
			// and B is left alone.
			foreach (DataRow row in table.AsEnumerable().Where(row => !characteristicsIds.Contains(DataMapper.MapToGuid(row["MKM_DSN"]))))
				row.Delete();

			foreach (Guid characteristicsId in characteristicsIds)
			{
				// Only ids without a current row get a new link row, each with a fresh DSN.
				if (table.Select($"MKM_DSN = '{characteristicsId}'").Length == 0)
				{
					var row = DataManager.NewRowAndInit(table);
					row["DSN"] = DataMapper.Map(Guid.NewGuid());
					row["MKM_DSN"] = DataMapper.Map(characteristicsId);
					row["LINK_DSN"] = DataMapper.Map(entityId);
				}
			}
			// Writes the marked deletions and the new rows back in one call, passing the select
			// command along with the table.
			DataManager.UpdateRow(table, command);
		}

		public void AddCharacteristic(Guid entityId, Guid characteristicId)
		{
			// Checks first so the same pair is not linked twice.
			if (!HasCharacteristic(entityId, characteristicId))
			{
				var table = DataManager.GetEmptyTable(TableName);
				var row = DataManager.NewRowAndInit(table);
				var guid = Guid.NewGuid();
				row["DSN"] = DataMapper.Map(guid);
				row["MKM_DSN"] = DataMapper.Map(characteristicId);
				row["LINK_DSN"] = DataMapper.Map(entityId);

				// The new row's DSN is wrapped in a select-by-id command and handed to UpdateRow
				// together with the one-row table.
				var command = (SqlCommand)GetCommandForGetById(guid);
				DataManager.UpdateRow(table, command);
			}
		}

		public bool HasCharacteristic(Guid entityId, Guid characteristicId)
		{
			var command = GetCommandForGetByEntityIdAndCharacteristicId(entityId, characteristicId);
			// True when at least one link row matches the pair.
			return GetByCommand(entityId, command).Count > 0;
		}

		public virtual List<T> GetByEntityId(Guid entityId)
		{
			var command = GetCommandForGetByEntityId(entityId);
			return GetByCommand(entityId, command).Where(c => c != null).ToList();
		}

		internal virtual List<T> GetByCommand(Guid entityId, DbCommand dbCommand)
		{
			var entities = new List<T>();
			try
			{
				var command = (SqlCommand)dbCommand;
				var rows = DataManager.FillDataTable(command).Rows.Cast<DataRow>();
				entities.AddRange(PrepareAndProcessRow(rows, command, (row) => TryMap(row)));
			}
			catch (Exception ex)
			{
				// Any failure is logged, then rethrown with a "The Query is not valid" prefix and
				// the original kept as inner exception.
				Logger.Error(ex);
				throw new Exception("The Query is not valid: " + ex.Message, ex);
			}
			return entities;
		}

		public virtual void RemoveCharacteristic(Guid entityId, Guid characteristicId)
		{
			// Removes every link row for the pair in one statement; nothing happens if none
			// exists.
			var command = new SqlCommand($"DELETE FROM {TableName} WHERE LINK_DSN = @LINKDSN AND MKM_DSN = @MKMDSN ");
			command.Parameters.Add("LINKDSN", SqlDbType.UniqueIdentifier);
			command.Parameters["LINKDSN"].Value = entityId;
			command.Parameters.Add("MKMDSN", SqlDbType.UniqueIdentifier);
			command.Parameters["MKMDSN"].Value = characteristicId;
			DataManager.ExecuteNonQuery(command);
		}

		public virtual void RemoveAllCharacteristics(Guid entityId)
		{
			var command = new SqlCommand($"DELETE FROM {TableName} WHERE LINK_DSN = @LINKDSN");
			command.Parameters.Add("LINKDSN", SqlDbType.UniqueIdentifier);
			command.Parameters["LINKDSN"].Value = entityId;
			DataManager.ExecuteNonQuery(command);
		}

		internal void MapToDatabase()
		{
		}
	}
}
