/*
 * Prepares the browse page: makes sure the session holds a data source, counts which of three
 * functions the current user may use, and passes the flags, a tab image and the node's
 * organisations to the view.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;

using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.User.Data;

namespace SolraDex.Dyzhcx.Web.Department_One.InfoBrowse
{
    /// <summary>
    /// 处理员工浏览界面
    /// </summary>
    class InfoBrowseAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            form.Ctx.Put("dataSource", new SolraDex.Dyzhcx.Data.DataSource());
             // Session["ds"] is filled only when empty, so a data source already stored there, for
             // example by HeaderAction, is kept.
             if (System.Web.HttpContext.Current.Session["ds"] == null)
             {
                 System.Web.HttpContext.Current.Session["ds"] = new SolraDex.Dyzhcx.Data.DataSource();
             }

            // USER_ID must be in the session; without it, ToString on null throws.
            string USER_ID = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string flagPM = "";
            string flagZZ = "";
            string flagLX = "";
            int functionNum = 0;
            string dangjianguanli = "62A9A151-197C-4E81-B177-27D205E8893C";
            string zuzhijianshe = "A9F0631F-BCF3-48EA-AD34-B461ECDE1E7F";
            string liangxinjianshe = "8ABDD9AA-6B80-4649-9A08-C6566289EAD0";
            // Each granted function sets its flag and adds one to functionNum, so it ranges 0–3; a
            // user holding two of the three gets functionNum 2 and the image tab-2.gif.
            if (new SolraDex.Dyzhcx.Data.Function().IsHasPrivilege(dangjianguanli,USER_ID))
            {
                flagPM = "partymanage";
                functionNum++;
            }
            if (new SolraDex.Dyzhcx.Data.Function().IsHasPrivilege(zuzhijianshe, USER_ID))
            {
                flagZZ = "zuzhijianshe";
                functionNum++;
            }
            if (new SolraDex.Dyzhcx.Data.Function().IsHasPrivilege(liangxinjianshe, USER_ID))
            {
                flagLX = "liangxinjianshe";
                functionNum++;
            }

            // functionNum is stored as a file name such as "2.gif", not as a number.
            form.Ctx.Put("functionNum", functionNum + ".gif");
            form.Ctx.Put("flagPM", flagPM);
            form.Ctx.Put("flagZZ", flagZZ);
            form.Ctx.Put("flagLX", flagLX);
            form.Ctx.Put("imgUrl", "/modules/dyzhcx/images/tab-" + functionNum + ".gif");
            
             // The dataSource key is set again here with a new instance, replacing the one put at
             // the top.
             form.Ctx.Put("dataSource", new SolraDex.Dyzhcx.Data.DataSource());
             form.Ctx.Put("organs", SolraDex.Dyzhcx.Web.Common.Query.InfoQueryAction.NodeOrgans());

             return mapping.FindForward("success");
                       
        }
    }
}
