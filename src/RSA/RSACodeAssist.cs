using System;
using System.Security.Cryptography;

namespace Common.RSA
{
    /// <summary>
    /// RSA 密钥生成
    /// </summary>
    public static class RSACodeAssist
    {
        /// <summary>
        /// 生成一对 XML 形式的密钥：Item1 公钥，Item2 私钥
        /// </summary>
        /// <param name="keySize">密钥位数，0 为 1024（明文按 117 字节分块正合此长度）</param>
        public static Tuple<string, string> RSAKeyGenerator_Rsa(int keySize)
        {
            using (var rsa = new RSACryptoServiceProvider(keySize > 0 ? keySize : 1024))
            {
                return Tuple.Create(rsa.ToXmlString(false), rsa.ToXmlString(true));
            }
        }
    }
}
