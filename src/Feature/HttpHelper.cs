/*
 * Builds HttpOptions from common request settings and runs them through a new WebRequestUtility
 * for each call, so no request state is shared between calls. Get, both Post overloads and Upload
 * start from GetDefault or PostDefault and set their body fields. They then invoke the optional
 * action on the finished options, so the caller can override any value, including the body, just
 * before sending. PostDefault builds on GetDefault and changes only the method, the body encoding
 * and the default content type. Failures during the request itself come back in the HttpResult
 * rather than as exceptions.
 */
using System;
using System.Net;
using System.Text;

namespace Common.Feature
{
    /// <summary>
    /// Http网络访问类
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// GET请求
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="contentType">内容类型，如null则默认："application/x-www-form-urlencoded"</param>
        /// <param name="cookie">Cookie集合</param>
        /// <param name="timeout">超时时间(ms)</param>
        /// <param name="keepAlive">是否是持久连接</param>
        /// <param name="resultEncoding">返回数据编码，null则使用当前页编码</param>
        /// <param name="action">高级操作</param>
        public static HttpResult Get(string url,
            string contentType = null,
            CookieCollection cookie = null,
            int? timeout = null,
            bool? keepAlive = null,
            Encoding resultEncoding = null,
            Action<HttpOptions> action = null)
        {
            // The method stays "Get", so WebRequestUtility sends no body even if the action sets
            // PostData.
            var item = GetDefault(url, contentType, cookie, timeout, keepAlive, resultEncoding);
            action?.Invoke(item);
            return new WebRequestUtility().Request(item);
        }


        /// <summary>
        /// POST请求
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="data">访问数据，请求方式如果是get则会自动忽略</param>
        /// <param name="contentType">内容类型，如null则默认："application/x-www-form-urlencoded；charset={postEncoding.WebName}  "</param>
        /// <param name="cookie">Cookie集合</param>
        /// <param name="timeout">超时时间(ms)</param>
        /// <param name="keepAlive">是否是持久连接</param>
        /// <param name="postEncoding">POST编码，null则使用utf-8编码</param>
        /// <param name="resultEncoding">返回数据编码，null则使用当前页编码</param>
        /// <param name="action">高级操作</param>
        public static HttpResult Post(string url,
            string data,
            string contentType = null,
            CookieCollection cookie = null,
            int? timeout = null,
            bool? keepAlive = null,
            Encoding postEncoding = null,
            Encoding resultEncoding = null,
            Action<HttpOptions> action = null)
        {
            var item = PostDefault(url, contentType, cookie, timeout, keepAlive, postEncoding, resultEncoding);
            // PostData is the string body and is encoded with PostEncoding only at send time, so
            // an action that changes PostEncoding also changes the bytes sent, while the charset
            // already written into ContentType stays as it was.
            item.PostData = data;
            action?.Invoke(item);
            return new WebRequestUtility().Request(item);
        }


