/*
 * Shared data access for sync tables that pair an item of a main table, the left side keyed by
 * DSN, with an item of a right-side account. Subclasses supply the sync table, the main table and
 * how to load a left entity; the characteristic link table is the main table name with MKM
 * appended. Reads go through GetByCommand, which marks each row as found and attaches a lazy left
 * entity, and MapToDataObject expects every query to return mainTableDSN and mkmLinkDSN columns.
 * Saving works only through the overloads taking a SyncUser, which fill in ids from the left
 * entity and the account before InternalSave.
 */
using com.belterel.dal.BelteRelDAL.Daos;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.artifacts.Models.Base;
using com.belterel.models;
using com.belterel.models.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.mobilesync.elnevik.Daos.Base
{
	public abstract class BaseSyncDao<ModelType> : GenericDao<ModelType>
	where ModelType : BaseSyncModel, new()
	{
		public abstract string MainTableName
		{
			get;
		}

		public string MKMTable
		{
			get
			{
				// For example, AKT gives AKTMKM.
				return string.Format("{0}MKM", this.MainTableName);
			}
		}

		protected BaseSyncDao()
		{
		}

		public override List<ModelType> GetByCommand(DbCommand dbCommand)
		{
			List<ModelType> modelTypes = base.GetByCommand(dbCommand);
			modelTypes.ForEach((s) => {
				s.FoundInX = true;
				// The lambda captures s, so each lazy property loads the entity for its own row's
				// LeftItemId, and only when Value is first read.
				s.LeftEntity = new LazyProperty<MainBaseModel>(() => this.GetLeftEntity(s.LeftItemId));
			});
			return modelTypes;
		}

		public void DeleteAllEntriesForRightUserId(string rightUserId)
		{
			try
			{
				// Removes every sync row of one account; any failure is rethrown wrapped, with the
				// original as inner exception.
				SqlCommand sqlCommand = new SqlCommand(string.Format("DELETE FROM {0} where RightUserID = @RightUserId", this.TableName));
				sqlCommand.Parameters.Add("@RightUserId", SqlDbType.VarChar).Value = rightUserId;
				base.DataManager.ExecuteNonQuery(sqlCommand);
			}
			catch (Exception exception)
			{
				throw new Exception("Fehler beim Löschen des Datensatzes", exception);
			}
		}

		public void DeleteByRightUserIdAndLeftItemId(string rightUserId, Guid entityDsn)
		{
			try
			{
				// Removes only the pairing of one account with one left item.
				SqlCommand sqlCommand = new SqlCommand(string.Format("DELETE FROM {0} where RightUserID = @RightUserId AND LeftItemID = @LeftItemId", this.TableName));
				sqlCommand.Parameters.Add("@RightUserId", SqlDbType.VarChar).Value = rightUserId;
				sqlCommand.Parameters.Add("@LeftItemID", SqlDbType.UniqueIdentifier).Value = entityDsn;
				base.DataManager.ExecuteNonQuery(sqlCommand);
			}
			catch (Exception exception)
			{
				throw new Exception("X002: Fehler beim Löschen des Datensatzes", exception);
			}
		}

		public virtual List<ModelType> GetEntries(List<ModelType> leftItemList, List<ModelType> rightItemList, SyncUser syncUser, string mkmList, string aclPart, string extended = "")
		{
			try
			{
				// Left ids become quoted GUID strings; right ids are quoted with inner single
				// quotes doubled, so O'Neil becomes 'O''Neil', and a null right id becomes ''.
				string leftIds = string.Join(",", leftItemList.Select((ModelType s) => string.Format("'{0}'", s.LeftItemId.ToString())));
				string rightIds = string.Join(",", rightItemList.Select((ModelType s) => string.Format("'{0}'", (s.RightItemId ?? "").Replace("'", "''"))));
				// Each filter ends in OR so it chains into the missing-item condition; an empty
				// list drops its filter, so with both lists empty only rows whose main item or
				// characteristic link is missing are returned, narrowed by extended.
				string leftIdFilter = (leftItemList.Count <= 0 ? "" : string.Format("{0}.DSN IN({1}) OR ", this.MainTableName, leftIds));
				string rightIdFilter = (rightItemList.Count <= 0 ? "" : string.Format("{0}.RightItemId IN({1}) OR ", this.TableName, rightIds));
				// The activity types table is joined only for AKT, through AKT.ART_DSN.
				string activityTypeJoin = (string.Equals(this.MainTableName, "AKT", StringComparison.OrdinalIgnoreCase) ? " LEFT JOIN AKTIVITÄTENARTEN on AKT.ART_DSN = AKTIVITÄTENARTEN.DSN  " : "");
				// aclPart becomes part of the main-table join condition, so a main item it
				// excludes shows up as DSN IS NULL. mkmList goes inside IN(...) and must be a
				// comma-separated list of quoted values, as GetSyncMkmDsnList builds. extended is
				// appended inside the missing-item parentheses, so it narrows only that branch.
				SqlCommand sqlCommand = new SqlCommand(string.Format("SELECT DISTINCT {0}.*, {1}.DSN AS mainTableDSN, {2}.LINK_DSN AS mkmLinkDSN FROM {3} \n                                LEFT JOIN {4} ON {5}.DSN = {6}.LeftItemID AND {7}\n                                {8}\n                                LEFT JOIN {9} on {10}.LINK_DSN = {11}.DSN AND {12}.MKM_DSN IN ({13})\n                                WHERE ({14}.RightUserID = @userId\n                                AND ({15} {16} ( ({17}.DSN IS NULL OR {18}.LINK_DSN IS NULL) {19}) ))", new object[] { this.TableName, this.MainTableName, this.MKMTable, this.TableName, this.MainTableName, this.MainTableName, this.TableName, aclPart, activityTypeJoin, this.MKMTable, this.MKMTable, this.MainTableName, this.MKMTable, mkmList, this.TableName, leftIdFilter, rightIdFilter, this.MainTableName, this.MKMTable, extended }));
				sqlCommand.Parameters.Add("@userId", SqlDbType.VarChar).Value = syncUser.BaikalAccount;
				return this.GetByCommand(sqlCommand);
			}
			catch (Exception exception)
			{
				throw new Exception("Fehler beim laden der Datensätze", exception);
			}
		}

		protected abstract MainBaseModel GetLeftEntity(Guid leftId);

		[Obsolete("DONT USE", true)]
		public override ModelType Save(ModelType entity)
		{
			throw new Exception("böse! siehe -> Save(ModelType, SyncUser)");
		}

		[Obsolete("DONT USE", true)]
		public override List<ModelType> Save(List<ModelType> entities)
		{
			throw new Exception("böse! siehe -> Save(ModelType, SyncUser)");
		}

		public ModelType GetByRightItemId(string rightItemId)
		{
			// Selects NULL for the two extra columns so MapToDataObject finds them; returns the
			// first match, or null when none.
			SqlCommand sqlCommand = new SqlCommand(string.Format("SELECT *, NULL AS mainTableDSN, NULL AS mkmLinkDSN FROM {0} WHERE RightItemID = @RightItemId", this.TableName));
			sqlCommand.Parameters.Add("@RightItemId", SqlDbType.VarChar).Value = rightItemId;
			return this.GetByCommand(sqlCommand).FirstOrDefault<ModelType>();
		}

		protected override ModelType MapToDataObject(DataRow row, ModelType dataObject)
		{
			dataObject.MainTableDSN = DataMapper.MapToGuid(row["mainTableDSN"]);
			dataObject.MkmLinkDSN = DataMapper.MapToGuid(row["mkmLinkDSN"]);
			return base.MapToDataObject(row, dataObject);
		}

		public virtual ModelType Save(ModelType entity, SyncUser user)
		{
			if (entity == null)
			{
				// Null is returned unchanged.
				return entity;
			}
			return this.Save(new List<ModelType>()
			{
				entity
			}, user).FirstOrDefault<ModelType>();
		}

		public virtual List<ModelType> Save(List<ModelType> entities, SyncUser user)
		{
			// Items are saved one at a time, so when a left entity fails to load, the items before
			// it are already saved before the exception is thrown.
			entities.ForEach((ModelType x) => {
				if (x.LeftEntity.Value == null)
				{
					throw new Exception("du nase - entität existiert garnicht!");
				}
				x.LeftItemId = x.LeftEntity.Value.DSN;
				// An empty LeftUserId is set to the DSN of the current user supplied through
				// OnRequestCurrentUser.
				x.LeftUserId = (x.LeftUserId == Guid.Empty ? base.OnRequestCurrentUser(this).DSN : x.LeftUserId);
				x.RightUserId = user.BaikalAccount;
				this.InternalSave(x);
			});
			return entities;
		}
	}
}
