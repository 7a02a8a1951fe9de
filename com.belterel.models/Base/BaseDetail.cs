/*
 * Abstract base for detail rows, linking a field type (column Fldart_Dsn) to a main-table key that
 * each derived class supplies.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models.Base
{
    public abstract class BaseDetail : BaseModel
    {
        [DataMember]
        public abstract Guid MainTableDsn { get; set; }

        [DataMember]
        [Column("Fldart_Dsn")]
        public Guid FieldTypeDsn { get; set; }
    }
}
