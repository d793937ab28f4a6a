/*
 * Prepares the template query page. It loads the template type list, resolves the chosen group's
 * query type (CodeID), and carries tempid and displaytempid forward from the request or the
 * context. PutLists then adds the node's organisations, the templates and the statistic groups.
 * Execute also puts one DataSource into the session the first time it runs in that session.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Collections;
using System.Collections.Generic;
using SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    public class InfoQueryAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_CT_QUERY_TEMPLATE_TYPEDAO zb37Dao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            // Every template type from the DAO is stored as "all" at the end.
            IList indexLst = zb37Dao.GetBAP_CT_QUERY_TEMPLATE_TYPEOfQuery(); 

            // Passed straight to the context, null when the request has no strD00.
            string strD00 = request["strD00"];
            form.Ctx.Put("strD00", strD00);            
            
            // Request value first, then the context. Appending "" makes a missing value "".
            string gId = request["GroupID"]+"";
            if (gId == "")
            {
                gId = form.Ctx.Get("GroupID") + "";
            }
            if (gId != null && gId!="") {
                // Single quotes in the group id are doubled before the id is placed in the SQL
                // literal. The first row by pindex gives the group's query type.
                string query_sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE  inner join s_LeadAttention_Group on s_LeadAttention_Group.QueryGroupID =BAP_CT_QUERY_TEMPLATE_TYPE.CodeID  where s_LeadAttention_Group.GroupID = '" + gId.Replace("'", "''") + "' order by pindex";
                DataTable dt_query = DataSource.ExecuteQuery(query_sql);
                BAP_CT_QUERY_TEMPLATE_TYPE bap_ctt_type = new BAP_CT_QUERY_TEMPLATE_TYPE();
                // With no matching row, CodeID stays as a new BAP_CT_QUERY_TEMPLATE_TYPE leaves
                // it, and that value is still stored.
                if (dt_query.Rows.Count > 0)
                {
                    bap_ctt_type.CodeID = new Guid(dt_query.Rows[0]["CodeID"].ToString());
                }                
                form.Ctx.Put("CodeID", bap_ctt_type.CodeID);
            }
            
            // One DataSource per session: it is created only when the "ds" slot is empty and
            // reused afterwards.
            if (HttpContext.Current.Session["ds"] == null)
            {
                DataSource ds = new DataSource();
                HttpContext.Current.Session["ds"] = ds;
            }

            //当前的模板id和显示名称id
            string tempID = request["tempid"] + "";
            // Falls back to the context, so the id survives a request that omits it. An empty
            // result is not written back.
            if (tempID == "")
            {
                tempID = form.Ctx.Get("tempid") + "";
            }
            if (tempID != null && tempID != "")
            {
                form.Ctx.Put("tempid", tempID);
            }

            string displaytempID = request["displaytempid"] + "";
            if (displaytempID == "")
            {
                displaytempID = form.Ctx.Get("displaytempid") + "";
            }
            // Same request-then-context rule as tempid.
            if (displaytempID != null && displaytempID != "")
            {
                form.Ctx.Put("displaytempid", displaytempID);
            }
           
            form.Ctx.Put("all", indexLst);
            PutLists(form);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// The lists the template query page (InfoQuery.htm) shows: the node's organisations to query in, the
        /// templates with their display templates (listed under their type) and the statistic groups.
        /// </summary>
        internal static void PutLists(ActionForm form)
        {
            form.Ctx.Put("organs", NodeOrgans());
            // Each template appears once per display-template relation row, so a template with two
            // display templates gives two rows. Rows are ordered by PIndex, for the page to group
            // under TypeID.
            form.Ctx.Put("templates", DataSource.ExecuteQuery("select t.TypeID, t.TemplateID, t.TemplateName, r.DisplayTemplateID from BAP_QUERY_TEMPLATE t inner join BAP_QUERY_TEMPLATE_RELATION r on r.TemplateID = t.TemplateID order by t.PIndex",
                CommandType.Text, new System.Data.SqlClient.SqlParameter[0]));
            // Groups with an empty QueryGroupID are left out.
            form.Ctx.Put("groups", DataSource.ExecuteQuery("select GroupName, QueryGroupID from s_LeadAttention_Group where QueryGroupID <> '' order by GroupName",
                CommandType.Text, new System.Data.SqlClient.SqlParameter[0]));
        }

        /// <summary>The organisations the login node manages (PartyMana.CanMana), in tree order: DmCod, DmAbr1.</summary>
        internal static DataTable NodeOrgans()
        {
            // The node id is bound as a parameter from the session's "node_id". A missing session
            // value becomes "", which matches no node.
            return DataSource.ExecuteQuery("select p.DmCod, p.DmAbr1 from PartyMana p inner join D01_Node_R r on r.D00 = p.DmCod where p.CanMana = 1 and r.NodeID = @NodeID order by p.DmLevCod",
                CommandType.Text, new[] { new System.Data.SqlClient.SqlParameter("@NodeID", HttpContext.Current.Session["node_id"] + "") });
        }

    }
}
