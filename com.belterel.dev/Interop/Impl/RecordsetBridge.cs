/*
 * Converts data in both directions between ADODB recordsets and System.Data tables. Each direction
 * builds an empty structure first: CreateRecordsetSkeletonFromDataTable opens a disconnected
 * recordset with fields typed by GetADODBDataTypeFromDataColumn, and
 * CreateDataTableSkeletonFromRecordset creates typed columns and a primary key through
 * GetCLRTypeFromADODBField. ConvertDataTableToRecordset copies the rows that match one DSN into
 * the recordset. ConvertRecordsetToDataTable imports records so that each DataRow gets the state
 * that matches its record's status: unchanged, added, modified or deleted.
 */
using ADODB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace com.belterel.dev.Interop.Impl
{
    /// <summary>
    /// Provides some static methods to help with the translation of COM-based ADO voodoo.
    /// </summary>
    public static class RecordsetBridge
    {
        #region ADODB.Recordset to System.Data.DataTable (unidirectional)

        /// <summary>
        /// Create a disconnected table structure to insert into with client-side parameters.
        /// This does NOT copy any of the data from the table!
        /// </summary>
        /// <param name="table">The DataTable to clone the skeleton structure from.</param>
        /// <returns>ADODB.Recordset that is open and ready for updating</returns>
        public static ADODB.Recordset CreateRecordsetSkeletonFromDataTable(DataTable table)
        {
            Recordset rs = new RecordsetClass();

            foreach (DataColumn c in table.Columns)
            {
                // A string column with MaxLength -1 passes -1 as the defined size. Every field
                // accepts null.
                rs.Fields.Append(c.ColumnName, GetADODBDataTypeFromDataColumn(c), c.MaxLength, FieldAttributeEnum.adFldMayBeNull);
            }

            rs.Open(Missing.Value, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, 0);

            return rs;
        }

        /// <summary>
        /// Copies only the rows whose "DSN" column equals mainDSN. The table must have a "DSN"
        /// column holding a parsable GUID in every row, or Guid.Parse throws.
        /// </summary>
        public static ADODB.Recordset ConvertDataTableToRecordset(DataTable table, Guid mainDSN)
        {
            ADODB.Recordset rs = CreateRecordsetSkeletonFromDataTable(table);

            // Each Field is looked up once per column and reused for every row that is copied.
            Hashtable lookup = new Hashtable(table.Columns.Count);

            foreach (DataColumn c in table.Columns)
            {
                Field f = rs.Fields[c.ColumnName];
                lookup.Add(c.ColumnName, f);
            }

            foreach (DataRow row in table.Rows)
            {
                if (mainDSN == Guid.Parse(row["DSN"].ToString()))
                {
                    rs.AddNew();

                    foreach (DataColumn c in table.Columns)
                    {
                        Field f = (Field)lookup[c.ColumnName];
                        // The check uses the Caption, which is the same as ColumnName unless it
                        // was set. A STAMP column always gets DateTime.MinValue instead of the
                        // row's value.
                        if (c.Caption.ToUpper() == "STAMP")
                        {
                            f.Value = DateTime.MinValue;
                        }
                        else
                        {
                            if (f.Type == DataTypeEnum.adGUID)
                            {
                                // A Guid value is written in brace form and upper case, for
                                // example "{0A1B...}". DBNull or a string is written as it is.
                                if (row[c] is Guid)
                                {
                                    f.Value = Guid.Parse(row[c].ToString()).ToString("B").ToUpper();
                                }
                                else
                                {
                                    f.Value = row[c];
                                }
                            }
                            else
                            {
                                f.Value = row[c];
                            }
                        }
                    }
                }
            }

            // The batch update and the move to the first record run only when at least one row
            // matched. Otherwise the empty recordset is returned.
            if (rs.RecordCount > 0)
            {
                rs.UpdateBatch();
                rs.MoveFirst();
            }
            lookup.Clear();

            return rs;
        }

        /// <param name="column">the column to translate</param>
        /// <returns></returns>
        public static DataTypeEnum GetADODBDataTypeFromDataColumn(DataColumn column)
        {
            // Chooses the type by the lower-cased CLR type name, so "Byte[]" matches "byte[]".
            // Types not listed, such as Object, become adVariant.
            switch (column.DataType.Name.ToLower())
            {
                case "guid":
                    return DataTypeEnum.adGUID;

                case "boolean":
                    return DataTypeEnum.adBoolean;

                case "bool":
                    return DataTypeEnum.adBoolean;

                case "byte":
                    return DataTypeEnum.adUnsignedTinyInt;

                case "char":
                    return DataTypeEnum.adChar;

                case "datetime":
                    return DataTypeEnum.adDate;

                case "decimal":
                    return DataTypeEnum.adDecimal;

                case "double":
                    return DataTypeEnum.adDouble;

                case "int16":
                    return DataTypeEnum.adSmallInt;

                case "int32":
                    return DataTypeEnum.adInteger;

                case "int64":
                    return DataTypeEnum.adBigInt;

                case "sbyte":
                    return DataTypeEnum.adTinyInt;

                case "single":
                    return DataTypeEnum.adSingle;

                case "string":
                    // A string column with a MaxLength of 50 becomes adVarWChar. With -1, or with
                    // more than 4000, it becomes adLongVarWChar.
                    return (column.MaxLength == -1 || column.MaxLength > 4000) ? DataTypeEnum.adLongVarWChar : DataTypeEnum.adVarWChar;

                case "timespan":
                    // A TimeSpan is stored as a 64-bit integer, and it comes back from
                    // GetCLRTypeFromADODBField as long, not as TimeSpan.
                    return DataTypeEnum.adBigInt;

                case "uint16":
                    return DataTypeEnum.adUnsignedSmallInt;

                case "uint32":
                    return DataTypeEnum.adUnsignedInt;

                case "uint64":
                    return DataTypeEnum.adUnsignedBigInt;

                case "byte[]":
                    return DataTypeEnum.adLongVarBinary;
            }

            return DataTypeEnum.adVariant;
        }

        /// <summary>
        /// Imports in two passes, so unchanged records come first and pending ones after them. Row
        /// order can therefore differ from the recordset. The recordset is left with the
        /// pending-records filter set.
        /// </summary>
        public static DataTable ConvertRecordsetToDataTable(ADODB.Recordset rs)
        {
            DataTable dt = CreateDataTableSkeletonFromRecordset(rs);
            rs.Filter = FilterGroupEnum.adFilterNone;
            if (!rs.EOF)
                rs.MoveFirst();
            while (!rs.EOF)
            {
                // The status must equal adRecUnmodified exactly, so a record whose status has
                // other flags set is skipped in this pass.
                if (rs.Status == (int)RecordStatusEnum.adRecUnmodified)
                    ImportUnchangedRow(dt, rs);
                rs.MoveNext();
            }

            rs.Filter = FilterGroupEnum.adFilterPendingRecords;
            if (!rs.EOF)
                rs.MoveFirst();

            while (!rs.EOF)
            {
                // Each pending record is sent to the import method that matches its status. A
                // status none of the cases matches is skipped.
                ImportRowFromRecordset(dt, rs);
                rs.MoveNext();
            }

            return dt;
        }

        private static void ImportRowFromRecordset(DataTable table, ADODB.Recordset rs)
        {
            switch (rs.Status)
            {
                case (int)RecordStatusEnum.adRecNew:
                    ImportAddedRow(table, rs);
                    break;

                case (int)RecordStatusEnum.adRecModified:
                    ImportModifiedRow(table, rs);
                    break;

                case (int)RecordStatusEnum.adRecDeleted:
                    ImportDeletedRow(table, rs);
                    break;

                case (int)RecordStatusEnum.adRecUnmodified:
                    ImportUnchangedRow(table, rs);
                    break;
            }
        }

        private static void ImportAddedRow(DataTable table, ADODB.Recordset rs)
        {
            // The row stays in the Added state, holding only current values.
            DataRow row = table.NewRow();
            foreach (Field f in rs.Fields)
            {
                row[f.Name] = f.Value;
            }
            table.Rows.Add(row);
        }

        private static void ImportModifiedRow(DataTable table, ADODB.Recordset rs)
        {
            DataRow row = table.NewRow();

            foreach (Field f in rs.Fields)
            {
                row[f.Name] = f.OriginalValue;
            }
            table.Rows.Add(row);

            // Accepting the original values first, and only then writing the current ones, leaves
            // the row Modified, with both its Original and Current versions filled.
            row.AcceptChanges();

            foreach (Field f in rs.Fields)
            {
                row[f.Name] = f.Value;
            }
        }

        private static void ImportUnchangedRow(DataTable table, ADODB.Recordset rs)
        {
            DataRow row = table.NewRow();

            foreach (Field f in rs.Fields)
            {
                row[f.Name] = f.Value;
            }

            table.Rows.Add(row);

            // Accepting right after the add puts the row in the Unchanged state.
            row.AcceptChanges();
        }

        private static void ImportDeletedRow(DataTable table, ADODB.Recordset rs)
        {
            DataRow row = table.NewRow();

            foreach (Field f in rs.Fields)
            {
                row[f.Name] = f.OriginalValue;
            }

            table.Rows.Add(row);

            row.AcceptChanges();
            // Deleting after the accept marks the row Deleted but keeps it in the table with its
            // original values. Because the primary key is set, a record whose key values repeat
            // another row's makes Rows.Add throw.
            row.Delete();
        }

        /// <summary>
        /// Reads the structure from the recordset's first field and from the field properties, so
        /// the recordset must have at least one field. No rows are copied.
        /// </summary>
        public static DataTable CreateDataTableSkeletonFromRecordset(ADODB.Recordset rs)
        {
            DataTable dt = new DataTable();
            List<DataColumn> pk = new List<DataColumn>();

            // The table name comes from the BASETABLENAME property of the first field.
            dt.TableName = Convert.ToString(rs.Fields[0].Properties["BASETABLENAME"].Value);

            if (!rs.EOF)
                rs.MoveFirst();

            foreach (Field f in rs.Fields)
            {
                DataColumn column = new DataColumn(f.Name, GetCLRTypeFromADODBField(f));
                dt.Columns.Add(column);
                // Every field whose KEYCOLUMN property is true becomes part of the primary key, in
                // field order.
                if (Convert.ToBoolean(f.Properties["KEYCOLUMN"].Value))
                    pk.Add(column);
            }
            dt.PrimaryKey = pk.ToArray();

            return dt;
        }

        /// <summary>
        /// Maps ADO field types back to CLR types. Every character type maps to string.
        /// </summary>
        public static Type GetCLRTypeFromADODBField(Field field)
        {
            switch (field.Type)
            {
                case DataTypeEnum.adGUID:
                    return typeof(Guid);

                case DataTypeEnum.adBoolean:
                    return typeof(bool);

                case DataTypeEnum.adUnsignedTinyInt:
                    return typeof(byte);

                case DataTypeEnum.adChar:
                    return typeof(string);

                case DataTypeEnum.adDate:
                    return typeof(DateTime);

                case DataTypeEnum.adDecimal:
                    return typeof(decimal);

                case DataTypeEnum.adDouble:
                    return typeof(double);

                case DataTypeEnum.adSmallInt:
                    return typeof(short);

                case DataTypeEnum.adInteger:
                    return typeof(int);

                case DataTypeEnum.adBigInt:
                    return typeof(long);

                case DataTypeEnum.adTinyInt:
                    return typeof(sbyte);

                case DataTypeEnum.adSingle:
                    return typeof(float);

                case DataTypeEnum.adLongVarChar:
                    return typeof(string);

                case DataTypeEnum.adVarChar:
                    return typeof(string);

                case DataTypeEnum.adLongVarWChar:
                    return typeof(string);

                case DataTypeEnum.adVarWChar:
                    return typeof(string);

                case DataTypeEnum.adUnsignedSmallInt:
                    return typeof(ushort);

                case DataTypeEnum.adUnsignedInt:
                    return typeof(uint);

                case DataTypeEnum.adUnsignedBigInt:
                    return typeof(ulong);

                case DataTypeEnum.adLongVarBinary:
                    return typeof(byte[]);
                default:
                    // Types not listed, adVariant among them, become string, so a column created
                    // as adVariant does not come back as object.
                    return typeof(string);
            }
        }

        #endregion ADODB.Recordset to System.Data.DataTable (unidirectional)
    }
}
