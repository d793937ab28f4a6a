/*
 * Checks for a duplicate unit name before saving. An empty unitid means a new unit, so
 * isExistByName is used. Otherwise isExistByNameExceptself is used, so the unit being edited is
 * not counted against itself. The string result goes to the view as "isChongming".
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class CheckUnitNameAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string isChongming = "";

            // All five parameters must be present. A missing one comes back as null, and ToString
            // throws.
            string unitname = request["unitname"].ToString();
            string unitnamejian = request["unitnamejian"].ToString();
            string upid = request["upid"].ToString();
            string nodeid = request["nodeid"].ToString();
            string unitid=request["unitid"].ToString();

            if (unitid == "")//添加单位时 检查是否重名
            { isChongming = SolraDex.Dyxxgl.Data.Unit.isExistByName(nodeid, unitname, unitnamejian,upid); }
            else//修改单位的单位名称时
            {
                isChongming = SolraDex.Dyxxgl.Data.Unit.isExistByNameExceptself(nodeid, unitname, unitnamejian, unitid, upid);
            }

            form.Ctx.Put("isChongming", isChongming);
            return mapping.FindForward("success");
        }


    }
}
