/*
 * Creates missing directories, either a given one or the folder meant to hold a file.
 */
using System.IO;

namespace Common
{
    /// <summary>
    /// 文件目录帮助
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// 确保文件所在目录存在
        /// </summary>
        public static void EnsureFileDirectoryExists(string fileName)
        {
            var dir = Path.GetDirectoryName(fileName);
            // A bare name such as "a.txt" has an empty directory part, meaning the current
            // directory, so nothing is created.
            if (!string.IsNullOrEmpty(dir))
            {
                EnsureDirectory(dir);
            }
        }

        /// <summary>
        /// 确保目录存在
        /// </summary>
        public static void EnsureDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
