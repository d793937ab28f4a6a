/*
 * Looks up nodes, reporting periods (pid) and units in the statistics tables by building SQL text
 * and running it through a MyDataSource. Each value is put inside quotes after SqlValue doubles
 * its quotes, and node table names pass through SqlTableName. GetNodeTableName chooses that table
 * from a system ID. When a lookup finds no row, it throws a plain Exception whose Data holds a
 * message under MyErr and the SQL under MyErrSql. Query failures arrive instead as the
 * ApplicationException raised by MyDataSource.
 */
using System;
using System.Data;
namespace SolraDex.DXA.Adapter.StatDataManage
{
	/// <summary>
	/// SysCommon 的摘要说明。
	/// </summary>
	public class SysCommon
	{
		/// <summary>
		/// 转义SQL字符串值中的单引号
		/// </summary>
		private static string SqlValue(string value)
		{
			// Doubling each single quote keeps the value inside its quoted literal, so a'b becomes
			// a''b. A null passes through, and joining null into the SQL yields an empty literal
			// ''.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// 将表名的各部分按SQL标识符加上方括号
		/// </summary>
		private static string SqlTableName(string name)
		{
			if (name == null)
			{
				return null;
			}
			// Each dot-separated part is bracketed on its own, and any ] inside is doubled. For
			// example, dbo.Z_NodeTree becomes [dbo].[Z_NodeTree] and a]b becomes [a]]b]. A name
			// already in brackets gets a second pair.
			string[] parts = name.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
			}
			return string.Join(".", parts);
		}

		/// <summary>
		/// 找出指定节点的父节点
		/// </summary>
		/// <param name="nodetreename">节点表名</param>
		/// <param name="NodeID">子节点ID</param>
		/// <param name="ds">数据源对象</param>

		public static string GetParentNodeID(string nodetreename,string NodeID,MyDataSource ds)
		{
			string ParentNodeID = "";
			string sql = "select parentID from " + SqlTableName(nodetreename) + " where nodeid = '"+SqlValue(NodeID)+"'";
			DataTable dt = ds.ExecuteQuery(sql);
			if(dt.Rows.Count > 0)
			{
				// If several rows share the nodeid, only the first row's parentID is used. A NULL
				// parentID comes back as an empty string, because DBNull.ToString() returns an
				// empty string.
				ParentNodeID = dt.Rows[0][0].ToString();				
			}
			else
			{
				// A missing node is treated as an error rather than an empty result.
				System.Exception e = new Exception();
				e.Data["MyErr"] = "在节点表中没有找到当前节点的父节点";
				e.Data["MyErrSql"] = sql;
				throw e;
			}
			return ParentNodeID;
		}

        /// <summary>
        /// 通过节点和主系统ID和批次号id获取批次
        /// </summary>
        /// <returns></returns>
        public static string GetPidByCid(string NodeID, string SystemID, string cid, MyDataSource ds)
        {
            string pid = "";
            // The subquery keeps only the node's periods for this system that are listed under cid
            // in the catalog table. If several match, the first returned row is taken, and no
            // ORDER BY fixes which one that is.
            string sql = "Select Pid from stat_RptNodePeriods where nodeid='" + SqlValue(NodeID) + "' and Systemid='" + SqlValue(SystemID) + "' and pid in ( select pid                       from stat_rptperiodscatalog_R where cid='" + SqlValue(cid) + "')";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                pid = dt.Rows[0][0].ToString();
            }
            else
            {
                System.Exception e = new Exception();
                e.Data["MyErr"] = "没有找到当前批次";
                e.Data["MyErrSql"] = sql;
                throw e;
            }
            return pid;
        }

        /// <summary>
        /// 根据systemID返回不同的节点表
        /// </summary>
        /// <param name="systemid"></param>
        /// <returns></returns>
        public static string GetNodeTableName(string systemid)
        {
            string result = "";
            // The comparison is an exact string match, so a value with surrounding spaces falls
            // through to Z_NodeTree. A null systemid throws NullReferenceException at the first
            // ToString.
            if (systemid.ToString() == "2015")
            {
                result = "Z_Node_PartyStat_R";
            }
            else if (systemid.ToString() == "5010")
            {
                result = "Z_Node_ZENVEREXStat_R";
            }
            else if(systemid.ToString() == "3000" || systemid.ToString() == "3001" || systemid.ToString() == "3002" || systemid.ToString() == "3003")
            {
                result = "Z_Node_ZaldetorStat_R";
            }
            else
            {
                result = "Z_NodeTree";
            }
            return result;
        }

