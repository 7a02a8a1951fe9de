namespace com.belterel.models.Base.Lazy
{
    /// <summary>
    /// A value that is only loaded when it is read
    /// </summary>
    public interface IAmLazy
    {
        bool IsValueCreated { get; }

        object Value { get; }
    }
}
