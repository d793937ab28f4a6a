/*
 * Maps service types to implementation types and creates a new implementation object on every
 * resolve. Register must run before Resolve for a type, and unregistered types resolve to default.
 * Both members are virtual, so subclasses can change storage or creation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolraDex.Framework.Service
{
    /// <summary>
    /// Service服务定位器
    /// </summary>
    public class ServiceLocatorBase : IServiceLocator
    {
        private IDictionary<Type, Type> _items;

        /// <summary>
        /// 初始化数据
        /// </summary>
        public ServiceLocatorBase()
        {
            _items = new Dictionary<Type, Type>();
        }

        #region IServiceLocator 成员

        /// <summary>
        /// 注册加载的Client和对象的关系
        /// </summary>
        /// <typeparam name="Serv">IService</typeparam>
        /// <typeparam name="Impl">Service Client</typeparam>
        public virtual void Register<Serv, Impl>()
        {
            // Dictionary.Add throws ArgumentException if the same service type is registered
            // twice; Impl is not checked against Serv here, so a mismatch surfaces as
            // InvalidCastException in Resolve.
            _items.Add(typeof(Serv), typeof(Impl));
        }

        /// <summary>
        /// 加载Service服务Client
        /// </summary>
        /// <typeparam name="T">IService</typeparam>
        /// <returns>T</returns>
        public virtual T Resolve<T>()
        {
            if (!_items.ContainsKey(typeof(T)))
            {
                // An unregistered type yields default(T), which is null for interfaces and
                // classes.
                return default(T);
            }

            // No caching: each call creates a new object through the implementation's public
            // parameterless constructor.
            return (T)Activator.CreateInstance(_items[typeof(T)]);
        }

        #endregion
    }
}