        /// <summary>
        /// 根据pid 和 nodeid 获取登录单位对象
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="ds"></param>
        /// <returns>返回登录单位</returns>
        public static DataRow GetLogonUnit(string pid,string NodeID, MyDataSource ds)
        {
            DataRow result = null;
            // This first query only tests that the node has any unit in the period, and its rows
            // are discarded.
            string sql = "Select * from Stat_RptUnits_Periods_R where nodeid='" + SqlValue(NodeID) + "' and Pid='" + SqlValue(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            //不是最上层节点的情况也要考虑，因此会查出多个最底层
            if (dt.Rows.Count > 0)
            {
                // Among the units linked to this node and period, keep those whose hiber row has
                // dmparentlev 0. The first such dmcod is then taken as the top-level uid.
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + SqlValue(NodeID) + "' and Pid = '" + SqlValue(pid) + "')  and h.dmparentlev=0 ";
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    //获得最上级Uid
                    string uid = dt.Rows[0][0].ToString();
                    sql = "Select * from Stat_RptUnits where Uid = '" + SqlValue(uid) + "'";
                    // The whole Stat_RptUnits row is returned. If that table has no row for the
                    // uid, Rows[0] throws IndexOutOfRangeException instead of an exception tagged
                    // with MyErr.
                    result = ds.ExecuteQuery(sql).Rows[0];
                }
                else
                {
                    System.Exception e = new Exception();
                    e.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    e.Data["MyErrSql"] = sql;
                    throw e;
                }
            }
            else
            {
                System.Exception e = new Exception();
                e.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                e.Data["MyErrSql"] = sql;
                throw e;
            }

            return result;
        }

        /// <summary>
        /// 根据pid 和 nodeid 获取登录单位Uid
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="ds"></param>
        /// <returns>返回登录单位uid</returns>
        public static string GetLogonUid(string pid, string NodeID, MyDataSource ds)
        {
            string result = "";
            // Uses the same two queries as GetLogonUnit, but returns the dmcod string itself
            // without reading Stat_RptUnits.
            string sql = "Select Uid from Stat_RptUnits_Periods_R where nodeid='" + SqlValue(NodeID) + "' and Pid='" + SqlValue(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            //不是最上层节点的情况也要考虑，因此会查出多个最底层
            if (dt.Rows.Count > 0)
            {
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + SqlValue(NodeID) + "' and Pid = '" + SqlValue(pid) + "')  and h.dmparentlev=0 ";
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    //获得最上级Uid
                    result = dt.Rows[0][0].ToString();
                }
                else
                {
                    System.Exception e = new Exception();
                    e.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    e.Data["MyErrSql"] = sql;
                    throw e;
                }
            }
            else
            {
                System.Exception e = new Exception();
                e.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                e.Data["MyErrSql"] = sql;
                throw e;
            }

            return result;
        }

