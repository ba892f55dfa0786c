/*
 * Drives a serial port directly through kernel32. Open creates a handle with CreateFile, reads the
 * driver's current DCB, overlays the settings from a SerialPortWinOption and applies them with
 * SetCommState. The handle field is the only open/closed state: IsOpen is true while it is
 * non-zero, and Close sets it back to zero. Configure must run before Open for its settings to
 * take effect, because Open is the only place the option is applied. Write and Read make
 * synchronous WriteFile and ReadFile calls. Open and Write report failures through Logger.Warn and
 * return false instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Common.LogService;

namespace Common
{
    public class SerialPortWinApi : IDisposable
    {
        /// <summary>
        /// CreateFile returns -1, not zero, when it fails; Open compares against this value.
        /// </summary>
        private static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        #region win api const
        /// <summary>
        /// Combined in CreateFile so that one handle can both read and write; OPEN_EXISTING makes
        /// the call fail for a missing device instead of creating anything.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        #endregion

        #region win api COMMTIMEOUTS
        /// <summary>
        /// Field order matches the Win32 COMMTIMEOUTS struct; each total timeout is the multiplier
        /// times the byte count plus the constant, in milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COMMTIMEOUTS
        {
            public int ReadIntervalTimeout;         //读间隔超时
            public int ReadTotalTimeoutMultiplier;  //读时间系数
            public int ReadTotalTimeoutConstant;    //读时间常量
            public int WriteTotalTimeoutMultiplier; //写时间系数
            public int WriteTotalTimeoutConstant;   //写时间常量
        }
        #endregion

        #region win api DCB

        /// <summary>
        /// Managed mirror of the Win32 DCB. GetCommState and SetCommState copy it by position, so
        /// field order and sizes must not change. The bit fields are packed into Flags and are
        /// edited through SerialPortWinTool.SetDcbFlag.
        /// </summary>
        public struct DCB
        {
            public int DCBlength;       //DCB结构体的其长度
            public int BaudRate;        //当前波特率
            /// <summary>
            /// Packs fBinary through fAbortOnError into one 32-bit value; the bit positions are the
            /// constants in SerialPortWinTool.NativeMethods.
            /// </summary>
            public uint Flags;

            public ushort wReserved; // not currently used
            public ushort XonLim; // transmit XON threshold 
            public ushort XoffLim; // transmit XOFF threshold  

            public byte ByteSize; // number of bits/byte, 4-8 
            public byte Parity; // 0-4=no,odd,even,mark,space 
            public byte StopBits; // 0,1,2 = 1, 1.5, 2 

            public byte XonChar; // Tx and Rx XON character 
            public byte XoffChar; // Tx and Rx XOFF character 
            public byte ErrorChar; // error replacement character 
            public byte EofChar; // end of input character 
            public byte EvtChar; // received event character

            public ushort wReserved1; // reserved; do not use   
        }
        #endregion

        #region win api OVERLAPPED
        /// <summary>
        /// Passed zeroed to ReadFile and WriteFile. Because the handle is opened without the
        /// overlapped flag, those calls complete before returning.
        /// </summary>
        private struct OVERLAPPED
        {
            public int Internal;
            public int InternalHigh;
            public int Offset;
            public int OffsetHigh;
            public int hEvent;
        }
        #endregion

        #region win api text

        /// <summary>
        /// lpFileName is the device name, such as "COM3"; ports numbered above 9 need the
        /// "\\.\COM10" form.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess,
          uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition,
          uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// 获取串口信息
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GetCommState(IntPtr hFile, ref DCB lpDCB);

        /// <summary>
        /// 传输配置到结构体
        /// </summary>
        /// <param name="lpDef"></param>
        /// <param name="lpDCB"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern bool BuildCommDCB(string lpDef, ref DCB lpDCB);

        /// <summary>
        /// 设置串口信息
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="lpDCB"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern bool SetCommState(IntPtr hFile, ref DCB lpDCB);

        [DllImport("kernel32.dll")]
        private static extern bool GetCommTimeouts(IntPtr hFile, out COMMTIMEOUTS lpCommTimeouts);

        /// <summary>
        /// 设置读写超时时间
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="lpCommTimeouts"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern bool SetCommTimeouts(IntPtr hFile, out COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll")]
        private static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer,
         uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, ref OVERLAPPED lpOverlapped);

        [DllImport("kernel32.dll")]
        private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite,
          out uint lpNumberOfBytesWritten, ref OVERLAPPED lpOverlapped);

        [DllImport("kernel32.dll")]
        internal static extern bool SetupComm(IntPtr hFile, int dwInQueue, int dwOutQueue);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll")]
        private static extern uint GetLastError();

        #endregion

        #region private
        /// <summary>
        /// Zero means closed; any other value is the handle returned by CreateFile.
        /// </summary>
        IntPtr hSerial;//串口资源句柄
        /// <summary>
        /// Holds the settings that Open applies; callers change them through Configure.
        /// </summary>
        SerialPortWinOption option;
        string portName;
        #endregion

        /// <summary>
        /// 串口
        /// </summary>
        /// <param name="portName">串口名称</param>
        public SerialPortWinApi(string portName)
        {
            option = new SerialPortWinOption();
            // In a new instance this.portName is still null, so the condition holds and the name
            // is stored exactly as given, with no COM prefix added.
            if ((portName != this.portName && ("COM" + portName) != this.portName))
            {
                try
                {
                    this.portName = portName;
                    INVALID_HANDLE_VALUE = new IntPtr(-1);//等于INVALID_HANDLE_VALUE
                }
                catch (Exception er)
                {
                    InfoNotify(er.Message + " 初始化失败1");
                }
            }
        }

        public string PortName
        {
            get { return portName; }
            // Renaming an open port closes the old handle and reopens the port under the new name
            // with the current option. Setting the same name does nothing. If the reopen fails,
            // the port stays closed and Open logs the error.
            set
            {
                if (portName != value)
                {
                    //如果已经打开记录状态
                    bool isOpen = IsOpen;
                    if (IsOpen)
                    {
                        Close();
                    }
                    //设置为新名称
                    portName = value;

                    if (isOpen)
                    {
                        Open();
                    }
                }
            }
        }

        /// <summary>
        /// 获取串口是否已经打开该名称
        /// </summary>
        public bool IsOpen { get { return hSerial != IntPtr.Zero; } }
        /// <summary>
        /// 配置串口参数
        /// </summary>
        /// <param name="action"></param>
        public void Configure(Action<SerialPortWinOption> action)
        {
            // Changes reach the device only on the next Open; a handle that is already open keeps
            // its old state.
            action?.Invoke(option);
        }


        /// <summary>
        /// 打开串口,返回串口状态表示
        /// </summary>
        public bool Open()
        {
            // A second Open on an open port returns true without applying the option again.
            if (IsOpen)
            {
                return true;
            }

            //初始化串口资源
            hSerial = CreateFile(portName, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            // On failure the Win32 error code is logged, and hSerial is reset to zero so that
            // IsOpen stays false.
            if (hSerial == INVALID_HANDLE_VALUE)
            {
                int errorCode = Marshal.GetLastWin32Error();
                CloseHandle(hSerial);
                hSerial = IntPtr.Zero;

                InfoNotify("串口打开失败，错误代码：" + errorCode);
                return false;
            }

            {
                #region 设置串口状态属性
                // GetCommState fills the DCB with the driver's current values, so fields the
                // option does not cover, such as XonLim or XonChar, keep those values.
                var dcb = new DCB();
                // 获取当前串口状态
                GetCommState(hSerial, ref dcb);

                // 设置dcb状态
                SerialPortWinTool.SetHandshake(ref dcb, option.Handshake, option.RtsEnable);

                // SetHandshake writes the RTS control bits (12-13) and the flow bits; SetDTR then
                // writes only bits 4-5, so the two do not overwrite each other.
                SerialPortWinTool.SetDTR(ref dcb, option.DtrEnable);

                dcb.BaudRate = option.BaudRate;
                // DataBits is narrowed to a byte.
                dcb.ByteSize = (byte)option.DataBits;
                // Parity values 0-4 (None, Odd, Even, Mark, Space) match the DCB codes directly.
                // For stop bits, StopBits.One (1) and None (0) both map to 0, OnePointFive (3)
                // maps to 1, and Two (2) maps to 2.
                dcb.Parity = (byte)option.Parity;
                // The DCB codes stop bits as 0 = one, 1 = 1.5, 2 = two, unlike System.IO.Ports.StopBits.
                dcb.StopBits = (byte)(option.StopBits == (uint)System.IO.Ports.StopBits.Two ? 2 : option.StopBits == (uint)System.IO.Ports.StopBits.OnePointFive ? 1 : 0);

                // 设置DCB：如果dcb相关的其他默认值不满足设置时，可以进行修改，具体请参考msdn中关于DCB结构体的文档。
                bool retValue = SetCommState(hSerial, ref dcb);
                // On success the handle stays open and Open returns true. If SetCommState fails,
                // Close releases the handle so that IsOpen becomes false again.
                if (retValue)
                {
                    return true;
                }
                #endregion
            }
            Close();
            return false;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                // The result of CloseHandle is not checked; hSerial is cleared in every case, so a
                // later Open always creates a fresh handle.
                CloseHandle(hSerial);
            }
            hSerial = IntPtr.Zero;
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        public bool Write(byte[] data)
        {
            // Unlike Write(string), this overload logs nothing when the port is closed.
            if (!IsOpen)
            {
                return false;
            }
            
            //写出数据
            OVERLAPPED overlapped = new OVERLAPPED();
            // Success is judged by the byte count WriteFile reports, not by its return value. A
            // zero-length array gives dwWritten 0, which equals the length, so it counts as
            // success.
            WriteFile(hSerial, data, (uint)data.Length, out uint dwWritten, ref overlapped);
            if (dwWritten == data.Length)
            {
                return true;
            }
            else
            {
                InfoNotify("写入的数据与预期不符"); return false;
            }
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        public bool Write(string content)
        {
            if (!IsOpen)
            {
                InfoNotify("串口没有打开");
                return false;
            }
            // Encodes as UTF-8, whereas SerialPortWinOption.Encoder defaults to GB2312 and
            // SerialPortTool uses Encoding.Default, so the same text can produce different bytes
            // across these paths.
            var data = Encoding.UTF8.GetBytes(content);
            return Write(data);
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <returns></returns>
        public byte[] Read()
        {
            // Reads at most 4096 bytes in one call and returns a copy trimmed to the count
            // ReadFile reported. This class never calls SetCommTimeouts, so how long the read
            // waits depends on the port's existing timeout settings.
            byte[] iBuffer = new byte[4096];
            OVERLAPPED ovlCommPort = new OVERLAPPED();
            ReadFile(hSerial, iBuffer, (uint)iBuffer.Length, out uint dwRead, ref ovlCommPort);
            byte[] arrRecByte = new byte[dwRead];
            Buffer.BlockCopy(iBuffer, 0, arrRecByte, 0, (int)dwRead);

            return arrRecByte;

        }
        /// <summary>
        /// 读取数据
        /// </summary>
        /// <returns></returns>
        public byte[] Read(uint length)
        {
            // Same as Read() but with a buffer of the caller's size; a length of 0 returns an
            // empty array.
            byte[] iBuffer = new byte[length];
            OVERLAPPED ovlCommPort = new OVERLAPPED();
            ReadFile(hSerial, iBuffer, length, out uint dwRead, ref ovlCommPort);
            byte[] arrRecByte = new byte[dwRead];
            Buffer.BlockCopy(iBuffer, 0, arrRecByte, 0, (int)dwRead);

            return arrRecByte;
        }
        private void InfoNotify(string msg)
        {
            // Every warning from this class passes through Logger.Warn.
            Logger.Warn(msg);
        }

        public void Dispose()
        {
            // Dispose only closes the handle; the instance can be opened again afterwards.
            Close();
        }
    }
}
