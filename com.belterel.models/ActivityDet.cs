/*
 * Detail row of table AKTDET that ties a field type to an activity, whose key is stored in
 * AKT_DSN.
 */
namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using com.belterel.models.attributes;

    [Table("AKTDET")]
    public class ActivityDet : Detail
    {
        public ActivityDet()
        {
        }

        /// <summary>
        /// This constructor gives the row a fresh DSN. The parameterless constructor leaves DSN to
        /// be set by whoever fills the object.
        /// </summary>
        public ActivityDet(Guid fieldTypeDsn, Guid mainTableDsn)
        {
            this.DSN = Guid.NewGuid();
            this.FieldTypeDsn = fieldTypeDsn;
            this.MainTableDsn = mainTableDsn;
        }

        /// <summary>
        /// The base main-table key is overridden so that it maps to the AKT_DSN column of this
        /// table.
        /// </summary>
        [DataMember]
        [Column("AKT_DSN")]
        public override Guid MainTableDsn { get; set; }
    }
}
