namespace Common.Cache.Model
{
    /// <summary>
    /// Holds a single DiskId, which the parameterless constructor leaves null.
    /// </summary>
    public class BaseInfo
    {
        string diskId;
        public BaseInfo()
        {
        }

        public string DiskId { get => diskId; set => diskId = value; }
    }
}
