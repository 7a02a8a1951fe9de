namespace com.belterel.models.Enums
{
    /// <summary>
    /// Trade type of an inquiry (ANF.EART)
    /// </summary>
    public enum TradeType
    {
        Kauf = 0,
        Miete = 1,
        KaufMiete = 2
    }
}
