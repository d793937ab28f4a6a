/*
 * Builds the list of common-query templates for the current user and decides the issg flag for the
 * view. Template rows come from one SQL query that joins the user's template-right subquery and
 * filters on a fixed group id. A row is kept only if a matching .htm page exists on disk. The issg
 * flag comes from three lookups on the user's node and system id. Both results go into the
 * Velocity context before the success forward.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using Vf = NVelocity.VelocityContext;
using System.Collections.Generic;

using SolraDex.ezWeb;
using SolraDex.Query.Web.Model;
using SolraDex.Query.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;
namespace SolraDex.Query.Web.Controller
{
    public class ChangYongQueryAction : Action
    {
        public ChangYongQueryAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String temp = UserRight.GetTemplateRight();
            // The text from GetTemplateRight is inlined as a derived table aliased bapdt. It must
            // therefore be a select that exposes a templateid column. Distinct removes duplicates
            // that arise when a template sits in several joined rows. The rows are ordered by
            // pindex, then templateid.
            string templatesql = "select distinct d.TemplateID ,d.templatename,d.pindex from BAP_QUERY_TEMPLATE d "
                + " inner join bap_query_template_group_r  tgr on tgr.QueryTemplateID=d.TemplateID "
                 + " inner join (" + temp + ")bapdt on d.templateid=bapdt.templateid "
                 + " where  tgr.groupid='811fec65-39df-4eb7-8fd8-8bcd7c5a9e43' order by d.pindex,d.templateid ";
            DataTable dt = DataSource.ExecuteQuery(templatesql);
            IList templateIlist = new System.Collections.ArrayList();
            //将有页面文件的模板存入模板列表
            String appbath = AppDomain.CurrentDomain.BaseDirectory;
            String viewPath = appbath + @"modules\gbxxgl\view\query\changyongquery\";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each TemplateID is mapped to a page path. For example, id T1 becomes
                // BaseDirectory + modules\gbxxgl\view\query\changyongquery\T1.htm. The row is
                // added only when that file exists, so a template without a page is silently
                // dropped.
                String templateid = (String)dt.Rows[i]["TemplateID"].ToString();
                templateid = viewPath + templateid + ".htm";
                if (System.IO.File.Exists(templateid))
                {
                    //将模板信息存入列表
                    templateIlist.Add(dt.Rows[i]);
                }
            }
            //实有查询页面，
            //只有实有系统的派出所下查
            String sharpsql = " select NodeType from z_nodetree where nodeid='" + (UserRight.GetNodeId() + "").Replace("'", "''") + "'";
            // As with the NodeType query, single quotes in the node id are doubled before being
            // placed in the literal. A null node id becomes an empty string through the + ""
            // concatenation.
            String sgsql = "select cvalue from s_node_constant_r where nodeconstantid='763AF4F4-24A4-4C83-93E1-E78D8FF93585' and nodeid='" + (UserRight.GetNodeId() + "").Replace("'", "''") + "'";
            String sgsysid = UserRight.GetSysID();
            // ExecuteScalar results are turned into strings with + "", so a missing row compares
            // as an empty string rather than null.
            string sharp = DataSource.ExecuteScalar(sharpsql) + "";
            string sg = DataSource.ExecuteScalar(sgsql) + "";
            String issg = "0";
            // All three values must match exactly for issg to become "1". Any missing or different
            // value leaves it at "0".
            if (sgsysid == "1011" && sharp == "1" && sg == "01")
            {
                issg = "1";
            }
            ((Vf)form.Ctx).Put("templateIlist", templateIlist);
            ((Vf)form.Ctx).Put("issg", issg);

            return mapping.FindForward("success");
        }
    }
}
