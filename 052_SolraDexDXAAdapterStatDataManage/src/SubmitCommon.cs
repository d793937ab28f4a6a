/*
 * Records and reverses unit report submissions in the statistics tables through a MyDataSource.
 * Submit finds the root unit registered on the submitting node's parent node and links the unit to
 * it in Stat_RptUnits_Hiber. It then rewrites the unit's rows in Stat_RptUnitSubmit, one per
 * related report, with state 2. Outside SystemID "2015" it does the same for the unit's direct
 * children and stamps report times in Stat_RptUnits. Update writes a caller-given state onto a
 * unit's submission rows and its direct children's rows. IsSubUnitShenhe tells whether any
 * submission to a unit is in state "4". Values go into SQL by string concatenation, each passed
 * through SqlText.
 */
using System;
using System.Linq;
using System.Data;
using SolraDex.DXA.Adapter.StatDataManage;
using SolraDex.DXA.Adapter.Common;
using SolraDex.BAP.Util;

namespace SolraDex.DXA.Adapter.StatDataManage
{
    public class SubmitCommon
    {
        /// <summary>
        /// 报表上报函数（单位）
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="Cid"></param>
        /// <param name="NodeID"></param>
        /// <param name="nodetablename"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public string Submit(string Uid, string Cid, string NodeID, string SystemID, string nodetablename, MyDataSource ds)
        {
            MsgManage.WriteLog("执行上报操作啦！");
            bool isDang = false;
            string returnStr = "";
            string ParentNodeID = "";
            string pid = "";
            string SubmitUid = "";
            string sqlstr = "";
            string fstate = "";
            DataTable u = null;
            string state = "";
            string Type = "单位";
            // SystemID "2015" skips the child-unit pass below; every other SystemID runs it.
            if (SystemID == "2015")
            {
                isDang = false;
                Type = "党组织";
            }
            else
            {
                isDang = true;
            }
            DataBckCommon datebck = new DataBckCommon();
            pid = SysCommon.GetPidByCid(NodeID, SystemID, Cid, ds);
            ParentNodeID = SysCommon.GetParentNodeID(nodetablename, NodeID, ds);
            DataRow dr = SysCommon.GetLogonUnit(pid, NodeID, ds);
            string Uid1 = dr["Uid"] + "";
            string Name1 = dr["Name"] + "";

            // Every submission row inserted by this method, for the unit and for its children,
            // gets this state value.
            int States = 2;
            string mystr = "";
            // Only checks that Uid belongs to some node period. nodetablename is inserted as it
            // is, without SqlText.
            sqlstr = "Select distinct T.ParentId from " + nodetablename + " as T left join Stat_RptUnits_Periods_R as R on T.nodeid = R.nodeid  Where R.Uid =  '" + SqlText(Uid) + "'";
            u = ds.ExecuteQuery(sqlstr);
            if (u.Rows.Count > 0)
            {
                // Selects units in the periods of the parent node that belong to catalog Cid and
                // have a Hiber row whose parent is the fixed GUID literal. Update uses the same
                // literal as submitUid for a top node.
                sqlstr = "select * from stat_rptUnits inner join stat_rptunits_hiber h on h.dmcod=stat_rptunits.uid and h.dmparentcod='00000000-0000-0000-0000-000000000000' where uid in (select uid from Stat_RptUnits_Periods_R where pid in ( select pid from stat_rptnodeperiods where nodeid='" + SqlText(ParentNodeID) +
                           "' and pid in ( select pid from stat_rptperiodscatalog_r where cid='" + SqlText(Cid) + "')))";
                u = ds.ExecuteQuery(sqlstr);
                if (u.Rows.Count > 0)
                {

                    // If several units match, only the first returned row is used, and the query
                    // sets no order.
                    SubmitUid = u.Rows[0]["Uid"] + "";//根节点uid
                    string sqlstr1 = "select * from Stat_RptUnits_Hiber where Dmcod ='" + SqlText(Uid) + "'and DmParentCod = '" + SqlText(SubmitUid) + "'";
                    // Read before any insert, so it tells whether the level-1 link to SubmitUid
                    // has to be created.
                    DataTable dt = ds.ExecuteQuery(sqlstr1);//到System的父级单位表里查找是否已经提交过了


                    sqlstr = "select distinct R.*  from Stat_RptUnitRptRelate as R  where R.uid = '" + SqlText(Uid) + "' and R.cid = '" + SqlText(Cid) + "'";//查找本级单位需要提交的报表，也可加时间等条件

                    DataTable dtrelate = ds.ExecuteQuery(sqlstr);//按照原先的条件来查找


                    // With no related reports, nothing is written and the result is "未找到相应的报表信息".
                    if (dtrelate.Rows.Count > 0)
                    {


                        String sqlst = "select unitType from Stat_RptUnits where Uid = '" + SqlText(SubmitUid) + "'";
                        DataTable d = ds.ExecuteQuery(sqlst);
                        // Assumes the SubmitUid unit row exists; Rows[0] throws otherwise.
                        string unitType = d.Rows[0]["UnitType"] + "";
                        if (SystemID == "2015") {
                            // For "2015" a target with UnitType "1" is changed to 2 so it can
                            // receive. For "5010" the same type rejects the submission before
                            // anything is written. Other SystemIDs skip both checks.
                            if (unitType == "1")
                            {
                                String upSql = "update stat_rptunits set UnitType = 2 where Uid = '" + SqlText(SubmitUid) + "'";

                                ds.ExecuteNonQuery(upSql);
                            }
                        }
                        else {
                            if (SystemID == "5010") {
                                if (unitType == "1") {
                                    returnStr = "上级单位为基层单位，不能接收数据，上报失败！";
                                    return returnStr;
                                }
                            }
                        }

                        if (dt.Rows.Count == 0)//还没有提交过
                        {
                            string strsql1 = "insert into Stat_RptUnits_Hiber (DmCod,DmParentCod,DmParentLev) values ('" + SqlText(Uid) + "','" + SqlText(SubmitUid) + "',1)";
                            ds.ExecuteNonQuery(strsql1);//本级单位与父级单位之间的关系，为查询上级单位下所有的下级单位做基础
                        }

                        String sqlString = "select * from Stat_RptUnitSubmit where Uid = '" + SqlText(Uid) + "' and Cid = '" + SqlText(Cid) + "' and SubmitUid = '" + SqlText(SubmitUid) + "'";
                        DataTable dt1 = ds.ExecuteQuery(sqlString);
                        // Only the first existing row's state is kept, which stands for the whole
                        // unit/catalog/target set.
                        if (dt1.Rows.Count > 0)
                        {
                            state = dt1.Rows[0]["State"] + "";
                        }
                        // An empty state (never submitted), "1", "2" or "5" may resubmit. Any
                        // other state, such as "3" or "4", returns before any delete.
                        if (state != "" && state != "1" && state != "2" && state != "5")
                        {
                            return "数据审核中不能上报";
                        }

                        // Existing rows are deleted and then reinserted, so a resubmission
                        // replaces the previous report set.
                        string strsql = "DELETE FROM Stat_RptUnitSubmit where uid ='" + SqlText(Uid) + "' and cid ='" + SqlText(Cid) + "' and submituid ='" + SqlText(SubmitUid) + "'";
                        ds.ExecuteNonQuery(strsql);
                        foreach (DataRow ddr in dtrelate.Rows)
                        {
                            string gid = ddr["Gid"] + "";
                            string tid = ddr["Tid"] + "";
                            // VALUES without a column list depends on the table's column order:
                            // Uid, SubmitUid, level 1, Cid, Gid, Tid, state.
                            string strsql2 = "Insert into Stat_RptUnitSubmit Values ('" + SqlText(Uid) + "','" + SqlText(SubmitUid) + "',1,'" + SqlText(Cid) + "','" + SqlText(gid) + "','" + SqlText(tid) + "'," + States + ")";
                            try
                            {
                                ds.ExecuteNonQuery(strsql2);//将该单位需要上报的报表插入数据库
                                if (state == "")
                                {
                                    // On a first submission a successful insert turns state into
                                    // "2", which skips the block below. If the insert failed,
                                    // state stays empty and mystr becomes "数据审核中不能上报" in place of
                                    // the exception text.
                                    state = States.ToString();
                                }
                            }
                            catch (Exception exp)
                            {
                                // The loop goes on after a failed insert; only the last error
                                // message is kept and is returned in place of "success".
                                mystr = exp.Message;
                            }
                            if (state != "2")
                            {
                                if (state == "5" || state == "1")
                                {
                                    string shupdatesql = "UPDATE Stat_RptUnitSubmit set State = '" + States + "' where uid = '" + SqlText(Uid) + "' and submituid = '" + SqlText(SubmitUid) + "' and cid = '" + SqlText(Cid) + "' and Tid = '" + SqlText(tid) + "'";//3 表示已上报， == 1 表示已上报，并且该报表最先上报到当前的上级单位，--2--表示正在上报，--4--表示已审核
                                    try
                                    {
                                        ds.ExecuteNonQuery(shupdatesql);//修改本级单位该张表的data的状态为已上报状态
                                    }
                                    catch (Exception exp)
                                    {
                                        mystr = exp.Message;
                                    }
                                }
                                else {
                                    mystr="数据审核中不能上报";
                                }
                            }
                        }
                        // Goes only one level down: each direct child of Uid is registered under
                        // SubmitUid, not under Uid.
                        if (isDang)
                        {
                            //递归入库1级2级单位信息
                            string wwq = "select * from Stat_RptUnits_Hiber where DmParentCod='" + SqlText(Uid) + "'";
                            DataTable wq = ds.ExecuteQuery(wwq);
                            if (wq.Rows.Count > 0)
                            {
                                foreach (DataRow wwr in wq.Rows)
                                {
                                    string state1 = "";
                                    string DmCod = wwr["DmCod"] + "";//下一级单位
                                    // The child's level under SubmitUid is one more than its
                                    // stored level: a Hiber row with DmParentLev 1 gives level 2.
                                    // A non-numeric value makes Int32.Parse throw out of Submit.
                                    int DmParentLev = Int32.Parse(wwr["DmParentLev"] + "") + 1;
                                    string sql = "select distinct Stat_RptUnitRptRelate.*  from Stat_RptUnitRptRelate where Stat_RptUnitRptRelate.uid = '" + SqlText(DmCod) + "' and Stat_RptUnitRptRelate.cid = '" + SqlText(Cid) + "'  ";
                                    DataTable dtrelate1 = ds.ExecuteQuery(sql);//按照原先的条件来查找

                                    string sql1 = "select * from Stat_RptUnitSubmit where Uid ='" + SqlText(DmCod) + "' and cid = '" + SqlText(Cid) + "' and submitUid = '" + SqlText(SubmitUid) + "'";
                                    DataTable fft = ds.ExecuteQuery(sql1);
                                    if (fft.Rows.Count > 0)
                                    {
                                        // The child's previous state toward SubmitUid. Unlike the
                                        // unit itself, the child is not checked against review
                                        // states before its rows are deleted.
                                        state1 = fft.Rows[0]["State"] + "";
                                    }


                                    string subsql = "DELETE FROM Stat_RptUnitSubmit where uid ='" + SqlText(DmCod) + "' and cid ='" + SqlText(Cid) + "' and submituid ='" + SqlText(SubmitUid) + "'";
                                    ds.ExecuteNonQuery(subsql);
                                    foreach (DataRow ddrr in dtrelate1.Rows)
                                    {
                                        string gid1 = ddrr["Gid"] + "";
                                        string tid1 = ddrr["Tid"] + "";
                                        string subsql2 = "INSERT INTO Stat_RptUnitSubmit VALUES ('" + SqlText(DmCod) + "','" + SqlText(SubmitUid) + "'," + DmParentLev + ",'" + SqlText(Cid) + "','" + SqlText(gid1) + "','" + SqlText(tid1) + "'," + States + ")";

                                        try
                                        {
                                            ds.ExecuteNonQuery(subsql2);//将该单位需要上报的报表插入数据库
                                            // A child with no earlier row gets state1 "2" after
                                            // its first successful insert. As a result, only an
                                            // empty RptTime leads to the RptTime column below.
                                            if (state1 == "")
                                            {
                                                state1 = States.ToString();
                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            mystr = exp.Message;
                                        }
                                    }
                                    // Adds the child-to-SubmitUid link only when missing, using
                                    // the same positional column order as the level-1 insert.
                                    String sssql = "select * from Stat_RptUnits_Hiber where Dmcod = '" + SqlText(DmCod) + "'and DmParentCod='" + SqlText(SubmitUid) + "'";
                                    if (ds.ExecuteQuery(sssql).Rows.Count == 0)
                                    {
                                        string strsql11 = "insert into Stat_RptUnits_Hiber values ('" + SqlText(DmCod) + "','" + SqlText(SubmitUid) + "'," + DmParentLev + ")";
                                        try
                                        {
                                            ds.ExecuteNonQuery(strsql11);//本级单位与父级单位之间的关系，为查询上级单位下所有的下级单位做基础
                                        }
                                        catch (Exception exp)
                                        {
                                            mystr = exp.Message;
                                        }
                                    }
                                    if (state1 != "3" || state1 != "4")
                                    {
                                        //修改单位的上报时间
                                        string s = "select * from Stat_RptUnits where Uid = '" + SqlText(DmCod) + "'";
                                        DataTable D3 = ds.ExecuteQuery(s);
                                        string D123 = "";
                                        if (D3.Rows.Count > 0)
                                        {
                                            // Example: a child whose previous state was "1" gets
                                            // RptTime overwritten; a child with previous state "5"
                                            // and an existing RptTime gets updateRptTime.
                                            if ((D3.Rows[0]["RptTime"] + "" == "") || (state1 == "1" || state1 == ""))
                                            {
                                                D123 = "RptTime";
                                            }
                                            else
                                            {
                                                D123 = "updateRptTime";
                                            }
                                            // The time is written as DateTime.Now's default
                                            // culture-formatted string inside a SQL literal.
                                            string strsql88 = "update stat_rptunits set " + D123 + "='" + System.DateTime.Now + "' where Uid = '" + SqlText(DmCod) + "'";

                                            ds.ExecuteNonQuery(strsql88);
                                        }
                                    }
                                }

                            }
                        }
                        
                        // Same choice for the submitting unit: RptTime on a first or state-"1"
                        // resubmission or when it is empty, otherwise updateRptTime. Assumes the
                        // unit row exists.
                        if (state != "3" || state != "4")
                        {
                            //修改单位的上报时间
                            string s = "select * from Stat_RptUnits where Uid = '" + SqlText(Uid)  + "'";
                            DataTable D3 = ds.ExecuteQuery(s);
                            string D123 = "";
                            if ((D3.Rows[0]["RptTime"] + "" == "") || (state == "" || state == "1"))
                            {
                                D123 = "RptTime";
                            }
                            else
                            {
                                D123 = "updateRptTime";
                            }
                            strsql = "update stat_rptunits set " + D123 + "='" + System.DateTime.Now + "' where Uid = '" + SqlText(Uid) + "'";

                            ds.ExecuteNonQuery(strsql);
                        }


                    }
                    else
                    {
                        mystr = "未找到相应的报表信息";
                    }
                    if (mystr != "")
                    {
                        returnStr = mystr;
                    }
                    else {
                        returnStr = "success";
                    }
                }
                else
                {
                    // The parent node's periods for this catalog have no unit linked to the fixed
                    // GUID root.
                    returnStr = "上级节点还没有建立单位，暂时不能上报";
                }
            }
            return returnStr;
        }
        /// <summary>
        /// 系统内发回操作函数
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="SystemID"></param>
        /// <param name="Cid"></param>
        /// <param name="uid"></param>
        /// <param name="state"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public String Update(string NodeID,string SystemID,string Cid, string uid, string state, MyDataSource ds)
        {
            MsgManage.WriteLog("执行发回操作啦！");
            String returnStr = "success";
            String returnStr1 = "提交状态已改变，请刷新后再试";
            String submitUid = "";
            String parentNodeID = "";
            String pid = "";
            String parentPid = "";
            string nodetablename = "";
            string logonuid = "";
            nodetablename = SysCommon.GetNodeTableName(SystemID);
            // One shared exception that each failed lookup fills with the inner MyErr and MyErrSql
            // data and rethrows. The outer catch appends only MyErr, for example "failed" plus
            // that text, or just "failed" when it is absent.
            Exception myexp = new Exception();
            try
            {
                try {
                    pid = SysCommon.GetPidByCid(NodeID, SystemID, Cid, ds);
                } catch(Exception exp) {
                   myexp.Data["MyErr"]=exp.Data["MyErr"];
                   myexp.Data["MyErrSql"]=exp.Data["MyErrSql"];
                   throw myexp;
                }
                try
                {
                    logonuid = SysCommon.GetLogonUid(pid, NodeID, ds);
                }
                catch (Exception exp)
                { 
                    myexp.Data["MyErr"]=exp.Data["MyErr"];
                    myexp.Data["MyErrSql"]=exp.Data["MyErrSql"];
                    throw myexp;
                }
                bool istop = SysCommon.IsTopNode(NodeID, nodetablename, ds);
                MsgManage.WriteLog("isTopNode的判断结果是" + istop.ToString());
                if (istop)
                {
                    // A top node's submissions are stored against this fixed GUID literal, the
                    // same one Submit uses as the root marker.
                    submitUid = "00000000-0000-0000-0000-000000000000";
                }
                else
                {
                    try
                    {
                        parentNodeID = SysCommon.GetParentNodeID(nodetablename, NodeID, ds);
                    }
                    catch (Exception exp)
                    {
                        myexp.Data["MyErr"]=exp.Data["MyErr"];
                        myexp.Data["MyErrSql"]=exp.Data["MyErrSql"];
                        throw myexp;
                    }
                    try
                    {
                        parentPid = SysCommon.GetParentPid(parentNodeID, pid, SystemID, ds);
                    }
                    catch (Exception exp)
                    {
                        myexp.Data["MyErr"]=exp.Data["MyErr"];
                        myexp.Data["MyErrSql"]=exp.Data["MyErrSql"];
                        throw myexp;
                    }
                    try
                    {
                        // A failure here is ignored and leaves submitUid empty, so the lookups
                        // below search for rows with an empty submitUid.
                        submitUid = SysCommon.GetUidByNodeIDandPid(parentNodeID, parentPid, ds);//SubmitUid即为上级单位的uid
                    }
                    catch
                    { }
                }
                MsgManage.WriteLog("获得的submitUid的值是:" + submitUid + "");
                // Filters on submitUid and uid but not on Cid. A row under another catalog
                // therefore passes this check even though the update below is limited to Cid.
                string SelectSql = "select state from stat_RptUnitSubmit where submitUid ='" + SqlText(submitUid) + "' and uid='" + SqlText(uid) + "'";//uid即为下级单位的uid
                if (ds.ExecuteQuery(SelectSql).Rows.Count == 0)
                {
                    returnStr = "没有找到{ " + uid + " }对应的stat_RptUnitSubmit的记录";
                    return returnStr;
                }
                // ExecuteScalar returns the State of the first matching row.
                string oldstate = ds.ExecuteScalar(SelectSql).ToString();
                string UpdateSql = "update stat_rptUNITsubmit set state='" + SqlText(state) + "' where uid='" + SqlText(uid) + "' and submituid='" + SqlText(submitUid) + "' and cid='" + SqlText(Cid) + "'";
                MsgManage.WriteLog("执行了修改单位提交状态的语句:" + UpdateSql + "");
                ds.ExecuteNonQuery(UpdateSql);
                // Only direct children of uid are updated, and for the same submitUid and Cid,
                // which matches the rows Submit writes for them.
                string SelectSql1 = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(uid) + "'";
                DataTable d = ds.ExecuteQuery(SelectSql1);
                if (d.Rows.Count > 0)
                {
                    foreach (DataRow D in d.Rows)
                    {
                        string dmcod = D["dmcod"].ToString();
                        string UpdateSql1 = "update stat_RptUnitSubmit set state='" + SqlText(state) + "' where submitUid='" + SqlText(submitUid) + "' and uid='" + SqlText(dmcod) + "' and cid='" + SqlText(Cid) + "'";
                        ds.ExecuteNonQuery(UpdateSql1);
                    }
                
                }
            }
            catch (Exception exp)
            { 
                returnStr = "failed";
                returnStr += exp.Data["MyErr"];
            }
            return returnStr;
        }

        /// <summary>
        /// 判断是否可以修改数据，和是否可以上报
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool IsSubUnitShenhe(string Uid, MyDataSource ds)
        {
            bool returnlog = true;
            String strSql = "";
            DataTable u = null;
            strSql = "Select * from Stat_RptUnitSubmit where submitUid = '" + SqlText(Uid) + "'";
            u = ds.ExecuteQuery(strSql);
            if (u.Rows.Count > 0)
            {
                foreach (DataRow dr in u.Rows)
                {
                    if (dr["State"] + "" == "4")
                    {//表示已审核
                        returnlog = false;
                        break;
                    }
                }
            }
            return returnlog;
        }

        /// <summary>
        /// Doubles single quotes so a value can go inside a '...' SQL literal: a'b becomes a''b.
        /// Null stays null, which concatenation turns into an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
