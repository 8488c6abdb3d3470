/*
 * Tests the static Encrypt, Decrypt, Hash and Encoder helpers, which fall back on
 * Settings.GlobalKey and Settings.DefaultIV when no key is given. Round trips cover strings, char
 * arrays, XOR-then-encrypt and raw byte blocks. Fixed digests and hex strings pin the keyed
 * hashes, the AD hash and the hex conversion, and the AD hash must also agree with LANLALOREncDec.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using EncryptionLibrary;
using ObvoVo;
using Xunit;

namespace Security.Tests
{
    // Every test of this class sets Settings, which is static: they stay in one class, so they don't run in parallel.
    public class EncryptionLibraryTests
    {
        private const string Text = "Reset my password";

        /// <summary>
        /// A fresh 32-byte key and 16-byte IV per test fit AES-256 and one AES block; they also
        /// restore the values the last test nulls.
        /// </summary>
        public EncryptionLibraryTests()
        {
            Settings.GlobalKey = RandomNumberGenerator.GetBytes(32);
            Settings.DefaultIV = RandomNumberGenerator.GetBytes(16);
        }

        [Fact]
        public void TextRoundTripsWithAKeyAndWithSettingsDefaults()
        {
            byte[] cipher = Encrypt.StringToBytes(Text, "passphrase");

            // The expected cipher is AES-CBC keyed with the SHA-256 of the UTF-8 passphrase and
            // Settings.DefaultIV as IV, so the library must derive its key the same way.
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("passphrase"));
            Assert.Equal(aes.EncryptCbc(Encoding.UTF8.GetBytes(Text), Settings.DefaultIV), cipher);
            Assert.Equal(Text, Decrypt.StringFromBytes(cipher, "passphrase"));
            Assert.Equal(Text, Decrypt.StringFromBytes(Encrypt.StringToBytes(Text)));

            // The two passphrases differ only in a non-ASCII letter, so their keys must differ,
            // which holds only if such characters stay distinct when encoded.
            byte[] other = Encrypt.StringToBytes(Text, "pössphrase");
            Assert.NotEqual(other, Encrypt.StringToBytes(Text, "pässphrase"));
            Assert.Equal(Text, Decrypt.StringFromBytes(other, "pössphrase"));
        }

        [Fact]
        public void CharArrayRoundTrips()
        {
            byte[] cipher = Encrypt.CharToBytes(Text.ToCharArray(), "passphrase");

            Assert.Equal(Text.ToCharArray(), Decrypt.CharFromBytes(cipher, "passphrase"));

            byte[] other = Encrypt.CharToBytes(Text.ToCharArray(), "pössphrase");
            Assert.NotEqual(other, Encrypt.CharToBytes(Text.ToCharArray(), "pässphrase"));
            Assert.Equal(Text.ToCharArray(), Decrypt.CharFromBytes(other, "pössphrase"));
        }

        [Fact]
        public void XorThenEncryptRoundTrips()
        {
            byte[] cipher = Encrypt.AndXor(Text, "user key");

            // Decrypting with the defaults alone leaves the XOR layer in place, so the text
            // differs from the original.
            Assert.NotEqual(Text, Decrypt.StringFromBytes(cipher));
            Assert.Equal(Text, Decrypt.AndDexor(cipher, "user key"));
        }

        [Fact]
        public void ByteBlockRoundTripsWithSettingsDefaults()
        {
            byte[] data = RandomNumberGenerator.GetBytes(4096);

            byte[] cipher = Encrypt.BytesToBytes(data, data.Length);

            Assert.Equal(data, Decrypt.BytesFromBytes(cipher, cipher.Length));
        }

        [Fact]
        public void KeyedHashesMatchMd5AndSha512()
        {
            // The short digest is 12 hex characters, matching the length argument.
            Assert.Equal("e51cd24f1c9e", Hash.SimpleHashWithKey(Text, 12, "my hash key"));
            Assert.Equal("2c501b679054118549dda4b09b7e71200e465ee0a1c3ebcc3b15ba8c9d206f01"
                + "4cc50703420127e23948ad137388edbc7ba10f1fe9d9eed569f9341f0e025077",
                Hash.StrongHashWithKey(Text, "my hash key"));
        }

        [Fact]
        public void HexConvertsBothWays()
        {
            Assert.Equal("00abff10", EncryptionLibrary.Encoder.ByteArrayToString(new byte[] { 0x00, 0xab, 0xff, 0x10 }));
            Assert.Equal(new byte[] { 0x00, 0xab, 0xff, 0x10 }, EncryptionLibrary.Encoder.StringToByteArray("00abff10"));
        }

        [Fact]
        public void NtHashOfPasswordAgreesWithLANLALOREncDec()
        {
            Assert.Equal("88710D362516B0F75D6E48043025A8D9", Hash.CreateADHash("password"));
            Assert.Equal(new LANLALOREncDec().CreateADHash("Secret#1234"), Hash.CreateADHash("Secret#1234"));
        }

        [Fact]
        public void EmptyTextOrMissingKeyThrows()
        {
            Assert.Throws<ArgumentNullException>(() => Encrypt.StringToBytes(""));

            // With both settings cleared, the missing global key is reported under the parameter
            // name key.
            Settings.GlobalKey = null;
            Settings.DefaultIV = null;
            Assert.Equal("key", Assert.Throws<ArgumentNullException>(() => Encrypt.StringToBytes(Text)).ParamName);
        }
    }
}
