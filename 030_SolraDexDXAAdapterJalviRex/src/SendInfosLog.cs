/*
 * Keeps a monthly per-node, per-system running total of persons, organizations and units sent, in
 * Z_SendInfosLog. The constructor stores the counts, looks up the system name, and writes only
 * when at least one count is non-zero.
 */
using System;

namespace SolraDex.DXA.Adapter.JalviRex
{
	public class SendInfosLog
	{
		#region 成员变量
			private Guid nodeID; 
			/// <summary>
			/// This default is used as the month value of a newly inserted row.
			/// </summary>
			private DateTime month = System.DateTime.Now; 
			private int pesonsCount;
			private int orgsCount;
			private int unitCount;
			private string systemName = "";
			private int systemID;
		#endregion
	   #region 构造函数
		public SendInfosLog(Guid nodeid,int personscount,int orgscount,int unitcount,int systemid)
			{
				this.nodeID=nodeid;
				this.pesonsCount=personscount;
				this.orgsCount = orgscount;
				this.unitCount = unitcount;
				this.systemID = systemid;
				this.systemName = GetSystemName(systemid);
				// An all-zero call, such as from a group that SendInfo does not count, skips the
				// database write.
				if ((pesonsCount + orgsCount + unitCount) == 0)
					return;
				SaveSendInfosLog();
			}
		#endregion
	   #region 保存方法和相关方法
		private void SaveSendInfosLog()
		{
			// The existence test compares the month and year names of the stored month with the
			// database server's current date, so it uses the server clock rather than the month
			// field set in this class. If no row exists for this node and system in the current
			// month, a row is inserted. Otherwise the three counters are increased by the new
			// amounts.
			string strSql = @" if not exists (select top 1 * from Z_SendInfosLog  where DATENAME(month, [month])= datename(month,getdate())  and datename(year,[month])=datename(year,getdate()) and nodeid = '{1}' and systemid = {6} order by [month] desc)
							   insert into Z_SendInfosLog (iD,nodeID,month,pesonsCount,orgsCount,unitCount,systemID,systemName)    
							  select  {0},'{1}','{2}',{3},{4},{5},{6},'{7}'
							   from Z_SendInfosLog else  
							   update Z_SendInfosLog set pesonsCount=pesonsCount+{3},orgsCount=orgsCount+{4},unitCount=unitCount+{5}  
									where DATENAME(month, [month])= datename(month,getdate())  and datename(year,[month])=datename(year,getdate()) and nodeid = '{1}' and systemid = {6} ";
			// New rows get max(Id)+1, or 1 when the table is empty or the maximum is 0. The MAX
			// aggregate yields one row even for an empty table, so the insert always adds exactly
			// one row.
			strSql = string.Format(strSql, "case when max(Id)>0 then max (Id)+1 else 1 end as id", nodeID, month, pesonsCount, orgsCount, unitCount, systemID, (systemName ?? "").Replace("'", "''"));
			DataSource.ExecuteNonQuery(strSql);
		}
		/// <summary>
		/// 获取应用系统的名称
		/// </summary>
		/// <param name="systemid"></param>
		/// <returns></returns>
		private string GetSystemName(int systemid)
		{
			// systemid is an int, so it is concatenated as a bare number.
			string strSql = "select systemname from jb_systemid where systemid=" + systemid;
			// The name is stored as returned; SaveSendInfosLog turns null into an empty string.
			string systemName = DataSource.ExecuteScalar(strSql);
			return systemName;
		}
		#endregion
	}
}
