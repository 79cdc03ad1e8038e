/*
 * Encrypts bytes, streams and text with AES. Each result starts with a fresh random IV, and
 * decryption reads that IV back from the front. The AES key and the HMAC key are each derived
 * once, lazily, with PBKDF2 from a fixed passphrase and the shared Salt. Text ciphertext travels
 * as uppercase hex: ByteToString writes it and StringToByte reads it, so Encrypt(string) and
 * Decrypt(string) round-trip.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenrilio.SyncCore.COMInterop
{
    /// <summary>
    /// Szyfrowanie zapisanej konfiguracji, parametrów startowych i klucza API (AES-256-CBC, losowy
    /// wektor IV na początku szyfrogramu, klucz wyprowadzony PBKDF2) oraz HMAC-SHA256 tokena dostępu.
    /// Tekstowa postać szyfrogramu to zapis szesnastkowy (StringToByte).
    /// </summary>
    public class EncoderMarkII
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Zenrilio.SyncCore.MarkII");
        /// <summary>
        /// Lazy runs the 10,000-iteration derivation on first use only; the two keys share Salt and
        /// differ only by passphrase.
        /// </summary>
        private static readonly Lazy<byte[]> Key = new Lazy<byte[]>(() => DeriveKey("SynchroTorrorex.Konfiguracja"));
        private static readonly Lazy<byte[]> HmacKey = new Lazy<byte[]>(() => DeriveKey("SynchroTorrorex.Token"));

        private static byte[] DeriveKey(string passphrase)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(passphrase, Salt, 10000))
            {
                // 32 bytes make a 256-bit AES key.
                return pbkdf2.GetBytes(32);
            }
        }

        public byte[] Encrypt(Stream stream)
        {
            // Rewinding encrypts the whole content of a seekable stream. Decrypt(Stream) does not
            // rewind, so the caller must position that stream.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
            using (var plain = new MemoryStream())
            {
                stream.CopyTo(plain);
                return Encrypt(plain.ToArray());
            }
        }

        public string Encrypt(string text)
        {
            return ByteToString(Encrypt(Encoding.UTF8.GetBytes(text)));
        }

        public byte[] Decrypt(Stream stream)
        {
            using (var cipher = new MemoryStream())
            {
                stream.CopyTo(cipher);
                return DecryptBytes(cipher.ToArray());
            }
        }

        public string Decrypt(byte[] data)
        {
            return Encoding.UTF8.GetString(DecryptBytes(data));
        }

        public string Decrypt(string text)
        {
            return Decrypt(StringToByte(text));
        }

        public byte[] StringToByte(string text)
        {
            // Each byte takes two hex digits, so a trailing odd character is ignored: "0A1" gives
            // one byte, 0x0A.
            var bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public static string GenerateHMAC(string content)
        {
            using (var hmac = new HMACSHA256(HmacKey.Value))
            {
                // The key comes from constants, so equal content gives equal output: 32 hash bytes
                // as 44 Base64 characters.
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(content)));
            }
        }

        private static string ByteToString(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static byte[] Encrypt(byte[] plain)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key.Value;
                // A new IV per call makes two encryptions of the same text differ.
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var result = new MemoryStream())
                {
                    result.Write(aes.IV, 0, aes.IV.Length);
                    // The padded final block is written when the CryptoStream is disposed, so
                    // ToArray follows this block; for example, 5 plaintext bytes give 16 IV + 16
                    // cipher = 32 bytes.
                    using (var crypto = new CryptoStream(result, encryptor, CryptoStreamMode.Write))
                    {
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return result.ToArray();
                }
            }
        }

        private static byte[] DecryptBytes(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key.Value;
                // With a 128-bit block, the first 16 bytes are the IV; shorter data makes
                // Array.Copy throw.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    // Decrypts everything after the IV and removes the padding.
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }
    }
}
