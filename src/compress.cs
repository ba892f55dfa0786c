/*
 * Unpacks .zip archives with DotNetZip (Ionic.Zip). Unpack checks that the archive exists, creates
 * the target folder, and calls UnZip, which checks every entry path with CheckEntryPath before
 * ExtractAll overwrites existing files. A static Replace helper substitutes only one chosen regex
 * match, counting matches from zero.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Common
{
    public class compress
    {
        public bool isRootPath;

        public delegate void overDelegate();

        public overDelegate overD;

        public delegate void UpNum(double index, double num);
        public UpNum UpNumObj;

        #region zip解压压缩文件（.zip）方法（方法二）
        /// <summary>
        /// zip解压压缩文件（.zip）方法
        /// </summary>
        /// <param name="FileToUp">压缩文件全路径（包括文件名和扩展名）</param>
        /// <param name="edFolder">解压文件夹</param> 
        /// <param name="password">解压密码（可以为空表示无密码）</param>
        /// <returns></returns>
        public bool Unpack(string FileToUp, string edFolder, string password = "")
        {
            // Returns false only when the archive is missing; every other failure propagates as an
            // exception.
            try
            {
                //判断压缩文件是否存在                
                if (!System.IO.File.Exists(FileToUp))
                {
                    return false;
                }

                //判断解压文件夹是否存在，如果不存在则创建之
                if (!System.IO.Directory.Exists(edFolder))
                {
                    // CreateDirectory also creates any missing parent folders.
                    System.IO.Directory.CreateDirectory(edFolder);
                }

                return UnZip(FileToUp, edFolder, password);

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 解压文件（.zip）
        /// </summary>
        /// <param name="FileToUpZip">要解压的压缩文件名</param>
        /// <param name="ZipedFolder">解压目标文件夹</param>
        /// <param name="password">密码</param>
        /// <returns></returns>
        private bool UnZip(string FileToUpZip, string ZipedFolder, string password = "")
        {
            bool res = false;
            try
            {
                using (ZipFile zip = ZipFile.Read(FileToUpZip))
                {
                    if (!string.IsNullOrWhiteSpace(password))
                    {
                        zip.Password = password;
                    }
                    else
                    {
                        zip.Password = string.Empty;
                    }
                    // Every entry is checked before anything is extracted, so one bad name leaves
                    // the target folder untouched.
                    foreach (ZipEntry entry in zip)
                    {
                        CheckEntryPath(ZipedFolder, entry.FileName);
                    }
                    // OverwriteSilently replaces existing files without asking.
                    zip.ExtractAll(ZipedFolder, ExtractExistingFileAction.OverwriteSilently);
                    res = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return res;
        }

        /// <summary>
        /// 检查压缩包条目是否位于解压目标文件夹内
        /// </summary>
        private static void CheckEntryPath(string zipedFolder, string entryName)
        {
            // Combining with "." and adding a separator yields the folder's full path ending in a
            // separator, such as "C:\out\", so the prefix test matches whole folder names only.
            string root = Path.GetFullPath(Path.Combine(zipedFolder, ".") + Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(Path.Combine(zipedFolder, entryName));
            // Rooted names such as "C:\x" or "\x" are rejected directly, because Path.Combine
            // would discard the folder for them.
            if (Path.IsPathRooted(entryName) || !fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("压缩包条目路径超出解压目标文件夹：" + entryName);
            }
        }
        #endregion

        #region 查找Regex匹配项是否为第index项的方法
        /// <summary>
        /// 查找Regex匹配项是否为第index项的方法
        /// </summary>
        /// <param name="str">目标字符串</param>
        /// <param name="pattern">正则表达式</param>
        /// <param name="newstr">目标替换值</param>
        /// <param name="index">要替换的位置</param>
        /// <returns>new str</returns>
        public static string Replace(string str, string pattern, string newstr, int index)
        {
            //leadListIndex记录当前匹配项的序号。
            int leadListIndex = 0;
            // The lambda captures the counter and increments it once per match, starting at 0;
            // only the match whose number equals index is replaced. For example, Replace("a-b-c",
            // "-", "+", 1) gives "a-b+c". A negative or too-large index leaves the string
            // unchanged.
            return Regex.Replace(str, pattern, m =>
            {
                return leadListIndex++ == index ? newstr : m.Value;
            });
        }
        #endregion

    }
}
