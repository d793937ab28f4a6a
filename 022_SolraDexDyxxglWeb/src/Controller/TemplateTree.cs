/*
 * Builds an XML tree of query template types from BAP_CT_QUERY_TEMPLATE_TYPE, where each type
 * becomes a "node" element holding its common-template nodes, its sub-type nodes and its template
 * nodes. GetSubNode builds the tree recursively from a root type id. TraverseNode then flattens it
 * depth-first into a list and writes a "level" attribute on each node. Helper reads those
 * attributes back, so GetLevel needs TraverseNode to have run first.
 */
#region     公共命名空间引用区域
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using NVelocity;
using NVelocity.Context;
using NVelocity.App;
using NVelocity.Exception;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using System.Web;
#endregion

namespace SolraDex.Dyxxgl.Web.Controller
{
    /// <summary>	
    /// 项目名称：综合查询
    /// 模块名称：模板查询页面树型菜单
    /// 文件名称：TemplateTree.cs
    /// 描述说明：生成模板类型及模板信息的树型结构
    /// </summary>
    public class TemplateTree
    {        
        /// <summary>
        /// 对所有节点进行深度优先的遍历，同时记录每个节点是几层的。
        /// </summary>
        /// <param name="all"></param>
        /// <param name="node"></param>
        /// <param name="level"></param>		
        public void TraverseNode(System.Collections.IList all, XmlElement node, int level)
        {
            //加入节点
            all.Add(node);
            // Nodes are added in pre-order, and the level is written before the children are
            // visited.
            node.SetAttribute("level", level.ToString());			
            // Each child is cast to XmlElement; the tree built here only contains elements, so the
            // cast holds.
            foreach (XmlElement child in node.ChildNodes)
            {
                // Incrementing then restoring gives every child level+1: a root at 0 has children
                // at 1 and grandchildren at 2.
                level = level + 1;
                TraverseNode(all, child, level);
                level--;
            }
        }
        
        /// <summary>
        /// 递归调用获得树型结构
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public XmlElement GetSubNode(XmlDocument doc, string parentID)
        {
            // 取当前parentID下的树型节点
            string sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where codeid  = '" + (parentID ?? "").Replace("'", "''") + "'";
            
            // Finds the type row by its own codeid; no row makes this method return null.
            DataTable dt = DataSource.ExecuteQuery(sql);  
            //查询当前节点的信息是否存在
            if (dt.Rows.Count > 0)
            {
                // Child order in the node is common templates first, then sub-types by pindex,
                // then ordinary templates.
                XmlElement retRoot = doc.CreateElement("node");
                //设置节点属性
                setTypePropValue(doc, retRoot, dt, parentID);
                //设置公用模板的信息

                joinCommonTempPropValue(doc, retRoot, parentID);
                
                // "parentid <> codeid" excludes a row naming itself as parent, which would
                // otherwise recurse without end.
                string strsql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where parentid  = '" + (parentID ?? "").Replace("'", "''") + "' and parentid <> codeid order by pindex ";
                
                DataTable dttype = DataSource.ExecuteQuery(strsql);
                
                if (dttype.Rows.Count > 0)
                {
                    foreach (DataRow dr in dttype.Rows)
                    {
                        //递归调用获取树型子节点
                        XmlElement subNode = GetSubNode(doc, dr["codeid"].ToString());
                        // Convert.ToString of a null element is "", so missing sub-types are
                        // skipped while real elements are appended.
                        if (Convert.ToString(subNode) != "")
                        {
                            retRoot.AppendChild(subNode);
                        }
                    }

                    
                }

                // Any exception while adding templates is caught and ignored, so the type node is
                // still returned, possibly with some or none of its templates.
                try{
                    setTempPropValue(doc,retRoot,parentID);
                }
                catch(Exception)
                {
                    
                }
                
                return retRoot;
            }
            else
            {
                return null;
            }
        }
        #region 设置节点类型为类型属性
        /// <summary>
        /// 设置节点类型为类型属性
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="retRoot"></param>
        /// <param name="dtroot"></param>
        /// <param name="parentID"></param>
        public void setTypePropValue(XmlDocument doc, XmlElement retRoot, DataTable dtroot, string parentID)
        {

            // id is the type's own codeid passed in as parentID; type "type" marks it as a
            // category node.
            retRoot.SetAttribute("id", parentID);
            retRoot.SetAttribute("type","type");
            // name, desc and value are set only when non-empty; reading a missing attribute later
            // gives "".
            if (dtroot.Rows[0]["codename"].ToString() != "")
            {
                retRoot.SetAttribute("name", dtroot.Rows[0]["codename"].ToString());
            }
            if (dtroot.Rows[0]["description"].ToString() != "")
            {
                retRoot.SetAttribute("desc", dtroot.Rows[0]["description"].ToString());
            }
            if (dtroot.Rows[0]["codevalue"].ToString() != "")
            {
                retRoot.SetAttribute("value", dtroot.Rows[0]["codevalue"].ToString());
            }
            if (dtroot.Rows[0]["parentid"].ToString() != "")
            {
                retRoot.SetAttribute("parentid", dtroot.Rows[0]["parentid"].ToString());
            }
            else
            {
                // A type with no parent gets parentid "-1".
                retRoot.SetAttribute("parentid", "-1");
            }
        }
        #endregion

