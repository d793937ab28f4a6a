/*
 * Works out which report actions a unit may take, returned as a RightNode of flags, from the
 * session's system, node and period. GetRight goes up the node tree, finds the top unit of the
 * current period and the unit that bounds the current scope, and works out the target unit's level
 * under that scope. It then checks the unit's submission rows in Stat_RptUnitSubmit. GetByHiber
 * and GetBySelf turn a submission state into a flag set. NodeSubmitUid gives a fixed set of flags
 * for a parent node with no top unit. Any failure during the lookups leaves every flag off and
 * puts the message in err.
 */
using System;
using System.Data;
using SolraDex.Stat.Data;
using System.Web;

namespace SolraDex.Stat.Web.Util
{
	public class RightUtil
	{
		/// <summary>
		/// Flags set here always override the ones returned by GetByHiber or GetBySelf. err is
		/// never null on return.
		/// </summary>
		public RightNode GetRight(string Uid) {
			RightNode rNode = new RightNode();
                /*目前的权限是这样做的：包括下级的权限是包括了下级角色样式权限和下级任务中单位的面板权限*/
			string NodeId = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
			string SystemId = Convert.ToString(HttpContext.Current.Session["SYSTEM_ID"]);
			string CurrentPid = Convert.ToString(HttpContext.Current.Session["CurrentPid"]);

			//直接角色和任务关联 Z_NodeTree
			//表样共用 Z_Node_StatRptR
            string ZgksNodeTreeTable = "";
            // The node-to-parent relation table depends on the system id. Every id not listed
            // falls back to Z_NodeTree.
            if (SystemId == "2015") {
                ZgksNodeTreeTable = "Z_Node_PartyStat_R";
            }
            else if (SystemId == "5010") {
                // 信息采集主站系统，对应角色及任务关联
                ZgksNodeTreeTable = "Z_Node_ZENVEREXStat_R";
            } else if (SystemId == "3000" || SystemId == "3001" ||
                       SystemId == "3002" || SystemId == "3003") {
                ZgksNodeTreeTable = "Z_Node_ZALDETORStat_R";
            } else {
                ZgksNodeTreeTable = "Z_NodeTree";
            }
			string dmcod = "";
			string maxDmcod = "";
			string rNodeId = "";
			string currPid = "";
			string currGid = "";
			string ceng = "";
			string parentPid = "";
			string profParentId = "";

            string strSql = "";
			try {
				//先取得当前期间的Pid
				strSql = "select pid from stat_RptNodeState where nodeid='" + SqlText(NodeId) +
				         "' and Systemid='" + SqlText(SystemId) + "'";
				// The current period id comes from the node's state row.
				currPid = DataSource.ExecuteScalar(strSql).ToString();

				//求得当前期间下的最高层级的Dmcod
				strSql = "select dmcod from Stat_RptUnits_Hiber A where A.dmcod in (select uid from stat_RptUnits_Periods_R " +
				         "  where nodeid='" + SqlText(NodeId) +
				         "' and Pid = '" + SqlText(currPid) + "') and A.dmparentcod = '" +
				         "00000000-0000-0000-0000-000000000000" +
				         "' and A.dmparentlev=0 ";
				// The top unit of the current period is the unit with level 0 under the all-zero
				// root code that is also listed for this node and period.
				maxDmcod = DataSource.ExecuteScalar(strSql).ToString();

				//查找当前Node下的ParentNode
				strSql = "select parentID from " + ZgksNodeTreeTable + " where nodeid='" + SqlText(NodeId) + "'";
				// The parent node is read from the table chosen above. The all-zero GUID is the
				// value compared against below to detect the top node.
				rNodeId = DataSource.ExecuteScalar(strSql).ToString();

				/*
				 * 当当前节点为最高层级时，即NodeId="00000000-0000-0000-0000-000000000000" 则当前管辖范围就是它的maxDmcod
				 * 否则 管辖范围取决于父级 ， 从ParentNode中求出ParentPid, 根据在ParentPid中求得的Cid在求得当前的父级Pid下的MaxDmcod
				 * 然后在取得的父级的管辖范围之内求得当前MaxDmcod的ParentCod
				 */
				if (rNodeId == "00000000-0000-0000-0000-000000000000") {
					// The top node's scope is its own top unit, and its parent period is the
					// current one.
					dmcod = maxDmcod;
					parentPid = currPid;
				} else {
					// Finds the parent node's period that shares the current period's Cid. That
					// period is used to find the parent's top unit.
					strSql = "Select pid from stat_RptPeriodsCatalog_R where Pid in (select pid from stat_RptNodePeriods " +
					         "where nodeid='" + SqlText(rNodeId) +
					         "' and systemid='" + SqlText(SystemId) + "') " +
					         "and Cid = (select cid from stat_RptPeriodsCatalog_R where pid='" + SqlText(currPid) + "')";

					parentPid = DataSource.ExecuteScalar(strSql).ToString();
					strSql =
						"select dmcod from Stat_RptUnits_Hiber A where A.dmcod in " +
						"(select uid from stat_RptUnits_Periods_R where nodeid='" + SqlText(rNodeId) +
						"' and Pid = '" + SqlText(parentPid) + "' and " +
						"A.dmparentcod = '" + "00000000-0000-0000-0000-000000000000" + "' and A.dmparentlev=0) ";

					// The same SQL is run once to test for rows and again as a scalar to take the
					// first value.
					DataTable dtCeng0 = DataSource.ExecuteQuery(strSql);
					if (dtCeng0.Rows.Count > 0) {
						dmcod = Convert.ToString(DataSource.ExecuteScalar(strSql));
					}else {
                        // A parent node with no top unit in the matching period returns
                        // NodeSubmitUid's fixed flags immediately, skipping the submission checks.
                        return NodeSubmitUid();
					}
				}

				 //在父级的管辖范围内求得当前的DmparentLev
				strSql = "select DmparentLev from Stat_RptUnits_Hiber where dmcod='" + SqlText(Uid) + "' and dmparentcod='" + SqlText(dmcod) +
				         "'";
				// ceng is Uid's level below the scope unit dmcod. If there is no such link,
				// profParentId stays "".
				DataTable dt = DataSource.ExecuteQuery(strSql);

				if (dt.Rows.Count > 0) {
					ceng = Convert.ToString(DataSource.ExecuteScalar(strSql));

					// Finds the ancestor one level nearer the scope. For example, ceng "3" looks
					// up Uid's ancestor at level 2. A level of 1 or less, or an empty value, uses
					// the level-1 ancestor.
					if (ceng != "" && int.Parse(ceng) > 1) {
						strSql = "select DmparentCod from Stat_RptUnits_Hiber where dmcod='" + SqlText(Uid) +
						         "' and dmparentlev='" + (int.Parse(ceng) - 1) + "'";
					} else {
						strSql =
							"select DmparentCod from Stat_RptUnits_Hiber where dmcod='" + SqlText(Uid) + "' and dmparentlev = 1";
					}
					DataTable lastDT = DataSource.ExecuteQuery(strSql);
					if (lastDT.Rows.Count > 0) {
						profParentId = Convert.ToString(DataSource.ExecuteScalar(strSql));
					}
				}

				//选出提交表
				string hiberSql = "select * from Stat_RptUnitSubmit";
				// The whole submission table is loaded once. Each rule below filters it in memory
				// with DataTable.Select.
				DataTable hiberDT = DataSource.ExecuteQuery(hiberSql);
				// States 2, 3 and 4 count as "submitted" for these rules, and states 1 and 5 count
				// as cancellable. Each filter is tied to one unit pair: Uid with dmcod, with
				// maxDmcod, or with profParentId.
				string sqlCouldSubmit = "uid='" + Uid + "' and submitUid='" + dmcod +
				                        "' and state in (2,3,4)";
				string sqlCouldCancel = "uid='" + Uid + "' and submitUid='" + dmcod + "' and state in (1,5)";
				string sqlHasExists = "uid='" + Uid + "' and submitUid='" + maxDmcod + "'";
				string sqlHasReport = "uid='" + Uid + "' and submitUid='" + profParentId + "'";

				//重新定义权限规则
				//1、判断当前登陆单位的维护权限
				if (Uid == maxDmcod) {
					//登陆到级别最高的节点
					if (hiberDT.Select(sqlCouldSubmit).Length > 0) {
						// When the top unit already has a submitted row to dmcod, the flags come
						// from GetByHiber and it can no longer submit.
						rNode = GetByHiber(Uid, dmcod, maxDmcod, hiberDT, false);
						rNode.canSubmit = false;
					}else {
						//可维护，可提交
						rNode.canCancel = false;
						rNode.canInspect = false;
						rNode.canRetrieve = false;
						rNode.hasRight = true;
						rNode.isHiber = false;
						rNode.canSubmit = true;
						rNode.canChexiao = false;
					}
					// The top unit never gets the check action but may always add units.
					rNode.hasCheck = false;
					rNode.AddUnit = true;
				}else {
					//不是登陆到级别最高的节点
					string parentCode = "Select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(maxDmcod) + "' and dmcod  ='" + SqlText(Uid) + "'";
					// This branch handles units directly under the current top unit.
					if (DataSource.ExecuteQuery(parentCode).Rows.Count > 0) {
						// A submission row from Uid to the top unit means there is data to review
						// here.
						if (hiberDT.Select("uid='" + Uid + "' and submitUid='" + maxDmcod + "'").Length > 0) {
							//看本级管辖内是否存在
							if (dmcod == maxDmcod) {
								// When this node's scope is its own top unit, GetBySelf decides
								// the actions but adding units is turned off.
								rNode = GetBySelf(Uid, dmcod, maxDmcod, hiberDT, true);
								rNode.AddUnit = false;
							}else {
								if (hiberDT.Select(sqlCouldSubmit).Length > 0) {
									//已提交至上级，不可操作
									rNode.canChexiao = false;
									rNode.canCancel = false;
									rNode.canInspect = false;
									rNode.canRetrieve = false;
									// A submitted row to the parent scope locks the unit: it is
									// marked isHiber and loses edit rights.
									rNode.isHiber = true;
									rNode.hasRight = false;
								}else {
									rNode = GetBySelf(Uid, dmcod, maxDmcod, hiberDT, true);
								}
							}
							rNode.hasCheck = true;
						}else {
							//不存在
							//取消检查
							rNode.canCancel = false;
							//检查
							rNode.canInspect = false;
							//取回
							rNode.canRetrieve = false;
							rNode.isHiber = false;
							//有无检查
							rNode.hasCheck = false;
							rNode.canChexiao = false;
							// With no submission row, edit rights depend only on whether the unit
							// has already submitted upward.
							if (dmcod == maxDmcod) {
								rNode.hasRight = true;
								rNode.AddUnit = true;
							}else {
								if (hiberDT.Select(sqlCouldSubmit).Length > 0) {
									rNode.hasRight = false;
									rNode.AddUnit = false;
								}else {
									rNode.hasRight = true;
									rNode.AddUnit = true;
								}
							}
						}
					}else {
						//取消检查
						rNode.canCancel = false;
						//检查
						rNode.canInspect = false;
						//取回
						rNode.canRetrieve = false;
						// Units not directly under the top unit are marked isHiber and never get
						// the cancel, inspect, retrieve or chexiao actions.
						rNode.isHiber = true;
						rNode.canChexiao = false;

						if (dmcod.Equals(maxDmcod)) {//是否选择单位在管辖范围内
							// If submitted upward, the unit can edit. It can check only when there
							// is no submission row to its near ancestor profParentId.
							if (hiberDT.Select(sqlCouldSubmit).Length > 0) {
								//可维护，不可提交
								rNode.hasRight = true;
								//表样中检查无直接退回
								if (hiberDT.Select(sqlHasReport).Length > 0) {
									//提交至上级 检查按钮设为false
									rNode.hasCheck = false;
								}else {
									rNode.hasCheck = true;
								}
							}else {
								//无检查及取回权限
								if (hiberDT.Select(sqlCouldCancel).Length > 0) {
									// A row in state 1 or 5 removes the edit right. Otherwise the
									// unit keeps it.
									rNode.hasRight = false;
								}else {
									rNode.hasRight = true;
								}
								rNode.hasCheck = false;
							}
						}else {
							if (hiberDT.Select(sqlCouldSubmit).Length > 0) {
								//可维护，不可提交
								rNode.hasRight = true;
								rNode.hasCheck = true;
							}else {
								//无检查及取回权限
								if (hiberDT.Select(sqlCouldCancel).Length > 0) {
									rNode.hasRight = false;
								}else {
									rNode.hasRight = true;
								}
								rNode.hasCheck = false;
							}
						}
						// Units that are not direct children of the top unit can never add units.
						rNode.AddUnit = false;
					}
					// Only the top unit can ever submit.
					rNode.canSubmit = false;
				}
			} catch (Exception ex) {
				// Any exception from the lookups, including a non-numeric level in int.Parse,
				// denies every action. err records the message followed by the SQL that was last
				// built.
				rNode.AddUnit = false;
				rNode.canCancel = false;
				rNode.canInspect = false;
				rNode.canRetrieve = false;
				rNode.canSubmit = false;
				rNode.hasCheck = false;
				rNode.hasRight = false;
				rNode.isHiber = false;
				rNode.canChexiao = false;
				rNode.err = ex.Message + strSql;
			}
			if (rNode.err == null) {
				rNode.err = "";
			}
			return rNode;
		}

