using System.Xml.Linq;
using Newtonsoft.Json;

namespace Common.RSA
{
    public partial class RSAHelper
    {
        /// <summary>
        /// 本进程的密钥对（公钥, 私钥），首次取 PrivateKey 时生成
        /// </summary>
        private static System.Tuple<string, string> processKey;

        /// <summary>
        /// 由公钥（XML，或 PrivateKey 给出的 JSON）得到加密用的密钥
        /// </summary>
        public static RsaClass XmlPublicKey(string publicKey)
        {
            return new RsaClass(publicKey);
        }

        /// <summary>
        /// 由私钥（XML，或 PrivateKey 给出的 JSON）得到解密、签名用的密钥
        /// </summary>
        public static RsaClass XmlPrivateKey(string privateKey)
        {
            return new RsaClass(privateKey);
        }

        /// <summary>
        /// 本进程私钥的 JSON 形式：各字段与 XML 密钥的元素同名（Modulus、Exponent、P、Q、DP、DQ、InverseQ、D），值为 Base64
        /// </summary>
        private static string ToJsonString()
        {
            if (processKey == null)
            {
                processKey = RSACodeAssist.RSAKeyGenerator_Rsa(0);
            }
            return JsonConvert.SerializeXNode(XElement.Parse(processKey.Item2), Formatting.None, true);
        }
    }
}
