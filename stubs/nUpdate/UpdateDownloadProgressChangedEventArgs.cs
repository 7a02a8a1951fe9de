// Stand-in for the nUpdate library, NOT the real one: the download progress that
// UpdateManager.DownloadPackagesAsync reports.

namespace nUpdate.UpdateEventArgs
{
    public class UpdateDownloadProgressChangedEventArgs
    {
        public UpdateDownloadProgressChangedEventArgs(float percentage)
        {
            Percentage = percentage;
        }

        /// <summary>Progress of all packages' download together, 0 to 100.</summary>
        public float Percentage { get; }
    }
}
