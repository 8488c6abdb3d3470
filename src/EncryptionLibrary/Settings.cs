/*
 * Shared key and IV read by overloads that omit them; null values make those calls throw.
 */
namespace EncryptionLibrary
{
    public static class Settings
    {
        public static byte[] DefaultIV;

        public static byte[] GlobalKey;
    }
}
