using System;
using System.Runtime.CompilerServices;
using Xunit;

// The stand-ins are servers in this process and the sync keeps static state: run one test class at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace MobileSyncService.Tests
{
    internal static class HttpListenerWarmUp
    {
        /// <summary>
        /// PreMailer (the CSS tests) registers the code pages encoding provider for the whole process, after which Mono's
        /// HttpListener, which the Baikal and company service stand-ins use in this process, fails to set up its URI
        /// builder: set it up before any test runs.
        /// </summary>
        [ModuleInitializer]
        internal static void Run()
        {
            var builder = typeof(System.Net.HttpListener).Assembly.GetType("System.Net.HttpListenerRequestUriBuilder");
            if (builder != null)
                RuntimeHelpers.RunClassConstructor(builder.TypeHandle);
        }
    }
}
