// Stand-in for the Topshelf service host library, NOT the real one: only the configurator members
// that Program.cs of MobileSyncService calls inside HostFactory.Run. There is no Windows service
// control manager here, so RunAsLocalSystem/StartAutomatically only record the choice.

using System;

namespace Topshelf
{
    /// <summary>Passed to the service factory given to HostConfigurator.Service.</summary>
    public sealed class HostSettings
    {
        internal HostSettings(string serviceName) { ServiceName = serviceName; }
        public string ServiceName { get; }
    }

    /// <summary>Collects the configuration inside HostFactory.Run(config => ...).</summary>
    public sealed class HostConfigurator
    {
        internal string ServiceName = "service";
        internal string DisplayName;
        internal string Description;
        internal bool LocalSystem;
        internal bool AutoStart;
        internal Func<HostSettings, ServiceControl> Factory;

        internal HostConfigurator() { }

        public void SetServiceName(string name) { ServiceName = name; }
        public void SetDisplayName(string name) { DisplayName = name; }
        public void SetDescription(string description) { Description = description; }

        /// <summary>Registers the factory that creates the service when the host runs.</summary>
        public void Service<T>(Func<HostSettings, T> factory) where T : class, ServiceControl
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            Factory = settings => factory(settings);
        }

        public void RunAsLocalSystem() { LocalSystem = true; }
        public void StartAutomatically() { AutoStart = true; }
    }
}
