namespace com.belterel.models
{
    using System.Collections.Generic;

    /// <summary>
    /// The client (Mandant) settings of the X_COMBO tables: themes, their entries and fields, and the fields' values
    /// </summary>
    public class Mandant
    {
        public string Version { get; set; }

        public string RegistryCode { get; set; }

        public Dictionary<string, string> Themes { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> Entries { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> FieldValues { get; set; } = new Dictionary<string, string>();
    }
}
