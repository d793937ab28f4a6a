/*
 * Form type with no members of its own beyond ActionForm.
 */
using SolraDex.ezWeb.Action;

namespace SolraDex.Report.Web
{
    public class ViewWordForm : ActionForm
    {
    }
}
