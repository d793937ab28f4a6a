/*
 * Builds a tree configuration either from values the caller passes or, on first load, from
 * per-node constants read from the database. The constructor picks the source, and the Novirtual
 * flag can then force the virtual flag off. GetConfigration sends four queries in one batch and
 * maps their single values onto the overridden properties, which simply read and write the private
 * fields. Flags are strings, and most default to "0".
 */
using System;
using System.Data;
using SolraDex.BAP.Util;

namespace SolraDex.OrgTree.Web
{
    /// <summary>
    /// 树
    /// </summary>
	public class OrgTreeConfig_BJ:OrgTreeConfig
	{
		/// <summary>
		/// These defaults stay in effect when the database batch does not return four tables.
		/// </summary>
		private string hasjb02 = "0";
		private string isqy= "0";
		private string isv = "0";
		private string root = "";
		private string ctype = "";
		private string isetcc = "0";

		public OrgTreeConfig_BJ()
		{
		}
		
		/// <summary>
		/// 创建一个 树 的实例。
		/// </summary>
		/// <param name="isfirstload">是否首次加载</param>
		/// <param name="nodeid">节点id</param>
		/// <param name="jb02">人员类型值</param>
		/// <param name="qy">龙组织或者行政类型值</param>
		/// <param name="isvirtual">虚拟类型值</param>
		/// <param name="checktype">checkbox类型值</param>
		/// <param name="Novirtual">是否显示龙组织</param>
		public OrgTreeConfig_BJ(string isfirstload,string nodeid,string jb02,string qy ,string  isvirtual,string checktype,string Novirtual,string IsSetChildChecked )
		{
			 // Only the exact string "1" loads from the database; any other value, null included,
			 // copies the passed arguments.
			 if(isfirstload=="1")
			 {
				 GetConfigration(nodeid,checktype,IsSetChildChecked);
			 }
			 else
			 {
				 HasJb02 = jb02;
				 IsQY=qy;
				 Isvirtual=isvirtual;
				 CheckBoxType=checktype;
				 this.IsSetChildChecked=IsSetChildChecked;
			 }
			// This runs after both branches, so it overrides a virtual flag from the database or
			// from the arguments.
			if (Novirtual=="1")	Isvirtual = "0";
		}	
		/// <summary>
		/// 初次加载树时，从数据库读取该节点的树配置
		/// </summary> 
		private void GetConfigration(string nodeid,string checktype,string issetchildcheck)
		{
			// Concatenating with "" turns null into an empty string, and doubling single quotes
			// keeps the id inside the quoted SQL literal.
			string safeNodeId = (nodeid + "").Replace("'", "''");
			string strsql = "select top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + safeNodeId + "') AND c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC';";  //  Has_JB02  
			strsql += "select top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + safeNodeId + "') AND c.ID='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4';"; //  Is_QY
			strsql += "select top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + safeNodeId + "') AND c.ID='9128af02-96e5-4dce-866a-58eb4e5455b2';"; //  Is_v   							
			strsql += "select Name from z_node_zenverex_r where nodeid= '" + safeNodeId + "';";  //  root
			DataSet ds = DataSource.ExcuteDataSet(strsql);
			// With any other table count the flags keep their previous values, yet the checkbox
			// settings below are still applied.
			if (ds.Tables.Count == 4)
			{
				// Each table may hold a row; a node without a matching constant or name
				// row reads as an empty value.
				string hasjb = ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0][0] + "" : "";
				string isqy= ds.Tables[1].Rows.Count > 0 ? ds.Tables[1].Rows[0][0] + "" : "";
				string isv = ds.Tables[2].Rows.Count > 0 ? ds.Tables[2].Rows[0][0] + "" : "";
				string rootName = ds.Tables[3].Rows.Count > 0 ? ds.Tables[3].Rows[0][0] + "" : "";
				// Missing constants become "0", while the root name stays an empty string.
				hasjb = hasjb == "" ? "0" : hasjb;
				isqy = isqy == "" ? "0" :isqy;
				isv = isv == "" ? "0" : isv;
				// The virtual flag is "1" only when both strings are exactly "1": "1"+"1" gives
				// "11", while "1"+"0" gives "10" and yields "0".
				string virtual1 = hasjb+isv == "11" ? "1" : "0"; //  1:只显示虚拟节点,0:都显示。

				HasJb02 = hasjb;
				IsQY = isqy;
				Isvirtual =	virtual1;						
				this.rootName = rootName;						
			}
			CheckBoxType=checktype;			
			IsSetChildChecked=issetchildcheck;
		}
		#region 重载方法
		/// <summary>
		/// 人员或者虚拟组织
		/// 0:有人员树，人员树和虚拟树一起显示
		/// 1: 有人员树，只显示虚拟组织树和人员树
		/// </summary>
		public override string  HasJb02
		{
			get{return hasjb02;}
			set{hasjb02 =value;}
		}
		/// <summary>
		/// 龙组织或者是行政组织
		/// 0:有行政组织树，行政龙组织和虚拟树一起显示
		/// 1: 有行政组织树，只显示虚拟龙组织和行政组织树
		/// </summary>
		public override string  IsQY
		{
			get{return isqy;}
			set{isqy =value;}
		}

		public override string  Isvirtual
		{
			get{return isv;}
			set{isv =value;}
		}
		/// <summary>
		/// On first load this is the Name from the fourth query's first row; otherwise it stays
		/// empty.
		/// </summary>
		public override string rootName
		{
			get{return root;}
			set{root = value;}
		}
		/// <summary>
		/// 树的checkbox类型 其中有三种：单选，复选和无
		/// </summary>
		public override string CheckBoxType
		{
			get{return ctype;}
			set{ctype = value;}
		}	
		/// <summary>
		/// 当点击该节点时，是否把该节点下面的子节点全部选中，
		/// </summary>
		public override string IsSetChildChecked
		{
			get{return isetcc;}
			set{isetcc = value;}
		}	
		#endregion
	}
}