        #region 放模板信息
        public void setTempPropValue(XmlDocument doc, XmlElement retRoot, string parentID)
        {
            BAP_QUERY_TEMPLATEDAO templateDAO = new BAP_QUERY_TEMPLATEDAO();
            IList list = templateDAO.GetBAP_QUERY_TEMPLATE_by_TYPEID(parentID);

            #region 放模版
            BAP_QUERY_TEMPLATE objtmp = new BAP_QUERY_TEMPLATE();
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    string displaytemplateId = "";
                    objtmp = (BAP_QUERY_TEMPLATE)list[i];
                    // The display template id is looked up once per template.
                    displaytemplateId = templateDAO.GetBAP_QUERY_DISPLAY_TEMPLATEID(objtmp.TemplateID.ToString());
                    XmlElement childTypeNode = doc.CreateElement("node");
                    childTypeNode.SetAttribute("id", objtmp.TemplateID.ToString());
                    // Templates with parameters get type "temp_para", others "temp_nonpara".
                    if (isPara(objtmp.TemplateID.ToString()))
                    {
                        childTypeNode.SetAttribute("type", "temp_para");
                    }
                    else
                    {
                        childTypeNode.SetAttribute("type", "temp_nonpara");
                    }
                    if ((objtmp.TemplateName == null ? "" : objtmp.TemplateName) != "")
                    {
                        childTypeNode.SetAttribute("name", objtmp.TemplateName == null ? "" : objtmp.TemplateName);
                    }
                    if ((objtmp.Template_Desc == null ? "" : objtmp.Template_Desc) != "")
                    {
                        childTypeNode.SetAttribute("desc", objtmp.Template_Desc == null ? "" : objtmp.Template_Desc);
                    }
                    if (objtmp.TypeID.ToString() != "")
                    {
                        childTypeNode.SetAttribute("parentid", objtmp.TypeID.ToString());
                    }
                    // displaytemplateid is always written, even when the lookup gives "".
                    childTypeNode.SetAttribute("displaytemplateid", displaytemplateId);
                    retRoot.AppendChild(childTypeNode);
                }
            }
            #endregion
        }
        #endregion

        #region 验证当前模板是否带参数

        #region 验证当前模板是否带参数
        /// <summary>
        /// 验证当前模板是否带参数
        /// </summary>
        /// <param name="tempid"></param>
        /// <returns></returns>
        public bool isPara(string tempid)
        {
            BAP_QUERY_PARAMETERDAO paraDAO = new BAP_QUERY_PARAMETERDAO();
            return paraDAO.HasParam_by_TemplateID(tempid);
        }
        #endregion
        #endregion

        #region 添加公用模板
        /// <summary>
        /// 添加公用模板
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="typeID"></param>
        public void joinCommonTempPropValue(XmlDocument doc, XmlElement retRoot, string typeID)
        {
            #region 放公用模版
            // Common templates always get every attribute, with null fields written as "", and
            // type "temp_common".
            BAP_QUERY_QUERYTEMPLATEDAO comtmpDAO = new BAP_QUERY_QUERYTEMPLATEDAO();
            IList list = comtmpDAO.GetBAP_QUERY_QUERYTEMPLATE_By_TypeID(typeID);
            BAP_QUERY_QUERYTEMPLATE objtmp = new BAP_QUERY_QUERYTEMPLATE();
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    objtmp = (BAP_QUERY_QUERYTEMPLATE)list[i];
                    XmlElement childTypeNode = doc.CreateElement("node");
                    childTypeNode.SetAttribute("id", objtmp.QueryID.ToString());
                    childTypeNode.SetAttribute("type", "temp_common");
                    childTypeNode.SetAttribute("name", objtmp.QueryName == null ? "" : objtmp.QueryName);
                    childTypeNode.SetAttribute("desc", objtmp.QueryDesc == null ? "" : objtmp.QueryDesc);
                    childTypeNode.SetAttribute("tempid", objtmp.TemplateID == null ? "" : objtmp.TemplateID);
                    childTypeNode.SetAttribute("displaytempid", objtmp.DisplayTemplateID== null ? "" : objtmp.DisplayTemplateID);
                    childTypeNode.SetAttribute("url", objtmp.URL == null ? "" : objtmp.URL);
                    retRoot.AppendChild(childTypeNode);
                }
            }
            #endregion
        }
        #endregion
    }
    #region   辅助类HelperTree本类实现了树型结构一些常用辅助方法的实现
    /// <summary>	
    /// 项目名称：综合查询
    /// 模块名称：树型菜单
    /// 描述说明：树型菜单的辅助类
    ///	          已经实现了一些常用的方法，如：
    ///		        把字符串转换为整数
    ///		        得到相应节点的等级
    ///		        得到相应节点的模版ID、描述、父节点ID及类型
    /// </summary>
    public class Helper
    {
        #region   public int ParseInt(string val)
        /// <summary>			
        /// 功能描述：把相应的字符串变成Int对象
        /// 参		数：(string)val
        /// 返  回  值：Int  相应的Int类型的对象
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public int ParseInt(string val)
        {
            // int.Parse throws FormatException for non-numeric text and ArgumentNullException for
            // null.
            return int.Parse(val);
        }
        #endregion

        #region   public int GetLevel(XmlElement ele)
        /// <summary>			
        /// 功能描述：获得相应ele节点的层次数（等级）
        /// 参		数：(XmlElemnt)ele  当前节点元素对象
        /// 返  回  值：int  相应节点的等级数
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public int GetLevel(XmlElement ele)
        {
            // A node not yet passed through TraverseNode has no level, so GetAttribute returns ""
            // and int.Parse throws FormatException.
            return int.Parse(ele.GetAttribute("level"));
        }
        #endregion

        #region   public string GetTempID(XmlElement ele)
        /// <summary>			
        /// 功能描述：获得相应ele节点的模版
        /// 参		数：(XmlElemnt)ele  当前节点元素对象
        /// 返  回  值：string  相应节点的模版ID
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public string GetTempID(XmlElement ele)
        {
            // GetAttribute returns "" for a missing attribute, so the null check never changes the
            // result.
            return ele.GetAttribute("id") == null ? "" : ele.GetAttribute("id");
        }
        #endregion

        #region   public string GetDesc(XmlElement ele)
        /// <summary>			
        /// 功能描述：获得相应ele节点的desc
        /// 参		数：(XmlElemnt)ele  当前节点元素对象
        /// 返  回  值：string  相应节点的desc
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public string GetDesc(XmlElement ele)
        {
            return ele.GetAttribute("desc") == null ? "" : ele.GetAttribute("desc");
        }
        #endregion
        #region   public string GetParentID(XmlElement ele)
        /// <summary>			
        /// 功能描述：获得相应ele节点的parentid
        /// 参		数：(XmlElemnt)ele  当前节点元素对象
        /// 返  回  值：string  相应节点的parentid
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public string GetParentID(XmlElement ele)
        {
            return ele.GetAttribute("parentid") == null ? "" : ele.GetAttribute("parentid");
        }
        #endregion		
        #region   public string GetType(XmlElement ele)
        /// <summary>			
        /// 功能描述：获得相应ele节点的type
        /// 参		数：(XmlElemnt)ele  当前节点元素对象
        /// 返  回  值：string  相应节点的type
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public string GetType(XmlElement ele)
        {
            // An overload taking an element, separate from the parameterless Object.GetType; it
            // returns the node's type attribute.
            return ele.GetAttribute("type") == null ? "" : ele.GetAttribute("type");
        }
        #endregion		
    }
    #endregion
}
