namespace Common
{
    /// <summary>
    /// Mac地址信息
    /// </summary>
    public class ComputerMacAddressIpInfo
    {
        /// <summary>
        /// Mac地址
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        public string IpAddress { get; set; }
    }
}
