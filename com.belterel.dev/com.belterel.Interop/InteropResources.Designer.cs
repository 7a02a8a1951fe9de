namespace com.belterel.Interop
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to InteropResources.resx
    /// </summary>
    internal class InteropResources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("com.belterel.Interop.InteropResources", typeof(InteropResources).Assembly));

        internal static CultureInfo Culture { get; set; }

        /// <summary>BELTEREL.exe</summary>
        internal static string Name_BELTEREL_Executable => ResourceManager.GetString("Name_BELTEREL_Executable", Culture);

        /// <summary>BELTEREL.Application</summary>
        internal static string ProgId_BELTEREL_Application => ResourceManager.GetString("ProgId_BELTEREL_Application", Culture);
    }
}
