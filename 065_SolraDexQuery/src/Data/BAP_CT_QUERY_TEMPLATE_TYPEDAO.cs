/*
 * Data access for query template types through NHibernate sessions from DataSource, with raw SQL
 * through DataSource.ExecuteQuery for table, paging and join queries. Every method opens its own
 * session and closes it before returning, so the objects it returns are detached. The session
 * field is overwritten by each call, so one instance should not serve overlapping calls.
 * GetTemplateTree links all rows into a tree in memory. The PARENT overloads load one level at a
 * time and decorate each node with extra per-node queries. Get_Xh_BAP_CT_QUERY_TEMPLATE_TYPE
 * builds a flat, merged list for one review.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using System.Data;

namespace SolraDex.Query.Data
{
    public class BAP_CT_QUERY_TEMPLATE_TYPEDAO
    {
        /// <summary>
        /// NHibernate会话工厂
        /// </summary>
        private NHibernate.ISessionFactory factory;

        /// <summary>
        /// 当前使用的NHibernate会话
        /// </summary>
        private NHibernate.ISession session;

        #region BAP_CT_QUERY_TEMPLATE_TYPE表数据访问方法集合
        public BAP_CT_QUERY_TEMPLATE_TYPEDAO()
        {
            // Every session this DAO opens comes from this shared factory.
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 取出BAP_CT_QUERY_TEMPLATE_TYPE表中所有数据记录
        /// </summary>
        /// <returns>IList类型记录集合</returns>
        public IList GetBAP_CT_QUERY_TEMPLATE_TYPE()
        {
             session = factory.OpenSession();
             // Returns entity objects, not DataRows; the session closes right after, so lazily
             // loaded associations are no longer reachable through it.
             IList i = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE");
             session.Close();
             return i;
        }

        /// <summary>
        /// 通过找到的根节点的数据
        /// </summary>
        /// <returns>System.Data.DataTable类型的记录集合</returns>
        public System.Data.DataTable GetTemplateRoot()
        {
            // A root is a row with no parent or a row that names itself as its parent; roots are
            // ordered by pindex.
            return DataSource.ExecuteQuery("SELECT * from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID is null or ParentID=CodeID order by pindex");
        }

        /// <summary>
        /// 通过找到树根节点，往下加载其子类形成一个树
        /// </summary>
        /// <returns>存储树的子节点的集合</returns>
        public IList GetTemplateTree()
        {
            // Loads every row once and then builds the tree in memory, with no further queries.
            IList lst = GetBAP_CT_QUERY_TEMPLATE_TYPE();
            IList guids = new System.Collections.ArrayList(lst.Count); //的得到这个表中codeid组成的集合
            IList result = new System.Collections.ArrayList(); //存储树子元素的集合

            System.Collections.Hashtable hash = new System.Collections.Hashtable();

            foreach (BAP_CT_QUERY_TEMPLATE_TYPE info in lst)
            {
                // Keys are the Guid text forms, so guids and hash both compare by string.
                // Hashtable.Add throws if two rows share a CodeID.
                guids.Add(info.CodeID + "");
                hash.Add(info.CodeID + "", info);
            }

            foreach (BAP_CT_QUERY_TEMPLATE_TYPE info in lst)
            {
                // A row is a root when it points to itself or when its parent key is not among the
                // loaded CodeIDs; an orphan therefore becomes a root instead of being dropped.
                if ( ((info.CodeID + "") == (info.ParentID + "")) || !guids.Contains(info.ParentID + "") ||  (info.ParentID + "")=="") 
                {
                    result.Add(info);
                }
            }

            // Every row that is not a root has a parent present in hash, because any row with a
            // missing parent was already made a root. For example, A(parent A), B(parent A) and
            // C(parent B) give result [A], A.Children [B] and B.Children [C].
            foreach (BAP_CT_QUERY_TEMPLATE_TYPE info in lst)
            {
                // ArrayList.Contains falls back to reference equality, because the entity does not
                // override Equals.
                if (result.Contains(info))
                    continue;
                BAP_CT_QUERY_TEMPLATE_TYPE parent = (BAP_CT_QUERY_TEMPLATE_TYPE)hash[info.ParentID + ""];
                // Children are added in the order Find returned the rows; that query has no order
                // by clause.
                parent.Children.Add(info);
                info.Parent = parent;
            }
            return result;
        }

        /// <summary>
        /// 通过找节点的子类
        /// </summary>
        /// <returns>存储树的子节点的集合</returns>
        public IList GetSub(string typeid)
        {
            session = factory.OpenSession();
            // Returns only the direct children of typeid; a root that names itself as parent is
            // excluded by ParentID<>CodeID.
            IList i = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID<>CodeID and ParentID='" + QueryCommon.EscapeSql(typeid) + "'");
            session.Close();
            return i;
        }

        /// <summary>
        /// 取出BAP_CT_QUERY_TEMPLATE_TYPE表中所有数据记录
        /// </summary>
        /// <returns>System.Data.DataTable类型表格维护表对象类型记录集合</returns>
        public System.Data.DataTable GetBAP_CT_QUERY_TEMPLATE_TYPETable()
        {
            // Returns a DataTable, not entities, unlike GetBAP_CT_QUERY_TEMPLATE_TYPE().
            return DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE");
        }

        /// <summary>
        /// 按分页设置取得IList类型数据记录对象，指定页面和页面大小确定一起数据记录，以便在分页上显示。
        /// </summary>
        /// <param name="pageno">页码</param>
        /// <param name="pagesize">页面大小</param>
        /// <param name="total">数据总和</param>
        /// <returns>BAP_CT_QUERY_TEMPLATE_TYPE表类型数据记录对象的IList类型数据集合</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Loads the whole table and slices it in memory; total is always the full row count.
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE");
            total = dt.Rows.Count;
            System.Collections.IList goodslist = new System.Collections.ArrayList(pagesize);
            // pageno is zero-based. With pageno 2 and pagesize 10 the loop reads rows 20 to 29,
            // and it stops earlier when total is smaller. The list holds DataRow objects.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                goodslist.Add(dt.Rows[i]);
            }
            return goodslist;
        }

        /// <summary>
        /// 按分页设置取得IList类型数据记录对象，指定页面和页面大小确定一起数据记录，以便在分页上显示。
        /// </summary>
        /// <param name="pageno">页码</param>
        /// <param name="pagesize">页面大小</param>
        /// <param name="total">数据总和</param>
        /// <param name="orderby">排列顺序，例如(order by)</param>
        /// <returns>BAP_CT_QUERY_TEMPLATE_TYPE表类型数据记录对象的IList类型数据集合</returns>
        public IList GetPageBAP_CT_QUERY_TEMPLATE_TYPESort(int pageno, int pagesize, ref int total, string orderby)
        {
            // orderby may contain only letters, digits, underscores, whitespace, commas and dots;
            // anything else throws ArgumentException before any SQL is built.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM BAP_CT_QUERY_TEMPLATE_TYPE order by " + orderby);
            total = dt.Rows.Count;
            System.Collections.IList goodslist = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                goodslist.Add(dt.Rows[i]);
            }
            return goodslist;
        }

        /// <summary>
        /// 按主键取得BAP_CT_QUERY_TEMPLATE_TYPE对象，查询类型名，查找条件CodeID值
        /// </summary>
        /// <param name="id">查询类型名CodeID</param>
        /// <returns>BAP_CT_QUERY_TEMPLATE_TYPE对象</returns>
        public BAP_CT_QUERY_TEMPLATE_TYPE GetBAP_CT_QUERY_TEMPLATE_TYPE(string id)
        {
            // new Guid throws FormatException for text that is not a Guid.
            return GetBAP_CT_QUERY_TEMPLATE_TYPE(new Guid(id));
        }

        public BAP_CT_QUERY_TEMPLATE_TYPE GetBAP_CT_QUERY_TEMPLATE_TYPE(Guid id)
        {
            session = factory.OpenSession();
            // The id is a Guid, so its text has only hex digits and hyphens and is placed in the
            // literal as is.
            IList i = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE d where d.CodeID='" + id.ToString() + "'");
            session.Close();
            // Returns null when no row has this CodeID.
            if (i.Count > 0)
                return (BAP_CT_QUERY_TEMPLATE_TYPE)(i[0]);
            return null;
        }

        /// <summary>
        /// 根据主键修改BAP_CT_QUERY_TEMPLATE_TYPE数据库表数据记录
        /// </summary>
        /// <param name="table">要修改的BAP_CT_QUERY_TEMPLATE_TYPE对象数据记录</param>
        /// <param name="id">数据记录CodeID</param>
        /// <returns>成功修改BAP_CT_QUERY_TEMPLATE_TYPE对象数据记录</returns>
        public BAP_CT_QUERY_TEMPLATE_TYPE Update(BAP_CT_QUERY_TEMPLATE_TYPE table, Guid id)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // Attaches the given object under identifier id; the commit below writes its
                // current field values.
                session.Update(table, id);
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the session when an exception skipped the close inside try; on success it
                // is already closed.
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }

            // Returns the same instance that was passed in.
            return table;

        }
        //重载方法
        public BAP_CT_QUERY_TEMPLATE_TYPE Update(BAP_CT_QUERY_TEMPLATE_TYPE table, string id)
        {
            // Parses id first, so a string that is not a Guid throws before any session opens.
            return Update(table, new Guid(id));
        }
        /// <summary>
        /// 按主键删除BAP_CT_QUERY_TEMPLATE_TYPE数据库表中指定的单个数据记录
        /// </summary>
        /// <param name="id">CodeID值</param>
        public void Delete(string id)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // NHibernate loads the objects that match this query and deletes them inside the
                // transaction; no match deletes nothing.
                session.Delete("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID ='" + QueryCommon.EscapeSql(id) + "'");
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }
        }

        /// <summary>
        /// 按主键删除BAP_CT_QUERY_TEMPLATE_TYPE数据库表中指定的多个数据记录
        /// </summary>
        /// <param name="idArray">查询类型名CodeID的数组，以逗号隔开</param>
        public void DeleteArray(string idArray)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                string ids = "";
                // Each part is stripped of spaces and single quotes and then parsed as a Guid. A
                // malformed or empty part, including an empty idArray, throws before the delete
                // runs.
                foreach (string part in idArray.Split(','))
                {
                    if (ids != "")
                        ids += ",";
                    // For example, "'a1…', b2…" becomes "'a1…','b2…'", with each Guid rewritten in
                    // its standard hyphenated form.
                    ids += "'" + new Guid(part.Trim().Trim('\'').Trim()).ToString() + "'";
                }
                session.Delete("from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID in (" + ids + ")");
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }

        }
        /// <summary>
        /// orderby is appended straight after the entity name, so it must carry its own "order by"
        /// words, for example "order by PIndex". The same character check as the paging method
        /// applies.
        /// </summary>
        public IList GetBAP_CT_QUERY_TEMPLATE_TYPESort(string orderby)
        {
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            session = factory.OpenSession();
            IList i;
            // A null or empty orderby returns every row unsorted.
            if ((orderby ?? "") != "")
                i = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE " + orderby);
            else
                i = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE");
            session.Close();
            return i;
        }
        /// <summary>
        /// 往BAP_CT_QUERY_TEMPLATE_TYPE数据库表中增加新记录
        /// </summary>
        /// <param name="table">BAP_CT_QUERY_TEMPLATE_TYPE对象数据类型</param>
        /// <returns>BAP_CT_QUERY_TEMPLATE_TYPE对象数据类型</returns>
        public BAP_CT_QUERY_TEMPLATE_TYPE Save(BAP_CT_QUERY_TEMPLATE_TYPE table)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // Inserts the row inside the transaction; the same instance is returned after
                // commit.
                session.Save(table);
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }
            return table;
        }
        /// <summary>
        /// 创建报表树，树的根节点是 父节点ID为null 或 父节点ID=编号
        /// </summary>
        /// <returns>报表树的根节点</returns>
        public IList GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT()
        {
            session = factory.OpenSession();
            // Uses the same root rule as GetTemplateRoot, but returns entity objects.
            IList roots = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID is null or ParentID=CodeID order by pindex ");
            session.Close();
            return roots;
        }

        /// <summary>
        /// 创建报表树，树的其他节点是包括子和孙子...
        /// </summary>
        /// <param name="PARENTID">要寻找子树的节点编号</param>
        /// <returns>报表树的子树</returns>
        public IList GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(string PARENTID)
        {
            session = factory.OpenSession();
            // Loads one level of children of PARENTID, ordered by pindex.
            IList lsInsertTemplateTypes = session.Find("from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID='" + QueryCommon.EscapeSql(PARENTID) + "' order by pindex ");
            session.Close();
            // Each child costs up to four more queries (up to two for HasChildren, one for the ID
            // string, and one plus a lookup per template for the list), so the cost grows with the
            // number of children.
            foreach (BAP_CT_QUERY_TEMPLATE_TYPE item in lsInsertTemplateTypes)
            {
                item.HasChildren = HasChildren(item.CodeID.ToString());
                item.TemplateID_String = Get_TemplateID_String(item.CodeID.ToString());
                item.BAP_QUERY_TEMPLATEs = Get_TemplateIDs(item.CodeID.ToString());
            }
            return lsInsertTemplateTypes;
        }

        /// <summary>
        /// 查找树节点是否有子节点
        /// </summary>
        /// <param name="NodeID">树节点的标识</param>
        /// <returns>true 有子节点 false 无子节点</returns>
        public bool HasChildren(string NodeID)
        {
            // Checks for a child type row first. Only when there is none does it look for
            // templates linked to this node through the group table, so a type with templates but
            // no subtypes still counts as having children.
            System.Data.DataTable data = DataSource.ExecuteQuery("select * from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID='" + QueryCommon.EscapeSql(NodeID) + "'");
            if (data.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                data = DataSource.ExecuteQuery("select * from BAP_QUERY_TEMPLATE d inner join bap_query_template_group_r  tgr on tgr.QueryTemplateID=d.TemplateID where  tgr.groupid='" + QueryCommon.EscapeSql(NodeID) + "' order by d.pindex");
                if (data.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 查询树节点的所有页面编号,交给js处理
        /// </summary>
        /// <param name="NodeID">树节点的标识</param>
        /// <returns>树节点拼成的字符串</returns>
        public string Get_TemplateID_String(string NodeID)
        {
            string Templates = "";
            // Template IDs linked to the node through bap_query_template_group_r, in template
            // pindex order.
            System.Data.DataTable data = DataSource.ExecuteQuery("select d.templateid from BAP_QUERY_TEMPLATE d inner join bap_query_template_group_r  tgr on tgr.QueryTemplateID=d.TemplateID where  tgr.groupid='" + QueryCommon.EscapeSql(NodeID) + "' order by d.pindex");
            if (data.Rows.Count > 0)
            {
                foreach (System.Data.DataRow r in data.Rows)
                {
                    // Joins IDs with "|"; three templates give "t1|t2|t3", and no templates give
                    // the empty string.
                    if (Templates == "")
                    {
                        Templates = r[0] + "";
                    }
                    else
                    {
                        Templates += "|" + r[0];
                    }
                }
            }
            return Templates;
        }

        /// <summary>
        /// 查询树节点的集合
        /// </summary>
        /// <param name="NodeID">树节点的标识</param>
        /// <returns>树节点集合</returns>
        public IList Get_TemplateIDs(string NodeID)
        {
            IList Templates = new System.Collections.ArrayList();
            BAP_QUERY_TEMPLATEDAO templateDAO = new BAP_QUERY_TEMPLATEDAO();
            // Runs the same join as Get_TemplateID_String, then loads each template by its ID
            // through BAP_QUERY_TEMPLATEDAO, keeping pindex order.
            System.Data.DataTable data = DataSource.ExecuteQuery("select d.templateid from BAP_QUERY_TEMPLATE d inner join bap_query_template_group_r  tgr on tgr.QueryTemplateID=d.TemplateID where  tgr.groupid='" + QueryCommon.EscapeSql(NodeID) + "' order by d.pindex");
            if (data.Rows.Count > 0)
            {
                foreach (System.Data.DataRow r in data.Rows)
                {
                    BAP_QUERY_TEMPLATE temp = new BAP_QUERY_TEMPLATE();
                    temp = templateDAO.GetBAP_QUERY_TEMPLATE(r[0] + "");
                    Templates.Add(temp);
                }
            }
            return Templates;
        }
        #endregion

        /// <summary>
        /// 根据审核编号取得校核模板对应的查询类型集合
        /// </summary>
        /// <param name="reviewid">审核编号</param>
        /// <returns>查询类型集合</returns>
        public IList Get_Xh_BAP_CT_QUERY_TEMPLATE_TYPE(string reviewid)
        {
            IList lst = null;
            // An empty reviewid returns null, not an empty list.
            if (reviewid != "")
            {
                // The inner query follows the review's template links to the query templates,
                // their s_Input_Template_xh_R rows and the type rows. This yields distinct type,
                // input template and template combinations. The outer join adds the input
                // template's name and url.
                string sql = "select tt.*,t.templatename,t.url from s_input_template t inner join";
                sql += "(";
                sql += "select distinct ";
                sql += "c.codeid,c.codename,c.pindex,xh.inputtemplateid,tr.templateid ";
                sql += "from ";
                sql += "s_review_template_r tr ";
                sql += "inner join s_review sr ";
                sql += "on tr.reviewid=sr.reviewid ";
                sql += "inner join bap_query_template bt ";
                sql += "on bt.templateid=tr.templateid ";
                sql += "inner join s_Input_Template_xh_R xh ";
                sql += "on bt.templateid=xh.xhtemplateid ";
                sql += "inner join bap_ct_query_template_type c ";
                sql += "on c.codeid= xh.codeid ";
                sql += "where sr.reviewid='" + QueryCommon.EscapeSql(reviewid) + "' ";
                sql += ") tt ";
                sql += "on t.inputtemplateid=tt.inputtemplateid ";
                sql += " order by tt.pindex ";
                System.Data.DataTable dt = DataSource.ExecuteQuery(sql);

                // Copies the result into a table whose columns all default to string type; the
                // "templates" column takes the templateid value.
                System.Data.DataTable Dataset = new System.Data.DataTable();
                System.Data.DataColumn dc_codeid = new System.Data.DataColumn("codeid");
                Dataset.Columns.Add(dc_codeid);
                dc_codeid = new System.Data.DataColumn("codename");
                Dataset.Columns.Add(dc_codeid);
                dc_codeid = new System.Data.DataColumn("inputtemplateid");
                Dataset.Columns.Add(dc_codeid);
                dc_codeid = new System.Data.DataColumn("templatename"); //模板的名称字段
                Dataset.Columns.Add(dc_codeid);
                dc_codeid = new System.Data.DataColumn("url"); //模板的url字段
                Dataset.Columns.Add(dc_codeid);
                dc_codeid = new System.Data.DataColumn("templates"); //模板的名称和URL的字段
                Dataset.Columns.Add(dc_codeid);
                dc_codeid = new System.Data.DataColumn("pindex");
                Dataset.Columns.Add(dc_codeid);

                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow r in dt.Rows)
                    {
                        System.Data.DataRow newrow = Dataset.NewRow();
                        // The array order must match the order the columns were added above:
                        // codeid, codename, inputtemplateid, templatename, url, templateid into
                        // templates, pindex.
                        newrow.ItemArray = new object[7] { r["codeid"] + "", r["codename"] + "", r["inputtemplateid"] + "", r["templatename"] + "", r["url"] + "", r["templateid"] + "",  r["pindex"] + "" };
                        Dataset.Rows.Add(newrow);
                    }
                }

                string[] TableName = new string[] { "inputtemplateid", "templatename", "url" };
                System.Data.DataView dv = Dataset.DefaultView;
                // pindex is a string column here, so the sort is textual: "10" sorts before "9".
                // Rows with the same codeid share a pindex, so they end up adjacent.
                dv.Sort = "pindex,codeid asc";
                System.Data.DataTable TempDt = dv.ToTable();
                int count = TempDt.Rows.Count;
                string codeid = "";
                // Walks backward, folding row k into row k-1 when both have the same codeid and
                // then deleting row k. Going backward keeps the lower indices valid while rows are
                // removed.
                for (int k = count - 1; k >= 0; k--)
                {
                    for (int j = 0; j < TableName.Length; j++)
                    {
                        string TabValue = "";
                        string tablename = TableName[j];
                        // At k = 0, codeid keeps the value from the previous step; the k != 0
                        // checks below stop any merge or delete of the first row.
                        if (k > 0)
                        {
                            codeid = TempDt.Rows[k - 1]["codeid"].ToString();
                            TabValue = TempDt.Rows[k - 1][tablename].ToString();
                        }

                        if (codeid == TempDt.Rows[k]["codeid"].ToString())
                        {
                            if (k != 0)
                            {
                                string VName = TempDt.Rows[k][tablename].ToString();
                                System.Data.DataRow dr = TempDt.Rows[k - 1];
                                dr["templates"] = dr["templates"] + "," + TempDt.Rows[k]["templates"];//特殊情况:同一个codeid对应多个url地址
                                if (TabValue != "" && VName != "")
                                {
                                    // Joins differing values with "^", newer rows first. For
                                    // example, url "a" in row k-1 and "b" in row k give "b^a", and
                                    // a later row with "a" keeps "b^a" because it already contains
                                    // "a".
                                    if (VName.IndexOf(TabValue) < 0)
                                    {
                                        TabValue = VName + "^" + TabValue;
                                    }
                                    else
                                    {
                                        TabValue = VName;
                                    }
                                    TempDt.Rows[k - 1][tablename] = TabValue;
                                }
                            }
                        }

                    }
                    // Removes row k only after its values were merged into row k-1.
                    if (codeid == TempDt.Rows[k]["codeid"].ToString())
                    {
                        if (k != 0)
                        {
                            TempDt.Rows[k].Delete();
                        }
                    }
                }

                lst = new System.Collections.ArrayList(TempDt.Rows.Count);
                for (int i = 0; i < TempDt.Rows.Count; i++)
                {
                    System.Data.DataRow r = TempDt.Rows[i];
                    BAP_CT_QUERY_TEMPLATE_TYPE t = new BAP_CT_QUERY_TEMPLATE_TYPE();
                    // Throws FormatException if a codeid is not Guid text.
                    t.CodeID = new Guid(r["codeid"] + "");
                    t.CodeName = r["codename"] + "";
                    t.InputTemplateID = r["inputtemplateid"] + "";
                    t.InputTemplateName = r["templatename"] + "";
                    t.InputTemplateUrl = r["url"] + "";
                    // Every merged row is marked as having children, and TemplateID_String takes
                    // the merged templates column.
                    t.HasChildren = true;
                    t.TemplateID_String = r["templates"] + "";
                    lst.Add(t);
                }
            }
            return lst;
        }
    }
}
