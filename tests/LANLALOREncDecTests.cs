/*
 * Tests the instance methods of LANLALOREncDec, which are given the passphrase, key and IV as
 * arguments. It covers string, char array, XOR-then-encrypt and byte block round trips, keyed
 * hashes, hex conversion and the AD hash. None of these tests set static state, so the class needs
 * no setup constructor.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ObvoVo;
using Xunit;

namespace Security.Tests
{
    public class LANLALOREncDecTests
    {
        private const string Text = "Reset my password";

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own object.
        /// </summary>
        private readonly LANLALOREncDec encDec = new LANLALOREncDec();

        [Fact]
        public void TextRoundTripsAsAesOfTheSha256Key()
        {
            byte[] cipher = encDec.EncryptStringToBytes(Text, "passphrase");

            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("passphrase"));
            // The expected cipher is AES-CBC under the SHA-256 of the UTF-8 passphrase with a
            // zero-filled 16-byte IV, so equal text and passphrase always give equal bytes.
            Assert.Equal(aes.EncryptCbc(Encoding.UTF8.GetBytes(Text), new byte[16]), cipher);
            Assert.Equal(Text, encDec.DecryptStringFromBytes(cipher, "passphrase"));

            byte[] other = encDec.EncryptStringToBytes(Text, "pössphrase");
            // A passphrase differing only in one non-ASCII letter must yield a different cipher.
            Assert.NotEqual(other, encDec.EncryptStringToBytes(Text, "pässphrase"));
            Assert.Equal(Text, encDec.DecryptStringFromBytes(other, "pössphrase"));
        }

        [Fact]
        public void CharArrayRoundTrips()
        {
            byte[] cipher = encDec.EncryptCharToBytes(Text.ToCharArray(), "passphrase");

            Assert.Equal(Text.ToCharArray(), encDec.DecryptCharFromBytes(cipher, "passphrase"));

            byte[] other = encDec.EncryptCharToBytes(Text.ToCharArray(), "pössphrase");
            Assert.NotEqual(other, encDec.EncryptCharToBytes(Text.ToCharArray(), "pässphrase"));
            Assert.Equal(Text.ToCharArray(), encDec.DecryptCharFromBytes(other, "pössphrase"));
        }

        [Fact]
        public void XorThenEncryptRoundTrips()
        {
            byte[] cipher = encDec.EncryptAndXor(Text, "passphrase", "user key");

            // Only the passphrase layer is removed here, leaving the XOR with the user key, so the
            // original text doesn't come back.
            Assert.NotEqual(Text, encDec.DecryptStringFromBytes(cipher, "passphrase"));
            Assert.Equal(Text, encDec.DecryptAndDexor(cipher, "passphrase", "user key"));
        }

        [Fact]
        public void ByteBlockRoundTrips()
        {
            byte[] data = RandomNumberGenerator.GetBytes(4096);
            byte[] key = RandomNumberGenerator.GetBytes(32);
            byte[] iv = RandomNumberGenerator.GetBytes(16);

            byte[] cipher = encDec.EncryptBytesToBytes(data, data.Length, key, iv);

            // Decryption is given the cipher's own length, which need not equal the 4096 plain
            // bytes.
            Assert.Equal(data, encDec.DecryptBytesFromBytes(cipher, cipher.Length, key, iv));
        }

        [Fact]
        public void KeyedHashesMatchMd5AndSha512()
        {
            // These are the same expected digests as in EncryptionLibraryTests, so both
            // implementations must agree byte for byte.
            Assert.Equal("e51cd24f1c9e", encDec.SimpleHashWithKey(Text, 12, "my hash key"));
            Assert.Equal("2c501b679054118549dda4b09b7e71200e465ee0a1c3ebcc3b15ba8c9d206f01"
                + "4cc50703420127e23948ad137388edbc7ba10f1fe9d9eed569f9341f0e025077",
                encDec.StrongHashWithKey(Text, "my hash key"));
        }

        [Fact]
        public void HexConvertsBothWays()
        {
            Assert.Equal("00abff10", encDec.ByteArrayToString(new byte[] { 0x00, 0xab, 0xff, 0x10 }));
            Assert.Equal(new byte[] { 0x00, 0xab, 0xff, 0x10 }, encDec.StringToByteArray("00abff10"));
        }

        [Fact]
        public void NtHashOfPassword()
        {
            Assert.Equal("88710D362516B0F75D6E48043025A8D9", encDec.CreateADHash("password"));
            // Expected digests are 32 upper-case hex characters; the second input is 32 characters
            // long.
            Assert.Equal("4FCC230C55918EDA4B88D7809E5D1AFE", encDec.CreateADHash("abcdefghijklmnopqrstuvwxyz012345"));
        }

        [Fact]
        public void EmptyTextThrows()
        {
            // Empty text is reported as ArgumentNullException, not as a plain ArgumentException.
            Assert.Throws<ArgumentNullException>(() => encDec.EncryptStringToBytes("", "passphrase"));
        }
    }
}
