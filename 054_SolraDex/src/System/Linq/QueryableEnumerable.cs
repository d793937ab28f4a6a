using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace System.Linq
{
    /// <summary>
    /// 重写<see cref="Queryable"/>中<see cref="ExpressionExtensions"/>的转换实现，用于解析例如SQL语法的表达式时，不将实例之间的交互转换为SQL语法
    /// </summary>
    internal class QueryableEnumerable<TElement> : IQueryableEnumerable<TElement>, IQueryableEnumerable
        , IOrderedQueryable<TElement>, IOrderedQueryable
        , IQueryable<TElement>, IQueryable
        , IEnumerable<TElement>, IEnumerable
        , IQueryProvider
    {
        private Expression expression;
        private IEnumerable<TElement> enumerable;

        #region IQueryable Members

        /// <summary>
        /// Gets the element type of the <see cref="T:System.Linq.IQueryable"/> that is returned when the expression tree associated with this instance of <see cref="T:System.Linq.IQueryProvider"/> is executed.
        /// </summary>
        public Type ElementType
        {
            get { return typeof(TElement); }
        }

        /// <summary>
        /// Gets the expression tree that is associated with the instance of <see cref="T:System.Linq.IQueryable"/>.
        /// </summary>
        public Expression Expression
        {
            get { return this.expression; }
        }

        /// <summary>
        /// Gets the query provider that is associated with this data source.
        /// </summary>
        public IQueryProvider Provider
        {
            // Each instance is its own provider, so operators applied to any derived query are
            // routed back through CreateQuery and Execute here.
            get { return this; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// 初始化<see cref="QueryableEnumerable{TElement}"/>类的新实例
        /// </summary>
        /// <param name="enumerable"></param>
        public QueryableEnumerable(IEnumerable<TElement> enumerable)
        {
            // The root query is a constant node for this instance, so every query built on it
            // keeps a reference back to the wrapped sequence.
            this.expression = Expression.Constant(this);
            this.enumerable = enumerable;
        }

        /// <summary>
        /// 初始化<see cref="QueryableEnumerable{TElement}"/>类的新实例
        /// </summary>
        /// <param name="expression"></param>
        public QueryableEnumerable(Expression expression)
        {
            // Instances made here hold only a tree; enumerable stays null, so GetEnumerable
            // returns null for them.
            this.expression = expression;
        }

        #endregion

        /// <summary>
        /// 获取当前实例包装的枚举集合
        /// </summary>
        /// <returns>当前实例包装的枚举集合</returns>
        public System.Collections.IEnumerable GetEnumerable()
        {
            return this.enumerable;
        }

        #region IEnumerable Implements

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable<TElement> Members

        /// <summary>
        /// 转换当前查询表达式为枚举表达式，并且将其进行处理和获取值
        /// </summary>
        /// <returns></returns>
        public IEnumerator<TElement> GetEnumerator()
        {
            // The tree is transformed and compiled on every enumeration, so enumerating twice runs
            // the whole query twice.
            return Execute<IEnumerable<TElement>>(this.expression).GetEnumerator();
        }
        #endregion

        #region IQueryProvider Members

        /// <summary>
        /// 根据当前实例创建一个IQueryable实例
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public IQueryable CreateQuery(System.Linq.Expressions.Expression expression)
        {
            Type elementType = expression.Type.GetFirstGenericArgument();
            Type queryType = typeof(QueryableEnumerable<>).MakeGenericType(elementType);
            // Activator matches the argument to the constructor taking an Expression, producing a
            // query that holds only this tree.
            return (IQueryable)Activator.CreateInstance(queryType, expression);
        }

        /// <summary>
        /// 执行对相应查询表达式的解析，处理和枚举数据的操作
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public object Execute(System.Linq.Expressions.Expression expression)
        {
            LambdaExpression lambda = Expression.Lambda(TransformQueryable(expression));
            // DynamicInvoke is late-bound; an exception thrown by the query reaches the caller
            // wrapped in TargetInvocationException.
            return lambda.Compile().DynamicInvoke();
        }

        /// <summary>
        /// 对查询表达式进行真正的解析
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static Expression TransformQueryable(Expression expression)
        {
            var transformer = new QueryableTransformer();
            return transformer.Transform(expression);
        }
        #endregion

        #region IQueryProvider<TElement> Members
        /// <summary>
        /// 创建当前实例的可查询实例
        /// </summary>
        /// <typeparam name="TElem"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        public IQueryable<TElem> CreateQuery<TElem>(Expression expression)
        {
            return new QueryableEnumerable<TElem>(expression);
        }

        /// <summary>
        /// 解析当前查询表达式
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        public TResult Execute<TResult>(Expression expression)
        {
            // The transformed tree must have a type assignable to TResult, otherwise
            // Expression.Lambda throws before anything runs.
            Expression<Func<TResult>> lambda = Expression.Lambda<Func<TResult>>(TransformQueryable(expression));
            return lambda.Compile().Invoke();
        }
        #endregion
    }
}
