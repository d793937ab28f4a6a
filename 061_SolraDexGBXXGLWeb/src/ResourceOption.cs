/*
 * Builds menu and resource lists for the signed-in user's node. It joins the scheme resource,
 * point-resource, point and node-resource tables and turns each joined row into a typed resource
 * object. The menu methods pick a set of point IDs, either fixed ones chosen by node type and
 * system ID or ones passed in, then query the rows linked to those points at the current node.
 * They group the rows by point into inner lists whose first element is the menu name. GetResource
 * maps each row's type code to a DAO lookup or an OtherPointResource and attaches the owning
 * point, name, description and extra value. QueryPara holds entries read from an XML parameter
 * file, and ResourceOptionForjjgb repeats the same pattern with a single fixed point for its
 * default menu.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Xml;
using SolraDex.ezWeb;
using SolraDex.DBLog.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;


namespace SolraDex.GBXXGL.Web
{
	/// <summary>
	/// 功能：输出资源选择类
	/// </summary>
	public class ResourceOption
	{
		/// <summary>
		/// Doubles each single quote so a value stays inside a quoted SQL or DataTable filter
		/// literal, for example a'b becomes a''b; Convert.ToString on a null object gives an empty
		/// string, so null becomes an empty literal.
		/// </summary>
		private static string EscapeSqlValue(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		/// <summary>
		/// 取得资源类型
		/// </summary>
		/// <param name="type">资源类型</param>
		/// <param name="value1">输出资源ID</param>
		/// <param name="value2">附加值</param>
		/// <param name="pointid">属于的查看点ID</param>
		/// <param name="rname">属于的资源名称</param>
		/// <param name="rdesc">属于的资源描述</param>
		/// <returns></returns>
		private object GetResource(string type,string value1,string value2,string pointid, string rname, string rdesc)
		{
			// Chooses the resource object by the row's TYPE code. Codes 0002, 0003, 0007 and 0008
			// load a report, list, statistic or query record through its DAO using VALUE1, then
			// copy in the owning point ID, resource name, description and VALUE2. Any other code
			// is wrapped in an OtherPointResource built from the raw values. If a DAO returns
			// null, the result stays null and the caller adds that null to its group. For example,
			// type "0003" yields whatever the list DAO returns for VALUE1, with BelongPointID set
			// to the row's point.
			object result = null;
			switch(type)
			{
				case "0002":   //输出报表
					S_SCHEME_RESOURCE_OUTPUT_REPORTDAO outputreportdao = new S_SCHEME_RESOURCE_OUTPUT_REPORTDAO();	
					S_SCHEME_RESOURCE_OUTPUT_REPORT outputreport = new S_SCHEME_RESOURCE_OUTPUT_REPORT();
					outputreport = outputreportdao.GetObject(value1);
					if (outputreport != null)
					{
						outputreport.BelongPointID = pointid;
						outputreport.BelongResourceName = rname;
						outputreport.BelongResourcetDesc = rdesc;
						outputreport.ResourceAdditionalValue = value2;
						result = outputreport;
					}
					break;
				case "0003":   //输出列表
					S_SCHEME_RESOURCE_OUTPUT_LISTDAO outputlistdao = new S_SCHEME_RESOURCE_OUTPUT_LISTDAO();
					S_SCHEME_RESOURCE_OUTPUT_LIST outputlist = new S_SCHEME_RESOURCE_OUTPUT_LIST();
					outputlist = outputlistdao.GetObject(value1);
					if (outputlist != null)
					{
						outputlist.BelongPointID = pointid;
						outputlist.BelongResourceName = rname;
						outputlist.BelongResourcetDesc = rdesc;
						outputlist.ResourceAdditionalValue = value2;
						result = outputlist;
					}
					break;
				case "0007":   //输出统计
					S_SCHEME_RESOURCE_STATDAO statDao = new S_SCHEME_RESOURCE_STATDAO();
					S_SCHEME_RESOURCE_STAT resourceStat = new S_SCHEME_RESOURCE_STAT();
					resourceStat =statDao.GetObject(value1);
					if (resourceStat != null)
					{
						resourceStat.BelongPointID = pointid;
						resourceStat.BelongResourceName = rname;
						resourceStat.BelongResourcetDesc = rdesc;
						resourceStat.ResourceAdditionalValue = value2;
						result = resourceStat;
					}
					break;
				case "0008":   //输出查询
					S_SCHEME_RESOURCE_QUERYDAO queryDao = new S_SCHEME_RESOURCE_QUERYDAO();
					S_SCHEME_RESOURCE_QUERY resourceQuery = new S_SCHEME_RESOURCE_QUERY();
					resourceQuery = queryDao.GetObject(value1);
					if (resourceQuery != null)
					{
						resourceQuery.BelongPointID = pointid;
						resourceQuery.BelongResourceName = rname;
						resourceQuery.BelongResourcetDesc = rdesc;
						resourceQuery.ResourceAdditionalValue = value2;
						result = resourceQuery;
					}
					break;
				default:       //其他
					// This branch never yields null, so unknown type codes still appear in the
					// menu carrying their raw type and values.
					OtherPointResource opr = new OtherPointResource(pointid, value1, value2, type, rname, rdesc);
					result = opr;
					break;
			}
			return result;
		}
	
		/// <summary>
		/// 取得默认菜单输出资源内容
		/// </summary>
		/// <returns></returns>
		public IList GetDefaultMenu()
		{
			// The node type and system ID choose which fixed point IDs are queried and which menu
			// name labels each. The result is a list of groups, each an IList holding the menu
			// name followed by one resource object per matching row. The two arrays are paired by
			// index, so a change to one must keep the other the same length and order.
			string nodeID = UserRight.GetNodeId();
			string theSYS = UserRight.GetSysID();
			string nodeType= UserRight.GetNodeNodetype();

			IList listmenu = new ArrayList();
			string[] apoints = {"B27D5E4D-8D19-442C-B073-9C265D36D442", "4183C7C6-B33D-42C0-B44F-D1B8C451A704", "30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD", "20B754A9-4167-4CB6-8722-CCF8F7A60C0E", "F55D85F3-3A2C-434C-B85C-05EFB8C424C4", "1A527285-E9C3-41EF-BE60-F124254C811B"};//MenuBlank,MenuGK,MenuDW,MenuDW_V,MenuDW_ERJI,MenuDW_PAD
			string[] amenunames = {"MenuBlank","MenuGK","MenuDW","MenuDW_V","MenuDW_ERJI","MenuDW_PAD"};
			string AdditionalWhere = "";
			// Node type "1" keeps the six default points unless the system ID is one of the three
			// listed, each of which swaps in its own point set.
			if (nodeType == "1")
			{
				if (theSYS == "1011")   //输入操作员--报表录入人员
				{
					apoints = new string[] {"B27D5E4D-8D19-442C-B073-9C265D36D442", "FAA008A4-977C-4C49-BE35-94D2723970D3"};//MenuBlank,MenuNode
					amenunames = new string[] {"MenuBlank","MenuNode"};
				}
				else if (theSYS == "1040")       //环保部门--操作员
				{
					apoints = new string[] {"0977709E-35EE-415C-9726-199343E683B4", "3128E1AB-9567-498D-A882-161EA2C744AF", "EBFECCF9-3769-4558-8027-AA93D8EC85F9", "99122BDD-DCD2-40FA-867F-E30BDB7338ED", "35ADB57D-0609-4B53-8F23-B3ECFCFF8B4F" };//MenuBlank,MenuGroup
					amenunames = new string[] {"MenuBlank", "MenuGroup", "MenuNode", "MenuNode2", "MenuDW"};
				}
				else if (theSYS == "1041")       //辐射安全处--操作员
				{
					apoints = new string[] {"6217A60E-F9C8-4A96-A168-B38F5B806120", "92D397B8-A9A8-48DA-B41C-2180497CE1C4", "6750BEEF-6448-4BB5-AD2F-0686892A355E", "C5F905F4-501A-451E-9A72-6B0A7492F6FE", "418535D4-E69A-48AA-9EF5-CC90F88CFE97" };//MenuBlank,MenuGroup
					amenunames = new string[] {"MenuBlank", "MenuGroup", "MenuNode", "MenuNode2", "MenuDW"};
				}
			}
			else if (nodeType == "2")
			{
				// Node type "2" narrows the menu to the single MenuDW point.
				apoints = new string[] {"30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD"};
				amenunames = new string[] {"MenuDW"};
			}
			else
			{
				if (theSYS == "1024")
				{
					apoints = new string[] {"0977709E-35EE-415C-9726-199343E683B4", "3128E1AB-9567-498D-A882-161EA2C744AF", "EBFECCF9-3769-4558-8027-AA93D8EC85F9", "99122BDD-DCD2-40FA-867F-E30BDB7338ED", "35ADB57D-0609-4B53-8F23-B3ECFCFF8B4F" };	
					amenunames = new string[] {"MenuBlank", "MenuGroup", "MenuNode", "MenuNode2", "MenuDW"};
				}
				else
				{
					// For other node types outside system 1024, a stored node constant decides the
					// set: "0" keeps only the MenuDW point, and any other value leaves the six
					// defaults.
					string txt1 = NodeConstantOption.GetConstantValue("88F4C1E8-1313-4B3E-B36E-817A1009D9BC");   //系统常量
					if (txt1 == "0")
					{
						apoints = new string[] {"30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD"};
						amenunames = new string[] {"MenuDW"};
					}
				}
			}

			// Joins the points into one OR filter; points A and B give "prr.POINTID = 'A'  OR
			// prr.POINTID = 'B' ", which the query wraps in parentheses so it does not mix with
			// the node condition.
			for (int i = 0; i <apoints.Length; i++)
			{
				string item = "prr.POINTID = '" + apoints[i] + "' ";
				AdditionalWhere = (AdditionalWhere == "") ? item : AdditionalWhere + " OR " + item;
			}
			
			// Rows come only where a resource is linked to one of the chosen points and that link
			// is assigned to the current node; they are ordered by point and then by the node's
			// PORDER.
			string strSql = "SELECT r.*,  prr.POINTID,nr.point_resourcename FROM S_SCHEME_RESOURCE r " +
				"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
				"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
				"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
				"WHERE (nr.NODEID = '" + nodeID + "') AND (" + AdditionalWhere + ") " +
				" ORDER BY prr.POINTID, nr.PORDER ";
			
			DataTable dt = DataSource.ExecuteQuery(strSql);
			// If no row matches at all, the result is an empty list; otherwise every chosen point
			// gets a group, even one holding only its menu name when it has no rows.
			if (dt.Rows.Count > 0)
			{
				for (int i = 0; i < apoints.Length; i++)
				{
					// Splits the single result set back per point with a DataTable filter, so
					// group order follows the point array.
					DataRow[] dr = dt.Select("POINTID='" + apoints[i] + "'");
					IList list = new ArrayList();
					list.Add(amenunames[i]);
					if (dr.Length != 0)
					{
						for (int j = 0; j < dr.Length; j++)
						{
							string type = dr[j]["TYPE"].ToString();
							string value1 = dr[j]["VALUE1"].ToString();
							string pid = dr[j]["POINTID"].ToString();
							string pname = dr[j]["point_resourcename"].ToString();
							// Line breaks are stripped from the resource name before it is handed
							// on.
							pname = pname.Replace("\r\n","").Replace("\r","").Replace("\n","");
							string pdesc = dr[j]["PDESC"].ToString();
							string value2 = dr[j]["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
							object obj = this.GetResource(type,value1,value2,pid,pname,pdesc);
							list.Add(obj);
						}
					}
					listmenu.Add(list);
				}
			}
			return listmenu;
		}

		/// <summary>
		/// Starts from caller-supplied point IDs and menu names, each a '|' separated list paired
		/// by position, which the node type and system ID rules below may replace entirely. When
		/// the original pointIDs string contains the point ID tested below, extra points found per
		/// unit are appended before the resource query. The result has the same shape as
		/// GetDefaultMenu.
		/// </summary>
		public IList GeMenus(string pointIDs, string MenuNames)
		{
			string nodeID = UserRight.GetNodeId();
			string theSYS = UserRight.GetSysID();
			string nodeType = UserRight.GetNodeNodetype();

			IList listmenu = new ArrayList();

			string[] points = pointIDs.Split('|');
			string[] mameus = MenuNames.Split('|');
			string AdditionalWhere = "";

			#region 查询点变换
			if (nodeType == "1")
			{
				if (theSYS == "1011")   //输入操作员--报表录入人员
				{
					points = new string[] { "B27D5E4D-8D19-442C-B073-9C265D36D442", "FAA008A4-977C-4C49-BE35-94D2723970D3" };//MenuBlank,MenuNode
					mameus = new string[] { "MenuBlank", "MenuNode" };
				}
				else if (theSYS == "1040")       //环保部门--操作员
				{
					points = new string[] { "0977709E-35EE-415C-9726-199343E683B4", "3128E1AB-9567-498D-A882-161EA2C744AF", "EBFECCF9-3769-4558-8027-AA93D8EC85F9", "99122BDD-DCD2-40FA-867F-E30BDB7338ED", "35ADB57D-0609-4B53-8F23-B3ECFCFF8B4F" };//MenuBlank,MenuGroup
					mameus = new string[] { "MenuBlank", "MenuGroup", "MenuNode", "MenuNode2", "MenuDW" };
				}
				else if (theSYS == "1041")       //辐射安全处--操作员
				{
					points = new string[] { "6217A60E-F9C8-4A96-A168-B38F5B806120", "92D397B8-A9A8-48DA-B41C-2180497CE1C4", "6750BEEF-6448-4BB5-AD2F-0686892A355E", "C5F905F4-501A-451E-9A72-6B0A7492F6FE", "418535D4-E69A-48AA-9EF5-CC90F88CFE97" };//MenuBlank,MenuGroup
					mameus = new string[] { "MenuBlank", "MenuGroup", "MenuNode", "MenuNode2", "MenuDW" };
				}
			}
			else if (nodeType == "2")
			{
				points = new string[] { "30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD" };
				mameus = new string[] { "MenuDW" };
			}
			else
			{
				if (theSYS == "1024")
				{
					points = new string[] { "0977709E-35EE-415C-9726-199343E683B4", "3128E1AB-9567-498D-A882-161EA2C744AF", "EBFECCF9-3769-4558-8027-AA93D8EC85F9", "99122BDD-DCD2-40FA-867F-E30BDB7338ED", "35ADB57D-0609-4B53-8F23-B3ECFCFF8B4F" };
					mameus = new string[] { "MenuBlank", "MenuGroup", "MenuNode", "MenuNode2", "MenuDW" };
				}
				else
				{
					string txt1 = NodeConstantOption.GetConstantValue("88F4C1E8-1313-4B3E-B36E-817A1009D9BC");   //系统常量
					if (txt1 == "0")
					{
						points = new string[] { "30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD" };
						mameus = new string[] { "MenuDW" };
					}
				}
			}

			// Copies the chosen pairs into growable lists so unit-specific points can be appended
			// after them; mameus is read by the index of points, so both need the same count.
			IList listPoints = new ArrayList();
			IList listMenus = new ArrayList();
			for (int i = 0; i < points.Length; i++)
			{
				listPoints.Add(points[i]);
				listMenus.Add(mameus[i]);
			}

			//是否涉源单位
			if (pointIDs.ToUpper().IndexOf("30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD") >= 0)
			{
				// Finds the distinct List and PAD point IDs recorded in S_SCHEME_POINT_B01_R for
				// units within the user's scope at this node; UNION also drops repeated pid and
				// type pairs. {0} takes the unit-right subquery, which must return a b00 column,
				// and {1} takes the node ID.
				string strSQL = @"select distinct List_PointID as pid,'List' type from S_SCHEME_POINT_B01_R a
                inner join ({0}) ut on ut.b00=a.b00
                where a.nodeid='{1}'
                union
                select distinct PAD_PointID as pid,'PAD' type from S_SCHEME_POINT_B01_R a
                inner join ({0}) ut on ut.b00=a.b00
                where a.nodeid='{1}'
                ";
				string garights = UserRight.GetUnitRight();
				strSQL = string.Format(strSQL, garights, nodeID);
				DataTable dtPoints = DataSource.ExecuteQuery(strSQL);
				for (int i = 0; i < dtPoints.Rows.Count; i++)
				{
					string pointid = dtPoints.Rows[i]["pid"].ToString();
					string type = dtPoints.Rows[i]["type"].ToString();
					// The menu name is built from the type and the upper-cased ID; type List with
					// point abc gives "MenuDW_List_ABC".
					string memu = "MenuDW_" + type + "_" + pointid.ToUpper();

					listPoints.Add(pointid);
					listMenus.Add(memu);
				}
			}


			// Every point is passed through EscapeSqlValue before entering the filter, including
			// those from the caller and from the unit query.
			for (int i = 0; i < listPoints.Count; i++)
			{
				string item = "prr.POINTID = '" + EscapeSqlValue(listPoints[i]) + "' ";
				AdditionalWhere = (AdditionalWhere == "") ? item : AdditionalWhere + " OR " + item;
			}
			#endregion

			string strSql = "SELECT r.*,  prr.POINTID,nr.point_resourcename FROM S_SCHEME_RESOURCE r " +
				"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
				"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
				"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
				"WHERE (nr.NODEID = '" + nodeID + "') AND (" + AdditionalWhere + ") " +
				" ORDER BY prr.POINTID, nr.PORDER ";

			DataTable dt = DataSource.ExecuteQuery(strSql);
			// As in GetDefaultMenu, no rows overall gives an empty list; otherwise each entry in
			// listPoints, a repeated ID included, gets its own group headed by its paired menu
			// name.
			if (dt.Rows.Count > 0)
			{
				for (int i = 0; i < listPoints.Count; i++)
				{
					DataRow[] dr = dt.Select("POINTID='" + EscapeSqlValue(listPoints[i]) + "'");
					IList list = new ArrayList();
					list.Add(listMenus[i]);
					if (dr.Length != 0)
					{
						for (int j = 0; j < dr.Length; j++)
						{
							string type = dr[j]["TYPE"].ToString();
							string value1 = dr[j]["VALUE1"].ToString();
							string pid = dr[j]["POINTID"].ToString();
							string pname = dr[j]["point_resourcename"].ToString();
							pname = pname.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
							string pdesc = dr[j]["PDESC"].ToString();
							string value2 = dr[j]["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
							object obj = this.GetResource(type, value1, value2, pid, pname, pdesc);
							list.Add(obj);
						}
					}
					listmenu.Add(list);
				}
			}
			return listmenu;
		}

		/// <summary>
		/// 获得查询参数配置
		/// </summary>
		/// <returns></returns>
		public IList GetQueryParaInfo()
		{
			// Reads peizhipara.xml under the application path and returns one QueryPara per child
			// of the root querypara element. ParaName comes from the child's id attribute, and
			// Tihuan and TihuanValue come from its tihuan and value child elements. Every
			// exception is swallowed. A failed load returns null. A missing root element returns
			// an empty list. A child that is not an element fails the cast, leaving only the
			// entries added before it.
			string path =Constant.AppPath + "modules\\gbxxgl\\temp\\peizhipara.xml" ;
			IList queryparainfo =null ;
			try
			{	
				XmlDocument xmlDoc = new XmlDocument();   //创建实例
				xmlDoc.Load(path);
				queryparainfo = new ArrayList();
				//获得查询参数节点下的View节点集合
				XmlNodeList viewNodeList = xmlDoc.SelectSingleNode("querypara").ChildNodes;
				foreach(System.Xml.XmlNode viewNode in viewNodeList) 
				{
					XmlElement xe = (XmlElement)viewNode;
					QueryPara viewname= new QueryPara();
					viewname.ParaName =xe.GetAttribute("id");
					XmlNodeList itemNodeList = xe.ChildNodes;
					foreach(System.Xml.XmlNode item in itemNodeList)
					{
						XmlElement xitem = (XmlElement)item;
						// If tihuan or value repeats, the last one wins; if either is missing, its
						// property stays null.
						if (xitem.Name == "tihuan")
						{
							viewname.Tihuan= xitem.InnerText;
						}
						if (xitem.Name == "value")
						{
							viewname.TihuanValue= xitem.InnerText;
						}

					}
					queryparainfo.Add(viewname);
				}
			}
			catch(Exception)
			{
			}
				return queryparainfo;
		}

		/// <summary>
		/// 取得默认菜单输出资源内容
		/// </summary>
		/// <returns></returns>
		public IList GetPointMenu(string blankpoint,string gkpoint,string dwpoint,string dwvpoint)
		{
			// Builds a menu from four caller-given points labelled MenuBlank, MenuGK, MenuDW and
			// MenuDW_V, reduced to dwpoint alone when the node constant reads "0". A group is
			// added only for points that have rows, so position does not identify the menu; read
			// the name from each group's first element.
			string nodeID = UserRight.GetNodeId();
			string theSYS = UserRight.GetSysID();
			string sl = NodeConstantOption.GetConstantValue("88F4C1E8-1313-4B3E-B36E-817A1009D9BC");   //系统常量
			string[] amenunames = {"MenuBlank","MenuGK","MenuDW","MenuDW_V"};
			string AdditionalWhere = "";
			string[] apoints ={blankpoint,gkpoint,dwpoint,dwvpoint}; 
			if (sl == "0")  //根据系统常量取得相应资源
			{
				apoints = new string[] {dwpoint};
				amenunames = new string[] {"MenuDW"};
			}

			for (int i = 0; i <apoints.Length; i++)
			{
				string item = "prr.POINTID = '" + EscapeSqlValue(apoints[i]) + "' ";
				AdditionalWhere = (AdditionalWhere == "") ? item : AdditionalWhere + " OR " + item;
			}
			
			string strSql = "SELECT r.*,  prr.POINTID,nr.point_resourcename FROM S_SCHEME_RESOURCE r " +
							"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
							"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
							"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
							"WHERE (nr.NODEID = '" + nodeID + "') AND (" + AdditionalWhere + ") " +
							" ORDER BY prr.POINTID, nr.PORDER ";
			
			DataTable dt = DataSource.ExecuteQuery(strSql);
            IList listmenu = new ArrayList();
			if (dt.Rows.Count > 0)
			{
				for (int i = 0; i < apoints.Length; i++)
				{
					DataRow[] dr = dt.Select("POINTID='" + EscapeSqlValue(apoints[i]) + "'");
					// Points with no rows are skipped here instead of producing a name-only group.
					if (dr.Length != 0)
					{
						IList list = new ArrayList();
						list.Add(amenunames[i]);
						for (int j = 0; j < dr.Length; j++)
						{
							string type = dr[j]["TYPE"].ToString();
							string value1 = dr[j]["VALUE1"].ToString();
							string pid = dr[j]["POINTID"].ToString();
							string pname = dr[j]["point_resourcename"].ToString();
							pname = pname.Replace("\r\n","").Replace("\r","").Replace("\n","");
							string pdesc = dr[j]["PDESC"].ToString();
							string value2 = dr[j]["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
							object obj = this.GetResource(type,value1,value2,pid,pname,pdesc);
							list.Add(obj);
							
						}
						listmenu.Add(list);
					}
				}
				
			}
			return listmenu;
		}

		/// <summary>
		/// 取得默认菜单输出资源内容
		/// </summary>
		/// <returns></returns>
		public IList GetPointMenu(string blankpoint,string nodegrouppoint,string nodepoint,string gkpoint,string dwpoint,string dwvpoint)
		{
			// Runs one query per point instead of a single OR query. An empty point ID skips the
			// query but still adds a group holding only its menu name, so the result always has
			// six groups in argument order.
			string nodeID = UserRight.GetNodeId();
			string theSYS = UserRight.GetSysID();
			string sl = NodeConstantOption.GetConstantValue("88F4C1E8-1313-4B3E-B36E-817A1009D9BC");   //系统常量
			string[] amenunames = {"MenuBlank", "MenuNodeGroup", "MenuNode", "MenuGK", "MenuDW", "MenuDW_V"};
			string AdditionalWhere = "";
			string[] apoints ={blankpoint,nodegrouppoint,nodepoint,gkpoint,dwpoint,dwvpoint}; 

			//最终SQL语句模版
			string sqlt = "SELECT r.*,  prr.POINTID,nr.point_resourcename FROM S_SCHEME_RESOURCE r " +
				"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
				"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
				"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
				"WHERE (nr.NODEID = '{0}') AND ( {1} ) ORDER BY prr.POINTID, nr.PORDER ";
			string sqlreal="";

			IList listmenu = new ArrayList();
			for (int i = 0; i <apoints.Length; i++)
			{
				string ptid = apoints[i];
				IList list = new ArrayList();
				list.Add(amenunames[i]);

				if (ptid!="")
				{
					AdditionalWhere = "prr.POINTID = '" + EscapeSqlValue(ptid) + "' ";
					sqlreal = string.Format(sqlt, nodeID, AdditionalWhere);
					DataTable dt = DataSource.ExecuteQuery(sqlreal);
					if (dt.Rows.Count > 0)
					{
						for (int j = 0; j < dt.Rows.Count; j++)
						{
							// Every row here belongs to the one point just queried, so no
							// per-point filtering is needed.
							DataRow dr = dt.Rows[j];
							string type = dr["TYPE"].ToString();
							string value1 = dr["VALUE1"].ToString();
							string pid = dr["POINTID"].ToString();
							string pname = dr["point_resourcename"].ToString();
							pname = pname.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
							string pdesc = dr["PDESC"].ToString();
							string value2 = dr["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
							object obj = this.GetResource(type, value1, value2, pid, pname, pdesc);
							list.Add(obj);
						}
					}
				}
				listmenu.Add(list);
			}

			return listmenu;
		}

	}

	/// <summary>
	/// 查询参数
	/// </summary>
	public class QueryPara
	{
		public QueryPara()
		{

		}

		//需要系统替换的项
		private string tihuan ;
		//需要实际值
		private string tihuanvalue ;
		/// <summary>
		/// Holds the id attribute of the XML element this entry was read from.
		/// </summary>
		private string paraname;

		public string Tihuan
		{
			get
			{
				return tihuan;
			}
			set
			{
				tihuan = value;
			}
		}

		public string TihuanValue
		{
			get
			{
				return tihuanvalue;
			}
			set
			{
				tihuanvalue = value;
			}
		}
		public string ParaName
		{
			get
			{
				return paraname;
			}
			set
			{
				paraname = value;
			}
		}
	}

	/// <summary>
	/// Repeats ResourceOption's resource mapping, query-parameter reader and four-point menu, adds
	/// a lookup of one point's resources, and fixes the default menu to a single point.
	/// </summary>
	public class ResourceOptionForjjgb
	{
		private static string EscapeSqlValue(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		/// <summary>
		/// Uses the same type-code mapping as ResourceOption.GetResource: codes 0002, 0003, 0007
		/// and 0008 load through their DAOs and get the owning point, name, description and VALUE2
		/// attached. Any other code becomes an OtherPointResource, and a null DAO result is
		/// returned as null.
		/// </summary>
		private object GetResource(string type, string value1, string value2, string pointid, string rname, string rdesc)
		{
			object result = null;
			switch (type)
			{
				case "0002":   //输出报表
					S_SCHEME_RESOURCE_OUTPUT_REPORTDAO outputreportdao = new S_SCHEME_RESOURCE_OUTPUT_REPORTDAO();
					S_SCHEME_RESOURCE_OUTPUT_REPORT outputreport = new S_SCHEME_RESOURCE_OUTPUT_REPORT();
					outputreport = outputreportdao.GetObject(value1);
					if (outputreport != null)
					{
						outputreport.BelongPointID = pointid;
						outputreport.BelongResourceName = rname;
						outputreport.BelongResourcetDesc = rdesc;
						outputreport.ResourceAdditionalValue = value2;
						result = outputreport;
					}
					break;
				case "0003":   //输出列表
					S_SCHEME_RESOURCE_OUTPUT_LISTDAO outputlistdao = new S_SCHEME_RESOURCE_OUTPUT_LISTDAO();
					S_SCHEME_RESOURCE_OUTPUT_LIST outputlist = new S_SCHEME_RESOURCE_OUTPUT_LIST();
					outputlist = outputlistdao.GetObject(value1);
					if (outputlist != null)
					{
						outputlist.BelongPointID = pointid;
						outputlist.BelongResourceName = rname;
						outputlist.BelongResourcetDesc = rdesc;
						outputlist.ResourceAdditionalValue = value2;
						result = outputlist;
					}
					break;
				case "0007":   //输出统计
					S_SCHEME_RESOURCE_STATDAO statDao = new S_SCHEME_RESOURCE_STATDAO();
					S_SCHEME_RESOURCE_STAT resourceStat = new S_SCHEME_RESOURCE_STAT();
					resourceStat = statDao.GetObject(value1);
					if (resourceStat != null)
					{
						resourceStat.BelongPointID = pointid;
						resourceStat.BelongResourceName = rname;
						resourceStat.BelongResourcetDesc = rdesc;
						resourceStat.ResourceAdditionalValue = value2;
						result = resourceStat;
					}
					break;
				case "0008":   //输出查询
					S_SCHEME_RESOURCE_QUERYDAO queryDao = new S_SCHEME_RESOURCE_QUERYDAO();
					S_SCHEME_RESOURCE_QUERY resourceQuery = new S_SCHEME_RESOURCE_QUERY();
					resourceQuery = queryDao.GetObject(value1);
					if (resourceQuery != null)
					{
						resourceQuery.BelongPointID = pointid;
						resourceQuery.BelongResourceName = rname;
						resourceQuery.BelongResourcetDesc = rdesc;
						resourceQuery.ResourceAdditionalValue = value2;
						result = resourceQuery;
					}
					break;
				default:       //其他
					OtherPointResource opr = new OtherPointResource(pointid, value1, value2, type, rname, rdesc);
					result = opr;
					break;
			}
			return result;
		}

		/// <summary>
		/// 获取根据点ID获取资源
		/// </summary>
		/// <param name="pointID">点ID。</param>
		/// <returns>按序根据个数生成的对应的资源集合。</returns>
		public IList GetPointResource(string pointID)
		{
			// Returns the resources linked to one point for the current node in PORDER order, with
			// no menu-name entry; an empty pointID returns null rather than an empty list. The ID
			// is parsed as a Guid first, so a non-GUID string throws FormatException before any
			// query runs. The Guid is written back in its default hyphenated lowercase form.
			// Unlike the menu methods, resource names keep their line breaks.
			IList list = null;

			if (pointID != "")
			{
				string nodeID = UserRight.GetNodeId();
				string theSYS = UserRight.GetSysID();
				Guid gpid = new Guid(pointID);

				string strSql = "SELECT r.*,prr.POINTID,nr.Point_ResourceName FROM S_SCHEME_RESOURCE r " +
								"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
								"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
								"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
								"WHERE (nr.NODEID = '" + nodeID + "') AND  prr.pointid='" + gpid + "'ORDER BY nr.PORDER ";
				
				DataTable dt = DataSource.ExecuteQuery(strSql);
				list = new ArrayList();
				
				for (int j = 0; j < dt.Rows.Count; j++)
				{
					DataRow dr = dt.Rows[j];
					string type = dr["TYPE"].ToString();
					string value1 = dr["VALUE1"].ToString();
					string pid = dr["POINTID"].ToString();
					string pname = dr["Point_ResourceName"].ToString();
					string pdesc = dr["PDESC"].ToString();
					string value2 = dr["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
					object obj = this.GetResource(type, value1, value2, pid, pname, pdesc);
					list.Add(obj);
					
				}

			}

			return list;
		}

		/// <summary>
		/// 取得默认菜单输出资源内容
		/// </summary>
		/// <returns></returns>
		public IList GetDefaultMenu()
		{
			// The initial four-point arrays are overwritten, so only the point labelled MenuDW is
			// queried whatever the node type or system ID. The result is either empty or a single
			// group holding that name and its resources.
			string nodeID = UserRight.GetNodeId();
			string theSYS = UserRight.GetSysID();
			string nodeType = UserRight.GetNodeNodetype();

			IList listmenu = new ArrayList();
			string[] apoints = { "B27D5E4D-8D19-442C-B073-9C265D36D442", "4183C7C6-B33D-42C0-B44F-D1B8C451A704", "30D6E0E0-0CBF-4502-AC3E-F63D1222E2DD", "20B754A9-4167-4CB6-8722-CCF8F7A60C0E" };//MenuBlank,MenuGK,MenuDW,MenuDW_V
			string[] amenunames = { "MenuBlank", "MenuGK", "MenuDW", "MenuDW_V" };
			string AdditionalWhere = "";

			apoints = new string[] { "AB676DD9-57C0-4E75-B910-BFC035FB3C93" };
			amenunames = new string[] { "MenuDW" };

			for (int i = 0; i < apoints.Length; i++)
			{
				string item = "prr.POINTID = '" + apoints[i] + "' ";
				AdditionalWhere = (AdditionalWhere == "") ? item : AdditionalWhere + " OR " + item;
			}

			string strSql = "SELECT r.*,  prr.POINTID,nr.point_resourcename FROM S_SCHEME_RESOURCE r " +
				"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
				"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
				"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
				"WHERE (nr.NODEID = '" + nodeID + "') AND (" + AdditionalWhere + ") " +
				" ORDER BY prr.POINTID, nr.PORDER ";

			DataTable dt = DataSource.ExecuteQuery(strSql);
			if (dt.Rows.Count > 0)
			{
				for (int i = 0; i < apoints.Length; i++)
				{
					DataRow[] dr = dt.Select("POINTID='" + apoints[i] + "'");
					IList list = new ArrayList();
					list.Add(amenunames[i]);
					if (dr.Length != 0)
					{
						for (int j = 0; j < dr.Length; j++)
						{
							string type = dr[j]["TYPE"].ToString();
							string value1 = dr[j]["VALUE1"].ToString();
							string pid = dr[j]["POINTID"].ToString();
							string pname = dr[j]["point_resourcename"].ToString();
							pname = pname.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
							string pdesc = dr[j]["PDESC"].ToString();
							string value2 = dr[j]["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
							object obj = this.GetResource(type, value1, value2, pid, pname, pdesc);
							list.Add(obj);
						}
					}
					listmenu.Add(list);
				}
			}
			return listmenu;
		}


		/// <summary>
		/// 获得查询参数配置
		/// </summary>
		/// <returns></returns>
		public IList GetQueryParaInfo()
		{
			// Works the same as ResourceOption.GetQueryParaInfo: null on a failed load, and an
			// empty or partial list if a later step throws.
			string path = Constant.AppPath + "modules\\gbxxgl\\temp\\peizhipara.xml";
			IList queryparainfo = null;
			try
			{
				XmlDocument xmlDoc = new XmlDocument();   //创建实例
				xmlDoc.Load(path);
				queryparainfo = new ArrayList();
				//获得查询参数节点下的View节点集合
				XmlNodeList viewNodeList = xmlDoc.SelectSingleNode("querypara").ChildNodes;
				foreach (System.Xml.XmlNode viewNode in viewNodeList)
				{
					XmlElement xe = (XmlElement)viewNode;
					QueryPara viewname = new QueryPara();
					viewname.ParaName = xe.GetAttribute("id");
					XmlNodeList itemNodeList = xe.ChildNodes;
					foreach (System.Xml.XmlNode item in itemNodeList)
					{
						XmlElement xitem = (XmlElement)item;
						if (xitem.Name == "tihuan")
						{
							viewname.Tihuan = xitem.InnerText;
						}
						if (xitem.Name == "value")
						{
							viewname.TihuanValue = xitem.InnerText;
						}

					}
					queryparainfo.Add(viewname);
				}
			}
			catch (Exception)
			{
			}
			return queryparainfo;
		}

		/// <summary>
		/// 取得默认菜单输出资源内容
		/// </summary>
		/// <returns></returns>
		public IList GetPointMenu(string blankpoint, string gkpoint, string dwpoint, string dwvpoint)
		{
			// Matches ResourceOption's four-point GetPointMenu: only points with rows get a group,
			// and a node constant of "0" reduces the set to dwpoint.
			string nodeID = UserRight.GetNodeId();
			string theSYS = UserRight.GetSysID();
			string sl = NodeConstantOption.GetConstantValue("88F4C1E8-1313-4B3E-B36E-817A1009D9BC");   //系统常量
			string[] amenunames = { "MenuBlank", "MenuGK", "MenuDW", "MenuDW_V" };
			string AdditionalWhere = "";
			string[] apoints = { blankpoint, gkpoint, dwpoint, dwvpoint };
			if (sl == "0")  //根据系统常量取得相应资源
			{
				apoints = new string[] { dwpoint };
				amenunames = new string[] { "MenuDW" };
			}

			for (int i = 0; i < apoints.Length; i++)
			{
				string item = "prr.POINTID = '" + EscapeSqlValue(apoints[i]) + "' ";
				AdditionalWhere = (AdditionalWhere == "") ? item : AdditionalWhere + " OR " + item;
			}

			string strSql = "SELECT r.*,  prr.POINTID,nr.point_resourcename FROM S_SCHEME_RESOURCE r " +
							"INNER JOIN S_SCHEME_POINT_RESOURCE_R prr ON r.ID = prr.RESOURCEID INNER JOIN " +
							"S_SCHEME_POINT p ON p.ID = prr.POINTID INNER JOIN " +
							"S_SCHEME_NODE_R nr ON nr.POINT_RESOURCE = prr.RID " +
							"WHERE (nr.NODEID = '" + nodeID + "') AND (" + AdditionalWhere + ") " +
							" ORDER BY prr.POINTID, nr.PORDER ";

			DataTable dt = DataSource.ExecuteQuery(strSql);
			IList listmenu = new ArrayList();
			if (dt.Rows.Count > 0)
			{
				for (int i = 0; i < apoints.Length; i++)
				{
					DataRow[] dr = dt.Select("POINTID='" + EscapeSqlValue(apoints[i]) + "'");
					if (dr.Length != 0)
					{
						IList list = new ArrayList();
						list.Add(amenunames[i]);
						for (int j = 0; j < dr.Length; j++)
						{
							string type = dr[j]["TYPE"].ToString();
							string value1 = dr[j]["VALUE1"].ToString();
							string pid = dr[j]["POINTID"].ToString();
							string pname = dr[j]["point_resourcename"].ToString();
							pname = pname.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
							string pdesc = dr[j]["PDESC"].ToString();
							string value2 = dr[j]["VALUE2"].ToString();    //新添加的字段--用来存放附加对象的属性信息等
							object obj = this.GetResource(type, value1, value2, pid, pname, pdesc);
							list.Add(obj);

						}
						listmenu.Add(list);
					}
				}

			}
			return listmenu;
		}
	}

}
