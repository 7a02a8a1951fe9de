namespace com.belterel.mobilesync.artifacts.Enums {
    /// <summary>
    /// contains the available user role
    /// </summary>
    public enum ERole {
        /// <summary>
        /// normal user
        /// </summary>
        User = 1,
        /// <summary>
        /// company admin
        /// </summary>
        CompanyAdmin = 2,
        /// <summary>
        /// api user for api services
        /// </summary>
        Service = 3,
        /// <summary>
        /// global admin(can only be used within the admin portal)
        /// </summary>
        SuperAdmin = 4
    }
}
