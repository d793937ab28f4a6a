/*
 * Loads, saves, updates and deletes BAP_QUERY_TEMPLATEDESC rows, mostly through NHibernate
 * sessions from the factory that DataSource provides. The table and paging methods use
 * DataSource.ExecuteQuery and return DataRow objects instead of entities. Each method opens its
 * own session and closes it before returning. Writes run inside a transaction that is committed
 * before the close, and a finally block closes the session if an exception left it open. Text
 * values put into queries have single quotes doubled, GUIDs are parsed before use, and order-by
 * text must pass CheckOrderBy.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using NHibernate;
namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// BAP_QUERY_TEMPLATEDESCDAO 的摘要说明。
	/// </summary>
	public class BAP_QUERY_TEMPLATEDESCDAO
	{
		/// <summary>
		/// 获取NHibernate工厂
		/// </summary>
		private ISessionFactory factory;
		/// <summary>
		/// Reassigned by every call and closed before each call returns, so it carries no state
		/// between calls.
		/// </summary>
		private ISession session;

		/// <summary>
		/// 构造函数 
		/// </summary>
		public BAP_QUERY_TEMPLATEDESCDAO()
		{
			// The factory is fetched once per DAO instance and reused for every session it opens.
			factory=DataSource.GetSessionFactory();

		}
		public IList GetByTemplateID(string templateID)
		{
			this.session=factory.OpenSession();
			// Rows come back sorted by ItemID, which fixes the order in which their condition
			// fragments can be joined.
			IList list = session.Find("from BAP_QUERY_TEMPLATEDESC where TemplateID='"+(templateID??"").Replace("'","''")+"' order by ItemID ");
			session.Close();
			return list;	
		}

		/// <summary>
		/// 根据一组属性获取数据表行的列表
		/// </summary>
		/// <returns></returns>
		public IList GetBAP_QUERY_TEMPLATEDESC()
		{
			this.session=factory.OpenSession();
			IList list = session.Find("from BAP_QUERY_TEMPLATEDESC");
			session.Close();
			return list;	
		}
		/// <summary>
		/// 获取数据表的前100行
		/// </summary>
		/// <returns></returns>
		public DataTable GetBAP_QUERY_TEMPLATEDESCTable()
		{
			// Returns at most 100 rows as a DataTable, in whatever order the database yields.
			return DataSource.ExecuteQuery("SELECT TOP 100 * FROM BAP_QUERY_TEMPLATEDESC");
		}
		/// <summary>
		/// 根据一组属性分页，返回数据表行的列表
		/// </summary>
		/// <param name="pageno">第几页从0开始</param>
		/// <param name="pagesize">显示条数</param>
		/// <param name="total">总记录数</param>
		/// <returns>数据表行的列表</returns>
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			// Reads the whole table, sets total to the full row count, then copies only the
			// requested slice. For example, pageno 2, pagesize 10 and total 25 copy rows 20 to 24.
			// A page past the end returns an empty list.
			DataTable dt=DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATEDESC");
			total=dt.Rows.Count;
			IList il = new ArrayList(pagesize);
			for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize)&&i<total; i++)
			{
				il.Add(dt.Rows[i]);
			}
			return il;	
		}
		/// <summary>
		/// 根据一组属性排序分页，返回数据表行的列表
		/// </summary>
		/// <param name="pageno">第几页从0开始</param>
		/// <param name="pagesize">显示条数</param>
		/// <param name="total">总记录数</param>
		/// <param name="orderby">排序控制</param>
		/// <returns>数据表行的列表</returns>
		public IList GetPageBAP_QUERY_TEMPLATEDESCSort(int pageno,int pagesize,ref int total,string orderby)
		{
			// Same paging as GetPage, but the full table is first sorted by the checked order-by
			// text.
			DataTable dt=DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_TEMPLATEDESC order by "+CheckOrderBy(orderby));
			total=dt.Rows.Count;
			IList il = new ArrayList(pagesize);
			for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize)&&i<total; i++)
			{
				il.Add(dt.Rows[i]);
			}
			return il;	
		}
		private static string CheckOrderBy(string orderby)
		{
			// Accepts only letters, digits, underscores, whitespace, dots and commas. "ItemID
			// desc, TblCod" passes, while "ItemID;" throws ArgumentException. Null is returned
			// unchanged.
			if(orderby!=null && !System.Text.RegularExpressions.Regex.IsMatch(orderby,@"^[\w\s.,]*$"))
				throw new ArgumentException("orderby");
			return orderby;
		}
		/// <summary>
		/// 根据唯一标识获取数据表行
		/// </summary>
		/// <param name="id">唯一标识</param>
		/// <returns>数据表行</returns>
		public BAP_QUERY_TEMPLATEDESC GetBAP_QUERY_TEMPLATEDESC(string id)
		{
			// new Guid throws when id is null or not in a GUID format, before any session is
			// opened.
			return GetBAP_QUERY_TEMPLATEDESC(new Guid(id));
		}
		/// <summary>
		/// 根据唯一标识获取数据表行
		/// </summary>
		/// <param name="id">唯一标识</param>
		/// <returns>数据表行</returns>
		public BAP_QUERY_TEMPLATEDESC GetBAP_QUERY_TEMPLATEDESC(Guid id)
		{
			this.session=factory.OpenSession();
			// Returns the first row with a matching QuerySubID, or null when none exists.
			IList list = session.Find("from BAP_QUERY_TEMPLATEDESC d where d.QuerySubID='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)
				return (BAP_QUERY_TEMPLATEDESC)list[0];
			else
				return null;
		}
		/// <summary>
		/// 更新数据表行
		/// </summary>
		/// <param name="table">数据表行的对象</param>
		/// <param name="id">唯一标识</param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATEDESC Update(BAP_QUERY_TEMPLATEDESC table,Guid id)
		{
			session=null;
			ITransaction tx=null;
			try
			{
				session=this.factory.OpenSession();
				tx=session.BeginTransaction();
				
				// The row is updated under the identifier passed as id, not necessarily the
				// object's own QuerySubID.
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
				if(session!=null && session.IsOpen)session.Close();
			}
			return table;
		}
		/// <summary>
		/// 更新数据表行
		/// </summary>
		/// <param name="table">数据表行的对象</param>
		/// <param name="id">唯一标识</param>
		/// <returns></returns>
		public BAP_QUERY_TEMPLATEDESC Update(BAP_QUERY_TEMPLATEDESC table,string id)
		{
			return Update(table,new Guid(id));

		}
		/// <summary>
		/// 根据id删除数据表行
		/// </summary>
		/// <param name="id">唯一标识</param>
		public void Delete(string id)
		{
			session=null;
			ITransaction tx=null;
			try
			{
				session=this.factory.OpenSession();
				tx=session.BeginTransaction();
				// Deletes by QuerySubID with the id's single quotes doubled. A null id becomes ""
				// and matches no GUID value.
				session.Delete("from BAP_QUERY_TEMPLATEDESC where QuerySubID ='"+(id??"").Replace("'","''")+"'");
				tx.Commit();
				session.Close();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null && session.IsOpen)session.Close();
			}

		}


		/// <summary>
		/// 根据id删除数据表行
		/// </summary>
		/// <param name="id">唯一标识</param>
		public void DeletebyTempId(string id)
		{
			this.DeletebyTempId(new Guid(id));
		}	
		/// <summary>
		/// 根据id删除数据表行
		/// </summary>
		/// <param name="id">唯一标识</param>
		public void DeletebyTempId(Guid id)
		{
			session=null;
			ITransaction tx=null;
			try
			{
				session=this.factory.OpenSession();
				tx=session.BeginTransaction();
				// The Guid is formatted into the query, so only a well-formed identifier reaches
				// it.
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
				if(session!=null && session.IsOpen)session.Close();
			}

		}
		/// <summary>
		/// 删除数据表行
		/// </summary>
		/// <param name="idArray">唯一标识</param>
		public void DeleteArray(string idArray)
		{
			session=null;
			ITransaction tx=null;
			try
			{
				session=this.factory.OpenSession();
				tx=session.BeginTransaction();
				string ids="";
				// Entries are split on commas, then stripped of spaces and single quotes; empty
				// entries are skipped. For example, "'g1', g2" yields 'g1','g2'. A non-GUID entry
				// throws before the delete runs, and nothing is committed.
				foreach(string item in (idArray??"").Split(','))
				{
					string itemId=item.Trim().Trim('\'');
					if(itemId=="")
						continue;
					ids+=(ids==""?"":",")+"'"+new Guid(itemId).ToString()+"'";
				}
				session.Delete("from BAP_QUERY_TEMPLATEDESC where QuerySubID in ("+ids+")");
				tx.Commit();
				session.Close();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null && session.IsOpen)session.Close();
			}
		}

		/// <summary>
		/// 根据一组属性排序，返回数据表行的列表
		/// </summary>
		/// <param name="orderby">排序条件</param>
		/// <returns>数据表行的列表</returns>
		public IList GetBAP_QUERY_TEMPLATEDESCSort(string orderby)
		{
			this.session=factory.OpenSession();
			IList list;
			// The order text is appended right after the entity name, so it must carry its own
			// keyword, e.g. "order by ItemID".
			if ( (orderby??"") != "" )
				list = session.Find("from BAP_QUERY_TEMPLATEDESC "+CheckOrderBy(orderby));
			else
				list = session.Find("from BAP_QUERY_TEMPLATEDESC");
			session.Close();
			return list;	

		}
		/// <summary>
		/// 保存数据表行属性
		/// </summary>
		/// <param name="table">数据表行对象</param>
		/// <returns>数据表行对象</returns>
		public BAP_QUERY_TEMPLATEDESC Save(BAP_QUERY_TEMPLATEDESC table)
		{
			session=null;
			ITransaction tx=null;
			try
			{
				session=this.factory.OpenSession();
				tx=session.BeginTransaction();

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
				if(session!=null && session.IsOpen)session.Close();
			}
			return table;
		}
		/// <summary>
		/// Index 0 of allTR is skipped. Every later entry must be "TblCod,FldCod", and each one
		/// deletes all condition rows that use that field. All deletes share one transaction, so an
		/// entry without a comma throws before the commit.
		/// </summary>
		public void DeleteFieldById(string[] allTR)
		{
			session=null;
			ITransaction tx=null;
			string s="";
			string TblCod="";
			string FldCod="";
			try
			{
				
				session=this.factory.OpenSession();
				tx=session.BeginTransaction();
				for(int i=1;i< allTR.Length;i++)
				{
					s=allTR[i].ToString();
					string[] result=s.Split(new char[]{','});
					TblCod=result[0].ToString();
					FldCod=result[1].ToString();
					session.Delete("From BAP_QUERY_TEMPLATEDESC WHERE TblCod ='"+TblCod.Replace("'","''")+"' AND FldCod='"+FldCod.Replace("'","''")+"'");
					 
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
				if(session!=null && session.IsOpen)session.Close();
			}
		}

		/// <summary>
		/// 获取信息项表集定义数据集
		/// </summary>
		/// <param name="templateId"></param>
		/// <returns></returns>
		public IList Gets_InfSet_DefineByTemplateId(string templateId)
		{
			ArrayList al =new ArrayList();

	

			return al;
		}
	}
}
