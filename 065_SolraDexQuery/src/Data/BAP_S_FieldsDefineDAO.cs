/*
 * Data access for BAP_S_FieldsDefine. NHibernate sessions handle entity queries and transactional
 * writes, while DataSource raw SQL returns DataTables and scalar values. Each method opens and
 * closes its own session in the shared session field, and write methods close it again in finally
 * if an error left it open. Text placed inside quoted SQL literals goes through EscapeSql, and
 * sort text goes through CheckSort. Two lookups resolve the display template for a query template
 * in three steps: the default relation, then any relation, then the first display template of the
 * template's group.
 */
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using log4net;
using NHibernate;
namespace SolraDex.Query.Data
{
	/////////////////////////////////////////
	//用途： BAP_S_FieldsDefine（字段定义信息表）的DAO类
	//过程用途：实现对数据库中BAP_S_FieldsDefine表的增删改查逻辑
	//开发版本号：5.000
	//日期：2011-6-1
	////////////////////////////////////////
	public class BAP_S_FieldsDefineDAO
	{
		/// <summary>
		/// Created once in the constructor and used by every method to open a short-lived session.
		/// </summary>
		private ISessionFactory factory;
		private ISession session;

		public BAP_S_FieldsDefineDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Doubling each single quote lets a value sit inside a quoted SQL literal, so it's becomes
		/// it''s. Null is returned unchanged, and string concatenation then treats it as empty.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// One sort item: a column made of word characters, dots or brackets, optionally followed
		/// by asc or desc.
		/// </summary>
		private const string SortItem = @"[\w.\[\]]+(\s+(asc|desc))?";

