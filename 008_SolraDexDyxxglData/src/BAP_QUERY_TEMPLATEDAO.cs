/*
 * Data access for query templates. NHibernate sessions from the DataSource factory handle entity
 * reads, saves, updates and deletes, while raw SQL goes through DataSource.ExecuteQuery and
 * ExecuteScalar. Every method opens its own session and closes it before returning. Three small
 * helpers escape quotes, restrict order-by text, and rebuild comma-separated GUID lists before
 * values reach a query. The display-template lookups fall back step by step: from the relation
 * table, to the template's group, to a constant keyed on the web session. RebuildDataTable
 * collapses joined rows into one row per template.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Data
{
    #region BAP_QUERY_TEMPLATEDAO
    /// <summary>
    ///  BAP_QUERY_TEMPLATE 的摘要说明
    /// </summary>
	public class BAP_QUERY_TEMPLATEDAO
	{

		#region 会话及事物
		// session 对应于nhibnernate session
		private NHibernate.ISessionFactory factory ;
		/// <summary>
		/// Shared by every method of the instance, and each method overwrites it. No method leaves
		/// a session open after it returns.
		/// </summary>
		private NHibernate.ISession session ;



		// 会话工厂及会为构造函数
		public BAP_QUERY_TEMPLATEDAO()
		{
			// The factory is fetched once per DAO instance, and all later session openings reuse
			// it.
			factory = DataSource.GetSessionFactory();
		}
		#endregion

		//转义SQL字符串中的单引号
		private static string EscapeSql(string value)
		{
			// Null passes through unchanged. Otherwise quotes are doubled, so O'Neil becomes
			// O''Neil.
			return value == null ? null : value.Replace("'", "''");
		}

		//校验排序表达式只含列名、空格、逗号
		private static string CheckOrderBy(string orderby)
		{
			// Only word characters, whitespace, commas, dots and square brackets are accepted.
			// "PIndex desc, TemplateName" passes, while anything containing a semicolon or a quote
			// throws ArgumentException. Null is returned as is.
			if (orderby != null && !Regex.IsMatch(orderby, @"^[\w\s,.\[\]]*$")) throw new ArgumentException("orderby");
			return orderby;
		}

		//将ID列表重建为带引号的GUID列表
		private static string BuildIdList(string idArray)
		{
			// Each part is trimmed, stripped of surrounding quotes, parsed as a Guid, and
			// re-quoted in canonical form. A null or empty input, or any part that is not a Guid,
			// throws FormatException before the list is returned.
			string[] parts = (idArray ?? "").Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
			return string.Join(",", parts);
		}


		#region 数据库基本操作 ： 增删改查
		/// <summary>
		/// GetBAP_QUERY_TEMPLATE
		/// </summary>
		/// <returns>List</returns>
		public IList GetBAP_QUERY_TEMPLATE()
		{
			session = factory.OpenSession();
			// Loads every template entity, ordered by PIndex.
			IList list = session.Find("from BAP_QUERY_TEMPLATE  order by PIndex ");
			session.Close(); 
			return list;
		}

		//取得表格
		public DataTable GetBAP_QUERY_TEMPLATETable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE  order by PIndex ");
		}
		//分页取值
		public IList GetPage(int pageno,int pagesize,ref int total) 
		{
			// Loads the whole table and then slices it in memory. total receives the full row
			// count. pageno is zero-based: pageno 2 with pagesize 10 returns rows 20 to 29, or
			// fewer when the table ends sooner.
			DataTable rt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE  order by PIndex ") ;
			total = rt.Rows.Count ;
			IList list = new ArrayList(pagesize);
			for(int i =pageno * pagesize ;i< pageno * pagesize + pagesize && i <total;i++){
				list.Add(rt.Rows[i]);
			}
			return list;
		}

		public IList GetPageBAP_QUERY_TEMPLATESort(int pageno,int pagesize,ref int total,string orderby) 
		{
			// The order-by text is validated by CheckOrderBy before concatenation. A null value
			// still yields a bare "order by" clause.
			DataTable rt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE order by "+CheckOrderBy(orderby)) ;
            total = rt.Rows.Count;
			IList list = new ArrayList(pagesize);
			for(int i =pageno * pagesize ;i< pageno * pagesize + pagesize && i <total;i++){
				list.Add(rt.Rows[i]);
			}
			return list;
		}
		/// <summary>
		/// 获取对象
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATE(string id)
		{
			// The string must parse as a Guid, or FormatException is thrown before any session is
			// opened.
			return GetBAP_QUERY_TEMPLATE(new Guid(id));
		}

		//取得第一条记录
		public BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATE(Guid id)
		{
			session = factory.OpenSession() ;
			IList list = session.Find("from BAP_QUERY_TEMPLATE  where TemplateID='"+id.ToString()+"' order by PIndex ") ;
			session.Close();
			// Returns the first match in PIndex order, or null when no template has this ID.
			if (list.Count>0) return (BAP_QUERY_TEMPLATE)list[0];
			else return null;
		}

        public IList GetBAP_QUERY_TEMPLATE_by_TYPEID(string typeid)
        {
            session = factory.OpenSession();
            IList list = session.Find("from BAP_QUERY_TEMPLATE d where d.TypeID='" + EscapeSql(typeid) + "' order by d.PIndex ");
            session.Close();
            // Returns null rather than an empty list when nothing matches, so callers must test
            // for null.
            if (list.Count > 0)
            {
                return list;
            }
            else
                return null;
        }

        /// <summary>
        /// 取GroupId信息
        /// </summary>
        /// <param name="templateid"></param>
        /// <returns></returns>
        public Guid Get_QUERY_TEMPLATEByGroupID(string templateid)
        {
            // The scalar result is turned into a string and parsed as a Guid. When no relation row
            // exists, the empty string makes the Guid constructor throw FormatException.
            return new Guid(DataSource.ExecuteScalar("SELECT groupid FROM BAP_Query_Template_Group_R  where querytemplateid='" + EscapeSql(templateid) + "' ") + "");
        }

		public IList GetBAP_QUERY_TEMPLATE_RIGHT_BY_TYPEID(string typeid,string templateright)
		{
            // templateright is inserted verbatim as a derived table, so it must be a SELECT that
            // yields a TemplateID column.
            string sql= "select distinct d.TemplateID from BAP_QUERY_TEMPLATE d inner join ("+templateright+") " +
                        "as tr on tr.TemplateID  = d.TemplateID inner join bap_query_template_group_r as tgr on tgr.groupid=d.typeid "+
                         "where tgr.groupid='" + EscapeSql(typeid) + "'"; 

			DataTable dt = DataSource.ExecuteQuery(sql);
			IList ilist= new ArrayList();
			BAP_QUERY_TEMPLATE ttlp = new BAP_QUERY_TEMPLATE();
			for(int i=0;i<dt.Rows.Count;i++)
			{
                // Each distinct ID is reloaded as a full entity through the Guid lookup, opening
                // one session per row.
                ttlp = GetBAP_QUERY_TEMPLATE(dt.Rows[i][0] + "");
				ilist.Add(ttlp);
			}
			// Returns null, not an empty list, when no template qualifies.
			if (ilist.Count>0) return ilist;
			else return null;
		}
		//更新语句
		public BAP_QUERY_TEMPLATE Update(BAP_QUERY_TEMPLATE table,Guid id)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				// Opens a session, begins a transaction, updates, and commits. Any exception
				// propagates. The finally block closes the session if the commit path did not
				// already close it.
				ts = session.BeginTransaction();
				session.Update(table,id);
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
			return table;
		}

		//更新语句(字符型)
		public BAP_QUERY_TEMPLATE Update(BAP_QUERY_TEMPLATE table,string id)
		{
			// The string form must parse as a Guid.
			return Update(table,new Guid(id));
		}
        //取得对应的代码名称
        public string GetTypeIDName(string id)
        {
            // Null or empty input returns "" without querying. Otherwise it returns the CodeID
            // itself when that code exists, or "" when it does not.
            if ((id ?? "") == "") return "";
            return DataSource.ExecuteScalar("Select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE Where CodeID='" + EscapeSql(id) + "'") + "";
        }
        //取得对应的代码名称(对应类型的ID)
        public string GetTypeID(string id)
        {
            if ((id ?? "") == "") return "";
            // Returns the template's TypeID as text, or "" when the ID is blank.
            return DataSource.ExecuteScalar("Select TypeID from BAP_QUERY_TEMPLATE Where TemplateID='" + EscapeSql(id) + "'") + "";
        }
        //取得GROUPID
        public string GetGroupID(string tempid)
        {
            // An empty string returns null without a lookup. Any other value is parsed as a Guid
            // by the string overload.
            if (tempid != string.Empty)
            {
                BAP_QUERY_TEMPLATE qt = GetBAP_QUERY_TEMPLATE(tempid);
                return qt.GroupId;
            }
            else
                return null;
        }
		public IList GetByTypeID(string typeid)
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_QUERY_TEMPLATE where TypeID='"+EscapeSql(typeid)+"'  order by PIndex ");
			session.Close(); 
			return list;
		}

		//取得全部结果
		public object [] GetFkTypeIDPair()
		{
			
			// CodeID is selected twice, so the value list and the name list hold the same codes in
			// the same order. Both are returned as object[] { values, names }.
			string sql = "Select CodeID,CodeID"+
					" from BAP_CT_QUERY_TEMPLATE_TYPE" ;
			 
			DataTable dt = DataSource.ExecuteQuery(sql);
			IList valueList=new ArrayList();
			IList nameList=new ArrayList();
			foreach(DataRow dr in dt.Rows)
			{
				valueList.Add(dr[0]);
				nameList.Add(dr[1]);
			}
			return new object[] {valueList,nameList};
		}

		//删除语句 
		public void Delete(string id)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Deletes by TemplateID inside a single transaction that is committed before the
				// session closes.
				session.Delete("from BAP_QUERY_TEMPLATE where TemplateID ='"+EscapeSql(id)+"'");
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
		}

		//删除语句
		public void DeleteArray(string idArray)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The ID list is rebuilt after the transaction begins. A malformed ID throws
				// before the delete runs, nothing is committed, and the finally block closes the
				// session.
				session.Delete("from BAP_QUERY_TEMPLATE where TemplateID in ("+BuildIdList(idArray)+")");
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
		}

		public IList GetBAP_QUERY_TEMPLATESort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// The text is appended right after the entity name, so callers pass a whole clause
			// such as "order by PIndex". An empty value loads the templates without ordering.
			if ((orderby ?? "") != "") list = session.Find("from BAP_QUERY_TEMPLATE " + CheckOrderBy(orderby));
			else list = session.Find("from BAP_QUERY_TEMPLATE");
			session.Close();
			return list;
		}
		//保存语句
		public BAP_QUERY_TEMPLATE Save(BAP_QUERY_TEMPLATE table)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Saves the entity inside a transaction and returns the same instance that was
				// passed in.
				session.Save(table);
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
			return table;
		}
		//获取参数HTML
		public string GetParameterHTML(string id)
		{
			// The ID must parse as a Guid. The parameter HTML is read from the loaded template.
			BAP_QUERY_TEMPLATE bqt = GetBAP_QUERY_TEMPLATE(id);
            return bqt.ParamHtml;
		}
		//判断是否带有HTML
		public bool IsHaveParameterHTML(string id)
		{
            // True only when the stored parameter HTML is neither null nor empty.
            if ((GetParameterHTML(id) ?? "") != "")
            {
                return true;
            }
            else
			{
				return false;
			}
		}
		#endregion


		#region 独立方法
		/// <summary>
		/// Resolves a display template for one query template. First it takes a relation row, with
		/// default rows sorted first. Failing that, it uses the template's group (falling back to
		/// "A") and reads s_Constant under the key nodeid_systemid_group. For example, node N,
		/// system S and group B give the key "N_S_B". An empty ID returns "" without querying.
		/// </summary>
		public string GetBAP_QUERY_DISPLAY_TEMPLATEID(string id)
		{
			if (id == "") return "";
            string str=DataSource.ExecuteScalar("Select top 1 DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where " + " TemplateID='" + EscapeSql(id)+"' order by IsDefault desc ")+"";
            if (str == string.Empty)//取联动显示类型
            {
                string sql2 = DataSource.ExecuteScalar("Select groupid  from BAP_QUERY_TEMPLATE where  TemplateID='" + EscapeSql(id) + "'") + "";
                if (sql2 == string.Empty)//联动显示类型不存在，默认为人员
                {
                    sql2 = "A";
                }
                // Reads the current HTTP session, so this path needs an active request with
                // session state.
                string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
                string systemid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
                // The fixed values below are used when the session supplies none.
                if (nodeid == "")
                {
                    nodeid = "0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84";
                }
                if (systemid == "")
                {
                    systemid = "1011";
                }
                //取的该机构该模块设定的显示模板
                str = DataSource.ExecuteScalar("Select top 1 isnull(cvalue,'') from s_Constant where " + " cname='" + EscapeSql(nodeid + "_" + systemid + "_" + sql2) + "'") + "";
            }
            return str;
		}
		/// <summary>
		/// Only the first array element is used, so an empty array throws IndexOutOfRangeException.
		/// The order is an IsDefault=1 relation row, then any relation row, then the first display
		/// template of the template's group (default "A"). This overload does not consult the web
		/// session.
		/// </summary>
		public string GetBAP_QUERY_DISPLAY_TEMPLATEID(string[] ids)
		{
			string id = ids[0];
			if (id == "") return "";
			string str=DataSource.ExecuteScalar("Select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where" +
				" IsDefault=1 and TemplateID='" + EscapeSql(id)+"'")+"";
			if (str==string.Empty)
			{
				str=DataSource.ExecuteScalar("Select top 1 DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where " + " TemplateID='" + EscapeSql(id)+"'")+"";
			}
			if (str==string.Empty)
			{
				string sql2 = DataSource.ExecuteScalar("Select groupid  from BAP_QUERY_TEMPLATE where  TemplateID='" + EscapeSql(id)+"'") + "";
				if (sql2 == string.Empty)
				{
					sql2 = "A";
				}
				str = DataSource.ExecuteScalar("Select top 1 DisplayTemplateID "+
							" FROM BAP_QUERY_DISPLAY_TEMPLATE where  GroupID='"+EscapeSql(sql2)+"'")+"" ;
			}
			return str;
		}

		#endregion

		#region 下面代码的测试用例
		/// <summary>
		/// Returns a fixed SELECT text without touching the database.
		/// </summary>
		public string getSQL_selectDefault()
		{
			//选中信息
			string sql_select;
			sql_select = "SELECT RecordID,A01.A00, A01_P0121_G099.dmcpt as [单位],B01_B0131_ZB04.dmcpt as [单位性质],\r\nA01.A0101 AS [姓名],dbo.A02_A0215(a01.A00,A01.p0121) as [职务],\r\nA01_A0119_ZB09.dmcpt as [职级],BJJA31.BJJA3101 as [申报年度],BJJA31_BJJA3102_BJ051.dmcpt as [申报半年度],\r\nBJJA31.BJJA3103 as [工资收入],\r\nBJJA31.BJJA3104 as [各类奖金补贴等收入],BJJA31.BJJA3105 as [劳务所得收入],BJJA31.BJJA3106 as [企事业单位人员经营所得收入],\r\nBJJA31.BJJA3107 as [半年总收入],BJJA31.BJJA3108 as [全年总收入],BJJA31.BJJA3109 as [说明],\r\nBJJA31_BJ106_State.dmcpt as [信息状态]"+
							   "FROM  BJJA31 ";
			return sql_select;
		}
		/// <summary>
		/// Returns a fixed join clause that links A01 to B01.
		/// </summary>
		public string getSQL_joinDefault()
		{
			//关联语句
			
			string sql_join = " LEFT JOIN B01 ON A01.P0121=B01.B00";
			return sql_join;
		}
		public string filterWhere(string sql_where)
		{
			sql_where.ToLower().Replace("where","");
			return sql_where;
		}

		/// <summary>
		/// These are inner joins, so templates without a type, a relation or a display template are
		/// left out. Ordering by TemplateID keeps each template's rows adjacent, which
		/// RebuildDataTable relies on.
		/// </summary>
		public IList GetBAP_QUERY_DISPLAY_TEMPLATE()
		{
			DataTable dt = DataSource.ExecuteQuery("Select a.TemplateID AS TemplateID,a.TemplateName As TemplateName,a.Template_Desc As TemplateDesc, a.GroupId As GroupID,a.CDate As CDate,"+
							"b.CodeID As CodeID,b.CodeName As TypeName,c.IsDefault As IsDefault,d.DisplayTemplateID As DisplayTemplateID,"+
							"d.DisplayTemplateName As DisplayTemplateName " +
							"From BAP_QUERY_TEMPLATE a,BAP_CT_QUERY_TEMPLATE_TYPE b,BAP_QUERY_TEMPLATE_RELATION c,BAP_QUERY_DISPLAY_TEMPLATE d "+
							"WHERE a.TypeID = b.CodeID And a.TemplateID = c.TemplateID "+
							"And c.DisplayTemplateID = d.DisplayTemplateID order by a.TemplateID,a.CDate Desc");
			DataTable dt1 = RebuildDataTable(dt);
			int rescount = dt1.Rows.Count;
			IList list = new ArrayList(rescount);
			for(int i=0;i<rescount;i++)
			{
				list.Add(dt1.Rows[i]);
			}
			return list;
		}

		public IList GetBAP_QUERY_DISPLAY_TEMPLATE_BY_TYPEID(string typeid)
		{
							// Same query as above, restricted to one TypeID.
							DataTable dt = DataSource.ExecuteQuery("Select a.TemplateID AS TemplateID,a.TemplateName As TemplateName,a.Template_Desc As TemplateDesc, a.GroupId As GroupID,a.CDate As CDate,"+
							"b.CodeID As CodeID,b.CodeName As TypeName,c.IsDefault As IsDefault,d.DisplayTemplateID As DisplayTemplateID,"+
							"d.DisplayTemplateName As DisplayTemplateName " +
							"From BAP_QUERY_TEMPLATE a,BAP_CT_QUERY_TEMPLATE_TYPE b,BAP_QUERY_TEMPLATE_RELATION c,BAP_QUERY_DISPLAY_TEMPLATE d "+
							"WHERE a.TypeID = b.CodeID And a.TemplateID = c.TemplateID "+
							"And c.DisplayTemplateID = d.DisplayTemplateID And a.TypeID ='"+EscapeSql(typeid)+"'order by a.TemplateID,a.CDate Desc");
			DataTable dt1 = RebuildDataTable(dt);
			int rescount = dt1.Rows.Count;
			IList list = new ArrayList(rescount);
			for(int i=0;i<rescount;i++)
			{
				list.Add(dt1.Rows[i]);
			}
			return list;
		}
		public IList GetBAP_QUERY_DISPLAY_TEMPLATE_BY_ID(string Id)
		{
			// The ID is parsed as a Guid first, so only a well-formed ID reaches the query text.
			Guid id = new Guid(Id);
							DataTable dt = DataSource.ExecuteQuery("Select a.TemplateID AS TemplateID,a.TemplateName As TemplateName,a.Template_Desc As TemplateDesc, a.GroupId As GroupID,a.CDate As CDate,"+
							"b.CodeID As CodeID,b.CodeName As TypeName,c.IsDefault As IsDefault,d.DisplayTemplateID As DisplayTemplateID,"+
							"d.DisplayTemplateName As DisplayTemplateName " +
							"From BAP_QUERY_TEMPLATE a,BAP_CT_QUERY_TEMPLATE_TYPE b,BAP_QUERY_TEMPLATE_RELATION c,BAP_QUERY_DISPLAY_TEMPLATE d "+
							"WHERE a.TypeID = b.CodeID And a.TemplateID = c.TemplateID "+
							"And c.DisplayTemplateID = d.DisplayTemplateID  And a.TemplateID ='"+id+"'order by a.TemplateID,a.CDate Desc");
			DataTable dt1 = RebuildDataTable(dt);
			int rescount = dt1.Rows.Count;
			IList list = new ArrayList(rescount);
			for(int i=0;i<rescount;i++)
			{
				list.Add(dt1.Rows[i]);
			}
			return list;
		}
		/// <summary>
		/// An empty input is returned unchanged, with the query's own columns. Otherwise every
		/// output column is a string, and the output holds one row per TemplateID.
		/// </summary>
		private DataTable RebuildDataTable(DataTable dt)
		{
			if (dt.Rows.Count>0)
			{
			DataTable mydt = new DataTable();
			mydt.Columns.Add("TemplateID",System.Type.GetType("System.String"));
			mydt.Columns.Add("TemplateName",System.Type.GetType("System.String"));
			mydt.Columns.Add("TemplateDesc",System.Type.GetType("System.String"));
			mydt.Columns.Add("CDate",System.Type.GetType("System.String"));
			mydt.Columns.Add("GroupID",System.Type.GetType("System.String"));
			mydt.Columns.Add("CodeID",System.Type.GetType("System.String"));
			mydt.Columns.Add("TypeName",System.Type.GetType("System.String"));
			mydt.Columns.Add("DefaultDisplayTemplate",System.Type.GetType("System.String"));
			mydt.Columns.Add("DisplayTemplateName",System.Type.GetType("System.String"));
			mydt.Columns.Add("DisplayTemplateID",System.Type.GetType("System.String"));
			mydt.Columns.Add("DisplayTemplateIDs",System.Type.GetType("System.String"));

			for(int i=0;i<dt.Rows.Count;i++)
			{
				// The last input row is always emitted. Any other row is emitted only when the
				// next row has a different TemplateID, so each run contributes its final row's
				// basic fields.
				if (i == dt.Rows.Count-1)
				{
					DataRow dr = mydt.NewRow();
					dr["TemplateID"] = dt.Rows[i]["TemplateID"];
					dr["TemplateName"] = dt.Rows[i]["TemplateName"];
					dr["TemplateDesc"] = dt.Rows[i]["TemplateDesc"];
					dr["GroupID"] = dt.Rows[i]["GroupID"];
					dr["CodeID"] = dt.Rows[i]["CodeID"];
					dr["TypeName"] = dt.Rows[i]["TypeName"];
					dr["CDate"] = dt.Rows[i]["CDate"];
					mydt.Rows.Add(dr);
				}
				else
				{
					if (dt.Rows[i]["TemplateID"].ToString() != dt.Rows[i+1]["TemplateID"].ToString())
					{
						DataRow dr = mydt.NewRow();
						dr["TemplateID"] = dt.Rows[i]["TemplateID"];
						dr["TemplateName"] = dt.Rows[i]["TemplateName"];
						dr["TemplateDesc"] = dt.Rows[i]["TemplateDesc"];
						dr["GroupID"] = dt.Rows[i]["GroupID"];
						dr["CodeID"] = dt.Rows[i]["CodeID"];
						dr["TypeName"] = dt.Rows[i]["TypeName"];
						dr["CDate"] = dt.Rows[i]["CDate"];
						mydt.Rows.Add(dr);
					}
				}
			}
			for(int i=0;i<mydt.Rows.Count;i++)
			{
				string mystr = "";
				string mystr1 = "";
				string mystr2 = "";
				// Gathers every input row for the template, whatever its position, to build the
				// slash-joined lists.
				DataRow[] dr = dt.Select("TemplateID='"+mydt.Rows[i]["TemplateID"].ToString()+"'");
				if (dr.Length!=0)
				{
					for(int j=0;j<dr.Length;j++)
					{
						// IsDefault is compared as text. If several rows are marked default, the
						// last one wins.
						if (dr[j]["IsDefault"].ToString().ToLower() == "true")
						{
							mystr2=dr[j]["DisplayTemplateName"].ToString();
						}
						mystr+=dr[j]["DisplayTemplateID"].ToString();
						mystr1+=dr[j]["DisplayTemplateName"].ToString();
						mystr+="/";
						mystr1+="/";
					}
					// Example: rows (D1, "List", false) and (D2, "Card", true) give
					// DisplayTemplateIDs "D1/D2", DisplayTemplateName "List/Card" and
					// DefaultDisplayTemplate "Card".
					mydt.Rows[i]["DisplayTemplateIDs"]=mystr.TrimEnd('/');
					mydt.Rows[i]["DisplayTemplateName"]=mystr1.TrimEnd('/');
					// When no row is marked default, DefaultDisplayTemplate stays DBNull.
					if (mystr2!= "")
					{
						mydt.Rows[i]["DefaultDisplayTemplate"] = mystr2;
					}
				}
			}
			return mydt;
			}
			else
				return dt;
		}
		#endregion
	}

    #endregion BAP_QUERY_TEMPLATEDAO
}
