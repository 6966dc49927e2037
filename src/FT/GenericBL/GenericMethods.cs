using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FT.GenericBL
{
    public class GenericMethods
    {
        /// <summary>
        /// Encrypts a query string value with the key of Web.config; CommonMethods.Decryption(value, 512) turns it back.
        /// </summary>
        public static string EncryptQueryString(string strText)
        {
            // The random IV makes each call's text differ for the same value, so compare values
            // only after decrypting.
            return CryptoQueryStringHandler.Encrypt(strText, GenericConfigManager.CRYPTO_KEY, 512);
        }

        /// <summary>
        /// A value stored compressed (Base64 of its GZip bytes) back to its text.
        /// </summary>
        public static string UnCompress(string strCompressed)
        {
            // Text that is not Base64 throws FormatException; bytes that are not GZip fail when
            // read.
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(strCompressed)), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
