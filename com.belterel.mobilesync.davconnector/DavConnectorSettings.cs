/*
 * Two URL strings passed into the DavConnector constructor and stored there.
 */
namespace com.belterel.mobilesync.davconnector
{
    public class DavConnectorSettings
    {
        public string CompanyUrl { get; set; }
        public string BaikalUrl { get; set; }
    }
}
