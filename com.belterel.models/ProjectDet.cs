/*
 * A detail row tied to a project, whose overridden MainTableDsn maps to the PROJEKTE_DSN column.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.Base;

namespace com.belterel.models
{
    [DataContract]
    public class ProjectDet : Detail
    {
        [DataMember]
        [Column("PROJEKTE_DSN")]
        public override Guid MainTableDsn { get; set; }
    }
}
