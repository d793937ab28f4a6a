/*
 * Declares a class whose Gen method returns without doing anything.
 */
namespace SolraDex.XTDZ.Web
{
    class AssemblyGenerator
    {
        public void Gen()
        {
            string p = "";

        }
    }
}
