/*
 * Empty form base class deriving from ActionForm with no members.
 */
using SolraDex.ezWeb.Action;

namespace SolraDex.Daily.Web
{
    /// <summary>
    ///  表单基类
    /// </summary>
    internal class BaseForm : ActionForm
    {
        public BaseForm()
        { }
    }
}
