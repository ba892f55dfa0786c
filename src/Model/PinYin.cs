/*
 * Holds one list of readings for each character of a text.
 */
using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>
    /// 拼音：每个字一组读音
    /// </summary>
    public class PinYin
    {
        public List<List<string>> Datas { get; set; } = new List<List<string>>();
    }
}
