/*
 * Loads every row of the constant table, with its name, value and description columns, into the
 * form context under dataTable and forwards to the success mapping.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;

namespace SolraDex.XTDZ.Web.Constant
{
    public class ConstantEditorAction : SolraDex.ezWeb.Controller.Action
    {
        #region Constructor
        public ConstantEditorAction()
        {
        }
        #endregion Constructor

        #region Methods
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sqlStr = "SELECT CName, CValue, CDscp FROM dbo.s_Constant";
            // All rows are loaded at once, with no filter, ordering or paging.
            System.Data.DataTable dtTemp = DataSource.ExecuteQuery(sqlStr);
            form.Ctx.Put("dataTable", dtTemp);
            return mapping.FindForward("success");
        }
        #endregion Methods


    }
}
