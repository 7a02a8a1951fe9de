using System;
using System.Collections.Generic;
using com.belterel.models.Base;

namespace com.belterel.models
{
    /// <summary>
    /// The details of one main table entry
    /// </summary>
    public class DetailCollection<T> : List<T> where T : BaseDetail
    {
        public Guid MainTableDsn { get; private set; }

        public DetailCollection()
        {
        }

        public DetailCollection(Guid mainTableDsn)
        {
            MainTableDsn = mainTableDsn;
        }

        public DetailCollection(IEnumerable<T> details, Guid mainTableDsn) : base(details)
        {
            MainTableDsn = mainTableDsn;
        }

        /// <summary>
        /// Sets the MainTableDsn of the collection and of all its details
        /// </summary>
        public void SetMainTableDsn(Guid mainTableDsn)
        {
            MainTableDsn = mainTableDsn;
            ForEach(detail => detail.MainTableDsn = mainTableDsn);
        }
    }
}
