/*
 * Extracts a ZIP archive, optionally password-protected, into a folder with SharpZipLib, reporting
 * progress per chunk through UpNumObj and completion through overD. Unpack calls UnZip, which
 * walks the entries in order, adjusts each name with Replace, skips names that would land outside
 * the target folder (checked by IsUnderFolder) and copies each file in 4 KB chunks. Any exception
 * ends extraction and makes the result false, leaving files already written in place.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;


namespace Common.UIFrame.Utils.ZipHelper
{
    public class compress
    {
        /// <summary>
        /// Receives the start and end of the chunk about to be read, each scaled so one whole entry
        /// runs from 0 to 1048576; it restarts at 0 for every entry.
        /// </summary>
        public delegate void UpNum(double index,double num);//定义下载文件进度的代理  
        public UpNum UpNumObj;//定义下载文件中的代理所声明的变量  
        /// <summary>
        /// Called once, with no arguments, after the last entry, only if extraction got there
        /// without an exception; anything it throws is swallowed.
        /// </summary>
        public delegate void overDelegate();//文件操作完成后做的事情  
        public overDelegate overD;


        public bool isRootPath = false;//解压缩路径，解压到父文件夹还是当前文件夹 true解压到父目录

        #region  解压方法

        /// <summary>
        /// 解压  当 = ~   进行文件拷贝
        /// </summary>
        /// <param name="FileToUp">要解压的文件</param>
        /// <param name="edFolder">解压后的文件名称</param>
        /// <param name="password">如有密码写密码，无密码为空</param>
        /// <returns>操作成功为true</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public bool Unpack(string FileToUp, string edFolder, string password = "")
        {
                if (UnZip(FileToUp, edFolder, password))
                {
                    return true;
                }
                else
                {
                    return false;
                }
        }

        /// <summary>
        /// 解压功能(解压压缩文件到指定目录)
        /// </summary>
        /// <param name="FileToUpZip">待解压的文件</param>
        /// <param name="ZipedFolder">指定解压目标目录</param>
        /// <param name="password">压缩密码</param> 
        /// <returns>操作是否成功标记</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
private bool UnZip(string FileToUpZip, string ZipedFolder, string password = "")
        {
            const int bufferSize = 4096;
            bool result = true;
            FileStream fs = null;
            ZipInputStream zipStream = null;
            ZipEntry ent = null;
            string fileName;

            // A missing archive returns false before the target folder is created; otherwise the
            // folder is created even if extraction then fails.
            if (!File.Exists(FileToUpZip))
            {
                return false;
            }

            if (!Directory.Exists(ZipedFolder))
            {
                Directory.CreateDirectory(ZipedFolder);
            }

            // rootFolder is the absolute target path with one trailing separator, the form
            // IsUnderFolder compares against; without it "D:\out" would also prefix "D:\outside".
            string rootFolder = Path.GetFullPath(ZipedFolder);
            if (!rootFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                rootFolder += Path.DirectorySeparatorChar;
            }

            try
            {
                zipStream = new ZipInputStream(File.OpenRead(FileToUpZip));//导入文件

                if (!string.IsNullOrEmpty(password))
                {
                    zipStream.Password = password;    //设置密码
                }
                while ((ent = zipStream.GetNextEntry()) != null)
                {
                    if (!string.IsNullOrEmpty(ent.Name))
                    {
                        // Replace inserts newstr after the first regex match: @"\\" matches one
                        // backslash, so the first backslash in the name is doubled, and @"//"
                        // matches two slashes, so the first "//" becomes "////".
                        var name = Replace(ent.Name, @"\\", @"\", 1);
                        name = Replace(name, @"//", @"//", 1);
                        // A leading separator is dropped because Path.Combine would otherwise
                        // treat the name as rooted and return it alone, ignoring ZipedFolder.
                        var newName = name[0] == '/' || name[0] == '\\' ? name.Substring(1) : name;
                        fileName = Path.Combine(ZipedFolder, newName);
                        // Entries that resolve outside the target, such as "../x.txt", are skipped
                        // rather than failing the whole extraction; directory entries only create
                        // their folder.
                        if (!IsUnderFolder(rootFolder, fileName))
                        {
                            continue;
                        }
                        IOHelper.EnsureFileDirectoryExists(fileName);

                        if (ent.IsDirectory)
                        {
                            IOHelper.EnsureDirectory(fileName);
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }

                    fs = File.Create(fileName);
                    int pos = 0;
                    double rpos;
                    while (true)
                    {
                        // rpos is the chunk's end, capped at the entry size: for a 10000-byte
                        // entry, pos 8192 gives rpos 10000 and the progress pair about 858993 and
                        // 1048576.
                        rpos = pos + bufferSize;
                        rpos = rpos >= ent.Size ? ent.Size : rpos;
                        try
                        {
                            // Double division does not throw, so an empty entry gives NaN here;
                            // the catch only guards the callback.
                            double startProgress = ((double)pos / ent.Size) * (1024 * 1024);
                            double endProgress = (rpos / ent.Size) * (1024 * 1024);
                            if(UpNumObj != null)
                            UpNumObj(startProgress, endProgress);
                        }
                        catch { }
                        // The buffer never exceeds a known entry size. An empty entry reads 0 bytes
                        // and leaves an empty file; an unknown size (-1, sizes in a trailing data
                        // descriptor) reads whole buffers.
                        byte[] data = new byte[ent.Size >= bufferSize || ent.Size < 0 ? bufferSize : ent.Size];
                        int size = zipStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            fs.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                        // pos advances a full buffer even after a short read and is capped at the
                        // entry size, so it only drives the progress values; the loop ends when
                        // Read returns 0.
                        pos += bufferSize;
                        pos = pos >= ent.Size ? (int)ent.Size : pos;
                    }
                   
                    // Closing here releases each output file before the next is created; the
                    // finally block only closes a file left open by an exception.
                    if (fs != null)
                    {
                        fs.Close();
                        fs = null;
                    }
                }
                if (zipStream != null)
                {
                    zipStream.Close();
                }
                try
                {
                    if (overD != null)
                        overD();
                }
                catch { }
            }
            catch (Exception ex)
            {
                // Covers a wrong password, a corrupt archive and IO errors alike; the exception is
                // not passed on, only false.
                result = false;
            }
            finally
            {

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                if (ent != null)
                {
                    ent = null;
                }

                if (zipStream != null)
                {
                    zipStream.Close();
                    zipStream = null;
                }
            }

            return result;

        }

        /// <summary>
        /// Accepts the root itself or any path under it, comparing absolute paths without regard to
        /// case: with root "D:\out\", "D:\out" and "D:\out\a\b.txt" pass, "D:\out2\c.txt" and
        /// "D:\x.txt" do not.
        /// </summary>
        private static bool IsUnderFolder(string rootFolder, string path)
        {
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                && string.Equals(fullPath + Path.DirectorySeparatorChar, rootFolder, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return fullPath.StartsWith(rootFolder, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 压缩包解压替换
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pattern"></param>
        /// <param name="newstr"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string Replace(string str, string pattern, string newstr, int index)
        {
            int leadListIndex = 0;

            // The counter lives in the closure, so only the index-th match (1-based) gets newstr
            // appended; every other match is put back unchanged, and an index of 0 or beyond the
            // match count leaves str as it was.
            var result = Regex.Replace(str, pattern, m =>
            {
                leadListIndex++;

                if (leadListIndex == index)
                {
                    return m + newstr;
                }
                else
                {
                    return m.ToString();
                }
            });

            return result;
        }
        #endregion
    }
}
