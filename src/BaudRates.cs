/*
 * Names the usual serial-port bit rates as unsigned values, each equal to its bits per second, so
 * casting a member to uint gives the rate itself, e.g. CBR_9600 gives 9600.
 */
namespace Common
{
    /// <summary>
    /// 波特率（Win32 的 CBR_ 取值，即每秒位数）
    /// </summary>
    public enum BaudRates : uint
    {
        CBR_110 = 110,
        CBR_300 = 300,
        CBR_600 = 600,
        CBR_1200 = 1200,
        CBR_2400 = 2400,
        CBR_4800 = 4800,
        CBR_9600 = 9600,
        CBR_14400 = 14400,
        CBR_19200 = 19200,
        CBR_38400 = 38400,
        CBR_56000 = 56000,
        CBR_57600 = 57600,
        CBR_115200 = 115200,
        CBR_128000 = 128000,
        CBR_256000 = 256000
    }
}
