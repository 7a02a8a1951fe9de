namespace com.belterel.mobilesync.artifacts.Enums {
    /// <summary>
    /// discribes which operation should be done
    /// </summary>
    public enum SyncType {
        /// <summary>
        /// dont do anything. can be used for initializing
        /// </summary>
        Skip,

        /// <summary>
        /// add left item -> insert to right item
        /// </summary>
        AddLeft,

        /// <summary>
        /// add mkm item -> insert to left item
        /// </summary>
        AddRight,

        /// <summary>
        /// update right item
        /// </summary>
        UpdateRight,

        /// <summary>
        /// update left item
        /// </summary>
        UpdateLeft,

        /// <summary>
        /// delete right item
        /// </summary>
        DeleteRight,

        /// <summary>
        /// delete left item
        /// </summary>
        DeleteLeft,

        /// <summary>
        /// deletes the entry in the X_table
        /// </summary>
        DeleteX
    }
}
