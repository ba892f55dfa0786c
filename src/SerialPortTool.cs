/*
 * Wraps a System.IO.Ports.SerialPort so callers can configure, open, write and read a port, and
 * receive incoming bytes through DataReceivedEvent. The constructor connects the port's
 * DataReceived event to a handler that drains whatever is buffered with Read() and forwards it
 * when the array is non-empty. Open must succeed before Write does anything. The Read methods call
 * the underlying port directly, so they throw when it is closed. Configure exposes the raw
 * SerialPort for settings the constructor does not cover, and Close or Dispose release the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Common
{
    public class SerialPortTool:IDisposable
    {
        /// <summary>
        /// Handler signature for received data; the array holds the bytes drained in one
        /// DataReceived callback.
        /// </summary>
        public delegate void RecEventHandler(byte[] queueByte);

        private RecEventHandler dataReceivedEvent;
        /// <summary>
        /// Explicit add/remove forward to the private delegate field, so the handler can raise it
        /// with a null-conditional call when nobody is subscribed.
        /// </summary>
        public event RecEventHandler DataReceivedEvent
        {
            add
            {
                dataReceivedEvent += value;
            }
            remove
            {
                dataReceivedEvent -= value;
            }
        }

        private SerialPort serialPort;

        /// <summary>
        /// Scratch list reused by every Read(int) call to trim the result to the count actually
        /// received.
        /// </summary>
        private List<byte> buffer;

        /// <summary>
        /// SerialPort 构造方法.
        /// </summary>
        /// <param name="portName">端口号,如 COM1.</param>
        /// <param name="baudRate">波特率.</param>
        /// <param name="dataBits"></param>
        /// <param name="stopBits"></param>
        /// <param name="size">对象的内部输入缓冲区的值.</param>
        public SerialPortTool(string portName, int baudRate = -1, int dataBits = -1, StopBits stopBits = StopBits.One, int size = 4 * 1024)
        {
            serialPort = new SerialPort();
            serialPort.PortName = portName;
            // Non-positive values, including the -1 defaults, leave SerialPort's own defaults in
            // place.
            if (baudRate > 0)
            {
                serialPort.BaudRate = baudRate;
            }

            if (dataBits > 0)
            {
                serialPort.DataBits = dataBits;
            }
            serialPort.StopBits = stopBits;
            serialPort.DataReceived += serialPort_DataReceivedEventHandler;
            // A threshold of 1 raises DataReceived as soon as any byte arrives.
            // Mono's setter throws NotImplementedException; its threshold stays at the default 1.
            try
            {
                serialPort.ReceivedBytesThreshold = 1;
            }
            catch (NotImplementedException)
            {
            }
            // Set here, before any Open, because SerialPort does not allow ReadBufferSize to
            // change while the port is open.
            serialPort.ReadBufferSize = size;
            buffer = new List<byte>();
        }


        /// <summary>
        /// SerialPort raises DataReceived on a secondary thread, so subscribers receive data there
        /// and not on the caller's thread.
        /// </summary>
        private void serialPort_DataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e)
        {
            // Read() sizes its array from BytesToRead, so a callback that fires after the bytes
            // were already consumed yields an empty array, and that array is not forwarded.
            byte[] data = Read();
            if (data.Length > 0)
            {
                dataReceivedEvent?.Invoke(data);
            }
        }

        /// <summary>
        /// 配置
        /// </summary>
        /// <param name="action"></param>
        public void Configure(Action<SerialPort> action)
        {
            // Lets callers set any SerialPort property, such as Parity or Handshake; a null action
            // does nothing.
            action?.Invoke(serialPort);
        }


        /// <summary>
        /// 打开串口.
        /// </summary>
        /// <returns> true|false.</returns>
        public bool Open()
        {
            if (serialPort.IsOpen)
            {
                return true;
            }
            // A port with no name reports failure without calling Open. SerialPort.Open can still
            // throw, for example when the port is missing or in use, and those exceptions reach
            // the caller.
            if (string.IsNullOrEmpty(serialPort.PortName))
            {
                return false;
            }
            serialPort.Open();
            return serialPort.IsOpen;
        }

        /// <summary>
        /// 向串口发送数据.
        /// </summary>
        /// <param name="writeBytes">要写入串口的字节数组.</param>
        public bool Write(byte[] writeBytes)
        {
            if (!serialPort.IsOpen)
            {
                return false;
            }
            try
            {
                // Any exception from the underlying write, for example a write timeout, becomes a
                // false result.
                serialPort.Write(writeBytes, 0, writeBytes.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 向串口发送数据、.
        /// </summary>
        /// <param name="writeStrs">要写入串口的数据.</param>
        public bool Write(string writeStrs)
        {
            if (!serialPort.IsOpen)
            {
                return false;
            }
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core, so the same string can produce different bytes depending on the runtime.
            byte[] data = Encoding.Default.GetBytes(writeStrs);
            return Write(data);
        }

        /// <summary>
        /// 读取指定长度的串口数据。
        /// </summary>
        /// <param name="NumBytes">要读取的长度。</param>
        /// <returns>返回byte[]数据。</returns>
        public byte[] Read(int NumBytes)
        {
            // NumBytes is an upper bound. SerialPort.Read waits until at least one byte arrives or
            // ReadTimeout elapses, and it may return fewer bytes. For example, NumBytes 10 with 4
            // bytes waiting gives a readCount of 4 and a 4-byte result.
            byte[] data = new byte[NumBytes];
            Int32 readCount = this.serialPort.Read(data, 0, NumBytes);
            this.buffer.Clear();
            this.buffer.AddRange(data.Take(readCount));
            return this.buffer.ToArray();
        }

        public byte[] Read()
        {
            // Reads only what is already buffered; when BytesToRead is 0 the result is an empty
            // array.
            byte[] byte_receive = new byte[this.serialPort.BytesToRead];//创建接收字节数组

            this.serialPort.Read(byte_receive, 0, byte_receive.Length);//读取数据
            return byte_receive;
        }
        public string ReadLine()
        {
            // Blocks until the port's NewLine sequence arrives or ReadTimeout elapses.
            return this.serialPort.ReadLine();
        }

        /// <summary>
        /// 关闭串口.
        /// </summary>
        public void Close()
        {
            // Calling Close on a port that is already closed does nothing, so calling Dispose
            // after Close has no further effect.
            if (serialPort != null && serialPort.IsOpen == true)
            {
                serialPort.Close();
            }
        }
        public bool IsOpen
        {
            get { return this.serialPort.IsOpen; }
        }
        public void Dispose()
        {
            Close();
        }
    }
}
