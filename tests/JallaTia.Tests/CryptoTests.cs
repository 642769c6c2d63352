using JallaTia.Classes;
using Xunit;

namespace JallaTia.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptStringThenDecryptStringGivesTheTextBack()
        {
            var secret = BackupManagerMD5.EncryptString("Data Source=.;Password=پسورد");

            Assert.NotEqual("Data Source=.;Password=پسورد", secret);
            Assert.Equal("Data Source=.;Password=پسورد", BackupManagerMD5.DecryptString(secret));
        }
    }
}
