/*
 * Holds a key string that the static constructor cleans and splits once, before first use of the
 * class, into reversed segments. It also holds one character taken from the second-to-last segment
 * and exposes these values and others through static accessors. BoolHelper turns objects, nullable
 * bools, strings and ints into a bool, and falls back to a caller-given default when the input
 * does not map to true or false.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Common.TypeHelper
{
    /// <summary>
    /// Web请求操作
    /// </summary>
    public static class WebHelper
    {
        private static string privateKey = "YOUR_PRIVATE_KEY";
        private static string securityKey = "YOUR_SECURITY_KEY";
        private static string[] _secs;
        /// <summary>
        /// Set only by the static constructor: the first character of _secs[_secs.Length - 2].
        /// </summary>
        private static char _secss;
        /// <summary>
        /// Gets the secs.
        /// </summary>
        /// <value>
        /// The secs.
        /// </value>
        public static string[] Secs { get { return _secs; } }
        public static string GetPrivateKey() { return privateKey; }
        public static string GetSecurityKey() { return securityKey; }
        public static string GetSignatureKey() { return SecuritySafe.KeyBaseKeys; }
        public static string GetKeyA8() { return SecuritySafe.KeyA8Keys; }
        public static string GetTokenSuffix() { return SecuritySafe.KeysZZ; }
        public static string GetSaltValue() { return SecuritySafe.GMSecurityKey; }
        /// <summary>
        /// Initializes the <see cref="WebHelper"/> class.
        /// </summary>
        /// <exception cref="InvalidOperationException">401 InternalException_NoSets</exception>
        static WebHelper()
        {
            // Each Replace drops every occurrence of its substring before the separator is chosen,
            // so the removed text can never become part of a segment.
            securityKey = securityKey.Replace("https", "");
            securityKey = securityKey.Replace("www.signup-portal.example/email-form", "");
            securityKey = securityKey.Replace("test", "");
            securityKey = securityKey.Replace("stable", "");
            securityKey = securityKey.Replace("master", "");
            securityKey = securityKey.Replace("develop", "");
            // The separators are tried in the order '#', '@', ':', so a key holding both '#' and
            // ':' is split on '#' only.
            if (securityKey.Contains("#"))
            {
                // Trim only strips separators at the ends. For "a#b#c#" this gives "a#b#c", which
                // splits to ["a","b","c"], reverses to ["c","b","a"], and sets _secss to 'b'. At
                // least two segments are needed for the Length - 2 index.
                _secs = securityKey.Trim('#').Split('#'); //先把多余分隔符去掉
                Array.Reverse(_secs);
                _secss = _secs[_secs.Length - 2].ToArray()[0];
            }
            else
            {
                if (securityKey.Contains("@"))
                {
                    _secs = securityKey.Trim('@').Split('@'); //先把多余分隔符去掉
                    Array.Reverse(_secs);
                    _secss = _secs[_secs.Length - 2].ToArray()[0];
                }
                else
                {
                    // When none of the three separators appears, the static constructor throws,
                    // and any later use of WebHelper fails with TypeInitializationException.
                    if (securityKey.Contains(":"))
                    {
                        _secs = securityKey.Trim(':').Split(':'); //先把多余分隔符去掉
                        Array.Reverse(_secs);
                        _secss = _secs[_secs.Length - 2].ToArray()[0];
                    }
                    else
                        throw new InvalidOperationException("401 InternalException_NoSets");
                }
            }
        }


    }


    public static class BoolHelper
    {
        /// <summary>
        /// Only a boxed bool counts, so a boxed 1 or the string "true" gives defaultValue.
        /// </summary>
        public static bool Get(object obj, bool defaultValue = false)
        {
            if (obj is bool)
                return (bool)obj;

            return defaultValue;
        }

        public static bool Get(bool? obj, bool defaultValue = false)
        {
            if (obj == null)
                return defaultValue;

            return (bool)obj;
        }

        public static bool Get(string str, bool defaultValue = false)
        {
            bool result;
            // TryParse accepts "true" and "false" in any letter case with surrounding whitespace,
            // while "1", "yes", null and "" give defaultValue.
            if (bool.TryParse(str, out result))
                return result;

            return defaultValue;
        }

        public static bool Get(int value, bool defaultValue = false)
        {
            // Only 0 and 1 map to a bool, so 2 or -1 gives defaultValue.
            if (value == 1)
            {
                return true;
            }
            if (value == 0)
            {
                return false;
            }
            return defaultValue;
        }
    }
}
