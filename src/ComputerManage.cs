/*
 * Collects a snapshot of the machine's operating system, names, processors, disks, network
 * adapters, memory, culture and time zone, shared through one lazily created instance. Nothing is
 * gathered until Load is called, which fills each property in turn from Environment, WMI queries,
 * NetworkInterface, the current culture and the local time zone. Until then the strings and lists
 * are empty and the culture and time zone getters return null. Calling Load again replaces every
 * value with a fresh reading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Common
{
    /// <summary>
    /// 电脑设备管理信息类
    /// </summary>
    public class ComputerManage
    {
        /// <summary>
        /// PublicationOnly lets racing threads each run the factory on first access but publishes
        /// one instance to all callers; since the constructor does nothing, the extra instances are
        /// simply discarded.
        /// </summary>
        private static readonly Lazy<ComputerManage> _single = new Lazy<ComputerManage>(() => new ComputerManage(), LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// 电脑设备管理信息
        /// </summary>
        public static ComputerManage Instance => _single.Value;

        /// <summary>
        /// 系统类型
        /// </summary>
        public string SystemType { get; private set; } = "";

        /// <summary>
        /// 系统名称
        /// </summary>
        public string OSName { get; private set; } = "";

        /// <summary>
        /// 电脑名称
        /// </summary>
        public string ComputerName { get; private set; } = "";

        /// <summary>
        /// 用户名
        /// </summary>
        public string LoginUserName { get; private set; } = "";

        /// <summary>
        /// 语言
        /// </summary>
        public string Culture { get; private set; } = "";

        /// <summary>
        /// 语言文化
        /// </summary>
        public string CultureName { get; private set; } = "";

        /// <summary>
        /// 时区文化
        /// </summary>
        public string TimeZoneName { get; private set; } = "";

        /// <summary>
        /// 时区
        /// </summary>
        public int TimeZone { get; private set; } = 0;

        /// <summary>
        /// CPU
        /// </summary>
        public List<ComputerCpuInfo> CPUS { get; private set; } = new List<ComputerCpuInfo>();

        /// <summary>
        /// 磁盘
        /// </summary>
        public List<ComputerDiskInfo> Disks { get; private set; } = new List<ComputerDiskInfo>();

        /// <summary>
        /// 硬件地址和IP
        /// </summary>
        public List<ComputerMacAddressIpInfo> MacAddressIP { get; set; } = new List<ComputerMacAddressIpInfo>();

        /// <summary>
        /// 物理内存共多少
        /// </summary>
        public string TotalPhysicalMemory { get; private set; } = "";

        /// <summary>
        /// 加载
        /// </summary>
        public void Load()
        {
            // Steps run in this order, so a WMI exception from GetCpus, GetDisks or
            // GetTotalPhysicalMemory leaves Load early and the properties set after it keep their
            // earlier values.
            SystemType = GetSystemType();
            OSName = GetOSName();
            ComputerName = GetComputerName();
            LoginUserName = GetUserName();
            CPUS = GetCpus();
            Disks = GetDisks();
            MacAddressIP = GetMacAddressIp();
            TotalPhysicalMemory = GetTotalPhysicalMemory();
            // Storing these lets GetCultureInfo and GetTimeZoneInfo return the same objects the
            // display properties below were read from; later changes to the thread culture or
            // local zone are not seen until Load runs again.
            _culture = CultureInfo.CurrentCulture;
            _timeZone = TimeZoneInfo.Local;
            Culture = _culture.DisplayName;
            CultureName = _culture.Name;
            // BaseUtcOffset ignores daylight saving, and the cast truncates toward zero: +05:30
            // gives 5.5 and then 5, while -03:30 gives -3.
            TimeZone = (int)_timeZone.BaseUtcOffset.TotalHours;
            TimeZoneName = _timeZone.DisplayName;
        }

        /// <summary>
        /// 获取当前区域信息
        /// </summary>
        /// <returns></returns>
        public CultureInfo GetCultureInfo()
        {
            return _culture;
        }

        /// <summary>
        /// 获取当前时区信息
        /// </summary>
        /// <returns></returns>
        public TimeZoneInfo GetTimeZoneInfo()
        {
            return _timeZone;
        }

        /// <summary>
        /// Both stay null until Load has run.
        /// </summary>
        private CultureInfo _culture;
        private TimeZoneInfo _timeZone;

        /// <summary>
        /// 取系统类型
        /// </summary>
        /// <returns></returns>
        private string GetSystemType()
        {
            // Joins a platform tag with the bitness: Win32NT on a 64-bit OS gives "Win64", and
            // Unix on a 32-bit OS gives "Unix32".
            return (Environment.OSVersion.Platform == PlatformID.Win32NT ? "Win" : Environment.OSVersion.Platform.ToString()) + (Environment.Is64BitOperatingSystem ? "64" : "32");
        }

        private string GetOSName()
        {
            return Environment.OSVersion.VersionString;
        }

        private string GetComputerName()
        {
            return Environment.MachineName ?? "";
        }

        private string GetUserName()
        {
            return Environment.UserName ?? "";
        }

        /// <summary>
        /// 取CPU信息
        /// </summary>
        /// <returns></returns>
        private List<ComputerCpuInfo> GetCpus()
        {

            List<ComputerCpuInfo> list = new List<ComputerCpuInfo>();
            // Each Win32_Processor instance becomes one entry; a property WMI leaves null stays
            // null through the ?. conversion.
            foreach (ManagementObject mo in new ManagementClass("Win32_Processor").GetInstances())
            {
                list.Add(new ComputerCpuInfo() { DeviceID = mo["DeviceID"]?.ToString(), Name = mo["Name"]?.ToString(), ProcessorId = mo["ProcessorId"]?.ToString() });
            }

            return list;
        }

        /// <summary>
        /// 取硬盘信息
        /// </summary>
        /// <returns></returns>
        private List<ComputerDiskInfo> GetDisks()
        {

            List<ComputerDiskInfo> list = new List<ComputerDiskInfo>();
            // One entry per Win32_DiskDrive instance, with null WMI values kept as null.
            foreach (ManagementObject mo in new ManagementClass("Win32_DiskDrive").GetInstances())
            {
                list.Add(new ComputerDiskInfo() { Model = mo["Model"]?.ToString(), MediaType = mo["MediaType"]?.ToString() });
            }

            return list;
        }

        /// <summary>
        /// 取Mac地址
        /// </summary>
        /// <returns></returns>
        private List<ComputerMacAddressIpInfo> GetMacAddressIp()
        {
            var list = new List<ComputerMacAddressIpInfo>();
            try
            {
                var nis = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface ni in nis)
                {
                    // Every non-loopback interface is listed, including ones that are down or have
                    // no address.
                    if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        // The MAC is hex digits without separators, and the IP is the first IPv4
                        // unicast address, or an empty string when the interface has none.
                        list.Add(new ComputerMacAddressIpInfo()
                        {
                            MacAddress = ni.GetPhysicalAddress().ToString(),
                            IpAddress = ni.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? ""
                        });
                    }
                }
            }
            catch (NetworkInformationException ex)
            {
                // Only NetworkInformationException is caught here; entries added before it was
                // thrown are still returned.
                Debug.WriteLine(ex.Message);
            }

            return list;
        }

        /// <summary>
        /// 取物理内存总大小
        /// </summary>
        /// <returns></returns>
        private string GetTotalPhysicalMemory()
        {
            string memory = "";
            // If WMI returns several Win32_ComputerSystem instances the last one wins, and with
            // none the result stays empty; the value is the byte count as text.
            foreach (ManagementObject mo in new ManagementClass("Win32_ComputerSystem").GetInstances())
            {
                memory = mo["TotalPhysicalMemory"].ToString();
            }
            return memory;
        }

    }
}
