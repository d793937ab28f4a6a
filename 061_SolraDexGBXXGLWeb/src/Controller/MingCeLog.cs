/*
 * Records and lists change-log entries for the personnel roster. Execute copies the session user,
 * node and client address, along with the request's list id, unit and person data, into the
 * instance properties. It then either saves log entries (type=save with person data) or reads the
 * latest entries for that user, node, unit and list. Saving parses the delimited person data and
 * looks up each field's previous value, first from the saved roster and then from the live
 * personnel tables. It writes one bap_mingce_log row per person, with the changed fields as
 * JSON-like text. Results return as msg, isOk and dt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
using log4net;
using System.Net.Sockets;
using SolraDex.GBXXGL.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// SaveLog, GetLog and the lookups read these properties instead of taking parameters, so
    /// Execute must assign all of them before either branch runs.
    /// </summary>
    class MingCeLog : Action
    {

        /// <summary>
        /// Group of the session user, used only when old values are read from the current roster
        /// table.
        /// </summary>
        private string _groupId;

        public string GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }
        /// <summary>
        /// Written into each log row's NODEID and used to filter GetLog; it is filled from the
        /// NODE_ID session entry.
        /// </summary>
        private string _nodeID;
      

        public string NodeID
        {
            get { return _nodeID; }
            set { _nodeID = value; }
        }
        private string _userId;

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        /// <summary>
        /// Client address from getClientIP, stored as USERIP.
        /// </summary>
        private string _userIp;
        /// <summary>
        /// 获取IP
        /// </summary>
        public string UserIp
        {
            get { return _userIp; }
            set { _userIp = value; }
        }
     
        /// <summary>
        /// List id; it becomes the all-zero GUID when the request gave none, and GetOldValue checks
        /// for that value to choose the current roster table.
        /// </summary>
        private string _mingCeID;
        /// <summary>
        /// 名册ID
        /// </summary>
        public string MingCeID
        {
            get { return _mingCeID; }
            set { _mingCeID = value; }
        }

        private string _b00;
        /// <summary>
        /// 单位ID
        /// </summary>
        public string B00
        {
            get { return _b00; }
            set { _b00 = value; }
        }
      
        /// <summary>
        /// Raw delimited person data from the request; its layout is parsed in SaveLogModified.
        /// </summary>
        private string _personDatas;

        /// <summary>
        /// 人员数据
        /// </summary>
        public string PersonDatas
        {
            get { return _personDatas; }
            set { _personDatas = value; }
        }

        private string _user_Name;

        /// <summary>
        /// 用户名
        /// </summary>
        public string User_Name
        {
            get { return _user_Name; }
            set { _user_Name = value; }
        }

        /// <summary>
        /// Stored as OP_type; GetLog turns modified, added and removed into display labels.
        /// </summary>
        private string _opType;
        /// <summary>
        /// 操作类型 添加、修改、删除
        /// </summary>
        public string OpType
        {
            get { return _opType; }
            set { _opType = value; }
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard M = new BAP_PersonListData_Standard();
            // Requires User_ID in the session; the ToString call fails when it is absent. This
            // happens before the try block, so that failure is not reported through msg.
            GroupId = M.GetGroupIDByUserID(HttpContext.Current.Session["User_ID"].ToString());
            NodeID = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
            UserId = string.Concat(System.Web.HttpContext.Current.Session["User_ID"]);
            // getUserName runs outside the try as well, so a user id with no BAP_User row throws
            // from Execute itself.
            User_Name = getUserName();
            UserIp = getClientIP();
            // An empty or missing MingceID becomes the all-zero GUID; the request value is used
            // otherwise.
            MingCeID = (request["MingceID"] ?? "") == "" ? "00000000-0000-0000-0000-000000000000" : request["MingceID"];
            B00 = (request["B00"] ?? "");
            PersonDatas = (request["PersonDatas"] ?? "");
            string type = request["type"] ?? "";
            OpType = request["OpType"] ?? "";
         
            string msg = "";
            bool isOk = true;

            DataTable dt = new DataTable();
            
            try
            {
                // Saving needs both type=save and non-empty PersonDatas; any other request reads
                // the log instead.
                if (type == "save" && PersonDatas != "")
                {
                    SaveLog();
                }
                else 
                { 
                    dt=GetLog();
                }
               
            }
            catch (Exception e)
            {
                // Any failure while saving or reading sets isOk to false and passes the message
                // on; dt then stays the empty table created above.
                isOk = false;
                msg = e.Message;
            }
            form.Ctx.Put("msg", msg);
            form.Ctx.Put("isOk", isOk);
            form.Ctx.Put("dt", dt);
           
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <returns></returns>
        private string getUserName()
        {
            string userName = "";
            string User_ID = string.Concat(HttpContext.Current.Session["User_ID"]);
            // Reads the NAME column of the first matching BAP_User row; Rows[0] throws when no row
            // matches.
            string sql = "select * from BAP_User where User_ID = '" + User_ID + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);           
            userName = dt.Rows[0]["NAME"].ToString();
            
            return userName;
        }
        private void SaveLog()
        {
            // Records are separated by ╬; input without that character yields a single record.
            List<string> PersonDataLists = new List<string>(PersonDatas.Split('╬'));
            // Only the three known OpType values are handled, and any other value saves nothing.
            switch (OpType)
            {
                case "modified":
                    SaveLogModified(PersonDataLists);
                    break;
                case "added":
                    SaveLogAdded(PersonDataLists);
                    break;
                case "removed":
                    SaveLogRemoved(PersonDataLists);
                    break;
            }
        }

        /// <summary>
        /// Each record is a ‡-separated list of key≒value pairs. For example, "id≒P1‡A0107≒1980.02"
        /// sets the person to P1, then compares A0107's old value with 1980.02.
        /// </summary>
        private void SaveLogModified(List<string> PersonDataLists)
        {
            string A00 = "";
            string pValue = "";
            string nValue = "";
            string op_value = "";
            for (int i = 0; i < PersonDataLists.Count; i++)
            {
                op_value = "{";
                string[] PersonData = PersonDataLists[i].Split('‡');
                for (int j = 0; j < PersonData.Length; j++)
                {

                   

                    string[] pdKeyValue = PersonData[j].Split('≒');
                    // The id pair sets the person for the pairs after it, so it must precede the
                    // field pairs in its record. A00 is not cleared between records.
                    if (pdKeyValue[0] == "id")
                    {
                        A00 = pdKeyValue[1];
                        continue;
                    }
                    
                    pValue = GetOldValue(A00, pdKeyValue[0]);
                    nValue = pdKeyValue[1];

                    


                    // Only fields whose submitted value differs from the old one are logged, each
                    // under its display label. For example, a changed birth date adds
                    // "出生年月":[{"pk_old":"1980.01","pk_new":"1980.02"}],.
                    if (nValue != pValue)
                    {
                        op_value += "\"" + GetFieldsDmcpt(pdKeyValue[0]) + "\":[{\"pk_old\":\"" + pValue + "\",\"pk_new\":\"" + nValue + "\"}],";
                    }
                }
                // Drops the trailing comma when at least one field was added; otherwise op_value
                // stays "{".
                op_value = op_value.Length > 1 ? op_value.Substring(0, op_value.Length - 1) : op_value;
                op_value += "}";
                // op_value is at least "{}" here, so every record writes a log row, even one with
                // no changed field.
                if (op_value.Length > 0)
                {
                    InsertLog(A00, op_value);
                }
            }
        }

        private void SaveLogAdded(List<string> PersonDataLists)
        {
           

        }

        private void SaveLogRemoved(List<string> PersonDataLists)
        {
        }


        /// <summary>
        /// 获取字段内容
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        private string GetFieldsDmcpt(string dmcod)
        {
            string dmcpt = "";
            // Maps upper-case field codes to display labels; the table is rebuilt on every call.
            System.Collections.Hashtable pNObj = new System.Collections.Hashtable();
            pNObj.Add("A02_A0215_ALL_MINGCE", "现任职务");
            pNObj.Add("A0107", "出生年月");
            pNObj.Add("A0111B", "籍贯");
            pNObj.Add("BJJA08_BJJA0812_BJJA0830", "文化程度");
            pNObj.Add("BJJA08_BJJA0806_BJJA0809", "毕业院校及专业");
            pNObj.Add("A06_A0601", "专业技术职务");
            pNObj.Add("A01_A0144_2", "入党时间");
            pNObj.Add("A0134", "参加工作时间");
            pNObj.Add("A02_A0243_A0253", "任现职时间");
            pNObj.Add("RENXIANZHIJISHIJIAN", "任现职级时间"); 
            pNObj.Add("UNITMEMO", "备注");
            try
            {
                // Lookup uses the upper-cased code, so a0107 finds 出生年月. An unknown code gives
                // null from the Hashtable, ToString then throws, and the catch returns the code
                // unchanged.
                dmcpt = pNObj[dmcod.ToUpper()].ToString();
            }
            catch (Exception)
            {
                dmcpt = dmcod;
            }
            
            return dmcpt;
        }

        /// <summary>
        /// 获取对应字段原值
        /// </summary>
        /// <param name="A00"></param>
        /// <param name="Field"></param>
        /// <returns></returns>
        private string GetOldValue(string A00, string Field)
        {
            // Field is placed into the SQL as a column name, so only letters, digits and
            // underscores are accepted; anything else yields an empty old value.
            if (!Regex.IsMatch(Field, "^[A-Za-z0-9_]+$"))
            {
                return "";
            }
            string table = "";
            string sql = "";
            // The all-zero list id reads the current saved roster, filtered by user, group, unit
            // and person. Any other id reads history rows joined through the list link table,
            // filtered by the list's UserID, unit and person.
            if (MingCeID == "00000000-0000-0000-0000-000000000000")
            {
                table = "BAP_PersonListData_Standard";
                sql = "select {0} from {1} where userid='{2}' and groupid='{3}' and b00='{4}' and a00='{5}' ";
            }
            else
            {
                table = "BAP_PersonListData_Standard_History";

                sql = @"select {0} from {1}  a
                        inner JOIN dbo.BAP_PersonList_Name_Data_Standard_History  ab ON ab.PersonRecordID = a.RecordID
                        INNER JOIN dbo.BAP_PersonListName_Standard_History b ON ab.ListRecordID = b.RecordID
                        WHERE b.UserID='{2}' AND a.B00='{4}' AND a.A00='{5}'";
            }          
            // The values are quote-escaped, while Field and table are inserted as they are.
            sql = string.Format(sql, Field, table, FormatSqlValue(UserId), FormatSqlValue(GroupId), FormatSqlValue(B00), FormatSqlValue(A00));
           
            string value = "";
             // string.Concat turns a null or DBNull result into an empty string, which selects the
             // live-data query below.
             value = string.Concat(DataSource.ExecuteScalar(sql));
             if (value == "")
             {
                 // Reads the live record of the person in unit B00, with columns aliased to the
                 // field codes the page sends, so dt.Rows[0][Field] can find them. A Field missing
                 // from the aliases makes that indexer throw, and Execute reports the error.
                 sql = @"select DISTINCT 
                        A01.A00,
                        a01_function.A01_A0101 as [af_A0101] ,
                        A02_Function.A02_A0215_BJXA0202 as [A02_A0215_All_MingCe] ,
                        dbo.DateFmt1(A01.A0107) as [A0107] , CASE WHEN LEFT(A0111B,3) IN ('110','120','500','310') then ZB01_A0111B.DmAbr2 else isnull(ZB01_A0111B.dmabr1,'') +isnull(A01.BJXA0111C,'') end as [A0111B],replace(replace(A01_Function.BJJA08_BJJA0812_BJJA0830,'博士研究生','研究生'),'硕士研究生','研究生') as [BJJA08_BJJA0812_BJJA0830] ,
                            
                        A01_Function.BJJA08_BJJA0806_BJJA0809 AS [BJJA08_BJJA0806_BJJA0809] ,
                        A01_Function.A06_A0601 as [A06_A0601] ,
                        A01_Function.A01_A0144_2 AS [A01_A0144_2] , 
                        dbo.DateFmt1(A01.A0134) as [A0134] , 
                        dbo.DateFmt1(A01_Function.CurDutyTime) as [A02_A0243_A0253],
                        dbo.Get_RenXianJiShiJian(a01.a00) as [RenXianZhiJiShiJian],
                        A02_Function.UnitMemo as [UnitMemo] ,A01_Function.A01_Order as [排序],'' as B00
                        From A01
                        inner JOIN A02_Function ON A01.A00=A02_Function.A00
                        left join A02 on A02.RecordID=A02_Function.RecordID
                        left join A01_Function on A01.A00=A01_Function.A00
                        Left Join ZB01 as ZB01_A0111B on ZB01_A0111B.Dmcod=A01.A0111B
                        left join zb02 on a02_function.a0201b=zb02.dmcod
                        where A01.A00 in ('{0}') and a02_function.A0201B = '{1}'
                        and ((a02.a0255 !='0' and a02.bjxa0202='0') or  ( (A01.bjxA0110 like '%01%' or A01.bjxA0110 like '%02%' or A01.bjxA0110 like '%03%') and A02_Function.A02_ZaiRenZhiWu='0' ))";             
             }
             // Runs in both cases. When the scalar query found a value, the earlier SQL is
             // formatted again here and rerun, and the value is read from its first row.
             sql = string.Format(sql, FormatSqlValue(A00), FormatSqlValue(B00));

             DataTable dt = DataSource.ExecuteQuery(sql);
             // With no rows the value stays whatever the scalar query returned.
             if (dt.Rows.Count > 0)
             {
                 value = dt.Rows[0][Field].ToString();
             }
            return value;
        }
        private void InsertLog(string A00,string op_value)
        {
            // Writes one log row. The database generates LOG_ID and LOG_DATE, and every other
            // value is quote-escaped before being placed in its literal.
            string sql = @" INSERT INTO dbo.bap_mingce_log( LOG_ID , LOG_DATE ,OP_USER_ID ,OP_USER_NAME ,NODEID , mingceid ,b00 , a00 ,OP_type , OP_value ,USERIP)
                            select    newid() , -- LOG_ID - uniqueidentifier
                                      GETDATE() , -- LOG_DATE - datetime
                                      '{0}' , -- OP_USER_ID - uniqueidentifier
                                      '{1}' , -- OP_USER_NAME - nvarchar(50)
                                      '{2}' , -- NODEID - uniqueidentifier
                                      '{3}' , -- mingceid - uniqueidentifier
                                      '{4}' , -- b00 - uniqueidentifier
                                      '{5}' , -- a00 - uniqueidentifier
                                      '{6}' , -- OP_type - nvarchar(max)
                                      '{7}' , -- OP_value - nvarchar(max)
                                      '{8}'  -- USERIP - nvarchar(50)
                          ";
            sql=string.Format(sql, FormatSqlValue(UserId), FormatSqlValue(User_Name), FormatSqlValue(NodeID), FormatSqlValue(MingCeID), FormatSqlValue(B00), FormatSqlValue(A00), FormatSqlValue(OpType), FormatSqlValue(op_value), FormatSqlValue(UserIp));
             DataSource.ExecuteNonQuery(sql);
        }

        private DataTable GetLog()
        {
            string sql ="";
            // Returns the 20 newest entries for this node, user, unit and list. The inner join to
            // a01 drops entries whose person is not in A01, and an unknown OP_type becomes NULL.
            sql = @"select top 20 LOG_DATE,OP_USER_NAME,a0101,USERIP,CASE OP_type WHEN 'modified' THEN '修改' WHEN 'added' THEN '添加' WHEN 'removed' THEN '删除' END AS OP_type,OP_Value from bap_mingce_log as log
                    inner join a01 a on a.a00 = log.a00
                    where log.NODEID='{0}' and log.OP_USER_ID='{1}' and log.b00='{2}' and log.mingceid='{3}' order by LOG_DATE desc ";
            sql = string.Format(sql, FormatSqlValue(NodeID), FormatSqlValue(UserId), FormatSqlValue(B00), FormatSqlValue(MingCeID));
            DataTable dt = new DataTable();
             dt = DataSource.ExecuteQuery(sql);

             return dt;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string FormatSqlValue(string value)
        {
            // Null becomes empty, and each ' is doubled: O'Neil becomes O''Neil.
            return (value ?? "").Replace("'", "''");
        }

        ///  方法一：获取客户端IP(可以获取源IP)

        /// <summary>  
        /// 获取客户端IP  

        /// </summary>  

        /// <returns></returns>  

        private string getClientIP()
        {

            HttpRequest Request = HttpContext.Current.Request;

            // The forwarded-for header is preferred when present, then REMOTE_ADDR, then
            // UserHostAddress. The header text is returned whole, which may be a comma-separated
            // chain of addresses.
            string userHostAddress = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(userHostAddress))

            {

                userHostAddress = Request.ServerVariables["REMOTE_ADDR"];

            }

            if (string.IsNullOrEmpty(userHostAddress))

            {

                userHostAddress = Request.UserHostAddress;

            }

            return userHostAddress;
        }
        


    }
}
