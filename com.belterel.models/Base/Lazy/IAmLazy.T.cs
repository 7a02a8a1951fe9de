namespace com.belterel.models.Base.Lazy
{
    public interface IAmLazy<T> : IAmLazy
    {
        new T Value { get; set; }
    }
}
