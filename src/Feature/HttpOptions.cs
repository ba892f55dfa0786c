using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Common.Feature
{
    /// <summary>
    /// Http请求参数类
    /// </summary>
    public class HttpOptions
    {
        /// <summary>
        /// 访问地址
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 请求方式，默认GET
        /// </summary>
        public string Method { get; set; } = "GET";
        /// <summary>
        /// 超时时间(ms)，默认100秒；小于等于0则使用HttpWebRequest的默认值
        /// </summary>
        public int Timeout { get; set; } = 100000;
        /// <summary>
        /// 是否是持久连接，默认是
        /// </summary>
        public bool KeepAlive { get; set; } = true;
        /// <summary>
        /// Http协议版本，只能是1.0或1.1，默认1.1
        /// </summary>
        public Version ProtocolVersion { get; set; } = HttpVersion.Version11;
        /// <summary>
        /// 请求标头Accept
        /// </summary>
        public string Accept { get; set; } = "text/html, application/xhtml+xml, */*";
        /// <summary>
        /// 客户端标识UserAgent，null则不设置
        /// </summary>
        public string UserAgent { get; set; }
        /// <summary>
        /// 来路地址，null则不设置
        /// </summary>
        public string Referer { get; set; }
        /// <summary>
        /// 内容类型，默认："application/x-www-form-urlencoded"
        /// </summary>
        public string ContentType { get; set; } = "application/x-www-form-urlencoded";
        /// <summary>
        /// 请求Header（Content-Type、UserAgent等受限标头请使用对应属性）
        /// </summary>
        public WebHeaderCollection Header { get; set; } = new WebHeaderCollection();
        /// <summary>
        /// Cookie集合
        /// </summary>
        public CookieCollection Cookie { get; set; }
        /// <summary>
        /// POST数据类型，默认字符串
        /// </summary>
        public PostDataType PostDataType { get; set; } = PostDataType.String;
        /// <summary>
        /// POST的字符串数据；PostDataType为FilePath时为文件路径
        /// </summary>
        public string PostData { get; set; }
        /// <summary>
        /// POST的Byte数据（PostDataType为Byte时使用）
        /// </summary>
        public byte[] ByteData { get; set; }
        /// <summary>
        /// POST编码，null则使用utf-8编码
        /// </summary>
        public Encoding PostEncoding { get; set; }
        /// <summary>
        /// 返回数据编码，默认utf-8
        /// </summary>
        public Encoding ResponseEncoding { get; set; } = Encoding.UTF8;
        /// <summary>
        /// 是否按页面的meta charset自动设置返回数据编码，默认是
        /// </summary>
        public bool AutoSetEncoding { get; set; } = true;
        /// <summary>
        /// 返回数据的处理方式，File则按大文件下载处理（超长超时、持久连接）
        /// </summary>
        public ResultByteResponseType ResultByteResponseType { get; set; } = ResultByteResponseType.Byte;
        /// <summary>
        /// 代理地址，如"http://host:port"，null则不使用代理
        /// </summary>
        public string ProxyIP { get; set; }
        /// <summary>
        /// 是否使用证书（CerCollection）
        /// </summary>
        public bool IsUseCret { get; set; }
        /// <summary>
        /// 证书集合（IsUseCret为true时添加到请求）
        /// </summary>
        public X509CertificateCollection CerCollection { get; set; }
        /// <summary>
        /// 证书列表，不为空时替换请求的证书并校验服务器证书
        /// </summary>
        public X509CertificateCollection CertPath { get; set; }
    }

    /// <summary>
    /// POST数据类型
    /// </summary>
    public enum PostDataType
    {
        /// <summary>
        /// 字符串
        /// </summary>
        String,
        /// <summary>
        /// Byte数据
        /// </summary>
        Byte,
        /// <summary>
        /// 文件路径
        /// </summary>
        FilePath
    }

    /// <summary>
    /// 返回数据的处理方式
    /// </summary>
    public enum ResultByteResponseType
    {
        /// <summary>
        /// Byte数据（默认）
        /// </summary>
        Byte,
        /// <summary>
        /// 文件下载
        /// </summary>
        File
    }
}
