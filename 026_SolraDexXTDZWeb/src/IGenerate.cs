/*
 * Declares a contract with one Gen method that takes and returns nothing.
 */
namespace SolraDex.XTDZ.Web
{
    public interface IGenerate
    {
        void Gen();
    }
}
