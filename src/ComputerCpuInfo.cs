namespace Common
{
    /// <summary>
    /// CPU信息
    /// </summary>
    public class ComputerCpuInfo
    {
        /// <summary>
        /// CPU唯一标识
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// CPU名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取具体的CPU型号
        /// </summary>
        public string ProcessorId { get; set; }
    }
}
