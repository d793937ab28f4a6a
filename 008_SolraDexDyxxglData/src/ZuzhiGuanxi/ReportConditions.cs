/*
 * Reads row keys for people, units or organizations from SQL Server, groups them into comma-joined
 * batches and hands each batch, with a table code and a handle type, to FunctionTableRelationSend.
 * ReportPerson, ReportUnit and ReportOrgan run the key queries, get an ordered list of table codes
 * from gettablesortFactory, and call SendMessage once per code. SendMessage then picks a per-table
 * method that formats and batches the rows. All state is static and shared by every caller: the
 * KuaQuXian flags and target node switch the send methods to a longer form carrying the target
 * node and the session NODE_ID, and count sets the batch size. The flags must be set before a
 * report call, and a current HttpContext with Session["NODE_ID"] is needed by the send paths.
 */
namespace SolraDex.Dyxxgl.Data.ZuzhiGuanxi
{
    ///<summary>
    ///ReportConditions
    ///</summary>
    public class ReportConditions
    {

        /// <summary>
        /// When true, each send method appends KuaQuXianAimNode and the session NODE_ID to every
        /// batch and uses the FunctionTableRelationSend overload that takes a Message. When false,
        /// SendMessage skips the T_TRANSFERPERSON and A01_NODE_HISTORY codes entirely.
        /// </summary>
        public static bool KuaQuXianFlag = false;
        /// <summary>
        /// Read only in Send_T_Transferperson, where either this flag or KQXHuiZhiFlag switches the
        /// applyid lookup from the a00 column to newA00.
        /// </summary>
        public static  bool KQXTuiHuiFlag = false; 
        /// <summary>
        /// Besides switching the lookup column like KQXTuiHuiFlag, this flag makes ReportPerson
        /// replace its whole table list with the single code T_Transferperson.
        /// </summary>
        public static bool KQXHuiZhiFlag = false;
        /// <summary>
        /// Target node appended to batches and passed to Message when KuaQuXianFlag is set; it
        /// stays empty until a caller assigns it.
        /// </summary>
        public static string KuaQuXianAimNode = "";

        /// <summary>
        /// Created once when the class is first used and passed by ref into every Message built
        /// here, so all sends share this one connection.
        /// </summary>
        public static System.Data.SqlClient.SqlConnection conn = DataSource.Connection();

        /// <summary>
        /// Batch size for every send method: a table with at most count rows goes out as one batch,
        /// a larger one is cut into chunks of count keys. Sendinfo lowers it to 50 for A01 and puts
        /// it back to 200 afterwards; the other methods read whatever value is current.
        /// </summary>
        static int count = 200;//每个信息集上报条数
        /// <summary>
        /// 用于发送信息
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        public static void SendMessage(System.Data.DataTable dtsource, System.Data.DataTable dtHiber, System.Data.DataTable dtD01_B01_R, string x00, string tblcodStr)
        {
            // Callers in this class pass one code at a time, so this loop runs once. Each branch
            // compares the whole tblcodStr rather than the split part, and ToUpper makes the match
            // case-insensitive.
            for (int i = 0; i < tblcodStr.Split(',').Length; i++)
            {
                // Hierarchy codes ignore dtsource and send dtHiber, whose rows are sent as
                // DmCod=DmParentCod pairs.
                if (tblcodStr.ToUpper() == "ZB02_HIBER" || tblcodStr.ToUpper() == "PARTYMANA_HIBER")
                {
                    //ZB02 ,党建兼中层关系表的特殊处理
                    SendHiber(dtHiber, tblcodStr.ToUpper());
                }
                else if (tblcodStr.ToUpper() == "D01_B01_R")
                {
                    //D01_B01_R中间表特殊处理
                    SendD01_B01_R(dtD01_B01_R, "D01_B01_R");
                }
                else if (tblcodStr.ToUpper() == "D01_NODE_R" || tblcodStr.ToUpper() == "B01_NODE_R" || tblcodStr.ToUpper() == "A01_NODE_R")
                {
                    //X01_NODE_R特殊处理
                    SendX01_NODE_R(dtsource, tblcodStr.ToUpper());
                }
                else if (tblcodStr.ToUpper() == "T_TRANSFERPERSON")
                {
                    // Without KuaQuXianFlag this code is dropped here, so no transfer rows are
                    // sent in a normal report.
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
                    // Codes without a special branch are sent by key. IsSingleTable picks the
                    // handle type Sendinfo uses: single-record tables are sent as Update, others
                    // as AddAndUpdate.
                    if (!IsSingleTable(tblcodStr))
                    {
                        Sendinfo(dtsource, tblcodStr, false);
                    }
                    else
                    {
                        Sendinfo(dtsource, tblcodStr, true);
                    }

                }
            }
        }