		/// <summary>
		/// 判断当前节点是不是数据库中的顶级节点
		/// </summary>
		/// <param name="nodeid"></param>
		/// <param name="nodetablename"></param>
		/// <param name="ds"></param>
		/// <returns></returns>
		public static bool IsTopNode(string nodeid,string nodetablename, MyDataSource ds)
		{
			// Declared outside the try so that the catch can attach the statement that failed.
			string sql = "";
			bool result = false;
			try
			{
				// The NodeID filter applies to both tests: the node is top if its parent is not a
				// local Z_NodeTree node or its ParentID is the empty GUID.
				// A NULL isLocal, or a parent with no Z_NodeTree row, counts as 0.
				sql = "Select * from " + SqlTableName(nodetablename) + " as T left join Z_NodeTree as R on T.ParentID = r.NodeID where (isnull(R.isLocal,0) <> 1 or T.ParentID ='00000000-0000-0000-0000-000000000000') and T.NodeID = '"+SqlValue(nodeid)+"'";
				// Any returned row means the node is top level. A query error never yields false,
				// because the catch adds MyErr and MyErrSql to the exception from MyDataSource and
				// rethrows it.
				DataTable dt = ds.ExecuteQuery(sql);
				if(dt.Rows.Count > 0)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			catch(Exception e)
			{
				e.Data["MyErr"] = "判断当前节点是不是数据库中的顶级节点出现错误";
				e.Data["MyErrSql"] = sql;
				throw e;
			}
			return result;
		}

		/// <summary>
		/// 根据当前批次记录的信息，查找出关联上级节点落地后的批次的Pid
		/// </summary>
		/// <param name="parentNodeID">当前节点的上级节点</param>
		/// <param name="pid">当前批次的Pid</param>
		/// <param name="SystemID">当前数据上报的系统ID</param>
		/// <param name="ds">数据源</param>
		/// <returns></returns>
		public static string GetParentPid(string parentNodeID,string pid,string SystemID, MyDataSource ds)
		{
			string result = "";
			//根据上级的节点NodeID在stat_RptNodePeriods表中查出上级节点现有的所有批次
			string sql = "select pid from stat_RptNodePeriods where nodeid='" + SqlValue(parentNodeID) + "'";
			DataTable dt = ds.ExecuteQuery(sql);
			if(dt.Rows.Count > 0)
			{
				//根据本节点上报的批次的Pid在stat_RptPeriodsCatalog_R表中查询出批次的年度
				sql = "select cid from stat_RptPeriodsCatalog_R where pid='" + SqlValue(pid) + "'";
				dt = ds.ExecuteQuery(sql);
				if(dt.Rows.Count >0)
				{
					//查询上级节点落地后的所有的批次中在年度上等于本次上报批次年度的批次
					sql = "select pid from stat_RptPeriodsCatalog_R where pid in ( select pid from stat_RptNodePeriods where nodeid='" + SqlValue(parentNodeID) + " ' and Systemid='" + SqlValue(SystemID) + "') and cid = (select cid from stat_RptPeriodsCatalog_R where pid='" + SqlValue(pid) + "' )";
					dt = ds.ExecuteQuery(sql);
					//判断上级节点是否有当前年度的批次
					if(dt.Rows.Count > 0)
					{
						// If several parent periods share the cid, the first returned row wins.
						result = dt.Rows[0][0].ToString();
					}
					else
					{
						System.Exception e = new Exception();
						e.Data["MyErr"] = "在stat_RptPeriodsCatalog_R表中没有找到上级节点对应的批次信息";
						e.Data["MyErrSql"] = sql;
						throw e;
					}
				}
				else
				{
					System.Exception e = new Exception();
					e.Data["MyErr"] = "在stat_RptPeriodsCatalog_R表中没有找到该批次对应的年度信息";
					e.Data["MyErrSql"] = sql;
					throw e;
				}				
			}
			else
			{
					System.Exception e = new Exception();
					e.Data["MyErr"] = "在stat_RptNodePeriods表中没有找到关于该节点的上级节点的记录";
					e.Data["MyErrSql"] = sql;
					throw e;
			}			
			return result;
		}

        /// <summary>
        /// 通过nodeid和pid获取单位Uid
        /// </summary>
        /// <returns></returns>
        public static string GetUidByNodeIDandPid(string nodeid, string pid, MyDataSource ds)
        {
            string result = "";
            // Same lookup as GetLogonUid: an existence check followed by the first dmcod at
            // dmparentlev 0. Each missing step throws with its own MyErr message.
            string sql = "select uid from stat_RptUnits_Periods_R where nodeid='" + SqlValue(nodeid) + "' and Pid='" + SqlValue(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            //不是最上层节点的情况也要考虑，因此会查出多个最底层
            if (dt.Rows.Count > 0)
            {
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='"+SqlValue(nodeid)+"' and Pid = '"+SqlValue(pid)+"')  and h.dmparentlev=0 ";
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    //获得最上级Uid
                    result = dt.Rows[0][0].ToString();
                }
                else
                {
                    System.Exception e = new Exception();
                    e.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    e.Data["MyErrSql"] = sql;
                    throw e;
                }
            }
            else
            {
                System.Exception e = new Exception();
                e.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                e.Data["MyErrSql"] = sql;
                throw e;
            }

            return result;
        }
	}
}
