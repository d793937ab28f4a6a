// IServiceLocator: the locator interface ServiceLocator and ServiceLocatorBase implement; its two
// members are the ones ServiceLocatorBase implements.
namespace SolraDex.Framework.Service
{
    public interface IServiceLocator
    {
        void Register<Serv, Impl>();
        T Resolve<T>();
    }
}
