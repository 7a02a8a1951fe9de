// Stand-in for the ADODB COM library of Windows (ActiveX Data Objects), used so this project builds
// and its code runs under Mono. It is NOT the real library: only the enum members that the code of
// com.belterel.dev names are here, with ADO's documented numeric values.

namespace ADODB
{
    /// <summary>Data type of a field (ADO DataTypeEnum values).</summary>
    public enum DataTypeEnum
    {
        adSmallInt = 2,
        adInteger = 3,
        adSingle = 4,
        adDouble = 5,
        adDate = 7,
        adBoolean = 11,
        adVariant = 12,
        adDecimal = 14,
        adTinyInt = 16,
        adUnsignedTinyInt = 17,
        adUnsignedSmallInt = 18,
        adUnsignedInt = 19,
        adBigInt = 20,
        adUnsignedBigInt = 21,
        adGUID = 72,
        adChar = 129,
        adDBTimeStamp = 135,
        adVarChar = 200,
        adLongVarChar = 201,
        adVarWChar = 202,
        adLongVarWChar = 203,
        adLongVarBinary = 205,
    }

    /// <summary>Attributes given to <see cref="Fields.Append"/>.</summary>
    public enum FieldAttributeEnum
    {
        adFldMayBeNull = 0x40,
    }

    /// <summary>Cursor type given to <see cref="Recordset.Open"/> (ignored by the stand-in).</summary>
    public enum CursorTypeEnum
    {
        adOpenUnspecified = -1,
    }

    /// <summary>Lock type given to <see cref="Recordset.Open"/> (ignored by the stand-in).</summary>
    public enum LockTypeEnum
    {
        adLockUnspecified = -1,
    }

    /// <summary>Values for <see cref="Recordset.Filter"/>.</summary>
    public enum FilterGroupEnum
    {
        adFilterNone = 0,           // all records visible
        adFilterPendingRecords = 1, // only records changed since the last UpdateBatch
    }

    /// <summary>Values of <see cref="Recordset.Status"/> (compared as int by the callers).</summary>
    public enum RecordStatusEnum
    {
        adRecNew = 1,
        adRecModified = 2,
        adRecDeleted = 4,
        adRecUnmodified = 8,
    }
}
