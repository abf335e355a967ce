namespace CYVENIA.Meteo.Container
{
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// AES-256 (CBC, PKCS7) of the settings file init.dat. The key and the IV are derived from a
    /// fixed text, so a file written by one run is read by the next.
    /// </summary>
    static class AesCryptographyService
    {
        static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("CYVENIA.Meteo.Container"));
        static readonly byte[] IV = MD5.Create().ComputeHash(Key);

        public static byte[] ToAes256(byte[] data)
        {
            using (Aes aes = Aes.Create())
                return aes.CreateEncryptor(Key, IV).TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] FromAes256(byte[] data)
        {
            using (Aes aes = Aes.Create())
                return aes.CreateDecryptor(Key, IV).TransformFinalBlock(data, 0, data.Length);
        }
    }
}
