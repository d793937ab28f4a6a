/*
 * Abstract base for per-user permission data: subclasses return permission strings such as area,
 * node sets, field, template, function, person and unit scopes. Shared members read user, node and
 * system ids from the current HTTP session. They also list a node's descendants by walking the
 * Z_Node_ZENVEREX_R parent links, and Base64-encode strings.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

namespace SolraDex.SystemRight.GBXXGL
{
	/// <summary>
	/// 获取权限设置相关数据
	/// </summary>
	public abstract class GBUserRight
	{
		public abstract string Area { get; }
		//获取地域结点集合
		public abstract string GetNodeHaveJb01();
		//获取单位结点集合
		public abstract string GetNodeHaveJb03();
		//获取机构结点类型集合
		public abstract string GetNodeNodetype();
		//应用允许信息集权限
		public abstract string GetInfsetRight();
		//允许防问的档案封面信息
		public abstract string GetFieldSysIDRight();
		//允许防问的档案字段信息
		public abstract string GetFieldsRight();
		//允许使用的档案模板信息
		public abstract string GetTemplateRight();
		public abstract string GetDisplayTemplateRight();
		//允许使用的功能模块
		public abstract string GetFunRight();

		/// <summary>
		/// 获取应用角色授权的人员范围--------树结构与表结构分离
		/// </summary>
		/// <returns></returns>
		public abstract string GetPersonRight_All();
		public abstract string GetPersonRight();
		//应用角色归档机构范围权限
		public abstract string GetUnitRight();
		//归档范围控制之地域组织机构范围的权限
		public abstract string GetJB01Right();
		//归档范围控制之地域组织机构范围的权限
		public abstract string GetJB01Dmcod();
		//归档范围控制之单位部门机构范围的权限
		public abstract string GetJB02Right();
		//归档返回控制之单位立档机构范围的权限
		public abstract string GetJB03Right();

		//获取应用角色的套红模板范围
		public abstract string GetInputTempRight();
		public abstract string GetInputTempRight(string A00);

		public abstract string GetTemplateTypeRight();

		/// <summary>
		/// Appending "" turns a missing session entry into an empty string; these need a request
		/// with session state, since HttpContext.Current is used directly.
		/// </summary>
		protected static string userid
		{
			get{return HttpContext.Current.Session["USER_ID"]+"";}
		}
		protected static string nodeid
		{
			get{return HttpContext.Current.Session["NODE_ID"] + "";}
		}
		protected static string sysid
		{
			get{ return HttpContext.Current.Session["SYSTEM_ID"]+""; }
		}
		public string GetNodeId()
		{
			return nodeid;
		}
		public string GetUserId()
		{
			return userid;
		}
		public string GetSysID()
		{
			return sysid;
		}

		/// <summary>
		/// 获取机构结点的下级结点
		/// </summary>
		/// <param name="nodeid">机构结点编号</param>
		/// <param name="isIncludeParent">如果为真，则在返回结点列表中包含该节点</param>
		/// <returns>以逗号分隔的结点列表，
		/// 如果包含节点，则第一个为机构本身</returns>
		public string GetNodeChildren(string nodeid, bool isIncludeParent)
		{
			string retvalue = nodeid;
			// Finds direct children by parentid; single quotes are doubled inside the literal.
			string sql = "select * from Z_Node_ZENVEREX_R where parentid = '" + (nodeid + "").Replace("'", "''") + "'";
			DataTable dtable = DataSource.ExecuteQuery(sql);
			if (dtable.Rows.Count > 0)
			{
				for (int i = 0; i < dtable.Rows.Count; i++)
				{
					DataRow drow = dtable.Rows[i];
					// Each child is included with its own subtree, giving preorder: A with
					// children B (child D) and C yields "A,B,D,C".
					string value = GetNodeChildren(drow["NodeID"].ToString(), true);
					retvalue = (value == "") ? retvalue : (retvalue + ","
						+ value);

				}
			}
			// The trailing comma makes the prefix check match the whole id, so "A," never strips
			// the start of "AB"; "A,B,D,C," becomes "B,D,C", and a leaf yields "".
			string temp = retvalue + ",";
			if (!isIncludeParent)
			{
				string parent = (nodeid + "") + ",";
				retvalue = (temp.StartsWith(parent) ? temp.Substring(parent.Length) : temp).TrimEnd(new char[]{','});
			}
			return retvalue;
		}

		/// <summary>
		/// 对基本字符串进行加密(base64)
		/// </summary>
		/// <param name="str">原字符串</param>
		/// <returns></returns>
		public string encryptString(string str)
		{
			// Encoding.Default uses the system code page; only "+" is escaped as %2B for URL use,
			// "/" and "=" stay as they are.
			return System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str)).Replace("+", "%2B");
		}
	}
	
}
