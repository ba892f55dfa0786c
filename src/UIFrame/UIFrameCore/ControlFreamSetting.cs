using System;

namespace Common.UIFrame.UIFrameCore
{
    /// <summary>
    /// Settings shared by the frame's controls.
    /// </summary>
    public static class ControlFreamSetting
    {
        /// <summary>
        /// 列表表头筛选
        /// </summary>
        public static class GridViewHeaderFilter
        {
            /// <summary>
            /// Set by BaseViewModel.ViewLoaded; the header filter calls it with the page to load.
            /// </summary>
            public static Action<int> Action { get; set; }
        }
    }
}
