/*
 * Encrypts and decrypts whole files with Rijndael, using a 16-byte key derived from the static
 * password, and wraps file deletion and creation. Both cipher methods derive the key in the same
 * way from dbfilepassword, so a file decrypts only while DBFilePassword holds the value used at
 * encryption. Changing that property affects every later call in the process. Bytes are copied one
 * at a time through a CryptoStream, and errors are rethrown with Chinese messages.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Security.Cryptography;  //加密解密

namespace HelperDLL
{
    public  class FileDB
    {
        /// <summary>
        /// This value is shared process-wide. Assigning DBFilePassword changes the key for every
        /// later encrypt or decrypt call.
        /// </summary>
        private static string dbfilepassword = "<db-file-password>";
        public static string  DBFilePassword
        {
            get {return dbfilepassword;}
            set { dbfilepassword = value; }
        }

        /// <summary>
        /// 对文件进行加密
        /// </summary>
        /// <param name="inputFile">待加密的文件路径</param>
        /// <param name="outputFile">加密后的文件路径</param>
        /// <exception cref="Exception">文件操作异常</exception>
        public static void EncryptFile(string inputFile, string outputFile)
        {
            try
            {
                // 初始化AES加密实例
                UnicodeEncoding ByteConverter = new UnicodeEncoding();
                // UnicodeEncoding produces UTF-16, which uses two bytes per character, so only the
                // first 8 characters reach the key. A 5-character password gives 10 bytes, and the
                // last 6 key bytes stay zero.
                byte[] bdbfilepassword = ByteConverter.GetBytes(dbfilepassword);
                byte[] keyArray = new byte[16];
                int passwordLength = Math.Min(bdbfilepassword.Length, 16);
                Array.Copy(bdbfilepassword, keyArray, passwordLength);
                // The output file is created before the input is opened, so a missing input file
                // still leaves an empty output file behind.
                using (FileStream fsOutput = new FileStream(outputFile, FileMode.Create))
                {
                    RijndaelManaged rmCrypto = new RijndaelManaged();
                    // The same 16 bytes serve as both key and IV. The IV length matches Rijndael's
                    // default 128-bit block size.
                    ICryptoTransform encryptor = rmCrypto.CreateEncryptor(keyArray, keyArray);
                    CryptoStream Encryptstream = new CryptoStream(fsOutput, encryptor, CryptoStreamMode.Write);

                    // 读取并加密文件内容
                    using (FileStream fsInput = new FileStream(inputFile, FileMode.Open))
                    {
                        int data;
                        while ((data = fsInput.ReadByte()) != -1)
                            Encryptstream.WriteByte((byte)data);

                        // 关闭所有资源
                        fsInput.Close();
                        // Closing the CryptoStream writes the final padded block; skipping this
                        // step would truncate the ciphertext. It also closes fsOutput, so the next
                        // Close has no further effect.
                        Encryptstream.Close();
                        fsOutput.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("加密文件时出错: " + ex.Message);
            }
        }

        /// <summary>
        /// 对文件进行解密
        /// </summary>
        /// <param name="inputFile">待解密的文件路径</param>
        /// <param name="outputFile">解密后的文件路径</param>
        /// <exception cref="Exception">文件操作异常</exception>
        public static void DecryptFile(string inputFile, string outputFile)
        {
            try
            {
                // 初始化AES解密实例
                UnicodeEncoding ByteConverter = new UnicodeEncoding();
                byte[] bdbfilepassword = ByteConverter.GetBytes(dbfilepassword);
                byte[] keyArray = new byte[16];
                // The key must be derived exactly as in EncryptFile, or decryption will fail or
                // produce garbage.
                Array.Copy(bdbfilepassword, keyArray, Math.Min(bdbfilepassword.Length, 16));

                // 读取并解密文件内容
                using (FileStream fsInput =new System.IO.FileStream (inputFile, FileMode.Open))
                {
                    RijndaelManaged rmCrypto = new RijndaelManaged();
                    ICryptoTransform decryptor = rmCrypto.CreateDecryptor(keyArray, keyArray);
                    CryptoStream Encryptstream = new CryptoStream(fsInput, decryptor, CryptoStreamMode.Read);
                    // The output is created only after the input opens. A failure partway through
                    // decryption can leave a partially written output file.
                    using (FileStream fsOutput = new System.IO.FileStream(outputFile, FileMode.Create))
                    {
                        int data;
                        // With a wrong key, a padding error is typically raised when the final
                        // block is read.
                        while ((data = Encryptstream.ReadByte()) != -1)
                            fsOutput.WriteByte((byte)data);

                        // 关闭所有资源
                        fsOutput.Close();
                        Encryptstream.Close();
                        fsInput.Close();
                    }
                }
            }
            catch (Exception)
            {
                // The original exception is discarded, so the cause, such as a wrong key or a
                // missing file, cannot be told apart.
                throw new Exception("解密文件时出错");
            }
        }

        /// <summary>
        /// 删除指定路径的文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <exception cref="Exception">删除文件操作异常</exception>
        public static void FileDelete(string filePath)
        {
            try
            {
                // File.Delete does not throw when the file is absent, but it does throw when the
                // directory is missing or access is denied.
                System.IO.File.Delete(filePath);
            }
            catch (Exception)
            {
                throw new Exception("删除文件出错");
            }
        }

        /// <summary>
        /// 文件创建
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <exception cref="Exception">文件创建异常</exception>
        public static void FileCreate(string filePath)
        {
            try
            {
                // File.Create truncates an existing file to zero length, and Close releases the
                // handle at once so other code can open the file.
                System.IO.File.Create(filePath).Close();
            }
            catch (Exception)
            {
                throw new Exception("创建文件出错");
            }
        }
    }
}
