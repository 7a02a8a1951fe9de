/*
 * Wraps Lazy<List<T>> so that a list is built on the first read of Value, and lets Value be
 * replaced by assignment. The constructors pass the factory and thread-safety options straight to
 * Lazy. The non-generic IAmLazy.Value returns the same list as object.
 */
using System;
using System.Threading;
using com.belterel.models.Base.Lazy;
using System.Collections.Generic;

namespace com.belterel.models
{   
    public class LazyCollection<T> : IAmLazy<List<T>>
    {
        /// <summary>
        /// Without a factory, Lazy builds the list with the parameterless List&lt;T&gt;
        /// constructor, so a default instance yields an empty list.
        /// </summary>
        private Lazy<List<T>> lazyField = new Lazy<List<T>>();


        public LazyCollection() { }


        public LazyCollection(Func<List<T>> valueFactory) => lazyField = new Lazy<List<T>>(valueFactory);


        public LazyCollection(bool isThreadSafe) => lazyField = new Lazy<List<T>>(isThreadSafe);
        public LazyCollection(LazyThreadSafetyMode mode) => lazyField = new Lazy<List<T>>(mode);


        public LazyCollection(Func<List<T>> valueFactory, bool isThreadSafe) => lazyField = new Lazy<List<T>>(valueFactory, isThreadSafe);
        public LazyCollection(Func<List<T>> valueFactory, LazyThreadSafetyMode mode) => lazyField = new Lazy<List<T>>(valueFactory, mode);


        public bool IsValueCreated => lazyField.IsValueCreated;
        public List<T> Value
        {
            get => lazyField.Value;
            // Assigning a list swaps in a new Lazy whose factory returns that list and reads it at
            // once, so IsValueCreated is true right after the set. The previous factory is
            // discarded. The new Lazy uses the default thread-safety mode, not the one passed to
            // the constructor.
            set
            {
                lazyField = new Lazy<List<T>>(() => value);
                _ = lazyField.Value;
            }
        }


        object IAmLazy.Value => Value;
    }
}
