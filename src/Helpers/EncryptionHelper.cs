using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FingerprintReader.Helpers
{
    /// <summary>
    /// AES with a key made from the application's passphrase and, for files, the file's name. The
    /// random IV is written before the encrypted bytes.
    /// </summary>
    public class EncryptionHelper
    {
        private const string Passphrase = "FingerprintReader";

        /// <summary>
        /// Encrypts a form value to Base64 text; an empty or unset value stays empty.
        /// </summary>
        public static string Encrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(value), string.Empty));
        }

        /// <summary>
        /// Reads back a value that Encrypt made, as the server does.
        /// </summary>
        public static string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(value), string.Empty));
        }

        /// <summary>
        /// Encrypts the data of a file that will be named fileName; only DecryptFile on a file of
        /// that name reads it back.
        /// </summary>
        public static byte[] EncryptFile(byte[] data, string fileName)
        {
            return Encrypt(data, fileName);
        }

        public static byte[] DecryptFile(string path)
        {
            return Decrypt(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        /// <summary>
        /// Zips the files under their names and encrypts the zip.
        /// </summary>
        public static byte[] PackageAndEncryptFiles(IEnumerable<Tuple<string, byte[]>> files)
        {
            using (var mem = new MemoryStream())
            {
                using (var zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files)
                    {
                        using (var entry = zip.CreateEntry(file.Item1).Open())
                        {
                            entry.Write(file.Item2, 0, file.Item2.Length);
                        }
                    }
                }

                return Encrypt(mem.ToArray(), string.Empty);
            }
        }

        private static Aes CreateAes(string salt)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Passphrase + salt));
            }
            return aes;
        }

        private static byte[] Encrypt(byte[] data, string salt)
        {
            using (var aes = CreateAes(salt))
            using (var encryptor = aes.CreateEncryptor())
            {
                return aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray();
            }
        }

        private static byte[] Decrypt(byte[] data, string salt)
        {
            using (var aes = CreateAes(salt))
            {
                aes.IV = data.Take(aes.IV.Length).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, aes.IV.Length, data.Length - aes.IV.Length);
                }
            }
        }
    }
}
