/*
 * Sorts a sequence by a property named at run time, building the ordering expression by reflection
 * so that a queryable provider can translate it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SolraDex.Framework.Web.Mvc.Sorting
{
    public static class SortExtensions
    {
        public static IEnumerable<T> OrderBy<T>(this  IEnumerable<T> datasource, string propertyName, SortDirection direction)
        {
            return datasource.AsQueryable().OrderBy(propertyName, direction);
        }
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> datasource, string propertyName, SortDirection direction)
        {
            // An empty or null name leaves the order unchanged. An unknown name throws; names are
            // matched case-sensitively against public properties.
            if (string.IsNullOrEmpty(propertyName)) return datasource;

            Type type = typeof(T);
            PropertyInfo property = type.GetProperty(propertyName);
            if (property == null)
                throw new InvalidOperationException(string.Format("Could not find a property called '{0}' on type {1}", propertyName, type));

            ParameterExpression parameter = Expression.Parameter(type, "p");
            MemberExpression propertyAccess = Expression.MakeMemberAccess(parameter, property);
            LambdaExpression orderByExp = Expression.Lambda(propertyAccess, parameter);
            // Any direction other than Ascending sorts descending.
            string method = direction == SortDirection.Ascending ? "OrderBy" : "OrderByDescending";
            // Example: a property "Name" of type string gives Queryable.OrderBy<T, string>(source,
            // p => p.Name); the key type must match the property type for the call to bind.
            MethodCallExpression resultExp = Expression.Call(typeof(Queryable), method, new Type[] { type, property.PropertyType },
                                                             datasource.Expression, Expression.Quote(orderByExp));

            return datasource.Provider.CreateQuery<T>(resultExp);
		}
    }
}
