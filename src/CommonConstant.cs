namespace Common
{
    /// <summary>
    /// 公共常量
    /// </summary>
    public static class CommonConstant
    {
        /// <summary>
        /// 时间序列化格式
        /// </summary>
        public const string DateTimeSerializeString = "yyyy-MM-dd HH:mm:ss";
    }
}