        /// <summary>
        /// Maps the submission state from logonUid to submitUid onto flags. Every case denies
        /// editing, inspect, retrieve and chexiao. Only state 2 allows cancel. isHiber is copied
        /// from the argument.
        /// </summary>
        public RightNode GetByHiber(string Uid, string submitUid, string logonUid, DataTable dt, bool isHiber) {
			RightNode rNode = new RightNode();
			string sqlCouldCancel_hiber = "uid='" + logonUid + "' and submitUid='" + submitUid +
			                              "' and state in (2)";
			string sqlCouldInspect_hiber = "uid='" + logonUid + "' and submitUid='" + submitUid +
			                               "' and state in (3)";
			string sqlCouldRetrieve_hiber = "uid='" + logonUid + "' and submitUid='" + submitUid +
			                                "' and state in (4)";
			string sqlCouldChexiao_sump = "uid='" + logonUid + "' and submitUid='" + submitUid +
			                              "' and state in (5)";

			// The checks run in state order 2, 3, 4, so if rows in several states exist, the first
			// match decides.
			if (dt.Select(sqlCouldCancel_hiber).Length > 0) {
				//上级可取消检查
				//下级不可操作
				rNode.hasRight = false;
				rNode.isHiber = isHiber;
				rNode.canInspect = false;
				rNode.canRetrieve = false;
				rNode.canCancel = true;
				rNode.canChexiao = false;
			} else if (dt.Select(sqlCouldInspect_hiber).Length > 0) {
				//上级点击检查
				rNode.hasRight = false;
				rNode.isHiber = isHiber;
				rNode.canInspect = false;
				rNode.canRetrieve = false;
				rNode.canCancel = false;
				rNode.canChexiao = false;
			} else if (dt.Select(sqlCouldRetrieve_hiber).Length > 0) {
				//上级进行退回操作
				//下级不可进行操作
				rNode.hasRight = false;
				rNode.isHiber = isHiber;
				rNode.canInspect = false;
				rNode.canRetrieve = false;
				rNode.canCancel = false;
				rNode.canChexiao = false;
			} else {
				//没有操作
				rNode.hasRight = false;
				rNode.isHiber = isHiber;
				rNode.canInspect = false;
				rNode.canRetrieve = false;
				rNode.canCancel = false;
				rNode.canChexiao = false;
			}
			return rNode;
		}
		/// <summary>
		/// The fixed answer for a parent node without a top unit in the matching period: the unit
		/// may edit, submit, add units and chexiao, but may not check, cancel, inspect or retrieve.
		/// </summary>
		private RightNode NodeSubmitUid() {
			RightNode rNode = new RightNode();
			rNode.AddUnit = true;
			rNode.canCancel = false;
			rNode.canInspect = false;
			rNode.canRetrieve = false;
			rNode.canSubmit = true;
			rNode.hasCheck = false;
			rNode.hasRight = true;
			rNode.isHiber = true;
			rNode.canChexiao = true;
			return rNode;
		}
        /// <summary>
        /// Maps the submission state from Uid to logonUid onto flags. States 2 and 3 allow editing,
        /// inspect and retrieve. State 4 allows editing, retrieve and chexiao. Any other state
        /// denies everything.
        /// </summary>
        public RightNode GetBySelf(string Uid, string submitUid, string logonUid, DataTable dt, bool isHiber) {
			RightNode rNode = new RightNode();

			//uid能够取消检查时
			string sqlCouldCancel_self = "uid='" + Uid + "' and submitUid='" + logonUid +
			                             "' and state in (2)";
			string sqlCouldInspect_self = "uid='" + Uid + "' and submitUid='" + logonUid +
			                              "' and state in (3)";
			string sqlCouldRetrieve_self = "uid='" + Uid + "' and submitUid='" + logonUid +
			                               "' and state in (4)";

			string sqlCouldChexiao_self = "uid='" + Uid + "' and submitUid='" + logonUid +
			                              "' and state in (5)";
			// As in GetByHiber, the checks run in state order 2, 3, 4, and the first matching
			// state wins.
			if (dt.Select(sqlCouldCancel_self).Length > 0) {
				//上级可查看
				//下级可查看
				rNode.hasRight = true;
				rNode.isHiber = isHiber;
				rNode.canInspect = true;
				rNode.canRetrieve = true;
				rNode.canCancel = false;
				rNode.canChexiao = false;
			} else if (dt.Select(sqlCouldInspect_self).Length > 0) {
				//点击检查
				rNode.hasRight = true;
				rNode.isHiber = isHiber;
				rNode.canInspect = true;
				rNode.canRetrieve = true;
				rNode.canCancel = false;
				rNode.canChexiao = false;
			} else if (dt.Select(sqlCouldRetrieve_self).Length > 0) {
				//上级退回
				rNode.hasRight = true;
				rNode.isHiber = isHiber;
				rNode.canInspect = false;
				rNode.canRetrieve = true;
				rNode.canCancel = false;
				rNode.canChexiao = true;
			}else {
				//无任何操作
				rNode.hasRight = false;
				rNode.isHiber = isHiber;
				rNode.canInspect = false;
				rNode.canRetrieve = false;
				rNode.canCancel = false;
				rNode.canChexiao = false;
			}
			return rNode;
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside a quoted SQL literal. A null value
		/// returns null.
		/// </summary>
		private static string SqlText(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
