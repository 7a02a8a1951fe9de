using System.IO;
using System.Reflection;
using com.belterel.mobilesync.configuration;
using Xunit;

namespace MobileSyncService.Tests.Settings
{
    public class SyncSettingsTests
    {
        [Fact]
        public void SettingsAreSavedBesideTheAssemblyAndLoadedBack()
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(SyncSettings).Assembly.Location), "SyncSettings.xml");
            File.Delete(file);
            try
            {
                var defaults = SyncSettings.Load(null);
                Assert.Equal(file, defaults.XmlFile);
                Assert.Equal(SyncMode.MasterLeft, defaults.SyncModeAd);
                Assert.False(File.Exists(file));

                defaults.IntervalInMinutes = 7;
                defaults.SyncModeAkt = SyncMode.Peer;
                defaults.BaikalUrl = "http://127.0.0.1:5232";
                defaults.SyncAPIUser.Username = "api";
                defaults.Save();

                var loaded = SyncSettings.Load(null);
                Assert.Equal(7, loaded.IntervalInMinutes);
                Assert.Equal(SyncMode.Peer, loaded.SyncModeAkt);
                Assert.Equal("http://127.0.0.1:5232", loaded.BaikalUrl);
                Assert.Equal("api", loaded.SyncAPIUser.Username);
                Assert.Equal(file, loaded.XmlFile);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
