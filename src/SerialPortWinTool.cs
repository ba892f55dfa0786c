/*
 * Static helpers for serial settings. They build name/value lists for stop bits, parity and
 * handshake from the System.IO.Ports enums, convert raw uint values back to those enums, and
 * create a default SerialPortWinOption. The second half edits the packed Flags field of
 * SerialPortWinApi.DCB: SetDTR, SetRTS and SetHandshake turn settings into bit writes through
 * SetDcbFlag, using the bit positions and control codes in NativeMethods. SerialPortWinApi.Open
 * calls SetHandshake and then SetDTR on the DCB it read from the driver, before passing it to
 * SetCommState.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq.Expressions;

namespace Common
{
    public class SerialPortWinTool
    {

        /// <summary>
        /// Stop bits and parity come from index 0 of their lists, so reordering GetStopBits or
        /// GetParitys changes the defaults; at present they give StopBits.One and Parity.None.
        /// </summary>
        public static SerialPortWinOption GetDefault()
        {
            SerialPortWinOption res = new SerialPortWinOption();
            res.BaudRate = (int)BaudRates.CBR_115200;
            res.StopBits = (uint)SerialPortWinTool.GetStopBits()[0].Value;
            res.DataBits = 8;
            res.Parity = (uint)SerialPortWinTool.GetParitys()[0].Value;
            return res;
        }

        /// <summary>
        /// 查询当前系统的可用串口
        /// </summary>
        /// <returns></returns>
        public static string[] GetNames()
        {
            // Returns the port names the system reports, such as "COM1"; the array is empty when
            // no ports exist.
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// 获取对应的 停止位
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, int>> GetStopBits()
        {
            // Keys are display labels and values are StopBits enum numbers: One 1, OnePointFive 3,
            // Two 2, None 0. The list order is not the numeric order.
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            list.Add(new KeyValuePair<string, int>("1", (int)StopBits.One));
            list.Add(new KeyValuePair<string, int>("1.5", (int)StopBits.OnePointFive));
            list.Add(new KeyValuePair<string, int>("2", (int)StopBits.Two));
            list.Add(new KeyValuePair<string, int>(StopBits.None.ToString(), (int)StopBits.None));
            return list;
        }

        /// <summary>
        /// 获取停止位
        /// </summary>
        public static StopBits GetStopBitValue(uint value)
        {
            // Any value not matched below falls back to StopBits.One; for example, 7 gives One.
            if ((uint)StopBits.None == value)
            {
                return StopBits.None;
            }
            else if ((uint)StopBits.OnePointFive == value)
            {
                return StopBits.OnePointFive;
            }
            else if ((uint)StopBits.Two == value)
            {
                return StopBits.Two;
            }
            return StopBits.One;
        }

        /// <summary>
        /// 获取对应的奇偶校验
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, int>> GetParitys()
        {
            // Values follow the Parity enum: None 0, Odd 1, Even 2, Mark 3, Space 4. Note that the
            // list puts Even before Odd.
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            list.Add(new KeyValuePair<string, int>(Parity.None.ToString(), (int)Parity.None));
            list.Add(new KeyValuePair<string, int>(Parity.Even.ToString(), (int)Parity.Even));
            list.Add(new KeyValuePair<string, int>(Parity.Odd.ToString(), (int)Parity.Odd));
            list.Add(new KeyValuePair<string, int>(Parity.Mark.ToString(), (int)Parity.Mark));
            list.Add(new KeyValuePair<string, int>(Parity.Space.ToString(), (int)Parity.Space));
            return list;
        }

        /// <summary>
        /// 获取奇偶校验
        /// </summary>
        public static Parity GetParityValue(uint value)
        {
            // Any value outside 1-4 returns Parity.None.
            if ((uint)Parity.Even == value)
            {
                return Parity.Even;
            }
            else if ((uint)Parity.Odd == value)
            {
                return Parity.Odd;
            }
            else if ((uint)Parity.Mark == value)
            {
                return Parity.Mark;
            }
            else if ((uint)Parity.Space == value)
            {
                return Parity.Space;
            }
            return Parity.None;
        }

        /// <summary>
        /// 获取对应握手协议
        /// </summary>
        public static List<KeyValuePair<string, int>> GetHandshakes()
        {
            // Values follow the Handshake enum: None 0, XOnXOff 1, RequestToSend 2,
            // RequestToSendXOnXOff 3.
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            list.Add(new KeyValuePair<string, int>(Handshake.None.ToString(), (int)Handshake.None));
            list.Add(new KeyValuePair<string, int>(Handshake.XOnXOff.ToString(), (int)Handshake.XOnXOff));
            list.Add(new KeyValuePair<string, int>(Handshake.RequestToSend.ToString(), (int)Handshake.RequestToSend));
            list.Add(new KeyValuePair<string, int>(Handshake.RequestToSendXOnXOff.ToString(), (int)Handshake.RequestToSendXOnXOff));
            return list;
        }

        /// <summary>
        /// 获取握手协议
        /// </summary>
        public static Handshake GetHandshakeValue(uint value)
        {
            // Values outside 1-3 fall back to Handshake.None.
            if ((uint)Handshake.XOnXOff == value)
            {
                return Handshake.XOnXOff;
            }
            else if ((uint)Handshake.RequestToSend == value)
            {
                return Handshake.RequestToSend;
            }
            else if ((uint)Handshake.RequestToSendXOnXOff == value)
            {
                return Handshake.RequestToSendXOnXOff;
            }
            return Handshake.None;
        }

        #region Helper methods
        /// <summary>
        /// Holds bit indexes into DCB.Flags, plus the control codes stored in the two-bit
        /// fDtrControl and fRtsControl fields.
        /// </summary>
        private class NativeMethods
        {
            // All the bit definitions are in the NativeMethods class.
            internal const int FBINARY = 0; // index for fBinary flag
            internal const int FPARITY = 1; // index for fParity flag
            internal const int FOUTXCTSFLOW = 2; // index for fOutxCtsFlow flag
            internal const int FOUTXDSRFLOW = 3; // index for fOutxDsrFlow flag
            /// <summary>
            /// fDtrControl occupies bits 4-5, which is why the next index is 6.
            /// </summary>
            internal const int FDTRCONTROL = 4; // index for fDtrControl;
            internal const int FDSRSENSITIVITY = 6; // index for fDsrSensitivity
            internal const int FTXCONTINUEONXOFF = 7; // index for fTXContinueOnXOff
            internal const int FOUTX = 8; // index for fOutX
            internal const int FINX = 9; // index for fInX
            internal const int FERRORCHAR = 10; // index for fErrorChar
            internal const int FNULL = 11; // index for fNull
            /// <summary>
            /// fRtsControl occupies bits 12-13, which is why the next index is 14.
            /// </summary>
            internal const int FRTSCONTROL = 12; // index for fRtsControl
            internal const int FABORTONOERROR = 14; // index for fAbortOnError
            internal const int FDUMMY2 = 15; // index for fDummy2

            //
            // Codes for DCB's DTR Control flags.
            //

            internal const int DTR_CONTROL_DISABLE = 0x00;
            /// <summary>
            /// Codes written into bits 4-5 by SetDTR, which uses only ENABLE or DISABLE.
            /// </summary>
            internal const int DTR_CONTROL_ENABLE = 0x01;
            internal const int DTR_CONTROL_HANDSHAKE = 0x02;

            //
            // Codes for DCB's RTS Control flags.
            //

            internal const int RTS_CONTROL_DISABLE = 0x00;
            /// <summary>
            /// Codes for bits 12-13. SetRTS writes ENABLE or DISABLE, and SetHandshake writes
            /// HANDSHAKE for the two RTS modes.
            /// </summary>
            internal const int RTS_CONTROL_ENABLE = 0x01;
            internal const int RTS_CONTROL_HANDSHAKE = 0x02;
            internal const int RTS_CONTROL_TOGGLE = 0x03;
        }




        /// <summary>
        /// 设置串口是否开启RTS
        /// </summary>
        /// <param name="dcb"></param>
        /// <param name="rtsEnable"></param>
        public static void SetRTS(ref SerialPortWinApi.DCB dcb, bool rtsEnable)
        {

            // Writes the two-bit field at bit 12: enabled sets bits 12-13 to 01, disabled sets
            // them to 00.
            SetDcbFlag(ref dcb, NativeMethods.FRTSCONTROL, rtsEnable ? NativeMethods.RTS_CONTROL_ENABLE : NativeMethods.RTS_CONTROL_DISABLE);
        }

        /// <summary>
        /// 设置串口是否开启dtr
        /// </summary>
        /// <param name="dcb"></param>
        /// <param name="dtrEnable"></param>
        public static void SetDTR(ref SerialPortWinApi.DCB dcb, bool dtrEnable)
        {
            // The same two-bit write at bits 4-5, for fDtrControl.
            SetDcbFlag(ref dcb, NativeMethods.FDTRCONTROL, dtrEnable ? NativeMethods.DTR_CONTROL_ENABLE : NativeMethods.DTR_CONTROL_DISABLE);
        }


        /// <summary>
        /// Overload for the raw uint stored in SerialPortWinOption. The value is cast straight to
        /// Handshake, so anything outside 0-3 matches no case and leaves the DCB unchanged.
        /// </summary>
        public static void SetHandshake(ref SerialPortWinApi.DCB dcb, uint handshake, bool rtsEnable)
        {
            SetHandshake(ref dcb, (Handshake)handshake, rtsEnable);
        }

        public static void SetHandshake(ref SerialPortWinApi.DCB dcb, Handshake handshake, bool rtsEnable)
        {

            // Each case sets all four flow bits (CTS out, DSR out, XON in, XON out), so values
            // left over from GetCommState do not carry into the new mode. The cases differ in how
            // RTS is controlled.
            switch (handshake)
            {
                // No handshaking:  prevent use of the lines that are normally used for handshaking and just use them as static values.
                case Handshake.None:
                    // rtsEnable is honoured only in this case and in XOnXOff; there RTS is a
                    // static line level.
                    SetRTS(ref dcb, rtsEnable);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXCTSFLOW, 0);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXDSRFLOW, 0);
                    SetDcbFlag(ref dcb, NativeMethods.FINX, 0);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTX, 0);
                    break;
                // XonXoff:  set inx/outx, use transmit threshold to release blocked calls, turn off rts/cts/dtr/dsr
                case Handshake.XOnXOff:
                    SetRTS(ref dcb, rtsEnable);
                    // Software flow control in both directions, using the XonChar and XoffChar
                    // already in the DCB from GetCommState.
                    SetDcbFlag(ref dcb, NativeMethods.FINX, 1);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTX, 1);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXCTSFLOW, 0);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXDSRFLOW, 0);
                    break;
                // Hardware:  Set relevant bits, Set RTS_CONTROL_DISABLE on close
                case Handshake.RequestToSend:
                    // In both RTS handshake modes rtsEnable is ignored and RTS is driven by the
                    // handshake.
                    SetDcbFlag(ref dcb, NativeMethods.FRTSCONTROL, NativeMethods.RTS_CONTROL_HANDSHAKE);
                    SetDcbFlag(ref dcb, NativeMethods.FINX, 0);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTX, 0);
                    // Output waits for CTS, and the driver raises and lowers RTS itself as its
                    // receive buffer fills.
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXCTSFLOW, 1);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXDSRFLOW, 0);
                    break;
                case Handshake.RequestToSendXOnXOff:
                    // Combines hardware RTS/CTS flow control with XON/XOFF in both directions.
                    SetDcbFlag(ref dcb, NativeMethods.FRTSCONTROL, NativeMethods.RTS_CONTROL_HANDSHAKE);
                    SetDcbFlag(ref dcb, NativeMethods.FINX, 1);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTX, 1);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXCTSFLOW, 1);
                    SetDcbFlag(ref dcb, NativeMethods.FOUTXDSRFLOW, 0);
                    break;
            }

        }


        /// <summary>
        /// Returns one bit as 0 or 1. For example, Flags 0x3010 with whichFlag 12 masks 0x1000,
        /// which is set, so the result is 1. For the two-bit fields it reads only the lower bit.
        /// </summary>
        public static int GetDcbFlag(ref SerialPortWinApi.DCB dcb, int whichFlag)
        {
            var copy = dcb.Flags;
            var bit = 1 << whichFlag;
            var bits = 0xFFFFFFFF & copy & bit;
            return (int)(bits >> whichFlag);
        }


        /// <summary>
        /// Clears the field at whichFlag and merges the shifted setting. For example, Flags 0x0001,
        /// whichFlag 12 and setting 2 give a mask of 0x3000, a cleared value of 0x0001, new bits
        /// 0x2000, and a result of 0x2001.
        /// </summary>
        public static void SetDcbFlag(ref SerialPortWinApi.DCB dcb, int whichFlag, int setting)
        {
            var copy = dcb.Flags;
            // fDtrControl and fRtsControl are two bits wide, so both bits are cleared before the merge.
            var bit = (whichFlag == NativeMethods.FDTRCONTROL || whichFlag == NativeMethods.FRTSCONTROL ? 3u : 1u) << whichFlag;
            var bits = 0xFFFFFFFF & ((uint)setting << whichFlag);
            // Clearing before the OR makes it possible to lower a bit; an OR alone could only
            // raise bits.
            dcb.Flags = (copy & ~bit) | bits;
        }
        #endregion
    }
}
