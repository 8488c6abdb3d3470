/*
 * Reverses the Encrypt methods with 256-bit Rijndael in its default CBC mode and PKCS7 padding,
 * returning text, raw bytes or UTF-16 characters. Each family of overloads ends in one byte-key
 * version. Calls without a key use the Settings key and IV as raw bytes, while string keys are
 * first hashed with SHA-256 into 32 bytes. AndDexor adds the Bitwise XOR step after text
 * decryption. The Settings fields must be set before any key-less call, or the argument checks
 * throw.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;


namespace EncryptionLibrary
{
    public static class Decrypt
    {
        public static string StringFromBytes(byte[] cipherText)
        {
            return StringFromBytes(cipherText, Settings.GlobalKey, Settings.DefaultIV);
        }

        public static string StringFromBytes(byte[] cipherText, string key)
        {
            return StringFromBytes(cipherText, key, Settings.DefaultIV);
        }

        public static string StringFromBytes(byte[] cipherText, string key, byte[] iv)
        {
            byte[] realKey;
            // SHA-256 always yields 32 bytes, so any key string becomes a valid 256-bit key, and
            // it matches the key Encrypt derives from the same string.
            using (SHA256 sha = SHA256.Create())
            {
                byte[] k = Encoding.UTF8.GetBytes(key);
                realKey = sha.ComputeHash(k);
            }
            return StringFromBytes(cipherText, realKey, iv);
        }
        public static string StringFromBytes(byte[] cipherText, byte[] Key, byte[] iv)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            // Declare the string used to hold the decrypted text.
            string plaintext;

            // Create an Rijndael object with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                // Assigning a Key that is not 16, 24 or 32 bytes throws despite the KeySize line,
                // and the IV must be 16 bytes for the default 128-bit block.
                rijAlg.KeySize = 256;
                rijAlg.Key = Key;
                rijAlg.IV = iv;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // The reader decodes as UTF-8 by default, matching the writer in
                        // Encrypt.StringToBytes; a wrong key or IV typically shows up here as a
                        // padding CryptographicException.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
            return plaintext;
        }

        public static byte[] BytesFromBytes(byte[] cipherText, int size)
        {
            return BytesFromBytes(cipherText, size, Settings.GlobalKey, Settings.DefaultIV);
        }

        public static byte[] BytesFromBytes(byte[] cipherText, int size, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            // The output length is fixed at size - 16, dropping one padding block when size is the
            // ciphertext length. A 32-byte buffer encrypted by Encrypt.BytesToBytes gives 48
            // bytes, and size 48 returns 32. A size below 16 makes the length negative and throws.
            byte[] decrypted = new byte[size - 16];

            // Create an Rijndael object with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.KeySize = 256;
                rijAlg.Key = key;
                rijAlg.IV = iv;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // ReadExactly throws EndOfStreamException if the decrypted data ends
                        // before size - 16 bytes.
                        csDecrypt.ReadExactly(decrypted, 0, size - 16);                    
                    }
                }
            }
            return decrypted;
        }

        public static char[] CharFromBytes(byte[] cipherText)
        {
            return CharFromBytes(cipherText, Settings.GlobalKey, Settings.DefaultIV);
        }

        public static char[] CharFromBytes(byte[] cipherText, string key)
        {
            byte[] realKey;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] k = Encoding.UTF8.GetBytes(key);
                realKey = sha.ComputeHash(k);
            }
            // Unlike StringFromBytes, this string-key overload has no IV parameter and always uses
            // Settings.DefaultIV.
            return CharFromBytes(cipherText, realKey, Settings.DefaultIV);
        }

        public static char[] CharFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            byte[] decrypted;

            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.KeySize = 256;
                rijAlg.Key = key;
                rijAlg.IV = iv;

                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);


                // A single TransformFinalBlock call decrypts the whole buffer and strips its
                // padding, mirroring Encrypt.CharToBytes.
                decrypted = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);

            }

            // The bytes are read as UTF-16 little-endian, two per char, the encoding CharToBytes
            // wrote.
            return Encoding.Unicode.GetChars(decrypted);
        }

        public static string AndDexor(byte[] encrypteddata, string suppliedkey)
        {
            // Uses the Settings key raw, not hashed, so it pairs with the two-argument
            // Encrypt.AndXor.
            return AndDexor(encrypteddata, Settings.GlobalKey, Settings.DefaultIV, suppliedkey);
        }

        public static string AndDexor(byte[] encrypteddata, string encryptionKey, string suppliedkey)
        {
            // Order matters: AES decryption first, then DeXor with the supplied key, the reverse
            // of Encrypt.AndXor.
            return Bitwise.DeXor(Decrypt.StringFromBytes(encrypteddata, encryptionKey), suppliedkey);
        }

        public static string AndDexor(byte[] encrypteddata, byte[] encryptionKey, byte[] iv, string suppliedkey)
        {
            return Bitwise.DeXor(Decrypt.StringFromBytes(encrypteddata, encryptionKey, iv), suppliedkey); 
        }
    }
}
