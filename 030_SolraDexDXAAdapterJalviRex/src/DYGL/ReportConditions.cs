/*
 * Sends person, organisation and relation rows on as FunctionTableRelationSend objects, grouping
 * key strings into comma-joined batches. SendMessage picks a sender by table code. Most senders
 * turn each row into a key or key=parent string, pack these into batches of at most count entries,
 * and construct one FunctionTableRelationSend per batch. The static fields are shared by every
 * caller: count is the batch size, and KuaQuXianFlag with KuaQuXianAimNode changes how SendHiber
 * and SendD01_B01_R send. The ReportPerson overloads load A01 rows and drive SendMessage.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.DXA.Adapter.Common;

namespace SolraDex.DXA.Adapter.JalviRex.DYGL
{
    public class ReportConditions
    {
        /// <summary>
        /// Static and process-wide, so once set it affects every later SendHiber and SendD01_B01_R
        /// call until it is reset.
        /// </summary>
        public static bool KuaQuXianFlag =false ;
        public static bool KQXTuiHuiFlag = false;
        public static bool KQXHuiZhiFlag = false;
        public static string KuaQuXianAimNode=""; 
        /// <summary>
        /// Batch size shared by all senders. Sendinfo sets it to 50 for A01 and back to 200 at its
        /// end, so an exception in between leaves it at 50 for later calls.
        /// </summary>
        static int count = 200; 

        /// <summary>
        /// 人员上报
        /// </summary>
        public static void SendMessage(DataTable dtsource, DataTable dtHiber, DataTable dtD01_B01_R, string A00, string tblcodStr)
        {



            for (int i = 0; i < tblcodStr.Split(',').Length; i++)
            {
                // Codes are upper-cased before matching, so "a01_node_r" and "A01_NODE_R" take the
                // same branch.
                if (tblcodStr.ToUpper() == "ZB02_HIBER" || tblcodStr.ToUpper() == "PARTYMANA_HIBER")
                {
                    // The hiber branch reads dtHiber and the D01_B01_R branch reads dtD01_B01_R,
                    // not dtsource. Both ReportPerson overloads pass null for these, so callers
                    // that reach these branches must supply the tables.
                    SendHiber(dtHiber, tblcodStr.ToUpper());
                }
                else if (tblcodStr.ToUpper() == "D01_B01_R")
                {
                    SendD01_B01_R(dtD01_B01_R, "D01_B01_R");
                }
                else if (tblcodStr.ToUpper() == "D01_NODE_R" || tblcodStr.ToUpper() == "B01_NODE_R" || tblcodStr.ToUpper() == "A01_NODE_R")
                {

                    SendX01_NODE_R(dtsource, tblcodStr.ToUpper());
                }
                else if (tblcodStr.ToUpper() == "T_TRANSFERPERSON")
                {

                    Send_T_Transferperson(dtsource, tblcodStr.ToUpper());


                }
                else if (tblcodStr.ToUpper() == "A01_NODE_HISTORY")
                {
                    Send_A01_Node_History(dtsource, tblcodStr.ToUpper());

                }
                else
                {
                    // Any other code is sent generically; IsSingleTable decides whether each batch
                    // goes as Add or as ContrastInfoSet.
                    if (!IsSingleTable(tblcodStr))
                        Sendinfo(dtsource, tblcodStr, false);
                    else
                        Sendinfo(dtsource, tblcodStr, true);
                }

                  
            }
        }
        /// <summary>
        /// 发消息
        /// </summary>
        private static void Sendinfo(DataTable dtsource, string tblcodStr, bool flagSingle)
        {

            // A01 batches hold at most 50 keys instead of 200; count is restored at the end of
            // this method.
            if (tblcodStr.ToUpper() == "A01")
                count = 50;
            ArrayList arrsend = new ArrayList();
            string condition = "";

            if (dtsource.Rows.Count > 0)
            {

                // When every row fits in one batch, the A00 values are joined in one pass and
                // added as a single entry.
                if (count >= dtsource.Rows.Count)
                {
                    condition = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        condition += dtsource.Rows[i]["A00"].ToString() + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref condition, ","); arrsend.Add(condition);
                }
                else
                {
                    // count1 counts rows in the current batch, and a batch closes when it reaches
                    // count rows or at the last row. With 450 rows and count 200, this gives
                    // batches of 200, 200 and 50.
                    int count1 = 0;

                    string str_source = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        DataRow dr_source = dtsource.Rows[i];
                        str_source = (str_source == "" ? dr_source["A00"].ToString() : str_source + "," + dr_source["A00"].ToString());
                        if (count1 == count - 1 || i == dtsource.Rows.Count - 1)
                        {
                            if (str_source != "")
                                arrsend.Add(str_source);
                            else
                                arrsend = new ArrayList();
                            count1 = 0;
                            str_source = "";
                        }
                        else
                            count1++;
                    }
                }
            }

            // One MessageRe is created per call and shared by every batch sent below; its last
            // argument is tagged with the table code.
            Message msr_Additional = new MessageRe("2", "", "", "", "", "1", ref AppVariable.conn, "2000", "调入调出同步人员信息5" + tblcodStr.ToUpper());

            for (int i = 0; i < arrsend.Count; i++)
            {
                // Single-record tables are sent as Add and the others as ContrastInfoSet. Each
                // batch gets a fresh GUID, and the instance is not used after construction.
                if (flagSingle)
                {
                    FunctionTableRelationSend fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() }, tblcodStr.ToUpper(), null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, System.Guid.NewGuid().ToString(), "", "", "", msr_Additional);
                }
                else
                {
                    
                    FunctionTableRelationSend fts = new

                    FunctionTableRelationSend(new string[] { arrsend[i].ToString() }, tblcodStr.ToUpper(), null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.ContrastInfoSet }, 2000, System.Guid.NewGuid().ToString(), "", "", "", msr_Additional);
                }
            }
            if (tblcodStr.ToUpper() == "A01")
                count = 200;          
        }
        /// <summary>
        /// 党内上报
        /// </summary>
        private static void SendHiber(DataTable dtsource, string tblcodStr)
        {
            ArrayList arrsend = new ArrayList();
            string condition = "";

            if (dtsource.Rows.Count > 0)
            {

                if (count >= dtsource.Rows.Count)
                {
                    condition = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        // Each hiber row becomes DmCod=DmParentCod, so a batch reads
                        // "C1=P1,C2=P2".
                        condition += dtsource.Rows[i]["DmCod"].ToString() + "=" + dtsource.Rows[i]["DmParentCod"].ToString() + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref condition, ","); arrsend.Add(condition);
                }
                else
                {
                    int count1 = 0;

                    string str_source = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        DataRow dr_source = dtsource.Rows[i];

                        str_source = (str_source == "" ? dr_source["DmCod"].ToString() + "=" + dr_source["DmParentCod"].ToString() : str_source + "," + dr_source["DmCod"].ToString() + "=" + dr_source["DmParentCod"].ToString());
                        if (count1 == count - 1 || i == dtsource.Rows.Count - 1)
                        {
                            if (str_source != "")
                                arrsend.Add(str_source);
                            else
                                arrsend = new ArrayList();
                            count1 = 0;
                            str_source = "";
                        }
                        else
                            count1++;
                    }
                }
            }


            for (int i = 0; i < arrsend.Count; i++)
            {
                FunctionTableRelationSend fts;

                // Without the flag, only the batch and the session NODE_ID are passed. With it,
                // the aim node and session NODE_ID are appended to the batch string. They are also
                // passed as arguments, together with a new Message built for those two nodes. Both
                // forms need HttpContext.Current.Session to hold NODE_ID.
                if (!KuaQuXianFlag)
                {
                    fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() }, tblcodStr.ToUpper(), new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, HttpContext.Current.Session["NODE_ID"].ToString(), "");
                }
                else
                {
                    fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() + "," + KuaQuXianAimNode + "," + HttpContext.Current.Session["NODE_ID"].ToString() }, tblcodStr.ToUpper(), new string[] { }, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new Message("5", HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref AppVariable.conn, "2000", ""));
                }
            }
        }

        /// <summary>
        /// Batches the same way as SendHiber, but each row becomes D00=B00.
        /// </summary>
        private static void SendD01_B01_R(DataTable dtsource, string tblcodStr)
        {
            ArrayList arrsend = new ArrayList();
            string condition = "";

            if (dtsource.Rows.Count > 0)
            {

                if (count >= dtsource.Rows.Count)
                {
                    condition = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        condition += dtsource.Rows[i]["D00"].ToString() + "=" + dtsource.Rows[i]["B00"].ToString() + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref condition, ","); arrsend.Add(condition);
                }
                else
                {
                    int count1 = 0;

                    string str_source = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        DataRow dr_source = dtsource.Rows[i];

                        str_source = (str_source == "" ? dr_source["D00"].ToString() + "=" + dr_source["B00"].ToString() : str_source + "," + dr_source["D00"].ToString() + "=" + dr_source["B00"].ToString());
                        if (count1 == count - 1 || i == dtsource.Rows.Count - 1)
                        {
                            if (str_source != "")
                                arrsend.Add(str_source);
                            else
                                arrsend = new ArrayList();
                            count1 = 0;
                            str_source = "";
                        }
                        else
                            count1++;
                    }
                }
            }


            for (int i = 0; i < arrsend.Count; i++)
            {
                FunctionTableRelationSend fts;

                if (!KuaQuXianFlag)
                {
                    fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() }, tblcodStr.ToUpper(), new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, HttpContext.Current.Session["NODE_ID"].ToString(), "");
                }
                else
                {
                    fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() + "," + KuaQuXianAimNode + "," + HttpContext.Current.Session["NODE_ID"].ToString() }, tblcodStr.ToUpper(), new string[] { }, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new Message("5", HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref AppVariable.conn, "2000", ""));
                }
            }
        }



        public static void SendX01_NODE_R(DataTable dtsource, string tblcodStr)
        {

            ArrayList arrsend = new ArrayList();
            string condition = "";

            // Select("") returns every row. Only column 0 is read, so the key must be the first
            // column.
            DataRow[] drs = dtsource.Select("");
            if (drs.Length > 0)
            {

                if (count >= drs.Length)
                {
                    condition = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        if (tblcodStr.ToUpper().Trim() == "D01_NODE_R")
                        {
                            // Each key gets a trailing '=' with nothing after it, so a batch reads
                            // "K1=,K2=".
                            condition += drs[i][0].ToString() + "=" + ",";
                        }
                        else
                            condition += drs[i][0].ToString() + "=" + ",";

                    }
                    CommonsMethod.GetLastSignDelete(ref condition, ","); arrsend.Add(condition);
                }
                else
                {
                    int count1 = 0;

                    string str_source = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        DataRow dr_source = drs[i];
                        if (tblcodStr.ToUpper().Trim() == "D01_NODE_R")
                        {
                            str_source = (str_source == "" ? dr_source[0].ToString() + "=" : str_source + "," + dr_source[0].ToString() + "=");
                        }
                        else
                            str_source = (str_source == "" ? dr_source[0].ToString() + "=" : str_source + "," + dr_source[0].ToString() + "=");
                        if (count1 == count - 1 || i == drs.Length - 1)
                        {
                            if (str_source != "")
                                arrsend.Add(str_source);
                            else
                                arrsend = new ArrayList();
                            count1 = 0;
                            str_source = "";
                        }
                        else
                            count1++;
                    }
                }
            }
            // One MessageRe covers all batches, and every batch is sent as Add.
            Message msr = new MessageRe("2", "", "", "", "", "1", ref AppVariable.conn, "2000", "调入调出同步人员信息3" + tblcodStr.ToUpper());

            for (int i = 0; i < arrsend.Count; i++)
            {
                FunctionTableRelationSend fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() }, tblcodStr.ToUpper(), null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, System.Guid.NewGuid().ToString(), "", "", "", msr);
            }
        }

        public static void Send_T_Transferperson(DataTable dtsource, string tblcodStr)
        {

            ArrayList arrsend = new ArrayList();
            string condition = "";

            DataRow[] drs = dtsource.Select("");
            if (drs.Length > 0)
            {
                DataTable temp = null;
                // Column 0 keys are quote-escaped and joined with ',' so the query gets in
                // ('K1','K2'). Rows match on either newA00 or a00, and the applyid values found
                // replace drs for the batching below.
                string key = string.Join("','", drs.Select(r => r[0].ToString().Replace("'", "''")).ToArray());
                temp = DataSource.ExecuteQuery("select applyid as A00 from t_transferperson   where (newA00 in  ('" + key + "') or a00 in ('" + key + "'))");
                drs = temp.Select("");
                // If the lookup finds nothing, drs is empty and this branch is taken, and the
                // check below keeps an empty condition out of arrsend.
                if (count >= drs.Length)
                {
                    condition = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        if (tblcodStr.ToUpper().Trim() == "T_TRANSFERPERSON")
                        {
                            condition += drs[i][0].ToString() + ",";
                        }
                        else
                            condition += drs[i][0].ToString() + ",";

                    }
                    CommonsMethod.GetLastSignDelete(ref condition, ",");
                    if (condition != "")
                    {
                        arrsend.Add(condition);
                    }
                }
                else
                {
                    int count1 = 0;

                    string str_source = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        DataRow dr_source = drs[i];
                        if (tblcodStr.ToUpper().Trim() == "T_TRANSFERPERSON")
                        {
                            str_source = (str_source == "" ? dr_source[0].ToString() + "=" : str_source + "," + dr_source[0].ToString() + "=");
                        }
                        else
                            str_source = (str_source == "" ? dr_source[0].ToString() + "=" : str_source + "," + dr_source[0].ToString() + "=");
                        if (count1 == count - 1 || i == drs.Length - 1)
                        {
                            if (str_source != "")
                                arrsend.Add(str_source);
                            else
                                arrsend = new ArrayList();
                            count1 = 0;
                            str_source = "";
                        }
                        else
                            count1++;
                    }
                }
            }
            Message msr = new MessageRe("2", "", "", "", "", "1", ref AppVariable.conn, "2000", "调入调出同步人员信息2" + tblcodStr.ToUpper());
            for (int i = 0; i < arrsend.Count; i++)
            {
                FunctionTableRelationSend fts = new FunctionTableRelationSend(new string[] { arrsend[i].ToString() }, tblcodStr.ToUpper(), null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, System.Guid.NewGuid().ToString(), "", "", "", msr);
            }
        }

        public static void Send_A01_Node_History(DataTable dtsource, string tblcodStr)
        {

            ArrayList arrsend = new ArrayList();
            string condition = "";

            DataRow[] drs = dtsource.Select("");
            // Every row is sent on its own, first as Delete and then as Add, each with its own
            // MessageRe and GUID, so n rows mean 2n sends. Neither batching nor count applies
            // here.
            for (int i = 0; i < drs.Length; i++)
            {
                Message msr = new MessageRe("2", "", "", "", "", "1", ref AppVariable.conn, "2000", "调入调出同步人员信息1" + tblcodStr.ToUpper());
                FunctionTableRelationSend fts = new FunctionTableRelationSend(new string[] { drs[i][0].ToString() }, tblcodStr.ToUpper(), null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete }, 2000, System.Guid.NewGuid().ToString(), "", "", "", msr);

                msr = new MessageRe("2", "", "", "", "", "1", ref AppVariable.conn, "2000", "调入调出同步人员信息1" + tblcodStr.ToUpper());
                fts = new FunctionTableRelationSend(new string[] { drs[i][0].ToString() }, tblcodStr.ToUpper(), null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add }, 2000, System.Guid.NewGuid().ToString(), "", "", "", msr);
            }
        }


        /// <summary>
        /// 判断表是否可以单表传输
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public static bool IsSingleTable(string tablename)
        {
            // Starts as true, so a table code missing from s_InfsetDefine counts as single.
            bool issingle = true;

            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + (tablename ?? "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
            {
                // Convert.ToString turns null or DBNull into "", which is treated as false. A
                // non-empty value must be convertible by Convert.ToBoolean or this throws.
                if (Convert.ToString(dt.Rows[0][0]) != "" && Convert.ToBoolean(dt.Rows[0][0]))
                {
                    issingle = true;
                }
                else
                {
                    issingle = false;
                }
            }
            return issingle;
        }

        /// <summary>
        /// Logs to ReportConditions.txt under MessageLog\DY\ in the application's physical path. It
        /// returns false only when an exception is caught, so true does not mean any row was found
        /// or sent.
        /// </summary>
        public static bool ReportPerson(string a00, string tblcod)
        {
            WriteLog wL = new WriteLog(HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\DY\\", "ReportConditions.txt");
            wL.WriteLoge("aa");
            wL.WriteLoge("a00" + a00);
            try
            {
                // a00 is a comma list; after escaping, it sits in the query as in ('K1','K2').
                a00 = a00.Replace("'", "''").Replace(",", "','");
                wL.WriteLoge(tblcod);
                DataTable dt = new DataTable();

                dt = DataSource.ExecuteQuery("select a00 as A00 from a01   where a01.a00 in  ('" + a00 + "')");
                wL.WriteLoge(dt.Rows.Count.ToString());
                if (dt.Rows.Count > 0)
                {

                    wL.WriteLoge(tblcod);
                    // Only the A01 rows found are passed, with null for the hiber and D01_B01_R
                    // tables.
                    ReportConditions.SendMessage(dt, null, null, "A00", tblcod);
                }
                return true;
            }
            catch (Exception ex)
            {
                wL.WriteLoge(ex.Message.ToString());
                return false;
            }
        }
        #region 以下是调入调出后同步表用
        /// <summary>
        /// 人员调入调出同步,
        /// </summary>
        /// <param name="a00">20位普通人员主键，用,分隔</param>
        public static bool ReportPerson(string a00, WriteLog wl)
        {
            wl.WriteLoge("aa");
            wl.WriteLoge("a00" + a00);
            try
            {
                a00 = a00.Replace("'", "''").Replace(",", "','");
                // The list starts with A01, A01_NODE_HISTORY and A01_NODE_R and ends with
                // T_TRANSFERPERSON. SendMessage then runs once per table, in that order, for the
                // same A01 rows.
                string tblstr = new ReportConditions().GetATableSort();
                wl.WriteLoge(tblstr);
                DataTable dt = new DataTable();
                // select * is used because every sender reads these rows: Sendinfo by the A00
                // column, the node and transfer senders by column 0.
                dt = DataSource.ExecuteQuery("select *  from a01 where a00 in ('" + a00 + "')");
                wl.WriteLoge(AppVariable.PicPath);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < tblstr.Split(',').Length; i++)
                    {
                        wl.WriteLoge(tblstr.Split(',')[i].ToUpper());
                        ReportConditions.SendMessage(dt, null, null, "A00", tblstr.Split(',')[i].ToUpper());
                    }
                }


                return true;
            }
            catch (Exception ex)
            {
                wl.WriteLoge(ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// 获取表的排序
        /// </summary>
        /// <returns></returns>
        string GetATableSort()
        {
            string strtemp = "";
            // Picks non-deletable group A and C tables with at least one field tied to system
            // 2000, shortest names first. A01 is skipped here because the fixed prefix below
            // already puts it first.
            DataTable dt = DataSource.ExecuteQuery(@"select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = 'A' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))  order by len(TblCod)");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "A01")
                {
                    strtemp = strtemp + dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            CommonsMethod.GetLastSignDelete(ref strtemp, ",");
            // Queried tables go between the fixed A01 group and T_TRANSFERPERSON. When none
            // qualify besides A01, the list is just the four fixed codes.
            if (strtemp.Length > 0)
            {
                strtemp = "A01,A01_NODE_HISTORY,A01_NODE_R," + strtemp + ",T_TRANSFERPERSON";
            }
            else
            {
                strtemp = "A01,A01_NODE_HISTORY,A01_NODE_R,T_TRANSFERPERSON";
            }
            return strtemp;
        }

        public string gettablesortFactory(string type)
        {
            // Type letters are matched upper-cased, and any other letter returns an empty string.
            // The getters are instance methods, so callers need a ReportConditions instance.
            switch (type.ToUpper())
            {
                case "A":
                    return GetATableSort();
                case "B":
                    return GetBTableSort();
                case "D":
                    return GetDTableSort();
                default:
                    return "";
            }

        }


        /// <summary>
        /// 获取排序的B表
        /// </summary>
        /// <returns></returns>
        string GetBTableSort()
        {
            string strtemp = "";
            // Every row here has grpcod 'B', so ordering by it leaves the order among these tables
            // to the database.
            DataTable dt = DataSource.ExecuteQuery(@"select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'B' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))  order by grpcod");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "B01")
                {
                    strtemp = strtemp + dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            CommonsMethod.GetLastSignDelete(ref strtemp, ",");
            if (strtemp.Length > 0)
            {
                // The fixed prefix is upper-cased, but the queried codes keep their stored case.
                strtemp = "B01,Zb02,Zb02_hiber,B01_node_r,".ToUpper() + strtemp;
            }
            else
            {
                strtemp = "B01,ZB02,Zb02_hiber,B01_node_r".ToUpper();
            }
            return strtemp;
        }
        /// <summary>
        /// 获取排序的D表
        /// </summary>
        /// <returns></returns>
        string GetDTableSort()
        {
            string strtemp = "";
            DataTable dt = DataSource.ExecuteQuery(@"select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'D' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))  order by grpcod");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "D01")
                {
                    strtemp = strtemp + dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            CommonsMethod.GetLastSignDelete(ref strtemp, ",");
            if (strtemp.Length > 0)
            {
                // This prefix keeps its mixed case, but SendMessage upper-cases codes before
                // matching, so Partymana_hiber still reaches SendHiber.
                strtemp = "D01,Partymana,Partymana_hiber,D01_node_r,D01_B01_R," + strtemp;
            }
            else
            {
                strtemp = "D01,Partymana,Partymana_hiber,D01_node_r,D01_B01_R";
            }
            return strtemp;
        }
        #endregion
    }
}
