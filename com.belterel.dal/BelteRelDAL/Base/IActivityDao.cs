using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    /// <summary>
    /// Calling CreateEmail with a bare null recipient is ambiguous between the Address and string
    /// overloads, so cast the argument. Both overloads default to
    /// DeliveryState.Store_Forward_Ready.
    /// </summary>
    public interface IActivityDao : IGenericDao<Activity>
    {
        /// <summary>
        /// Creates a new Activity based on the given ActivityType.
        ///
        /// It is the creator job to save this Instance.
        /// </summary>
        /// <param name="aktTypeDsn">The DSN of the ActivityType to use.</param>
        /// <returns>The new instance.</returns>
        Activity NewEntity(Guid aktTypeDsn);

        /// <summary>
        /// Returns all Activities linked to an object.
        /// </summary>
        /// <param name="dsn">The object's DSN.</param>
        /// <param name="type">The object's type (must be inquiry, estate or contract).</param>
        /// <param name="art_dsn">Optional. If set the result is filtered for the ActivityType.</param>
        /// <returns>Activity instances.</returns>
        List<Activity> GetAllByLinkType(Guid dsn, ActivityLinkType type, Guid? art_dsn = null);

        /// <summary>
        /// Create a Activity for sending an email
        /// </summary>
        /// <param name="recipient">The target address of the email.</param>        ///
        /// <returns>The activity</returns>
        Activity CreateEmail(Address recipient, string acl = null, List<Blob> attachments = null, Guid? parentDsn = null, DeliveryState deliveryState = DeliveryState.Store_Forward_Ready);

        /// <summary>
        /// Create a Activity for sending an email
        /// </summary>
        /// <param name="mailTo">The target address of the email.</param>        ///
        /// <returns>The activity</returns>
        Activity CreateEmail(string mailTo, string acl = null, List<Blob> attachments = null, Guid? parentDsn = null, DeliveryState deliveryState = DeliveryState.Store_Forward_Ready);

        /// <summary>
        /// This overload takes an explicit mkmDSN.
        /// </summary>
        void MarkActivityAsRead(Activity akt, Guid mkmDSN);

        /// <summary>
        /// This overload takes only the activity.
        /// </summary>
        void MarkActivityAsRead(Activity akt);
    }
}
