using System;
using System.Security.Cryptography;
using System.Text;

namespace Common.Client.Helpers
{
    public static class SecretHelper
    {
        /// <summary>
        /// Upper-case hex text of the SHA-256 of the data: always 64 characters.
        /// </summary>
        public static string ComputeSha256Hash(byte[] data)
        {
            return Convert.ToHexString(SHA256.HashData(data));
        }

        public static class UnattendedPassword
        {
            private const int NonceLength = 12;
            private const int TagLength = 16;

            /// <summary>
            /// AES-GCM under the SHA-256 of the key. The result is base64 text holding the nonce,
            /// the tag and the cipher text, so it can be stored as an INI value.
            /// </summary>
            public static string EncryptString(string key, string text)
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] result = new byte[NonceLength + TagLength + plain.Length];
                Span<byte> nonce = result.AsSpan(0, NonceLength);
                RandomNumberGenerator.Fill(nonce);

                using (var aes = new AesGcm(DeriveKey(key), TagLength))
                {
                    aes.Encrypt(nonce, plain, result.AsSpan(NonceLength + TagLength), result.AsSpan(NonceLength, TagLength));
                }
                return Convert.ToBase64String(result);
            }

            /// <summary>
            /// Throws CryptographicException when the cipher text was made under another key or
            /// was altered.
            /// </summary>
            public static string DecryptString(string key, string cipher)
            {
                byte[] data = Convert.FromBase64String(cipher);
                if (data.Length < NonceLength + TagLength)
                {
                    throw new CryptographicException("The cipher text is too short.");
                }

                byte[] plain = new byte[data.Length - NonceLength - TagLength];
                using (var aes = new AesGcm(DeriveKey(key), TagLength))
                {
                    aes.Decrypt(data.AsSpan(0, NonceLength), data.AsSpan(NonceLength + TagLength), data.AsSpan(NonceLength, TagLength), plain);
                }
                return Encoding.UTF8.GetString(plain);
            }

            private static byte[] DeriveKey(string key)
            {
                return SHA256.HashData(Encoding.UTF8.GetBytes(key));
            }
        }
    }
}
