/*
 * Checks the Encryption round trip. Each value encrypted with a pass phrase must decrypt to the
 * same text with that phrase, and two encryptions of the same value must differ. Decryption must
 * throw for plain text, for an edited stored value and for a value encrypted under another phrase.
 */
using System;
using System.Security.Cryptography;
using PersonalOfficeMailer;
using Xunit;

namespace PersonalOfficeMailer.Tests
{
    /// <summary>
    /// The registration storage of config.xml: MetroWindow_Closed encrypts the fields with the
    /// program's pass phrase, LadeKonfiguration decrypts them and clears the registration when
    /// DecryptString throws.
    /// </summary>
    public class EncryptionTests
    {
        /// <summary>
        /// Every call here uses this phrase, except the one encryption under another phrase in
        /// A_changed_or_foreign_value_throws.
        /// </summary>
        private const string PassPhrase = "PersonalOfficeMailer";

        [Fact]
        public void A_registration_field_comes_back_unchanged()
        {
            string stored = Encryption.EncryptString("Jürgen Müller-Straße", PassPhrase);

            // The umlauts and ß check that non-ASCII characters survive the round trip, not only
            // that the stored form differs from the input.
            Assert.NotEqual("Jürgen Müller-Straße", stored);
            Assert.Equal("Jürgen Müller-Straße", Encryption.DecryptString(stored, PassPhrase));
        }

        [Fact]
        public void The_same_value_is_stored_differently_each_time()
        {
            // Only inequality is asserted, so encrypting one value twice with one phrase must not
            // give the same output.
            Assert.NotEqual(Encryption.EncryptString("4711", PassPhrase), Encryption.EncryptString("4711", PassPhrase));
        }

        [Theory]
        [InlineData("Max Mustermann")]   // no Base64
        [InlineData("1234")]             // Base64, but too short to be encrypted
        public void Plain_text_of_a_hand_edited_config_throws(string plain)
        {
            // ThrowsAny also accepts derived exception types, since these two inputs may fail in
            // different ways.
            Assert.ThrowsAny<Exception>(() => Encryption.DecryptString(plain, PassPhrase));
        }

        [Fact]
        public void A_changed_or_foreign_value_throws()
        {
            string stored = Encryption.EncryptString("1234", PassPhrase);
            char[] changed = stored.ToCharArray();
            // Changes one character to 'A' or 'B', whichever differs from the current one, so the
            // stored value is certain to change.
            changed[10] = changed[10] == 'A' ? 'B' : 'A';

            Assert.Throws<CryptographicException>(() => Encryption.DecryptString(new string(changed), PassPhrase));
            // A value encrypted under another phrase must throw CryptographicException here
            // instead of decrypting to wrong text.
            Assert.Throws<CryptographicException>(() => Encryption.DecryptString(Encryption.EncryptString("1234", "anderes Programm"), PassPhrase));
        }
    }
}
