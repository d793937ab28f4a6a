/*
 * Collects per-table send requests and hands them to FunctionTableRelationSend; each request is a
 * key string, a table code and an operation type held at the same index in three parallel lists,
 * plus a separate list of procedure names. Addtable and AddProcedure build the lists, and
 * FiltrateTheData narrows each key string through NodeRule checks when FilerFlag is set. Send
 * first checks a flag row in s_Constant and sends one table per FunctionTableRelationSend call.
 * SendSingleBag instead sets up AppVariable from configuration and the current web request and
 * sends everything in one call. getRecordID separately looks up record IDs for a list of key
 * values.
 */
using System;
using System.Collections;
using System.Data.SqlClient;		// SqlConnection
using System.Data.OleDb;			// OleDbConnection
using System.Configuration;	        // ConfigurationSettings
using System.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using System.Web;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public class SendParaObj
    {
        public ArrayList Keys
        {
            get
            {
                return keys;
            }
            set
            {
                keys = value;
            }
        }
        public ArrayList TblCod
        {
            get
            {
                return tblCod;
            }
            set
            {
                tblCod = value;
            }
        }

        public ArrayList Procedure
        {
            get
            {
                return procedure;
            }
            set
            {
                procedure = value;
            }
        }
        public ArrayList OperateType
        {
            get
            {
                return operateType;
            }
            set
            {
                operateType = value;
            }
        }
        public string CurrentNode
        {
            get
            {
                return currentNode;
            }
            set
            {
                currentNode = value;
            }
        }
        public string AimNode
        {
            get
            {
                return aimNode;
            }
            set
            {
                aimNode = value;
            }
        }
        public int SystemID
        {
            get
            {
                return systemID;
            }
            set
            {
                systemID = value;
            }
        }
        /// <summary>
        /// keys, tblCod and operateType must stay the same length and aligned by index, because the
        /// filtering and sending loops read all three with one index.
        /// </summary>
        private ArrayList keys;
        private ArrayList tblCod;
        private ArrayList procedure;
        private ArrayList operateType;
        private string currentNode;
        private string aimNode;
        private int systemID;

        /// <summary>
        /// When true, Send and SendSingleBag run FiltrateTheData before sending; the constructor
        /// leaves it true.
        /// </summary>
        private bool filerFlag = true;//0表示不过滤，1表示过滤默认为过滤数据后发送
        public bool FilerFlag
        {
            get
            {
                return filerFlag;
            }
            set
            {
                filerFlag = value;
            }
        }
        public string UserFunction
        {
            get
            {
                return userFunction;
            }
            set
            {
                userFunction = value;
            }
        }
        /// <summary>
        /// Empty by default; a non-blank value makes SendSingleBag use the
        /// FunctionTableRelationSend overload that takes it.
        /// </summary>
        private string userFunction = "";
        /// <summary>
        /// Starts with empty lists, so entries come only from Addtable and AddProcedure.
        /// </summary>
        public SendParaObj(string CurrentNode, string AimNode, int systemID)
        {
            keys = new ArrayList();
            tblCod = new ArrayList();
            procedure = new ArrayList();
            operateType = new ArrayList();
            currentNode = CurrentNode;
            aimNode = AimNode;
            this.systemID = systemID;
        }

        /// <summary>
        /// Rewrites keys in place, one entry per table, and leaves an empty string where nothing
        /// passes. Tables are never removed, so the lists stay aligned. operateType entries are
        /// unboxed as EnumCommon.HandleTypes, so any other value stored there throws here.
        /// </summary>
        public void FiltrateTheData(WriteLog wlog)
        {
            for (int i = 0; i < tblCod.Count; i++)
            {
                wlog.WriteLoge("开始-------------");
                wlog.WriteLoge(@"增加一组消息参数在时间：" + DateTime.Now.Date.ToShortDateString() + @"||" + DateTime.Now.ToLongTimeString());
                wlog.WriteLoge("KEYS:" + keys[i].ToString());
                wlog.WriteLoge("TblCod:" + tblCod[i].ToString());
                wlog.WriteLoge("OperateType:" + operateType[i].GetHashCode().ToString());
                NodeRule nr = new NodeRule(keys[i].ToString(), tblCod[i].ToString(), ((EnumCommon.HandleTypes)operateType[i]));
                // CheckRuleVersion is set for systemID 2000 and cleared for 1011; any other ID
                // keeps whatever the NodeRule constructor leaves.
                if (systemID == 2000)
                {
                    nr.CheckRuleVersion = true;
                }
                else if (systemID == 1011)
                {
                    nr.CheckRuleVersion = false;
                }
                // An empty X00 from the rule empties this table's keys and skips the per-key
                // checks.
                if (nr.X00.Trim().Length == 0)
                {//此处不做节点职责范围，因为通过规则是没有办法修改已经发送过的党员的身份证
                    keys[i] = "";
                    continue;
                }

                string resultKeys = "";
                // For these three table codes, compared after upper-casing and trimming, each
                // comma-separated key is checked on its own with CheckRuleVersion forced on. Only
                // keys that pass checkRule are kept, so for keys "k1,k2,k3" where only k2 passes,
                // resultKeys is "k2," before the GetLastSignDelete call. Other tables take
                // NodeRule.GetResult for the whole string.
                if ((tblCod[i].ToString().ToUpper().Trim() == "PARTYMANA_HIBER") || (tblCod[i].ToString().ToUpper().Trim() == "ZB02_HIBER")
                    ||(tblCod[i].ToString().ToUpper().Trim() == "D01_B01_R"))
                {
                    for (int n = 0; n < keys[i].ToString().Split(',').Length; n++)
                    {
                        string nKey = keys[i].ToString().Split(',')[n].ToString();
                        NodeRule nr1 = new NodeRule(nKey, tblCod[i].ToString(), ((EnumCommon.HandleTypes)operateType[i]));
                        nr1.CheckRuleVersion = true;
                        if (nr1.checkRule())
                        {
                            resultKeys += nKey + ",";
                        }
                    }
                    resultKeys = CommonsMethod.GetLastSignDelete(resultKeys, ",");
                }
                else
                {
                    resultKeys = nr.GetResult();
                }
                wlog.WriteLoge("经过过滤剩余的参数为:" + resultKeys);
                if (resultKeys.Trim().Length > 0)
                {
                    wlog.WriteLoge("将剩余的参数传入对象SendParaObj中");
                    keys[i] = resultKeys;
                }
                else
                {
                    keys[i] = "";
                }
            }
            if (index > 0)
            {
                if (tblCod.Count == 0)
                {
                    procedure = new ArrayList();
                }
            }
            wlog.WriteLoge("结束----------------");
        }

        /// <summary>
        /// Appends '&amp;' after every element, so ["a,b", "c"] builds "a,b&amp;c&amp;", and passes
        /// that to GetLastSignDelete with "&amp;". Send splits the result on '&amp;' to get one key
        /// string per table.
        /// </summary>
        public static string GetArrayStr(ArrayList arr)
        {
            string arrStr = "";
            for (int i = 0; i < arr.Count; i++)
            {
                arrStr += arr[i].ToString() + "&";
            }
            return CommonsMethod.GetLastSignDelete(arrStr, "&");
        }

        /// <summary>
        /// 主要是用来给终端传输的时候过滤参数
        /// </summary>
        /// <returns></returns>
        public bool Send()
        {
            // AppVariable is initialized through BSMsgCommon before AppVariable.LogPath is used
            // for the log.
            BSMsgCommon bsMsgCommon = new BSMsgCommon();
            bsMsgCommon.InitAppVariable();
            WriteLog wlog = new WriteLog(AppVariable.LogPath, "过滤记录文件.txt");

            //发信之前看是否是终端数据
            System.Data.DataTable constDt;
            try
            {
                // Sending proceeds only when s_Constant holds a row with CName 'IsObbevik' and
                // CValue '1'. With no such row, or any failure reading it, the method returns true
                // without sending anything.
                constDt = DataSource.ExecuteDataTable(" select * from s_Constant where CName='IsObbevik' and CValue='1'");
                if (constDt.Rows.Count == 0) return true;
            }
            catch
            {
                return true;
            }
            if (filerFlag)
                FiltrateTheData(wlog);
            string aimTblCod = CommonsMethod.GetArrayStr(tblCod, ",");
            // Filtering keeps every table, so this returns early only when the table list itself
            // is empty.
            if (tblCod.Count == 0) return true;
            // Gives one key string per table; paraKeys[i] is paired with tblCod[i] and
            // operateType[i].
            string[] paraKeys = GetArrayStr(keys).ToString().Split('&');
            EnumCommon.HandleTypes[] operateType = new EnumCommon.HandleTypes[this.operateType.Count];
            for (int i = 0; i < operateType.Length; i++)
            {
                operateType[i] = (EnumCommon.HandleTypes)this.operateType[i];
            }
            string[] procedure;
            // A null procedure list is passed on as null.
            if (this.procedure != null)
            {
                procedure = new string[this.procedure.Count];
                for (int i = 0; i < procedure.Length; i++)
                {
                    procedure[i] = System.Convert.ToString(this.procedure[i]);
                }
            }
            else
                procedure = null;



            try
            {
                WriteLog wl = new WriteLog(AppVariable.LogPath, "");
                wl.WriteLoge("keyspara");
                for (int i = 0; i < paraKeys.Length; i++)
                {
                    wl.WriteLoge(paraKeys[i]);
                    wl.WriteLoge("______________________________________________________");
                }
                wl.WriteLoge("tblcodPara");
                wl.WriteLoge(aimTblCod);
                bool allSent = true;
                // Each table goes through its own FunctionTableRelationSend call. The procedures
                // are passed only with the last table, and every earlier table gets null.
                for (int i = 0; i < paraKeys.Length; i++)
                {
                    if (i == paraKeys.Length - 1)
                    {
                        //是否发送是在方法MethodCommon.SendMessage中进行判断
                        try
                        {
                            FunctionTableRelationSend ftr = new FunctionTableRelationSend(new string[] { paraKeys[i].ToString() }, tblCod[i].ToString().Trim(), procedure, new EnumCommon.HandleTypes[] { operateType[i] }, systemID, currentNode, aimNode, false);
                        }
                        catch
                        {
                            // A failure on one table makes the result false, but the loop goes on
                            // to the remaining tables.
                            allSent = false;
                        }
                    }
                    else
                    {
                        try
                        {
                            string[] noProcedure = null;
                            FunctionTableRelationSend ftr = new FunctionTableRelationSend(new string[] { paraKeys[i].ToString() }, tblCod[i].ToString().Trim(), noProcedure, new EnumCommon.HandleTypes[] { operateType[i] }, systemID, currentNode.ToString(), aimNode, false);
                        }
                        catch (Exception)
                        {
                            allSent = false;
                        }
                    }
                }
                return allSent;
            }
            catch
            {
                // Any failure outside the per-table try blocks, such as in logging, makes Send
                // return false.
                return false;
            }
        }

        /// <summary>
        /// 主要是用来计算sql、生成消息流和发送消息包
        /// </summary>
        /// <returns></returns>
        public bool SendSingleBag()
        {
            // Points AppVariable.conn, LogPath and PicPath at the DBConStr app setting and the
            // current request's site folder. This needs a current HttpContext, and it replaces
            // what these static fields held for every later caller.
            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
            WriteLog wlog = new WriteLog(AppVariable.LogPath, "过滤记录文件.txt");
            if (filerFlag)
                FiltrateTheData(wlog);
            string aimTblCod = CommonsMethod.GetArrayStr(tblCod, ",");
            if (tblCod.Count == 0) return true;
            // Keys are joined with ';' here rather than '&', and the tables with ',', so a single
            // call carries every table's keys at once.
            string[] paraKeys = CommonsMethod.GetArrayStr(keys, ";").ToString().Split(';');
            EnumCommon.HandleTypes[] operateType = new EnumCommon.HandleTypes[this.operateType.Count];
            for (int i = 0; i < operateType.Length; i++)
            {
                operateType[i] = (EnumCommon.HandleTypes)this.operateType[i];
            }
            string[] procedure;
            procedure = new string[this.procedure.Count];
            for (int i = 0; i < procedure.Length; i++)
            {
                procedure[i] = System.Convert.ToString(this.procedure[i]);
            }
            try
            {
                // A blank userFunction selects the overload that takes false; otherwise the
                // function name is passed in its place.
                if (userFunction.Trim().Length == 0)
                {
                    FunctionTableRelationSend ftr = new FunctionTableRelationSend(paraKeys, aimTblCod, procedure, operateType, systemID, currentNode.ToString(), aimNode, false);
                }
                else
                {
                    FunctionTableRelationSend ftr = new FunctionTableRelationSend(paraKeys, aimTblCod, procedure, operateType, systemID, currentNode.ToString(), aimNode, userFunction);
                }
                // Returns true once the constructor finishes, and false on any exception from it.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends one entry to each of the three parallel lists so they stay aligned, and counts
        /// it in index. Like SendSingleBag, it also resets AppVariable from configuration and the
        /// current request.
        /// </summary>
        public void Addtable(tableSendObj tso)
        {
            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
            keys.Add(tso.Keys);
            tblCod.Add(tso.TblCod);
            operateType.Add(tso.OperateType);
            index++;
            if (tso.Keys.Trim().Length == 0)
                return;
            if (tso.TblCod.Trim().Length == 0)
            {
            }
        }
        int index = 0;
        /// <summary>
        /// Procedures are kept in call order, separate from the table entries.
        /// </summary>
        public void AddProcedure(string Procedure)
        {
            procedure.Add(Procedure);
        }

        public string getRecordID(string x00, string x00s, string tablename)
        {
            x00s = CommonsMethod.GetLastSignDelete(x00s, ",");
            SqlConnection conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            conn.Open();
            string[] x00sarr = x00s.Split(',');
            string sx00s = "";
            if (x00s != null && x00s != "")
            {
                for (int i = 0; i < x00sarr.Length; i++)
                {
                    sx00s = sx00s + "@p" + i.ToString() + ",";
                }
                if (sx00s.IndexOf(',') > -1)
                {
                    // Drops the trailing comma from the placeholder list.
                    sx00s = sx00s.Substring(0, sx00s.Length - 1);
                }
            }
            string sql = "select recordid from " + tablename + "  where " + x00 + " in (" + sx00s + ")";
            SqlDataAdapter da = new SqlDataAdapter(sql, conn);
            // Values are bound only when placeholders were built, each @p index paired with the
            // split element at the same position.
            for (int i = 0; sx00s != "" && i < x00sarr.Length; i++)
            {
                da.SelectCommand.Parameters.AddWithValue("@p" + i.ToString(), x00sarr[i]);
            }
            DataSet ds = new DataSet();
            da.Fill(ds);
            conn.Close();

            string returnstr = "";
            // Each recordid is followed by a comma and the string is passed to GetLastSignDelete;
            // no rows gives an empty string.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    returnstr = returnstr + ds.Tables[0].Rows[i]["recordid"].ToString() + ",";
                }
                returnstr = CommonsMethod.GetLastSignDelete(returnstr, ",");

            }
            return returnstr;
        }
    }
}
