using System;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.Text;

namespace ObvoVo
{
    /// <summary>
    /// Instance counterpart of the EncryptionLibrary methods, with the same SHA-256 key derivation
    /// and cipher settings. defaultIV serves the overloads that take no IV.
    /// </summary>
    public class LANLALOREncDec
    {
        /// <summary>
        /// 16 bytes, matching the 128-bit block size.
        /// </summary>
        private byte[] defaultIV = new byte[16];
        private byte[] defaultKey = new byte[32];

        // Interface compatibility

        public Byte[] EncryptStringToBytes(string plainText, string Key)
        {
            return EncryptStringToBytes(plainText, Key, defaultIV);
        }

        public string DecryptStringFromBytes(Byte[] cipherText, string Key)
        {
            return DecryptStringFromBytes(cipherText, Key, defaultIV);
        }

        /// <summary>
        /// SHA-256 of the UTF-8 key gives the 32-byte key that KeySize 256 requires.
        /// DecryptStringFromBytes derives it the same way.
        /// </summary>
        public Byte[] EncryptStringToBytes(string plainText, string Key, Byte[] IV)
        {

            SHA256 sha256 = SHA256.Create();
            Byte[] bKey = System.Text.Encoding.UTF8.GetBytes(Key);
            Byte[] hKey = sha256.ComputeHash(bKey);
            return EncryptStringToBytes(plainText, hKey, IV);
        }

        public string DecryptStringFromBytes(Byte[] cipherText, string Key, Byte[] IV)
        {

            SHA256 sha256 = SHA256.Create();
            Byte[] bKey = System.Text.Encoding.UTF8.GetBytes(Key);
            Byte[] hKey = sha256.ComputeHash(bKey);
            return DecryptStringFromBytes(cipherText, hKey, IV);
        }

        // Interface methods

        public Byte[] EncryptStringToBytes(string plainText, Byte[] Key, Byte[] IV)
        {

            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Key");
            byte[] encrypted;

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = Key;
                rijndael.IV = IV;

                ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer closes the CryptoStream, so the final padded block
                        // is in msEncrypt before ToArray.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }


        public string DecryptStringFromBytes(Byte[] cipherText, Byte[] Key, Byte[] IV)
        {

            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");

            string plaintext = null;

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = Key;
                rijndael.IV = IV;

                ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }


        /// <summary>
        /// Encrypts the first size bytes. Output is the next multiple of 16 above size, so 20 bytes
        /// give 32.
        /// </summary>
        public Byte[] EncryptBytesToBytes(Byte[] plainText, int size, Byte[] Key, Byte[] IV)
        {

            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");
            byte[] encrypted;
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = Key;
                rijndael.IV = IV;

                ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {

                        // Nothing is written through the writer. Its disposal closes csEncrypt and
                        // flushes the last block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            csEncrypt.Write(plainText, 0, size);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        public Byte[] EncryptCharToBytes(char[] CplainText, string Key)
        {

            Byte[] plainText = System.Text.Encoding.Unicode.GetBytes(CplainText);
            SHA256 sha256 = SHA256.Create();
            Byte[] bKey = System.Text.Encoding.UTF8.GetBytes(Key);
            Byte[] hKey = sha256.ComputeHash(bKey);

            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (hKey == null || hKey.Length <= 0)
                throw new ArgumentNullException("Key");
            if (defaultIV == null || defaultIV.Length <= 0)
                throw new ArgumentNullException("Key");

            byte[] encrypted, cipherTextBytes;

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = hKey;
                rijndael.IV = defaultIV;

                ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            // The return value is cipherTextBytes from this call.
                            // DecryptCharFromBytes reverses it with TransformFinalBlock and the
                            // same key and IV.
                            cipherTextBytes = encryptor.TransformFinalBlock(plainText, 0, plainText.Length);
                            csEncrypt.Write(plainText, 0, plainText.Length);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return cipherTextBytes;
        }



        public Byte[] DecryptBytesFromBytes(Byte[] cipherText, int size, Byte[] Key, Byte[] IV)
        {

            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");

            // size is the ciphertext length, so 48 leads to reading 32 bytes. ReadExactly throws
            // if fewer are available, and a size below 16 throws.
            byte[] plaintext = new byte[size - 16];
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = Key;
                rijndael.IV = IV;

                ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        csDecrypt.ReadExactly(plaintext, 0, size - 16);

                    }
                }
            }
            return plaintext;
        }

        public char[] DecryptCharFromBytes(Byte[] cipherText, string Key)
        {

            SHA256 sha256 = SHA256.Create();
            Byte[] bKey = System.Text.Encoding.UTF8.GetBytes(Key);
            Byte[] hKey = sha256.ComputeHash(bKey);

            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (hKey == null || hKey.Length <= 0)
                throw new ArgumentNullException("Key");
            if (defaultIV == null || defaultIV.Length <= 0)
                throw new ArgumentNullException("Key");

            byte[] plaintext;
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = hKey;
                rijndael.IV = defaultIV;

                ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);


