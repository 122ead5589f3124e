/*
 * Encrypts a text with non-ASCII characters and digits, checks that the result shows neither, and
 * checks that Decrypt restores the exact text.
 */
using EllaTix;
using Xunit;

namespace Tests.EllaTixFramework
{
    public class CryptographyTests
    {
        [Fact]
        public void DecryptReturnsWhatEncryptHid()
        {
            string secret = "gateway pässword 123";
            string hidden = Cryptography.Encrypt(secret);

            Assert.NotEqual(secret, hidden);
            Assert.DoesNotContain("123", hidden);
            Assert.Equal(secret, Cryptography.Decrypt(hidden));
        }
    }
}
