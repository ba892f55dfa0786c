/*
 * Sends one HTTP request described by HttpOptions through HttpWebRequest and turns the reply into
 * an HttpResult. Request drives the path: ConfigRequest builds the request in a fixed order, from
 * base settings through headers, cookies, proxy and certificates to the body last. GetResponse
 * then sends it, and ConfigResponse copies status, headers and cookies before reading and decoding
 * the body. The current request and response live in instance fields between these steps, so an
 * instance serves one request at a time. The nested MsMultiPartFormData builds multipart bodies on
 * its own, and PostDataServer posts one without HttpOptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Common.Feature
{
    /// <summary>
    /// Http的请求对象
    /// </summary>
    public class WebRequestUtility
    {
        /// <summary>
        /// Http的请求对象
        /// </summary>
        private System.Net.HttpWebRequest httpRequest;
        /// <summary>
        /// Http的请求回应对象
        /// </summary>
        private System.Net.HttpWebResponse httpResponse;
        /// <summary>
        /// Set anew by SetHttpBase on every Request, so a reused instance drops the previous
        /// request.
        /// </summary>
        protected System.Net.HttpWebRequest request
        {
            get { return this.httpRequest; }
            set { this.httpRequest = value; }
        }
        /// <summary>
        /// Set by ConfigResponse before GetByte reads from it.
        /// </summary>
        protected System.Net.HttpWebResponse response
        {
            get { return this.httpResponse; }
            set { this.httpResponse = value; }
        }
        /// <summary>
        /// Http的请求方法
        /// </summary>
        /// <param name="options">请求参数类</param>
        /// <returns>返回Http请求方法之后的回应类</returns>
        public HttpResult Request(HttpOptions options)
        {
            HttpResult result = new HttpResult();
            try
            {
                //Action---begin
                //申请实例（使用默认值实例）
                this.ConfigRequest(options);
                //获取response
                System.Net.HttpWebResponse senderResponse = (HttpWebResponse)request.GetResponse();
                // The body is read here, before the response is closed below; closing it first
                // would leave GetByte with nothing to read.
                this.ConfigResponse(options, senderResponse, result);
                //关闭response
                senderResponse.Close();
                senderResponse = null;
                // Abort runs only after the body has been copied out, so it cannot cut the read
                // short.
                this.request.Abort();
                //Action---end
            }
            catch (Exception ex)
            {
                // The response of a 4xx or 5xx reply is closed, so its connection is released.
                (ex as WebException)?.Response?.Close();
                //设置异常状态的代码
                result.StatusCode = System.Net.HttpStatusCode.NotFound;
                // Status becomes NotFound for every exception here, including a WebException for a
                // 4xx or 5xx reply and errors raised while building the request, so a 500 from the
                // server is reported as NotFound with the exception message in Content.
                result.Content = string.Format(@"异常:{0}", ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Http的请求方法内部调使用
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void ConfigRequest(HttpOptions item)
        {
            //设置请求基础信息
            this.SetHttpBase(item);
            //设置请求Header
            this.SetHeader(item);
            //设置Cookie
            this.SetCookie(item);
            //设置代理
            this.SetProxy(item);
            //设置证书
            this.SetCer(item);
            //设置证书列表
            this.SetCerList(item);
            //设置post数据
            this.SetPostData(item);
        }
        /// <summary>
        /// 设置请求基础信息
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetHttpBase(HttpOptions item)
        {
            //设置URL
            this.request = (HttpWebRequest)WebRequest.Create(item.Url);
            //设置UserAgent
            if (!string.IsNullOrEmpty(item.UserAgent))
            {
                this.request.UserAgent = item.UserAgent;
            }
            //设置超时时间
            if (item.Timeout > 0)
            {
                // A Timeout of zero or less keeps HttpWebRequest's own default of 100 seconds.
                this.request.Timeout = item.Timeout;
            }
            //设置请求的方式
            this.request.Method = item.Method;
            //设置自动解压
            this.request.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            //连接类型
            this.request.ProtocolVersion = item.ProtocolVersion;
            //Accept
            this.request.Accept = item.Accept;
            // 是否使用同一个连接
            if (item.ResultByteResponseType == ResultByteResponseType.File)
            {
                // For file responses the item's Timeout and KeepAlive are overridden: both
                // timeouts become 24 * 60 * 60 * 1000 = 86,400,000 ms, one day. ServicePoint is
                // shared by all requests to the same host, so raising ConnectionLimit here also
                // applies to other requests to that host.
                request.ServicePoint.ConnectionLimit = int.MaxValue;
                request.KeepAlive = true;
                request.Timeout = 24 * 60 * 60 * 1000;
                request.ReadWriteTimeout = 24 * 60 * 60 * 1000;
            }
            else
            {
                this.request.KeepAlive = item.KeepAlive;
            }
            //设置来路域名
            if (!string.IsNullOrEmpty(item.Referer))
            {
                this.request.Referer = item.Referer;
            }
            if (!string.IsNullOrEmpty(item.ContentType))
            {
                this.request.ContentType = item.ContentType;
            }
        }
        /// <summary>
        /// 设置请求Header
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetHeader(HttpOptions item)
        {
            if (item.Header != null)
            {
                foreach (string key in item.Header.Keys)
                {
                    // Headers.Add rejects restricted headers such as Content-Type, User-Agent or
                    // Referer with an ArgumentException, so those must be set through their own
                    // HttpOptions fields; the exception would end as a NotFound result.
                    this.request.Headers.Add(key, item.Header.Get(key));
                }
            }
        }
        /// <summary>
        /// 设置post数据
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetPostData(HttpOptions item)
        {
            // This runs last in ConfigRequest because GetRequestStream starts the upload, after
            // which headers and other settings can no longer change. The method is trimmed and
            // lowercased, so POST, post or PUT all send a body and GET never does.
            string method = this.request.Method.Trim().ToLower();
            if (method.Contains("post") || method.Contains("put"))
            {
                byte[] buffer = null;
                if (item.PostDataType == PostDataType.Byte)
                {
                    buffer = item.ByteData;
                }
                else if (item.PostDataType == PostDataType.FilePath)
                {
                    // For FilePath, PostData holds a file path, and the whole file is read into
                    // memory before sending.
                    FileStream fs = new FileStream(item.PostData, FileMode.Open, FileAccess.Read);
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    fs.Flush();
                    fs.Dispose();
                }
                else if (item.PostData != null)
                {
                    // Text bodies fall back to UTF-8 when PostEncoding is null; a null PostData
                    // with no other data type sends no body.
                    buffer = (item.PostEncoding ?? Encoding.UTF8).GetBytes(item.PostData);
                }
                if (buffer != null)
                {
                    // ContentLength must be set before GetRequestStream; with no buffer neither
                    // happens and the request goes out without a body.
                    this.request.ContentLength = buffer.Length;
                    using (Stream myRequestStream = request.GetRequestStream())
                    {
                        myRequestStream.Write(buffer, 0, buffer.Length);
                        myRequestStream.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 设置Cookie
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetCookie(HttpOptions item)
        {
            if (item.Cookie != null && item.Cookie.Count > 0)
            {
                if (this.request.CookieContainer == null)
                {
                    this.request.CookieContainer = new CookieContainer();
                }
                // Cookies are added for a URI rebuilt from the request's scheme and host, dropping
                // port, path and query, so a cookie that carries no domain takes the request host.
                this.request.CookieContainer.Add(new Uri(this.request.RequestUri.Scheme + "://" + this.request.RequestUri.Host), item.Cookie);

            }
        }
        /// <summary>
        /// 设置代理
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetProxy(HttpOptions item)
        {
            if (!string.IsNullOrWhiteSpace(item.ProxyIP))
            {

                WebProxy proxy = new WebProxy();
                // ProxyIP must parse as a Uri; a malformed value throws UriFormatException, which
                // Request reports as a NotFound result.
                proxy.Address = new Uri(item.ProxyIP);
                proxy.UseDefaultCredentials = false;
                request.Proxy = proxy;
            }
        }
        /// <summary>
        /// 设置证书
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetCer(HttpOptions item)
        {
            if (item.IsUseCret)
            {
                // With IsUseCret set, CerCollection must not be null; each certificate in it is
                // added to the request's client certificates.
                foreach (var cer in item.CerCollection)
                {
                    this.request.ClientCertificates.Add(cer);
                }
            }
        }
        /// <summary>
        /// 设置证书列表
        /// </summary>
        /// <param name="item">请求参数类</param>
        private void SetCerList(HttpOptions item)
        {

            if (item.CertPath != null && item.CertPath.Count > 0)
            {
                //使用回调的方法进行证书验证。
                this.request.ServerCertificateValidationCallback =
               new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                // Assigning the collection replaces ClientCertificates, so when CertPath is
                // non-empty the certificates SetCer just added are no longer on the request. The
                // callback set above accepts the server certificate only when SslPolicyErrors is
                // None.
                this.request.ClientCertificates = item.CertPath;
            }
        }
        /// <summary>
        /// 配置回应对象
        /// </summary>
        /// <param name="options">请求参数类</param>
        /// <param name="response">回应对象</param>
        /// <param name="result">回应数据类</param>
        private void ConfigResponse(HttpOptions options, System.Net.HttpWebResponse response, HttpResult result)
        {
            // Stored in the field because GetByte reads the stream from this.response rather than
            // from a parameter.
            this.response = response;
            this.SetResultBase(response, result);
            this.SetResultContent(options, result);
        }

        /// <summary>
        /// 设置回应数据
        /// </summary>
        private void SetResultBase(System.Net.HttpWebResponse response, HttpResult result)
        {
            if (response == null)
            {
                result.StatusCode = System.Net.HttpStatusCode.NotFound;
                result.Content = "访问失败";
            }
            else
            {
                //设置状态
                result.StatusCode = response.StatusCode;
                result.StatusDescription = response.StatusDescription;
                result.Header = response.Headers;
                //设置返回的Cookie
                if (response.Cookies != null)
                {
                    result.CookieCollection = response.Cookies;
                }
                if (response.Headers["set-cookie"] != null)
                {
                    // Only the raw header text is kept here; CookieContent stays null when the
                    // reply sets no cookies.
                    result.CookieContent = response.Headers["set-cookie"];
                }
            }
        }
        /// <summary>
        /// 设置返回的内容编码
        /// </summary>
        private void SetResultContent(HttpOptions item, HttpResult result)
        {
            //获取Response的Byte数据
            byte[] ResponesByte = this.GetByte();
            //设置result的Byte数据
            result.Bytes = ResponesByte;
            // Bytes are stored before decoding, so Bytes is filled even if decoding then throws.
            this.SetEncoding(item, result, ResponesByte);
        }
        /// <summary>
        /// 证书验证回调函数
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="certificate">The certificate.</param>
        /// <param name="chain">The chain.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if [is valid] [the specified sender]; otherwise, <c>false</c>.</returns>
        private bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // 仅在证书验证无错误时通过。
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 设置请求编码
        /// </summary>
        /// <param name="item"></param>
        /// <param name="result"></param>
        /// <param name="ResponseByte"></param>
        private void SetEncoding(HttpOptions item, HttpResult result, byte[] ResponseByte)
        {
            // With AutoSetEncoding the bytes are decoded twice: first with the current
            // ResponseEncoding, which must not be null, to find a meta charset, then with the
            // encoding named there. For a page with <meta charset="utf-8" />, the pattern yields
            // utf-8. If GetEncoding rejects the name, the catch keeps the first decoding and skips
            // the BOM step. The chosen encoding is written back to item.ResponseEncoding, so
            // options that are reused carry it into the next request.
            if (item.AutoSetEncoding)
            {
                //声明一个临时字符串用来承载内容
                string temp = item.ResponseEncoding.GetString(ResponseByte);
                //匹配<meta http-equiv="Content-Type" contect="text/html;charset=utf-8" />或<meta charset="utf-8" />
                string charinset = RegTool.GetValue(temp, "(?i)(?<=<meta.+?charset=([\"|']?))[^\"']+");
                try
                {
                    item.ResponseEncoding = Encoding.GetEncoding(charinset);
                    temp = item.ResponseEncoding.GetString(ResponseByte);
                    result.Content = temp;
                    //判断是否含有bom头
                    if (temp.Length > 0 && temp[0] == '\uFEFF')
                        temp = temp.Substring(1);
                    result.Content = temp;
                }
                catch
                {
                    result.Content = temp;
                }
            }
            else
            {
                // Fixed-encoding path: no charset lookup and no BOM removal.
                result.Content = item.ResponseEncoding.GetString(ResponseByte);
            }
        }
        /// <summary>
        /// 正常响应返回的字节数据
        /// </summary>
        /// <returns></returns>
        private byte[] GetByte()
        {
            //获取StreamResponse流
            Stream streamResponse = response.GetResponseStream();

            //声明一个内存流，以便Response数据的填充
            MemoryStream memoryStream = this.GetMemoryStream(streamResponse);
            //设置Response的Byte数据
            byte[] ResponesByte = memoryStream.ToArray();
            memoryStream.Close();
            memoryStream.Dispose();
            // The response stream is closed here, before Request closes the response itself.
            streamResponse.Close();
            streamResponse.Dispose();
            return ResponesByte;
        }
        /// <summary>
        /// 正常响应内存数据
        /// </summary>
        /// <param name="streamResponse"></param>
        private MemoryStream GetMemoryStream(Stream streamResponse)
        {
            //声明一个内存流，以便Response数据的填充
            MemoryStream temp_MemoryStream = new MemoryStream();

            //声明一个临时容器
            int temp_ReadCount = 0;
            //声明一个4K的数据快慢慢的读
            byte[] buffer = new byte[1024 * 4];
            //执行读取
            try
            {
                // Reads 4096-byte chunks until Read returns 0; an exception mid-read ends the
                // loop, and the bytes copied so far are returned as the body.
                temp_ReadCount = streamResponse.Read(buffer, 0, 1024 * 4);
                //写入Byte数据
                while (temp_ReadCount > 0)
                {
                    temp_MemoryStream.Write(buffer, 0, temp_ReadCount);
                    temp_ReadCount = streamResponse.Read(buffer, 0, 1024 * 4);
                }
            }
            catch
            {
            }
            temp_MemoryStream.Flush();
            // The stream is left positioned at its end; GetByte uses ToArray, which ignores the
            // position.
            return temp_MemoryStream;

        }

        /// <summary>
        /// http form封装类
        /// </summary>
        public class MsMultiPartFormData
        {
            /// <summary>
            /// Each instance gets its own boundary built from the current tick count in hex. Each
            /// part is written with the value held when it was added, and the closing line uses the
            /// value at GetFormData. The field must therefore not change once parts exist, and the
            /// request's Content-Type header must carry the same value.
            /// </summary>
            public string Boundary = string.Format("----VELVEREN{0}", DateTime.Now.Ticks.ToString("x"));
            /// <summary>
            /// Accumulated body bytes, without the closing boundary.
            /// </summary>
            List<byte> formData;
            string fieldName;
            string fileContentType;
            /// <summary>
            /// fieldName, fileContentType and fileField hold the current part for PrepareFormData,
            /// so each Add method sets them before calling it.
            /// </summary>
            string fileField;
            Encoding encode = Encoding.UTF8;
            /// <summary>
            /// 构造
            /// </summary>
            public MsMultiPartFormData()
            {
                formData = new List<byte>();
            }
            /// <summary>
            /// 添加form字段
            /// </summary>
            /// <param name="FieldName"></param>
            /// <param name="FieldValue"></param>
            public void AddFormField(string FieldName, string FieldValue)
            {
                fieldName = FieldName;
                fileContentType = null;
                // fileField starts by closing the quote opened after name=, so AddFormField("a",
                // "1") produces the boundary line, Content-Disposition: form-data; name="a", a
                // blank line and 1, each line ending in CRLF.
                fileField = "\"\r\n\r\n" + FieldValue + "\r\n";
                PrepareFormData();
            }
            /// <summary>
            /// 添加附件
            /// </summary>
            /// <param name="FieldName"></param>
            /// <param name="FileName"></param>
            /// <param name="FileContent"></param>
            /// <param name="ContentType"></param>
            public void AddFile(string FieldName, string FileName, byte[] FileContent, string ContentType)
            {
                fieldName = FieldName;
                fileContentType = ContentType;
                fileField = "\"; filename=\"" + FileName + "\"\r\nContent-Type: " + ContentType + "\r\n\r\n";
                PrepareFormData();
                // Raw file bytes follow the part headers written by PrepareFormData, and the CRLF
                // after them ends the part before the next boundary.
                formData.AddRange(FileContent);
                formData.AddRange(encode.GetBytes("\r\n"));
            }

            /// <summary>
            /// 添加byte附件
            /// </summary>
            /// <param name="FieldName"></param>
            /// <param name="FileName"></param>
            /// <param name="FileContent"></param>
            public void AddStreamFile(string FieldName, string FileName, byte[] FileContent)
            {
                fieldName = FieldName;
                // 将二进制流数据转为Base64
                fileContentType = "multipart/form-data";
                // Unlike AddFile, the content is sent as Base64 text inside fileField, so the
                // bytes {1, 2, 3} go out as AQID, and the part is labelled multipart/form-data.
                string str = Convert.ToBase64String(FileContent);
                fileField = "\"; filename=\"" + FileName + "\"\r\nContent-Type: " + fileContentType + "\r\n\r\n" + str + "\r\n";
                PrepareFormData();
            }
            /// <summary>
            /// 组织请求体
            /// </summary>
            public void PrepareFormData()
            {
                // Every part opens with -- plus the boundary and CRLF; the disposition line is
                // completed by whatever fileField holds.
                byte[] disposition, buffer = encode.GetBytes("--" + Boundary + "\r\n");
                formData.AddRange(buffer);
                if (fileContentType == null)
                {
                    disposition = encode.GetBytes("Content-Disposition: form-data; name=\"" + fieldName + fileField);
                    formData.AddRange(disposition);
                }
                else
                {
                    disposition = encode.GetBytes("Content-Disposition: form-data; name=\"" + fieldName + fileField);
                    formData.AddRange(disposition);
                }
            }
            /// <summary>
            /// 获取请求体
            /// </summary>
            /// <returns></returns>
            public List<byte> GetFormData()
            {
                // The closing boundary goes on a copy, so parts added after a call still come
                // before it.
                var buffer = encode.GetBytes("--" + Boundary + "--\r\n");
                var data = new List<byte>(formData);
                data.AddRange(buffer);
                return data;
            }
        }
        public static class PostDataServer
        {
            /// <summary>
            /// 上传文件（一个文件）
            /// </summary>
            /// <param name="url">请求地址</param>
            /// <param name="form">表单数据</param>
            /// <param name="filePath">文件路径</param>
            /// <param name="fileKeyName">name标记</param>
            /// <param name="timeOut">请求延迟时间</param>
            /// <returns>响应结果</returns>
            public static string HttpPostData(string url, MsMultiPartFormData form, string filePath, string fileKeyName = "file", int timeOut = 360000)
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The file is appended to the caller's form, so calling this twice with one
                    // form sends the file twice; an empty filePath posts only the parts already in
                    // the form.
                    form.AddStreamFile(fileKeyName, Path.GetFileName(filePath), File.ReadAllBytes(filePath));
                }
                #region 初始化请求对象
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.KeepAlive = true;
                request.Timeout = timeOut;
                // The header boundary comes from the same form whose GetFormData writes the body,
                // so the two match.
                request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + form.Boundary;
                #endregion
                System.IO.Stream reqStream = request.GetRequestStream();

                // GetFormData returns the body with its closing boundary, so it is complete when
                // written.
                var data = form.GetFormData().ToArray();
                reqStream.Write(data, 0, data.Length);
                reqStream.Close();

                #region 处理Response
                // Unlike WebRequestUtility.Request, nothing is caught here: an error status raises
                // a WebException to the caller.
                System.Net.WebResponse wr = request.GetResponse();
                System.IO.Stream stream = wr.GetResponseStream();
                // The reply is always decoded as UTF-8, whatever charset the server declares.
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, Encoding.GetEncoding("utf-8"));
                string result = reader.ReadToEnd();
                reader.Close();
                wr.Close();
                return result;
                #endregion
            }
        }
    }
}
