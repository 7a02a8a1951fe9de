using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeNia;

namespace MobileSyncService.Tests.Service
{
    [Collection("JobWorker")]
    public class UpdaterTests
    {
        /// <summary>
        /// Answers the updater's requests for its fixed update host, reached as this machine's web proxy
        /// </summary>
        private sealed class UpdateHost : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Dictionary<string, byte[]> _files;
            public List<string> Requested { get; } = new List<string>();
            public int Port => ((IPEndPoint) _listener.LocalEndpoint).Port;

            public UpdateHost(Dictionary<string, byte[]> files)
            {
                _files = files;
                _listener.Start();
                new Thread(Serve) {IsBackground = true}.Start();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (var client = _listener.AcceptTcpClient())
                        using (var stream = client.GetStream())
                        {
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            var url = reader.ReadLine().Split(' ')[1];
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            lock (Requested) Requested.Add(url);
                            var found = _files.TryGetValue(url, out var body);
                            body = body ?? new byte[0];
                            var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
                catch (Exception) { }
            }

            public void Dispose() => _listener.Stop();
        }

        private const string Config = "http://updates.example/download/update/mobileSync/updates.json";
        private const string Package = "http://updates.example/download/update/mobileSync/MobileSync-99.0.0.0.zip";

        private static byte[] Zip()
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("updated-by-test.txt").Open()))
                    writer.Write("new version");
                return ms.ToArray();
            }
        }

        private static void RunUpdater(UpdateHost host)
        {
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy($"http://127.0.0.1:{host.Port}");
            try
            {
                Updater.Do().Wait(TimeSpan.FromSeconds(60));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void ANewerVersionIsDownloadedButNotInstalledWhenItsSignatureDoesNotMatchTheKey()
        {
            var zip = Zip();
            string signature;
            using (var otherKey = new RSACryptoServiceProvider(2048))
                signature = Convert.ToBase64String(otherKey.SignData(zip, "SHA512"));
            var config = $"{{\"packages\":[{{\"version\":\"99.0.0.0\",\"url\":\"MobileSync-99.0.0.0.zip\",\"size\":{zip.Length},\"signature\":\"{signature}\"}}]}}";

            using (var host = new UpdateHost(new Dictionary<string, byte[]> {{Config, Encoding.UTF8.GetBytes(config)}, {Package, zip}}))
            {
                RunUpdater(host);
                Assert.Equal(new[] {Config, Package}, host.Requested);
            }
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updated-by-test.txt")));
        }

        [Fact]
        public void NoPackageIsFetchedWhenTheRunningVersionIsTheNewest()
        {
            var config = "{\"packages\":[{\"version\":\"0.0.1.0\",\"url\":\"MobileSync-0.0.1.0.zip\",\"size\":0,\"signature\":\"\"}]}";
            using (var host = new UpdateHost(new Dictionary<string, byte[]> {{Config, Encoding.UTF8.GetBytes(config)}}))
            {
                RunUpdater(host);
                Assert.Equal(new[] {Config}, host.Requested);
            }
        }
    }
}
