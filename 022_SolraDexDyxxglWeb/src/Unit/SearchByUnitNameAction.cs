/*
 * Finds a unit by name within a node and gives the view a link to its edit page. The unit type in
 * the link comes from the GetUnitTypeOfJB005 database function. No match, and any exception,
 * forward to "error".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using System.Data;


namespace SolraDex.Dyxxgl.Web.Unit
{
    class SearchByUnitNameAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql;
            string strUtype="";
            try
            {
                string strUnitName = request["unitname"]==null?"":request["unitname"];
                string node = request["nodeid"]==null?"":request["nodeid"];
                if (strUnitName == "")
                {
                    strUnitName = string.Concat(form.Ctx.Get("unitname"));
                }
                if (node == "")
                {
                    node = string.Concat(form.Ctx.Get("nodeid"));
                }
                // A missing name or node forwards "success" with Units set to null, and no lookup
                // is made.
                if (strUnitName == "" || node == "")
                {
                    form.Ctx.Put("Units", null);
                    return mapping.FindForward("success");
                }
                DataTable unitdt = Data.Unit.GetUnitByName(strUnitName, node);
                if (unitdt.Rows.Count > 0)
                {
                    //先通过unitdt得到单位id
                    string unitid = unitdt.Rows[0].ItemArray[0].ToString();
                    form.Ctx.Put("unitid", unitid);
                    //再通过unitid得到utype
                    sql = "select dbo.GetUnitTypeOfJB005('"+unitid.Replace("'", "''") +"') as utype";
                    unitdt = DataSource.ExecuteQuery(sql);
                    if (unitdt.Rows.Count > 0)
                    {
                        // utype stays empty when the function query returns no row.
                        strUtype = unitdt.Rows[0].ItemArray[0].ToString();
                    }
                    // The link carries unitid, nodeid and utype to EditUnitInfo.do, whose action
                    // passes utype on to its view.
                    form.Ctx.Put("suc", "/Dyxxgl/Manage/Unit/EditUnitInfo.do?unitid=" + unitid + "&nodeid=" + node + "&utype=" + strUtype);
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("error");
                }
            }
            catch (Exception e)
            {
                return mapping.FindForward("error");
            }
        }
    }
}
