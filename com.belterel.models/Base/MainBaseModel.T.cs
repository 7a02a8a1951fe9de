using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace com.belterel.models.Base
{
    [DataContract]
    public abstract class MainBaseModel<TDetType> : MainBaseModel where TDetType : Detail
    {
        [DataMember]
        public override Guid DSN
        {
            get { return base.DSN; }
            set
            {
                // This is important, to set the DSN in subelements!!!
                base.DSN = value;

                // All Detailfields should be set to the MainTableDsn too
                if (this.Details?.IsValueCreated ?? false) this.Details?.Value?.SetMainTableDsn(value);
            }
        }

        /// <summary>
        /// Created lazily with Guid.Empty. The DSN setter only reaches details that already exist,
        /// so it does not force loading.
        /// </summary>
        public LazyProperty<DetailCollection<TDetType>> Details { get; set; } = new LazyProperty<DetailCollection<TDetType>>(() => new DetailCollection<TDetType>(Guid.Empty));

        /// <summary>
        /// Of all details with the same field type and main table as the given detail, this keeps the first one that
        /// matches the given detail in Value, LinkDSN, FromNumber and ToNumber or FieldTypeOptionDsn and deletes all others
        /// </summary>
        public void DeleteExcessiveDetails(Detail detail, String detailsName = "")
        {
            // Only the first matching item survives. Later matches and every non-matching item of
            // the same field type and main table are removed.
            var detailFound = false;
            // ToList takes a snapshot, because removing from the collection while enumerating it
            // directly would throw.
            foreach (
                TDetType item in
                    this.Details.Value.Where(p => p.FieldTypeDsn == detail.FieldTypeDsn && p.MainTableDsn == detail.MainTableDsn)
                        .ToList())
            {
                // An empty Value, an empty LinkDsn, both numbers at zero and an empty option never
                // count as a match. A detail with none of these set therefore deletes every
                // candidate.
                if (!detailFound &&
                    ((!String.IsNullOrEmpty(detail.Value) && item.Value == detail.Value) ||
                     (detail.LinkDsn != Guid.Empty && item.LinkDsn == detail.LinkDsn) ||
                     ((detail.FromNumber > 0 || detail.ToNumber > 0) &&
                      (item.FromNumber == detail.FromNumber && item.ToNumber == detail.ToNumber)) ||
                     (detail.FieldTypeOptionDsn != Guid.Empty && item.FieldTypeOptionDsn == detail.FieldTypeOptionDsn)))
                {
                    //mark this detail
                    detailFound = true;
                    continue;
                }

                Details.Value.Remove(item);
            }
        }
    }
}
