/*
 * Works out which actions the current node may take on a statistics report unit, and returns them
 * as a Right whose flags drive editing, submitting, checking and the other operations. GetRight is
 * the single public entry point. It reads the node and system ids and resolves the logged-on
 * authority uid through SysUtil. Unless the node is at the top, it also resolves the parent's
 * submit uid. It then refuses everything when either unit is in state 6 or 7. Otherwise it
 * classifies the viewed unit with GetNodeRelate and hands off to the GetRightBySelf or
 * GetRightByHiber families, which set the flags from the unit's stored submit state. The static sN
 * fragments are the SQL state conditions those lookups pass to SysUtil.GetSubmitStateByCondition.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web;
using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.Util
{
    /// <summary>
    /// 统计报表权限处理类
    /// </summary>
    public class RightUtil2
    {

        /// <summary>
        /// Each sN is a SQL condition fragment with a leading space, handed to
        /// SysUtil.GetSubmitStateByCondition as the state test for a submit row; s1 to s7 each
        /// match a single state value.
        /// </summary>
        private static string s1 = " state = 1";
        private static string s2 = " state = 2";//由上级统计部门查询催报
        private static string s3 = " state = 3";//被查询催报
        private static string s4 = " state = 4";//被提交（导入保存）
        private static string s5 = " state = 5";//被审核
        private static string s6 = " state = 6";//已经汇总
        private static string s7 = " state = 7";//已经汇总审核
        /// <summary>
        /// s8 matches any of states 2, 3 or 4 and is the test IsSubmit applies.
        /// </summary>
        private static string s8 = " state in (2,3,4)";//提交
        private static string s9 = " state in (1,5)";
        /// <summary>
        /// s10 matches states 6 and 7 and is the test IsMiddleState applies; in GetRight a match on
        /// either unit returns NoRight before any relate logic runs.
        /// </summary>
        private static string s10 = " state in (6,7)";//中间状态

        public RightUtil2()
        {

        }

        /// <summary>
        /// 得到具体与结构相关的权限
        /// </summary>
        /// <param name="Uid">选择查看的uid</param>
        /// <returns>返回权限</returns>
        public Right GetRight(string Uid)
        {
            //授权机关Uid
            string AuthorizationUid = "";
            //所要操作的机关的uid
            string submituid = "";
            // parentNodeId and parentpid are filled only for a node below the top, where they are
            // needed to find the parent's submit uid.
            string parentNodeId = "";
            string pid = "";
            string parentpid = "";
            string TableName = "";
            // Node and system ids come from fresh SysUtil instances; the system id also selects
            // the node table and the 5010 branches further down.
            string nodeId = new SysUtil().NodeID;
            string systemid = new SysUtil().SystemID;

            // Replaced on every path; this initial value is never returned as is.
            Right right = new Right();

            //得到node的表名
            TableName = SysUtil.GetNodeTableName(systemid);
            // One exception object is reused for every rethrow, so the outer catch can read the
            // MyErr and MyErrSql entries copied from whichever inner call failed.
            Exception myException = new Exception();
            try
            {
                try
                {
                    // The current pid must be known first, because the authority uid lookup needs
                    // it.
                    pid = SysUtil.GetCurPid(nodeId, systemid);
                }
                catch (Exception e)
                {
                    // Only the two Data entries are carried across, so the outer handler reports
                    // the failure as those two entries joined by " ||| ".
                    myException.Data["MyErr"] = e.Data["MyErr"];
                    myException.Data["MyErrSql"] = e.Data["MyErrSql"];
                    throw myException;
                }

                try
                {
                    // AuthorizationUid is the unit the logged-on node acts for; every later relate
                    // and state check compares against it.
                    AuthorizationUid = SysUtil.GetLogonUid(pid, nodeId);
                }
                catch (Exception e)
                {
                    myException.Data["MyErr"] = e.Data["MyErr"];
                    myException.Data["MyErrSql"] = e.Data["MyErrSql"];
                    throw myException;
                }

                //判断是顶级节点
                bool isTopNode = SysUtil.IsTopNode(nodeId, TableName);
                // A top node has no parent, so its own authority uid doubles as the submit uid,
                // and both later state checks run against it.
                if (isTopNode)
                {
                    //顶级节点的情况
                    submituid = AuthorizationUid;
                }
                else
                {
                    //不是顶级节点
                    try
                    {
                        try
                        {
                            // For a lower node the submit uid belongs to the parent: the parent
                            // node id comes from the node table first, then the parent pid for
                            // that node and the current pid.
                            parentNodeId = SysUtil.GetParentNodeID(TableName, nodeId);
                        }
                        catch (Exception e)
                        {
                            myException.Data["MyErr"] = e.Data["MyErr"];
                            myException.Data["MyErrSql"] = e.Data["MyErrSql"];
                            throw myException;
                        }

                        parentpid = SysUtil.GetParentPid(parentNodeId, pid, systemid);
                    }
                    catch (Exception e)
                    {
                        myException.Data["MyErr"] = e.Data["MyErr"];
                        myException.Data["MyErrSql"] = e.Data["MyErrSql"];
                        throw myException;
                    }

                    try
                    {
                        // If the parent's uid cannot be resolved, for whatever reason, the state
                        // checks are skipped and NoSubmitUid decides from the relate value alone.
                        submituid = SysUtil.GetUidByNodeIDandPid(parentNodeId, parentpid);

                    }
                    catch
                    {
                        right = NoSubmitUid(Uid, AuthorizationUid);

                        return right;
                    }

                }//end of 顶级节点判断

                //如果被查询的单位的关系内容为提交，导入保存，查询催报，由上级查询催报的退回状态
                //不允许任何操作。网上审核应该放在下一级单位审查
                if (IsMiddleState(Uid, submituid))
                {
                    // For example, a viewed unit whose row under submituid is in state 6 gets an
                    // all-false Right even when it is the authority's own unit.
                    right = NoRight();
                    return right;
                }
                //如果被授权的机关的状态为提交，导入保存，查询催报，
                //则被授权的机关不允许修改被查询的单位的内容
                if (IsMiddleState(AuthorizationUid, submituid))
                {
                    // The same refusal applies when the authority's own row under submituid is in
                    // state 6 or 7.
                    right = NoRight();
                    return right;
                }

                //判断是上级机关填报统计对象还是对象自行填报还是汇总
                int intNodeRelate = GetNodeRelate(Uid, AuthorizationUid);

                // Relate 1: if the unit's own row is in state 2, 3 or 4 the Hiber rules apply,
                // otherwise the fixed self rules for relate 1.
                if (intNodeRelate == 1)
                {
                    if (IsSubmit(Uid, submituid))
                    {
                        right = GetRightByHiber(Uid, submituid, intNodeRelate);
                    }
                    else
                    {
                        right = GetRightBySelf(Uid, submituid, intNodeRelate);

                    }

                }
                else
                {
                    //直属机关填写时, 上级机关可对下级直属机关填写的汇总机关操作，当该汇总机关被直属机关提交时
                    if (IsSubmit(AuthorizationUid, submituid))
                    {
                        right = GetRightByHiber(Uid, submituid, intNodeRelate);
                    }
                    else
                    {
                        if (isTopNode)
                        {
                            // On a top node submituid already equals AuthorizationUid, so the 5010
                            // branch and the other branch pass the same uid pair.
                            if (systemid == "5010")
                            {//小组填
                                right = GetRightBySelf(Uid, AuthorizationUid, intNodeRelate);

                            }
                            else
                            {
                                right = GetRightBySelf(Uid, submituid, intNodeRelate);
                            }
                        }
                        else
                        {
                            // Below the top node the self rules are evaluated against the
                            // authority uid rather than the parent's submit uid.
                            if (systemid == "5010")
                            {
                                if (IsSubmit(Uid, AuthorizationUid))
                                {
                                    right = GetRightBySelf(Uid, AuthorizationUid, intNodeRelate);
                                }
                                else
                                {//小组未填直接 插入数据
                                    right = GetRightBySelf(Uid, AuthorizationUid, intNodeRelate);
                                }


                            }
                            else
                            {
                                if (IsSubmit(Uid, submituid))
                                {
                                    right = GetRightBySelf(Uid, AuthorizationUid, intNodeRelate);
                                }
                                else
                                {//乡镇未填直接插人数据
                                    right = GetRightBySelf(Uid, AuthorizationUid, intNodeRelate);
                                }
                            }
                        }

                    }//end if 

                }//end if

            }
            catch (Exception e)
            {
                // Any failure yields an all-false Right. err holds the exception message when
                // neither Data entry is set (Convert.ToString turns a missing entry into an empty
                // string); otherwise it holds both entries joined by " ||| ".
                right = NoRight();
                if (Convert.ToString(e.Data["MyErr"]) == "" && Convert.ToString(e.Data["MyErrSql"]) == "")
                {
                    right.err = e.Message;
                }
                else
                {
                    right.err = e.Data["MyErr"] + " ||| " + e.Data["MyErrSql"];
                }

            }


            return right;
        }

        /// <summary>
        /// Builds rights when the parent's uid could not be resolved, using only the relation
        /// between the viewed uid and the logged-on uid. Relates 1, 2 and 4 get fixed flag sets
        /// that all allow editing, submitting and checking. Relate 3 goes through GetRightBySelf
        /// and then has submit forced on.
        /// </summary>
        private Right NoSubmitUid(string Uid, string logonUid)
        {
            Right right = new Right();

            int Relate = GetNodeRelate(Uid, logonUid);

            if (Relate == 1)
            {
                //上级统计部门填写
                right.AddUnit = true;
                right.canCancel = false;
                right.canChexiao = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canSubmit = true;
                right.canTuoguan = false;
                right.hasCheck = true;
                right.hasRight = true;
                right.isHiber = false;
            }
            else if (Relate == 2)
            {
                //由上级统计部门查询催报
                right.AddUnit = true;
                right.canCancel = false;
                right.canChexiao = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canSubmit = true;
                right.canTuoguan = false;
                right.hasCheck = true;
                right.hasRight = true;
                right.isHiber = true;
            }
            else if (Relate == 4)
            {
                // Relate 4 matches relate 1 except that adding units is refused.
                right.AddUnit = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.hasRight = true;
                right.canSubmit = true;

                right.canTuoguan = false;
                right.hasCheck = true;
                right.isHiber = false;

            }
            else
            {
                // Only relate 3 reaches this point, because GetNodeRelate returns 1 to 4;
                // GetRightBySelf therefore runs the state-driven GetSelfRightByRelateThree rules.
                if (IsSubmit(Uid, logonUid))
                {

                    right = GetRightBySelf(Uid, logonUid, Relate);

                }
                else
                {
                    right = GetRightBySelf(Uid, logonUid, Relate);
                }
                // Set after the state rules, so it overrides their canSubmit, including the reset
                // applied when the parent level is above 1.
                right.canSubmit = true;
            }
            return right;

        }
        /// <summary>
        /// 得到自填报统计权限
        /// </summary>
        /// <param name="uid">被查询的统计uid</param>
        /// <param name="submituid">被查询统计机关所属的导出机关</param>
        /// <param name="Relate">被查询的统计机关.Uid与左侧树指向的uid的关系</param>
        /// <returns>权限内容</returns>
        private Right GetRightBySelf(string uid, string submituid, int Relate)
        {
            // isHiber depends on the relate value alone and is written last, overriding whatever
            // the helper set; for example, GetSelfRightByRelateFour sets false, and relate 4 ends
            // up true here.
            bool isHiber = GetHiberByRelate(Relate);


            Right right = new Right();
            if (Relate == 1)
            {
                right = GetSelfRightByRelateOne(uid, submituid);
            }
            else if (Relate == 2)
            {
                right = GetSelfRightByRelateTwo(uid, submituid);
            }
            else if (Relate == 4)
            {
                right = GetSelfRightByRelateFour(uid, submituid);
            }
            else
            {
                // Relate 3, and any value other than 1, 2 or 4, uses the state-driven rules.
                right = GetSelfRightByRelateThree(uid, submituid);
            }
            right.isHiber = isHiber;

            return right;
        }

        /// <summary>
        /// 得到共建权限
        /// </summary>
        /// <param name="uid">被查询的统计uid</param>
        /// <param name="submituid">被查询统计机关所属的导出机关</param>
        /// <param name="Relate">被查询的统计机关.Uid与左侧树指向的uid的关系</param>
        /// <returns>权限内容</returns>
        private Right GetRightByHiber(string uid, string submituid, int Relate)
        {
            // Same isHiber rule as GetRightBySelf: false only for relate 1.
            bool isHiber = GetHiberByRelate(Relate);

            Right right = new Right();

            //分辨是按照哪种关系得到共建的权限（自填报，直属机关填写， 级联机关查询催报）
            if (Relate == 1)
            {
                right = GetHiberRightByRelateOne(uid, submituid);
            }
            else if (Relate == 2)
            {
                right = GetHiberRightByRelateTwo(uid, submituid);
            }
            else
            {
                // Relates 3 and 4 both use the relate-three Hiber rules; there is no separate
                // relate 4 case here.
                right = GetHiberRightByRelateThree(uid, submituid);
            }

            right.isHiber = isHiber;

            return right;

        }

        /// <summary>
        /// 通过自填报关系得到共建权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private Right GetHiberRightByRelateOne(string uid, string submituid)
        {
            // States 2, 3 and 4 are each tested with a separate query, in that order, and the
            // first match wins; any other state gives NoRight.
            Right right = new Right();
            if (SysUtil.GetSubmitStateByCondition(uid, submituid, s2))
            {
                //被查询催报
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                // State 2 under relate 1 is the only Hiber case in this class that grants an
                // action, namely cancel.
                right.canCancel = true;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;
            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s3))
            {
                //正在被查询催报
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s4))
            {
                //被提交
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;

            }
            else
            {
                right = NoRight();


            }

            return right;
        }


        /// <summary>
        /// 通过直属机关填写方式得到权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private Right GetHiberRightByRelateTwo(string uid, string submituid)
        {
            // Every matched state yields all-false flags, so the result is the same as NoRight
            // except for isHiber, which GetRightByHiber sets to true afterward.
            Right right = new Right();
            if (SysUtil.GetSubmitStateByCondition(uid, submituid, s2))
            {
                //被查询催报
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;
            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s3))
            {
                //正在被查询催报
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s4))
            {
                //被提交
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;

            }

            else
            {
                right = NoRight();


            }

            return right;
        }

        /// <summary>
        /// 由上级部门查询催报的共建权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private Right GetHiberRightByRelateThree(string uid, string submituid)
        {
            // As with relate 2, every outcome here is all false; only the later isHiber assignment
            // differs.
            Right right = new Right();
            if (SysUtil.GetSubmitStateByCondition(uid, submituid, s2))
            {
                //被查询催报
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;
            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s3))
            {
                //正在被查询催报
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s4))
            {
                //被提交
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = false;

            }
            else
            {
                right = NoRight();


            }

            return right;
        }

        /// <summary>
        /// 通过自填报方式得到权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private Right GetSelfRightByRelateOne(string uid, string submituid)
        {

            // Fixed flags that do not depend on the stored state: the unit filling its own report
            // may edit, submit and add units, but may not check.
            Right right = new Right();

            right.hasRight = true;
            right.canInspect = false;
            right.canRetrieve = false;
            right.canCancel = false;
            right.canChexiao = false;
            right.canSubmit = true;
            right.canTuoguan = false;
            right.AddUnit = true;
            right.hasCheck = false;


            return right;
        }

        /// <summary>
        /// 通过直属填写方式得到权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private Right GetSelfRightByRelateTwo(string uid, string submituid)
        {
            // Relate 2 may edit, add units and check, but may not submit.
            SysUtil sysUtil = new SysUtil();

            Right right = new Right();

            right.hasRight = true;
            right.canInspect = false;
            right.canRetrieve = false;
            right.canCancel = false;
            right.canChexiao = false;
            right.canSubmit = false;
            right.canTuoguan = false;
            right.AddUnit = true;
            right.hasCheck = true;

            return right;
        }

        /// <summary>
        /// 由上级统计机关查询催报得到权限
        /// </summary>
        /// <param name="uid">报表单位uid</param>
        /// <param name="submituid">被授权单位uid</param>
        /// <returns>权限</returns>
        private Right GetSelfRightByRelateFour(string uid, string submituid)
        {
            // Relate 4 may edit, submit and check, but may not add units; its isHiber value of
            // false is replaced with true by GetRightBySelf.
            SysUtil sysUtil = new SysUtil();

            Right right = new Right();

            right.hasRight = true;
            right.canInspect = false;
            right.canRetrieve = false;
            right.canCancel = false;
            right.canChexiao = false;
            right.canSubmit = true;
            right.canTuoguan = false;
            right.AddUnit = false;
            right.hasCheck = true;
            right.isHiber = false;

            return right;
        }

        /// <summary>
        /// 通过上级统计机关查询催报方式得到的权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private Right GetSelfRightByRelateThree(string uid, string submituid)
        {
            Right right = new Right();


            // Holds the dmparentlev linking the two uids, or 0 when no row exists; it is read
            // before the state tests and applied after them.
            int SubmitSate = GetLevelByUnitRelate(uid, submituid);

            // States are tested in the order 4, 1, 2, 3, 5, and the first match wins. State 4
            // allows retrieve and chexiao. States 1 and 5 allow only Tuoguan. States 2 and 3 allow
            // inspect and retrieve.
            if (SysUtil.GetSubmitStateByCondition(uid, submituid, s4))
            {
                //被提交
                right.hasRight = true;
                right.canInspect = false;
                right.canRetrieve = true;
                right.canCancel = false;
                right.canChexiao = true;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = true;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s1))
            {
                //待审核
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = true;
                right.AddUnit = false;
                right.hasCheck = false;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s2))
            {
                //被查询催报
                right.hasRight = true;
                right.canInspect = true;
                right.canRetrieve = true;

                right.canCancel = false;
                right.canChexiao = false;

                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = true;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s3))
            {
                //正在被查询催报
                right.hasRight = true;
                right.canInspect = true;
                right.canRetrieve = true;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
                right.AddUnit = false;
                right.hasCheck = true;

            }
            else if (SysUtil.GetSubmitStateByCondition(uid, submituid, s5))
            {
                //审核
                right.hasRight = false;
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = true;
                right.AddUnit = false;
                right.hasCheck = false;



            }
            else
            {
                right = NoRight();

            }

            // A level above 1 clears every action flag but leaves hasRight, hasCheck and AddUnit.
            // Example: state 2 at level 2 keeps hasRight and hasCheck true, while canInspect and
            // canRetrieve become false. Levels 0 and 1 keep the state flags as set.
            if (SubmitSate > 1)
            {
                right.canInspect = false;
                right.canRetrieve = false;
                right.canCancel = false;
                right.canChexiao = false;
                right.canSubmit = false;
                right.canTuoguan = false;
            }


            return right;

        }

        private Right NoRight()
        {
            // Every flag is false, including isHiber. GetRightBySelf and GetRightByHiber may still
            // overwrite isHiber afterward, and GetRight's catch adds err.
            Right right = new Right();

            right.AddUnit = false;
            right.hasCheck = false;
            right.canCancel = false;
            right.canInspect = false;
            right.canRetrieve = false;
            right.canSubmit = false;
            right.hasRight = false;
            right.isHiber = false;
            right.canChexiao = false;
            right.canTuoguan = false;



            return right;

        }

        /// <summary>
        /// 通过与左侧树的关系得到单位关系
        /// </summary>
        /// <param name="uid">报表单位uid</param>
        /// <param name="logonuid">左侧树指向的uid</param>
        /// <returns>关系</returns>
        private int GetNodeRelate(string uid, string logonuid)
        {

            // The checks run in order, equality, then the submit table, then the group table, so a
            // relate 3 match hides any relate 4 match. The result is always one of 1 to 4; 0 is
            // never returned.
            int intRelate = 0;
            string strSql = "";
            if (uid == logonuid)
            {
                //自填，内设机构与栏报selected与登录用户系统编码相同
                intRelate = 1;
            }
            else
            {
                //直属填写，直属机关与登录用户编码不同，可通过报表单位的Uid在提交表中查询Submituid
                //，如果与登录用户相等，则是直属机关填写统计

                strSql = "select * from stat_RptUnitSubmit where uid = '" + SqlEscape(uid) + "' and submituid='" + SqlEscape(logonuid) + "'";

                // Only the row count is read; any row linking uid to logonuid as its submit uid
                // means relate 3.
                DataTable dt = DataSource.ExecuteQuery(strSql);

                if (dt.Rows.Count > 0)
                {
                    intRelate = 3;
                }
                else
                {

                    //查询报表选中的树是不是中央单位的树
                    strSql = "select * from Stat_RptGrpUnits_Hiber where dmcod='"
                        + SqlEscape(uid) + "' and dmparentcod='00000000-0000-0000-0000-000000000000' and dmparentlev=0";


                    // Matches a group row for uid with the fixed parent code and parent level 0;
                    // only whether such a row exists matters.
                    dt = DataSource.ExecuteQuery(strSql);

                    if (dt.Rows.Count > 0)
                        intRelate = 4;
                    else
                        intRelate = 2;
                }

            }

            return intRelate;


        }


        /// <summary>
        /// 判断报表单位是否是选中单位的下级直属机关id
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private bool IsSubmit(string uid, string submituid)
        {
            // Tests for state 2, 3 or 4. When both uids are equal, the lookup uses the integer
            // overload with pid 1 in place of a submit uid; otherwise it checks uid's row under
            // submituid.
            bool blTsubmit = false;
            if (uid == submituid)
            {
                int intpid = 1;
                blTsubmit = SysUtil.GetSubmitStateByCondition(uid, intpid, s8);
            }
            else
            {
                blTsubmit = SysUtil.GetSubmitStateByCondition(uid, submituid, s8);
            }

            return blTsubmit;
        }

        /// <summary>
        /// 判断报表单位是否是中间状态
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="submituid"></param>
        /// <returns></returns>
        private bool IsMiddleState(string uid, string submituid)
        {
            // Same lookup shape as IsSubmit, but tests states 6 and 7 through s10.
            bool blTsubmit = false;
            if (uid == submituid)
            {
                int intpid = 1;
                blTsubmit = SysUtil.GetSubmitStateByCondition(uid, intpid, s10);
            }
            else
            {
                blTsubmit = SysUtil.GetSubmitStateByCondition(uid, submituid, s10);
            }

            return blTsubmit;
        }

        /// <summary>
        /// 判断是否是共建
        /// </summary>
        /// <param name="Relate"></param>
        /// <returns></returns>
        private bool GetHiberByRelate(int Relate)
        {
            // Only relate 1 is not Hiber; 2, 3, 4 and any other value give true.
            bool isHiber = false;
            if (Relate == 1)
            {
                isHiber = false;//自填报
            }
            else if (Relate == 2)
            {
                isHiber = true;
            }
            else
                isHiber = true;
            return isHiber;
        }

        /// <summary>
        /// 通过两个uid得到它们的关系
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="parentUid"></param>
        /// <returns></returns>
        private int GetLevelByUnitRelate(string uid, string parentUid)
        {
            // Reads dmparentlev from the first stat_RptUnits_Hiber row linking uid to parentUid,
            // or returns 0 when none matches. int.Parse throws on an empty or non-numeric value;
            // when reached from GetRight, that exception lands in its outer catch.
            int state = 0;
            string strSql = string.Format("select dmparentlev from stat_RptUnits_Hiber where DmCod ='{0}' and DmparentCod='{1}'", SqlEscape(uid), SqlEscape(parentUid));

            DataTable dt = DataSource.ExecuteQuery(strSql);

            if (dt.Rows.Count > 0)
            {
                state = int.Parse(dt.Rows[0][0].ToString());
            }

            return state;
        }

        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value stays inside its quoted SQL literal, e.g. a'b
            // becomes a''b; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }
    }


}
