/*
 * An ActionForm subclass that adds no members of its own.
 */
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Util;

namespace SolraDex.User.Web.Model
{
    public class BaseForm: ActionForm
    {
        public BaseForm()
		{
		}
    }
}
