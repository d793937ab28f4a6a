/*
 * Empty base class in the data namespace, with only a parameterless constructor.
 */
using System.Web;

using SolraDex.ezWeb.Action;

namespace SolraDex.Dyanalysis.Data
{
    public class BaseForm
    {
        public BaseForm()
        { }
    }
}
