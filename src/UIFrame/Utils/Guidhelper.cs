/*
 * Turns a string into a Guid by hashing it with MD5, whose 16-byte digest is exactly a Guid's
 * size, so equal text gives an equal Guid. Encoding.Default depends on runtime and system, so
 * non-ASCII text can map differently across machines.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    public static class Guidhelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
public static Guid Get(string value, Guid? defaultId = null)
        {

            try
            {
                //取得MD5类的默认实例（命名空间：system.security.cryptography）
                MD5 md5 = MD5.Create();
                byte[] dataMd5 = md5.ComputeHash(Encoding.Default.GetBytes(value));
                return new Guid(dataMd5);
            }
            catch
            {
                // A null value makes GetBytes throw and lands here; GetId passes no default, so it
                // then returns the text of Guid.Empty.
                return defaultId ?? Guid.Empty;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string GetId(string obj)
        {
            return Get(obj).ToString();

        }
    }
}
