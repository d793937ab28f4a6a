/*
 * Prepares the cadre transfer application form. It loads the JB01 entries the user has edit rights
 * on, and passes the requested mode, a DataSource for the view's own lookups, and today's date as
 * yyyy-MM-dd.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 干部调动申请
    /// PostParams:CSHZType--调动类型
    /// </summary>
    internal class ApplyForTransferAction : ezWeb.Controller.Action
    {
        public ApplyForTransferAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSource datasource = new DataSource();
            //0：暂存 1：提交
            string hzType = request["CSHZType"];
            string userjb01editright = UserRight.GetJB01EditRight();
            // The inner join with the edit-right subquery keeps only the JB01 codes that appear in
            // the user's right set.
            string sqljb01 = "select JB01.Dmcod,JB01.Dmcpt from JB01 inner join (" + userjb01editright + ") ur on ur.Dmcod = JB01.Dmcod";
            DataTable jb01dt = DataSource.ExecuteQuery(sqljb01);
            form.Ctx.Put("hzType", hzType);
            form.Ctx.Put("rightdt", jb01dt);
            form.Ctx.Put("dataSource", datasource);
            form.Ctx.Put("nowTime", DateTime.Now.ToString("yyyy-MM-dd"));
            return mapping.FindForward("success");
        }
    }
}
