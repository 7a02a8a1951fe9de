/*
 * Maps contacts from the main table AD to rows of the X_MobileSync_Contacts sync table and reads
 * them back. GetEntries narrows the shared base query to rows not marked as linked contacts.
 * GetLinkedContactsToDelete runs its own query for one account's linked-contact rows whose address
 * no longer exists or that no appointment row of the same account points to through AD1 or AD2.
 * That query is built on first access, using the appointment DAO obtained through OnRequestDao,
 * and kept in a field. GetLeftEntity loads the address only when the lazy left entity is read.
 */
using com.belterel.dal.BelteRelDAL;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.elnevik.Daos.Base;
using com.belterel.models;
using com.belterel.models.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace com.belterel.mobilesync.elnevik.Daos
{
	public class AddressSyncDao : BaseSyncDao<AddressSyncModel>
	{
		/// <summary>
		/// Cache for LinkedContactsToDeleteQuery; stays empty until that property is first read.
		/// </summary>
		private string internalLinkedContactsToDeleteQuery;

		public override string MainTableName
		{
			get
			{
				return "AD";
			}
		}

		public string LinkedContactsToDeleteQuery
		{
			get
			{
				if (string.IsNullOrEmpty(this.internalLinkedContactsToDeleteQuery))
				{
					AppointmentSyncDao appointmentSyncDao = base.OnRequestDao<AppointmentSyncDao>(this);
					// The doubled braces come out of this Format call as a single {0}, which
					// GetLinkedContactsToDelete fills in a second pass. The first join keeps only
					// appointment rows of the same account whose AD1 or AD2 equals the contact's
					// LeftItemID.
					this.internalLinkedContactsToDeleteQuery = string.Format("\r\n                SELECT {0}.*, AD.DSN AS mainTableDSN, {1}.DSN AS mkmLinkDSN \r\n                FROM {2} \r\n                LEFT JOIN {3} ON ({4}.AD1 = {5}.LeftItemID OR  {6}.AD2 = {7}.LeftItemID) AND {8}.RightUserId = @baikalAccount \r\n                LEFT JOIN AD ON AD.DSN = {9}.LeftItemId \r\n                WHERE ({10}.IsLinkedContact = 1 AND {11}.RightUserId = @baikalAccount AND ( AD.DSN is NULL OR {12}.LeftItemId is NULL)) {{0}}", new object[] { this.TableName, appointmentSyncDao.TableName, this.TableName, appointmentSyncDao.TableName, appointmentSyncDao.TableName, this.TableName, appointmentSyncDao.TableName, this.TableName, appointmentSyncDao.TableName, this.TableName, this.TableName, this.TableName, appointmentSyncDao.TableName });
				}
				return this.internalLinkedContactsToDeleteQuery;
			}
		}

		public override string TableName
		{
			get
			{
				return "X_MobileSync_Contacts";
			}
		}

		public AddressSyncDao()
		{
		}

		public override List<AddressSyncModel> GetEntries(List<AddressSyncModel> leftItemList, List<AddressSyncModel> rightItemList, SyncUser syncUser, string mkmList, string aclPart, string extended = "")
		{
			// Replaces whatever extended value was passed with the not-linked filter, so linked
			// contacts are left out of the base query's missing-item branch.
			string notLinkedFilter = string.Format("AND {0}.IsLinkedContact = 0", this.TableName);
			return base.GetEntries(leftItemList, rightItemList, syncUser, mkmList, aclPart, notLinkedFilter);
		}

		public List<AddressSyncModel> GetLinkedContactsToDelete(SyncUser user)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}
			// The second Format pass sets the remaining {0} to an empty string, so no extra filter
			// is added.
			SqlCommand sqlCommand = new SqlCommand(string.Format(this.LinkedContactsToDeleteQuery, ""));
			sqlCommand.Parameters.Add("@baikalAccount", SqlDbType.VarChar).Value = user.BaikalAccount;
			return this.GetByCommand(sqlCommand);
		}

		protected override MainBaseModel GetLeftEntity(Guid leftId)
		{
			// An empty id returns null without a lookup, which makes the base Save throw for that
			// item.
			if (leftId == Guid.Empty)
			{
				return null;
			}
			// The address is loaded through the DAO that OnRequestDao returns for IAddressDao.
			return base.OnRequestDao<IAddressDao>(this).GetById(leftId);
		}
	}
}
