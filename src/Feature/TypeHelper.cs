namespace Common.Feature
{
    /// <summary>
    /// 对象类型帮助
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// 获得类属性值
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="obj">对象</param>
        /// <returns>属性值</returns>
        public static string GetPropertyValue(string name, object obj)
        {
            // A missing property makes GetProperty return null and this line throw. A null value
            // returns an empty string.
            var val = obj.GetType().GetProperty(name).GetValue(obj, null);
            return val!=null?val.ToString():string.Empty;
        }

        /// <summary>
        /// 验证实体中的属性，如果不存在，不赋值，如果存在再赋值。
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="Value">值</param>
        /// <param name="obj">对象</param>
        /// <returns>是否成功</returns>
        public static bool SetPropertyValue(string name, string Value, object obj)
        {
            var objType = obj.GetType();
            var property = objType.GetProperty(name);
            // Returns false only when the property does not exist. An existing property that
            // cannot accept a string makes SetValue throw.
            if (property != null)
            {
                property.SetValue(obj, Value, null);
                return true;
            }
            return false;
        }
    }
}
