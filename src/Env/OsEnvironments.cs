/*
 * A single shared OsEnvironments instance, created once by the static constructor and reached
 * through Instance; the private constructor keeps other code from making more.
 */
namespace Common.Env
{
    /// <summary>
    /// 平台环境
    /// </summary>
    public class OsEnvironments
    {
        /// <summary>
        /// 对象
        /// </summary>
        private static readonly OsEnvironments osEnvironments;

        static OsEnvironments()
        {
            osEnvironments = new OsEnvironments();
        }

        private OsEnvironments()
        {

        }

        /// <summary>
        /// 单例
        /// </summary>
        public static OsEnvironments Instance
        {
            get
            {
                return osEnvironments;
            }
        }
    }
}
