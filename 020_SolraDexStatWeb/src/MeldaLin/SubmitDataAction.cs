/*
 * Submits one unit's reports for a catalog to its parent unit. Each chosen template is recorded in
 * Stat_RptUnitSubmit with state 2, and the unit's report time is stamped. To find the parent, the
 * code goes from the unit's node to its parent node in the system's node table, then to the top
 * unit of a period of that node that includes the catalog. When ischild is "true" (never for the
 * ZALDETOR system name), all earlier submissions to this unit must be in state 4, and the unit's
 * direct children are resubmitted to the same parent one level deeper.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Data;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin
{
    class SubmitDataAction : SolraDex.ezWeb.Controller.Action
	{
		public SubmitDataAction()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response,
			ActionForm form, ActionMapping mapping)
		{
			// cid holds the submitting unit's id, read from UID. pid holds the id read from CID,
			// and every query below matches it against catalog columns.
			string cid = (request["UID"] + "").Replace("'", "''");	//前台传来的要上报的Uid
			string pid = (request["CID"] + "").Replace("'", "''");	//前台传来的当前期Pid

			//获取当前操作员、系统、选择期的信息
			string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
			string sysid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
			// periodsId selects the period whose top unit is looked up next.
			string periodsId = System.Web.HttpContext.Current.Session["CurrentPid"] + "";

			String parentid = "";
            string sysName = HttpContext.Current.Session["sysName"] + "";
            if (sysName == "ZALDETOR")
            {
                parentid = "false";
            }
            else
            {
                parentid = request["ischild"];	//是否进行子层处理
            }
			
			//首先获取根节点ID
			string sql1 = "SELECT * FROM STAT_RPTUNITS A LEFT JOIN STAT_RPTUNITS_HIBER B ON A.UID=B.DMCOD WHERE 1=1 "+
				"AND B.DMPARENTCOD='00000000-0000-0000-0000-000000000000' AND A.UID IN("+
				"select uid from stat_rptunits_periods_r where pid ='"+ periodsId  +"') order by uorder ";
			// Rows[0] throws if the current period has no top-level unit. That ends the request
			// before any check or write happens.
			string rootid = DataSource.ExecuteQuery(sql1).Rows[0]["Uid"] + "";
            string rootname = DataSource.ExecuteQuery(sql1).Rows[0]["name"] + "";
			
			// Every submitted template is written with this state. An earlier state of 3 or 4
			// stops the submission. An earlier state of 1 or 5 is accepted. Any other earlier
			// state except 2 is reported as an error.
			int state = 2;			//往上级上报的状态
			string error = "";
			string retmesaage="";
			string isParentUnit = "true";
			string nextState = "";
            string maintable = "";
            string unitname = "";
			//首先从后台识别是什么系统，然后查找对应的资料
			if (sysid == "2015")
			{
				// maintable picks the node table searched for the unit's parent node, and unitname
				// only changes the wording of a message. Systems 3000 to 3003 share one table, and
				// every system not listed falls back to Z_NodeTree.
				maintable = "Z_Node_PartyStat_R";
				unitname = "党组织";
			}
            else if (sysid == "3000" || sysid == "3001" || sysid == "3002" || sysid == "3003")
            {
                maintable = "Z_Node_ZaldetorStat_R";
				unitname = "单位";
            }
			else
            {
				maintable = "Z_NodeTree";
				unitname = "单位";
			}
			
			string sqlc = "select distinct " + maintable + ".parentid from " + maintable + " left join Stat_RptUnits_Periods_R srp on  " + maintable + ".nodeid=srp.nodeid where srp.uid =  '" + cid + "'";
			
			DataTable childrens = DataSource.ExecuteQuery(sqlc);
			int rows = childrens.Rows.Count;		//查询记录集中的行数

			// When the unit's node has no parent entry, nothing is written. The view then gets an
			// empty message, with isParentUnit still "true".
			if (rows > 0)
			{
				
				//首先判断当前单位的子级单位的提交数据是否已经汇总，如果还存在未汇总，则不能上报
				if (parentid == "true")
				{
					// Any earlier submission to this unit whose state is not 4 stops the request
					// before anything is written.
					string sqlSubmitchildren ="select * from Stat_RptUnitSubmit where submitUid = '"+cid+"'";
					DataTable submitChildrens = DataSource.ExecuteQuery(sqlSubmitchildren);
					if (submitChildrens.Rows.Count>0)
					{
						foreach (DataRow myRow in submitChildrens.Rows) 
						{
							if (myRow["State"]+""!="4")
							{
								nextState="存在未审核的子"+unitname+"，上报失败！";
								form.Ctx.Put("retmessage",nextState);
								form.Ctx.Put("isParentUnit",isParentUnit);
								return mapping.FindForward("success");
							}
						}
					}
				}

				// If the unit's node appears under several parents, only the first parent row is
				// used.
				string parentNodeId = childrens.Rows[0]["parentid"] + "";	//得到记录集中第一行第一列的值，即为当前节点的父级节点ID
				
				// The parent unit is the top-level unit of any period of the parent node that
				// includes this catalog. The first matching row is taken.
				string sqlp = "select * from stat_rptUnits inner join stat_rptunits_hiber h on h.dmcod=stat_rptunits.uid and h.dmparentcod='00000000-0000-0000-0000-000000000000' where uid in (select uid from Stat_RptUnits_Periods_R where pid in ( select pid from stat_rptnodeperiods where nodeid='" + parentNodeId + "' and pid in ( select pid from stat_rptperiodscatalog_r where cid='" + pid + "')))";

				DataTable ParentIdisExist = DataSource.ExecuteQuery(sqlp);     //判断父级节点是否存在

				if (ParentIdisExist.Rows.Count > 0)
				{
					string Uid = ParentIdisExist.Rows[0]["Uid"] + "";	//查询得到上级的当前选择期的Uid

					// ds is read before any insert, so it shows whether the unit is already linked
					// under the parent in Stat_RptUnits_Hiber.
					string sqlCheckHiber = "select * from Stat_RptUnits_Hiber where Dmcod ='" + cid + "'and DmParentCod = '" + Uid + "'";
					DataTable ds = DataSource.ExecuteQuery(sqlCheckHiber);

					// isParentUnit becomes "yes" once a parent is found, even if a later check
					// refuses the submission.
					isParentUnit = "yes";

					// These are the templates the unit has chosen for this catalog. If there are
					// none, nothing is submitted and the message says no report was found.
					string ur = "select distinct Stat_RptUnitRptRelate.*  from Stat_RptUnitRptRelate where Stat_RptUnitRptRelate.uid = '" + cid + "' and Stat_RptUnitRptRelate.cid = '" + pid + "'  ";

					DataTable dts = DataSource.ExecuteQuery(ur);
					
					if (dts.Rows.Count > 0)
					{
						string sqlUnitType = "select unitType from Stat_RptUnits where Uid = '"+Uid+"'";
						DataTable dtsUnitType = DataSource.ExecuteQuery(sqlUnitType);
						// Rows[0] requires the parent unit to exist in Stat_RptUnits.
						string unittype = dtsUnitType.Rows[0]["UnitType"]+"";
						
						#region 判断所选中单位的单位性质是否为基层单位类型，如果是则设置为不是基层单位
						// For system 2015, a parent of unit type 1 is switched to type 2 so it can
						// receive data. For 5010, the submission is refused instead. Other systems
						// skip this check.
						if(sysid == "2015")
						{
							if (unittype == "1")
							{
								string sqlv = "update stat_rptunits set UnitType = 2 where Uid = '"+Uid+"'";
								DataSource.ExecuteNonQuery(sqlv);
							}
						}
						else if(sysid == "5010")
						{
							if (unittype == "1")
							{
								error="上级单位为基层单位，不能接收数据，上报失败！";
								form.Ctx.Put("retmessage",error);
								form.Ctx.Put("isParentUnit",isParentUnit);
								return mapping.FindForward("success");
							}
						}
						#endregion

						if (ds.Rows.Count == 0)
						{
							
							// Links the unit directly under the parent, at level 1, when that link
							// is missing.
							string sqlhiber = "insert into Stat_RptUnits_Hiber (DmCod,DmParentCod,DmParentLev) values ('" + cid + "','" + Uid + "',1)";

							DataSource.ExecuteNonQuery(sqlhiber);
						}
						
						string check = "select * from Stat_RptUnitSubmit where Uid = '" + cid + "' and Cid = '" + pid + "' and SubmitUid = '" + Uid + "'";
						
						DataTable check1 = DataSource.ExecuteQuery(check);
						
						if (check1.Rows.Count > 0)
						{
							// Only the first existing row's state is used. It records the earlier
							// submission of this unit and catalog to the same parent.
							nextState = check1.Rows[0]["State"] + "";
						}
						if (nextState == "3" || nextState == "4")
						{
							form.Ctx.Put("retmessage","数据审核中不能上报");
							form.Ctx.Put("isParentUnit",isParentUnit);
							return mapping.FindForward("success");
						}
						
                        // The rows for this unit, catalog and parent are deleted and rebuilt from
                        // the current template list, so templates dropped since the last
                        // submission disappear.
                        string sqld = "DELETE FROM Stat_RptUnitSubmit where uid ='" + cid + "' and cid ='" + pid + "' and submituid ='" + Uid + "'";

                        DataSource.ExecuteNonQuery(sqld);
						for (int i = 0; i < dts.Rows.Count; i++)
						{
							string gid = dts.Rows[i]["Gid"] + "";
							string tid = dts.Rows[i]["Tid"] + "";
							string sql = "INSERT INTO Stat_RptUnitSubmit VALUES ('" + cid + "','" + Uid + "',1,'" + pid + "','" + gid + "','" + tid + "'," + state + ")";
							try
							{
								DataSource.ExecuteNonQuery(sql);
								// If an earlier state existed, nextState keeps it. A first
								// submission takes "2" after the first successful insert. Example:
								// with no earlier row, nextState goes from "" to "2" and the
								// branch below is skipped.
								if (nextState=="")
								{
									nextState = state+"";
								}
							}
							catch (Exception e)
							{
								error = e.Message;
							}
							if (nextState!="2")
							{
								
								// An earlier state of 5 or 1 counts as a resubmission. Any other
								// earlier state besides 2 keeps the newly inserted rows but sets
								// the error message.
								if (nextState=="5" || nextState=="1")
								{
									string sql2 = "UPDATE Stat_RptUnitSubmit set State = '" + state + "' where uid = '" + cid + "' and submituid = '" + Uid + "' and cid = '" + pid + "' and Tid = '" + tid + "'";
									try
									{
										DataSource.ExecuteNonQuery(sql2);
									}
									catch (Exception e)
									{
										error = e.Message;
									}							
								}
								else
								{
									error = "数据审核中不能上报";
								}
							}

						}
						//子级处理
						if (parentid == "true")
						{
							string sql3 = "select * from Stat_RptUnits_Hiber where DmParentCod='" + cid + "'";
							DataTable children = DataSource.ExecuteQuery(sql3);
							if (children.Rows.Count > 0)
							{
								foreach (DataRow myRow in children.Rows)
								{
									string nextSubmitState = "";

									string UnitUid = myRow["DmCod"] + "";
									// A child is submitted one level below its stored level; e.g.
									// a DmParentLev of 1 becomes 2. A non-numeric level throws.
									int DmParentLev = int.Parse(myRow["DmParentLev"] + "") + 1;

									string sqls = "select distinct Stat_RptUnitRptRelate.*  from Stat_RptUnitRptRelate where Stat_RptUnitRptRelate.uid = '" + UnitUid + "' and Stat_RptUnitRptRelate.cid = '" + pid + "'  ";

									DataTable reportList = DataSource.ExecuteQuery(sqls);

									string sqlcheckstate = "select * from Stat_RptUnitSubmit where Uid ='" + UnitUid + "' and cid = '" + pid + "' and submitUid = '" + Uid + "'";
									
									DataTable unitStateList = DataSource.ExecuteQuery(sqlcheckstate);
									if (unitStateList.Rows.Count > 0)
									{
										nextSubmitState = unitStateList.Rows[0]["State"] + "";
									}
									
									// The child's rows are rebuilt in the same way as the unit's,
									// but they point to the parent unit Uid, not to the child's
									// own parent.
									string sql33 = "DELETE FROM Stat_RptUnitSubmit where uid ='" + UnitUid + "' and cid ='" + pid + "' and submituid ='" + Uid + "'";

									DataSource.ExecuteNonQuery(sql33);
									foreach (DataRow tmpRow in reportList.Rows)
									{
										string gid = tmpRow["Gid"] + "";
										string tid = tmpRow["Tid"] + "";
										string sql4 = "INSERT INTO Stat_RptUnitSubmit VALUES ('" + UnitUid + "','" + Uid + "'," + DmParentLev + ",'" + pid + "','" + gid + "','" + tid + "'," + state + ")";
										try
										{
											DataSource.ExecuteNonQuery(sql4);
											if (nextSubmitState == "")
											{
												nextSubmitState = state+"";
											}
										}
										catch (Exception e)
										{
											error = e.Message;
										}
									}
									// The child is also linked directly under the parent unit, at
									// the deeper level, if that link is missing.
									string sqlcheckIsExistInHiber = "select * from Stat_RptUnits_Hiber where Dmcod = '" +UnitUid+"'and DmParentCod='"+Uid+"'";
									if (DataSource.ExecuteQuery(sqlcheckIsExistInHiber).Rows.Count == 0)
									{
										
										string sqldel4 = "insert into Stat_RptUnits_Hiber values ('" + UnitUid + "','"+Uid+"'," + DmParentLev + ")";
										try
										{
											DataSource.ExecuteNonQuery(sqldel4);
										}
										catch (Exception e)
										{
											error = e.Message;
										}
									}

									#region 下级向上级汇总时不修改父节点的上报时间
									// A child whose earlier state was 3 or 4 keeps its report
									// times. Otherwise, RptTime is written when it is empty, when
									// the earlier state was 1, or when the state is still empty
									// because no row was inserted; in every other case
									// updateRptTime is written. Example: a first submission with
									// templates sets the state to "2", so a child that already has
									// an RptTime gets updateRptTime.
									if (nextSubmitState != "3" && nextSubmitState != "4")
									{
										string sqlcheckupdate = "select * from Stat_RptUnits where Uid = '" + UnitUid + "'";

										DataTable check2 = DataSource.ExecuteQuery(sqlcheckupdate);
										string field = "";
										if (check2.Rows.Count > 0)
										{

											if ((check2.Rows[0]["RptTime"] + "" == "" || nextSubmitState=="1")|| nextSubmitState=="")
											{
												field="RptTime";
											}
											else
											{
												field="updateRptTime";
											}
											// The timestamp is the server's current time in the
											// default string format.
											string sqlUpdate = "update stat_rptunits set "+field+"='" + System.DateTime.Now + "' where Uid = '" + UnitUid + "'";
											DataSource.ExecuteNonQuery(sqlUpdate);
										}
									}
									#endregion
								}
							}
						}

						// States 3 and 4 already returned earlier, so this branch always runs
						// here. The unit itself gets the same RptTime/updateRptTime rule as its
						// children, and Rows[0] requires the unit to exist in Stat_RptUnits.
						if (nextState != "3" && nextState != "4")
						{
							string sqlcheckupdate = "select * from Stat_RptUnits where Uid = '" + cid + "'";

							DataTable check2 = DataSource.ExecuteQuery(sqlcheckupdate);
							string field = "";
							if ((check2.Rows[0]["RptTime"] + "" == ""  || nextState=="")|| nextState=="1")
							{
								field="RptTime";
							}
							else
							{
								field="updateRptTime";
							}
							
							string sqlUpdate = "update stat_rptunits set "+field+"='" + System.DateTime.Now + "' where Uid = '" + cid + "'";
							DataSource.ExecuteNonQuery(sqlUpdate);
						}
					}
					else
					{
						error = "未找到相应的报表信息";
					}
					// Each failure overwrites the previous error, so only the last message is
					// shown. With no error, success is reported.
					if (error != "")
					{
						retmesaage = error;
					}
					else
					{
						retmesaage = "提交成功";
					}
				}
				else
				{
					retmesaage = "上级节点还没有建立单位，暂时不能上报";
				}

			}
			// The early returns set these same two entries, so the view always receives retmessage
			// and isParentUnit.
			form.Ctx.Put("retmessage",retmesaage);
			form.Ctx.Put("isParentUnit",isParentUnit);
			return mapping.FindForward("success");
		}
	}
}
