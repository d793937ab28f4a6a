/*
 * Records one report-count entry per constructed object in Z_InfoReportLog. Each constructor
 * stores the counts and settings, looks up the node's full name and admin name in z_nodetree, and
 * inserts the row straight away. Creating an instance therefore always causes two reads and one
 * write.
 */
using System;
namespace SolraDex.DXA.Adapter.JalviRex
{
   /// <summary>
   /// 抛出接口，给发送接口程序使用
   /// </summary>
	public class InfoReport
	{
		#region 成员变量
			private int personCount;
			private int orgCount;
			private int unitCount;
			private string reportPersonType = "";
			private bool  isIncludeSubNode;
			private int systemID;
			private Guid nodeID;
			private string nodeName = "";
			private string userName = "";
			/// <summary>
			/// This default is overwritten by both constructors.
			/// </summary>
			private DateTime reportTime = System.DateTime.Now;
		#endregion
	   #region 构造函数
			public InfoReport(int personCount,int orgCount,int unitCount,DateTime reportTime,string reportPersonType,bool isIncludeSubNode,int systemID,Guid nodeID)
			{
				this.personCount = personCount;
				this.orgCount = orgCount;
				this.unitCount = unitCount;
				this.reportTime = reportTime;
				this.reportPersonType = reportPersonType;
				this.isIncludeSubNode = isIncludeSubNode;
				this.systemID = systemID;
				this.nodeID= nodeID;
				// The names are looked up before SaveInfoReport because the insert writes them
				// into the row.
				nodeName = GetNodeName(nodeID);
				userName = GetUserName(nodeID);
				SaveInfoReport();
			}
			public InfoReport(int personCount,int orgCount,int unitCount,string reportPersonType,bool isIncludeSubNode,int systemID,Guid nodeID)
			{
				this.personCount = personCount;
				this.orgCount = orgCount;
				this.unitCount = unitCount;
				this.reportTime = System.DateTime.Now;
				this.reportPersonType = reportPersonType;
				this.isIncludeSubNode = isIncludeSubNode;
				this.systemID = systemID;
				this.nodeID= nodeID;
				this.nodeName = GetNodeName(nodeID);
				this.userName = GetUserName(nodeID);
				SaveInfoReport();
			}
		#endregion
			#region 保存函数和相关方法
			private void SaveInfoReport()
			{
				// The insert takes its values from a SELECT over Z_InfoReportLog itself so that it
				// can compute the next Id. With no GROUP BY, the MAX aggregate yields one row even
				// when the table is empty.
				string strSql = @"insert into Z_InfoReportLog (ID,PersonCount,OrgCount,UnitCount,ReportTime,ReportPersonType,IsIncludeSubNode,SystemID,NodeID,NodeName,UserName) 
								 select {0},{1},{2},{3},'{4}','{5}','{6}',{7},'{8}','{9}','{10}' from Z_InfoReportLog ";
				// The Id expression gives 1 for an empty table or a maximum of 0, and otherwise
				// max(Id)+1, so a maximum of 7 gives 8. The DateTime and bool are written as text
				// in the current culture's format, for example 'True'. Null names become empty
				// strings.
				strSql = string.Format(strSql,"case when max(Id)>0 then max (Id)+1 else 1 end as id",personCount,orgCount,unitCount,reportTime,(reportPersonType ?? "").Replace("'", "''"),isIncludeSubNode,systemID,nodeID,(nodeName ?? "").Replace("'", "''"),(userName ?? "").Replace("'", "''"));
				DataSource.ExecuteNonQuery(strSql);
			}
			/// <summary>
			/// 获取部门名称
			/// </summary>
			/// <returns></returns>
			private string GetNodeName(Guid nodeid)
			{
				// The node ID is a Guid, so it is always formatted as a quoted GUID literal.
				string strSql ="select fullname from z_nodetree where nodeid ='"+nodeid+"'";
				return DataSource.ExecuteScalar(strSql);
			}
			/// <summary>
			/// 获取部门管理员的名称
			/// </summary>
			/// <param name="nodeid"></param>
			/// <returns></returns>
			private string GetUserName(Guid nodeid)
			{
				string strSql ="select adminname from z_nodetree where nodeid='"+nodeid+"'";
				return DataSource.ExecuteScalar(strSql);
			}
			#endregion
	}
}
