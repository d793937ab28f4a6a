/*
 * Builds a list of people, units or party organisations that match one or more query templates,
 * shows it in the view context and keeps it in the session. Execute reads the template IDs, loads
 * the template rows and passes them to GetInfo. GetInfo chooses its SQL from the first template's
 * GroupId (A, B or D) and from the session values SYSTEM_ID, NODE_ID and CurrentPid. For each
 * template, GetErrorInfo appends one row per match to the table from CreateTable, and
 * GetTemplateByUserRight supplies the input template ID. Execute then merges rows that share a key
 * and stores the result under dtresult.
 */
using System;
using System.Data;
using System.Linq;

using System.Web;
using System.Web.Security;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.User.Data;

using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// CheckDataList 的摘要说明
    /// </summary>
    class CheckDataList : SolraDex.ezWeb.Controller.Action
    {
        public CheckDataList()
        {
        }
        /// <summary>
        /// A new query runs only when start is "0" and TemplateIDs is not empty. Any other request
        /// shows the table an earlier run cached in the session, which is null if no run has
        /// happened yet.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string forward = "success";

            string TemplateIDs = request["TemplateIDs"] == null ? "" : request["TemplateIDs"];
            string persons = request["persons"] == null ? "" : request["persons"];

            string start = request["start"] == null ? "" : request["start"];

            // A missing start parameter becomes the empty string, which is not "0", so it also
            // takes the cached path.
            if (start != "0")
            {
                form.Ctx.Put("dtresult", System.Web.HttpContext.Current.Session["dtresult"]);
                return mapping.FindForward(forward);
            }

            if (TemplateIDs == "")
            { 
                form.Ctx.Put("dtresult", System.Web.HttpContext.Current.Session["dtresult"]);
                return mapping.FindForward(forward);
            }

            if (TemplateIDs != "")
            {
                // Turns the comma list into a quoted SQL list with embedded quotes doubled. For
                // example, a,b becomes 'a','b' for the IN clause below.
                TemplateIDs = "'" + TemplateIDs.Replace("'", "''").Replace(",", "','") + "'";
            }
            DataTable dt_err = CreateTable();
            DataTable dt_Template = new DataTable();

            if (TemplateIDs != "")
            {
                dt_Template = DataSource.ExecuteQuery("select * from BAP_QUERY_TEMPLATE where templateid in (" + TemplateIDs + ")");
            }
            // When no template rows match, the context gets no dtresult and the session cache is
            // left unchanged.
            if (dt_Template.Rows.Count == 0)
                return mapping.FindForward(forward);
            // GetInfo fills dt_err in place. forward is passed by value, so any change GetInfo
            // makes to it is not seen here, and the page choice is made again just below.
            GetInfo(persons, forward, dt_err, dt_Template);
            // Only a person-group (A) run with a persons filter switches to the checkdatalistpage
            // forward. GroupId is read from the first template row, as in GetInfo.
            if (persons != "" && "" + dt_Template.Rows[0]["GroupId"] == "A")
            {
                forward = "checkdatalistpage";
            }
            // ToTable copies dt_err through its default view, so the merge below works on a
            // separate table.
            DataView myview = dt_err.DefaultView;
            DataTable dtresult = myview.ToTable();

            // Clone copies only the schema, so dtT starts empty and ends with one row per distinct
            // A00 value.
            DataTable dtT = dtresult.Clone();
            for (int j = 0; j < dtresult.Rows.Count; j++)
            {
                // GetErrorInfo stores the A00, B00 or D00 key in the A00 column, so an object that
                // matched several templates becomes one row. For example, two rows with key x,
                // descriptions d1 and d2, and urls u1 and u2 merge into d1<br />d2 and u1#u2.
                int aa = dtT.Select("A00='" + dtresult.Rows[j]["A00"] + "'").Length;

                if (aa > 0)
                {
                    DataRow[] ss = dtT.Select("A00='" + dtresult.Rows[j]["A00"] + "'");

                    ss[0]["错误说明"] = ss[0]["错误说明"] + "<br />" + dtresult.Rows[j]["错误说明"].ToString();
                    ss[0]["url"] = ss[0]["url"] + "#" + dtresult.Rows[j]["url"].ToString();
                }
                else
                {
                    dtT.ImportRow(dtresult.Rows[j]);
                }
            }

            // The merged table goes both to the view and to the session, so later requests whose
            // start is not "0" show it again.
            form.Ctx.Put("dtresult", dtT);
            System.Web.HttpContext.Current.Session["dtresult"] = dtT;

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// Every query built here is limited to the Stat_RptUnitRel uid found for the session's
        /// current pid and node. The first template row's GroupId decides the branch for all
        /// template rows.
        /// </summary>
        private static void GetInfo(string persons, string forward, System.Data.DataTable dt_err, System.Data.DataTable dt_temp)
        {
            string systemid = "" + System.Web.HttpContext.Current.Session["SYSTEM_ID"]; ;
            string nodeid = "" + System.Web.HttpContext.Current.Session["NODE_ID"]; ;
            string pid = "" + System.Web.HttpContext.Current.Session["CurrentPid"]; ;
            // TOP 1 with no ORDER BY takes one Uid if several exist for the pid and node pair.
            string sql_get_uid = @"SELECT distinct top 1 Uid FROM dbo.Stat_RptUnits_Periods_R WHERE pid='{0}' AND NodeId='{1}'";

            sql_get_uid = string.Format(sql_get_uid, pid, nodeid);
            string uid = "" + DataSource.ExecuteScalar(sql_get_uid);
            // When no Uid is found, a fixed GUID literal is used so that the where clause below
            // still forms a complete statement.
            if (uid == "")
            {
                uid = "00000000-0000-0000-0000-000000000000";
            }
            string sql_data = "";

            if ("" + dt_temp.Rows[0]["GroupId"] == "A")
            {
                string sql_peo = "";
                string sql_peo_new = "";
                // 根据岗位过滤
                if (systemid != "2015")
                {
                    // Outside system "2015", the person set comes from GetPersonRight and is
                    // narrowed to BJXA0109 = '1'. The appended " and " relies on that text already
                    // containing a WHERE clause.
                    sql_peo = SolraDex.SystemRight.GBXXGL.UserRight.GetPersonRight();
                    sql_peo += " and  BJXA0109 ='1' ";
                }
                else
                {
                    // For system "2015", the recursive CTE uint collects nodes under the current
                    // node. A WITH clause must open the statement, so sql_data starts with
                    // sql_peo_new. The person subquery then selects people linked to those nodes
                    // or to the node itself.
                    sql_peo_new = @"   declare @level int  set @level=0;  
                                        with uint as ( 
                                            select nodeid ,ParentID,@level as lev from dbo.Z_NodeTree where ParentID='{0}' 
                                            union all 
                                            select E.nodeid,E.ParentID,@level+1 as lev from dbo.Z_NodeTree E 
                                            inner join uint on E.ParentID=uint.nodeid 
                                        )  ";

                    sql_peo = @"   SELECT a01.A00 FROM  a01 
                                    INNER JOIN a01_node_r AS r ON a01.a00 = r.a00 
                                    WHERE  r.nodeid IN ( SELECT  nodeid  FROM  uint ) OR r.nodeid = '{0}'  ";

                    sql_peo_new = string.Format(sql_peo_new, nodeid);

                    sql_peo = string.Format(sql_peo, nodeid);
                }
                if (dt_temp.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt_temp.Rows)
                    {
                        string sql_1 = "" + dr["TemplateSQL"];
                        string join_ = "" + dr["JoinSQL"];
                        string where_ = "" + dr["WhereSQL"];
                        // By default the second named column is the unit name. For system "2015"
                        // it is the party organisation name, and GetErrorInfo reads the alias that
                        // matches the system id.
                        string a01_join = " select distinct a01.a00,a01.A0101 as 姓名,zb02.dmcpt as 单位名称 ,bjxa0111 from a01 ";
                        string a01_join_1 = @" INNER JOIN B01 ON A01.BJXA0119 = B01.B00   inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=B01.B00   left join A02 on A01.A00 = A02.A00 and A02.A0299=1   left join zb02 on A02.A0201B = zb02.dmcod ";
                        if (systemid == "2015")
                        {
                            a01_join = " select distinct a01.a00,a01.A0101 as 姓名,a01_function_dygl.a01_bjxa0112 as 党组织名称 ,bjxa0111 from a01 ";
                            a01_join_1 = @" left join a01_function_dygl on A01.A00 = a01_function_dygl.A00  INNER JOIN D01 ON A01.BJXA0112 = D01.D00   inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=D01.D00  ";
                        }
                        // The statement is built in this order: optional CTE, person select, join
                        // to the permitted set c, join to the template query b, then the unit
                        // joins. The template query must therefore return an a00 column.
                        sql_data = sql_peo_new + a01_join + @" inner join (" + sql_peo + "  ) c on a01.a00=c.a00 inner join ( " + sql_1 + " " + join_ + " " + where_ + ") b on a01.a00=b.a00 " + a01_join_1;

                        // The bare template query runs once per template. GetErrorInfo later
                        // matches its rows by key to build each record's description text.
                        string sqlDsc = sql_1 + " " + join_ + " " + where_;
                        System.Data.DataTable dtGetDsc = DataSource.ExecuteQuery(sqlDsc);

                        sql_data += " where Stat_RptUnitRel.uid='" + uid + "'";

                        if (persons != "")
                        {
                            // persons narrows the list to the given A00 values, which QuoteList
                            // quotes one by one.
                            sql_data += @"  and a01.a00 in (" + QuoteList(persons) +")";

                            forward = "checkdatalistpage";
                        }
                        sql_data += " order by  A01.A0101";
                        try
                        {
                            GetErrorInfo(dt_err, dt_temp, systemid, nodeid, sql_data, dr, dtGetDsc, "A");
                        }
                        catch (Exception ee)
                        {
                            throw ee;
                        }
                    }
                }

            } //单位部分
            else if ("" + dt_temp.Rows[0]["GroupId"] == "B")
            {
                // Outside system "2015", units must be linked to the current node and have
                // BJXB0199 = '1'. Every {0} is the node id, filled by the Format call after this
                // branch.
                if (systemid != "2015")
                {
                    sql_data = @"SELECT  DISTINCT B01.B00, b01_b00_ZB02.InpFrq AS [单位排序],b01_b00_ZB02.dmcpt AS [单位名称]
                            FROM    B01 LEFT JOIN b01_node_r br ON br.b00 = b01.b00  AND br.nodeid = '{0}'
                                    inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=B01.B00  
                                    LEFT JOIN ( SELECT  cvalue,
                                                        nodeid
                                                FROM    s_node_constant_r
                                                WHERE   nodeconstantid = '88F4C1E8-1313-4B3E-B36E-817A1009D9BC'
                                                        AND nodeid = '{0}'
                                              ) hasjb02 ON hasjb02.nodeid = br.nodeid
                                    LEFT JOIN b01_jb02_r br2 ON br2.b00 = b01.b00
                                                                AND br2.nodeid = '{0}'
                                    LEFT JOIN jb02 ON jb02.dmcod = br2.dmcod
                                                      AND jb02.Nodeid = '{0}'
                                    INNER JOIN ZB02 b01_b00_ZB02 ON b01_b00_ZB02.dmcod = b01.b00
                                    INNER JOIN ( SELECT DISTINCT
                                                        b01_node_r.b00
                                                 FROM   b01_node_r
                                                        INNER JOIN b01 ON b01.b00 = b01_node_r.b00
                                                                          AND b01.BJXB0199 = '1'
                                                 WHERE  b01_node_r.nodeid = '{0}'
                                               ) AS tdw ON B01.b00 = tdw.B00";
                }
                else
                {
                    // For system "2015", only units at hierarchy level 0 or 1 in zb02_hiber are
                    // kept, and the node restriction is added later in the where clause.
                    sql_data = @"select distinct b01.b00,zb02_b01.dmcpt as [单位名称],zb02_b01.inpfrq as [单位排序] from b01   
                            inner join b01_node_r as r on b01.b00=r.b00
                            inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=B01.B00 
                            inner join zb02 as zb02_b01 on zb02_b01.dmcod=b01.b00 
                            inner join zb02_hiber c on b01.b00=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1)
                            left join z_nodetree_partyhiber k on r.nodeid = k.nodeid ";    
                }
                sql_data = string.Format(sql_data, nodeid);
                if (dt_temp.Rows.Count > 0)
                
                {
                    foreach (System.Data.DataRow dr in dt_temp.Rows)
                    {
                        string sql_1 = "" + dr["TemplateSQL"];
                        string join_ = "" + dr["JoinSQL"];
                        string where_ = "" + dr["WhereSQL"];

                        string sql_data_join = "";
                        // The template query must return a B00 column to join as blimit.
                        sql_data_join = sql_data + @"  inner join ( " + sql_1 + " " + join_ + " " + where_ + ") blimit on B01.B00=blimit.B00 ";
                        string sqlDsc = sql_1 + " " + join_ + " " + where_;
                        System.Data.DataTable dtGetDsc = DataSource.ExecuteQuery(sqlDsc);


                        sql_data_join += " where Stat_RptUnitRel.uid ='" + uid + "'";

                        //指标查询为边界区
                        if (systemid == "2015")
                        {
                            // Format runs over the whole statement built so far, including the
                            // template SQL, so that text must contain no braces here.
                            sql_data_join += " and (r.nodeid = '{0}' or k.parentnodeid = '{0}')";
                            sql_data_join = string.Format(sql_data_join, nodeid);
                        }

                        sql_data_join += " order by  [单位排序] asc";
                        try
                        {
                            GetErrorInfo(dt_err, dt_temp, systemid, nodeid, sql_data_join, dr, dtGetDsc, "B");
                        }
                        catch (Exception ee)
                        {
                            throw ee;
                        }
                    }                   
                }

            }
            else if ("" + dt_temp.Rows[0]["GroupId"] == "D")
            {
                // 连接边界访问表 z_nodetree_partyhiber
                sql_data = @"select distinct d01.d00,d01.D0101,partymana_d01.InpFrq AS [组织排序],partymana_d01.DmLevCod as [排序],
                        partymana_d01.dmcpt as [组织名称],
                        p.dmcpt as [上级组织名称] from d01  
                        inner join d01_node_r as r on d01.d00=r.d00
                        inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=d01.D00 
                        inner join partymana as partymana_d01 on partymana_d01.dmcod=d01.d00 
                        inner join partymana_hiber c on d01.d00=c.dmcod and (c.dmparentlev=0 or c.dmparentlev=1) 
                        left join partymana as p on d01.d00 = p.dmcod
                        left join z_nodetree_partyhiber k on r.nodeid = k.nodeid ";
                
                if (dt_temp.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt_temp.Rows)
                    {
                        string sql_1 = "" + dr["TemplateSQL"];
                        string join_ = "" + dr["JoinSQL"];
                        string where_ = "" + dr["WhereSQL"];

                        string sql_data_join = "";
                        // The template query must return a D00 column to join as b.
                        sql_data_join = sql_data + " inner join ( " + sql_1 + " " + join_ + " " + where_ + ") b on D01.D00=b.D00 ";
                        string sqlDsc = sql_1 + " " + join_ + " " + where_;
                        System.Data.DataTable dtGetDsc = DataSource.ExecuteQuery(sqlDsc);


                        // Excludes organisations whose partymana entry has canmana = 0. Keeps only
                        // those tied to the current node or to a node whose parent is the current
                        // node. The Format call below also runs over the template SQL.
                        sql_data_join += " where partymana_d01.dmcod not in (select dmcod from partymana where canmana = 0) and (r.nodeid = '{0}' or k.parentnodeid = '{0}') and Stat_RptUnitRel.uid='{1}'";
                        sql_data_join = string.Format(sql_data_join, nodeid, uid);

                        sql_data_join += " ORDER BY [组织排序] ASC,[排序] ASC";
                        try
                        {

                            GetErrorInfo(dt_err, dt_temp, systemid, nodeid, sql_data_join, dr, dtGetDsc, "D");
                        }
                        catch (Exception ee)
                        {
                            throw ee;
                        }
                    }                }
            }

        }

        /// <summary>
        /// Trims spaces and surrounding single quotes from each item, doubles inner quotes and
        /// quotes the item again. For example, a, 'b' becomes 'a','b'. An empty input yields the
        /// single item ''.
        /// </summary>
        private static string QuoteList(string list)
        {
            string[] items = list.Split(',');
            for (int k = 0; k < items.Length; k++)
            {
                items[k] = "'" + items[k].Trim().Trim('\'').Replace("'", "''") + "'";
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Runs the listing query and appends one dt_err row per result. type chooses the key
        /// column through type_col (A00, B00 or D00) and the field layout. Values are placed by
        /// position in CreateTable's column order, so the input template ID lands in url and the
        /// description text in 错误说明.
        /// </summary>
        private static void GetErrorInfo(System.Data.DataTable dt_err, System.Data.DataTable dt_temp, string SystemId, string NodeID, string sql, DataRow dr_temp, System.Data.DataTable dtGetDsc, string type)
        {
            string inputId = "";
            string type_col = type + "00";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
            {

                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // 根据表sql取系统记录人的 录入表ID
                    System.Data.DataTable dt_temp_tr = GetTemplateByUserRight(NodeID, "" + dr[type_col], SystemId, "" + dt_temp.Rows[0]["GroupId"]);
                    //确定表中所有指标引用的所有录入表   
                    string sql_a15 = "SELECT * FROM dbo.stat_input_query_template_r WHERE queryTemplateID='" + dr_temp["TemplateID"] + "'";
                    // These are the input templates linked to this query template. When several
                    // are among the user's allowed templates, the last match wins.
                    System.Data.DataTable dta = DataSource.ExecuteQuery(sql_a15);
                    //确定是不是该系统记录人登记的录入表 并取筛选表
                    foreach (System.Data.DataRow dra in dta.Rows)
                    {
                        // Column index 4 of the user's template table is taken as the input ID.
                        // inputId is declared outside the row loop, so a row with no match keeps
                        // the previous row's value.
                        if (dt_temp_tr.Select("InputTemplateID='" + dra["inputTemplateID"] + "'").Length > 0)
                        {
                            inputId = dt_temp_tr.Select("InputTemplateID='" + dra["inputTemplateID"] + "'")[0][4].ToString();
                        }
                    }
                    //确定表名
                    string template_name = "";
                    #region 指标描述
                    System.Data.DataRow[] dtGetDscs = null;
                    if (dtGetDsc.Rows.Count > 0)
                    {
                        // Keeps the description rows whose key equals this record's key. Each
                        // row's columns after the first are concatenated, followed by a space. For
                        // example, rows (k,'x','y') and (k,'z') give "xy z ".
                        dtGetDscs = dtGetDsc.Select(type_col + "='" + dr[type_col] + "'");
                    }
                    if (dtGetDscs.Length > 0)
                    {
                        for (int i = 0; i < dtGetDscs.Length; i++)
                        {
                            if (dtGetDscs[i].ItemArray.Length > 1)
                            {
                                for (int j = 1; j < dtGetDscs[i].ItemArray.Length; j++)
                                {
                                    template_name += dtGetDscs[i].ItemArray.GetValue(j);
                                }
                            }
                            template_name += " ";
                        }
                    }
                    // Falls back to the template's template_desc when no description text was
                    // built.
                    if (template_name == "")
                    {
                        template_name = "" + dr_temp["template_desc"];
                    } 
                    #endregion
                    DataRow dr_err = dt_err.NewRow();
                    // For people, column two holds the unit or organisation name, depending on the
                    // system, and the last column holds bjxa0111.
                    if (type == "A")
                    {
                        if (SystemId == "2015")
                        {
                            dr_err.ItemArray = new object[] { "" + dr["A00"], "" + dr_temp["templateid"], "" + dr_temp["maintable"], "" + inputId, ""+dr["姓名"], "" + dr["党组织名称"], "" + template_name, "" + dr["bjxa0111"] };
                        }
                        else
                        {
                            dr_err.ItemArray = new object[] { "" + dr["A00"], "" + dr_temp["templateid"], "" + dr_temp["maintable"], "" + inputId, "" + dr["姓名"], "" + dr["单位名称"], "" + template_name, "" + dr["bjxa0111"] };
                        }
                    }
                    else if (type == "B")
                    {
                        // Unit rows leave the name and last column empty and put the unit name in
                        // 单位名称.
                        dr_err.ItemArray = new object[] { "" + dr["B00"], "" + dr_temp["templateid"], "" + dr_temp["maintable"], "" + inputId, "" , "" + dr["单位名称"], "" + template_name, "" };
                    }
                    else
                    {
                        // For organisations, the organisation name goes in 姓名 and the parent
                        // organisation name in 单位名称.
                        dr_err.ItemArray = new object[] { "" + dr["D00"], "" + dr_temp["templateid"], "" + dr_temp["maintable"], "" + inputId, "" + dr["组织名称"], "" + dr["上级组织名称"], "" + template_name, "" };
                    }
                     dt_err.Rows.Add(dr_err);
                }
            }
        }

        /// <summary>
        /// 创建错误列表的表结构
        /// </summary>
        private static System.Data.DataTable CreateTable()
        {
            // Every column is an untyped DataColumn. The order matters because GetErrorInfo fills
            // rows by position.
            System.Data.DataTable dt = new System.Data.DataTable();
            System.Data.DataColumn dc = new System.Data.DataColumn("A00");
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("TemplateID");
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("MainTable");
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("url");
            dt.Columns.Add(dc);

            dc = new System.Data.DataColumn("姓名");
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("单位名称");
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("错误说明");
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("csDmcpt");
            dt.Columns.Add(dc);

            return dt;
        }

        /// <summary>
        /// 通过节点Id和对象取当前用户有权限的录入表
        /// </summary>
        private static System.Data.DataTable GetTemplateByUserRight(string nodeid, string a00, string systemid, string objectType)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            // For system "2015", the allowed input templates depend on a type code looked up per
            // object kind. That code is passed with a fixed GUID to GetAllPartyTemplateOfUser.
            // Other systems take all templates of the user.
            string User_ID = "" + System.Web.HttpContext.Current.Session["User_ID"];
            if (systemid == "2015")
            {
                if (objectType == "A")
                {
                    string sql_Type = "select top 1 BJXA0111 from a01 where a00='" + a00 + "'";
                    // The (string) cast accepts a string or null result.
                    string BJXA0111 = (string)DataSource.ExecuteScalar(sql_Type);
                    dt = new SolraDex.User.Data.Input_Template().GetAllPartyTemplateOfUser(nodeid, User_ID, "2000", objectType, BJXA0111, "C6CE2EF9-7D93-4534-A12E-5690A7B5C813");
                }
                else if (objectType == "B")
                {
                    string sql_Type = @"SELECT  dbo.GetUnitTypeOfJB005('" + a00 + "')";
                    string JB005 = (string)DataSource.ExecuteScalar(sql_Type);
                    dt = new SolraDex.User.Data.Input_Template().GetAllPartyTemplateOfUser(nodeid, User_ID, "2000", objectType, JB005, "E52EDFE2-05BF-48B7-B792-3CDB1738EF9A");
                }
                else if (objectType == "D")
                {
                    string sql_Type = @"SELECT top 1 OrgTypeOfjB006 FROM D01_Function WHERE D00='" + a00 + "'";
                    string JB005 = (string)DataSource.ExecuteScalar(sql_Type);
                    dt = new SolraDex.User.Data.Input_Template().GetAllPartyTemplateOfUser(nodeid, User_ID, "2000", objectType, JB005, "D00927D5-639C-4D45-9159-872FCA8F65A3");
                }
            }
            else
            {
                dt = new SolraDex.User.Data.Input_Template().GetAllTemplateOfUser(User_ID);
            }
            // Under system "2015", an objectType other than A, B or D returns the empty table
            // created at the start.
            return dt;
        }
    }
}
