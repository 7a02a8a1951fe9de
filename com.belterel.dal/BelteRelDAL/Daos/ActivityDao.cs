/*
 * Reads and writes activities in the AKT table and keeps their details, characteristics and
 * attachments in step with each record. New activities take defaults from their activity type, or
 * from the type first by Name when the given one is not found. Two helpers build and save outgoing
 * e-mail activities for the current user. Save writes the main row first and then synchronizes
 * only the child collections whose lazy values were created, and Delete removes the row and then
 * its children. InitLazyFields sets up the child collections to load on first use through DAOs
 * obtained from OnRequestDao.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;
using com.belterel.models.Enums;
using SubModels = com.belterel.models.SubModels;

namespace com.belterel.dal.BelteRelDAL.Daos {
    internal class ActivityDao : GenericMainDao<Activity>, IActivityDao {
        /// <summary>
        /// Each of these DAO properties calls OnRequestDao on every access; no instance is kept in
        /// this class.
        /// </summary>
        private IActivityDetDao ActivityDetailsDao {
            get { return OnRequestDao<IActivityDetDao>(this); }
        }

        private IActivityCharacteristicDao CharacteristicsDao {
            get { return OnRequestDao<IActivityCharacteristicDao>(this); }
        }

        private IBlobDao BlobDao {
            get { return OnRequestDao<IBlobDao>(this); }
        }

        private IActivityTypeDao ActivityTypeDao {
            get { return OnRequestDao<IActivityTypeDao>(this); }
        }

        /// <summary>
        /// Holds the count query for Exists, built once in the constructor from TableName, so it
        /// reads from AKT.
        /// </summary>
        private readonly string _existsQuery = string.Empty;


        internal ActivityDao() {
            _existsQuery = string.Format("SELECT Count(DSN) from {0} where dsn = @aktDsn", TableName);
        }

        /// <summary>
        /// Builds a new activity with defaults from the activity type aktTypeDsn. Example: with
        /// Vorlage 2, Minutes 90 and now at 23:00 on day D, a timed type gives a reminder at 00:30
        /// on D+3, while a WithoutTime type takes the date part of that instant, midnight starting
        /// D+3.
        /// </summary>
        public Activity NewEntity(Guid aktTypeDsn)
        {
            Activity baseEntity = base.NewEntity();
            baseEntity.ActivityTypeDSN = aktTypeDsn;
            try
            {
                ActivityType activityType = ActivityTypeDao.GetById(aktTypeDsn);
                if (activityType == null)
                {
                    // When no type matches the id, falls back to the type first by Name; if there
                    // is no type at all, activityType stays null and only the generic defaults
                    // below apply.
                    activityType = ActivityTypeDao.GetAll().OrderBy(a => a.Name).FirstOrDefault();
                }
                baseEntity.Priority = 1;
                // Errors while copying type defaults are swallowed here, so the date and Done
                // handling below still runs on a partly filled entity.
                try
                {
                    if (activityType != null)
                    {
                        baseEntity.ActivityTypeDSN = activityType.DSN;
                        baseEntity.Priority = activityType.Priority;
                        baseEntity.Price = activityType.Cost;
                        baseEntity.Kilometers = activityType.Km;
                        if (activityType.WithoutAddressLinks)
                        {
                            baseEntity.Address1DSN = Guid.Empty;
                            baseEntity.Address2DSN = Guid.Empty;
                        }
                        // Type defaults for Done and Reminder apply only while the entity is not
                        // already done; a WithoutTime type overwrites Reminder, a timed type fills
                        // it only when it is still unset.
                        if (!baseEntity.Done)
                        {
                            baseEntity.Done = activityType.Done;
                            if (!baseEntity.Done)
                            {
                                if (activityType.WithoutTime)
                                {
                                    baseEntity.Reminder = DateTime.Now.AddDays(activityType.Vorlage).AddMinutes(activityType.Minutes).Date;
                                }
                                else if (baseEntity.Reminder == DateTime.MinValue)
                                {
                                    baseEntity.Reminder = DateTime.Now.AddDays(activityType.Vorlage).AddMinutes(activityType.Minutes);
                                }
                            }
                        }
                        // Keeps an existing PropertyAssistDSN and takes the type's value only when
                        // none is set.
                        if (baseEntity.PropertyAssistDSN == Guid.Empty)
                        {
                            baseEntity.PropertyAssistDSN = activityType.PropertyAssistDsn;
                        }
                    }
                }
                catch
                {
                }
                if (baseEntity.ActivityDateFrom == DateTime.MinValue)
                {
                    baseEntity.ActivityDateFrom = DateTime.Now;
                }
                if (baseEntity.ActivityDateTo == DateTime.MinValue)
                {
                    baseEntity.ActivityDateTo = DateTime.Now;
                }
                if (baseEntity.Done)
                {
                    baseEntity.Reminder = DateTime.MinValue;
                }
            }
            catch (Exception exception)
            {
                // Any failure outside the inner try is rethrown with the prefix ERROR A 0100 and
                // the original message text only.
                throw new Exception("ERROR A 0100: " + exception.Message);
            }
            return baseEntity;
        }
        public override string TableName {
            get { return "AKT"; }
        }

        protected override void MapToDatabase(Activity dataObject) {
            // Rejects an activity whose ParentDSN equals its own DSN before anything is mapped.
            if (dataObject.ParentDSN == dataObject.DSN) {
                throw new Exception("The activity cannot be a parent of itself");
            }

            // An unset end date is copied from the start date, so an activity without an end
            // stores equal from and to values.
            if (dataObject.ActivityDateTo == DateTime.MinValue) {
                dataObject.ActivityDateTo = dataObject.ActivityDateFrom;
            }

            base.MapToDatabase(dataObject);

            // A reminder cant be set if the activity is done
            dataObject.Reminder = dataObject.Done ? DateTime.MinValue : dataObject.Reminder;
        }

        /// <summary>
        /// Saves the main row through the base class first, so the children are synchronized
        /// against the saved DSN; a null result skips all child synchronization.
        /// </summary>
        public override Activity Save(Activity activity) {
            activity = base.Save(activity);

            if (activity == null) {
                return activity;
            }

            // Only collections whose lazy value was created are synchronized, so children not
            // loaded on this object are left as they are in the database.
            if (activity.Attachments.IsValueCreated) {
                BlobDao.SynchronizeBlobs("AKT", activity.DSN, activity.Attachments.Value);
            }

            if (activity.Characteristics.IsValueCreated) {
                CharacteristicsDao.SyncCharacteristics(activity.DSN, activity.Characteristics.Value);
            }

            if (activity.Details.IsValueCreated) {
                // The activity's DSN is passed to the detail collection before synchronizing, and
                // the collection returned by the synchronization replaces the in-memory one.
                activity.Details.Value.SetMainTableDsn(activity.DSN);
                activity.Details.Value = ActivityDetailsDao.SynchronizeAllDets(activity.Details.Value, true);
            }

            return activity;
        }

        /// <summary>
        /// Deletes the activity row first, then its details, its characteristic rows and the blobs
        /// linked under AKT with its DSN.
        /// </summary>
        public override void Delete(Activity dataObject) {
            base.Delete(dataObject);
            ActivityDetailsDao.Delete(dataObject.Details.Value);
            CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);
            BlobDao.DeleteByLinkTableAndLinkDsn("AKT", dataObject.DSN);
        }

        public bool Exists(Guid aktDsn) {
            SqlCommand cmd = new SqlCommand(_existsQuery);
            cmd.Parameters.Add("@aktDsn", SqlDbType.UniqueIdentifier).Value = aktDsn;
            return (int)DataManager.ExecuteScalar(cmd) > 0;
        }

        /// <summary>
        /// Creates and saves an e-mail activity for a known address record: the recipient's email
        /// and name fill MailTo and its DSN goes into Address1DSN. It starts from base.NewEntity,
        /// so the type-based defaults of NewEntity(Guid) are not applied; only the current user's
        /// default send-mail type DSN is set.
        /// </summary>
        public Activity CreateEmail(Address recipient, string acl = null, List<Blob> attachments = null,
            Guid? parentDsn = null, DeliveryState deliveryState = DeliveryState.SendStart) {

            var activity = base.NewEntity();
            if (!string.IsNullOrEmpty(acl)) {
                activity.AccessRights = acl;
            }

            activity.ActivityTypeDSN = OnRequestCurrentUser(this).DefaultSendMailActivityTypeDsn;
            activity.MailFromUserDsn = OnRequestCurrentUser(this).DSN;
            activity.Address1DSN = recipient.DSN;
            activity.ParentDSN = parentDsn ?? Guid.Empty;
            activity.MailTo = new List<SubModels.MailField> {
                new SubModels.MailField(recipient.Email, recipient.Name)
            };
            activity.DeliveryState = deliveryState;

            // Attachments are added through the lazy collection so that Save can synchronize them
            // as blobs under AKT.
            if (attachments != null && attachments.Count > 0) {
                activity.Attachments.Value.AddRange(attachments);
            }

            return Save(activity);
        }

        /// <summary>
        /// Variant for a bare address string: the activity goes through NewEntity(Guid) with the
        /// current user's default send-mail type, so type defaults such as priority and reminder
        /// apply, and no Address1DSN is set.
        /// </summary>
        public Activity CreateEmail(string mailTo, string acl = null, List<Blob> attachments = null,
            Guid? parentDsn = null, DeliveryState deliveryState = DeliveryState.SendStart) {

            var activity = NewEntity(OnRequestCurrentUser(this).DefaultSendMailActivityTypeDsn);
            if (!string.IsNullOrEmpty(acl)) {
                activity.AccessRights = acl;
            }

            activity.ParentDSN = parentDsn ?? Guid.Empty;
            activity.MailFromUserDsn = OnRequestCurrentUser(this).DSN;
            activity.MailTo = new List<SubModels.MailField> {
                new SubModels.MailField(mailTo)
            };
            activity.DeliveryState = deliveryState;

            if (attachments != null && attachments.Count > 0) {
                activity.Attachments.Value.AddRange(attachments);
            }

            return Save(activity);
        }

        /// <summary>
        /// Stamps the server time into LASTREADTIME for the AKTMKM row that links this activity to
        /// characteristic mkmDSN; a null activity or an empty mkmDSN makes the call do nothing.
        /// </summary>
        public void MarkActivityAsRead(Activity akt, Guid mkmDSN)
        {
            if (akt == null || mkmDSN.Equals(Guid.Empty))
            {
                return;
            }
            SqlCommand cmd = new SqlCommand("UPDATE AKTMKM SET LASTREADTIME = GETDATE() WHERE LINK_DSN = @AKT_DSN AND MKM_DSN = @MKM_DSN");
            cmd.Parameters.Add("AKT_DSN", SqlDbType.UniqueIdentifier);
            cmd.Parameters["AKT_DSN"].Value = akt.DSN;
            cmd.Parameters.Add("MKM_DSN", SqlDbType.UniqueIdentifier);
            cmd.Parameters["MKM_DSN"].Value = mkmDSN;
            DataManager.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Stamps LASTREADTIME on every AKTMKM row linked to the activity, whatever the
        /// characteristic.
        /// </summary>
        public void MarkActivityAsRead(Activity akt)
        {
            if (akt == null)
            {
                return;
            }
            SqlCommand cmd = new SqlCommand("UPDATE AKTMKM SET LASTREADTIME = GETDATE() WHERE LINK_DSN = @AKT_DSN");
            cmd.Parameters.Add("AKT_DSN", SqlDbType.UniqueIdentifier);
            cmd.Parameters["AKT_DSN"].Value = akt.DSN;
            DataManager.ExecuteNonQuery(cmd);
        }

        public List<Activity> GetAllByLinkType(Guid dsn, ActivityLinkType type, Guid? art_dsn = null)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT * From AKT");
            
            if (type == ActivityLinkType.Activity)
            {
                sql.Append(" WHERE AKT.AKT_DSN = @Dsn");
            }
            else if (type == ActivityLinkType.Credit)
            {
                // Credit matches either of two address columns; the parentheses make the optional
                // ART_DSN filter apply to both.
                sql.Append(" WHERE (AKT.AD_DSN = @Dsn OR AKT.AD_B_DSN = @Dsn)");
            }
            else if (type == ActivityLinkType.Contract)
            {
                sql.Append(" WHERE AKT.Verträge_DSN = @Dsn");
            }
            else if (type == ActivityLinkType.Property)
            {
                sql.Append(" WHERE AKT.OBJ_DSN = @Dsn");
            }
            else if (type == ActivityLinkType.File)
            {
                sql.Append(" WHERE AKT.AKTEN_DSN = @Dsn");
            }
            else if (type == ActivityLinkType.Requisition)
            {
                sql.Append(" WHERE AKT.ANF_DSN = @Dsn");
            }
            else if (type == ActivityLinkType.Project)
            {
                sql.Append(" WHERE AKT.PROJEKTE_DSN = @Dsn");
            }

            if (art_dsn.HasValue)
            {
                sql.Append(" AND AKT.ART_DSN = @Art_Dsn");
            }

            var cmd = new SqlCommand(sql.ToString());
            cmd.Parameters.Add("Dsn", SqlDbType.UniqueIdentifier);
            cmd.Parameters["Dsn"].Value = dsn;
            if (art_dsn.HasValue)
            {
                cmd.Parameters.Add("Art_Dsn", SqlDbType.UniqueIdentifier);
                cmd.Parameters["Art_Dsn"].Value = art_dsn;
            }

            return this.GetByCommand(cmd);
        }

        /// <summary>
        /// The loaders capture dataObject rather than its DSN, so each one reads the DSN at first
        /// access; a DSN assigned after this call is still used.
        /// </summary>
        protected override void InitLazyFields(Activity dataObject) {
            dataObject.Details = new LazyProperty<DetailCollection<ActivityDet>>(() => {
                return ActivityDetailsDao.GetAllDetailsById(dataObject.DSN);
            });
            dataObject.Characteristics = new LazyCollection<Characteristic>(() => {
                return CharacteristicsDao.GetByEntityId(dataObject.DSN);
            });
            dataObject.Attachments = new LazyCollection<Blob>(() => {
                return BlobDao.GetBlobsByLinkDsn(dataObject.DSN);
            });
        }
    }
}
