/*
 * Holds four key strings as public static fields, so any code can read or reassign them at run
 * time.
 */
namespace Common.TypeHelper
{
    /// <summary>
    /// 密钥（源码中不提供，部署时替换占位文本）
    /// </summary>
    public static class SecuritySafe
    {
        public static string KeyBaseKeys = "YOUR_KEY_BASE_KEYS";
        public static string KeyA8Keys = "YOUR_KEY_A8_KEYS";
        public static string KeysZZ = "YOUR_KEYS_ZZ";
        public static string GMSecurityKey = "YOUR_GM_SECURITY_KEY";
    }
}
