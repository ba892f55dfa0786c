/*
 * Factory methods build an Expressible for one to four type arguments, each restricted to a class
 * with a public parameterless constructor. Every overload constructs the object and then appends
 * its P, P2, P3 and P4 members to Body in type-argument order. As a result, the position of an
 * entry in Body matches the position of its type argument.
 */
using System.Linq.Expressions;

namespace Common.Feature
{
    /// <summary>
    /// 表达式帮助类
    /// </summary>
    public static class ExpressHelper
    {

        #region 单个约束Expressible=>返回测试对象及对象的参数表达式
        /// <summary>
        /// 创建第一个测试的单个约束
        /// </summary>
        /// <typeparam name="T">约束范围</typeparam>
        /// <returns>返回测试对象及对象的参数表达式</returns>
        public static Expressible<T> Create<T>() where T : class, new()
        {
            var expressible = new Expressible<T>();
            // P is added to Body after construction, so the returned object has this entry in
            // Body.
            expressible.Body.Add(expressible.P);
            return expressible;
        }
        #endregion


        #region 两个约束Expressible=>返回测试对象及对象的参数表达式
        /// <summary>
        /// Two-argument form: P is appended before P2, giving the Body order T then T2.
        /// </summary>
        public static Expressible<T, T2> Create<T, T2>()
            where T : class, new()
            where T2 : class, new()
        {
            var expressible = new Expressible<T, T2>();
            expressible.Body.Add(expressible.P);
            expressible.Body.Add(expressible.P2);
            return expressible;
        }
        #endregion



        #region 三个约束Expressible=>返回测试对象及对象的参数表达式
        /// <summary> 创建第一个测试
        /// </summary>
        /// <typeparam name="T">约束范围</typeparam>
        /// <typeparam name="T2">约束范围</typeparam>
        /// <typeparam name="T3">约束范围</typeparam>
        public static Expressible<T, T2, T3> Create<T, T2, T3>()
            where T : class, new()
            where T2 : class, new()
            where T3 : class, new()
        {
            var expressible = new Expressible<T, T2, T3>();
            expressible.Body.Add(expressible.P);
            expressible.Body.Add(expressible.P2);
            expressible.Body.Add(expressible.P3);
            return expressible;
        }
        #endregion



        #region 四个约束Expressible=>返回测试对象及对象的参数表达式
        /// <summary> 创建第一个测试
        /// </summary>
        /// <typeparam name="T">约束范围</typeparam>
        public static Expressible<T, T2, T3, T4> Create<T, T2, T3, T4>()
            where T : class, new()
            where T2 : class, new()
            where T3 : class, new()
            where T4 : class, new()
        {
            var expressible = new Expressible<T, T2, T3, T4>();
            expressible.Body.Add(expressible.P);
            expressible.Body.Add(expressible.P2);
            expressible.Body.Add(expressible.P3);
            // P4 is appended last, so with four type arguments Body ends with the entry for T4.
            expressible.Body.Add(expressible.P4);
            return expressible;
        }
        #endregion
    }
}