        /// <summary>
        /// Joins the x00 column of dtsource into batches and sends each batch under tblcodStr.
        /// Before sending, it points AppVariable at a new connection built from the DBConStr
        /// setting, and at log and photo folders under the request's physical application path.
        /// </summary>
        private static void Sendinfo(System.Data.DataTable dtsource, string tblcodStr, bool flagSingle)
        {
            // Each call replaces AppVariable.conn with a fresh connection, so the adapter uses the
            // configured database rather than the static conn field.
            SolraDex.DXA.Adapter.JalviRex.AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString());
            SolraDex.DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
            // A01 batches are cut to 50 keys. The value is written to the shared count field and
            // restored after all batches are sent.
            if (tblcodStr.ToUpper() == "A01")
            {
                count = 50;
            }
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string BohaoStr = "";
            // An empty table leaves list empty, so the send loop below does nothing.
            if (dtsource.Rows.Count > 0)
            {
                // Up to count rows form a single batch. The loop leaves a trailing comma, which is
                // handed to GetLastSignDelete with "," before the string is added.
                if (dtsource.Rows.Count <= count)
                {
                    BohaoStr = "";
                    for (int j = 0; j < dtsource.Rows.Count; j++)
                    {
                        //单个人员
                        BohaoStr = BohaoStr + dtsource.Rows[j]["x00"].ToString() + ",";
                    }
                    SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref BohaoStr, ",");
                    list.Add(BohaoStr);
                }
                else
                {
                    // For more than count rows, count1 counts the keys in the current chunk. The
                    // chunk is flushed once it holds count keys (count1 == count - 1) or at the
                    // last row. With count 200 and 450 rows this gives chunks of 200, 200 and 50
                    // keys.
                    int count1 = 0;
                    string x00s = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        System.Data.DataRow dr = dtsource.Rows[i];
                        x00s = x00s == "" ? dr["x00"].ToString() : x00s + "," + dr["x00"].ToString();
                        if (count1 == count - 1 || i == dtsource.Rows.Count - 1)
                        {
                            if (x00s != "")
                                list.Add(x00s);
                            else
                                list = new System.Collections.ArrayList();
                            count1 = 0;
                            x00s = "";
                        }
                        else
                        {
                            count1++;
                        }
                    }
                }
            }
            // One FunctionTableRelationSend is built per batch string. The short constructor takes
            // the batch, the table code, the handle type, 2000 and the session NODE_ID.
            for (int i1 = 0; i1 < list.Count; i1++)
            {
                if (!KuaQuXianFlag)
                {
                    if (flagSingle)
                    {
                        SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() },
                            tblcodStr.ToUpper(), new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "", true);
                    }
                    else
                    {
                        SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() },
                           tblcodStr.ToUpper(), new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.AddAndUpdate }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "", true);
                    }
                }
                else
                {
                    // In this mode each batch gets ",<KuaQuXianAimNode>,<NODE_ID>" appended. A
                    // Message built from the session node and the target node is passed in as
                    // well.
                    if (flagSingle)
                    {
                        // The A01 branch differs from the branch below only in the value given to
                        // Message ("7" instead of "6").
                        if (tblcodStr.ToUpper() == "A01")
                        {
                            SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                         tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "7", ref conn, "2000", ""));

                        }
                        else
                        {
                            SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                         tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
                        }
                    }
                    else
                    {
                        SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                         tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.AddAndUpdate }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
                    }
                }
            }
            // Restores the default batch size so later tables and the other send methods go back
            // to 200.
            if (tblcodStr.ToUpper() == "A01")
            {
                count = 200;
            }
        }


        /// <summary>
        /// Hiber表特殊处理
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        private static void SendHiber(System.Data.DataTable dtsource, string tblcodStr)
        {
            // Uses the same batching as Sendinfo, but each entry is "DmCod=DmParentCod" from the
            // hierarchy table. For example, rows (U2,U1) and (U3,U2) give "U2=U1,U3=U2". It does
            // not set AppVariable or change count.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string BohaoStr = "";
            if (dtsource.Rows.Count > 0)
            {
                if (dtsource.Rows.Count <= count)
                {
                    BohaoStr = "";
                    for (int j = 0; j < dtsource.Rows.Count; j++)
                    {
                        //单个人员
                        BohaoStr = BohaoStr + dtsource.Rows[j]["DmCod"].ToString() + "=" + dtsource.Rows[j]["DmParentCod"].ToString() + ",";
                    }
                    SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref BohaoStr, ",");
                    list.Add(BohaoStr);
                }
                else
                {
                    int count1 = 0;
                    string x00s = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        System.Data.DataRow dr = dtsource.Rows[i];
                        x00s = x00s == "" ? dr["DmCod"].ToString() + "=" + dr["DmParentCod"].ToString() : x00s + "," + dr["DmCod"].ToString() + "=" + dr["DmParentCod"].ToString();
                        if (count1 == count - 1 || i == dtsource.Rows.Count - 1)
                        {
                            if (x00s != "")
                                list.Add(x00s);
                            else
                                list = new System.Collections.ArrayList();
                            count1 = 0;
                            x00s = "";
                        }
                        else
                        {
                            count1++;
                        }
                    }
                }
            }
            // Hierarchy batches are always sent as Update. Without KuaQuXianFlag the constructor
            // call has no trailing true argument, unlike Sendinfo's.
            for (int i1 = 0; i1 < list.Count; i1++)
            {
                if (!KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() },
                        tblcodStr.ToUpper(), new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");
                }
                else
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                         tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
                }
            }
        }


        /// <summary>
        /// D01_B01_R表特殊处理
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        private static void SendD01_B01_R(System.Data.DataTable dtsource, string tblcodStr)
        {
            // Same batching as SendHiber, with each entry built as "D00=B00" from the D01_B01_R
            // rows. For example, (O1,U5) and (O1,U6) give "O1=U5,O1=U6".
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string BohaoStr = "";
            if (dtsource.Rows.Count > 0)
            {
                if (dtsource.Rows.Count <= count)
                {
                    BohaoStr = "";
                    for (int j = 0; j < dtsource.Rows.Count; j++)
                    {
                        //单个人员
                        BohaoStr = BohaoStr + dtsource.Rows[j]["D00"].ToString() + "=" + dtsource.Rows[j]["B00"].ToString() + ",";
                    }
                    SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref BohaoStr, ",");
                    list.Add(BohaoStr);
                }
                else
                {
                    int count1 = 0;
                    string x00s = "";
                    for (int i = 0; i < dtsource.Rows.Count; i++)
                    {
                        System.Data.DataRow dr = dtsource.Rows[i];
                        x00s = x00s == "" ? dr["D00"].ToString() + "=" + dr["B00"].ToString() : x00s + "," + dr["D00"].ToString() + "=" + dr["B00"].ToString();
                        if (count1 == count - 1 || i == dtsource.Rows.Count - 1)
                        {
                            if (x00s != "")
                                list.Add(x00s);
                            else
                                list = new System.Collections.ArrayList();
                            count1 = 0;
                            x00s = "";
                        }
                        else
                        {
                            count1++;
                        }
                    }
                }
            }
            // Always sent as Update. The two branches differ only in whether the target node and
            // NODE_ID suffix and the Message are added.
            for (int i1 = 0; i1 < list.Count; i1++)
            {
                if (!KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() },
                        tblcodStr.ToUpper(), new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");
                }
                else
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                        tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
                }
            }
        }

        /// <summary>
        /// X01_NODE_R表特殊处理
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        public static void SendX01_NODE_R(System.Data.DataTable dtsource, string tblcodStr)
        {
            // Sends the first column of each row as an entry with a trailing "=", so keys K1 and
            // K2 give "K1=,K2=". It batches by count like the other send methods.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string BohaoStr = "";
            // Select with an empty filter returns every row of the table as an array.
            System.Data.DataRow[] drs = dtsource.Select("");
            if (drs.Length > 0)
            {

                if (drs.Length <= count)
                {
                    BohaoStr = "";
                    for (int j = 0; j < drs.Length; j++)
                    {
                        //单个人员
                        if (tblcodStr.ToUpper().Trim() == "D01_NODE_R")
                        {
                            BohaoStr = BohaoStr + drs[j][0].ToString() + "=" + ",";
                        }
                        else
                        {
                            BohaoStr = BohaoStr + drs[j][0].ToString() + "=" + ",";
                        }
                    }
                    SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref BohaoStr, ",");
                    list.Add(BohaoStr);
                }
                else
                {
                    int count1 = 0;
                    string x00s = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        System.Data.DataRow dr = drs[i];
                        if (tblcodStr.ToUpper().Trim() == "D01_NODE_R")
                        {
                            x00s = x00s == "" ? dr[0].ToString() + "=" : x00s + "," + dr[0].ToString() + "=";
                        }
                        else
                        {
                            x00s = x00s == "" ? dr[0].ToString() + "=" : x00s + "," + dr[0].ToString() + "=";
                        }
                        if (count1 == count - 1 || i == drs.Length - 1)
                        {
                            if (x00s != "")
                                list.Add(x00s);
                            else
                                list = new System.Collections.ArrayList();
                            count1 = 0;
                            x00s = "";
                        }
                        else
                        {
                            count1++;
                        }
                    }
                }
            }
            for (int i1 = 0; i1 < list.Count; i1++)
            {
                if (!KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() },
                        tblcodStr.ToUpper(), new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");
                }
                else
                {
                    // In this mode the suffix is written as the pairs "<target>=<target>" and
                    // "<NODE_ID>=<NODE_ID>", in the same key= form as the batch entries.
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "=" + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "=" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                        tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
                }
            }
        }

        /// <summary>
        /// T_Transferperson表特殊处理
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        public static void Send_T_Transferperson(System.Data.DataTable dtsource, string tblcodStr)
        {
            // Uses only the key in the first row's first column to look up applyid values in
            // t_transferperson, then batches those ids. Any further rows of dtsource are not used.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string BohaoStr = "";
            System.Data.DataRow[] drs = dtsource.Select("");
            if (drs.Length > 0)
            {
                System.Data.DataTable dt = null;
                // With neither flag set the key is matched against a00; with either flag set it is
                // matched against newA00.
                if (!KQXTuiHuiFlag && !KQXHuiZhiFlag)
                {
                   // Single quotes are doubled before the key is placed inside the quoted IN list.
                   dt=  DataSource.ExecuteQuery("select applyid as x00 from t_transferperson   where a00 in  ('" + drs[0][0].ToString().Replace("'", "''") + "')");

                }
                else
                {
                    dt = DataSource.ExecuteQuery("select applyid as x00 from t_transferperson   where newA00 in  ('" + drs[0][0].ToString().Replace("'", "''") + "')");

                }
                // From here drs holds the lookup result. If it is empty, the branch below still
                // adds one empty batch string.
                drs =dt.Select("");
                // Up to count ids are joined plainly, so 7 and 9 give "7,9". The chunked branch
                // below appends "=" to each id instead, giving "7=,9=".
                if (drs.Length <= count)
                {
                    BohaoStr = "";
                    for (int j = 0; j < drs.Length; j++)
                    {
                        //单个人员
                        if (tblcodStr.ToUpper().Trim() == "T_TRANSFERPERSON")
                        {
                            BohaoStr = BohaoStr + drs[j][0].ToString() + "," ;
                        }
                        else
                        {
                            BohaoStr = BohaoStr + drs[j][0].ToString() + "," ;
                        }
                    }
                    SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref BohaoStr, ",");
                    list.Add(BohaoStr);
                }
                else
                {
                    int count1 = 0;
                    string x00s = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        System.Data.DataRow dr = drs[i];
                        if (tblcodStr.ToUpper().Trim() == "T_TRANSFERPERSON")
                        {
                            x00s = x00s == "" ? dr[0].ToString() + "=" : x00s + "," + dr[0].ToString() + "=";
                        }
                        else
                        {
                            x00s = x00s == "" ? dr[0].ToString() + "=" : x00s + "," + dr[0].ToString() + "=";
                        }
                        if (count1 == count - 1 || i == drs.Length - 1)
                        {
                            if (x00s != "")
                                list.Add(x00s);
                            else
                                list = new System.Collections.ArrayList();
                            count1 = 0;
                            x00s = "";
                        }
                        else
                        {
                            count1++;
                        }
                    }
                }
            }
            // Batches are only sent when KuaQuXianFlag is set. A direct call without it builds the
            // list but sends nothing.
            for (int i1 = 0; i1 < list.Count; i1++)
            {
                if (KuaQuXianFlag)
                {
                    SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { list[i1].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                        tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation",
                        new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
                }
            }
        }

        /// <summary>
        /// A01_NODE_HISTORY表特殊处理
        /// </summary>
        /// <param name="dtsource"></param>
        /// <param name="tblcodStr"></param>
        public static void Send_A01_Node_History(System.Data.DataTable dtsource, string tblcodStr)
        {
            // Sends no batches. When KuaQuXianFlag is set, it sends the first row's first column
            // with the target node and NODE_ID suffix as a single Update, so dtsource must then
            // have at least one row.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            string BohaoStr = "";
            System.Data.DataRow[] drs = dtsource.Select("");
            if (KuaQuXianFlag)
            {
                SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend fts = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { drs[0][0].ToString() + "," + KuaQuXianAimNode + "," + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() },
                    tblcodStr.ToUpper(), new string[] { }, new[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update }, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation",
                    new SolraDex.DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), KuaQuXianAimNode, "", "", "6", ref conn, "2000", ""));
            }
        }

        /// <summary>
        /// Reads issinglerecord for the table from s_InfsetDefine. It returns true when no row
        /// exists, otherwise the scalar converted to bool.
        /// </summary>
        public static bool IsSingleTable(string tablename)
        {
            bool flag = true;
            // A null name concatenates as nothing, giving tblcod = '', which normally matches no
            // row and so yields true.
            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + (tablename == null ? null : tablename.Replace("'", "''")) + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                // The same SQL runs a second time through ExecuteScalar to take the first column
                // of the first row.
                if (System.Convert.ToBoolean(DataSource.ExecuteScalar(sql)))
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
        /// 上报人员信息
        /// </summary>
        /// <param name="a00"></param>
        /// <returns></returns>
        public static bool ReportPerson(string a00)
        {
            // Writes trace lines to ReportConditions.txt under MessageLog\DY in the application
            // folder, including the incoming keys, the table list, the row count and any exception
            // message.
            SolraDex.DXA.Adapter.JalviRex.WriteLog log = new SolraDex.DXA.Adapter.JalviRex.WriteLog(System.Web.HttpContext.Current.Request.PhysicalApplicationPath+ "MessageLog\\DY\\", "ReportConditions.txt");
            log.WriteLoge("aa");
            log.WriteLoge("a00" + a00);

            try
            {
                // Turns a comma list into the inside of a quoted IN list. For example, 1,O'Neil
                // becomes 1','O''Neil, and the query wraps it as ('1','O''Neil').
                a00 = a00.Replace("'", "''").Replace(",", "','");
                // GetATableSort already includes these three codes, so appending them makes
                // SendMessage process each of them again after the full list.
                string str = new ReportConditions().gettablesortFactory("A");
                if (str.Trim().Length > 0)
                {
                    str += ",T_Transferperson,A01_NODE_HISTORY,A01_NODE_R";
                }
                // This replaces the whole list. SendMessage sends T_Transferperson only when
                // KuaQuXianFlag is also set.
                if (KQXHuiZhiFlag)
                {
                    str = "T_Transferperson";
                }
                log.WriteLoge(str);

                System.Data.DataTable dt = new System.Data.DataTable();
                // Keeps only keys whose a01_node_r node has NotSyn = 0 in Z_NodeTree_PartySyn or
                // has no row there (the left join then gives null).
                dt = DataSource.ExecuteQuery("select a01_node_r.a00 as x00 from a01_node_r " +
                    "  left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=a01_node_r.nodeid " +
                    "where (  Z_NodeTree_PartySyn.NotSyn = 0 or  Z_NodeTree_PartySyn.NotSyn is null) " +
                    " and a01_node_r.a00 in  ('" + a00 + "')");
                log.WriteLoge(dt.Rows.Count.ToString());
                // If every key is filtered out, nothing is sent and the method still returns true.
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < str.Split(',').Length; i++)
                    {
                        log.WriteLoge(str.Split(',')[i].ToUpper());
                        SendMessage(dt, null, null, "A00", str.Split(',')[i].ToUpper());
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception is logged by message and turned into false. Batches sent before
                // the failure are not undone.
                log.WriteLoge(ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 单位人员信息
        /// </summary>
        /// <param name="b00"></param>
        /// <returns></returns>
        public static bool ReportUnit(string b00)
        {
            try
            {
                // Collects unit keys with the same NotSyn filter, plus zb02_hiber rows for units
                // present in b01_node_r and b01_dygl_function with dmparentlev 0 or 1. These are
                // ordered by dmparentlev, then UnitLev, so SendHiber batches follow that order.
                string str = new ReportConditions().gettablesortFactory("B");
                System.Data.DataTable dt = new System.Data.DataTable();
                System.Data.DataTable dtHiber = new System.Data.DataTable();
                dt = DataSource.ExecuteQuery("select b01_node_r.b00 as x00 from b01_node_r " +
                    "   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=b01_node_r.nodeid " +
                    "where (  Z_NodeTree_PartySyn.NotSyn = 0 or  Z_NodeTree_PartySyn.NotSyn is null) and " +
                    " b01_node_r.b00 in ('" + b00.Replace("'", "''").Replace(",", "','") + "')");


                dtHiber = DataSource.ExecuteQuery("  select dmcod,dmparentcod,dmparentlev from ("+
                    "  select distinct zb02_hiber.* ,UnitLev from zb02_hiber "+
                    "  inner join b01_node_r r  on r.b00=zb02_hiber.dmcod"+
                    "   inner join b01_dygl_function on b01_dygl_function.b00=zb02_hiber.dmcod "+
                    "   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid"+
                    "  where (  Z_NodeTree_PartySyn.NotSyn = 0 or  Z_NodeTree_PartySyn.NotSyn is null)"+
                    " and zb02_hiber.dmcod in ('" + b00.Replace("'", "''").Replace(",", "','") + "')" +
                    " and (dmparentlev =0 or dmparentlev =1) ) a order by "+
                    "  a.dmparentlev,a.UnitLev asc   ");

                for (int i = 0; i < str.Split(',').Length; i++)
                {
                    // null is passed for the D01_B01_R table; only the D01_B01_R code reads it.
                    SendMessage(dt, dtHiber, null, "B00", str.Split(',')[i].ToUpper());
                }

                return true;
            }
            catch (System.Exception)
            {
                // Exceptions are swallowed without logging and reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Unlike the person and unit paths, organization keys are not filtered through
        /// Z_NodeTree_PartySyn. The hierarchy rows come from Partymana_hiber joined with
        /// D01_Function, ordered by dmparentlev, then OrgLev. All D01_B01_R columns are loaded, and
        /// SendD01_B01_R reads D00 and B00 from them.
        /// </summary>
        public static bool ReportOrgan(string d00)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                System.Data.DataTable dtHiber = new System.Data.DataTable();
                System.Data.DataTable dtD01_B01_R = new System.Data.DataTable();
                string str = new ReportConditions().gettablesortFactory("D");
                dt = DataSource.ExecuteQuery("select d00 as x00 from d01_node_r " +
                    "  where   d01_node_r.d00 in ('" + d00.Replace("'", "''").Replace(",", "','") + "')");

                dtHiber = DataSource.ExecuteQuery("  select dmcod,dmparentcod,dmparentlev from ("+
                    "  select distinct Partymana_hiber.* ,OrgLev from Partymana_hiber  "+
                    "  inner join D01_Function on D01_Function.d00=Partymana_hiber.dmcod "+
                    "  where  Partymana_hiber .dmcod in ('" + d00.Replace("'", "''").Replace(",", "','") + "')"+
                    " ) a   order by a.dmparentlev,a.OrgLev asc");


                dtD01_B01_R = DataSource.ExecuteQuery("select * from D01_B01_R where d00 in ('" + d00.Replace("'", "''").Replace(",", "','") + "')  ");

                for (int i = 0; i < str.Split(',').Length; i++)
                {
                    SendMessage(dt, dtHiber, dtD01_B01_R, "D00", str.Split(',')[i].ToUpper());
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Maps the group letter, in any case, to its ordered table list. Any other letter returns
        /// an empty string.
        /// </summary>
        public string gettablesortFactory(string type)
        {

            switch (type.ToUpper())
            {
                case "A": return GetATableSort();
                case "B": return GetBTableSort();
                case "D": return GetDTableSort();
                default: return "";
            }

        }

        /// <summary>
        /// Selects the group A and C tables with iscandel = 0 that have at least one field tied to
        /// system id 2000, ordered by code length. A01 is taken out of the query result and put
        /// first, followed by A01_NODE_HISTORY and T_TRANSFERPERSON, with A01_NODE_R last. Query
        /// rows A01, A02 and C01 give "A01,A01_NODE_HISTORY,T_TRANSFERPERSON,A02,C01,A01_NODE_R".
        /// The order among codes of equal length is whatever the server returns.
        /// </summary>
        private string GetATableSort()
        {
            string str = "";
            System.Data.DataTable dt = DataSource.ExecuteQuery("select TblCod from s_InfsetDefine where iscandel =0 " +
                " and (grpCod = 'A' or grpCod = 'C') and tblcod in (select distinct tblcod "+
                " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))"+
                " order by len(TblCod)");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "A01")
                {
                    str = str + dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref str, ",");
            if (str.Length > 0)
            {
                str = "A01,A01_NODE_HISTORY,T_TRANSFERPERSON," + str + ",A01_NODE_R";
            }
            else
            {
                str = "A01,A01_NODE_HISTORY,T_TRANSFERPERSON,A01_NODE_R";
            }
            return str;
        }

        /// <summary>
        /// Same selection as GetATableSort for group B only. B01 is taken out and the list starts
        /// with B01, ZB02, ZB02_HIBER and B01_NODE_R. The ORDER BY grpcod sorts on a single value,
        /// so the remaining codes come in server order.
        /// </summary>
        private string GetBTableSort()
        {
            string str = "";
            System.Data.DataTable dt = DataSource.ExecuteQuery("select TblCod from s_InfsetDefine where iscandel =0 "+
                " and grpCod = 'B' and tblcod in (select distinct tblcod "+
                " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))"+
                " order by grpcod");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper()!="B01")
                {
                    str = str + dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref str, ",");
            if (str.Length > 0)
            {
                // ToUpper applies only to the literal prefix; the codes from the query keep their
                // stored case until the caller upper-cases each one.
                str = "B01,Zb02,Zb02_hiber,B01_node_r,".ToUpper() + str;
            }
            else
            {
                str = "B01,ZB02,Zb02_hiber,B01_node_r".ToUpper();
            }
            return str;
        }


        /// <summary>
        /// Same selection for group D. D01 is taken out and the list starts with D01, Partymana,
        /// Partymana_hiber, D01_node_r and D01_B01_R, so the hierarchy and relation tables are sent
        /// before the other organization tables.
        /// </summary>
        private string GetDTableSort()
        {
            string str = "";
            System.Data.DataTable dt = DataSource.ExecuteQuery("select TblCod from s_InfsetDefine where iscandel =0 " +
                " and grpCod = 'D' and tblcod in (select distinct tblcod " +
                " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='2000'))" +
                " order by grpcod");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["tblcod"].ToString().ToUpper() != "D01")
                {
                    str = str + dt.Rows[i]["tblcod"].ToString() + ",";
                }
            }
            SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref str, ",");
            if (str.Length > 0)
            {
                str = "D01,Partymana,Partymana_hiber,D01_node_r,D01_B01_R," + str;
            }
            else
            {
                str = "D01,Partymana,Partymana_hiber,D01_node_r,D01_B01_R";
            }
            return str;
        }
    }
}
