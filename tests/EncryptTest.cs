/*
 * Checks the library's two text transforms: EncryptString and DecryptString must round-trip text
 * holding pipes and Chinese, and the output of NoneEncrypt must follow the static
 * SystemParameter.EncryptMethod setting.
 */
using velsavio.UserCenter.Tools;
using Xunit;

//SystemParameter 是静态的，测试不并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace velsavio.UserCenter.Tests
{
    public class EncryptTest
    {
        [Fact]
        public void EncryptStringThenDecryptStringGivesTheTextBack()
        {
            Encrypt EncDec = new Encrypt();
            string Encrypted = EncDec.EncryptString("12|用户|昵称");
            Assert.NotEqual("12|用户|昵称", Encrypted);
            Assert.Equal("12|用户|昵称", EncDec.DecryptString(Encrypted));
        }

        [Fact]
        public void NoneEncryptHashesByEncryptMethod()
        {
            int Method = SystemParameter.EncryptMethod;
            try
            {
                // Methods 0 and 1 each give a fixed uppercase hex string, of different lengths,
                // for the same input, and 2 returns the text unchanged; the setting is restored in
                // finally so that later tests see the old value.
                SystemParameter.EncryptMethod = 0;
                Assert.Equal("E5937D08C6B48E1212D1437483308CBA6F117DF9", Function.NoneEncrypt("secret"));
                SystemParameter.EncryptMethod = 1;
                Assert.Equal("5EF50BDFAEBA5BE9DABDC9804099A663", Function.NoneEncrypt("secret"));
                SystemParameter.EncryptMethod = 2;
                Assert.Equal("secret", Function.NoneEncrypt("secret"));
            }
            finally
            {
                SystemParameter.EncryptMethod = Method;
            }
        }
    }
}
