/*
 * Reads and writes query template type rows through NHibernate sessions and through plain SQL run
 * by DataSource. Each session-based method opens a session from the factory taken in the
 * constructor, runs one HQL query or one transactional save, update or delete, and closes it
 * again. All of these calls share the single session field. GetTemplateTree loads every row once
 * and links children to parents in memory. String arguments placed in query text pass through
 * EscapeSql; sort clauses pass through CheckSort and id lists through QuoteIdList.
 */
using System;
using System.Data;
using NHibernate;
using NHibernate.Cfg;
using System.Collections;
using System.Text.RegularExpressions;
namespace SolraDex.Dyxxgl.Data
{
public class BAP_CT_QUERY_TEMPLATE_TYPEDAO
 {
     private ISessionFactory factory ;
     private ISession session; 
	 public BAP_CT_QUERY_TEMPLATE_TYPEDAO()
	 {
		// The factory is fetched once per DAO instance; every query method opens its own
		// short-lived session from it.
		factory = (ISessionFactory) SolraDex.Dyxxgl.Data.DataSource.GetSessionFactory();  
	 }
	//得到所有BAP_CT_QUERY_TEMPLATE_TYPE信息
    public IList GetBAP_CT_QUERY_TEMPLATE_TYPE()
    {
		session =  factory.OpenSession(); 
        // The session is closed before returning, so the entities come back detached from it.
        IList myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE"); 
        session.Close();
		return myList;
    }
	
	public IList GetBAP_CT_QUERY_TEMPLATE_TYPEOfQuery()
    {
		session =  factory.OpenSession(); 
        // Returns only types whose CodeValue contains dyxxgl_query_template_, in ascending Pindex
        // order.
        IList myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeValue like '%dyxxgl_query_template_%' order by Pindex asc"); 
        session.Close();
		return myList;
    }
	//自定义方法得到根节点
		public DataTable GetTemplateRoot()
		   {
           // A root is a row with no parent or a row that is its own parent; this is the same rule
           // as GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(), but the result comes back as a DataTable.
           return DataSource.ExecuteQuery("SELECT * from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID is null or ParentID=CodeID order by pindex");   
		}
    #region 定时任务编辑页面树型机构
    public IList GetTemplateTree()
       {
            IList orgnizeList = GetBAP_CT_QUERY_TEMPLATE_TYPE();
           int count = orgnizeList.Count;
           IList listIDs = new ArrayList(count);
           IList leafList = new ArrayList();
           // keyValue lets each child find its parent without another query; Hashtable.Add throws
           // on a duplicate key, so two rows with the same CodeID make the whole method fail.
           Hashtable keyValue = new Hashtable();
           foreach(BAP_CT_QUERY_TEMPLATE_TYPE groupTemp in orgnizeList) 
           {
               listIDs.Add(groupTemp.CodeID.ToString());
               keyValue.Add(groupTemp.CodeID.ToString(), groupTemp);
           }
           foreach(BAP_CT_QUERY_TEMPLATE_TYPE groupTemp in orgnizeList) 
           {
               // A row is treated as a root when it is its own parent or when its parent id is not
               // among the loaded ids; for example, the children of a deleted parent become roots.
               if( ( groupTemp.CodeID.ToString() == groupTemp.ParentID.ToString() ||
                   !listIDs.Contains(groupTemp.ParentID.ToString())) || (groupTemp.ParentID.ToString()=="")) 
               {
                   leafList.Add(groupTemp);
               }
           }
           foreach(BAP_CT_QUERY_TEMPLATE_TYPE groupTemp in orgnizeList)
           {
               if(leafList.Contains(groupTemp))
               {
                   continue;
               }
               // Every row that reaches this point has a parent id present in keyValue, because
               // the root test already took rows with unknown parents.
               BAP_CT_QUERY_TEMPLATE_TYPE p = (BAP_CT_QUERY_TEMPLATE_TYPE)keyValue[groupTemp.ParentID.ToString()];
               p.Children.Add(groupTemp);
               groupTemp.Parent = p;
           }
           // Only the top-level nodes are returned; the rest are reachable through Parent links.
           return leafList;
       }

