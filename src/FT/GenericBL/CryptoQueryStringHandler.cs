using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    /// <summary>
    /// The query string cipher: AES, its text in Base64 of the IV, the cipher text and their HMAC-SHA256.
    /// </summary>
    public class CryptoQueryStringHandler
    {
        /// <summary>
        /// The salt is fixed, so a key always derives the same AES and HMAC keys and either side
        /// can read the other's values.
        /// </summary>
        private static readonly byte[] SALT = Encoding.ASCII.GetBytes("FT.GenericBL");
        private const int IV_SIZE = 16;
        private const int MAC_SIZE = 32;

        /// <summary>
        /// The collection as one query string (name=value&amp;...), encrypted with the key given.
        /// </summary>
        public static string EncryptQueryStrings(NameValueCollection collQueryStrings, string strKey)
        {
            // Names and values are joined unencoded; an empty collection encrypts the empty
            // string.
            return Encrypt(string.Join("&", collQueryStrings.AllKeys.Select(strName => strName + "=" + collQueryStrings[strName])), strKey, 512);
        }

        internal static string Encrypt(string strText, string strKey, int nKeySize)
        {
            byte[] arrText = Encoding.UTF8.GetBytes(strText);
            byte[] arrMacKey;
            using (Aes aes = CreateAes(strKey, nKeySize, out arrMacKey))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            using (HMACSHA256 hmac = new HMACSHA256(arrMacKey))
            {
                // The layout is IV (16 bytes), cipher text, then MAC (32). For example, 5 bytes of
                // text pad to one 16-byte block, which gives 64 bytes and 88 Base64 characters.
                byte[] arrCipher = aes.IV.Concat(encryptor.TransformFinalBlock(arrText, 0, arrText.Length)).ToArray();
                return Convert.ToBase64String(arrCipher.Concat(hmac.ComputeHash(arrCipher)).ToArray());
            }
        }

        internal static string Decrypt(string strCipherText, string strKey, int nKeySize)
        {
            byte[] arrCipher = Convert.FromBase64String(strCipherText);
            byte[] arrMacKey;
            using (Aes aes = CreateAes(strKey, nKeySize, out arrMacKey))
            using (HMACSHA256 hmac = new HMACSHA256(arrMacKey))
            {
                int nLength = arrCipher.Length - MAC_SIZE;
                // Data too short for an IV and MAC, or a MAC that differs, fails before any
                // decrypting. OR-ing every XOR keeps the timing independent of where bytes differ.
                if (nLength < IV_SIZE || hmac.ComputeHash(arrCipher, 0, nLength).Select((b, i) => b ^ arrCipher[nLength + i]).Aggregate(0, (nDiff, n) => nDiff | n) != 0)
                {
                    throw new CryptographicException("The query string value was not made with this key or was changed.");
                }
                aes.IV = arrCipher.Take(IV_SIZE).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(arrCipher, IV_SIZE, nLength - IV_SIZE));
                }
            }
        }

        /// <summary>
        /// nKeySize bits are derived from the key: the first half is the AES key, the second the HMAC-SHA256 key
        /// (512: AES-256). The IV is new and random for each message.
        /// </summary>
        private static Aes CreateAes(string strKey, int nKeySize, out byte[] arrMacKey)
        {
            byte[] arrKeyBits;
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(strKey, SALT, 1000))
            {
                arrKeyBits = derive.GetBytes(nKeySize / 8);
            }
            Aes aes = Aes.Create();
            // This is 32 bytes for 512. Aes accepts only 16, 24 or 32, so nKeySize must be 256,
            // 384 or 512.
            aes.Key = arrKeyBits.Take(nKeySize / 16).ToArray();
            arrMacKey = arrKeyBits.Skip(nKeySize / 16).ToArray();
            return aes;
        }
    }
}
