namespace Common
{
    /// <summary>
    /// 硬盘信息
    /// </summary>
    public class ComputerDiskInfo
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 介质类型
        /// </summary>
        public string MediaType { get; set; }//Fixed hard disk media
    }
}
