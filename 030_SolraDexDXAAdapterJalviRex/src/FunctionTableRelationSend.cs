/*
 * Builds change messages for edited tables and queues them for system 1011, system 2000 or both.
 * Each public constructor runs one whole send. It sets the shared AppVariable connection, log path
 * and picture path, and on most paths checks BSMsgCommon.CheckObbevikVersion. It may then split
 * the keys between the two systems with CheckShare and apply rule or rank filters, fill an
 * InfoSetConfigDT with one row per table and key, and pass its XML to OprMessage.WriteMsg or to a
 * message supplied by the caller. Keys, table codes and operation types are parallel, so entry i
 * of each describes the same change. Several helpers read the session's NODE_ID and query through
 * DataSource, so a live web request and database are needed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
namespace SolraDex.DXA.Adapter.JalviRex
{
    public class FunctionTableRelationSend
    {

        /// <summary>
        /// Holds the XML of the last message built by this instance. Each SendMsg call overwrites
        /// it, so after a shared send it holds the text from the later call. The two constructors
        /// that fill a caller's message reset it to empty and never set it again.
        /// </summary>
        public string MessageXmlString = "";
        public bool flagDelete = false;
        /// <summary>
        /// Decides whether a send splits its keys between systems 1011 and 2000 through CheckShare
        /// (true) or goes only to the systemID passed in (false). It starts true, and only some
        /// constructors change it before sending.
        /// </summary>
        private bool flagShare = true;
        /// <summary>
        /// Only RelationSendB and the SendMsg overload that takes a FunctionName copy this into
        /// InfoSetConfigDT.WithPicture. Every other path ignores it.
        /// </summary>
        private bool _withPictrue = false;
        public bool WithPicture
        {
            get { return _withPictrue; }
            set { _withPictrue = value; }
        }
        #region 属性
        public bool FlagShare
        {
            get { return flagShare; }
            set { flagShare = value; }
        }
        #endregion

        /// <summary>
        /// Static helpers use this to reach the instance methods IsSingleTable, GetInfoGroupName
        /// and CheckShareSpecial. It sets nothing up and sends nothing.
        /// </summary>
        public FunctionTableRelationSend() { }

        #region "构造方法"
        /// <summary>
        /// 干部系统切换版本的构造方式
        /// </summary>
        /// <param name="CurrentNode">当前节点的id</param>
        /// <param name="AimNode">目标节点的id</param>
        /// <param name="keys">被切换版本的主键值</param>
        /// <param name="TblCod">被切换版本的表名</param>
        /// <param name="systemID">发送到的消息系统</param>
        public FunctionTableRelationSend(string[] keys, string TblCod, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode)
        {
            // Sends a version switch for the listed tables with no share split and no rule or rank
            // filter. WithPicture keeps its initial false here.
            RelationSendB(keys, TblCod, OperateType, systemID, CurrentNode, AimNode);
        }

        /// <summary>
        /// Works like the overload above, but sets WithPicture first so that RelationSendB passes
        /// it on to the InfoSetConfigDT.
        /// </summary>
        public FunctionTableRelationSend(string[] keys, string TblCod, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode,bool withPicture)
        {
            WithPicture = withPicture;
            RelationSendB(keys, TblCod, OperateType, systemID, CurrentNode, AimNode);
        }

        /// <summary>
        /// Builds one message covering every table in TblCod and queues it straight to systemID.
        /// keys and OperateType need at least as many entries as TblCod has comma-separated names,
        /// and CurrentNode must parse as a Guid. Otherwise the index or the Guid parse throws
        /// inside the try, and the exception is rethrown. Unlike the SendMsg overloads, it does not
        /// skip empty keys and writes without checking HaveDataStr.
        /// </summary>
        private void RelationSendB(string[] keys, string TblCod, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode)
        {
            SqlConnection conn;

            // Every call replaces the shared AppVariable.conn with a new connection built from the
            // DBConStr setting. The code below, and any later RelationSendA call, reads that same
            // static.
            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            // Both paths are built under the physical root of the current request, so
            // HttpContext.Current must be present. The log created below uses this new LogPath.
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";

            string LogPath = AppVariable.LogPath;

            // Each call logs to its own file. The name joins a fixed prefix, the table codes with
            // their commas removed, and the current tick count, so TblCod "a26,a26z1" produces a
            // name containing "(a26a26z1)" followed by the ticks.
            WriteLog log = new WriteLog(LogPath, "代码表维护XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");

            log.WriteLoge("获取代码表维护 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);
            conn = AppVariable.conn;

            // If the version check fails, the call only logs and returns: no connection is opened
            // and no row is built.
            BSMsgCommon msgCommon = new BSMsgCommon();
            // Without the OBBEVIK version nothing is queued. Every entry point checks this first.
            if (!msgCommon.CheckObbevikVersion())
            {
                log.WriteLoge("不是ZIS版本，不发送ZIS消息");
                return;
            }

            // Tbls[i] pairs with keys[i] and OperateType[i].
            string[] Tbls = TblCod.Split(',');
            try
            {

                //生成XML文档并将其输出
                InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
                // A CurrentNode that is not a Guid string throws here, before any row is built.
                InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);

                InfoSetConfigDTObj.WithPicture = WithPicture;

                log.WriteLoge("对象化InfoSetConfigDT容器");
                for (int i = 0; i < Tbls.Length; i++)
                {

                    string infogroup = msgCommon.GetGrpByTbl(Tbls[i].ToString());

                    DataRow drowNew = InfoSetConfigDTObj.NewRow();
                    drowNew["Keys"] = keys[i].ToString();
                    // PRILevel is the table's 1-based position in TblCod, so the first table gets
                    // 1. The message priority is later read from the first row.
                    drowNew["PRILevel"] = i + 1;

                    drowNew["OperateType"] = OperateType[i];
                    drowNew["TBLCOD"] = Tbls[i].ToString();
                    // When BSMsgCommon has no group for the table, GetInfoGroupName supplies a
                    // numeric group from its fixed lists.
                    if (infogroup == "")
                    {
                        infogroup = this.GetInfoGroupName(Tbls[i].ToString());
                    }
                    // The group text, whether a name or a number, must be valid for
                    // TableOperateTypes, or Enum.Parse throws ArgumentException.
                    drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                    drowNew["SystemID"] = systemID;
                    InfoSetConfigDTObj.Rows.Add(drowNew);

                }
                log.WriteLoge("对象化InfoSetConfigDT容器结束");
                // Serialises the rows to XML and keeps the text on the instance, where callers can
                // read it.
                MessageXmlString = InfoSetConfigDTObj.GetConfigXmlString();
                log.WriteLoge("开始调用对象Mesage");
                string SystemModule = "";
                // Only systems 2000 and 1011 get a module name. Any other systemID sends with an
                // empty module.
                if (systemID == 2000)
                {
                    SystemModule = "webmsg_party";
                }
                if (systemID == 1011)
                {
                    SystemModule = "webmsg_gb";
                }
                SolraDex.DXA.Adapter.Common.Message msg;
                // The message type is "2" and its priority comes from the first row. That row
                // exists once the loop finishes, because Split returns at least one table name.
                msg = new SolraDex.DXA.Adapter.Common.Message("2", CurrentNode, AimNode, MessageXmlString, null, InfoSetConfigDTObj.Rows[0]["PRILevel"].ToString(), ref conn, systemID.ToString(), SystemModule);
                SolraDex.DXA.Adapter.Common.OprMessage opmsg = new SolraDex.DXA.Adapter.Common.OprMessage();

                // This two-argument overload returns no error text. The SendMsg paths use the
                // overload with an error string instead.
                opmsg.WriteMsg(msg, ref conn);
                log.WriteLoge("调用对象Message完成,并提交");


                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Sends a maintenance-template change described by named values. keys holds column names,
        /// compared in upper case, and keysValue holds their values at the same index. NodeRule
        /// must give a result before anything is sent. While FlagShare is still at its initial
        /// true, the send is split by the record's sharing flags, except that deletes and D01
        /// records go straight to systemID.
        /// </summary>
        public FunctionTableRelationSend(string[] keys,string[] keysValue, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode)
        {
            //代码表确认关系不发送
            if (TblCod.ToLower().Trim() == "bjja23" || TblCod.ToLower().Trim() == "a23z3")
                return;

            SqlConnection conn;

            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";

            string LogPath = AppVariable.LogPath;

            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");

            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",keysValue=" + CommonsMethod.GetArrayStr(keysValue).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);
            conn = AppVariable.conn;
            BSMsgCommon msgCommon = new BSMsgCommon();
            if (!msgCommon.CheckObbevikVersion())
            {
                log.WriteLoge("不是ZIS版本，不发送ZIS消息");
                return;
            }

            string[] Tbls = TblCod.Split(',');

            // Names are upper-cased before use as keys, so a column given twice in any case makes
            // Hashtable.Add throw. keysValue must be at least as long as keys.
            Hashtable ht = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                ht.Add(keys[i].ToString().ToUpper(), keysValue[i].ToString());
                log.WriteLoge("获取keys的值：" + keysValue[i].ToString());
            }

            string recordid = "";
            string X00Name = "";
            string X01Name = "";
            

            // The checks run in the order A00, B00, D00, so when several keys are present the last
            // one found wins. Keys containing both A00 and D00 end with X01Name set to D01.
            // X00Name holds the X00 value, not a column name.
            if (ht.ContainsKey("A00"))
            { 
                X00Name = ht["A00"].ToString();
                X01Name = "A01";
            }

            if (ht.ContainsKey("B00"))
            {
                 X00Name = ht["B00"].ToString();
                X01Name = "B01";
            }
            if (ht.ContainsKey("D00"))
            {
                X00Name = ht["D00"].ToString();
                X01Name = "D01";
            }
            //判断是否为单表，从而取出表的主键值
            InfoSetEng infoseteng = new InfoSetEng();
            // Only the first table decides where recordid comes from.
            infoseteng.TableName = Tbls[0].ToString();
            bool bissingletable = infoseteng.IsSingleTable();
            // For a single-record table the X00 row is the record itself, so the X00 value serves
            // as the record id. Otherwise a RECORDID key must be present, or ht["RECORDID"] is
            // null and ToString throws.
            if (bissingletable)
            {
                //将把主键的值取代为X00Value的值
                recordid = X00Name;
            }
            else
            {
                recordid = ht["RECORDID"].ToString();

            }
            log.WriteLoge("flagShare" + flagShare.ToString());
            // The rule takes the X00 value, the main table name and only the first operation type.
            SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule rule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(X00Name, X01Name, OperateType[0]);

            // The rule's version check is switched on only for system 2000.
            if (systemID == 2000)
            {
                rule.CheckRuleVersion = true;
            }
            else rule.CheckRuleVersion = false;


            string result = rule.GetResult();
            // An empty or blank rule result ends the call after logging. Nothing is recorded or
            // queued.
            if (result.Trim().Length == 0)
            {

                log.WriteLoge("不符合党员规则定制，不进行消息上报");
                return;
            }
            if(flagShare)
            {
                // Deletes, and any record whose main table resolved to D01, bypass the share
                // lookup and go only to systemID.
                if (OperateType[0] == EnumCommon.HandleTypes.Delete || OperateType[0] == EnumCommon.HandleTypes.DeleteByX00 || X01Name == "D01")
                {
                    SendMsg(keys,keysValue,TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode,log,conn);
                }
                else
                {
                    // CheckShare receives the single record id together with the whole TblCod. A
                    // non-blank slot 0 means a send to 1011 and a non-blank slot 1 a send to 2000,
                    // so both can happen. For example, a person row with BJXA0198 "3" fills both
                    // slots, and messages are queued first for 1011, then for 2000.
                    string[] shareresult = CheckShare(recordid, TblCod, systemID);
                    log.WriteLoge("shareresult[0]:" + shareresult[0]);
                    log.WriteLoge("shareresult[1]:" + shareresult[1]);
                    if (shareresult[0].Trim().Length > 0)
                    {
                        SendMsg(keys, keysValue, TblCod, Procedure, OperateType, 1011, CurrentNode, AimNode,log,conn);
                    }
                    if (shareresult[1].Trim().Length > 0)
                    {
                        SendMsg(keys, keysValue, TblCod, Procedure, OperateType, 2000, CurrentNode, AimNode,log,conn);
                    }

                }


            }
            else
            {
                // With sharing off, only the caller's system gets a message.
                SendMsg(keys, keysValue, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode,log,conn);
            }

        }

        /// <summary>
        /// 这个构造方法用来解决ZIS部分模板上报的问题，打开是否要上报的开关
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="keysValue"></param>
        /// <param name="TblCod"></param>
        /// <param name="Procedure"></param>
        /// <param name="OperateType"></param>
        /// <param name="systemID"></param>
        /// <param name="CurrentNode"></param>
        /// <param name="AimNode"></param>
        /// <param name="flagShare"></param>
        public FunctionTableRelationSend(string[] keys, string[] keysValue, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode,bool flagShare)
        {
            //代码表确认关系不发送
            this.flagShare = flagShare;
            // Stores the caller's flag, then follows the same flow as the constructor above, but
            // with no NodeRule check and no D01 shortcut. A D00-keyed record that is not being
            // deleted still goes through CheckShare. The flag is stored even when the code-table
            // check below returns at once.
            if (TblCod.ToLower().Trim() == "bjja23" || TblCod.ToLower().Trim() == "a23z3")
                return;

            SqlConnection conn;

            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";

            string LogPath = AppVariable.LogPath;

            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");

            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",keysValue=" + CommonsMethod.GetArrayStr(keysValue).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);
            conn = AppVariable.conn;
            BSMsgCommon msgCommon = new BSMsgCommon();
            if (!msgCommon.CheckObbevikVersion())
            {
                log.WriteLoge("不是ZIS版本，不发送ZIS消息");
                return;
            }

            string[] Tbls = TblCod.Split(',');

            Hashtable ht = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                ht.Add(keys[i].ToString().ToUpper(), keysValue[i].ToString());
                log.WriteLoge("获取keys的值：" + keysValue[i].ToString());
            }

            string recordid = "";
            string X00Name = "";
            string X01Name = "";


            if (ht.ContainsKey("A00"))
            {
                X00Name = ht["A00"].ToString();
                X01Name = "A01";
            }

            if (ht.ContainsKey("B00"))
            {
                X00Name = ht["B00"].ToString();
                X01Name = "B01";
            }
            if (ht.ContainsKey("D00"))
            {
                X00Name = ht["D00"].ToString();
                X01Name = "D01";
            }
            //判断是否为单表，从而取出表的主键值
            InfoSetEng infoseteng = new InfoSetEng();
            infoseteng.TableName = Tbls[0].ToString();
            bool bissingletable = infoseteng.IsSingleTable();
            if (bissingletable)
            {
                //将把主键的值取代为X00Value的值
                recordid = X00Name;
            }
            else
            {
                recordid = ht["RECORDID"].ToString();

            }
            log.WriteLoge("flagShare" + flagShare.ToString());

            // Reads the parameter, which equals the field just set.
            if (flagShare)
            {
                if (OperateType[0] == EnumCommon.HandleTypes.Delete || OperateType[0] == EnumCommon.HandleTypes.DeleteByX00 )
                {
                    this.SendMsg(keys, keysValue, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, log, conn);
                }
                else
                {

                    string[] shareresult = CheckShare(recordid, TblCod, systemID);
                    log.WriteLoge("shareresult[0]:" + shareresult[0]);
                    log.WriteLoge("shareresult[1]:" + shareresult[1]);
                    if (shareresult[0].Trim().Length > 0)
                    {
                        SendMsg(keys, keysValue, TblCod, Procedure, OperateType, 1011, CurrentNode, AimNode, log, conn);
                    }
                    if (shareresult[1].Trim().Length > 0)
                    {
                        SendMsg(keys, keysValue, TblCod, Procedure, OperateType, 2000, CurrentNode, AimNode, log, conn);
                    }

                }

            }
            else
            {
                SendMsg(keys, keysValue, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, log, conn);
            }

        }

        /// <summary>
        /// Sends one template change to one system. It rebuilds the key table, checks the rule for
        /// 2000 and records the operation. For an A05 or A02 edit it then sends each related person
        /// table separately. Otherwise it builds a message of up to two rows: the main X01 record
        /// as an update carrying the procedure calls, and the edited record of the first table.
        /// </summary>
        private void SendMsg(string[] keys, string[] keysValue, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, WriteLog log, SqlConnection conn)
        {

            string[] Tbls = TblCod.Split(',');

            Hashtable ht = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                ht.Add(keys[i].ToString().ToUpper(), keysValue[i].ToString());
                log.WriteLoge("获取keys的值：" + keysValue[i].ToString());
            }
            string recordid = "";//单表为x00的值,子集表为主键的值
            string X00Value = "";//X00的值
            string X01Name = "";
            // Uses the same A00, B00, D00 order as the constructors: the last key present sets
            // X00Value and X01Name.
            if (ht.ContainsKey("A00"))
            {
                X00Value = ht["A00"].ToString();
                X01Name = "A01";
            }

            if (ht.ContainsKey("B00"))
            {
                X00Value = ht["B00"].ToString();
                X01Name = "B01";
            }
            if (ht.ContainsKey("D00"))
            {
                X00Value = ht["D00"].ToString();
                X01Name = "D01";
            }

            if (systemID == 2000)
            {
                // The rule always treats the change as an update of the X01 record, whatever the
                // real operation type is.
                SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule rule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(X00Value, X01Name, EnumCommon.HandleTypes.Update);
                rule.CheckRuleVersion = true;//干部维护模板上报2000的REXXX表必须符合规则才能上报，2000版与3.0版不一样
                // A record that fails the rule is logged with its X00 value and table list, and
                // nothing is sent to 2000.
                if (!rule.checkRule())
                {
                    log.WriteLoge("这个维护模板ZIS被过滤，具体参数如下:");
                    log.WriteLoge("X00value:" + X00Value);
                    log.WriteLoge("tblcod:" + TblCod);
                    return;
                }
            }
            //判断是否为单表，从而取出表的主键值
            InfoSetEng infoseteng = new InfoSetEng();
            infoseteng.TableName = Tbls[0].ToString();
            bool bissingletable = infoseteng.IsSingleTable();

            if (bissingletable)
            {
                //如果是单表，则用主键取代X00value的作用
                recordid = X00Value;
            }
            else
            {
                recordid = ht["RECORDID"].ToString();
            }



            //赋规则正式操作之前先记录数据
            try
            {

                log.WriteLoge("插入本次操作记录!");
                // Two operation records are written: an update of the X01 table keyed by X00Value,
                // then the requested tables, also keyed by X00Value. A failure is only logged, so
                // the message is still built.
                string[] keyss = new string[] { X00Value };

                this.WriteLogTable(keyss, X01Name, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Update }, Procedure, systemID);
                keyss = new string[] { X00Value };
                this.WriteLogTable(keyss, TblCod, OperateType, Procedure, systemID);
                log.WriteLoge("插入本次操作记录完成!");
            }
            catch (System.Exception ex)
            {
                log.WriteError("插入本次操作记录失败：" + ex.Message.ToString());
            }
            string[] Tables = TblCod.Split(',');
            // The session's NODE_ID becomes the sending node for the fan-out sends below, so a
            // session holding a value is required.
            string CurrentUserid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            if (systemID == 1011)
            {
                //如果修改的是认定表，则把个人节点信息修改，认定关系自己负责
                if (Tables[0].ToString().ToUpper() == "A05" || Tables[0].ToString().ToUpper() == "A02")
                {
                    //生成这些表对应的节点信息，节点移动信息，节点历史，认定关系的基础子集，A0套表
                    string sql;
                    string Tbl = "";
                    // The OR is grouped in parentheses, so only A and E group tables marked for
                    // this system are included.
                    sql = "select distinct a.tblcod, c.grpcod from s_fieldsdefine a left join " +
                                         " S_FieldDefine_SysID b on a.id = b.S_FieldDefineID left join" +
                                         " s_infsetdefine c on c.tblcod = a.tblcod where " +
                                         " b.systemid = '1011' and (c.grpcod = 'A' or c.grpcod = 'E') " +
                                         "order by a.tblcod";
                    // Lists every table that has a field marked for system 1011 and belongs to
                    // group A or E. The two code tables are left out when the list is built.
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (dr["tblcod"].ToString().ToLower().Trim() != "bjja23" && dr["tblcod"].ToString().ToLower().Trim() != "a23z3")
                            {
                                // Builds a comma list with no leading comma; rows t1 and t2 give
                                // "t1,t2".
                                Tbl += Tbl == "" ? dr["tblcod"].ToString() : "," + dr["tblcod"].ToString();
                            }
                        }
                    }
                    // IndexOf tests for a substring of the whole list. a01_function is appended
                    // only if it appears nowhere in it, and a02_function is handled the same way.
                    if (Tbl.ToLower().IndexOf("a01_function") == -1)
                    {
                        Tbl += ",a01_function";
                    }
                    if (Tbl.ToLower().IndexOf("a02_function") == -1)
                    {
                        Tbl += ",a02_function";
                    }
                    // Only the 1011 branch adds these six relation, move and history tables. The
                    // 2000 branch sends just the queried tables plus the two function tables.
                    Tbl += ",a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history";
                    string[] tablearr = Tbl.Split(',');
                    for (int i = 0; i < tablearr.Length; i++)
                    {
                        string[] kk;
                        kk = new string[] { X00Value };
                        string[] karr = kk;
                        // The operation type is parsed from its number: "1" for single-record
                        // tables and "9" for all others. A table without an s_InfsetDefine row
                        // counts as single and gets 1.
                        string optype = "1";
                        if (!this.IsSingleTable(tablearr[i].ToString()))
                        {
                            optype = "9";
                        }
                        EnumCommon.HandleTypes[] otp = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)Enum.Parse(typeof(EnumCommon.HandleTypes), optype) };
                        // Each table gets a nested send with key X00Value, no procedures, no
                        // target node and sharing off, routed through RelationSendA. That send
                        // reuses AppVariable.conn and the paths set for this call, and its module
                        // label is this fixed text with the table name appended.
                        new FunctionTableRelationSend(karr, tablearr[i], null, otp, systemID, CurrentUserid, null, "干部维护A02或A05模版时上报人员(" + tablearr[i].ToString() + ")", false);

                    }
                    // Returns without building a message for the original A05 or A02 change.
                    return;
                }

            }
            else if (systemID == 2000)
            {
                //如果修改的是认定表，则把个人节点信息修改，认定关系自己负责
                if (Tables[0].ToString().ToUpper() == "A05" || Tables[0].ToString().ToUpper() == "A02")
                {
                    //生成这些表对应的节点信息，节点移动信息，节点历史，认定关系的基础子集，A0套表
                    string Tbl = "";
                    string sql;
                    // Runs the same table query for system 2000.
                    sql = "select distinct a.tblcod, c.grpcod from s_fieldsdefine a left join " +
                                         " S_FieldDefine_SysID b on a.id = b.S_FieldDefineID left join" +
                                         " s_infsetdefine c on c.tblcod = a.tblcod where " +
                                         " b.systemid = '2000' and (c.grpcod = 'A' or c.grpcod = 'E') " +
                                         "order by a.tblcod";
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (dr["tblcod"].ToString().ToLower().Trim() != "bjja23" && dr["tblcod"].ToString().ToLower().Trim() != "a23z3")
                            {
                                Tbl += Tbl == "" ? dr["tblcod"].ToString() : "," + dr["tblcod"].ToString();
                            }
                        }
                    }
                    if (Tbl.ToLower().IndexOf("a01_function") == -1)
                    {
                        Tbl += ",a01_function";
                    }
                    if (Tbl.ToLower().IndexOf("a02_function") == -1)
                    {
                        Tbl += ",a02_function";
                    }
                    string[] tablearr = Tbl.Split(',');
                    for (int i = 0; i < tablearr.Length; i++)
                    {
                        string[] kk;
                        kk = new string[] { X00Value };
                        string[] karr = kk;
                        string optype = "1";
                        if (!this.IsSingleTable(tablearr[i].ToString()))
                        {
                            optype = "9";
                        }
                        EnumCommon.HandleTypes[] otp = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)Enum.Parse(typeof(EnumCommon.HandleTypes), optype) };
                        new FunctionTableRelationSend(karr, tablearr[i], null, otp, systemID, CurrentUserid, null, "党员维护A02或A05模版时上报4张表(" + tablearr[i].ToString() + ")", false);

                    }
                    return;
                }

            }
            string procedureStr = "";
            // Deleting an A01 record queues no procedure calls.
            if (OperateType[0] == EnumCommon.HandleTypes.Delete && TblCod.ToUpper() == "A01")
            {
                //干部删除就执行删除人员操作，从user表中删除干部，故不生成存储过程
                Procedure = null;
            }
            if (Procedure != null && Procedure != new string[] { })
            {
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i].ToString().Trim().Length > 0)
                    {
                        // Each non-blank procedure name is followed by the quoted X00 value. Names
                        // p1 and p2 with X00Value 12 give "p1 '12';p2 '12';", and the next line
                        // drops the final ";".
                        procedureStr = procedureStr + Procedure[i].ToString() + " '" + X00Value + "';";

                    }
                }

            }
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");

            log.WriteLoge("获取该表X00Name名称为:" + X01Name);
            log.WriteLoge("获取该表X00value名称为:" + X00Value);
            log.WriteLoge("获取该表主键值为:" + recordid);
            try
            {
                //生成XML文档并将其输出
                InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
                // The table uses the shared static connection, not the conn argument. Both refer
                // to AppVariable.conn when this is called from the constructors here.
                InfoSetConfigDTObj.Conn = AppVariable.conn;
                InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);
                log.WriteLoge("对象化InfoSetConfigDT容器");

                DataRow drowNew = InfoSetConfigDTObj.NewRow();
                string infogroup = "";
                string Tbl1 = "";
                // Row one is the X01 main record, sent as an update with priority 1 and carrying
                // the procedure string. It is left out when no A00, B00 or D00 key was given.
                if (X00Value.Trim().Length > 0)
                {
                    drowNew["Keys"] = X00Value;
                    drowNew["PRILevel"] = 1;
                    drowNew["OperateType"] = EnumCommon.HandleTypes.Update;
                    drowNew["TBLCOD"] = X01Name;

                    Tbl1 = new BSMsgCommon().GetGrpByTbl(X01Name);

                    if (Tbl1 == "")
                    {
                        Tbl1 = this.GetInfoGroupName(X01Name);
                    }
                    drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), Tbl1);
                    drowNew["SystemID"] = systemID;
                    drowNew["Procedure"] = procedureStr;
                    InfoSetConfigDTObj.Rows.Add(drowNew);
                }
                // Row two is the edited record of the first table, with the caller's first
                // operation and priority 2. It is left out when recordid is blank.
                if (recordid.Trim().Length > 0)
                {
                    drowNew = InfoSetConfigDTObj.NewRow();
                    Tbl1 = new BSMsgCommon().GetGrpByTbl(Tables[0].ToString());

                    drowNew["Keys"] = recordid;
                    drowNew["PRILevel"] = 2;
                    drowNew["OperateType"] = OperateType[0];
                    drowNew["TBLCOD"] = Tables[0].ToString();

                    if (Tbl1 == "")
                    {
                        Tbl1 = this.GetInfoGroupName(Tables[0].ToString());
                    }
                    drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), Tbl1);
                    drowNew["SystemID"] = systemID;
                    InfoSetConfigDTObj.Rows.Add(drowNew);
                }

                log.WriteLoge("对象化InfoSetConfigDT容器结束");
                // With both rows present, the XML carries the main record ahead of the edited one.
                MessageXmlString = InfoSetConfigDTObj.GetConfigXmlString();


                log.WriteLoge("开始调用对象Mesage");

                log.WriteLoge("Message对象参数:");
                log.WriteLoge("1:2");
                log.WriteLoge("CurrentNode:" + CurrentNode);
                log.WriteLoge("AimNode:" + AimNode);
                log.WriteLoge("this.MessageXmlString:" + MessageXmlString);
                log.WriteLoge("版本:null");
                log.WriteLoge("PRILevel:" + InfoSetConfigDTObj.Rows[0]["PRILevel"].ToString());
                log.WriteLoge("conn:" + conn.Database + "conn.state:" + conn.State);
                log.WriteLoge("systemID.ToString():" + systemID.ToString());

                // HaveDataStr gates the write. When InfoSetConfigDT reports no data, nothing is
                // queued, and only a log line records the skip.
                if (InfoSetConfigDTObj.HaveDataStr)
                {
                    log.WriteLoge("经过检测此消息体中有具体消息");
                    string SystemModule = "";
                    if (systemID == 2000)
                    {
                        SystemModule = "webmsg_party";
                    }
                    if (systemID == 1011)
                    {
                        SystemModule = "webmsg_gb";
                    }
                    // The module label is a fixed prefix followed by TblCod and the module name,
                    // so TblCod "a05" sent to 2000 ends in "a05webmsg_party".
                    SolraDex.DXA.Adapter.Common.Message msg
                        = new SolraDex.DXA.Adapter.Common.Message("2",
                        CurrentNode, 
                        AimNode, 
                        MessageXmlString, 
                        null, 
                        InfoSetConfigDTObj.Rows[0]["PRILevel"].ToString(), 
                        ref conn, 
                        systemID.ToString(), 
                        "维护模版:" + TblCod + SystemModule);
                    log.WriteLoge("message对象化完成");
                    log.WriteLoge("开始调用OprMessage");
                    SolraDex.DXA.Adapter.Common.OprMessage opmsg = new SolraDex.DXA.Adapter.Common.OprMessage();
                    // The connection is closed before WriteMsg, which takes it by reference. Its
                    // state is logged again after closing.
                    if (conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                    }
                    log.WriteLoge("conn:" + conn.Database + "conn.state:" + conn.State);
                    string err = "";
                    // A false result is logged together with its error text and is not thrown.
                    if (opmsg.WriteMsg(msg, ref conn, ref err))
                    {
                        log.WriteLoge("调用对象Message完成,并提交");
                    }
                    else
                    {

                        log.WriteLoge("调用对象Message完成,并提交,结果出错:" + err);
                    }

                }
                else
                {
                    log.WriteLoge("发现消息体是空的，没有实际数据，不进行新消息产生");
                }
                // The connection is closed again in case WriteMsg left it open.
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                // Logs the message text and rethrows, leaving the connection as it is.
                log.WriteError(ex.Message.ToString());
                throw ex;
            }
        }
        /// <summary>
        /// 构造方法1：如果是子集类型的话，调用该方法需要注意：主集、子集都需要包含在参数中
        /// </summary>
        /// <param name="keys">关键字表的值</param>
        /// <param name="TblCod">关键字表的名称</param>
        /// <param name="Procedure">存储过程数组</param>
        /// <param name="OperateType">操作类型数组</param>
        /// <param name="systemID">消息系统编号</param>
        /// <param name="CurrentNode">发送节点</param>
        /// <param name="AimNode">目标节点</param>
        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, bool flagShare)
        {

            // Runs a shared send in which the flagShare parameter, not the field, decides the
            // split. The log file is named from AppVariable.LogPath before that path is reset
            // below, so it uses the value left by an earlier call. Each SendMsg call is wrapped so
            // that its exception is dropped. The 2000 send therefore runs even after a failed 1011
            // send, and the caller sees neither failure.
            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");
            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);
            SqlConnection conn;
            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
            conn = AppVariable.conn;
            BSMsgCommon msgCommon = new BSMsgCommon();
            if (!msgCommon.CheckObbevikVersion())
            {
                log.WriteLoge("不是ZIS版本，不发送ZIS消息");
                return;
            }


            // CheckShare runs, with its database reads, even when sharing is off. alshare[0] holds
            // the 1011 keys and alshare[1] the 2000 keys, both aligned by index with TblCod.
            ArrayList alshare = CheckShare(keys, TblCod, OperateType, systemID);
            if (flagShare)
            {

                try
                {
                    // An entry left blank by CheckShare is skipped when SendMsg builds its rows.
                    this.SendMsg(((string[])alshare[0]), TblCod, Procedure, OperateType, 1011, CurrentNode, AimNode, log, conn);
                }
                catch (Exception ex)
                {
                    Exception err = ex;
                }

                try
                {
                    this.SendMsg(((string[])alshare[1]), TblCod, Procedure, OperateType, 2000, CurrentNode, AimNode, log, conn);
                }
                catch (Exception ex)
                {
                    Exception err = ex;
                }

            }
            else
            {
                try
                {
                    // Without sharing, the original keys go unsplit to the caller's system.
                    this.SendMsg(keys, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, log, conn);
                }
                catch (Exception ex)
                {
                    Exception err = ex;
                }
            }
        }

        /// <summary>
        /// 构造方法1：如果是子集类型的话，调用该方法需要注意：主集、子集都需要包含在参数中
        /// </summary>
        /// <param name="keys">关键字表的值</param>
        /// <param name="TblCod">关键字表的名称</param>
        /// <param name="Procedure">存储过程数组</param>
        /// <param name="OperateType">操作类型数组</param>
        /// <param name="systemID">消息系统编号</param>
        /// <param name="CurrentNode">发送节点</param>
        /// <param name="AimNode">目标节点</param>
        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode)
        {
            // Same as the overload above but without the try blocks, so a failure in the 1011 send
            // stops the 2000 send and reaches the caller. The flagShare field still holds its
            // initial true here, so the split always applies.
            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");
            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);
            SqlConnection conn;
            AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
            conn = AppVariable.conn;
            BSMsgCommon msgCommon = new BSMsgCommon();
            if (!msgCommon.CheckObbevikVersion())
            {
                log.WriteLoge("不是ZIS版本，不发送ZIS消息");
                return;
            }


            ArrayList alshare = CheckShare(keys, TblCod, OperateType, systemID);
            if (flagShare)
            {
                this.SendMsg(((string[])alshare[0]), TblCod, Procedure, OperateType, 1011, CurrentNode, AimNode, log, conn);
                this.SendMsg(((string[])alshare[1]), TblCod, Procedure, OperateType, 2000, CurrentNode, AimNode, log, conn);
            }
            else
            {
                this.SendMsg(keys, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, log, conn);
            }
        }

        /// <summary>
        /// Builds and queues one message for one system from parallel keys, table names and
        /// operation types. It records the operation, joins the procedure names and adds one row
        /// per non-empty table and key. For system 1011, every non-delete key is checked with
        /// Filter4GB, and one key that fails drops the whole message.
        /// </summary>
        private void SendMsg(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, WriteLog log, SqlConnection conn)
        {
            try
            {
                log.WriteLoge("插入本次操作记录!");
                // A failed record is only logged, and the message is still attempted.
                this.WriteLogTable(keys, TblCod, OperateType, Procedure, systemID);
                log.WriteLoge("插入本次操作记录完成!");
            }
            catch (System.Exception ex)
            {
                log.WriteError("插入本次操作记录失败：" + ex.Message.ToString());
            }
            string[] Tbls = TblCod.Split(',');
            string procedureStr = "";

            log.WriteLoge("开始解析存储过程字串");

            //取得执行存储过程的字符串
            if (Procedure != null && Procedure != new string[] { })
            {
                //取得存储过程的字符串
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i] != null && Procedure[i].ToString().Trim().Length > 0)
                    {
                        // Procedure names are joined with ";", skipping null or blank ones. p1,
                        // null, p2 gives "p1;p2" once the trailing ";" is removed.
                        procedureStr = procedureStr + Procedure[i].ToString() + ";";
                    }
                }
            }
            //去掉最后一个";"
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");
            log.WriteLoge("生成存储过程字串:procedureStr" + procedureStr);
            try
            {
                //生成XML文档并将其输出
                InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
                InfoSetConfigDTObj.Conn = conn;
                InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);
                log.WriteLoge("对象化InfoSetConfigDT容器");

                for (int i = 0; i < Tbls.Length; i++)
                {
                    // Empty table names and keys are skipped, but PRILevel still follows the
                    // original index. If the first entry is skipped, the first row gets priority
                    // 2, and that becomes the message priority.
                    if (Tbls[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    if (keys[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    // Takes the table's group from BSMsgCommon, which can differ from the
                    // s_InfsetDefine group that Filter4GB looks up itself.
                    string infogroup = new BSMsgCommon().GetGrpByTbl(Tbls[i] ?? "");


                    #region 如果是1011版本的话，则该条是否发送还需要进行判断
                    // The rank filter applies only to system 1011 and only to non-delete
                    // operations.
                    if (systemID == 1011 && OperateType[i] != EnumCommon.HandleTypes.DeleteByX00 && OperateType[i] != EnumCommon.HandleTypes.Delete)
                    {
                        string X00 = "";
                        string colX00 = "";
                        InfoSetEng infoseteng = new InfoSetEng();
                        infoseteng.TableName = Tbls[i].ToString();
                        bool bissingletable = infoseteng.IsSingleTable();
                        // For groups A and B the filter works on the X00 value. A single-record
                        // table's key is used as given. Otherwise the a00 or b00 column is read
                        // for the listed record ids, and the first row's value is taken.
                        if (infogroup.ToUpper() == "A" || infogroup.ToUpper() == "B")
                        {

                            if (bissingletable || OperateType[i] == EnumCommon.HandleTypes.DeleteByX00)
                            {
                                X00 = keys[i].Trim().ToString();
                            }
                            else
                            {
                                if (infogroup.ToUpper() == "A")
                                {
                                    colX00 = "a00";
                                }
                                else
                                {
                                    colX00 = "b00";
                                }
                                // keys[i] may be a comma list of record ids, and each id is
                                // quoted, so r1,r2 becomes recordid in ('r1','r2'). When no row
                                // matches, X00 stays empty.
                                DataTable dt = DataSource.ExecuteDataTable("select " + QuoteSqlName(colX00) + " from " + QuoteSqlName(Tbls[i].ToString()) + " where recordid in ('" + EscapeSqlValue(keys[i].ToString()).Replace(",", "','") + "')");
                                if (dt.Rows.Count > 0)
                                {
                                    X00 = dt.Rows[0][colX00].ToString();
                                }

                            }
                            string[] karr = new string[] { X00 };
                            Hashtable htX00Filter = Filter4GB(karr, Tbls[i].ToString());
                            // Filter4GB returns null when nothing passes. The whole message for
                            // this system is then dropped, not just this table, and the connection
                            // is closed first.
                            if (htX00Filter == null)
                            {
                                log.WriteLoge("不符合职级筛选要求故不生成消息！");
                                if (conn.State != ConnectionState.Closed)
                                {
                                    conn.Close();
                                }

                                return;
                            }
                        }
                        else
                        {
                            // Other groups hand the raw key to Filter4GB, which picks its own
                            // filter from the table's s_InfsetDefine group.
                            string[] karr = new string[] { keys[i].ToString() };
                            Hashtable htrid = Filter4GB(karr, Tbls[i].ToString());
                            if (htrid == null)
                            {
                                log.WriteLoge("不符合职级筛选要求故不生成消息！");
                                if (conn.State != ConnectionState.Closed)
                                {
                                    conn.Close();
                                }

                                return;
                            }

                        }
                    }
                    #endregion
                    if (keys[i].ToString().Trim().Length > 0)
                    {
                        DataRow drowNew = InfoSetConfigDTObj.NewRow();
                        drowNew["Keys"] = keys[i].ToString();
                        // Priority is the table's 1-based position in TblCod.
                        drowNew["PRILevel"] = i + 1;


                        drowNew["OperateType"] = OperateType[i];
                        drowNew["TBLCOD"] = Tbls[i].ToString();

                        if (infogroup == "")
                        {
                            infogroup = this.GetInfoGroupName(Tbls[i].ToString());
                        }
                        drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                        log.WriteLoge("表" + Tbls[i] + "的InfoGroupName为" + Convert.ToString((EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup)));

                        drowNew["SystemID"] = systemID;
                        InfoSetConfigDTObj.Rows.Add(drowNew);
                    }

                }
                // Only the first row carries the procedure string.
                if (InfoSetConfigDTObj.Rows.Count > 0)
                {
                    InfoSetConfigDTObj.Rows[0]["Procedure"] = procedureStr;
                }

                log.WriteLoge("对象化InfoSetConfigDT容器结束");

                // Overwrites MessageXmlString, and the full XML is logged.
                MessageXmlString = InfoSetConfigDTObj.GetConfigXmlString();
                log.WriteLoge("生成XML为:" + MessageXmlString);
                log.WriteLoge("开始调用对象Mesage");
                // No message is written when the table reports no data. The connection is still
                // closed below.
                if (InfoSetConfigDTObj.HaveDataStr)
                {

                    string SystemModule = "";
                    if (systemID == 2000)
                    {
                        SystemModule = "webmsg_party";
                    }
                    if (systemID == 1011)
                    {
                        SystemModule = "webmsg_gb";
                    }

                    // The message type is "2", and the priority comes from the first row that was
                    // kept.
                    SolraDex.DXA.Adapter.Common.Message msg
                        = new SolraDex.DXA.Adapter.Common.Message("2", 
                        CurrentNode, 
                        AimNode, 
                        MessageXmlString, 
                        null, 
                        InfoSetConfigDTObj.Rows[0]["PRILevel"].ToString(), 
                        ref conn, 
                        systemID.ToString(), 
                        "维护模版:" + TblCod + SystemModule);
                    SolraDex.DXA.Adapter.Common.OprMessage opmsg = new SolraDex.DXA.Adapter.Common.OprMessage();
                    string err = "";
                    // A failed write is logged with its error text and is not thrown.
                    if (opmsg.WriteMsg(msg, ref conn, ref err))
                    {
                        log.WriteLoge("调用对象Message完成,并提交");
                    }
                    else
                    {
                        log.WriteLoge("调用对象Message完成,并提交,结果出错:" + err);
                    }

                    log.WriteLoge("经过检测此消息体中有具体消息");
                }
                else
                {
                    log.WriteLoge("发现消息体是空的，没有实际数据，不进行新消息产生");
                }
                // Closes the connection after a normal run, whether or not a message was written.
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                log.WriteError(ex.Message.ToString());
                // Closes the connection and rethrows, so the caller sees the failure.
                conn.Close();
                throw ex;

            }
        }

        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode,
            string FunctionName, bool _flagShare, bool withPicture)
        {
            // Sets the sharing and picture flags on the instance before RelationSendA reads them.
            FlagShare = _flagShare;
            WithPicture = withPicture;
            RelationSendA(keys, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, FunctionName);
        }
        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode,
            string FunctionName, bool _flagShare)
        {
            // Sets only the sharing flag; WithPicture stays false.
            FlagShare = _flagShare;
            RelationSendA(keys, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, FunctionName);
        }

        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode,
            string FunctionName)
        {
            // Leaves FlagShare at its initial true, so RelationSendA splits between the systems.
            RelationSendA(keys, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, FunctionName);
        }

        /// <summary>
        /// Shared body of the constructors that take a FunctionName. It creates no connection and
        /// uses whatever AppVariable.conn already holds, so an earlier call must have set it. The
        /// log file is named from the LogPath value before this call resets it. FunctionName takes
        /// the place of the fixed template label in the module name.
        /// </summary>
        private void RelationSendA(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode,
            string FunctionName)
        {
            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");
            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);
            SqlConnection conn;
            conn = AppVariable.conn;
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
            BSMsgCommon msgCommon = new BSMsgCommon();
            if (!msgCommon.CheckObbevikVersion())
            {
                log.WriteLoge("不是ZIS版本，不发送ZIS消息");
                return;
            }

            // The split is computed even when FlagShare is false, and is then unused.
            ArrayList alshare = CheckShare(keys, TblCod, OperateType, systemID);
            if (this.FlagShare)
            {
                // The two systems are sent in turn. A failure in the 1011 send stops the 2000
                // send.
                this.SendMsg(((string[])alshare[0]), TblCod, Procedure, OperateType, 1011, CurrentNode, AimNode, FunctionName, log, conn);
                this.SendMsg(((string[])alshare[1]), TblCod, Procedure, OperateType, 2000, CurrentNode, AimNode, FunctionName, log, conn);
            }
            else
            {
                this.SendMsg(keys, TblCod, Procedure, OperateType, systemID, CurrentNode, AimNode, FunctionName, log, conn);
            }
        }





        /// <summary>
        /// Works like the SendMsg overload without a FunctionName, with three differences: there is
        /// no 1011 rank filter, WithPicture is passed to the InfoSetConfigDT, and FunctionName
        /// prefixes the module label.
        /// </summary>
        private void SendMsg(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, string FunctionName, WriteLog log, SqlConnection conn)
        {

            //赋规则前先进行数据库新增操作以便便后面先判断改动中涉及到的代码表的赋规则结果
            try
            {

                log.WriteLoge("插入本次操作记录!");
                // Recording happens before the rows are built. A failure is logged and the send
                // continues.
                this.WriteLogTable(keys, TblCod, OperateType, Procedure, systemID);
                log.WriteLoge("插入本次操作记录完成!");
            }
            catch (System.Exception ex)
            {
                log.WriteError("插入本次操作记录失败：" + ex.Message.ToString());
            }
            string[] Tbls = TblCod.Split(',');
            string procedureStr = "";

            log.WriteLoge("开始解析存储过程字串");

            //取得执行存储过程的字符串
            if (Procedure != null && Procedure != new string[] { })
            {
                //取得存储过程的字符串
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i] != null && Procedure[i].ToString().Trim().Length > 0)
                    {
                        procedureStr = procedureStr + Procedure[i].ToString() + ";";
                    }
                }
            }
            //去掉最后一个";"
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");
            log.WriteLoge("生成存储过程字串:procedureStr" + procedureStr);
            try
            {
                //生成XML文档并将其输出
                InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
                InfoSetConfigDTObj.Conn = conn;
                // This path and RelationSendB are the only ones that pass WithPicture to the
                // table.
                InfoSetConfigDTObj.WithPicture = WithPicture;
                InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);
                log.WriteLoge("对象化InfoSetConfigDT容器");

                for (int i = 0; i < Tbls.Length; i++)
                {
                    if (Tbls[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    // A key left blank by CheckShare for this system skips its table, and the
                    // priority keeps the original index.
                    if (keys[i].Trim().Length == 0)
                    {
                        continue;
                    }

                    DataRow drowNew = InfoSetConfigDTObj.NewRow();
                    string infogroup = new BSMsgCommon().GetGrpByTbl(Tbls[i] ?? "");
                    drowNew["Keys"] = keys[i].ToString();
                    drowNew["PRILevel"] = i + 1;
                    drowNew["OperateType"] = OperateType[i];
                    drowNew["TBLCOD"] = Tbls[i].ToString();
                    if (infogroup == "")
                    {
                        infogroup = this.GetInfoGroupName(Tbls[i].ToString());
                    }
                    drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                    log.WriteLoge("表" + Tbls[i] + "的InfoGroupName为" + Convert.ToString((EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup)));

                    drowNew["SystemID"] = systemID;
                    InfoSetConfigDTObj.Rows.Add(drowNew);
                }
                if (InfoSetConfigDTObj.Rows.Count > 0)
                {
                    InfoSetConfigDTObj.Rows[0]["Procedure"] = procedureStr;
                }

                log.WriteLoge("对象化InfoSetConfigDT容器结束");

                MessageXmlString = InfoSetConfigDTObj.GetConfigXmlString();
                log.WriteLoge("生成XML为:" + MessageXmlString);
                log.WriteLoge("开始调用对象Mesage");
                // An empty table writes no message.
                if (InfoSetConfigDTObj.HaveDataStr)
                {
                    string SystemModule = "";
                    if (systemID == 2000)
                    {
                        SystemModule = "webmsg_party";
                    }
                    if (systemID == 1011)
                    {
                        SystemModule = "webmsg_gb";
                    }
                    // The module label is FunctionName followed by the module, so a FunctionName
                    // of X sent to 1011 gives "Xwebmsg_gb".
                    SolraDex.DXA.Adapter.Common.Message msg = new SolraDex.DXA.Adapter.Common.Message("2", CurrentNode, AimNode, MessageXmlString, null, InfoSetConfigDTObj.Rows[0]["PRILevel"].ToString(), ref conn, systemID.ToString(), FunctionName + SystemModule);
                    SolraDex.DXA.Adapter.Common.OprMessage opmsg = new SolraDex.DXA.Adapter.Common.OprMessage();
                    string err = "";
                    if (opmsg.WriteMsg(msg, ref conn, ref err))
                    {
                        log.WriteLoge("调用对象Message完成,并提交");
                    }
                    else
                    {
                        log.WriteLoge("调用对象Message完成,并提交,结果出错:" + err);
                    }

                    log.WriteLoge("经过检测此消息体中有具体消息");
                }
                else
                {
                    log.WriteLoge("发现消息体是空的，没有实际数据，不进行新消息产生");
                }
                // The connection is closed on the normal path. The catch below also closes it
                // before rethrowing.
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                log.WriteError(ex.Message.ToString());
                conn.Close();
                throw ex;

            }
        }
        /// <summary>
        /// 构造方法，注意：此方法使用于用户手动修改维护模版时使用，keys内的值为单值，在tblcod中可能有若干个表(如政审情况，tblcod = 'a26,a26z1,a26z3'，keys中一个plicyid字段作为处理这三行记录的关键字)
        /// </summary>
        /// <param name="keys">关键字表的值</param>
        /// <param name="TblCod">关键字表的名称</param>
        /// <param name="Procedure">存储过程数组</param>
        /// <param name="OperateType">操作类型数组</param>
        /// <param name="systemID">消息系统编号</param>
        /// <param name="CurrentNode">发送节点</param>
        /// <param name="AimNode">目标节点</param>
        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, string[] userfunctions)
        {
            // Sends straight to systemID with no CheckShare and no rank filter, after resetting
            // the three fields. The operation is recorded before the version check. So a record is
            // written even when the check fails and nothing is sent, and that return writes no log
            // line.
            this.MessageXmlString = "";
            this.flagDelete = false;
            this.flagShare = true;

            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");

            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);


            //维护模版赋规则前对数据库操作记录计入数据库
            try
            {
                log.WriteLoge("插入本次操作记录!");
                // A failure to record is logged, and the send goes on.
                this.WriteLogTable(keys, TblCod, OperateType, Procedure, systemID);
                log.WriteLoge("插入本次操作记录完成!");
            }
            catch (System.Exception ex)
            {
                log.WriteError("插入本次操作记录失败：" + ex.Message.ToString());
            }

            //打开数据库、建立连接
            SqlConnection conn;
            // Uses the shared connection as it stands; nothing here creates one.
            conn = AppVariable.conn;
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";

            BSMsgCommon msgCommon = new BSMsgCommon();
            if (!msgCommon.CheckObbevikVersion())
            {
                return;
            }

            string[] Tbls = TblCod.Split(',');

            string procedureStr = "";

            log.WriteLoge("开始解析存储过程字串");

            //取得执行存储过程的字符串
            if (Procedure != null && Procedure != new string[] { })
            {
                //取得存储过程的字符串
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i] != null && Procedure[i].ToString().Trim().Length > 0)
                    {
                        procedureStr = procedureStr + Procedure[i].ToString() + ";";
                    }
                }
            }
            //去掉最后一个";"
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");
            log.WriteLoge("生成存储过程字串:procedureStr" + procedureStr);
            try
            {
                //生成XML文档并将其输出
                InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
                InfoSetConfigDTObj.Conn = conn;
                InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);
                log.WriteLoge("对象化InfoSetConfigDT容器");
                // Empty tables and keys are skipped, and priority keeps the original index.
                for (int i = 0; i < Tbls.Length; i++)
                {
                    if (Tbls[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    if (keys[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    string infogroup = new BSMsgCommon().GetGrpByTbl(Tbls[i] ?? "");
                    DataRow drowNew = InfoSetConfigDTObj.NewRow();
                    drowNew["Keys"] = keys[i].ToString();
                    drowNew["PRILevel"] = i + 1;
                    drowNew["OperateType"] = OperateType[i];
                    drowNew["TBLCOD"] = Tbls[i].ToString();
                    if (infogroup == "")
                    {
                        infogroup = this.GetInfoGroupName(Tbls[i].ToString());
                    }
                    drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                    log.WriteLoge("表" + Tbls[i] + "的InfoGroupName为" + Convert.ToString((EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup)));

                    drowNew["SystemID"] = systemID;
                    InfoSetConfigDTObj.Rows.Add(drowNew);
                }
                // The procedure string goes on the first row only.
                if (InfoSetConfigDTObj.Rows.Count > 0)
                {
                    InfoSetConfigDTObj.Rows[0]["Procedure"] = procedureStr;
                }

                log.WriteLoge("对象化InfoSetConfigDT容器结束");

                MessageXmlString = InfoSetConfigDTObj.GetConfigXmlString();
                log.WriteLoge("生成XML为:" + MessageXmlString);
                log.WriteLoge("开始调用对象Mesage");
                if (InfoSetConfigDTObj.HaveDataStr)
                {
                    string SystemModule = "";
                    if (systemID == 2000)
                    {
                        SystemModule = "webmsg_party";
                    }
                    if (systemID == 1011)
                    {
                        SystemModule = "webmsg_gb";
                    }
                    // Here the module label is just the system's module name.
                    SolraDex.DXA.Adapter.Common.Message msg = new SolraDex.DXA.Adapter.Common.Message("2", CurrentNode, AimNode, MessageXmlString, null, InfoSetConfigDTObj.Rows[0]["PRILevel"].ToString(), ref conn, systemID.ToString(), SystemModule);
                    SolraDex.DXA.Adapter.Common.OprMessage opmsg = new SolraDex.DXA.Adapter.Common.OprMessage();
                    string err = "";
                    if (opmsg.WriteMsg(msg, ref conn, ref err))
                    {
                        log.WriteLoge("调用对象Message完成,并提交");
                    }
                    else
                    {
                        log.WriteLoge("调用对象Message完成,并提交,结果出错:" + err);
                    }

                    log.WriteLoge("经过检测此消息体中有具体消息");
                }
                else
                {
                    log.WriteLoge("发现消息体是空的，没有实际数据，不进行新消息产生");
                }
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ex.Message.ToString());
                conn.Close();
                throw ex;
            }
        }
        /// <summary>
        /// 构造方法，注意：此方法使用于用户手动修改维护模版时使用，keys内的值为单值，在tblcod中可能有若干个表(如政审情况，tblcod = 'a26,a26z1,a26z3'，keys中一个plicyid字段作为处理这三行记录的关键字)
        /// </summary>
        /// <param name="keys">关键字表的值</param>
        /// <param name="TblCod">关键字表的名称</param>
        /// <param name="Procedure">存储过程数组</param>
        /// <param name="OperateType">操作类型数组</param>
        /// <param name="systemID">消息系统编号</param>
        /// <param name="CurrentNode">发送节点</param>
        /// <param name="AimNode">目标节点</param>
        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, string CurrentUserFunction, string AimUserFunction, MessageRe msg)
        {
            // Fills the caller's MessageRe with the built XML and has it write itself. There is no
            // version check, no operation record and no share split. There is also no try block,
            // so exceptions reach the caller and this code never closes the connection.
            this.MessageXmlString = "";
            this.flagDelete = false;
            this.flagShare = true;

            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");

            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);


            //打开数据库、建立连接
            SqlConnection conn;
            conn = AppVariable.conn;
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            // PicPath comes from configuration. A value without ":\" is treated as relative and
            // mapped under the site root, so "photos" becomes Server.MapPath("~/photos"). A drive
            // path such as "D:\pics" is kept as it is.
            string basepath = System.Configuration.ConfigurationSettings.AppSettings["PicPath"];
            if (basepath.IndexOf(":\\") == -1)
            {
                basepath = HttpContext.Current.Server.MapPath("~/" + basepath);
            }
            AppVariable.PicPath = basepath;
            string procedureStr = "";

            log.WriteLoge("开始解析存储过程字串");

            //取得执行存储过程的字符串
            if (Procedure != null && Procedure != new string[] { })
            {
                //取得存储过程的字符串
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i] != null && Procedure[i].ToString().Trim().Length > 0)
                    {
                        procedureStr = procedureStr + Procedure[i].ToString() + ";";
                    }
                }
            }
            //去掉最后一个";"
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");


            //生成XML文档并将其输出
            InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
            InfoSetConfigDTObj.Conn = conn;
            InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);
            log.WriteLoge("对象化InfoSetConfigDT容器");

            // Rows follow the same rules as the other paths: empty tables or keys are skipped, and
            // priority is the 1-based index.
            string[] Tbls = TblCod.Split(',');
            for (int i = 0; i < Tbls.Length; i++)
            {
                if (Tbls[i].Trim().Length == 0)
                {
                    continue;
                }
                if (keys[i].Trim().Length == 0)
                {
                    continue;
                }
                string infogroup = new BSMsgCommon().GetGrpByTbl(Tbls[i] ?? "");
                DataRow drowNew = InfoSetConfigDTObj.NewRow();
                drowNew["Keys"] = keys[i].ToString();
                drowNew["PRILevel"] = i + 1;
                drowNew["OperateType"] = OperateType[i];
                drowNew["TBLCOD"] = Tbls[i].ToString();
                if (infogroup == "")
                {
                    infogroup = this.GetInfoGroupName(Tbls[i].ToString());
                }
                drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                log.WriteLoge("表" + Tbls[i] + "的InfoGroupName为" + Convert.ToString((EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup)));

                drowNew["SystemID"] = systemID;
                InfoSetConfigDTObj.Rows.Add(drowNew);
            }

            // Only this path sets the table name before serialising.
            InfoSetConfigDTObj.TableName = "InfoSetConfig";
            // The caller's message receives the XML instead of MessageXmlString.
            msg.MsgText = InfoSetConfigDTObj.GetConfigXmlString();
            log.WriteLoge("msg.MsgText:" + msg.MsgText);
            string err = "";
            // The message writes through the shared connection. A failure is only logged.
            if (msg.WriteMsg(ref conn, ref err))
            {
                log.WriteLoge("调用对象Message完成,并提交");
            }
            else
            {
                log.WriteLoge("调用对象Message完成,并提交,结果出错:" + err);
            }
        }


        /// <summary>
        /// Fills the caller's Message text and queues it. There is no OBBEVIK version check and no
        /// share check on this path.
        /// </summary>
        public FunctionTableRelationSend(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, string CurrentNode, string AimNode, string CurrentUserFunction, string AimUserFunction, SolraDex.DXA.Adapter.Common.Message msg)
        {
            // Resets the instance fields before the build, as the two sibling constructors do.
            this.MessageXmlString = "";
            this.flagDelete = false;
            this.flagShare = true;

            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "维护模版XML生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");

            log.WriteLoge("获取维护模版 生成XML的参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + ",currentnode=" + CurrentNode + ",aimnode=" + AimNode);


            //打开数据库、建立连接
            SqlConnection conn;
            conn = AppVariable.conn;
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
            AppVariable.PicPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";

            string procedureStr = "";

            log.WriteLoge("开始解析存储过程字串");

            //取得执行存储过程的字符串
            if (Procedure != null && Procedure != new string[] { })
            {
                //取得存储过程的字符串
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i] != null && Procedure[i].ToString().Trim().Length > 0)
                    {
                        procedureStr = procedureStr + Procedure[i].ToString() + ";";
                    }
                }
            }
            //去掉最后一个";"
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");


            //生成XML文档并将其输出
            InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
            InfoSetConfigDTObj.Conn = conn;
            InfoSetConfigDTObj.CurrentNode = new Guid(CurrentNode);
            log.WriteLoge("对象化InfoSetConfigDT容器");

            string[] Tbls = TblCod.Split(',');

            for (int i = 0; i < Tbls.Length; i++)
            {
                if (Tbls[i].Trim().Length == 0)
                {
                    continue;
                }
                if (keys[i].Trim().Length == 0)
                {
                    continue;
                }
                string infogroup = new BSMsgCommon().GetGrpByTbl(Tbls[i] ?? "");
                DataRow drowNew = InfoSetConfigDTObj.NewRow();
                drowNew["Keys"] = keys[i].ToString();
                drowNew["PRILevel"] = i + 1;
                drowNew["OperateType"] = OperateType[i];
                drowNew["TBLCOD"] = Tbls[i].ToString();
                if (infogroup == "")
                {
                    infogroup = this.GetInfoGroupName(Tbls[i].ToString());
                }
                drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                log.WriteLoge("表" + Tbls[i] + "的InfoGroupName为" + Convert.ToString((EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup)));

                drowNew["SystemID"] = systemID;
                InfoSetConfigDTObj.Rows.Add(drowNew);
            }

            //这样强行附加提供了并发功能，（因为在赋规则的时候，目标节点是不能不确定的）
            InfoSetConfigDTObj.Rows[0]["UserDefinedFunction"] = AimUserFunction;
            // The first row carries the procedure string and the target user function. Because
            // Rows[0] is indexed without a count check, at least one table and key must be
            // non-empty.
            InfoSetConfigDTObj.Rows[0]["Procedure"] = procedureStr;

            // With a current user function, ExceptionalSendXml builds the text from the keys, that
            // function, the filled table and the system. Otherwise the table's own XML is used.
            if (CurrentUserFunction != "" && CurrentUserFunction != null)
            {
                ExceptionalSendXml esx = new ExceptionalSendXml(keys, CurrentUserFunction, InfoSetConfigDTObj, systemID);
                msg.MsgText = esx.SendMsgText;
            }
            else
            {
                msg.MsgText = InfoSetConfigDTObj.GetConfigXmlString();
            }
            // Queues the caller's message through OprMessage; a failure is only logged.
            SolraDex.DXA.Adapter.Common.OprMessage opmsg = new SolraDex.DXA.Adapter.Common.OprMessage();
            string err = "";
            if (opmsg.WriteMsg(msg, ref conn, ref err))
            {
                log.WriteLoge("调用对象Message完成,并提交");
            }
            else
            {
                log.WriteLoge("调用对象Message完成,并提交,结果出错:" + err);
            }
        }
        /// <summary>
        /// Builds message XML for another database without queuing anything. The given connection,
        /// log path and picture path replace the AppVariable statics. An open connection is closed
        /// first, so the code that follows always receives it closed.
        /// </summary>
        public static string InitSendDataSet(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID, SqlConnection objconnection, string logpath, string picpath)
        {
            AppVariable.LogPath = logpath;
            AppVariable.PicPath = picpath;
            AppVariable.conn = objconnection;
            if (AppVariable.conn.State != ConnectionState.Closed)
            {
                AppVariable.conn.Close();
            }
            return InitSendDataSet(keys, TblCod, Procedure, OperateType, systemID);
        }
        /// <summary>
        /// Returns the XML when InfoSetConfigDT reports data, and null otherwise. It does no
        /// version check, share split, filtering or operation record.
        /// </summary>
        private static string InitSendDataSet(string[] keys, string TblCod, string[] Procedure, EnumCommon.HandleTypes[] OperateType, int systemID)
        {
            string LogPath = AppVariable.LogPath;
            WriteLog log = new WriteLog(LogPath, "不同库共享消息体生成(" + TblCod.Replace(",", "") + ")" + DateTime.Now.Ticks.ToString() + ".txt");
            log.WriteLoge("获取表参数为:keys=" + CommonsMethod.GetArrayStr(keys).ToString() + ",tblcod=" + TblCod + ",operatetype=" + OperateType.ToString() + ",systemid=" + systemID.ToString() + " ");
            SqlConnection conn;
            conn = AppVariable.conn;
            // IsSingleTable receives the whole TblCod. A comma list matches no s_InfsetDefine row,
            // so it counts as single and the operation type stays unchanged.
            if (!new FunctionTableRelationSend().IsSingleTable(TblCod))
            {
                // For a multi-record table, the caller's OperateType[0] is overwritten with
                // ContrastInfoSet. The caller's own array changes too.
                OperateType[0] = EnumCommon.HandleTypes.ContrastInfoSet;
            }
            //对应获取到表名的数组
            string[] Tbls = TblCod.Split(',');
            string procedureStr = "";
            log.WriteLoge("开始解析存储过程字串");
            //取得执行存储过程的字符串
            if (Procedure != null && Procedure != new string[] { })
            {
                //取得存储过程的字符串
                for (int i = 0; i < Procedure.Length; i++)
                {
                    if (Procedure[i] != null && Procedure[i].ToString().Trim().Length > 0)
                    {
                        procedureStr = procedureStr + Procedure[i].ToString() + ";";
                    }
                }
            }
            //去掉最后一个";"
            procedureStr = CommonsMethod.GetLastSignDelete(procedureStr, ";");
            log.WriteLoge("生成存储过程字串:procedureStr" + procedureStr);
            try
            {
                //生成XML文档并将其输出
                InfoSetConfigDT InfoSetConfigDTObj = new InfoSetConfigDT();
                InfoSetConfigDTObj.Conn = conn;
                // No sending node is set for this XML.
                InfoSetConfigDTObj.CurrentNode = default(System.Guid);
                log.WriteLoge("对象化InfoSetConfigDT容器");
                for (int i = 0; i < Tbls.Length; i++)
                {
                    if (Tbls[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    if (keys[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    string infogroup = new BSMsgCommon().GetGrpByTbl(Tbls[i] ?? "");
                    DataRow drowNew = InfoSetConfigDTObj.NewRow();
                    drowNew["Keys"] = keys[i].ToString();
                    drowNew["PRILevel"] = i + 1;
                    drowNew["OperateType"] = OperateType[i];
                    drowNew["TBLCOD"] = Tbls[i].ToString();
                    if (infogroup == "")
                    {
                        // A throwaway instance gives this static code access to the instance
                        // method GetInfoGroupName.
                        FunctionTableRelationSend updateobj = new FunctionTableRelationSend();
                        infogroup = updateobj.GetInfoGroupName(Tbls[i].ToString());
                    }
                    drowNew["InfoGroupName"] = (EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup);
                    log.WriteLoge("表" + Tbls[i] + "的InfoGroupName为" + Convert.ToString((EnumCommon.TableOperateTypes)Enum.Parse(typeof(EnumCommon.TableOperateTypes), infogroup)));

                    drowNew["SystemID"] = systemID;
                    InfoSetConfigDTObj.Rows.Add(drowNew);
                }
                if (InfoSetConfigDTObj.Rows.Count > 0)
                {
                    InfoSetConfigDTObj.Rows[0]["Procedure"] = procedureStr;
                }

                log.WriteLoge("对象化InfoSetConfigDT容器结束");

                string MessageXmlString = InfoSetConfigDTObj.GetConfigXmlString();
                log.WriteLoge("生成XML为:" + MessageXmlString);
                log.WriteLoge("开始调用对象Mesage");
                if (InfoSetConfigDTObj.HaveDataStr)
                {
                    string err = "";
                    log.WriteLoge("经过检测此消息体中有具体消息");
                    // The XML is returned to the caller, and nothing is queued here.
                    return MessageXmlString;
                }
                else
                {
                    log.WriteLoge("发现消息体是空的，没有实际数据，不进行新消息产生");
                    // Null signals that the table produced no data.
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ex.Message.ToString());
                // Closes the supplied connection and rethrows.
                conn.Close();
                throw ex;

            }
        }
        #endregion

        #region 私有方法,其中对于两个XML文档中的属性来说，1代表最重要，6代表比较次要，9代表一般
        /// <summary>
        /// 根据表名获取该表的属性名称
        /// </summary>
        /// <param name="Tblcod"></param>
        private string GetInfoGroupName(string Tblcod)
        {
            // Maps a table code, ignoring case, to a group number from fixed lists. The jb tables
            // give 5; zb02, jb004 and partymana give 6; node and relation tables give 7; the two
            // _hiber tables give 8; every other table gives 9, so the explicit list for 9 changes
            // nothing. For example, "B01_JB02_R" gives 7, "zb02_hiber" gives 8 and "a26" gives 9.
            string infogroup = "";
            string jb01grp = "jb01,jb02,jb03".ToLower();
            ArrayList partygrp = new ArrayList(jb01grp.Split(','));
            string mgrgrp = "zb02,jb004,partymana".ToLower();
            ArrayList mgrgrp13 = new ArrayList(mgrgrp.Split(','));
            string ab01grp = "a01_node_r,b01_node_r,b01_jb01_r,b01_jb02_r,a01_jb01_r,a01_jb03_r,d01_node_r,s_systemid_b01_r".ToLower();
            ArrayList ab01 = new ArrayList(ab01grp.Split(','));
            string mgrhiber13 = "zb02_hiber,partymana_hiber".ToLower();
            ArrayList mgrghib13 = new ArrayList(mgrhiber13.Split(','));
            string a01other = "a01_infoset_modify_r,a01_node_move,a01_node_history,d01_b01_r,t_transferperson,b01_infoset_modify_r".ToLower();
            ArrayList otherarry = new ArrayList(a01other.Split(','));
            // The first list that contains the table wins. The lists do not overlap, so the order
            // does not change the result.
            if (partygrp.Contains(Tblcod.ToLower()))
            {
                infogroup = "5";
            }
            else if (mgrgrp13.Contains(Tblcod.ToLower()))
            {
                infogroup = "6";
            }
            else if (ab01.Contains(Tblcod.ToLower()))
            {
                infogroup = "7";
            }
            else if (mgrghib13.Contains(Tblcod.ToLower()))
            {
                infogroup = "8";
            }
            else if (otherarry.Contains(Tblcod.ToLower()))
            {
                infogroup = "9";
            }
            else
            {
                infogroup = "9";
            }
            return infogroup;
        }

        /// <summary>
        /// 过滤筛选发送结果集
        /// </summary>
        /// <param name="arrK">关键字</param>
        /// <param name="strTbls">以逗号分隔的表名</param>
        /// <returns></returns>
        public static Hashtable Filter4GB(string[] arrK, string strTbls)
        {
            // Filters keys table by table. It returns a Hashtable with "key", the kept keys of
            // each table joined by "&", and "table", the names of the tables that kept something,
            // joined by ",". It returns null when no table kept a key. arrK needs at least one
            // entry per table. For example, tables t1,t2 where only t1's key k1 passes give key
            // "k1" and table "t1".
            string strKey = "";
            string strFilterTbl = "";
            string _k = "";
            string[] arrTbl = strTbls.Split(',');
            string _e = "";
            EnumCommon.UnitFilterTypes e = EnumCommon.UnitFilterTypes.LocalNode;
            // The unit filter type is read from s_constant. A missing row or a value that does not
            // parse is ignored, and LocalNode is kept.
            string sql = "select cvalue from s_constant where cname = 'UnitFilterTypes'";
            try
            {
                DataTable tb = DataSource.ExecuteQuery(sql);
                e = (EnumCommon.UnitFilterTypes)Enum.Parse(typeof(EnumCommon.UnitFilterTypes), tb.Rows[0]["cvalue"].ToString());
            }
            catch
            {
            }
            for (int i = 0; i < arrTbl.Length; i++)
            {
                // Key i goes with table i.
                _k = arrK[i];

                string grp = GetInfogroup(arrTbl[i].ToString()).ToUpper();
                // Groups A and E use the person filter, and group B uses the unit filter with the
                // type read above.
                switch (grp)
                {
                    case "A":
                        _e = CommonsMethod.GetLastSignDelete(FilterDuty4Renyuan(_k), ",");
                        break;
                    case "E": //W3X00
                        _e = CommonsMethod.GetLastSignDelete(FilterDuty4Renyuan(_k), ",");
                        break;
                    case "B":
                        _e = CommonsMethod.GetLastSignDelete(NeedUp4Danwei(_k, e), ",");
                        break;
                }

                // Tables without an s_InfsetDefine group are matched against fixed relation lists.
                // A table in neither list passes its key unfiltered.
                if (grp == "") //不在s_infset里的代码表，由维护时手工选择
                {
                    string strA01 = "a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history".ToLower();
                    ArrayList ary = new ArrayList(strA01.Split(','));
                    string strB01 = "b01_node_r,b01_jb01_r,b01_jb02_r,b01_infoset_modify_r,zb02,zb02_hiber".ToLower();
                    ArrayList ary1 = new ArrayList(strB01.Split(','));

                    if (ary.Contains(arrTbl[i].ToString().ToLower()))
                    {
                        _e = CommonsMethod.GetLastSignDelete(FilterDuty4Renyuan(_k), ",");
                    }
                    else if (ary1.Contains(arrTbl[i].ToString().ToLower()))
                    {
                        _e = CommonsMethod.GetLastSignDelete(NeedUp4Danwei(_k, e), ",");
                    }
                    else
                    {
                        _e = _k;
                    }
                }
                // Only tables whose filtered key is non-empty are kept.
                if (_e != "")
                {
                    strKey = strKey + _e + "&";
                    strFilterTbl = strFilterTbl + arrTbl[i].ToString() + ",";
                }
            }
            // Removes the trailing "&" and "," from the two lists.
            strKey = CommonsMethod.GetLastSignDelete(strKey, "&");
            strFilterTbl = CommonsMethod.GetLastSignDelete(strFilterTbl, ",");
            Hashtable ht = new Hashtable();
            if (strFilterTbl != "" && strKey != null)
            {
                ht.Add("key", strKey);
                ht.Add("table", strFilterTbl);
            }
            else
            {
                ht = null;
            }
            return ht;
        }

        /// <summary>
        /// 针对班子职务中的职级4.0版本的时候适用，因为目前干部管理在检查职务时不管B00里是否包含了指定的旧单位，均修改B01的职务时，将不再检查B00
        /// </summary>
        /// <param name="strB00"></param>
        /// <returns></returns>
        public static string NeedUp4Danwei(string strB00)
        {
            // Keeps each comma-separated B00 entry whose Z_UnitIsUp row has IsUp true. Text after
            // "=" is ignored for the lookup but kept in the result, and the result ends in a
            // comma: "u1=x,u2" with only u1 up gives "u1=x,". Any exception, such as an IsUp value
            // that is not a boolean, returns an empty string and drops the entries kept so far.
            string strb0199key = "";
            try
            {
                string[] ary = strB00.Split(',');
                string sql;
                for (int i = 0; i < ary.Length; i++)
                {
                    string strKeySon = ary[i].ToString();
                    if (strKeySon.IndexOf("=") != -1)
                    {
                        strKeySon = ary[i].ToString().Split('=')[0].ToString();
                    }
                    // Only the first matching Z_UnitIsUp row is read.
                    sql = "select * from Z_UnitIsUp where b00 = '" + EscapeSqlValue(strKeySon) + "'";
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        if (bool.Parse(dt.Rows[0]["IsUp"].ToString()))
                        {
                            strb0199key = strb0199key + ary[i].ToString() + ",";
                        }
                    }
                }
                return strb0199key;
            }
            catch (Exception)
            {
                return "";
            }

        }
        /// <summary>
        /// 获取符合条件的上报单位
        /// </summary>
        /// <param name="strB00"></param>
        /// <param name="unitFilterType"></param>
        /// <returns></returns>
        public static string NeedUp4Danwei(string strB00, EnumCommon.UnitFilterTypes unitFilterType)
        {
            // Keeps each B00 entry that the unit filter type allows. LocalNode and LocalandBelow
            // both keep an entry whose b00 exists in b01. NoNode keeps none, and any other type
            // leaves the query text empty. The result ends in a comma, and any exception returns
            // an empty string.
            string strb0199key = "";
            try
            {
                string[] ary = strB00.Split(',');
                string sql;
                for (int i = 0; i < ary.Length; i++)
                {
                    string strKeySon = ary[i].ToString();
                    if (strKeySon.IndexOf("=") != -1)
                    {
                        // Text after "=" is dropped for the lookup only; the full entry goes into
                        // the result.
                        strKeySon = ary[i].ToString().Split('=')[0].ToString();
                    }
                    sql = "";
                    string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
                    switch (unitFilterType)
                    {
                        case EnumCommon.UnitFilterTypes.LocalNode:
                            sql = "select b00 from b01 where b00 = '" + EscapeSqlValue(strKeySon) + "'";
                            break;
                        case EnumCommon.UnitFilterTypes.NoNode:
                            // This query can never return a row, so NoNode keeps nothing.
                            sql = "select b00 from b01 where 1<>1";
                            break;
                        case EnumCommon.UnitFilterTypes.LocalandBelow:
                            sql = "select b00 from b01 where b00 = '" + EscapeSqlValue(strKeySon) + "'";
                            break;
                        default:
                            sql = "";
                            break;
                    }
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        // The original entry, including any "=" part, is appended with a trailing
                        // comma.
                        strb0199key = strb0199key + ary[i].ToString() + ",";
                    }
                }
                return strb0199key;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the node plus all its descendants in Z_Node_ZENVEREX_R as a comma list, depth first.
        /// For example, root R with children C1 and C2 gives "R,C1,C2". A cycle in parentid would
        /// recurse without end.
        /// </summary>
        public static string GetSubNode(string nodeid)
        {
            string NodeIDstr = nodeid;
            // Children are found by parentid, and each child's own subtree is appended right after
            // it.
            string sqlp = "select * from Z_Node_ZENVEREX_R where parentid = '" + EscapeSqlValue(nodeid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sqlp);
            if (dt.Rows.Count > 0)
            {
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    DataRow dr = dt.Rows[k];
                    string NodeIDstrp = GetSubNode(dr["NodeID"].ToString());
                    NodeIDstr = NodeIDstrp != "" ? NodeIDstr + "," + NodeIDstrp : NodeIDstr;
                }
            }
            return NodeIDstr;
        }
        /// <summary>
        /// 过滤干部的语句
        /// </summary>
        /// <param name="strA00"></param>
        /// <returns></returns>
        public static string FilterDuty4Renyuan(string strA00)
        {
            // Keeps each comma-separated A00 entry that meets three conditions: the person has
            // bjxa0198 "1" or "3", has an a05 row with BJXA0501 "1" and A0599 1, and has an a0501b
            // code listed in Z_ZB09_LEVEL_R. Text after "=" is ignored for the lookup but kept in
            // the result. An empty input returns empty. An exception stops the loop and returns
            // whatever was kept so far.
            if (strA00.Length > 0)
            {
                string strfilteredA00 = "";
                try
                {
                    string[] aryA00 = strA00.Split(',');
                    string _A00;
                    string sql;
                    for (int i = 0; i < aryA00.Length; i++)
                    {
                        _A00 = aryA00[i].ToString();
                        string strKeySon;
                        if (_A00.IndexOf("=") != -1)
                        {
                            strKeySon = aryA00[i].ToString().Split('=')[0].ToString();
                        }
                        else
                        {
                            strKeySon = _A00;
                        }
                        //将提交过去的给出问题干部信息首先过滤，a01.bjxa0198='1'时为误报的问题干部，这时候，就不应该拿给对方去走流程了，4.0版本虽然不会清操作，但是不会作为问题干部过来，3.0版本当然不会，直接都拿过去作为问题干部了，这时候应该清空相关操作
                        sql = "select  top 1 *  from A01 inner join a05 on a05.a00=a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') and  a01.a00 = '" + EscapeSqlValue(strKeySon) + "'" 
                            +" and  a05.BJXA0501 = '1'  and a05.A0599=1";
                        // top 1 takes a single matching row, and only that row's a0501b is
                        // checked.
                        DataTable dt = DataSource.ExecuteQuery(sql);
                        if (dt.Rows.Count > 0)
                        {
                            // An entry is kept only if its a0501b code is listed in
                            // Z_ZB09_LEVEL_R.
                            if (CheckInZ_ZB09_LEVEL_R(dt.Rows[0]["a0501b"].ToString()))
                            {
                                strfilteredA00 = strfilteredA00 + _A00 + ",";
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    Exception Err = exp;
                }
                strfilteredA00 = CommonsMethod.GetLastSignDelete(strfilteredA00, ",");
                return strfilteredA00;
            }
            else return "";
        }
        private static string GetInfogroup(string tblcod)
        {
            // Returns the table's GrpCod from s_InfsetDefine, or an empty string when the table
            // has no row there.
            string grpcod = "";
            string sql = "select GrpCod from s_InfsetDefine where tblcod ='" + EscapeSqlValue(tblcod) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                grpcod = dt.Rows[0]["grpcod"].ToString();
            }
            return grpcod;
        }
        /// <summary>
        /// 确保职务类别相同时才上报
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        private static bool CheckInZ_ZB09_LEVEL_R(string dmcod)
        {
            // True when the code has a row in Z_ZB09_LEVEL_R. A query error gives false.
            bool boo = false;
            try
            {

                string sql = "select * from Z_ZB09_LEVEL_R where zb09dmcod = '" + EscapeSqlValue(dmcod) + "'";
                DataTable dt;
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                    boo = true;
            }
            catch (Exception exp)
            {
                Exception Err = exp;
            }
            return boo;
        }
        public bool IsSingleTable(string tablename)
        {
            // Reads issinglerecord for the table. No row counts as single, an empty or NULL value
            // counts as multi-record, and any other value is converted to bool.
            bool IsSingleTableB = true;
            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + EscapeSqlValue(tablename) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                if (Convert.ToString(dt.Rows[0][0]) != "" && Convert.ToBoolean(dt.Rows[0][0]))
                {
                    IsSingleTableB = true;
                }
                else
                {
                    IsSingleTableB = false;
                }
            }
            return IsSingleTableB;
        }
        private void WriteLogTable(string[] keys, string tblcod, EnumCommon.HandleTypes[] OperateType, string[] Procedure, int systemid)
        {
            // Creates one SendInfo for each table in tblcod, using the key and operation at the
            // same index, so keys and OperateType must be at least as long as the table list.
            // Deletes pass the key as given; other operations pass the X00 values from
            // GetX00ValueForPoint. The node comes from the session's NODE_ID, which must parse as
            // a Guid.
            for (int i = 0; i < tblcod.Split(',').Length; i++)
            {
                if (i == keys.Length - 1)
                {
                    //如果是最后一个的话，则因为要记录iffinishExecuteSP，所以传存储过程和X00值
                    if (OperateType[i] == EnumCommon.HandleTypes.Delete || OperateType[i] == EnumCommon.HandleTypes.DeleteByX00)
                    {
                        // The operation goes in as OperateType[i].GetHashCode(), and no procedure
                        // is passed.
                        SendInfo SendInfoObj = new SendInfo(keys[i], tblcod.Split(',')[i], OperateType[i].GetHashCode(), null, systemid, new Guid(HttpContext.Current.Session["NODE_ID"].ToString()));
                    }
                    else
                    {
                        SendInfo SendInfoObj = new SendInfo(GetX00ValueForPoint(keys[i], tblcod.Split(',')[i], OperateType[i]), tblcod.Split(',')[i], OperateType[i].GetHashCode(), null, systemid, new Guid(HttpContext.Current.Session["NODE_ID"].ToString()));
                    }
                }
                else
                {
                    if (OperateType[i] == EnumCommon.HandleTypes.Delete || OperateType[i] == EnumCommon.HandleTypes.DeleteByX00)
                    {
                        SendInfo SendInfoObj = new SendInfo(keys[i], tblcod.Split(',')[i], OperateType[i].GetHashCode(), null, systemid, new Guid(HttpContext.Current.Session["NODE_ID"].ToString()));
                    }
                    else
                    {
                        SendInfo SendInfoObj = new SendInfo(GetX00ValueForPoint(keys[i], tblcod.Split(',')[i], OperateType[i]), tblcod.Split(',')[i], OperateType[i].GetHashCode(), null, systemid, new Guid(HttpContext.Current.Session["NODE_ID"].ToString()));
                    }
                }
            }
        }
        public static string GetX00ValueForPoint(string keys, string tblcod, EnumCommon.HandleTypes OperateType)
        {
            // Turns a record key into X00 values for the operation record. A blank key gives an
            // empty string.
            if (keys.Trim().Length == 0)
            {
                return "";
            }
            // The group lookup receives only the first character of tblcod.
            string infogroup = new BSMsgCommon().GetGrpByTbl((tblcod + "")[0] + "");
            if (infogroup != null || infogroup != "")
            {
                string colx00 = "";
                // Group A or C maps to a00, B to b00 and D to d00. Any other group returns the key
                // unchanged.
                if (infogroup == "A" || infogroup == "C")
                {
                    colx00 = "a00";
                }
                else if (infogroup == "B")
                {
                    colx00 = "b00";
                }
                else if (infogroup == "D")
                {
                    colx00 = "d00";
                }
                if (colx00 != "")
                {
                    // Single-record tables and ContrastInfoSet operations already carry X00
                    // values, so the key is returned as it is.
                    if (new FunctionTableRelationSend().IsSingleTable(tblcod))
                    {
                        return keys;
                    }
                    else
                    {
                        if (OperateType == EnumCommon.HandleTypes.ContrastInfoSet)
                        {
                            return keys;
                        }
                        else
                        {
                            // Reads the X00 column for every listed record id. Keys "r1,r2" whose
                            // rows both hold p1 give "p1,p1": duplicates stay, and ids with no row
                            // add nothing.
                            DataTable dt = DataSource.ExecuteQuery("select " + QuoteSqlName(colx00) + " from  " + QuoteSqlName(tblcod) + "  where recordid in ('" + EscapeSqlValue(keys).Replace(",", "','") + "')");
                            string x00str = "";
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                x00str = x00str + dt.Rows[i][colx00].ToString() + ",";
                            }
                            x00str = CommonsMethod.GetLastSignDelete(x00str, ",");
                            return x00str;
                        }
                    }
                }
                else
                {
                    return keys;
                }
            }
            else
            {
                return keys;
            }
        }
        /// <summary>
        /// 共享判真函数
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="tblcod"></param>
        /// <param name="OperateType"></param>
        /// <param name="systemid"></param>
        /// <returns></returns>
        public static ArrayList CheckShare(string[] keys, string tblcod, EnumCommon.HandleTypes[] OperateType, int systemid)
        {
            //1011的ids和2000的ids
            ArrayList al = new ArrayList(2);

            // Splits parallel keys into two arrays as long as keys: [0] for 1011 and [1] for 2000,
            // aligned by index with the tables. Group D tables go to 2000 only. Deletes in any
            // other group go only to the calling system, without reading the record's flags. Other
            // A, B and C keys are checked against their own table, or against the group's X01 main
            // table for ContrastInfoSet. Keys in other groups go through CheckShareSpecial.
            string[] strkeys1011 = new string[keys.Length];
            string[] strkeys2000 = new string[keys.Length];
            string[] tbls = tblcod.Split(',');
            for (int i = 0; i < tbls.Length; i++)
            {
                string info = GetInfogroup(tbls[i].ToString());
                // An empty group from s_InfsetDefine is not "D", so tables with no row there fall
                // to CheckShareSpecial.
                if (info != "D")
                {
                    string[] shareresult = new string[2];
                    if (info == "A" || info == "C" || info == "B")
                    {
                        if (OperateType[i] == EnumCommon.HandleTypes.ContrastInfoSet)//代码表发送的全部内容要是符合检测的，因为代码表不用上传
                        {
                            string x00 = new ImportRule().GetX00(tbls[i].ToString());
                            // The X01 name comes from replacing "00" in the X00 column name, so
                            // A00 becomes A01.
                            string x01 = x00.Replace("00", "01");
                            shareresult = CheckShare(keys[i], x01, systemid);
                            strkeys1011[i] = shareresult[0];
                            strkeys2000[i] = shareresult[1];
                        }
                        else if (OperateType[i] == EnumCommon.HandleTypes.DeleteByX00 || OperateType[i] == EnumCommon.HandleTypes.Delete)
                        {
                            // When system 2000 calls, a delete goes to 2000 only. Any other caller
                            // gets 1011 only.
                            if (systemid == 2000)
                            {
                                strkeys1011[i] = "";
                                strkeys2000[i] = keys[i];

                            }
                            else
                            {
                                strkeys1011[i] = keys[i];
                                strkeys2000[i] = "";
                            }
                        }
                        else
                        {
                            shareresult = CheckShare(keys[i], tbls[i], systemid);
                            strkeys1011[i] = shareresult[0];
                            strkeys2000[i] = shareresult[1];
                        }
                    }
                    else
                    {
                        if (OperateType[i] == EnumCommon.HandleTypes.DeleteByX00 || OperateType[i] == EnumCommon.HandleTypes.Delete)
                        {
                            if (systemid == 2000)
                            {
                                strkeys1011[i] = "";
                                strkeys2000[i] = keys[i];

                            }
                            else
                            {
                                strkeys1011[i] = keys[i];
                                strkeys2000[i] = "";
                            }
                        }
                        else
                        {
                            // Relation tables without a group are routed by the fixed lists in
                            // CheckShareSpecial.
                            shareresult = new FunctionTableRelationSend().CheckShareSpecial(keys[i], tbls[i], systemid);
                            strkeys1011[i] = shareresult[0];
                            strkeys2000[i] = shareresult[1];
                        }
                    }

                }
                else
                {
                    //针对代码表
                    strkeys1011[i] = "";
                    // Tables in group D always go to 2000 and never to 1011.
                    strkeys2000[i] = keys[i];
                }
            }
            // The 1011 array is added first and the 2000 array second, which is the order the
            // callers index.
            al.Add(strkeys1011);
            al.Add(strkeys2000);
            return (ArrayList)al;
        }
        /// <summary>
        /// 用于一些：院校情况、政审情况、入党信息、考核情况之类的比较特殊的模板，这里考核情况模板为代码表传送暂时不作考虑
        /// </summary>
        /// <param name="key"></param>
        /// <param name="tblcod"></param>
        /// <param name="systemID"></param>
        /// <returns></returns>
        private string[] CheckShareSpecial(string key, string tblcod, int systemID)
        {
            // Routes relation tables by fixed lists. The 2000-only tables, S_SYSTEMID_B01_R and
            // T_TRANSFERPERSON go to 2000. The B01 and A01 relation tables follow the sharing
            // flags of the B01 or A01 record. The listed 1011 tables, and any table not listed, go
            // to 1011 only. The key lands unchanged in the chosen slot.
            string[] strKeyFiltered = new string[2];

            string strTBL2000 = ",D01_NODE_R,PARTYMANA,PARTYMANA_HIBER,D01_B01_R,";
            string strTblB01 = ",B01_NODE_R,ZB02,ZB02_HIBER,";
            string strTblA01 = ",A01_NODE_R,A01_NODE_HISTORY,";
            string strTBL1011 = ",B01_JB01_R,B01_JB02_R,A01_JB01_R,A01_JB03_R,";
            string strTBLCOM = ",S_SYSTEMID_B01_R,T_TRANSFERPERSON,";
            if (strTBL2000.Contains(tblcod.Trim().ToUpper()) || strTBLCOM.Contains(tblcod.Trim().ToUpper()))
            {
                strKeyFiltered[0] = "";
                strKeyFiltered[1] = key;

            }
            else if (strTblB01.Contains("," + tblcod.Trim().ToUpper() + ","))
            {
                // The key is checked against B01, so the record's B00 flags decide where it goes.
                strKeyFiltered = CheckShare(key, "B01", systemID);
            }
            else if (strTblA01.Contains("," + tblcod.Trim().ToUpper() + ","))
            {
                strKeyFiltered = CheckShare(key, "A01", systemID);
            }
            else if (strTBL1011.Contains("," + tblcod.Trim().ToUpper() + ","))
            {
                // The listed 1011 tables and unlisted tables end up the same: 1011 gets the key
                // and 2000 gets nothing.
                strKeyFiltered[0] = key;
                strKeyFiltered[1] = "";
            }
            else
            {
                strKeyFiltered[0] = key;
                strKeyFiltered[1] = "";
            }
            // Any null slot is turned into "" here because callers call Trim() on both
            // results.
            if (strKeyFiltered[0] == null)
            {
                strKeyFiltered[0] = "";
            }
            if (strKeyFiltered[1] == null)
            {
                strKeyFiltered[1] = "";
            }
            return strKeyFiltered;
        }
        /// <summary>
        /// Splits one key string between the two systems by the owning record's sharing flag: index
        /// 0 collects keys for 1011, index 1 for 2000. An empty or null key returns two empty
        /// strings. A key that matches no row, or a table whose X00 is neither A00 nor B00, leaves
        /// both slots empty.
        /// </summary>
        private static string[] CheckShare(string key, string tblcod, int systemid)
        {
            if (key == null || key.Trim() == "")
            {
                return new string[] { "", "" };
            }
            string[] str1011and2000 = new string[2];
            // x01 is derived by text replacement, so B00 gives B01.
            string x00 = new ImportRule().GetX00(tblcod);
            string x01 = x00.Replace("00", "01");//x00很多，按单表来考虑，如果不是单表的话，那么x01和x001字段名并没有前变化，仅仅是tablename变了（如b01_node）等，即可以使用上面的代码进行替换的部分
            DataTable dt = new DataTable();
            // For a single-record table, the keys are X00 values matched in the main table.
            // Otherwise they are record ids, joined from the table to its main table on the X00
            // column.
            if (new FunctionTableRelationSend().IsSingleTable(tblcod))
            {
                dt = DataSource.ExecuteDataTable("select * from " + QuoteSqlName(x01) + " where " + QuoteSqlName(x00) + " in ('" + EscapeSqlValue(key).Replace(",", "','").ToString() + "')");
            }
            else
            {
                dt = DataSource.ExecuteDataTable(" select * from " + QuoteSqlName(x01) + " inner join " + QuoteSqlName(tblcod) + " on " + QuoteSqlName(tblcod) + "." + QuoteSqlName(x00) + "=" + QuoteSqlName(x01) + "." + QuoteSqlName(x00) + " and recordid in ('" + EscapeSqlValue(key).Replace(",", "','") + "')");
            }
            //当多个单位或者多个人时，对其执行as匹配
            if (x00.ToUpper() == "B00")
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each slot is set to the whole key string, not the matching row's key. With
                    // several rows, any row that raises a flag sends the full list: key "u1,u2"
                    // where only u1 has BJXB0199 "1" gives slot 0 "u1,u2".
                    if (dt.Rows[i]["BJXB0198"].ToString() == "1")
                    {
                        str1011and2000[1] = key + ",";
                    }
                    if (dt.Rows[i]["BJXB0199"].ToString() == "1")
                    {
                        str1011and2000[0] = key + ",";
                    }
                    // A row with neither flag set goes only to the calling system.
                    if (dt.Rows[i]["BJXB0198"].ToString() != "1" && dt.Rows[i]["BJXB0199"].ToString() != "1")
                    {
                        if (systemid == 1011)
                        {
                            str1011and2000[0] = key + ",";
                        }
                        if (systemid == 2000)
                        {
                            str1011and2000[1] = key + ",";
                        }
                    }
                }
                // Removes the trailing comma added to each slot.
                str1011and2000[1] = CommonsMethod.GetLastSignDelete(str1011and2000[1], ",");
                str1011and2000[0] = CommonsMethod.GetLastSignDelete(str1011and2000[0], ",");
            }
            else if (x00.ToUpper() == "A00")
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    //0都不共享01是1011 02是2000 03都共享 null按旧版本规则处理
                    if (dt.Rows[i]["BJXA0198"].ToString() == "1")
                    {
                        str1011and2000[0] = key + ",";
                    }
                    else if (dt.Rows[i]["BJXA0198"].ToString() == "2")
                    {
                        str1011and2000[1] = key + ",";
                    }
                    else if (dt.Rows[i]["BJXA0198"].ToString() == "3")
                    {
                        str1011and2000[1] = key + ",";
                        str1011and2000[0] = key + ",";
                    }
                    else
                    {
                        // For example, on a call from 2000, a row holding 0 or NULL puts the key
                        // in slot 1 only.
                        if (systemid == 1011)
                        {
                            str1011and2000[0] = key + ",";
                        }
                        if (systemid == 2000)
                        {
                            str1011and2000[1] = key + ",";
                        }
                    }
                }
                str1011and2000[1] = CommonsMethod.GetLastSignDelete(str1011and2000[1], ",");
                str1011and2000[0] = CommonsMethod.GetLastSignDelete(str1011and2000[0], ",");
            }
            if (str1011and2000[0] == null)
            {
                str1011and2000[0] = "";
            }
            if (str1011and2000[1] == null)
            {
                str1011and2000[1] = "";
            }
            return str1011and2000;
        }
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: a'b
            // becomes a''b. Null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 将表名或列名用方括号括起作为SQL标识符
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string QuoteSqlName(string name)
        {
            // Trims the name, doubles any "]" and wraps it in brackets, so a]b becomes [a]]b] and
            // null becomes [].
            return "[" + (name ?? "").Trim().Replace("]", "]]") + "]";
        }
        #endregion
    }
}
