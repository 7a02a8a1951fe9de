/*
 * Data-contract container holding estate and tenant identifiers, a file path, table names, column
 * field and result definitions, a nested integer-keyed string map, copy and insert settings,
 * placeholder text and picture bytes; it has no behavior beyond constructor defaults.
 */
using com.belterel.models.Modules.Office.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models.Modules.Office
{
    [DataContract]
    public class FloorPlanJsonData
    {
        /// <summary>
        /// These defaults apply only when the constructor runs; DataContractSerializer does not
        /// call it on deserialization, so absent members then stay null, false or 0 instead.
        /// </summary>
        public FloorPlanJsonData()
        {
            HasResultRowInside = false;
            FieldDefinitions = new Dictionary<int, FieldType>();
            ResultTableDefinitions = new Dictionary<int, Tuple<ResultType, string>>();
            // -1 marks that no result row index has been set.
            ResultRowIndex = -1;
        }

        [DataMember]
        public string EstateDsn { get; set; }

        [DataMember]
        public string TenantDsn { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public List<string> TableNames { get; set; }

        [DataMember]
        public string ResultTableName { get; set; }

        [DataMember]
        public bool HasResultRowInside { get; set; }

        [DataMember]
        public bool HasHeaderRow { get; set; }

        [DataMember]
        public Dictionary<int, FieldType> FieldDefinitions { get; set; }

        [DataMember]
        public Dictionary<int, Tuple<ResultType, string>> ResultTableDefinitions { get; set; }

        [DataMember]
        public Dictionary<int, Dictionary<int, string>> RowColDictionary { get; set; }

        [DataMember]
        public int ResultRowIndex { get; set; } // Zeile, welche das Summen befindet

        [DataMember]
        public string CopiedTableName { get; set; }

        [DataMember]
        public int BreaksBetweenCopiedTables { get; set; }

        [DataMember]
        public string InsertAfterTableName { get; set; }

        [DataMember]
        public string PlaceHolder { get; set; }

        [DataMember]
        public string PlaceHolderValue { get; set; }

        /// <summary>
        /// DataContractSerializer writes byte arrays as base64 text.
        /// </summary>
        [DataMember]
        public byte[] PictureValue { get; set; }

    }
}
