/*
 * Reads or saves text for one of three scopes chosen by the OpType parameter (QuanShi, ChuShi,
 * DanWei), puts the results into the form's template context and forwards to the mapping named by
 * the final optype. Execute first decides the isEdit flag from the EditGroup setting and, for
 * DanWei, the unit edit-right query. It then dispatches by the type parameter to GetBaseInfo or
 * SaveBaseInfo, and each of these routes to a per-scope method whose DataTable lands under "dt".
 * Save methods write the new values, build bap_op_log inserts through InsertLog and then re-read
 * the stored rows. Single quotes in most interpolated SQL values are doubled by SqlEscape.
 */
using NVelocity.Context;

using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Web.Controller;
using System.Data;
using System.Data.SqlClient;
using System.Web;


namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// The class has no fields, so everything it uses comes from the request, the session and the
    /// database on each call.
    /// </summary>
    public class JiBenQingKuang : ezWeb.Controller.Action
    {
        /// <summary>
        /// Order matters here. Edit rights and the Get/Save dispatch use the OpType from the
        /// request, and the QiYe check runs only afterwards. A unit that is later switched to QiYe
        /// has therefore still been loaded or saved as DanWei, while the forward uses the switched
        /// name.
        /// </summary>
        public override ActionForward Execute(
            HttpRequest request,
            HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            // OpType must be present: a missing parameter gives null here and ToString throws a
            // NullReferenceException.
            string optype = request["OpType"].ToString();
            string ShowGroup = WebCommon.GetContextValue(form, request, "ShowGroup");
            string dwid = request["orderDwid"] ?? "";
            string jb01 = WebCommon.GetContextValue(form, request, "jb01");
            string UserId = UserRight.GetUserId();
            string fldcod = request["fldcod"] ?? "";

            string type = request["type"] ?? "";
            // Any type other than Get or Save skips both loaders, so "dt" is never put into the
            // context.
            if (type == "") type = "Get";

            // The raw setting goes into the context before the empty-value substitution below, so
            // the template sees exactly what is configured.
            string EditGroup = System.Configuration.ConfigurationSettings.AppSettings["EditGroup"] ?? "";

            string GroupID = GetUserGroup();
            form.Ctx.Put("GroupID", GroupID);
            form.Ctx.Put("EditGroup", EditGroup);

            string IsEdit = "0";

            if (EditGroup == "")
            {
                EditGroup = "00000000-0000-0000-0000-000000000000";
            }
            // This is a case-insensitive substring test, not a list lookup. For example, EditGroup
            // "A1,B2" with GroupID "B2" gives IndexOf 3, so the user can edit. An empty GroupID is
            // excluded first, because IndexOf("") would return 0.
            if (GroupID != "" && EditGroup.ToUpper().IndexOf(GroupID.ToUpper()) > -1)
            {
                IsEdit = "1";
                // For DanWei, group membership is not enough: the unit must also come back from
                // b01 joined to the unit edit-right subquery.
                if (optype == "DanWei")
                {
                    string sqlRight = UserRight.GetUnitEditRight();
                    string sql1 = " select top 1 a.b00 from b01 a inner join (" + sqlRight + ") ut on ut.b00=a.b00 where a.b00 ='" + SqlEscape(dwid) + "'";
                    string OrderUser1 = DataSource.ExecuteScalar(sql1) + "";
                    // A missing row makes ExecuteScalar's result concatenate to "", and that
                    // revokes the edit flag.
                    if (OrderUser1 == "")
                    {
                        IsEdit = "0";
                    }
                }
            }
            // Holds the new values separated by '§'. The Save methods match its parts by position
            // to rows or fields.
            string fldcodvalue = request["fldcodvalue"] ?? "";
            switch (type)
            {
                case "Get":
                    GetBaseInfo(optype, fldcod, jb01, dwid, form);
                    break;
                case "Save":
                    SaveBaseInfo(optype, fldcodvalue, jb01, dwid, form);
                    break;
            }

            string Kaohexinxi = null;
            string BJXB0115_31 = "";
            DataTable erjiDanWeiDT = null;
            // With no orderDwid, erjiDanWeiDT stays null and "chushi" stays "". GetKaohexinxi
            // still runs below with an empty id.
            if (dwid != "")
            {
                string sql1 = "select * from b01 where b00='{0}' and b0131 like '5%' and bjxb0114='31'";
                sql1 = string.Format(sql1, SqlEscape(dwid));
                DataTable dt = DataSource.ExecuteQuery(sql1);
                // A unit that passes the b0131 and bjxb0114 filters is forwarded as QiYe, which
                // also skips the DanWei-only query below.
                if (dt.Rows.Count > 0)
                {
                    optype = "QiYe";
                }
                sql1 = "select B01.BJXB0115 from b01 where b00='{0}'";
                sql1 = string.Format(sql1, SqlEscape(dwid));
                // Becomes the "chushi" context value; it is "" when the unit has no b01 row.
                BJXB0115_31 = DataSource.ExecuteScalar(sql1) + "";
                if (optype == "DanWei")
                {
                    // Only for DanWei units: lists the ZB02_Hiber codes whose parent is this unit,
                    // limited by the BJXB0162 and JB02 code conditions.
                    sql1 = @"SELECT ZB02_Hiber.DmCod FROM ZB02_Hiber
                            LEFT JOIN dbo.B01 ON B00 = dbo.ZB02_Hiber.DmParentCod
                            LEFT JOIN JB02 ON JB02.dmcod=BJXB0114
                            WHERE B00='{0}' AND BJXB0162='1' AND jb02.Dmcod='2N'";
                    sql1 = string.Format(sql1, SqlEscape(dwid));
                    erjiDanWeiDT = DataSource.ExecuteQuery(sql1);
                }
            }
            Kaohexinxi = GetKaohexinxi(dwid);
            form.Ctx.Put("erjiDanWeiDT", erjiDanWeiDT);
            form.Ctx.Put("optype", optype);
            form.Ctx.Put("orderDwid", dwid);
            form.Ctx.Put("isEdit", IsEdit);
            form.Ctx.Put("jb01", jb01);
            form.Ctx.Put("chushi", BJXB0115_31);
            form.Ctx.Put("Kaohexinxi", Kaohexinxi);

            // The mapping must define a forward for every name that can reach this line: QuanShi,
            // ChuShi, DanWei, QiYe, or any other OpType value passed through.
            return mapping.FindForward(optype);

        }

        /// <summary>
        /// Returns the user's bap_user GroupID in upper case, or "" when there is no row. Execute
        /// compares it with an upper-cased EditGroup.
        /// </summary>
        public string GetUserGroup()
        {
            string UserId = UserRight.GetUserId();
            string sql = "select GroupID from bap_user where user_id='{0}'";
            sql = string.Format(sql, UserId);
            string GroupID = DataSource.ExecuteScalar(sql) + "";
            GroupID = GroupID.ToUpper();
            return GroupID;
        }

        /// <summary>
        /// Returns 1 if any S_BaseStatInfo row has a jb01 equal to the Jb01_dmcod of the user's
        /// group, otherwise 0. The initial 1 is always overwritten.
        /// </summary>
        public int ShowChuShiMenu()
        {
            int optype = 1;
            string UserId = UserRight.GetUserId();
            string groups = "select distinct a.* from S_BaseStatInfo a " +
            "inner join bap_groups b on a.jb01=b.Jb01_dmcod " +
            "INNER JOIN bap_user c ON c.GroupID=b.GroupID " +
            "WHERE  c.user_id='{0}' " +
            "";
            groups = string.Format(groups, UserId);
            DataTable dt = DataSource.ExecuteQuery(groups);
            optype = (dt.Rows.Count > 0) ? 1 : 0;
            return optype;
        }

        /// <summary>
        /// fldcod is used only by the DanWei path. An unrecognised optype stores null under "dt".
        /// </summary>
        public void GetBaseInfo(string optype, string fldcod, string jb01, string dwid, ActionForm form)
        {
            DataTable dt = null;
            switch (optype)
            {
                case "QuanShi":
                    dt = GetQuanShiInfo(fldcod);
                    break;
                case "ChuShi":
                    dt = GetChuShiInfo(fldcod, jb01);
                    break;
                case "DanWei":
                    dt = GetDanWeiInfo(fldcod, dwid);
                    break;
            }
            form.Ctx.Put("dt", dt);
        }




        /// <summary>
        /// Returns the Jb01_dmcod of the current user's group, or "" when the user has no group
        /// row.
        /// </summary>
        private string GetJB01ByUser(string userID)
        {
            string MyJB01 = "";
            string jb01sql = @"select jb01_dmcod from bap_groups  b 
                          INNER JOIN bap_user c ON c.GroupID=b.GroupID
                          where c.user_id='{0}' ";
            jb01sql = string.Format(jb01sql, userID);
            MyJB01 = DataSource.ExecuteScalar(jb01sql) + "";
            return MyJB01;
        }

        /// <summary>
        /// Returns the CS_BaseInfo rows for jb01 and the current node. Its first row's avalue has
        /// the matching companion record's avalue appended.
        /// </summary>
        public DataTable GetChuShiInfo(string fldcod, string jb01)
        {
            DataTable dt = null;

            DataTable dt2 = null;

            string userId = UserRight.GetUserId();
            string nodeid = UserRight.GetNodeId();
            string sql = "";
            string stype = "";

            // When the request gives no jb01, the user's own group code is used instead.
            if (jb01 == "")
            {
                jb01 = GetJB01ByUser(userId);
            }



            if (jb01 != "")
            {
                sql = "select a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE  a.jb01='{0}' and a.nodeid='{1}' and a.stype='CS_BaseInfo'";
                sql = string.Format(sql, SqlEscape(jb01), nodeid);
            }

            // An empty table with no columns stands in when no jb01 can be found, so the
            // Rows.Count test below still works. That empty table is what gets returned.
            dt = (sql == "") ? new DataTable() : DataSource.ExecuteQuery(sql);

            // Only these six codes have a companion stype. Any other code leaves stype "", so the
            // companion query looks for rows with stype ''.
            switch (jb01)
            {
                case "1":
                    stype = "DangQ_BaseInfo_NQGB";
                    break;
                case "2":
                    stype = "DiQu_BaseInfo_NQGB";
                    break;
                case "3":
                    stype = "XZ_BaseInfo_NQGB";
                    break;
                case "4":
                    stype = "DP_BaseInfo_NQGB";
                    break;
                case "5":
                    stype = "ZF_BaseInfo_NQGB";
                    break;
                case "13":
                    stype = "QY_BaseInfo_NQGB";
                    break;
            }

            string sql2 = "select a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE a.jb01='{0}' and  a.nodeid='{1}' and a.stype='" + stype + "'";
            sql2 = string.Format(sql2, SqlEscape(jb01), nodeid);
            dt2 = DataSource.ExecuteQuery(sql2);

            // Merges only the first row of each table. For example, avalue "A" and companion
            // avalue "B" give "A<br>B". If either query is empty, the result is left unchanged.
            if (dt.Rows.Count > 0 && dt2.Rows.Count > 0)
            {
                dt.Rows[0]["avalue"] = dt.Rows[0]["avalue"].ToString() + "<br>" + dt2.Rows[0]["avalue"].ToString();
            }

            return dt;
        }

        /// <summary>
        /// 获取全市基本情况
        /// </summary>
        /// <param name="fldcod">字段名</param>
        /// <returns></returns>
        public DataTable GetQuanShiInfo(string fldcod)
        {
            DataTable dt = null;
            DataTable dt2 = null;
            string nodeid = UserRight.GetNodeId();
            // The main query needs jb01='', but the companion QS_BaseInfo_NQGB query below has no
            // jb01 filter. The merge works the same way as in GetChuShiInfo.
            string sql = "select a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE  a.jb01='' and a.nodeid='{0}' and a.stype='QS_BaseInfo'";
            sql = string.Format(sql, nodeid);
            dt = DataSource.ExecuteQuery(sql);
            string sql2 = "select a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE a.nodeid='{0}' and a.stype='QS_BaseInfo_NQGB'";
            sql2 = string.Format(sql2, nodeid);
            dt2 = DataSource.ExecuteQuery(sql2);

            if (dt.Rows.Count > 0 && dt2.Rows.Count > 0)
            {
                dt.Rows[0]["avalue"] = dt.Rows[0]["avalue"].ToString() + "<br>" + dt2.Rows[0]["avalue"].ToString();
            }

            return dt;
        }

        /// <summary>
        /// Uses three parallel comma lists: the column to show, the table that holds it, and the
        /// second column shown beside it. The eleven defaults share the same positions.
        /// </summary>
        public DataTable GetDanWeiInfo(string fldcod, string dwid)
        {
            DataTable dt = null;
            string fldtbname = "";
            string fldtbname2 = "";


            string deffldcod = "BJJB6001,BJJB6015,BJJB6014,BJXB0271,BJJB6010,BJJB6011,BJJB6012,BJJB6016,BJJB6013,BJJB6017,BJJB6048";
            string deffldtbname2 = "BJJB6001,BJJB6029,BJJB6014,BJXB0271,BJJB6024,BJJB6025,BJJB6026,BJJB6028,BJJB6027,BJJB6030,BJJB6049";
            string deffldtbname = "BJJB60,BJJB60,BJJB60,B02,BJJB60,BJJB60,BJJB60,BJJB60,BJJB60,BJJB60,BJJB60";
            // For example, fldcod "bjjb6015,BJXB0271" is upper-cased and found at positions 1 and
            // 3. That gives tables "BJJB60,B02" and, below, second columns "BJJB6029,BJXB0271".
            string mapfldtbname = MapFieldList(fldcod, deffldcod, deffldtbname);
            // Any code not in the default list, or any character other than a letter, digit,
            // underscore or comma, replaces the whole request with the eleven default fields.
            if (fldcod == "" || !IsSafeFieldList(fldcod) || mapfldtbname == null)
            {

                fldcod = deffldcod;
                fldtbname2 = deffldtbname2;
                fldtbname = deffldtbname;
            }
            else
            {
                fldtbname = mapfldtbname;
                fldtbname2 = MapFieldList(fldcod, deffldcod, deffldtbname2);
            }

            // Builds one SELECT per field and joins them into a single batch. Each statement
            // returns one result table with three columns: the first field with newlines as <br/>,
            // the second field the same way, and the raw first field.
            string sqlbase = "select top 1 replace({0},char(10),'<br/>'),replace({3},char(10),'<br/>'),{0} from {1} where b00='{2}';";
            string[] arrfldcod = fldcod.Split(',');
            string[] arrfldtbname = fldtbname.Split(',');
            string[] arrfldtbname2 = fldtbname2.Split(',');
            string strsql = "";
            for (int i = 0; i < arrfldcod.Length; i++)
            {
                string islsql = string.Format(sqlbase, arrfldcod[i], arrfldtbname[i], SqlEscape(dwid), arrfldtbname2[i]);
                strsql = (strsql == "") ? islsql : strsql + islsql;

            }

            // The columns are stored as cvalue, avalue and evalue in that order, so here evalue
            // holds the raw value rather than the <br/> form.
            DataSet QRds = DataSource.ExecuteDataset(strsql);

            dt = new DataTable();
            DataColumn dc = new DataColumn("cvalue");
            dt.Columns.Add(dc);
            dc = new DataColumn("avalue");
            dt.Columns.Add(dc);
            dc = new DataColumn("evalue");
            dt.Columns.Add(dc);

            // Produces one output row per result table, in field order. A unit with no row still
            // adds a blank row, so row i always belongs to field i.
            foreach (DataTable QRdt in QRds.Tables)
            {
                if (QRdt.Rows.Count > 0)
                {
                    DataRow QRdr = QRdt.Rows[0];
                    DataRow dr = dt.NewRow();
                    dr.ItemArray = new object[] { QRdr[0].ToString(), QRdr[1].ToString(), QRdr[2].ToString() };
                    dt.Rows.Add(dr);
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    dr.ItemArray = new object[] { "", "", "" };
                    dt.Rows.Add(dr);
                }
            }

            return dt;
        }



        /// <summary>
        /// Mirrors GetBaseInfo. Every save method returns freshly re-read data, so "dt" shows what
        /// was actually stored.
        /// </summary>
        public void SaveBaseInfo(string optype, string fldcodvalue, string jb01, string dwid, ActionForm form)
        {
            DataTable dt = null;
            switch (optype)
            {
                case "QuanShi":
                    dt = SaveQuanShiInfo(fldcodvalue);
                    break;
                case "ChuShi":
                    dt = SaveChuShiInfo(fldcodvalue, jb01);
                    break;
                case "DanWei":
                    dt = SaveDanWeiInfo(fldcodvalue, dwid);
                    break;
            }
            form.Ctx.Put("dt", dt);
        }


        /// <summary>
        /// 保存全市数据
        /// </summary>
        /// <param name="fldcodvalue">字段值</param>
        /// <returns></returns>
        public DataTable SaveQuanShiInfo(string fldcodvalue)
        {
            DataTable dt = null;
            string nodeid = UserRight.GetNodeId();
            // Every log row of one save shares this LOG_DATE and this GUID, which InsertLog writes
            // to OP_DIFF.
            string logdate = System.DateTime.Now.ToString();
            string logflag = System.Guid.NewGuid().ToString();

            string Old_CValue = "";
            string op_Diff = "";

            string sql = "select a.RecordID,a.sType,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE  a.jb01='' and a.nodeid='{0}' and a.stype='QS_BaseInfo'";
            string sqlOld = sql;
            sql = string.Format(sql, nodeid);
            DataTable oldDt = DataSource.ExecuteQuery(sql);

            string updsql = "";
            string logsql = "";
            string RecordID = "";
            // The i-th '§' part goes to the i-th row in whatever order the query returns, since it
            // has no ORDER BY. Fewer parts than rows throw IndexOutOfRangeException, and because
            // the batches run after the loop, nothing is written in that case.
            string[] arrcvalue = fldcodvalue.Split('§');

            for (int i = 0; i < oldDt.Rows.Count; i++)
            {
                Old_CValue = (oldDt.Rows[i]["cvalue"] + "").Trim();
                op_Diff = (arrcvalue[i] ?? "");
                RecordID = oldDt.Rows[i]["RecordID"] + "";
                // The update stores the untrimmed value, while the log below records the trimmed
                // one as OP_NEW. Despite its name, op_Diff holds the new value.
                updsql += string.Format("update S_BaseStatInfo set CValue='{0}' where RecordID='{1}';", SqlEscape(op_Diff), SqlEscape(RecordID));
                op_Diff = (arrcvalue[i] ?? "").Trim();
                logsql += InsertLog(RecordID, Old_CValue, op_Diff, logdate, logflag);
            }
            // Updates and log inserts run as two separate ExecuteNonQuery calls, with the updates
            // first.
            if (updsql != "")
            {
                DataSource.ExecuteNonQuery(updsql);
            }
            if (logsql != "")
            {
                DataSource.ExecuteNonQuery(logsql);
            }

            // Re-runs the original select so the returned rows reflect what is now stored, then
            // merges the companion row as GetQuanShiInfo does.
            sqlOld = string.Format(sqlOld, nodeid);
            oldDt = DataSource.ExecuteQuery(sqlOld);

            string sql2 = "select a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE a.nodeid='{0}' and a.stype='QS_BaseInfo_NQGB'";
            sql2 = string.Format(sql2, nodeid);
            dt = DataSource.ExecuteQuery(sql2);

            if (oldDt.Rows.Count > 0 && dt.Rows.Count > 0)
            {
                oldDt.Rows[0]["avalue"] = oldDt.Rows[0]["avalue"].ToString() + "<br>" + dt.Rows[0]["avalue"].ToString();
            }

            return oldDt;

        }

        public DataTable SaveChuShiInfo(string fldcodvalue, string jb01)
        {
            string userId = UserRight.GetUserId();
            string nodeid = UserRight.GetNodeId();
            string logdate = System.DateTime.Now.ToString();
            string logflag = System.Guid.NewGuid().ToString();
            string stype = "";

            // Uses the same fallback as GetChuShiInfo, and the same code-to-stype table follows.
            if (jb01 == "")
            {
                jb01 = GetJB01ByUser(userId);
            }





            string Old_CValue = "";
            string op_Diff = "";

            switch (jb01)
            {
                case "1":
                    stype = "DangQ_BaseInfo_NQGB";
                    break;
                case "2":
                    stype = "DiQu_BaseInfo_NQGB";
                    break;
                case "3":
                    stype = "XZ_BaseInfo_NQGB";
                    break;
                case "4":
                    stype = "DP_BaseInfo_NQGB";
                    break;
                case "5":
                    stype = "ZF_BaseInfo_NQGB";
                    break;
                case "13":
                    stype = "QY_BaseInfo_NQGB";
                    break;
            }

            DataTable dt = new DataTable();
            string sql = "";
            // The first branch leaves {0} and {1} open for the shared Format with userId and
            // nodeid below. The second branch fills jb01 and nodeid right away.
            if (jb01 == "")
            {
                sql = "select a.RecordID,a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "inner join bap_groups b on a.jb01=b.Jb01_dmcod " +
                            "INNER JOIN bap_user c ON c.GroupID=b.GroupID " +
                            "WHERE  c.user_id='{0}' and a.nodeid='{1}' and a.stype='CS_BaseInfo'";
            }
            else
            {
                sql = "select a.RecordID,a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE  a.jb01='{0}' and a.nodeid='{1}' and a.stype='CS_BaseInfo'";
                sql = string.Format(sql, SqlEscape(jb01), nodeid);
            }

            string sqlOld = sql;
            sql = string.Format(sql, userId, nodeid);
            DataTable oldDt = DataSource.ExecuteQuery(sql);
            string updsql = "";
            string logsql = "";
            string RecordID = "";
            string[] arrcvalue = fldcodvalue.Split('§');

            // Uses the same positional matching, update batch and log batch as SaveQuanShiInfo.
            for (int i = 0; i < oldDt.Rows.Count; i++)
            {
                Old_CValue = (oldDt.Rows[i]["cvalue"] + "").Trim();
                op_Diff = (arrcvalue[i] ?? "");
                RecordID = oldDt.Rows[i]["RecordID"] + "";
                updsql += string.Format("update S_BaseStatInfo set CValue='{0}' where RecordID='{1}';", SqlEscape(op_Diff), SqlEscape(RecordID));
                op_Diff = (arrcvalue[i] ?? "").Trim();
                logsql += InsertLog(RecordID, Old_CValue, op_Diff, logdate, logflag);
            }
            if (updsql != "")
            {
                DataSource.ExecuteNonQuery(updsql);
            }
            if (logsql != "")
            {
                DataSource.ExecuteNonQuery(logsql);
            }

            sqlOld = string.Format(sqlOld, userId, nodeid);
            oldDt = DataSource.ExecuteQuery(sqlOld);



            string sql2 = "select a.stype,cvalue,avalue,dbo.DateFmt2(updatetime) as updatetime,replace(cvalue,char(10),'<br/>') as evalue from S_BaseStatInfo  a " +
                            "WHERE a.jb01='{0}' and  a.nodeid='{1}' and a.stype='" + stype + "'";
            sql2 = string.Format(sql2, SqlEscape(jb01), nodeid);

            dt = DataSource.ExecuteQuery(sql2);

            if (oldDt.Rows.Count > 0 && dt.Rows.Count > 0)
            {
                oldDt.Rows[0]["avalue"] = oldDt.Rows[0]["avalue"].ToString() + "<br>" + dt.Rows[0]["avalue"].ToString();
            }
            return oldDt;
        }

        public DataTable SaveDanWeiInfo(string fldcodvalue, string dwid)
        {
            DataTable dt = null;
            string logdate = System.DateTime.Now.ToString();
            string logflag = System.Guid.NewGuid().ToString();

            string Old_CValue = "";




            // Reads the unit's current eleven values through B02 left joined to BJJB60. If there
            // is no row, every old value stays "".
            string sql = "select top 1 BJJB6001,BJXB0271,BJJB6010,BJJB6011,BJJB6012,BJJB6013,BJJB6014,BJJB6015,BJJB6016,BJJB6017,BJJB6048 from B02 left join BJJB60 on BJJB60.B00=B02.B00 where B02.B00='{0}'";
            sql = string.Format(sql, SqlEscape(dwid));

            DataTable oldDt = DataSource.ExecuteQuery(sql);
            string BJJB6001 = "";
            string BJXB0271 = "";
            string BJJB6010 = "";
            string BJJB6011 = "";
            string BJJB6012 = "";
            string BJJB6013 = "";
            string BJJB6014 = "";
            string BJJB6015 = "";
            string BJJB6016 = "";
            string BJJB6017 = "";
            string BJJB6048 = "";

            if (oldDt.Rows.Count > 0)
            {
                BJJB6001 = (oldDt.Rows[0]["BJJB6001"] + "").Trim();
                BJXB0271 = (oldDt.Rows[0]["BJXB0271"] + "").Trim();
                BJJB6010 = (oldDt.Rows[0]["BJJB6010"] + "").Trim();
                BJJB6011 = (oldDt.Rows[0]["BJJB6011"] + "").Trim();
                BJJB6012 = (oldDt.Rows[0]["BJJB6012"] + "").Trim();
                BJJB6013 = (oldDt.Rows[0]["BJJB6013"] + "").Trim();
                BJJB6014 = (oldDt.Rows[0]["BJJB6014"] + "").Trim();
                BJJB6015 = (oldDt.Rows[0]["BJJB6015"] + "").Trim();
                BJJB6016 = (oldDt.Rows[0]["BJJB6016"] + "").Trim();
                BJJB6017 = (oldDt.Rows[0]["BJJB6017"] + "").Trim();
                BJJB6048 = (oldDt.Rows[0]["BJJB6048"] + "").Trim();

            }

            // Rejoined in fldnew order, not select order, so oldValue[i] lines up with field i.
            // With no row, it splits into eleven empty strings.
            Old_CValue = BJJB6001 + "|" + BJJB6015 + "|" + BJJB6014 + "|" + BJXB0271 + "|" + BJJB6010 + "|" + BJJB6011 + "|" + BJJB6012 + "|" + BJJB6016 + "|" + BJJB6013 + "|" + BJJB6017 + "|" + BJJB6048;

            string fldnew = "BJJB6001,BJJB6015,BJJB6014,BJXB0271,BJJB6010,BJJB6011,BJJB6012,BJJB6016,BJJB6013,BJJB6017,BJJB6048";
            string fldtbname = "BJJB60,BJJB60,BJJB60,B02,BJJB60,BJJB60,BJJB60,BJJB60,BJJB60,BJJB60,BJJB60";
            string fldtbname2 = "BJJB6001,BJJB6029,BJJB6014,BJXB0271,BJJB6024,BJJB6025,BJJB6026,BJJB6028,BJJB6027,BJJB6030,BJJB6049";



            string[] arrfldcod = fldnew.Split(',');
            string[] arrfldtbname2 = fldtbname2.Split(',');
            string[] arrfldtbname = fldtbname.Split(',');
            // Needs at least eleven '§' parts. Fewer throw IndexOutOfRangeException inside the
            // loop, before any SQL runs.
            string[] arrfldcodvalue = fldcodvalue.Split('§');
            string[] oldValue = Old_CValue.Split('|');



            string islsql = "";
            string strsql = "";
            string logsql = "";
            for (int i = 0; i < arrfldcod.Length; i++)
            {
                // Only BJXB0271 lives in B02. A missing B02 row is inserted with ID 1 and the
                // value placed directly in BJXB0271. Other fields create or update the unit's
                // BJJB60 row.
                if (arrfldtbname[i].ToUpper() == "B02")
                {
                    islsql = "if not exists(select * from B02 where b00='{2}') begin insert into B02(ID,B00,BJXB0271) select 1,'{2}','{1}' end else begin update B02 set {0}='{1}' where b00='{2}' end;";
                }
                else
                {
                    islsql = "if not exists(select * from BJJB60 where b00='{2}') begin insert into BJJB60(B00,{0}) select '{2}','{1}' end else begin update BJJB60 set {0}='{1}' where b00='{2}' end;";
                }


                string islsql2 = string.Format(islsql, arrfldcod[i], SqlEscape((arrfldcodvalue[i] ?? "").Trim()), SqlEscape(dwid));
                strsql = (strsql == "") ? islsql2 : strsql + islsql2;
                // The log uses dwid as RecordID and prefixes the GUID with the field index. For
                // example, BJXB0271 is logged with OP_DIFF "3_" plus the GUID.
                logsql += InsertLog(dwid, (oldValue[i] ?? "").Trim(), (arrfldcodvalue[i] ?? "").Trim(), logdate, i + "_" + logflag);
            }

            if (strsql != "")
            {
                DataSource.ExecuteNonQuery(strsql);
            }
            if (logsql != "")
            {
                DataSource.ExecuteNonQuery(logsql);
            }

            // Re-reads with the same per-field batch as GetDanWeiInfo, always over the full
            // default field list.
            string sqlbase = "select top 1 replace({0},char(10),'<br/>'),replace({3},char(10),'<br/>'),{0} from {1} where b00='{2}';";


            strsql = "";
            for (int i = 0; i < arrfldcod.Length; i++)
            {
                string islsql2 = string.Format(sqlbase, arrfldcod[i], arrfldtbname[i], SqlEscape(dwid), arrfldtbname2[i]);
                strsql = (strsql == "") ? islsql2 : strsql + islsql2;

            }

            DataSet QRds = DataSource.ExecuteDataset(strsql);

            dt = new DataTable();
            DataColumn dc = new DataColumn("cvalue");
            dt.Columns.Add(dc);
            dc = new DataColumn("avalue");
            dt.Columns.Add(dc);
            dc = new DataColumn("evalue");
            dt.Columns.Add(dc);

            foreach (DataTable QRdt in QRds.Tables)
            {
                if (QRdt.Rows.Count > 0)
                {
                    DataRow QRdr = QRdt.Rows[0];
                    DataRow dr = dt.NewRow();
                    dr.ItemArray = new object[] { QRdr[0].ToString(), QRdr[1].ToString(), QRdr[2].ToString() };
                    dt.Rows.Add(dr);
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    dr.ItemArray = new object[] { "", "", "" };
                    dt.Rows.Add(dr);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns the insert statement without running it. Callers concatenate the statements and
        /// execute them as one batch.
        /// </summary>
        public string InsertLog(string RecordID, string OP_OLD, string OP_NEW, string LOG_DATE, string OP_DIFF)
        {
            HttpRequest Req = HttpContext.Current.Request;

            // 如果使用代理，获取真实IP   
            string sHostAddress = Req.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // Falls back from X-Forwarded-For to REMOTE_ADDR and then to UserHostAddress. The
            // header is stored exactly as received.
            if (string.IsNullOrEmpty(sHostAddress))
            {
                sHostAddress = Req.ServerVariables["REMOTE_ADDR"];//得到来访者的IP地址 
            }

            if (string.IsNullOrEmpty(sHostAddress))
            {
                sHostAddress = Req.UserHostAddress;
            }

            // Missing session entries become "" through string concatenation.
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            string userId = HttpContext.Current.Session["USER_ID"] + "";
            string systemId = HttpContext.Current.Session["SYSTEM_ID"] + "";
            string userNames = HttpContext.Current.Session["USER_NAME"] + "";


            // OP_TABLE is the fixed text 'S_BaseStatInfo' for every caller, including the unit
            // save, where RecordID is the unit id.
            string sql = "insert into bap_op_log(LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,OP_USER_ID,OP_USER_NAME,OP_OLD,OP_NEW,OP_CLASS,USERIP,nodeid,systemid,OP_DIFF) " +
            "select newid(), '{0}', 'database', 'update', 'data', 'S_BaseStatInfo','{1}', '{2}', '{3}', '{4}','{5}', 'SolraDex.Commons.BaseAction','{6}','{7}','{8}','{9}';";
            sql = string.Format(sql, SqlEscape(LOG_DATE), SqlEscape(RecordID), SqlEscape(userId), SqlEscape(userNames), SqlEscape(OP_OLD), SqlEscape(OP_NEW), SqlEscape(sHostAddress), SqlEscape(nodeid), SqlEscape(systemId), SqlEscape(OP_DIFF));
            return sql;
        }

        /// <summary>
        /// 获取单位考核信息
        /// </summary>
        /// <param name="DanweiID">单位ID</param>
        /// <returns></returns>
        private string GetKaohexinxi(string DanweiID)
        {
            string resu = "";
            string ping = "";
            string year = "";
            string name = "";
            try
            {
                // Takes the newest Niandu row for the unit. resu is built last, so any exception
                // returns "".
                string sql = " SELECT TOP 1 Examine_B01.* ,dbo.B01.B0104 FROM dbo.Examine_B01 LEFT JOIN dbo.B01 ON dbo.B01.B00 = Examine_B01.B00  WHERE Examine_B01.B00 = '" + SqlEscape(DanweiID) + "'  ORDER BY Niandu DESC";
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    // Strips trailing zeros and then a trailing dot, so "85.50" becomes "85.5" and
                    // "90.00" becomes "90".
                    ping = dt.Rows[0]["Pingjunfen"].ToString().TrimEnd('0').TrimEnd('.');
                    year = dt.Rows[0]["niandu"].ToString();
                    name = dt.Rows[0]["B0104"].ToString();
                    resu = year + "年" + name + "领导班子总体评价：" + ping + "分。";
                }
            }
            catch (System.Exception)
            {
                return resu;
            }
            return resu;
        }

        /// <summary>
        /// Doubles single quotes, so "a'b" becomes "a''b"; null becomes "".
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Maps each field to the value at its key's position. Keys must be upper case, because
        /// each field is upper-cased before the lookup. Any unknown field, including an empty one,
        /// makes the whole result null.
        /// </summary>
        private static string MapFieldList(string fields, string keys, string values)
        {
            string[] arrKey = keys.Split(',');
            string[] arrValue = values.Split(',');
            string[] arrField = fields.Split(',');
            for (int i = 0; i < arrField.Length; i++)
            {
                int idx = System.Array.IndexOf(arrKey, arrField[i].ToUpper());
                if (idx < 0)
                {
                    return null;
                }
                arrField[i] = arrValue[idx];
            }
            return string.Join(",", arrField);
        }

        /// <summary>
        /// Returns true only for a non-empty string made of letters, digits, underscores and
        /// commas. char.IsLetterOrDigit also accepts non-Latin letters.
        /// </summary>
        private static bool IsSafeFieldList(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (char ch in value)
            {
                if (!(char.IsLetterOrDigit(ch) || ch == '_' || ch == ','))
                {
                    return false;
                }
            }
            return true;
        }

        public JiBenQingKuang()
        {
        }
    }
}
