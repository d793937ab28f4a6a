/*
 * Sends person, unit and organisation records onward in chunks through FunctionTableRelationSend,
 * one table code at a time. ReportPerson, ReportUnit and ReportOrgan load the ids to send, get an
 * ordered list of table codes from gettablesortFactory, and pass each code to SendMessage.
 * SendMessage routes each code to a sender that joins the rows into comma-separated chunks and
 * builds one FunctionTableRelationSend per chunk. All of this shares static state: the
 * KuaQuXianFlag family and KuaQuXianAimNode pick the send variant, count sets the chunk size, and
 * conn is passed by ref into every cross-district Message. Every send reads Session["NODE_ID"], so
 * the code must run inside a web request whose session holds that key.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.JalviRex;
using System.Data.Odbc;
using System.Configuration;
using System.Web;


namespace SolraDex.DataShare.Data.ZuzhiGuanxi
{
    /// <summary>
    /// Static methods do the sending and keep state that lives across calls and requests; instances
    /// exist only to call gettablesortFactory and its private builders.
    /// </summary>
    public class ReportConditions
    {
        #region 静态属性和方法

        #region 静态属性
        /// <summary>
        /// When true, every sender takes the cross-district branch: KuaQuXianAimNode and the
        /// session node are appended to each payload and a Message object is attached. When false,
        /// T_TRANSFERPERSON and A01_NODE_HISTORY are skipped entirely.
        /// </summary>
        public static bool KuaQuXianFlag = false;//是否跨区县 true跨区县
        /// <summary>
        /// Read only by Send_T_Transferperson: if this flag or KQXHuiZhiFlag is set, transfer rows
        /// are matched on newA00 instead of a00.
        /// </summary>
        public static bool KQXTuiHuiFlag = false;//是否 跨区县退回 true 是跨区县退回
        /// <summary>
        /// Besides its role in Send_T_Transferperson, ReportPerson narrows the table list to
        /// T_Transferperson alone when this is set.
        /// </summary>
        public static bool KQXHuiZhiFlag = false;//是否 跨区县回执 true 是跨区县回执
        /// <summary>
        /// Target node used only in cross-district sends, both inside the payload string and as a
        /// separate constructor argument.
        /// </summary>
        public static string KuaQuXianAimNode = "";//跨区县机构节点
        /// <summary>
        /// Opened once when the type is initialised and passed by ref to every cross-district
        /// Message constructor, so it is shared by all callers.
        /// </summary>
        public static SqlConnection conn = DataSource.Connection();
        /// <summary>
        /// Chunk size shared by every sender. Sendinfo lowers it to 50 for A01 and sets it back to
        /// 200 at its end, so the other senders normally see 200.
        /// </summary>
        private static int count = 200;//预定义了一个中间变量

        #endregion

        #region 静态方法
        /// <summary>
        /// 发送信息主函数
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        public static void SendMessage(DataTable dtsource, DataTable dtHiber, DataTable dtD01_B01_R, string x00, string tblcodStr)
        {
            // The body compares the whole tblcodStr and not a piece of it, so a code with no comma
            // is dispatched once; every caller shown passes a single code.
            for (int k = 0; k < tblcodStr.Split(',').Length; k++)
            {
                // Hierarchy tables are sent from dtHiber, not dtsource. Only ReportUnit and
                // ReportOrgan supply that table; ReportPerson passes null.
                if (tblcodStr.ToUpper() == "ZB02_HIBER" || tblcodStr.ToUpper() == "PARTYMANA_HIBER")
                {
                    SendHiber(dtHiber, tblcodStr.ToUpper());
                }
                else if (tblcodStr.ToUpper() == "D01_B01_R")
                {
                    // Only ReportOrgan fills dtD01_B01_R, and only its table list contains this
                    // code.
                    SendD01_B01_R(dtD01_B01_R, "D01_B01_R");
                }
                else if (tblcodStr.ToUpper() == "D01_NODE_R" || tblcodStr.ToUpper() == "B01_NODE_R" || tblcodStr.ToUpper() == "A01_NODE_R")
                {
                    SendX01_NODE_R(dtsource, tblcodStr.ToUpper());
                }
                else if (tblcodStr.ToUpper() == "T_TRANSFERPERSON") 
                {
                    // Transfer records are sent only in cross-district mode; otherwise this code
                    // is silently skipped.
                    if (KuaQuXianFlag)
                    {
                        Send_T_Transferperson(dtsource, tblcodStr.ToUpper());
                    }
                }
                else if (tblcodStr.ToUpper() == "A01_NODE_HISTORY")
                {
                    if (KuaQuXianFlag)
                    {
                        Send_A01_Node_History(dtsource, tblcodStr.ToUpper());
                    }
                }
                else
                {
                    // Any other code counts as a plain data table. The single-record setting from
                    // s_InfsetDefine picks UpData for single-record tables and DataBatch for the
                    // others in Sendinfo.
                    if (IsSingleTable(tblcodStr))
                    {
                        Sendinfo(dtsource, tblcodStr, true);
                    }
                    else
                    {
                        Sendinfo(dtsource, tblcodStr, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the x00 column of dtsource in chunks of count ids. The handle type comes from
        /// flagSingle, and KuaQuXianFlag chooses between the plain and the cross-district
        /// constructor.
        /// </summary>
        private static void Sendinfo(DataTable dtsource, string tblcodStr, bool flagSingle)
        {
            
            // Throws NullReferenceException if the DBConStr app setting is missing, before
            // anything is sent.
            string strDBibCon = ConfigurationSettings.AppSettings["DBConStr"].ToString().Trim();
  
                string pp = strDBibCon;//数据连接字符串
                // Each call replaces the global AppVariable connection and the log and photo
                // paths. These paths come from the current request, so HttpContext.Current must
                // not be null.
                SolraDex.DXA.Adapter.JalviRex.AppVariable.conn = new
                SqlConnection(pp);//全局变量数据连接
                SolraDex.DXA.Adapter.JalviRex.AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";//日志文件存放目录
                SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";//照片存放目录

            // A01 rows are sent in smaller chunks of 50; the matching reset to 200 is at the end
            // of this method.
            if (tblcodStr.ToUpper() == "A01")
            {
                count = 50;
            }
            int su = 0;
            ArrayList ctrArray = new ArrayList();              //定义数组列表

            string ctrstr = "";

            // With no rows, ctrArray stays empty and the send loop below does nothing.
            if (dtsource.Rows.Count > 0)                         //控价数组非0
            {
                // Everything fits in one chunk: each id is followed by a comma, and the string is
                // then passed to CommonsMethod.GetLastSignDelete with ",".
                if (count >= dtsource.Rows.Count)               //每个数据段容量大于总行数，将总行数作为第一段容量
                {
                    ctrstr = "";
                    for (int j = 0; j < dtsource.Rows.Count; j++)
                    {
                        ctrstr += dtsource.Rows[j]["x00"].ToString() + ",";                     //保存容量内的数据
                    }
                    CommonsMethod.GetLastSignDelete(ref ctrstr, ",");
                    ctrArray.Add(ctrstr);                                                       //第一段增加到数组列表
                }
                else
                {                                                                               //容量小于行数，证明总行数大于每段容量，就要分段
                    // su counts ids already in the open chunk. Commas are placed only between ids,
                    // so this branch needs no trailing-comma step.
                    su = 0;
                    ctrstr = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        DataRow row = dtsource.Rows[i];
                        ctrstr = ctrstr == "" ? row["x00"].ToString() : ctrstr + "," + row["x00"].ToString();
                        // A chunk closes after count ids or at the last row. For example, 450 rows
                        // with count 200 close at i = 199, 399 and 449, giving chunks of 200, 200
                        // and 50 ids.
                        if (su == (count - 1) || i == dtsource.Rows.Count - 1)
                        {
                            if (ctrstr != "")
                                ctrArray.Add(ctrstr);
                            else
                                ctrArray = new ArrayList();
                            // Reset for the next chunk. su returns to 0, not 1, because it counts
                            // ids added before the current one.
                            su = 0;
                            ctrstr = "";
                        }
                        else
                        {
                            su++;
                        }
                    }
                }
            }

            // Each chunk gets its own FunctionTableRelationSend. The instance is never kept, so
            // the send relies entirely on the constructor.
            for (int gg = 0; gg < ctrArray.Count; gg++)                                             //根据数组列表的长度分多次发送
            {
                // The plain variant passes only the chunk, the upper-cased table code, one handle
                // type, 2000 and the session node.
                if (!ReportConditions.KuaQuXianFlag)
                {
                    if (flagSingle == true)
                    {
                        // A single-record table uses UpData.
                        SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                           new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                               { ctrArray[gg].ToString() },//x00
                                                 tblcodStr.ToUpper(),
                                                 new
                                                  SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                                      { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                                                 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");//发送实体，本身不变，见定义
                    }
                    else
                    {
                        // A table that is not single-record uses DataBatch; the arguments are
                        // otherwise the same.
                        SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                           new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                               { ctrArray[gg].ToString() },//x00
                                                 tblcodStr.ToUpper(),
                                                 new
                                                  SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                                      { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DataBatch },
                                                 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");//发送实体，本身不变，见定义
                    }
                }
                else
                {
                    // In cross-district mode the payload becomes chunk, target node and session
                    // node joined by commas. For example, "p1,p2" with target N9 and session N1
                    // becomes "p1,p2,N9,N1".
                    if (flagSingle == true)
                    {
                        // A01 differs from the other single-record tables only in the Message
                        // argument: it passes "7" where the others pass "6".
                        if (tblcodStr.ToUpper() == "A01")//人员信息表
                        {
                            SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                                new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                tblcodStr.ToUpper(),
                                new string[] { },//发送字段子集
                                new
                                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                { 
                                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData
                                },
                                2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "7", ref conn, "2000", ""));//发送实体，本身不变，见定义
                        }
                        else
                        {
                            SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                                new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                tblcodStr.ToUpper(),
                                new string[] { },//发送字段子集
                                new
                                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                { 
                                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData
                                },
                                2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
                        }
                    }
                    else
                    {
                        // Tables that are not single-record take the same cross-district form,
                        // with DataBatch in place of UpData.
                        SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                            new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                            { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                            tblcodStr.ToUpper(),
                            new string[] { },//发送字段子集
                            new
                            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                            { 
                                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DataBatch
                            },
                            2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
                    }
                   
                }
            }    
            // Restores the default chunk size that A01 lowered, so the senders that follow use 200
            // again.
            if (tblcodStr.ToUpper() == "A01")
            {
                count = 200;
            }
            
        }

        /// <summary>
        /// 把历史新表的数据发送出去
        /// </summary>
        /// <param name="dtsource">数据源</param>
        /// <param name="tblcodStr"></param>
        /// 
        private static void SendHiber(DataTable dtsource, string tblcodStr)//把历史新表的数据发送出去
        {
            // Builds "DmCod=DmParentCod" pairs from the hierarchy table and chunks them by the
            // shared count. For example, rows (u2,u1) and (u3,u1) give "u2=u1,u3=u1".
            ArrayList ctrArray = new ArrayList();
            string ctrstr = "";
            // An empty hierarchy table sends nothing. ReportPerson passes null here, which would
            // throw; its table list does not reach this method.
            if (dtsource.Rows.Count > 0)//控价数组非0
            {
                if (count >= dtsource.Rows.Count)//每个数据段容量大于总行数，将总行数作为第一段容量 
                {
                    ctrstr = "";

                    for (int j = 0; j < dtsource.Rows.Count; j++)
                    {
                        ctrstr += dtsource.Rows[j]["DmCod"].ToString() + "=" + dtsource.Rows[j]["DmParentCod"].ToString() + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref ctrstr, ",");
                    ctrArray.Add(ctrstr);
                }
                else
                {
                    // Same chunking rule as Sendinfo: a chunk closes after count pairs or at the
                    // last row.
                    int su = 0; //容量小于行数，证明总行数大于每段容量，就要分段
                    ctrstr = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        DataRow row = dtsource.Rows[i];
                        ctrstr = ctrstr == "" ? row["DmCod"].ToString() + "=" + row["DmParentCod"].ToString() : ctrstr + "," + row["DmCod"].ToString() + "=" + row["DmParentCod"].ToString();
                        if (su == (count - 1) || i == dtsource.Rows.Count - 1)
                        {
                            if (ctrstr != "")
                                ctrArray.Add(ctrstr);
                            else
                                ctrArray = new ArrayList();
                            su = 0;
                            ctrstr = "";
                        }
                        else
                        {
                            su++;
                        }
                    }
                }
            }

            // Hierarchy rows always use UpData. The cross-district branch appends target and
            // session node just as Sendinfo does, and passes Message kind "6".
            for (int gg = 0; gg < ctrArray.Count; gg++)
            {
                if (!ReportConditions.KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                            { ctrArray[gg].ToString() },//x00
                                              tblcodStr.ToUpper(),
                                              new
                                               SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                                   { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                                              2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");//发送实体，本身不变，见定义
                }
                else
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                            { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                              tblcodStr.ToUpper(),
                              new string[] { },//发送字段子集
                              new
                               SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                   { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                              2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
                }
            }
        }

        /// <summary>
        ///  把D01_B01_R 的表数据发送到目的地
        /// </summary>
        /// <param name="dtsource">数据源</param>
        /// <param name="tblcodStr">所处理的表代码</param>
        /// 
        private static void SendD01_B01_R(DataTable dtsource, string tblcodStr)//把D01_B01_R表的数据发送出去
        {
            // Sends "D00=B00" pairs linking each organisation to its unit. For example, rows
            // (d1,b1) and (d1,b2) give "d1=b1,d1=b2".
            ArrayList ctrArray = new ArrayList();
            string ctrstr = "";
            // ReportOrgan fills this table with every D01_B01_R row for the requested
            // organisations; if there are none, nothing is sent.
            if (dtsource.Rows.Count > 0)//控价数组非0
            {
                if (count >= dtsource.Rows.Count)//每个数据段容量大于总行数，将总行数作为第一段容量
                {
                    ctrstr = "";

                    for (int j = 0; j < dtsource.Rows.Count; j++)
                    {
                        ctrstr += dtsource.Rows[j]["D00"].ToString() + "="+ dtsource.Rows[j]["B00"].ToString() + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref ctrstr, ",");
                    ctrArray.Add(ctrstr);//第一段增加到数组列表
                }
                else
                {//容量小于行数，证明总行数大于每段容量，就要分段
                    // Chunks close after count pairs or at the last row, as in the other senders.
                    int su = 0;
                    ctrstr = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        DataRow row = dtsource.Rows[i];
                        ctrstr = ctrstr == "" ? row["D00"].ToString() + "=" + row["B00"].ToString() : ctrstr + "," + row["D00"].ToString() + "=" + row["B00"].ToString();
                        if (su == (count - 1) || i == dtsource.Rows.Count - 1)
                        {
                            if (ctrstr != "")
                                ctrArray.Add(ctrstr);
                            else
                                ctrArray = new ArrayList();
                            su = 0;
                            ctrstr = "";
                        }
                        else
                        {
                            su++;
                        }
                    }
                }
            }

            // One send per chunk with UpData; cross-district mode adds target and session node and
            // Message kind "6".
            for (int gg = 0; gg < ctrArray.Count; gg++)                                             //根据数组列表的长度分多次发送
            {
                if (!ReportConditions.KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                            { ctrArray[gg].ToString() },//x00
                                              tblcodStr.ToUpper(),
                                              new
                                               SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                                   { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                                              2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");//发送实体，本身不变，见定义
                }
                else
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                        { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                              tblcodStr.ToUpper(),
                        new string[] { },//发送字段子集
                        new
                         SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                             { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                        2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
                }
            }
            
        }
        /// <summary>
        ///  把xx01_NODE_R 的表数据发送到目的地
        /// </summary>
        /// <param name="dtsource">数据源</param>
        /// <param name="tblcodStr">所处理的表代码</param>
        /// 
        public static void SendX01_NODE_R(DataTable dtsource, string tblcodStr)
        {
            
                // Sends the ids in column 0 as "id=" entries with nothing after the "=". For
                // example, ids d1 and d2 give "d1=,d2=".
                ArrayList ctrArray = new ArrayList();
                string ctrstr = "";
                // An empty filter to DataTable.Select returns every row, so rowsz holds all rows
                // of dtsource.
                DataRow[] rowsz = dtsource.Select("");
                if (rowsz.Length > 0)                          //控价数组非0
                {
                    if (count >= rowsz.Length)                 //每个数据段容量大于总行数，将总行数作为第一段容量
                    {
                        ctrstr = "";
                        for (int j = 0; j < rowsz.Length; j++)
                        {
                            // Both branches build the same "id=," text, so D01_NODE_R is treated
                            // the same as B01_NODE_R and A01_NODE_R.
                            if (tblcodStr.ToUpper().Trim() == "D01_NODE_R")
                            {
                                ctrstr += rowsz[j][0].ToString() + "=,";
                            }
                            else
                            {
                                ctrstr += rowsz[j][0].ToString() + "=,";
                            }
                        }
                        CommonsMethod.GetLastSignDelete(ref ctrstr, ",");
                        ctrArray.Add(ctrstr);              //第一段增加到数组列表
                    }
                    else
                    {                                           //容量小于行数，证明总行数大于每段容量，就要分段
                        // The chunked form joins "id=" entries with commas only between them,
                        // matching the single-chunk result once its last comma is removed.
                        int su = 0;
                        ctrstr = "";
                        for (int i = 0; i < rowsz.Length; i++)
                        {
                            DataRow row = rowsz[i];
                            if (tblcodStr.ToUpper().Trim() == "D01_NODE_R")
                            {
                                ctrstr = ctrstr == "" ? row[0].ToString() + "=" : ctrstr + "," + row[0].ToString() + "=";
                            }
                            else
                            {
                                ctrstr = ctrstr == "" ? row[0].ToString() + "=" : ctrstr + "," + row[0].ToString() + "=";
                            }
                            if (su == (count - 1) || i == rowsz.Length - 1)
                            {
                                if (ctrstr != "")
                                    ctrArray.Add(ctrstr);
                                else
                                    ctrArray = new ArrayList();
                                su = 0;
                                ctrstr = "";
                            }
                            else
                            {
                                su++;
                            }
                        }
                    }
                }
            // Each chunk is sent with UpData.
            for (int gg = 0; gg < ctrArray.Count; gg++)                  //根据数组列表的长度分多次发送
            {
                if (!ReportConditions.KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                                            { ctrArray[gg].ToString() },//x00
                                              tblcodStr.ToUpper(),
                                              new
                                               SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                                                   { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                                              2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");//发送实体，本身不变，见定义
                }
                else
                {
                    // Unlike the other senders, the cross-district payload adds the target and
                    // session node as self-pairs. For example, "d1=" with target N9 and session N1
                    // becomes "d1=,N9=N9,N1=N1".
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                        { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "="+KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "=" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                              tblcodStr.ToUpper(),
                        new string[] { },//发送字段子集
                        new
                         SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                             { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                        2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
                }
            }
           
        }

        /// <summary>
        /// Looks up transfer applications for the person in the first row of dtsource and sends
        /// their applyid values. Sends happen only in cross-district mode, which SendMessage also
        /// requires before calling this.
        /// </summary>
        public static void Send_T_Transferperson(DataTable dtsource, string tblcodStr)
        {
            ArrayList ctrArray = new ArrayList();
            string ctrstr = "";
            // Only rowsz[0][0] is used below, so a multi-person dtsource sends transfers for the
            // first person only.
            DataRow[] rowsz = dtsource.Select("");
            if (rowsz.Length > 0)
            {
                DataTable dt = null;

                // With neither the KQXTuiHuiFlag nor the KQXHuiZhiFlag flag set, rows are matched
                // on a00; if either is set, on newA00. Quotes in the id are doubled so it stays
                // inside the string literal.
                if (!KQXTuiHuiFlag && !KQXHuiZhiFlag)
                {
                    dt = DataSource.ExecuteQuery("select applyid as x00 from t_transferperson   where a00 in  " + "('" + rowsz[0][0].ToString().Replace("'", "''") + "')");
                }
                else 
                {
                    dt = DataSource.ExecuteQuery("select applyid as x00 from t_transferperson   where newA00 in  " + "('" + rowsz[0][0].ToString().Replace("'", "''") + "')");
                }
                // From here on rowsz holds the transfer rows, not the input rows.
                rowsz = dt.Select("");

                // When the lookup finds no rows, this branch still runs (count >= 0) and adds one
                // chunk built from no ids.
                if (count >= rowsz.Length)                 //每个数据段容量大于总行数，将总行数作为第一段容量
                {
                    ctrstr = "";
                    for (int j = 0; j < rowsz.Length; j++)
                    {
                        // Both branches append the bare applyid and a comma; no "=" is added in
                        // the single-chunk form.
                        if (tblcodStr.ToUpper().Trim() == "T_TRANSFERPERSON")
                        {
                            ctrstr += rowsz[j][0].ToString() + ",";
                        }
                        else
                        {
                            ctrstr += rowsz[j][0].ToString() + ",";
                        }
                    }
                    CommonsMethod.GetLastSignDelete(ref ctrstr, ",");
                    ctrArray.Add(ctrstr);              //第一段增加到数组列表
                }
                else
                {                                           //容量小于行数，证明总行数大于每段容量，就要分段
                    // In the chunked form each applyid is followed by "=", so for example a1 and
                    // a2 give "a1=,a2=".
                    int su = 0;
                    ctrstr = "";
                    for (int i = 0; i < rowsz.Length; i++)
                    {
                        DataRow row = rowsz[i];
                        if (tblcodStr.ToUpper().Trim() == "T_TRANSFERPERSON")
                        {
                            ctrstr = ctrstr == "" ? row[0].ToString() + "=" : ctrstr + "," + row[0].ToString() + "=";
                        }
                        else
                        {
                            ctrstr = ctrstr == "" ? row[0].ToString() + "=" : ctrstr + "," + row[0].ToString() + "=";
                        }
                        if (su == (count - 1) || i == rowsz.Length - 1)
                        {
                            if (ctrstr != "")
                                ctrArray.Add(ctrstr);
                            else
                                ctrArray = new ArrayList();
                            su = 0;
                            ctrstr = "";
                        }
                        else
                        {
                            su++;
                        }
                    }
                }
            }

            // Unlike the other senders there is no plain branch; chunks are sent only when
            // KuaQuXianFlag is set, with target and session node appended.
            for (int gg = 0; gg < ctrArray.Count; gg++)                  //根据数组列表的长度分多次发送
            {
                if (ReportConditions.KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                        new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                        { ctrArray[gg].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                              tblcodStr.ToUpper(),
                        new string[] { },//发送字段子集
                        new
                         SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                             { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                        2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
                }
            }
        }
        /// <summary>
        /// Sends one history message for the first id in dtsource, with target and session node
        /// appended. An empty dtsource makes rowsz[0] throw IndexOutOfRangeException; ReportPerson
        /// avoids this by checking its row count first.
        /// </summary>
        public static void Send_A01_Node_History(DataTable dtsource, string tblcodStr)
        {

            ArrayList ctrArray = new ArrayList();
            string ctrstr = "";
            DataRow[] rowsz = dtsource.Select("");
            // Sends only in cross-district mode; SendMessage already requires the same flag before
            // calling this.
            if (KuaQuXianFlag)
            {
                SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fs =
                       new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[1]
                        { rowsz[0][0].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },//x00
                                              tblcodStr.ToUpper(),
                        new string[] { },//发送字段子集
                        new
                         SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]
                             { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UpData },
                        2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));//发送实体，本身不变，见定义
            }
           
        }

        /// <summary>
        /// 是否单记录表
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <returns>boolean : 是，返回true;否，返回false</returns>
        public static bool IsSingleTable(string tablename)
        {
            // Defaults to true, so a table code with no s_InfsetDefine row is treated as
            // single-record and sent with UpData.
            bool flag = true;
            // A null name becomes an empty string and quotes are doubled so the name stays inside
            // the literal.
            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + (tablename ?? "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                // The same query runs a second time through ExecuteScalar to read the first column
                // of the first row. Convert.ToBoolean treats a numeric value as true when it is
                // non-zero.
                if (Convert.ToBoolean(DataSource.ExecuteScalar(sql)))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// 报送人员相关信息
        /// </summary>
        /// <param name="a00">人员ID</param>
        /// <returns></returns>
        public static bool ReportPerson(string a00)
        {
            // The log writer is created outside the try block, so a failure here reaches the
            // caller instead of returning false.
            SolraDex.DXA.Adapter.JalviRex.WriteLog tl = new WriteLog(HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\DY\\", "ReportConditions.txt");
            tl.WriteLoge("aa");
            tl.WriteLoge("a00" + a00);
            try
            {
                // Turns a comma-separated id list into quoted SQL items. For example, "p1,p2"
                // becomes "p1','p2", which the query wraps as ('p1','p2').
                a00 = a00.Replace("'", "''").Replace(",", "','");
                string tablesort = "";

                ReportConditions rp1 = new ReportConditions();

                tablesort = rp1.gettablesortFactory("A");
                // GetATableSort always ends with A01_NODE_R, so with it this append does not fire.
                // The append only matters for a non-empty list that lacks that code.
                if (tablesort.Trim().Length > 0 && tablesort.ToUpper().IndexOf("A01_NODE_R") < 0)
                {
                    tablesort += ",T_Transferperson,A01_NODE_HISTORY,A01_NODE_R";
                }
                // With the KQXHuiZhiFlag flag set, only transfer records are sent and the computed
                // order is discarded.
                if (KQXHuiZhiFlag) 
                {
                    tablesort = "T_Transferperson";
                }
                tl.WriteLoge(tablesort);
                DataTable dt1 = new DataTable();
                // Keeps only persons whose a01_node_r node is not marked NotSyn. The left join
                // also keeps nodes that have no Z_NodeTree_PartySyn row, because NotSyn is then
                // null.
                dt1 = DataSource.ExecuteQuery("select a01_node_r.a00 as x00 from a01_node_r   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=a01_node_r.nodeid where (  Z_NodeTree_PartySyn.NotSyn = 0 or  Z_NodeTree_PartySyn.NotSyn is null)  and a01_node_r.a00 in  " + "('" + a00 + "')");
                tl.WriteLoge(dt1.Rows.Count.ToString());
                // Nothing is sent when no person passes the filter; the method still returns true.
                if (dt1.Rows.Count > 0)                                                           //控价数组非0
                {
                    // Each table code is sent in turn, in the order built by the table-order
                    // factory. All codes reuse dt1, the list of person ids.
                    for (int j = 0; j < tablesort.Split(',').Length; j++)
                    {
                        tl.WriteLoge(tablesort.Split(',')[j].ToUpper());
                        SendMessage(dt1, null, null, "A00", tablesort.Split(',')[j].ToUpper());
                    }

                }
                return true;
            }
            catch (Exception e1)
            {
                // Any failure in the query or in sending is written to the log, and the method
                // returns false instead of throwing.
                tl.WriteLoge(e1.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 报送单位相关信息
        /// </summary>
        /// <param name="b00">单位ID</param>
        /// <returns></returns>
        public static bool ReportUnit(string b00)
        {
            try
            {
                string tablesort = "";

                ReportConditions rp1 = new ReportConditions();

                // For unit type B the table list always starts with B01, ZB02, ZB02_HIBER and
                // B01_NODE_R, upper-cased.
                tablesort = rp1.gettablesortFactory("B");
                b00 = b00.Replace("'", "''").Replace(",", "','");
                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();
                // Selects unit ids whose node is not marked NotSyn, with the same left-join rule
                // as ReportPerson.
                dt1 = DataSource.ExecuteQuery("select b01_node_r.b00 as x00 from b01_node_r   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=b01_node_r.nodeid where (  Z_NodeTree_PartySyn.NotSyn = 0 or  Z_NodeTree_PartySyn.NotSyn is null) and  b01_node_r.b00 in " + "('" + b00 + "')");
                // Loads the unit hierarchy rows for the requested units, restricted to dmparentlev
                // 0 or 1. They are ordered by dmparentlev and then UnitLev, so SendHiber sends
                // them in that order.
                dt2 = DataSource.ExecuteQuery("  select dmcod,dmparentcod,dmparentlev from (  select distinct zb02_hiber.* ,UnitLev from zb02_hiber   inner join b01_node_r r  on r.b00=zb02_hiber.dmcod    inner join b01_dygl_function on b01_dygl_function.b00=zb02_hiber.dmcod    left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid   where (  Z_NodeTree_PartySyn.NotSyn = 0 or  Z_NodeTree_PartySyn.NotSyn is null)  and zb02_hiber.dmcod in "+"('" + b00+ "')"+"  and (dmparentlev =0 or dmparentlev =1) ) a order by   a.dmparentlev,a.UnitLev asc   ");
                
                // Unlike ReportPerson, the sends run even when dt1 is empty; each sender then
                // sends nothing for its empty table.
                for (int j = 0; j < tablesort.Split(',').Length; j++)
                {
                    SendMessage(dt1, dt2, null, "B00", tablesort.Split(',')[j].ToUpper());
                }


                return true;
            }
            catch (Exception)
            {
                // Exceptions are swallowed without logging; the only sign of failure is the false
                // result.
                return false;
            }
        }

        /// <summary>
        /// 报送机构相关信息
        /// </summary>
        /// <param name="d00">机构ID</param>
        /// <returns></returns>
        public static bool ReportOrgan(string d00)
        {
            try
            {
                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();
                DataTable dt3 = new DataTable();
                string tablesort = "";

                ReportConditions rp1 = new ReportConditions();

                tablesort = rp1.gettablesortFactory("D");
                // Organisation ids are read from d01_node_r with no NotSyn filter, unlike the
                // person and unit queries.
                dt1 = DataSource.ExecuteQuery("select d00 as x00 from d01_node_r  where   d01_node_r.d00 in " + "('" + d00.Replace("'", "''").Replace(",", "','") + "')");
                // Loads the Partymana_hiber rows for these organisations, ordered by dmparentlev
                // and then OrgLev, for SendHiber.
                dt2 = DataSource.ExecuteQuery("  select dmcod,dmparentcod,dmparentlev from (  select distinct Partymana_hiber.* ,OrgLev from Partymana_hiber    inner join D01_Function on D01_Function.d00=Partymana_hiber.dmcod   where  Partymana_hiber .dmcod in "+"('" + d00.Replace("'", "''").Replace(",", "','") + "') ) a   order by a.dmparentlev,a.OrgLev asc");
                // Loads every unit link of the organisations; SendD01_B01_R sends these as
                // "D00=B00" pairs.
                dt3 = DataSource.ExecuteQuery("select * from D01_B01_R where d00 in " + "('" + d00.Replace("'", "''").Replace(",", "','") + "')  ");
                for (int j = 0; j < tablesort.Split(',').Length; j++)
                {
                    // GetDTableSort does not upper-case its list, so each code is upper-cased here
                    // to match SendMessage's comparisons.
                    SendMessage(dt1, dt2, dt3, "D00", tablesort.Split(',')[j].ToUpper());
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #endregion
        #region 类公共属性和方法

        #region 属性
        #endregion

        #region 方法


        /// <summary>
        /// 按类别取得表的发送顺序，此处控制表依附关系级别的发送顺序
        /// </summary>
        /// <param name="type"></param>
        public string gettablesortFactory(string type)
        {
            switch (type.ToUpper())
            {
                case "A":
                    return GetATableSort();
                case "B":
                    return GetBTableSort();
                case "D":
                    return GetDTableSort();
            }
            return "";
        }
        /// <summary>
        /// 人员是按依附关系级别的发送顺序
        /// </summary>
        /// <returns>取得人员需报送的附属表的顺序</returns>
        private string GetATableSort()
        {
            string tablesort = "";
            DataTable dt = DataSource.ExecuteQuery("select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = 'A' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))  order by len(TblCod)");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A01 is skipped here because it is always placed first below.
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "A01")
                {
                    tablesort += dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            CommonsMethod.GetLastSignDelete(ref tablesort, ",");
            if (tablesort.Length > 0)
            {
                // For example, configured tables A01, A02 and A05 give
                // "A01,A01_NODE_HISTORY,T_TRANSFERPERSON,A02,A05,A01_NODE_R".
                tablesort = "A01,A01_NODE_HISTORY,T_TRANSFERPERSON," + tablesort + ",A01_NODE_R";
            }
            else
            {
                tablesort = "A01,A01_NODE_HISTORY,T_TRANSFERPERSON,A01_NODE_R";
            }

            return tablesort;
        }

        /// <summary>
        /// 单位是按依附关系级别的发送顺序
        /// </summary>
        /// <returns>取得单位需报送的附属表的顺序</returns>
        private string GetBTableSort()
        {
            string tablesort = "";
            // Every row has grpCod 'B', so ordering by grpcod leaves the order of these tables to
            // the database.
            DataTable dt = DataSource.ExecuteQuery("select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'B' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))  order by grpcod");
         
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "B01")
                {
                    tablesort += dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }

            CommonsMethod.GetLastSignDelete(ref tablesort, ",");


            if (tablesort.Length > 0)
            {
                // The whole list is upper-cased. For example, a configured table B02 gives
                // "B01,ZB02,ZB02_HIBER,B01_NODE_R,B02".
                tablesort = ("B01,Zb02,Zb02_hiber,B01_node_r," + tablesort).ToUpper();
            }
            else
            {
                tablesort = ("B01,ZB02,Zb02_hiber,B01_node_r").ToUpper();
            }
            return tablesort;
        }
        /// <summary>
        /// 机构是按依附关系级别的发送顺序
        /// </summary>
        /// <returns>取得机构需报送的附属表的顺序</returns>
        private string GetDTableSort()
        {
            string tablesort = "";
            DataTable dt = DataSource.ExecuteQuery("select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'D' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))  order by grpcod");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "D01")
                {
                    tablesort += dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }

            CommonsMethod.GetLastSignDelete(ref tablesort, ",");

            if (tablesort.Length > 0)
            {
                // Unlike the unit list this is not upper-cased; ReportOrgan upper-cases each code
                // before dispatch.
                tablesort = "D01,Partymana,Partymana_hiber,D01_node_r,D01_B01_R," + tablesort;
            }
            else
            {
                tablesort = "D01,Partymana,Partymana_hiber,D01_node_r,D01_B01_R";
            }
            return tablesort;
        }

        #endregion

        #endregion
    }
}
