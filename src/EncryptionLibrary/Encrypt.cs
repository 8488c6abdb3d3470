/*
 * Encrypts strings, byte buffers and character arrays with 256-bit Rijndael in its default CBC
 * mode and PKCS7 padding, producing the byte arrays the Decrypt methods read. Overloads without a
 * key fall back to the raw Settings key and IV, and string keys are hashed with SHA-256 into 32
 * bytes. Most paths end in a byte-key method that builds the transform, while CharToBytes does the
 * same work inline. AndXor scrambles the text with Bitwise.Xor before encrypting it, so decryption
 * must undo the two steps in reverse order.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace EncryptionLibrary
{
    public static class Encrypt
    {
        public static byte[] StringToBytes(string plainText)
        {
            return StringToBytes(plainText, Settings.GlobalKey, Settings.DefaultIV);
        }

        public static byte[] StringToBytes(string plainText, string key)
        {
            return StringToBytes(plainText, key, Settings.DefaultIV);
        }

        public static byte[] StringToBytes(string plainText, string key, byte[] iv)
        {
            // The hash lets any string serve as a key: 32 bytes fits the 256-bit size, and Decrypt
            // hashes the same way.
            byte[] realKey;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] k = Encoding.UTF8.GetBytes(key);
                realKey = sha.ComputeHash(k);
            }

            return StringToBytes(plainText, realKey, iv);
        }

        public static byte[] StringToBytes(string plainText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            byte[] encrypted;
            // Create an Rijndael object with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                // Assigning a key of other than 16, 24 or 32 bytes throws, and the IV must be 16
                // bytes for the default 128-bit block.
                rijAlg.KeySize = 256;
                rijAlg.Key = key;
                rijAlg.IV = iv;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // The writer encodes as UTF-8, and disposing it also disposes the
                        // CryptoStream, which flushes the padded final block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // ToArray must follow the writer's using block, or the final block would
                        // be missing; a closed MemoryStream still allows ToArray. Input that is a
                        // multiple of 16 gains a whole block: 16 UTF-8 bytes encrypt to 32.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.           
            return encrypted;
        }

        public static byte[] BytesToBytes(byte[] plainText, int size)
        {
            return BytesToBytes(plainText, size, Settings.GlobalKey, Settings.DefaultIV);
        }

        /// <summary>
        /// Only the first size bytes of plainText are encrypted, and a size above plainText.Length
        /// makes the write throw.
        /// </summary>
        public static byte[] BytesToBytes(byte[] plainText, int size, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (plainText == null || plainText.Length == 0)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            byte[] encrypted;
            // Create an Rijndael object with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.KeySize = 256;
                rijAlg.Key = key;
                rijAlg.IV = iv;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Nothing goes through this writer; the data goes straight to csEncrypt,
                        // but disposing the writer still closes csEncrypt and emits the padded
                        // final block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            csEncrypt.Write(plainText, 0, size);
                        }
                        // PKCS7 adds 1 to 16 bytes, so size 32 gives 48 bytes, the size
                        // Decrypt.BytesFromBytes needs to return 32.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.           
            return encrypted;
        }

        public static byte[] CharToBytes(char[] cplainText, string key)
        {
            // Characters become UTF-16 little-endian bytes, two per char, the encoding
            // Decrypt.CharFromBytes reads back.
            var bplainText = Encoding.Unicode.GetBytes(cplainText);
            byte[] realKey;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] k = Encoding.UTF8.GetBytes(key);
                realKey = sha.ComputeHash(k);
            }
            // Check arguments.
            if (bplainText == null || bplainText.Length == 0)
                throw new ArgumentNullException("cplainText");
            if (realKey == null || realKey.Length == 0)
                throw new ArgumentNullException("key");
            // This method has no IV argument and always pairs Settings.DefaultIV with the SHA-256
            // of key.
            if (Settings.DefaultIV == null || Settings.DefaultIV.Length == 0)
                throw new ArgumentNullException("DefaultIV");

            byte[] encrypted;
            // Create an Rijndael object with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.KeySize = 256;
                rijAlg.Key = realKey;
                rijAlg.IV = Settings.DefaultIV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            // The returned ciphertext comes from this single TransformFinalBlock
                            // call, which encrypts and pads the whole buffer at once.
                            encrypted = encryptor.TransformFinalBlock
                                (bplainText, 0, bplainText.Length);

                            csEncrypt.Write(bplainText, 0, bplainText.Length);

                        }
                        msEncrypt.ToArray();
                    }
                }
            }

            return encrypted;
        }

        public static byte[] AndXor(string plaintext, string suppliedkey)
        {
            // Uses the raw Settings key, pairing with the two-argument Decrypt.AndDexor.
            return AndXor(plaintext, Settings.GlobalKey, Settings.DefaultIV, suppliedkey);
        }

        public static byte[] AndXor(string plaintext, string encryptionKey, string suppliedkey)
        {
            // XOR runs before encryption, and StringToBytes then encodes the XORed string as
            // UTF-8, hashes the string key and uses Settings.DefaultIV.
            return Encrypt.StringToBytes(Bitwise.Xor(plaintext,suppliedkey), encryptionKey);
        }

        public static byte[] AndXor(string plaintext, byte[] encryptionKey, byte[] iv, string suppliedkey)
        {
            return Encrypt.StringToBytes(Bitwise.Xor(plaintext, suppliedkey), encryptionKey, iv);
        }
    }
}
