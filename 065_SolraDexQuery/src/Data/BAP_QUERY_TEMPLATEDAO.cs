/*
 * Loads, lists, pages, saves and deletes BAP_QUERY_TEMPLATE records. Entity reads and writes go
 * through NHibernate sessions, and lookups run raw SQL through DataSource. GetBAP_QUERY_TEMPLATE
 * builds single templates by hand from a SQL row, and the group and right-filtered lists call it
 * once per id. Display-template resolution falls back through relation rows, then group defaults,
 * and in one overload through constants keyed by the current HTTP session. The combined type,
 * template and display listings pass their joined rows to RebuildDataTable, which folds each
 * template's several display templates into one row with slash-separated lists.
 */
using System;
using NHibernate;
using System.Data;
using System.Web;
namespace SolraDex.Query.Data
{
	public class BAP_QUERY_TEMPLATEDAO
	{
		/// <summary>
		/// Created once in the constructor and used to open every session.
		/// </summary>
		private NHibernate.ISessionFactory factory;
		/// <summary>
		/// Overwritten by each method that opens a session; it carries no state from one call to
		/// the next.
		/// </summary>
		private NHibernate.ISession session;

		//定义构造方法
		public BAP_QUERY_TEMPLATEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		//转义SQL字符串中的单引号
		private static string EscapeSql(string value)
		{
			// Doubles single quotes for use inside a quoted SQL literal; null becomes the empty
			// string.
			return (value??"").Replace("'","''");
		}
		//定义方法

		//获取all的BAP_QUERY_TEMPLATE对象列表
			
		#region 获取all的BAP_QUERY_TEMPLATE对象列表  增加排序字段
		/// <summary>
		/// 获取全部对象列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList  GetBAP_QUERY_TEMPLATE()
		{
			session=factory.OpenSession();
			// Entities come back detached, since the session closes straight after Find.
			System.Collections.IList list=session.Find("from BAP_QUERY_TEMPLATE  order by PIndex ");
			session.Close();
			return list;
		}
		#endregion


		//返回BAP_QUERY_TEMPLATE的DataTable
		/// <summary>
		/// 获取BAP_QUERY_TEMPLATE的对象列表，返回DataTable类型
		/// </summary>
		/// <returns></returns>
		public System.Data.DataTable GetBAP_QUERY_TEMPLATETable()
		{
			string strSql = "SELECT * FROM BAP_QUERY_TEMPLATE  order by PIndex ";
			return DataSource.ExecuteQuery(strSql); 
		}

		#region 获取某些或全部BAP_QUERY_TEMPLATE对象列表(分页显示)
		/// <summary>
		/// 获取某些或全部BAP_QUERY_TEMPLATE对象列表(分页)
		/// </summary>
		/// <param name="pageno">当前页编号</param>
		/// <param name="pagesize">页大小(每页中包含的记录条数)</param>
		/// <param name="total">返回记录总数total;</param>
		/// <returns></returns>
		public System.Collections.IList GetPage(int pageno,int pagesize,ref int total)
		{

			#region 获取BAP_QUERY_TEMPLATE中记录总数total

			// Reads the whole table. total is its row count, and the page is sliced from those
			// rows.
			string strSql="SELECT * FROM BAP_QUERY_TEMPLATE  order by PIndex ";

			DataTable table=DataSource.ExecuteQuery(strSql);

			total=table.Rows.Count;

			#endregion

			#region 返回指定页数的记录
			System.Collections.IList page = new System.Collections.ArrayList(pagesize);

			// Pages count from zero: pageno 1 with pagesize 20 covers rows 20 to 39, trimmed at
			// total.
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				page.Add(table.Rows[i]);
			}

			#endregion

			return page;
		}
		#endregion

		#region 增加带排序功能的BAP_QUERY_TEMPLATE GetPageBAP_QUERY_TEMPLATESort
		public System.Collections.IList GetPageBAP_QUERY_TEMPLATESort(int pageno,int pagesize,ref int total,string orderby)
		{
			// Lets through only word characters, whitespace, commas and periods; any other text
			// throws ArgumentException before the query is sent.
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");

			#region 获取BAP_QUERY_TEMPLATE中记录总数total

		
			DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATE order by "+orderby);

			total=table.Rows.Count;

			#endregion

			#region 返回指定页数的记录
			System.Collections.IList page = new System.Collections.ArrayList(pagesize);

			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++)
			{
				page.Add(table.Rows[i]);
			}

