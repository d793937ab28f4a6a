/*
 * Reads and updates staff transfer records in A01_JB01_HuaZhuan_R by building SQL text and running
 * it through DataSource. The query methods first call SetOverTimePerson, so approved transfers
 * whose end time has passed are marked terminated before any rows are read. The query methods also
 * return SQL through a ref parameter, and callers can pass that text back in to re-run the same
 * query. Caller text is embedded in literals through Quote and QuoteList. Comma-separated
 * arguments are paired by position across the parallel lists.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
namespace SolraDex.GBXXGL.Data
{
    public class TransferDataDAO
    {
        public TransferDataDAO()
        { 
            
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, for example
        /// O'Brien becomes O''Brien; null is returned unchanged, and concatenating it adds nothing.
        /// </summary>
        private static string Quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into a SQL IN list of quoted literals, for example "a, 'b'"
        /// becomes 'a','b'; an empty string yields '' (one empty literal), and a null argument
        /// throws when Split is called.
        /// </summary>
        private static string QuoteList(string values)
        {
            return string.Join(",", values.Split(',').Select(v =>
            {
                string s = v.Trim();
                // Removes only one outer pair of quotes, so pre-quoted and bare items give the
                // same result; a lone "'" has length 1, is kept and is quoted as ''''.
                if (s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'"))
                {
                    s = s.Substring(1, s.Length - 2);
                }
                return "'" + Quote(s) + "'";
            }).ToArray());
        }

        #region 人员划转暂存区
        /// <summary>
        /// Finds people under node nodeid whose a0101 (with or without spaces) or a0102 contains
        /// personInfo and whose BJXA0109 is '1'. It leaves out anyone with an approved (Status 1)
        /// transfer to one of the dmcod codes, and anyone already linked to those codes through
        /// a01_jb01_r on this node.
        /// </summary>
        public DataTable Get_TFQueryResult(string personInfo, string URSql,string nodeid, ref string csql,string dmcod)
        {
            //根据时间更改划转状态为已终止
            SetOverTimePerson(dmcod);
            string strSQL = "";
            // A non-empty csql from an earlier call is run unchanged and personInfo, nodeid and
            // dmcod are ignored; an empty csql causes the query to be built and written back to
            // the caller.
            if (csql != "")
            {
                strSQL = csql;
            }
            else
            {
                strSQL ="select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.a02_a0215_all as job from a01 left join a02 on a01.a00 = a02.a00 left join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00 left join zb02 on a02.a0201B = zb02.DmCod left join zb08 on a02.a0215b = zb08.DmCod left join A01_JB01_HuaZhuan_R on A01_JB01_HuaZhuan_R.a00 = a01.a00 inner join a01_jb01_r on  a01_jb01_r.a00 = a01.a00  inner join A01_Node_R on a01.a00 =A01_Node_R.a00 and A01_Node_R.NodeID='" + Quote(nodeid) + "' where (a0101 like '%" + Quote(personInfo) + "%' or replace(a0101,' ','') like '%" + Quote(personInfo) + "%' or a0102 like '%" + Quote(personInfo) + "%') and a01.a00 not in (select A01_JB01_HuaZhuan_R.a00 from A01_JB01_HuaZhuan_R where isnull(A01_JB01_HuaZhuan_R.Status,0)=1 and A01_JB01_HuaZhuan_R.dmcod  in (" + QuoteList(dmcod) + ")) and a01.a00 not in (select a01.a00 from a01 inner join a01_jb01_r on  a01_jb01_r.a00 = a01.a00 where a01_jb01_r.Dmcod in(" + QuoteList(dmcod) + ") and a01_jb01_r.NodeID='" + Quote(nodeid) + "') and a01.BJXA0109 = '1'";
                csql = strSQL;
            }
            return DataSource.ExecuteQuery(strSQL);
        }
        /// <summary>
        /// 将已过截止时间的划转记录置为已终止
        /// </summary>
        /// <param name="Dmcod"></param>
        public void SetOverTimePerson(string Dmcod)
        {
            // DateTime.Today.ToString() uses the current culture's format, so the comparison
            // depends on the database parsing that text as a date.
            string now = DateTime.Today.ToString();
            // Only Status 1 rows (approved, as labelled in the display queries) whose endtime is
            // before today are selected.
            string sql = "select * from A01_JB01_HuaZhuan_R where endtime <'" + now + "'and Status = 1";
            // An empty Dmcod applies no code filter, so expired rows for every code are
            // terminated.
            if (Dmcod != "")
            {
                sql += " and dmcod  in ( " + QuoteList(Dmcod) + " )";
            }
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                // Each expired row is set to Status 2 separately, keyed by its RID.
                foreach (DataRow dr in dt.Rows)
                {
                    string strSQL = "UPDATE A01_JB01_HuaZhuan_R SET Status = 2 where RID = '" + dr["RID"] + "'";
                    DataSource.ExecuteNonQuery(strSQL);
                }
            }
        }
        #endregion

        #region 分处室划转人员查询
        /// <summary>
        /// Lists transfer records for the department view. Status, paty and belong are ignored when
        /// they are empty or "all", and the start and end times are ignored when empty. It returns
        /// rows for display and sets reSql to an equivalent query with Chinese column names and
        /// status labels.
        /// </summary>
        public DataTable Get_PartQueryResult(string URSql, string Status, string paty,string starttime,string endtime,string dmcod, string belong ,ref string reSql)
        {
            //根据时间更改划转状态为已终止
            SetOverTimePerson(dmcod);
            string where = "";
            if (Status != "" && Status != "all")
            {
                where = " and A01_JB01_HuaZhuan_R.Status = '" + Quote(Status) + "'";
            }
            if (paty!="" && paty != "all")
            {
                where += " and A01_JB01_HuaZhuan_R.Dmcod in (" + QuoteList(paty) + ")";
            }
            if (starttime != "")
            {
                where += " and A01_JB01_HuaZhuan_R.StartTime >= '" + Quote(starttime) + "'";
            }
            // Both starttime and endtime bound StartTime, so together they select records that
            // started within that range.
            if (endtime != "")
            {
                where += " and A01_JB01_HuaZhuan_R.StartTime <='" + Quote(endtime) + "'";
            }
            if (belong != "" && belong != "all")
            {
                where += " AND CHARINDEX('" + Quote(belong) + "',a00_jb01)>0";
            }
            string csql = "";
            // URSql is wrapped as a derived table and joined on dmcod, so it must return a dmcod
            // column; only records whose code it returns are kept.
            if (URSql != "")
            {
                csql = " inner join (" + URSql + ") ur on ur.dmcod = A01_JB01_HuaZhuan_R.dmcod ";
            }
            // Status 2 rows are always excluded, whatever Status filter was given.
            string strSQL = "select distinct A01_JB01_HuaZhuan_R.dmcod as orderdmcod,A01_JB01_HuaZhuan_R.Status as  Status ,a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,A01_JB01_HuaZhuan_R.RID as RID, dbo.A01_JB01_Dmcpt(A00_JB01) as belong,a01f.a02_a0215_all  as job  ,A01_JB01_HuaZhuan_R.starttime as starttime,A01_JB01_HuaZhuan_R.EndTime as EndTime ,a01f.A01_Order from A01_JB01_HuaZhuan_R left join A01 on A01_JB01_HuaZhuan_R.a00 = a01.a00  left join a02 on a01.a00 = a02.a00 left join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00 left join JB01 on A01_JB01_HuaZhuan_R.Dmcod = JB01.Dmcod " + csql + "where A01_JB01_HuaZhuan_R.Status <> 2" + where + " ORDER BY starttime DESC,a01f.A01_Order";
            // This text is only handed back and is never run here; it shares csql and where with
            // strSQL, so it filters the same rows.
            reSql = "select distinct A01_JB01_HuaZhuan_R.dmcod as orderdmcod,A01_JB01_HuaZhuan_R.Status as  Status ,A01_JB01_HuaZhuan_R.RID as RID,a01f.a01_order,a01.a00,dbo.A01_JB01_Dmcpt(A00_JB01) as 人员所在处室,a0101 as 姓名 ,gb22611.dmcpt as 性别 ,dbo.datefmt4(a01.a0107) as 出生日期, a01f.a02_a0215_all  as 工作单位及职务  " +
                ",(case A01_JB01_HuaZhuan_R.Status when '0' then '待审批' when '1' then '已划转' when '2' then '已终止' else '未审批' end) as 划转状态,dbo.datefmt4(A01_JB01_HuaZhuan_R.starttime) as 申请日期,dbo.datefmt4(A01_JB01_HuaZhuan_R.EndTime) as 截止日期 " +
                "from A01_JB01_HuaZhuan_R left join A01 on A01_JB01_HuaZhuan_R.a00 = a01.a00  left join a02 on a01.a00 = a02.a00 left join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00 left join JB01 on A01_JB01_HuaZhuan_R.Dmcod = JB01.Dmcod " +
                csql + "where A01_JB01_HuaZhuan_R.Status <> 2" + where + " order by 申请日期 desc ,a01f.A01_Order";  
            return DataSource.ExecuteQuery(strSQL);
        }
        /// <summary>
        /// 撤销掉被划转者的划转记录
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="endtime"></param>
        public void CancelTransferPerson(string personID, string endtime)
        {
            // personID and endtime are parallel comma lists: entry i of endtime is matched against
            // RID for person i. endtime needs at least as many entries as personID, and empty
            // person entries are skipped.
            string[] person = personID.Split(Convert.ToChar(","));
            string[] endtimer = endtime.Split(Convert.ToChar(","));
            string strSQL = "";
            for (int i = 0; i < person.Length; i++)
            {
                if (person[i] != "")
                {
                    strSQL = "update A01_JB01_HuaZhuan_R set Status = 2 where a00 ='" + Quote(person[i]) + "' and RID ='"+Quote(endtimer[i])+"'";
                    DataSource.ExecuteNonQuery(strSQL);
                }
            }
        }
        #endregion

        #region 人员划转批准
        /// <summary>
        /// 批准人员划转 1-等意划转2-不同意
        /// </summary>
        /// <param name="rid"></param>
        /// <param name="option"></param>
        /// <param name="czname"></param>
        public void  ApproveTransfer(string rid, string option ,string czname)
        {
            // option is written directly as the new Status, and czname is recorded as
            // Pizhun_User_ID for the record with that RID.
            string strSQL = "update A01_JB01_HuaZhuan_R set Status ='" + Quote(option) + "',Pizhun_User_ID='" + Quote(czname) + "'  where RID ='" + Quote(rid) + "'";
            DataSource.ExecuteNonQuery(strSQL);
        }
        #endregion

        #region 处室全量查询

        /// <summary>
        /// Lists all transfer records, optionally limited by URSql codes, by belong (a substring of
        /// A00_JB01), by approveType (Status) and by a StartTime range. Terminated rows are
        /// included. It terminates expired records for every code first, because it passes "" to
        /// SetOverTimePerson.
        /// </summary>
        public DataTable Get_XXCQueryAll(string URSql, string belong, string approveType, string time, string endtime, ref string reSql)
        {
            //根据时间更改划转状态为已终止
            SetOverTimePerson("");
            string csql = "";
            if (URSql != "")
            {
                csql = " inner join (" + URSql + ") ur on ur.dmcod = ajhr.dmcod ";
            }

            string strSQL = "select  a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,ajhr.RID as RID,ajhr.dmcod as dmcod,dbo.A01_JB01_Dmcpt(A00_JB01) AS belong,a01f.a02_a0215_all as part, "
                            + "ajhr.Status as  Status ,ajhr.EndTime as EndTime,ShenQing_User_ID as applyId,StartTime,sqname.name as sqname,pzname.name as pzname ,jb01.inpfrq ,a01f.a01_order "
                            + "from A01_JB01_HuaZhuan_R ajhr " + csql + "left join a01 on a01.a00 = ajhr.a00 left join A01_Function a01f on a01f.a00 = a01.a00 left join gb22611 on a01.a0104 = gb22611.DmCod  left join JB01 on ajhr.Dmcod = JB01.Dmcod "
                            + "left join BAP_USER as sqname on sqname.USER_ID = ajhr.ShenQing_User_ID left join BAP_USER as pzname on pzname.user_id = ajhr.Pizhun_User_ID ";
            string where = "";
            string where_choice = "";

            // where_choice begins with "where" for the first active filter and is extended with
            // "and" for later ones; "all" and "" each disable a filter.
            if (belong != "")
            {
                if (belong != "all")
                {
                    where_choice = "where ajhr.A00_JB01 like '%" + Quote(belong) + "%'";
                }
            }
            if (approveType != "")
            {
                if (approveType != "all")
                {
                    if (where_choice != "")
                    {
                        where_choice += "and ajhr.Status = '" + Quote(approveType) + "'";
                    }
                    else
                    {
                        where_choice = "where ajhr.Status = '" + Quote(approveType) + "'";
                    }
                }
            }
            if (time != "")
            {
                if (where_choice != "")
                {
                    where_choice += " and ajhr.StartTime >= '" + Quote(time) + "' ";
                }
                else
                {
                    where_choice = " where ajhr.StartTime >= '" + Quote(time) + "' ";
                }
            }
            if (endtime != "")
            {
                if (where_choice != "")
                {
                    where_choice += " and ajhr.StartTime <= '" + Quote(endtime) + "' ";
                }
                else
                {
                    where_choice = " where ajhr.StartTime <='" + Quote(endtime) + "' ";
                }
            }
            if (belong == "all" && approveType == "all" && time == "" && endtime == "")
            {
                where_choice = "";
            }
            where = strSQL + where_choice + " order by starttime desc,a01_order";
            // The display query reuses csql and where_choice, so it returns the same rows as the
            // executed query, with Chinese headers and status labels.
            reSql = "select  a01.a00,ajhr.RID as RID,jb01.inpfrq , ajhr.Status as  Status ,ShenQing_User_ID as applyId,dbo.A01_JB01_Dmcpt(A00_JB01) as 所在处室,a0101 as 姓名 ,gb22611.dmcpt as 性别" +
                ",dbo.datefmt1(a0107) as 出生日期, a01f.a02_a0215_all as 工作单位及职务, " +
                "(case ajhr.Status when '0' then '待审批' when '1' then '已划转' when '2' then '已终止' else '未审批' end) as 划转状态,dbo.datefmt4(StartTime) as 申请日期,dbo.datefmt4(ajhr.EndTime) as 截至日期,sqname.name as 申请者,pzname.name as 批准者 ,a01f.a01_order " +
                "from A01_JB01_HuaZhuan_R ajhr " + csql + "left join a01 on a01.a00 = ajhr.a00 left join A01_Function a01f on a01f.a00 = a01.a00 left join gb22611 on a01.a0104 = gb22611.DmCod  left join JB01 on ajhr.Dmcod = JB01.Dmcod " +
                "left join BAP_USER as sqname on sqname.USER_ID = ajhr.ShenQing_User_ID left join BAP_USER as pzname on pzname.user_id = ajhr.Pizhun_User_ID ";
            reSql = reSql + where_choice + " order by 申请日期 desc ,a01_order";
            return DataSource.ExecuteQuery(where);
        }


        #endregion

        #region 划转发起

        /// <summary>
        /// Returns every JB01 code with its caption, with no filter.
        /// </summary>
        public DataTable Get_BelongOption()
        {
            return DataSource.ExecuteQuery("select JB01.Dmcod,JB01.Dmcpt from JB01");
        }
        /// <summary>
        /// 保存划转到暂存区
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="continueTime"></param>
        /// <param name="rightValue"></param>
        public void Save_TransferPerson(string personID, string continueTime, string rightValue, string nodeid, string sqname)
        {
            // The three comma lists are paired by index: person i is sent to code rightv[i] for
            // duration ctimer[i]. rightValue and continueTime need at least as many entries as
            // personID.
            string[] person = personID.Split(Convert.ToChar(","));
            string[] ctimer = continueTime.Split(Convert.ToChar(","));
            string[] rightv = rightValue.Split(Convert.ToChar(","));
            DateTime dt = System.DateTime.Today;
            string strSQL = "";
            for (int i = 0; i < person.Length; i++)
            {
                if (person[i] != "")
                {
                    // Each insert gets a new RID, Status 0, today's date as StartTime and the
                    // nodeid and sqname given. FOR XML PATH('') joins the person's A01_JB01_R
                    // codes as "X,Y,", and LEFT trims this to "X,Y". With no such rows the
                    // subquery is NULL, so A00_JB01 is NULL.
                    strSQL = "INSERT INTO A01_JB01_HuaZhuan_R (RID,A00,Dmcod,Status,StartTime,ContinueTim,NodeID,ShenQing_User_ID,A00_JB01) " +
                    "select newID(),'" + Quote(person[i]) + "','" + Quote(rightv[i]) + "',0,'" + dt + "','" + Quote(ctimer[i]) + "','"+ Quote(nodeid) +"','"+ Quote(sqname) +"',LEFT(t.dmcod,LEN(t.dmcod)-1) " +
                    " FROM (SELECT (SELECT Dmcod+',' "+
                     " FROM dbo.A01_JB01_R WHERE A00='" + Quote(person[i]) + "' FOR XML PATH('') ) AS dmcod)T";
                    // Before the new row is inserted, earlier records for the same person and code
                    // that are not Status 1 are set to Status 2. Approved records are left alone,
                    // and the new row added after this update is not affected.
                    DataTable dtgr = DataSource.ExecuteQuery("select * from A01_JB01_HuaZhuan_R where a00 = '" + Quote(person[i]) + "' and dmcod = '" + Quote(rightv[i]) + "'");
                    if (dtgr.Rows.Count > 0)
                    {
                        string strSQL1 = "update A01_JB01_HuaZhuan_R set Status = 2 where A00 = '" + Quote(person[i]) + "' and Status <> 1 and dmcod = '" + Quote(rightv[i]) + "'";
                        DataSource.ExecuteNonQuery(strSQL1);
                    }
                    DataSource.ExecuteNonQuery(strSQL);
                }
            }
        }
        #endregion
    }

}
