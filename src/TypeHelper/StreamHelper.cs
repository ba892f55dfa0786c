/*
 * Wraps either text or a byte array in a new MemoryStream positioned at its start. Text is UTF-8
 * encoded unless another encoding is given.
 */
using System.IO;
using System.Text;

namespace Common.TypeHelper
{
    public static class StreamHelper
    {
        public static Stream Get(string content, Encoding encoding = null)
        {
            // 把 string 转换成 byte[]   
            byte[] byteArray = (encoding ?? Encoding.UTF8).GetBytes(content);

            return Get(byteArray);
        }

        public static Stream Get(byte[] bytes)
        {
            return new MemoryStream(bytes);
        }
    }
}
