/*
 * Drives the serial port classes against a linked pseudo-terminal pair. The constructor starts
 * socat, which links two ptys and prints their paths; each test opens one end through the library
 * and reads and writes the other end with plain FileStreams. stty reads back the line settings to
 * confirm that baud rate, stop bits and flow control reach the device. A second class, which needs
 * no pty, checks the option lists, the value mappings, the DCB flag bits and the failure path for
 * a missing device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// SerialPortTool, SerialPortWinApi and SerialPortWinTool over a pty pair from socat: the library opens one end, the test holds the other.
    /// </summary>
    public class SerialPortTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can end it; the pty pair exists only while socat runs.
        /// </summary>
        private readonly Process socat;
        /// <summary>
        /// The two pty paths, in the order socat reported them.
        /// </summary>
        private readonly string a, b;

        public SerialPortTests()
        {
            // -d -d makes socat log each pty path on stderr, and raw,echo=0 keeps the terminal
            // from altering or echoing the bytes.
            this.socat = Process.Start(new ProcessStartInfo("socat", "-d -d pty,raw,echo=0 pty,raw,echo=0")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            var ptys = new List<string>();
            // Reads stderr line by line until both paths are found, skipping any other log lines.
            while (ptys.Count < 2)
            {
                string line = this.socat.StandardError.ReadLine();
                int at = line.IndexOf("PTY is ", StringComparison.Ordinal);
                if (at >= 0)
                {
                    // The path is the rest of the line after the seven characters of "PTY is ".
                    ptys.Add(line.Substring(at + 7).Trim());
                }
            }
            this.a = ptys[0];
            this.b = ptys[1];
        }

        public void Dispose()
        {
            // Killing socat removes both ptys.
            this.socat.Kill();
            this.socat.WaitForExit();
            this.socat.Dispose();
        }

        private static FileStream OpenPeer(string pty)
        {
            // A buffer size of 1 turns off FileStream buffering, so bytes go straight from the
            // device into the caller's array.
            return new FileStream(pty, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        }

        /// <summary>Writes through a stream of its own: Mono's FileStream shares one buffer for reads and writes.</summary>
        private static void Send(string pty, string text)
        {
            // Disposing the stream after each write pushes the bytes to the pty at once.
            using (var peer = new FileStream(pty, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                byte[] data = Encoding.ASCII.GetBytes(text);
                peer.Write(data, 0, data.Length);
            }
        }

        private static string Receive(FileStream peer, int count)
        {
            var data = new byte[count];
            int got = 0;
            // Reads in a loop because one Read may return fewer bytes than asked for; it runs on a
            // task so the wait below can time out.
            Task reading = Task.Run(() =>
            {
                while (got < count)
                {
                    got += peer.Read(data, got, count - got);
                }
            });
            // Waiting at most 3 s makes a missing write fail the test instead of hanging it.
            Assert.True(reading.Wait(3000), "the other end received nothing");
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>The pty's settings as stty lists them, one word each.</summary>
        private static string[] Stty(string pty)
        {
            var info = new ProcessStartInfo("stty", "-F " + pty + " -a") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process stty = Process.Start(info))
            {
                string text = stty.StandardOutput.ReadToEnd();
                stty.WaitForExit();
                // ';' is a separator because stty prints settings such as "speed 9600 baud;", so
                // the speed and each flag, with or without its leading '-', become separate words.
                return text.Split(new[] { ' ', ';', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void SerialPortToolCarriesDataBothWays()
        {
            using (FileStream peer = OpenPeer(this.b))
            using (var tool = new SerialPortTool(this.a, 9600))
            {
                // A 3 s read timeout makes a blocked read below fail instead of hanging.
                tool.Configure(p => p.ReadTimeout = 3000);
                Assert.True(tool.Open());
                Assert.True(tool.IsOpen);
                Assert.True(tool.Write(new byte[] { 0x41, 0x42 }));
                Assert.Equal("AB", Receive(peer, 2));
                Assert.True(tool.Write("cd"));
                Assert.Equal("cd", Receive(peer, 2));

                Send(this.b, "xyz");
                // Read with a count waits for that many bytes.
                Assert.Equal("xyz", Encoding.ASCII.GetString(tool.Read(3)));
                Send(this.b, "line\n");
                // ReadLine returns the text without the newline.
                Assert.Equal("line", tool.ReadLine());
                Send(this.b, "r");
                byte[] got = new byte[0];
                // Read without a count returns only the bytes already available, possibly none, so
                // it is polled for up to 100 × 20 ms.
                for (int i = 0; i < 100 && got.Length == 0; i++)
                {
                    Thread.Sleep(20);
                    got = tool.Read();
                }
                Assert.Equal("r", Encoding.ASCII.GetString(got));

                tool.Close();
                Assert.False(tool.IsOpen);
                // Writing to a closed port reports false rather than throwing.
                Assert.False(tool.Write("x"));
                // A closed tool can be opened again, and Dispose then closes it.
                Assert.True(tool.Open());
                tool.Dispose();
                Assert.False(tool.IsOpen);
            }
        }

        [Fact]
        public void SerialPortWinApiAppliesOptionsCarriesDataAndReopens()
        {
            using (var port = new SerialPortWinApi(this.a))
            {
                // The default options: 115200 baud, one stop bit, no handshake.
                Assert.True(port.Open());
                // stty reads back the settings that Open applied to the pty.
                string[] stty = Stty(this.a);
                Assert.Contains("115200", stty);
                Assert.Contains("-cstopb", stty);
                Assert.Contains("-crtscts", stty);
                Assert.Contains("-ixon", stty);
                using (FileStream peer = OpenPeer(this.b))
                {
                    Assert.True(port.Write("hé"));
                    // "hé" is three bytes in UTF-8, because é takes two.
                    Assert.Equal("hé", Receive(peer, 3));
                    Assert.True(port.Write(new byte[] { 0x31 }));
                    Assert.Equal("1", Receive(peer, 1));
                    Send(this.b, "abc");
                    Assert.Equal("abc", Encoding.ASCII.GetString(port.Read(3)));
                    Send(this.b, "z");
                    Assert.Equal("z", Encoding.ASCII.GetString(port.Read()));
                }

                // The options are changed while the port is open.
                port.Configure(o =>
                {
                    o.BaudRate = 9600;
                    o.StopBits = (uint)StopBits.Two;
                    o.Handshake = (uint)Handshake.RequestToSendXOnXOff;
                });
                // Renaming an open port reopens it on the new device with the current options, as
                // the checks on b show.
                port.PortName = this.b;
                Assert.True(port.IsOpen);
                stty = Stty(this.b);
                Assert.Contains("9600", stty);
                Assert.Contains("cstopb", stty);
                Assert.Contains("crtscts", stty);
                // RequestToSendXOnXOff turns on hardware flow control (crtscts) and software flow
                // control in both directions (ixon, ixoff).
                Assert.Contains("ixon", stty);
                Assert.Contains("ixoff", stty);

                // Reopened without handshake, the RTS handshake read back from the port is dropped.
                port.Close();
                port.Configure(o => o.Handshake = (uint)Handshake.None);
                Assert.True(port.Open());
                Assert.Contains("-crtscts", Stty(this.b));

                port.Dispose();
                Assert.False(port.IsOpen);
            }
        }
    }

    public class SerialPortWinToolTests
    {
        [Fact]
        public void MissingDeviceGivesFalseAndWarns()
        {
            // Remembers whether the log already existed, so only a file this test created is
            // removed.
            bool existed = File.Exists("CLog.txt");
            var port = new SerialPortWinApi("/dev/no-such-serial-port");
            // A path with no device makes Open return false and log a warning with the error code
            // to CLog.txt in the current directory.
            Assert.False(port.Open());
            Assert.False(port.IsOpen);
            Assert.Contains("串口打开失败，错误代码：", File.ReadAllText("CLog.txt"));
            if (!existed)
            {
                File.Delete("CLog.txt");
            }
        }

        [Fact]
        public void DefaultsListsAndValueMappingsAgree()
        {
            SerialPortWinOption d = SerialPortWinTool.GetDefault();
            Assert.Equal((115200, (uint)StopBits.One, 8, (uint)Parity.None), (d.BaudRate, d.StopBits, d.DataBits, d.Parity));
            // GetStopBits lists One, OnePointFive, Two and None in that order, and each entry's
            // value maps back to its StopBits member.
            Assert.Equal(new[] { StopBits.One, StopBits.OnePointFive, StopBits.Two, StopBits.None },
                SerialPortWinTool.GetStopBits().Select(kv => SerialPortWinTool.GetStopBitValue((uint)kv.Value)).ToArray());
            Assert.Equal(5, SerialPortWinTool.GetParitys().Count);
            // Each parity and handshake entry's key is the name of the enum member its value maps
            // to.
            Assert.All(SerialPortWinTool.GetParitys(), kv => Assert.Equal(kv.Key, SerialPortWinTool.GetParityValue((uint)kv.Value).ToString()));
            Assert.Equal(4, SerialPortWinTool.GetHandshakes().Count);
            Assert.All(SerialPortWinTool.GetHandshakes(), kv => Assert.Equal(kv.Key, SerialPortWinTool.GetHandshakeValue((uint)kv.Value).ToString()));
            // An unknown value such as 99 falls back to one stop bit, no parity and no handshake.
            Assert.Equal(StopBits.One, SerialPortWinTool.GetStopBitValue(99));
            Assert.Equal(Parity.None, SerialPortWinTool.GetParityValue(99));
            Assert.Equal(Handshake.None, SerialPortWinTool.GetHandshakeValue(99));
        }

        [Fact]
        public void HandshakeSetsDcbFlagBits()
        {
            // 0x2000: RTS_CONTROL_HANDSHAKE, as GetCommState reports a port with hardware flow control.
            var dcb = new SerialPortWinApi.DCB { Flags = 0x2000 };
            // Handshake.None sets the RTS control field in bits 12–13 from 2 to 1 (RTS enabled),
            // so 0x2000 becomes 0x1000.
            SerialPortWinTool.SetHandshake(ref dcb, (uint)Handshake.None, true);
            Assert.Equal(0x1000u, dcb.Flags);
            SerialPortWinTool.SetHandshake(ref dcb, Handshake.RequestToSendXOnXOff, true);
            // RequestToSendXOnXOff sets RTS handshake (0x2000), fInX at bit 9 (0x200), fOutX at
            // bit 8 (0x100) and fOutxCtsFlow at bit 2 (0x4): 0x2000 + 0x200 + 0x100 + 0x4 =
            // 0x2304.
            Assert.Equal(0x2304u, dcb.Flags);
            // GetDcbFlag reads one bit by its position: bit 9, input XON/XOFF, is set, while bit
            // 3, DSR output flow control, is clear.
            Assert.Equal(1, SerialPortWinTool.GetDcbFlag(ref dcb, 9));
            Assert.Equal(0, SerialPortWinTool.GetDcbFlag(ref dcb, 3));
            SerialPortWinTool.SetDTR(ref dcb, true);
            // SetDTR sets the DTR control field at bits 4–5 to 1, which adds 0x10.
            Assert.Equal(0x2314u, dcb.Flags);
        }
    }
}
