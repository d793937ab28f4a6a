/*
 * Handles node moves of people: a paged search of people at the current node, accepting pending
 * incoming moves, and sending pending moves back. The search builds one SQL string from request
 * filters, the user's node id and a rights subquery, then pages the full result in memory.
 * Accepting walks the selected ids, reuses or creates the destination id, runs the
 * GBXXGL_PersonNodeMoveIn procedure, rewrites A29, A30 and A01 fields for that id, then
 * synchronises the affected tables through ObbevikCommon.DoObbevik. Sending back closes state-1
 * move rows as state 3 and sets BJXA0109 back to '1'.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using SolraDex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Lists people at the current node that match a name and an optional a0201B filter, one page
    /// at a time.
    /// </summary>
    class MoveQueryPersonAction : Action
    {
        public MoveQueryPersonAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Single quotes are doubled because the name is pasted into the LIKE patterns below;
            // it matches either a0101 with full-width spaces removed or a0102.
            string personname = (request["person"] ?? "").Replace("'", "''");
            string personidnumber = request["department"] ?? "";
            // The rights value is joined as a derived table on a00, so it must be a select that
            // yields an a00 column.
            string nodeid = UserRight.GetNodeId();
            string personrgiht = UserRight.GetPersonRight();
            IList dt = null;
            // pageno is zero-based, since GetPage starts at pageno*pagesize; a non-numeric pageno
            // or pagesize makes int.Parse throw.
            int pageno = 0;
            int pagesize = 20;
            int totalrow = 0;
            if ((request["pageno"] ?? "") != "")
                pageno = int.Parse(request["pageno"]);
            if ((request["pagesize"] ?? "") != "")
                pagesize = int.Parse(request["pagesize"]);
            String sql = "select  distinct a01.a00,a0101 as name " +
                         ",a0107 as birthday, gb22611.dmcpt as sex " +
                         ",a01f.a02_a0215_all as job,a01f.A01_order  from a01 left join gb22611 on a01.a0104 = gb22611.DmCod" +
                         " left join A01_Function a01f on a01f.a00 = a01.a00" +
                         " left join A02_Function a02f on a02f.a00 = a01.a00" +
                         " inner join (" + personrgiht + ") pr on a01.a00=pr.a00" +
                         " inner join A01_Node_R on a01.a00 =A01_Node_R.a00 and A01_Node_R.NodeID='" + nodeid + "' and PK ='1'" +
                         " where (replace(a0101,'　','') like '%" + personname + "%' or a0102 like '%" + personname + "%') and A01.BJXA0109='1' ";//没有调出的人员
            // The department value is a comma list; each item has its quotes doubled and is
            // wrapped in quotes, so "D1,D2" becomes 'D1','D2' once the trailing comma is cut, and
            // an empty item gives ''.
            if ((personidnumber ?? "") != "")
            {
                string[] str = personidnumber.Split(',');
                string strwhere = "";
                for (int i = 0; i < str.Length; i++)
                {
                    strwhere = strwhere + "'" + str[i].ToString().Replace("'", "''") + "',";
                }
                if (strwhere.EndsWith(","))
                {
                    strwhere = strwhere.Substring(0, strwhere.Length - 1);
                }
                sql = sql + "  and a02f.a0201B in (" + strwhere + ")";
            }
            // This ordering is the row order that GetPage slices into pages.
            sql += " order by a01f.A01_order Asc ";
            dt = GetPage(pageno, pagesize, ref totalrow, sql);
            form.Ctx.Put("persondt", dt);
            //跳到某一页的翻页实现方法
            DataSource.SetPagerData(form, totalrow, pagesize, pageno);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Runs the whole query, sets total to its full row count and copies only the requested
        /// slice; e.g. pageno 2, pagesize 20 and 45 rows give rows 40 to 44, and a page past the
        /// end gives an empty list while total stays right.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList il = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                il.Add(dt.Rows[i]);
            }
            return il;
        }
    }

    /// <summary>
    /// Accepts pending incoming moves (A01_node_move rows in state 1) for the ids in strA00, then
    /// synchronises the changed tables.
    /// </summary>
    class savePersonMoveInReseiveAction : Action
    {
        static SolraDex.ezWeb.Log.IevLog ezlogger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(personMoveOutAction));
        public savePersonMoveInReseiveAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string para_a00 = request["strA00"] ?? "";
            string para_desc = request["Desc"] ?? "";
            para_a00 = para_a00.Replace("'", "");
            string Para_GLCS = request["glcs"] ?? "";
            string Para_GBSF = request["gbsf"] ?? "";

            string drbdlb = request["drbdlb"] ?? "";
            string drrq = request["drrq"] ?? "";
            string dryy = request["dryy"] ?? "";
            string zgdw = request["zgdw"] ?? "";
            string ndtjdw = request["ndtjdw"] ?? "";
            // Every item is later turned into a Guid, so a malformed id throws inside the outer
            // try and ends the loop.
            string[] para_a00s = para_a00.Split(',');
            string para_NodeID_Src = "";
            string para_NodeID_Des = "";
            string sql1 = "";
            // para_us_a00 gathers the destination ids comma-separated for the second sync pass;
            // isXueHui gathers "a00=nodeid" pairs for node memberships other than the source.
            string para_pre_a00="";
            string para_us_a00 = "";
            string isXueHui = "";
            string personName = ""; 
            #region   调入
            try
            {
                for (int i = 0; i < para_a00s.Length; i++)
                {
                    string sql = "select cast(node_src as varchar(36))+','+cast(node_des as varchar(36)) from A01_node_move where A00='{0}' and state=1";
                    // The scalar is "src,des" when a state-1 move exists; string.Concat turns a
                    // missing row into an empty string, so the Length check skips ids with no
                    // pending move.
                    para_pre_a00 = string.Concat(DataSource.ExecuteScalar(String.Format(sql, para_a00s[i].ToString())));
                    if (para_pre_a00.Split(',').Length > 1)
                    {
                        para_NodeID_Src = para_pre_a00.Split(',')[0].ToString();
                        para_NodeID_Des = para_pre_a00.Split(',')[1].ToString();

                        // Looks for a history row of this person at the destination node whose a00
                        // equals its own a00_history; if found that a00 is reused, otherwise a
                        // fresh Guid becomes the destination id.
                        sql1 = string.Concat(DataSource.ExecuteScalar("select top 1 b.a00 from A01_Node_History b inner join ( "
                                           + " select distinct  a00 "
                                           + " from A01_Node_History where a00_history ='" + para_a00s[i].ToString() + "' "
                                           + " ) a on a.a00 =b.a00  and b.a00=b.a00_history and node_history ='" + para_NodeID_Des + "'"));

                        Guid newGuid = System.Guid.NewGuid();
                        sql1 = (sql1 == "") ? newGuid.ToString() : sql1;
                        para_us_a00 = (para_us_a00 == "") ? sql1 : para_us_a00 + "," + sql1;
                        // Failures in this lookup are swallowed, so they only leave this person's
                        // pairs out of isXueHui.
                        try
                        {  //判断是不是学会人员
                            string tempsql = "select nodeid from a01_node_r where a00='" + new Guid(para_a00s[i].ToString()) + "' and nodeid <>'" + new Guid(para_NodeID_Src) + "'";
                            DataTable dt1 = DataSource.ExecuteQuery(tempsql);
                            if (dt1.Rows.Count > 0)
                            {
                               
                                foreach (DataRow dr in dt1.Rows)
                                {
                                    isXueHui = isXueHui == "" ? para_a00s[i].ToString() + "=" + dr["nodeid"].ToString() : isXueHui + "," + para_a00s[i].ToString() + "=" + dr["nodeid"].ToString(); 
                                }
                            }
                        }
                        catch
                        { }
                        // The procedure receives the original id, the destination id chosen above,
                        // both node ids and the glcs and gbsf values; every statement after it
                        // addresses the destination id in sql1.
                        SqlParameter[] parms = new SqlParameter[]{
	                       	new SqlParameter("@A00",new Guid(para_a00s[i].ToString())),
	                       	new SqlParameter("@NewA00",new Guid(sql1)),
	                       	new SqlParameter("@NodeID_Src",new Guid(para_NodeID_Src)),
	                       	new SqlParameter("@NodeID_Des",new Guid(para_NodeID_Des)),

                            new SqlParameter("@JB01",Para_GLCS),
                            new SqlParameter("@JB03",Para_GBSF)
	                       	};
                        DataSource.ExecuteNonQuery("GBXXGL_PersonNodeMoveIn", parms);
                        // These run after the procedure, on sql1: A30 rows are deleted and the A29
                        // row is replaced with the drbdlb, drrq and dryy values, their quotes
                        // doubled.
                        sql = " delete from A30 where A00 = '{0}' ";
                        sql = String.Format(sql, sql1);
                        DataSource.ExecuteNonQuery(sql);
                        sql = " delete from A29 where A00 = '{0}' ";
                        sql += " insert into A29 (A00,A2911,A2907,A2917) values ('{0}', '{1}', '{2}', '{3}') ";
                        sql = String.Format(sql, sql1, drbdlb.Replace("'", "''"), drrq.Replace("'", "''"), dryy.Replace("'", "''"));
                        DataSource.ExecuteNonQuery(sql);
                        sql = " update A01 set BJXA0118 = '{0}', BJXA0119 = '{1}' where A00 = '{2}' ";
                        sql = String.Format(sql, zgdw.Replace("'", "''"), ndtjdw.Replace("'", "''"), sql1);
                        DataSource.ExecuteNonQuery(sql);
                        // synA01 runs only after the A29 and A01 fields above are written.
                        sql = " exec synA01 '{0}' ";
                        sql = String.Format(sql, sql1);
                        DataSource.ExecuteNonQuery(sql);                     
                        // The name is read by the original id and logged with the source and
                        // destination nodes.
                        personName = string.Concat(DataSource.ExecuteScalar("select a0101 from a01 where a00='" + para_a00s[i].ToString() + "' "));
                        ezlogger.DataModify(para_NodeID_Src, para_NodeID_Des, "a01_node_r调入", SolraDex.ezWeb.Log.DataOpType.Add, personName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the loop: people already handled stay moved, info gets the
                // exception text, and the synchronisation below is skipped.
                form.Ctx.Put("info", ex.Message);
                return mapping.FindForward("success");
            }
            form.Ctx.Put("info", "success");

            #endregion
            // Synchronisation failures are ignored; the request still forwards to success with
            // info already set to "success".
            try
            {
                //同步子集             
                string tablenames = "a01,a01_node_history,a01_node_move,a01_node_r,a01_node_r,a01_infoset_modify_r";
                // a01_node_r is listed twice and the index checks treat the entries differently:
                // index 3 sends the isXueHui pairs with handle type 5, index 4 sends
                // "a00=destination" pairs with type 3, index 5 uses type 5, the rest send the raw
                // id list with type 3.
                string[] tablename = tablenames.Split(',');

                for (int i = 0; i < tablename.Length; i++)
                {
                    string[] para_a00s1 = new string[] { para_a00.Replace("'", "") };
                    string value = "3";
                    if (i == 4)
                    {
                        string para_a00tmp = "";
                        string[] para_a00tmps = para_a00.Replace("'", "").Split(',');
                        for (int n = 0; n < para_a00tmps.Length; n++)
                        {
                            // para_NodeID_Des holds the destination from the last loop pass, so
                            // every id is paired with that node; ids A,B and destination N give
                            // "A=N,B=N".
                            para_a00tmp = para_a00tmp == "" ? para_a00tmps[n] + "=" + para_NodeID_Des : para_a00tmp + "," + para_a00tmps[n] + "=" + para_NodeID_Des;
                        }
                        para_a00s1 = new string[] { para_a00tmp };
                    }
                    if (i == 3 || i == 5)
                    {
                        if(i==3)
                        {
                            para_a00s1 = new string[] { isXueHui };
                        }
                        value = "5";
                    }
                    // Enum.Parse on a numeric string yields the HandleTypes member with that
                    // underlying value.
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] hts = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { 
                        (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), value) };
                    GBXXGL.Data.ObbevikCommon.DoObbevik(para_a00s1, tablename[i].ToString(), null, hts, "人员调入:" + tablename[i].ToString());
                }
                string tableNames1 = "";
                // Collects every tblcod tied to system id '1011' in groups A or E, then appends
                // fixed relation tables; each is synced for the destination ids in para_us_a00.
                string sql12 = "select distinct a.tblcod, c.grpcod from s_fieldsdefine a left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID left join s_infsetdefine c on c.tblcod = a.tblcod where  b.systemid = '1011' and (c.grpcod = 'A' or c.grpcod = 'E') order by a.tblcod";
                DataTable dtA00 = DataSource.ExecuteQuery(sql12);
                if (dtA00.Rows.Count > 0)
                {
                    for (int n = 0; n < dtA00.Rows.Count; n++)
                    {
                        DataRow dr = dtA00.Rows[n];
                        tableNames1 = tableNames1 == "" ? dr["tblcod"].ToString() : tableNames1 + "," + dr["tblcod"].ToString();
                    }
                }
                tableNames1 += ",a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history";
                string[] tablename1 = tableNames1.Split(',');
                for (int i = 0; i < tablename1.Length; i++)
                {
                    string[] para_a00s1 = new string[] { para_us_a00 };
                    string value = "1";
                    // Tables that IsSingleTable reports as not single-record use handle type 9,
                    // all others type 1.
                    if (!IsSingleTable(tablename1[i].ToString()))
                    {
                        value = "9";
                    }
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] hts = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { 
                        (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), value) };
                    GBXXGL.Data.ObbevikCommon.DoObbevik(para_a00s1, tablename1[i].ToString(), null, hts, "人员调入:" + tablename1[i].ToString());
                }
            }
            catch (Exception)
            {
                return mapping.FindForward("success");
            }
            return mapping.FindForward("success");

        }
        /// <summary>
        /// Returns true unless s_InfsetDefine has a row for the table whose issinglerecord converts
        /// to false, so a table with no row counts as single-record.
        /// </summary>
        public bool IsSingleTable(string tablename)
        {
            bool result = true;
            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + tablename + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                if (Convert.ToBoolean(DataSource.ExecuteScalar(sql)))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Sends pending moves back: closes their state-1 move rows as state 3 and marks the people
    /// with BJXA0109 '1' again.
    /// </summary>
    class savePersonMoveInReturnAction : Action
    {
        public savePersonMoveInReturnAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string para_a00 = request["strA00"] ?? "";
            string para_desc = request["Desc"] ?? "";
            // Quotes and spaces are stripped and each comma-separated id is wrapped in quotes, so
            // "a, b" becomes 'a','b' for the IN lists.
            string para_ids = "'" + para_a00.Replace("'", "").Replace(" ", "").Replace(",", "','") + "'";
            // Only rows still in state 1 change, so a repeated request leaves closed moves as they
            // are; the description has its quotes doubled.
            string sql = " update A01_node_move set state='3',endtime=getdate(),[desc]='" + para_desc.Replace("'", "''") + "' where A00 in (" + para_ids + ") and state='1' ";
            string sql1 = " update A01 set A01.BJXA0109='1' where A00 in (" + para_ids + ") ";
            try
            {
                DataSource.ExecuteNonQuery(sql);
                DataSource.ExecuteNonQuery(sql1);
            }
            catch (Exception ex)
            {
                // A failure in these two updates forwards to error, unlike a sync failure below,
                // which still forwards to success.
                form.Ctx.Put("info", ex.Message);
                return mapping.FindForward("error");
            }

            try
            {//同步子集             
                // The two copies of the id list and the two type-3 handle types line up with the
                // two names in tablenames.
                string[] para_a00s1 = new string[] { para_a00.Replace("'", ""), para_a00.Replace("'", "") };
                string tablenames = "A01,A01_node_move";
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] hts = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { 
                                (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), "3"),
                                (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), "3") };
                GBXXGL.Data.ObbevikCommon.DoObbevik(para_a00s1, tablenames, null, hts, "人员调入:" + tablenames);
            }
            catch (Exception)
            {
                return mapping.FindForward("success");
            }

            return mapping.FindForward("success");
        }
    }
}
