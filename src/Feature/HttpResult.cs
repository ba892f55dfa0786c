/*
 * HttpResult is a mutable holder that WebRequestUtility.Request fills with the status, headers,
 * cookies and body of one response. IsSuccess reduces it to a single check. When the request
 * throws before a response arrives, only StatusCode and Content are set, so Header, the cookies
 * and Bytes stay null.
 */
using System.Net;

namespace Common.Feature
{

    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class WebRequestExtension
    {
        public static bool IsSuccess(this HttpResult result)
        {
            // Only 200 counts as success. Other 2xx codes such as 201 or 204 return false, as does
            // the NotFound that Request records for any exception.
            return result.StatusCode == System.Net.HttpStatusCode.OK;
        }
    }

    /// <summary>
    /// Http请求返回的类
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 状态码
        /// </summary>
        private System.Net.HttpStatusCode statusCode;
        /// <summary>
        /// 状态描述
        /// </summary>
        private string statusDescription;
        /// <summary>
        /// Http头部
        /// </summary>
        private System.Net.WebHeaderCollection header;
        /// <summary>
        /// Cookie字符串
        /// </summary>
        private string cookieContent;
        /// <summary>
        /// Cookie对象集合
        /// </summary>
        private CookieCollection cookieCollection;
        /// <summary>
        /// 返回的Byte数据
        /// </summary>
        private byte[] bytes;
        /// <summary>
        /// 返回的String数据
        /// </summary>
        private string content;
        /// <summary>
        /// 状态码
        /// </summary>
        public System.Net.HttpStatusCode StatusCode
        {
            get { return this.statusCode; }
            set { this.statusCode = value; }
        }
        /// <summary>
        /// 状态描述
        /// </summary>
        public string StatusDescription
        {
            get { return this.statusDescription; }
            set { this.statusDescription = value; }
        }
        /// <summary>
        /// Http头部
        /// </summary>
        public System.Net.WebHeaderCollection Header
        {
            get { return this.header; }
            set { this.header = value; }
        }
        /// <summary>
        /// Cookie字符串
        /// </summary>
        public string CookieContent
        {
            // Raw Set-Cookie header text; when a response has several Set-Cookie headers, the
            // header collection joins them with commas into this one string.
            get { return this.cookieContent; }
            set { this.cookieContent = value; }
        }
        /// <summary>
        /// Cookie对象集合
        /// </summary>
        public System.Net.CookieCollection CookieCollection
        {
            get { return this.cookieCollection; }
            set { this.cookieCollection = value; }
        }
        /// <summary>
        /// 返回的Byte数据
        /// </summary>
        public byte[] Bytes
        {
            // Undecoded body bytes; Content holds the same bytes decoded as text.
            get { return this.bytes; }
            set { this.bytes = value; }
        }
        /// <summary>
        /// 返回的String数据
        /// </summary>
        public string Content
        {
            // On failure this holds an error message in place of a body.
            get { return this.content; }
            set { this.content = value; }
        }
    }
}
