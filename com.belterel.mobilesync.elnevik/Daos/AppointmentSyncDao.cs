/*
 * Maps activities from the main table AKT to rows of X_MobileSync_Appointments. Before delegating
 * to the base save, Save copies each activity's two address references into AD1_DSN and AD2_DSN,
 * the columns the contact DAO's linked-contact query joins on.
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

namespace com.belterel.mobilesync.elnevik.Daos
{
	public class AppointmentSyncDao : BaseSyncDao<AppointmentSyncModel>
	{
		public override string MainTableName
		{
			get
			{
				return "AKT";
			}
		}

		public override string TableName
		{
			get
			{
				return "X_MobileSync_Appointments";
			}
		}

		public AppointmentSyncDao()
		{
		}

		protected override MainBaseModel GetLeftEntity(Guid leftId)
		{
			if (leftId == Guid.Empty)
			{
				return null;
			}
			return base.OnRequestDao<IActivityDao>(this).GetById(leftId);
		}

		public override List<AppointmentSyncModel> Save(List<AppointmentSyncModel> entities, SyncUser user)
		{
			// Null or empty input is returned unchanged, without calling the base save.
			if (entities == null || entities.Count == 0)
			{
				return entities;
			}
			entities.ForEach((AppointmentSyncModel item) => {
				// Reading Value triggers the lazy load; items whose left entity is not an Activity
				// keep their current address values but still reach the base save.
				Activity activity = item.LeftEntity.Value as Activity;
				if (activity == null)
				{
					return;
				}
				item.AD1_DSN = activity.Address1DSN;
				item.AD2_DSN = activity.Address2DSN;
			});
			return base.Save(entities, user);
		}
	}
}
