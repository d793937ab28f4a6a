/*
 * Builds the department menu page by checking which of three functions the session user holds
 * privileges for. Each granted function sets its flag to a fixed token and adds one to a count,
 * and that count picks the tab image. The flags, the count, a fresh DataSource and the node's
 * organizations all go into the context for the template.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;

using SolraDex.Dyzhcx.Data;

namespace SolraDex.Dyzhcx.Web.Department_Two.InfoBrowse
{
    ///	<summary>
    ///	功能：解析部门功能列表菜单模板，并生成有相应功能的菜单
    ///	</summary>
    internal class InfoBrowseAction : SolraDex.ezWeb.Controller.Action
    {
        ///	<summary>
        ///	继承Execute方法，用来跳转到相应的页面
        ///	</summary>
        ///	<param name="request">HttpRequest的实例</param>
        ///	<param name="response">HttpResponse的实例</param>
        ///	<param name="form">ActionForm的实例</param>
        ///	<param name="mapping">ActioMapping的实例</param>
        ///	<returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSource ds;
            

            // A DataSource is stored in the session once and kept for later requests, and this
            // method does not read it back.
            if (HttpContext.Current.Session["ds"] == null)
            {
                ds = new DataSource();
                HttpContext.Current.Session["ds"] = ds;
            }


            // USER_ID must already be in the session, because ToString on a missing entry throws.
            string user_id = HttpContext.Current.Session["USER_ID"].ToString();
            string flagPM = "";
            string flagZZ = "";
            string flagLX = "";
            int func_num = 0;

            string funID_PM = "62A9A151-197C-4E81-B177-27D205E8893C";
            string funID_ZZJS = "A9F0631F-BCF3-48EA-AD34-B461ECDE1E7F";
            string funID_LXJS = "8ABDD9AA-6B80-4649-9A08-C6566289EAD0";


            if (new Function().IsHasPrivilege(funID_PM,user_id))
            {
                flagPM = "partymanage";
                func_num += 1;
            }
            if (new Function().IsHasPrivilege(funID_ZZJS,user_id))
            {
                flagZZ = "zuzhijianshe";
                func_num += 1;
            }
            if (new Function().IsHasPrivilege(funID_LXJS,user_id))
            {
                flagLX = "liangxinjianshe";
                func_num += 1;
            }

            // The count runs from 0 to 3; for example, holding two of the three privileges gives
            // "2.gif" here and tab-2.gif below.
            form.Ctx.Put("functionNum", func_num.ToString() + ".gif");
            form.Ctx.Put("flagPM", flagPM);
            form.Ctx.Put("flagZZ", flagZZ);
            form.Ctx.Put("flagLX", flagLX);
            form.Ctx.Put("imgUrl", "/modules/dyzhcx/images/tab-" + func_num.ToString() + ".gif");

            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("organs", SolraDex.Dyzhcx.Web.Common.Query.InfoQueryAction.NodeOrgans());
            return mapping.FindForward("success");
        }
    }
}
