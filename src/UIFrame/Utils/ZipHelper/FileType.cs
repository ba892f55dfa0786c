using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils.ZipHelper
{
    /// <summary>
    /// 根据文件头判断文件类型
    /// </summary>
    public class FileType
    {
        #region 文件类型
        /// <summary>
        /// 文件扩张名
        /// </summary>
        enum FileExtension
        {
            /// <summary>
            /// Each value is the decimal text of the first byte followed by the decimal text of the
            /// second, read back as a number. Members that share a value, such as com, exe and dll,
            /// cannot be told apart, because ToString returns only one name for that value.
            /// </summary>
            jpg = 255216, 
            /// <summary>
        /// gif
        /// </summary>
            gif = 7173, 
            /// <summary>
        /// bmp
        /// </summary>
            bmp = 6677, 
            /// <summary>
        /// png
        /// </summary>
            png = 13780, 
            /// <summary>
        /// windows可执行文件
        /// </summary>
            com = 7790, 
            /// <summary>
        /// windows可执行文件
        /// </summary>
            exe = 7790, 
            /// <summary>
        /// windows可执行文件
        /// </summary>
            dll = 7790, 
            /// <summary>
        /// rar压缩包
        /// </summary>
            rar = 8297, 
            /// <summary>
        /// zip压缩包
        /// </summary>
            zip = 8075, 
            /// <summary>
        /// xml文件
        /// </summary>
            xml = 6063, 
            /// <summary>
        /// html文件
        /// </summary>
            html = 6033, 
            /// <summary>
        /// aspx文件
        /// </summary>
            aspx = 239187, 
            /// <summary>
        /// cs文件
        /// </summary>
            cs = 117115, 
            /// <summary>
        /// js文件
        /// </summary>
            js = 119105, 
            /// <summary>
        /// 文本文件
        /// </summary>
            txt = 210187, 
            /// <summary>
        /// sql文件
        /// </summary>
            sql = 255254, 
            /// <summary>
        /// bat文件
        /// </summary>
            bat = 64101, 
            /// <summary>
        /// bt种子
        /// </summary>
            btseed = 10056, 
            /// <summary>
        /// 远程桌面连接文件
        /// </summary>
            rdp = 255254, 
            /// <summary>
        /// 图片文件
        /// </summary>
            psd = 5666, 
            /// <summary>
        /// Adobe Acrobat
        /// </summary>
            pdf = 3780, 
            /// <summary>
        /// HTML Help
        /// </summary>
            chm = 7384, 
            /// <summary>
        /// 日志文件
        /// </summary>
            log = 70105, 
            /// <summary>
        /// 注册表文件
        /// </summary>
            reg = 8269, 
            /// <summary>
        /// help文件
        /// </summary>
            hlp = 6395,
            /// <summary>
            /// Microsoft Word文档
            /// </summary>
            doc = 208207,
            /// <summary>
            /// Microsoft Excel文档
            /// </summary>
            xls = 208207,
            /// <summary>
            /// Microsoft Word文档
            /// </summary>
            docx = 208207,
            /// <summary>
            /// Microsoft Excel文档
            /// </summary>
            xlsx = 208207        
        }
        #endregion


        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string GetFileType(string path)
        {
            // Throws if the file is missing or cannot be opened for reading.
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            string fileclass = "";
            byte buffer;
            // A short file leaves fileclass holding one number or nothing; the read error is
            // swallowed.
            try
            {
                buffer = br.ReadByte();
                fileclass = buffer.ToString();
                buffer = br.ReadByte();
                fileclass += buffer.ToString();
            }
            catch 
            {
            }
            br.Close();
            fs.Close();
            return GetEnumTypeName(fileclass);
        }

        /// <summary>
        /// 获取转换文件枚举
        /// </summary>
        /// <param name="code">文件头</param>
        /// <returns>返回文件类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
private static string GetEnumTypeName(string code)
        {
            // A numeric string not listed in the enum still parses and comes back as its digits.
            // An empty string throws ArgumentException.
            return ((FileExtension)Enum.Parse(typeof(FileExtension), code)).ToString();
        }
    }
}
