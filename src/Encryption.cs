using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Encrypts the registration fields of config.xml. The text is AES encrypted with a key derived
    /// from the pass phrase and a random IV, signed with an HMAC and written as Base64, so that it
    /// fits the XML. DecryptString throws on any text that EncryptString did not write.
    /// </summary>
    public static class Encryption
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("PersonalOfficeMailer.config");
        private const int Iterations = 10000;
        private const int IvLength = 16;
        private const int MacLength = 32;

        public static string EncryptString(string text, string passPhrase)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(passPhrase, 0);
                aes.GenerateIV();
                byte[] data;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    data = aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                }
                return Convert.ToBase64String(data.Concat(Mac(data, passPhrase)).ToArray());
            }
        }

        public static string DecryptString(string text, string passPhrase)
        {
            // Throws FormatException on text that is no Base64.
            byte[] all = Convert.FromBase64String(text);
            if (all.Length < IvLength + 16 + MacLength)
            {
                throw new CryptographicException("Der Text ist nicht verschlüsselt.");
            }
            byte[] data = all.Take(all.Length - MacLength).ToArray();
            if (!Mac(data, passPhrase).SequenceEqual(all.Skip(data.Length)))
            {
                throw new CryptographicException("Der verschlüsselte Text ist ungültig.");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(passPhrase, 0);
                aes.IV = data.Take(IvLength).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength));
                }
            }
        }

        private static byte[] Mac(byte[] data, string passPhrase)
        {
            using (HMACSHA256 hmac = new HMACSHA256(DeriveKey(passPhrase, 32)))
            {
                return hmac.ComputeHash(data);
            }
        }

        /// <summary>
        /// Bytes 0 to 31 of the derived material are the AES key, bytes 32 to 63 the HMAC key.
        /// </summary>
        private static byte[] DeriveKey(string passPhrase, int offset)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(passPhrase, Salt, Iterations))
            {
                return derive.GetBytes(64).Skip(offset).Take(32).ToArray();
            }
        }
    }
}