		private static string CheckSort(string sort, bool withClause)
		{
			// With withClause true the text must start with order by, as in "order by TblCod desc,
			// FldCod"; with false it must be the bare list, as in "TblCod desc". Matching ignores
			// case, and a null or non-matching sort throws ArgumentException.
			string pattern = @"^\s*" + (withClause ? @"order\s+by\s+" : "") + SortItem + @"(\s*,\s*" + SortItem + @")*\s*$";
			if (sort == null || !Regex.IsMatch(sort, pattern, RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return sort;
		}

		private static string QuoteIdList(string idArray)
		{
			// Each comma-separated id is trimmed of spaces and surrounding quotes, has its inner
			// quotes doubled, and is rewrapped in single quotes, so " a, 'b' " becomes 'a','b'. No
			// Guid check is made here.
			string[] ids = idArray.Split(',');
			for (int i = 0; i < ids.Length; i++)
				ids[i] = "'" + EscapeSql(ids[i].Trim().Trim('\'')) + "'";
			return string.Join(",", ids);
		}

		/// <summary>
		/// 返回BAP_S_FieldsDefine表中所有记录
		/// </summary>
		/// <returns></returns>
		public IList GetBAP_S_FieldsDefine()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_S_FieldsDefine");
			session.Close();
			return list;
		}

		/// <summary>
		/// 返回BAP_S_FieldsDefine表中所有记录
		/// </summary>
		public DataTable GetBAP_S_FieldsDefineTable()
		{
			DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_S_FieldsDefine");

			return dt;
		}
		/// <summary>
		/// 根据查询模板ID获得展现模板ID（先看是否有默认，若无，则取该模板的第一条记录）
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		public string GetBAP_QUERY_DISPLAY_TEMPLATEID(string[] ids)
		{
			// Only the first element is used. An empty array throws IndexOutOfRangeException, and
			// an empty first id returns an empty string at once.
			string id = ids[0];
			if (id == "") return "";
			//默认配置
			string dispTemplateID = DataSource.ExecuteScalar("Select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where IsDefault=1 and TemplateID='" + EscapeSql(id) + "'") + "";
			// Second step: no relation is flagged as default, so take any relation for this
			// template.
			if (dispTemplateID == string.Empty)
			{
				//非默认展现模板
				dispTemplateID = DataSource.ExecuteScalar("Select top 1 DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where  TemplateID='" + EscapeSql(id) + "'") + "";
			}

			// Third step: the template has no relation at all, so use the first display template
			// in the template's group, or in group "A" when the template has no group. An empty
			// string comes back if that also finds nothing.
			if (dispTemplateID == string.Empty)
			{
				string groupID = DataSource.ExecuteScalar("Select groupid  from BAP_QUERY_TEMPLATE where  TemplateID='" + EscapeSql(id) + "'") + "";
				if (groupID == string.Empty)
				{
					//默认配置与非默认配置中没有找到
					groupID = "A";
				}
				dispTemplateID = DataSource.ExecuteScalar("Select top 1 DisplayTemplateID  FROM BAP_QUERY_DISPLAY_TEMPLATE where  GroupID='" + EscapeSql(groupID) + "'") + "";

			}

			return dispTemplateID;
		}
		/// <summary>
		/// 根据TblCod取得对应的对象列表;
		/// </summary>
		/// <param name="tblcod"></param>
		/// <returns>BAP_S_FieldsDefine实例数组;</returns>
		public IList GetBAP_S_FieldsDefine_By_TblCod(string tblcod)
		{
			session = factory.OpenSession();
							// The table code is bound as a parameter. When nothing matches, the
							// result is an empty list, whereas GetBAP_S_FieldsDefine_by_tblcod
							// returns null in that case.
							IList list = session.Find("from BAP_S_FieldsDefine where TblCod=?  order by TblCod ", tblcod, NHibernateUtil.String);
			session.Close();
			return list;
		}
		public DataTable GetBAP_QUERY_QUERYTEMPLATE_By_TblCod11()
		{
			string sql = "SELECT * FROM BAP_S_FieldsDefine order by tblcod";
			DataTable dt = DataSource.ExecuteQuery(sql);
			return dt;
		}
		public DataTable GetTables()
		{
			// Returns the field rows with the tabledsc column from s_infsetdefine added, ordered
			// by table code.
			DataTable dt = DataSource.ExecuteQuery("SELECT a.*, b.tabledsc FROM BAP_S_FieldsDefine a,s_infsetdefine b where a.tblcod in (select distinct b.tblcod  from s_infsetdefine) order by a.tblcod");

			return dt;
		}
		/// <summary>
		/// 取得BAP_S_FieldsDefine的分页返回的对象
		/// </summary>
		/// <param name="pageno">当前页码</param>
		/// <param name="pagesize">每页数据项个数</param>
		/// <param name="total">共多少项数据</param>
		public IList GetPage(int pageno, int pagesize, ref int total)
		{
			DataTable dt;
			dt = DataSource.ExecuteQuery("SELECT * FROM BAP_S_FieldsDefine");

			total = dt.Rows.Count;
			IList list = new ArrayList(pagesize);
			// Zero-based paging over the full table in memory: pageno 0 with pagesize 25 copies
			// rows 0 to 24, and total always holds the full row count.
			for(int i= pageno*pagesize; i< (pageno*pagesize+pagesize)&&i<total; i++)
			{
				list.Add(dt.Rows[i]);
			}

			return list;
		}
		/// <summary>
		/// 取得BAP_S_FieldsDefine的分页结果集
		/// </summary>
		/// <param name="pageno">当前页码</param>
		/// <param name="pagesize">每页数据项个数</param>
		/// <param name="total">共多少项数据</param>
		/// <param name="orderby">排序字段</param>
		public IList GetPageBAP_S_FieldsDefineSort(int pageno, int pagesize, ref int total, string orderby)
		{
			DataTable dt;
			// order by is already written here, so CheckSort is called with withClause false and
			// accepts only a bare column list; invalid text throws before the query runs.
			dt = DataSource.ExecuteQuery("SELECT * FROM BAP_S_FieldsDefine order by "+ CheckSort(orderby, false));

			total = dt.Rows.Count;
			IList list = new ArrayList(pagesize);
			for(int i= pageno*pagesize; i< (pageno*pagesize+pagesize)&&i<total; i++)
			{
				list.Add(dt.Rows[i]);
			}

			return list;
		}
		/// <summary>
		/// 返回指定的BAP_S_FieldsDefine对象;
		/// </summary>
		/// <param name="id">根据dao类中配置的IdKey构成的字符串</param>
		/// <returns>BAP_S_FieldsDefine 对象</returns>
		public BAP_S_FieldsDefine GetBAP_S_FieldsDefine(string id)
		{
		  return GetBAP_S_FieldsDefine(new Guid(id));
		}

		/// <summary>
		/// 根据TblCod返回BAP_S_FieldsDefine对象列表;
		/// </summary>
		/// <param name="TblCod">表名</param>
		/// <returns>BAP_S_FieldsDefine 对象列表</returns>
	   	public IList GetBAP_S_FieldsDefine_by_tblcod(string TblCod)
		{

			session = factory.OpenSession();
			IList list = session.Find("from BAP_S_FieldsDefine  where TblCod=? order by TblCod", TblCod, NHibernateUtil.String);
			session.Close();
			// Returns null rather than an empty list when no row matches, so callers must check
			// for null.
			if(list.Count >0) return list;
			return null;
		}
		/// <summary>
		/// Runs the same three-step display template lookup as GetBAP_QUERY_DISPLAY_TEMPLATEID, but
		/// takes a single id. It returns the DisplayTemplateID it finds, or an empty string when id
		/// is empty or no step finds one.
		/// </summary>
		public string GetBAP_QUERY_DISPLAY_TblCod(string id)
		{
			if (id == "") return "";
			//默认配置
			string dispTemplateID = DataSource.ExecuteScalar("Select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where IsDefault=1 and TemplateID='" + EscapeSql(id) + "'") + "";
			if (dispTemplateID == string.Empty)
			{
				//非默认展现模板
				dispTemplateID = DataSource.ExecuteScalar("Select top 1 DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where  TemplateID='" + EscapeSql(id) + "'") + "";
			}

			if (dispTemplateID == string.Empty)
			{
				string groupID = DataSource.ExecuteScalar("Select groupid  from BAP_QUERY_TEMPLATE where  TemplateID='" + EscapeSql(id) + "'") + "";
				if (groupID == string.Empty)
				{
					//默认配置与非默认配置中没有找到
					groupID = "A";
				}
				dispTemplateID = DataSource.ExecuteScalar("Select top 1 DisplayTemplateID  FROM BAP_QUERY_DISPLAY_TEMPLATE where  GroupID='" + EscapeSql(groupID) + "'") + "";

			}

			return dispTemplateID;

		}
		public BAP_S_FieldsDefine GetBAP_S_FieldsDefine(Guid id)
		{
			session = factory.OpenSession();
			// The Guid text holds only hex digits and hyphens, so it is quoted directly. The first
			// match is returned, or null when there is none.
			IList list = session.Find("from BAP_S_FieldsDefine d where d.ID='"+id.ToString()+"'");
			session.Close();
			if(list.Count >0) return (BAP_S_FieldsDefine)list[0];

			return null;
		}
		/// <summary>
		/// 根据输入的BAP_S_FieldsDefine对象实例更新数据库中的记录
		/// </summary>
		/// <param name="table">BAP_S_FieldsDefine 类型的对象</param>
		/// <param name="id">指定的IDKey</param>
		/// <returns>更新后的BAP_S_FieldsDefine 对象</returns>
		public BAP_S_FieldsDefine Update(BAP_S_FieldsDefine table, Guid id)
		{
			// Cleared so the finally block sees null if OpenSession itself throws.
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The object is attached under the given id and written when the transaction
				// commits.
				session.Update(table, id);
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally {
				// The normal path already closed the session, so this close only acts after an
				// exception.
				if (session !=null && session.IsOpen)
					session.Close();
			}
			return table;
		}

		/// <summary>
		/// 根据输入的BAP_S_FieldsDefine对象实例更新数据库中的记录
		/// </summary>
		/// <param name="table">BAP_S_FieldsDefine 类型的对象</param>
		/// <param name="id">字符串类型指定的IDKey, 序列用“|”隔开</param>
		/// <returns>更新后的BAP_S_FieldsDefine 对象</returns>
		public BAP_S_FieldsDefine Update(BAP_S_FieldsDefine table, string id)
		{
			return Update(table,new Guid(id));
		}
		/// <summary>
		/// 删除与指定id匹配的 BAP_S_FieldsDefine实例
		/// </summary>
		/// <param name="id">字符串类型指定的IDKey,若是输入Entry序列用“|”隔开, </param>
		public void Delete(string id)
		{
			session = null;
			ITransaction  ts =null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The id is bound as a string parameter without being parsed as a Guid.
				session.Delete("from BAP_S_FieldsDefine where ID = ?", id, NHibernateUtil.String);
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally {
				if (session !=null && session.IsOpen)
					session.Close();
			}
		}
		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction  ts =null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Every quoted id goes into one IN clause in one transaction, so all matching rows
				// are deleted together or none are committed.
				session.Delete("from BAP_S_FieldsDefine where ID in ("+ QuoteIdList(idArray) +")");
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally {
				if (session !=null && session.IsOpen)
					session.Close();
			}
		}
		public IList GetBAP_S_FieldsDefineSort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// A null or empty sort loads every row unsorted. Otherwise the text must be a full
			// clause that CheckSort accepts, such as "order by FldCod".
			if((orderby??"") !="")
				list = session.Find("from BAP_S_FieldsDefine "+ CheckSort(orderby, true));
			else
				list = session.Find("from BAP_S_FieldsDefine");
			session.Close();
			return list;
		}
		/// <summary>
		/// 在数据库中增加一条记录
		/// </summary>
		/// <param name="table">BAP_S_FieldsDefine类型的对象</param>
		/// <returns>BAP_S_FieldsDefine对象</returns>
		public BAP_S_FieldsDefine Save(BAP_S_FieldsDefine table)
		{
			session = null;
			ITransaction  ts =null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The same instance that was passed in is returned once the commit succeeds.
				session.Save(table);
				ts.Commit();
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally{
				if (session !=null && session.IsOpen)
					session.Close();
			}
			return table;
		}

	}
}
