/*
 * Records one outgoing change in Z_SendInfo and then adds to the monthly send counters. The
 * constructor does everything: it normalizes the key list, looks up the table's group with
 * BSMsgCommon.GetGrpByTbl, inserts the row, and passes the ID count to SendInfosLog.
 */
using System;

namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// 抛出接口，给发送接口程序使用
	/// </summary>
	public class SendInfo
	{
		#region 成员变量
		private int operateType;
		/// <summary>
		/// A new Guid is generated for each instance and becomes the Z_SendInfo row ID.
		/// </summary>
		private Guid iD = Guid.NewGuid();
		private string tblKey = "";
		private string tblcod = "";
		private string tblgrp = "";
		private string procedures = "";
		private int systemid;
		private Guid nodeID;
		private DateTime updateTime = System.DateTime.Now;
		private int msgState;
		#endregion

		#region 构造函数
		public SendInfo(string x00, string tblcod, int operateType, string[] procedures, int systemid, Guid nodeid)
		{
			// Quotes are removed and outer commas trimmed, so "'a','b'," becomes "a,b".
			this.tblKey = x00.Replace("'", "").Trim(',');
			// A key list that is empty after cleaning returns before anything is saved or counted,
			// and the other fields keep their defaults.
			if (tblKey.Trim().Length == 0)
				return;
			this.tblcod = tblcod;
			this.tblgrp = new BSMsgCommon().GetGrpByTbl(tblcod);
			this.operateType = operateType;
			this.procedures = GetArrayStr(procedures);
			this.systemid = systemid;
			this.nodeID = nodeid;
			this.msgState = 1;
			SaveSendInfo();
			GetCounts(x00, tblgrp, nodeid, systemid);
		}
		#endregion
		#region 统计发送报表的个数
		/// <summary>
		/// 统计发送报表的个数
		/// </summary>
		/// <param name="x00">记录ID</param>
		/// <param name="tblgrp">表集</param>
		/// <param name="nodeid">管理员ID</param>
		/// <param name="systemid">应用接口ID</param>
		private void GetCounts(string x00, string tblgrp, Guid nodeid, int systemid)
		{
			// The same cleaning as in the constructor is repeated so that the count matches the
			// stored key list. For example, "a,b" gives a count of 2.
			x00 = x00.Replace("'", "").Trim(',');
			string[] strArr = x00.Split(',');
			int count = strArr.Length;
			int personCount = 0;
			int orgCount = 0;
			int unitCount = 0;
			// Groups A and C count as persons, B as units and D as organizations. Any other group
			// leaves all three at 0, and SendInfosLog then skips its write.
			if (tblgrp.ToUpper() == "A" || tblgrp.ToUpper() == "C")
				personCount = count;
			else if (tblgrp.ToUpper() == "B")
				unitCount = count;
			else if (tblgrp.ToUpper() == "D")
				orgCount = count;
			// SendInfosLog writes to the database inside its own constructor, so the instance is
			// not used afterwards.
			SendInfosLog sendlog = new SendInfosLog(nodeid, personCount, orgCount, unitCount, systemid);
		}
		#endregion
		#region 保存函数和相关方法
		private void SaveSendInfo()
		{
			string strSql = @"insert into Z_SendInfo (iD,tblKey,tblcod,tblgrp,operateType,procedures,systemid,nodeID,updateTime,msgState) 
							   values('{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}','{8}',{9}) ";
			// tblKey is not escaped because all of its quotes were removed earlier. The update
			// time is written as text in the current culture's format.
			strSql = string.Format(strSql, iD, tblKey, (tblcod ?? "").Replace("'", "''"), tblgrp.Replace("'", "''"), operateType, procedures.Replace("'", "''"), systemid, nodeID, updateTime, msgState);
			DataSource.ExecuteNonQuery(strSql);
		}
		/// <summary>
		/// 将字符串数组转换为串
		/// </summary>
		/// <param name="arr"></param>
		/// <returns></returns>
		private string GetArrayStr(string[] arr)
		{
			if (arr == null)
				return "";
			string str = "";
			for (int i = 0; i < arr.Length; i++)
			{
				// Items are joined with commas and without a trailing separator, so ["p1","p2"]
				// gives "p1,p2".
				str = str == "" ? arr[i].ToString() : str + "," + arr[i].ToString();
			}
			return str;
		}
		#endregion
	}
}
