// IServiceLocator: the locator interface ServiceLocator and ServiceLocatorBase are written against,
// missing from the repo; its two members are the ones ServiceLocatorBase implements.
namespace SolraDex.Framework.Service
{
    public interface IServiceLocator
    {
        void Register<Serv, Impl>();
        T Resolve<T>();
    }
}
