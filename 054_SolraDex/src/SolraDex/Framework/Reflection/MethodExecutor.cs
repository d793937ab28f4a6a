/*
 * Wraps a MethodInfo in a compiled delegate so that repeated calls avoid reflection's per-call
 * binding cost. The constructor builds an expression tree once, compiles it, and stores it.
 * Execute then only forwards the instance and the argument array to that delegate. Both static and
 * instance methods are handled, and void methods yield null.
 */
using System;

namespace SolraDex.Framework.Reflection
{
    /// <summary>
    /// Invoke MethodInfo
    /// </summary>
    public class MethodExecutor
    {
        /// <summary>
        /// Compiled once by the constructor and reused by every Execute call; never reassigned
        /// afterwards.
        /// </summary>
        private Func<object, object[], object> m_execute;

        /// <summary>
        /// 初始化MethodExecutor类的新实例.
        /// </summary>
        /// <param name="methodInfo">要执行的方法</param>
        public MethodExecutor(System.Reflection.MethodInfo methodInfo)
        {
            // The expression compilation cost is paid here, so one MethodExecutor per method
            // should be kept and reused rather than rebuilt per call.
            m_execute = GetExecuteDelegate(methodInfo);
        }
        /// <summary>
        /// 执行方法.
        /// </summary>
        /// <param name="instance">对象的实例</param>
        /// <param name="parameters">要执行方法的参数</param>
        /// <returns>成功返回对象，失败返回null</returns>
        public object Execute(object instance, object[] parameters)
        {
            // Arguments are cast by the compiled code, so a wrong argument type throws
            // InvalidCastException and a too-short array throws IndexOutOfRangeException here, at
            // call time rather than at construction.
            return m_execute(instance, parameters);
        }
        /// <summary>
        /// 得到要执行方法的委托封装
        /// </summary>
        /// <param name="methodInfo">要执行的方法</param>
        /// <returns>返回方法的委托封装的实例</returns>
        private Func<object, object[], object> GetExecuteDelegate(System.Reflection.MethodInfo methodInfo)
        {
            /*
             * (instance, parameters) => Convert(((TInstance)instance).Method((T0)parameters[0], (T1)parameters[1], ... (Tn)parameters[n]), typeof(object))
             */
            System.Linq.Expressions.ParameterExpression instanceParameter = System.Linq.Expressions.Expression.Parameter(typeof(object), "instance");
            System.Linq.Expressions.ParameterExpression parametersParameter = System.Linq.Expressions.Expression.Parameter(typeof(object[]), "parameters");

            // One conversion per declared parameter, in declaration order; for Foo(int a, string
            // b) this yields (int)parameters[0] and (string)parameters[1], the int one being an
            // unboxing.
            System.Collections.Generic.List<System.Linq.Expressions.Expression> parameterExpressions = new System.Collections.Generic.List<System.Linq.Expressions.Expression>();
            System.Reflection.ParameterInfo[] paramInfos = methodInfo.GetParameters();
            for (int i = 0; i < paramInfos.Length; i++)
            {
                System.Linq.Expressions.BinaryExpression valueObj = System.Linq.Expressions.Expression.ArrayIndex(parametersParameter, System.Linq.Expressions.Expression.Constant(i));
                // parametersParameter[i]
                System.Linq.Expressions.UnaryExpression valueCast = System.Linq.Expressions.Expression.Convert(valueObj, paramInfos[i].ParameterType);
                // (Ti)parametersParameter[i]
                parameterExpressions.Add(valueCast);
            }

            // ((TInstance)instance)
            System.Linq.Expressions.Expression instanceCast = methodInfo.IsStatic ? null : System.Linq.Expressions.Expression.Convert(instanceParameter, methodInfo.ReflectedType);
            // ((TInstance)instance).Method((T0)parameters[0], (T1)parameters[1], ... (Tn)parameters[n])
            System.Linq.Expressions.MethodCallExpression methodCall = System.Linq.Expressions.Expression.Call(instanceCast, methodInfo, parameterExpressions);

            // A void call cannot be converted to object, so the void case is compiled as an Action
            // and wrapped to return null.
            if(methodCall.Type==typeof(void))
            {
                System.Linq.Expressions.Expression<Action<object, object[]>> lambda = System.Linq.Expressions.Expression.Lambda<Action<object, object[]>>(methodCall, instanceParameter, parametersParameter);
                Action<object, object[]> execute = lambda.Compile();
                // Callers see null both for void methods and for methods that really returned
                // null.
                return (instance, parameters) => {
                    execute(instance, parameters);
                    return null;
                };
            }
            else
            {
                //Convert(((TInstance)instance).Method((T0)parameters[0], (T1)parameters[1], ... (Tn)parameters[n]), typeof(object))
                System.Linq.Expressions.UnaryExpression castMethodCall = System.Linq.Expressions.Expression.Convert(methodCall, typeof(object));
                // Converting to object boxes value-type results, so an int return comes back as a
                // boxed int.
                System.Linq.Expressions.Expression<Func<object, object[], object>> lambda = System.Linq.Expressions.Expression.Lambda<Func<object, object[], object>>(castMethodCall, instanceParameter, parametersParameter);
                return lambda.Compile();
            }
        }
    }
}
