/*
 * Appends one line per call to a log file, CLog.txt for info and LogError.txt for errors, each a
 * path relative to the current working directory. Each line is the local time, a full-width colon
 * and the message.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 日志处理类
    /// </summary>
    public class PrintLog
    {
        /// <summary>
        /// 输出普通日志
        /// </summary>
        /// <param name="msg">输出日志的内容</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void AppendInfoLog(string msg)
        {
            //获取文件大小
            FileInfo fi = new FileInfo(@"CLog.txt");
            // Size is checked before each write: once the file is past 5 MB (5,242,880 bytes) it
            // is deleted and this line starts a new file, so a file can end slightly above the
            // limit.
            if (fi.Exists)
            {
                //若日志大小大于5M删除文件
                if (fi.Length > 1024 * 1024 * 5)
                {
                    File.Delete("CLog.txt");
                }
            }


            using (StreamWriter wr = new StreamWriter("CLog.txt", true))
            {
                wr.WriteLine(System.DateTime.Now + "：" + msg);
            }
        }

        /// <summary>
        /// 输出异常日志
        /// </summary>
        /// <param name="errMsg">错误内容</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void AppendErrorLog(string errMsg)
        {
            //获取文件大小
            FileInfo fi = new FileInfo(@"LogError.txt");
            if (fi.Exists)
            {
                //若日志大小大于5M删除文件
                if (fi.Length > 1024 * 1024 * 5)
                {
                    File.Delete("LogError.txt");
                }
            }

            using (StreamWriter wr = new StreamWriter("LogError.txt", true))
            {
                wr.WriteLine(System.DateTime.Now + "：" + errMsg);
            }
        }
    }
}
