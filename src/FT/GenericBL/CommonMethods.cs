namespace FT.GenericBL
{
    public class CommonMethods
    {
        /// <summary>
        /// Decrypts a value of GenericMethods.EncryptQueryString; nKeySize is the size in bits of the key
        /// material that the cipher derives from the key of Web.config (512 on both sides).
        /// </summary>
        public static string Decryption(string strCipherText, int nKeySize)
        {
            // Throws CryptographicException for a changed or foreign value, and FormatException
            // for text that is not Base64.
            return CryptoQueryStringHandler.Decrypt(strCipherText, GenericConfigManager.CRYPTO_KEY, nKeySize);
        }
    }
}
