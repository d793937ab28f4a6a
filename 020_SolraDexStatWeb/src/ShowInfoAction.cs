/*
 * Prepares the page from which a unit's data is sent. It resolves which unit Uid to act on and
 * finds the catalog Cid of the session period. It may then run a check whose failures divert to
 * the check page; otherwise it decides the send type and refreshes the check results shown before
 * sending. Everything the view needs goes into form.Ctx, and the returned forward name (C, success
 * or 2ZENVEREX) selects the page. ExecuteCheck and its two helpers run the data and in-table
 * checks per unit, and IsIgnorCheck decides whether the first check may be skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Web.MeldaLin;
using SolraDex.Stat.Web.Util;
using NVelocity.Context;

namespace SolraDex.Stat.Web
{
    public class ShowInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public ShowInfoAction()
        {
            
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String retm = String.Empty;
            String result = "success";

            string isHzdj = (request["isHzdj"] == null) ? "" : (string)request["isHzdj"];
            // Single quotes are doubled because Uid is concatenated into quoted SQL literals
            // below. A missing parameter becomes an empty string.
            string Uid = (request["Uid"] == null) ? "" : ((string)request["Uid"]).Replace("'", "''");
            string IsZENVEREX = (request["IsZENVEREX"] == null) ? "" : (string)request["IsZENVEREX"];
            string Cid = "";

            SysUtil sysUtil = new SysUtil();
            string nodeId = sysUtil.NodeID;
            string systemID = sysUtil.SystemID;
            // Concatenating with string.Empty turns a missing CurrentPid session entry into an
            // empty string instead of null.
            string pid = string.Empty + System.Web.HttpContext.Current.Session["CurrentPid"];

            //是否汇总单位
            string sqlHz = "select count(*) from stat_rptgrpunits_hiber where dmcod='" + Uid + "'";
            // The scalar is turned into text, so a null result gives "" and only a count of
            // exactly one marks a summary unit.
            string ishsdw = string.Empty + DataSource.ExecuteScalar(sqlHz);
            if (ishsdw != "1" && IsZENVEREX != "1")//如果不是汇总单位也不是自由表默认选择业务单位里顶层的单位
            {
                // Uid from the request is discarded here and replaced by the parent-level-0 unit
                // registered for this node and period. If no row is found, Uid becomes empty.
                string sql = "select dmcod from Stat_RptUnits_Hiber A where A.dmcod in (select uid from stat_RptUnits_Periods_R   where nodeid='"+nodeId+"' and Pid = '" + pid + "') and A.dmparentcod = '00000000-0000-0000-0000-000000000000' and A.dmparentlev=0 ";
                Uid = "" + DataSource.ExecuteScalar(sql);
            }
            #region 获取 cid
            // Cid is the catalog of the session period; later queries and the check state table
            // name depend on it.
            string sqlCid = "select cid from stat_rptPeriodsCatalog_R where pid='" + pid + "'";
            Cid = "" + DataSource.ExecuteScalar(sqlCid);
            #endregion

            #region 校核
            bool isCheckResultAccept = true;//校核结果是否已经接受
            // Requests with IsZENVEREX 1 keep the flag true, but the page decision excludes them
            // again, so they never run this check. Other requests start at false, and only the two
            // systemID values below can turn the flag true.
            if (IsZENVEREX != "1")
            {
                isCheckResultAccept = false;
                if (systemID == "5010" || systemID == "2015")
                {
                    //检查此次校核是否被忽略不检查
                    string ignorCheck = WebUtil.GetWebPara(request, form, "isIgnorCheck");
                    bool IsIgnorCheck = false;
                    // Any non-empty isIgnorCheck value, even 0, skips the check. Only an absent or
                    // empty value consults IsIgnorCheck.
                    if (ignorCheck != "")
                    {
                        IsIgnorCheck = true;
                    }
                    else
                    {
                        IsIgnorCheck = this.IsIgnorCheck( systemID,Cid, Uid);
                    }

                    try
                    {
                        if (IsIgnorCheck == false)
                        {
                            // A non-empty list of failing items sends the user to the check page
                            // with the list in ilist. An empty list leaves the flag false.
                            IList illegal = MeldaLin.Collect.Check.iCheck(Uid, Cid);

                            if (illegal.Count > 0)
                            {
                                isCheckResultAccept = true;
                                form.Ctx.Put("ilist", illegal);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while checking also routes to the check page, with the message
                        // stored under error.
                        retm = ex.Message;
                        isCheckResultAccept = true;
                        form.Ctx.Put("error", retm);
                    }
                    finally
                    {
                        // This runs on every outcome of the check branch, so the check page always
                        // receives Uid, Cid and the unit name.
                        form.Ctx.Put("Uid", Uid);
                        form.Ctx.Put("Cid", Cid);
                        form.Ctx.Put("Uname", SysUtil.GetUidName(Uid));
                    }
                }
            }
            #endregion

            #region 展示页面
            Boolean isCollectUnit = false;
            string isCollectUnit1 = "0";
            // Example: systemID 5010, check not ignored, and iCheck returns two items. The flag is
            // true and IsZENVEREX is not 1, so result is C and the else block is skipped.
            if (isCheckResultAccept && IsZENVEREX != "1")//不转到主页面去，而是进入校核界面
            {
                result = "C";//结果编码，用以struts.xml定位实际的页面
            }
            else
            {
                //获取本级填报单位信息
                string curPid = SysUtil.GetCurPid(nodeId, systemID);
                string tableName = SysUtil.GetNodeTableName(systemID);
                // The logon unit of the current period and node supplies the default unit name and
                // type shown on the page.
                DataRow DRLogon = SysUtil.GetLogonUnit(curPid, nodeId);
                string myuid = string.Empty +DRLogon["Uid"];
                string unitName = string.Empty + DRLogon["name"];
                string unitType = string.Empty + DRLogon["UnitType"];
                string osCName = SysUtil.GetUName(systemID);
                // Each catalog has its own state table; for example, Cid 12 gives
                // [Stat_RptCheckState12].
                string tName = "[Stat_RptCheckState" + Cid + "]";

                //如果是采集单位
                if (myuid != Uid)
                {
                    // When the chosen Uid is not the logon unit, it must be the parent-level-0
                    // unit of a group hierarchy. That unit's name and type then replace the logon
                    // unit's.
                    DataRow drUp = GetGrpTopUnitInfo(Uid);
                    if (drUp != null)
                    {
                        isCollectUnit = true;
                        isCollectUnit1 = "1";
                        unitName = string.Empty + drUp["name"];
                        unitType = string.Empty + drUp["UnitType"];

                    }
                    else
                    {
                        // When no such group unit exists, the page gets only this message and the
                        // success forward, without a send type or check results.
                        string message = "请选择上级" + osCName + "报送数据";
                        form.Ctx.Put("retmessage", message);
                        return mapping.FindForward("success");
                    }
                }

                //判断是直接发送还是转发直联

                bool isCurNodeInner = SysUtil.IsParentNodeLocal(systemID, nodeId);//上级是否直联本地
                string selectSendType = "";//发送类型
                // Send type: a local parent with Uid at the top gives D, and a local parent
                // otherwise gives S. A remote parent gives Z when a network connection is
                // available and D when it is not.
                if (isCurNodeInner)
                {
                    if (IsUnitAtTop(Uid, tableName))//是否为直联单位的最上级单位，为直联单位最上级单位,割接
                    {
                        selectSendType = "D";//不需要转发，本地单位的上级是直联，且为本地单位最上级单位，直接直连发送
                    }
                    else
                    {
                        selectSendType = "S";//本地单位的上级是直联单位但不是最上级单位，分布式初次提交到TOP再发送
                    }
                }
                else
                {
                    if (SysUtil.IsConnectNet())
                    {
                        selectSendType = "Z";//正常的转发直联最上级单位发送
                    }
                    else
                    {
                        selectSendType = "D";//没有连接网路，生成定时发送到帐的文件
                    }
                }
                // A group collection unit always sends by D, overriding the choice above; for
                // example, S becomes D.
                selectSendType = isCollectUnit ? "D" : selectSendType;//是否是汇总单位上级采集单位

                #region 执行校核
                if (IsZENVEREX != "1")
                {
                    // ExecuteCheck clears this node's Stat_RptCheckPointNodeState rows before
                    // re-running the check points. The check-point query below reads that table,
                    // so the order matters.
                    ExecuteCheck(pid, Uid, Cid, isHzdj, nodeId, form);
                    //得到校核表
                    string sql = "select A.Tid as Tid,G.name as gname,A.name as tname,D.statDesc as statDesc ,D.state as state ,B.Gid as gid,G.cmpodr as order1,A.cmpodr as order2"
                    + " from Stat_RptTemplates A"
                    + " left join Stat_RptUnitRptRelate as B on B.tid = A.tid"
                    + " left join Stat_RptGroups as G on G.gid = B.gid"
                    + " left join " + tName + "  as C on C.tid = A.Tid and C.uid ='" + Uid + "'"
                    + " left join Stat_RptCheckStateDesc as D on D.state = C.state"
                    + " where B.uid='" + Uid + "'and B.cid ='" + Cid + "'and isnull(C.State,0) in (0,1,2) order by order1,order2";

                    // Lists the unit's templates in this catalog whose state in the per-catalog
                    // table is 0, 1 or 2. A template with no state row counts as 0 through isnull
                    // and is listed too.
                    DataTable getMessDt = DataSource.ExecuteQuery(sql);//要校核的子表信息,出错的数据记录

                    // Lists templates with check points whose state for this node has hasError 1
                    // or null. distinct removes the duplicate rows the joins can produce.
                    string sqlCheckPoint = @"select distinct A.Tid as Tid,G.name as gname,A.name as tname,CASE D.hasError WHEN '1' THEN '未通过报送信息审核' ELSE '' END as statDesc ,D.hasError as state ,B.Gid as gid,G.cmpodr as order1,A.cmpodr as order2 from Stat_RptTemplates A
                                        inner join Stat_RptCheckPoint as C on C.tid = A.Tid
                                        left join Stat_RptUnitRptRelate as B on B.tid = A.tid
                                        left join Stat_RptGroups as G on G.gid = B.gid
                                        left join Stat_RptCheckPointNodeState as D on D.tid = A.Tid
                                        where B.uid='{0}' and B.cid ='{1}' and D.nodeid='{2}' and isnull(D.hasError,1)=1 order by order1,order2";
                    sqlCheckPoint = string.Format(sqlCheckPoint, Uid, Cid, nodeId);
                    DataTable getCheckPointDt = DataSource.ExecuteQuery(sqlCheckPoint);//要校核的子表信息,出错的数据记录

                    // Both lists count toward countvalue; for example, 2 template rows and 1
                    // check-point row give 3, plus the notPass message.
                    int countvalue = getMessDt.Rows.Count + getCheckPointDt.Rows.Count;
                    if (getMessDt.Rows.Count > 0 || getCheckPointDt.Rows.Count > 0    )
                    {
                        form.Ctx.Put("notPass", "部分子表没有通过校核");
                    }

                    form.Ctx.Put("countvalue", countvalue);
                    form.Ctx.Put("getMessDt", getMessDt);
                    form.Ctx.Put("getCheckPointDt", getCheckPointDt);
                }
                #endregion end 执行校核


                form.Ctx.Put("type", selectSendType);
                form.Ctx.Put("unittype", unitType);
                // Only IsZENVEREX 1 requests take the else path. There the unit name comes from
                // Uid, isCollectUnit is passed as 1 or 0, and the 2ZENVEREX page is chosen.
                if (IsZENVEREX != "1")
                {
                    form.Ctx.Put("unitName", unitName);
                }
                else
                {
                    form.Ctx.Put("unitName", SysUtil.GetUidName(Uid));
                    form.Ctx.Put("isCollectUnit", isCollectUnit1);
                    result = "2ZENVEREX";
                }
                form.Ctx.Put("Uid", Uid);
                form.Ctx.Put("Cid", Cid);
            }

            #endregion end 展示页面

            // The forward name is C, success or 2ZENVEREX, depending on the branch taken above.
            return mapping.FindForward(result);//显示主界面
        }

        /// <summary>
        /// 执行校核程序，这里面是分布式方案
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        /// <param name="ishzdj"></param>
        /// <param name="nodeid"></param>
        private void ExecuteCheck(string pid, string uid, string cid, string ishzdj, string nodeid, ActionForm form)
        {
            #region UnitDataTable

            // Builds the list of units to check. With ishzdj 1 it holds only the given uid;
            // otherwise it holds every distinct unit registered for the period or submitted to
            // uid.
            string strSql;
            if (ishzdj == "1")
            {
                strSql = @"select '{0}' as uid";
                strSql = string.Format(strSql, uid);
            }
            else
            {
                strSql = @" SELECT distinct U.uid FROM STAT_RPTUNITS as U 
                                    inner join Stat_RptUnits_Hiber as H on U.uid=H.dmcod 
                                    left join Stat_RptUnitSubmit on Stat_RptUnitSubmit.uid = U.uid 
                                    where U.uid in (
                                        select uid from Stat_RptUnits_Periods_R  
                                        where pid = '{0}'
                                        ) or U.uid in (
                                            select distinct uid from Stat_RptUnitSubmit  as B where B.submitUid='{1}'
                                        )";
                strSql = string.Format(strSql, pid, uid);
            }

            // Data checks run for every listed unit before the in-table check points run.
            DataTable dt = DataSource.ExecuteQuery(strSql);

            #endregion

            //数据勾稽
            ExecuteSJCheck(cid, nodeid, form, dt);

            //表内逻辑勾稽
            ExecuteCheckPoint(pid, nodeid, form, dt);
        }



        /// <summary>
        /// Runs CheckUtil.Check in mode C for each listed unit in turn with this catalog, and
        /// returns nothing to the caller.
        /// </summary>
        private static void ExecuteSJCheck(string cid, string nodeid, ActionForm form, DataTable dt)
        {
            Hashtable htReturn = new Hashtable();
            CheckUtil cckSjhj = new CheckUtil();
            foreach (DataRow dr in dt.Rows)
            {
                string uid = dr["uid"].ToString();

                htReturn = cckSjhj.Check("C", uid, cid, "", "");
            }

            
        }

        private static void ExecuteCheckPoint(string pid, string nodeid, ActionForm form, DataTable dt)
        {
            // Deletes this node's check-point states for every template in the period's catalog
            // once, before any unit is re-checked.
            string sql = @"delete from Stat_RptCheckPointNodeState where tid in (select tid from stat_rptTemplates where gid in (select gid from stat_rptGroupsCatalog_R where cid =( select cid from stat_rptPeriodsCatalog_R where pid='{0}'))) and nodeid='{1}'";
            sql = string.Format(sql, pid, nodeid);
            DataSource.ExecuteNonQuery(sql);

            string strSql = @" select a.Id as Id,a.Tid as Tid,a.SqlStr as SqlStr from stat_RptCheckPoint a
                                inner join stat_rptTemplates b on a.tid=b.tid
                                inner join stat_rptGroupsCatalog_R c on b.gid=c.gid
                                inner join stat_rptPeriodsCatalog_R d on d.cid=c.cid
                                inner join Stat_RptUnitRptRelate e on e.tid=a.tid and e.cid=c.cid and e.gid=c.gid";
            foreach (DataRow dr in dt.Rows)
            {
                string uid = dr["uid"].ToString();

                // sql is rebuilt from strSql on each pass, so the where clause never accumulates
                // across units.
                sql = strSql + " where d.pid='{0}' and e.uid='{1}'";
                sql = string.Format(sql, pid, uid);

                FilterCheckAction.GetFilterCheck(uid, nodeid, sql, form);
            }
        }
        /// <summary>
        /// 判断单位是否为直联单位
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="nodetablename"></param>
        /// <returns></returns>
        private bool IsUnitAtTop(string uid, string nodetablename)
        {
            // Returns true only when a row links the unit's period node to a local Z_NodeTree node
            // whose Parentid equals the fixed value in the query. The initial true is always
            // overwritten.
            bool result = true;
            //裸值节点不为空，说明是直连最上级单位
            string sql = "Select * from " + nodetablename +
                        " as R inner join Z_NodeTree as T on R.NodeID = T.NodeID left join Stat_RptUnits_Periods_R srp on  R.nodeid=srp.nodeid  Where srp.uid =  '" + uid + "' and R.Parentid = '" +
                        "00000000-0000-0000-0000-000000000000' and T.isLocal = 1";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
                result = true;
            else
                result = false;
            return result;
        }


        private bool IsIgnorCheck(string SystemID, string Cid, string Uid)
        {
            // Defaults to skipping the check. Only a unit of type 2 under systemID 5010 whose
            // s_constant entry SCCheck_<Cid> has cValue 1 gets false; for example, Cid 12 reads
            // SCCheck_12. For systemID 2015 this always returns true.
            bool result = true;
            //判断登录用户是否是直联上级单位，若是则不进行忽略校核
            string type = SysUtil.GetUnitTypeByUID(Uid);
            if (type == "2")//直联最上级单位，
            {
                if (SystemID == "5010")//报送前忽略检查
                {
                    string SCCheck = "SCCheck_" + Cid;
                    string sql = @"Select cValue from s_constant where Cname='{0}'";
                    sql = string.Format(sql, SCCheck);
                    DataTable DT = DataSource.ExecuteQuery(sql);
                    if (DT.Rows.Count > 0)
                    {
                        string str = DT.Rows[0][0].ToString();
                        if (str == "1")
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        private DataRow GetGrpTopUnitInfo(string uid)
        {
            DataRow dr = null;

            // Returns the first unit at parent level 0 in the group hierarchy with this uid, or
            // null when none exists.
            string sql = @" select top 1 u.* from stat_rptunits u inner join Stat_RptGrpUnits_Hiber gh on u.uid=gh.dmcod where gh.dmcod='"+uid+"' and gh.dmparentcod='00000000-0000-0000-0000-000000000000' and gh.dmparentlev=0";
            DataTable dtGrp = DataSource.ExecuteQuery(sql);

            if (dtGrp.Rows.Count > 0)
                dr = dtGrp.Rows[0];

            return dr;

        }
    }
}
