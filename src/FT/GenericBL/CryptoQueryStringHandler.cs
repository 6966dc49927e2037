using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    /// <summary>
    /// The query string cipher: AES, its text in Base64.
    /// </summary>
    public class CryptoQueryStringHandler
    {
        private static readonly byte[] SALT = Encoding.ASCII.GetBytes("FT.GenericBL");

        /// <summary>
        /// The collection as one query string (name=value&amp;...), encrypted with the key given.
        /// </summary>
        public static string EncryptQueryStrings(NameValueCollection collQueryStrings, string strKey)
        {
            return Encrypt(string.Join("&", collQueryStrings.AllKeys.Select(strName => strName + "=" + collQueryStrings[strName])), strKey, 512);
        }

        internal static string Encrypt(string strText, string strKey, int nKeySize)
        {
            byte[] arrText = Encoding.UTF8.GetBytes(strText);
            using (Aes aes = CreateAes(strKey, nKeySize))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(arrText, 0, arrText.Length));
            }
        }

        internal static string Decrypt(string strCipherText, string strKey, int nKeySize)
        {
            byte[] arrCipher = Convert.FromBase64String(strCipherText);
            using (Aes aes = CreateAes(strKey, nKeySize))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(arrCipher, 0, arrCipher.Length));
            }
        }

        /// <summary>
        /// nKeySize bits are derived from the key: the first half is the AES key, the next 128 bits the IV
        /// (512: AES-256).
        /// </summary>
        private static Aes CreateAes(string strKey, int nKeySize)
        {
            byte[] arrKeyBits;
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(strKey, SALT, 1000))
            {
                arrKeyBits = derive.GetBytes(nKeySize / 8);
            }
            Aes aes = Aes.Create();
            aes.Key = arrKeyBits.Take(nKeySize / 16).ToArray();
            aes.IV = arrKeyBits.Skip(nKeySize / 16).Take(16).ToArray();
            return aes;
        }
    }
}
