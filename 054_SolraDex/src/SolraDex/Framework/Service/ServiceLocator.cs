/*
 * A static facade forwarding resolution to a single IServiceLocator held in a static field.
 * Initialize must run before Resolve, or Resolve throws NullReferenceException.
 */
namespace SolraDex.Framework.Service
{
    /// <summary>
    /// Service服务定位器
    /// </summary>
    public sealed class ServiceLocator
    {
        private static IServiceLocator _locator;

        public static void Initialize(IServiceLocator serviceLocator)
        {
            // Replacing the locator affects every later Resolve call in the application domain.
            _locator = serviceLocator;
        }

        /// <summary>
        /// 加载Service服务Client
        /// </summary>
        /// <typeparam name="T">IService</typeparam>
        /// <returns>T</returns>
        public static T Resolve<T>()
        {
            return _locator.Resolve<T>();
        }
    }
}
