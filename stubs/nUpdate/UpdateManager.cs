// Stand-in for the nUpdate library, NOT the real one: the UpdateManager as MobileSyncService's Updater.cs
// uses it, written from that caller. It really searches, downloads, validates and installs, in its own format:
//
// Update configuration: UTF-8 JSON at the URI given to the constructor, fetched with WebRequest (so
// WebRequest.DefaultWebProxy applies: on Mono the http_proxy / no_proxy variables or <defaultProxy> in the
// app's .config):
//   { "packages": [
//       { "version": "1.2.3.0",                  // the version the package brings (System.Version syntax)
//         "url": "MobileSync-1.2.3.0.zip",       // absolute, or relative to the configuration's URI
//         "size": 123456,                        // its length in bytes (0 or absent: not checked)
//         "signature": "base64..." } ] }         // RSA, PKCS#1 v1.5, SHA-512 over the package's bytes
// The signature is made with the private half of the RSA public key (.NET XML <RSAKeyValue>) passed to the
// constructor. A package is a zip whose entries are extracted over the application's folder.
// Packages newer than the running version (currentVersion, else the entry assembly's) are kept, oldest first;
// all are downloaded (to %TEMP%/nUpdate/<product>/) and validated, and the newest is installed.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;
using nUpdate.UpdateEventArgs;

namespace nUpdate.Updating
{
    public class UpdateManager
    {
        private readonly Uri _configurationUri;
        private readonly string _publicKey;
        private readonly UpdateVersion _currentVersion;
        private readonly string _productName;
        private List<UpdatePackageEntry> _packages = new List<UpdatePackageEntry>();
        private bool _validated;

        [MethodImpl(MethodImplOptions.NoInlining)] // so that GetCallingAssembly is the caller's
        public UpdateManager(Uri updateConfigurationFileUri, string publicKey, CultureInfo languageCulture = null,
            UpdateVersion currentVersion = null, string productName = null)
        {
            if (string.IsNullOrWhiteSpace(publicKey)) throw new ArgumentNullException(nameof(publicKey));
            _configurationUri = updateConfigurationFileUri ?? throw new ArgumentNullException(nameof(updateConfigurationFileUri));
            _publicKey = publicKey;
            var application = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName();
            _currentVersion = currentVersion ?? new UpdateVersion(application.Version);
            _productName = string.IsNullOrWhiteSpace(productName) ? application.Name : productName;
        }

        /// <summary>Arguments handled before and after the installation (recorded in <see cref="ExecutedArguments"/>).</summary>
        public List<UpdateArgument> Arguments { get; } = new List<UpdateArgument>();

        /// <summary>Where InstallPackage extracts the package: the application's folder unless a subclass changes it.</summary>
        protected string InstallDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The arguments InstallPackage went through, in order.</summary>
        protected List<UpdateArgument> ExecutedArguments { get; } = new List<UpdateArgument>();

        private string DownloadDirectory
        {
            get
            {
                var name = new string(_productName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
                return Path.Combine(Path.GetTempPath(), "nUpdate", name);
            }
        }

        /// <summary>Ends the application after an installation.</summary>
        public virtual void TerminateApplication() => Environment.Exit(0);

        /// <summary>Reads the update configuration; true when it lists a package newer than the running version.</summary>
        public async Task<bool> SearchForUpdatesAsync()
        {
            _packages = new List<UpdatePackageEntry>();
            _validated = false;

            UpdateConfiguration configuration;
            using (var response = await WebRequest.Create(_configurationUri).GetResponseAsync().ConfigureAwait(false))
            using (var stream = response.GetResponseStream())
            {
                var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer).ConfigureAwait(false);
                buffer.Position = 0;
                configuration = (UpdateConfiguration)new DataContractJsonSerializer(typeof(UpdateConfiguration)).ReadObject(buffer);
            }

            var newer = new List<UpdatePackageEntry>();
            foreach (var package in configuration?.Packages ?? new List<UpdatePackageEntry>())
            {
                if (package == null || string.IsNullOrWhiteSpace(package.Version) || string.IsNullOrWhiteSpace(package.Url))
                    throw new InvalidDataException("An update package entry lacks its version or url: " + _configurationUri);
                package.ParsedVersion = new UpdateVersion(package.Version);
                package.PackageUri = new Uri(_configurationUri, package.Url.Trim());
                if (package.ParsedVersion.CompareTo(_currentVersion) > 0) newer.Add(package);
            }

            _packages = newer.OrderBy(p => p.ParsedVersion).ToList();
            return _packages.Count > 0;
        }

