/*
 * Hashes a byte array with SHA-1 and returns the 20-byte digest as 40 uppercase hex characters.
 * For example, a byte 0x0A becomes "0A".
 */
using System.Security.Cryptography;
using System.Text;

namespace com.belterel.utils.Extentions
{
    public static class ByteExtensions
    {
        public static string GetHashString(this byte[] pData)
        {
            var r = new StringBuilder();
            using (var sha1 = SHA1.Create())
            {
                foreach (var b in sha1.ComputeHash(pData))
                {
                    r.Append(b.ToString("X2"));
                }
            }
            return r.ToString();
        }
    }
}
