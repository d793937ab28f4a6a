/*
 * Runs data-check query templates against people (A01), party organisations (D01) or units (B01)
 * linked to the session's node_id, and hands the matches to the view. The check kind is taken from
 * the CodeType parameter or inferred from which id list is supplied. That kind fixes the result
 * columns, the templates loaded from BAP_QUERY_TEMPLATE, and the SELECT that wraps each template's
 * TemplateSQL, JoinSQL and WhereSQL. Each template match adds one row. Rows for the same record
 * are then merged so that their template descriptions are joined with "<br>". The table goes into
 * form.Ctx as dtresult, together with CodeValue.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using SolraDex.DXA.Adapter.JalviRex;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using Aspose.Cells;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.Report.Data;
using SolraDex.FormDesign.Data;
using System.Transactions;
using SolraDex.User.Data;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.CheckDate
{
    class CheckDataListDyxxglAction : SolraDex.ezWeb.Controller.Action
    {
        override public ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The forward defaults to success and is switched to checkdatalistpage whenever a
            // persons, organs or units list narrows the queries.
            string forward = WebCommon.GetContextValue(request, form, "forward");
            if (forward == "") { forward = "success"; }
            string templates = WebCommon.GetContextValue(request, form, "temps");
            string persons = WebCommon.GetContextValue(request, form, "persons");
            string organs = WebCommon.GetContextValue(request, form, "organs");
            string units = WebCommon.GetContextValue(request, form, "units");
            if (templates != "")
            {
                // A comma list becomes a quoted SQL IN list, for example "t1,t2" becomes
                // "'t1','t2'". The same conversion is applied to the id lists below.
                templates = "'" + templates.Replace("'", "''").Replace(",", "','") + "'";
            }
           
            string CodeValue = "";
            // An explicit CodeType overrides the inference that follows.
            if ((request.Params["CodeType"] ?? "") != "")
            {
                CodeValue = request.Params["CodeType"] ?? "";
            }
            // Organs decide the kind only when no persons are given. Units decide it only when
            // neither persons nor organs are given. With persons, CodeValue stays empty here and
            // is set to the person kind further down.
            if (CodeValue == "" && persons == "" && organs != "")
                CodeValue = "dyxxgl_ZuZhiXinXiJiaoHe";
            if (CodeValue == "" && persons == "" && organs == "" && units != "")
                CodeValue = "dyxxgl_DanWeiXinXiJiaoHe";
            // A DataSource instance is stored in the session once, if missing; this method does
            // not read it back.
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }
            DataTable DtResult = new DataTable();
            DataColumn DataColumn;

            // An empty CodeValue gets the person columns as well. The column order here must match
            // the ItemArray built for person rows below.
            if (CodeValue == "dyxxgl_RenYuanXinXiJiaoHe_A" || CodeValue == "")
            {
                //核查结果-人员
                DataColumn = new DataColumn("A00");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("TemplateID");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("MainTable");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("url");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("姓名");
                DtResult.Columns.Add(DataColumn); 
                DataColumn = new DataColumn("党组织名称");
                DtResult.Columns.Add(DataColumn); 
                DataColumn = new DataColumn("错误说明");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("人员类别");
                DtResult.Columns.Add(DataColumn);
            }
            // The seven columns must stay in the same order as the organisation ItemArray below.
            if (CodeValue == "dyxxgl_ZuZhiXinXiJiaoHe")
            {
                //核查结果-组织；
                DataColumn = new DataColumn("D00");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("TemplateID");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("MainTable");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("url");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("党组织名称");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("错误说明");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("组织类别");
                DtResult.Columns.Add(DataColumn);
            }
            // The column order must match the unit ItemArray below.
            if (CodeValue == "dyxxgl_DanWeiXinXiJiaoHe")
            {
                //核查结果-单位；
                DataColumn = new DataColumn("B00");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("TemplateID");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("MainTable");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("url");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("单位名称");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("错误说明");
                DtResult.Columns.Add(DataColumn);
                DataColumn = new DataColumn("单位类别");
                DtResult.Columns.Add(DataColumn);
            }
            
            DataTable dt_temp = new DataTable();
            //groupid 为数据核查组织的groupId
            string groupid = HttpContext.Current.Session["node_id"].ToString();

            string WhereSql_a = "";
            string WhereSql_d = "";
            string WhereSql_b = "";

            
            // Explicitly chosen templates are loaded by id. When exactly one is found, its first
            // and fifth columns, read by position, are saved in the session as singlePLWH;
            // otherwise singlePLWH is cleared.
            if (templates != "")
            {
                dt_temp = DataSource.ExecuteQuery("select * from BAP_QUERY_TEMPLATE where templateid in (" + templates + ")");
                if (dt_temp.Rows.Count == 1)
                {
                    HttpContext.Current.Session["singlePLWH"] = dt_temp.Rows[0].ItemArray[0].ToString() + "," + dt_temp.Rows[0].ItemArray[4].ToString();
                }
                else
                    HttpContext.Current.Session["singlePLWH"] = "";
            }
           
           

            // Supplying persons replaces any template list loaded above. dt_temp is reassigned to
            // every template in the groups whose type is a child of the CodeValue type.
            if (persons != "")
            {
                persons = "'" + persons.Replace("'", "''").Replace(",", "','") + "'";
                if (CodeValue == "")
                {
                    CodeValue = "dyxxgl_RenYuanXinXiJiaoHe_A";
                }
                //人员和单位类的信息核查组织默认用户主节点的下级（该节点类型对应应有）；
                string sql = @"select * from BAP_QUERY_TEMPLATE where TemplateID in
                                        (select querytemplateid from BAP_Query_Template_Group_R where groupid in
                                        (select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where parentid=
                                        (select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where codevalue = '" + CodeValue.Replace("'", "''") + @"')))";
                dt_temp = DataSource.ExecuteQuery(sql);
            }
            // If persons were also given, this query replaces the person templates, but CodeValue
            // keeps the person kind already set.
            if (organs != "")
            {
               
                organs = "'" + organs.Replace("'", "''").Replace(",", "','") + "'";
                if (CodeValue == "")
                {
                    CodeValue = "dyxxgl_ZuZhiXinXiJiaoHe";
                }
                string sql_type_d = string.Empty;
            //和classid对应所以直接取codevalue
            sql_type_d = @"select * from BAP_QUERY_TEMPLATE where TemplateID in
                                        (select querytemplateid from BAP_Query_Template_Group_R where groupid in
                                        (select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where parentid=
                                        (select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where codevalue = '" + CodeValue.Replace("'", "''") + @"')))";
                dt_temp = DataSource.ExecuteQuery(sql_type_d);
              
            }
            // Units likewise replace any template list loaded earlier. Only the last non-empty id
            // list determines dt_temp.
            if (units != "")
            {
           
                units = "'" + units.Replace("'", "''").Replace(",", "','") + "'";
                if (CodeValue == "")
                {
                    CodeValue = "dyxxgl_DanWeiXinXiJiaoHe";
                }
                string sql_type_b = string.Empty;
                    sql_type_b = @"select * from BAP_QUERY_TEMPLATE where TemplateID in
                                        (select querytemplateid from BAP_Query_Template_Group_R where groupid in
                                        (select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where parentid=
                                        (select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where codevalue =   '" + CodeValue.Replace("'", "''") + @"')))";
                    dt_temp = DataSource.ExecuteQuery(sql_type_b);

            }

            // A record is visible when it is linked to groupid itself, or to a node whose
            // parentnodeid in Z_Nodetree_PartyHiber is groupid. The left join keeps records whose
            // node has no tree row, but then only the direct-link test can match.
            WhereSql_a = "a01_node_r.nodeid = '" + groupid + "' or k.parentnodeid='" + groupid + "'";
            WhereSql_d = "d01_node_r.nodeid = '" + groupid + "' or k.parentnodeid='" + groupid + "'";
            WhereSql_b = "b01_node_r.nodeid = '" + groupid + "' or k.parentnodeid='" + groupid + "'";
            // With no templates, DtResult stays empty, and only the sort and merge steps run.
            if (dt_temp.Rows.Count > 0)
            {
                foreach (DataRow rowTmep in dt_temp.Rows)
                {
                    string sqltemp = rowTmep["TemplateSQL"] + "";
                    string sqljoin = rowTmep["JoinSQL"] + "";
                    string sqlwhere = rowTmep["WhereSQL"] + "";
                    // url is never filled, so every result row carries an empty url.
                    string url = "";
                    string sqluser = "";
                    
                    // The template's SQL is inlined as a derived table joined on a00. It must
                    // therefore return an a00 column; the organisation and unit forms need d00 and
                    // b00.
                    sqluser = "select distinct a01.a00,a01.A0101 as 姓名,partymana.dmcpt as 党组织名称,a01.bjxa0111 as 人员类别 " +
                        " from a01 inner join partymana on A01.bjxa0112 = partymana.dmcod" +
                        " inner join a01_node_r on a01.a00 = a01_node_r.a00" +
                        " left join Z_Nodetree_PartyHiber k on a01_node_r.nodeid = k.nodeid" +
                        " inner join(" + sqltemp + " " + sqljoin + " " + sqlwhere + ")as A01_Cnt on a01.a00 = A01_Cnt.a00" +
                        " where(" + WhereSql_a + ")";
                    // For the organisation and unit kinds, the person query built above is
                    // discarded and replaced.
                    if (CodeValue == "dyxxgl_ZuZhiXinXiJiaoHe")
                    {
                        sqluser = "select distinct d01.d00,partymana.DmCpt as 党组织名称,dbo.GetOrgTypeOfjB006(D01.D00) as 组织类别" +
                            " from d01 inner join partymana on D01.d00 = partymana.dmcod" +
                            " inner join d01_node_r on d01.d00 = D01_node_r.d00" +
                            " left join Z_Nodetree_PartyHiber k on d01_node_r.nodeid = k.nodeid" +
                            " inner join(" + sqltemp + " " + sqljoin + " " + sqlwhere + ")as D01_Cnt on d01.D00 = D01_Cnt.d00 " +
                            " where(" + WhereSql_d + ")";
                    }
                    if (CodeValue == "dyxxgl_DanWeiXinXiJiaoHe")
                    {
                        sqluser = "select distinct b01.b00,zb02.DmCpt as 单位名称,dbo.GetUnitTypeOfJB005(B01.B00) as 单位类别" +
                            " from b01 inner join zb02 on B01.b00 = zb02.dmcod" +
                            " inner join b01_node_r on b01.b00 = b01_node_r.b00" +
                            " left join Z_Nodetree_PartyHiber k on b01_node_r.nodeid = k.nodeid" +
                            " inner join (" + sqltemp + " " + sqljoin + " " + sqlwhere + ")as B01_Cnt on b01.B00 = B01_Cnt.b00 " +
                            " where(" + WhereSql_b + ")";
                    }
                    // These filters are appended after the parenthesised visibility test, giving
                    // "where(x or y) and a01.a00 in (...)". The id filter therefore applies to
                    // both branches of the OR.
                    if (persons != "")
                    {
                        sqluser += "  and a01.a00 in (" + persons + ")";
                        forward = "checkdatalistpage";
                    }
                    if (organs != "")
                    {
                        sqluser += "  and d01.d00 in (" + organs + ")";
                        forward = "checkdatalistpage";
                    }
                    if (units != "")
                    {
                        sqluser += "  and b01.b00 in (" + units + ")";
                        forward = "checkdatalistpage";
                    }

                    // A failing template query is rethrown and ends the whole action, so no
                    // partial result reaches the view.
                    try
                    {
                        DataTable dt_query = DataSource.ExecuteQuery(sqluser);

                        if (dt_query.Rows.Count > 0)
                        {
                            foreach (DataRow rowQuery in dt_query.Rows)
                            {
                                // Values are assigned by position into the columns created above.
                                // template_desc fills 错误说明, so each row names the template that
                                // flagged the record.
                                DataRow row = DtResult.NewRow();
                                if (CodeValue == "dyxxgl_RenYuanXinXiJiaoHe_A" || CodeValue == "" )
                                row.ItemArray = new object[] { rowQuery["A00"] + "", rowTmep["templateid"] + "", rowTmep["maintable"] + "", url + "", rowQuery["姓名"] + "", rowQuery["党组织名称"] + "", rowTmep["template_desc"] + "", rowQuery["人员类别"]};
                                if (CodeValue == "dyxxgl_ZuZhiXinXiJiaoHe")
                                    row.ItemArray = new object[] { rowQuery["D00"] + "", rowTmep["templateid"] + "", rowTmep["maintable"] + "", url + "", rowQuery["党组织名称"] + "", rowTmep["template_desc"] + "", rowQuery["组织类别"] };
                                if (CodeValue == "dyxxgl_DanWeiXinXiJiaoHe")
                                    row.ItemArray = new object[] { rowQuery["B00"] + "", rowTmep["templateid"] + "", rowTmep["maintable"] + "", url + "", rowQuery["单位名称"] + "", rowTmep["template_desc"] + "", rowQuery["单位类别"] };
                                DtResult.Rows.Add(row);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                }
            }

            //DtResult数据排序去重
            DataView dv = DtResult.DefaultView;
            // Sorting puts the rows for one A00 next to each other. The loop walks backwards, and
            // when a row has the same A00 as the row before it, its description is appended to
            // that row and it is deleted. For three rows of one person from T1, T2 and T3, i=2
            // gives row 1 "T2<br>T3" and i=1 gives row 0 "T1<br>T2<br>T3".
            if (CodeValue == "dyxxgl_RenYuanXinXiJiaoHe_A" || CodeValue == "")
            {
                dv.Sort = "姓名,A00 Asc";
                DataTable dtByA00 = dv.ToTable();
                int billNumber = dtByA00.Rows.Count;
                string A00 = "";
                for (int i = billNumber - 1; i >= 0; i--)
                {

                    // At i = 0, A00 still holds row 0's own id from the previous step. The i != 0
                    // guard stops it merging with itself.
                    if (i > 0)
                    {
                        A00 = dtByA00.Rows[i - 1]["A00"].ToString();
                    }
                    if (A00 == dtByA00.Rows[i]["A00"].ToString())
                    {
                        if (i != 0)
                        {
                            dtByA00.Rows[i - 1]["错误说明"] = dtByA00.Rows[i - 1]["错误说明"] + "<br>" + dtByA00.Rows[i]["错误说明"];
                            // The rows come from ToTable and are unsaved, so Delete removes them
                            // at once. Walking backwards keeps the index i - 1 valid.
                            dtByA00.Rows[i].Delete();
                        }
                    }

                }
                // An empty kind is reported to the view as the person kind.
                if (CodeValue == "")
                {
                    CodeValue = "dyxxgl_RenYuanXinXiJiaoHe_A";
                }
               
                form.Ctx.Put("dtresult", dtByA00);
                form.Ctx.Put("CodeValue", CodeValue);
      
            }
            //dyxxgl_ZuZhiXinXiJiaoHe
            if (CodeValue == "dyxxgl_ZuZhiXinXiJiaoHe")
            {
                // This uses the same backward merge as the person branch, keyed on D00 and sorted
                // by organisation name. Only this branch also passes dt_temp to the view.
                dv.Sort = "党组织名称,D00 Asc";
                DataTable dtByA00 = dv.ToTable();
                int billNumber = dtByA00.Rows.Count;
                string A00 = "";
                for (int i = billNumber - 1; i >= 0; i--)
                {

                    if (i > 0)
                    {
                        A00 = dtByA00.Rows[i - 1]["D00"].ToString();
                    }
                    if (A00 == dtByA00.Rows[i]["D00"].ToString())
                    {
                        if (i != 0)
                        {
                            dtByA00.Rows[i - 1]["错误说明"] = dtByA00.Rows[i - 1]["错误说明"] + "<br>" + dtByA00.Rows[i]["错误说明"];
                            dtByA00.Rows[i].Delete();
                        }
                    }

                }
                form.Ctx.Put("dtresult", dtByA00);
                form.Ctx.Put("dt_temp", dt_temp);
                form.Ctx.Put("CodeValue", CodeValue);
 
            }
            //dyxxgl_DanWeiXinXiJiaoHe
            if (CodeValue == "dyxxgl_DanWeiXinXiJiaoHe")
            {
                // This uses the same backward merge, keyed on B00 and sorted by unit name.
                dv.Sort = "单位名称,B00 Asc";
                DataTable dtByA00 = dv.ToTable();
                int billNumber = dtByA00.Rows.Count;
                string A00 = "";
                for (int i = billNumber - 1; i >= 0; i--)
                {

                    if (i > 0)
                    {
                        A00 = dtByA00.Rows[i - 1]["B00"].ToString();
                    }
                    if (A00 == dtByA00.Rows[i]["B00"].ToString())
                    {
                        if (i != 0)
                        {
                            dtByA00.Rows[i - 1]["错误说明"] = dtByA00.Rows[i - 1]["错误说明"] + "<br>" + dtByA00.Rows[i]["错误说明"];
                            dtByA00.Rows[i].Delete();
                        }
                    }

                }
                form.Ctx.Put("dtresult", dtByA00);
                form.Ctx.Put("CodeValue", CodeValue);
 
            }
           
            // forward is success or the context value, unless an id list set it to
            // checkdatalistpage.
            return mapping.FindForward(forward);
        }
    }
}
