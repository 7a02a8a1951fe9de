namespace com.belterel.models.Modules.Office.Enums
{
    /// <summary>
    /// Kind of a column of a floor plan's result table
    /// </summary>
    public enum ResultType
    {
        Text = 0,
        Number = 1,
        Area = 2,
        Currency = 3
    }
}
