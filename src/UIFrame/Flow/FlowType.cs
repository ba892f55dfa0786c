/*
 * A page's operation; None is the first member, so it is the default value.
 */
namespace Common.UIFrame.Flow
{
    /// <summary>
    /// 页面的操做状态
    /// </summary>
    public enum FlowType
    {
        None,
        Add,
        Edit,
        View
    }
}
