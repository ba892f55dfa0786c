using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 缓存图形分组
    /// </summary>
    public class PltGraph
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 父级Id
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 坐标点
        /// </summary>
        public List<System.Drawing.Point> Points { get; set; }
    }
}
