/*
 * Changes the B0131 type of one unit and the matching UnitType in B01_Dygl_Function, but only when
 * the unit's node in b01_node_R equals the session NODE_ID. isCurNodeData tells the view whether
 * the change was made. Any database error sends the request to the error forward instead.
 */
using System;
using NVelocity;
using NVelocity.Context;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Web;
using SolraDex.Dyxxgl.Data;
using PersistenceContext = NVelocity.Context.AbstractContext;

namespace SolraDex.Dyxxgl.Web.Unit
{
    class ModB0131Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // Missing parameters become empty strings; an empty unit id skips all work, so
            // isCurNodeData stays false.
            string strUnitId = (request["unitid"] == null) ? "" : request["unitid"];
            string strNewType = (request["newtype"] == null) ? "" : request["newtype"];
            string curNodeId = HttpContext.Current.Session["NODE_ID"].ToString();
            bool flagCurNodeData = false;

            try
            {
                if(strUnitId!="")
                {
                    string safeUnitId = strUnitId.Replace("'", "''");
                    string safeNewType = strNewType.Replace("'", "''");
                    DataTable dt = DataSource.ExecuteQuery(@"select r.nodeid from b01 left join b01_node_R r on b01.b00=r.b00 where b01.b00='" + safeUnitId + "'");
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first node row is compared. A unit without a b01_node_R row
                        // reads as an empty node id, which leaves the flag false when NODE_ID is
                        // not empty.
                        if (dt.Rows[0].ItemArray[0].ToString() == curNodeId)
                        {
                            flagCurNodeData = true;
                            DataSource.ExecuteNonQuery(string.Format(@"update dbo.B01 set B0131 = '{0}' where B00 ='{1}'", safeNewType, safeUnitId));                        
                            // UnitTypeOfJB005 is cleared along with the type change. The two
                            // updates are separate calls, so if the second one throws, the error
                            // forward is taken after the first has already run.
                            DataSource.ExecuteNonQuery(string.Format(@"update dbo.B01_Dygl_Function set UnitType = '{0}',UnitTypeOfJB005='' where B00 ='{1}'", safeNewType, safeUnitId));
                        }
                    }                    
                }
            }
            catch (Exception)
            {
                return mapping.FindForward("error");
            }

            ((PersistenceContext)form.Ctx).Put("isCurNodeData", flagCurNodeData);
            return mapping.FindForward("success");  

        }
    }
}
