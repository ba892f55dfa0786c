/*
 * Reads the serial number of a disk volume through the Win32 GetVolumeInformation call and returns
 * it as uppercase hexadecimal text. Both HDVal overloads run the same steps; the parameterless one
 * always asks for the C: root.
 */
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 磁盘卷序列号
    /// </summary>
    public class HardDiskVal
    {
        /// <summary>
        /// Only lpVolumeSerialNumber is passed by ref and so filled in; the name buffers go in as
        /// null strings and the flag arguments by value, so of the volume details only the serial
        /// comes back.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
        private static extern int GetVolumeInformation(
                            string lpRootPathName,
                            string lpVolumeNameBuffer,
                            int nVolumeNameSize,
                            ref int lpVolumeSerialNumber,
                            int lpMaximumComponentLength,
                            int lpFileSystemFlags,
                            string lpFileSystemNameBuffer,
                            int nFileSystemNameSize);

        /// <summary>
        /// 取某盘卷序列号
        /// </summary>
        /// <param name="drvID">盘标</param>
        /// <returns>返回序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public string HDVal(string drvID)
        {
            int serialID = 0;
            const int MAX_FILENAME_LEN = 256;
            string volName = null;
            int retVal;
            int maxComponentLength = 0;
            int fileSystemFlags = 0;
            string fileSystemName = null;

            // drvID is handed over as the root path, which the API expects as a drive root such as
            // "D:\\"; serialID stays 0 if the call does not write it.
            retVal = GetVolumeInformation(
                                      drvID, volName, MAX_FILENAME_LEN,
                                        ref serialID, maxComponentLength, fileSystemFlags, fileSystemName, MAX_FILENAME_LEN);
            // {0:X} prints the int's bits without padding or sign: 0x00AB1234 gives "AB1234", and
            // a serial with its top bit set, read as a negative int such as -1, gives "FFFFFFFF".
            string diskID = string.Format("{0:X}", serialID);
            return diskID;
        }
        /// <summary>
        /// 取C盘卷序列号(在程序中主要用这个方法)
        /// </summary>
        /// <returns>返回序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public string HDVal()
        {
            int serialID = 0;
            const int MAX_FILENAME_LEN = 256;
            string volName = null;
            int retVal;
            int maxComponentLength = 0;
            int fileSystemFlags = 0;
            string fileSystemName = null;

            retVal = GetVolumeInformation(
                                         "C:\\", volName, MAX_FILENAME_LEN,
                                       ref serialID, maxComponentLength, fileSystemFlags, fileSystemName, MAX_FILENAME_LEN);
            string diskID = string.Format("{0:X}", serialID);

            return diskID;
        }
    }
}
