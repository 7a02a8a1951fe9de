namespace com.belterel.models.Enums
{
    /// <summary>
    /// Type of a detail field (FLDART.Typ)
    /// </summary>
    public enum FieldTypeType
    {
        Text = 0,
        Number = 1,
        Currency = 2,
        Date = 3,
        YesNo = 4,
        Option = 5,
        Multiple = 6,
        Address = 7,
        Relationship = 8,
        Cast = 9,
        Projekt = 10,
        Estate = 11
    }
}
