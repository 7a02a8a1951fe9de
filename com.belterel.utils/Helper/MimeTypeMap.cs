using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;

namespace com.belterel.utils.Helper
{
    /// <summary>
    /// Maps extensions to mime types from a list file. Keys ignore case and always start with a
    /// dot.
    /// </summary>
    public static class MimeTypeMap
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static string SupportedMimeTypeListFile = "";

        private static readonly Dictionary<string, string> _mappings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Only the first call loads. Later calls return early, even with another path or after a
        /// missing file. Until then every lookup finds nothing.
        /// </summary>
        public static void Init(string pFFPath)
        {
            if (!string.IsNullOrEmpty(SupportedMimeTypeListFile)) { return; }
            SupportedMimeTypeListFile = Path.Combine(pFFPath, "system", "SupportedMimeTypes.list");

            BuildMappings();
        }

        static void BuildMappings()
        {
            try
            {
                if (!File.Exists(SupportedMimeTypeListFile))
                {
                    Logger.Warn("SupportedMimeTypeList not found");
                    return;
                }


                foreach (var row in File.ReadAllLines(SupportedMimeTypeListFile))
                {
                    // Each row is "ext1,ext2~mime/type". Rows without exactly one '~' are skipped.
                    var extDetailList = row.Split(new[] { '~' });
                    if (extDetailList.Length == 2)
                    {
                        var extList = extDetailList[0].Split(new[] { ',' });
                        var mimeType = extDetailList[1];


                        foreach (var extension in extList)
                        {
                            var extKey = extension;
                            if (!extKey.StartsWith("."))
                            {
                                extKey = "." + extension;
                            }
                            // The first row listing an extension wins; later duplicates are
                            // ignored.
                            if (!_mappings.ContainsKey(extKey))
                            {
                                _mappings.Add(extKey, mimeType);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "SupportedMimeTypeList not found");
            }
        }

        public static string[] GetFileExtensionsAsArray()
        {
            return _mappings.Keys.ToArray();
        }

        /// <summary>
        /// The leading dot is optional; unknown extensions return null.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            if (extension == null)
                throw new ArgumentNullException("extension");

            if (!extension.StartsWith("."))
                extension = "." + extension;

            string mime;

            return _mappings.TryGetValue(extension, out mime) ? mime : null;
        }

        public static string GetExtension(string mimeType)
        {
            if (mimeType == null)
                throw new ArgumentNullException("mimeType");

            if (mimeType.StartsWith("."))
                throw new ArgumentException("Requested mime type is not valid: " + mimeType);

            // Mime types compare ignoring case. When several extensions share a type, which one is
            // returned follows dictionary enumeration order.
            var pair = _mappings.FirstOrDefault(x => string.Equals(x.Value, mimeType, StringComparison.OrdinalIgnoreCase));

            // The default pair returned on no match has a null key.
            if (pair.Key != null && !string.IsNullOrEmpty(pair.Key))
                return pair.Key;

            throw new ArgumentException("Requested mime type is not registered: " + mimeType);
        }

        public static string[] GetKeys()
        {
            // Yields wildcard patterns such as "*.png".
            return _mappings.Keys.Select(ext => "*" + ext).ToArray();
        }
    }
}
