/*
 * Builds OrderBy and ThenBy calls at runtime from field names and direction text, so the sort
 * becomes part of the query's expression tree and its provider runs it. Each field/direction pair
 * goes to the private Order, which finds the matching Queryable method by reflection, builds a
 * property-access lambda and asks the provider for the new query.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Common.TypeHelper
{
    public static class QueryableExtension
    {
        public static IOrderedQueryable<TSource> Order<TSource>(this IQueryable<TSource> source, string sort)
        {
            // The first field/direction pair orders source, each later pair orders within it
            // (ThenBy), so "Name asc,Age desc" sorts by Name first.
            IOrderedQueryable<TSource> orderQueryable = source as IOrderedQueryable<TSource>;
            var isThen = false;
            sort.GetSort().ToList().ForEach(item =>
            {
                orderQueryable = (isThen ? orderQueryable : source).Order(item.Key, item.Value, isThen);
                isThen = true;
            });
            // With no pairs, the result is source cast with as, so it is null unless source
            // already was an IOrderedQueryable.
            return orderQueryable;
        }
        public static IOrderedQueryable<TSource> Order<TSource>(this IQueryable<TSource> query, string field, string order)
        {
            return query.Order(field, order, false);
        }
        private static IOrderedQueryable<TSource> Order<TSource>(this IQueryable<TSource> query, string field, string order, bool isThen)
        {
            // A blank field or direction returns the query under the same as cast, with no
            // ordering added.
            if (String.IsNullOrWhiteSpace(field) || String.IsNullOrWhiteSpace(order))
                return query as IOrderedQueryable<TSource>;

            // Candidates are the two-parameter generic definitions named OrderBy or ThenBy, which
            // leaves out the overloads that take a comparer. Among these, "desc" in any letter
            // case picks the Descending method, and any other direction text sorts ascending.
            var methodInfos = typeof(Queryable).GetMethods().Where(m =>
                m.Name.StartsWith(isThen ? "ThenBy" : "OrderBy", StringComparison.OrdinalIgnoreCase)
                && m.ReturnType != typeof(IOrderedQueryable<TSource>)
                && m.IsGenericMethodDefinition
                && m.GetParameters().Length == 2);

            // 获取 OrderBy() 或 OrderByDescending() 的泛型方法定义    
            MethodInfo methodInfo = methodInfos.First(m => m.Name.Equals((isThen ? "ThenBy" : "OrderBy") + (order.IsEqual("desc") ? "Descending" : ""), StringComparison.OrdinalIgnoreCase));

            var tsrType = typeof(TSource);

            Type[] genericTypeArguments = query.Expression.Type.GetGenericArguments();
            // The property is looked up ignoring case among public instance properties, so "name"
            // matches Name. No match throws an exception naming the type and the field.
            var propertyInfo = tsrType.GetProperty(field, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance); // 获取排序字段信息  
            if (propertyInfo == null)
            {
                throw new Exception(String.Format("“{0}”不存在排序字段“{1}”", tsrType.FullName, field));
            }
            MethodInfo orderByMethodInfo = methodInfo.MakeGenericMethod(genericTypeArguments[0], propertyInfo.PropertyType);

            var parameters = new List<Expression>() { query.Expression };

            // For field "name" on a User query, this builds the lambda name => name.Name, then
            // Queryable.OrderBy<User, string>(source, lambda), or OrderByDescending or ThenBy when
            // chosen.
            var lambdaParameter = Expression.Parameter(genericTypeArguments[0], field);
            var lambdaMemberAccess = Expression.MakeMemberAccess(lambdaParameter, propertyInfo);

            var typeArguments = new Type[2] { genericTypeArguments[0], propertyInfo.PropertyType };
            var delegateType = typeof(Func<,>).MakeGenericType(typeArguments);

            var lambdaExpresion = Expression.Lambda(delegateType, lambdaMemberAccess, lambdaParameter);

            parameters.Add(lambdaExpresion);

            var expression = Expression.Call(null, orderByMethodInfo, parameters);

            return (IOrderedQueryable<TSource>)query.Provider.CreateQuery(expression);
        }
    }
}