			#endregion

			return page;
		}
		#endregion


		//获取指定的BAP_QUERY_TEMPLATE对象
		#region 获取指定的BAP_QUERY_TEMPLATE对象
		/// <summary>
		/// 获取指定ID号的BAP_QUERY_TEMPLATE对象(可在外部更改)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATE(string id)
		{
			// A string that is not a Guid throws FormatException here.
			return GetBAP_QUERY_TEMPLATE(new System.Guid(id));
		}
		/// <summary>
		/// 获取指定ID的BAP_QUERY_TEMPLATE对象(可在外部更改)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATE(System.Guid id)
		{
			// Pulls one row by TemplateID with plain SQL instead of a session; ParamHtml is not
			// among the columns read.
			System.Data.DataTable table=DataSource.ExecuteQuery(" select TemplateID,TemplateName,Template_Desc,TemplateSQL,MainTable,MainField,WhereSQL,JoinSQL,GroupId,IsAdvanced,Pindex,Sql_Desc from BAP_QUERY_TEMPLATE where TemplateID='"+id.ToString()+"' ");
			// Returned even when no row matches, so callers get a default template with a new
			// random TemplateID rather than null.
			BAP_QUERY_TEMPLATE template = new BAP_QUERY_TEMPLATE();
			if(table.Rows.Count>0)
			{
				template.TemplateID = new System.Guid(table.Rows[0]["TemplateID"].ToString());
				template.TemplateName=table.Rows[0]["TemplateName"].ToString();
				template.Template_Desc=table.Rows[0]["Template_Desc"].ToString();
				template.TemplateSQL=table.Rows[0]["TemplateSQL"].ToString();
				template.MainTable=table.Rows[0]["MainTable"].ToString();
				template.WhereSQL=table.Rows[0]["WhereSQL"].ToString();
				template.JoinSQL=table.Rows[0]["JoinSQL"].ToString();
				template.GroupId=table.Rows[0]["GroupId"].ToString();
				// Only the text 0 maps to false; any other value, including an empty or null
				// column, maps to true.
				template.IsAdvanced=(table.Rows[0]["IsAdvanced"].ToString()=="0"?false:true);
				string pindex = table.Rows[0]["Pindex"].ToString();
				// int.Parse throws FormatException unless Pindex holds an integer.
				template.PIndex = int.Parse(pindex);
			}
			return template;
		}
		#endregion

		#region 增加根据TypeID获取实体列表
		public System.Collections.IList GetBAP_QUERY_TEMPLATE_by_TYPEID(string typeid)
		{
			// Selects the distinct template ids linked to the group through
			// bap_query_template_group_r, ordered by pindex. Each id is then loaded with its own
			// query.
			string strSql = "select distinct d.TemplateID,pindex from BAP_QUERY_TEMPLATE d left join bap_query_template_group_r tgr on tgr.QueryTemplateID=d.TemplateID where tgr.groupid='"+EscapeSql(typeid)+"' order by pindex ";
			System.Data.DataTable table = DataSource.ExecuteQuery(strSql);
			System.Collections.IList list = new System.Collections.ArrayList();
			BAP_QUERY_TEMPLATE bap_q_t = new BAP_QUERY_TEMPLATE();
			for (int i=0;i<table.Rows.Count;i++)
			{
				bap_q_t = GetBAP_QUERY_TEMPLATE(table.Rows[i][0].ToString());
				list.Add(bap_q_t);
			}
			// An empty result returns null, not an empty list, so callers must check for null.
			if (list.Count>0)
				return list;
			else
				return null;
		}
		public System.Collections.IList GetBAP_QUERY_TEMPLATE_RIGHT_BY_TYPEID(string typeid,string templateright)
		{
			// templateright is raw SQL used as a subquery and must return a TemplateID column.
			// Only templates it lists that also belong to the group are kept.
			string strSql = "select distinct d.TemplateID,pindex from BAP_QUERY_TEMPLATE d inner join (select TemplateID from ("+templateright+")t)  tr on tr.TemplateID  = d.TemplateID left join bap_query_template_group_r tgr on tgr.QueryTemplateID=d.TemplateID where tgr.groupid='"+EscapeSql(typeid)+"' order by pindex ";
			System.Data.DataTable table = DataSource.ExecuteQuery(strSql);
			System.Collections.IList list = new System.Collections.ArrayList();
			BAP_QUERY_TEMPLATE bap_q_t = new BAP_QUERY_TEMPLATE();
			for (int i=0;i<table.Rows.Count;i++)
			{
				bap_q_t = GetBAP_QUERY_TEMPLATE(table.Rows[i][0].ToString());
				list.Add(bap_q_t);
			}
			if (list.Count>0)
				return list;
			else
				return null;
		}
		#endregion
		//更改BAP_QUERY_TEMPLATE对象 Guid类型
		#region 更改BAP_QUERY_TEMPLATE对象
		/// <summary>
		/// 更改BAP_QUERY_TEMPLATE对象
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATE Update(BAP_QUERY_TEMPLATE table,System.Guid id)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				// The session and transaction are opened inside try so the finally block can close
				// a session left open when Update or Commit throws.
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// Reattaches the given object under id; the same instance is returned after
				// commit.
				session.Update(table,id);

				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		/// <summary>
		/// 更改BAP_QUERY_TEMPLATE对象 用于外部调用
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATE Update(BAP_QUERY_TEMPLATE table,string id)
		{
			return Update(table,new System.Guid(id));
		}
		#endregion

		public string GetTypeIDName(string id)
		{
			// A null or empty id returns the empty string without a query. Otherwise
			// Convert.ToString turns a missing row or a null value into the empty string.
			if ((id??"")=="")
				return "";
			else
				return Convert.ToString(DataSource.ExecuteScalar("Select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE Where CodeID='"+EscapeSql(id)+"'"));
        
		}
	
		public string GetTypeID(string id)
		{
			// Reads the TypeID column for the escaped template id; a missing row gives the empty
			// string.
			if ((id??"")=="")
				return "";
			else
				return Convert.ToString(DataSource.ExecuteScalar("Select TypeID from BAP_QUERY_TEMPLATE Where TemplateID='"+EscapeSql(id)+"'"));
        
		}

		public string GetGroupID(string tempid)
		{
			// Only the empty string returns null here. Any other id goes through
			// GetBAP_QUERY_TEMPLATE, which parses it as a Guid and yields an empty GroupId when no
			// row matches.
			if (tempid!=string.Empty)
			{
				BAP_QUERY_TEMPLATE bqt = this.GetBAP_QUERY_TEMPLATE(tempid);
				return bqt.GroupId;
			}
			else
				return null;
		}
	
		//根据TypeID获取BAP_QUERY_TEMPLATE对象列表
		#region 根据TypeID获取BAP_QUERY_TEMPLATE对象列表
		/// <summary>
		/// 获取全部对象列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList  GetByTypeID(string typeid)
		{
			session=factory.OpenSession();
			// Same HQL shape as the full list, restricted to an escaped TypeID.
			System.Collections.IList list=session.Find("from BAP_QUERY_TEMPLATE where TypeID='"+EscapeSql(typeid)+"'  order by PIndex ");
			session.Close();
			return list;
		}
		#endregion

	
		#region 引用BAP_CT_QUERY_TEMPLATE_TYPE表中对应的OBJECT对象对照数组 array_CodeID,array_CodeID
		public object[] GetFkTypeIDPair()
		{
			// Both selected columns are CodeID, so the two returned lists carry the same values in
			// the same order, index for index.
			string strSql="Select CodeID,CodeID from BAP_CT_QUERY_TEMPLATE_TYPE";
			System.Data.DataTable table = DataSource.ExecuteQuery(strSql);
			System.Collections.IList cl_CodeID =new System.Collections.ArrayList();
			System.Collections.IList dl_CodeID =new System.Collections.ArrayList();
			foreach(System.Data.DataRow dr in table.Rows)
			{
				cl_CodeID.Add(dr[0]);
				dl_CodeID.Add(dr[1]);
			}

			return new object[]{cl_CodeID,dl_CodeID};
		}
		#endregion





		//删除BAP_QUERY_TEMPLATE对象 Guid类型
		#region 删除BAP_QUERY_TEMPLATE对象 
		/// <summary>
		/// 用于外部删除
		/// </summary>
		/// <param name="id"></param>
		public void  Delete(string id)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// Deletes every entity whose TemplateID matches the escaped id inside one
				// transaction.
				session.Delete("from BAP_QUERY_TEMPLATE where TemplateID ='"+EscapeSql(id)+"'");
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}
		}
		/// <summary>
		/// 批量删除
		/// </summary>
		/// <param name="idArray"></param>
		public void  DeleteArray(string idArray)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				string ids="";
				// Each comma-separated id is trimmed of spaces and single quotes, escaped and
				// re-quoted; e.g. a, 'b' becomes 'a','b'.
				foreach(string id in idArray.Split(','))
					ids+=(ids==""?"":",")+"'"+EscapeSql(id.Trim().Trim('\''))+"'";
				session.Delete("from BAP_QUERY_TEMPLATE where TemplateID in ("+ids+")");
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}
		}
		#endregion


		//增加带排序功能的BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATESort
		#region 增加带排序功能的BAP_QUERY_TEMPLATE GetBAP_QUERY_TEMPLATESort
		public System.Collections.IList GetBAP_QUERY_TEMPLATESort(string orderby)
		{
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			session=factory.OpenSession();
			System.Collections.IList list=null;
			// A non-empty orderby is appended right after the entity name, so it needs its own
			// order by keywords. An empty or null orderby returns the rows with no ordering.
			if ((orderby??"")!="")
				list = session.Find("from BAP_QUERY_TEMPLATE "+orderby);
			else
				list = session.Find("from BAP_QUERY_TEMPLATE");
			session.Close();
			return list;
		}
		#endregion


		//保存BAP_QUERY_TEMPLATE对象 
		#region 保存BAP_QUERY_TEMPLATE对象
		/// <summary>
		/// 保存BAP_QUERY_TEMPLATE对象
		/// </summary>
		/// <param name="table"></param>
		public BAP_QUERY_TEMPLATE Save(BAP_QUERY_TEMPLATE table)
		{
			session=null;
			NHibernate.ITransaction transaction=null;
			try
			{
				session=factory.OpenSession();
				transaction=session.BeginTransaction();

				// Persists table with NHibernate's Save inside the transaction; the same instance
				// is returned after commit.
				session.Save(table);
				transaction.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen)
					session.Close();
			}

			return table;
		}
		#endregion

		#region 获取数据类型参数HTML内容
		public string GetParameterHTML(string id)
		{
			// GetBAP_QUERY_TEMPLATE leaves ParamHtml out of its row, so the column is read here.
			System.Data.DataTable table = DataSource.ExecuteQuery("select ParamHtml from BAP_QUERY_TEMPLATE where TemplateID=@id", CommandType.Text,
				new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@id", id) });
			// No row yields the empty string, and a DBNull value concatenated with the empty
			// string becomes empty too.
			return table.Rows.Count > 0 ? table.Rows[0][0] + "" : "";
		}
		#endregion

		#region 判断是否有自定义查询条件
		public bool IsHaveParameterHTML(string id)
		{
			// True only for a non-empty ParamHtml; each call costs one query.
			if ((GetParameterHTML(id)??"")!="")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion

		#region 获取输出模板ID
		public string GetBAP_QUERY_DISPLAY_TEMPLATEID(string id)
		{
			// Only the empty string short-circuits here; any other id runs up to three queries.
			if (id == "")
			{
				return "";
			}
			else
			{
				//先去关系表查找模板关系
				string result = Convert.ToString(DataSource.ExecuteScalar("Select top 1 DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where  TemplateID='"+EscapeSql(id)+"' order by IsDefault desc "));	
				// Reached when no relation row was found. The query above picks a default relation
				// first, because IsDefault sorts descending before top 1 is taken.
				if (result == string.Empty)
				{
					//如果没有关系则查看该模板是否属于某个业务
					string groupid = Convert.ToString(DataSource.ExecuteScalar("Select groupid  from BAP_QUERY_TEMPLATE where  TemplateID='"+EscapeSql(id)+"'"));
					if (groupid==string.Empty)
					{
						//缺省业务
						groupid = "A";
					}
					// Reads NODE_ID and SYSTEM_ID from the ASP.NET session, so this branch needs a
					// current HTTP request with session state. Missing keys become empty strings
					// and are replaced by the fixed values below.
					string NODE_ID = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
					string SYSTEM_ID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
					if (NODE_ID == "")
					{
						NODE_ID = "0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84";
					}
					if (SYSTEM_ID == "")
					{
						SYSTEM_ID = "1011";
					}
					// The constant name joins node, system and group with underscores, e.g. N, S
					// and B give N_S_B; no match returns the empty string.
					result = Convert.ToString(DataSource.ExecuteScalar("Select top 1 isnull(cvalue,'') from s_Constant where  cname='"+EscapeSql(NODE_ID+"_"+SYSTEM_ID+"_"+groupid)+"'"));
				}
				return result;
			}
		}
		public string GetBAP_QUERY_DISPLAY_TEMPLATEID(string[] ids)
		{
			// Only the first element is used, and an empty array throws IndexOutOfRangeException.
			string id = ids[0];
			if (id == "")
			{
				return "";
			}
			else
			{
				// Tries the relation flagged IsDefault=1 first, then any relation for the
				// template. After that it takes the first display template of the template's
				// group, using A as the group when none is stored.
				string result = Convert.ToString(DataSource.ExecuteScalar("Select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where IsDefault=1 and TemplateID='"+EscapeSql(id)+"'"));
				if (result == string.Empty)
				{
					result = Convert.ToString(DataSource.ExecuteScalar("Select top 1 DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where  TemplateID='"+EscapeSql(id)+"'"));
				}
				if (result == string.Empty)
				{
					string groupid = Convert.ToString(DataSource.ExecuteScalar("Select groupid  from BAP_QUERY_TEMPLATE where  TemplateID='"+EscapeSql(id)+"'"));
					if (groupid==string.Empty)
					{
						groupid = "A";
					}
					result = Convert.ToString(DataSource.ExecuteScalar("Select top 1 DisplayTemplateID  FROM BAP_QUERY_DISPLAY_TEMPLATE where  GroupID='"+EscapeSql(groupid)+"'"));
				}
				return result;
			}
		}
		
		#endregion

		# region 默认SQL语句
		public string getSQL_selectDefault()
		{
			// Fixed column list ending in FROM BJJA31. The A01, B01 and code-table aliases it
			// projects are not in this FROM, so joins for them have to follow it.
			string select = @"SELECT RecordID,A01.A00, A01_P0121_G099.dmcpt as [单位],B01_B0131_ZB04.dmcpt as [单位性质],
A01.A0101 AS [姓名],dbo.A02_A0215(a01.A00,A01.p0121) as [职务],
A01_A0119_ZB09.dmcpt as [职级],BJJA31.BJJA3101 as [申报年度],BJJA31_BJJA3102_BJ051.dmcpt as [申报半年度],
BJJA31.BJJA3103 as [工资收入],
BJJA31.BJJA3104 as [各类奖金补贴等收入],BJJA31.BJJA3105 as [劳务所得收入],BJJA31.BJJA3106 as [企事业单位人员经营所得收入],
BJJA31.BJJA3107 as [半年总收入],BJJA31.BJJA3108 as [全年总收入],BJJA31.BJJA3109 as [说明],
BJJA31_BJ106_State.dmcpt as [信息状态]FROM  BJJA31 ";
			return select;
		}
		public string getSQL_joinDefault()
		{
			// Adds B01 on A01.P0121, which needs A01 to be present in the statement already.
			string join = " LEFT JOIN B01 ON A01.P0121=B01.B00";
			return join; 
		}
		public string filterWhere(string sql_where)
		{
			// Lower-cases the whole clause and removes every where substring, so literals and
			// identifiers are lowered too; e.g. WHERE A0101='X' becomes  a0101='x'.
			sql_where = sql_where.ToLower().Replace("where","");
			return sql_where;
		}
		#endregion
		
		# region 生成查询模板实体
		#region 获取all的BAP_QUERY_TEMPLATE对象(类型，模板，输出模板)列表  增加排序字段
		/// <summary>
		/// 获取全部对象(类型，模板，输出模板)列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList  GetBAP_QUERY_DISPLAY_TEMPLATE()
		{
			// The comma-list joins keep only templates that have a type, at least one relation and
			// that relation's display template. Ordering by TemplateID puts each template's rows
			// next to each other, which RebuildDataTable relies on.
			DataTable table=DataSource.ExecuteQuery(@"Select a.TemplateID AS TemplateID,a.TemplateName As TemplateName,a.Template_Desc As TemplateDesc, a.GroupId As GroupID,b.CodeID As CodeID,b.CodeName As TypeName,c.IsDefault As IsDefault,d.DisplayTemplateID As DisplayTemplateID,d.DisplayTemplateName As DisplayTemplateName From BAP_QUERY_TEMPLATE a,BAP_CT_QUERY_TEMPLATE_TYPE b,BAP_QUERY_TEMPLATE_RELATION c,BAP_QUERY_DISPLAY_TEMPLATE d WHERE a.TypeID = b.CodeID And a.TemplateID = c.TemplateID And c.DisplayTemplateID = d.DisplayTemplateID order by a.TemplateID Desc");
			DataTable table1 = RebuildDataTable(table);//将DataTable重新建造为一对多的对象
			int size = table1.Rows.Count;
			// Returns the rebuilt rows as DataRow items in an ArrayList.
			System.Collections.IList page = new System.Collections.ArrayList(size);
			for(int i=0;i<size;i++)
			{
				page.Add(table1.Rows[i]);
			}
			return page;
		}
		#endregion
		#region 获取all的BAP_QUERY_TEMPLATE对象(类型，模板，输出模板)列表TYPEID）  增加排序字段
		/// <summary>
		/// 根据类型获取全部对象(类型，模板，输出模板)列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList GetBAP_QUERY_DISPLAY_TEMPLATE_BY_TYPEID(string typeid)
		{
			// Same query as the full listing, with an escaped TypeID filter.
			DataTable table=DataSource.ExecuteQuery(@"Select a.TemplateID AS TemplateID,a.TemplateName As TemplateName,a.Template_Desc As TemplateDesc, a.GroupId As GroupID,b.CodeID As CodeID,b.CodeName As TypeName,c.IsDefault As IsDefault,d.DisplayTemplateID As DisplayTemplateID,d.DisplayTemplateName As DisplayTemplateName From BAP_QUERY_TEMPLATE a,BAP_CT_QUERY_TEMPLATE_TYPE b,BAP_QUERY_TEMPLATE_RELATION c,BAP_QUERY_DISPLAY_TEMPLATE d WHERE a.TypeID = b.CodeID And a.TemplateID = c.TemplateID And c.DisplayTemplateID = d.DisplayTemplateID And a.TypeID ='"+EscapeSql(typeid)+"'order by a.TemplateID Desc");
			DataTable table1 = RebuildDataTable(table);//将DataTable重新建造为一对多的对象
			int size = table1.Rows.Count;
			System.Collections.IList page = new System.Collections.ArrayList(size);
			for(int i=0;i<size;i++)
			{
				page.Add(table1.Rows[i]);
			}
			return page;
		}
       #endregion
		#region 获取all的BAP_QUERY_TEMPLATE对象(类型，模板，输出模板)列表(模板ID）  增加排序字段
		/// <summary>
		/// 获取全部对象(类型，模板，输出模板)列表
		/// </summary>
		/// <returns></returns>
		public System.Collections.IList GetBAP_QUERY_DISPLAY_TEMPLATE_BY_ID(string Id)
		{
			// Parsing into a Guid first rejects a malformed id with FormatException before any SQL
			// runs.
			System.Guid guid = new System.Guid(Id);
			DataTable table=DataSource.ExecuteQuery(@"Select a.TemplateID AS TemplateID,a.TemplateName As TemplateName,a.Template_Desc As TemplateDesc, a.GroupId As GroupID,b.CodeID As CodeID,b.CodeName As TypeName,c.IsDefault As IsDefault,d.DisplayTemplateID As DisplayTemplateID,d.DisplayTemplateName As DisplayTemplateName From BAP_QUERY_TEMPLATE a,BAP_CT_QUERY_TEMPLATE_TYPE b,BAP_QUERY_TEMPLATE_RELATION c,BAP_QUERY_DISPLAY_TEMPLATE d WHERE a.TypeID = b.CodeID And a.TemplateID = c.TemplateID And c.DisplayTemplateID = d.DisplayTemplateID "+" "+" And a.TemplateID ='"+guid+"'"+"order by a.TemplateID Desc");
			DataTable table1 = RebuildDataTable(table);//将DataTable重新建造为一对多的对象
			int size = table1.Rows.Count;
			System.Collections.IList page = new System.Collections.ArrayList(size);
			for(int i=0;i<size;i++)
			{
				page.Add(table1.Rows[i]);
			}
			return page;
		}
		#endregion
		#region
		//重新建造DataTable
		private DataTable RebuildDataTable(DataTable dt)
		{
			// An empty input is returned as is, so callers then see the original joined columns
			// rather than the rebuilt ones.
			if(dt.Rows.Count>0)
			{
				DataTable dtnew = new DataTable();
				dtnew.Columns.Add("TemplateID",Type.GetType("System.String"));
				dtnew.Columns.Add("TemplateName",Type.GetType("System.String"));
				dtnew.Columns.Add("TemplateDesc",Type.GetType("System.String"));
				dtnew.Columns.Add("CDate",Type.GetType("System.String"));
				dtnew.Columns.Add("GroupID",Type.GetType("System.String"));
				dtnew.Columns.Add("CodeID",Type.GetType("System.String"));
				dtnew.Columns.Add("TypeName",Type.GetType("System.String"));
				dtnew.Columns.Add("DefaultDisplayTemplate",Type.GetType("System.String"));
				dtnew.Columns.Add("DisplayTemplateName",Type.GetType("System.String"));
				dtnew.Columns.Add("DisplayTemplateID",Type.GetType("System.String"));
				dtnew.Columns.Add("DisplayTemplateIDs",Type.GetType("System.String"));
				for(int i = 0;i<dt.Rows.Count;i++)
				{
					// A row is emitted at the last row of each run of equal TemplateID, found by
					// comparing with the next row. Rows T1, T1, T2 emit at index 1 and index 2,
					// giving two rows. Unsorted input would split one template into several rows.
					if(i==dt.Rows.Count-1)
					{
						DataRow dr = dtnew.NewRow();
						dr["TemplateID"] = dt.Rows[i]["TemplateID"];
						dr["TemplateName"] = dt.Rows[i]["TemplateName"];
						dr["TemplateDesc"] = dt.Rows[i]["TemplateDesc"];
						dr["GroupID"] = dt.Rows[i]["GroupID"];
						dr["CodeID"] = dt.Rows[i]["CodeID"];
						
						dr["TypeName"] = dt.Rows[i]["TypeName"];
						dr["CDate"] = dt.Rows[i]["CDate"];
						dtnew.Rows.Add(dr);
					}
					else
					{
						if(dt.Rows[i]["TemplateID"].ToString()!=dt.Rows[i+1]["TemplateID"].ToString())
						{
							DataRow dr = dtnew.NewRow();
							dr["TemplateID"] = dt.Rows[i]["TemplateID"];
							dr["TemplateName"] = dt.Rows[i]["TemplateName"];
							dr["TemplateDesc"] = dt.Rows[i]["TemplateDesc"];
							dr["GroupID"] = dt.Rows[i]["GroupID"];
							dr["CodeID"] = dt.Rows[i]["CodeID"];
							dr["TypeName"] = dt.Rows[i]["TypeName"];
							dr["CDate"] = dt.Rows[i]["CDate"];
							dtnew.Rows.Add(dr);
						}
                   }
                
				}
				for(int i = 0;i<dtnew.Rows.Count;i++)
				{
					string DisplayTemplateIDs = "";
					string DisplayTemplateNames = "";
					string TempName="";
				 	// Collects every joined row of this template with DataTable.Select, whose
				 	// filter quotes the id text.
				 	DataRow[] Rows = dt.Select("TemplateID='"+dtnew.Rows[i]["TemplateID"].ToString()+"'");
					if(Rows.Length>0)
					{
						for(int j = 0;j<Rows.Length;j++)
						{
							// IsDefault is compared as the text true. The last default row found
							// names DefaultDisplayTemplate; when there is none, that column is
							// left unset.
							if(Rows[j]["IsDefault"].ToString().ToLower()=="true")
							{
								TempName = Rows[j]["DisplayTemplateName"].ToString();
							}
							DisplayTemplateIDs += Rows[j]["DisplayTemplateID"].ToString();
							DisplayTemplateNames += Rows[j]["DisplayTemplateName"].ToString();

							// Each id and name gets a trailing slash, which is trimmed after the
							// loop: display ids d1 and d2 give d1/d2 in DisplayTemplateIDs, while
							// DisplayTemplateName gets the names joined the same way.
							DisplayTemplateIDs += "/";
							DisplayTemplateNames += "/";
						}	
						dtnew.Rows[i]["DisplayTemplateIDs"] = DisplayTemplateIDs.TrimEnd(new char[]{'/'});
						dtnew.Rows[i]["DisplayTemplateName"] = DisplayTemplateNames.TrimEnd(new char[]{'/'});
						if(TempName!="")
						{
							dtnew.Rows[i]["DefaultDisplayTemplate"]=TempName;
						}
                    
					}
                
				}	
				return dtnew;
			}
			else
				return dt;
		}
		#endregion
		#endregion
	}



}
