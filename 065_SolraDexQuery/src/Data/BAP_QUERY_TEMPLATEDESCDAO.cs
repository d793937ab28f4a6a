/*
 * Loads and stores template condition rows through NHibernate, plus a few raw SQL reads through
 * DataSource. Reads return entity lists or, for the table and paging methods, DataTable rows;
 * writes each open a session, run one transaction and commit it. The session field is reassigned
 * by every method and closed before the method returns on the normal path, so no session is kept
 * between calls. Deletes target one key, a comma-separated key list, a whole template, or pairs of
 * table and field codes.
 */
using System;
using System.Data;
using System.Collections;
using NHibernate;
using NHibernate.Type;
namespace SolraDex.Query.Data
{
	#region BAP_QUERY_TEMPLATEDESCDAO类
	/// <summary>
	/// BAP_QUERY_TEMPLATEDESC数据访问实现类
	/// </summary>
	public class BAP_QUERY_TEMPLATEDESCDAO
	{
		#region BAP_QUERY_TEMPLATEDESCDAO成员变量
		/// <summary>
		/// Obtained once in the constructor and used by each method to open a fresh session.
		/// </summary>
		NHibernate.ISessionFactory factory ;
		NHibernate.ISession session;
		#endregion
		#region BAP_QUERY_TEMPLATEDESCDAO构造函数
		public BAP_QUERY_TEMPLATEDESCDAO()
		{
			factory= DataSource.GetSessionFactory();
		}
		#endregion

		#region BAP_QUERY_TEMPLATEDESCDAO取得记录的方法
		/// <summary>
		/// GetByTemplateID - 取得指定模板的所有条件记录，按ItemID排序
		/// </summary>
		/// <param name="templateID">模板ID</param>
		/// <returns>IList</returns>
		public IList GetByTemplateID(string templateID)
		{
			session = factory.OpenSession();   
			// The template id is bound as a string parameter, and ordering by ItemID returns the
			// conditions in item order.
			IList lstBAP_QUERY_TEMPLATEDESC = session.Find("from BAP_QUERY_TEMPLATEDESC where TemplateID=? order by ItemID ", templateID ?? "", NHibernateUtil.String);  
			session.Close();
			return lstBAP_QUERY_TEMPLATEDESC;
		}

		/// <summary>
		/// GetBAP_QUERY_TEMPLATEDESC -- 取得所有记录
		/// </summary>
		/// <returns>IList</returns>
		public IList GetBAP_QUERY_TEMPLATEDESC()
		{
			session = factory.OpenSession();   
			IList lstBAP_QUERY_TEMPLATEDESC = session.Find("from BAP_QUERY_TEMPLATEDESC");  
			session.Close();
			return lstBAP_QUERY_TEMPLATEDESC;
		}
		/// <summary>
		/// GetBAP_QUERY_TEMPLATEDESCTable - 取得前100条记录
		/// </summary>
		/// <returns>DataTable</returns>
		public DataTable GetBAP_QUERY_TEMPLATEDESCTable()
		{
			// Returns at most 100 rows; with no order by, their order is not specified.
			string sSQL = "SELECT TOP 100 * FROM BAP_QUERY_TEMPLATEDESC";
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
			DataTable dtBAP_QUERY_TEMPLATEDESC;
			string sSQL = "SELECT * FROM BAP_QUERY_TEMPLATEDESC";
			dtBAP_QUERY_TEMPLATEDESC = DataSource.ExecuteQuery(sSQL);
			// The whole table is read and total gets its full row count, then only the requested
			// slice is copied. Example: pageno 2 with pagesize 10 copies rows 20 to 29, or fewer
			// if total is below 30, and a page past the end yields an empty list. The list holds
			// DataRow objects, not entities.
			total=dtBAP_QUERY_TEMPLATEDESC.Rows.Count;
			IList list=new ArrayList(pagesize);
			for(int i=pageno*pagesize;((i<(pageno*pagesize)+pagesize) && (i<total));i++)
			{
				list.Add(dtBAP_QUERY_TEMPLATEDESC.Rows[i]);
			}
			
			return list;
		}
		public IList GetPageBAP_QUERY_TEMPLATEDESCSort(int pageno,int pagesize,ref int total, string orderby)
		{
			// Only word characters, whitespace, commas and dots pass, because orderby is pasted
			// into the SQL text; anything else throws ArgumentException before any query runs.
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			DataTable dtBAP_QUERY_TEMPLATEDESC;
			string sSQL = "SELECT * FROM BAP_QUERY_TEMPLATEDESC order by "+orderby;
			dtBAP_QUERY_TEMPLATEDESC = DataSource.ExecuteQuery(sSQL);
			total=dtBAP_QUERY_TEMPLATEDESC.Rows.Count;
			IList list=new ArrayList(pagesize);
			for(int i=pageno*pagesize;((i<(pageno*pagesize)+pagesize) && (i<total));i++)
			{
				list.Add(dtBAP_QUERY_TEMPLATEDESC.Rows[i]);
			}
			
			return list;
		}

