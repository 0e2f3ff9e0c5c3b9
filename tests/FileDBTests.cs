/*
 * Round-trips files through FileDB encryption and checks file creation and deletion.
 * FileDB.DBFilePassword is static, so each instance saves its value when built and restores it in
 * Dispose. xUnit builds a new instance per test, so a password set in one test does not reach the
 * next. Each instance also gets its own temporary folder, which is removed in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using HelperDLL;
using Xunit;

namespace HelperDLL.Tests
{
    public class FileDBTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "filedb-" + Guid.NewGuid().ToString("N"));
        private readonly string defaultPassword = FileDB.DBFilePassword;
        /// <summary>
        /// Mixed Chinese and ASCII text checks that multi-byte content survives byte for byte.
        /// </summary>
        private readonly byte[] plain = Encoding.UTF8.GetBytes("多段数据 multi-segment data 0123456789");

        public FileDBTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            FileDB.DBFilePassword = defaultPassword;
            Directory.Delete(dir, true);
        }

        private string P(string name) { return Path.Combine(dir, name); }

        [Fact]
        public void EncryptThenDecryptGivesSameBytesWithDefaultAndSetPassword()
        {
            File.WriteAllBytes(P("a.txt"), plain);
            FileDB.EncryptFile(P("a.txt"), P("a.enc"));
            Assert.NotEqual(plain, File.ReadAllBytes(P("a.enc")));
            FileDB.DecryptFile(P("a.enc"), P("a.dec"));
            Assert.Equal(plain, File.ReadAllBytes(P("a.dec")));

            FileDB.DBFilePassword = "另一个密码";
            FileDB.EncryptFile(P("a.txt"), P("b.enc"));
            // Different passwords must give different ciphertexts for the same input.
            Assert.NotEqual(File.ReadAllBytes(P("a.enc")), File.ReadAllBytes(P("b.enc")));
            FileDB.DecryptFile(P("b.enc"), P("b.dec"));
            Assert.Equal(plain, File.ReadAllBytes(P("b.dec")));
        }

        [Fact]
        public void WrongPasswordDoesNotGiveThePlainTextBack()
        {
            File.WriteAllBytes(P("a.txt"), plain);
            FileDB.EncryptFile(P("a.txt"), P("a.enc"));
            FileDB.DBFilePassword = "wrong";
            // Either outcome passes: decryption may throw with its fixed message, or it may write
            // bytes that differ from the plain text.
            try
            {
                FileDB.DecryptFile(P("a.enc"), P("a.dec"));
                Assert.NotEqual(plain, File.ReadAllBytes(P("a.dec")));
            }
            catch (Exception ex)
            {
                Assert.Equal("解密文件时出错", ex.Message);
            }
        }

        [Fact]
        public void FileCreateAndFileDelete()
        {
            FileDB.FileCreate(P("new.db"));
            Assert.True(File.Exists(P("new.db")));
            File.WriteAllText(P("new.db"), "x");
            FileDB.FileDelete(P("new.db"));
            Assert.False(File.Exists(P("new.db")));
            // Creating a file inside a missing directory throws exactly System.Exception with a
            // fixed message, because Assert.Throws matches the exact type.
            Exception ex = Assert.Throws<Exception>(() => FileDB.FileCreate(P("missing/dir/x.db")));
            Assert.Equal("创建文件出错", ex.Message);
        }
    }
}
