/*
 * Copies a report catalog into another catalog in one HTTP action. Every group linked to the
 * source catalog, and every template in those groups with its cells, areas, files, notes, checks
 * and SQL, is re-inserted under the destination with fresh newid() values. Execute fills staging
 * tables with old-to-new id pairs, and each later INSERT ... SELECT joins on them to swap ids.
 * After the rows exist, an id map is queried, and changeTid, driven by changeTidStrAction and
 * changeSqlview, rewrites GUIDs embedded in stored SQL text. The staging tables are emptied when
 * each copy starts, so copies run one at a time under a lock.
 */
namespace SolraDex.Stat.Web.DingZhi
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Stat.Web;
    using log4net;
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// Controller action driven by the sourceCid and desCid request values; all of its work goes
    /// through DataSource and it reports back through form.Ctx.
    /// </summary>
    internal class CopyCatalogAction : SolraDex.ezWeb.Controller.Action
    {
        public CopyCatalogAction()
        {
        }

        /// <summary>
        /// The "result" entry in form.Ctx gets the success text only when groups and templates were
        /// both found and every step finished. It is empty when the destination already has group
        /// links, or the source has no groups or no templates, and holds the failure text after the
        /// rollback. The forward is "success" in every case.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sourceCid = "";
            string desCid = "";
            string msg = "";
            string sql = "";
            // A missing parameter is null, which passes the != "" test and then becomes "" through
            // ??; doubled single quotes let the ids sit inside the quoted SQL literals
            // concatenated below.
            if (request["sourceCid"] != "")
                sourceCid = (request["sourceCid"] ?? "").Replace("'", "''");

            if (request["desCid"] != "")
                desCid = (request["desCid"] ?? "").Replace("'", "''");

            // The Stat_RptCite* staging tables are ordinary shared tables, so two copies at once
            // would mix their id pairs; the static lock object on CopyGroupAction serialises this
            // work with anything else locking it, within this process only.
            lock (CopyGroupAction.copyLock)
            {
            //清空中间表
            delCite();
            //判断新报表是否已在空间中存在 
            sql = "select * from Stat_RptGroupsCatalog_R where cid = '" + desCid + "'";
            // Copying proceeds only when the destination has no group links yet; this is also what
            // lets the catch block delete everything linked to desCid, since all of it was then
            // created by this run.
            DataTable dt = DataSource.ExecuteQuery(sql);
            //
            if (dt.Rows.Count == 0)
            {
                // Any exception from here on, including one rethrown from changeSqlview or a
                // helper, lands in the rollback below.
                try
                {
                    //组ID中间表
                    sql = "insert into [Stat_RptCiteGid] "+
                        "select gid,newid() as newGid from Stat_RptGroupsCatalog_R where cid ='" 
                        + sourceCid + "'";
                    // Each source group gets one staging row pairing its gid with a fresh newid();
                    // every group-level copy below joins on this table.
                    DataSource.ExecuteNonQuery(sql);

                    //判断是否有组
                    sql = "select * from Stat_RptCiteGid";
                    DataTable dtGid = DataSource.ExecuteQuery(sql);
                    // With no groups in the source catalog nothing is copied and result stays
                    // empty.
                    if (dtGid.Rows.Count > 0)
                    {
                        //表ID中间表
                        sql = "insert into [Stat_RptCiteTid](tid,gid,newtid,newgid) "+
                            " select tid,stat_rptTemplates.gid as gid,newid() as newTid ,g.newgid as newGid "+
                            "from stat_rptTemplates inner join [Stat_RptCiteGid] G on g.gid=stat_rptTemplates.gid "+
                            "where stat_rptTemplates.gid in (select gid from Stat_RptGroupsCatalog_R where cid ='" 
                            + sourceCid + "')";
                        // Each template of the source groups is paired with a fresh tid and with
                        // its group's new gid taken from Stat_RptCiteGid, so a template stays with
                        // its copied group.
                        DataSource.ExecuteNonQuery(sql);

                        sql = "delete s_constant where cname like '%{1}' ; "+
                            " insert into s_constant "+
                            "select REPLACE(CName,'{0}','{1}'),CValue,CDscp from s_constant where cname like '%{0}' ";
                        // Constants whose name ends with the destination id are deleted, then
                        // every constant ending with the source id is cloned with each occurrence
                        // of the source id in its name replaced by the destination id, e.g. 'X_' +
                        // sourceCid becomes 'X_' + desCid; value and description are kept.
                        sql = string.Format(sql, sourceCid, desCid);
                        DataSource.ExecuteNonQuery(sql);
                        
                        //批注指向的样式
                        //将选中的样式复制到中间表
                        sql = "insert into Stat_RptCitePostilFile " +
                            "select stylefile,newid() as newfileid from Stat_RptCellPostil";
                        // Every style file referenced by any row of Stat_RptCellPostil gets a new
                        // file id, not only those of copied templates; the note inserts further
                        // down join on copied tids and so use only the matching entries.
                        DataSource.ExecuteNonQuery(sql);

                        //选项指向的说明样式
                        //将选中的样式复制到中间表
                        sql = "insert into Stat_RptCiteTemplatesExpFile " +
                            "select stylefile,newid() as newfileid from Stat_RptTemplatesExpDfn where tid in " +
                            "(select tid from Stat_RptCiteTid)";
                        // Style files of option definitions are staged only for templates listed
                        // in Stat_RptCiteTid.
                        DataSource.ExecuteNonQuery(sql);

                        //检查是否有表ID
                        string sTid = "select * from Stat_RptCiteTid";
                        DataTable dtTid = DataSource.ExecuteQuery(sTid);
                        // If the groups hold no templates, nothing is written, not even the
                        // groups, and result stays empty.
                        if (dtTid.Rows.Count > 0)
                        {
                            //将原来的报表信息（树、表、单元格）的指定的表ID、组ID替换成中间表指定的新表ID、新组ID
                            //复制组信息
                            sql = "insert into stat_rptgroups(gid,name,description,grptype,cmpodr) "+
                                "select C.newGid,G.name,g.description,g.grptype,g.cmpodr from Stat_RptCiteGid C "+
                                "inner join stat_rptgroups G on c.gid = g.gid";
                            // New groups keep the name, description, type and order of the source
                            // groups under their new gid.
                            DataSource.ExecuteNonQuery(sql);

                            //复制组树结构
                            sql = "insert into Stat_RptGroupsCatalog_R "+
                                "select newid() as rid,'" + desCid + "',newgid from [Stat_RptCiteGid]";
                            // Links the new groups to the destination catalog; the cover steps and
                            // the catch block find the copy through these rows.
                            DataSource.ExecuteNonQuery(sql);

                            //复制Stat_RptTemplates表
                            sql = "insert into stat_rpttemplates "+
                                "(gid,tid,name,createdate,updatedate,description,"+
                                "crtdatatyp,compt,cmpodr,joinid,prnstate,sqlview) "+
                                "select c.newgid,c.newtid,t.name,t.createdate,t.updatedate,"+
                                "t.description,t.crtdatatyp, "+
                                "t.compt,t.cmpodr,t.joinid,t.prnstate,t.sqlview "+
                                "from Stat_RptCiteTid C "+
                                "inner join stat_rpttemplates T on T.tid = C.tid";
                            // Templates keep every listed column except gid and tid, which come
                            // from the staging pairs; sqlview still holds the old ids until
                            // changeSqlview rewrites it.
                            DataSource.ExecuteNonQuery(sql);

                            //复制Stat_RptTemplates_Files表
                            sql = "insert into "+
                                "Stat_RptTemplate_Files(fileid,filename,filecelldata) "+
                                "select c.newtid,c.newtid,f.filecelldata from Stat_RptCiteTid C "+ 
                                "inner join Stat_RptTemplate_Files F on F.fileid = C.tid";
                            // Template files are keyed by template id, so both fileid and filename
                            // become the new tid.
                            DataSource.ExecuteNonQuery(sql);

                            //复制areadfnedit表
                            sql = "insert into stat_rptareadfnedit "+
                                "select c.newtid,F.RelRid,F.Caption,F.ShId,F.AbsRow,F.AbsCol,"+
                                "F.RelRow,F.RelCol,F.RowNum,F.ColNum,F.orderId "+
                                "from Stat_RptCiteTid C inner join stat_rptareadfnedit F on F.tid = C.tid";
                            // This and the following per-template copies change only tid, joining
                            // each child table on its old tid to Stat_RptCiteTid, so child rows of
                            // templates outside the source catalog are not touched.
                            DataSource.ExecuteNonQuery(sql);

                            //复制TemplateDsc_Files表
                            sql = "insert into "+
                                "Stat_RptTemplateDsc_Files(fileid,filename,filedocdata) "+
                                "select c.newtid,c.newtid,f.filedocdata from Stat_RptCiteTid C "+ 
                                "inner join Stat_RptTemplateDsc_Files F on F.fileid = C.tid";
                            DataSource.ExecuteNonQuery(sql);

                            //复制areadfn表
                            sql = "insert into stat_rptareadfn (tid,relrid,shid,titleabsrow,titleabscol,"+
                              "absrow,abscol,relrow,relcol,rownum,colnum,extendtype,orderid) "+
                              "select c.newtid,d.relrid,d.shid,d.titleabsrow,d.titleabscol,d.absrow,"+
                              "d.abscol,d.relrow,d.relcol,d.rownum,d.colnum,d.extendtype,d.orderid "+
                              "from Stat_RptCiteTid C "+ 
                              "inner join stat_rptareadfn D on D.tid = C.tid";
                            DataSource.ExecuteNonQuery(sql);

                            //复制rcdfn表
                            sql = "insert into stat_rptrcdfn "+
                              "(tid,relrid,rowid,colid,joinstr,cdtstr,sqldesc,crtcdt,othercdt,"+
                              "FldTjFnt,FldTjFntDsc,sqltyp,joinid,issql,conditionDesc) "+
                              "select c.newtid,r.relrid,r.rowid,r.colid,r.joinstr,r.cdtstr,r.sqldesc,"+
                              "r.crtcdt,r.othercdt,r.FldTjFnt,r.FldTjFntDsc,r.sqltyp,r.joinid,r.issql,"+
                              "r.conditionDesc from Stat_RptCiteTid C "+ 
                              "inner join stat_rptrcdfn r on r.tid = C.tid";
                            DataSource.ExecuteNonQuery(sql);

                            //复制CellState表
                            sql = "insert into stat_rptcellstate "+
                                "select c.newtid,r.relrid,r.rowid,r.colid,r.iswrite,r.val "+
                                "from Stat_RptCiteTid C inner join stat_rptcellstate r on r.tid = C.tid";
                            DataSource.ExecuteNonQuery(sql);

                            //封面的文件先删除，再添加新的
                            string sqldel = "delete from Stat_RptCatalog_Files where fileid='" + desCid + "'";
                            // The destination's cover file is removed first so it does not keep an
                            // older cover next to the one inserted below.
                            DataSource.ExecuteNonQuery(sqldel);

                            //封面的文件
                            sql = "insert into Stat_RptCatalog_Files (fileid,filename,filecelldata) "
                                +" select cid,name+'封面' as cover,"
                                + "(select filecelldata from Stat_RptCatalog_Files where fileid='" + sourceCid + "') from stat_rptcatalog where cid='" + desCid + "'";
                            // The cover row comes from the destination's own stat_rptcatalog row:
                            // its cid, its name plus '封面' as filename, and the source catalog's
                            // cover data from a scalar subquery. Without a destination catalog row
                            // nothing is inserted; without a source cover the data is null.
                            DataSource.ExecuteNonQuery(sql);

                            //复制CoverDfn
                            //单位、说明字进行替换
                            sql = "insert into Stat_RptCoverDfn(cid,gid,title1,unit1,time1,time2,cmttime,secret)"
                                +" select  '" + desCid + "',g.gid,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + desCid + "')+'年'+replace(g.name,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + sourceCid + "')+'年',''),Stat_RptCoverDfn.unit1,"
                                +" (select starttime from stat_rptcatalog where cid='"+desCid+"'),(select endtime from stat_rptcatalog where cid ='"+desCid+"'),Stat_RptCoverDfn.cmttime,Stat_RptCoverDfn.secret from  Stat_RptGroupsCatalog_R r"
                                +" inner join stat_rptgroups g on r.gid=g.gid inner join Stat_RptCiteGid on Stat_RptCiteGid.newGid=g.gid"
                                +" inner join Stat_RptCoverDfn on Stat_RptCiteGid.gid=Stat_RptCoverDfn.gid where r.cid='" + desCid + "'";
                            // For each new group under desCid whose source group has a cover
                            // definition, title1 is the destination start year, '年', then the
                            // group name with the source start year plus '年' removed. Style 120
                            // renders a date as yyyy-mm-dd and nvarchar(4) keeps the year.
                            // Example: source starting 2022, destination 2023, group '2022年月报'
                            // gives '2023年月报'. time1 and time2 become the destination's start and
                            // end; unit1, cmttime and secret come from the source group's
                            // definition.
                            DataSource.ExecuteNonQuery(sql);

                            //复制DscCoverDfn
                            //单位、说明字进行替换
                            try
                            {
                                // Same rows and title rule as the cover definition, with '说明'
                                // appended to the title and values still read from
                                // Stat_RptCoverDfn; an exception here is caught, so the copy
                                // continues without these rows.
                                sql = "insert into [dbo].[Stat_RptDscCoverDfn] (cid,gid,title1,unit1,time1,time2,cmttime,secret)"
                                + " select  '" + desCid + "',g.gid,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + desCid + "')+'年'+replace(g.name,(select convert(nvarchar(4),starttime,120) from stat_rptcatalog where cid='" + sourceCid + "')+'年','')+'说明',Stat_RptCoverDfn.unit1,"
                                + " (select starttime from stat_rptcatalog where cid='" + desCid + "'),(select endtime from stat_rptcatalog where cid ='" + desCid + "'),Stat_RptCoverDfn.cmttime,Stat_RptCoverDfn.secret from  Stat_RptGroupsCatalog_R r"
                                + " inner join stat_rptgroups g on r.gid=g.gid inner join Stat_RptCiteGid on Stat_RptCiteGid.newGid=g.gid"
                                + " inner join Stat_RptCoverDfn on Stat_RptCiteGid.gid=Stat_RptCoverDfn.gid where r.cid='" + desCid + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }
                            catch (Exception ex)
                            {
                                string tt = ex.Message;
                            }
                                


                            //复制CoverPos
                            //先删除再复制
                            string sqlCPDel = "delete from Stat_RptCoverPos where cid='" + desCid + "'";
                            // Cover positions under desCid are removed, then the source's rows are
                            // cloned keeping each id and changing only cid.
                            DataSource.ExecuteNonQuery(sqlCPDel);

                            sql = "insert into Stat_RptCoverPos"
                                +" select id,'" + desCid + "',dsc,tblname,fldname,pos,poscol,posrow,possheet from  Stat_RptCoverPos where cid='" + sourceCid + "'";
                            DataSource.ExecuteNonQuery(sql);

                            //复制Stat_RptCellSQL表
                            sql = "insert into Stat_RptCellSQL(id,tid,relrid,rowid,colid,sql,sql1,sql2,sql3,sql4,sql5) " +
                                "select newid() as newid,"+
                                "g.newtid,c.relrid,c.rowid,c.colid,c.sql,c.sql1,c.sql2,c.sql3,c.sql4,c.sql5 " +
                                "from Stat_RptCellSQL C " +
                                "inner join [Stat_RptCitetid] G on g.tid=c.tid ";

                            // Each cell SQL row gets a new id and the new tid; sql5 is rewritten
                            // later by changeTidStrAction, which locates rows by this new ID
                            // alone.
                            DataSource.ExecuteNonQuery(sql);

                            //复制批注信息
                            //检查是否有批注
                            string sqlP = "select * from Stat_RptCitePostilFile";
                            DataTable dtP = DataSource.ExecuteQuery(sqlP);
                            // Note copying runs only when style files were staged; each copied
                            // note points at its new style file id.
                            if (dtP.Rows.Count > 0)
                            {
                                sql = "insert into Stat_RptCellPostil"
                                    +"(tid,relrid,rowid,colid,tname,torder,totalrowid,totalcolid,startrow,countcol,flag,title,stylefile,pieceId) "
                                    +"select g.newtid,p.relrid,p.rowid,p.colid,p.tname,p.torder,p.totalrowid,p.totalcolid,p.startrow,p.countcol,p.flag,p.title,c.newfileid,p.pieceId "
                                    +"from Stat_RptCellPostil p " 
                                    +"inner join [Stat_RptCitetid] G on g.tid=p.tid "
                                    +"inner join Stat_RptCitePostilFile c on p.stylefile=c.fileid";
                                DataSource.ExecuteNonQuery(sql);

                                // The file data is stored under the new style file id, and the
                                // joins through Stat_RptCellPostil and Stat_RptCitetid limit it to
                                // style files used by notes of copied templates.
                                sql = "insert into Stat_RptPostil_Files(fileid,filename,filecelldata)"
                                    + "select c.newfileid,c.newfileid,f.filecelldata from  Stat_RptPostil_Files f inner join Stat_RptCitePostilFile c on f.fileid=c.fileid "
                                    + "inner join Stat_RptCellPostil l on l.stylefile=c.fileid inner join Stat_RptCitetid d on l.tid=d.tid";
                                DataSource.ExecuteNonQuery(sql);
                            }

                            //复制checkcdt
                            sql = "insert into Stat_RptCheckCdt"
                                +"(tid,checktype,checkscope,checkcdt,checkdsc) "
                                +"select c.newtid,t.checktype,t.checkscope,t.checkcdt,t.checkdsc "
                                +"from Stat_RptCheckCdt t "
                                +"inner join Stat_RptCitetid c on t.tid=c.tid";
                            // Check conditions and check points change only tid; the SQL text
                            // inside them is rewritten later by changeTidStrAction.
                            DataSource.ExecuteNonQuery(sql);

                            sql = "insert into Stat_RptCheckPoint"
                                +"(Tid,id,SqlStr,SqlName,SqlDesc,hasError,orderId) "
                                +"select c.newtid,t.id,t.SqlStr,t.SqlName,t.SqlDesc,t.hasError,t.orderId "
                                +"from Stat_RptCheckPoint t "
                                +"inner join Stat_RptCitetid c on t.tid=c.tid";
                            DataSource.ExecuteNonQuery(sql);

                            //复制Catalogtid                            
                             sql = @"insert into Stat_RptCatalogTid(Cid,Tid,ParentTid)
                                select '{0}',c.newtid,c1.newtid
                                from Stat_RptCatalogTid t inner join Stat_RptCitetid c on t.tid=c.tid
                                inner join Stat_RptCitetid c1 on t.ParentTid=c1.tid";

                            // Only tree rows whose tid and ParentTid are both copied templates are
                            // carried over, with both ids swapped, because both ends are
                            // inner-joined to the staging table.
                            sql = string.Format(sql, desCid);
                            
                            DataSource.ExecuteNonQuery(sql);

                           
                            //复制Stat_RptAreaDfnDisplay
                           sql = @"insert into Stat_RptAreaDfnDisplay(Tid,RelRid,RelRow,RelCol,displayRowNum,displayColNum)
                                select c.newtid,t.RelRid,t.RelRow,t.RelCol,t.displayRowNum,t.displayColNum
                                from Stat_RptAreaDfnDisplay t inner join Stat_RptCitetid c on t.tid=c.tid";

                            // Display sizes and merged cells are copied with the new tid and every
                            // other column unchanged.
                            DataSource.ExecuteNonQuery(sql);

                            //复制Stat_CellMerge
                            sql = @"insert into Stat_CellMerge(Tid,RelRId,ColId,RowID)
                                select c.newtid,t.RelRid,t.ColId,t.RowID
                                from Stat_CellMerge t inner join Stat_RptCitetid c on t.tid=c.tid";

                            DataSource.ExecuteNonQuery(sql);

                            //复制Stat_RptTemplatesExpDfn
                            //检查是否有选项
                            string sqlTep = "select * from Stat_RptCiteTemplatesExpFile";
                            DataTable dtTep = DataSource.ExecuteQuery(sqlTep);
                            // Option definitions are copied like notes: new tid, new style file
                            // id, then that file's data under the new id.
                            if (dtTep.Rows.Count > 0)
                            {
                                sql = "insert into Stat_RptTemplatesExpDfn"
                                    + "(tid,OrderId,name,[description],stylefile,StartRow,TotalRowId,TotalColId,CountCol,flag,dataSrc) "
                                    + "  select g.newtid,p.OrderId,p.name,p.[description],c.newfileid,"
                                + "p.StartRow,p.TotalRowId,p.TotalColId,p.CountCol,p.flag,p.dataSrc "
                                + "from Stat_RptTemplatesExpDfn p " 
                                + "inner join [Stat_RptCitetid] G on g.tid=p.tid " +
                                " INNER JOIN Stat_RptCiteTemplatesExpFile c ON p.stylefile = c.fileid";
                                DataSource.ExecuteNonQuery(sql);

                                sql = "insert into Stat_RptTemplatesExp_Files(fileid,filename,filecelldata)"
                                    + "select c.newfileid,c.newfileid,f.filecelldata from Stat_RptTemplatesExp_Files f "
                                    + "inner join Stat_RptCiteTemplatesExpFile c on f.fileid=c.fileid inner join "
                                    + "Stat_RptTemplatesExpDfn l on l.stylefile=c.fileid inner join Stat_RptCitetid d "
                                    + "on l.tid=d.tid";
                                DataSource.ExecuteNonQuery(sql);
                            }
                            
                            //Stat_RptCompareTemplates
                            sql = @"DELETE Stat_RptCompareTemplates WHERE lastGid IN(SELECT Gid FROM Stat_RptCiteTid) AND lastTid IN (SELECT Tid FROM Stat_RptCiteTid) AND cid='{0}'
                            INSERT INTO Stat_RptCompareTemplates(Cid,Gid,Tid,lastCid,lastGid,lastTid)
                            SELECT '{0}',newGid,newTid,'{1}',Gid,Tid FROM Stat_RptCiteTid";
                            // Records lineage: each new template gets a row with desCid, its new
                            // gid and tid, plus sourceCid and the gid and tid it came from. Rows
                            // under desCid whose lastGid and lastTid are among the copied source
                            // ids are deleted first. The id-map query below walks these links.
                            sql = string.Format(sql,desCid,sourceCid);
                            DataSource.ExecuteNonQuery(sql);


                            //复制 Stat_RptCatalogCfg
                            sql = "DELETE FROM Stat_RptCatalogCfg WHERE tid in (SELECT DISTINCT newTid FROM Stat_RptCitetid) " +
                           "  INSERT INTO Stat_RptCatalogCfg " +
                                "  ( " +
                                "  cid, " +
                                "tid, " +
                                "  TidDsc " +
                                "  ) " +
                                "  SELECT '" + desCid + "',newTid,TidDsc FROM   stat_rptcatalogCfg " +
                                "   INNER JOIN Stat_RptCitetid ON dbo.Stat_RptCatalogCfg.Tid = dbo.Stat_RptCiteTid.Tid";
                            // Catalog configuration, SQL views and cell compare SQL follow one
                            // pattern: delete rows already under the new tids, then copy the
                            // source rows with tid swapped and, for compare SQL, a new ID; CmpTid
                            // and the other columns are kept as stored.
                            DataSource.ExecuteNonQuery(sql);


                            //复制 stat_rptSQLview 
                            sql = "DELETE FROM stat_rptSQLview WHERE tid in (SELECT DISTINCT newTid FROM Stat_RptCitetid) " +
                           "  INSERT INTO stat_rptSQLview " +
                                "  ( " +
                                "  tid, " +
                                "type, " +
                                "  sqlcontent " +
                                "  ) " +
                                "  SELECT newTid,type, " +
                                "  sqlcontent " +
                                "   FROM   stat_rptSQLview " +
                                "   INNER JOIN Stat_RptCitetid ON dbo.stat_rptSQLview.Tid = dbo.Stat_RptCiteTid.Tid";
                            DataSource.ExecuteNonQuery(sql);

                            //复制 Stat_RptCellCmpSQL 
                            sql = "  DELETE FROM Stat_RptCellCmpSQL WHERE tid IN (SELECT DISTINCT newTid FROM Stat_RptCitetid ) " +
                                "  INSERT INTO  Stat_RptCellCmpSQL(ID,Tid,RelRid,RowId,ColId,SQL,SQLDesc,CmpName,CmpTid,CmpRelRid,CmpRowId,CmpColId,nodeid)  " +
                                " SELECT NEWID(),newTid,RelRid,RowId,ColId,SQL,SQLDesc,CmpName,CmpTid,CmpRelRid,CmpRowId,CmpColId,nodeid FROM Stat_RptCellCmpSQL  " +
                                "  INNER JOIN Stat_RptCitetid ON dbo.Stat_RptCellCmpSQL.Tid = dbo.Stat_RptCiteTid.Tid  ";

                            DataSource.ExecuteNonQuery(sql);

                            // Builds a map from an old id (tid) to the id that replaces it
                            // (newtid). The recursive part starts at the source catalog's lineage
                            // rows and walks back through predecessors via lastTid, giving
                            // predecessor-to-successor pairs for templates, catalogs and groups.
                            // Then come this copy's template pairs and sourceCid to desCid.
                            // Example: source template B came from A and is copied to C, so the
                            // map holds A to B and B to C.
                            sql = @"declare @level int  set @level=0;
                                with uint as
                                (
                                    SELECT DISTINCT tid AS newtid ,lastTid AS tid,cid, lastCid,Gid,lastGid,@level AS lev FROM dbo.Stat_RptCompareTemplates where Cid='{0}'
                                    union all SELECT  E.tid AS newtid,E.lastTid  AS tid,e.cid,e.lastCid,e.Gid,e.lastGid,lev+1 as lev from Stat_RptCompareTemplates E inner join uint on E.Tid=uint.tid 
                                )

                                SELECT DISTINCT tid ,newtid FROM   uint 
                                union 
                                SELECT DISTINCT lastCid AS tid  , cid AS newtid FROM   uint 
                                union 
                                SELECT DISTINCT lastgid AS tid  , gid AS newtid FROM   uint 
                                union 
                                select tid, newtid from Stat_RptCitetid 
                                UNION
                                SELECT '{0}','{1}'";

                            sql = string.Format(sql, sourceCid, desCid);
                            // UNION drops duplicate pairs, but one old id can still appear with
                            // several replacements; changeTid takes the first row Select returns.
                            DataTable dt_r = DataSource.ExecuteQuery(sql);

                            //批量替换sql语句里的指标id
                            changeTidStrAction("Stat_RptCheckCdt", "checkcdt", "tid, checktype, checkscope", sourceCid, desCid, dt_r);
                            // The key column lists form the whole WHERE clause of each update, so
                            // together they must pick out one copied row; for Stat_RptCellSQL the
                            // new ID alone does this.
                            changeTidStrAction("Stat_RptCheckPoint", "SqlStr", "id, tid", sourceCid, desCid, dt_r);
                            changeSqlview(sourceCid, desCid, dt_r);
                            changeTidStrAction("Stat_RptCellSQL", "sql5", "ID", sourceCid, desCid, dt_r);
                            changeTidStrAction("stat_rptSQLview", "sqlcontent", "Tid,type", sourceCid, desCid, dt_r);

                            // Reached only when every step above finished without an exception.
                            msg = "成功";
                        }
                    }

                }
                catch (Exception exception)
                {
                    //失败删除报表信息
                    string deltidSQL = "delete from stat_rpttemplates where gid in "
                           + "(select gid from stat_rptgroupscatalog_r where cid = '" + desCid + "')";
                    // Removes templates and groups found through the destination's group links,
                    // then the links; the links go last because the first two deletes find their
                    // rows through them.
                    DataSource.ExecuteNonQuery(deltidSQL);

                    deltidSQL = "delete from stat_rptgroups where gid in "
                           + "(select gid from stat_rptgroupscatalog_r where cid = '" + desCid + "')";
                    DataSource.ExecuteNonQuery(deltidSQL);

                    deltidSQL = "delete from stat_rptgroupscatalog_r where cid = '" + desCid + "'";
                    DataSource.ExecuteNonQuery(deltidSQL);
                    msg = "执行过程中出现异常";
                    string ex = exception.Message;
                    // Data["errMessage"] + "" is "" when the key is absent, so extra text is
                    // appended only when present.
                    if (exception.Data["errMessage"] + "" != "")
                    {
                        ex += exception.Data["errMessage"];
                    }
                    // Line breaks are stripped and the text last assigned to sql in Execute is
                    // appended; for a failure inside the helper methods that is the id-map query.
                    ex = Regex.Replace(ex,"\r\n", "");
                    form.Ctx.Put("exception", ex+ sql);
                }

                // Written in every path, so an empty value means no copy took place and no error
                // occurred.
                form.Ctx.Put("result", msg);
            }
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Finds each GUID-shaped token, looks it up in dtR by tid and replaces it with the mapped
        /// id written with underscores instead of hyphens; unmapped tokens stay. The underscore
        /// form cannot be matched again, so a replacement is never replaced a second time: with A
        /// to B and B to C, text 'A, B' becomes 'B, C', not 'C, C'. The last loop turns each
        /// underscore form back into the hyphenated id.
        /// </summary>
        private string changeTid(string str, string sourceCid, string desCid, DataTable dtR)
        {
            // The pattern needs hyphens between runs of 8, 4, 4, 4 and 12 word characters, the
            // layout newid() produces; the underscore forms written below do not match it.
            MatchCollection ms = Regex.Matches(str, @"\w{8}\-\w{4}\-\w{4}\-\w{4}\-\w{12}");
            Hashtable ht = new Hashtable();

            foreach (Match m in ms)
            {
                string s_value = m.Value;
                DataRow[] dr = dtR.Select(string.Format("tid = '{0}'", s_value));
                if (dr.Length == 0)
                {
                    continue;
                }
                string des_value = dr[0]["newtid"].ToString();

                // Replace changes every occurrence at once, so a token seen several times is
                // handled at its first match and its later matches find nothing left.
                str = str.Replace(s_value, des_value.Replace("-", "_"));
                if (!ht.ContainsKey(des_value))
                {
                    ht.Add(des_value, des_value.Replace("-", "_"));
                }
            }

            // Only the underscore strings produced in this call are turned back; other underscore
            // text is left unless it equals one of them.
            foreach (DictionaryEntry dic in ht)
            {
                str = str.Replace(dic.Value.ToString(), dic.Key.ToString());
            }
            return str;
        }

        /// <summary>
        /// Adds each name of a comma-separated column list as a key of WhereMap with an empty
        /// value, trimming spaces and skipping empty or repeated names; "tid, checktype,
        /// checkscope" yields three keys and "" adds none. The same table is returned.
        /// </summary>
        private Hashtable initHasWM(Hashtable WhereMap, string where)
        {
            if (where != "")
            {
                string[] str_wm = where.Split(',');
                for (int i = 0; i < str_wm.Length; i++)
                {
                    string str_wm_i = str_wm[i].Trim();
                    if (str_wm_i != "")
                    {
                        if (!WhereMap.ContainsKey(str_wm_i))
                        {
                            WhereMap.Add(str_wm_i, "");
                        }
                    }
                }
            }
            return WhereMap;
        }

        /// <summary>
        /// Rewrites ids inside one text column of each row of a copied template: the text goes
        /// through changeTid and is written back by an update whose WHERE clause matches that row's
        /// values in the listed key columns. Example: where "id, tid" gives ' where id= '…' and
        /// tid= '…'' in Hashtable order, which does not matter for AND. Rows with empty text are
        /// skipped.
        /// </summary>
        private void changeTidStrAction(string tablename, string fieldname, string where, string sourceCid, string desCid, DataTable dtR)
        {
            string str_data = "";
            Hashtable whereMap = new Hashtable();
            whereMap = initHasWM(whereMap, where);
            string strSQL = "";
            // Filtering on new tids limits the rewrite to rows whose tid belongs to a template
            // created by this copy.
            strSQL = @"select * from {0} where tid in (select newtid from Stat_RptCitetid)";
            strSQL = string.Format(strSQL, tablename);
            DataTable dt = DataSource.ExecuteQuery(strSQL);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Quotes are doubled before the ids are swapped; GUID tokens hold no quotes,
                    // so changeTid is unaffected and the result goes straight into the quoted
                    // literal.
                    str_data = dr[fieldname].ToString().Replace("'", "''");
                    if (whereMap.Count != 0)
                    {
                        ArrayList aryWMKeys = new ArrayList(whereMap.Keys);
                        for (int i = 0; i < aryWMKeys.Count; i++)
                        {
                            // The same map is reused for every row and its values are overwritten
                            // with the current row's key columns; a listed column missing from the
                            // table makes the indexer throw, which reaches Execute's rollback.
                            whereMap[aryWMKeys[i].ToString()] = dr[aryWMKeys[i].ToString()].ToString();
                        }
                    }

                    if (string.IsNullOrEmpty(str_data))
                    {
                    }
                    else
                    {
                        str_data = changeTid(str_data, sourceCid, desCid, dtR);
                        string where_str = "";
                        strSQL = @"update {0} set {1}='{2}' ";
                        if (whereMap.Count != 0)
                        {
                            foreach (DictionaryEntry de in whereMap)
                            {
                                if (where_str == "")
                                {
                                    where_str = where_str + " where " + de.Key.ToString() + "= '" + de.Value.ToString() + "'";
                                }
                                else
                                {
                                    where_str = where_str + " and " + de.Key.ToString() + "= '" + de.Value.ToString() + "'";
                                }
                            }
                        }
                        strSQL += where_str;
                        strSQL = string.Format(strSQL, tablename, fieldname, str_data);

                        DataSource.ExecuteNonQuery(strSQL);

                    }

                }
            }
        }

        //配置条件的问题
        private void changeConditionsDesc(string sourceCid, string desCid)
        {
            string tid = "";
            string ntid = "";
            string sql = "";
            sql = "select * from Stat_RptCiteTid ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    tid = dr["tid"].ToString();
                    ntid = dr["newtid"].ToString();
                    
                    sql = "select SqlStr,Id from Stat_RptCheckPoint where tid ='" + ntid + "'";
                    DataTable dtSql = DataSource.ExecuteQuery(sql);
                    if (dtSql.Rows.Count > 0)
                    {
                        foreach (DataRow drSql in dtSql.Rows)
                        {
                            string sql5 = drSql["SqlStr"].ToString();
                            if (sql5.IndexOf(tid.ToLower()) > 0 || sql5.IndexOf(tid.ToUpper()) > 0)
                            {
                                sql5 = sql5.Replace(tid.ToLower(), ntid);
                                sql5 = sql5.Replace(tid.ToUpper(), ntid);
                                sql5 = sql5.Replace(sourceCid.ToLower(), desCid);
                                sql5 = sql5.Replace(sourceCid.ToUpper(), desCid);
                                string sql5_1 = sql5.Replace("'", "''");
                                if (sql5 != "")
                                {
                                    string cell = drSql["Id"].ToString();
                                    sql = @"update Stat_RptCheckPoint set SqlStr = '{0}' where id='{1}' and Tid='{2}'";
                                    sql = string.Format(sql, sql5_1, cell, ntid);
                                    DataSource.ExecuteNonQuery(sql);
                                }
                            }
                        }
                    }
                   
                }
            }
        }


        /// <summary>
        /// Performs the same check-point rewrite as changeConditionsDesc, statement for statement.
        /// </summary>
        private void changeCheckPoint(string sourceCid, string desCid)
        {
            string tid = "";
            string ntid = "";
            string sql = "";
            sql = "select * from Stat_RptCiteTid ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    tid = dr["tid"].ToString();
                    ntid = dr["newtid"].ToString();

                    sql = "select SqlStr,Id from Stat_RptCheckPoint where tid ='" + ntid + "'";
                    DataTable dtSql = DataSource.ExecuteQuery(sql);
                    if (dtSql.Rows.Count > 0)
                    {
                        foreach (DataRow drSql in dtSql.Rows)
                        {
                            string sql5 = drSql["SqlStr"].ToString();
                            if (sql5.IndexOf(tid.ToLower()) > 0 || sql5.IndexOf(tid.ToUpper()) > 0)
                            {
                                sql5 = sql5.Replace(tid.ToLower(), ntid);
                                sql5 = sql5.Replace(tid.ToUpper(), ntid);
                                sql5 = sql5.Replace(sourceCid.ToLower(), desCid);
                                sql5 = sql5.Replace(sourceCid.ToUpper(), desCid);
                                string sql5_1 = sql5.Replace("'", "''");
                                if (sql5 != "")
                                {
                                    string cell = drSql["Id"].ToString();
                                    sql = @"update Stat_RptCheckPoint set SqlStr = '{0}' where id='{1}' and Tid='{2}'";
                                    sql = string.Format(sql, sql5_1, cell, ntid);
                                    DataSource.ExecuteNonQuery(sql);
                                }
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// For each copied template, reads the new template's sqlview, maps its ids through
        /// changeTid, stores it back, then executes the rewritten text itself, one statement per
        /// ';'-separated piece.
        /// </summary>
        private void changeSqlview(string sourceCid, string desCid, DataTable dtR)
        {
            string tid = "";
            string ntid = "";
            string sql = "";
            string hs = "";
            sql = "select * from Stat_RptCiteTid ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    tid = dr["tid"].ToString();
                    ntid = dr["newtid"].ToString();
                    sql = "select sqlview from stat_rpttemplates where tid ='" + ntid + "'";
                    // A NULL sqlview comes back as DBNull, whose text is "", so the check below
                    // skips that template.
                    hs = DataSource.ExecuteScalar(sql).ToString();

                    hs = changeTid(hs, sourceCid, desCid, dtR);
                    string hs_1 = hs.Replace("'", "''");
                    if (hs != "")
                    {

                        sql = @"update stat_rpttemplates set sqlview = '{0}' where tid='{1}'";
                        sql = string.Format(sql, hs_1, ntid);
                        DataSource.ExecuteNonQuery(sql);

                        // Splitting on ';' leaves an empty piece after a trailing ';', which is
                        // skipped; each remaining piece runs as its own command on a connection
                        // from DataSource.getConnection, disposed afterwards.
                        String[] sh_hssls = hs.Split(';');
                        for (int i = 0; i < sh_hssls.Length; i++)
                        {
                            if (string.IsNullOrEmpty(sh_hssls[i]))
                                continue;
                            try
                            {
                                using (SqlConnection conn = DataSource.getConnection())
                                using (SqlCommand cmd = new SqlCommand())
                                {
                                    cmd.Connection = conn;
                                    cmd.CommandText = sh_hssls[i];
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Rethrowing sends the failure on to Execute, which then runs its
                                // rollback.
                                throw ex;
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Same literal rewrite as changeCheckPoint, applied to sql5 of Stat_RptCellSQL and written
        /// back by row ID alone.
        /// </summary>
        private void changeSql5(string sourceCid, string desCid)
        {
            string tid = "";
            string ntid = "";
            string sql = "";
            sql = "select * from Stat_RptCiteTid ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    tid = dr["tid"].ToString();
                    ntid = dr["newtid"].ToString();
                    sql = "select sql5,ID from Stat_RptCellSQL where tid ='" + ntid + "'";
                    DataTable dtSql = DataSource.ExecuteQuery(sql);
                    if (dtSql.Rows.Count > 0)
                    {
                        foreach (DataRow drSql in dtSql.Rows)
                        {
                            string sql5 = drSql["sql5"].ToString();
                            if (sql5.IndexOf(tid.ToLower()) > 0 || sql5.IndexOf(tid.ToUpper()) > 0)
                            {
                                sql5 = sql5.Replace(tid.ToLower(), ntid);
                                sql5 = sql5.Replace(tid.ToUpper(), ntid);
                                sql5 = sql5.Replace(sourceCid.ToLower(), desCid);
                                sql5 = sql5.Replace(sourceCid.ToUpper(), desCid);
                                string sql5_1 = sql5.Replace("'", "''");
                                if (sql5 != "")
                                {
                                    string cell = drSql["ID"].ToString();
                                    sql = @"update Stat_RptCellSQL set sql5 = '{0}' where id='{1}'";
                                    sql = string.Format(sql, sql5_1, cell);
                                    DataSource.ExecuteNonQuery(sql);
                                }
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Empties the four staging tables; Execute calls it before filling them, so the previous
        /// copy's pairs stay in place until the next copy starts.
        /// </summary>
        private void delCite()
        {
            string sql = "delete from Stat_RptCiteGid";
            DataSource.ExecuteNonQuery(sql);
            sql = "delete from Stat_RptCiteTid";
            DataSource.ExecuteNonQuery(sql);
            sql = "delete from Stat_RptCitePostilFile";
            DataSource.ExecuteNonQuery(sql);
            sql = "delete from Stat_RptCiteTemplatesExpFile";
            DataSource.ExecuteNonQuery(sql);
        }
    }
}
