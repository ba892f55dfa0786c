using System;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Common.RSA
{
    /// <summary>
    /// 一个 RSA 密钥：按 PKCS#1 v1.5 加密、解密一块数据，以及签名
    /// </summary>
    public class RsaClass
    {
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

        /// <param name="key">XML 密钥，或 RSAHelper.PrivateKey 给出的 JSON 密钥</param>
        public RsaClass(string key)
        {
            if (key.TrimStart().StartsWith("{"))
            {
                key = JsonConvert.DeserializeXNode(key, "RSAKeyValue").ToString();
            }
            this.rsa.FromXmlString(key);
        }

        /// <summary>
        /// 加密一块（1024 位密钥最多 117 字节），得到 128 字节密文
        /// </summary>
        public byte[] Encrypt(byte[] data)
        {
            return this.rsa.Encrypt(data, false);
        }

        /// <summary>
        /// 解密一块密文
        /// </summary>
        public byte[] Decrypt(byte[] data)
        {
            return this.rsa.Decrypt(data, false);
        }

        /// <summary>
        /// 用私钥对数据签名（PKCS#1 v1.5）
        /// </summary>
        /// <param name="hashName">哈希算法名，如 "SHA256"</param>
        public static byte[] RSASign(byte[] data, string privateKey, string hashName)
        {
            return new RsaClass(privateKey).rsa.SignData(data, new HashAlgorithmName(hashName), RSASignaturePadding.Pkcs1);
        }
    }
}
