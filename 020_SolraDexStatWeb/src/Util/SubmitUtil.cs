/*
 * Moves report-unit submission rows in stat_RptUnitSubmit from one state code to another, and
 * packages report data for transfer between nodes. The state-changing methods come in pairs. One
 * form reads the node, system and period from SysUtil and the session and writes through
 * DataSource. The other takes NodeID, SystemID and Cid as arguments and runs every statement on a
 * MyDataSource the caller passes in. Each pair finds the logon unit, reads the stored state of the
 * target row, returns a fixed message when the requested move is not allowed from that state, then
 * updates the row and copies the new state to the units listed under it in stat_RptUnits_Hiber.
 * Submit builds the rows that send a unit to the unit at the parent node, Download and
 * SetXmlAndZip export chosen tables as XML in a zip, and FahuiToObbevik and SubmitToObbevik wrap a
 * DataBak.MakeZipFile package in a StatMsg message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using SolraDex.DXA.Adapter.StatDataManage;
using SolraDex.BAP.Util;
using SolraDex.Stat;
using Aspose.Cells;
using ICSharpCode.SharpZipLib.Zip;
using SolraDex.ezWeb;

namespace SolraDex.Stat.Web.Util
{
    /// <summary>
    /// 报送相关设置
    /// </summary>
    public class SubmitUtil
    {
        public SubmitUtil()
        { }

        /// <summary>
        /// 报送，默认方法
        /// </summary>
        public void Submit()
        { }

        #region 单位相关方法
        /// <summary>
        /// 撤回
        /// </summary>
        /// <param name="Uid">被撤回单位ID</param>
        /// <param name="state">撤回状态</param>
        /// <returns></returns>
        public string CheHui(string uid, string state)
        {
            // The result is a plain string: "success", the CheckError text when the stored state
            // does not allow the change, or "failed" followed by whatever MyErr text the caught
            // exception carries.
            string rValue = "success";
            // Returned without any write when the stored submission state no longer matches what
            // the page expected; the message asks the user to refresh and retry.
            string CheckError = "提交状态已改变，请刷新后再试";
            string NodeID = "";
            string SystemID = "";
            string UnitID = "";
            string curPid = "";
            string parentNodeID = "";
            string parentPid = "";
            string logonUid = "";
            string nodetablename = "";

            // NodeID and SystemID come from the current SysUtil context, not from parameters. The
            // overload that follows takes them as arguments so it can run outside the session.
            NodeID = new SysUtil().NodeID;
            SystemID = new SysUtil().SystemID;
            // Appending "" turns a missing session entry into an empty string instead of null, so
            // curPid is never null here.
            string strPid = System.Web.HttpContext.Current.Session["CurrentPid"] + "";
            // The node table name depends only on SystemID. IsTopNode and GetParentNodeID both
            // need it to walk the node hierarchy.
            nodetablename = SysUtil.GetNodeTableName(SystemID);
            // One exception object is reused for every inner failure. Each inner catch copies only
            // the MyErr and MyErrSql entries from the caught exception's Data onto it and throws
            // it, so the outer catch sees those two entries and not the original message or stack.
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    curPid = strPid;
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    // The logon unit is the unit that owns NodeID in the current period. At a top
                    // node it is also the submission target (UnitID).
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }

                // At a top node the unit receiving submissions is the logon unit itself. Otherwise
                // it is the unit registered at the parent node in the parent node's matching
                // period, which needs the two lookups below in this order: parent node first, then
                // the parent period.
                bool IsTop = SysUtil.IsTopNode(NodeID, nodetablename);
                if (IsTop)
                {
                    UnitID = logonUid;
                }
                else
                {
                    try
                    {
                        try
                        {
                            parentNodeID = SysUtil.GetParentNodeID(nodetablename, NodeID);//报送对象的上级节点
                        }
                        catch (Exception Err)
                        {
                            MyErr.Data["MyErr"] = Err.Data["MyErr"];
                            MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                            throw MyErr;
                        }
                        // The parent period is derived from the parent node plus the current
                        // period, so it must run after parentNodeID is known.
                        parentPid = SysUtil.GetParentPid(parentNodeID, curPid, SystemID);//显示期（上级节点的期）

                    }
                    catch (Exception Err)
                    {
                        MyErr.Data["MyErr"] = Err.Data["MyErr"];
                        MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                        throw MyErr;
                    }

                    // A failure of this lookup is swallowed and UnitID keeps its initial empty
                    // value, so the state query below then runs with submitUid ''.
                    try
                    {
                        UnitID = SysUtil.GetUidByNodeIDandPid(parentNodeID, parentPid);//当前单位或提交对象的id
                    }
                    catch { }
                }
                // Reads the stored state of the row the uid argument holds under UnitID. ToString
                // is called directly on the scalar result, and any exception from it ends in the
                // outer catch as "failed".
                string sqlSubmitState = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID + "' and uid='" + SqlText(uid) + "'";
                string SubmitState = DataSource.ExecuteScalar(sqlSubmitState).ToString();
                // The withdraw goes ahead only when the stored state is exactly "2". Any other
                // stored value returns CheckError and nothing is written.
                if (SubmitState == "2")
                {
                    // The state written is the caller's state after quote doubling. The row
                    // updated is keyed by UnitID as submitter and by logonUid as unit.
                    string sqlSubmit = "update stat_RptUnitSubmit set state='" + SqlText(state) + "' where submitUid='" +
                                       UnitID + "' and uid='" + logonUid + "'";
                    DataSource.ExecuteNonQuery(sqlSubmit);
                    // Every Hiber row whose dmparentcod is the logon unit gets the same new state
                    // under the same UnitID, whatever its DmParentLev. This keeps the units listed
                    // under the logon unit in step with it.
                    string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + logonUid +
                                                 "'";
                    DataTable dtTuoguanUids = DataSource.ExecuteQuery(sqlCheckTuoguanUnit);
                    if (dtTuoguanUids.Rows.Count > 0)
                    {
                        foreach (DataRow uidRow in dtTuoguanUids.Rows)
                        {
                            // Concatenating with "" turns a DBNull dmcod into an empty string
                            // before it goes into the SQL text.
                            string tUid = uidRow["dmcod"] + "";
                            string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) + "' where submitUid='" +
                                                UnitID + "' and uid='" + SqlText(tUid) + "'";
                            DataSource.ExecuteNonQuery(sqlTuoguan);
                        }
                    }
                }
                else
                {
                    rValue = CheckError;
                }
            }
            catch (Exception Err)
            {
                // Exceptions that did not pass through the MyErr wrappers usually carry no MyErr
                // entry. Appending a null entry adds nothing, so the caller then receives just
                // "failed".
                rValue = "failed";
                rValue += Err.Data["MyErr"];
            }

            return rValue;

        }

        /// <summary>
        /// 复核撤回
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="SystemID"></param>
        /// <param name="uid">被撤回单位ID</param>
        /// <param name="state">撤回状态</param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public string CheHui(string NodeID, string SystemID, string Cid, string uid, string state, MyDataSource ds)
        {
            // Same flow as the session-based CheHui, but the period is resolved from Cid through
            // GetPidByCid, and every lookup and statement goes through ds. This lets it work on a
            // connection other than DataSource and without session state.
            string rValue = "success";
            string CheckError = "提交状态已改变，请刷新后再试";
            string UnitID = "";
            string parentNodeID = "";
            string parentPid = "";
            string curPid = "";
            string logonUid = "";
            string nodetablename = "";

            nodetablename = SysUtil.GetNodeTableName(SystemID);
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    // The period comes from the catalogue id instead of the session. A Cid that
                    // maps to no period surfaces through the MyErr wrapper as "failed".
                    curPid = SysUtil.GetPidByCid(NodeID, SystemID, Cid, ds);
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID, ds);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }

                // The top-node test and the parent lookups below take ds, so the whole decision
                // about UnitID is made against the same data source as the update.
                bool IsTop = SysUtil.IsTopNode(NodeID, nodetablename, ds);
                if (IsTop)
                {
                    UnitID = logonUid;
                }
                else
                {
                    try
                    {
                        try
                        {
                            parentNodeID = SysUtil.GetParentNodeID(nodetablename, NodeID, ds);//报送对象的上级节点
                        }
                        catch (Exception Err)
                        {
                            MyErr.Data["MyErr"] = Err.Data["MyErr"];
                            MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                            throw MyErr;
                        }
                        parentPid = SysUtil.GetParentPid(parentNodeID, curPid, SystemID, ds);//显示期（上级节点的期）

                    }
                    catch (Exception Err)
                    {
                        MyErr.Data["MyErr"] = Err.Data["MyErr"];
                        MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                        throw MyErr;
                    }

                    try
                    {
                        UnitID = SysUtil.GetUidByNodeIDandPid(parentNodeID, parentPid, ds);//当前单位或提交对象的id
                    }
                    catch { }
                }
                string sqlSubmitState = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID + "' and uid='" + SqlText(uid) + "'";
                // The check is the same as in the other overload: only a stored "2" lets the state
                // change. Anything else returns CheckError without a write.
                string SubmitState = ds.ExecuteScalar(sqlSubmitState).ToString();
                if (SubmitState == "2")
                {
                    string sqlSubmit = "update stat_RptUnitSubmit set state='" + SqlText(state) + "' where submitUid='" +
                                       UnitID + "' and uid='" + logonUid + "'";
                    ds.ExecuteNonQuery(sqlSubmit);
                    string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + logonUid +
                                                 "'";
                    // The cascade goes through ds as well. Hiber rows under logonUid receive the
                    // new state under UnitID, one update statement per row.
                    DataTable dtTuoguanUids = ds.ExecuteQuery(sqlCheckTuoguanUnit);
                    if (dtTuoguanUids.Rows.Count > 0)
                    {
                        foreach (DataRow uidRow in dtTuoguanUids.Rows)
                        {
                            string tUid = uidRow["dmcod"] + "";
                            string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) +
                                                "' where submitUid='" + UnitID + "' and uid='" + SqlText(tUid) + "'";
                            ds.ExecuteNonQuery(sqlTuoguan);
                        }
                    }
                }
                else
                {
                    rValue = CheckError;
                }

            }
            catch (Exception Err)
            {
                rValue = "failed";
                rValue += Err.Data["MyErr"];
            }

            return rValue;

        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="uid">被撤回单位ID</param>
        /// <param name="state">撤回状态</param>
        /// <returns></returns>
        public string Chexiao(string uid, string state)
        {
            // Unlike CheHui, the target submitter here is always the logon unit. The method
            // changes rows that the uid unit holds under the logon unit, so no parent lookup is
            // needed.
            string rValue = "success";
            string CheckError = "提交状态已改变，请刷新后再试";
            string NodeID = "";
            string SystemID = "";
            string UnitID = "";
            string curPid = "";
            string logonUid = "";
            string nodetablename = "";

            NodeID = new SysUtil().NodeID;
            SystemID = new SysUtil().SystemID;
            nodetablename = SysUtil.GetNodeTableName(SystemID);
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    // The period is taken from GetCurPid for the current node and system, not from
                    // the CurrentPid session value that CheHui and Update read.
                    curPid = SysUtil.GetCurPid(NodeID, SystemID);
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }

                bool IsTop = SysUtil.IsTopNode(NodeID, nodetablename);

                // UnitID is fixed to the logon unit, so the state query and the update both work
                // on rows submitted to the unit that is signed in.
                UnitID = logonUid;


                string sqlSubmitState = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID + "' and uid='" + SqlText(uid) + "'";
                string SubmitState = DataSource.ExecuteScalar(sqlSubmitState).ToString();//被撤回对象的状态
                // Only a requested state of "3" is accepted; any other request returns CheckError.
                // For "3", a stored 1, 2, 3 or 5 is rejected. A stored "4", "6", "7" or an empty
                // state passes and is overwritten with "3".
                if (state == "3")
                {
                    if (SubmitState == "1" || SubmitState == "2" || SubmitState == "3" || SubmitState == "5")
                        return CheckError;
                }
                else
                {
                    return CheckError;
                }

                // Written only after the state check. The row is matched on the target uid and on
                // the logon unit as submitter.
                string sqlChangeState = "update stat_rptUNITsubmit set state='" + SqlText(state) + "' where uid='" + SqlText(uid) + "' and submituid='" + UnitID + "'";
                DataSource.ExecuteNonQuery(sqlChangeState);

                #region 当该被撤回单位是托管单位（处理多层托管的情况）

                // Unlike CheHui, the cascade starts from the target uid, not the logon unit. Units
                // listed under uid in stat_RptUnits_Hiber get the same state under the logon unit.
                string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(uid) + "'";
                DataTable dtTuoguanUids = DataSource.ExecuteQuery(sqlCheckTuoguanUnit);
                if (dtTuoguanUids.Rows.Count > 0)
                {
                    foreach (DataRow uidRow in dtTuoguanUids.Rows)
                    {
                        string tUid = uidRow["dmcod"] + "";
                        string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) + "' where submitUid='" +
                                            UnitID + "' and uid='" + SqlText(tUid) + "'";
                        DataSource.ExecuteNonQuery(sqlTuoguan);
                    }
                }

                #endregion

            }
            catch (Exception Err)
            {
                rValue = "failed";
                rValue += Err.Data["MyErr"];
            }

            return rValue;

        }

        /// <summary>
        /// 审核撤销
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="SystemID"></param>
        /// <param name="uid">被撤回单位ID</param>
        /// <param name="state">撤回状态</param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public string Chexiao(string NodeID, string SystemID, string Cid, string uid, string state, MyDataSource ds)
        {
            // Same rules as the session-based Chexiao: only state "3" is accepted, and a stored 1,
            // 2, 3 or 5 blocks it. The period comes from Cid and every statement runs on ds.
            string rValue = "success";
            string CheckError = "提交状态已改变，请刷新后再试";
            string UnitID = "";
            string curPid = "";
            string logonUid = "";
            string nodetablename = "";

            nodetablename = SysUtil.GetNodeTableName(SystemID);
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    curPid = SysUtil.GetPidByCid(NodeID, SystemID, Cid, ds);
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID, ds);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }

                UnitID = logonUid;

                string sqlSubmitState = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID + "' and uid='" + SqlText(uid) + "'";
                // ToString is applied to the scalar directly, so an exception here reaches the
                // outer catch and the method returns "failed" plus any MyErr text.
                string SubmitState = ds.ExecuteScalar(sqlSubmitState).ToString();//被撤回对象的状态
                if (state == "3")
                {
                    if (SubmitState == "1" || SubmitState == "2" || SubmitState == "3" || SubmitState == "5")
                        return CheckError;
                }
                else
                {
                    return CheckError;
                }

                string sqlChangeState = "update stat_rptUNITsubmit set state='" + SqlText(state) + "' where uid='" + SqlText(uid) + "' and submituid='" + UnitID + "'";
                ds.ExecuteNonQuery(sqlChangeState);

                #region 当该被撤回单位是托管单位（处理多层托管的情况）

                // The cascade follows the Hiber rows whose dmparentcod is the target uid and
                // writes the same state for each under the logon unit.
                string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(uid) + "'";
                DataTable dtTuoguanUids = ds.ExecuteQuery(sqlCheckTuoguanUnit);
                if (dtTuoguanUids.Rows.Count > 0)
                {
                    foreach (DataRow uidRow in dtTuoguanUids.Rows)
                    {
                        string tUid = uidRow["dmcod"] + "";
                        string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) +
                                            "' where submitUid='" + UnitID + "' and uid='" + SqlText(tUid) + "'";
                        ds.ExecuteNonQuery(sqlTuoguan);
                    }
                }
                #endregion

            }
            catch (Exception Err)
            {
                rValue = "failed";
                rValue += Err.Data["MyErr"];
            }

            return rValue;

        }
        

        /// <summary>
        /// 修改单位的数据级的提交状态
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public string Update(string uid, string state)
        {
            // General state change for a row the uid unit holds under the logon unit. It creates
            // the rows first at a top node if none exist, checks the requested state against the
            // stored one, writes it, and then usually copies it to the Hiber units under uid.
            string rValue = "success";
            string CheckError = "提交状态已改变，请刷新后再试";
            string NodeID = "";
            string SystemID = "";
            string UnitID = "";
            string curPid = "";
            string logonUid = "";
            string nodetablename = "";
            NodeID = new SysUtil().NodeID;
            SystemID = new SysUtil().SystemID;
            string strPid = System.Web.HttpContext.Current.Session["CurrentPid"] + "";
            // IsHeBing controls the cascade to Hiber units. It is false only when SystemID is
            // "2015" and the requested state is "5"; in every other case the cascade runs.
            bool IsHeBing = true;
            if (SystemID.ToString() == "2015" && state == "5")
            {
                IsHeBing = false;
            }

            nodetablename = SysUtil.GetNodeTableName(SystemID);
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    curPid = strPid;
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }

                bool IsTop = SysUtil.IsTopNode(NodeID, nodetablename);


                UnitID = logonUid;
                // The same query runs twice: ExecuteQuery to see whether a row exists, then
                // ExecuteScalar to read the state of the first row. With no row, SubmitState stays
                // "".
                string sqlSubmitUnit = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID +
                                       "' and uid='" + SqlText(uid) + "'";
                DataTable dtSubmitUnit = DataSource.ExecuteQuery(sqlSubmitUnit);
                string SubmitState = "";
                if (dtSubmitUnit.Rows.Count > 0)
                {
                    SubmitState = DataSource.ExecuteScalar(sqlSubmitUnit) + "";//被修改对象的状态
                }
                else
                {
                    // With no existing row at a top node, InsFadeData first writes rows for uid
                    // (see that method). SubmitState is not re-read afterwards, so the checks
                    // below still see "".
                    if (IsTop)
                    {
                        InsFadeData(state, uid);
                    }
                }
                // The first branch fires when the request is "3" or whenever the stored state is
                // "6" or "7". Example: request "4" with stored "6" lands here; 6 is not in
                // {1,3,4,5}, so nothing is rejected and the row becomes "4". Requests of other
                // codes, such as "2", fall through every branch unchecked.
                if (state == "3" || SubmitState == "6" || SubmitState == "7")
                {
                    if (SubmitState == "1" || SubmitState == "3" || SubmitState == "4" || SubmitState == "5")
                        return CheckError;
                }
                else if (state == "4")//审核
                {
                    // Request "4" is rejected from stored 1, 5, 6 or 7. A stored "6" or "7" never
                    // reaches this branch because the first branch has already taken it.
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "5")//汇编
                {
                    // Request "5" is rejected only from stored 1 or 5, so stored 2, 3, 4 and ""
                    // all pass.
                    if (SubmitState == "1" || SubmitState == "5")
                        return CheckError;
                }
                else if (state=="7")
                {
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "6")//同意撤销
                {
                    if (SubmitState == "2" || SubmitState == "3" || SubmitState == "4" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                string sqlChangeState = "update stat_rptUNITsubmit set state='" +
                                        SqlText(state) + "' where uid='" + SqlText(uid) + "' and submituid='" + UnitID + "'";
                // Runs for every request that passed the checks above. If no row exists and the
                // node is not top, the update matches nothing and the method still returns
                // "success".
                DataSource.ExecuteNonQuery(sqlChangeState);
                // When IsHeBing is false (system "2015" with request "5"), only uid's own row
                // changes and the Hiber units under it keep their state.
                if(IsHeBing)
                {
                    #region 当该被撤回单位是托管单位（处理多层托管的情况）

                    string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(uid) + "'";
                    DataTable dtTuoguanUids = DataSource.ExecuteQuery(sqlCheckTuoguanUnit);
                    if (dtTuoguanUids.Rows.Count > 0)
                    {
                        foreach (DataRow uidRow in dtTuoguanUids.Rows)
                        {
                            string tUid = uidRow["dmcod"] + "";
                            string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) +
                                                "' where submitUid='" + UnitID + "' and uid='" + SqlText(tUid) + "'";
                            DataSource.ExecuteNonQuery(sqlTuoguan);
                        }
                    }
                    #endregion
                }


            }
            catch (Exception Err)
            {
                // Failures produce a different message here than in the other methods: a fixed
                // prefix followed by both MyErr and MyErrSql, so the failing SQL text reaches the
                // caller.
                rValue = "操作失败：";
                rValue += Err.Data["MyErr"];
                rValue += Err.Data["MyErrSql"];
            }

            return rValue;
        }


        /// <summary>
        /// 修改单位的数据级的提交状态(复核)
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public string Update(string NodeID, string SystemID, string Cid, string uid, string state, MyDataSource ds)
        {
            // In this overload IsHeBing is false for any request when SystemID is "2015", while
            // the session-based Update turns it off only for request "5".
            bool IsHeBing = true;
            if (SystemID.ToString() == "2015")
            {
                IsHeBing = false;
            }

            string rValue = "success";
            string CheckError = "提交状态已改变，请刷新后再试";
            string UnitID = "";
            string curPid = "";
            string logonUid = "";
            string nodetablename = "";
            nodetablename = SysUtil.GetNodeTableName(SystemID);
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    curPid = SysUtil.GetPidByCid(NodeID, SystemID, Cid, ds);
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID, ds);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }


                UnitID = logonUid;
                string sqlSubmitState = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID + "' and uid='" + SqlText(uid) + "'";
                // No existence check and no InsFadeData here. The state must already exist, and
                // ToString runs directly on the scalar result.
                string SubmitState = ds.ExecuteScalar(sqlSubmitState).ToString();//被修改对象的状态
                // The checks are stricter than in the session overload. Request "3" is allowed
                // only from stored "2" or unlisted values. Requests "4", "5" and "6" are rejected
                // from 1, 5, 6 or 7. Request "7" is rejected from 2, 3, 4, 6 or 7.
                if (state == "3")
                {
                    if (SubmitState == "1" || SubmitState == "3" || SubmitState == "4" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "4")
                {
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "5")//汇编
                {
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "6")//复核
                {
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "7")//审核撤销
                {
                    if (SubmitState == "2" || SubmitState == "3" || SubmitState == "4" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                // Written through ds after the checks. Other request codes skip all the checks and
                // are written directly.
                string sqlChangeState = "update stat_rptUNITsubmit set state='" + SqlText(state) + "' where uid='" + SqlText(uid) + "' and submituid='" + UnitID + "'";
                ds.ExecuteNonQuery(sqlChangeState);
                if (IsHeBing)
                {
                    #region 当该被撤回单位是托管单位（处理多层托管的情况）

                    // Runs only when IsHeBing is true. It copies the state to the Hiber units
                    // under uid, keyed by the logon unit as submitter.
                    string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(uid) + "'";
                    DataTable dtTuoguanUids = ds.ExecuteQuery(sqlCheckTuoguanUnit);
                    if (dtTuoguanUids.Rows.Count > 0)
                    {
                        foreach (DataRow uidRow in dtTuoguanUids.Rows)
                        {
                            string tUid = uidRow["dmcod"] + "";
                            string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) + "' where submitUid='" + UnitID + "' and uid='" + SqlText(tUid) + "'";
                            ds.ExecuteNonQuery(sqlTuoguan);
                        }
                    }
                    #endregion
                }

                
            }
            catch (Exception Err)
            {
                rValue = "failed";
                rValue += Err.Data["MyErr"];
            }

            return rValue;
        }

        /// <summary>
        /// 修改单位的数据级的提交状态
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public string UpdateObbevik(string uid, string state)
        {
            // Same checks and top-node row creation as the session-based Update, with three
            // differences. The period comes from GetCurPid. The cascade is turned off for system
            // "2015" whatever the request. Cascaded rows are keyed by a fixed all-zero SubmitUid
            // instead of the logon unit.
            string rValue = "success";
            string CheckError = "提交状态已改变，请刷新后再试";
            string NodeID = "";
            string SystemID = "";
            string UnitID = "";
            string curPid = "";
            string logonUid = "";
            string nodetablename = "";
            NodeID = new SysUtil().NodeID;
            SystemID = new SysUtil().SystemID;
            bool IsHeBing = true;
            if (SystemID.ToString() == "2015")
            {
                IsHeBing = false;
            }

            nodetablename = SysUtil.GetNodeTableName(SystemID);
            Exception MyErr = new Exception();

            try
            {
                try
                {
                    curPid = SysUtil.GetCurPid(NodeID, SystemID);
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }
                try
                {
                    logonUid = SysUtil.GetLogonUid(curPid, NodeID);//登录单位
                }
                catch (Exception Err)
                {
                    MyErr.Data["MyErr"] = Err.Data["MyErr"];
                    MyErr.Data["MyErrSql"] = Err.Data["MyErrSql"];
                    throw MyErr;
                }

                bool IsTop = SysUtil.IsTopNode(NodeID, nodetablename);


                UnitID = logonUid;
                string sqlSubmitUnit = "select state from stat_RptUnitSubmit where submitUid ='" + UnitID +
                                       "' and uid='" + SqlText(uid) + "'";
                // The existence test and the state read use the same query text. When no row
                // exists at a top node, InsFadeData writes rows whose SubmitUid is the same fixed
                // all-zero value that the cascade below uses.
                DataTable dtSubmitUnit = DataSource.ExecuteQuery(sqlSubmitUnit);
                string SubmitState = "";
                if (dtSubmitUnit.Rows.Count > 0)
                {
                    SubmitState = DataSource.ExecuteScalar(sqlSubmitUnit) + "";//被修改对象的状态
                }
                else
                {
                    if (IsTop)
                    {
                        InsFadeData(state, uid);
                    }
                }
                // The decision table matches Update: a stored "6" or "7" enters the first branch
                // whatever the request and is never rejected there.
                if (state == "3" || SubmitState == "6" || SubmitState == "7")
                {
                    if (SubmitState == "1" || SubmitState == "3" || SubmitState == "4" || SubmitState == "5")
                        return CheckError;
                }
                else if (state == "4")//审核
                {
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "5")//汇编
                {
                    if (SubmitState == "1" || SubmitState == "5")
                        return CheckError;
                }
                else if (state == "7")
                {
                    if (SubmitState == "1" || SubmitState == "5" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                else if (state == "6")//同意撤销
                {
                    if (SubmitState == "2" || SubmitState == "3" || SubmitState == "4" || SubmitState == "6" || SubmitState == "7")
                        return CheckError;
                }
                string sqlChangeState = "update stat_rptUNITsubmit set state='" +
                                        SqlText(state) + "' where uid='" + SqlText(uid) + "' and submituid='" + UnitID + "'";
                DataSource.ExecuteNonQuery(sqlChangeState);

                if (IsHeBing)
                {
                    #region 当该被撤回单位是托管单位（处理多层托管的情况）

                    string sqlCheckTuoguanUnit = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(uid) + "'";
                    DataTable dtTuoguanUids = DataSource.ExecuteQuery(sqlCheckTuoguanUnit);
                    if (dtTuoguanUids.Rows.Count > 0)
                    {
                        foreach (DataRow uidRow in dtTuoguanUids.Rows)
                        {
                            string tUid = uidRow["dmcod"] + "";
                            // Cascade rows are matched on the fixed all-zero submitUid, not on
                            // UnitID, so they update the rows that InsFadeData creates for the
                            // units under uid.
                            string sqlTuoguan = "update stat_RptUnitSubmit set state='" + SqlText(state) +
                                                "' where submitUid='00000000-0000-0000-0000-000000000000' and uid='" +
                                                SqlText(tUid) + "'";
                            DataSource.ExecuteNonQuery(sqlTuoguan);
                        }
                    }
                    #endregion
                }


            }
            catch (Exception Err)
            {
                // Failures return the prefixed message with MyErr and MyErrSql appended, the same
                // format as the session-based Update.
                rValue = "操作失败：";
                rValue += Err.Data["MyErr"];
                rValue += Err.Data["MyErrSql"];
            }

            return rValue;
        }

        /// <summary>
        /// 反馈到字节点
        /// </summary>
        /// <param name="state"></param>
        /// <param name="Uid">单位的id</param>
        /// <returns></returns>
        public bool FahuiToObbevik(string Uid, string Cid, string sNodeID, string tNodeID, string SystemID, string sqlConn, string state)
        {
            // Packages tNodeID's data for the period of Cid and sends it from sNodeID to tNodeID
            // as a "sendback" message. It returns true only when CreateMessage answers "success".
            // Failures while packaging or messaging are rethrown with a MyErr text.
            bool rValue = false;
            string prefix = "obbevikData4FaHui_";  //文件名格式 {prefix}+日期yyyy/mm/dd
            string obbevikName = "";
            StatMsg msg = null;

            DateTime dt = DateTime.Now;
            // Only the date is kept, so the package name changes once per day. ToShortDateString
            // uses the current culture's short date format.
            dt = dt.Date;
            obbevikName = prefix + dt.ToShortDateString();

            //生成备份包的目录
            string backupPath = "";
            try
            {
                // A fresh MyDataSource on sqlConn resolves the period, so the lookup runs against
                // the given connection and not the default DataSource.
                MyDataSource ds = new MyDataSource();
                ds.sqlConnection = sqlConn;
                string curPid = SysUtil.GetPidByCid(tNodeID, SystemID, Cid, ds);
                backupPath = SolraDex.Stat.Web.DingZhi.DataBak.MakeZipFile(tNodeID, SystemID, curPid, obbevikName);
            }
            catch (Exception err)
            {
                // The MyErr text is added to the original exception's Data before it is rethrown,
                // so callers can read it the same way they read the wrapped errors elsewhere.
                err.Data["MyErr"] = "生成备份包的时候发生错误";
                throw err;
            }

            msg = new StatMsg();
            msg.MsgState = state;
            msg.MsgType = "sendback";
            // The message carries only the path returned by MakeZipFile. The state passed in
            // travels as MsgState for the receiving side.
            msg.filePath = backupPath;

            try
            {
                if (MsgManage.CreateMessage(sNodeID, tNodeID, sqlConn, SystemID, msg) == "success")
                {
                    rValue = true;
                }
            }
            catch (Exception err)
            {
                err.Data["MyErr"] = "生成zis消息体时出错";
                throw err;
            }

            return rValue;
        }

        /// <summary>
        /// 将报表数据导入到zis中，并推送消息上去
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="Cid"></param>
        /// <param name="sNodeId"></param>
        /// <param name="tNodeId"></param>
        /// <param name="SystemId"></param>
        /// <param name="State"></param>
        /// <returns></returns>
        public bool SubmitToObbevik(string Uid, string Cid, string sNodeID, string tNodeID, string SystemID, string sqlConn, string state)
        {
            // The upward counterpart of FahuiToObbevik. It packages the sending node's own data
            // for the current period from GetCurPid and sends it to tNodeID as a "sendup" message.
            // This period lookup sits outside any try block, so its failures propagate without a
            // MyErr text.
            bool rValue = false;
            string curPid = SysUtil.GetCurPid(sNodeID, SystemID);
            string prefix = "ObbevikData4Submit";  //文件名格式 {prefix}+yyyy/mm/dd
            string obbevikName = "";
            StatMsg msg = null;

            DateTime dt = DateTime.Now;
            dt = dt.Date;
            obbevikName = prefix + dt.ToShortDateString();

            //生成备份包的目录
            string backupPath = "";
            try
            {
                // The zip is built for sNodeID, the sender, while FahuiToObbevik builds it for the
                // target node.
                backupPath = SolraDex.Stat.Web.DingZhi.DataBak.MakeZipFile(sNodeID, SystemID, curPid, obbevikName);
            }
            catch (Exception err)
            {
                err.Data["MyErr"] = "生成备份包的时候发生错误";
                throw err;
            }

            msg = new StatMsg();
            msg.MsgState = state;
            msg.MsgType = "sendup";
            msg.filePath = backupPath;
            try
            {
                // Only the exact string "success" counts as delivered; any other return value
                // leaves the result false without an exception.
                string rs = MsgManage.CreateMessage(sNodeID, tNodeID, sqlConn, SystemID, msg);
                if (rs == "success")
                {
                    rValue = true;
                }
            }
            catch (Exception err)
            {
                err.Data["MyErr"] = "生成zis消息体时出错";
                throw err;
            }

            return rValue;
        }

        /// <summary>
        /// 报送,显示期如果不存在就自动生成
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="isChild">是否将报送对象的下级单位也报送</param>
        /// <param name="NodeID"></param>
        /// <param name="SystemID"></param>
        /// <param name="nodetablename"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public string Submit(string Uid, string Cid, bool isChild, string NodeID, string SystemID, string nodetablename, MyDataSource ds)
        {
            // The result is "" when Uid has no node hierarchy rows, "success", or a message
            // explaining the refusal. Insert errors are collected in strMsg rather than thrown, so
            // a partial write can still return a message instead of "success".
            string rValue = "";
            string parentNodeID = "";
            string curPid = "";
            string logonUid = "";
            string logonname = "";
            string sql = "";
            DataTable dt = null;
            string State = "";
            // NodeType only changes the wording of the unreviewed-children message; system "2015"
            // uses a different noun.
            string NodeType = "单位";
            if (SystemID == "2015")
            {
                NodeType = "党组织";
            }

            // These three lookups fix the period for Cid, the parent node, and the logon unit row.
            // The parent node then drives the search for the unit that will receive the
            // submission.
            curPid = SysUtil.GetPidByCid(NodeID, SystemID, Cid, ds);
            parentNodeID = SysUtil.GetParentNodeID(nodetablename, NodeID, ds);
            DataRow rowLogonUnit = SysUtil.GetLogonUnit(curPid, NodeID, ds);
            logonUid = rowLogonUnit["Uid"] + "";
            logonname = rowLogonUnit["Name"] + "";

            int intSubmitState = 2;
            string strMsg = "";
            // rawUid keeps the unescaped value for IsSubUnitShenhe, which applies SqlText itself.
            // Passing the escaped Uid would double any quote twice.
            string rawUid = Uid;
            Uid = SqlText(Uid);
            Cid = SqlText(Cid);
            #region 不存在下属关系的
            // Finds the parent ids of the node rows linked to Uid through Stat_RptUnits_Periods_R.
            // The WHERE on R.Uid drops unmatched left-join rows, so an empty result means Uid is
            // linked to no node and the method returns "" without writing.
            sql = "Select distinct T.ParentId from " + nodetablename + " as T left join Stat_RptUnits_Periods_R as R on T.nodeid = R.nodeid  Where R.Uid =  '" + Uid + "'";
            dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count == 0)
            {

            }
            #endregion

            #region 存在下属关系
            else
            {
                // With isChild, every row submitted to Uid must be in state "4" before Uid may
                // submit upward; one other state stops the whole submission with an error.
                if (isChild)
                {
                    if (IsSubUnitShenhe(rawUid, ds))
                    {

                    }
                    else
                    {
                        rValue = "存在未审核的子"+NodeType+"，报送失败！";
                        return rValue;
                    }
                }

                #region 取出行政上级

                // The target unit is a unit at the parent node whose Hiber row has the fixed
                // all-zero dmparentcod, in a period of the parent node that belongs to Cid. Only
                // the first row found is used.
                sql = "select * from stat_rptUnits inner join stat_rptunits_hiber h on h.dmcod=stat_rptunits.uid and h.dmparentcod='00000000-0000-0000-0000-000000000000' where uid in (select uid from Stat_RptUnits_Periods_R where pid in ( select pid from stat_rptnodeperiods where nodeid='" + parentNodeID + "' and pid in ( select pid from stat_rptperiodscatalog_r where cid='"+Cid+"')))";
                dt = ds.ExecuteQuery(sql);

                #endregion

                #region 将本单位报到行政上级账户

                if (dt.Rows.Count > 0)
                {
                    string logonUnitUid = dt.Rows[0]["Uid"] + ""; //行政上级

                    // Tells whether Uid already has a Hiber row under the target unit. If not, one
                    // is created below.
                    string sqlTuoguanRelate = "select * from Stat_RptUnits_Hiber " +
                        "where Dmcod ='" + Uid + "'" +
                        "and DmParentCod = '" + logonUnitUid + "'";
                    DataTable dtTuoguanRelate = ds.ExecuteQuery(sqlTuoguanRelate);

                    // Each report relation (Gid, Tid) of Uid for this Cid becomes one submission
                    // row. With no relations the method returns "未找到相应的报表信息" and writes nothing.
                    sql = "select distinct R.*  from Stat_RptUnitRptRelate as R " +
                    " where R.uid = '" + Uid + "' and R.cid = '" + Cid + "'";
                    DataTable dtRelate = ds.ExecuteQuery(sql);

                    #region 存在上下关系
                    if (dtRelate.Rows.Count > 0)
                    {
                        #region 权限验证
                        string sqlLogonUnitType = "select unitType from Stat_RptUnits where Uid = '" + logonUnitUid + "'";
                        DataTable dtLogonUnitType = ds.ExecuteQuery(sqlLogonUnitType);
                        // Rows[0] is read without a count check, so a target uid missing from
                        // Stat_RptUnits raises an exception out of Submit.
                        string logonUintType = dtLogonUnitType.Rows[0]["UnitType"] + "";
                        // The UnitType rule depends on the system. For "2015" a target of type "1"
                        // is changed to type 2 so it can receive data. For "5010" such a target
                        // makes the submission fail with a message.
                        if (SystemID == "2015")
                        {
                            if (logonUintType == "1")
                            {
                                string sqlUnitType = "update stat_rptunits set UnitType = 2 where Uid = '" + logonUnitUid + "'";
                                ds.ExecuteNonQuery(sqlUnitType);
                            }
                        }
                        else if (SystemID=="5010")
                        {
                            if (logonUintType == "1")
                            {
                                rValue = "上级单位为基层单位，不能接收数据，上报失败！";
                                return rValue;                            
                            }
                        }
                        #endregion

                        #region 如果不是托管单位，插入托管相关
                        if (dtTuoguanRelate.Rows.Count == 0)
                        {
                            // The level-1 Hiber rows of Uid are replaced in a single batch, so
                            // after this Uid has exactly one level-1 parent: the target unit.
                            string sqlHiber = "delete from Stat_RptUnits_Hiber where dmcod='" + Uid + "' and DmParentLev=1; " +
                                              "insert into Stat_RptUnits_Hiber (DmCod,DmParentCod,DmParentLev) values ('" +
                                              Uid + "','" + logonUnitUid + "',1)";
                         
                            ds.ExecuteNonQuery(sqlHiber);
                        }

                        #endregion

                        #region 报送状态

                        // The previous state of Uid under this target is read before the rows are
                        // deleted. Later steps use this pre-delete value to decide what is allowed
                        // and which timestamp column to set.
                        string sqlStates = "select * from Stat_RptUnitSubmit where Uid = '" + Uid + "' and Cid = '" + Cid + "' and SubmitUid = '" + logonUnitUid + "'";
                        DataTable dtStates = ds.ExecuteQuery(sqlStates);
                        if (dtStates.Rows.Count > 0)
                        {
                            State = dtStates.Rows[0]["State"] + "";
                        }
                        #endregion

                        #region 插入zis对应关系,并更新提交状态

                        string batchSql = "";

                        #region 获取原来的zis上级节点
                        // For "2015", batchSql holds the SubmitUid of Uid's previous level-1
                        // submission row, taken before the delete below. It is used at the end to
                        // check whether that former target still has level-1 children.
                        if(SystemID=="2015")
                        {
                            string strObbevikUid = "select SubmitUid from Stat_RptUnitSubmit where Uid = '" + Uid +
                                                   "' and Cid = '" + Cid + "' and submitlevel=1";
                            batchSql = ds.ExecuteScalar(strObbevikUid) + "";
                        }
                        #endregion

                        // A stored state of "3" or "4" stops the submission before anything is
                        // deleted.
                        if (State == "3" || State == "4")
                        {
                            return "数据审核中不能上报";
                        }

                        #region 删除原有的关系
                        // All level-1 submission rows of Uid for this Cid are deleted, whichever
                        // SubmitUid they pointed to, so only rows for the new target remain.
                        string sqlDelete = "DELETE FROM Stat_RptUnitSubmit where uid ='" + Uid + "' and cid ='" + Cid + "' and submitlevel=1";
                        ds.ExecuteNonQuery(sqlDelete);
                        #endregion

                        #region 插入对应关系
                        foreach (DataRow rowRelate in dtRelate.Rows)
                        {
                            string Gid = rowRelate["Gid"] + "";
                            string Tid = rowRelate["Tid"] + "";
                            // The positional VALUES follow the column order Uid, SubmitUid,
                            // SubmitLevel, Cid, Gid, Tid, State, the same order that
                            // Tuoguan4ZALDETOR names explicitly. Each new row starts at
                            // intSubmitState, 2.
                            string strRelate = "Insert into Stat_RptUnitSubmit Values ('" + Uid + "','" +
                                                    logonUnitUid + "',1,'" + Cid + "','" + Gid + "','" + Tid +
                                                    "'," + intSubmitState + ")";
                            try
                            {
                                ds.ExecuteNonQuery(strRelate);
                                // After the first successful insert, an empty prior state becomes
                                // "2", so the block below sees a normal first submission and does
                                // nothing more.
                                if (State == "")
                                {
                                    State = intSubmitState.ToString();
                                }
                            }
                            catch (Exception Err)
                            {
                                strMsg = Err.Message;
                            }

                            // State still holds the pre-delete value. From "5" or "1" the row for
                            // this Tid is set to 2 again. Any other non-2 value, such as "6",
                            // records a message while the freshly inserted rows keep state 2.
                            if (State != "2")//报送状态
                            {
                                if (State == "5" || State == "1")
                                {
                                    string sqlState = "UPDATE Stat_RptUnitSubmit set State = '" +
                                                        intSubmitState + "' where uid = '" + Uid +
                                                        "' and submituid = '" + logonUnitUid + "' and cid = '" + Cid +
                                                        "' and Tid = '" + Tid + "'";
                                    try
                                    {
                                        ds.ExecuteNonQuery(sqlState);
                                    }
                                    catch (Exception Err)
                                    {
                                        strMsg = Err.Message;
                                    }
                                }
                                else
                                {
                                    strMsg = "数据审核中不能上报";
                                }
                            }
                        }
                        #endregion

                        #endregion

                        #region 处理托管的情况
                        // With isChild, every unit listed under Uid in Stat_RptUnits_Hiber is also
                        // submitted to the target, one level deeper than its own Hiber level.
                        if (isChild)
                        {
                            #region 如果存在托管，插入托管单位的数据状态，修改托管单位的报送时间
                            sql = "select * from Stat_RptUnits_Hiber where DmParentCod='" + Uid + "'";
                            DataTable dtTuoguan = ds.ExecuteQuery(sql);
                            if (dtTuoguan.Rows.Count > 0)//托管下沉
                            {
                                foreach (DataRow rowTuoguan in dtTuoguan.Rows)
                                {
                                    string t_State="";
                                    
                                    string t_Uid = rowTuoguan["DmCod"] + ""; 
                                    // Example: a Hiber row with DmParentLev 1 gives submission
                                    // level 2 under the target. int.Parse throws on an empty or
                                    // non-numeric level, and that exception leaves Submit.
                                    int t_submitlevel = int.Parse(rowTuoguan["DmParentLev"] + "") + 1;

                                    string t_sqlTuoguanRelate = "select distinct Stat_RptUnitRptRelate.*  from Stat_RptUnitRptRelate " +
                                        "where Stat_RptUnitRptRelate.uid = '" + t_Uid + "' and Stat_RptUnitRptRelate.cid = '" + Cid + "'  ";
                                    DataTable t_dtTuoguanRelate = ds.ExecuteQuery(t_sqlTuoguanRelate);

                                    #region 更新数据状态

                                    // The unit's prior state under the target is read before its
                                    // rows at this level are deleted, and it decides the timestamp
                                    // column below.
                                    string sqlTuoguanState = "select * from Stat_RptUnitSubmit where Uid ='" + t_Uid + "' and cid = '" + Cid + "' and submitUid = '" + logonUnitUid + "'";
                                    DataTable dtStats = ds.ExecuteQuery(sqlTuoguanState);
                                    if (dtStats.Rows.Count > 0)
                                    {
                                        t_State = dtStats.Rows[0]["State"] + "";
                                    }

                                    // Removes the unit's rows for this Cid at the computed level
                                    // under any submitter before the new rows are inserted.
                                    string ss = "DELETE FROM Stat_RptUnitSubmit where uid ='" + t_Uid + "' and cid ='" + Cid + "' and submitlevel=" + t_submitlevel;
                                        
                                    ds.ExecuteNonQuery(ss);
                                    foreach (DataRow rowRelate in t_dtTuoguanRelate.Rows)
                                    {
                                        string Gid = rowRelate["Gid"] + "";
                                        string Tid = rowRelate["Tid"] + "";
                                        string strRelate = "INSERT INTO Stat_RptUnitSubmit VALUES ('" + t_Uid + "','" +
                                                                logonUnitUid + "'," + t_submitlevel + ",'" + Cid + "','" +
                                                                Gid + "','" + Tid + "'," + intSubmitState + ")";
                                        try
                                        {
                                            ds.ExecuteNonQuery(strRelate);
                                            if (t_State == "")
                                            {
                                                t_State = intSubmitState.ToString();
                                            }
                                        }
                                        catch (Exception Err)
                                        {
                                            strMsg = Err.Message;
                                        }
                                    }
                                        
                                    #endregion

                                    #region 更新托管关系
                                    // Adds a Hiber link from the unit to the target at the same
                                    // level if none exists. The positional values follow DmCod,
                                    // DmParentCod, DmParentLev as in the insert above.
                                    string sqlTuoguanHiber =
                                                "select * from Stat_RptUnits_Hiber where Dmcod = '" + t_Uid +
                                                "'and DmParentCod='" + logonUnitUid + "'";
                                    if (ds.ExecuteQuery(sqlTuoguanHiber).Rows.Count == 0)
                                    {
                                        string insHiberSql = "insert into Stat_RptUnits_Hiber values ('" + t_Uid + "','" +
                                                            logonUnitUid + "'," + t_submitlevel + ")";
                                        try
                                        {
                                            ds.ExecuteNonQuery(insHiberSql);
                                        }
                                        catch (Exception Err)
                                        {
                                            strMsg = Err.Message;
                                        }
                                    }
                                    #endregion

                                    #region 更新要上报的单位的，不是已上报，已修改的时间，托管单位已上报的和已修改的不修改

                                    // Units whose prior state is "3" or "4" keep their timestamps.
                                    // The others get RptTime on a first submission (empty or
                                    // "1900-01-01 00:00:00.000" time, or prior state "1" or "")
                                    // and updateRptTime otherwise.
                                    if(t_State != "3" && t_State != "4")
                                    {
                                        string sqlReport = "select * from Stat_RptUnits where Uid = '" + t_Uid + "'";
                                        DataTable dtReport = ds.ExecuteQuery(sqlReport);
                                        string sddd = "";
                                        if (dtReport.Rows.Count > 0)
                                        {
                                            if (string.IsNullOrEmpty(dtReport.Rows[0]["RptTime"] + "") ||
                                                dtReport.Rows[0]["RptTime"] + "" == "1900-01-01 00:00:00.000" ||
                                                t_State == "1" || t_State == "")
                                            {
                                                sddd = "RptTime";
                                            }
                                            else
                                            {
                                                sddd = "updateRptTime";
                                            }

                                            // DateTime.Now is placed in the SQL as text, so the
                                            // stored value depends on the server culture's default
                                            // date format.
                                            string a =
                                                "update stat_rptunits set " + sddd + "='" + DateTime.Now + "' where Uid = '" + t_Uid +
                                                "'";
                                            ds.ExecuteNonQuery(a);
                                        }
                                    }
                                    #endregion
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region 自己的报送时间
                        // Same timestamp rule for Uid itself, using its pre-delete state. Rows[0]
                        // is read without a count check.
                        if (State != "3" && State != "4")
                        {
                            string sqlReport = "select * from Stat_RptUnits where Uid = '" + Uid + "'";
                            DataTable dtReport = ds.ExecuteQuery(sqlReport);
                            string ssd = "";
                            if (string.IsNullOrEmpty(dtReport.Rows[0]["RptTime"] + "") ||
                                dtReport.Rows[0]["RptTime"] + "" == "1900-01-01 00:00:00.000" || State == "" ||
                                State == "1")
                            {
                                ssd = "RptTime";
                            }
                            else
                            {
                                ssd = "updateRptTime";
                            }

                            string b =
                                "update stat_rptunits set " + ssd + "='" + DateTime.Now + "' where Uid = '" + Uid + "'";
                            ds.ExecuteNonQuery(b);
                        }
                        #endregion

                        #region 如果未设置行政上级的提交权限，判断是否第一次有行政上级，如果是，则设置行政上级提交权限
                        // Pairs with the UnitType change above. If the former level-1 target now
                        // has no level-1 Hiber children, its UnitType goes back to 1.
                        if(SystemID=="2015")
                        {
                            if (!String.IsNullOrEmpty(batchSql))
                            {
                                string sqlTopSubmit = "select count(*) from Stat_RptUnits_Hiber where dmparentcod='" + batchSql + "' and DmParentLev=1";
                                string topSubmit = ds.ExecuteScalar(sqlTopSubmit)+"";
                                if(topSubmit=="0")
                                {
                                    sqlTopSubmit = "update Stat_RptUnits set UnitType=1 where Uid = '" + batchSql + "'";
                                    ds.ExecuteNonQuery(sqlTopSubmit);
                                }
                            }
                        }
                        #endregion

                    }
                    #endregion

                    #region 不存在上下级关系

                    else
                    {
                        strMsg = "未找到相应的报表信息";
                    }

                    #endregion

                    // strMsg keeps only the last recorded error, and any non-empty value replaces
                    // "success" even though earlier rows were written.
                    if (strMsg != "")
                    {
                        rValue = strMsg;
                    }
                    else
                    {
                        rValue = "success";
                    }
                }
                else
                {
                    rValue = "上级节点还没有建立单位，暂时不能上报";
                }


                #endregion

            }
            #endregion
            return rValue;
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="isChild">是否将单位及托管单位都下载下来</param>
        /// <param name="NodeID"></param>
        /// <param name="SystemID"></param>
        /// <param name="nodetablename"></param>
        /// <param name="ds"></param>
        /// <param name="isAllChild">是否包含直接下级单位下所有下级单位与托管单位</param>
        /// <returns></returns>
        public string Download(string Uid, string Cid, bool isChild, string NodeID, string SystemID, string nodetablename, MyDataSource ds, string isAllChild)
        {
            // With isChild, any row submitted to Uid that is not in state "4" makes the method
            // return the string "false", which callers must tell apart from a download URL.
            string rValue = ""; ;

            #region 下级单位有未退回的不允许下载
            if (isChild)
            {
                string sql = "Select * from Stat_RptUnitSubmit where submitUid = '" + SqlText(Uid) + "'";
                DataTable dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        if ((row["State"] + "") != "4")
                        {
                            rValue = "false";
                            return rValue;
                        }
                    }
                }
            }

            #endregion

            #region 可下载
            try
            {
                //获取要下载的表
                string tableCid = (Cid + "").Replace("]", "]]");
                // The table order sets the order in which the XML files are written. The bracketed
                // names never match the special cases in SetXmlAndZip, so they take its generic
                // uid-range query, and their file names include the brackets.
                string[] tablename = new string[] { "Stat_RptUnits", "Stat_RptUnitRptRelate", "Stat_RptCompareUnit", "[Stat_RptData" + tableCid + "]", "[Stat_RptPostil" + tableCid + "]", "[Stat_RptComment" + tableCid + "]", "[Stat_RptCheckState" + tableCid + "]", "Stat_RptUnits_Hiber", "[Stat_RptTemplatesExpData" + tableCid + "]" };
                // Uid is quote-doubled here because SetXmlAndZip puts its filename argument into
                // SQL unchanged.
                rValue = SetXmlAndZip(SqlText(Uid), isChild, ref tablename, NodeID, SystemID, ds, isAllChild);
            }
            catch (Exception err)
            {
                // The exception message is copied into MyErr so callers that read only Data still
                // see it.
                err.Data["MyErr"] = err.Message;
                throw err;
            }

            // The physical zip path becomes a site-relative URL by keeping only the text after its
            // last backslash and putting it under /modules/stat/doc/.
            if (rValue != "")
            {
                string[] str = rValue.Split('\\');
                int p = str.Length - 1;
                rValue = "/modules/stat/doc/" + str[p];
            }
            #endregion
            return rValue;
        }

        /// <summary>
        /// 驻外报送订制功能
        /// </summary>
        /// <param name="Uid">当前单位Uid</param>
        /// <param name="state">要修改成的报送状态</param>
        /// <returns></returns>
        public string Tuoguan4ZALDETOR(string Uid, string state)
        {
            // Replaces every submission row Uid holds under the logon unit with one level-1 row
            // per report relation of Uid, across all Cids, each with the requested state.
            string rValue = "success";
            SysUtil su = new SysUtil();
            string NodeID = su.NodeID;
            string SystemID = su.SystemID;
            // These lookups run outside the try block, so their failures propagate to the caller
            // instead of being turned into a message.
            string curPid = SysUtil.GetCurPid(NodeID, SystemID);
            string logonUid = SysUtil.GetLogonUid(curPid, NodeID);//登录单位
            string sql = "";

            DataTable dt = null;
            try
            {
                // The delete comes before the inserts so the relations are written fresh.
                // Statements already run are not undone when a later insert fails.
                sql = "Delete from Stat_RptUnitSubmit where Uid='" + SqlText(Uid) + "' and SubmitUid = '" + logonUid + "'";
                DataSource.ExecuteNonQuery(sql);

                sql = "Select * from stat_RptUnitRptRelate where Uid = '" + SqlText(Uid) + "'";
                dt = DataSource.ExecuteQuery(sql);

                foreach (DataRow row in dt.Rows)
                {
                    string cid = row["Cid"].ToString();
                    string gid = row["Gid"].ToString();
                    string tid = row["Tid"].ToString();

                    sql = "insert into Stat_RptUnitSubmit (Uid,SubmitUid,SubmitLevel,Cid,Gid,Tid,state) values('"
                               + SqlText(Uid) + "','" + logonUid + "','1','" + SqlText(cid) + "','" + SqlText(gid) + "','" + SqlText(tid) + "','" + SqlText(state) + "')";
                    DataSource.ExecuteNonQuery(sql);
                }
            }
            catch (Exception err)
            {
                err.Data["MyErr"] = "执行更新Stat_RptUnitSubmit表时出现错误";
                err.Data["MyErrSql"] = sql;
                // On failure the caller receives the fixed MyErr text instead of "success". The
                // failing SQL is kept only in the exception's Data, which this method does not
                // pass on.
                rValue = err.Data["MyErr"].ToString();
            }


            return rValue;
        }

        /// <summary>
        /// 下级单位是否都被审核
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool IsSubUnitShenhe(string Uid, MyDataSource ds)
        {
            // Returns true when no row has Uid as submitter or when every such row is in state
            // "4". It stops at the first other state; an empty set counts as all reviewed.
            bool rValue = true;
            string sql = "";
            DataTable dt = null;
            sql = "Select * from Stat_RptUnitSubmit where submitUid = '" + SqlText(Uid) + "'";
            dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if ((row["State"] + "") != "4")
                    {
                        rValue = false;
                        break;
                    }
                }
            }
            return rValue;
        }

        /// <summary>
        /// 将数据转换成xml格式并生成zip包
        /// </summary>
        /// <param name="uID">数据对象所属的单位</param>
        /// <param name="tableName">数据对象所属的表</param>
        /// <param name="tableName"></param>
        /// <returns> zip格式的路径</returns>
        public string SetXmlAndZip(string filename, bool isChild, ref string[] tablename, string nodeId, string systemId, MyDataSource ds, string isAllChild)
        {
            #region 根据表名获取相关信息并封装成XML，打成zip包
            // The period comes from the session, so this method needs an active HTTP session even
            // when called with an explicit data source.
            string curPid = System.Web.HttpContext.Current.Session["CurrentPid"] + "";
            //数据包所属汇编单位名称
            string sqlRptName = "select ISNULL(RptName,name) from Stat_RptUnits where Uid = '" + filename + "'";
            // The export folder is named after the unit's RptName, falling back to its name when
            // RptName is NULL.
            string compositeName = ds.ExecuteScalar(sqlRptName).ToString();

            //数据包存储路径
            string path = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\" + compositeName;


            //数据包名称，汇编单位名称+_+日期（年月日时分）
            string DataName = System.DateTime.Now.ToString().Replace(':', '-').Replace('/', '-').Replace('\\', '-') + "_";

            string sqlGetPeriod =
                        "SELECT Description FROM Stat_RptNodePeriods WHERE Pid IN (SELECT Pid FROM Stat_RptUnits_Periods_R WHERE Uid = '{0}')";
            sqlGetPeriod = string.Format(sqlGetPeriod, filename);
            // If the unit is linked to several periods, ExecuteScalar returns the description of
            // only the first matching row.
            string compositePeriod = ds.ExecuteScalar(sqlGetPeriod).ToString();

            DataName += compositePeriod;

            path += DataName;

            string sqlCTE = "";//当为托管单位的时候，需要查找所有的下级单位

            string sqlUnitRange = "";

            if (isAllChild == "1")//当isAllChild=1 的时候选择所有的下级
            {
                // For isAllChild "1" the recursive CTE collects the unit and every unit reachable
                // through Hiber DmParentCod to DmCod links. Queries that use (SELECT uid FROM
                // unit) must start with sqlCTE.
                sqlCTE = @"
                WITH unit(uid) AS (
		            SELECT Uid FROM Stat_RptUnits WHERE Uid='{0}'
		            UNION ALL
		            SELECT DmCod AS uid FROM Stat_RptUnits_Hiber a 
                    INNER JOIN unit ON a.DmParentCod=unit.uid
	            ) ";
                sqlCTE = string.Format(sqlCTE, filename);
            }

            if (isChild)//下载所有下级单位
            {
                if (isAllChild == "1")
                {
                    sqlUnitRange = " (SELECT uid FROM unit) ";
                }
                else
                {
                    // This range ends with OR A.Uid='{0}', so it only works after "A.Uid IN" in a
                    // query that aliases its table as A. It covers the unit, its level-1 Hiber
                    // children in the session period, and the units that submitted to it.
                    sqlUnitRange = @" 
                    (SELECT u.Uid FROM Stat_RptUnits AS u
                    INNER JOIN Stat_RptUnits_Hiber AS H ON u.Uid=H.DmCod AND H.DmParentCod='{0}' AND DmParentLev=1                                     
                    LEFT JOIN Stat_RptUnitSubmit ON Stat_RptUnitSubmit.Uid = u.Uid
                    WHERE u.Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R WHERE Pid ='{1}')
                    OR u.Uid IN (SELECT Uid FROM Stat_RptUnitSubmit AS B WHERE B.submitUid='{0}')
                    ) OR A.Uid='{0}'";
                }
            }
            else
            {
                // Without isChild the range is the unit itself, and only if it is linked to the
                // session period; otherwise every query returns no rows.
                sqlUnitRange = @" 
                (SELECT u.Uid FROM Stat_RptUnits AS u WHERE u.Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R  WHERE Pid = '{1}') AND u.Uid = '{0}')";
            }
            // Placeholders: {0} is the unit uid and {1} the session period. The all-children range
            // has no placeholders and is unchanged.
            sqlUnitRange = string.Format(sqlUnitRange, filename, curPid);

            int tableLength = 0;

            #region 准备下载存放位置
            {
                //删除对应文件夹
                if (Directory.Exists(path))
                {
                    // An existing folder with the same name is deleted recursively, so a repeated
                    // export within the same second starts from an empty folder.
                    Directory.Delete(path, true);
                }
                //创建目标文件夹存储XML
                SolraDex.BAP.Util.FileUtil.CreateDirectory(path);
                //去掉属性
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                dirInfo.Attributes = FileAttributes.Normal;
                File.SetAttributes(path, FileAttributes.Normal);
            }
            #endregion

            tableLength = tablename.Length;


            for (int i = 0; i < tableLength; i++)
            {
                string sql = "";//数据块检索sql
                // IsGrpUnitAtTop queries through DataSource, not ds, and runs once per table with
                // the same result.
                bool isAtTop = IsGrpUnitAtTop(filename);//filename是Uid,判断报的单位是不是源头单位

                #region 获取表中数据

                #region 获取报表信息
                if (tablename[i].ToLower() == "stat_rptunits")
                {
                    if (isChild) //file是当前单位的uid
                    {
                        // With isChild, or for a top unit, units come from the range. Other units
                        // are read alone and only when linked to nodeId. Unused format
                        // placeholders are ignored by string.Format.
                        sql = "{0} SELECT A.* FROM Stat_RptUnits A WHERE A.Uid IN {1}";
                    }
                    else
                    {
                        if (isAtTop)//源头单位不需要判断是否属于子单位
                        {
                            sql = "{0} SELECT A.* FROM Stat_RptUnits A WHERE A.Uid IN {1}";
                        }
                        else
                        {
                            sql = "SELECT A.* FROM Stat_RptUnits A LEFT JOIN Stat_RptUnits_Periods_R AS B ON A.Uid = B.Uid WHERE A.Uid = '{2}' AND B.NodeId='{3}'";
                        }
                    }
                    sql = string.Format(sql, sqlCTE, sqlUnitRange, filename, nodeId);
                }
                #endregion

                #region 获取报表托管信息
                else if (tablename[i].ToLower() == "stat_rptunits_hiber")
                {
                    if (isChild)//file是当前单位的uid
                    {
                        if (isAllChild == "1")
                        {
                            // The rows kept are the Hiber rows of units in the range whose parent
                            // is not the fixed all-zero uid, plus any row for units linked to the
                            // session period at nodeId.
                            sql =
                            @" {0} SELECT A.* FROM Stat_RptUnits_Hiber A WHERE (A.DmCod IN {1} AND A.DmParentCod <> '00000000-0000-0000-0000-000000000000') OR A.DmCod IN ( SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R  WHERE R.Pid='{2}' AND R.NodeId ='{3}' ) ) ";
                            sql = string.Format(sql, sqlCTE, sqlUnitRange, curPid, nodeId);
                        }
                        else
                        {
                            sql = @"SELECT H.* FROM Stat_RptUnits_Hiber AS H WHERE H.DmCod IN ( SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R  WHERE R.Pid='{2}' AND R.NodeId ='{1}' ) AND (DmCod='{0}' OR DmParentCod='{0}' AND DmParentLev=1) ) OR (H.DmCod IN ( SELECT Uid FROM Stat_RptUnitSubmit WHERE submitUid='{0}') AND H.DmParentCod <> '00000000-0000-0000-0000-000000000000') ";
                            sql = string.Format(sql, filename, nodeId, curPid);
                        }
                    }
                    else
                    {
                        if (isAtTop)
                        {
                            // For a top unit without isChild the rows come from
                            // Stat_RptGrpUnits_Hiber, but they are still written to the
                            // Stat_RptUnits_Hiber.xml file.
                            sql = @"SELECT H.* FROM Stat_RptGrpUnits_Hiber AS H WHERE H.DmCod IN (SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R WHERE R.Pid='{2}' AND R.NodeId ='{1}')) AND H.DmCod = '{0}' ";
                        }
                        else
                        {
                            sql = @"SELECT H.* FROM Stat_RptUnits_Hiber AS H WHERE H.DmCod IN (SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R WHERE R.Pid='{2}'  AND R.NodeId ='{1}')) AND H.DmCod = '{0}' ";
                        }
                        sql = string.Format(sql, filename, nodeId, curPid);
                    }
                }
                #endregion

                #region 获取比较区块关系
                else if (tablename[i].ToLower() == "stat_rptcompareunit")
                {
                    if (isChild)//file是当前单位的uid
                    {
                        if (isAllChild == "1")
                        {
                            // Comparison rows are limited to the session period as well as the
                            // unit range, so rows from other periods are never exported.
                            sql =
                            @"{0} 
                            SELECT A.* 
                            FROM dbo.Stat_RptCompareUnit A
                            WHERE 
                            A.Pid = '{2}' AND A.Uid IN {1} ";
                            sql = string.Format(sql, sqlCTE, sqlUnitRange, curPid, nodeId);
                        }
                        else
                        {
                            sql = @"
                            SELECT H.* 
                            FROM dbo.Stat_RptCompareUnit AS H 
                            WHERE 
                            H.Pid = '{2}' 
                            AND H.Uid IN ( 
                                SELECT sruh.DmCod FROM 
                                Stat_RptUnits_Hiber AS sruh 
                                WHERE 
                                sruh.DmCod IN ( SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R  WHERE R.Pid='{2}' AND R.NodeId ='{1}' ) AND (sruh.DmCod='{0}' OR sruh.DmParentCod='{0}' AND sruh.DmParentLev=1) ) 
                                OR (sruh.DmCod IN ( SELECT Uid FROM Stat_RptUnitSubmit WHERE submitUid='{0}') AND sruh.DmParentCod <> '00000000-0000-0000-0000-000000000000') 
                            )";
                            sql = string.Format(sql, filename, nodeId, curPid);
                        }
                    }
                    else
                    {
                        if (isAtTop)//源头单位不需要判断是否属于子单位
                        {
                            sql = @"
                            SELECT H.* 
                            FROM dbo.Stat_RptCompareUnit H
                            WHERE 
                            H.Pid = '{2}' 
                            AND H.Uid IN (SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R WHERE R.Pid='{2}' AND R.NodeId ='{1}')) 
                            AND H.Uid = '{0}' ";
                        }
                        else
                        {
                            sql = @"
                            SELECT H.* 
                            FROM dbo.Stat_RptCompareUnit H
                            WHERE 
                            H.Pid = '{2}' 
                            AND H.Uid IN (SELECT Uid FROM Stat_RptUnits WHERE Uid IN (SELECT Uid FROM Stat_RptUnits_Periods_R AS R WHERE R.Pid='{2}' AND R.NodeId ='{1}')) 
                            AND H.Uid = '{0}' ";
                        }
                        sql = string.Format(sql, filename, nodeId, curPid);
                    }
                }
                #endregion

                #region 获取一般表中数据
                else
                {
                    // Every other table, including the bracketed Cid tables, is filtered on a uid
                    // column against the same range, with the CTE prefix when isAllChild is "1".
                    sql = @"{0} SELECT * FROM {1} A WHERE A.uid IN {2}";
                    sql = string.Format(sql, sqlCTE, tablename[i], sqlUnitRange);
                }
                #endregion

                #endregion

                #region XML格式数据生成
                DataTable dt = ds.ExecuteQuery(sql);
                // WriteXml is called on the DataSet that owns the returned table, so the file
                // holds every table in that DataSet together with its schema.
                DataSet xmlDS = dt.DataSet;
                string strXml = xmlDS.GetXml();
                // Each table gets its own XML file inside the export folder, named by its entry in
                // tablename.
                string filePath = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\" + compositeName + DataName + "\\" + tablename[i] + ".xml";
                xmlDS.WriteXml(filePath, XmlWriteMode.WriteSchema);
                #endregion
            }

            #region zip打包文件生成
            string strZip = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\" + compositeName + DataName + ".zip";//压缩文件位置
            // ZipUtil.ServerDir is a static setting assigned just before ZipFolder compresses the
            // folder into strZip.
            ZipUtil.ServerDir = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\" + compositeName + DataName + "\\";//要打包的源文件夹位置
            ZipUtil.ZipFolder(SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\" + compositeName + DataName, strZip);//压缩操作
            #endregion

            return strZip;
            #endregion
        }

        #endregion

        /// <summary>
        /// 由子系统调用，用于插入撤回撤销时，子系统不存在的单位
        /// </summary>
        /// <param name="state"></param>
        /// <param name="Uid"></param>
        public void InsFadeData(string state, string Uid)
        {
            // Clears all submission rows of Uid, for every submitter and Cid, and then writes one
            // row per report relation under the fixed all-zero SubmitUid at level "1". For system
            // "5010" it also writes a row for each Hiber unit under Uid. Errors are rethrown with
            // MyErr and the SQL that failed.
            string sql = "";
            try
            {
                string systemId = new SysUtil().SystemID;//是子系统
                bool yuanheng = false;
                if (systemId == "5010")
                {
                    yuanheng = true;
                }
                string SubmitUid = "00000000-0000-0000-0000-000000000000";//是子系统直接上级单位，就是00000
                string SubmitLevel = "1";//子系统直接下级
                //取出日报的单位的信息
                sql = "delete from stat_RptUnitSubmit where Uid = '" + SqlText(Uid) + "'";
                // Deleting first means the existence test in GetInsSqlStr usually finds no row for
                // Uid itself and builds an insert.
                DataSource.ExecuteNonQuery(sql);

                sql = "select distinct R.*  from Stat_RptUnitRptRelate as R  where R.uid = '" + SqlText(Uid) + "'";
                DataTable dt = DataSource.ExecuteQuery(sql);

                foreach (DataRow row in dt.Rows)
                {

                    string cid = row["Cid"].ToString();
                    string gid = row["Gid"].ToString();
                    string tid = row["Tid"].ToString();

                    // GetInsSqlStr runs its SELECT while it builds the statement, so the choice
                    // between update and insert reflects the table just before this row is
                    // written.
                    sql = GetInsSqlStr(Uid, SubmitUid, SubmitLevel, cid, gid, tid, state);
                    DataSource.ExecuteNonQuery(sql);
                    if (yuanheng)
                    {
                        sql = "select * from stat_RptUnits_Hiber where dmparentcod='" + SqlText(Uid) + "'";
                        DataTable dtHiber = DataSource.ExecuteQuery(sql);
                        if(dtHiber.Rows.Count>0)
                        {
                            foreach (DataRow hiberRow in dtHiber.Rows)
                            {
                                // The Hiber unit's row sits one level below its Hiber level; for
                                // example, dmparentlev 1 gives SubmitLevel "2", with the same cid,
                                // gid and tid as Uid's row.
                                int na = int.Parse(hiberRow["dmparentlev"] + "") + 1;
                                string submit = hiberRow["dmcod"] + "";
                                sql = GetInsSqlStr(submit, SubmitUid, na + "", cid, gid, tid, state);
                                DataSource.ExecuteNonQuery(sql);
                            }
                        }
                    }
                }

            }
            catch (Exception Err)
            {
                Err.Data["MyErr"] = "执行InsFadeData方法出现错误";
                Err.Data["MyErrSql"] = sql;
                throw Err;
            }



        }

        #region 私有/辅助方法

        /// <summary>
        /// 记录数据部分提交状态之前， 先判断数据
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="SubmitUid"></param>
        /// <param name="SubmitLevel"></param>
        /// <param name="Cid"></param>
        /// <param name="Gid"></param>
        /// <param name="Tid"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        private string GetInsSqlStr(string Uid, string SubmitUid, string SubmitLevel, string Cid, string Gid, string Tid, string state)
        {
            // Runs a SELECT at once and returns, without running it, an UPDATE when a row with the
            // same six key values exists and an INSERT otherwise. The caller must run the returned
            // text before calling again for the same key.
            string queryStr = string.Format("Select * from stat_RptUnitSubmit  where Uid='{0}' and SubmitUid='{1}' and SubmitLevel = '{2}' and Cid='{3}' and Gid = '{4}' and Tid='{5}'", SqlText(Uid), SqlText(SubmitUid), SqlText(SubmitLevel), SqlText(Cid), SqlText(Gid), SqlText(Tid));
            DataTable dt = DataSource.ExecuteQuery(queryStr);
            if (dt.Rows.Count > 0)
            {
                queryStr = string.Format("Update Stat_RptUnitSubmit set state='{0}'  where Uid='{1}' and SubmitUid='{2}' and SubmitLevel = '{3}' and Cid='{4}' and Gid = '{5}' and Tid='{6}'", SqlText(state), SqlText(Uid), SqlText(SubmitUid), SqlText(SubmitLevel), SqlText(Cid), SqlText(Gid), SqlText(Tid));
            }
            else
            {
                queryStr = string.Format("Insert into Stat_RptUnitSubmit (Uid,SubmitUid,SubmitLevel,Cid,Gid,Tid,State) values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}')", SqlText(Uid), SqlText(SubmitUid), SqlText(SubmitLevel), SqlText(Cid), SqlText(Gid), SqlText(Tid), SqlText(state));
            }
            return queryStr;
        }

        /// <summary>
        /// 个别报统计的数据头节点是否为源头单位
        /// </summary>
        /// <param name="uid">单位uid</param>
        /// <returns></returns>
        private bool IsGrpUnitAtTop(string uid)
        {
            // True when the uid has a Stat_RptGrpUnits_Hiber row at level 0 whose parent is the
            // fixed all-zero uid. The scalar is cast straight to int, the type a COUNT returns.
            string sql = string.Format("SELECT COUNT(1) FROM Stat_RptGrpUnits_Hiber WHERE DmCod='{0}' AND DmParentCod='00000000-0000-0000-0000-000000000000' AND DmParentLev = 0",SqlText(uid));
            int c = (int)DataSource.ExecuteScalar(sql);
            return c>0;
        }

        /// <summary>
        /// 将值转为SQL字符串字面量的内容（单引号加倍）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Concatenating with "" turns null into an empty string, and every single quote is
            // doubled, so "a'b" becomes "a''b" and can sit inside a quoted SQL literal.
            return (value + "").Replace("'", "''");
        }

        #endregion
    }
}
