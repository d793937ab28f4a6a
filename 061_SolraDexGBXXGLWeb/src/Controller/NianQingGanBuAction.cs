/*
 * Handles one web request that carries comma-separated person ids plus shared form values. It
 * builds one NianQingGanBuOP per id, then dispatches on Op_Type to RenDing, ChuKu, Delete or
 * Check. The first three write to BJJA25, NQGB_LinXuan, A01_JB03_R and LOG_DataMove and return an
 * ExcuteResult. Check runs a chain of lookups per entry and returns the list as JSON with CanAdd
 * and Tips filled in. GetSgA00, used by RenDing and Check, maps an id read over the "DBConStrQY"
 * connection to an A00 in the default database. All SQL is built through FormatSql, and session
 * NODE_ID and USER_ID are copied into every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web.SessionState;
using System.Web;
using log4net;
using System.Data;
using SolraDex.ProxyServer.MessageRoute;
using NVelocity.Context;
using System.Web.Script.Serialization;
using SolraDex.DBLog.Web;
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Request action whose Execute parses the form into entries and forwards, with helpers for
    /// each operation and for code-to-text lookups used in the data log.
    /// </summary>
    public class NianQingGanBuAction : ezWeb.Controller.Action
    {
        /// <summary>
        /// Forwards to "success" for every operation except "check", which forwards to "check" with
        /// the JSON list. "search" and unknown Op_Type values do no work and put an empty
        /// ExcuteResult and an empty json string into the context.
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string fwdResult = "success";
            string json = "";
            // Concatenating with "" turns a missing session key into an empty string instead of
            // null.
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            string userid = HttpContext.Current.Session["USER_ID"] + "";
            string groupid = "";

            // A00s, A00_SGs, LaiYuans and RenDingLeiBies are per-entry lists that are split on
            // commas and indexed with the same i. A non-empty list must therefore have at least as
            // many items as A00s, or the indexing throws IndexOutOfRangeException. All other
            // parameters apply unchanged to every entry.
            string paramA00 = request["A00s"] == null ? "" : request["A00s"].ToString();
            string paramA00_SG = request["A00_SGs"] == null ? "" : request["A00_SGs"].ToString();
            string paramOp_Type = request["Op_Type"] == null ? "" : request["Op_Type"].ToString();
            string paramLaiYuan = request["LaiYuans"] == null ? "" : request["LaiYuans"].ToString();
            string paramRenDingLeiBie = request["RenDingLeiBies"] == null ? "" : request["RenDingLeiBies"].ToString();
            string paramGanBuLaiYuan = request["GanBuLaiYuan"] == null ? "" : request["GanBuLaiYuan"].ToString();
            string paramRenDingShiJian = request["RenDingShiJian"] == null ? "" : request["RenDingShiJian"].ToString();
            string paramRenDingDanWei = request["RenDingDanWei"] == null ? "" : request["RenDingDanWei"].ToString();
            string paramIsZhuanYeJiShuRenCai = request["IsZhuanYeJiShuRenCai"] == null ? "" : request["IsZhuanYeJiShuRenCai"].ToString();
            string paramIsXuanDiaoSheng = request["IsXuanDiaoSheng"] == null ? "" : request["IsXuanDiaoSheng"].ToString();
            string paramLuYongNianFen = request["LuYongNianFen"] == null ? "" : request["LuYongNianFen"].ToString();
            string paramShuXiLingYu = request["ShuXiLingYu"] == null ? "" : request["ShuXiLingYu"].ToString();
            string paramShuXiLingYuBuChong = request["ShuXiLingYuBuChong"] == null ? "" : request["ShuXiLingYuBuChong"].ToString();
            string paramPeiYangFangXiang = request["PeiYangFangXiang"] == null ? "" : request["PeiYangFangXiang"].ToString();
            string paramPeiYangFangXiangBuChong = request["PeiYangFangXiangBuChong"] == null ? "" : request["PeiYangFangXiangBuChong"].ToString();
            string paramPeiYangCuoShi = request["PeiYangCuoShi"] == null ? "" : request["PeiYangCuoShi"].ToString();
            string paramPeiYangCuoShiBuChong = request["PeiYangCuoShiBuChong"] == null ? "" : request["PeiYangCuoShiBuChong"].ToString();
            string paramNengLiTeDian = request["NengLiTeDian"] == null ? "" : request["NengLiTeDian"].ToString();
            string paramNengLiTeDianBuChong = request["NengLiTeDianBuChong"] == null ? "" : request["NengLiTeDianBuChong"].ToString();
            string paramZhuYaoPingJia = request["ZhuYaoPingJia"] == null ? "" : request["ZhuYaoPingJia"].ToString();
            string paramBeiZhu = request["BeiZhu"] == null ? "" : request["BeiZhu"].ToString();
            string paramChuKuYuanYin = request["ChuKuYuanYin"] == null ? "" : request["ChuKuYuanYin"].ToString();
            string paramChuKuShiJian = request["ChuKuShiJian"] == null ? "" : request["ChuKuShiJian"].ToString();
            string paramChuKuYuanYinBuChong = request["ChuKuYuanYinBuChong"] == null ? "" : request["ChuKuYuanYinBuChong"].ToString();

            // The first groupid of the session user is copied into every entry and later written
            // to NQGB_LinXuan.GroupID and passed to the Check queries.
            groupid = DataSource.ExecuteScalar(FormatSql("select top 1 groupid from bap_user where user_id='{0}'", userid)).ToString();
            List<NianQingGanBuOP> list_op = new List<NianQingGanBuOP>();
            // The entry count is the number of comma-separated items in A00s. An empty A00s still
            // splits into one empty string, so one entry with A00 "" is built.
            for (int i = 0; i < paramA00.Split(',').Length; i++)
            {
                NianQingGanBuOP model = new NianQingGanBuOP();
                model.nodeid = nodeid;
                model.userid = userid;
                model.groupid = groupid;
                model.A00 = paramA00.Split(',')[i];
                // With no A00_SGs supplied, A00_SG starts equal to A00. RenDing and Check may
                // overwrite it later through GetSgA00.
                if (paramA00_SG == "")
                {
                    model.A00_SG = model.A00;
                }
                else
                {
                    model.A00_SG = paramA00_SG.Split(',')[i];
                }
                model.Op_Type = paramOp_Type;
                // When LaiYuans or RenDingLeiBies is empty the field stays null, so the later
                // equality tests against "2", "300" and "1000" are all false for that entry.
                if (paramLaiYuan != string.Empty)
                {
                    model.LaiYuan = paramLaiYuan.Split(',')[i];
                }
                if (paramRenDingLeiBie != string.Empty)
                {
                    model.RenDingLeiBie = paramRenDingLeiBie.Split(',')[i];
                }
                model.GanBuLaiYuan = paramGanBuLaiYuan;
                if (paramRenDingShiJian != string.Empty)
                {
                    // Turns a year.month value into a full date, e.g. "2015.06" becomes
                    // "2015-06-01". An already dashed "2015-06" gives the same result.
                    model.RenDingShiJian = paramRenDingShiJian.Replace(".", "-") + "-01";
                }
                else
                {
                    model.RenDingShiJian = "";
                }
                model.RenDingDanWei = paramRenDingDanWei;
                model.IsZhuanYeJiShuRenCai = paramIsZhuanYeJiShuRenCai;
                model.IsXuanDiaoSheng = paramIsXuanDiaoSheng;
                model.LuYongNianFen = paramLuYongNianFen;
                model.ShuXiLingYu = paramShuXiLingYu;
                model.ShuXiLingYuBuChong = paramShuXiLingYuBuChong;
                model.PeiYangFangXiang = paramPeiYangFangXiang;
                model.PeiYangCuoShiBuChong = paramPeiYangCuoShiBuChong;
                model.PeiYangCuoShi = paramPeiYangCuoShi;
                model.PeiYangFangXiangBuChong = paramPeiYangFangXiangBuChong;
                model.NengLiTeDian = paramNengLiTeDian;
                model.NengLiTeDianBuChong = paramNengLiTeDianBuChong;
                model.ZhuYaoPingJia = paramZhuYaoPingJia;
                model.ChuKuYuanYin = paramChuKuYuanYin;
                // Unlike RenDingShiJian, an empty ChuKuShiJian leaves the field null. FormatSql
                // then passes null on, and string.Format renders it as an empty literal in the
                // ChuKu update.
                if (paramChuKuShiJian != string.Empty)
                {
                    model.ChuKuShiJian = paramChuKuShiJian.Replace(".", "-") + "-01";
                }
                model.ChuKuYuanYinBuChong = paramChuKuYuanYinBuChong;
                list_op.Add(model);
            }
            ExcuteResult er = new ExcuteResult();
            // Matching is case-insensitive because Op_Type is lowered first. Op_Type is shared by
            // all entries, so one request performs one kind of operation on the whole list.
            switch (paramOp_Type.ToLower())
            {
                case "search":
                    break;
                case "rending":
                    er = RenDing(list_op);
                    break;
                case "chuku":
                    er = ChuKu(list_op);
                    break;
                case "delete":
                    er = Delete(list_op);
                    break;
                case "check":
                    json = Check(list_op);
                    fwdResult = "check";
                    break;
            }
            // Both keys are always set, so the view sees an empty ExcuteResult or empty json
            // string for operations that did not fill them.
            form.Ctx.Put("result", er);
            form.Ctx.Put("list_op", json);
            return mapping.FindForward(fwdResult);
        }
        #region 方法

        /// <summary>
        /// Doubles every single quote in each argument, e.g. "O'Neil" becomes "O''Neil", so a value
        /// stays inside the quoted literal it is placed in. This only holds for placeholders
        /// written inside quotes in the template. A repeated placeholder such as {0} receives the
        /// same escaped value each time, and a null argument is rendered by string.Format as an
        /// empty string.
        /// </summary>
        private static string FormatSql(string sql, params string[] values)
        {
            object[] args = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                args[i] = values[i] == null ? null : values[i].Replace("'", "''");
            }
            return string.Format(sql, args);
        }

        /// <summary>
        /// For each entry, builds an ordered batch: insert the BJJA25 row, optionally refresh
        /// A01_JB03_R, copy the row into NQGB_LinXuan, then run synbjja25. The batch and the data
        /// log run only when isSDataMove holds. IsOk is true only if no entry set Detail; a failed
        /// send marks the whole call as failed but later entries are still processed. An exception
        /// stops the loop and leaves earlier entries written.
        /// </summary>
        public ExcuteResult RenDing(List<NianQingGanBuOP> list_op)
        {
            ExcuteResult er = new ExcuteResult();
            try
            {
                string sql = "";
                foreach (NianQingGanBuOP op in list_op)
                {
                    ArrayList list_sql = new ArrayList();
                    // A fresh RecordID per entry links the BJJA25 row, its NQGB_LinXuan copy,
                    // which is selected by RecordID, and the data-log record key.
                    string RecordID = Guid.NewGuid().ToString();
                    //如果是市管干部
                    bool isSDataMove = true;
                    if(op.RenDingLeiBie == "1000" && op.LaiYuan == "2")
                    {
                        // Overwrites any request-supplied A00_SG; every following statement for
                        // this entry, including the BJJA25 insert, uses the mapped value.
                        op.A00_SG = GetSgA00(op);
                        // Inserts a LOG_DataMove row when none exists for the a00_sg, a00_qy and
                        // type triple. Otherwise it sets isupdate to '1' on rows matching only
                        // a00_sg and type. This runs on its own, before DealData and outside the
                        // batch, so it persists even when the send then fails.
                        sql = @"if not exists(select * from log_DataMove where a00_sg='{0}' and a00_qy='{1}' and type='{2}') begin insert into dbo.LOG_DataMove ( rid , updatetime , a00_sg ,a00_qy ,isupdate,issuccess,type) select newid(),getdate(),'{0}','{1}','1','1','{2}' end else begin update dbo.LOG_DataMove set isupdate = '1' where a00_sg='{0}' and type='{2}' end;";
                        sql = FormatSql(sql,op.A00_SG,op.A00 , op.RenDingLeiBie);
                        DataSource.ExecuteNonQuery(sql);

                        //数据发送
                        MessageEntity message = new MessageEntity();
                        // The DealData result decides whether the batch and the log below run for
                        // this entry.
                        isSDataMove = message.DealData(op.A00, op.A00_SG, op.RenDingLeiBie);
                    }
                    #region 写入比较
                    //先写入，再写入日志快照
                    sql = "insert into dbo.BJJA25( RecordID,A00 ,ID ,BJJA2501 ,BJJA2502 ,BJJA2503 ,BJJA2504 ,BJJA2505 ,BJJA2506,BJJA2508,BJJA2509,BJJA2512,BJJA2505D,BJJA2506D,BJJA2513,BJJA2515,BJJA2514,BJJA2516,BJJA2516C) select '{9}','{0}',(select isnull(max(id),'0')+1 from dbo.BJJA25 where A00='{0}'),'{1}',case '{2}' when '' then null else '{2}' end,'{3}','{4}','{5}','{6}','{7}','{8}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}';";
                    sql = FormatSql(sql, op.A00_SG, op.RenDingLeiBie, op.RenDingShiJian, op.RenDingDanWei, op.GanBuLaiYuan, op.PeiYangFangXiang, op.PeiYangCuoShi,op.IsXuanDiaoSheng, op.LuYongNianFen, RecordID, op.ZhuYaoPingJia, op.PeiYangFangXiangBuChong, op.PeiYangCuoShiBuChong, op.NengLiTeDianBuChong, op.IsZhuanYeJiShuRenCai, op.NengLiTeDian, op.ShuXiLingYu, op.ShuXiLingYuBuChong);
                    list_sql.Add(sql);
                    //后备人才库
                    if (op.RenDingLeiBie == "300" || op.RenDingLeiBie == "1000")
                    {
                        sql = "delete from dbo.A01_JB03_R where a00 in (select sp from dbo.Common_split('{0}',',')) and Dmcod='61' ;insert into dbo.A01_JB03_R  ( RID, A00, Dmcod, NodeID ) select newid(),'{0}','61','{1}'";
                        sql = FormatSql(sql, op.A00_SG, op.nodeid);
                        list_sql.Add(sql);
                    }
                    // Reads the BJJA25 row just inserted by RecordID, so it must stay after that
                    // insert in the list. BJJA2507 and BJJA2511 are copied as stored there.
                    sql = "insert into dbo.NQGB_LinXuan( RecordID ,A00 ,BJJA2501 ,BJJA2507 ,LaiYuan ,BJJA2511 ,RuKu_UserID ,RuKu_Time,GroupID) select RecordID,A00,BJJA2501,BJJA2507,'{1}',BJJA2511,'{2}',getdate(),'{3}' from dbo.BJJA25 where RecordID='{0}'";
                    sql = FormatSql(sql, RecordID,op.LaiYuan,op.userid,op.groupid);
                    list_sql.Add(sql);
                    //同步
                    sql = "exec synbjja25 @A00='{0}';";
                    sql = FormatSql(sql, op.A00_SG);
                    list_sql.Add(sql);
                    if (isSDataMove)
                    {
                        // The list is executed in the order it was built, which the RecordID copy
                        // depends on.
                        DataSource.ExecuteNonQueryLst(list_sql); 
                    }
                    else
                    {
                        er.Detail = "数据发送失败。";
                    }
                    //写入日志【在日志表里加主键】
                    if (isSDataMove)
                    {
                        string NewString = "";
                        string OldString = "";
                        // Each coded field appears twice, as display text from GetDmcptByDmcod and
                        // as the raw code under a _hidden key. The placeholder numbers again
                        // differ from field order; for example, BJJA2515 takes {19}, which is
                        // IsZhuanYeJiShuRenCai in the argument list below.
                        string FormatString = "BJJA2501,{0};BJJA2515,{19};BJJA2508,{13};BJJA2509,{14};BJJA2501_hidden,{1};BJJA2502,{2};BJJA2503,{3};BJJA2503_hidden,{4};BJJA2504,{5};BJJA2504_hidden,{6};BJJA2516,{20};BJJA2516_hidden,{21};BJJA2505,{7};BJJA2505_hidden,{8};BJJA2505D,{9};BJJA2506,{10};BJJA2506_hidden,{11};BJJA2506D,{12};BJJA2514,{17};BJJA2514_hidden,{18};BJJA2513,{16};BJJA2512,{15};BJJA2516C,{22}";
                        // The old snapshot is every field blank, so the log records a change from
                        // empty to the new values. The two strings differ unless every new value
                        // is empty.
                        OldString = string.Format(FormatString, "", "", "","","", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
                        // RenDingShiJian is cut to ten characters, e.g. "2015-06-01", for the log.
                        // GetDmcptByDmcod trims its arguments, so every code passed here must be
                        // non-null. If RenDingLeiBies was empty, RenDingLeiBie is null, and the
                        // resulting exception is caught below as a failed call.
                        NewString = string.Format(FormatString,GetDmcptByDmcod("BJ251",op.RenDingLeiBie),op.RenDingLeiBie,op.RenDingShiJian.Length>10?op.RenDingShiJian.Substring(0,10):op.RenDingShiJian,GetDmcptByDmcod("ZB02",op.RenDingDanWei),op.RenDingDanWei,GetDmcptByDmcod("BJ252",op.GanBuLaiYuan), op.GanBuLaiYuan, GetDmcptByDmcod("BJ259",op.PeiYangFangXiang), op.PeiYangFangXiang, op.PeiYangFangXiangBuChong, GetDmcptByDmcod("BJ112A",op.PeiYangCuoShi), op.PeiYangCuoShi, op.PeiYangCuoShiBuChong, op.IsXuanDiaoSheng, op.LuYongNianFen,op.ZhuYaoPingJia, op.NengLiTeDianBuChong, GetDmcptByDmcod("BJ262",op.NengLiTeDian),op.NengLiTeDian,op.IsZhuanYeJiShuRenCai, GetDmcptByDmcod("BJ258",op.ShuXiLingYu), op.ShuXiLingYu, op.ShuXiLingYuBuChong);
                        if (OldString != NewString)
                        {
                            CommonLog log = new CommonLog();
                            ezWeb.Log.DataEntity dataEntity = null;
                            // The modification record is keyed by the new RecordID against table
                            // name "BJJA25".
                            dataEntity = new ezWeb.Log.DataEntity(NewString, OldString, "BJJA25", ezWeb.Log.DataOpType.Modify, RecordID);
                            dataEntity.OP_TYPE = "data";
                            dataEntity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                            dataEntity.USERIP = GetIP();
                            log.DataModify(dataEntity);
                        }
                    }
                    #endregion
                    
                }
                // Detail is only written by a failed send inside the loop, so an empty Detail
                // means every entry was sent.
                er.IsOk = string.IsNullOrEmpty(er.Detail);
            }
            catch(Exception e)
            {
                er.IsOk = false;
                er.Detail = e.Message;
            }
            return er;
        }
        /// <summary>
        /// Resolves a comma-separated list of codes to their display texts joined with "、" in
        /// inpfrq order. For example, codes "01,03" whose dmcpt values are A and C give "A、C". for
        /// xml path('') returns the concatenation as a single value in the first cell. A blank
        /// table or code returns "". A null argument throws on Trim. strTable is placed into the
        /// SQL unquoted and must be a plain table name; the callers here pass fixed names.
        /// </summary>
        public string GetDmcptByDmcod(string strTable, string strDmcod)
        {
            string result = "";
            if (!string.IsNullOrEmpty(strTable.Trim()) && !string.IsNullOrEmpty(strDmcod.Trim()))
            {
                string strSql = " select dmcpt+'、' from " + strTable + " where dmcod in (select sp from dbo.common_split( '" + strDmcod.Replace("'", "''") + "' ,',')) order by inpfrq for xml path('')";
                DataTable dt = DataSource.ExecuteQuery(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = dt.Rows[0][0].ToString();
                    // Every item carries a trailing separator, so the last one is removed.
                    if (result.EndsWith("、"))
                    {
                        result = result.Substring(0, result.Length - 1);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// For each entry, closes the active BJJA25 row (BJJA2599='1') of A00 with the out date,
        /// reason and supplement and runs synbjja25. It then copies the reason into the linked
        /// NQGB_LinXuan row with the user and time and logs the change. IsOk is true whenever no
        /// exception occurred, even if no row matched. An exception stops the loop and keeps what
        /// earlier entries wrote.
        /// </summary>
        public ExcuteResult ChuKu(List<NianQingGanBuOP> list_op)
        {
            ExcuteResult er = new ExcuteResult();
            try
            {
                string sql = "";
                foreach (NianQingGanBuOP op in list_op)
                {
                    sql = "update dbo.BJJA25 set BJJA2510 ='{1}',BJJA2511='{2}',BJJA2511C='{3}' where a00 ='{0}' and BJJA2599='1';exec synbjja25 @A00='{0}';";
                    sql = FormatSql(sql, op.A00, op.ChuKuShiJian, op.ChuKuYuanYin, op.ChuKuYuanYinBuChong);
                    DataSource.ExecuteNonQuery(sql);

                    // Must follow the BJJA25 update because it copies BJJA2511 from that row,
                    // joined on RecordID.
                    sql = "update a set a.BJJA2511=b.BJJA2511,a.ChuKu_UserID='{1}',a.ChuKu_Time=getdate() from NQGB_LinXuan a inner join dbo.BJJA25 b on a.RecordID = b.RecordID and b.A00 = '{0}' and BJJA2599='1'";
                    sql = FormatSql(sql,op.A00,op.userid);
                    DataSource.ExecuteNonQuery(sql);

                    #region 写入日志
                    //获取出库后信息
                    string NewString = "";
                    string OldString = "";
                    // As in RenDing, the old snapshot is blank, so the log records the out values
                    // as new. This record is keyed by A00 rather than by a RecordID.
                    string FormatString = "BJJA2510,{0};BJJA2511,{1};BJJA2511_hidden,{2};BJJA2511C,{3}";
                    OldString = string.Format(FormatString,"","","","");
                    NewString = string.Format(FormatString,op.ChuKuShiJian, GetDmcptByDmcod("BJ255",op.ChuKuYuanYin),op.ChuKuYuanYin,op.ChuKuYuanYinBuChong);
                    if (OldString != NewString)
                    {
                        CommonLog log = new CommonLog();
                        ezWeb.Log.DataEntity dataEntity = null;
                        dataEntity = new ezWeb.Log.DataEntity(NewString, OldString, "BJJA25", ezWeb.Log.DataOpType.Modify, op.A00);
                        dataEntity.OP_TYPE = "data";
                        dataEntity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                        dataEntity.USERIP = GetIP();
                        log.DataModify(dataEntity);
                    }

                    #endregion

                    //市管干部出库
                    if (op.RenDingLeiBie == "1000" && op.LaiYuan == "2")
                    {
                        // Resets isupdate to '0' only when the active BJJA25 row of A00_SG now has
                        // a non-empty BJJA2511, which the first update in this loop provides. Note
                        // that the BJJA25 update above matched on A00 while this check uses
                        // A00_SG.
                        sql = "if exists(select * FROM dbo.BJJA25 where A00='{0}' AND BJJA2599='1' and isnull(BJJA2511,'')<>'') begin update dbo.LOG_DataMove set isupdate = '0' where a00_sg='{0}' and type='{1}' end";
                        sql = FormatSql(sql,op.A00_SG, op.RenDingLeiBie);
                        DataSource.ExecuteNonQuery(sql);
                    }
                }
                er.IsOk = true;
            }
            catch (Exception e)
            {
                er.IsOk = false;
                er.Detail = e.Message;
            }
            return er;
        }
        /// <summary>
        /// For each entry, the NQGB_LinXuan rows linked to the active BJJA25 row are marked deleted
        /// with user and time before that BJJA25 row is removed. Reversing the two steps would
        /// leave the join with nothing to match. The Dmcod '61' row in A01_JB03_R is removed for
        /// RenDingLeiBie "300", or "1000" with LaiYuan "2". IsOk follows the same rule as in ChuKu.
        /// </summary>
        public ExcuteResult Delete(List<NianQingGanBuOP> list_op)
        {
            ExcuteResult er = new ExcuteResult();
            try
            {
                string sql = "";
                foreach (NianQingGanBuOP op in list_op)
                {

                    sql = "update a set a.ShanChu_UserID='{1}',a.ShanChu_Time=getdate(),IsDelete='1' from NQGB_LinXuan a inner join dbo.BJJA25 b on a.RecordID = b.RecordID and b.A00 = '{0}' and BJJA2599='1'";
                    sql = FormatSql(sql,op.A00,op.userid);
                    DataSource.ExecuteNonQuery(sql);
                    
                    sql = "delete from BJJA25 where a00 ='{0}' and BJJA2599='1'";
                    sql = FormatSql(sql, op.A00, "09");
                    DataSource.ExecuteNonQuery(sql);

                    //后备人才库
                    if (op.RenDingLeiBie == "300" || (op.RenDingLeiBie == "1000" &&  op.LaiYuan == "2"))
                    {
                        sql = "delete from A01_JB03_R where a00 ='{0}' and dmcod='61'";
                        sql = FormatSql(sql,op.A00);
                        DataSource.ExecuteNonQuery(sql);
                    }
                }
                er.IsOk = true;
            }
            catch (Exception e)
            {
                er.IsOk = false;
                er.Detail = e.Message;
            }
            return er;
        }
        /// <summary>
        /// Fills CanAdd and Tips for each entry and returns the whole list as JSON. Only LaiYuan
        /// "2" entries go through the lookups; any other entry ends with CanAdd true and empty
        /// Tips. An exception is swallowed: the entries not yet reached keep their defaults (CanAdd
        /// false, Tips null), and the JSON is still returned.
        /// </summary>
        public string Check(List<NianQingGanBuOP> list_op)
        {
            try
            {
                #region
                foreach (NianQingGanBuOP model in list_op)
                {
                    // canAdd mirrors model.CanAdd. Each failed check sets both, and later checks
                    // test canAdd first, so Tips keeps the first failure's message.
                    bool canAdd = true;
                    //刚配备  存储状态--是否在库
                    bool isInDb = false;
                    model.Tips = "";
                    //企业人员
                    if (model.LaiYuan == "2")
                    {
                        string id = model.A00;
                        //查询身份证号
                        string sql1 = @"select top 1 A0184,replace(A0101,' ','') as A0101 from a01 where a00 ='{0}'";
                        string idcard = "";
                        // The id card is read over the "DBConStrQY" connection, while the queries
                        // without a connection name run against the default database.
                        DataTable dt1 = DataSource.ExecuteQuery(FormatSql(sql1, id), "DBConStrQY");
                        if (dt1.Rows.Count > 0)
                        {
                            idcard = dt1.Rows[0]["a0184"].ToString();
                        }
                        //获取身份证号对应的SGA00（GBXXGL库）
                        if (canAdd)
                        {
                            // No source row, or an empty id card, blocks the entry. A00_SG is then
                            // left as it came from the request.
                            if (idcard == "")
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "身份证号为空，不能认定。";
                            }
                            else
                            {
                                model.A00_SG = GetSgA00(model);
                            }
                        }
                        //是否迁移GBXXGL库
                        string sql = @"select top 1 * from A01 where A01.A00='{0}' AND A01.BJXA0109='1' and a00 not in (SELECT a.A00 FROM dbo.BJJA23 a inner join JB004 b on a.BJJA2387 = b.Dmcod and b.IsDefaut='1' inner join HBGB_ZhuGuan_ChenBao_R c on c.a00 = a.A00 )";
                        sql = FormatSql(sql, model.A00_SG);
                        DataTable p = DataSource.ExecuteQuery(sql);
                        if (p.Rows.Count > 0)
                        {
                            isInDb = true;
                        }
                        // For a person not yet in the default database, the managing unit is
                        // looked up in the source database. The node link is used first and must
                        // give exactly one row; otherwise the first unit reached through A0157B is
                        // taken. An empty result blocks the entry.
                        if (canAdd && !isInDb)
                        {
                            //相关人员管理单位，判断在不在其权限中
                            //市管库主管单位
                            string mainB00 = "";
                            string sqlWorkUnit = "SELECT c.B00,c.RenDingDanWei FROM dbo.A01 a inner join dbo.A01_Node_R b on a.A00=b.A00 and b.PK='1' inner join dbo.NQGB_B01_NODE_R c on b.NodeID = c.NodeID and c.PK='1'  where a.A00 = '{0}'";
                            sqlWorkUnit = FormatSql(sqlWorkUnit, model.A00);
                            DataTable dt2 = DataSource.ExecuteQuery(sqlWorkUnit, "DBConStrQY");
                            if (dt2.Rows.Count == 1)
                            {
                                mainB00 = dt2.Rows[0]["B00"] + "";
                            }
                            else
                            {
                                sqlWorkUnit = @"select top 1 c.B00,c.RenDingDanWei from A01 a inner join B01_Node_R b on a.A0157B = b.B00 and b.PK = 1 inner join NQGB_B01_NODE_R c on c.NodeID = b.NodeID and c.PK = '1' where A00 = '{0}'";
                                sqlWorkUnit = FormatSql(sqlWorkUnit, model.A00);
                                dt2 = DataSource.ExecuteQuery(sqlWorkUnit, "DBConStrQY");
                                if (dt2.Rows.Count > 0)
                                {
                                    mainB00 = dt2.Rows[0]["B00"] + "";
                                }
                            }
                            if (mainB00 != "")
                            {
                                // The unit-edit-right SQL is embedded as a subquery. The entry is
                                // blocked unless the managing unit B00 appears in it.
                                string sql2 = UserRight.GetUnitEditRight();
                                sqlWorkUnit = "select a.B00 from B01 a inner join ({1}) t on a.B00 = t.b00 where a.B00 in ('{0}')";
                                sqlWorkUnit = string.Format(sqlWorkUnit, mainB00.Replace("'", "''"), sql2);
                                DataTable dt3 = DataSource.ExecuteQuery(sqlWorkUnit);
                                if (dt3.Rows.Count == 0)
                                {
                                    canAdd = false;
                                    model.CanAdd = false;
                                    model.Tips = "不是本处室联系单位人员。";
                                }
                            }
                            else
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "主管单位为空，不能认定。";
                            }
                        }
                        //继续判断单位权限
                        if (canAdd && isInDb)
                        {
                            sql = @"select * from A01 inner join A01_JB01_R on A01.A00 = A01_JB01_R.A00 inner join (" + UserRight.GetPersonEditRight() + ") ur on ur.a00 = a01.a00 inner join (" + UserRight.GetJB01EditRight() + ") JB01_Right on JB01_Right.dmcod=A01_JB01_R.dmcod where A01.A00='{0}' ";
                            sql = FormatSql(sql,model.A00_SG, model.groupid);

                            DataTable dt = DataSource.ExecuteQuery(sql);
                            if (dt.Rows.Count == 0)
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "不是本处室联系单位人员。";
                            }
                        }
                        //子集是否锁库
                        if (canAdd && isInDb)
                        {
                            string sqlRMB = "SELECT * FROM dbo.BJJA25  where a00 ='{0}' and BJJA2599='1' and isnull(bjja2511,'')=''";
                            sqlRMB = FormatSql(sqlRMB, model.A00_SG);
                            DataTable dtRMB = DataSource.ExecuteQuery(sqlRMB);
                            if (dtRMB.Rows.Count > 0)
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "已经认定为“优秀年轻干部”，不能再次认定。";
                            }
                        }
                        //挂职锻炼锁库/调整不可编辑
                        if (canAdd && isInDb)
                        {
                            string sqlHuAZhuan = "select distinct a00 as a00 from A01_JB01_HuaZhuan_R  where A01_JB01_HuaZhuan_R.status = 1 and A01_JB01_HuaZhuan_R.A00 = '{0}' and dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.GetCurDate();";
                            sqlHuAZhuan = FormatSql(sqlHuAZhuan,model.A00_SG);
                            DataTable dtHuAZhuan = DataSource.ExecuteQuery(sqlHuAZhuan);
                            if (dtHuAZhuan.Rows.Count > 0)
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "为避免数据被覆盖，请以市管库为据。";
                            }
                        }
                        if (canAdd && isInDb)
                        {
                            string sqlGZLG = @"SELECT a.A00 from dbo.A01 a inner join dbo.BJQE05 b on a.A00 = b.A00 inner join dbo.BJQEDutyFlow c on b.RECORDID = c.RecordID where c.IsEnd='0' and a.A00='{0}';";
                            sqlGZLG = FormatSql(sqlGZLG, model.A00_SG);
                            DataTable dtGZLG = DataSource.ExecuteQuery(sqlGZLG);
                            if (dtGZLG.Rows.Count > 0)
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "为避免数据被覆盖，请以市管库为据。";
                            }
                        }
                        if (canAdd && isInDb)
                        {
                            string sqlHRC = @"SELECT * FROM  dbo.A01_JB03_R where Dmcod in ('01','02','05','57','51','03','52')  and a00='{0}' and NodeID='{1}'";
                            sqlHRC = FormatSql(sqlHRC,model.A00_SG,model.nodeid);
                            DataTable dtHRC = DataSource.ExecuteQuery(sqlHRC);
                            if (dtHRC.Rows.Count > 0)
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "为避免数据被覆盖，请以市管库为据。";
                            }
                        }
                        if (canAdd && isInDb)
                        {
                            string sqlLD = @"select * FROM A05 a where A00='{0}' and BJXA0501 = '1' and A0501B in ('0101','0102','0111','0112','0121','0122')";
                            sqlLD = FormatSql(sqlLD, model.A00_SG);
                            DataTable dtLD = DataSource.ExecuteQuery(sqlLD);
                            if (dtLD.Rows.Count > 0)
                            {
                                canAdd = false;
                                model.CanAdd = false;
                                model.Tips = "为避免数据被覆盖，请以市管库为据。";
                            }
                        }
                        // Reached only when every check for an existing person passed, so the
                        // flags and Tips are reset to the passing state.
                        if (canAdd && isInDb)
                        {
                            canAdd = true;
                            model.CanAdd = true;
                            model.Tips = "";
                        }
                    }
                    if (canAdd)
                    {
                        model.CanAdd = true;
                        if (model.Tips == string.Empty)
                        {
                            model.Tips = "";
                        }
                    }
                }
                #endregion
            }
            catch(Exception)
            {

            }
            // JavaScriptSerializer writes the public fields of each NianQingGanBuOP, so the client
            // receives CanAdd, Tips and the possibly remapped A00_SG.
            JavaScriptSerializer jss = new JavaScriptSerializer();
            return jss.Serialize(list_op);
        }
        /// <summary>
        /// Maps a source A00 to the A00 to use in the default database; when LaiYuan is not "2",
        /// A00 is returned unchanged. Candidates are default-database rows with the same id card
        /// and space-stripped name, BJXA0109='1', and outside the excluded BJJA23 set. With no
        /// candidate the source A00 is kept, and with one it is used. With several, they are
        /// narrowed by edit rights: none keeps the source A00, one is used, and several take the
        /// one most recently found in BAP_OP_LOG, or "" when none is logged.
        /// </summary>
        public string GetSgA00(NianQingGanBuOP op)
        {
            string newA00 = op.A00;
            string r27id = op.A00;
            bool isInDb = false;
            if (op.LaiYuan == "2")
            {
                string sql1 = @"select top 1 A0184,replace(A0101,' ','') as A0101 from A01 where a00 ='{0}'";
                string idcard = "";
                string name = "";
                DataTable dt1 = DataSource.ExecuteQuery(FormatSql(sql1, r27id), "DBConStrQY");
                if (dt1.Rows.Count > 0)
                {
                    idcard = dt1.Rows[0]["a0184"].ToString();
                    // Both full-width and ordinary spaces are removed from the source name, while
                    // the default-database side strips only ordinary spaces in SQL.
                    name = dt1.Rows[0]["A0101"].ToString().Replace("　", "").Replace(" ", "");
                }
                //获取身份证号对应的SGA00（GBXXGL库）
                string sql = @"select top 1 * from A01 where A01.A0184='{0}' and replace(A01.A0101,' ','')='{1}' AND A01.BJXA0109='1' and a00 not in (SELECT a.A00 FROM dbo.BJJA23 a inner join JB004 b on a.BJJA2387 = b.Dmcod and b.IsDefaut='1' inner join HBGB_ZhuGuan_ChenBao_R c on c.a00 = a.A00 )";
                sql = FormatSql(sql, idcard, name);
                DataTable dt = DataSource.ExecuteQuery(sql);
                //身份证号，姓名
                if (dt.Rows.Count > 0)
                {
                    isInDb = true;
                }
                #region
                if (!isInDb)
                {
                    newA00 = r27id;
                }
                if (isInDb && dt.Rows.Count == 1)
                {
                    newA00 = dt.Rows[0]["A00"].ToString();
                }
                else if (isInDb && dt.Rows.Count > 1)
                {
                    sql = @"select distinct A01.A00 from A01 inner join A01_JB01_R on A01.A00 = A01_JB01_R.A00 inner join (" + UserRight.GetPersonEditRight() + ") ur on ur.a00 = a01.a00 inner join (" + UserRight.GetJB01EditRight() + ") JB01_Right on JB01_Right.dmcod=A01_JB01_R.dmcod where A01.A0184='{0}' and replace(A01.A0101,' ','')='{1}' AND A01.BJXA0109='1';";
                    DataTable dtRight = DataSource.ExecuteQuery(FormatSql(sql, idcard, name));
                    if (dtRight.Rows.Count == 0)
                    {
                        newA00 = r27id;
                    }
                    //判断A0184+A0101是否在SGA00具有权限
                    else if (dtRight.Rows.Count == 1)
                    {
                        newA00 = dtRight.Rows[0]["A00"].ToString();
                    }
                    else if (dtRight.Rows.Count > 1)
                    {
                        string A00list = "";
                        foreach (DataRow dr in dtRight.Rows)
                        {
                            // Builds a comma-joined candidate list, with a trailing comma, for
                            // Common_split.
                            A00list += dr["A00"].ToString() + ",";
                        }
                        //取del日志
                        newA00 = DataSource.ExecuteScalar(FormatSql("SELECT top 1 OP_PK_VALUE FROM  dbo.BAP_OP_LOG where OP_PK_VALUE in (select sp from dbo.Common_split('{0}',','))  order by LOG_DATE desc", A00list)) + "";
                    }
                }
                #endregion
                sql = "select replace(A0101,' ','') AS A0101,A0184 from A01 where A00='{0}'";
                sql = FormatSql(sql, newA00);
                DataTable dt5 = DataSource.ExecuteQuery(sql);
                string sql1s = "SELECT a.A00 FROM dbo.BJJA23 a inner join JB004 b on a.BJJA2387 = b.Dmcod and b.IsDefaut='1' inner join HBGB_ZhuGuan_ChenBao_R c on c.a00 = a.A00 where a.a00 = '{0}'";
                sql1s = FormatSql(sql1s, newA00);
                DataTable dt6 = DataSource.ExecuteQuery(sql1s);
                if (dt5.Rows.Count > 0)
                {
                    string newName = dt5.Rows[0]["A0101"].ToString();
                    string newIdCard = dt5.Rows[0]["A0184"].ToString();
                    // A new Guid is returned when the chosen row differs in both name and id card,
                    // or when it is in the excluded BJJA23 set. A row differing in only one of
                    // them is kept. When the source A00 itself has no row in the default A01, it
                    // is returned unchanged.
                    if ((newName != name && newIdCard != idcard) || dt6.Rows.Count > 0)
                    {
                        newA00 = Guid.NewGuid().ToString();
                    }
                }
            }
            return newA00;
        }
        public string GetIP()
        {
            string ip = string.Empty;
            ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (ip == null || ip == string.Empty)
            {
                ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (ip == null || ip == string.Empty)
            {
                ip = HttpContext.Current.Request.UserHostAddress;
            }
            if (ip == null || ip == "")
            {
                return "0.0.0.0";
            }
            return ip;
        }
        #endregion
    }
    /// <summary>
    /// One entry per id in A00s. Execute fills it from the request, the operation methods read it,
    /// and Check alters it before it is serialized. CanAdd and Tips are set only by Check.
    /// </summary>
    public class NianQingGanBuOP
    {
        /// <summary>
        /// nodeid, userid and groupid come from the session and bap_user and are identical for
        /// every entry in a request.
        /// </summary>
        public string nodeid;
        public string userid;
        public string groupid;

        public string A00;//实际A00
        /// <summary>
        /// Starts as the request value or A00, and is replaced by GetSgA00 in RenDing and Check.
        /// </summary>
        public string A00_SG;//省厅的A00
        public string Op_Type;//操作类型
        public string RenDingLeiBie;//认定类别
        public string LaiYuan;//人员来源
        public string GanBuLaiYuan;//干部来源
        public string RenDingShiJian;//认定时间
        public string RenDingDanWei;//认定单位
        public string IsZhuanYeJiShuRenCai;//是否专业技术人才
        public string IsXuanDiaoSheng;//是否选调生
        public string LuYongNianFen;//录用年份
        public string ShuXiLingYu;//熟悉领域
        public string ShuXiLingYuBuChong;//熟悉领域补充
        public string PeiYangFangXiang;//培养方向
        public string PeiYangFangXiangBuChong;//培养方向补充
        public string PeiYangCuoShi;//培养措施
        public string PeiYangCuoShiBuChong;//培养措施补充
        public string NengLiTeDian;//能力特点
        public string NengLiTeDianBuChong;//能力特点补充
        public string ZhuYaoPingJia;//主要评价

        public string ChuKuYuanYin;//出库原因
        public string ChuKuShiJian;//出库时间
        public string ChuKuYuanYinBuChong;//出库原因补充

        public bool CanAdd;//是否可操作
        public string Tips;//提示
    }
}
