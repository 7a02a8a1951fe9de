/*
 * Writes image bytes into a folder as files named either by a caller-given name or by the SHA-1 of
 * the content, so identical data maps to one file that is written once. The bytes come from a
 * base64 string or a lazy delegate. They can be re-encoded as JPEG at reduced quality through
 * CompressImage, which looks up the GDI+ encoder by MIME type. A failure while writing returns
 * null and removes the file that was being created.
 */
using com.belterel.utils.Extentions;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace com.belterel.utils.Helper
{
    public static class ImageUtil
    {
        public const string FallbackMimeType = "image/jpeg";

        private static bool HasValidFileSize(FileInfo imageInfo, int maxMbSize = 2)
        {
            // A null FileInfo counts as valid. Otherwise the limit is maxMbSize mebibytes, so the
            // default of 2 allows up to 2,097,152 bytes.
            return imageInfo == null || imageInfo.Length <= maxMbSize * 1024 * 1024;
        }

        public static string CreateBase64StringFromFile(string pPath)
        {
            // The whole file is read into memory, and the resulting string is about four thirds of
            // the file size.
            return Convert.ToBase64String(File.ReadAllBytes(pPath));
        }

        public static string CreateTempImage(string baseFolder, string pBase64, string pFileExtension, bool pCompress = false, string pFilenameWithOutExtensions = "", string pPrefix = "")
        {
            // Decoding happens here, outside the later try block, so invalid base64 throws to the
            // caller instead of returning null.
            var data = Convert.FromBase64String(pBase64);
            return CreateTempImage(baseFolder, () => data, pFileExtension, pCompress, pFilenameWithOutExtensions, pPrefix);
        }

        public static string CreateTempImage(string baseFolder, Func<byte[]> pData, string pFileExtension, bool pCompress = false, string pFilenameWithOutExtensions = "", string pPrefix = "")
        {
            // Normalises the extension, so "png" and ".png" both give ".png". A null or empty
            // extension is kept, which produces a file without an extension.
            if (!string.IsNullOrEmpty(pFileExtension) && !pFileExtension.StartsWith("."))
            {
                pFileExtension = "." + pFileExtension;
            }
            if (pData == null) throw new Exception("pData must be set");

            if (pPrefix == null) pPrefix = string.Empty;
            if (pCompress)
            {
                // Compression always encodes JPEG, so the extension is forced to match whatever
                // was passed in.
                pFileExtension = ".jpeg";
            }

            var fileName = string.Empty;

            #region Hash File

            try
            {

                if (!Directory.Exists(baseFolder))
                {
                    Directory.CreateDirectory(baseFolder);
                }

                // With a fixed name, the delegate is called only if the file is missing, so the
                // data is not produced when it is already on disk. Without a fixed name, the data
                // must be read first to compute the hash.
                var isFixed = !string.IsNullOrEmpty(pFilenameWithOutExtensions);
                byte[] tempData = null;

                if (!isFixed)
                {
                    tempData = pData();
                }

                // The hash is taken from the uncompressed bytes, so the same source always maps to
                // the same name even with pCompress. For example, prefix "t_" yields t_ followed
                // by 40 hex characters and ".jpeg".
                var hashName = pPrefix + (isFixed ? pFilenameWithOutExtensions : tempData.GetHashString());
                fileName = Path.Combine(baseFolder, hashName + pFileExtension);

                // An existing file is reused as it is, even when a fixed name now comes with
                // different data.
                if (!File.Exists(fileName))
                {

                    if (tempData == null) tempData = pData();
                    if (pCompress)
                    {
                        tempData = CompressImage(tempData);
                    }
                    File.WriteAllBytes(fileName, tempData);
                }
                tempData = null;
            }
            #endregion
            catch (Exception)
            {
                // fileName is still empty if the failure happened before it was set, and
                // File.Exists is false for that case.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                return null;
            }

            return fileName;
        }

        /// <summary>
        /// Adjusts the quality of the image and returns the resulting byte[]. If there is an exception
        /// while processing the image, the input data is returned unchanged.
        /// </summary>
        public static byte[] CompressImage(byte[] pData, string pMimeType = null, int pQuality = 65)
        {
            if (pQuality < 0 || pQuality > 100) throw new ArgumentOutOfRangeException("quality must be between 0 and 100.");
            if (pData == null) throw new NullReferenceException("data cant be null");

            // Without a MIME type the output is JPEG, whatever the input format was.
            if (string.IsNullOrEmpty(pMimeType))
            {
                pMimeType = FallbackMimeType;
            }

            EncoderParameters eParams = new EncoderParameters(1);
            eParams.Param[0] = new EncoderParameter(Encoder.Quality, pQuality);

            // If saving fails, the input array itself is returned. Decoding errors from
            // Image.FromStream lie outside the try and still throw.
            var returnValue = pData;

            // Create a stream to work with and wrap it in a 'using' block.
            using (var msInput = new MemoryStream(pData))
            {
                // Load the input image from the stream.
                using (var img = Image.FromStream(msInput))
                {
                    try
                    {
                        // Save the image to the "output" memory stream. Make sure to specify the proper image format.
                        using (var msOutput = new MemoryStream())
                        {
                            // When no encoder matches the MIME type, GetEncoderInfo returns null,
                            // Save throws, and the original bytes are kept.
                            img.Save(msOutput, GetEncoderInfo(pMimeType), eParams);
                            returnValue = msOutput.ToArray();
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return returnValue;
        }

        private static ImageCodecInfo GetEncoderInfo(string pMimeType)
        {
            var encoders = ImageCodecInfo.GetImageEncoders();
            // The comparison is exact and case-sensitive, so "image/jpeg" matches but "image/jpg"
            // does not.
            return encoders.FirstOrDefault(x => x.MimeType == pMimeType);
        }
    }
}
