/*
 * Encrypts and decrypts strings with RijndaelManaged in ECB mode and PKCS7 padding. The
 * constructor turns a hex key into bytes, encrypt maps UTF-8 text to Base64 ciphertext, and
 * decrypt reverses it; the encrypted line reader and writer each build one instance and call it
 * once per line.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework.Services.Database
{
    public class Crypter
    {
        private readonly RijndaelManaged _aes;

        /* Constructor -----------------------------------------------------------*/

        public Crypter(string i_key, byte[] i_iv)
        {
            // The key must decode to 16, 24 or 32 bytes (32, 48 or 64 hex digits); any other
            // length, including the empty array fromHexString returns for a blank key, makes the
            // Key setter throw.
            _aes = new RijndaelManaged();
            _aes.Mode = CipherMode.ECB;
            _aes.Padding = PaddingMode.PKCS7;
            // Convert hex string key into byte[]
            _aes.Key = fromHexString(i_key);
            _aes.IV = i_iv;
        }

        /* Public methods --------------------------------------------------------*/

        public string encrypt(string i_value)
        {
            string retValue = string.Empty;
            // We only encrypt non null and non whitespace values
            if (!string.IsNullOrEmpty(i_value) && i_value.Trim() != string.Empty)
            {
                // Each call creates a fresh transform, and PKCS7 pads to whole 16-byte blocks, so
                // a 5-byte input such as "hello" becomes 16 bytes and 24 Base64 characters.
                ICryptoTransform encryptor = _aes.CreateEncryptor();
                byte[] sourceBytes = Encoding.UTF8.GetBytes(i_value);
                byte[] encryptBytes = encryptor.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);
                // Convert Result from byte[] to string
                retValue = Convert.ToBase64String(encryptBytes);
            }
            
            return retValue;
        }

        public string decrypt(string i_value)
        {
            string retValue = string.Empty;

            // We only decrypt non null and non whitespace values
            if (!string.IsNullOrEmpty(i_value) && i_value.Trim() != string.Empty)
            {
                // Convert Input string from base64 string to byte[]
                ICryptoTransform decryptor = _aes.CreateDecryptor();
                // Input that is not valid Base64 throws FormatException here; ciphertext made with
                // another key usually fails the padding check in the next call with a
                // CryptographicException.
                byte[] encryptBytes = Convert.FromBase64CharArray(i_value.ToCharArray(), 0, i_value.Length);
                byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptBytes, 0, encryptBytes.Length);
                retValue = Encoding.UTF8.GetString(decryptedBytes);
            }

            return retValue;
        }

        /* Private methods -------------------------------------------------------*/

        private byte[] fromHexString(string i_hexString)
        {
            if (string.IsNullOrEmpty(i_hexString) || i_hexString.Trim() == string.Empty)
            {
                return new byte[0];
            }

            // Each pair of hex digits becomes one byte, e.g. "0A1F" gives {0x0A, 0x1F}; an
            // odd-length string throws IndexOutOfRangeException on its last digit and a non-hex
            // digit throws FormatException.
            byte[] outBytes = new byte[i_hexString.Length / 2];
            char[] charArray = i_hexString.ToCharArray();
            for (int i = 0; i < charArray.Length; i += 2)
            {
                outBytes[i / 2] = (byte)Convert.ToInt32(
                    Convert.ToString(charArray[i]) + charArray[i + 1],
                    16);
            }

            return outBytes;
        }
    }
}
