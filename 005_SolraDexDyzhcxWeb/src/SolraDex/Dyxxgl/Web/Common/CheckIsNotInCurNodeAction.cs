/*
 * Reports whether a record belongs to the given node. It looks up the node id linked to the
 * checked id through a node-relation table and compares it with the nodeid parameter, then sets
 * "isCurNodeData" to the string "True" or "False". checktype selects the table pair: P and O use
 * D01/D01_node_R, and U uses b01/b01_node_R.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    class CheckIsNotInCurNodeAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            bool flag = false;
            string checktype = request["checktype"] + "";
            // Single quotes are doubled because the id is placed inside an SQL string literal.
            string checkid = (request["checkid"] + "").Replace("'", "''");
            string nodeid = request["nodeid"] + "";

            // The comparison ignores case, so "p" and "P" both match. An unknown checktype leaves
            // flag false.
            if (checktype.ToUpper() == "P")
            {
                DataTable dt=DataSource.ExecuteQuery("select r.nodeid from D01 left join D01_node_R r on D01.D00=r.D00 where D01.D00='"+checkid+"'");
                // Because of the left join, a record with no relation row yields DBNull, whose
                // ToString is "". That matches only an empty nodeid parameter.
                if (dt.Rows[0].ItemArray[0].ToString() == nodeid)
                { 
                    flag = true;
                }               
            }
            else if (checktype.ToUpper() == "U")
            { 
                DataTable dt=DataSource.ExecuteQuery("select r.nodeid from b01 left join b01_node_R r on b01.b00=r.b00 where b01.b00='"+checkid+"'");
                if (dt.Rows[0].ItemArray[0].ToString() == nodeid)
                { 
                    flag = true;
                }                
            }
            else if (checktype.ToUpper() == "O")
            { 
                DataTable dt=DataSource.ExecuteQuery("select r.nodeid from d01 left join d01_node_R r on d01.d00=r.d00 where d01.d00='"+checkid+"'");
                if (dt.Rows[0].ItemArray[0].ToString() == nodeid)
                { 
                    flag = true;
                }                
            }

            // The view receives the text "True" or "False", not a bool.
            if (flag)
            {
                form.Ctx.Put("isCurNodeData", "True");
            }
            else
            {
                form.Ctx.Put("isCurNodeData", "False");
            }

            return mapping.FindForward("success");
        }

    }
}
