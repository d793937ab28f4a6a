/*
 * Serves the list pages for the mctype '01' person lists, and records field-level change logs for
 * them. Each action reads request parameters, defaulting missing ones to "". It doubles single
 * quotes in the values it splices into SQL text and runs that text through DataSource. It then
 * either puts the result into form.Ctx, usually under "dt", or writes it straight to the response,
 * and forwards to "success". Queries with "_History" tables work on a saved list chosen by
 * RecordID or MingceID. The live-list action and the fallback in NQGBMingCeLog take their SQL from
 * a template built by MingCeData.CreateSQL, filled in by chained string.Format passes.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.Report.Web.Controller;
using SolraDex.Report.Data;
using SolraDex.GBXXGL.Data;
using System.Text.RegularExpressions;

namespace SolraDex.GBXXGL.Web.NianQingGanBu.NianQingGanBuMingCe
{
    /// <summary>
    /// GetHistoryNQGBPersonListData 的摘要说明
    /// </summary>
    class GetHistoryNQGBPersonListData : ezWeb.Controller.Action
    {
        public GetHistoryNQGBPersonListData()
        {
        }

        /// <summary>
        /// Returns the person rows of one saved list (RecordID) for one unit (B00), optionally
        /// narrowed to one or more BJJA2501 codes, in unit order and then position order.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string recordID = request["RecordID"] ?? "";
            string B00 = request["B00"] ?? "";
            string BJJA2501 = request["BJJA2501"] ?? "";

            string sqlBJJA2501 = "";

            // BJJA2501 may be a comma list: "a,b" becomes in ('a','b'). Quotes are doubled before
            // commas are replaced, so the quotes added around each item are not doubled
            // themselves.
            if (BJJA2501 != "")
            {
                sqlBJJA2501 = " and bjja25.BJJA2501 in ('" + BJJA2501.Replace("'", "''").Replace(",", "','") + "') ";
            }
            // The link table picks the persons belonging to list {0}. A02_Function.A0201B must
            // equal B00. DISTINCT collapses duplicate rows that the left joins to A02_Function and
            // bjja25 can produce for one person.
            string sql = string.Format(@"SELECT DISTINCT
                                BAP_PersonListData_Standard_History.B00 ,
                                dbo.BAP_PersonListData_Standard_History.A00 ,
                                af_A0101 ,
                                A02_A0215_All_MingCe ,
                                A0107 ,
                                A0111B ,
                                BJJA08_BJJA0812_BJJA0830 ,
                                BJJA08_BJJA0806_BJJA0809 ,
                                A06_A0601 ,
                                A01_A0144_2 ,
                                A0134 ,
                                dbo.BAP_PersonListData_Standard_History.A02_A0243_A0253 ,
                                RenXianZhiJiShiJian ,
                                dbo.BAP_PersonListData_Standard_History.UnitMemo ,
                                InpFrq ,
                                A02_Order, 
                                jiguan , 
                                zhengzhimianmao ,
                                ShuXiLingYu ,
                                PeiYangFangXiang ,
                                PeiYangCuoShi ,
                                MCType
                        FROM    dbo.BAP_PersonListData_Standard_History
                                LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListData_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.PersonRecordID
                                LEFT JOIN dbo.ZB02 ON B00 = DmCod
                                LEFT JOIN dbo.A02_Function ON dbo.A02_Function.A00 = dbo.BAP_PersonListData_Standard_History.A00
                                left join bjja25 on bjja25.a00 = BAP_PersonListData_Standard_History.a00
                        WHERE   ListRecordID = '{0}' and BAP_PersonListData_Standard_History.mctype='01' AND dbo.A02_Function.A0201B = '{1}' {2} ORDER BY zb02.InpFrq ,dbo.A02_Function.A02_Order ", recordID.Replace("'", "''"), B00.Replace("'", "''"), sqlBJJA2501);

            DataTable dt = DataSource.ExecuteQuery(sql);
            // The view template reads the table from the "dt" key.
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// GetHistoryNQGBPersonList 的摘要说明
    /// </summary>
    class GetHistoryNQGBPersonList : ezWeb.Controller.Action
    {
        public GetHistoryNQGBPersonList()
        {
        }

        /// <summary>
        /// Lists at most six saved lists whose owner is in the same group as the current user,
        /// optionally filtered by unit and by a name fragment, newest first.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string key = request["key"] ?? "";
            string B00 = request["B00"] ?? "";
            // There is no null check: if the session holds no User_ID, ToString throws here.
            string userID = HttpContext.Current.Session["User_ID"].ToString();

            string sql = "";
            // The nested IN finds every user sharing a GroupID with the current user, so lists
            // saved by colleagues in the group are included. The joins to the person tables only
            // serve the optional B00 filter added below.
            string sqlSelect = string.Format(@"SELECT DISTINCT TOP 6
                                        BAP_PersonListName_Standard_History.*
                                FROM    dbo.BAP_PersonListName_Standard_History
                                        LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListName_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.ListRecordID
                                        LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID
                                WHERE   UserID IN (
                                        SELECT  user_ID
                                        FROM    dbo.BAP_USER
                                        WHERE   GroupID IN (
                                                SELECT  GroupID
                                                FROM    dbo.BAP_USER
                                                WHERE   User_ID = '{0}' ) )
                                    and BAP_PersonListName_Standard_History.mctype='01'
                                ", userID);

            string sqlWhere = "";
            if (B00 != "")
            {
                // B00 is one value placed inside IN (...). Commas are not split here, unlike the
                // BJJA2501 filters.
                sqlWhere = string.Format(" AND b00 IN ('{0}') ", B00.Replace("'", "''"));
            }
            if (key != "")
            {
                // The key matches anywhere in RecordName, so "ab" finds "xaby".
                sqlWhere += " and BAP_PersonListName_Standard_History.RecordName like '%" + key.Replace("'", "''") + "%' and BAP_PersonListName_Standard_History.mctype='01'";
            }
            string sqlOrder = " ORDER BY ModifiedDate DESC";
            // ORDER BY must come last, after the optional WHERE fragments. TOP 6 is then taken
            // from the rows sorted by ModifiedDate descending.
            sql = sqlSelect + sqlWhere + sqlOrder;

            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// GetHistoryNQGBPersonListUnits 的摘要说明
    /// </summary>
    class GetHistoryNQGBPersonListUnits : ezWeb.Controller.Action
    {
        public GetHistoryNQGBPersonListUnits()
        {
        }

        /// <summary>
        /// Writes the units of one saved list straight into the response as one delimited string.
        /// It puts nothing into the context.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard ple = new BAP_PersonListData_Standard();
            Unit unit = new Unit();
            string recordID = request["RecordID"] ?? "";

            // Each distinct unit code comes with its ZB02 caption (Dmcpt) and sort key (InpFrq).
            // ISNULL makes rows with a NULL mctype fail the '01' test instead of comparing NULL.
            string sql = string.Format(@"SELECT DISTINCT B00,zb02.Dmcpt,zb02.InpFrq FROM dbo.BAP_PersonListData_Standard_History
                            LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListData_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.PersonRecordID
                            LEFT JOIN dbo.ZB02 ON B00 = DmCod
                            LEFT JOIN dbo.A01_Function ON dbo.A01_Function.A00 = dbo.BAP_PersonListData_Standard_History.A00
                            WHERE   isnull(BAP_PersonListData_Standard_History.mctype,'')='01' and ListRecordID = '{0}' ORDER BY zb02.InpFrq", recordID.Replace("'", "''"));

            DataTable dt = DataSource.ExecuteQuery(sql);
            string xml = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string b00 = dt.Rows[i]["B00"].ToString();
                string b01 = dt.Rows[i]["Dmcpt"].ToString();
                // Each unit contributes the text from GetDWExpandLevCod("gk3", code), then
                // "Name:", the caption and the "|#" terminator. Two units give
                // "<x1>Name:<c1>|#<x2>Name:<c2>|#".
                xml += unit.GetDWExpandLevCod("gk3", b00) + "Name:" + b01 + "|#";
             }
            // The whole string is upper-cased, captions and the "Name:" tag included, so "Name:"
            // reaches the client as "NAME:". An empty list writes an empty body.
            response.Write(xml.ToUpper());
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// NQGBMingCeLog 的摘要说明
    /// </summary>
    class NQGBMingCeLog : ezWeb.Controller.Action
    {
        /// <summary>
        /// These properties carry the per-request state. Execute fills them first, and SaveLog,
        /// GetOldValue, InsertLog and GetLog read them afterwards, so those helpers depend on
        /// Execute having run.
        /// </summary>
        string _groupId = null;
        public string GroupId
        {
            set { _groupId = value; }
            get { return _groupId; }
        }
        private string _nodeID = null;
        public string NodeID
        {
            set { _nodeID = value; }
            get { return _nodeID; }
        }
        private string _userId;
        public string UserId
        {
            set { _userId = value; }
            get { return _userId; }
        }
        private string _userIp;
        public string UserIp
        {
            set { _userIp = value; }
            get { return _userIp; }
        }

        //"00000000-0000-0000-0000-000000000000"为名册的默认ID
        private string _mingCeID = null;
        /// <summary>
        /// GetOldValue compares this against the default ID to choose between the live person table
        /// and the saved-list tables.
        /// </summary>
        public string MingCeID
        {
            set { _mingCeID = value; }
            get { return _mingCeID; }
        }

        private string _b00 = null;
        public string B00
        {
            set { _b00 = value; }
            get { return _b00; }
        }

        /// <summary>
        /// Holds records separated by '╬'. Inside a record, fields are separated by '‡', and each
        /// field is "name≒value". The field named "id" carries the person's A00.
        /// </summary>
        string _personDatas = null;
        public string PersonDatas
        {
            set { _personDatas = value; }
            get { return _personDatas; }
        }

        string _user_Name = null;
        public string User_Name
        {
            set { _user_Name = value; }
            get { return _user_Name; }
        }
        private string _opType;
        /// <summary>
        /// Chooses the SaveLog branch and is stored as OP_type. GetLog shows 'modified', 'added'
        /// and 'removed' as labels.
        /// </summary>
        public string OpType
        {
            set { _opType = value; }
            get { return _opType; }
        }

        /// <summary>
        /// Gathers session and request values into the properties. It then either saves change-log
        /// rows or reads the latest ones, and reports success through "isOk" and "msg".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard ple = new BAP_PersonListData_Standard();
            GroupId = ple.GetGroupIDByUserID(HttpContext.Current.Session["User_ID"].ToString());
            // string.Concat turns a missing session entry into "" rather than throwing.
            NodeID = string.Concat(HttpContext.Current.Session["NODE_ID"]);
            UserId = string.Concat(HttpContext.Current.Session["User_ID"]);
            // getUserName runs before the try block below, so any exception it throws is not
            // turned into isOk=false.
            User_Name = getUserName();
            UserIp = getClientIP();
            // A missing or empty MingceID selects the default list ID.
            MingCeID = (request["MingceID"] ?? "") == "" ? "00000000-0000-0000-0000-000000000000" : request["MingceID"];
            B00 = request["B00"] ?? "";
            PersonDatas = request["PersonDatas"] ?? "";
            string type = request["type"] ?? "";//查询/保存
            OpType = request["OpType"] ?? "";//added/modified/removed
            string msg = "";
            bool result = true;
            DataTable dt = new DataTable();
            try
            {
                // Saving needs both type "save" and non-empty data. Any other combination,
                // including "save" with no data, reads the log instead.
                if (type == "save" && PersonDatas != "")
                {
                    SaveLog();
                }
                else
                {
                    dt = GetLog();
                }
            }
            catch (Exception ex)
            {
                result = false;
                // On failure dt stays the empty table created above. Only the exception message
                // reaches the view.
                msg = ex.Message;
            }

            form.Ctx.Put("msg", msg);
            form.Ctx.Put("isOk", result);
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Takes the NAME column of the first BAP_User row for the session user. If there is no
        /// row, Rows[0] throws.
        /// </summary>
        private string getUserName()
        {
            string result = "";
            string UserId = string.Concat(HttpContext.Current.Session["User_ID"]);
            string sql = "select * from BAP_User where User_ID = '" + UserId + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            result = dt.Rows[0]["NAME"].ToString();
            return result;
        }

        void SaveLog()
        {
            // Splits PersonDatas into one string per person record.
            List<string> PersonDataLists = new List<string>(PersonDatas.Split('╬'));
            // An OpType that matches no case does nothing and raises no error.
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
        /// For each person record, builds a JSON-like object of the fields whose new value differs
        /// from the stored one, keyed by display label, and inserts one log row per record.
        /// </summary>
        void SaveLogModified(List<string> PersonDataLists)
        {
            // ID lives outside the loop. The "id" field must come before the other fields of a
            // record, because each old-value lookup uses the ID current at that moment. A record
            // without "id" reuses the previous record's ID.
            string ID = "";
            string old_value = "";
            string new_value = "";
            string PersonData = "";
            for (int i = 0; i < PersonDataLists.Count; i++)
            {
                PersonData = "{";
                string[] Fielddatas = PersonDataLists[i].Split('‡');
                for (int j = 0; j < Fielddatas.Length; j++)
                {
                    // A field with no '≒' yields one element, and Kvs[1] then throws.
                    string[] Kvs = Fielddatas[j].Split('≒');
                    if (Kvs[0] == "id")
                    {
                        ID = Kvs[1];
                    }
                    else
                    {
                        old_value = GetOldValue(ID, Kvs[0]);
                        new_value = Kvs[1];
                        if (new_value != old_value)
                        {
                            // A changed birth date gives a key from GetFieldsDmcpt with the value
                            // [{"pk_old":"1980.01","pk_new":"1980.02"}]. Values are inserted as
                            // they are.
                            PersonData = PersonData + "\"" + GetFieldsDmcpt(Kvs[0]) + "\":[{\"pk_old\":\"" + old_value + "\",\"pk_new\":\"" + new_value + "\"}],";
                        }
                    }
                }
                // Removes the trailing comma. When nothing changed, PersonData is just "{" and is
                // kept.
                PersonData = PersonData.Length > 1 ? PersonData.Substring(0, PersonData.Length - 1) : PersonData;
                PersonData += "}";

                // PersonData always holds at least "{}", so this test always passes and a record
                // with no changes still logs "{}".
                if (PersonData.Length > 0)
                {
                    InsertLog(ID, PersonData);
                }
            }
        }

        void SaveLogAdded(List<string> PersonDataLists)
        {

        }
        void SaveLogRemoved(List<string> PersonDataLists)
        {

        }

        /// <summary>
        /// Maps a column code, compared upper-cased, to its display label. The lookup table is
        /// rebuilt on every call.
        /// </summary>
        string GetFieldsDmcpt(string dmcod)
        {
            string dmcpt = "";
            Hashtable ht = new Hashtable();
            ht.Add("A02_A0215_ALL_MINGCE", "现任职务");
            ht.Add("A0107", "出生年月");
            ht.Add("A0111B", "籍贯");
            ht.Add("BJJA08_BJJA0812_BJJA0830", "文化程度");
            ht.Add("BJJA08_BJJA0806_BJJA0809", "毕业院校及专业");
            ht.Add("A06_A0601", "专业技术职务");
            ht.Add("A01_A0144_2", "入党时间");
            ht.Add("A0134", "参加工作时间");
            ht.Add("A02_A0243_A0253", "任现职时间");
            ht.Add("RENXIANZHIJISHIJIAN", "任现职级时间");
            ht.Add("UNITMEMO", "备注");
            ht.Add("JIGUAN", "籍贯");
            ht.Add("ZHENGZHIMIANMAO", "政治面貌");
            ht.Add("SHUXILINGYU", "熟悉领域");
            ht.Add("PEIYANGFANGXIANG", "培养方向");
            ht.Add("PEIYANGCUOSHI", "培养措施");
            try
            {
                // An unknown code gives null, ToString throws, and the catch below falls back to
                // the code itself: "xyz" returns "xyz".
                dmcpt = ht[dmcod.ToUpper()].ToString();
            }
            catch (Exception)
            {
                dmcpt = dmcod;
            }
            return dmcpt;

        }
        
        /// <summary>
        /// Returns the stored value of column Field for person A00 in unit B00, read from the list
        /// named by MingCeID. If no stored row holds it, the value is read from the template query
        /// instead.
        /// </summary>
        string GetOldValue(string A00, string Field)
        {
            // Field is spliced into the SQL as a column name, so only word characters are
            // accepted. Anything else returns "".
            if (!Regex.IsMatch(Field, @"^\w+$"))
            {
                return "";
            }
            string Ftable = "";
            string sql = "";
            if (MingCeID == "00000000-0000-0000-0000-000000000000")
            {
                Ftable = "BAP_PersonListData_Standard";
                // The live table is scoped by user, group, unit, person and mctype.
                sql = @"select {0} from {1} where userid='{2}' and groupid='{3}' and b00='{4}' and a00='{5}' and mctype='{6}' ";
            }
            else
            {
                Ftable = "BAP_PersonListData_Standard_History";
                // Saved lists are reached through the link table and scoped by the list owner's
                // UserID. The {3} group value is not used in this text.
                sql = @"select {0} from {1}  a
                        inner JOIN dbo.BAP_PersonList_Name_Data_Standard_History  ab ON ab.PersonRecordID = a.RecordID
                        INNER JOIN dbo.BAP_PersonListName_Standard_History b ON ab.ListRecordID = b.RecordID
                        WHERE b.UserID='{2}' AND a.B00='{4}' AND a.A00='{5}'and a.mctype='{6}'";
            }
            // This first pass fills in the column, table, user, group and "01". It rewrites {4}
            // and {5} as "{1}" and "{0}", so "b00='{4}' and a00='{5}'" becomes "b00='{1}' and
            // a00='{0}'", ready for the pass that supplies A00 and B00.
            sql = string.Format(sql, Field, Ftable, UserId, GroupId, "{1}", "{0}", "01");
            string values = "";
            // ExecuteScalar's first cell goes through string.Concat, so null and DBNull both
            // become "". sql itself keeps its placeholders for the query further down.
            values = string.Concat(DataSource.ExecuteScalar(string.Format(sql, A00.Replace("'", "''"), B00.Replace("'", "''"))));
            // 查找人员列表里没有该信息的情况

            if (values == "")
            {
                out_SQLInfo outsql = MingCeData.CreateSQL("NQGBMC");
				string personright = UserRight.GetPersonRight();
                // The fallback takes the person-right subquery as roletable on a01.a00, then
                // appends the template's WHERE and ORDER parts.
                sql = "{1}  inner join ({2}) roletable on roletable.a00 = a01.a00  {3} {4}  ";
                sql = string.Format(sql, B00.Replace("'", "''"), outsql.strSQL, personright, outsql.WhereSql, outsql.OrderSql);
                // Any {0} left in the template text is renamed {1}, so the shared Format below
                // fills it with B00.
                sql = string.Format(sql, "{1}");
            }
            // Both paths meet here. The statement runs again as a full query, and the first row's
            // Field column, when present, replaces the scalar result.
            sql = string.Format(sql, A00.Replace("'", "''"), B00.Replace("'", "''"));
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                values = dt.Rows[0][Field].ToString();
            }
            return values;

        }
        /// <summary>
        /// Adds one log row with a new GUID and the server time. It ties the user, node, list,
        /// unit, person, operation type and value together.
        /// </summary>
        void InsertLog(string A00, string op_value)
        {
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
            // The text values have quotes doubled. A null User_Name or UserIp is stored as "".
            sql = string.Format(sql, UserId, (User_Name ?? "").Replace("'", "''"), NodeID, MingCeID.Replace("'", "''"), B00.Replace("'", "''"), A00.Replace("'", "''"), OpType.Replace("'", "''"), op_value.Replace("'", "''"), (UserIp ?? "").Replace("'", "''"));
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns the 20 newest log entries for this node, user, unit and list. OP_type codes are
        /// turned into labels, and any other code shows as NULL.
        /// </summary>
        DataTable GetLog()
        {
            string sql = "";
            // The inner join to a01 supplies a0101 and drops entries whose a00 has no a01 row.
            sql = "select top 20 LOG_DATE,OP_USER_NAME,a0101,USERIP,CASE OP_type WHEN 'modified' THEN '修改' WHEN 'added' THEN '添加' WHEN 'removed' THEN '删除' END AS OP_type,OP_Value from bap_mingce_log as log\r\n                    inner join a01 a on a.a00 = log.a00\r\n                    where log.NODEID='{0}' and log.OP_USER_ID='{1}' and log.b00='{2}' and log.mingceid='{3}' order by LOG_DATE desc ";
            sql = string.Format(sql, NodeID, UserId, B00.Replace("'", "''"), MingCeID.Replace("'", "''"));
            DataTable dt = new DataTable();
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// Prefers the X-Forwarded-For header as sent, then REMOTE_ADDR, then UserHostAddress. It
        /// may return null if all three are empty.
        /// </summary>
        private string getClientIP()
        {
            HttpRequest request = HttpContext.Current.Request;
            string userIP = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(userIP))
            {
                userIP = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(userIP))
            {
                userIP = request.UserHostAddress;
            }
            return userIP;
        }
    }

    /// <summary>
    /// NQGBMCAction 的摘要说明
    /// </summary>
    class NQGBMCAction : ezWeb.Controller.Action
    {
        public NQGBMCAction()
        {
        }

        /// <summary>
        /// Gives the page template the person and unit right strings HTML-encoded, the node ID, and
        /// a DataSource instance it can query with.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            ResourceOption nodeLookUp = new ResourceOption();
            form.Ctx.Put("userRight", HttpUtility.HtmlEncode(UserRight.GetPersonRight()));
            form.Ctx.Put("unitRight", HttpUtility.HtmlEncode(UserRight.GetUnitRight()));
            form.Ctx.Put("userNode", UserRight.GetNodeId());
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// GetNQGBPersonListData 的摘要说明
    /// </summary>
    class GetNQGBPersonListData : ezWeb.Controller.Action
    {
        /// <summary>
        /// Computed once when the action instance is created, not on each Execute call.
        /// </summary>
        string personright = UserRight.GetPersonRight();

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string unit = request["Unit"] ?? "";
            // Units arrive comma-separated. "A,B" becomes "a','b", which fits inside IN ('...')
            // quotes if the template supplies them.
            unit = unit != "" ? unit.ToLower().Replace("'", "''").Replace(",", "','") : "";
            string templateName = request["templateName"] ?? "";
            string BJJA2501 = request["BJJA2501"] ?? "";
            // templateName chooses the SELECT, WHERE and ORDER parts the query is built from.
            out_SQLInfo outsql = MingCeData.CreateSQL(templateName);

            string sqlBJJA2501="";

            if (BJJA2501 != "")
            {
                sqlBJJA2501=" and bjja25.BJJA2501 in ('" + BJJA2501.Replace("'", "''").Replace(",","','") + "') ";
            }
            #region SQL编写

            string sql = "";
            // {5} marks where the BJJA2501 filter goes, between the template's WHERE part and its
            // ORDER part.
            sql = "{1}  inner join ({2}) roletable on roletable.a00 = a01.a00  {3} {5} {4}  ";
            // Argument text is not parsed again, so placeholders inside the template parts survive
            // this pass. {5} is replaced by the literal "{1}".
            sql = string.Format(sql, unit, outsql.strSQL, personright, outsql.WhereSql, outsql.OrderSql, "{1}");
            // The second pass fills the template's {0} with the unit list and the new {1} with the
            // BJJA2501 filter, " and bjja25.BJJA2501 in ('x') " or "".
            sql = string.Format(sql, unit, sqlBJJA2501);
            DataTable dt = new DataTable();
            try
            {
                dt = DataSource.ExecuteQuery(sql);
            }
            catch (Exception ex)
            {

                // A failed query leaves null in the context instead of a table.
                dt = null;
            }
            #endregion
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }


        //使用列值查找对应行数
        public int getRowsIndex(string Dmcpt, string ColName, DataTable dt)
        {
            // Returns the index of the last row whose ColName text equals Dmcpt. It returns 0 both
            // when no row matches and when only row 0 matches.
            int Rowcount = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i][ColName].ToString() == Dmcpt)
                {
                    Rowcount = i;
                }
            }
            return Rowcount;
        }
    }
}
