/*
 * Reads and writes data-check error entries in BAP_DataCheck_List and their pass flags in
 * BAP_DataCheck_List_R. It uses NHibernate sessions to load, save, update and delete entities, and
 * raw SQL through DataSource for the check workflow. SaveCheckResult splits its delimited
 * parameters into errors per person and per record. It inserts each new error, logs it through
 * WriteToLog and marks the record failed in the _R table. UpdateCheckSuggestion later annotates or
 * clears entries and sets the _R flag back to passed once none remain open. String values reach
 * SQL only through SqlValue or SqlValueList, and order-by text only through SafeOrderBy.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Cfg;
using System.Data;

namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// DAO 对动态表(BAP_DataCheck_List)的操作
    /// </summary>
    public class BAP_DataCheck_ListDAO
    {
        /// <summary>
        /// Obtained once in the constructor; every method opens its own session from it.
        /// </summary>
        private ISessionFactory factory;
        /// <summary>
        /// Holds only the session of the latest call. Each method opens a new session and closes it
        /// before returning, so no session outlives a call.
        /// </summary>
        private ISession session;
        public BAP_DataCheck_ListDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubling each quote keeps the value inside the surrounding '...' literal: O'Neil
            // becomes O''Neil. Null stays null, and string concatenation then renders it as
            // nothing.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only letters, digits, underscore, whitespace, commas, dots and square brackets.
        /// So "name desc, [ID]" passes, while text containing ';' or a quote throws
        /// ArgumentException. Null is returned unchanged.
        /// </summary>
        private static string SafeOrderBy(string orderby)
        {
            if (orderby != null && !System.Text.RegularExpressions.Regex.IsMatch(orderby, @"^[\w\s,\.\[\]]*$"))
                throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// 将以,分割的编号列表转为带单引号的SQL值列表
        /// </summary>
        private static string SqlValueList(string values)
        {
            // A null list gives null. An empty string splits into one empty item and yields ''.
            if (values == null)
                return null;
            string[] items = values.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                // An item already wrapped in quotes is unwrapped and its doubled quotes are
                // collapsed first, so it is not escaped twice. Input "a, 'b''c'" yields
                // 'a','b''c'.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                items[i] = "'" + SqlValue(item) + "'";
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// 获得动态表(BAP_DataCheck_List)列表
        /// </summary>
        public IList GetBAP_DataCheck_List()
        {
            // The session is closed before returning, so the entities in the list are no longer
            // attached to any session.
            session = factory.OpenSession();
            IList objs = session.Find("from BAP_DataCheck_List");
            session.Close();
            return objs;
        }

        /// <summary>
        /// 获得动态表(BAP_DataCheck_List)列表，以DataTable方式返回
        /// </summary>
        public DataTable GetBAP_DataCheck_ListTable()
        {
            // Bypasses the NHibernate mapping and returns the raw table columns.
            return DataSource.ExecuteQuery("SELECT * FROM BAP_DataCheck_List");
        }

        /// <summary>
        /// 获得动态表(BAP_DataCheck_List)指定页列表
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Loads the whole table and pages it in memory; total receives the full row count.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_DataCheck_List");
            total = dt.Rows.Count;
            IList objs = new ArrayList(pagesize);
            // pageno is zero-based. With pageno 2 and pagesize 10, rows 20 to 29 are copied, or
            // fewer when total is smaller. Items are DataRow objects, not entities.
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && i < total; i++)
            {
                objs.Add(dt.Rows[i]);
            }

            return objs;
        }

        /// <summary>
        /// 获得动态表(BAP_DataCheck_List)指定页列表
        /// </summary>
        /// <param name="orderby">排序参数</param>
        public IList GetPageBAP_DataCheck_ListSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // The order text is checked by SafeOrderBy before it is placed after "order by".
            // Paging then works as in GetPage.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_DataCheck_List order by " + SafeOrderBy(orderby));

            total = dt.Rows.Count;
            IList objs = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && i < total; i++)
            {
                objs.Add(dt.Rows[i]);
            }

            return objs;
        }

        /// <summary>
        /// 获得动态表(BAP_DataCheck_List)实体
        /// </summary>
        public BAP_DataCheck_List GetBAP_DataCheck_List(String id)
        {

            session = factory.OpenSession();
            // The id is escaped and quoted inside the HQL. The first match is returned, or null
            // when nothing matches.
            IList objs = session.Find("from BAP_DataCheck_List d where d.ID='" + SqlValue(id) + "'");
            session.Close();
            if (objs.Count > 0)
                return (BAP_DataCheck_List)objs[0];
            else
                return null;
        }

        /// <summary>
        /// 修改动态表(BAP_DataCheck_List)实体
        /// </summary>
        public BAP_DataCheck_List Update(BAP_DataCheck_List table, String id)
        {
            // int.Parse throws FormatException for a non-numeric id before any session is opened.
            return Update(table, int.Parse(id));
        }

        /// <summary>
        /// 修改动态表(BAP_DataCheck_List)实体
        /// </summary>
        public BAP_DataCheck_List Update(BAP_DataCheck_List table, int id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Attaches the given object under the supplied id; the commit below writes it.
                session.Update(table, id);
                //提交事务以持久化对象
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the session when an exception skipped the Close after the commit. On
                // success the session is already closed, and the IsOpen check avoids a second
                // Close.
                if (session != null && session.IsOpen)
                    session.Close();
            }
            return table;
        }

        /// <summary>
        /// 删除动态表(BAP_DataCheck_List)实体
        /// </summary>
        public void Delete(String id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Deletes through an HQL query string: every entity whose ID matches is loaded and
                // removed in this transaction.
                session.Delete("from BAP_DataCheck_List where ID ='" + SqlValue(id) + "'");
                //提交事务以持久化对象
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }

        /// <summary>
        /// 删除动态表(BAP_DataCheck_List)实体
        /// </summary>
        public void DeleteArray(String idArray)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // idArray is a comma list that SqlValueList turns into quoted values, so "1,2"
                // deletes the entries with IDs '1' and '2'.
                session.Delete("from BAP_DataCheck_List where ID in (" + SqlValueList(idArray) + ")");
                //提交事务以持久化对象
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }

        /// <summary>
        /// 保存数据校验结果错误信息
        /// </summary>
        /// <param name="personId">人员ID</param>
        /// <param name="templateId">规则模板ID(多个以ISNULL(规则模板ID,'empty')分割)</param>
        /// <param name="errReecordId">错误记录ID(多个以,分割)</param>
        /// <param name="nodeid">处理流程ID</param>
        public void SaveCheckResult(string personId, string templateId, string errRecordId, string errReecordDesc, string nodeid, string checkdate, string userName)
        {
            // Persons are separated by ','; the other three parameters hold one ':' group per
            // person. Example: personId "p1,p2", templateId "t1,empty:t2", errRecordId "e1,e2:e3"
            // and errReecordDesc "d1|d2:d3" give p1 the errors e1 (template t1, text d1) and e2
            // (no template, text d2), and give p2 the error e3 (t2, d3).
            String[] ip = personId.Split(',');
            String[] it = templateId.Split(':');
            String[] ie = errRecordId.Split(':');
            String[] ied = errReecordDesc.Split(':');
            String strNull = "";
            // Each person needs a group in every other parameter. Each group needs at least as
            // many templates and descriptions as error IDs, or the indexing throws
            // IndexOutOfRangeException.
            for (int i = 0; i < ip.Length; i++)
            {
                String[] tempT = it[i].Split(',');
                String[] tempE = ie[i].Split(',');
                String[] temDesc = ied[i].Split('|');

                for (int j = 0; j < tempE.Length; j++)
                {
                    // 判断错误信息是否重复
                    bool isRepat = false;
                    // An existing entry with the same person, template and error record counts as
                    // a duplicate. The token "empty" is matched with "is null" because "= null"
                    // matches no row.
                    string selSql = " select * from bap_datacheck_list where objectid = '" + SqlValue(ip[i]) + "'" + "and " + (tempT[j] == "empty" ? "templateid is null" : "templateid = '" + SqlValue(tempT[j]) + "'") + " and errRecordid='" + SqlValue(tempE[j]) + "'";
                    DataTable dt = DataSource.ExecuteQuery(selSql);
                    if (dt.Rows.Count > 0)
                    {
                        isRepat = true;
                    }
                    if (!isRepat)
                    {
                        //sql
                        if (tempT[j] == "empty")
                        {
                            // strNull holds either the SQL keyword null or a quoted template id,
                            // for the VALUES list below.
                            strNull = "null";
                        }
                        else
                        {
                            strNull = "'" + SqlValue(tempT[j]) + "'";
                        }

                        // The values are positional and must follow the table's column order:
                        // object id, a newid() key, template id or null, two zero flags,
                        // description, error record id, an empty string and the node id.
                        string insertSql = "insert into BAP_DataCheck_List values( " +
                            "'" + SqlValue(ip[i]) + "'," +//A00
                            "newid()," +//id
                            strNull + "," +//templateId
                            "0 ," +//校验未通过
                            "0," +//校验未通过  0
                            "'" + SqlValue(temDesc[j]) + "'," +//错误描述内容
                            "'" + SqlValue(tempE[j]) + "','','" + SqlValue(nodeid) + "')";//错误信息ID
                        DataSource.ExecuteNonQuery(insertSql);
                        // Only newly inserted errors are logged. The ?? operators do not guard the
                        // array indexes, which must already exist.
                        WriteToLog(ip[i], tempE[j] ?? "", temDesc[j] ?? "", "BAP_DataCheck_List", userName);
                    }
                    //动态校验不通过
                    string updateChecktype = "";
                    // An empty checkdate leaves the checkdate column untouched; any other value is
                    // written with the flag.
                    if (checkdate != "")
                    {
                        updateChecktype = ",checkdate='" + SqlValue(checkdate) + "'";
                    }
                    // Runs for every listed error, including duplicates, so each record named in
                    // the call ends up with ispass = 0 in the _R table.
                    string updateSql = "update bap_datacheck_list_r set ispass = 0 " + updateChecktype + " where ErrRecordID='" + SqlValue(tempE[j]) + "'";
                    DataSource.ExecuteNonQuery(updateSql);

                }
            }
        }

        /// <summary>
        /// 根据月份和年份返回月份的天数
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public string dateNumber(string year, string month)
        {
            string rn = "";
            // Removing zeros turns "05" into "5". "10" is excluded because it would become "1".
            if (month != "10")
            {
                month = month.Replace("0", "");
            }
            // Any value that is not a known month, including "" left over from "0", falls into the
            // 30 branch.
            if (month != "2")
            {
                if (month == "1" || month == "3" || month == "5" || month == "7" || month == "8" || month == "10" || month == "12")
                {
                    rn = "31";
                }
                else
                {
                    rn = "30";
                }
            }
            else
            {
                // February depends only on divisibility by 4: a year value divisible by 4 gives
                // 29, and any other gives 28. A non-numeric year throws FormatException.
                int nyear = int.Parse(year);
                if (nyear % 4 == 0)
                {
                    rn = "29";
                }
                else
                {
                    rn = "28";
                }
            }
            return rn;
        }

        /// <summary>
        /// 查询结果展示
        /// </summary>
        /// <returns></returns>
        public DataTable getPatrsView(String unitId)
        {
            DataTable dt = new DataTable();
            string filterSql = "";
            // Two fixed unit IDs, compared upper-cased, skip the group filter and see every group.
            // Any other ID limits rows to its own group. A null unitId throws at ToUpper.
            if (unitId.ToUpper() != "543AA8D6-8E20-428F-A7FF-91F20974BBC4" && unitId.ToUpper() != "3B0A4F60-2083-4F5A-9C44-87CFC1A24E8B")
            {
                filterSql = "  and bdf.groupid = '" + SqlValue(unitId) + "' ";
            }
            // Lists only entries with SetPass = 0 whose duty flow has mtype '07', ordered by
            // group, person and error record. The casts give errRecordid and TemplateID a string
            // type, and xml is an empty column added to the result.
            String sql = @"select distinct bdf.groupid as dmcod,a01.a00 as a00,Status ,cast(errRecordid as nvarchar(1000)) as errRecordid ,cast(bdp.TemplateID as nvarchar(1000)) as TemplateID,xml='',bjqe05.bjqe0547 as etype ,BJQE0527,bap_groups.groupName as dmcpt , a01.a0101 as name ,( isnull(b01.b0101,'') +isnull(bjqe05.bjqe0508,'')) as part,(isnull(zb08.dmcpt,'')+isnull(BJQE05.BJQE0514,'')) as job,bdp.errRecordDesc as errdsc  from   bap_datacheck_list  bdp  left join bjqe05 on bdp.errRecordid = bjqe05.recordid left join bjqedutyflow bdf on bdf.recordid = bdp.errRecordid  left join bap_groups on bdf.groupid = bap_groups.groupid left join a01 on bdp.objectid = a01.a00  left join b01 on bjqe05.b00 = b01.b00  left join zb08 on zb08.dmcod = bjqe05.bjqe0511  where SetPass = 0 and bdf.mtype = '07' "+ filterSql + " order by dmcod,a00,errRecordid ";
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        /// <summary>
        /// 根据附件编号获取数据校验批注
        /// </summary>
        /// <param name="errRID"></param>
        /// <returns></returns>
        public DataTable getErrorDsc(string errRID)
        {
            // Takes a comma list of error record IDs and returns only entries with Status 0 and
            // SetPass 0.
            string sql = @"select ObjectID,errRecordid,errRecordDesc,TemplateID,partsSuggestion ,RecordID from bap_datacheck_list where  Status=0 and SetPass = 0  and errRecordid in (" + SqlValueList(errRID) + ")";

            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// //更新校验错误信息的处理建议
        /// </summary>
        /// <param name="personId">人员ID</param>
        /// <param name="templateId">规则模板ID(多个以ISNULL(规则模板ID,'empty'))</param>
        /// <param name="errRecordId">错误记录ID(多个以,分割)</param>
        /// <param name="suggestion">处理建议</param>
        public void UpdateCheckSuggestion(string personId, string RecordID, string errRecordId, string suggestion, string type)
        {
            string sql = "";
            if (type == "info")
            {
                // The "info" type clears one entry, matched by person, row and error record, by
                // setting SetPass = 1.
                sql = "update bap_datacheck_list set SetPass = 1 where ObjectID = '" + SqlValue(personId) + "' and RecordID ='" + SqlValue(RecordID) + "' and errRecordid = '" + SqlValue(errRecordId) + "'";
                DataSource.ExecuteNonQuery(sql);
                // Runs after the update so the entry just cleared is no longer counted. Only when
                // no SetPass = 0 entry is left for this person and error record does the _R row
                // change to IsPass = 1.
                string cheSql = "select * from bap_datacheck_list where ObjectID = '" + SqlValue(personId) + "'and ErrRecordID = '" + SqlValue(errRecordId) + "' and SetPass = 0";
                DataTable dt = DataSource.ExecuteQuery(cheSql);
                if (dt.Rows.Count == 0)
                {
                    string updateSql = "update BAP_DataCheck_List_R set IsPass = 1 where A00 = '" + SqlValue(personId) + "'and ErrRecordID = '" + SqlValue(errRecordId) + "'";
                    DataSource.ExecuteNonQuery(updateSql);
                }
            }
            else
            {
                //批注
                sql = "update bap_datacheck_list set partsSuggestion = '" + SqlValue(suggestion) + "' where ObjectID = '" + SqlValue(personId) + "' and RecordID ='" + SqlValue(RecordID) + "' and errRecordid = '" + SqlValue(errRecordId) + "'";
                // Any type other than "info" stores the suggestion text and leaves the pass flags
                // alone.
                DataSource.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// 获得动态表(BAP_DataCheck_List)实体
        /// </summary>
        public IList GetBAP_DataCheck_ListSort(string orderby)
        {

            session = factory.OpenSession();
            IList objs;
            // The text is appended right after the entity name, so it must carry its own order-by
            // keywords. Null or empty returns the list unsorted.
            if (orderby != null && orderby != "")
                objs = session.Find("from BAP_DataCheck_List " + SafeOrderBy(orderby));
            else
                objs = session.Find("from BAP_DataCheck_List");
            session.Close();
            return objs;
        }

        /// <summary>
        /// 获取已经校验过的人员
        /// </summary>
        /// <returns></returns>
        public DataTable GetChecdedPerson(string strType)
        {
            string typeSql = "";
            // Sorting by person and record puts duplicate rows next to each other, which the merge
            // loop below relies on.
            string orderbySql = "order by A00,recordid";
            // "pass" and "notpass" filter _R rows by ispass; any other value returns both.
            if ("pass" == strType)
            {
                typeSql = " and bclr.ispass = 1 ";
            }
            else if ("notpass" == strType)
            {
                typeSql = " and bclr.ispass = 0 ";
            }
            // Lists only _R rows without a checkdate. The left join gives one row per matching
            // list entry, and setpass defaults to 1 when no entry exists.
            string sql = @" select distinct bclr.errRecordId as recordid ,bclr.a00 as A00,a01.a0101 as name,gb22611.dmcpt as sex,dbo.datefmt4(a01.a0107) as birth, bclr.ispass as checktype,isnull(bcl.setpass,1) as setpass,( isnull(b01.b0101,'') +isnull(bjqe05.bjqe0508,'')+isnull(zb08.dmcpt,'')+isnull(BJQE05.BJQE0514,'')) as job , isnull(bcl.errRecorddesc,'') as errdsc,bjqe05.bjqe0547 as etype,bjqe05.bjqe0557 as wh,bclr.temWH as wh2,dbo.DateFmt4(bdf.startDate) as startDate from bap_datacheck_list_r bclr left join a01 on a01.a00 = bclr.a00 left join gb22611 on a01.a0104 = gb22611.dmcod  left join bjqe05 on bjqe05.recordid = bclr.errrecordid left join b01 on b01.b00=bjqe05.b00 left join zb08 on zb08.dmcod = bjqe05.bjqe0511 left join bap_datacheck_list bcl on bcl.objectid = bclr.a00 and bcl.errrecordid = bclr.errrecordid  inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and mtype='07' where isnull(bclr.checkdate,'')='' ";
            sql = sql + typeSql + orderbySql;
            DataTable dt2 = DataSource.ExecuteQuery(sql);
            int count = dt2.Rows.Count;
            if (count > 0)
            {
                // Row 0 is never folded into another row, so its own text is cleared here when its
                // entry is set passed.
                if((string.Concat(dt2.Rows[0]["setpass"]) == "1"))
                {   
                    dt2.Rows[0]["errdsc"] = "";
                }
                string a = "";
                string b = "";
                // The walk runs from the end. Rows for one person and record with texts X, Y and Z
                // (all setpass 0) become "Y<br>Z" in row 1, then "X<br>Y<br>Z" in row 0, leaving a
                // single row. Going backwards also means deleting row i never shifts the lower
                // rows still to be visited.
                for (int i = count-1; i >= 0; i--)
                {
                    if (i > 0)
                    {
                      a=  string.Concat(dt2.Rows[i - 1]["A00"]);
                      b = string.Concat(dt2.Rows[i - 1]["recordid"]);
                    }
                    // At i = 0, a and b still hold row 0's own values from the previous step, so
                    // the equality holds; the i != 0 check keeps row 0 from merging into itself.
                    if (a == string.Concat(dt2.Rows[i]["A00"]) && b == string.Concat(dt2.Rows[i]["recordid"]))
                    {
                        if (i != 0)
                        {
                            string st = "";
                            if (string.Concat(dt2.Rows[i]["setpass"]) == "0")
                            {
                                 st = "<br>"+ string.Concat(dt2.Rows[i]["errdsc"]);
                            }
                            else
                            {
                                st = "";
                            }
                            DataRow dr = dt2.Rows[i - 1];
                            dr["errdsc"] = dr["errdsc"] + st;
                            dt2.Rows[i].Delete();
                        }
                    }
                }
                // Commits the row deletions, so the returned table holds only merged rows.
                dt2.AcceptChanges();
            }
            return dt2;
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        public void WriteToLog(string A00, string errRecordid,string errDesc, string tableName, string userName)
        {
            string s = "";
            string str = "";
            string zwsql = "";
            string a00sql = "";
            // The timestamp uses the current culture's default date-time format.
            string time = DateTime.Now.ToString();
            str = "select b01.b0101 as unitname,BJQE0511,zb08.dmcpt as job,BJQE05.BJQE0514 AS zwbc,bjqe05.bjqe0508 as dwbc,a01.a0101 as name from bjqe05";
            zwsql = " left join a01 on a01.a00 = bjqe05.a00 left join zb08 on zb08.dmcod = bjqe05.bjqe0511 left join b01 on b01.b00 = bjqe05.b00 ";
            // Both values are escaped. The query looks up the person's name, unit and post for the
            // given error record.
            a00sql = " where bjqe05.a00 = '" + SqlValue(A00) + "' and bjqe05.recordid='" + SqlValue(errRecordid) + "'";
            string sql2 = str + zwsql + a00sql;
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql2);
                // Writes one log line per matching row. When nothing matches, an empty string is
                // appended.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    s = s + time + "   操做员：" + userName + "  " + tableName + dt.Rows[i]["name"] + " " + dt.Rows[i]["unitname"] + dt.Rows[i]["dwbc"] + dt.Rows[i]["job"] + dt.Rows[i]["zwbc"];
                    s += errDesc;
                    s += "\r\n";
                }
                // The log file lives under the application base directory. AppendAllText creates
                // the file when it is missing but not the folder.
                string path = AppDomain.CurrentDomain.BaseDirectory + "modules\\gbxxgl\\doc\\rmLog.log";
                System.IO.File.AppendAllText(path, s, System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                // The message is only captured, so any failure in the query or the file write is
                // swallowed and SaveCheckResult goes on.
                string errorMes = e.Message;
            }
        }

        /// <summary>
        /// 保存动态表(BAP_DataCheck_List)
        /// </summary>
        public BAP_DataCheck_List Save(BAP_DataCheck_List table)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Save assigns the mapped identifier and the commit inserts the row. The same
                // instance is returned.
                session.Save(table);
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
            return table;
        }
    }
}