        /// <summary>Downloads every newer package to the product's temp folder, reporting 0..100 %.</summary>
        public async Task DownloadPackagesAsync(IProgress<UpdateDownloadProgressChangedEventArgs> progress)
        {
            if (_packages.Count == 0) throw new InvalidOperationException("No update to download: call SearchForUpdatesAsync first.");
            _validated = false;
            Directory.CreateDirectory(DownloadDirectory);
            progress?.Report(new UpdateDownloadProgressChangedEventArgs(0f));

            // Weighted by bytes when the configuration gives every size, else package by package.
            long total = _packages.All(p => p.Size > 0) ? _packages.Sum(p => p.Size) : 0, received = 0;
            var buffer = new byte[81920];
            for (int i = 0; i < _packages.Count; i++)
            {
                var package = _packages[i];
                package.LocalPath = null;
                string path = Path.Combine(DownloadDirectory, package.ParsedVersion + ".zip");
                using (var response = await WebRequest.Create(package.PackageUri).GetResponseAsync().ConfigureAwait(false))
                using (var source = response.GetResponseStream())
                using (var target = File.Create(path))
                {
                    long length = response.ContentLength > 0 ? response.ContentLength : package.Size;
                    long done = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                        done += read;
                        received += read;
                        double part = length > 0 ? Math.Min(1.0, (double)done / length) : 0.0;
                        double percent = total > 0 ? Math.Min(100.0, received * 100.0 / total) : (i + part) * 100.0 / _packages.Count;
                        progress?.Report(new UpdateDownloadProgressChangedEventArgs((float)percent));
                    }
                }
                package.LocalPath = path;
            }

            progress?.Report(new UpdateDownloadProgressChangedEventArgs(100f));
        }

        /// <summary>True when every downloaded package's signature matches the public key.</summary>
        public bool ValidatePackages()
        {
            _validated = _packages.Count > 0 && _packages.All(p => ReadIfValid(p) != null);
            return _validated;
        }

        /// <summary>Extracts the newest validated package over the application's folder, then terminates the application.</summary>
        public void InstallPackage()
        {
            if (!_validated) throw new InvalidOperationException("The packages are not validated: ValidatePackages must return true first.");
            var newest = _packages[_packages.Count - 1];
            // Extract from the very bytes whose signature was checked, so the file can't change in between.
            byte[] bytes = ReadIfValid(newest) ?? throw new InvalidOperationException("Package " + newest.ParsedVersion + " changed after validation.");

            Execute(UpdateArgumentExecutionOptions.BeforeInstallation);
            Extract(bytes, InstallDirectory);
            Execute(UpdateArgumentExecutionOptions.AfterInstallation);

            _validated = false;
            foreach (var package in _packages.Where(p => p.LocalPath != null)) File.Delete(package.LocalPath);
            TerminateApplication();
        }

        private void Execute(UpdateArgumentExecutionOptions when)
        {
            foreach (var argument in Arguments.Where(a => a != null && a.ExecutionOptions == when))
            {
                Trace.TraceInformation("nUpdate stand-in: update argument " + argument);
                ExecutedArguments.Add(argument);
            }
        }

        private byte[] ReadIfValid(UpdatePackageEntry package)
        {
            if (package.LocalPath == null || !File.Exists(package.LocalPath) || string.IsNullOrWhiteSpace(package.Signature)) return null;
            try
            {
                byte[] data = File.ReadAllBytes(package.LocalPath);
                if (package.Size > 0 && data.Length != package.Size) return null;
                using (var rsa = new RSACryptoServiceProvider { PersistKeyInCsp = false })
                {
                    rsa.FromXmlString(_publicKey);
                    return rsa.VerifyData(data, "SHA512", Convert.FromBase64String(package.Signature.Trim())) ? data : null;
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is IOException || e is UnauthorizedAccessException)
            {
                Trace.TraceWarning("nUpdate stand-in: package " + package.ParsedVersion + " not valid: " + e.Message);
                return null;
            }
        }

        private static void Extract(byte[] zipBytes, string directory)
        {
            string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            using (var zip = new ZipArchive(new MemoryStream(zipBytes), ZipArchiveMode.Read))
            {
                foreach (var entry in zip.Entries)
                {
                    string name = entry.FullName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
                    string target = Path.GetFullPath(Path.Combine(root, name));
                    if (!target.StartsWith(root, comparison))
                        throw new InvalidDataException("Package entry '" + entry.FullName + "' lies outside the install folder.");
                    if (name.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
