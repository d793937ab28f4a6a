/*
 * Builds the XML tree of query template groups stored in BAP_CT_QUERY_TEMPLATE_TYPE, where each
 * row names its parent through parentid. GetSubTreeNode returns only the group hierarchy.
 * GetSubNode also fills each group with its saved queries (temp_common), then its child groups,
 * then the templates the user may see (temp_para or temp_nonpara). Both recurse once per child
 * row, with two queries per group. TraverseNode flattens the result with a level attribute, and
 * Helper reads attributes back out of the elements.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace SolraDex.Query.Web.Controller
{
	public class TemplateTree
	{
		/// <summary>
		/// Gives each child its parent's level plus one and adds elements in document order; for
		/// example, a root at 1 yields children at 2.
		/// </summary>
		public void TraverseNode(IList all, XmlElement node, int level)
		{

			all.Add(node);
			node.SetAttribute("level", level.ToString()); 
			foreach (XmlElement nd in node.ChildNodes)
			{
				level ++;
				TraverseNode(all, nd, level);
				level --;
			}
		}


		/// <summary>
		/// 得到从codetype数据库 parentid为parentID的所有节点数据
		/// </summary>
		/// <param name="doc">xmldocument</param>
		/// <param name="parentID">父节点CodeID</param>
        public XmlElement GetSubTreeNode(XmlDocument doc, String parentID)
		{
			// Fetches the group's own row; when it is missing, the method returns null and the
			// caller drops the branch.
			String sql ="select * from BAP_CT_QUERY_TEMPLATE_TYPE where codeid  = '"+QueryWebCommon.EscapeSql(parentID)+"'";
			 DataTable dtroot = DataSource.ExecuteQuery(sql);

			 if (dtroot.Rows.Count > 0) //说明有子节点
			 {
				 XmlElement retRoot= doc.CreateElement("node");
				 //设定开始节点
				 setTypePropValue(doc,retRoot, dtroot, parentID);
				 //插入子节点
					String sql1 ="select * from BAP_CT_QUERY_TEMPLATE_TYPE where parentid  = '"+QueryWebCommon.EscapeSql(parentID)+"' and parentid <> codeid order by pindex ";
					// The query excludes rows whose parentid equals their codeid, since a root
					// stored as its own parent would otherwise recurse into itself without end.
					// Children come in pindex order.
					DataTable dtchild = DataSource.ExecuteQuery(sql1);

					if (dtchild.Rows.Count > 0)
					{
						foreach (DataRow dr in dtchild.Rows)
						{
							XmlElement cnode = GetSubTreeNode(doc, dr["codeid"] + "");
                            // null + "" is "", so a null child is skipped rather than appended.
                            if (cnode + "" != "")
								retRoot.AppendChild(cnode);
						}
					}
				 return retRoot;
			 }
			 else
				 // 没有节点，返回null
				 return null;
		}

        /// <summary>
        /// 得到从ars节点数据库 tblcod 为parentID的所有节点数据
        /// </summary>
        /// <param name="doc">xmldocument</param>
        /// <param name="parentID">父节点CodeID</param>
        /// <returns>如果没有子节点，返回null</returns>
        public XmlElement GetSubNode(XmlDocument doc, String parentID)
        {
            String sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where codeid  = '" + QueryWebCommon.EscapeSql(parentID) + "'";
            DataTable dtroot = DataSource.ExecuteQuery(sql);

            if (dtroot.Rows.Count > 0) //说明有子节点
            {
                XmlElement retRoot = doc.CreateElement("node");
                //设定开始节点
                setTypePropValue(doc, retRoot, dtroot, parentID);
                //插入子节点
                joinCommonTempPropValue(doc, retRoot, parentID);

                // Saved queries are appended before the child groups, and templates after them,
                // which sets the order of children under a group.
                String sql1 = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where parentid  = '" + QueryWebCommon.EscapeSql(parentID) + "' and parentid <> codeid order by pindex ";//分组排序
                DataTable dtchild = DataSource.ExecuteQuery(sql1);

                if (dtchild.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtchild.Rows)
                    {
                        XmlElement cnode = GetSubNode(doc, dr["codeid"] + "");
                        if (cnode + "" != "")
                            retRoot.AppendChild(cnode);
                    }
                }


                // Any exception while loading templates is caught, so the group is still returned
                // with its queries, its subgroups and any templates appended before the failure.
                try
                {
                    setTempPropValue(doc, retRoot, parentID);//分组下模板排序
                }
                catch (Exception err)
                {
                }
                return retRoot;
            }
            else
                // 没有节点，返回null
                return null;
        }

		/// <summary>
		/// 设定树节点类型值
		/// </summary>
		/// <param name="doc">xml文档</param>
		/// <param name="retRoot">要设定的元素</param>
		/// <param name="parentID">目录编码</param>
		public void setTypePropValue(XmlDocument doc, XmlElement retRoot, DataRow dr , String parentID)
		{
				// DataRow variant of the group attribute setter: name, desc and value are added
				// only when their column is non-empty, while parentid falls back to "-1" for a row
				// with no parent.
				retRoot.SetAttribute("id", parentID);
				retRoot.SetAttribute("type", "type");//设置类型为分组
				if (dr["codename"] + "" != "")
				{ retRoot.SetAttribute("name", dr["codename"] + "");}
				if (dr["description"] + "" != "")
				{ retRoot.SetAttribute("desc",  dr["description"] + ""); }
				if (dr["codevalue"] + "" != "")
				{ retRoot.SetAttribute("value",  dr["codevalue"] + ""); }
				if (dr["parentid"] + "" != "")
				{ retRoot.SetAttribute("parentid", dr["parentid"] + ""); }
				else
				{
					retRoot.SetAttribute("parentid", "-1");
				}
				 
		}

        /// <summary>
		/// 设定树节点类型值
		/// </summary>
		/// <param name="doc">xml文档</param>
		/// <param name="retRoot">要设定的元素</param>
		/// <param name="parentID">目录编码</param>
        public void setTypePropValue(XmlDocument doc, XmlElement retRoot, DataTable dtroot, String parentID)
        {
            // Uses only Rows[0], so callers check Rows.Count first; the attributes are set as in
            // the DataRow overload.
            retRoot.SetAttribute("id", parentID);
            retRoot.SetAttribute("type", "type");//设置类型为分组
            if (dtroot.Rows[0]["codename"] + "" != "")
            { retRoot.SetAttribute("name", dtroot.Rows[0]["codename"] + ""); }
            if (dtroot.Rows[0]["description"] + "" != "")
            { retRoot.SetAttribute("desc", dtroot.Rows[0]["description"] + ""); }
            if (dtroot.Rows[0]["codevalue"] + "" != "")
            { retRoot.SetAttribute("value", dtroot.Rows[0]["codevalue"] + ""); }
            if (dtroot.Rows[0]["parentid"] + "" != "")
            { retRoot.SetAttribute("parentid", dtroot.Rows[0]["parentid"] + ""); }
            else
            {
                retRoot.SetAttribute("parentid", "-1");
            }

        }

        public void setTempPropValue(XmlDocument doc, XmlElement retRoot, String groupid, DataRow[] drs)
        {
            // Builds template children from rows already loaded. An ispara of "1" gives temp_para,
            // and anything else, including DBNull, gives temp_nonpara. parentid is the groupid
            // argument, not a column.
            foreach (DataRow dr in drs)
            {
                XmlElement tmp = doc.CreateElement("node");
                tmp.SetAttribute("id", dr["TemplateID"] + "");
                String ispara = dr["ispara"] + "";
                String typeid = ispara == "1" ? "temp_para" : "temp_nonpara";
                tmp.SetAttribute("type", typeid);
                tmp.SetAttribute("name", dr["name"] + "");
                tmp.SetAttribute("desc", dr["description"] + "");
                tmp.SetAttribute("parentid", groupid);
                tmp.SetAttribute("displaytemplateid", dr["displaytemplateid"] + "");
                retRoot.AppendChild(tmp);
            }
        }

        public void setTempPropValue(XmlDocument doc, XmlElement retRoot, String parentID)
        {
            // Template-rights filter for the current user, applied to every group except the four
            // listed ids.
            string ftr = SolraDex.GBXXGL.Web.UserRight.GetTemplateRight();
            SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO templdao = new SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO();
            IList list = null;
            // For these four group ids, all templates of the type are listed without the rights
            // filter.
            if (parentID == "eedd21fb-ec9c-46ae-909a-147148d405e2" || parentID == "5e733f60-bae7-4dd5-8ee7-3cdd018c9fac" ||
                parentID == "db603ecb-b638-4b65-b27f-a86d895cd1f2" || parentID == "f7fb9388-1d00-4c8b-a626-09ac9f340e1b")
                list = templdao.GetBAP_QUERY_TEMPLATE_by_TYPEID(parentID);
            else
                list = templdao.GetBAP_QUERY_TEMPLATE_RIGHT_BY_TYPEID(parentID, ftr);

            Data.BAP_QUERY_TEMPLATE temp = new SolraDex.Query.Data.BAP_QUERY_TEMPLATE();
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    string type = "";
                    temp = (SolraDex.Query.Data.BAP_QUERY_TEMPLATE)list[i];
                    // Each template costs a display-template lookup here and a parameter lookup in
                    // isPara.
                    type = templdao.GetBAP_QUERY_DISPLAY_TEMPLATEID(temp.TemplateID + "");
                    XmlElement tmp = doc.CreateElement("node");
                    tmp.SetAttribute("id", temp.TemplateID + "");
                    if (isPara(temp.TemplateID + ""))
                        //设置类型为模板
                        tmp.SetAttribute("type", "temp_para");
                    else
                        //设置类型为非模板
                        tmp.SetAttribute("type", "temp_nonpara");
                    // name and desc are set only when non-empty, so an element may lack them;
                    // parentid is always set, and is empty when parentID is null.
                    if ((temp.TemplateName == null ? "" : temp.TemplateName) != "")
                    {
                        tmp.SetAttribute("name", temp.TemplateName == null ? "" : temp.TemplateName);
                    }
                    if ((temp.Template_Desc == null ? "" : temp.Template_Desc) != "")
                    {
                        tmp.SetAttribute("desc", temp.Template_Desc == null ? "" : temp.Template_Desc);
                    }
                    tmp.SetAttribute("parentid", parentID == null ? "" : parentID);
                    tmp.SetAttribute("displaytemplateid", type);
                    retRoot.AppendChild(tmp);
                }
            }

        }


		/// <summary>
		/// 判断模板是否是参数模板
		/// </summary>
		/// <param name="tempid">模板编码</param>
		/// <returns>是否</returns>
		public bool isPara(String tempid)
		{
			SolraDex.Query.Data.BAP_QUERY_PARAMETERDAO paramDao = new SolraDex.Query.Data.BAP_QUERY_PARAMETERDAO();
			// Creates one new parameter DAO per call and returns true when it reports parameters
			// for tempid.
			return paramDao.HasParam_by_TemplateID(tempid);
		}

        public void joinCommonTempPropValue(XmlDocument doc, XmlElement retRoot, String typeID)
        {

            SolraDex.Query.Data.BAP_QUERY_QUERYTEMPLATEDAO querytempdao = new SolraDex.Query.Data.BAP_QUERY_QUERYTEMPLATEDAO();
            // Each saved query of this group becomes a temp_common child that carries its template
            // id, display template id and url; null text fields become empty attributes.
            IList list = querytempdao.GetBAP_QUERY_QUERYTEMPLATE_By_TypeID(typeID);
            Data.BAP_QUERY_QUERYTEMPLATE temp = new SolraDex.Query.Data.BAP_QUERY_QUERYTEMPLATE();
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    temp = (SolraDex.Query.Data.BAP_QUERY_QUERYTEMPLATE)list[i];

                    XmlElement tmp = doc.CreateElement("node");
                    tmp.SetAttribute("id", temp.QueryID + "");
                    //设置类型为非模板
                    tmp.SetAttribute("type", "temp_common");
                    tmp.SetAttribute("name", temp.QueryName == null ? "" : temp.QueryName);
                    tmp.SetAttribute("desc", temp.QueryDesc == null ? "" : temp.QueryDesc);
                    tmp.SetAttribute("tempid", temp.TemplateID == null ? "" : temp.TemplateID);
                    tmp.SetAttribute("displaytempid", temp.DisplayTemplateID == null ? "" : temp.DisplayTemplateID);
                    tmp.SetAttribute("url", temp.URL == null ? "" : temp.URL);
                    retRoot.AppendChild(tmp);
                }
            }
        }
	}

	//通过xsl得到的一些属性
	public class Helper
	{
		/// <summary>
		/// 转换成int
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public int ParseInt(String val)
		{
			// Throws FormatException for non-numeric text.
			return Int32.Parse(val);
		}
		/// <summary>
		/// 取得元素level属性
		/// </summary>
		/// <param name="ele">元素</param>
		/// <returns>level属性值</returns>
		public int GetLevel(XmlElement ele)
		{
			// Requires TraverseNode to have set level; without it, GetAttribute gives "" and
			// Convert.ToInt32 throws FormatException.
			return Convert.ToInt32(ele.GetAttribute("level"));
		}
		/// <summary>
		/// 取得模板编码
		/// </summary>
		/// <param name="ele">构件元素</param>
		/// <returns>模板编码</returns>
		public string GetTempID(XmlElement ele)
		{
			// GetAttribute returns "" for a missing attribute, so the result is never null.
			return ele.GetAttribute("id") == null ? "" : ele.GetAttribute("id");
		}
		/// <summary>
		/// 取得描述
		/// </summary>
		/// <param name="ele">构件元素</param>
		/// <returns>描述</returns>
		public string GetDesc(XmlElement ele)
		{
			return ele.GetAttribute("desc") == null ? "" : ele.GetAttribute("desc");
		}
		/// <summary>
		/// 取得父亲的编码
		/// </summary>
		/// <param name="ele">构件元素</param>
		/// <returns>父亲编码</returns>
		public string GetParentID(XmlElement ele)
		{
			// Reads parentid, which group and template nodes carry; saved-query nodes
			// (temp_common) have none and return "".
			return ele.GetAttribute("parentid") == null ? "" : ele.GetAttribute("parentid");
		}
		/// <summary>
		/// 取得构件类型
		/// </summary>
		/// <param name="ele">构件元素</param>
		/// <returns>构件类型</returns>
		public string GetType(XmlElement ele)
		{
			// Returns "type" for groups, or temp_common, temp_para or temp_nonpara for the entries
			// inside them.
			return ele.GetAttribute("type") == null ? "" : ele.GetAttribute("type");
		}


	}
}
