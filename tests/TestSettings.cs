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
        /// builder: set it up before any test runs. That provider also asks Windows for the system code page, which Mono
        /// lacks, so <c>Encoding.GetEncoding(0)</c> (the INI reader) is answered first with Mono's default.
        /// </summary>
        [ModuleInitializer]
        internal static void Run()
        {
            var builder = typeof(System.Net.HttpListener).Assembly.GetType("System.Net.HttpListenerRequestUriBuilder");
            if (builder != null)
                RuntimeHelpers.RunClassConstructor(builder.TypeHandle);
            System.Text.Encoding.RegisterProvider(new SystemCodePage());
        }

        private sealed class SystemCodePage : System.Text.EncodingProvider
        {
            public override System.Text.Encoding GetEncoding(int codepage) => codepage == 0 ? System.Text.Encoding.Default : null;

            public override System.Text.Encoding GetEncoding(string name) => null;
        }
    }
}
