/*
 * Maps rows of several tables to entity classes and reads and writes them through NHibernate
 * sessions taken from the factory that DataSource supplies. Each DAO method opens a fresh session,
 * keeps it in the instance's session field only for that call, and closes it before returning, so
 * the entities and lists it hands back are no longer attached to a session. Whole-table and paged
 * reads go through DataSource.ExecuteQuery and yield DataTable rows, while single-record reads,
 * saves, updates and deletes run on the session. Caller-supplied order-by text and id lists pass
 * through SqlArguments before the paged sort queries and batch deletes use them.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NHibernate;
namespace SolraDex.GBXXGL.Data {
	/// <summary>The order-by text and id list checks of the DAOs in this file.</summary>
	internal static class SqlArguments {
		/// <summary>
		/// Returns the text unchanged if it is a comma-separated list of column names, each made
		/// only of word characters, dots and square brackets and each optionally followed by asc or
		/// desc in any case; anything else throws ArgumentException.
		/// </summary>
		internal static string SafeOrderBy(string orderby) {
			// Null is tested as an empty string, which fails because at least one name character
			// is required; for example "Name desc, t.[ID]" passes, while "Name;x" or "Name asc
			// desc" throw.
			if(!Regex.IsMatch(orderby ?? "", @"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return orderby;
		}
		/// <summary>
		/// Rebuilds a comma-separated id list as quoted Guid literals, so only well-formed Guids
		/// can reach the IN clause of a batch delete.
		/// </summary>
		internal static string SafeIdList(string idArray) {
			// Null becomes an empty string, which splits into one empty part; that part, like the
			// empty part after a trailing comma, fails Guid parsing with a FormatException.
			string[] parts = (idArray ?? "").Split(',');
			for(int i=0;i<parts.Length;i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
			return string.Join(",", parts);
		}
	}
	/// <summary>
	/// Data access for S_SCHEME_RESOURCE_QUERY records, keyed by the QueryID Guid.
	/// </summary>
	public class S_SCHEME_RESOURCE_QUERYDAO  {
			/// <summary>
			/// Set once in the constructor and shared by every call on this instance.
			/// </summary>
			private ISessionFactory factory;
			/// <summary>
			/// Overwritten by each method with a newly opened session and closed before that method
			/// returns; no session is kept between calls.
			/// </summary>
			private ISession session;
			public S_SCHEME_RESOURCE_QUERYDAO() {
			// DataSource.GetSessionFactory supplies the factory that every session-based method
			// below opens its session from.
			factory=DataSource.GetSessionFactory() ;
			}
			/// <summary>查询所有记录</summary>
			public IList GetS_SCHEME_RESOURCE_QUERY() {
				// Find runs an HQL query over the mapped entity, so the list holds
				// S_SCHEME_RESOURCE_QUERY objects rather than DataRows.
				session = factory.OpenSession();
				IList returnValue = session.Find("from S_SCHEME_RESOURCE_QUERY");
				session.Close();
				return returnValue; 
				}
			/// <summary>查询所有记录</summary>
			public DataTable GetS_SCHEME_RESOURCE_QUERYTable() {
				// Bypasses NHibernate and returns the raw table columns as a DataTable.
				return DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_QUERY");
				}
			/// <summary>返回当前分页的结果集 </summary>
			public IList GetPage(int pageno , int pagesize , ref int total) {
				// Paging loads the whole table and slices it in memory, so total always receives
				// the full row count, not the page size.
				DataTable table=DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_QUERY");
				total=table.Rows.Count;
				IList obj=new ArrayList(pagesize);
				// pageno is zero-based: with pageno 2, pagesize 10 and total 25 the loop reads
				// rows 20 to 24 and returns five DataRows; a page past the end returns an empty
				// list, and pagesize 0 gives an empty list while a negative pagesize makes the
				// ArrayList constructor throw.
				for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
				{
					obj.Add(table.Rows[i]);
				}
				return obj; 
			}
			public IList GetPageS_SCHEME_RESOURCE_QUERYSort(int pageno , int pagesize , ref int total,string orderby) {
				// Same slicing as GetPage, but the order-by text must first pass SafeOrderBy,
				// which throws ArgumentException before any query runs if it is null or not a
				// plain column list.
				DataTable table=DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_QUERY order by "+SqlArguments.SafeOrderBy(orderby));
				total=table.Rows.Count;
				IList obj=new ArrayList(pagesize);
				for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
				{
					obj.Add(table.Rows[i]);
				}
				return obj; 
			}
			public  S_SCHEME_RESOURCE_QUERY GetObject(string id)
			{
		      	// Parses the text into a Guid first, so null throws ArgumentNullException and
		      	// malformed text throws FormatException before any session is opened.
		      	return GetS_SCHEME_RESOURCE_QUERY(new Guid(id));
			}
			/// <summary>查询一条记录</summary>
			public  S_SCHEME_RESOURCE_QUERY GetS_SCHEME_RESOURCE_QUERY(string id) {
		      	return GetS_SCHEME_RESOURCE_QUERY(new Guid(id));
			}
			/// <summary>查询一条记录</summary>
			public  S_SCHEME_RESOURCE_QUERY GetS_SCHEME_RESOURCE_QUERY(Guid id) {
				session = factory.OpenSession();
				// A Guid's string form holds only hex digits and hyphens, so it cannot break out
				// of the quoted HQL literal.
				IList a=session.Find("from S_SCHEME_RESOURCE_QUERY d where d.QueryID='"+id.ToString()+"'");
				session.Close();
		      	// Returns the first match or null when no row has this QueryID.
		      	if(a.Count>0)
		       		return (S_SCHEME_RESOURCE_QUERY) a[0];
		      	else
		       		return null;
			}
			/// <summary>更新记录</summary>
			public S_SCHEME_RESOURCE_QUERY Update(S_SCHEME_RESOURCE_QUERY table,Guid id) {
		      	// Resetting the shared field to null lets the finally block tell whether
		      	// OpenSession ever succeeded.
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
		       		// Update is given the object and its id explicitly, so the id argument, not
		       		// just the object's own property, names the row that is written.
		       		session.Update(table,id);
		       		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
			   		throw exc;
		      	}finally{
		       	// The session is closed inside the try on success, so this check only closes it on
		       	// the failure path and avoids a second close; the exception caught above is
		       	// rethrown after this runs.
		       	if ( session != null && session.IsOpen ) session.Close();
		      	}
		      	return table;
		  	}
			/// <summary>更新记录</summary>
			public S_SCHEME_RESOURCE_QUERY Update(S_SCHEME_RESOURCE_QUERY table,string id) {
		      	// Converts the text to a Guid with the same null and format exceptions as
		      	// GetObject before delegating.
		      	return Update(table, new Guid(id));
			}
			/// <summary>根据ID删除记录</summary>
			public void Delete(string id) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
			   		// The id is not parsed as a Guid here; doubling each single quote keeps the
			   		// whole value inside the string literal, and null is sent as an empty literal.
			   		// Every entity the query returns is deleted, and none is an allowed outcome.
			   		session.Delete("from S_SCHEME_RESOURCE_QUERY where QueryID ='" + (id ?? "").Replace("'", "''")+"'");
			   		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
					throw exc;
		      	}finally{
		       		if ( session != null && session.IsOpen ) session.Close();
		      	}
			}
			/// <summary>批量删除记录</summary>
			public void DeleteArray(string idArray) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
					// SafeIdList runs after the transaction has begun, so a malformed id throws
					// before Delete is called, nothing is committed, and the finally block closes
					// the session.
					session.Delete("from S_SCHEME_RESOURCE_QUERY where QueryID in (" + SqlArguments.SafeIdList(idArray) + ")");
		        	tx.Commit();
		        	session.Close();
		      	} catch(Exception exc) {
		    		throw exc;
		      	}finally{
		       		if ( session != null && session.IsOpen ) session.Close();
					 }
		  	}
			//排序
			public IList GetS_SCHEME_RESOURCE_QUERYSort(string orderby) {
				session = factory.OpenSession();
				IList returnValue ;
				    // Empty or null text returns all rows unsorted; otherwise the text is appended
				    // after the entity name as given, so it must be a complete HQL clause
				    // beginning with order by, such as "order by QueryID".
				    if((orderby??"")!="")
						returnValue = session.Find("from S_SCHEME_RESOURCE_QUERY " + orderby );
					else
						returnValue = session.Find("from S_SCHEME_RESOURCE_QUERY");				
				session.Close();
				return returnValue; 
				}
			/// <summary>保存记录</summary>
			public  S_SCHEME_RESOURCE_QUERY Save(S_SCHEME_RESOURCE_QUERY table) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
		       		// Save persists the object in the transaction; the commit that follows is what
		       		// writes it.
		       		session.Save(table);
		       		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
			   		throw exc;
		      	}finally{
		       	if ( session != null && session.IsOpen ) session.Close();
		      	}
		      	// The same instance passed in is returned, after Save and the commit have run on
		      	// it.
		      	return table;
		  	}
	}

}
namespace SolraDex.GBXXGL.Data {
	/// <summary>
	/// Entity holding one statistic definition: load and display URLs, a stored procedure with its
	/// parameters, layout positions and the resource it belongs to.
	/// </summary>
	public class S_SCHEME_RESOURCE_STAT  {
		public S_SCHEME_RESOURCE_STAT() {
		}
		/// <summary>
		/// Each new instance gets a fresh Guid as its StatID unless one is assigned later.
		/// </summary>
		private Guid statID=System.Guid.NewGuid();
		private string statName="";
		private string statDesc="";
		private string statLoadUrl="";
		private string statLoadParms="";
		private string statUrl="";
		private string statProcedure="";
		private string statProcedureParms="";
		private int isLoad ;
		private Guid displayTemplateID;
		private int rowID ;
		private int colID ;
		private int colCount ;
		private int isalterrow;
		private int rCount;
		/// <summary>
		/// Unlike the other string fields this one has no initializer, so StatParms is null until
		/// set.
		/// </summary>
		private string statparms;
		private string belongPointID = "";
		private string belongResourceName = "";
		private string belongResourcedesc = "";
		private string resourceAdditionalValue = "";

		/// <summary>统计ID</summary>
		public Guid StatID { 
			get{return statID;}
			set{statID=value;} 
		}

		/// <summary>统计名称</summary>
		public string StatName { 
			get{return statName;}
			set{statName=value;} 
		}

		/// <summary>统计描述</summary>
		public string StatDesc { 
			get{return statDesc;}
			set{statDesc=value;} 
		}

		/// <summary>统计地址</summary>
		public string StatLoadUrl { 
			get{return statLoadUrl;}
			set{statLoadUrl=value;} 
		}

		/// <summary>统计地址参数</summary>
		public string StatLoadParms { 
			get{return statLoadParms;}
			set{statLoadParms=value;} 
		}

		/// <summary>URL</summary>
		public string StatUrl { 
			get{return statUrl;}
			set{statUrl=value;} 
		}

		/// <summary>存储过程名字</summary>
		public string StatProcedure { 
			get{return statProcedure;}
			set{statProcedure=value;} 
		}

		/// <summary>存储过程参数</summary>
		public string StatProcedureParms { 
			get{return statProcedureParms;}
			set{statProcedureParms=value;} 
		}

		/// <summary>是否初始化加载统计过程</summary>
		public int IsLoad { 
			get{return isLoad;}
			set{isLoad=value;} 
		}

		/// <summary>显示的模版命</summary>
		public Guid DisplayTemplateID { 
			get{return displayTemplateID;}
			set{displayTemplateID=value;} 
		}

		/// <summary>qrow在前台显示的ID</summary>
		public int RowID { 
			get{return rowID;}
			set{rowID=value;} 
		}

		/// <summary>qcol在前台显示的ID</summary>
		public int ColID { 
			get{return colID;}
			set{colID=value;} 
		}

		/// <summary>qcol+qrow的总列</summary>
		public int ColCount { 
			get{return colCount;}
			set{colCount=value;} 
		}

		/// <summary>各行是否被穿插</summary>
		public int IsAlterRow { 
			get{return isalterrow;}
			set{isalterrow=value;} 
		}

		/// <summary>统计行数</summary>
		public int RCount { 
			get{return rCount;}
			set{rCount=value;} 
		}

		public string StatParms { 
			get{return statparms;}
			set{statparms=value;} 
		}

		public string BelongPointID { 
			get{return belongPointID;}
			set{belongPointID=value;} 
		}

		public string BelongResourceName { 
			get{return belongResourceName;}
			set{belongResourceName=value;} 
		}

		public string BelongResourcetDesc { 
			get{return belongResourcedesc;}
			set{belongResourcedesc=value;} 
		}
		public string BelongResourcetType
		{
		    // Fixed value with no setter, so every instance reports the same BelongResourcetType
		    // and nothing can change it.
		    get { return "0007"; }
		}

		public string ResourceAdditionalValue { 
			get{return resourceAdditionalValue;}
			set{resourceAdditionalValue=value;} 
		}
	}
	}
namespace SolraDex.GBXXGL.Data {
	/// <summary>
	/// Data access for S_SCHEME_RESOURCE_STAT records, keyed by StatID, with the same
	/// session-per-call pattern, paging and error handling as S_SCHEME_RESOURCE_QUERYDAO.
	/// </summary>
	public class S_SCHEME_RESOURCE_STATDAO  {
			private ISessionFactory factory;
			private ISession session;
			public S_SCHEME_RESOURCE_STATDAO() {
			factory=DataSource.GetSessionFactory() ;
			}
			/// <summary>查询所有记录</summary>
			public IList GetS_SCHEME_RESOURCE_STAT() {
				session = factory.OpenSession();
				IList returnValue = session.Find("from S_SCHEME_RESOURCE_STAT");
				session.Close();
				return returnValue; 
				}
			/// <summary>查询所有记录</summary>
			public DataTable GetS_SCHEME_RESOURCE_STATTable() {
				return DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_STAT");
				}
			/// <summary>返回当前分页的结果集 </summary>
			public IList GetPage(int pageno , int pagesize , ref int total) {
				DataTable table=DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_STAT");
				total=table.Rows.Count;
				IList obj=new ArrayList(pagesize);
				for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
				{
					obj.Add(table.Rows[i]);
				}
				return obj; 
			}
			public IList GetPageS_SCHEME_RESOURCE_STATSort(int pageno , int pagesize , ref int total,string orderby) {
				// The order-by text is checked by SafeOrderBy before the query runs; rows are then
				// sliced from the zero-based page exactly as in GetPage.
				DataTable table=DataSource.ExecuteQuery("SELECT * FROM S_SCHEME_RESOURCE_STAT order by "+SqlArguments.SafeOrderBy(orderby));
				total=table.Rows.Count;
				IList obj=new ArrayList(pagesize);
				for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
				{
					obj.Add(table.Rows[i]);
				}
				return obj; 
			}
			public  S_SCHEME_RESOURCE_STAT GetObject(string id) {
		      	return GetS_SCHEME_RESOURCE_STAT(new Guid(id));
			}
			/// <summary>查询一条记录</summary>
			public  S_SCHEME_RESOURCE_STAT GetS_SCHEME_RESOURCE_STAT(string id) {
		      	return GetS_SCHEME_RESOURCE_STAT(new Guid(id));
			}
			/// <summary>查询一条记录</summary>
			public  S_SCHEME_RESOURCE_STAT GetS_SCHEME_RESOURCE_STAT(Guid id) {
				session = factory.OpenSession();
				// Matches on the StatID property; returns the first hit or null when there is
				// none.
				IList a=session.Find("from S_SCHEME_RESOURCE_STAT d where d.StatID='"+id.ToString()+"'");
				session.Close();
		      	if(a.Count>0)
		       		return (S_SCHEME_RESOURCE_STAT) a[0];
		      	else
		       		return null;
			}
			/// <summary>更新记录</summary>
			public S_SCHEME_RESOURCE_STAT Update(S_SCHEME_RESOURCE_STAT table,Guid id) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
		       		session.Update(table,id);
		       		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
			   		throw exc;
		      	}finally{
		       	if ( session != null && session.IsOpen ) session.Close();
		      	}
		      	return table;
		  	}
			/// <summary>更新记录</summary>
			public S_SCHEME_RESOURCE_STAT Update(S_SCHEME_RESOURCE_STAT table,string id) {
		      	return Update(table, new Guid(id));
			}
			/// <summary>根据ID删除记录</summary>
			public void Delete(string id) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
			   		// Quotes are doubled so the id stays one string literal; the id is not
			   		// required to be a Guid here.
			   		session.Delete("from S_SCHEME_RESOURCE_STAT where StatID ='" + (id ?? "").Replace("'", "''")+"'");
			   		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
					throw exc;
		      	}finally{
		       		if ( session != null && session.IsOpen ) session.Close();
		      	}
			}
			/// <summary>批量删除记录</summary>
			public void DeleteArray(string idArray) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
					// Every id must parse as a Guid, otherwise FormatException is thrown and
					// nothing is deleted.
					session.Delete("from S_SCHEME_RESOURCE_STAT where StatID in (" + SqlArguments.SafeIdList(idArray) + ")");
		        	tx.Commit();
		        	session.Close();
		      	} catch(Exception exc) {
		    		throw exc;
		      	}finally{
		       		if ( session != null && session.IsOpen ) session.Close();
					 }
		  	}
			//排序
			public IList GetS_SCHEME_RESOURCE_STATSort(string orderby) {
				session = factory.OpenSession();
				IList returnValue ;
				    // Non-empty text is appended after the entity name unchanged, so callers pass
				    // the full order by clause themselves.
				    if((orderby??"")!="")
						returnValue = session.Find("from S_SCHEME_RESOURCE_STAT " + orderby );
					else
						returnValue = session.Find("from S_SCHEME_RESOURCE_STAT");				
				session.Close();
				return returnValue; 
				}
			/// <summary>保存记录</summary>
			public  S_SCHEME_RESOURCE_STAT Save(S_SCHEME_RESOURCE_STAT table) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
		       		session.Save(table);
		       		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
			   		throw exc;
		      	}finally{
		       	if ( session != null && session.IsOpen ) session.Close();
		      	}
		      	return table;
		  	}
	}

}
namespace SolraDex.GBXXGL.Data {
	/// <summary>
	/// BAP_CT_QUERY_TEMPLATE_TYPE 表数据描述类;
	/// </summary>
	public class BAP_CT_QUERY_TEMPLATE_TYPE {
		/// <summary>构造函数</summary>
		public BAP_CT_QUERY_TEMPLATE_TYPE() {
		}
   		/// <summary>
   		/// Each new instance starts with its own random CodeID unless one is assigned.
   		/// </summary>
   		private Guid codeID=System.Guid.NewGuid();
   		public Guid CodeID { 
   			get{return codeID;}
   			set{codeID=value;} 
		}
   		private string codeName="";
   		public string CodeName { 
   			get{return codeName;}
   			set{codeName=value;} 
		}
   		private string description="";
   		public string Description { 
   			get{return description;}
   			set{description=value;} 
		}
   		private string codeValue="";
   		public string CodeValue { 
   			get{return codeValue;}
   			set{codeValue=value;} 
		}
   		private int pIndex ;
   		public int PIndex { 
   			get{return pIndex;}
   			set{pIndex=value;} 
		}
   		/// <summary>
   		/// ParentID, CUser and UUser stay Guid.Empty until assigned, since Guid fields have no
   		/// other default.
   		/// </summary>
   		private Guid parentID;
   		public Guid ParentID { 
   			get{return parentID;}
   			set{parentID=value;} 
		}
   		private int pUB_STATUS ;
   		public int PUB_STATUS { 
   			get{return pUB_STATUS;}
   			set{pUB_STATUS=value;} 
		}
   		private Guid cUser;
   		public Guid CUser { 
   			get{return cUser;}
   			set{cUser=value;} 
		}
   		/// <summary>
   		/// Both CDate and UDate take the local time at which the object was built, not the time it
   		/// is saved.
   		/// </summary>
   		private DateTime cDate=System.DateTime.Now;
   		public DateTime CDate { 
   			get{return cDate;}
   			set{cDate=value;} 
		}
   		private DateTime uDate=System.DateTime.Now;
   		public DateTime UDate { 
   			get{return uDate;}
   			set{uDate=value;} 
		}
   		private Guid uUser;
   		public Guid UUser { 
   			get{return uUser;}
   			set{uUser=value;} 
		}
	}
}
namespace SolraDex.GBXXGL.Data {
	/// <summary>
	///BAP_CT_QUERY_TEMPLATE_TYPE的数据访问层
	/// </summary>
	public class BAP_CT_QUERY_TEMPLATE_TYPEDAO  {
		/// <summary>
		/// Set by the constructor from DataSource and used by every session-opening method of this
		/// DAO.
		/// </summary>
		private ISessionFactory factory;
		private ISession session;
		public BAP_CT_QUERY_TEMPLATE_TYPEDAO() {
			factory=DataSource.GetSessionFactory() ;
		}
			/// <summary>查询所有记录</summary>
			public IList GetBAP_CT_QUERY_TEMPLATE_TYPE() {
				session = factory.OpenSession();
				IList returnValue = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE");
				session.Close();
				return returnValue; 
			}
			/// <summary>查询所有记录</summary>
			public DataTable GetBAP_CT_QUERY_TEMPLATE_TYPETable() {
				return DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE");
			}
			/// <summary>返回当前分页的结果集 </summary>
			public IList GetPage(int pageno , int pagesize , ref int total) {
				DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE");
				total=table.Rows.Count;
				IList obj=new ArrayList(pagesize);
				// Zero-based page slicing over the full table: with pagesize 5 and total 12, page
				// 2 holds only rows 10 and 11.
				for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
				{
					obj.Add(table.Rows[i]);
				}
				return obj; 
			}
			public IList GetPageBAP_CT_QUERY_TEMPLATE_TYPESort(int pageno , int pagesize , ref int total,string orderby) {
				DataTable table=DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE order by "+SqlArguments.SafeOrderBy(orderby));
				total=table.Rows.Count;
				IList obj=new ArrayList(pagesize);
				for(int i=pageno*pagesize;i<pageno*pagesize+pagesize&&i<total;i++)
				{
					obj.Add(table.Rows[i]);
				}
				return obj; 
			}
			public  BAP_CT_QUERY_TEMPLATE_TYPE GetBAP_CT_QUERY_TEMPLATE_TYPE(string id) {
		      	return GetBAP_CT_QUERY_TEMPLATE_TYPE(new Guid(id));
			}
			/// <summary>查询一条记录</summary>
			public  BAP_CT_QUERY_TEMPLATE_TYPE GetBAP_CT_QUERY_TEMPLATE_TYPE(Guid id) {
				session = factory.OpenSession();
				// Looks up by the CodeID property and yields null when no row matches.
				IList a=session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE d where d.CodeID='"+id.ToString()+"'");
				session.Close();
		      	if(a.Count>0)
		       		return ( BAP_CT_QUERY_TEMPLATE_TYPE) a[0];
		      	else
		       		return null;
			}
			/// <summary>更新记录</summary>
			public  BAP_CT_QUERY_TEMPLATE_TYPE Update( BAP_CT_QUERY_TEMPLATE_TYPE table,Guid id) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
		       		session.Update(table,id);
		       		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
			   		throw exc;
		      	}finally{
		       	if ( session != null && session.IsOpen ) session.Close();
		      	}
		      	return table;
		  	}
			/// <summary>更新记录</summary>
			public  BAP_CT_QUERY_TEMPLATE_TYPE Update( BAP_CT_QUERY_TEMPLATE_TYPE table,string id) {
		      	return Update(table, new Guid(id));
			}
			/// <summary>根据ID删除记录</summary>
			public void Delete(string id) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
			   		// The id is only quote-escaped, not parsed, before it is placed in the delete
			   		// query.
			   		session.Delete("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID ='" + (id ?? "").Replace("'", "''")+"'");
			   		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
					throw exc;
		      	}finally{
		       		if ( session != null && session.IsOpen ) session.Close();
		      	}
			}
			/// <summary>批量删除记录</summary>
			public void DeleteArray(string idArray) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
					// The id list is rebuilt as quoted Guids; one bad entry fails the whole call
					// before anything is deleted.
					session.Delete("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID in (" + SqlArguments.SafeIdList(idArray) + ")");
		        	tx.Commit();
		        	session.Close();
		      	} catch(Exception exc) {
		    		throw exc;
		      	}finally{
		       		if ( session != null && session.IsOpen ) session.Close();
					 }
		  	}
			//排序
			public IList GetBAP_CT_QUERY_TEMPLATE_TYPESort(string orderby) {
				session = factory.OpenSession();
				IList returnValue ;
				    // Null or empty text means no ordering; any other text must already be an HQL
				    // order by clause.
				    if((orderby??"")!="")
						returnValue = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE " + orderby );
					else
						returnValue = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE");				
				session.Close();
				return returnValue; 
				}
			/// <summary>保存记录</summary>
			public  BAP_CT_QUERY_TEMPLATE_TYPE Save(BAP_CT_QUERY_TEMPLATE_TYPE table) {
		      	session = null; ITransaction tx=null;
		      	try { session = factory.OpenSession();
		        	tx= session.BeginTransaction();
		       		// Saves the passed object inside its own transaction and returns that same
		       		// instance after the commit.
		       		session.Save(table);
		       		tx.Commit();
			   		session.Close();
		      	} catch(Exception exc) {
			   		throw exc;
		      	}finally{
		       	if ( session != null && session.IsOpen ) session.Close();
		      	}
		      	return table;
		  	}
	}

}
namespace SolraDex.GBXXGL.Data {
	/// <summary>
	/// BAP_DataCheck_List 表数据描述类;
	/// </summary>
	public class BAP_DataCheck_List {
		/// <summary>构造函数</summary>
		public BAP_DataCheck_List() {
		}
		/// <summary>检查结果分析ID</summary>
   		private int iD ;
		/// <summary>检查结果分析ID</summary>
   		public int ID { 
   			// Integer key that defaults to 0 until assigned.
   			get{return iD;}
   			set{iD=value;} 
		}
		/// <summary>对象ID</summary>
   		private Guid objectID;
		/// <summary>对象ID</summary>
   		public Guid ObjectID { 
   			get{return objectID;}
   			set{objectID=value;} 
		}
		/// <summary>检查记录ID</summary>
   		private Guid recordID;
		/// <summary>检查记录ID</summary>
   		public Guid RecordID { 
   			get{return recordID;}
   			set{recordID=value;} 
		}
		/// <summary>模板ID</summary>
   		private Guid templateID;
		/// <summary>模板ID</summary>
   		public Guid TemplateID { 
   			get{return templateID;}
   			set{templateID=value;} 
		}
		/// <summary>单元格是否通过检验:0 不通过，1 通过</summary>
   		private int status ;
		/// <summary>单元格是否通过检验:0 不通过，1 通过</summary>
   		public int Status { 
   			// Stored as a plain int, so values other than 0 and 1 are not rejected here.
   			get{return status;}
   			set{status=value;} 
		}
		/// <summary>人为设置单元格是否通过检验:0 不通过，1 通过</summary>
   		private int setPass ;
		/// <summary>人为设置单元格是否通过检验:0 不通过，1 通过</summary>
   		public int SetPass { 
   			get{return setPass;}
   			set{setPass=value;} 
		}
		/// <summary>错误检查的描述</summary>
   		private string errRecordDesc="";
		/// <summary>错误检查的描述</summary>
   		public string ErrRecordDesc { 
   			get{return errRecordDesc;}
   			set{errRecordDesc=value;} 
		}
		/// <summary>错误检查的记录ID</summary>
   		private Guid errRecordid;
		/// <summary>错误检查的记录ID</summary>
   		public Guid ErrRecordid { 
   			// Guid.Empty until assigned.
   			get{return errRecordid;}
   			set{errRecordid=value;} 
		}
	}
}
