using System;
using System.IO;
using com.belterel.utils.Ini;
using com.belterel.utils.Logging;
using Xunit;

namespace MobileSyncService.Tests.Utils
{
    public class IniAndLogFileTests
    {
        [Fact]
        public void TheIniValueOfTheKeyIsReadAsWrittenNotFromAKeyItPrefixes()
        {
            var ini = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllLines(ini, new[] {"[Mandant]", "PathBackup=/srv/Backup", "Path=/srv/BelteRel/Daten"});
            try
            {
                Assert.Equal("/srv/BelteRel/Daten", IniReader.GetIniValue(ini, "path"));
                Assert.Equal("", IniReader.GetIniValue(ini, "Pfad"));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void ClearingTheLogLeavesNoneOfTheOldEntries()
        {
            var folder = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
            try
            {
                var logger = FFLogger.Load(folder, "MobileSync", null, null);
                logger.WriteLog("MobileSync", "first entry");
                logger.WriteLog("MobileSync", "second entry");

                logger.ClearLog();

                Assert.Equal("", File.ReadAllText(logger._path).Trim());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
