/*
 * Defines the BAP_QUERY_TEMPLATE entity and a DAO that manages it through NHibernate, along with
 * raw SQL lookups for check screens. The entity's fields start as empty strings, a fresh
 * TemplateID and the construction time, so a new instance can be saved at once. The DAO handles
 * sessions as BAP_DataCheck_ListDAO does: each call opens and closes its own. String values pass
 * through SqlValue or SqlValueList, and order-by text is checked against a character pattern. The
 * query methods join person, unit, post and duty-flow data around bjqe05, and read
 * bap_datacheck_list to show templates, results and pass state for one person and record.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Cfg;
using System.Data;

namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// BAP_QUERY_TEMPLAT的映射实体
    /// </summary>
    public class BAP_QUERY_TEMPLATE
    {
        /// <summary>
        /// 查询模板ID 
        /// </summary>
        public Guid TemplateID { get { return templateID; } set { templateID = value; } }
        /// <summary>
        /// Each new instance gets its own identifier, so it can be saved without setting one.
        /// </summary>
        private Guid templateID = Guid.NewGuid();

        public string TemplateName { get { return templateName; } set { templateName = value; } }
        private string templateName = "";

        public string Template_Desc { get { return template_Desc; } set { template_Desc = value; } }
        private string template_Desc = "";

        public string TemplateSQL { get { return templateSQL; } set { templateSQL = value; } }
        private string templateSQL = "";

        public string MainTable { get { return mainTable; } set { mainTable = value; } }
        private string mainTable = "";

        public string MainField { get { return mainField; } set { mainField = value; } }
        private string mainField = "";

        public string WhereSQL { get { return whereSQL; } set { whereSQL = value; } }
        private string whereSQL = "";

        public string JoinSQL { get { return joinSQL; } set { joinSQL = value; } }
        private string joinSQL = "";

        public Guid TypeID { get { return typeID; } set { typeID = value; } }
        private Guid typeID = new Guid();

        public string ParamHtml { get { return paramHtml; } set { paramHtml = value; } }
        private string paramHtml = "";

        public string GroupId { get { return groupId; } set { groupId = value; } }
        private string groupId = "";

        public bool IsAdvanced { get { return isAdvanced; } set { isAdvanced = value; } }
        private bool isAdvanced = false;

        public int PIndex { get { return pIndex; } set { pIndex = value; } }
        private int pIndex = 0;

        /// <summary>
        /// 创建人
        /// </summary>
        public Guid CUser { get { return cUser; } set { cUser = value; } }
        private Guid cUser = new Guid();

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CDate { get { return cDate; } set { cDate = value; } }
        /// <summary>
        /// Both timestamps are set to the moment of construction until a caller changes them.
        /// </summary>
        private DateTime cDate = DateTime.Now;

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime UDate { get { return uDate; } set { uDate = value; } }
        private DateTime uDate = DateTime.Now;

        /// <summary>
        /// 修改人
        /// </summary>
        public Guid UUser { get { return uUser; } set { uUser = value; } }
        private Guid uUser = new Guid();
    }

    /// <summary>
    /// DAO 对表(BAP_QUERY_TEMPLATE)的操作
    /// </summary>
    public class BAP_QUERY_TEMPLATEDAO
    {
        private ISessionFactory factory;
        /// <summary>
        /// Holds only the session of the latest call; each method opens and closes its own.
        /// </summary>
        private ISession session;
        public BAP_QUERY_TEMPLATEDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles single quotes so the value stays inside a quoted literal; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将以,分割的编号列表转为带单引号的SQL值列表
        /// </summary>
        private static string SqlValueList(string values)
        {
            if (values == null)
                return null;
            string[] items = values.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                // A pre-quoted item is unwrapped and its doubled quotes are collapsed before
                // escaping again, so "a,'b'" becomes 'a','b'.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                items[i] = "'" + SqlValue(item) + "'";
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// 获得表(BAP_QUERY_TEMPLATE)列表
        /// </summary>
        public IList GetBAP_QUERY_TEMPLATE()
        {
            session = factory.OpenSession();
            IList objs = session.Find("from BAP_QUERY_TEMPLATE");
            session.Close();
            return objs;
        }

        /// <summary>
        /// 获得表(BAP_QUERY_TEMPLATE)列表，以DataTable方式返回
        /// </summary>
        public DataTable GetBAP_QUERY_TEMPLATETable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE");
        }

        /// <summary>
        /// 获得表(BAP_QUERY_TEMPLATE)指定页列表
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Loads all rows and pages them in memory with a zero-based pageno. Pageno 1 with
            // pagesize 5 returns rows 5 to 9, and total receives the full count.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE");
            total = dt.Rows.Count;
            IList objs = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && i < total; i++)
            {
                objs.Add(dt.Rows[i]);
            }

            return objs;
        }

        /// <summary>
        /// 获得表(BAP_QUERY_TEMPLATE)指定页列表
        /// </summary>
        /// <param name="orderby">排序参数</param>
        public IList GetPageBAP_QUERY_TEMPLATESort(int pageno, int pagesize, ref int total, string orderby)
        {
            // Allows letters, digits, underscore, whitespace, commas and dots, but no square
            // brackets; null is checked as an empty string.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE order by " + orderby);
            total = dt.Rows.Count;
            IList objs = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && i < total; i++)
            {
                objs.Add(dt.Rows[i]);
            }

            return objs;
        }

        /// <summary>
        /// 获得表(BAP_QUERY_TEMPLATE)实体
        /// </summary>
        public BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATE(String id)
        {
            // new Guid throws FormatException when id is not in a GUID format.
            return GetBAP_QUERY_TEMPLATE(new Guid(id));
        }

        /// <summary>
        /// 获得表(BAP_QUERY_TEMPLATE)实体
        /// </summary>
        public BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATE(Guid id)
        {
            session = factory.OpenSession();
            // Guid text holds only hex digits and hyphens, so it is placed in the HQL without
            // escaping.
            IList objs = session.Find("from BAP_QUERY_TEMPLATE d where d.TemplateID='" + id.ToString() + "'");
            session.Close();
            if (objs.Count > 0)
                return (BAP_QUERY_TEMPLATE)objs[0];
            else
                return null;
        }

        /// <summary>
        /// 获得特殊人群监测
        /// </summary>
        /// <param name="typeID">查询模板分类</param>
        /// <returns>拥有该模板类别的所有模板</returns>
        public DataTable Get_SpecialTypeCheck(string typeID)
        {
            DataTable dt = new DataTable();
            // Returns every template linked to the given group through BAP_Query_Template_Group_R,
            // with the columns of both tables.
            dt = DataSource.ExecuteQuery("select * from BAP_QUERY_TEMPLATE d inner join BAP_Query_Template_Group_R gr on gr.querytemplateid=d.templateid where gr.groupid = '" + SqlValue(typeID) + "'");
            return dt;
        }

        /// <summary>
        ///  获得特殊人群监测查询结果
        /// </summary>
        /// <param name="name">查询姓名</param>
        /// <param name="startTime">起始时间</param>
        /// <param name="stopTime">结束时间</param>
        /// <param name="strA00">查询模板SQL条件</param>
        /// <returns>返回符合条件的人员</returns>
        public DataTable Get_QueryResultDt(string name,string startTime,string stopTime, string eType, string unit, string nodeid, string strA00)
        {
            DataTable dt = new DataTable();
            string stype = "";
            // "all" accepts both values '1' and '0' of BJQE0547; any other value must match
            // exactly.
            if (eType == "all")
            {
                stype = "bjqe05.BJQE0547 in ('1','0')";
            }
            else
            {
                stype = "bjqe05.BJQE0547 ='" + SqlValue(eType) + "'";
            }
            string orderBy = "order by bjqe05.a00";
            // Only records whose _R row has no checkdate, or that have no _R row at all, are
            // listed.
            string whereSql = "where " + stype + " and isnull(bdclr.checkdate,'')='' ";
            // The inner joins keep only records with an mtype '07' duty flow whose person is
            // linked to the given node.
            string joinSql = "inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and bdf.mtype='07' left join a01 on a01.a00 = bjqe05.A00 left join  b01 on b01.b00 = bjqe05.b00 left join  gb22611 on a01.a0104 = gb22611.dmcod   left join zb08 on zb08.dmcod = bjqe05.bjqe0511  left join BAP_DataCheck_List_R bdclr on bdclr.ERRRECORDID=bjqe05.RECORDID  inner join A01_Node_R anr on bjqe05.a00 = anr.a00 and anr.NodeID = '" + SqlValue(nodeid) + "' ";
            string sql;

            if (name != "")
            {
                // The name is matched as a substring of either a0101 or A0102.
                whereSql = whereSql + " and (a01.a0101 like '%" + SqlValue(name) + "%' or a01.A0102 like '%" + SqlValue(name) + "%') ";
                joinSql = joinSql + "  ";
            }
            // An empty string means no bound. Both bounds give an inclusive between, and one bound
            // gives >= or <= on startDate.
            if (startTime != "" && stopTime != "")
            {
                whereSql = whereSql + " and bdf.startDate between '" + SqlValue(startTime) + "' and '" + SqlValue(stopTime) + "'";
            }
            else if (startTime != "" && stopTime == "")
            {
                whereSql = whereSql + " and bdf.startDate >= '" + SqlValue(startTime) + "'";
            }
            else if (startTime == "" && stopTime != "")
            {
                whereSql = whereSql + " and bdf.startDate <= '" + SqlValue(stopTime) + "'";
            }
            // An empty unit skips the unit filter; otherwise rows must belong to that b00.
            if (unit != "")
            {
                whereSql = whereSql + " and (b01.b00 = '" + SqlValue(unit) + "')";
            }
             // The pieces are joined in fixed order: select list, joins, where clause, then
             // ordering by person.
             sql = "select distinct BJQE05.A00 as a00,bdclr.ispass as ispass,BJQE05.BJQE0514 AS zwbc,bjqe05.bjqe0508 as dwbc,bjqe05.bjqe0557 as wh, a01.a0101 as name,gb22611.dmcpt as sex,dbo.DateFmt4(a01.a0107) as birthday ,BJQE05.b00,b01.b0101 as unitname,BJQE0511,zb08.dmcpt as job,bjqe0514,dbo.DateFmt4(bdf.startDate) as startDate , bjqe05.RECORDID,bjqe05.BJQE0547 as etype from bjQE05 " + joinSql + " " + whereSql + " " + orderBy;
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        /// <summary>
        /// 获取人员基本信息
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable get_ErroPerson(string sql)
        {
            // Runs the caller's SQL text as given; the caller builds the whole statement.
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        ///<summary>
        ///返回校验结果
        /// </summary>
        public DataRow get_CheckResult(string personId, string recordId, string templateid, string _errDesc)
        {
            string sql = "";
            string template = "";
            // Without a template, the query leaves out the template join and returns an empty
            // template_desc.
            if (templateid == "")
            {
                sql = @"select distinct a01.a00 as a00,a01.a0101 as name,gb22611.dmcpt as sex,a01.a0107 as birthday,(isnull(b01.b0101,'')+isnull(bjqe05.bjqe0508,'')) as part,(isnull(zb08.dmcpt,'')+isnull(BJQE05.BJQE0514,'')) as job ,bjqe05.RECORDID as recordid,dbo.DateFmt4(bdf.startDate) as startDate,bjqe05.bjqe0547 as etype,template_desc = '' from bjqe05  left join a01 on a01.a00 = bjqe05.a00 left join b01 on b01.b00=bjqe05.b00 left join gb22611 on a01.a0104 = gb22611.dmcod  left join zb08 on zb08.dmcod = bjqe05.bjqe0511 inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and mtype='07'  where bjqe05.a00='" + SqlValue(personId) + "' and bjqe05.RECORDID='" + SqlValue(recordId) + "' ";
            }
            else
            {
                if (_errDesc != "")
                {
                    // A given description is returned as a literal prefixed with '·' in place of
                    // the template's own description.
                    template = "template_desc ='·"  + SqlValue(_errDesc) + "'";
                }
                else
                {
                    template = "bqt.template_desc as template_desc";
                }
                // The template join matches on the given ID alone, so templatename stays null when
                // the ID matches no template.
                sql = @"select distinct a01.a00 as a00,a01.a0101 as name,gb22611.dmcpt as sex,a01.a0107 as birthday,(isnull(b01.b0101,'')+isnull(bjqe05.bjqe0508,'')) as part,(isnull(zb08.dmcpt,'')+isnull(BJQE05.BJQE0514,'')) as job ,bjqe05.RECORDID as recordid,bqt.templatename as templatename,dbo.DateFmt4(bdf.startDate) as startDate,bjqe05.bjqe0547 as etype," + template + " ,bqt.templateid as templateid from bjqe05 left join a01 on a01.a00 = bjqe05.a00 left join b01 on b01.b00=bjqe05.b00 left join gb22611 on a01.a0104 = gb22611.dmcod inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and mtype='07' left join zb08 on zb08.dmcod = bjqe05.bjqe0511 left join bap_query_template bqt on bqt.TemplateID = '" + SqlValue(templateid) + "' where bjqe05.a00='" + SqlValue(personId) + "' and bjqe05.RECORDID='" + SqlValue(recordId) + "'";
            }

            DataTable dt = DataSource.ExecuteQuery(sql);
            DataRow dr = null;
            // Returns the first row or null; the other rows are ignored.
            if (dt.Rows.Count > 0)
            {
                dr = dt.Rows[0];
            }
            return dr;
        }

        /// <summary>
        /// 已批注信息
        /// </summary>
        public DataRow GetReCheckResult(string personId, string recordId, string templateid, string _errDesc)
        {
            string sql = "";
            string template = "";
            if (_errDesc != "")
            {
                // Same rule as get_CheckResult: a given description replaces the template's own,
                // prefixed with '·'.
                template = "errdsc ='·" + SqlValue(_errDesc) + "'";
            }
            else
            {
                template = "bqt.template_desc as errdsc";
            }

            // isnull(bdl.setpass,0)<>1 keeps records that have no list entry, and drops only those
            // whose matching entry is set passed.
            sql = @"select distinct a01.a00 as a00,a01.a0101 as name,gb22611.dmcpt as sex,a01.a0107 as birthday,(b01.b0101+bjqe05.bjqe0508) as part,(zb08.dmcpt+BJQE05.BJQE0514) as job ,cast(bjqe05.RECORDID as nvarchar(1000)) as errRecordid," + template + " ,cast(bqt.templateid as nvarchar(1000)) as TemplateID,xml='' from bjqe05 left join a01 on a01.a00 = bjqe05.a00 left join b01 on b01.b00=bjqe05.b00 left join gb22611 on a01.a0104 = gb22611.dmcod   left join zb08 on zb08.dmcod = bjqe05.bjqe0511 left join bap_query_template bqt on bqt.TemplateID = '" + SqlValue(templateid) + "' left join bap_datacheck_list bdl on bdl.objectid = bjqe05.a00 and bdl.errrecordid = bjqe05.recordid and bdl.templateid = bqt.TemplateID where bjqe05.a00='" + SqlValue(personId) + "' and bjqe05.RECORDID='" + SqlValue(recordId) + "' and isnull(bdl.setpass,0)<>1";

            DataTable dt = DataSource.ExecuteQuery(sql);
            DataRow dr = null;
            if (dt.Rows.Count > 0)
            {
                dr = dt.Rows[0];
            }
            return dr;
        }

        public DataTable get_IsPassed(string personId, string arrRecordid, string templateId)
        {
            // Returns the list entries matching person, error record and template together; an
            // empty result means no such entry exists.
            string sql = "select * from bap_datacheck_list where objectid = '" + SqlValue(personId) + "' and errRecordID = '" + SqlValue(arrRecordid) + "' and TemplateID = '" + SqlValue(templateId) + "'";
            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// 修改表(BAP_QUERY_TEMPLATE)实体
        /// </summary>
        public BAP_QUERY_TEMPLATE Update(BAP_QUERY_TEMPLATE table, Guid id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Attaches the object under the given id; the commit writes it.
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
                // Closes the session when an exception skipped the Close after the commit; the
                // IsOpen check avoids a second Close.
                if (session != null && session.IsOpen)
                    session.Close();
            }
            return table;
        }

        /// <summary>
        /// 修改表(BAP_QUERY_TEMPLATE)实体
        /// </summary>
        public BAP_QUERY_TEMPLATE Update(BAP_QUERY_TEMPLATE table, string id)
        {
            // new Guid throws FormatException for text that is not a GUID, before any session
            // opens.
            return Update(table, new Guid(id));
        }

        /// <summary>
        /// 删除表(BAP_QUERY_TEMPLATE)实体
        /// </summary>
        public void Delete(String id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Loads and deletes every template whose TemplateID matches the escaped id.
                session.Delete("from BAP_QUERY_TEMPLATE where TemplateID ='" + SqlValue(id) + "'");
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
        /// 删除表(BAP_QUERY_TEMPLATE)实体
        /// </summary>
        public void DeleteArray(String idArray)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // SqlValueList quotes each comma-separated ID, so one call removes several
                // templates in one transaction.
                session.Delete("from BAP_QUERY_TEMPLATE where TemplateID in (" + SqlValueList(idArray) + ")");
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
        /// 获得表(BAP_QUERY_TEMPLATE)排序实体
        /// </summary>
        public IList GetBAP_QUERY_TEMPLATESort(string orderby)
        {
            // The check runs before a session is opened, so rejected text never opens one.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");

            session = factory.OpenSession();
            IList objs;
            // The text follows the entity name directly, so it must include its own order-by
            // keywords.
            if (orderby != null && orderby != "")
                objs = session.Find("from BAP_QUERY_TEMPLATE " + orderby);
            else
                objs = session.Find("from BAP_QUERY_TEMPLATE");
            session.Close();
            return objs;
        }

        /// <summary>
        /// 保存表(BAP_QUERY_TEMPLATE)
        /// </summary>
        public BAP_QUERY_TEMPLATE Save(BAP_QUERY_TEMPLATE table)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Inserts the instance with the TemplateID it already carries, as the mapping
                // directs, and returns the same object.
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
