namespace Common.UIFrame.Behavior
{
    /// <summary>
    /// DataGridCell省略处理
    /// </summary>
    public class DataGridCellEllipseBehavior : EllipseBehavior
    {
    }
}
