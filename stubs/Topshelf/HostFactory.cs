// Stand-in for the Topshelf service host library, NOT the real one: HostFactory.Run hosts the service
// in the console. It creates the service, calls Start, waits for Ctrl+C, SIGINT/SIGTERM (via Mono.Posix
// when present) or HostControl.Stop(), then calls Stop and returns the exit code.

using System;
using System.Reflection;
using System.Threading;

namespace Topshelf
{
    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            if (configure == null) throw new ArgumentNullException(nameof(configure));
            var config = new HostConfigurator();
            configure(config);
            if (config.Factory == null)
                throw new InvalidOperationException("No service configured: call Service<T>(factory) inside HostFactory.Run.");

            var name = config.ServiceName;
            var host = new ConsoleHostControl();
            ServiceControl service;
            try
            {
                service = config.Factory(new HostSettings(name));
                if (service == null) throw new InvalidOperationException("The service factory returned null.");
                if (!service.Start(host))
                {
                    Console.WriteLine($"[Topshelf stand-in] Service '{name}' failed to start.");
                    return TopshelfExitCode.ServiceFailed;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[Topshelf stand-in] Service '{name}' failed to start: {ex.Message}");
                return TopshelfExitCode.ServiceFailed;
            }

            ConsoleCancelEventHandler onCancel = (s, e) => { e.Cancel = true; host.Request("Ctrl+C"); };
            Console.CancelKeyPress += onCancel;
            var unwatchSignals = WatchSignals(host);
            Console.WriteLine($"[Topshelf stand-in] Service '{name}' started; press Ctrl+C to stop.");
            try
            {
                host.Stopped.WaitOne();
            }
            finally
            {
                Console.CancelKeyPress -= onCancel;
                unwatchSignals?.Invoke();
            }

            // Printed before Stop: a service's Stop may end the process (Environment.Exit).
            Console.WriteLine($"[Topshelf stand-in] Service '{name}' stopping ({host.Reason}).");
            try
            {
                return service.Stop(host) ? TopshelfExitCode.Ok : TopshelfExitCode.ServiceFailed;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[Topshelf stand-in] Service '{name}' failed to stop: {ex.Message}");
                return TopshelfExitCode.ServiceFailed;
            }
        }

        // Mono only: waits for SIGINT/SIGTERM on a background thread with Mono.Unix.UnixSignal (loaded by
        // reflection, as the net48 reference assemblies lack Mono.Posix); Mono raises CancelKeyPress only
        // when stdin is a terminal. Returns the clean-up, or null where Mono.Posix is unavailable.
        static Action WatchSignals(ConsoleHostControl host)
        {
            try
            {
                var asm = Assembly.Load("Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
                var signumType = asm.GetType("Mono.Unix.Native.Signum", true);
                var signalType = asm.GetType("Mono.Unix.UnixSignal", true);
                var names = new[] { "SIGINT", "SIGTERM" };
                var signals = Array.CreateInstance(signalType, names.Length);
                for (int i = 0; i < names.Length; i++)
                    signals.SetValue(Activator.CreateInstance(signalType, Enum.Parse(signumType, names[i])), i);
                var waitAny = signalType.GetMethod("WaitAny", new[] { signals.GetType(), typeof(int) });
                var thread = new Thread(() =>
                {
                    try
                    {
                        while (!host.Stopped.WaitOne(0))
                        {
                            var i = (int)waitAny.Invoke(null, new object[] { signals, 250 });
                            if (i >= 0 && i < names.Length) { host.Request(names[i]); break; }
                        }
                    }
                    catch (Exception) { } // disposed after the host stopped
                }) { IsBackground = true, Name = "Topshelf stand-in signals" };
                thread.Start();
                return () => { foreach (IDisposable d in signals) d.Dispose(); };
            }
            catch (Exception)
            {
                return null;
            }
        }

        sealed class ConsoleHostControl : HostControl
        {
            internal readonly ManualResetEvent Stopped = new ManualResetEvent(false);
            internal volatile string Reason;

            public void Stop() { Request("HostControl.Stop"); }

            internal void Request(string reason)
            {
                if (Reason == null) Reason = reason;
                Stopped.Set();
            }
        }
    }
}
