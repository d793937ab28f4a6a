/*
 * Filters the keys of an information-set maintenance operation down to those that should produce
 * messages, then passes keys, table codes and procedure names to FunctionTableRelationSend. The
 * sending methods copy log and photo paths and the shared static connection into AppVariable, read
 * NODE_ID from the current HTTP session and, except DataReportDoObbevik, filter first: Filter4GB
 * routes each table's comma-separated keys to a person or unit check chosen by the table's group,
 * while the batch-update path keeps person ids paired with secondary keys. Batching methods cut
 * long key lists into groups and call the single-group methods once per group.
 */
using System;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Data
{
    public class ObbevikCommon
    {
        /// <summary>
        /// Created once when the class is first used and shared by every caller through
        /// AppVariable.conn; GetConn only constructs the connection from the DBConStr app setting
        /// and does not open it.
        /// </summary>
        public static SqlConnection conn = new ObbevikCommon().GetConn();
        /// <summary>
        ///  连接到人事统计数据库
        /// </summary>
        /// <returns></returns>
        private SqlConnection GetConn()
        {
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            return conn;
        }
        /// <summary>
        /// GB信息集维护增删改消息执行方法
        /// </summary>
        /// <param name="keys">A00聚合的字符串数组</param>
        /// <param name="tblcod">tblcod聚合的字符串数组</param>
        /// <param name="procedure">方法名称数组</param>
        /// <param name="OperateType">维护类型</param>
        public static void DoObbevik(string[] keys, string tblcod, string[] procedure, EnumCommon.HandleTypes[] OperateType, string FunctionName)
        {
            string LogPath = SolraDex.ezWeb.Constant.AppPath + @"Log\";
            string ModuleID = "1011";
            // Throws NullReferenceException when there is no current HTTP context or the session
            // holds no NODE_ID, before any filtering or sending happens.
            string SysCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            // AppVariable fields are static, so these assignments replace the values for every
            // caller, not only this request; they are set before the filter and the send run.
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            //进行权限过滤
            Hashtable hsTables = Filter4GB(keys, tblcod);
            // Filter4GB returns null when no table keeps any key, and then no message is built at
            // all.
            if (hsTables != null)
            {
                // Replaces the inputs with the filtered versions: 'key' holds one comma list per
                // surviving table joined by '&', and 'table' holds the surviving table codes in
                // the same order, so keys[i] still belongs to the i-th table. Example: keys
                // {"p1,p2","u1"} with tables "A01,B01", where A01 is a person table, B01 a unit
                // table, only p1 passes and u1 fails, gives keys {"p1"} and tblcod "A01".
                foreach (DictionaryEntry item in hsTables)
                {
                    if (item.Key.ToString().ToLower() == "key")
                    {
                        keys = item.Value.ToString().Split('&');
                    }
                    else if (item.Key.ToString().ToLower() == "table")
                    {
                        tblcod = item.Value.ToString();
                    }
                }

                // Only the constructor call matters here; the reference is not used afterwards,
                // and ModuleID is parsed from its fixed string on every call.
                FunctionTableRelationSend send =
                    new FunctionTableRelationSend(keys, tblcod, procedure, OperateType, int.Parse(ModuleID), SysCode, string.Empty, FunctionName);
            }

        }
        /// <summary>
        /// 调用维护消息执行的方法（应需求把MessageType改为匹配方式，因为status属性为bool类型了）
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="tblcod"></param>
        /// <param name="procedure"></param>
        /// <param name="OperateType"></param>
        /// <param name="FunctionName"></param>
        public static void DoObbevikHaveFlag(string[] keys, string tblcod, string[] procedure, EnumCommon.HandleTypes[] OperateType, string FunctionName)
        {
            string LogPath = SolraDex.ezWeb.Constant.AppPath + @"Log\";
            string ModuleID = "1011";
            string SysCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            //进行权限过滤
            Hashtable hsTables = Filter4GB(keys, tblcod);
            if (hsTables != null)
            {
                foreach (System.Collections.DictionaryEntry item in hsTables)
                {
                    if (item.Key.ToString().ToLower() == "key")
                    {
                        keys = item.Value.ToString().Split('&');
                    }
                    else if (item.Key.ToString().ToLower() == "table")
                    {
                        tblcod = item.Value.ToString();
                    }
                }
                // Differs from DoObbevik only by the trailing false argument passed to
                // FunctionTableRelationSend; state setup and filtering are the same.
                FunctionTableRelationSend send =
                    new FunctionTableRelationSend(keys, tblcod, procedure, OperateType, int.Parse(ModuleID), SysCode, string.Empty, FunctionName, false);
            }
        }
        /// <summary>
        /// 报表信息集维护增删改消息执行方法
        /// </summary>
        /// <param name="keys">A00聚合的字符串数组</param>
        /// <param name="tblcod">tblcod聚合的字符串数组</param>
        /// <param name="procedure">方法名称数组</param>
        /// <param name="OperateType">操作类型</param>
        public static void DataReportDoObbevik(string[] keys, string tblcod, string[] procedure, EnumCommon.HandleTypes[] OperateType, string FunctionName)
        {
            string LogPath = SolraDex.ezWeb.Constant.AppPath + @"Log\";
            string ModuleID = "1011";
            string SysCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;

            // No filter runs on this path: keys and tblcod reach FunctionTableRelationSend exactly
            // as given, with the extra false and true arguments.
            FunctionTableRelationSend send =
                new FunctionTableRelationSend(keys, tblcod, procedure, OperateType, int.Parse(ModuleID), SysCode, string.Empty, FunctionName, false, true);
        }
        /// <summary>
        /// 进行批量修改的消息执行
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="tblcod"></param>
        /// <param name="procedure"></param>
        /// <param name="OperateType"></param>
        public static void DoObbevik4BatchUpdate(string[] keys, string tblcod, string[] procedure, EnumCommon.HandleTypes[] OperateType, string FunctionName)
        {
            string LogPath = SolraDex.ezWeb.Constant.AppPath + @"Log\";
            string ModuleID = "1011";
            string SysCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            //进行权限过滤
            Hashtable hsTables = Filter4GBBatchUpdate(keys, "a01");
            // An empty Hashtable means no id passed the duty check and a null one means keys[0]
            // was empty; both skip sending and only write the log line.
            if (hsTables != null && hsTables.Count != 0)
            {
                string a01 = "";
                string keysnew = "";
                foreach (System.Collections.DictionaryEntry item in hsTables)
                {
                    // Hashtable keys are compared lower-cased, so the 'A00' and 'T00' entries
                    // produced by FilterDuty4Renyuan match here.
                    if (item.Key.ToString().ToLower() == "a00")
                    {
                        keysnew = item.Value.ToString();
                    }
                    else if (item.Key.ToString().ToLower() == "t00")
                    {
                        a01 = item.Value.ToString();
                    }
                }
                // Rebuilds keys as exactly two entries, the surviving ids and their surviving
                // secondary keys. Example: input {"p1,p2,p3","t1","t2","t3"} with p2 rejected
                // becomes {"p1,p3","t1,t3"}.
                keysnew = keysnew + '&' + a01;
                keys = keysnew.Split('&');

                string pcode = "";


                // Each value of the filtered id list is tested as a substring of every procedure
                // name, and each match appends that name, so a name containing two of the values
                // is appended twice.
                foreach (string tblcod1 in keys[0].Split(','))
                {
                    foreach (string procedure1 in procedure)
                    {
                        if (procedure1.Contains(tblcod1))
                        {
                            pcode = pcode + procedure1 + ",";
                        }
                    }
                }

                // When nothing matched, the send below still happens, with an empty procedure
                // array.
                if (pcode.Length > 0)
                {
                    procedure = CommonsMethod.GetLastSignDelete(pcode, ",").Split(',');
                }
                else
                {
                    procedure = new string[0];
                }

                FunctionTableRelationSend send =
                    new FunctionTableRelationSend(keys, tblcod, procedure, OperateType, int.Parse(ModuleID), SysCode, string.Empty, FunctionName);
            }
            else
            {
                WriteLog writeLog = new WriteLog();
                writeLog.WriteLoge("批量维护因不符合职级筛选故不产生消息！");
            }
        }

        /// <summary>
        /// Splits the comma-separated keys[0] into batches of iCount and sends each one through
        /// DoObbevik. With 45 keys and iCount 20: iFor = 3, covering indexes 0–19, 20–39 and 40–44.
        /// </summary>
        public static void DoObbevik(string[] keys, string tblcod, string[] procedure, EnumCommon.HandleTypes[] OperateType, int iCount, string FunctionName)
        {
            string LogPath = SolraDex.ezWeb.Constant.AppPath + @"Log\";
            string SysCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            Hashtable filterHashtable = new Hashtable();
            int itotalCount = 0;
            //循环分组发送消息
            if (keys.Length != 0)
            {
                // Only keys[0] is split and batched; the other entries of keys contribute only
                // their count, since each batch array repeats the same slice in every slot.
                string[] str = keys[0].ToString().Split(',');

                itotalCount = str.Length;
                // Ceiling division of the id count by iCount; an iCount of 0 throws
                // DivideByZeroException, and an empty keys[0] still splits into one empty value,
                // giving one batch.
                int iFor = itotalCount % iCount == 0 ? itotalCount / iCount : itotalCount / iCount + 1;
                string[] tempArray = new string[iFor];

                for (int a = 0; a < iFor; a++)
                {
                    string nstr = "";
                    int istart = a * iCount;
                    int iend = iCount * (a + 1) - 1;
                    // Clamps the last batch to the final index, so a short tail batch is sent
                    // instead of reading past the array.
                    iend = iend >= itotalCount ? itotalCount - 1 : iend;
                    for (int b = istart; b <= iend; b++)
                    {
                        nstr = nstr == "" ? str[b].ToString() : nstr + "," + str[b].ToString();
                    }
                    string[] arr = new string[keys.Length];
                    for (int c = 0; c < keys.Length; c++)
                    {
                        arr[c] = nstr;
                    }
                    // Each batch goes through the filtering DoObbevik on its own, so a batch whose
                    // keys all fail sends nothing while other batches still send.
                    DoObbevik(arr, tblcod, procedure, OperateType, FunctionName);
                }
            }

        }
        /// <summary>
        /// Same batching as the DoObbevik overload above, but each batch goes through DoObbevikHaveFlag.
        /// </summary>
        public static void DoObbevikReportDwOrPerson(string[] keys, string tblcod, string[] procedure, EnumCommon.HandleTypes[] OperateType, int iCount, string FunctionName)
        {
            string LogPath = SolraDex.ezWeb.Constant.AppPath + @"Log\";
            string SysCode = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";
            AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
            AppVariable.conn = conn;
            Hashtable filterHashtable = new Hashtable();
            int itotalCount = 0;
            //循环分组发送消息
            if (keys.Length != 0)
            {
                // Same slicing as the DoObbevik overload: for 7 ids and iCount 3, iFor is 3 and
                // the batches cover indexes 0–2, 3–5 and 6.
                string[] str = keys[0].ToString().Split(',');

                itotalCount = str.Length;
                int iFor = itotalCount % iCount == 0 ? itotalCount / iCount : itotalCount / iCount + 1;
                string[] tempArray = new string[iFor];

                for (int a = 0; a < iFor; a++)
                {
                    string nstr = "";
                    int istart = a * iCount;
                    int iend = iCount * (a + 1) - 1;
                    iend = iend >= itotalCount ? itotalCount - 1 : iend;
                    for (int b = istart; b <= iend; b++)
                    {
                        nstr = nstr == "" ? str[b].ToString() : nstr + "," + str[b].ToString();
                    }
                    string[] arr = new string[keys.Length];
                    for (int c = 0; c < keys.Length; c++)
                    {
                        arr[c] = nstr;
                    }
                    DoObbevikHaveFlag(arr, tblcod, procedure, OperateType, FunctionName);
                }
            }

        }

        /// <summary>
        /// Sends keys in groups of No*20 through DoObbevik4BatchUpdate; keys, table names and
        /// HandleTypes are read by the same index and must stay in step. Every exception is
        /// swallowed, so a failing group stops the rest without any report.
        /// </summary>
        public static void obbevik(string[] keys, string strTbls, string[] proc, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] HandleTypes, int No,string FunctionName)
        {
            try
            {
                // tablesNames is indexed by the same position as keys, so it needs at least as
                // many names as keys has entries; a shorter list throws inside the try and the
                // exception is swallowed.
                string strTables = CommonsMethod.GetLastSignDelete(strTbls, ",");
                string tempTbls = "";
                string[] tablesNames = strTables.Split(',');
                // Splitting only starts when keys has more than No*20 entries; exactly No*20 or
                // fewer go through in a single call.
                if (keys.Length > No * 20)
                {
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] EnumCommonArr = new EnumCommon.HandleTypes[No * 20];
                    string[] keysTemp = new string[No * 20];
                    // Runs keys.Length/(No*20)+1 passes. With 45 keys and No 1 the group size is
                    // 20, and passes 0, 1 and 2 cover indexes 0–19, 20–39 and 40–44.
                    for (int j = 0; j < (keys.Length / (No * 20) + 1); j++)
                    {
                        if (j == 0)
                        {
                            // The first pass copies a full group, which is always available
                            // because keys.Length exceeds No*20 on this branch.
                            for (int i = 0; i < No * 20; i++)
                            {
                                keysTemp[i] = keys[i];
                                tempTbls += tablesNames[i] + ",";
                                EnumCommonArr[i] = HandleTypes[i];
                            }
                            tempTbls = CommonsMethod.GetLastSignDelete(tempTbls, ",");

                            // Within each group, DoObbevik4BatchUpdate reads the first entry as
                            // the id list and the rest as its secondary keys.
                            DoObbevik4BatchUpdate(keysTemp, tempTbls, proc, EnumCommonArr, FunctionName);
                        }
                        else
                        {
                            // Later passes use fresh arrays sized for a full group, so a short
                            // final group leaves its unused slots null.
                            string[] keyTempArr = new string[No * 20];
                            tempTbls = "";
                            EnumCommon.HandleTypes[] EnumCommonArrNext = new EnumCommon.HandleTypes[No * 20];
                            int cou4Arr = 0;
                            for (int i = No * 20 * j; i < No * 20 * (j + 1); i++)
                            {
                                // Stops at the end of keys, so the last pass may copy fewer than
                                // No*20 entries.
                                if (i > keys.Length - 1) break;
                                keyTempArr.SetValue(keys[i], cou4Arr);
                                tempTbls += tablesNames[i] + ",";
                                EnumCommonArrNext.SetValue(HandleTypes[i], cou4Arr);
                                cou4Arr++;
                            }
                            tempTbls = CommonsMethod.GetLastSignDelete(tempTbls, ",");
                            DoObbevik4BatchUpdate(keyTempArr, tempTbls, proc, EnumCommonArrNext, FunctionName);
                        }
                    }

                }
                else
                {
                    DoObbevik4BatchUpdate(keys, strTables, proc, HandleTypes, FunctionName);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 过滤方法
        /// </summary>
        /// <param name="arrK"></param>
        /// <param name="strTbls"></param>
        /// <returns></returns>
        public static Hashtable Filter4GB(string[] arrK, string strTbls)
        {
            string strA = "";//A00
            string strTables = "";//TABLECOD
            string strK = "";//单条A00
            string[] tables = strTbls.Split(',');
            string preK = "";
            // Fallback filter type, kept if the s_constant lookup below fails, returns no row or
            // holds text Enum.Parse rejects, since that try block swallows every exception.
            EnumCommon.UnitFilterTypes fileterType = (EnumCommon.UnitFilterTypes)1;
            string filterSql = "select cvalue from s_constant where cname = 'UnitFilterTypes'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(filterSql);
                // Enum.Parse accepts either a member name or its numeric text.
                fileterType = (EnumCommon.UnitFilterTypes)Enum.Parse(typeof(EnumCommon.UnitFilterTypes), dt.Rows[0]["cvalue"].ToString());
            }
            catch
            {
            }
            //增加表名处理，隔离不上报的操作
            for (int j = 0; j < tables.Length; j++)
            {
                // arrK is read by table position, so it needs at least as many entries as strTbls
                // has table codes; this indexing sits outside any try.
                strK = arrK[j];
                preK = "";
                string tableGroup = GetInfogroup(tables[j].ToString()).ToUpper();
                // Groups A and E go through the person check and B through the unit check; any
                // other non-empty group leaves preK empty, so that table and its keys are dropped
                // from the message.
                switch (tableGroup)
                {
                    case "A":
                        preK = CommonsMethod.GetLastSignDelete(FilterDuty4Renyuan(strK), ",");
                        break;
                    case "E":
                        preK = CommonsMethod.GetLastSignDelete(FilterDuty4Renyuan(strK), ",");
                        break;
                    case "B":
                        preK = CommonsMethod.GetLastSignDelete(NeedUp4Danwei(strK, fileterType), ",");
                        break;
                }
                // For tables with no group in s_InfsetDefine, a fixed set of person relation
                // tables gets the person check, a fixed set of unit relation tables gets the unit
                // check, and any other table keeps all its keys unfiltered.
                if (tableGroup == "")
                {
                    ArrayList arr1 = new ArrayList("a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history".ToLower().Split(','));
                    ArrayList arr2 = new ArrayList("b01_node_r,b01_jb01_r,b01_jb02_r,b01_infoset_modify_r,zb02,zb02_hiber".ToLower().Split(','));
                    if (arr1.Contains(tables[j].ToString().ToLower()))
                    {
                        preK = CommonsMethod.GetLastSignDelete(FilterDuty4Renyuan(strK), ",");
                    }
                    else if (arr2.Contains(tables[j].ToString().ToLower()))
                    {
                        preK = CommonsMethod.GetLastSignDelete(NeedUp4Danwei(strK, fileterType), ",");
                    }
                    else
                    {
                        preK = strK;
                    }
                }
                // Tables whose keys were all rejected are dropped from both strings together,
                // keeping the '&'-joined key lists aligned with the table list. Example: tables
                // "A01,X" with A01 in group A and X ungrouped and unlisted, keys {"p1,p2","k1"},
                // and only p1 passing, give key "p1&k1" and table "A01,X".
                if (preK != "")
                {
                    strA = strA + preK + '&';
                    strTables = strTables + tables[j].ToString() + ",";
                }
            }
            strA = CommonsMethod.GetLastSignDelete(strA, "&");
            strTables = CommonsMethod.GetLastSignDelete(strTables, ",");
            Hashtable hsTables = new Hashtable();
            // Returns null when no table survives, which the callers treat as nothing to send.
            if (strTables != "" && strA != null)
            {
                hsTables.Add("key", strA);
                hsTables.Add("table", strTables);
            }
            else
            {
                hsTables = null;
            }
            return hsTables;
        }

        private static Hashtable Filter4GBBatchUpdate(string[] arrK, string strTbls)
        {
            string strA = ""; //A00
            Hashtable returnTB = new Hashtable();

            // keys[0] is the comma list of ids; entries from index 1 on are shifted down into
            // newkeys so that newkeys[j] pairs with the j-th id.
            strA = arrK[0];
            //将数组指针向前移位，取出删除后的数组
            string[] newkeys = new string[arrK.Length - 1];
            for (int i = 1; i < arrK.Length; i++)
            {
                newkeys[i - 1] = arrK[i];
            }

            returnTB = FilterDuty4Renyuan(strA, newkeys);

            return returnTB;
        }

        /// <summary>
        /// 根据传入的B00和信息单位过滤方法，过滤出需要上报的B00返回
        /// </summary>
        /// <param name="strB00"></param>
        /// <returns></returns>
        public static string NeedUp4Danwei(string strB00)
        {
            string finalB00 = "";
            try
            {
                // An entry may be written as 'id=...'; only the part before '=' is looked up in
                // Z_UnitIsUp, but the whole entry is kept with a trailing comma. Example:
                // "u1=x,u2" with u1 marked up and u2 not gives "u1=x,".
                string[] b00 = strB00.Split(',');
                for (int j = 0; j < b00.Length; j++)
                {
                    string preB00 = b00[j].ToString();
                    if (preB00.IndexOf("=") != -1)
                    {
                        preB00 = b00[j].ToString().Split('=')[0].ToString();
                    }

                    string seleSql = "select * from Z_UnitIsUp where b00 = '" + EscapeSql(preB00) + "'";
                    DataTable dt = DataSource.ExecuteQuery(seleSql);
                    if (dt.Rows.Count > 0)
                    {
                        // bool.Parse accepts only true or false text, ignoring case; any other
                        // IsUp value throws, and the catch below then discards every entry already
                        // kept by returning an empty string.
                        if (bool.Parse(dt.Rows[0]["IsUp"].ToString()))
                        {
                            finalB00 += b00[j].ToString() + ",";
                        }
                    }
                }
                return finalB00;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 根据传入的B00和上报类型进行过滤
        /// </summary>
        /// <param name="strB00"></param>
        /// <param name="unitFilterType"></param>
        /// <returns></returns>
        public static string NeedUp4Danwei(string strB00, EnumCommon.UnitFilterTypes unitFilterType)
        {
            string finalB00 = "";
            try
            {
                string[] b00 = strB00.Split(',');
                for (int j = 0; j < b00.Length; j++)
                {
                    // Entries are split as in the one-argument overload: the part before '=' is
                    // checked and the whole entry is kept with a trailing comma.
                    string preB00 = b00[j].ToString();
                    string b00a = "";
                    if (preB00.IndexOf("=") != -1)
                    {
                        b00a = b00[j].ToString().Split('=')[0].ToString();
                    }
                    else
                    {
                        b00a = preB00;
                    }

                    string strFilter = "";

                    // Read from the session once per entry; a missing session value gives an empty
                    // node id rather than an exception.
                    string nodeid = HttpContext.Current.Session["NODE_ID"] + "";

                    DataTable dt;
                    switch (unitFilterType)
                    {
                        // LocalNode keeps a unit only when it is linked to the session's node in
                        // b01_node_r and its BJXB0199 is '1'.
                        case EnumCommon.UnitFilterTypes.LocalNode:
                            strFilter = "select b01.b00 from b01 inner join b01_node_r on b01.b00 = b01_node_r.b00 and b01.b00 = '" + EscapeSql(b00a) + "' and b01_node_r.nodeid = '" + EscapeSql(nodeid) + "' and b01.BJXB0199='1'";
                            break;
                        case EnumCommon.UnitFilterTypes.NoNode:
                            // NoNode uses a query whose condition is always false, so no unit ever
                            // passes.
                            strFilter = "select b00 from b01_node_R where 1<>1";
                            break;
                        case EnumCommon.UnitFilterTypes.LocalandBelow:
                            // Recomputed for every entry, so each entry repeats the full recursive
                            // walk from the session node.
                            string subid = GetSubNode(nodeid);
                            // The node list is escaped first and its commas then replaced by
                            // quote-comma-quote, so "n1,n2" becomes IN('n1','n2') without the
                            // added quotes being doubled.
                            strFilter = "select b01.b00 from b01 inner join b01_node_r on b01.b00 = b01_node_r.b00 and b01.b00 = '" + EscapeSql(b00a) + "' and b01_node_r.nodeid in('" + EscapeSql(subid).Replace(",", "','") + "') and b01.BJXB0199='1'";
                            break;
                        default:
                            strFilter = "";
                            break;
                    }
                    // A unit passes when the chosen query returns any row; an exception for any
                    // entry makes the whole method return an empty string, dropping units already
                    // accepted.
                    dt = DataSource.ExecuteQuery(strFilter);
                    if (dt.Rows.Count > 0)
                    {
                        finalB00 += b00[j].ToString() + ",";
                    }
                }
                return finalB00;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the node and every descendant in Z_Node_ZENVEREX_R, joined with commas, found depth
        /// first. A cycle in the parent links recurses without end.
        /// </summary>
        public static string GetSubNode(string nodeid)
        {
            string returnnode = nodeid;
            string sql = @"select * from Z_Node_ZENVEREX_R where parentid = '" + EscapeSql(nodeid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // Depth-first concatenation in the row order the query returns: if n1 has
                    // children n2 and n3 and n2 has child n4, the result is "n1,n2,n4,n3".
                    string tem = GetSubNode(dr["NodeID"].ToString());
                    returnnode = tem != "" ? returnnode + "," + tem : returnnode;
                }
            }
            return returnnode;
        }
        /// <summary>
        /// 根据传入的单位返回需要上报的职务人员
        /// </summary>
        /// <param name="strA00"></param>
        /// <returns></returns>
        public static string FilterDuty4Renyuan(string strA00)
        {
            // A null strA00 throws here, outside the try; an empty one returns an empty string
            // without querying.
            if (strA00.Length > 0)
            {
                string finalA00 = "";
                try
                {
                    string[] a00 = strA00.Split(',');
                    for (int j = 0; j < a00.Length; j++)
                    {
                        string preA00 = a00[j].ToString();
                        string a00a = "";
                        if (preA00.IndexOf("=") != -1)
                        {
                            a00a = a00[j].ToString().Split('=')[0].ToString();
                        }
                        else
                        {
                            a00a = preA00;
                        }

                        //按干部身份过滤，目前为在职、离退，离职不走上报消息
                        //按干部主职过滤
                        string seleSql = "select  top 1 *  from A01 inner join a05 on a05.a00=a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') and  a01.a00 = '" + EscapeSql(a00a) + "'  and  a05.BJXA0501 = '1'  and a05.A0599=1";
                        DataTable dt = DataSource.ExecuteQuery(seleSql);
                        if (dt.Rows.Count > 0)
                        {
                            if (CheckInZ_ZB09_LEVEL_R(dt.Rows[0]["a0501b"].ToString()))
                            {
                                finalA00 += preA00 + ",";
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                // Unlike NeedUp4Danwei, an exception here keeps the entries accepted before it and
                // returns them.
                finalA00 = CommonsMethod.GetLastSignDelete(finalA00, ",");
                return finalA00;
            }
            else return "";
        }
        /// <summary>
        /// 过滤a00相关表使用的方法
        /// </summary>
        /// <param name="strA00"></param>
        /// <param name="arrT00"></param>
        /// <returns></returns>
        public static Hashtable FilterDuty4Renyuan(string strA00, string[] arrT00)
        {
            if (strA00.Length > 0)
            {
                Hashtable ht = new Hashtable();
                string finalA00 = "";
                string finalT00 = "";//过滤后的,t00也通过过滤掉的a00来剔除，因为前台传的a00和t00是对应的所以做此处理
                try
                {
                    string[] a00 = strA00.Split(',');
                    for (int j = 0; j < a00.Length; j++)
                    {
                        string preA00 = a00[j].ToString();
                        string a00a = "";
                        if (preA00.IndexOf("=") != -1)
                        {
                            a00a = a00[j].ToString().Split('=')[0].ToString();
                        }
                        else
                        {
                            a00a = preA00;
                        }
                        //按干部身份过滤，目前为在职、离退，离职不走上报消息
                        //按干部主职过滤
                        string seleSql = "select  top 1 *  from A01 inner join a05 on a05.a00=a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') and  a01.a00 = '" + EscapeSql(a00a) + "'  and  a05.BJXA0501 = '1'  and a05.A0599=1";
                        DataTable dt = DataSource.ExecuteQuery(seleSql);
                        if (dt.Rows.Count > 0)
                        {
                            if (CheckInZ_ZB09_LEVEL_R(dt.Rows[0]["a0501b"].ToString()))
                            {
                                finalA00 += preA00 + ",";
                                // Takes the secondary key at the same position as the id, so
                                // arrT00 must be at least as long as the id list; a shorter array
                                // throws and the catch keeps only the pairs accepted before it.
                                finalT00 += arrT00[j].ToString() + ",";
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                finalA00 = CommonsMethod.GetLastSignDelete(finalA00, ",");
                finalT00 = CommonsMethod.GetLastSignDelete(finalT00, ",");
                // Each key is added only when non-empty, so a Hashtable with no entries means no
                // id passed, while null, returned for an empty strA00, means there was nothing to
                // check.
                if (finalA00 != "")
                {
                    ht.Add("A00", finalA00);
                }
                if (finalT00 != "")
                {
                    ht.Add("T00", finalT00);
                }
                return ht;
            }
            else return null;
        }
        /// <summary>
        /// 返回表的信息分组
        /// </summary>
        /// <param name="tblcod">表名</param>
        /// <returns></returns>
        private static string GetInfogroup(string tblcod)
        {
            string tblGroup = "";
            string sql = @"select GrpCod from s_InfsetDefine where tblcod ='" + EscapeSql(tblcod) + "'";
            // Query errors are not caught here and propagate through Filter4GB to its caller.
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                // Takes the first matching row's GrpCod; a table with no definition yields an
                // empty string, which Filter4GB handles separately.
                tblGroup = dt.Rows[0]["grpcod"].ToString();
            }
            return tblGroup;
        }
        /// <summary>
        /// 检查职务与干部的关系是否存在
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        private static bool CheckInZ_ZB09_LEVEL_R(string dmcod)
        {
            bool flag = false;
            try
            {
                // Any matching row makes the code pass; a query failure is swallowed and counts as
                // not passing.
                string strSql = "select * from Z_ZB09_LEVEL_R where zb09dmcod = '" + EscapeSql(dmcod) + "'";
                DataTable dt = DataSource.ExecuteQuery(strSql);
                if (dt.Rows.Count > 0) flag = true;
            }
            catch (System.Exception)
            {

            }
            return flag;
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value stays inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null stays null, and concatenating null into the SQL text adds
            // nothing.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
