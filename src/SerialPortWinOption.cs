using System.IO.Ports;
using System.Text;

namespace Common
{
    /// <summary>
    /// Settings read by SerialPortWinApi.Open: BaudRate, DataBits, Parity, StopBits, RtsEnable,
    /// DtrEnable and Handshake. Open never reads Encoder, ReadBufferSize or WriteBufferSize.
    /// Parity, StopBits and Handshake hold System.IO.Ports enum values as uint.
    /// </summary>
    public class SerialPortWinOption
    {
        /// <summary>
        /// 默认编码
        /// </summary>
        private Encoding encoder = Encoding.GetEncoding("GB2312");

        /// <summary>
        /// 默认接收缓冲区
        /// </summary>
        private int readbuffersize = 4 * 1024;

        /// <summary>
        /// 默认发送缓冲区
        /// </summary>
        private int writebuffersize = 2 * 1024;

        /// <summary>
        /// 1 波特率 
        /// </summary>
        private uint baudRate = (uint)BaudRates.CBR_115200;

        /// <summary>
        /// 停止位 0为一个 1位为一位半 2位二位
        /// </summary>
        private uint stopBits = (uint)System.IO.Ports.StopBits.One;
        /// <summary>
        /// 数据位 默认为8
        /// </summary>
        private int dataBits = 8;

        /// <summary>
        /// 校验位
        /// </summary>
        private int parity = (int)System.IO.Ports.Parity.None;

        /// <summary>
        /// 是否开启RTS
        /// </summary>
        private bool rtsEnable = false;

        /// <summary>
        /// 是否开启DTR
        /// </summary>
        private bool dtrEnable = false;

        /// <summary>
        /// 握手协议
        /// </summary>
        private uint handshake = (uint)System.IO.Ports.Handshake.None;

        /// <summary>
        /// 编码
        /// </summary>
        public Encoding Encoder { get { return encoder; } set { encoder = value; } }

        /// <summary>
        /// 波特率
        /// </summary>
        public int BaudRate { get { return (int)baudRate; } set { baudRate = (uint)value; } }

        /// <summary>
        /// 数据位，有效值为 4、5、6、7 和 8。默认值为 8。
        /// </summary>
        public int DataBits { get { return dataBits; } set { dataBits = value; } }

        /// <summary>
        /// 奇偶校验位
        /// </summary>

        public uint Parity { get { return (uint)parity; } set { parity = (int)value; } }
        /// <summary>
        /// 停止位
        /// </summary>

        public uint StopBits { get { return stopBits; } set { stopBits = value; } }

        /// <summary>
        /// 写入缓冲区大小
        /// </summary>
        public int WriteBufferSize { get { return writebuffersize; } set { writebuffersize = value; } }

        /// <summary>
        /// 读取缓冲区大小
        /// </summary>
        public int ReadBufferSize { get { return readbuffersize; } set { readbuffersize = value; } }

        /// <summary>
        /// 获取或设置一个值，该值指示在串行通信中是否启用请求发送 (RTS) 信号行.默认false
        /// </summary>
        public bool RtsEnable { get { return rtsEnable; } set { rtsEnable = value; } }
        /// <summary>
        /// 获取或设置一个值，该值指示在串行通信中是否启用数据终端就绪 (DTR) 信号行.默认false
        /// </summary>
        public bool DtrEnable { get { return dtrEnable; } set { dtrEnable = value; } }

        /// <summary>
        /// 获取或设置串行端口数据握手协议，默认为无
        /// </summary>
        public uint Handshake { get { return handshake; } set { handshake = value; } }
    }
}
