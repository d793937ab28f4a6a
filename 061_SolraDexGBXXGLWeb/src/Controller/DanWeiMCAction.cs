/*
 * Puts the current user's person, unit and node permission values and the requested unit code into
 * the form context, then forwards to the "success" mapping.
 */
using System;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 单位所有信息定位
    /// PostParams:dmcod--单位代码
    /// </summary>
    internal class DanWeiMCAction : ezWeb.Controller.Action
    {
        public DanWeiMCAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string res_s = "{F1219A67-7290-4F79-A9B1-5FF4B8B930FE}";
            ResourceOption ropt = new ResourceOption();

            string userRight = UserRight.GetPersonRight();

            string unitRight = UserRight.GetUnitRight();
            string userNode = UserRight.GetNodeId();

            // The person right is HTML-encoded here for the page, while the unencoded string goes
            // into the session below.
            form.Ctx.Put("userRight", HttpUtility.HtmlEncode(userRight));
            //人员权限语句存在Session里，名册输出只带它的键
            string sqlid = Guid.NewGuid().ToString();
            // A new GUID per call gives each request its own "SQL_"-prefixed session entry.
            HttpContext.Current.Session["SQL_" + sqlid] = userRight;
            form.Ctx.Put("sqlid", sqlid);
            form.Ctx.Put("unitRight", HttpUtility.HtmlEncode(unitRight));
            form.Ctx.Put("userNode", userNode);
            form.Ctx.Put("dataSource", new DataSource());
            // A missing dmcod gives B00 an empty string rather than null.
            form.Ctx.Put("B00", request["dmcod"] ?? "");
            return mapping.FindForward("success");
        }
    }
}
