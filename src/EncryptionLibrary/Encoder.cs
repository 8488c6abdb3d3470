/*
 * Converts bytes to lowercase two-digit hex and back; StringToByteArray parses each pair at an
 * even offset, so an odd-length string throws at its last Substring and non-hex characters throw
 * FormatException.
 */
using System;
using System.Linq;
using System.Text;

namespace EncryptionLibrary
{
    public static class Encoder
    {
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        public static byte[] StringToByteArray(String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
    }
}
