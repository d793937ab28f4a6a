/*
 * Lists information-set definitions for the table chooser, narrowed to one group when "grpCode" is
 * given.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;
using SolraDex.Commons.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 显示基本信息集的action类
    /// </summary>
    public class ShowTableAction : Action
    {
        #region IAction 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
                                              ActionMapping mapping)
        {
            // The HttpRequest indexer searches the query string, form, cookies and server
            // variables; a missing value becomes empty and selects every definition.
            String grpCode = request["grpCode"] ?? "";

            s_InfsetDefineDAO defd = new s_InfsetDefineDAO();
            IList infsetDefs = null;

            if (grpCode != String.Empty)
                infsetDefs = defd.GetByGrpID(grpCode);
            else
                infsetDefs = defd.Gets_InfsetDefine();

            form.Ctx.Put("tables", infsetDefs);

            return mapping.FindForward("success");
        }

        #endregion
    }
}
