/*
 * Holds the sync service's configuration, read from an XML file beside the executing assembly.
 * Load stores the given dal in a static field before reading, because the parameterless
 * constructor passes that field to the base Settings constructor. AktivityFrom and AktivityTo turn
 * DaysPast and DaysFuture into a date window around the current time and are left out of the XML.
 */
using System;
using System.IO;
using System.Reflection;
using com.belterel.dal;
using com.belterel.utils.Settings;
using System.Xml.Serialization;

namespace com.belterel.mobilesync.configuration
{

    [Serializable]
    public class SyncAPIUser
    {
        public String Username { get; set; }

        public String Password { get; set; }
    }

    public enum SyncMode
    {
        ImportLeft,
        ImportRight,
        MasterLeft,
        MasterRight,
        Peer
    }

    [Serializable]
    public class SyncSettings : Settings
    {
        /// <summary>
        /// Shared by all instances and set only by Load; it is null if Load has not been called.
        /// </summary>
        private static IDal _dal;

        public string ServiceName { get; set; } = "BelteRelSyncService";

        public String BelteRelPath { get; set; } = "";

        public String ServiceGroupNumber { get; set; } = "0";

        public String AktivityTypeExtern { get; set; } = "10000100-0000-0362-0011-00001B3B30F6";
        public String AktivityTypeIntern { get; set; } = "10000100-0000-0352-0011-00001B3B30F6";

        public SyncMode SyncModeAd { get; set; } = SyncMode.MasterLeft;

        public SyncMode SyncModeAkt { get; set; } = SyncMode.MasterLeft;

        public bool SyncAddress { get; set; } = true;

        public bool SyncAkt { get; set; } = true;

        public int DaysPast { get; set; } = 90;

        public int DaysFuture { get; set; } = 360;

        public int IntervalInMinutes { get; set; } = 5;

        public string BaikalUrl { get; set; } = "https://syncservice.example";
        
        public String CompanyServiceUrl { get; set; } = "https://syncbackend.example";
        
        public string SyncAdminPage { get; set; } = "https://syncadmin.example";

        public bool AutoUpdate { get; set; } = true;

        public int AutoCheckUpdatesIntervall { get; set; } = -1;

        public SyncAPIUser SyncAPIUser { get; set; } = new SyncAPIUser();

        /// <summary>
        /// The base receives whatever dal the last Load call stored.
        /// </summary>
        public SyncSettings() : base(_dal)
        {

        }

        public static SyncSettings Load(IDal dal)
        {
            // This must come before LoadXml so that any instance built during loading gets this
            // dal.
            _dal = dal;
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            path = Path.Combine(path, "SyncSettings.xml");

            SyncSettings syncSettings = GenericXmlFile<SyncSettings>.LoadXml(path);
            // Keeps the source path on the loaded object for later use by the base class.
            syncSettings.XmlFile = path;

            return syncSettings;
        }

        public bool IncludeTypeInSubject { get; set; }

        public bool AllowSetDone { get; set; }

        [XmlIgnore]
        public DateTime AktivityFrom
        {
            // Recomputed on each read. With DaysPast 90, this is 90 days before the current local
            // time.
            get { return DateTime.Now.AddDays(DaysPast * -1); }
        }

        [XmlIgnore]
        public DateTime AktivityTo
        {
            // With the default DaysFuture of 360, this is 360 days after now.
            get { return DateTime.Now.AddDays(DaysFuture); }
        }

        public Boolean Debug { get; set; }
    }
}
