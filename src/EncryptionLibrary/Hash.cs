/*
 * Produces hex digests of text: MD5 or SHA-512 over the ASCII bytes of the text with a key string
 * appended, and an MD4 digest of UTF-16 bytes through BouncyCastle.
 */
using System;
using Org.BouncyCastle.Crypto.Digests;

namespace EncryptionLibrary
{
    public static class Hash
    {
        public static string SimpleHash(string text, int lengthofoutput)
        {
            return SimpleHashWithKey(text, lengthofoutput, "DEFAULT_HASH_KEY_PLACEHOLDER");
        }

        public static string SimpleHashWithKey(string text, int lengthofoutput, string keytohash)
        {
            byte[] hashedbytes;
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // ASCII encoding turns each non-ASCII character into '?', so texts that differ
                // only in such characters hash alike.
                byte[] t = System.Text.Encoding.ASCII.GetBytes(text + keytohash);
                hashedbytes = md5.ComputeHash(t);
            }

            // MD5 gives 32 hex characters, so lengthofoutput must be 0 to 32 or Substring throws;
            // 8 keeps the first 4 bytes.
            return Encoder.ByteArrayToString(hashedbytes).Substring(0, lengthofoutput);
        }

        public static string StrongHashWithKey(string text, string keytohash)
        {
            byte[] hashedbytes;
            using (System.Security.Cryptography.SHA512 sha = System.Security.Cryptography.SHA512.Create())
            {
                byte[] t = System.Text.Encoding.ASCII.GetBytes(text + keytohash);
                hashedbytes = sha.ComputeHash(t);
            }

            // SHA-512 yields 128 lowercase hex characters.
            return Encoder.ByteArrayToString(hashedbytes);
        }
        // Convert the input string to a byte array and compute the hash.

        public static string CreateADHash(string password)
        {
            var md4 = new MD4Digest();
            byte[] incoming = System.Text.Encoding.Unicode.GetBytes(password);
            md4.BlockUpdate(incoming, 0, incoming.Length);
            byte[] result = new byte[16];
            md4.DoFinal(result, 0);
            // BitConverter gives uppercase pairs joined by dashes, and removing the dashes leaves
            // 32 uppercase hex characters.
            return BitConverter.ToString(result).Replace("-", "");

        }
    }
}
