using System;
using System.IO;

namespace Common
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public class FileType
    {
        #region 根据文件名获取类型
        /// <summary>
        /// 根据文件名获取类型
        /// </summary>
        /// <param name="path">文件名</param>
        /// <returns></returns>
        public static string GetFileType(string path)
        {
            // A null or blank path returns "" without touching the disk.
            if (string.IsNullOrWhiteSpace(path))
            {
                return "";
            }

            string res = "";
            // Opened for reading outside the try block, so a missing or locked file throws to the
            // caller.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader r = new BinaryReader(fs);
                string code = " ";
                byte buffer;
                try
                {
                    // The key is the decimal text of byte 0 followed by byte 1, with no separator.
                    // Example: bytes 1 and 23 give "123". A file under two bytes throws
                    // EndOfStreamException here, which is swallowed, and the result is "".
                    buffer = r.ReadByte();
                    code = buffer.ToString();
                    buffer = r.ReadByte();
                    code += buffer.ToString();
                    // No matching member gives "".
                    res = GetEnumTypeName(code) ?? "";
                }
                catch (Exception)
                {
                }
            }
            return res;
        }
        #endregion

        #region 根据文件名获取类型
        /// <summary>
        /// 根据文件名获取类型
        /// </summary>
        /// <param name="code">文件编码</param>
        /// <returns></returns>
        private static string GetEnumTypeName(string code)
        {
            // Several members share a value (com/exe/dll, sql/rdp, doc/xls/docx/xlsx). For a
            // shared value only one name comes back, and Enum.GetName does not specify which.
            var values = Enum.GetValues(typeof(FileExtension));

            foreach (var item in values)
            {
                // Compared as decimal text, so the match depends on the member value written
                // exactly as the concatenated byte digits.
                if (((int)item).ToString() == code)
                {
                    return Enum.GetName(typeof(FileExtension), item);
                }
            }

            return null;
        }
        #endregion

        #region 枚举
        /// <summary>
        /// Enum FileExtension  
        /// </summary>  
        enum FileExtension
        {
            /// <summary>  
            /// JPEG (jpg)  
            /// </summary>  
            jpg = 255216,
            /// <summary>  
            /// GIF (gif)  
            /// </summary>  
            gif = 7173,
            /// <summary>  
            /// bmp (bmp)  
            /// </summary>  
            bmp = 6677,
            /// <summary>  
            /// PNG (png)  
            /// </summary>  
            png = 13780,
            /// <summary>  
            /// COM (com)  
            /// </summary>  
            com = 7790,
            /// <summary>  
            /// EXE (exe)  
            /// </summary>  
            exe = 7790,
            /// <summary>  
            /// DLL (dll)  
            /// </summary>  
            dll = 7790,
            /// <summary>  
            /// RAR (rar)  
            /// </summary>  
            rar = 8297,
            /// <summary>  
            /// ZIP (zip)  
            /// </summary>  
            zip = 8075,
            /// <summary>  
            /// XML (xml)  
            /// </summary>  
            xml = 6063,
            /// <summary>  
            /// HTML (html)  
            /// </summary>  
            html = 6033,
            /// <summary>  
            /// ASPX (aspx)  
            /// </summary>  
            aspx = 239187,
            /// <summary>  
            /// CS (cs)  
            /// </summary>  
            cs = 117115,
            /// <summary>  
            /// JS (js)  
            /// </summary>  
            js = 119105,
            /// <summary>  
            /// TXT (txt)  
            /// </summary>  
            txt = 210187,
            /// <summary>  
            /// SQL (sql)  
            /// </summary>  
            sql = 255254,
            /// <summary>  
            /// BAT (bat)  
            /// </summary>  
            bat = 64101,
            /// <summary>  
            /// BTSEED (bt种子下载工具 BitComet (.torrent))  
            /// </summary>  
            btseed = 10056,
            /// <summary>  
            /// RDP (纯远程客户端连接凭据)  
            /// </summary>  
            rdp = 255254,
            /// <summary>  
            /// PSD (PSD)  
            /// </summary>  
            psd = 5666,
            /// <summary>  
            /// PDF (pdf)  
            /// </summary>  
            pdf = 3780,
            /// <summary>  
            /// CHM (chm)  
            /// </summary>  
            chm = 7384,
            /// <summary>  
            /// LOG (log)  
            /// </summary>  
            log = 70105,
            /// <summary>  
            /// REG (reg)  
            /// </summary>  
            reg = 8269,
            /// <summary>  
            /// HLP (hlp)  
            /// </summary>  
            hlp = 6395,
            /// <summary>  
            /// Word文件 (doc)  
            /// </summary>  
            doc = 208207,
            /// <summary>  
            /// Excel文件 (xls)  
            /// </summary>  
            xls = 208207,
            /// <summary>  
            /// Word文件 或 Excel文件 或 其他Office文档(docx)  
            /// </summary>  
            docx = 208207,
            /// <summary>  
            /// Excel文件 (xlsx)  
            /// </summary>  
            xlsx = 208207
        }
        #endregion


    }
}
