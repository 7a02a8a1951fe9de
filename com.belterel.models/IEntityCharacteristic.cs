namespace com.belterel.models
{
    /// <summary>
    /// A characteristic (MKM) that can be linked to an entity through its characteristic table
    /// </summary>
    public interface IEntityCharacteristic : IPrimaryKey
    {
    }
}
