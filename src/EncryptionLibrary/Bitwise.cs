/*
 * Applies and reverses a character-by-character XOR of a string against two keys that repeat: the
 * caller's key and a fixed extra key held in each method. XOR undoes itself, so DeXor on Xor's
 * output with the same supplied key gives back the original text.
 */
using System;
using System.Linq;
using System.Text;

namespace EncryptionLibrary
{
    public static class Bitwise
    {
        public static string DeXor(string xoredpassword, string suppliedkey)
        {         
            string extrakey = "XOR_EXTRA_KEY_PLACEHOLDER";
            StringBuilder dexoredText = new StringBuilder();
            char[] cxorpass = new char[xoredpassword.Length];

            for (int j = 0; j < xoredpassword.Length; j++)
            {
                // An empty supplied key makes j % suppliedkey.Length divide by zero and throw.
                cxorpass[j] = (Char)(xoredpassword[j] ^ suppliedkey[j % suppliedkey.Length] ^ extrakey[j % extrakey.Length]);
                dexoredText.Append(cxorpass[j]);
            }
            return dexoredText.ToString();
        }

        public static string Xor(string plaintext, string suppliedkey)
        {
            string extrakey = "XOR_EXTRA_KEY_PLACEHOLDER";
            char[] xorpass = new char[plaintext.Length];

            for (int i = 0; i < plaintext.Length; i++)
            {              
                xorpass[i] = (Char)(plaintext[i] ^ suppliedkey[i % suppliedkey.Length] ^ extrakey[i % extrakey.Length]);  
            }
            return new String(xorpass);
        }
    }
}
