/*
 * Initializes a node's statistical units for its newest report period by carrying them over from
 * an earlier period. Execute first resolves the current and previous period and catalog ids
 * through the small Get* query helpers, using the node and system ids captured from the session.
 * It then uses Stat_CheckCalogInit to stop repeated or pointless runs. Finally it obtains or
 * creates the current top unit with GetDmcodByPid and passes both periods, catalogs and units to
 * the stat_rptInitUnit procedure. Every step sends its own SQL through DataSource with the values
 * spliced in, and outcomes reach the view only as the "result" value in form.Ctx.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// Every path of this action returns the "success" forward, so the page learns what happened,
    /// failures included, only from the "result" text.
    /// </summary>
    class SetInit : SolraDex.ezWeb.Controller.Action
    {
        public SetInit() : base() { }

        /// <summary>
        /// These are filled when the instance is constructed, from the session current at that
        /// moment. string.Concat turns a missing session key into an empty string instead of null.
        /// </summary>
        String NodeID = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
        String SystemId = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The same forward name is returned on every path; only the value stored under
            // "result" differs between outcomes.
            string forword = "success";
            /*当前期ID*/
            string nowPid = this.GetPid(SystemId, NodeID);
            /*上一时期ID*/
            string oldPid = this.GetOldPid(SystemId, NodeID);
            /*当前期*/
            string nowCid = GetCidByPid(nowPid);
            /*上一期*/
            string oldCid = GetCidByPid(oldPid);
            /*导入的表样分类*/
            string lastCid = this.GetLastCidByCid(nowCid);
            string result = "";
            string strsql = "";

            DataTable dt;

            try
            {
                // A row with state 1 or 2 for the current catalog and node counts as already
                // initialized, and stops the run before anything is written.
                strsql = "select * from Stat_CheckCalogInit where cid='{0}' and nodeid='{1}' and (state='1' or state='2') ";
                strsql = string.Format(strsql, nowCid, NodeID);
                dt = DataSource.ExecuteQuery(strsql);
                if (dt.Rows.Count > 0)
                {
                    result = "要初始化的年度已初始化过，不可重复初始化！";
                    form.Ctx.Put("result", result);
                    return mapping.FindForward(forword);
                }

            }
            catch (Exception ex)
            {
                // A failure of the guard query is reported with the generic exception message, and
                // nothing is written.
                form.Ctx.Put("result", "版本不对应，出现异常，请联系管理员！");
                return mapping.FindForward(forword);
            }

            #region 更正校验状态置为1
            // insertFlag stays true only when the node has no Stat_CheckCalogInit row for any
            // catalog at all.
            bool insertFlag = true;

            //标识 判断是否为第一次初始化
            strsql = @"select * from Stat_CheckCalogInit where nodeid='{0}'";
            strsql = string.Format(strsql, NodeID);
            DataTable dt0 = DataSource.ExecuteQuery(strsql);
            if (dt0.Rows.Count > 0)
            {
                insertFlag = false;
            }
            // On the node's first initialization this only records the current catalog with state
            // '1' and returns an empty result, so no units are copied on this call. A later call
            // for the same catalog then stops at the state check above.
            if (insertFlag)
            {
                strsql = @"INSERT INTO Stat_CheckCalogInit(Cid,nodeId,state,Updatetime)VALUES('{0}','{1}','1',GETDATE())";
                strsql = string.Format(strsql, nowCid, NodeID);
                DataSource.ExecuteNonQuery(strsql);
                form.Ctx.Put("result", result);
                return mapping.FindForward(forword);
            }
            #endregion
            // When the latest period equals the period recorded in STAT_RPTNODESTATE, there is no
            // earlier period to copy from.
            if (nowPid == oldPid)
            {
                result = "要初始化的年度已是当前年度，不可初始化！";
                form.Ctx.Put("result", result);
                return mapping.FindForward(forword);
            }
            // The source catalog comes from the current catalog's compare templates. If it differs
            // from the previous period's catalog, oldCid switches to lastCid and oldPid becomes
            // the first of this node's periods linked to lastCid. If no such period exists, oldPid
            // keeps its STAT_RPTNODESTATE value. For example, with oldCid C2 and lastCid C1, the
            // units are copied from the node's C1 period.
            if (lastCid != oldCid)
            {
                oldCid = lastCid;
                strsql = @"SELECT pid FROM dbo.Stat_RptNodePeriods WHERE nodeid='{0}'
                        AND pid IN(SELECT pid FROM dbo.Stat_RptPeriodsCatalog_R WHERE cid='{1}') ";
                strsql = string.Format(strsql, NodeID, oldCid);
                DataTable dtpid = DataSource.ExecuteQuery(strsql);
                if (dtpid.Rows.Count > 0)
                {
                    oldPid = dtpid.Rows[0][0].ToString();
                }
            }
            try
            {
                // This is the dmparentlev 0 unit linked to this node in the source period. It has
                // to be resolved first, because GetDmcodByPid copies template relations and the
                // report range from it.
                string oldDmcod = this.GetDmcodByOldPid(NodeID, oldPid);
                string dmcod = this.GetDmcodByPid(NodeID, nowPid, oldPid, nowCid, oldCid, SystemId, form, oldDmcod);
                // The value "false" means GetDmcodByPid failed and has already stored its own
                // message, so "result" is left as it is.
                if (dmcod == "false")
                {
                    return mapping.FindForward(forword);
                }
                // The placeholders take, in order: current pid, current cid, source pid, source
                // cid, current unit, source unit, node and system.
                strsql = "exec stat_rptInitUnit '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'";
                strsql = string.Format(strsql, nowPid, nowCid, oldPid, oldCid, dmcod, oldDmcod, NodeID, SystemId);
                DataSource.ExecuteNonQuery(strsql);
                form.Ctx.Put("result", "初始化成功");
            }
            catch (Exception ex)
            {
                // Failures in unit resolution or in the procedure give the same generic message as
                // a guard failure. Rows already written by GetDmcodByPid remain.
                form.Ctx.Put("result", "版本不对应，出现异常，请联系管理员!");
            }
            return mapping.FindForward(forword);
        }
        /// <summary>
        /// Runs one of two range procedures with the latest period and the node:
        /// stat_setunitautorange_gb when SystemId is "5010", and stat_setunitautorange_party for
        /// any other value. The period is read fresh through GetPid rather than passed in.
        /// </summary>
        private void SetUnitRange()
        {
            string currentPid = GetPid(SystemId, NodeID);
            string strsql = "";
            if (SystemId == "5010")
            {
                strsql = "exec stat_setunitautorange_gb '{0}','{1}'";
            }
            else
            {
                strsql = "exec stat_setunitautorange_party '{0}','{1}'";
            }
            strsql = string.Format(strsql, currentPid, NodeID);
            DataSource.ExecuteNonQuery(strsql);
        }
        private void SYNGBNT()
        {
            // The procedure is called without EXEC, which SQL Server accepts only when the call is
            // the first statement of the batch, as it is here after the leading spaces.
            string strsql = "  SYNGBNT '{0}' ";
            strsql = string.Format(strsql, NodeID);
            DataSource.ExecuteNonQuery(strsql);
        }
        /// <summary>
        /// 将对应关系保存到表样比较表
        /// </summary>
        /// <param name="Pid">当前时期</param>
        /// <param name="Cid">当前表样类型</param>
        /// <param name="OldPid">上一时期</param>
        /// <param name="OldCid">上一时期表样类型</param>
        /// <param name="Dmcod">当前单位ID</param>
        /// <param name="OldDmcod">上一时期单位ID</param>
        private void copystat_rptunit(string Pid, string Cid, string OldPid, string OldCid, string Dmcod, string OldDmcod)
        {
            // A recursive CTE over Stat_RptUnits_Hiber. It starts at the direct children of
            // OldDmcod and descends only along rows whose dmparentlev is '1'. The CTE is prepended
            // to the INSERT below and runs in the same batch, because a CTE lasts for one
            // statement only.
            string uintsql = @" declare @level int  set @level=0;
                        with uint as
                        (
	                        select dmcod ,DmParentCod,@level as lev from Stat_RptUnits_Hiber where dmparentcod='{0}'
	                        union all select E.dmcod,E.DmParentCod,@level+1 as lev from Stat_RptUnits_Hiber E inner join uint on E.dmparentcod=uint.dmcod and e.dmparentlev='1'
                        )
                        ";
            uintsql = string.Format(uintsql, OldDmcod);
            //创建临时表 存储数据      
            string strsql = @"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Stat_RptUid_lastUid]') AND type in (N'U'))
                            BEGIN
                                DROP TABLE [dbo].[Stat_RptUid_lastUid]
                            END
                            CREATE TABLE Stat_RptUid_lastUid(
	                            [Uid] [uniqueidentifier] NOT NULL,
	                            [lastUid]  [uniqueidentifier] NOT NULL
                            )
                            ";
            // Stat_RptUid_lastUid is a real dbo table. It is dropped and recreated so that each
            // run starts with an empty old-to-new id map; the error path in GetDmcodByPid
            // recreates it the same way.
            DataSource.ExecuteNonQuery(strsql);
            //将新ID与老ID对应关系存储到临时表
            strsql = @"{0}
                    INSERT INTO Stat_RptUid_lastUid (uid,lastuid) 
                    SELECT NEWID(),dmcod FROM  (
                    SELECT DISTINCT DmParentCod AS dmcod FROM uint
                    UNION 
                    SELECT DISTINCT DmCod AS dmcod FROM uint
                    ) units ";
            // Every distinct unit and parent in the subtree receives a fresh NEWID. OldDmcod
            // itself enters the map as the parent of its first-level children.
            strsql = string.Format(strsql, uintsql);
            DataSource.ExecuteNonQuery(strsql);
            // The source top unit is mapped to the Dmcod already chosen, instead of a random id,
            // so the copied children hang under it.
            strsql = @"UPDATE Stat_RptUid_lastUid SET uid='{0}' WHERE lastUid='{1}' ";
            strsql = string.Format(strsql, Dmcod, OldDmcod);
            DataSource.ExecuteNonQuery(strsql);
            //更新临时表 替换新单位ID
            strsql = @"UPDATE Stat_RptUid_lastUid SET uid=Stat_RptCompareUnit.uid 
                 FROM stat_rptcompareunit  WHERE  Stat_RptUid_lastUid.lastUid=stat_rptcompareunit.lastuid
                 and LASTCID='{0}' AND CID='{1}' ";
            // Units that an earlier run already copied for the same OldCid to Cid pair reuse the
            // uid recorded in stat_rptcompareunit. The "not in stat_rptcompareunit" filter in each
            // copy step below skips those reused ids, so a repeated run does not duplicate them.
            strsql = string.Format(strsql, OldCid, Cid);
            DataSource.ExecuteNonQuery(strsql);
            //将单位复制到当前期
            string comFiles = "  Uorder, name, RptName, Tel, USpell, UnitCode, Address, RelMan,RelLeader, RegionCode, PostCode, Dept, Subject, IsCenter, UnitLevel, PrepareLevel, GKDmcod, UnitType, MobileTel, Email";
            // Copies the listed columns from each old unit row into a new row keyed by its mapped
            // uid. The DELETE in front removes any row already holding such a uid, so the insert
            // cannot collide.
            strsql = @"DELETE  FROM STAT_RPTUNITS WHERE uid IN (SELECT DISTINCT Stat_RptUid_lastUid.Uid FROM    Stat_RptUid_lastUid where uid not in ( SELECT uid FROM stat_rptcompareunit )  )  
                   insert into STAT_RPTUNITS(Uid,{0}) SELECT distinct Stat_RptUid_lastUid.Uid,{0} from  STAT_RPTUNITS 
                   inner JOIN dbo.Stat_RptUid_lastUid ON STAT_RPTUNITS.uid=Stat_RptUid_lastUid.lastuid   where Stat_RptUid_lastUid.Uid not in ( SELECT uid FROM stat_rptcompareunit )";
            strsql = string.Format(strsql, comFiles);
            DataSource.ExecuteNonQuery(strsql);
            //更新父单位
            strsql = @" declare @DmCod nvarchar(50)
                    declare @DmParentCod nvarchar(50)
                    declare @DmParentLev nvarchar(50)
                    declare cur1 cursor  for SELECT A.uid,isnull(B.uid,'00000000-0000-0000-0000-000000000000'),DmParentLev FROM Stat_RptUnits_Hiber 
                    inner  JOIN Stat_RptUid_lastUid A ON Stat_RptUnits_Hiber.DmCod=A.lastUid
                    inner  JOIN Stat_RptUid_lastUid B ON Stat_RptUnits_Hiber.DmParentCod=B.lastUid
                    UNION 
                    SELECT  A.uid,
                             '00000000-0000-0000-0000-000000000000',
                            DmParentLev
                    FROM    Stat_RptUnits_Hiber
                    INNER  JOIN Stat_RptUid_lastUid A ON Stat_RptUnits_Hiber.DmCod = A.lastUid
                    WHERE Stat_RptUnits_Hiber.DmParentCod='00000000-0000-0000-0000-000000000000'
                    UNION 
                    SELECT  A.uid,
                             '{0}',
                            DmParentLev
                    FROM    Stat_RptUnits_Hiber
                    INNER  JOIN Stat_RptUid_lastUid A ON Stat_RptUnits_Hiber.DmCod = A.lastUid
                    WHERE Stat_RptUnits_Hiber.DmParentCod='{1}'
 
                    open cur1
                    fetch next  from cur1 into @DmCod,@DmParentCod,@DmParentLev
                    while  @@fetch_status=0
                    begin
                        if not EXISTS (select * from Stat_RptUnits_Hiber where DmCod=@DmCod and DmParentCod=@DmParentCod and DmParentLev=@DmParentLev )
                            INSERT INTO  Stat_RptUnits_Hiber(DmCod,DmParentCod,DmParentLev) values(@DmCod,@DmParentCod,@DmParentLev) 
                        fetch next  from cur1 into @DmCod,@DmParentCod,@DmParentLev
                    end
                    close cur1
                    Deallocate cur1 ";
            // The cursor collects three kinds of edge: a mapped child under its mapped parent; a
            // mapped child whose old parent is the all-zero GUID, which keeps that parent; and
            // children of OldDmcod placed under Dmcod. UNION drops repeated triples, and the NOT
            // EXISTS check skips edges already stored.
            strsql = string.Format(strsql, Dmcod, OldDmcod);
            DataSource.ExecuteNonQuery(strsql);
            //将关系保存到关系表 STAT_RPTUNITS_PERIODS_R 的Stat_RptCatalog 的 表样名称应当结合Cid来确定 cid 与表样名称的一一对应关系在Stat_RptCatalog中维持
            strsql = @"  INSERT INTO Stat_RptUnits_Periods_R (Uid,Pid,NodeId)
                    SELECT  DISTINCT Stat_RptUid_lastUid.uid,Stat_RptNodePeriods.Pid,Stat_RptUnits_Periods_R.NodeId FROM Stat_RptUnits_Periods_R 
                    INNER JOIN Stat_RptUid_lastUid ON Stat_RptUnits_Periods_R.uid=Stat_RptUid_lastUid.lastUid
                    left JOIN Stat_RptNodePeriods ON Stat_RptUnits_Periods_R.NodeId= Stat_RptNodePeriods.NodeId
                     WHERE Description IN (SELECT [name] FROM dbo.Stat_RptCatalog WHERE Cid='{0}')    and  Stat_RptUid_lastUid.Uid not in ( SELECT uid FROM stat_rptcompareunit )   ";
            // Each new unit is linked, under the old link's NodeId, to every period of that node
            // whose Description matches a Stat_RptCatalog name for Cid.
            strsql = string.Format(strsql, Cid);
            DataSource.ExecuteNonQuery(strsql);
            // Rebuilds Dmcod's links to Pid from OldDmcod's links. The delete runs first so that
            // reruns do not pile up duplicate rows; one row is then inserted per old link, keeping
            // that link's NodeId.
            strsql = @"  delete Stat_RptUnits_Periods_R where pid='{0}' and uid ='{1}'
                    INSERT INTO Stat_RptUnits_Periods_R (Uid,Pid,NodeId)
                     SELECT '{1}','{0}',Stat_RptUnits_Periods_R.NodeId FROM Stat_RptUnits_Periods_R 
                    where Stat_RptUnits_Periods_R.Uid  ='{2}' ";
            strsql = string.Format(strsql, Pid, Dmcod, OldDmcod);
            DataSource.ExecuteNonQuery(strsql);
            //将上报关系复制到当前时期 先根据comCid 删除上报对应的数据
            strsql = @" delete from Stat_RptUnitSubmit where Uid  in ( SELECT stat_rptcompareunit.uid FROM stat_rptcompareunit INNER JOIN Stat_RptUid_lastUid S ON STat_rptUnitsubmit.submitUid=S.lastUid where stat_rptcompareunit.cid='{0}' ) 
                    INSERT INTO Stat_RptUnitSubmit(Uid,submitUid,submitLevel,Cid,Gid,Tid,State)
                    SELECT Stat_RptUid_lastUid.Uid,S.Uid,Stat_rptUnitsubmit.submitLevel,Stat_RptCompareTemplates.Cid,Stat_RptCompareTemplates.Gid,Stat_RptCompareTemplates.Tid,'1' 
                    FROM Stat_rptUnitsubmit 
                    INNER JOIN Stat_RptUid_lastUid ON STat_rptUnitsubmit.Uid=Stat_RptUid_lastUid.lastUid
                    INNER JOIN Stat_RptUid_lastUid S ON STat_rptUnitsubmit.submitUid=S.lastUid
                    INNER JOIN Stat_RptCompareTemplates ON Stat_rptUnitsubmit.Tid=Stat_RptCompareTemplates.lastTid
                    AND Stat_rptUnitsubmit.Gid=Stat_RptCompareTemplates.lastGid AND Stat_rptUnitsubmit.Cid=Stat_RptCompareTemplates.lastCid
                    WHERE Stat_RptCompareTemplates.Cid='{0}'  ";
            // Submission rows are remapped on both sides, unit and submitUid, through the id map.
            // Template, group and catalog are remapped through Stat_RptCompareTemplates, and every
            // new row starts with State '1'. The delete beforehand clears existing submit rows of
            // compare units for Cid.
            strsql = string.Format(strsql, Cid);
            DataSource.ExecuteNonQuery(strsql);
            strsql = @"INSERT INTO stat_rptUnitRptrelate(Uid,Cid,Gid,Tid,orderId)
                    SELECT Stat_RptUid_lastUid.Uid,Stat_RptCompareTemplates.Cid,Stat_RptCompareTemplates.Gid,Stat_RptCompareTemplates.Tid,orderId FROM stat_rptUnitRptrelate 
                    INNER JOIN Stat_RptUid_lastUid ON stat_rptUnitRptrelate.Uid=Stat_RptUid_lastUid.lastUid
                    INNER JOIN Stat_RptCompareTemplates ON stat_rptUnitRptrelate.Tid=Stat_RptCompareTemplates.lastTid
                    AND stat_rptUnitRptrelate.Gid=Stat_RptCompareTemplates.lastGid AND stat_rptUnitRptrelate.Cid=Stat_RptCompareTemplates.lastCid
                    WHERE Stat_RptCompareTemplates.Cid='{0}' and  Stat_RptUid_lastUid.Uid not in ( SELECT uid FROM stat_rptcompareunit ) ";
            // Template relations are copied only for newly created units. They keep orderId and
            // translate template ids the same way as the submission rows.
            strsql = string.Format(strsql, Cid);
            DataSource.ExecuteNonQuery(strsql);
            //将上报范围复制到当前时期
            strsql = @"INSERT INTO stat_rptUnitRel(Uid,RelB00,isIncludeChild)
                    SELECT Stat_RptUid_lastUid.Uid,RelB00,isIncludeChild FROM stat_rptUnitRel
                    INNER JOIN Stat_RptUid_lastUid ON stat_rptUnitRel.Uid=Stat_RptUid_lastUid.lastUid  where   Stat_RptUid_lastUid.Uid not in ( SELECT uid FROM stat_rptcompareunit ) ";
            // Report range rows, RelB00 and isIncludeChild, are copied unchanged to each new unit.
            DataSource.ExecuteNonQuery(strsql);
            //建立新老对应关系表
            strsql = @" insert into stat_rptcompareunit select '" + Pid + "','" + Cid + "',uid,'" + OldPid + "','" + OldCid + "',lastuid from Stat_RptUid_lastUid  where   Stat_RptUid_lastUid.Uid not in ( SELECT uid FROM stat_rptcompareunit ) ";
            // Recording the new-to-old pairs has to come last: it adds the new uids to
            // stat_rptcompareunit, and every earlier step filters those uids out.
            DataSource.ExecuteNonQuery(strsql);
            //删除临时表
            strsql = @"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Stat_RptUid_lastUid]') AND type in (N'U'))
                            BEGIN
                                DROP TABLE [dbo].[Stat_RptUid_lastUid]
                            END
                            ";
            // The map table is dropped only when every step above succeeds. A table left over from
            // an earlier run is replaced by the drop-and-create at the start of the next run.
            DataSource.ExecuteNonQuery(strsql);
        }
        /// <summary>
        /// Returns the current period's top unit for the node, creating one when none exists. An
        /// existing dmparentlev 0 unit linked to Pid is returned as it is. Otherwise a new unit is
        /// cloned and wired up; on any failure the method returns "false" with the message already
        /// placed in form.Ctx.
        /// </summary>
        private string GetDmcodByPid(string NodeID, string Pid, string OldPid, string Cid, string OldCid, string SystemId, ActionForm form, string OldDmcod)
        {
            string dmcod = "";
            string strsql = " select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + NodeID + "' and Pid = '" + Pid + "') and h.dmparentlev=0";
            DataTable dt1 = DataSource.ExecuteQuery(strsql);
            if (dt1.Rows.Count > 0)
            {
                dmcod = dt1.Rows[0][0].ToString();
            }
            else
            {
                try
                {
                    // The new id is generated by the database, so it already has uniqueidentifier
                    // form for the string-built statements that follow.
                    strsql = "select newid()";
                    dmcod = string.Concat(DataSource.ExecuteScalar(strsql));
                    strsql = @"insert into Stat_RptUnits(Uid,name,rptName,tel,USpell,UnitCode,address,RelMan,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GKDmcod,UnitType,MobileTel,Email,Uorder,relleader) 
                        select top 1 '{0}',name,rptName,tel,USpell,UnitCode,address,RelMan,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GKDmcod,UnitType,MobileTel,Email,Uorder,relleader from Stat_RptNodePeriods a inner join Stat_RptUnits_Periods_R b on a.pid=b.pid 
                        inner join Stat_RptUnits_Hiber c on b.uid=c.dmcod inner join Stat_RptUnits d on b.uid=d.uid where a.systemid='{1}' and a.nodeid='{2}' and dmparentlev=0";
                    // Attributes are copied from one dmparentlev 0 unit linked to any period of
                    // this system and node. TOP 1 has no ORDER BY, so the database decides which
                    // unit that is.
                    strsql = string.Format(strsql, dmcod, SystemId, NodeID);
                    DataSource.ExecuteNonQuery(strsql);
                    strsql = " INSERT  INTO Stat_RptUnits_Periods_R ( Pid, Uid, NodeId )" + " VALUES  ('{0}'"
                        + ",'{1}', '{2}')";
                    strsql = string.Format(strsql, Pid, dmcod, NodeID);
                    DataSource.ExecuteNonQuery(strsql);
                    //插入上下级关系
                    strsql = "insert into Stat_RptUnits_Hiber(dmcod, dmparentcod, dmparentlev) values('" + dmcod + "','{00000000-0000-0000-0000-000000000000}','0')";
                    DataSource.ExecuteNonQuery(strsql);
                    strsql = @" INSERT  INTO stat_rptUnitRptrelate ( uid, cid, gid, tid )
                         SELECT  '{0}',cg.cid,t.gid,t.tid
                         FROM    stat_rptTemplates t INNER JOIN ( SELECT g.gid,CR.cid
                         FROM   dbo.Stat_RptGroups g INNER JOIN ( SELECT gid,cid
                         FROM   dbo.Stat_RptGroupsCatalog_R WHERE  cid IN (
                         SELECT  cid FROM    dbo.Stat_RptPeriodsCatalog_R
                         WHERE   pid = '{1}' )) CR ON g.gid = CR.gid
                         WHERE  ( grptype = '2' OR grpType = '3')) CG ON CG.gid = t.gid
                         where t.tid in ( select Stat_RptCompareTemplates.tid from Stat_RptCompareTemplates inner join stat_rptUnitRptrelate ON stat_rptUnitRptrelate.Tid=Stat_RptCompareTemplates.lastTid where uid='{2}')";
                    // Gives the new unit the templates of Pid's catalogs that sit in groups of
                    // type 2 or 3. Only templates that Stat_RptCompareTemplates maps from a
                    // template OldDmcod was related to are included.
                    strsql = string.Format(strsql, dmcod, Pid, OldDmcod);
                    DataSource.ExecuteNonQuery(strsql);
                    //将上报范围复制到当前时期
                    strsql = @"INSERT INTO stat_rptUnitRel(Uid,RelB00,isIncludeChild)
                    SELECT '{0}',RelB00,isIncludeChild FROM stat_rptUnitRel
                    where stat_rptUnitRel.Uid='{1}' ";
                    strsql = string.Format(strsql, dmcod, OldDmcod);
                    DataSource.ExecuteNonQuery(strsql);
                    // Records the new unit paired with OldDmcod for the Pid/Cid and OldPid/OldCid
                    // pair, deleting any identical earlier pairing first.
                    strsql = @" delete  stat_rptcompareunit where uid='{0}' and lastuid='{1}'   
                      insert into stat_rptcompareunit select '" + Pid + "','" + Cid + "','{0}','" + OldPid + "','" + OldCid + "','{1}' ";
                    strsql = string.Format(strsql, dmcod, OldDmcod);
                    DataSource.ExecuteNonQuery(strsql);
                }
                catch (System.Exception ex) {
                    // Cleanup removes only the Stat_RptUnits row for dmcod and resets the map
                    // table. Execute reads the returned "false" as a signal to stop.
                    strsql = "DELETE  FROM STAT_RPTUNITS WHERE uid ='{0}'";
                    strsql = string.Format(strsql, dmcod);
                    DataSource.ExecuteNonQuery(strsql);
                    strsql = @"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Stat_RptUid_lastUid]') AND type in (N'U'))
                            BEGIN
                                DROP TABLE [dbo].[Stat_RptUid_lastUid]
                            END
                            CREATE TABLE Stat_RptUid_lastUid(
	                            [Uid] [uniqueidentifier] NOT NULL,
	                            [lastUid]  [uniqueidentifier] NOT NULL
                            )
                            ";
                    DataSource.ExecuteNonQuery(strsql);
                    form.Ctx.Put("result", "版本不对应，出现异常，请联系管理员!");
                    dmcod = "false";
                }
            }
            return dmcod;
        }
        /// <summary>
        /// Chooses the source catalog from Cid's first compare template, ordered by group cmpodr
        /// and then template cmpodr.
        /// </summary>
        private string GetLastCidByCid(string Cid)
        {
            string lastCid = "";
            string strsql = @"select  TOP 1 lastcid  from Stat_RptCompareTemplates 
                        INNER JOIN dbo.Stat_RptGroups ON dbo.Stat_RptCompareTemplates.Gid = dbo.Stat_RptGroups.Gid
                        INNER JOIN dbo.Stat_RptTemplates ON dbo.Stat_RptCompareTemplates.Tid=dbo.Stat_RptTemplates.Tid
                        where cid='{0}' ORDER BY Stat_RptGroups.cmpodr,dbo.Stat_RptTemplates.cmpodr ";
            strsql = string.Format(strsql, Cid);
            lastCid = string.Concat(DataSource.ExecuteScalar(strsql));
            return lastCid;
        }
        /// <summary>
        /// Runs the same top-unit query as GetDmcodByPid, but only reads; it never creates a unit.
        /// </summary>
        private string GetDmcodByOldPid(string NodeID, string Pid)
        {
            string dmcod = "";
            string strsql = " select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + NodeID + "' and Pid = '" + Pid + "') and h.dmparentlev=0";
            dmcod = string.Concat(DataSource.ExecuteScalar(strsql));
            return dmcod;
        }
        /// <summary>
        /// TOP 1 has no ORDER BY, so a period linked to several catalogs returns one of them.
        /// </summary>
        private string GetCidByPid(string Pid)
        {
            string cid = "";
            string ssql = "select top 1 Cid from Stat_RptPeriodsCatalog_R where Pid='" + Pid + "'";
            cid = string.Concat(DataSource.ExecuteScalar(ssql));
            return cid;
        }
        /// <summary>
        /// Reads the node's recorded period from STAT_RPTNODESTATE, which Execute treats as the
        /// previous period.
        /// </summary>
        private string GetOldPid(string SystemId, string NodeId)
        {
            string pid = "";
            string ssql = "select top 1 pid from STAT_RPTNODESTATE where systemid='" + SystemId + "' and  nodeid='" + NodeId + "'";
            pid = string.Concat(DataSource.ExecuteScalar(ssql));
            return pid;
        }
        /// <summary>
        /// The latest period is the node's Stat_RptNodePeriods row with the highest orderID.
        /// </summary>
        private string GetPid(string SystemId, string NodeId)
        {
            string pid = "";
            string ssql = "select top 1 pid from Stat_RptNodePeriods where systemid='" + SystemId + "' and  nodeid='" + NodeId + "' order by orderID desc ";
            pid = string.Concat(DataSource.ExecuteScalar(ssql));
            return pid;
        }
        /// <summary>
        /// Maps a system id to its node relation table name; any id not listed falls back to
        /// z_nodetree.
        /// </summary>
        private string getnodetablename(string systemid)
        {
            string responsetable = "";
            if (systemid == "2015")
            {
                responsetable = "z_node_partystat_r";
            }
            else if (systemid == "5010")
            {
                responsetable = "z_node_zzbstat_r";
            }
            else if (systemid == "3000" || systemid == "3001" || systemid == "3002" || systemid == "3003")
            {
                responsetable = "z_node_gbjdstat_r";
            }
            else
            {
                responsetable = "z_nodetree";
            }
            return responsetable;
        }
    }
}
