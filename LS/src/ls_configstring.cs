/*
 * Supplies the connection string and the wage key from configuration, and encrypts or decrypts
 * single wage values with AES in CBC mode. Both directions build their cipher through Cipher, so
 * the same key gives matching results.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace LS.DAL_SQL
{
    /// <summary>
    /// The connection string and the wage cells' key, as the config gives them, and the cipher of
    /// the wage cells.
    /// </summary>
    public class ls_configstring
    {
        //连接字符串：按配置原样交回
        public string Decryplssting(string strConnection)
        {
            return strConnection;
        }

        //工资数据密钥：配置中的 lspass
        public byte[] Decryppassting()
        {
            return Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["lspass"] ?? "");
        }

        //加密工资数据：AES，Base64 文本，15 字节以内的值得 24 个字符
        public string EncryDatasting(string strData, byte[] key)
        {
            using (Aes aes = Cipher(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(strData ?? "");
                // PKCS7 padding rounds up to whole 16-byte blocks: a 15-byte value fills one block
                // and gives 24 Base64 characters, while a 16-byte value needs two blocks and gives
                // 44.
                return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
            }
        }

        //解密工资数据：不是密文的值（空值、明文）原样交回
        public string DecryDatasting(string strData, byte[] key)
        {
            if (string.IsNullOrEmpty(strData))
            {
                return "";
            }
            try
            {
                using (Aes aes = Cipher(key))
                {
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(strData), aes.IV));
                }
            }
            catch (Exception)
            {
                // Text that is not Base64, or whose bytes are not whole padded blocks, ends up
                // here: a stored 3500 decodes to 3 bytes, fails decryption, and is returned as
                // 3500.
                return strData;
            }
        }

        private static Aes Cipher(byte[] key)
        {
            // The SHA-256 of the configured key is a 32-byte AES key, so key text of any length
            // can be used.
            byte[] hash = SHA256.HashData(key ?? new byte[0]);
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = MD5.HashData(hash);
            return aes;
        }
    }
}
