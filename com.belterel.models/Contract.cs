namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// A contract (VERTRÄGE) with its details and characteristics
    /// </summary>
    [DataContract]
    [Table(TableName)]
    public class Contract : MainBaseModel<ContractDet>
    {
        public new const string TableName = "VERTRÄGE";
    }
}
