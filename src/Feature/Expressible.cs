using System.Collections.Generic;
using System.Linq.Expressions;

namespace Common.Feature
{
    /// <summary>
    /// 单个约束的参数表达式
    /// </summary>
    /// <typeparam name="T">约束范围</typeparam>
    public class Expressible<T> where T : class, new()
    {
        /// <summary>
        /// T的参数表达式
        /// </summary>
        public ParameterExpression P { get; } = Expression.Parameter(typeof(T), "p");
        /// <summary>
        /// 参数表达式列表（按类型参数顺序）
        /// </summary>
        public List<ParameterExpression> Body { get; } = new List<ParameterExpression>();
    }

    /// <summary>
    /// 两个约束的参数表达式
    /// </summary>
    public class Expressible<T, T2>
        where T : class, new()
        where T2 : class, new()
    {
        /// <summary>
        /// T的参数表达式
        /// </summary>
        public ParameterExpression P { get; } = Expression.Parameter(typeof(T), "p");
        /// <summary>
        /// T2的参数表达式
        /// </summary>
        public ParameterExpression P2 { get; } = Expression.Parameter(typeof(T2), "p2");
        /// <summary>
        /// 参数表达式列表（按类型参数顺序）
        /// </summary>
        public List<ParameterExpression> Body { get; } = new List<ParameterExpression>();
    }

    /// <summary>
    /// 三个约束的参数表达式
    /// </summary>
    public class Expressible<T, T2, T3>
        where T : class, new()
        where T2 : class, new()
        where T3 : class, new()
    {
        /// <summary>
        /// T的参数表达式
        /// </summary>
        public ParameterExpression P { get; } = Expression.Parameter(typeof(T), "p");
        /// <summary>
        /// T2的参数表达式
        /// </summary>
        public ParameterExpression P2 { get; } = Expression.Parameter(typeof(T2), "p2");
        /// <summary>
        /// T3的参数表达式
        /// </summary>
        public ParameterExpression P3 { get; } = Expression.Parameter(typeof(T3), "p3");
        /// <summary>
        /// 参数表达式列表（按类型参数顺序）
        /// </summary>
        public List<ParameterExpression> Body { get; } = new List<ParameterExpression>();
    }

    /// <summary>
    /// 四个约束的参数表达式
    /// </summary>
    public class Expressible<T, T2, T3, T4>
        where T : class, new()
        where T2 : class, new()
        where T3 : class, new()
        where T4 : class, new()
    {
        /// <summary>
        /// T的参数表达式
        /// </summary>
        public ParameterExpression P { get; } = Expression.Parameter(typeof(T), "p");
        /// <summary>
        /// T2的参数表达式
        /// </summary>
        public ParameterExpression P2 { get; } = Expression.Parameter(typeof(T2), "p2");
        /// <summary>
        /// T3的参数表达式
        /// </summary>
        public ParameterExpression P3 { get; } = Expression.Parameter(typeof(T3), "p3");
        /// <summary>
        /// T4的参数表达式
        /// </summary>
        public ParameterExpression P4 { get; } = Expression.Parameter(typeof(T4), "p4");
        /// <summary>
        /// 参数表达式列表（按类型参数顺序）
        /// </summary>
        public List<ParameterExpression> Body { get; } = new List<ParameterExpression>();
    }
}
