namespace Common
{
    /// <summary>
    /// 旋转原点类型
    /// </summary>
    public enum PltRotateType
    {
        None,
        /// <summary>
        /// 图形自身中心
        /// </summary>
        SelfCetner,
        /// <summary>
        /// 坐标原点 (0,0)
        /// </summary>
        Origin
    }
}
