// Stand-in for the Topshelf service host library, NOT the real one: only the types that the code of
// MobileSyncService uses (MobileSyncServiceStarter implements ServiceControl, Updater calls
// HostControl.Stop()), written from those callers.

namespace Topshelf
{
    /// <summary>A service the host starts and stops. Return false to report failure.</summary>
    public interface ServiceControl
    {
        bool Start(HostControl hostControl);
        bool Stop(HostControl hostControl);
    }

    /// <summary>Handed to the service; Stop() asks the host to stop the service (any thread).</summary>
    public interface HostControl
    {
        void Stop();
    }

    /// <summary>What HostFactory.Run returns.</summary>
    public enum TopshelfExitCode
    {
        Ok = 0,
        /// <summary>Start or Stop returned false or threw.</summary>
        ServiceFailed = 1,
    }
}
