using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Feature
{
    /// <summary>
    /// Http上传工具
    /// </summary>
    public class HttpUpload
    {
        /// <summary>
        /// Generated once per process in the static constructor, so every instance and every body
        /// built in this process shares the same boundary.
        /// </summary>
        public static string Boundary;
        private string _contentTypeFormat;

        /// <summary>
        /// 参数格式
        /// </summary>
        private string _fileFormat;
        /// <summary>
        /// 数据格式
        /// </summary>
        private string _fieldFormat;
        /// <summary>
        /// 默认编码
        /// </summary>
        private Encoding _encoding;
        /// <summary>
        /// 数据流
        /// </summary>
        private List<byte> _data;

        static HttpUpload()
        {
            // Boundary already starts with "--". Part delimiters add another "--", so for a
            // boundary "--abc" each part begins "----abc" and the body ends "----abc--".
            Boundary = "--" + DateTime.Now.Ticks.ToString("x"); // 模拟ie
        }

        public HttpUpload()
        {
            // The header value carries the boundary without the extra leading dashes that the
            // delimiter lines add.
            _contentTypeFormat = $"multipart/form-data; boundary={Boundary}";
            // The doubled braces survive interpolation as {0} and {1}, which string.Format fills
            // in later. Field names and values are inserted as given, without encoding.
            _fieldFormat = $"--{Boundary}\r\nContent-Disposition: form-data; name=\"{{0}}\"\r\n\r\n{{1}}\r\n";
            _fileFormat = $"--{Boundary}\r\nContent-Disposition: form-data; name=\"{{0}}\"; filename=\"{{1}}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
            _encoding = Encoding.UTF8;
            _data = new List<byte>();
        }
        /// <summary>
        /// 添加表单域
        /// </summary>
        /// <param name="name">字段名</param>
        /// <param name="value">值</param>
        public void AddField(string name, string value)
        {
            string item = string.Format(_fieldFormat, name, value);
            byte[] bytes = _encoding.GetBytes(item);
            _data.AddRange(bytes);
        }
        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="name">字段名</param>
        /// <param name="fileName">文件名</param>
        /// <param name="bytes">文件内容</param>
        public void AddFile(string name, string fileName, byte[] bytes)
        {
            string item = string.Format(_fileFormat, name, fileName);
            byte[] begin = _encoding.GetBytes(item);
            _data.AddRange(begin);
            // Raw file bytes go in unencoded. The CRLF after them separates the content from the
            // next delimiter.
            _data.AddRange(bytes);
            byte[] end = _encoding.GetBytes("\r\n");
            _data.AddRange(end);
        }

        /// <summary>
        /// 添加一个byte流
        /// </summary>
        /// <param name="name">字段名</param>
        /// <param name="bytes">byte流内容</param>
        /// <param name="contentType">内容类型</param>
        public void AddByte(string name, byte[] bytes,string contentType)
        {
            // Only this method URL-encodes the part name. AddField and AddFile insert names as
            // given.
            name = UrlHelper.Encode(name);

            var argStr = new StringBuilder();
            argStr.Append("--" + Boundary + "\r\n");
            argStr.AppendFormat(
                $"Content-Disposition: form-data; name=\"{name}\";\r\nContent-Type:{contentType}\r\n\r\n");

            string partHeader = argStr.ToString();

            byte[] begin = _encoding.GetBytes(partHeader);
            byte[] end = _encoding.GetBytes("\r\n");

            _data.AddRange(begin);
            _data.AddRange(bytes);
            _data.AddRange(end);
        }

        /// <summary>
        /// 获取数据流
        /// </summary>
        /// <returns>数据流</returns>
        public byte[] GetData()
        {
            // The closing delimiter is added to the returned copy only, so parts added after a call
            // still come before it.
            // 结束符
            byte[] end = _encoding.GetBytes("--" + Boundary + "--\r\n");
            return _data.Concat(end).ToArray();
        }
    }
}