    public IList GetSub(string typeid)
    {
        session = factory.OpenSession();
        // Returns the direct children of typeid, leaving out a row that is its own parent.
        IList myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID<>CodeID and ParentID='" + EscapeSql(typeid) + "'");
        session.Close();
        return myList;
    }
    #endregion	
    public DataTable GetBAP_CT_QUERY_TEMPLATE_TYPETable()
    {
        return DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE");	
    }
	
    public IList GetPage(int pageno, int pagesize, ref int total)
    {
        // Loads the whole table and slices it in memory with a zero-based pageno; for example,
        // pageno 2, pagesize 10 and 25 rows give rows 20 to 24. total always receives the full row
        // count.
        DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE");
        total = dt.Rows.Count;
        IList ilist = new ArrayList(pagesize);
        for (int i = pageno * pagesize; i < pageno * pagesize+ pagesize && i <total; i++)
        {
            ilist.Add(dt.Rows[i]);
        }
        return ilist;
    }
	 public IList GetPageBAP_CT_QUERY_TEMPLATE_TYPESort(int pageno, int pagesize, ref int total, string orderby)
    {
        // orderby must be only a column list such as "pindex desc, codename", because the prefix
        // is empty; any other text throws ArgumentException before the query runs.
        DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE order by "+CheckSort(orderby, ""));
        total = dt.Rows.Count;
        IList ilist = new ArrayList(pagesize);
        for (int i = pageno * pagesize; i < pageno * pagesize+ pagesize && i <total; i++)
        {
            ilist.Add(dt.Rows[i]);
        }
        return ilist;
    }
    
    public BAP_CT_QUERY_TEMPLATE_TYPE GetBAP_CT_QUERY_TEMPLATE_TYPE(string id)
    {
      // new Guid throws FormatException when id is not in Guid format.
      return GetBAP_CT_QUERY_TEMPLATE_TYPE(new Guid(id));
    }
    public BAP_CT_QUERY_TEMPLATE_TYPE GetBAP_CT_QUERY_TEMPLATE_TYPE(Guid id)
    {
        session =factory.OpenSession(); 
		// Returns the first match, or null when no row has this CodeID.
		IList myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE d where d.CodeID='" + id.ToString() + "'");
		session.Close();
		if(myList.Count>0)
            return(BAP_CT_QUERY_TEMPLATE_TYPE) myList[0];
        else
        return null;
    }
    
    public BAP_CT_QUERY_TEMPLATE_TYPE Update(BAP_CT_QUERY_TEMPLATE_TYPE table,Guid id)
    {
      session = null;
      ITransaction tx =null;
      try
      {
        session = factory.OpenSession();
        tx = session.BeginTransaction(); 
        // The update uses the explicit id as the key. On any error the exception is rethrown and
        // finally closes the session if it is still open; the object passed in is returned
        // unchanged.
        session.Update(table,id);
        tx.Commit();	
        session.Close();	
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
      	if(session != null && session.IsOpen)
			session.Close();
      }
    	return table;
    }
    public BAP_CT_QUERY_TEMPLATE_TYPE Update(BAP_CT_QUERY_TEMPLATE_TYPE table,string id)
    {
        return Update(table,new Guid(id));
    }
    
    public void Delete(string id)
    {
      session = null;
      ITransaction tx =null;
      try
      {
        session = factory.OpenSession();
        tx = session.BeginTransaction(); 
        session.Delete("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID ='" + EscapeSql(id)+"'");
        tx.Commit();
        session.Close();		
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if(session != null && session.IsOpen)
			session.Close();				
      }
	}
    public void DeleteArray(string idArray)
    {
      session = null;
      ITransaction tx =null;
      try
      {
        session = factory.OpenSession();
        tx = session.BeginTransaction(); 
        // idArray is a comma-separated list; QuoteIdList turns it into quoted SQL literals for the
        // IN clause.
        session.Delete("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID in (" + QuoteIdList(idArray) +")");
        tx.Commit();
        session.Close();		
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if(session != null && session.IsOpen)
			session.Close();				
      }
    }
    public IList GetBAP_CT_QUERY_TEMPLATE_TYPESort(string orderby)
    {
   
       session = factory.OpenSession();
	   IList myList;
       // A null or empty orderby gives an unsorted list; otherwise the clause must begin with
       // "order by" followed by a valid column list.
       if((orderby??"")!="")
          myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE "+CheckSort(orderby, @"order\s+by\s+"));
		else
          myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE");
       session.Close();
       return  myList;
    }
	  public BAP_CT_QUERY_TEMPLATE_TYPE Save(BAP_CT_QUERY_TEMPLATE_TYPE table)
    {
      session = null;
      ITransaction tx =null;
      try
      {
        session = factory.OpenSession();
        tx = session.BeginTransaction();
        session.Save(table);
        tx.Commit();
        session.Close();    
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if(session != null && session.IsOpen)
            session.Close();                                
      }
      return table;
    }
    public IList GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT()
    {
       session = factory.OpenSession();
       IList myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID is null or ParentID=CodeID order by pindex " );
       session.Close();
       return  myList;
    }
    public IList GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(string PARENTID)
    {
       session = factory.OpenSession();
       // Returns the direct children in pindex order. Unlike GetSub, a row that is its own parent
       // is included in its own result. The entity's HasChildren and Children both use this query.
       IList myList = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID='" + EscapeSql(PARENTID) + "' order by pindex "  );
       session.Close();
       return  myList;
    }

