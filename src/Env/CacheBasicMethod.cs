/*
 * Packs three loan figures into a string dictionary keyed by their parameter names.
 */
using System.Collections.Generic;

namespace Common.Env
{
    /// <summary>
    /// 缓存基础方法
    /// </summary>
    public static class CacheBasicMethod
    {
        /// <summary>
        /// 基础信息转为字典，键为参数名
        /// </summary>
        public static Dictionary<string, string> BasicToDictionary(decimal currentLoan, decimal originalLoanAmount, int loanPeriod)
        {
            // Keys come from nameof, so renaming a parameter renames its key; the values use the
            // current culture, so 1234.5m may be written "1234,5".
            return new Dictionary<string, string>
            {
                { nameof(currentLoan), currentLoan.ToString() },
                { nameof(originalLoanAmount), originalLoanAmount.ToString() },
                { nameof(loanPeriod), loanPeriod.ToString() }
            };
        }
    }
}
