/*
 * Zip and unzip helpers built on SharpZipLib. Zip checks whether the path is a folder or a file
 * and passes it to ZipDirectory, which walks the tree recursively into one ZipOutputStream, or to
 * ZipFile, which writes a single entry; both read each file fully into memory before writing it.
 * UnZip reads a ZipInputStream from a byte array or from a file, resolves each entry through
 * GetEntryPath so that it lands under the target folder, and writes files in 1 KB chunks.
 * Overloads without a password pass an empty string. GetMd5 is a separate hashing helper.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// Zip文件管理
    /// </summary>
    public class ZipFileManager
    {
        /// <summary>
        /// Returns the 16-byte MD5 as lowercase hex, always 32 characters. A null input returns
        /// null; an empty array is hashed like any other input.
        /// </summary>
        public static string GetMd5(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] buffer = md5.ComputeHash(bytes);//计算数据的MD5值
            StringBuilder sb = new StringBuilder(32);
            foreach (byte k in buffer)
            {
                // "x2" pads each byte to two digits, so 0x0A becomes "0a" and not "a".
                sb.Append(k.ToString("x2"));//将计算后的MD5字节数组转换为字符串
            }

            return sb.ToString();
        }
        #region 递归压缩文件夹方法
        /// <summary>
        /// 递归压缩文件夹方法
        /// </summary>
        /// <param name="folderToZip"></param>
        /// <param name="zipStream"></param>
        /// <param name="parentFolderName"></param>
        /// <returns></returns>
        static bool ZipDirectory(string folderToZip, ZipOutputStream zipStream, string parentFolderName)
        {
            // Recursive worker. Each entry name is parentFolderName, then this folder's own name,
            // then the file name, so the top folder's name becomes the first segment inside the
            // archive. For example, zipping C:\data that holds a.txt and sub\b.txt gives
            // "data/a.txt" and "data/sub/b.txt", because CleanName turns backslashes into forward
            // slashes.
            bool result = true;
            string[] folders, filenames;
            ZipEntry entry = null;
            FileStream fileStream = null;
            try
            {
                //压缩当前文件夹中的文件
                filenames = Directory.GetFiles(folderToZip);
                foreach (string file in filenames)
                {
                    // The whole file is loaded into one array with a single Read call, so each
                    // file must fit in memory.
                    fileStream = File.OpenRead(file);
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    fileStream.Close();
                    entry = new ZipEntry(ZipEntry.CleanName(Path.Combine(parentFolderName, Path.GetFileName(folderToZip), Path.GetFileName(file))));
                    // Entries are stamped with the current time, not with the file's own
                    // modification time.
                    entry.DateTime = DateTime.Now;
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(buffer, 0, buffer.Length);
                }

                //递归压缩文件
                folders = Directory.GetDirectories(folderToZip);
                foreach (string folder in folders)
                {
                    // A failing subfolder stops the walk and passes false upward; entries already
                    // written stay in the stream.
                    if (!ZipDirectory(folder, zipStream, Path.Combine(parentFolderName, Path.GetFileName(folderToZip))))
                        return false;
                }
            }
            catch (Exception)
            {
                // Any exception, such as an unreadable file, gives a false result instead of
                // propagating.
                result = false;
            }
            finally
            {
                // Closes the stream that is still open when an exception hits between OpenRead and
                // Close.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
            return result;
        }
        #endregion

        #region 压缩Directory
        /// <summary>
        /// 压缩Directory
        /// </summary>
        /// <param name="FolderToZip">被压缩的文件夹</param>
        /// <param name="ZipedFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool ZipDirectory(string folderToZip, string zipedFile,string password)
        {
            if (!Directory.Exists(folderToZip))
                return false;
            bool res = false;
            // File.Create replaces any existing file at zipedFile; SetLevel uses the 0-9 scale,
            // where 6 balances speed and size.
            ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipedFile));
            zipStream.SetLevel(6);
            if (!string.IsNullOrWhiteSpace(password))
            {
                zipStream.Password = password;
            }
            else
            {
                zipStream.Password = string.Empty;
            }
            // With IsStreamOwner set, closing zipStream also closes the FileStream, and Close
            // finishes the archive by writing its central directory.
            zipStream.IsStreamOwner = true;
            // Starts with an empty parent, so entry names begin at the folder's own name.
            if (ZipDirectory(folderToZip, zipStream, ""))
            {
                res = true;
            }
            // Runs after a failed walk as well, so a partial archive can remain on disk while the
            // result is false.
            zipStream.Close();
            return res;



        }

        /// <summary>
        /// 压缩Directory
        /// </summary>
        /// <param name="FolderToZip">被压缩的文件夹</param>
        /// <param name="ZipedFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool ZipDirectory(string folderToZip, string zipedFile)
        {
            return ZipDirectory(folderToZip, zipedFile, string.Empty);
        }
        #endregion

        #region 压缩文件
        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="FileToZip">要压缩的文件</param>
        /// <param name="ZipedFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool ZipFile(string fileToZip, string zipedFile, string password)
        {
            // A missing source returns false before any output file is created.
            if (!File.Exists(fileToZip))
            {
                return false;
            }

            bool result = true;
            FileStream fileStreamIn = null;
            ZipOutputStream zipOutStream = null;
            ZipEntry entry = null;
            try
            {
                fileStreamIn = new FileStream(fileToZip, FileMode.Open, FileAccess.Read);
                zipOutStream = new ZipOutputStream(File.Create(zipedFile));
                zipOutStream.SetLevel(6);
                if (!string.IsNullOrWhiteSpace(password))
                {
                    zipOutStream.Password = password;
                }
                else
                {
                    zipOutStream.Password = string.Empty;
                }
                // Reads the entire source into memory with one Read call.
                byte[] fileContent = new byte[fileStreamIn.Length];
                fileStreamIn.Read(fileContent, 0, fileContent.Length);
                // The entry name is the bare file name, with no folder part.
                entry = new ZipEntry(Path.GetFileName(fileToZip));
                zipOutStream.PutNextEntry(entry);
                zipOutStream.Write(fileContent, 0, fileContent.Length);
            }
            catch (Exception)
            {
                // Any failure, for example a locked output path, gives a false result.
                result = false;
            }
            finally
            {
                if (zipOutStream != null)
                {
                    // Finish writes the central directory before Close. It also runs after a
                    // failure, so a partial archive may remain.
                    zipOutStream.Finish();
                    zipOutStream.Close();
                }
                if (fileStreamIn != null)
                {
                    fileStreamIn.Close();
                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
                GC.Collect(1);
            }

            return result;
        }

        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="FileToZip">要压缩的文件</param>
        /// <param name="ZipedFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool ZipFile(string fileToZip, string zipedFile)
        {
            return ZipFile(fileToZip, zipedFile, string.Empty);
        }
        #endregion

        #region 压缩 目录或文件
        /// <summary>
        /// 压缩
        /// </summary>
        /// <param name="FileToZip">待压缩的文件或目录</param>
        /// <param name="ZipedFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool Zip(string fileToZip, string zipedFile, string password)
        {
            bool res = false;
            // GetAttributes throws when the path does not exist, so a missing source surfaces as
            // an exception and not as false.
            FileAttributes attr = File.GetAttributes(fileToZip);
            //判断要压缩的是文件还是文件夹
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                res= ZipDirectory(fileToZip, zipedFile,password);
            }
            // 要压缩的是文件
            else
            {
               res= ZipFile(fileToZip, zipedFile, password);
            }
            // SetAttributes replaces every attribute with Hidden, so any others on the archive are
            // dropped.
            File.SetAttributes(zipedFile, FileAttributes.Hidden);
            return res;
        }

        /// <summary>
        /// 压缩 目录或文件
        /// </summary>
        /// <param name="FileToZip">待压缩的文件或目录</param>
        /// <param name="ZipedFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool Zip(string fileToZip, string zipedFile)
        {
            return Zip(fileToZip, zipedFile, string.Empty);
        }
        #endregion

        #region 解压缩文件
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="bytes">压缩包数据</param>
        /// <param name="zipedFolder">解压目标文件夹</param>
        /// <returns></returns>
        public static bool UnZip(byte[] bytes, string zipedFolder, string password)
        {
            // Success returns true and every failure is rethrown, so this method never returns
            // false.
            bool res = false;
            try
            {
                // The whole archive is in memory, and entries are read in order from their local
                // headers.
                MemoryStream ms = new MemoryStream(bytes);
                using ZipInputStream zipfiles = new ZipInputStream(ms);//解压缩包
                ZipEntry ze;//读取压缩包中的每一个文件

                // GetNextEntry returns null after the last entry, which ends the loop.
                while ((ze = zipfiles.GetNextEntry()) != null)//读取每个文件
                {
                    if (!string.IsNullOrWhiteSpace(password))
                    {
                        zipfiles.Password = password;
                    }
                    else
                    {
                        zipfiles.Password = string.Empty;
                    }
                    // GetEntryPath throws for names such as "../x.txt" that resolve outside the
                    // target folder. That stops the extraction, and entries already written
                    // remain.
                    string entryPath = GetEntryPath(zipedFolder, ze.Name);
                    if (ze.IsDirectory)//判断当前文件是否是文件夹
                    {
                        Directory.CreateDirectory(entryPath);//创建文件夹
                    }
                    else//不是文件夹
                    {
                        // Creates parent folders for archives that list files without separate
                        // directory entries.
                        Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                        //打开文件流
                        using FileStream filew = new FileStream(entryPath, FileMode.Create);
                        //读取文件
                        byte[] Buff = new byte[1024];
                        int readCount;
                        // Copies in 1 KB chunks until Read returns 0 at the end of the current
                        // entry.
                        while ((readCount = zipfiles.Read(Buff, 0, Buff.Length)) > 0)
                        {
                            filew.Write(Buff, 0, readCount);
                        }
                        filew.Close();
                        filew.Dispose();
                    }
                }
                zipfiles.Close();
                res = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return res;
        }

        /// <summary>
        /// 获取压缩包条目在解压目标文件夹中的完整路径
        /// </summary>
        private static string GetEntryPath(string zipedFolder, string entryName)
        {
            // The trailing separator makes the prefix check match whole folder names. With
            // zipedFolder "C:\out", an entry that resolves to "C:\output\x" fails, because it does
            // not start with "C:\out\".
            string root = Path.GetFullPath(zipedFolder + "\\");
            // GetFullPath collapses ".." segments; for example, "C:\out\" plus "a\..\..\b" becomes
            // "C:\b", which then fails the check.
            string fullPath = Path.GetFullPath(zipedFolder + "\\" + entryName);
            // Compared without regard to case, matching how Windows treats paths.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("压缩包条目路径超出解压目标文件夹：" + entryName);
            }
            return fullPath;
        }

        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="fileToUnZip">需要解压文件</param>
        /// <param name="zipedFolder">解压目标文件夹</param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool UnZip(string fileToUnZip, string zipedFolder, string password)
        {
            bool res = false;
            try
            {
                using FileStream fs = new FileStream(fileToUnZip, FileMode.Open, FileAccess.Read);
                using ZipInputStream zipfiles = new ZipInputStream(fs);//解压缩包
                ZipEntry ze;//读取压缩包中的每一个文件

                while ((ze = zipfiles.GetNextEntry()) != null)//读取每个文件
                {
                    if (!string.IsNullOrWhiteSpace(password))
                    {
                        zipfiles.Password = password;
                    }
                    else
                    {
                        zipfiles.Password = string.Empty;
                    }
                    // Each entry follows the same flow as in the byte-array overload.
                    string entryPath = GetEntryPath(zipedFolder, ze.Name);
                    if (ze.IsDirectory)//判断当前文件是否是文件夹
                    {
                        Directory.CreateDirectory(entryPath);//创建文件夹
                    }
                    else//不是文件夹
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                        //打开文件流
                        using FileStream filew = new FileStream(entryPath, FileMode.Create);
                        //读取文件
                        byte[] Buff = new byte[1024];
                        int readCount;
                        while ((readCount = zipfiles.Read(Buff, 0, Buff.Length)) > 0)
                        {
                            filew.Write(Buff, 0, readCount);
                        }
                        filew.Close();
                        filew.Dispose();
                        // Only this overload marks each extracted file as hidden; the byte-array
                        // overload leaves attributes alone.
                        File.SetAttributes(entryPath, FileAttributes.Hidden);
                    }
                }
                zipfiles.Close();
                res = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return res;
        }

        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="fileToUnZip">需要解压文件</param>
        /// <param name="zipedFolder">解压目标文件夹</param>
        /// <returns></returns>
        public static bool UnZip(string fileToUnZip, string zipedFolder)
        {
            return UnZip(fileToUnZip, zipedFolder, string.Empty);
        }
        #endregion
    }
}
