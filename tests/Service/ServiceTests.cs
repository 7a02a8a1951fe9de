using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.configuration;
using MobileSyncService.Tests.Sync;
using Xunit;
using ZalmeNia;

namespace MobileSyncService.Tests.Service
{
    [Collection("JobWorker")]
    public class ServiceTests
    {
        [Fact]
        public void TheUpdateIntervalKeepsClearOfTheSyncInterval()
        {
            Assert.Equal(13, Program.ShouldNotClashWithSyncIntervall(new SyncSettings {IntervalInMinutes = 5, AutoCheckUpdatesIntervall = 10}));
            Assert.Equal(12, Program.ShouldNotClashWithSyncIntervall(new SyncSettings {IntervalInMinutes = -1, AutoCheckUpdatesIntervall = -1}));
            Assert.Equal(25, Program.ShouldNotClashWithSyncIntervall(new SyncSettings {IntervalInMinutes = 30, AutoCheckUpdatesIntervall = 25}));
            Assert.Equal(1, Program.ShouldNotClashWithSyncIntervall(new SyncSettings {IntervalInMinutes = 1, AutoCheckUpdatesIntervall = 59}));
            Assert.Equal(7, Program.ShouldNotClashWithSyncIntervall(new SyncSettings {IntervalInMinutes = 5, AutoCheckUpdatesIntervall = 0}));
        }

        [Fact]
        public void TheDefaultIntervalMinusOneWaitsForTheNextPassInsteadOfFailing()
        {
            var failures = 0;
            EventHandler<UnobservedTaskExceptionEventArgs> failed = (s, e) =>
            {
                if (e.Exception.InnerException is ArgumentOutOfRangeException) Interlocked.Increment(ref failures);
            };
            TaskScheduler.UnobservedTaskException += failed;
            try
            {
                var settings = new SyncSettings {IntervalInMinutes = -1, AutoUpdate = false};
                settings.SyncAPIUser.Username = null;

                Assert.True(new MobileSyncServiceStarter(settings).Start(null));

                for (var i = 0; i < 20 && failures == 0; i++)
                {
                    Thread.Sleep(100);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                Assert.Equal(0, failures);
            }
            finally
            {
                TaskScheduler.UnobservedTaskException -= failed;
            }
        }

        [Fact]
        public void TheServiceStartsAPassThroughTheHostAndStopsOnCtrlC()
        {
            using (var env = new SyncEnvironment())
            {
                var settings = env.Settings;
                settings.AutoUpdate = false;
                var output = RunService(settings, "Synchronisationsprozess beendet");

                Assert.Contains("Service 'BelteRelSyncService' started", output);
                Assert.Contains("Synchronisationsjob wird gestartet. Anzahl Benutzer: 2", output);
                Assert.Contains("Adresse wird dem Webserver hizugefügt", output);
                Assert.Contains("stopping (SIGINT)", output);
                Assert.Equal(2, env.Baikal.Resources("anna", "addressbooks").Count);
            }
        }

        [Fact]
        public void TheOldCompanyUrlIsMigratedAndAServiceWithoutApiUserIsNotInitialized()
        {
            var settings = new SyncSettings {CompanyServiceUrl = "https://sync.production.example:5000", AutoUpdate = false};
            settings.SyncAPIUser.Username = null;

            // the host watches for Ctrl+C only once the service's Start has returned
            var output = RunService(settings, "press Ctrl+C to stop", file =>
                Assert.Contains("<CompanyServiceUrl>https://syncbackend.example</CompanyServiceUrl>", File.ReadAllText(file)));

            Assert.Contains("worker could not be initialized", output);
            Assert.Contains("Es wurde noch kein Benutzer hinterlegt.", output);
            Assert.DoesNotContain("Synchronisationsdaten werden abgefragt", output);
        }

        /// <summary>
        /// Runs the service's exe in a copy of its folder with the settings beside it until the output shows the text,
        /// then stops it with SIGINT as Ctrl+C does
        /// </summary>
        private static string RunService(SyncSettings settings, string untilOutput, Action<string> whileRunning = null)
        {
            var source = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var folder = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(new Uri(AppDomain.CurrentDomain.BaseDirectory).LocalPath))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            settings.XmlFile = Path.Combine(folder, "SyncSettings.xml");
            settings.Save();

            var output = new StringBuilder();
            var process = Process.Start(new ProcessStartInfo("mono", "MobileSyncService.exe")
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            try
            {
                var until = DateTime.Now.AddSeconds(90);
                while (DateTime.Now < until && !process.HasExited)
                {
                    lock (output) if (output.ToString().Contains(untilOutput)) break;
                    System.Threading.Thread.Sleep(200);
                }
                whileRunning?.Invoke(settings.XmlFile);
                Process.Start("kill", "-INT " + process.Id).WaitForExit();
                Assert.True(process.WaitForExit(30000), "the service did not stop");
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                lock (output) return output.ToString();
            }
            finally
            {
                if (!process.HasExited) process.Kill();
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }
    }
}