        /// <summary>
        /// POST请求
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="data">访问数据(仅支持post)</param>
        /// <param name="contentType">内容类型，如null则默认："application/x-www-form-urlencoded"</param>
        /// <param name="cookie">Cookie集合</param>
        /// <param name="timeout">超时时间(ms)</param>
        /// <param name="keepAlive">是否是持久连接</param>
        /// <param name="postEncoding">POST编码，null则使用utf-8编码</param>
        /// <param name="resultEncoding">返回数据编码，null则使用当前页编码</param>
        /// <param name="action">高级操作</param>
        public static HttpResult Post(string url,
            byte[] data,
            string contentType = null,
            CookieCollection cookie = null,
            int? timeout = null,
            bool? keepAlive = null,
            Encoding postEncoding = null,
            Encoding resultEncoding = null,
            Action<HttpOptions> action = null)
        {
            var item = PostDefault(url, contentType, cookie, timeout, keepAlive, postEncoding, resultEncoding);
            // PostDataType.Byte makes the sender use ByteData as it is and ignore PostData; a null
            // array sends no body.
            item.PostDataType = PostDataType.Byte;
            item.ByteData = data;
            action?.Invoke(item);
            return new WebRequestUtility().Request(item);
        }
        /// <summary>
        /// 文件上传请求
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="model">参数</param>
        /// <param name="cookie">Cookie集合</param>
        /// <param name="timeout">超时时间(ms)</param>
        /// <param name="keepAlive">是否是持久连接</param>
        /// <param name="postEncoding">POST编码，null则使用utf-8编码</param>
        /// <param name="resultEncoding">返回数据编码，null则使用当前页编码</param>
        /// <param name="action">高级操作</param>
        public static HttpResult Upload(string url,
            HttpUpload model,
            CookieCollection cookie = null,
            int? timeout = null,
            bool? keepAlive = null,
            Encoding postEncoding = null,
            Encoding resultEncoding = null,
            Action<HttpOptions> action = null)
        {
            // The header carries HttpUpload.Boundary, so the body from GetData must be delimited with
            // that same boundary. A null model throws here.
            var item = PostDefault(url, contentType: $"multipart/form-data; boundary={HttpUpload.Boundary}",
                                     cookie: cookie,
                                     timeout: timeout,
                                     keepAlive: keepAlive,
                                     postEncoding: postEncoding,
                                     resultEncoding: resultEncoding);

            // With a byte body and an explicit content type, postEncoding has no effect on what is
            // sent, since no string gets encoded.
            item.PostDataType = PostDataType.Byte;
            item.ByteData = model.GetData();
            action?.Invoke(item);
            return new WebRequestUtility().Request(item);
        }
        /// <summary>
        /// 参数类
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="contentType">内容类型，如null则默认："application/x-www-form-urlencoded"</param>
        /// <param name="cookie">Cookie集合</param>
        /// <param name="timeout">超时时间(ms)</param>
        /// <param name="keepAlive">是否是持久连接</param>
        /// <param name="resultEncoding">返回数据编码，null则使用当前页编码</param>
        public static HttpOptions GetDefault(string url,
            string contentType = null,
            CookieCollection cookie = null,
            int? timeout = null,
            bool? keepAlive = null,
            Encoding resultEncoding = null)
        {
            var item = new HttpOptions();
            item.Url = url;
            // A null cookie becomes an empty collection, which SetCookie treats the same as having
            // no cookies.
            item.Cookie = cookie ?? new CookieCollection();
            // "Get" is passed through as the HTTP method; SetPostData lowercases the method for
            // its own check, so only POST or PUT methods carry a body.
            item.Method = "Get";
            if (timeout != null)
            {
                // A null timeout keeps whatever Timeout HttpOptions already holds;
                // WebRequestUtility applies only values above zero.
                item.Timeout = timeout.Value;
            }
            if (keepAlive != null)
            {
                item.KeepAlive = keepAlive.Value;
            }
            if (resultEncoding != null)
            {
                item.ResponseEncoding = resultEncoding;
                // An explicit result encoding turns off charset detection, so the body is decoded
                // only with this encoding and any meta charset in the page is ignored.
                item.AutoSetEncoding = false;
            }
            if (!string.IsNullOrEmpty(contentType))
            {
                // A null or empty content type leaves the value HttpOptions already holds.
                item.ContentType = contentType;
            }
            return item;
        }
        /// <summary>
        /// post参数类
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="contentType">内容类型，如null则默认："application/x-www-form-urlencoded；charset={postEncoding.WebName}  "</param>
        /// <param name="cookie">Cookie集合</param>
        /// <param name="timeout">超时时间(ms)</param>
        /// <param name="keepAlive">是否是持久连接</param>
        /// <param name="postEncoding">POST编码，null则使用utf-8编码</param>
        /// <param name="resultEncoding">返回数据编码，null则使用当前页编码</param>
        public static HttpOptions PostDefault(string url,
            string contentType = null,
            CookieCollection cookie = null,
            int? timeout = null,
            bool? keepAlive = null,
            Encoding postEncoding = null,
            Encoding resultEncoding = null)
        {
            var item = GetDefault(url, contentType, cookie, timeout, keepAlive, resultEncoding);
            // GetDefault has already copied a non-empty contentType, so only the method and the
            // body encoding are added here.
            item.Method = "POST";
            item.PostEncoding = postEncoding ?? Encoding.UTF8;
            if (string.IsNullOrEmpty(contentType))
            {
                // WebName gives the registered charset name, so with no postEncoding the header
                // becomes application/x-www-form-urlencoded; charset=utf-8.
                item.ContentType = "application/x-www-form-urlencoded; charset=" + item.PostEncoding.WebName;
            }
            return item;
        }

    }
}
