/*
 * Parses objects or text to Guid, falling back to a default when parsing fails; Get itself never
 * returns null.
 */
using System;

namespace Common.TypeHelper
{
    public static class GuidHelper
    {
        public static Guid Get(object obj, Guid? defaultValue = null)
        {
            return Get(obj?.ToString(), defaultValue);
        }

        public static Guid Get(string str, Guid? defaultValue = null)
        {
            Guid value = defaultValue ?? Guid.Empty;
            // TryParse overwrites value with Guid.Empty on failure, so the fallback is read again
            // from defaultValue. For example, "abc" with no default gives Guid.Empty.
            return Guid.TryParse(str, out value) ? value : defaultValue ?? Guid.Empty;
        }
        public static Guid? GetAndNull(string str, Guid? defaultValue = null)
        {
            // Text that fails to parse gives defaultValue, which is null when none is given.
            Guid value = defaultValue ?? Guid.Empty;
            return Guid.TryParse(str, out value) ? value : defaultValue;
        }
    }
}
