/*
 * Data-contract result set made of rows, where each row holds its values as a list of strings.
 */
namespace com.belterel.models
{
	using com.belterel.models.Base;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.ComponentModel.DataAnnotations;
	using System.Runtime.Serialization;
	using com.belterel.models.attributes;

	[DataContract]
	public class ApiSql
	{
		[DataMember]
		public List<FF_DATAROW> Rows { get; set; }
    }

    /// <summary>
    /// One row of the result set; its Items are strings regardless of the source value's type.
    /// </summary>
    public class FF_DATAROW
    {
        [DataMember]
        public List<string> Items { get; set; }
    }
}
