/*
 * Loads, stores and deletes template-to-display-template links through NHibernate, and answers
 * lookups against the template and display-template tables with raw SQL through DataSource. Read
 * methods return entity lists or DataTable rows; write methods open a session, run one transaction
 * and commit it. Lookup methods take string ids, double any single quotes through EscapeLiteral
 * before embedding them, and return "" for an empty id or an empty result. The session field is
 * reassigned by every method and closed before the method returns on the normal path, so nothing
 * carries over between calls.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;
namespace SolraDex.Query.Data
{
	#region BAP_QUERY_TEMPLATE_RELATIONDAO类
	/// <summary>
	/// BAP_QUERY_TEMPLATE_RELATION数据访问实现类
	/// </summary>
	public class BAP_QUERY_TEMPLATE_RELATIONDAO
	{
		#region BAP_QUERY_TEMPLATE_RELATIONDAO成员变量
		/// <summary>
		/// Obtained once in the constructor; each method opens its own session from it.
		/// </summary>
		NHibernate.ISessionFactory factory ;
		NHibernate.ISession session;
		#endregion
		#region BAP_QUERY_TEMPLATE_RELATIONDAO构造函数
		public BAP_QUERY_TEMPLATE_RELATIONDAO()
		{
			factory= DataSource.GetSessionFactory();
		}
		#endregion

		#region BAP_QUERY_TEMPLATE_RELATIONDAO取得记录的方法
		/// <summary>
		/// GetBAP_QUERY_TEMPLATE_RELATION -- 取得所有记录
		/// </summary>
		/// <returns>IList</returns>
		public IList GetBAP_QUERY_TEMPLATE_RELATION()
		{
			session = factory.OpenSession();   
			IList lstBAP_QUERY_TEMPLATE_RELATION = session.Find("from BAP_QUERY_TEMPLATE_RELATION");  
			session.Close();
			return lstBAP_QUERY_TEMPLATE_RELATION;
		}
		/// <summary>
		/// GetBAP_QUERY_TEMPLATE_RELATIONTable - 取得所有记录
		/// </summary>
		/// <returns>DataTable</returns>
		public DataTable GetBAP_QUERY_TEMPLATE_RELATIONTable()
		{
			string sSQL = "SELECT * FROM BAP_QUERY_TEMPLATE_RELATION";
			return DataSource.ExecuteQuery(sSQL);
		}

		/// <summary>
		/// GetPage - 分页取得记录
		/// </summary>
		/// <param name="pageno">页号，从0开始</param>
		/// <param name="pagesize">每页记录数</param>
		/// <param name="total">总记录数</param>
		/// <returns>IList</returns>
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dtBAP_QUERY_TEMPLATE_RELATION;
			string sSQL = "SELECT * FROM BAP_QUERY_TEMPLATE_RELATION";
			dtBAP_QUERY_TEMPLATE_RELATION = DataSource.ExecuteQuery(sSQL);
			// The full table is read and total gets its row count. Rows from pageno*pagesize up
			// to, but not including, (pageno+1)*pagesize are copied, clipped at total; pageno 0
			// with pagesize 20 gives rows 0 to 19. The list holds DataRow objects.
			total=dtBAP_QUERY_TEMPLATE_RELATION.Rows.Count;
			IList list=new ArrayList(pagesize);
			for(int i=pageno*pagesize;((i<(pageno*pagesize)+pagesize) && (i<total));i++)
			{
				list.Add(dtBAP_QUERY_TEMPLATE_RELATION.Rows[i]);
			}
			
			return list;
		}
		public IList GetPageBAP_QUERY_TEMPLATE_RELATIONSort(int pageno,int pagesize,ref int total, string orderby)
		{
			// Only word characters, whitespace, commas and dots are accepted, because orderby is
			// concatenated after order by; anything else throws ArgumentException.
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			DataTable dtBAP_QUERY_TEMPLATE_RELATION;
			string sSQL = "SELECT * FROM BAP_QUERY_TEMPLATE_RELATION order by "+orderby;
			dtBAP_QUERY_TEMPLATE_RELATION = DataSource.ExecuteQuery(sSQL);
			total=dtBAP_QUERY_TEMPLATE_RELATION.Rows.Count;
			IList list=new ArrayList(pagesize);
			for(int i=pageno*pagesize;((i<(pageno*pagesize)+pagesize) && (i<total));i++)
			{
				list.Add(dtBAP_QUERY_TEMPLATE_RELATION.Rows[i]);
			}
			
			return list;
		}

		/// <summary>
		/// GetBAP_QUERY_TEMPLATE_RELATION - 取得单条记录
		/// </summary>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATE_RELATION</returns>
		public BAP_QUERY_TEMPLATE_RELATION GetBAP_QUERY_TEMPLATE_RELATION(string id)
		{
			return this.GetBAP_QUERY_TEMPLATE_RELATION(new Guid(id));
		}
		/// <summary>
		/// GetBAP_QUERY_TEMPLATE_RELATION - 取得单条记录
		/// </summary>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATE_RELATION</returns>
		public BAP_QUERY_TEMPLATE_RELATION GetBAP_QUERY_TEMPLATE_RELATION(Guid id)
		{
			session = factory.OpenSession();   
			// A Guid's string form holds only hex digits and hyphens, so it is quoted directly;
			// the first match is returned, or null if there is none.
			IList lstBAP_QUERY_TEMPLATE_RELATION = session.Find("from BAP_QUERY_TEMPLATE_RELATION d where d.RelationID='"+id.ToString()+"'");  
			session.Close();
			if (lstBAP_QUERY_TEMPLATE_RELATION.Count>0)
			   	  return (BAP_QUERY_TEMPLATE_RELATION)lstBAP_QUERY_TEMPLATE_RELATION[0];
			else
				   return null;
		}
		#endregion

		#region BAP_QUERY_TEMPLATE_RELATIONDAO更新表中记录
		/// <summary>
		/// Update - 更新一条BAP_QUERY_TEMPLATE_RELATION记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATE_RELATION - 需要更新的数据值对象</param>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATE_RELATION 修改后值的实体对象</returns>
		public BAP_QUERY_TEMPLATE_RELATION Update(BAP_QUERY_TEMPLATE_RELATION table,Guid id)
		{
			session = null;
            ITransaction tx = null;
		   try
			{
			    session = factory.OpenSession();
			    tx = session.BeginTransaction();
			    // Writes table's fields to the row with the given key and returns the same object
			    // it was given.
			    session.Update(table,id);
			    tx.Commit();
				session.Close();
			}
				catch(Exception ex)
			{			
                throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		/// <summary>
		/// Update - 更新一条BAP_QUERY_TEMPLATE_RELATION记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATE_RELATION - 需要更新的数据值对象</param>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATE_RELATION 修改后值的实体对象</returns>
		public BAP_QUERY_TEMPLATE_RELATION Update(BAP_QUERY_TEMPLATE_RELATION table,string id)
		{
			// new Guid throws FormatException for a malformed id before any session is opened.
			return this.Update(table,new Guid(id));
		}
		#endregion
		
		#region 从BAP_QUERY_TEMPLATE中获得TemplateID名称
		/// <summary>
		/// 从BAP_QUERY_TEMPLATE中获得TemplateID名称
		/// </summary>
		/// <param name="id">TemplateID的值</param>
		/// <returns>TemplateID的名称</returns>
		public string GetTemplateIDName(string id)
		{
			if((id ?? "") == "")return "";
			// Selects TemplateID itself, so the result is the id handed back when the template
			// exists; a null or DBNull scalar becomes "" through the concatenation.
			return ""+DataSource.ExecuteScalar("Select TemplateID from BAP_QUERY_TEMPLATE Where TemplateID='"+EscapeLiteral(id)+"'");
		}
		/// <summary>
		/// Doubles single quotes so the value stays a single SQL string literal, e.g. O'Brien
		/// becomes O''Brien; null becomes "".
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return (value ?? "").Replace("'", "''");
		}
		/// <summary>
		/// 外键参照TemplateID的值对：值，名称
		/// </summary>
		/// <returns>外键TemplateID值对名称数组</returns>
		public object[] GetFkTemplateIDPair()
		{
			// Both columns are TemplateID, so the value and caption lists come out identical. They
			// are parallel: entry i of one pairs with entry i of the other.
			string sSQL = "Select TemplateID,TemplateID from BAP_QUERY_TEMPLATE";
			DataTable dt = DataSource.ExecuteQuery(sSQL);
			IList Values = new ArrayList();
			IList Captions = new ArrayList();
			foreach (DataRow dtRow in dt.Rows)
			{
				Values.Add(dtRow[0]);
				Captions.Add(dtRow[1]);
			}
			// Returned as a two-element array, with the value list first and the caption list
			// second.
			return new object[]{Values, Captions};
		}
		#endregion
		#region 从BAP_QUERY_TEMPLATE_RELATION中获得DefaultDisplayTemplateID名称
		/// <summary>
		/// 从BAP_QUERY_TEMPLATE_RELATION中获得默认的DisplayTemplateID
		/// </summary>
		/// <param name="id">TemplateID的值</param>
		/// <returns>默认的DisplayTemplateID</returns>
		public string GetDefaultDisplayTemplateID(string id)
		{
            if (id == "") return "";
            // Returns the DisplayTemplateID of the link marked IsDefault=1 for the template, or ""
            // when none is marked.
            string strResult = "" + DataSource.ExecuteScalar("Select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where IsDefault=1 and TemplateID='" + EscapeLiteral(id) + "'");
			return strResult;
		}
		#endregion
		#region 从BAP_QUERY_DISPLAY_TEMPLATE中获得DisplayTemplateName名称
		/// <summary>
		/// 从BAP_QUERY_DISPLAY_TEMPLATE中获得DisplayTemplateName名称
		/// </summary>
		/// <param name="id">DisplayTemplateID的值</param>
		/// <returns>DisplayTemplateName的名称</returns>
		public string GetDisplayTemplateIDName(string id)
		{
			if((id ?? "") == "")return "";
			// Returns the display template's name rather than its id, unlike GetTemplateIDName.
			return ""+DataSource.ExecuteScalar("Select DisplayTemplateName from BAP_QUERY_DISPLAY_TEMPLATE Where DisplayTemplateID='"+EscapeLiteral(id)+"'");
		}
		/// <summary>
		/// 外键参照DisplayTemplateID的值对：值，名称
		/// </summary>
		/// <returns>外键DisplayTemplateID值对名称数组</returns>
		public object[] GetFkDisplayTemplateIDPair()
		{
			// As in GetFkTemplateIDPair, values and captions both come from DisplayTemplateID and
			// are index-aligned.
			string sSQL = "Select DisplayTemplateID,DisplayTemplateID from BAP_QUERY_DISPLAY_TEMPLATE";
			DataTable dt = DataSource.ExecuteQuery(sSQL);
			IList Values = new ArrayList();
			IList Captions = new ArrayList();
			foreach (DataRow dtRow in dt.Rows)
			{
				Values.Add(dtRow[0]);
				Captions.Add(dtRow[1]);
			}
			return new object[]{Values, Captions};
		}
		#endregion
		#region BAP_QUERY_TEMPLATE_RELATIONDAO删除表中记录
		/// <summary>
		/// Delete - 删除一条BAP_QUERY_TEMPLATE_RELATION记录
		/// </summary>
		/// <param name="id">待删除记录的主键</param>
		public void Delete(string id)
		{
			session = null;
            ITransaction tx = null;
			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				// The key is bound as a string parameter, and a null id is bound as an empty
				// string.
				session.Delete("from BAP_QUERY_TEMPLATE_RELATION where RelationID =?", id ?? "", NHibernateUtil.String);
				tx.Commit();
				session.Close();
			}
			catch(Exception ex)
			{
                throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		/// <summary>
		/// DeletebyTempId - 删除指定模板的所有BAP_QUERY_TEMPLATE_RELATION记录
		/// </summary>
		/// <param name="id">模板ID</param>
		public void DeletebyTempId(string id)
		{
			session = null;
			ITransaction tx = null;
			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				// The template id is bound as a string parameter; every link of that template is
				// removed in one transaction.
				session.Delete("from BAP_QUERY_TEMPLATE_RELATION where TemplateID =?", id ?? "", NHibernateUtil.String);
				tx.Commit();
				session.Close();
			}
			catch(Exception ex)
			{
				// Rolls the transaction back before rethrowing, so a failed delete commits no
				// partial change.
				tx.Rollback();
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		/// <summary>
		/// DeleteArray - 删除一组BAP_QUERY_TEMPLATE_RELATION记录
		/// </summary>
		/// <param name="idArray">待删除记录的主键列表，以逗号分隔</param>
		public void DeleteArray(string idArray)
		{
			session = null;
            ITransaction tx = null;
			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				// A null list is treated as empty, which gives one empty id. Each entry is trimmed
				// of whitespace and single quotes and bound separately, so "'a','b'" deletes keys
				// a and b through "in (?,?)".
				string[] ids = (idArray ?? "").Split(',');
				string marks = "";
				object[] values = new object[ids.Length];
				NHibernate.Type.IType[] types = new NHibernate.Type.IType[ids.Length];
				for (int i = 0; i < ids.Length; i++)
				{
					marks += (i == 0 ? "?" : ",?");
					values[i] = ids[i].Trim().Trim('\'');
					types[i] = NHibernateUtil.String;
				}
				session.Delete("from BAP_QUERY_TEMPLATE_RELATION where RelationID in ("+marks+")", values, types);
				tx.Commit();
				session.Close();
			}
			catch(Exception ex)
			{
                throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		#endregion

		#region BAP_QUERY_TEMPLATE_RELATIONDAO取得排序后多行记录集合体
		/// <summary>
		/// GetBAP_QUERY_TEMPLATE_RELATIONSort - 取得排序后多行记录集合体
		/// </summary>
		/// <param name="orderby">String 排序条件</param>
		/// <returns>IList</returns>
		public IList GetBAP_QUERY_TEMPLATE_RELATIONSort(string orderby)
		{
			 if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			 session = factory.OpenSession();
			 IList li;
			 // orderby is appended straight after the entity name, so a non-empty value must
			 // include its own order by keyword; empty or null returns all links unsorted.
			 if((orderby ?? "")!="")
			    li=session.Find("from BAP_QUERY_TEMPLATE_RELATION "+orderby);
			 else
				 li=session.Find("from BAP_QUERY_TEMPLATE_RELATION");
			
			 session.Close();
			 return li;
		}
		#endregion

        #region BAP_QUERY_TEMPLATE_RELATIONDAO向数据库中插入一条新纪录
		/// <summary>
		/// Save - 向数据库中插入一条新纪录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATE_RELATION.实体对象</param>
		/// <returns>BAP_QUERY_TEMPLATE_RELATION.实体对象</returns>
		public BAP_QUERY_TEMPLATE_RELATION Save(BAP_QUERY_TEMPLATE_RELATION table)
		{
		    session = null;
		    ITransaction tx = null;
		    try
		    {
			    session = factory.OpenSession();
			    tx = session.BeginTransaction();
				session.Save(table);
			    tx.Commit();
				session.Close();

		    }
		    catch(Exception ex)
		    {			
					throw ex;
		    }
		    finally
		    {
			    if (session != null && session.IsOpen)
					    session.Close();
		    }
		    return table;
        }
		#endregion
	}
	#endregion
}