		/// <summary>
		/// GetBAP_QUERY_TEMPLATEDESC - 取得单条记录
		/// </summary>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATEDESC</returns>
		public BAP_QUERY_TEMPLATEDESC GetBAP_QUERY_TEMPLATEDESC(string id)
		{
			// new Guid throws FormatException when id is not a valid Guid string.
			return this.GetBAP_QUERY_TEMPLATEDESC(new Guid(id));
		}
		/// <summary>
		/// GetBAP_QUERY_TEMPLATEDESC - 取得单条记录
		/// </summary>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATEDESC</returns>
		public BAP_QUERY_TEMPLATEDESC GetBAP_QUERY_TEMPLATEDESC(Guid id)
		{
			session = factory.OpenSession();   
			IList lstBAP_QUERY_TEMPLATEDESC = session.Find("from BAP_QUERY_TEMPLATEDESC d where d.QuerySubID='"+id.ToString()+"'");  
			session.Close();
			// Returns the first match, or null when no row has that key.
			if (lstBAP_QUERY_TEMPLATEDESC.Count>0)
			   	  return (BAP_QUERY_TEMPLATEDESC)lstBAP_QUERY_TEMPLATEDESC[0];
			else
				   return null;
		}
		#endregion

		#region BAP_QUERY_TEMPLATEDESCDAO更新表中记录
		/// <summary>
		/// Update - 更新一条BAP_QUERY_TEMPLATEDESC记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATEDESC - 需要更新的数据值对象</param>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATEDESC 修改后值的实体对象</returns>
		public BAP_QUERY_TEMPLATEDESC Update(BAP_QUERY_TEMPLATEDESC table,Guid id)
		{
			session = null;
            ITransaction tx = null;
		   try
			{
			    session = factory.OpenSession();
			    tx = session.BeginTransaction();
			    // Writes table's fields to the row with the given key; the same object passed in
			    // is returned.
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
		/// Update - 更新一条BAP_QUERY_TEMPLATEDESC记录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATEDESC - 需要更新的数据值对象</param>
		/// <param name="id">主键</param>
		/// <returns>BAP_QUERY_TEMPLATEDESC 修改后值的实体对象</returns>
		public BAP_QUERY_TEMPLATEDESC Update(BAP_QUERY_TEMPLATEDESC table,string id)
		{
			return this.Update(table,new Guid(id));
		}
		#endregion

		#region BAP_QUERY_TEMPLATEDESCDAO删除表中记录
		/// <summary>
		/// Delete - 删除一条BAP_QUERY_TEMPLATEDESC记录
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
				session.Delete("from BAP_QUERY_TEMPLATEDESC where QuerySubID =?", id ?? "", NHibernateUtil.String);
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
		/// DeletebyTempId - 删除指定模板的所有BAP_QUERY_TEMPLATEDESC记录
		/// </summary>
		/// <param name="id">模板ID</param>
		public void DeletebyTempId(string id)
		{
			this.DeletebyTempId(new Guid(id));
		}
		/// <summary>
		/// DeletebyTempId - 删除指定模板的所有BAP_QUERY_TEMPLATEDESC记录
		/// </summary>
		/// <param name="id">模板ID</param>
		public void DeletebyTempId(Guid id)
		{
			session = null;
			ITransaction tx = null;
			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				// A Guid's string form holds only hex digits and hyphens, so it is placed inside
				// the quotes directly.
				session.Delete("from BAP_QUERY_TEMPLATEDESC where TemplateID ='"+id+"'");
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
		/// DeleteArray - 删除一组BAP_QUERY_TEMPLATEDESC记录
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
				// Each id is trimmed of whitespace and then of single quotes, and bound as its own
				// parameter; "'a', 'b'" becomes the values a and b with the placeholder list
				// "?,?".
				string[] ids = idArray.Split(',');
				object[] values = new object[ids.Length];
				IType[] types = new IType[ids.Length];
				string marks = "";
				for(int i=0;i<ids.Length;i++)
				{
					values[i] = ids[i].Trim().Trim('\'');
					types[i] = NHibernateUtil.String;
					marks += (i==0 ? "?" : ",?");
				}
				session.Delete("from BAP_QUERY_TEMPLATEDESC where QuerySubID in ("+marks+")", values, types);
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

		#region BAP_QUERY_TEMPLATEDESCDAO取得排序后多行记录集合体
		/// <summary>
		/// GetBAP_QUERY_TEMPLATEDESCSort - 取得排序后多行记录集合体
		/// </summary>
		/// <param name="orderby">String 排序条件</param>
		/// <returns>IList</returns>
		public IList GetBAP_QUERY_TEMPLATEDESCSort(string orderby)
		{
			 // orderby is appended directly after the entity name, so a non-empty value must carry
			 // its own order by keyword, e.g. "order by ItemID". An empty or null value selects
			 // all rows unsorted.
			 if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			 session = factory.OpenSession();
			 IList li;
			 if((orderby ?? "")!="")
			    li=session.Find("from BAP_QUERY_TEMPLATEDESC "+orderby);
			 else
				 li=session.Find("from BAP_QUERY_TEMPLATEDESC");
			
			 session.Close();
			 return li;
		}
		#endregion

         #region BAP_QUERY_TEMPLATEDESCDAO向数据库中插入一条新纪录
		/// <summary>
		/// Save - 向数据库中插入一条新纪录
		/// </summary>
		/// <param name="table">BAP_QUERY_TEMPLATEDESC.实体对象</param>
		/// <returns>BAP_QUERY_TEMPLATEDESC.实体对象</returns>
		public BAP_QUERY_TEMPLATEDESC Save(BAP_QUERY_TEMPLATEDESC table)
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

		#region 按表代码和字段代码删除条件记录
		/// <summary>
		/// 按表代码和字段代码删除BAP_QUERY_TEMPLATEDESC中的条件记录
		/// </summary>
		/// <param name="allTR">“表代码,字段代码”数组，从第二项开始处理</param>
		public void DeleteFieldById(string[] allTR)
		{
			
			session = null;
			ITransaction tx = null;
 			string allTr="";
			string tcolName="";
 			string ttblCode="";
			try
			{
				session = factory.OpenSession();
				tx = session.BeginTransaction();
				// Index 0 of allTR is skipped. Each later entry is "tableCode,fieldCode", bound as
				// two parameters; an entry without a comma makes strS[1] throw, and the commit is
				// not reached. All deletes share one transaction, committed once after the loop.
				for(int i=1;i<allTR.Length;i++)
				{
					allTr = allTR[i].ToString();
					string[]strS=allTr.Split(',');
					ttblCode=strS[0].ToString();
					tcolName=strS[1].ToString();
					
					session.Delete("From BAP_QUERY_TEMPLATEDESC WHERE TblCod =? AND FldCod=?", new object[]{ttblCode, tcolName}, new IType[]{NHibernateUtil.String, NHibernateUtil.String});
				}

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
        
		#region 获取指定的系统信息集定义
		/// <summary>
		/// 取得系统信息集定义列表
		/// </summary>
		/// <param name="templateId">模版ID</param>
		/// <returns>信息集列表</returns>
		public IList Gets_InfSet_DefineByTemplateId(string templateId)
		{
			return new ArrayList();
		}
		#endregion
	}
	#endregion
}