    public bool HasChildren(string NodeID)
    {
        //判断是否有子树
        DataTable dt = DataSource.ExecuteQuery("select * from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID='" + EscapeSql(NodeID) + "'");
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        else
        {
            //判断是否有分组
           dt = DataSource.ExecuteQuery("select * from BAP_QUERY_TEMPLATE where typeid='" + EscapeSql(NodeID) + "'");
           if (dt.Rows.Count > 0)
           {
               return true;
           }
           else
           {
               return false;
           }  
        }
    }

    public string Get_TemplateID_String(string NodeID)
    {
        string rs = "";
        // Joins the template ids with '|'; for example, ids A, B and C give "A|B|C", and no rows
        // give "".
        DataTable dt = DataSource.ExecuteQuery("select templateid from BAP_QUERY_TEMPLATE where typeid='" + EscapeSql(NodeID) + "'");
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow item in dt.Rows)
            {
                if (rs == "")
                {
                    rs = item[0].ToString();
                }
                else
                {
                    rs = rs + "|" + item[0].ToString();
                }
            }
        }
        return rs;
    }

    public IList Get_TemplateIDs(string NodeID)
    {
        IList TemplateList = new ArrayList();
        BAP_QUERY_TEMPLATEDAO TemplateDAO = new BAP_QUERY_TEMPLATEDAO();
        // Rows come back in pindex order, and each template is then loaded by id through
        // BAP_QUERY_TEMPLATEDAO, one extra query per row.
        DataTable dt = DataSource.ExecuteQuery("select templateid from BAP_QUERY_TEMPLATE where typeid='" + EscapeSql(NodeID) + "' order by pindex ");
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow item in dt.Rows)
            {
                BAP_QUERY_TEMPLATE Template = new BAP_QUERY_TEMPLATE();
                Template = TemplateDAO.GetBAP_QUERY_TEMPLATE(item[0].ToString()); 
                TemplateList.Add(Template);
            }
        }
        return TemplateList;
    }

    private static string EscapeSql(string value)
    {
        // Doubles single quotes so the value stays inside a quoted SQL literal; for example,
        // O'Neil becomes O''Neil, and null stays null.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Matches one or more comma-separated names that may contain dots, each with an optional asc
    /// or desc, such as "t.pindex asc, codename".
    /// </summary>
    private const string SortList = @"[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*";

    private static string CheckSort(string clause, string prefix)
    {
        // The whole clause must match, ignoring case and surrounding whitespace; prefix is a regex
        // placed before the list. A valid clause is returned unchanged.
        if (clause == null || !Regex.IsMatch(clause, @"^\s*" + prefix + SortList + @"\s*$", RegexOptions.IgnoreCase))
            throw new ArgumentException("orderby");
        return clause;
    }

    private static string QuoteIdList(string idArray)
    {
        // Each item is trimmed of spaces and of any surrounding single quotes, then escaped and
        // quoted again; for example, " 'a', b" becomes "'a','b'". A null idArray throws at Split.
        string[] ids = idArray.Split(',');
        for (int i = 0; i < ids.Length; i++)
            ids[i] = "'" + EscapeSql(ids[i].Trim().Trim('\'')) + "'";
        return string.Join(",", ids);
    }
}
}
