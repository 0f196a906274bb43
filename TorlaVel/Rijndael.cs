using System;
using System.Security.Cryptography;
using System.Text;

namespace TorlaVel
{
    /// <summary>
    /// The program's one symmetric cipher (Rijndael, Base64 text): passwords, user checksums and the
    /// stored connection strings and engines go through it. The same text always gives the same
    /// cipher text, so stored values can be compared encrypted.
    /// </summary>
    public sealed class Rijndael
    {
        public static Rijndael Instance { get; } = new Rijndael();

        private readonly byte[] key;
        private readonly byte[] iv;

        private Rijndael()
        {
            using (var derive = new Rfc2898DeriveBytes("TorlaVel", Encoding.ASCII.GetBytes("TorlaVel.Rijndael"), 1000))
            {
                key = derive.GetBytes(32);
                iv = derive.GetBytes(16);
            }
        }

        public string Encrypt(string plainText) => Convert.ToBase64String(Transform(true, Encoding.UTF8.GetBytes(plainText)));

        public string Decrypt(string cipherText) => Encoding.UTF8.GetString(Transform(false, Convert.FromBase64String(cipherText)));

        private byte[] Transform(bool encrypt, byte[] data)
        {
            using (var rijndael = new RijndaelManaged { Key = key, IV = iv })
            using (ICryptoTransform transform = encrypt ? rijndael.CreateEncryptor() : rijndael.CreateDecryptor())
                return transform.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
