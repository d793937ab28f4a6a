/*
 * Builds the data-check result list: it loads the query templates to run, either the ones picked
 * in temps or, when persons is given, every template under a check group chosen by CodeValue. Each
 * template's own SQL is run both as a person filter and as a source of description columns. Every
 * matching person within the user's rights yields one result row. Rows for the same person are
 * then merged into one, with their error texts joined by line breaks. The table goes to the view
 * as dtresult, and the forward becomes checkdatalistpage when persons narrowed the run.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：记录查询人员信息（检查数据专用）
    /// </summary>
    class CheckDataListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // An empty forward from the request falls back to success; persons can later change it
            // to checkdatalistpage.
            string forward = QueryWebCommon.GetContextValue(request, form, "forward");
            if (forward == "")
            {
                forward = "success";
            }
            string temps = QueryWebCommon.GetContextValue(request, form, "temps");//选择的指定生效查询条件
            string persons = QueryWebCommon.GetContextValue(request, form, "persons");//选择的生效人群
            if (temps != "")
            {
                // Turns a comma list into a quoted SQL IN list after doubling single quotes, e.g.
                // a,b becomes 'a','b'.
                temps = "'" + temps.Replace("'", "''").Replace(",", "','") + "'";
            }

            //为dtResult准备字段
            DataTable dtResult = new DataTable();
            // Result columns in the order the rows are filled below; csDmcpt is declared but the
            // seven-value ItemArray later fills only the first seven columns.
            DataColumn dc = new DataColumn("A00");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("TemplateID");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("MainTable");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("url");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("姓名");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("单位名称");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("错误说明");
            dtResult.Columns.Add(dc);
            dc = new DataColumn("csDmcpt");
            dtResult.Columns.Add(dc);

            //定义报表缓存信息
            Hashtable htdisply = new Hashtable();

            //查询条件
            DataTable dtgroup = new DataTable();
            if (temps != "")
            {
                // Stays an empty table with no rows when temps is empty, so the template loop is
                // skipped unless persons supplies templates.
                dtgroup = DataSource.ExecuteQuery("select * from BAP_QUERY_TEMPLATE where templateid in (" + temps + ")");//查询条件出来了
            }
            if (persons != "")
            {
                // Same quoting as temps; the list is used later to restrict each template's people
                // to the chosen persons.
                persons = "'" + persons.Replace("'", "''").Replace(",", "','") + "'";
                //从节点常量里面取得检查对应的查询组编码
                string codevalue = QueryWebCommon.GetContextValue(request, form, "CodeValue");
                if (codevalue == "")
                {
                    codevalue = "gbxxgl_YeWuXinXiShenHe";
                }
                string nodeid = UserRight.GetNodeId();
                string groupid = string.Empty;
                // Finds the type whose codevalue matches, takes its child types as group ids, and
                // selects every template linked to those groups. This replaces any templates
                // picked through temps.
                string sqlGroup = "select * from BAP_QUERY_TEMPLATE where TemplateID in(select querytemplateid from BAP_Query_Template_Group_R where groupid in(select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where parentid=(select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where codevalue = '" + codevalue.Replace("'", "''") + "')))";
                dtgroup = DataSource.ExecuteQuery(sqlGroup);

            }

            // The rights text is used as a subquery joined on a00, so only people the current user
            // may see reach the result.
            string personRight = UserRight.GetPersonRight();

            //查询条件dataTable，装在在dtgroup中
            if (dtgroup.Rows.Count > 0)
            {
                //循环每一个条件
                foreach (DataRow groupdr in dtgroup.Rows)
                {
                    string template_sql = groupdr["TemplateSQL"].ToString();
                    string template_joinsql = groupdr["JoinSQL"].ToString();
                    string template_wheresql = groupdr["WhereSQL"].ToString();


                    string url = "";

                    //若选择的是人群检查则不走报表
                    string displaysql = "";
                    // The template's own SQL must yield an a00 column, because it is joined as b
                    // on a01.a00. A02 rows with A0299=1 and zb02 supply the unit name, and
                    // distinct removes duplicates that these joins would create.
                    displaysql = "select distinct a01.a00,a01.A0101 as 姓名,zb02.dmcpt as 单位名称 from a01"
                                   + " inner join (" + personRight + ") c on a01.a00=c.a00"
                                   + " inner join ( " + template_sql + " " + template_joinsql + " " + template_wheresql + ") b on a01.a00=b.a00"
                                   + " left join A02 on A01.A00 = A02.A00"
                                   + " and A02.A0299=1 "
                                   + " left join zb02 on A02.A0201B = zb02.dmcod ";

                    string termsql = template_sql + " " + template_joinsql + " " + template_wheresql;
                    // Runs the bare template query again so that its extra columns can serve as
                    // the per-person error text.
                    DataTable templetermcodesql = DataSource.ExecuteQuery(termsql);

                    if (persons != "")
                    {
                        displaysql += "  where a01.a00 in (" + persons + ")";
                        // This forward only takes effect when at least one template row exists,
                        // since it is set inside the loop.
                        forward = "checkdatalistpage";
                    }

                    displaysql += " order by  A01.A0101";

                    try
                    {
                        DataTable dtdisplay = DataSource.ExecuteQuery(displaysql);
                        if (dtdisplay.Rows.Count > 0)
                        {
                            foreach (DataRow drcolumns in dtdisplay.Rows)
                            {
                                string dmcpt = "";
                                DataRow[] drterm = null;

                                //查询条件的dm码列表的sql语句不为空才将行数给drterm
                                if (templetermcodesql.Rows.Count > 0)
                                {
                                    // Picks the template rows for this person by A00. Every column
                                    // after the first is concatenated, so a row (7, "x", "y")
                                    // gives "xy".
                                    drterm = templetermcodesql.Select("A00='" + drcolumns["A00"] + "'");
                                }
                                if (drterm != null && drterm.Length > 0)
                                {
                                    for (int i = 0; i < drterm.Length; i++)
                                    {
                                        if (drterm[i].ItemArray.Length > 1)
                                        {
                                            for (int s = 1; s < drterm[i].ItemArray.Length; s++)
                                            {
                                                dmcpt += drterm[i].ItemArray.GetValue(s);
                                            }
                                        }
                                    }
                                }
                                if (dmcpt == "")
                                {
                                    // With no extra column text for the person, the template's
                                    // description becomes the error text.
                                    dmcpt = groupdr["template_desc"].ToString();
                                }
                                DataRow dr = dtResult.NewRow();
                                // url is always empty here; the order matches the first seven
                                // dtResult columns.
                                dr.ItemArray = new object[] { drcolumns["A00"].ToString(), groupdr["templateid"].ToString(), groupdr["maintable"].ToString(), url ?? "", drcolumns["姓名"].ToString(), drcolumns["单位名称"].ToString(), dmcpt ?? "" };
                                dtResult.Rows.Add(dr);

                            }

                        }
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                }
            }
            if (dtResult.Rows.Count > 0)
            {
            }
            //对结果集做处理，如果A00右重复的数据，那么就把错误说明合并。
            DataView dv = dtResult.DefaultView;
            // Sorting by name and then A00 puts every row of one person next to each other, which
            // the merge loop below depends on.
            dv.Sort = "姓名,A00 Asc";
            DataTable dtdistinct = dv.ToTable();

            int count = dtdistinct.Rows.Count;
            string nextrow = "";
            // Walks backwards so that deleting row i never moves a row still to be visited. For
            // three rows of one person with texts X, Y and Z, row 1 first becomes Y<br>Z, then row
            // 0 becomes X<br>Y<br>Z.
            for (int i = count - 1; i >= 0; i--)
            {
                if (i > 0)
                {
                    nextrow = dtdistinct.Rows[i - 1]["A00"].ToString();
                }
                if (nextrow == dtdistinct.Rows[i]["A00"].ToString())
                {
                    // At i = 0, nextrow still holds row 0's own A00 from the previous step, so the
                    // comparison matches itself; this guard stops a self-merge.
                    if (i != 0)
                    {
                        DataRow dr1 = dtdistinct.Rows[i - 1];
                        dr1["错误说明"] = dr1["错误说明"] + "<br>" + dtdistinct.Rows[i]["错误说明"];
                        dtdistinct.Rows[i].Delete();
                    }

                }
            }

            form.Ctx.Put("dtresult", dtdistinct);

            // Sends the merged table to the view under whichever forward was chosen above.
            return mapping.FindForward(forward);
        }
    }
}
