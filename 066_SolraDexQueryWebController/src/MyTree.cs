/*
 * Builds XML `node` elements that describe one table's field and function entries, and numbers a
 * finished tree by depth. Each GetSubNode overload makes a group element for a tblcod and fills
 * its id, tabledsc and tblcod attributes. It then appends field children (type temp_common)
 * followed by function children (type temp_nonpara). One overload filters a DataTable the caller
 * has already loaded; the other queries s_infsetDefine, the fields DAO and s_Qry_Function itself,
 * filtered by the current user's rights and the shared sysid. TraverseNode then flattens the
 * result and stamps a level attribute, which the nested Helper reads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using SolraDex.GBXXGL.Web;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
	public class MyTree
	{
        /// <summary>
        /// Read once, when the class is first used, and shared by every instance; it is passed as
        /// the system id to the field DAO and placed in the SystemID condition of the function
        /// query.
        /// </summary>
        private static string sysid = UserRight.GetSysID();
		/// <summary>
		/// Pre-order walk: a node is added before its children, so the list follows document order,
		/// and each child gets its parent's level plus one. The ++ before and the -- after the
		/// recursive call keep level unchanged for the next sibling; for example, a root at 0 gets
		/// children at 1 and grandchildren at 2. The foreach casts every child node to XmlElement.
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
        /// Builds the group node from rows already held in dtroot instead of querying, and returns
        /// null when no row has this tblcod. Field rows (isField='1') are appended before function
        /// rows (isField='0'), which sets the child order callers see.
        /// </summary>
        public XmlElement GetSubNode(XmlDocument doc, String tblcod, String QryOrRctj, DataTable dtroot)
        {
            // DataTable.Select takes a filter expression, so the code is passed through EscapeSql
            // to keep a single quote inside tblcod from ending the literal.
            DataRow[] drs = dtroot.Select("tblcod='" + QueryWebCommon.EscapeSql(tblcod) + "'");
            if (drs.Length > 0)
            {
                XmlElement retRoot = doc.CreateElement("node");
                //设定开始节点
                setTypePropValue(doc, retRoot, drs[0], tblcod);

                // Must run after setTypePropValue, because each child copies the group's tabledsc
                // attribute, and XmlElement.GetAttribute returns an empty string when that
                // attribute is not yet set.
                joinCommonTempPropValue(doc, retRoot, dtroot, tblcod);

                //添加公共函数
                joinCommonFuncValue(doc, retRoot, dtroot, tblcod, QryOrRctj);
                return retRoot;
            }
            else
                return null;
        }

        /// <summary>
        /// Adding "" turns DBNull or null column values into an empty string, so an empty TableDsc
        /// gives tabledsc="" and an empty tblCod gives tblcod="-1". The id attribute always takes
        /// the tblcod argument, not the column.
        /// </summary>
        public void setTypePropValue(XmlDocument doc, XmlElement retRoot,DataRow dr, String tblcod)
        {
            retRoot.SetAttribute("id", tblcod);
            retRoot.SetAttribute("type", "type");//设置类型为分组
            if (dr["TableDsc"] + "" != "")
                retRoot.SetAttribute("tabledsc", dr["TableDsc"] + "");
            else
                retRoot.SetAttribute("tabledsc", "");
            if (dr["tblCod"] + "" != "")
                retRoot.SetAttribute("tblcod", dr["tblCod"] + "");
            else
                retRoot.SetAttribute("tblcod", "-1");
        }
        /// <summary>
        /// Each row with isField='0' becomes a temp_nonpara child. With QryOrRctj "1" the id is
        /// TblName, falling back to TblCod when TblName is empty; for any other value the id is
        /// TblCod. Here name comes from FldCod and fld from FldCpt.
        /// </summary>
        public void joinCommonFuncValue(XmlDocument doc, XmlElement retRoot,DataTable dtroot, String tblcod,String QryOrRctj)
        {
            DataRow[] drs = dtroot.Select("tblcod='" + QueryWebCommon.EscapeSql(tblcod) + "' and isField='0' ");
            for (int i = 0; i < drs.Length; i++)
            {
                DataRow dr = drs[i];
                string tblname = dr["TblName"] + "";
                XmlElement tmp = doc.CreateElement("node");
                if (QryOrRctj == "1")
                    tmp.SetAttribute("id", tblname == "" ? dr["TblCod"] + "" : tblname);
                else
                    tmp.SetAttribute("id", dr["TblCod"] + "");
                tmp.SetAttribute("tblName", tblname);
                //设置类型为非模板
                tmp.SetAttribute("type", "temp_nonpara");
                tmp.SetAttribute("name", dr["FldCod"] + "");
                tmp.SetAttribute("fld", dr["FldCpt"] + "");
                tmp.SetAttribute("fldtyp", dr["FldTyp"] + "");
                tmp.SetAttribute("table", retRoot.GetAttribute("tabledsc"));
                tmp.SetAttribute("dmgrp", dr["DmGrp"] + "");
                retRoot.AppendChild(tmp);
            }
           
        }
        /// <summary>
        /// Each row with isField='1' goes through GetFieldobj and becomes a temp_common child whose
        /// name is FldCpt and whose fld is FldCod; the null checks turn missing values into empty
        /// attributes.
        /// </summary>
        public void joinCommonTempPropValue(XmlDocument doc, XmlElement retRoot,DataTable dtroot, String tblcod)
        {
            DataRow[] drs = dtroot.Select("tblcod='" + QueryWebCommon.EscapeSql(tblcod) + "' and isField='1' ");
            for (int i = 0; i < drs.Length; i++)
            {
                DataRow dr = drs[i];
                s_FieldsDefine fd = this.GetFieldobj(dr);

                XmlElement tmp = doc.CreateElement("node");
                tmp.SetAttribute("id", fd.TblCod == null ? "" : fd.TblCod);
                //设置类型为非模板
                tmp.SetAttribute("type", "temp_common");
                tmp.SetAttribute("name", fd.FldCpt == null ? "" : fd.FldCpt);
                tmp.SetAttribute("fld", fd.FldCod == null ? "" : fd.FldCod);
                tmp.SetAttribute("fldtyp", fd.FldTyp == null ? "" : fd.FldTyp);
                tmp.SetAttribute("table", retRoot.GetAttribute("tabledsc"));
                tmp.SetAttribute("dmgrp", fd.DmGrp == null ? "" : fd.DmGrp);
                retRoot.AppendChild(tmp);
            }
        }
        /// <summary>
        /// Copies one row's columns into an s_FieldsDefine and returns null only when dr is null.
        /// ToString on a DBNull column yields an empty string, so absent values arrive as "".
        /// </summary>
        private s_FieldsDefine GetFieldobj(DataRow dr)
        {
            s_FieldsDefine fd = null;
            if (dr != null)
            {
                fd = new s_FieldsDefine();
                fd.TblCod = dr["tblcod"].ToString();
                fd.FldCod = dr["FldCod"].ToString();
                fd.FldCpt = dr["FldCpt"].ToString();
                fd.DmGrp = dr["DmGrp"].ToString();
                fd.FldTyp = dr["FldTyp"].ToString();
                fd.FieldDsc = dr["FieldDsc"].ToString();
            }
            return fd;
        }

        /// <summary>
        /// 得到从ars节点数据库 tblcod 为parentID的所有节点数据
        /// </summary>
        /// <param name="doc">xmldocument</param>
        /// <param name="tblcod">父节点CodeID</param>
        /// <returns>如果没有子节点，返回null</returns>
        public XmlElement GetSubNode(XmlDocument doc, String tblcod, String QryOrRctj)
        {
            // The escaped tblcod is the only filter; one row is enough to build the group, and
            // only the first row's values feed its attributes.
            String sql = "select * from s_infsetDefine where TblCod  = '" + QueryWebCommon.EscapeSql(tblcod) + "' order by TblCod";
            DataTable dtroot = DataSource.ExecuteQuery(sql);
            

            // No definition row means no group: the caller gets null and no element is built.
            if (dtroot.Rows.Count > 0) //说明有子节点
            {
                XmlElement retRoot = doc.CreateElement("node");
                //设定开始节点
                setTypePropValue(doc, retRoot, dtroot, tblcod);
                //根据公共参数处理
                joinCommonTempPropValue(doc, retRoot, tblcod, QryOrRctj);
                //添加公共函数
                joinCommonFuncValue(doc,retRoot,tblcod, QryOrRctj);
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
        /// <param name="tblcod">目录编码</param>
        public void setTypePropValue(XmlDocument doc, XmlElement retRoot, DataTable dtroot, String tblcod)
        {
            // Reads only Rows[0], so callers must pass a table with at least one row, as
            // GetSubNode checks, or the indexing throws. An empty TableDsc maps to "" and an empty
            // tblCod to "-1", as in the DataRow overload.
            retRoot.SetAttribute("id", tblcod);
            retRoot.SetAttribute("type", "type");//设置类型为分组
            if (dtroot.Rows[0]["TableDsc"] + "" != "")
            { retRoot.SetAttribute("tabledsc", dtroot.Rows[0]["TableDsc"] + ""); }
            else
            { retRoot.SetAttribute("tabledsc", ""); }
            if (dtroot.Rows[0]["tblCod"] + "" != "")
            { retRoot.SetAttribute("tblcod", dtroot.Rows[0]["tblCod"] + ""); }
            else
            {
                retRoot.SetAttribute("tblcod", "-1");
            }

        }

        /// <summary>
        /// Builds one child for each field the current user may see, using the field-rights string
        /// and the shared sysid as the DAO filter. A child is temp_para when isPara finds
        /// parameters for its TblCod and temp_nonpara otherwise, which costs one parameter lookup
        /// per field; the name and TblCod attributes are added only when non-empty.
        /// </summary>
        public void setTempPropValue(XmlDocument doc, XmlElement retRoot, String tblcod, String QryOrRctj)
        {
            s_FieldsDefineDao dao = new s_FieldsDefineDao();
            string sfield = SolraDex.GBXXGL.Web.UserRight.GetFieldsRight();
            IList lst = dao.GetRightFieldByTblcod(tblcod, sfield, sysid, QryOrRctj);  
            s_FieldsDefine fd = new s_FieldsDefine();
            if (lst.Count > 0)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    fd = (s_FieldsDefine)lst[i];
                    XmlElement tmp = doc.CreateElement("node");
                    tmp.SetAttribute("id", fd.TblCod == null ? "" : fd.TblCod);
                    if (isPara(fd.TblCod == null ? "" : fd.TblCod))
                        //设置类型为模板
                        tmp.SetAttribute("type", "temp_para");
                    else
                        //设置类型为非模板
                        tmp.SetAttribute("type", "temp_nonpara");
                    if ((fd.FldCpt == null ? "" : fd.FldCpt) != "")
                    {
                        tmp.SetAttribute("name", fd.FldCpt == null ? "" : fd.FldCpt);
                    }
                    if ((fd.TblCod == null ? "" : fd.TblCod) != "")
                    {
                        tmp.SetAttribute("TblCod", fd.TblCod == null ? "" : fd.TblCod);
                    }
                    retRoot.AppendChild(tmp);
                }
            }


        }
        /// <summary>
        /// Uses the same temp_common child layout as the DataTable overload, but the rows come from
        /// the fields DAO, filtered by the user's field rights, the shared sysid and QryOrRctj.
        /// </summary>
        public void joinCommonTempPropValue(XmlDocument doc, XmlElement retRoot,  String tblcod, String QryOrRctj)
        {
            s_FieldsDefineDao dao = new s_FieldsDefineDao();
            string sfield = SolraDex.GBXXGL.Web.UserRight.GetFieldsRight();
            IList lst = dao.GetRightFieldByTblcod( tblcod, sfield, sysid, QryOrRctj);  
            s_FieldsDefine fd = new s_FieldsDefine();
            if (lst.Count > 0)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    fd = (s_FieldsDefine)lst[i];
                    XmlElement tmp = doc.CreateElement("node");
                    tmp.SetAttribute("id", fd.TblCod == null ? "" : fd.TblCod);
                    //设置类型为非模板
                    tmp.SetAttribute("type", "temp_common");
                    tmp.SetAttribute("name", fd.FldCpt == null ? "" : fd.FldCpt);
                    tmp.SetAttribute("fld", fd.FldCod == null ? "" : fd.FldCod);
                    tmp.SetAttribute("fldtyp", fd.FldTyp == null ? "" : fd.FldTyp);
                    tmp.SetAttribute("table", retRoot.GetAttribute("tabledsc"));
                    tmp.SetAttribute("dmgrp", fd.DmGrp == null ? "" : fd.DmGrp);
                    retRoot.AppendChild(tmp);
                }
            }

        }
        /// <summary>
        /// Queries the function table directly. The inner join with the rights subquery from
        /// GetFunRight keeps only functions the user may use, while the left join on the system id
        /// drops no function that lacks a mapping row. QryOrRctj "1" requires QryEnable='1' and any
        /// other value requires RCTJEnable='1'; rows are ordered by pindex, which sets the child
        /// order.
        /// </summary>
        public void joinCommonFuncValue(XmlDocument doc, XmlElement retRoot, String tblcod, String QryOrRctj)
        {
            string fun = UserRight.GetFunRight();
            string strQryOrRctj = "";
            if (QryOrRctj == "1")
                strQryOrRctj = "a.QryEnable='1'";
            else
                strQryOrRctj = "a.RCTJEnable='1'";
            string sql = "select a.* from s_Qry_Function as a inner join (" + fun + ") as b on a.FntID = b.FntID " +
                        "left join s_Qry_Function_SystemID_R as c on a.FntID = c.FntID  and c.SystemID='" + sysid + "' where a.tblcod='" + QueryWebCommon.EscapeSql(tblcod) + "' and " + strQryOrRctj + " order by a.pindex";
            DataTable dtroot = DataSource.ExecuteQuery(sql);

            foreach (DataRow dr in dtroot.Rows)
            {
                string tblname = dr["TblName"] + "";
                XmlElement tmp = doc.CreateElement("node");
                if(QryOrRctj=="1")
                    tmp.SetAttribute("id", tblname == "" ? dr["TblCod"] + "" : tblname);
                else
                    tmp.SetAttribute("id", dr["TblCod"] + "");
                tmp.SetAttribute("tblName", tblname);
                //设置类型为非模板
                tmp.SetAttribute("type", "temp_nonpara");
                tmp.SetAttribute("name", dr["FntMode"] + "");
                // fld depends on TblName: an empty TblName takes FntName and a non-empty one takes
                // FldName. In this overload name is FntMode.
                tmp.SetAttribute("fld", tblname == "" ? dr["FntName"] + "" : dr["FldName"] + "");
                tmp.SetAttribute("fldtyp", dr["FldTyp"] + "");
                tmp.SetAttribute("table", retRoot.GetAttribute("tabledsc"));
                tmp.SetAttribute("dmgrp", dr["DmGrp"] + "");
                retRoot.AppendChild(tmp);
            }
        }

        /// <summary>
        /// 判断模板是否是参数模板
        /// </summary>
        /// <param name="tempid">模板编码</param>
        /// <returns>是否</returns>
        public bool isPara(String tempid)
        {
            // Returns true when the parameter DAO reports parameters for tempid; each call creates
            // a new DAO.
            SolraDex.Query.Data.BAP_QUERY_PARAMETERDAO paramDao = new SolraDex.Query.Data.BAP_QUERY_PARAMETERDAO();
            return paramDao.HasParam_by_TemplateID(tempid);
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
                // Int32.Parse throws FormatException on non-numeric text and ArgumentNullException
                // on null.
                return Int32.Parse(val);
            }
            /// <summary>
            /// 取得元素level属性
            /// </summary>
            /// <param name="ele">元素</param>
            /// <returns>level属性值</returns>
            public int GetLevel(XmlElement ele)
            {
                // The level attribute exists only after TraverseNode has run; without it
                // GetAttribute returns "" and Convert.ToInt32 throws FormatException.
                return Convert.ToInt32(ele.GetAttribute("level"));
            }
            /// <summary>
            /// 取得模板编码
            /// </summary>
            /// <param name="ele">构件元素</param>
            /// <returns>模板编码</returns>
            public string GetTempID(XmlElement ele)
            {
                // GetAttribute returns an empty string for a missing attribute, so a node without
                // an id yields "".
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
                // Reads the lowercase tblcod attribute, which setTypePropValue sets on group
                // nodes; field and function children carry no lowercase tblcod, so for them this
                // returns "".
                return ele.GetAttribute("tblcod") == null ? "" : ele.GetAttribute("tblcod");
            }
            /// <summary>
            /// 取得构件类型
            /// </summary>
            /// <param name="ele">构件元素</param>
            /// <returns>构件类型</returns>
            public string GetType(XmlElement ele)
            {
                // Returns the type set when the node was built: "type" for groups or one of the
                // temp_* values for children.
                return ele.GetAttribute("type") == null ? "" : ele.GetAttribute("type");
            }


        }
    }
}
