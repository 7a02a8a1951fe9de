/*
 * Checks for, downloads, validates and installs a self-update of the service with nUpdate.
 * GetUpdater builds a ServiceUpdateManager from the fixed configuration address, the embedded RSA
 * public key, English culture and the ServiceName that Program sets. Do runs the steps in order
 * and returns at the first one that finds nothing, fails validation or throws. After installing,
 * Do stops the Topshelf host through the HostControl kept by MobileSyncServiceStarter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using NLog;
using nUpdate.Updating;

namespace ZalmeNia
{
    public class Updater
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// RSA public key in XML form, handed to the update manager for checking package
        /// signatures.
        /// </summary>
        private const string publicKey = @"<RSAKeyValue><Modulus>x/FhtzFQCoBKZYsAkmD13aOrSGTGPMnd0RfKrOQCULXEWHOdvp10k0W5qo0RhTM4XWMUZKuW1BcWPHXqLBL23ad5i9/9L7/pLo/TCrD/ebARI3pKP7KAnjlXzY6ft0v3VSmasKvLkwWg1U/aRsfzIftEv/8nakTmIuYBEHNqd89LZtMWvZiv3h6ZtfEyMK30vzxP3YIN5FPD8mTNAtYEj8eyL0E/W0mfW4q3DQW+s9yxxd5MmztS6p9+tkvQj+VnMtATxyTCZCq0nwtK+ocHNwKGfBIsg0HewtucNGqSBpxqQki7NBQrvCGSoAzfR9YyytvDEhZ0Q/wUlXFNflLRKjcIm+zL6LnfypZZZEjp28aAicc4pdXtCRqYCTjjXJOQm2HbF/OzPNiZfurAnc/rOTh5k060PmzNwlteH8SEpMRl0C6wZQpLley2Ojn499ZUDtuiLVMs40uWarqauMmXlAhsaVUGQpq3g8jCqQgE4zl/aQEoJ9KQlJGdj104uUPH3UIGvuAIVT+VaaCDiCyVpYj5lM7RvOdNcLm/AXvNiND7TcyjBmDqGMyCW9fNTdEkN9MT67gMarVjBoS3p1bWxwNiL+EmAsUh2TVM9pwo/pS/4s59HbzBJ9VJ26f4R7TDq7/6wExno1T7QcGHfUMq59VMJgmpV8r9foIl4UnA6tc/gW2nhXlVPEkrRHaT94jsKWiIutDsUHRZtmDSm5h43VFPzumya2WgimQrg5gMyObHhmKJCpROX8d6TthlzOQT8dqKrTTmLM834xagNJH2Fj4iGcxmDBWn3fX0AnLIx29MlmPV0fZtXThQc/XPLfXHqSY7c3QSXBfex7J6yC+d2H5Tc1H7HF85iiVSYgC8afIj9QMvf3Lhyh5sDKgP37NBBj7xw+kyp/NVh2lfCqD2JBH+FsNWaIT2eZPe4s+Z2hDdMK1fseqzq8wfccpCE0NQDUKLnaAe0uyQR76EUi51m/iUjzYoYM3IFi12AIMmH5/0ZYbJno0xpy18nS7b7C6WAmyfkrfEgkpwy6p02HBOCB9WjqItxoMjFPQM+kMS2a2o9pTb1+10ipe/IUvdi7WeKI7W1wVJVfZ/1In50uVgRmcdjfZv9Kw2jzVYZMsFG1b98AE3gA1ZpUt9nZLXHITjYWhpBN2f/m7PNKf99zYi+x1B1nsasjOfQnDqPeRuKQaCRoq/wQzgclH4bms7DisdujOvWpAdkpqRUX1feJPJ7jPM8VV2+156XxpvaFDrgfpCIcEd/yz8EnRCrDpfpzqVzbYOAHb0Tf8ktHn7SYxIAH4bFSlRe4iJM+FlHm0w6C7c87MurluaBR9u/NNPqu42j3mlpnAfuVOVjcFPRrOm2Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Assigned in Main before the host starts; null until then.
        /// </summary>
        public static string ServiceName { get; set; } = null;

        public static ServiceUpdateManager GetUpdater()
        {
            try
            {
                // Constructor errors are logged as fatal, and null is returned so Do can skip the
                // whole update.
                return new ServiceUpdateManager(new Uri("http://updates.example/download/update/mobileSync/updates.json"),
                   publicKey, new CultureInfo("en"), null, Updater.ServiceName);
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex);
            }

            return null;
        }

        public static async Task Do()
        {
            var manager = GetUpdater();

            if (manager == null)
            {
                return;
            }

            var progress = new Progress<nUpdate.UpdateEventArgs.UpdateDownloadProgressChangedEventArgs>();
            // Captured by the handler so that only changes in the whole-number percentage are
            // logged; for example, 12.3 and 12.8 both truncate to 12 and give one line.
            int oldPercent = -1;
            progress.ProgressChanged += (o, value) =>
            {
                int percentage = (int)value.Percentage;

                if (percentage != oldPercent)
                {
                    Logger.Trace($"download package.... {percentage} %");
                    oldPercent = percentage;
                }
            };

            try
            {
                // Search for updates with the UpdateManager instance.

                Logger.Info("search for updates");
                // Each later step runs only when this search reports an update.
                var updateFound = await manager.SearchForUpdatesAsync();

                if (!updateFound)
                {
                    Logger.Info("no updates found");
                    return;
                }

                // Download the packages by using its instance of IEnumerable<UpdatePackage>.
                Logger.Info("downloading updates");
                await manager.DownloadPackagesAsync(progress);

                // Check whether all file hashes are equal by using the UpdateManager's method.
                Logger.Info("validating package");
                // An invalid package stops the process here, before anything is installed.
                bool packageValid = manager.ValidatePackages();

                if (!packageValid)
                {
                    Logger.Error("package is not valid!!");
                    return;
                }

                Logger.Info("install package");
                // The "start" argument is registered for both the before-installation and the
                // after-installation phase.
                manager.Arguments.Add(new UpdateArgument("start", UpdateArgumentExecutionOptions.BeforeInstallation));
                manager.Arguments.Add(new UpdateArgument("start", UpdateArgumentExecutionOptions.AfterInstallation));

                // Installieren
                manager.InstallPackage();
                // Stopping the host leads to MobileSyncServiceStarter.Stop, which ends the
                // process; ServiceUpdateManager's empty TerminateApplication leaves shutdown to
                // this call.
                Program.SyncServiceStarter.HostControl.Stop();
            }
            catch (Exception e)
            {
                // Any step's exception is logged here, and DoUpdate's finally block then lets the
                // worker start passes again.
                Logger.Error(e);
            }
        }
    }

    /// <summary>
    /// Subclass that changes only TerminateApplication, giving it an empty body, so the update
    /// manager's termination step does nothing and Do controls the shutdown through the host.
    /// </summary>
    public class ServiceUpdateManager : UpdateManager
    {
        /// <inheritdoc />
        public ServiceUpdateManager(Uri updateConfigurationFileUri, string publicKey, CultureInfo languageCulture = null, UpdateVersion currentVersion = null, string productName = null) :
            base(updateConfigurationFileUri, publicKey, languageCulture, currentVersion, productName)
        {
        }

        /// <inheritdoc />
        public override void TerminateApplication()
        {
            // nothing .. do nothing 
        }
    }
}
