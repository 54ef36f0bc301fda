// Local stand-in for the payment bank's AES128Bit library (not the real one): AES in ECB mode
// with PKCS7 padding, Base64 text; the key is the first keySize/8 bytes of SHA-256 of the
// UTF-8 key string.
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.toml.dp.util
{
    public class AES128Bit
    {
        public static string Encrypt(string text, string key, int keySize)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (ICryptoTransform t = Cipher(key, keySize).CreateEncryptor())
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
        }

        public static string Decrypt(string text, string key, int keySize)
        {
            byte[] data = Convert.FromBase64String(text);
            using (ICryptoTransform t = Cipher(key, keySize).CreateDecryptor())
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
        }

        private static Aes Cipher(string key, int keySize)
        {
            byte[] k = new byte[keySize / 8];
            using (SHA256 sha = SHA256.Create())
                Array.Copy(sha.ComputeHash(Encoding.UTF8.GetBytes(key)), k, k.Length);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = k;
            return aes;
        }
    }
}
