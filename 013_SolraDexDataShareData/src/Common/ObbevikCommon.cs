/*
 * Packs database keys into sync packets built with SendParaObj and sends them one by one, and also
 * offers small lookups that turn query results into comma-joined strings. obbevik cuts several
 * parallel key lists into batches and passes each batch to DoObbevik. DoObbevik reads the node id
 * from the web session, sets the AppVariable paths and the shared static connection, and builds
 * one packet per call. Both obbevikWithPerson overloads cut a single key list into groups of 22
 * and send each group against every listed table. Every sending method and CheckRuleOfCurrentNode
 * need a current HttpContext whose session holds NODE_ID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.DXA.Adapter.JalviRex;
using System.Collections;
using System.Web;
using NHibernate;

namespace SolraDex.DataShare.Data.Common
{
    /// <summary>
    /// ObbevikCommon 的摘要说明。
    /// </summary>
    public class ObbevikCommon
    {

        /// <summary>
        /// Returns a new, unopened connection built from the DBConStr app setting; the caller has
        /// to open it and dispose of it.
        /// </summary>
        private SqlConnection GetConn()
        {
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            return conn;
        }
        /// <summary>
        /// Created once, when the class is first used; DoObbevik gives this same instance to
        /// AppVariable.conn on every call, so all packets share it.
        /// </summary>
        public static SqlConnection conn = (new ObbevikCommon()).GetConn();
        /// <summary>
        /// 字典传输的数据内核方法
        /// </summary>
        /// <param name="keys">keys的数量一定要与tblcod的数量相当</param>
        /// <param name="tblcod"></param>
        /// <param name="procedure">同步完成之后需要执行的存储过程</param>
        /// <param name="OperateType"></param>
        /// <param name="flagFiler">是否走过滤策略</param>
        public static void DoObbevik(string[] keys, string tblcod, string[] procedure,
            EnumCommon.HandleTypes[] OperateType, Boolean flagFiler)
        {
            string path = ezWeb.Constant.AppPath + "Log\\";//这是日志路径

            // Kept as text and parsed, so int.Parse gives 2000, the same port the
            // obbevikWithPerson overloads pass as a literal.
            string RequestPort = "2000";
            // Calling ToString throws NullReferenceException when there is no session or no
            // NODE_ID value.
            string orgCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            // These AppVariable settings are overwritten on every call, before the packet is
            // built.
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            SendParaObj sendpara = new SendParaObj(orgCode, string.Empty, int.Parse(RequestPort));
            // Position i pairs keys[i] with the i-th comma-separated name in tblcod and
            // OperateType[i]. For example, keys {"1,2","7"} with tblcod "A,B" gives table A the
            // keys "1,2" and table B the key "7". Fewer names or types than keys throws
            // IndexOutOfRangeException.
            for (int i = 0; i < keys.Length; i++)
            {
                sendpara.Addtable(new tableSendObj(keys[i].ToString(), tblcod.Split(',')[i].ToString(), OperateType[i]));
            }
            // Procedures are queued after all tables of the packet; an empty array adds none.
            for (int i = 0; i < procedure.Length; i++)
            {
                sendpara.AddProcedure(procedure[i]);
            }
            sendpara.FilerFlag = flagFiler;
            sendpara.SendSingleBag();


        }
        /// <summary>
        /// 获取目标端主键
        /// </summary>
        /// <param name="X00">主键字段名称</param>
        /// <param name="X01">表名</param>
        /// <param name="columValue">字段的值</param>
        /// <param name="ColumName">字段名称</param>
        /// <param name="CNtype">sql判断语句的类型,1:为等于，2：为in;3:将语句解释为sql语句</param>
        /// <returns></returns>
        public static string getKeys(string X00, string X01, string columValue, string ColumName, int CNtype)
        {
            System.Data.DataTable tb = new System.Data.DataTable();

            string keys = "";
            string strSql = "";
            // CNtype 1 binds columValue as the @columValue parameter; 2 places it into an IN list
            // as given, so "1,2,3" becomes in (1,2,3); 3 appends it as the rest of the statement,
            // such as a where clause. Any other value leaves strSql empty.
            switch (CNtype)
            {
                case 1:
                    strSql = "select " + X00 + " from  " + X01 + "  where " + ColumName + " = @columValue";
                    break;

                case 2:
                    strSql = "select " + X00 + " from  " + X01 + "  where " + ColumName + " in (" + columValue + ")";
                    break;

                case 3:
                    strSql = "select " + X00 + " from  " + X01 + " " + columValue;
                    break;
            }
            DataSet ds = new DataSet();
            // Uses its own new connection, which is disposed at the end of the using block, not
            // the shared static one.
            using (SqlConnection connection = new ObbevikCommon().GetConn())
            {
                connection.Open();
                SqlDataAdapter sda = new SqlDataAdapter(strSql, connection);
                if (CNtype == 1)
                    sda.SelectCommand.Parameters.AddWithValue("@columValue", columValue ?? "");
                sda.Fill(ds);
                connection.Close();
            }
            // Each row's X00 value is followed by a comma, and GetLastSignDelete is then called
            // with that separator. No rows leaves keys empty.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                keys += ds.Tables[0].Rows[i][X00].ToString() + ",";
            }
            keys = keys.GetLastSignDelete(",");
            return keys;
        }
        /// <summary>
        /// 获取HIBERNATE主键
        /// </summary>
        /// <returns></returns>
        public static string GetHiberPara(string dmcod, string tblcod)
        {
            // A blank or whitespace-only code list returns "" without querying; a null dmcod
            // throws.
            if (dmcod.Trim().Length == 0)
                return "";
            // Single quotes are doubled first, then each comma becomes a quoted separator, so
            // "A,B" becomes in ('A','B'). Only rows whose DmParentLev is 0 or 1 are read.
            string strSql = "select * from " + tblcod + " where dmcod in  ('" + dmcod.Replace("'", "''").Replace(",", "','") + "') and (DmParentLev =0 or DmParentLev=1)";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            string Keys = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each row gives "DmCod=DmParentCod", and the pairs are joined with commas, such
                // as "A=X,B=Y".
                string para = dt.Rows[i]["DmCod"].ToString() + "=" + dt.Rows[i]["DmParentCod"].ToString();
                Keys = Keys + para + ",";
            }
            Keys = Keys.GetLastSignDelete(",");
            return Keys;
        }
        /// <summary>
        /// 将人员同步到人员待确认表
        /// </summary>
        /// <param name="strKeys"></param>
        /// <param name="strTbls"></param>
        public static void obbevikWithPerson(string strKeys, string strTbls, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] HandleTypes)
        {
            // Largest number of keys sent in one packet.
            int iLen = 22;
            ArrayList arrMsg = new ArrayList();
            try
            {
                string[] ss = strKeys.Split(',');
                string strMsg = "";
                // Split always returns at least one element, so this check always passes; an empty
                // strKeys gives one empty key.
                if (ss.Length > 0)
                {
                    // With 22 keys or fewer, the whole list becomes a single message.
                    if (iLen >= ss.Length)
                    {
                        strMsg = "";
                        for (int i = 0; i < ss.Length; i++)
                        {
                            strMsg += ss[i] + ",";
                        }
                        CommonsMethod.GetLastSignDelete(ref strMsg, ",");
                        arrMsg.Add(strMsg);

                    }
                    else
                    {
                        // iCount counts the keys already in the current chunk, and a chunk closes
                        // on its 22nd key or on the last key. For example, 50 keys become chunks
                        // of 22, 22 and 6.
                        int iCount = 0;
                        string strNewKeys = "";
                        for (int i = 0; i < ss.Length; i++)
                        {
                            strNewKeys = strNewKeys == "" ? ss[i] : strNewKeys + "," + ss[i];
                            if (iCount == iLen - 1 || i == ss.Length - 1)
                            {
                                if (strNewKeys != "")
                                    arrMsg.Add(strNewKeys);
                                iCount = 0;
                                strNewKeys = "";
                            }
                            else
                                iCount++;
                        }
                    }
                }
                // Each chunk string is repeated once per table and joined with ';', so after the
                // split tb[i] is the same chunk for every i. Table i then gets it with
                // HandleTypes[i], which must have at least as many entries as there are tables.
                for (int j = 0; j < arrMsg.Count; j++)
                {
                    //要同步的表放到数组中
                    string tbs = "";
                    for (int i = 0; i < strTbls.Split(',').Length; i++)
                    {
                        tbs += arrMsg[j].ToString() + ";";
                    }
                    tbs = tbs.GetLastSignDelete(";");
                    string[] tb = tbs.Split(';');

                    // Every chunk goes out as its own packet, with no procedures.
                    SendParaObj sendpara = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(),
                       string.Empty, 2000);

                    //组装同步的包
                    for (int i = 0; i < tb.Length; i++)
                    {
                        sendpara.Addtable(new tableSendObj(tb[i].ToString(), strTbls.Split(',')[i].ToString(), HandleTypes[i]));
                    }

                    sendpara.SendSingleBag();
                }

            }
            catch (Exception ex)
            {
                // Rethrows the same exception with its stack trace kept, so this try block changes
                // nothing for callers.
                throw;
            }
        }

        /// <summary>
        /// Chunks and sends like the overload above, but proc is added only to the packet of the
        /// last chunk.
        /// </summary>
        public static void obbevikWithPerson(string strKeys, string strTbls, string[] proc, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] HandleTypes)
        {
            int iLen = 22;
            // Called on both inputs before they are split.
            strKeys = strKeys.GetLastSignDelete(",");
            strTbls = strTbls.GetLastSignDelete(",");
            ArrayList arrMsg = new ArrayList();
            try
            {
                string[] ss = strKeys.Split(',');
                string strMsg = "";
                if (ss.Length > 0)
                {
                    if (iLen >= ss.Length)
                    {
                        strMsg = "";
                        for (int i = 0; i < ss.Length; i++)
                        {
                            strMsg += ss[i] + ",";
                        }
                        CommonsMethod.GetLastSignDelete(ref strMsg, ",");
                        arrMsg.Add(strMsg);

                    }
                    else
                    {
                        int iCount = 0;
                        string strNewKeys = "";
                        for (int i = 0; i < ss.Length; i++)
                        {
                            strNewKeys = strNewKeys == "" ? ss[i] : strNewKeys + "," + ss[i];
                            if (iCount == iLen - 1 || i == ss.Length - 1)
                            {
                                if (strNewKeys != "")
                                    arrMsg.Add(strNewKeys);
                                iCount = 0;
                                strNewKeys = "";
                            }
                            else
                                iCount++;
                        }
                    }
                }
                for (int j = 0; j < arrMsg.Count; j++)
                {

                    //要同步的表放到数组中
                    string tbs = "";
                    // The last chunk takes this branch so that its packet also carries the
                    // procedures.
                    if (j == arrMsg.Count - 1)
                    {
                        //要同步的表放到数组中
                        for (int i = 0; i < strTbls.Split(',').Length; i++)
                        {
                            tbs += arrMsg[j].ToString() + ";";
                        }
                        tbs = tbs.GetLastSignDelete(";");
                        string[] tb = tbs.Split(';');

                        SendParaObj sendpara = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(),
                           string.Empty, 2000);

                        //组装同步的包
                        for (int i = 0; i < tb.Length; i++)
                        {
                            sendpara.Addtable(new tableSendObj(tb[i].ToString(), strTbls.Split(',')[i].ToString(), HandleTypes[i]));
                        }
                        for (int i = 0; i < proc.Length; i++)
                        {
                            sendpara.AddProcedure(proc[i]);
                        }

                        sendpara.SendSingleBag();
                    }
                    else
                    {
                        //要同步的表放到数组中
                        for (int i = 0; i < strTbls.Split(',').Length; i++)
                        {
                            tbs += arrMsg[j].ToString() + ";";
                        }
                        tbs = tbs.GetLastSignDelete(";");
                        string[] tb = tbs.Split(';');

                        SendParaObj sendpara = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(),
                           string.Empty, 2000);

                        //组装同步的包
                        for (int i = 0; i < tb.Length; i++)
                        {
                            sendpara.Addtable(new tableSendObj(tb[i].ToString(), strTbls.Split(',')[i].ToString(), HandleTypes[i]));
                        }
                        sendpara.SendSingleBag();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// keys holds one comma-separated list per table, and every list is cut at the same
        /// positions, iCount keys per batch.
        /// </summary>
        public static void obbevik(string[] keys, string tblcod, string[] proc, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] HandleTypes, int iCount)
        {
            try
            {
                Hashtable tbHash = new Hashtable();
                int InKeyCount = 0;
                if (keys.Length > 0)
                {
                    // The number of batches comes only from keys[0]; the other lists are cut at
                    // the same positions.
                    InKeyCount = keys[0].ToString().Split(',').Length;
                    // Ceiling division: 45 keys with iCount 20 give 3 batches. An iCount of 0
                    // throws DivideByZeroException.
                    int flagCount = InKeyCount % iCount == 0 ? InKeyCount / iCount : InKeyCount / iCount + 1;
                    string[] newkeys = new string[flagCount];
                    for (int last = 0; last < flagCount; last++)
                    {
                        string strKeysTmp = "";
                        // Inclusive range of this batch, with the end clamped to the last index;
                        // batch 2 of the example above covers indexes 40 to 44.
                        int iStart = last * iCount;
                        int iEnd = (iCount * (last + 1)) - 1;
                        iEnd = iEnd >= InKeyCount ? InKeyCount - 1 : iEnd;
                        string[] lastKeys = new string[keys.Length];

                        for (int j = 0; j < keys.Length; j++)
                        {
                            strKeysTmp = "";
                            string[] ss = keys[j].ToString().Split(',');
                            // The ss.Length bound lets a list shorter than keys[0] give fewer
                            // keys, or an empty string.
                            for (int i = iStart; i <= iEnd && i < ss.Length; i++)
                            {
                                strKeysTmp = strKeysTmp == "" ? ss[i].ToString() : strKeysTmp + "," + ss[i].ToString();
                            }
                            lastKeys[j] = strKeysTmp;
                        }

                        // Only the final batch carries the procedures, and every batch is sent
                        // with filtering on.
                        if (last == flagCount - 1)
                        {
                            DoObbevik(lastKeys, tblcod, proc, HandleTypes, true);
                        }
                        else
                        {
                            DoObbevik(lastKeys, tblcod, new string[] { }, HandleTypes, true);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// 用来检验某个节点是否被推数据规则所限制
        /// </summary>
        /// <returns></returns>
        public static Boolean CheckRuleOfCurrentNode() {
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            // Returns false when Z_NodeTree_PartySyn has a row for the session node with notsyn =
            // 1, and true otherwise; a missing NODE_ID throws.
            string sql = " select * from Z_NodeTree_PartySyn    where nodeid='"+nodeid.Replace("'", "''")+"'   and notsyn =1   ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return false;
            }
            else {
                return true;
            }
        }
    }
}