                // Decrypts and strips the padding in one call.
                plaintext = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);

            }
            // UTF-16LE, matching EncryptCharToBytes.
            return System.Text.Encoding.Unicode.GetChars(plaintext);
        }

        public char[] DecryptCharFromBytes(Byte[] cipherText, Byte[] Key, Byte[] IV)
        {
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");

            byte[] plaintext;
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.Key = Key;
                rijndael.IV = IV;

                ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);


                plaintext = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);

            }
            return System.Text.Encoding.Unicode.GetChars(plaintext);
        }

        /// <summary>
        /// XOR is its own inverse, so deXOR(XOR(p, k), k) == p. Both keys repeat cyclically, and an
        /// empty suppliedkey throws DivideByZeroException. Chars are combined as 16-bit values, so
        /// the result may contain control characters.
        /// </summary>
        public string deXOR(string xoredpassword, string suppliedkey)
        {
            var extrakey = @"ergrv5vt4e5y75ub675i786jv5e46bub6,liuloiukm";
            StringBuilder Out = new StringBuilder();
            char[] retval = new char[xoredpassword.Length];
            for (int i = 0; i < xoredpassword.Length; ++i)
            {
                retval[i] = ((char)(xoredpassword[i] ^ suppliedkey[i % suppliedkey.Length] ^ extrakey[i % extrakey.Length]));
                Out.Append(retval[i]);
            }
            return Out.ToString();
        }

        /// <summary>
        /// Must use the same extrakey as deXOR. Changing either one leaves earlier data unreadable.
        /// </summary>
        public string XOR(string plaintext, string suppliedkey)
        {

            var extrakey = @"ergrv5vt4e5y75ub675i786jv5e46bub6,liuloiukm";
            var retval = new char[plaintext.Length];

            for (int i = 0; i < plaintext.Length; ++i)
            {
                retval[i] = ((char)(plaintext[i] ^ suppliedkey[i % suppliedkey.Length] ^ extrakey[i % extrakey.Length]));
            }

            return new string(retval);
        }

        /// <summary>
        /// XOR runs before encryption. DecryptAndDexor decrypts and then calls deXOR with the same
        /// keys.
        /// </summary>
        public byte[] EncryptAndXor(string plaintext, string EncryptionKey, string suppliedkey)
        {

            var xoredplaintext = XOR(plaintext, suppliedkey);
            return EncryptStringToBytes(xoredplaintext, EncryptionKey);
        }

        public byte[] EncryptAndXor(string plaintext, byte[] EncryptionKey, byte[] IV, string suppliedkey)
        {

            var xoredplaintext = XOR(plaintext, suppliedkey);
            return EncryptStringToBytes(xoredplaintext, EncryptionKey, IV);
        }

        public string DecryptAndDexor(byte[] encrypteddata, string EncryptionKey, string suppliedkey)
        {

            var xorchardata = DecryptStringFromBytes(encrypteddata, EncryptionKey);
            return this.deXOR(xorchardata, suppliedkey);
        }

        public string DecryptAndDexor(byte[] encrypteddata, byte[] EncryptionKey, byte[] IV, string suppliedkey)
        {

            var xorchardata = DecryptStringFromBytes(encrypteddata, EncryptionKey, IV);
            return this.deXOR(xorchardata, suppliedkey);
        }

        /// <summary>
        /// Changing the default key changes every hash produced through this overload.
        /// </summary>
        public string SimpleHash(string text, int lengthofoutput)
        {
            return SimpleHashWithKey(text, lengthofoutput, "Telmemex default hashkey");
        }

        /// <summary>
        /// MD5 of text plus key as lowercase hex, cut to lengthofoutput characters, at most 32.
        /// ASCII turns non-ASCII characters into '?'.
        /// </summary>
        public string SimpleHashWithKey(string text, int lengthofoutput, string keytohash)
        {
            text += keytohash;
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(text);
            byte[] hash = md5.ComputeHash(inputBytes);
            string shash = ByteArrayToString(hash);

            return (shash.Substring(0, lengthofoutput));
        }

        public string StrongHashWithKey(string text, string keytohash)
        {
            text += keytohash;
            SHA512 sha512 = System.Security.Cryptography.SHA512.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(text);
            byte[] hash = sha512.ComputeHash(inputBytes);
            return ByteArrayToString(hash);
        }



        /// <summary>
        /// Lowercase hex, two digits per byte: {0x0a, 0xff} gives "0aff".
        /// </summary>
        public string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }


        /// <summary>
        /// Reads pairs of hex digits at even offsets, so "0aFF" gives {0x0a, 0xff}. An odd length
        /// throws from Substring on the last digit.
        /// </summary>
        public byte[] StringToByteArray(String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// MD4 over the key's UTF-16LE bytes in a single block, returned as 32 uppercase hex digits
        /// in the same form as EncryptionLibrary.Hash.CreateADHash. An empty key hashes zero bytes.
        /// </summary>
        public string CreateADHash(string key)
        {
            char[] tabDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                'A', 'B', 'C', 'D', 'E', 'F'};
            uint[] x = new uint[16];
            uint[] digest = new uint[4];
            char[] TxtDigest = new char[32];

            int i = 0;
            int length = key.Length;
            // 27 chars take 54 bytes, and with the 0x80 pad byte that makes 55. This still fits
            // the 56 bytes before the length field, while longer keys need a second block.
            if (length > 27)
                return EncryptionLibrary.Hash.CreateADHash(key); // one MD4 block holds up to 27 characters
            // Packs two chars per word, with the even index in the low 16 bits, which reproduces
            // UTF-16LE byte order.
            for (; i < length / 2; i++)
            {
                x[i] = key[2 * i] | ((uint)key[2 * i + 1]) << 16;
            }

            // The 0x80 pad byte follows the last char. It goes in the high half for odd lengths
            // and in a fresh word for even ones.
            if (length % 2 == 1)
            {
                x[i] = key[length - 1] | (uint)0x80 << 16;
            }
            else
            {
                x[i] = 0x80;
            }

            // The message length in bits, at 16 bits per char, so an 8-char key gives 128. x[15]
            // stays 0 because the length never needs more than 32 bits.
            x[14] = (uint)length << 4;
            // MD4 initial state. The three rounds below use MD4's word order, shifts and
            // constants, and must not be reordered.
            uint a = 0x67452301;
            uint b = 0xEFCDAB89;
            uint c = 0x98BADCFE;
            uint d = 0x10325476;

            a += (d ^ (b & (c ^ d))) + x[0x0];
            a = a << 3 | a >> 32 - 3;
            d += (c ^ (a & (b ^ c))) + x[0x1];
            d = d << 7 | d >> 32 - 7;
            c += (b ^ (d & (a ^ b))) + x[0x2];
            c = c << 11 | c >> 32 - 11;
            b += (a ^ (c & (d ^ a))) + x[0x3];
            b = b << 19 | b >> 32 - 19;
            a += (d ^ (b & (c ^ d))) + x[0x4];
            a = a << 3 | a >> 32 - 3;
            d += (c ^ (a & (b ^ c))) + x[0x5];
            d = d << 7 | d >> 32 - 7;
            c += (b ^ (d & (a ^ b))) + x[0x6];
            c = c << 11 | c >> 32 - 11;
            b += (a ^ (c & (d ^ a))) + x[0x7];
            b = b << 19 | b >> 32 - 19;
            a += (d ^ (b & (c ^ d))) + x[0x8];
            a = a << 3 | a >> 32 - 3;
            d += (c ^ (a & (b ^ c))) + x[0x9];
            d = d << 7 | d >> 32 - 7;
            c += (b ^ (d & (a ^ b))) + x[0xa];
            c = c << 11 | c >> 32 - 11;
            b += (a ^ (c & (d ^ a))) + x[0xb];
            b = b << 19 | b >> 32 - 19;
            a += (d ^ (b & (c ^ d))) + x[0xc];
            a = a << 3 | a >> 32 - 3;
            d += (c ^ (a & (b ^ c))) + x[0xd];
            d = d << 7 | d >> 32 - 7;
            c += (b ^ (d & (a ^ b))) + x[0xe];
            c = c << 11 | c >> 32 - 11;
            b += (a ^ (c & (d ^ a))) + x[0xf];
            b = b << 19 | b >> 32 - 19;
            a += ((b & (c | d)) | (c & d)) + x[0x0] + 0x5A827999;
            a = a << 3 | a >> 32 - 3;
            d += ((a & (b | c)) | (b & c)) + x[0x4] + 0x5A827999;
            d = d << 5 | d >> 32 - 5;
            c += ((d & (a | b)) | (a & b)) + x[0x8] + 0x5A827999;
            c = c << 9 | c >> 32 - 9;
            b += ((c & (d | a)) | (d & a)) + x[0xc] + 0x5A827999;
            b = b << 13 | b >> 32 - 13;
            a += ((b & (c | d)) | (c & d)) + x[0x1] + 0x5A827999;
            a = a << 3 | a >> 32 - 3;
            d += ((a & (b | c)) | (b & c)) + x[0x5] + 0x5A827999;
            d = d << 5 | d >> 32 - 5;
            c += ((d & (a | b)) | (a & b)) + x[0x9] + 0x5A827999;
            c = c << 9 | c >> 32 - 9;
            b += ((c & (d | a)) | (d & a)) + x[0xd] + 0x5A827999;
            b = b << 13 | b >> 32 - 13;
            a += ((b & (c | d)) | (c & d)) + x[0x2] + 0x5A827999;
            a = a << 3 | a >> 32 - 3;
            d += ((a & (b | c)) | (b & c)) + x[0x6] + 0x5A827999;
            d = d << 5 | d >> 32 - 5;
            c += ((d & (a | b)) | (a & b)) + x[0xa] + 0x5A827999;
            c = c << 9 | c >> 32 - 9;
            b += ((c & (d | a)) | (d & a)) + x[0xe] + 0x5A827999;
            b = b << 13 | b >> 32 - 13;
            a += ((b & (c | d)) | (c & d)) + x[0x3] + 0x5A827999;
            a = a << 3 | a >> 32 - 3;
            d += ((a & (b | c)) | (b & c)) + x[0x7] + 0x5A827999;
            d = d << 5 | d >> 32 - 5;
            c += ((d & (a | b)) | (a & b)) + x[0xb] + 0x5A827999;
            c = c << 9 | c >> 32 - 9;
            b += ((c & (d | a)) | (d & a)) + x[0xf] + 0x5A827999;
            b = b << 13 | b >> 32 - 13;

            a += (b ^ c ^ d) + x[0x0] + 0x6ED9EBA1;
            a = a << 3 | a >> 32 - 3;
            d += (a ^ b ^ c) + x[0x8] + 0x6ED9EBA1;
            d = d << 9 | d >> 32 - 9;
            c += (d ^ a ^ b) + x[0x4] + 0x6ED9EBA1;
            c = c << 11 | c >> 32 - 11;
            b += (c ^ d ^ a) + x[0xc] + 0x6ED9EBA1;
            b = b << 15 | b >> 32 - 15;
            a += (b ^ c ^ d) + x[0x2] + 0x6ED9EBA1;
            a = a << 3 | a >> 32 - 3;
            d += (a ^ b ^ c) + x[0xa] + 0x6ED9EBA1;
            d = d << 9 | d >> 32 - 9;
            c += (d ^ a ^ b) + x[0x6] + 0x6ED9EBA1;
            c = c << 11 | c >> 32 - 11;
            b += (c ^ d ^ a) + x[0xe] + 0x6ED9EBA1;
            b = b << 15 | b >> 32 - 15;
            a += (b ^ c ^ d) + x[0x1] + 0x6ED9EBA1;
            a = a << 3 | a >> 32 - 3;
            d += (a ^ b ^ c) + x[0x9] + 0x6ED9EBA1;
            d = d << 9 | d >> 32 - 9;
            c += (d ^ a ^ b) + x[0x5] + 0x6ED9EBA1;
            c = c << 11 | c >> 32 - 11;
            b += (c ^ d ^ a) + x[0xd] + 0x6ED9EBA1;
            b = b << 15 | b >> 32 - 15;
            a += (b ^ c ^ d) + x[0x3] + 0x6ED9EBA1;
            a = a << 3 | a >> 32 - 3;
            d += (a ^ b ^ c) + x[0xb] + 0x6ED9EBA1;
            d = d << 9 | d >> 32 - 9;
            c += (d ^ a ^ b) + x[0x7] + 0x6ED9EBA1;
            c = c << 11 | c >> 32 - 11;
            b += (c ^ d ^ a) + x[0xf] + 0x6ED9EBA1;
            b = b << 15 | b >> 32 - 15;


            // Adding the initial state back finishes the single block.
            digest[0x0] = a + 0x67452301;
            digest[0x1] = b + 0xEFCDAB89;
            digest[0x2] = c + 0x98BADCFE;
            digest[0x3] = d + 0x10325476;

            i = 0;
            // Each word is written least significant byte first, each byte as high then low
            // nibble, so 0x12345678 becomes "78563412".
            for (; i < 4; i++)
            {
                int j = 0;
                uint h = digest[i];
                for (; j < 4; j++)
                {
                    uint d_i = h % 256;
                    TxtDigest[i * 8 + j * 2 + 0x1] = tabDigits[d_i % 16]; ///unicode low nybble
                    d_i /= 16;
                    TxtDigest[i * 8 + j * 2 + 0x0] = tabDigits[d_i % 16]; ///unicode high nybble
                    h /= 256;
                }
            }
            return string.Join<char>(string.Empty, TxtDigest);


        }






    }
}
