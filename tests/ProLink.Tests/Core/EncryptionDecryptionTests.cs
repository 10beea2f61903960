using ProLink.Core.Client;
using Xunit;

namespace ProLink.Tests.Core
{
    /// <summary>
    /// Passwords as the program keeps them: encrypted when a configuration is saved or uploaded, decrypted when it is
    /// loaded or downloaded again.
    /// </summary>
    public class EncryptionDecryptionTests
    {
        private const string Password = "Batch operator 2024";

        [Fact]
        public void SavedPassword_LongerThanOneBlock_DecryptsWhole()
        {
            string saved = global::ProLink.Controls.EncryptionDecryption.Encrypt(Password, "");

            Assert.Equal(Password, global::ProLink.Controls.EncryptionDecryption.Decrypt(saved, ""));
        }

        [Fact]
        public void TransferredPassword_LongerThanOneBlock_DecryptsWhole()
        {
            string stored = EncryptionDecryptions.Encrypt(Password, "");

            Assert.Equal(Password, EncryptionDecryptions.Decrypt(stored, "").Trim());
        }
    }
}
