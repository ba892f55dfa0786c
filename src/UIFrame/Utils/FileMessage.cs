/*
 * Holds what one remote file transfer needs: the remote file name, its URL, the local save path, a
 * header value and the count of bytes received so far. Every property only reads or writes its
 * backing field, with no checks, so null and empty values pass through unchanged.
 */
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 远程更新  文件信息
    /// </summary>
    public class FileMessage
    {
        string filename;//远程文件名称
        string url;//远程地址
        string savepath;//本地路径
        /// <summary>
        /// Stored and returned exactly as given; nothing here parses or validates it, so its format
        /// is up to the code that sets and reads it.
        /// </summary>
        string headersRange;//header请求头
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return filename; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { filename = value; }
        }
        /// <summary>
        /// 远程地址
        /// </summary>
        public string Url
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return url; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { url = value; }
        }
        /// <summary>
        /// 本地保存路径
        /// </summary>
        public string SavePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return savepath; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { savepath = value; }
        }
        /// <summary>
        /// Header头
        /// </summary>
        public string HeadersRange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return headersRange; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { headersRange = value; }
        }
        /// <summary>
        /// 成功下载大小
        /// </summary>
        long hasBytesReceived;
        /// <summary>
        /// 成功下载大小
        /// </summary>
        public long HasBytesReceived
        {
            // The setter overwrites rather than adds, so a caller tracking progress assigns the
            // running total each time; a long holds totals beyond int.MaxValue (2147483647 bytes).
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return hasBytesReceived; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { hasBytesReceived = value; }
        }
    }
}
