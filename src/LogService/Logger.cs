using System;
using Common.UIFrame.Utils;

namespace Common.LogService
{
    /// <summary>
    /// 日志服务，写入 PrintLog 的日志文件
    /// </summary>
    public static class Logger
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// 输出错误日志（LogError.txt）
        /// </summary>
        /// <param name="msg">日志内容</param>
        /// <param name="ex">异常</param>
        /// <param name="newLock">是否加锁写入</param>
        public static void Error(string msg, Exception ex = null, bool newLock = false)
        {
            var text = ex == null ? msg : $"{msg} ex:{ex}";
            if (!newLock)
            {
                PrintLog.AppendErrorLog(text);
                return;
            }

            lock (lockObj)
            {
                PrintLog.AppendErrorLog(text);
            }
        }

        /// <summary>
        /// 输出警告日志（CLog.txt）
        /// </summary>
        /// <param name="msg">日志内容</param>
        public static void Warn(string msg)
        {
            PrintLog.AppendInfoLog($"WARN {msg}");
        }

        /// <summary>
        /// 输出错误日志并以指定代码结束进程
        /// </summary>
        /// <param name="msg">日志内容</param>
        /// <param name="exitCode">进程退出代码</param>
        public static void FatalAndExit(string msg, int exitCode)
        {
            Error($"FATAL {msg}", newLock: true);
            Environment.Exit(exitCode);
        }
    }
}
