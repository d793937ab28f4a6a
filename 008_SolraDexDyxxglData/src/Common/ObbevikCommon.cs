/*
 * Builds and sends data-exchange packages for the node stored in the current session, and runs
 * small lookups against the database named by the DBConStr setting. The send methods split
 * comma-separated key lists into batches. They pair each batch with every table code by position
 * and with the matching HandleTypes entry, and hand each batch to a SendParaObj; stored procedures
 * are attached only to the last batch. DoObbevik resets the static AppVariable paths and
 * connection from the current HTTP request before it sends, so callers need an active HttpContext
 * whose session holds NODE_ID. getKeys and GetHiberPara return query results joined into
 * comma-separated strings, and CheckRuleOfCurrentNode decides whether the node may exchange.
 */
using System;
using System.Collections;
using System.Data  ;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.ezWeb;
using System.Web;

using static SolraDex.DXA.Adapter.JalviRex.EnumCommon;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.Dyxxgl.Data.Common
{
    public class ObbevikCommon
    {
        /// <summary>
        /// Created once, when the type is first used, from the DBConStr app setting; DoObbevik
        /// hands this same instance to AppVariable.conn, while getKeys opens a separate connection
        /// of its own.
        /// </summary>
        public static SqlConnection conn = new ObbevikCommon().GetConn();
        private SqlConnection GetConn()
        {
             
            SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]);
            return conn;
        }

        /// <summary>
        /// Sends exactly one bag: keys[i] is paired with the i-th comma-separated entry of tblcod
        /// and with OperateType[i], so all three must line up by position, and a key with no
        /// matching table code or operate type throws IndexOutOfRangeException.
        /// </summary>
        public static void DoObbevik(string[] keys, string tblcod, string[] procedure, HandleTypes[] OperateType, bool flagFiler)
        {
            string strLogPath = Constant.AppPath + @"Log\";
            // Parsed to the integer 2000, the same value the obbevikWithPerson overloads pass to
            // SendParaObj directly.
            string nodeCode = "2000";
            // Throws NullReferenceException when there is no HttpContext or the session has no
            // NODE_ID.
            string NODE_ID = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            // These static settings are overwritten on every call, right before the send, from the
            // current request's physical path and the ZHAOPIAN_PATH setting.
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
            AppVariable.PicPath =  HttpContext.Current.Request.PhysicalApplicationPath + "\\" + ConfigurationManager.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            SendParaObj sendBag = new SendParaObj(NODE_ID, string.Empty, int.Parse(nodeCode));

            for (int i = 0; i < keys.Length; i++)
            {
                sendBag.Addtable(new tableSendObj(keys[i].ToString(), tblcod.Split(',')[i].ToString(), OperateType[i]));
            }
            for (int i = 0; i < procedure.Length; i++)
            {
                sendBag.AddProcedure(procedure[i]);
            }
            // obbevik always passes true here.
            sendBag.FilerFlag = flagFiler;

            sendBag.SendSingleBag();
        }


        public static string getKeys(string X00, string X01, string columValue, string ColumName, int CNtype)
        {
            DataTable dt = new DataTable();
            string X00_Value = "";
            string strSQL = "";
            switch (CNtype)
            {
                case 1:

                     strSQL = "select " + X00 + " from  " + X01 + "  where " + ColumName + " = @columValue";
                    break;
                case 2:
                    strSQL = "select " + X00 + " from  " + X01 + "  where " + ColumName + " in (" + columValue + ")";
                    break;
                case 3:
                    strSQL = "select " + X00 + " from  " + X01 + " " + columValue;
                    break;


            }
            // A fresh connection per call; the finally block closes it even when Fill throws.
            SqlConnection conn = new ObbevikCommon().GetConn();
            conn.Open();
            SqlDataAdapter SqlDa_Tree = new SqlDataAdapter(strSQL, conn);
            if (CNtype == 1)
            {
                // Only the CNtype 1 statement contains the placeholder; a null columValue is bound
                // as an empty string.
                SqlDa_Tree.SelectCommand.Parameters.AddWithValue("@columValue", columValue ?? "");
            }
            DataSet sqlDs_Tree = new DataSet();
            try
            {
                SqlDa_Tree.Fill(sqlDs_Tree);
            }
            finally
            {
                conn.Close();
            }
            for (int i = 0; i < sqlDs_Tree.Tables[0].Rows.Count; i++)
            {

                // Every row adds its X00 value followed by a comma, e.g. rows A and B give "A,B,",
                // before GetLastSignDelete is applied with ",".
                X00_Value = X00_Value + sqlDs_Tree.Tables[0].Rows[i][X00].ToString() + ",";

            }
            X00_Value = CommonsMethod.GetLastSignDelete(X00_Value, ",");
            return X00_Value;
        }
        /// <summary>
        /// hibernate模型用到的structure参数
        /// 顶级自己等于自己
        /// </summary>
        public static string GetHiberPara(string dmcod, string tblcod)
        {
            // An empty or all-whitespace dmcod returns "" without querying.
            if (dmcod.Trim().Length == 0)
            {
                return "";
            }

            // Single quotes are doubled and each comma becomes "','", so dmcod "a,b" becomes in
            // ('a','b'); only rows with DmParentLev 0 or 1 are read.
            string strSql = "select * from " + tblcod + " where dmcod in  ('" + dmcod.Replace("'", "''").Replace(",", "','")
                + "') and (DmParentLev =0 or DmParentLev=1)";
            DataTable dtData = DataSource.ExecuteQuery(strSql);
            string strRet = "";
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                // Each row contributes "DmCod=DmParentCod", and the pairs are joined with commas.
                string str = dtData.Rows[i]["DmCod"].ToString() + "="
                    + dtData.Rows[i]["DmParentCod"].ToString();
                strRet += str + ",";
            }
            strRet = CommonsMethod.GetLastSignDelete(strRet, ",");
            return strRet;
        }

        /// <summary>
        /// 即将弃用
        /// </summary>
        public static void obbevikWithPerson(string strKeys, string strTbls, HandleTypes[] HandleTypes)
        {
            // GlobalVar.TransPackage is the largest number of keys per sent batch; when it is at
            // least the key count, all keys go out as one batch.
            int flag = GlobalVar.TransPackage;
            ArrayList arrDataKeys = new ArrayList();
            try
            {

                string[] strs = strKeys.Split(',');
                string strKey = "";
                if (strs.Length == 0)
                {
                    //do nothing 
                }
                else if (flag >= strs.Length)
                {
                    strKey = "";
                    for (int i = 0; i < strs.Length; i++)
                    {
                        strKey += strs[i] + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref strKey, ",");
                    arrDataKeys.Add(strKey);
                }
                else
                {
                    // Closes a batch when count reaches flag - 1 or at the last key. With flag 2
                    // and keys "a,b,c": i=0 gives "a"; i=1 gives "a,b", which is added; i=2 gives
                    // "c", which is added because it is the last key.
                    int count = 0;
                    string strKeySub = "";
                    for (int i = 0; i < strs.Length; i++)
                    {
                        strKeySub = strKeySub == "" ? strs[i] : strKeySub + "," + strs[i];
                        if (count == flag - 1 || i == strs.Length - 1)
                        {
                            if (strKeySub != "")
                                arrDataKeys.Add(strKeySub);
                            else
                                arrDataKeys = new ArrayList();
                            count = 0;
                            strKeySub = "";
                        }
                        else
                        {
                            count++;
                        }
                    }

                }


                for (int j = 0; j < arrDataKeys.Count; j++)
                {
                    string strPackKey = "";

                    // The same key batch is repeated once per table code, e.g. batch "a,b" with
                    // tables "T1,T2" gives "a,b;a,b", so every table receives the identical keys
                    // together with its own HandleTypes entry.
                    for (int i = 0; i < strTbls.Split(',').Length; i++)
                    {
                        strPackKey += arrDataKeys[j].ToString() + ";";
                    }
                    strPackKey = CommonsMethod.GetLastSignDelete(strPackKey, ";");
                    string[] strsKey = strPackKey.Split(';');
                    // A new bag per batch with no procedures; FilerFlag is not set here.
                    SendParaObj sendBag = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), string.Empty, 2000);

                    for (int i = 0; i < strsKey.Length; i++)
                    {
                        sendBag.Addtable(new tableSendObj(strsKey[i].ToString(),
                            strTbls.Split(',')[i].ToString(), HandleTypes[i]));
                    }

                    sendBag.SendSingleBag();
                }
            }
            catch (Exception ex)
            {
                // Rethrows the original exception with its stack trace.
                throw;
            }

        }

        public static void obbevikWithPerson(string strKeys, string strTbls, 
            string[] proc, HandleTypes[] HandleTypes)
        {

            // Same batching as the overload above, but trailing separators are first passed
            // through GetLastSignDelete on both lists, and procedures are attached.
            int flag = GlobalVar.TransPackage;
            strKeys = CommonsMethod.GetLastSignDelete(strKeys, ",");
            strTbls = CommonsMethod.GetLastSignDelete(strTbls, ",");

            ArrayList arrDataKeys = new ArrayList();
            try
            {

                string[] strs = strKeys.Split(',');
                string strKey = "";
                if (strs.Length == 0)
                {
                    //do nothing 
                }
                else if (flag >= strs.Length)
                {
                    strKey = "";
                    for (int i = 0; i < strs.Length; i++)
                    {
                        strKey += strs[i] + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref strKey, ",");
                    arrDataKeys.Add(strKey);
                }
                else
                {
                    int count = 0;
                    string strKeySub = "";
                    for (int i = 0; i < strs.Length; i++)
                    {
                        strKeySub = strKeySub == "" ? strs[i] : strKeySub + "," + strs[i];
                        if (count == flag - 1 || i == strs.Length - 1)
                        {
                            if (strKeySub != "")
                                arrDataKeys.Add(strKeySub);
                            else
                                arrDataKeys = new ArrayList();
                            count = 0;
                            strKeySub = "";
                        }
                        else
                        {
                            count++;
                        }
                    }

                }


                for (int j = 0; j < arrDataKeys.Count; j++)
                {
                    string strPackKey = "";
                    // Only the last batch gets the procedures, so they go out with the final bag
                    // after all earlier batches have been sent; a null proc adds none.
                    if (j == arrDataKeys.Count - 1)
                    {

                        for (int i = 0; i < strTbls.Split(',').Length; i++)
                        {
                            strPackKey += arrDataKeys[j].ToString() + ";";
                        }
                        strPackKey = CommonsMethod.GetLastSignDelete(strPackKey, ";");
                        string[] strsKey = strPackKey.Split(';');
                        SendParaObj sendBag = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), string.Empty, 2000);

                        for (int i = 0; i < strsKey.Length; i++)
                        {
                            sendBag.Addtable(new tableSendObj(strsKey[i].ToString(), strTbls.Split(',')[i].ToString(),
                                 HandleTypes[i])); 
                        }
                        if (proc != null)
                        {
                            for (int i = 0; i < proc.Length; i++)
                            {
                                sendBag.AddProcedure(proc[i]);
                            }
                        }
                        sendBag.SendSingleBag();
                    }
                    else
                    {
                        for (int i = 0; i < strTbls.Split(',').Length; i++)
                        {
                            strPackKey += arrDataKeys[j].ToString() + ";";
                        }
                        strPackKey = CommonsMethod.GetLastSignDelete(strPackKey, ";");
                        string[] strsKey = strPackKey.Split(';');
                        SendParaObj sendBag = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), string.Empty, 2000);

                        for (int i = 0; i < strsKey.Length; i++)
                        {
                            sendBag.Addtable(new tableSendObj(strsKey[i].ToString(), strTbls.Split(',')[i].ToString(),
                                 HandleTypes[i]));
                        }
                        sendBag.SendSingleBag();
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows the original exception unchanged.
                throw;
            }
        }
        #region obbevik
        /// <summary>
        /// 人员信息主表
        /// </summary>
        /// <param name="keys">key列表</param>
        /// <param name="tblcod">表名列表</param>
        /// <param name="HandleTypes">HandleTypes</param>
        /// <param name="iCount">操作一次的人数</param>
        public static void obbevik(string[] keys, string tblcod, string[] proc, HandleTypes[] HandleTypes, int iCount)
        {
            // keys holds one comma-separated list per table, all parallel to keys[0], whose length
            // sets the total; iCount is the batch size and must be positive, or the modulo below
            // throws DivideByZeroException.
            try
            {
                Hashtable key = new Hashtable();
                int itotal = 0;

                // An empty keys array sends nothing.
                if (keys.Length != 0)
                {
                    //取数据数量           
                    string[] strKeys = keys[0].ToString().Split(',');
                    // Ceiling division gives the package count, e.g. 5 keys with iCount 2 gives 3
                    // packages covering index ranges 0-1, 2-3 and 4-4, the last end being clamped
                    // from 5 to itotal - 1.
                    itotal = strKeys.Length;
                    //分包
                    int obbevikPackageTotal = (itotal % iCount) == 0 ? itotal / iCount : (itotal / iCount) + 1;
                    string[] obbevikPackageKeys = new string[obbevikPackageTotal];

                    for (int k = 0; k < obbevikPackageTotal; k++)
                    {
                        string strKey = "";
                        //制证的起始标志
                        int start = k * iCount;
                        //制证的结束标志
                        int end = ((iCount * (k + 1)) - 1);
                        //如果超过总数  减1为总数
                        end = end >= itotal ? itotal - 1 : end;

                        //记录制证keys
                        string[] ks = new string[keys.Length];

                        for (int i = 0; i < keys.Length; i++)
                        {
                            strKey = "";
                            strKeys = keys[i].ToString().Split(',');
                            // The j < strKeys.Length check lets a list shorter than keys[0] give a
                            // shorter or empty batch instead of throwing.
                            for (int j = start; j <= end && j < strKeys.Length; j++)
                            {
                                strKey = strKey == "" ? strKeys[j].ToString() : strKey + "," + strKeys[j].ToString();
                            }
                            ks[i] = strKey;
                        }
                        //制证
                        if (k == obbevikPackageTotal - 1)
                        {
                            // Procedures travel only with the final package; earlier packages pass
                            // an empty array, and every package is sent with FilerFlag true.
                            DoObbevik(ks, tblcod, proc, HandleTypes, true);
                        }
                        else
                        {
                            DoObbevik(ks, tblcod, new string[] { }, HandleTypes, true);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        ///  判断该节点能否进行交互（交换平台紧急停止功能,仅限大后台）
        /// </summary>
        public static bool CheckRuleOfCurrentNode()
        {
            // Returns false when Z_NodeTree_PartySyn has a row for this node with notsyn = 1, and
            // true otherwise; single quotes in the node id are doubled before it is inserted into
            // the statement.
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            string sql = " select * from Z_NodeTree_PartySyn    where nodeid='" + nodeid.Replace("'", "''") + "'   and notsyn =1   ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
            
        }
    }
} 
