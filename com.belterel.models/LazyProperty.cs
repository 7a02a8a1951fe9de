/*
 * Wraps Lazy<T> for a single value of type T. The first read of Value runs the factory, assigning
 * Value replaces the result, and IAmLazy.Value exposes the value as object.
 */
using System;
using System.Threading;
using com.belterel.models.Base.Lazy;

namespace com.belterel.models
{   
    public class LazyProperty<T> : IAmLazy<T>
    {
        /// <summary>
        /// A Lazy&lt;T&gt; built without a factory uses T's public parameterless constructor, and
        /// the first read throws when T has no such constructor.
        /// </summary>
        private Lazy<T> lazyField = new Lazy<T>();


        public LazyProperty() { }


        public LazyProperty(Func<T> valueFactory) => lazyField = new Lazy<T>(valueFactory);


        public LazyProperty(bool isThreadSafe) => lazyField = new Lazy<T>(isThreadSafe);
        public LazyProperty(LazyThreadSafetyMode mode) => lazyField = new Lazy<T>(mode);


        public LazyProperty(Func<T> valueFactory, bool isThreadSafe) => lazyField = new Lazy<T>(valueFactory, isThreadSafe);
        public LazyProperty(Func<T> valueFactory, LazyThreadSafetyMode mode) => lazyField = new Lazy<T>(valueFactory, mode);


        public bool IsValueCreated => lazyField.IsValueCreated;
        public T Value
        {
            get => lazyField.Value;
            // Any assigned value, including null, becomes the result. It is forced at once, so
            // IsValueCreated reports true, the old factory never runs, and the constructor's
            // thread-safety mode no longer applies.
            set
            {
                lazyField = new Lazy<T>(() => value);
                _ = lazyField.Value;
            }
        }


        object IAmLazy.Value => Value;
    }
}
