/*
 * Copies every report group of the catalog named by lastcid, with its templates and their
 * dependent settings, into the catalog named by cid. Under a static lock it clears three scratch
 * mapping tables and fills them with source-to-new ids: Stat_RptCiteGid for groups,
 * Stat_RptCiteTid for templates and Stat_RptCitePostilFile for postil style files. A chain of
 * INSERT…SELECT statements then joins each dependent table to these maps and writes copies under
 * the new ids. After that, four helper methods rewrite old template and catalog ids that are
 * embedded in the copied text. If any step throws, the rows keyed by the new ids are deleted, and
 * the result and error text go to the view through form.Ctx.
 */
using System;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;

using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using NVelocity.Context;
using System.Data.Common;
using SolraDex.BAP.Util;
namespace SolraDex.Stat.Web.DingZhi
{
    class CopyGroupAction : Action
    {
        /// <summary>
        /// Static, so it is shared by every request in this process; it serializes copies because
        /// all of them read and write the same three scratch tables.
        /// </summary>
        internal static readonly object copyLock = new object();
        public CopyGroupAction()
        {
            
        }
        /// <summary>
        /// Reads cid (target) and lastcid (source) and runs the whole copy synchronously. It sets
        /// form.Ctx "result" and, on failure, "exception", then always returns the "success"
        /// forward.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string lastCid ="";
            string cid="";
            string reCode="";
            string icmSql="";
            // Quotes are doubled so the ids can be spliced into SQL literals. A missing parameter
            // is null, passes through EscapeSql as null and concatenates as an empty string.
            if(request["cid"]!="")
                cid=EscapeSql(request["cid"]);
            if (request["lastcid"] != "")
                lastCid = EscapeSql(request["lastcid"]);
            lock (copyLock)
            {
            // The maps must be empty before they are filled, or rows left from an earlier copy
            // would join into this one and be duplicated under the new catalog.
            delCite();//每次复制之前清空临时表
            string sql="select * from Stat_RptGroupsCatalog_R where cid = '"+cid+"'";
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            // The copy runs only when the target catalog already has at least one row in
            // Stat_RptGroupsCatalog_R. Otherwise nothing is copied and no "result" is put into the
            // context.
            if (dt1.Rows.Count > 0)
            {//判断新编制年份是否已经有报表
                //插入组的临时关系表，将组标识与新生成的组标识做映射
                try
                {
                     // newid() gives each source group its own fresh id. For example, 3 groups
                     // under lastCid produce 3 (gid, newGid) rows, and every later join reads this
                     // pairing.
                     icmSql = "insert into [Stat_RptCiteGid] select gid,newid() as newGid from Stat_RptGroupsCatalog_R where cid ='" + lastCid + "'";
                    DataSource.ExecuteNonQuery(icmSql);
                    icmSql = "select * from Stat_RptCiteGid";
                    DataTable dt = DataSource.ExecuteQuery(icmSql);
                    //插入模板的临时关系表
                    if (dt.Rows.Count > 0)
                    {
                        // Each template of a source group gets its own newTid and carries its
                        // group's newGid through the join, so copied templates land in the copied
                        // groups.
                        icmSql = "insert into [Stat_RptCiteTid](tid,gid,newtid,newgid)  select tid,stat_rptTemplates.gid as gid,newid() as newTid ,g.newgid as newGid from stat_rptTemplates inner join [Stat_RptCiteGid] G on g.gid=stat_rptTemplates.gid where stat_rptTemplates.gid in (select gid from Stat_RptGroupsCatalog_R where cid ='" + lastCid + "')";
                        DataSource.ExecuteNonQuery(icmSql);
                        // Maps every stylefile in Stat_RptCellPostil to a fresh id. The later
                        // postil and header inserts join this map with Stat_RptCiteTid to use only
                        // the files of copied templates.
                        icmSql = "insert into Stat_RptCitePostilFile select stylefile,newid() as newfileid from Stat_RptCellPostil";
                        DataSource.ExecuteNonQuery(icmSql);
                        string ss = "select * from Stat_RptCiteTid";
                        DataTable dt2 = DataSource.ExecuteQuery(ss);
                        if (dt2.Rows.Count > 0)
                        {
                            // Group rows must exist before the catalog link and the cover inserts
                            // below, because both find the new groups through stat_rptgroups.
                            icmSql = "insert into stat_rptgroups(gid,name,description,grptype,cmpodr) select C.newGid,G.name,g.description,g.grptype,g.cmpodr from Stat_RptCiteGid C inner join stat_rptgroups G on c.gid = g.gid";
                            DataSource.ExecuteNonQuery(icmSql);

                            // Links each new group to the target catalog with a fresh rid.
                            icmSql = "insert into Stat_RptGroupsCatalog_R select newid() as rid,'" + cid + "',newgid from [Stat_RptCiteGid]";
                            DataSource.ExecuteNonQuery(icmSql);

                            // sqlview is copied verbatim with the old ids still in it;
                            // changeSqlview rewrites it after all inserts are done.
                            icmSql = "insert into stat_rpttemplates(gid,tid,name,createdate,updatedate,description,crtdatatyp,compt,cmpodr,joinid,prnstate,sqlview) select c.newgid,c.newtid,t.name,t.createdate,t.updatedate,t.description,t.crtdatatyp,t.compt,t.cmpodr,t.joinid,t.prnstate,t.sqlview from Stat_RptCiteTid C inner join stat_rpttemplates T on T.tid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            // A template file is keyed by its template's id, since the source is
                            // matched on fileid = old tid. The copy therefore uses newtid for both
                            // fileid and filename.
                            icmSql = "insert into Stat_RptTemplate_Files(fileid,filename,filecelldata) select c.newtid,c.newtid,f.filecelldata from Stat_RptCiteTid C inner join Stat_RptTemplate_Files F on F.fileid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            icmSql = @"insert into stat_rptareadfnedit select c.newtid,F.RelRid,F.Caption,F.ShId,F.AbsRow,F.AbsCol,F.RelRow,F.RelCol,F.RowNum,F.ColNum,F.orderId
                                    from Stat_RptCiteTid C inner join stat_rptareadfnedit F on F.tid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            // Uses the same keying as the template files: the description
                            // document's fileid and filename both become the new template id.
                            icmSql = "insert into Stat_RptTemplateDsc_Files(fileid,filename,filedocdata) select c.newtid,c.newtid,f.filedocdata from Stat_RptCiteTid C inner join Stat_RptTemplateDsc_Files F on F.fileid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            icmSql = "insert into stat_rptareadfn(tid,relrid,shid,titleabsrow,titleabscol,absrow,abscol,relrow,relcol,rownum,colnum,extendtype,orderid) select c.newtid,d.relrid,d.shid,d.titleabsrow,d.titleabscol,d.absrow,d.abscol,d.relrow,d.relcol,d.rownum,d.colnum,d.extendtype,d.orderid from Stat_RptCiteTid C inner join stat_rptareadfn D on D.tid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            icmSql = "insert into stat_rptrcdfn(tid,relrid,rowid,colid,joinstr,cdtstr,sqldesc,crtcdt,othercdt,FldTjFnt,FldTjFntDsc,sqltyp,joinid,issql) select c.newtid,r.relrid,r.rowid,r.colid,r.joinstr,r.cdtstr,r.sqldesc,r.crtcdt,r.othercdt,r.FldTjFnt,r.FldTjFntDsc,r.sqltyp,r.joinid,r.issql from Stat_RptCiteTid C inner join stat_rptrcdfn r on r.tid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            icmSql = "insert into stat_rptcellstate select c.newtid,r.relrid,r.rowid,r.colid,r.iswrite,r.val from Stat_RptCiteTid C inner join stat_rptcellstate r on r.tid = C.tid";
                            DataSource.ExecuteNonQuery(icmSql);

                            // Builds the cover title by putting the target year in place of the
                            // source year. convert(nvarchar(4), starttime, 120) yields the 4-digit
                            // year. With a target start in 2024, a source start in 2023 and the
                            // group name "2023年综合报表", title1 becomes "2024年综合报表". time1 and time2
                            // come from the target catalog; unit1, cmttime and secret come from
                            // the source group's cover, found through Stat_RptCiteGid.gid.
                            icmSql = @"insert into Stat_RptCoverDfn(cid,gid,title1,unit1,time1,time2,cmttime,secret) select  '" + cid + "',g.gid,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + cid + "')+'年'+replace(g.name,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + lastCid + "')+'年',''),Stat_RptCoverDfn.unit1, (select starttime from stat_rptcatalog where cid='" + cid + "'),(select endtime from stat_rptcatalog where cid='" + cid + "'),Stat_RptCoverDfn.cmttime,Stat_RptCoverDfn.secret from "+
                             " Stat_RptGroupsCatalog_R r inner join stat_rptgroups g on r.gid=g.gid inner join Stat_RptCiteGid on Stat_RptCiteGid.newGid=g.gid "+
                             " inner join Stat_RptCoverDfn on Stat_RptCiteGid.gid=Stat_RptCoverDfn.gid where r.cid='" + cid + "'"; 
                            DataSource.ExecuteNonQuery(icmSql);
                            // The description cover uses the same title with '说明' appended. An
                            // exception here is caught locally, so it neither stops the copy nor
                            // triggers the deletions in the outer catch.
                            try
                            {
                                icmSql = @"insert into [dbo].[Stat_RptDscCoverDfn] (cid,gid,title1,unit1,time1,time2,cmttime,secret) select  '" + cid + "',g.gid,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + cid + "')+'年'+replace(g.name,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + lastCid + "')+'年','')+'说明',Stat_RptCoverDfn.unit1, (select starttime from stat_rptcatalog where cid='" + cid + "'),(select endtime from stat_rptcatalog where cid='" + cid + "'),Stat_RptCoverDfn.cmttime,Stat_RptCoverDfn.secret from " +
                                         " Stat_RptGroupsCatalog_R r inner join stat_rptgroups g on r.gid=g.gid inner join Stat_RptCiteGid on Stat_RptCiteGid.newGid=g.gid " +
                                         " inner join Stat_RptCoverDfn on Stat_RptCiteGid.gid=Stat_RptCoverDfn.gid where r.cid='" + cid + "'";
                                DataSource.ExecuteNonQuery(icmSql);
                            }
                            catch (Exception e)
                            {
                                string ess = e.Message;
                            }

                            // Each cell SQL row gets a fresh id and the new template id. Its sql5
                            // text still names old ids until changeSql5 runs.
                            icmSql = "insert into Stat_RptCellSQL(id,tid,relrid,rowid,colid,sql,sql1,sql2,sql3,sql4,sql5) select newid() as newid,g.newtid,c.relrid,c.rowid,c.colid,c.sql,c.sql1,c.sql2,c.sql3,c.sql4,c.sql5 from Stat_RptCellSQL C inner join [Stat_RptCitetid] G on g.tid=c.tid ";
                            DataSource.ExecuteNonQuery(icmSql);

                            //复制模板的批注与批注文件
                            icmSql = "select * from Stat_RptCitePostilFile";
                            // dt is reused. When no postil files were mapped, both postil inserts
                            // are skipped.
                            dt = DataSource.ExecuteQuery(icmSql);
                            if (dt.Rows.Count > 0)
                            {
                                // Each postil cell points at the new file id that the map pairs
                                // with its original style file.
                                icmSql = "insert into Stat_RptCellPostil(tid,relrid,rowid,colid,stylefile) select g.newtid,p.relrid,p.rowid,p.colid,c.newfileid from Stat_RptCellPostil p inner join [Stat_RptCitetid] G on g.tid=p.tid inner join Stat_RptCitePostilFile c on p.stylefile=c.fileid";
                                DataSource.ExecuteNonQuery(icmSql);
                                // The joins through Stat_RptCellPostil and Stat_RptCitetid keep
                                // only files used by copied templates. Each copy's filename is set
                                // to its new file id.
                                icmSql = "insert into Stat_RptPostil_Files(fileid,filename,filecelldata) select c.newfileid,c.newfileid,f.filecelldata from Stat_RptPostil_Files f inner join Stat_RptCitePostilFile c on f.fileid=c.fileid inner join Stat_RptCellPostil l on l.stylefile=c.fileid inner join Stat_RptCitetid d on l.tid=d.tid";
                                DataSource.ExecuteNonQuery(icmSql);
                            }

                            //复制模板审核条件
                            icmSql = "insert into Stat_RptCheckCdt(tid,checktype,checkscope,checkcdt,checkdsc) select c.newtid,t.checktype,t.checkscope,t.checkcdt,t.checkdsc from Stat_RptCheckCdt t inner join Stat_RptCitetid c on t.tid=c.tid";
                            // checkcdt is copied unchanged; changeCheckCdt swaps the template ids
                            // inside it afterwards.
                            DataSource.ExecuteNonQuery(icmSql);

                            //复制审核公式
                            icmSql = "insert into Stat_RptCheckPoint(Tid,id,SqlStr,SqlName,SqlDesc,hasError,orderId) select c.newtid,t.id,t.SqlStr,t.SqlName,t.SqlDesc,t.hasError,t.orderId from Stat_RptCheckPoint t inner join Stat_RptCitetid c on t.tid=c.tid";
                            // The check point ids are kept as they are. This is why
                            // changeCheckPoint identifies a row by id together with the new Tid.
                            DataSource.ExecuteNonQuery(icmSql);

                            //复制模板表头相关设置
                            icmSql = "insert into Stat_RptTemplatesExpDfn(tid,OrderId,name,[description],stylefile,StartRow,TotalRowId,TotalColId,CountCol,flag,dataSrc)" +
                                     "   select g.newtid,p.OrderId,p.name,p.[description],c.newfileid,p.StartRow,p.TotalRowId,p.TotalColId,p.CountCol,p.flag,p.dataSrc from Stat_RptTemplatesExpDfn p" +
                                     "   inner join [Stat_RptCitetid] G on g.tid=p.tid" +
                                     "  inner join Stat_RptCitePostilFile c on p.stylefile=c.fileid ";
                            // The inner join on Stat_RptCitePostilFile copies only header rows
                            // whose stylefile appears in the postil file map; stylefile is
                            // replaced by the mapped new id.
                            DataSource.ExecuteNonQuery(icmSql);

                            // {0} is the target cid and {1} the source lastCid. The delete first
                            // removes pairings already recorded under this target for the same
                            // source group and template ids, so repeating a copy into the same
                            // catalog leaves one new-to-old row per template.
                            icmSql = @"DELETE Stat_RptCompareTemplates WHERE lastGid IN(SELECT Gid FROM Stat_RptCiteTid) AND lastTid IN (SELECT Tid FROM Stat_RptCiteTid) AND cid='{0}'
                            INSERT INTO Stat_RptCompareTemplates(Cid,Gid,Tid,lastCid,lastGid,lastTid)
                            SELECT '{0}',newGid,newTid,'{1}',Gid,Tid  FROM Stat_RptCiteTid";
                            icmSql = string.Format(icmSql, cid, lastCid);
                            DataSource.ExecuteNonQuery(icmSql);


                            #region 目录树模板序列配置保存

                            // Removes any configuration already stored under the new template ids,
                            // then copies each source template's TidDsc under the target cid and
                            // its new tid.
                            icmSql = @"DELETE FROM Stat_RptCatalogCfg WHERE tid in (SELECT DISTINCT newTid FROM Stat_RptCitetid) "
                                 + "  INSERT INTO Stat_RptCatalogCfg  (   cid,tid,   TidDsc  ) "
                                 + "  SELECT '" + cid + "',newTid,TidDsc FROM   stat_rptcatalogCfg "
                                 + " INNER JOIN Stat_RptCitetid ON dbo.Stat_RptCatalogCfg.Tid = dbo.Stat_RptCiteTid.Tid";

                            DataSource.ExecuteNonQuery(icmSql);
                            #endregion

                            #region 模板比较公式

                            // Only Tid is remapped and each row gets a new ID; CmpTid and the
                            // other Cmp columns are copied as they are.
                            icmSql = @"DELETE FROM Stat_RptCellCmpSQL WHERE tid IN (SELECT DISTINCT newTid FROM Stat_RptCitetid ) "
                          + " INSERT INTO  Stat_RptCellCmpSQL(ID,Tid,RelRid,RowId,ColId,SQL,SQLDesc,CmpName,CmpTid,CmpRelRid,CmpRowId,CmpColId,nodeid) "
                          + "  SELECT NEWID(),newTid,RelRid,RowId,ColId,SQL,SQLDesc,CmpName,CmpTid,CmpRelRid,CmpRowId,CmpColId,nodeid FROM Stat_RptCellCmpSQL "
                          + "   INNER JOIN Stat_RptCitetid ON dbo.Stat_RptCellCmpSQL.Tid = dbo.Stat_RptCiteTid.Tid  ";
                            DataSource.ExecuteNonQuery(icmSql);
                            #endregion
                            //更换审核条件中的OP
                            changeCheckCdt();
                            //更换审核公式中对应的编码
                            changeCheckPoint(lastCid, cid);
                            //更换表头设置中的编码
                            changeSqlview(lastCid, cid);
                            // The four rewrite steps must follow the inserts, since they update
                            // rows keyed by new tids. An exception from any of them reaches the
                            // catch below and removes the new rows.
                            changeSql5(lastCid, cid);
                            // Set only when every step above has finished.
                            reCode = "成功";
                        }
                    }
                }
                catch (Exception e)
                {
                    //出现异常，则删除之
                    string del = "delete from Stat_RptTemplate_Files where fileid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptTemplateDsc_Files where fileid in (select newTid from Stat_RptCiteTid)"
                        + " delete from stat_rptareadfnedit where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from stat_rptareadfn where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from stat_rptrcdfn where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from stat_rptcellstate where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCellSQL where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptPostil_Files where fileid in (select newfileid from Stat_RptCitePostilFile)"
                        + " delete from Stat_RptCellPostil where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCheckCdt where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCheckPoint where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptTemplatesExpDfn where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCompareTemplates where Tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCatalogCfg where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCellCmpSQL where tid in (select newTid from Stat_RptCiteTid)"
                        + " delete from Stat_RptCoverDfn where gid in (select newGid from Stat_RptCiteGid)"
                        + " delete from stat_rpttemplates where tid in (select newTid from Stat_RptCiteTid)";
                    // Removes the dependent rows and templates keyed by the new template and file
                    // ids. The maps are still filled at this point, because delCite runs only at
                    // the start of a copy.
                    DataSource.ExecuteNonQuery(del);
                    // Catalog links and groups are deleted last, after the templates that belong
                    // to them.
                    del = "delete from Stat_RptGroupsCatalog_R where gid in (select newGid from Stat_RptCiteGid)"
                        + " delete from stat_rptgroups where gid in (select newGid from Stat_RptCiteGid)";
                    DataSource.ExecuteNonQuery(del);
                    reCode = "执行过程中出现异常";
                    string exception = e.Message;
                    // Appending "" turns a missing entry into an empty string, so the extra text
                    // is added only when it was set.
                    if (e.Data["errMessage"] + "" != "")
                    {
                        exception = exception + e.Data["errMessage"];
                    }
                    exception = System.Text.RegularExpressions.Regex.Replace(exception, "/r/n", "");               
                    // icmSql still holds the last statement built in Execute, because the rewrite
                    // helpers use their own locals. The view therefore gets the message followed
                    // by that SQL.
                    form.Ctx.Put("exception", exception+icmSql);
                }
                // The value is "成功", the error text, or empty when the source had no groups or no
                // templates.
                form.Ctx.Put("result", reCode);
            }
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote for a SQL literal, so ab'c becomes ab''c; null stays
            // null.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 更换审核条件中的OP
        /// </summary>
        private void changeCheckCdt()
        {
            string tid = "";
            string checktype = "";
            string checkscope = "";
            string checkcdt = "";
            string newCheckCdt = "";
            // citeDt is an in-memory old-to-new template map, searched once for each id found in a
            // condition.
            string sql = "select tid, newtid from Stat_RptCitetid";
            DataTable citeDt = DataSource.ExecuteQuery(sql);
            // Reads only the copied conditions, which are already stored under the new template
            // ids.
            sql = "select * from Stat_RptCheckCdt where tid in (select newtid from Stat_RptCitetid)";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    tid = dr["tid"].ToString();
                    checktype = dr["checktype"].ToString();
                    checkscope = dr["checkscope"].ToString();
                    checkcdt = dr["checkcdt"].ToString();
                    newCheckCdt = checkcdt;
                    if (string.IsNullOrEmpty(checkcdt))
                        continue;
                    //正则表达式匹配匹配：根据模板定义文件
                    MatchCollection ms = Regex.Matches(checkcdt, @"\w{8}\-\w{4}\-\w{4}\-\w{4}\-\w{12}");
                    foreach (Match m in ms)
                    {
                        string oldCheckTid = m.Value;
                        DataRow[] drArray = citeDt.Select(string.Format("tid = '{0}'", oldCheckTid));
                        // Tokens that are not in the map, such as templates outside this copy, are
                        // left unchanged.
                        if (drArray.Length == 0) continue;
                        string newCheckTid = drArray[0]["newtid"].ToString();
                        // newCheckCdt collects the replacements. With two old ids A then B, the
                        // first update writes A's replacement and the second writes both.
                        newCheckCdt = newCheckCdt.Replace(oldCheckTid, newCheckTid);
                        // The row is identified by tid, checktype and checkscope together.
                        sql = @"update Stat_RptCheckCdt set checkcdt='{0}' where tid ='{1}' and checktype='{2}' and checkscope = '{3}'";
                        sql = string.Format(sql, EscapeSql(newCheckCdt), EscapeSql(tid), EscapeSql(checktype), EscapeSql(checkscope));
                        DataSource.ExecuteNonQuery(sql);
                    }
                }
            }
        }
        /// <summary>
        /// For each copied template, rewrites its old tid and the source catalog id inside the
        /// SqlStr of its check points.
        /// </summary>
        private void changeCheckPoint(string sourceCid, string desCid)
        {
            string oldTid = "";
            string Tid = "";
            string sqlStr = "";
            string sql = "select * from Stat_RptCiteTid ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    oldTid = dr["tid"].ToString();
                    Tid = dr["newtid"].ToString();
                    sql = "select SqlStr,Id from Stat_RptCheckPoint where tid ='" + Tid + "'";
                    DataTable drCheckPoint = DataSource.ExecuteQuery(sql);
                    if (drCheckPoint.Rows.Count > 0)
                    {
                        foreach (DataRow dr1 in drCheckPoint.Rows)
                        {
                            sqlStr = dr1["SqlStr"].ToString();
                            // IndexOf > 0 means an occurrence at position 0 does not count. The
                            // text is rewritten only when the old id appears, in all-lower or
                            // all-upper case, after the first character.
                            if (sqlStr.IndexOf(oldTid.ToLower()) > 0 || sqlStr.IndexOf(oldTid.ToUpper()) > 0)
                            {
                                sqlStr = sqlStr.Replace(oldTid.ToLower(), Tid);
                                sqlStr = sqlStr.Replace(oldTid.ToUpper(), Tid);
                                // The catalog id is replaced only in rows that matched the
                                // template id; mixed-case forms of either id are left as they are.
                                sqlStr = sqlStr.Replace(sourceCid.ToLower(), desCid);
                                sqlStr = sqlStr.Replace(sourceCid.ToUpper(), desCid);
                                string sqlStr1 = sqlStr.Replace("'", "''");
                                if (sqlStr != "")
                                {
                                    string id = dr1["Id"].ToString();
                                    // Check point ids are copied unchanged from the source, so id
                                    // alone would also match the source row; Tid narrows the
                                    // update to the copy.
                                    sql = "update Stat_RptCheckPoint set SqlStr = '{0}' where id='{1}' and Tid='{2}'";
                                    sql = string.Format(sql, sqlStr1, id, Tid);
                                    DataSource.ExecuteNonQuery(sql);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更换表头设置中的编码
        /// </summary>
        /// <param name="sourceCid"></param>
        /// <param name="desCid"></param>
        private void changeSqlview(string sourceCid, string desCid)
        {
            string oldTid = "";
            string Tid = "";
            string sqlview = "";
            // dt1 is both the list of templates to walk and the lookup map used for the regex
            // matches below.
            string sql = "select * from Stat_RptCiteTid ";
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    oldTid = dr["tid"].ToString();
                    Tid = dr["newtid"].ToString();
                    sql = "select sqlview from stat_rpttemplates where tid ='" + Tid + "'";
                    sqlview = DataSource.ExecuteScalar(sql).ToString();
                    // The lower- and upper-case forms of the template's own id and of the source
                    // catalog id are swapped first.
                    sqlview = sqlview.Replace(oldTid.ToLower(), Tid);
                    sqlview = sqlview.Replace(oldTid.ToUpper(), Tid);
                    sqlview = sqlview.Replace(sourceCid.ToLower(), desCid);
                    sqlview = sqlview.Replace(sourceCid.ToUpper(), desCid);
                    // Any other id-shaped token that names a copied template is then replaced with
                    // that template's new id, so references between templates follow the copy.
                    MatchCollection ms = Regex.Matches(sqlview, @"\w{8}\-\w{4}\-\w{4}\-\w{4}\-\w{12}");
                    foreach (Match m in ms)
                    {
                        string oldtid = m.Value;
                        DataRow[] drArray = dt1.Select(string.Format("tid = '{0}'", oldtid));
                        if (drArray.Length == 0) continue;
                        string newtid = drArray[0]["newtid"].ToString();
                        sqlview = sqlview.Replace(oldtid, newtid);
                    }
                    string sqlview1 = sqlview.Replace("'", "''");
                    // Nothing is written or executed when sqlview ends up empty.
                    if (sqlview != "")
                    {
                        sql = "update stat_rpttemplates set sqlview = '{0}' where tid='{1}'";
                        sql = string.Format(sql, sqlview1, Tid);
                        DataSource.ExecuteNonQuery(sql);
                        // The rewritten view text is split on ';' and every non-empty piece is
                        // executed against the database, each on its own connection that the using
                        // blocks dispose.
                        string[] sqlStr1 = sqlview.Split(';');
                        for (int i = 0; i < sqlStr1.Length; i++)
                        {
                            if(string.IsNullOrEmpty(sqlStr1[i]))
                                continue;
                            try
                            {
                                using (SqlConnection cn = DataSource.getConnection())
                                using (SqlCommand cm = new SqlCommand())
                                {
                                    cm.Connection = cn;
                                    cm.CommandText = sqlStr1[i];
                                    cm.ExecuteNonQuery();
                                }
                            }
                            catch (Exception e)
                            {
                                // Rethrows to Execute's catch, so a failing statement deletes the
                                // whole copy.
                                throw e;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更换单元格SQL中的编码
        /// </summary>
        /// <param name="sourceCid"></param>
        /// <param name="desCid"></param>
        private void changeSql5(string sourceCid, string desCid)
        {
            string oldTid = "";
            string Tid = "";
            string sql5 = "";
            string sql = "select * from Stat_RptCiteTid ";
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    oldTid = dr["tid"].ToString();
                    Tid = dr["newtid"].ToString();
                    // The cell SQL rows already sit under the new template id, having been copied
                    // by Execute.
                    sql = "select sql5,ID from Stat_RptCellSQL where tid ='" + Tid + "'";
                    DataTable dt2 = DataSource.ExecuteQuery(sql);
                    if (dt2.Rows.Count > 0)
                    {
                        foreach (DataRow dr1 in dt2.Rows)
                        {
                            sql5 = dr1["sql5"].ToString();
                            // Uses the same rule as changeCheckPoint: a row is rewritten only when
                            // the old id appears after position 0.
                            if (sql5.IndexOf(oldTid.ToLower()) > 0 || sql5.IndexOf(oldTid.ToUpper()) > 0)
                            {
                                sql5 = sql5.Replace(oldTid.ToLower(), Tid);
                                sql5 = sql5.Replace(oldTid.ToUpper(), Tid);
                                sql5 = sql5.Replace(sourceCid.ToLower(), desCid);
                                sql5 = sql5.Replace(sourceCid.ToUpper(), desCid);
                                string sql6 = sql5.Replace("'", "''");
                                if (sql5 != "")
                                {
                                    string id = dr1["ID"].ToString();
                                    // Cell SQL rows received fresh ids when they were copied, so
                                    // ID alone identifies the copied row.
                                    sql = "update Stat_RptCellSQL set sql5 = '{0}' where id='{1}'";
                                    sql = string.Format(sql, sql6, id);
                                    DataSource.ExecuteNonQuery(sql);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 清空临时表
        /// </summary>
        private void delCite()
        {
            // The maps are cleared only here, at the start of the next copy, so after a copy they
            // still describe it.
            string sql = "delete from Stat_RptCiteGid";
            DataSource.ExecuteNonQuery(sql);
            sql = "delete from Stat_RptCiteTid";
            DataSource.ExecuteNonQuery(sql);
            sql = "delete from Stat_RptCitePostilFile";
            DataSource.ExecuteNonQuery(sql);
        }
    }
}
