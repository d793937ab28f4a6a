/*
 * Prepares the edit page for one query definition and the display templates it can use. When a
 * queryid is given, it loads that query's row with line breaks stripped from querydesc. It also
 * builds comma lists of the point ids and node type ids linked to the query through
 * S_SCHEME_RESOURCE rows whose value1 holds the queryid. It then always loads the display
 * templates of one template group and, for each, its visible column names in pindex order.
 * Everything reaches the view through form.Ctx, and the action always forwards to "success".
 */
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;

namespace SolraDex.Query.Web.Controller
{
    class EditQueryInfo : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(
            HttpRequest request, HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string queryid = QueryWebCommon.GetContextValue(request,form,"queryid");
            
           
            string qurey_sql = "select queryid,queryname,replace(replace(querydesc,char(13),''),char(10),'') as querydesc,displaytemplateid,queryurl,titleevent,showsub from s_scheme_resource_query";
            // An empty queryid skips all query-specific lookups, so points, nodetypes and dtinfo
            // are then never put into the context.
            if (queryid != "")
            {
                // Single quotes are doubled so the id can sit inside the quoted literals of the
                // three statements below.
                string safequeryid = queryid.Replace("'", "''");

                qurey_sql = qurey_sql + " where queryid='" + safequeryid + "'";
                DataTable dt = DataSource.ExecuteQuery(qurey_sql);

                string pointid_sql = "select distinct pointid from S_SCHEME_POINT_RESOURCE_R where resourceid in (select id from S_SCHEME_RESOURCE where type='0008' and value1='" + safequeryid + "')";
                DataTable pointid_dt = DataSource.ExecuteQuery(pointid_sql);
                string points = "";
                for (int i = 0; i < pointid_dt.Rows.Count; i++)
                {
                    string tempv = pointid_dt.Rows[i][0].ToString();
                    // Builds a comma list without a leading comma: rows A and B give "A,B", and no
                    // rows leave an empty string.
                    points = points == "" ? tempv : points + "," + tempv;
                }
                // The query text variable is reused here; dt already holds the result of the
                // earlier statement.
                qurey_sql = "select distinct nodetypeid from S_SCHEME_RESOURCE_NODETYPE_R where resourceid in (select id from S_SCHEME_RESOURCE where type='0008' and value1='" + safequeryid + "')";
                DataTable nodeytpe_dt = DataSource.ExecuteQuery(qurey_sql);
                string nodetypes = "";
                for (int i = 0; i < nodeytpe_dt.Rows.Count; i++)
                {
                    string tempv = nodeytpe_dt.Rows[i][0].ToString();
                    nodetypes = nodetypes == "" ? tempv : nodetypes + "," + tempv;
                }

                form.Ctx.Put("points",points);
                form.Ctx.Put("nodetypes", nodetypes);
                form.Ctx.Put("dtinfo",dt);
            }

            //信息浏览模板
            qurey_sql = "select distinct dis.displaytemplateid,dis.displaytemplatename from bap_query_display_template dis inner join BAP_Query_Display_Template_Group_R gr on dis.displaytemplateid=gr.displaytemplateid inner join BAP_CT_QUERY_TEMPLATE_TYPE g on gr.groupid=g.codeid where g.codevalue='XinXiLiuLan' and g.systemid='1011'";
            DataTable dt1 = DataSource.ExecuteQuery(qurey_sql);

            // dtdis is only put when the group has at least one template.
            if (dt1.Rows.Count > 0)
            {
                DataTable tableAll = new DataTable();
                DataColumn column = new DataColumn("disid");
                tableAll.Columns.Add(column);
                column = new DataColumn("disname");
                tableAll.Columns.Add(column);
                column = new DataColumn("disshow");
                tableAll.Columns.Add(column);
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    string disid = dt1.Rows[i][0].ToString();
                    string disname = dt1.Rows[i][1].ToString();
                    string visible = string.Empty;
                    // Runs one query per template; visible is joined like the points list, e.g.
                    // "name,code" for two visible columns, or empty when none are visible.
                    DataTable disdt = DataSource.ExecuteQuery("select ColumnName from BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='" + disid + "' and IsVisible=1 order by pindex");
                    for (int j = 0; j < disdt.Rows.Count; j++)
                    {
                        visible = visible == "" ? disdt.Rows[j][0].ToString() : visible + "," + disdt.Rows[j][0].ToString();
                    }
                    DataRow newdr = tableAll.NewRow();
                    // Value order must match the disid, disname and disshow columns added above.
                    newdr.ItemArray = new object[] { disid, disname, visible};
                    tableAll.Rows.Add(newdr);
                    
                }
                form.Ctx.Put("dtdis", tableAll);
            }


            return mapping.FindForward("success");
        }
    }
}
