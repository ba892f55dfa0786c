namespace Common.Feature
{
    /// <summary>
    /// 枚举值及其描述
    /// </summary>
    public class EnumValueDescription
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public int Value { get; set; }
    }
}
