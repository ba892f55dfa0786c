/*
 * Wraps RSA key generation, public-key encryption, private-key signing and private-key decryption.
 * Ciphertext and signatures are exchanged as Base64 text, and plain text as UTF-8. The byte
 * overload of Encrypt works through a block-copy helper, while the string overload encrypts in a
 * single call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Common.RSA
{
    public partial class RSAHelper
    {
        public static string PrivateKey
        {
            get
            {
                return ToJsonString();
            }
        }
        #region 代理方式

        //这里重新封装Rsa私钥公钥生成器
        public static KeyValuePair<string, string> Code()
        {
            // Returns the generator's first tuple item as Key and its second as Value.
            var code = RSACodeAssist.RSAKeyGenerator_Rsa(0);
            return new KeyValuePair<string, string>(code.Item1, code.Item2);
        }
        public static string Encrypt(byte[] data, string publickey)
        {
            if (string.IsNullOrEmpty(publickey))
            {
                throw new Exception("请设置公钥！");
            }
            using (MemoryStream plaintStream = new MemoryStream(data))
            using (MemoryStream crypotStream = new MemoryStream())
            {
                Func<byte[], byte[]> encryptFunc = XmlPublicKey(publickey).Encrypt;
                // Passes the plaintext, an empty output stream, a block size of 117 bytes and the
                // encryption delegate to StreamX.CopyToStreamFromFunc. Whatever it writes to the
                // output is Base64-encoded as one string.
                StreamX.CopyToStreamFromFunc(plaintStream, crypotStream, 117, encryptFunc);
                return crypotStream.ToArray().ToBase64String();
            }
        }
        public static string Encrypt(string input, string publicKey)
        {
            return XmlPublicKey(publicKey).Encrypt(Encoding.UTF8.GetBytes(input)).ToBase64String();//使用RM和EM生成公钥进行加密
        }

        public static string PrivateKeyEncrypt(string data, string privateKey)
        {
            if (String.IsNullOrWhiteSpace(privateKey))
            {
                throw new Exception("请设置私钥！");
            }
            // The result comes from RsaClass.RSASign over the UTF-8 bytes with SHA256, then
            // Base64-encoded.
            return RsaClass.RSASign(Encoding.UTF8.GetBytes(data), privateKey, "SHA256").ToBase64String();
        }
        public static string Decrypt(string input, string privateKey)
        {
            // Reverses the string Encrypt: it Base64-decodes the input, decrypts with the private
            // key, then reads the bytes as UTF-8.
            return Encoding.UTF8.GetString(XmlPrivateKey(privateKey).Decrypt(Convert.FromBase64String(input)));
        }
        #endregion


        #region 辅助类

        private static System.Text.Encoding encoding;
        #endregion
    }
}
