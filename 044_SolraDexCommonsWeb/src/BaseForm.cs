/*
 * An ActionForm subclass that adds nothing; its constructor only calls the base.
 */
using SolraDex.ezWeb.Action;

namespace SolraDex.Commons.Web
{
    public class BaseForm : ActionForm
    {

        public BaseForm()
            : base()
        {

        }
    }
}
