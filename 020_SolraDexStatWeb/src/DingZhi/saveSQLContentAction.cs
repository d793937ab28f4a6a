    /*
     * Saves SQL text for a report template, handling each value of "type" in its own way. Type "1"
     * looks up the template's catalog, rewrites its catalog link, SQL view row and sqlview column,
     * drops and recreates the stored procedure found in checkContent1, writes that script to disk,
     * and then calls OpProce.OpSpecialstoredprocedure for the template. Types "2" and "BD" replace
     * one cell's SQL in stat_rptcellsql or Stat_RptCellCmpSQL, and insert the new text only when
     * it is not blank. Errors are stored under "result", and every path forwards to "success".
     */
    using System;
using System.Data;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient ;
using System.Text ;
using System.IO;
using System.Web.Caching;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web.DingZhi
{
    class saveSQLContentAction : SolraDex.ezWeb.Controller.Action
    {
        public saveSQLContentAction()
        {
        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing request values become empty strings. Tid has its quotes doubled because it
            // is placed inside quoted literals in every branch.
            string sTid = request["Tid"] == null ? "" : request["Tid"];
            string sCheckContent = request["checkContent"] == null ? "" : request["checkContent"];
            string sCheckContent1 = request["checkContent1"] == null ? "" : request["checkContent1"];
            string sType = request["type"] == null ? "" : request["type"];
            sTid = sTid.Replace("'", "''");
            string strsql = "";
            //保存指标代码时，自动增加指标和模板对应关系到stat_rptcatalogCfg
            string cid = "";
            string systemid = "";
            string tiddsc = "";
            if (sType == "1")
            {
                // tiddsc joins the group's cmpodr and the template's cmpodr with a dot, so 3 and 7
                // give "3.7". This value later names a folder on disk.
                strsql = "select stat_rptcatalog.cid,stat_rptcatalog.systemid,(convert(nvarchar(10),Stat_RptGroups.cmpodr,10)+'.'+convert(nvarchar(10),Stat_RptTemplates.cmpodr,10)) as tiddsc from Stat_RptGroupsCatalog_R  inner join Stat_RptGroups on Stat_RptGroups.gid=Stat_RptGroupsCatalog_R.gid inner join Stat_RptTemplates on Stat_RptTemplates.gid = Stat_RptGroups.gid   inner join stat_rptcatalog on stat_rptcatalog.cid=Stat_RptGroupsCatalog_R.cid  where tid = '" + sTid + "'";
                DataTable DTCatalog = DataSource.ExecuteQuery(strsql);
                // With zero or several matching rows, cid, systemid and tiddsc stay empty. The
                // catalog link is then written with an empty cid, and the script path uses empty
                // folder names.
                if (DTCatalog.Rows.Count == 1)
                {
                    cid = DTCatalog.Rows[0]["cid"].ToString();
                    tiddsc = DTCatalog.Rows[0]["tiddsc"].ToString();
                    systemid = DTCatalog.Rows[0]["systemid"].ToString();
                }
                // This batch is only assembled here. It replaces the template's rows in
                // stat_rptcatalogCfg and stat_rptSQLview, storing checkContent in the view row and
                // checkContent1 in sqlview.
                strsql = "delete stat_rptcatalogCfg where cid='" + cid + "' and tid='" + sTid + "'";
                strsql = strsql + " insert into stat_rptcatalogCfg(cid,tid,tiddsc) values('" + cid + "','" + sTid + "','" + tiddsc + "') ";

                strsql = strsql + " delete stat_rptSQLview  where tid='" + sTid + "' and type = '" + sType + "'";
                strsql = strsql + "   insert into stat_rptSQLview(tid,type,sqlcontent) values ('" + sTid + "','" + sType + "','" + sCheckContent.Replace("'", "''") + "') ";

                strsql = strsql + " update  Stat_RptTemplates set sqlview='" + sCheckContent1.Replace("'", "''") + "' where tid='" + sTid + "'";

                try
                {
                    string strsql1 = sCheckContent1;
                    //获取SP名称
                    MatchCollection mc_sp = Regex.Matches(strsql1, @"CREATE\sPROCEDURE\s(\[dbo\])?\S?\[Stat_AutoData\w{8}\-\w{4}\-\w{4}\-\w{4}\-\w{12}\]", RegexOptions.IgnoreCase);
                    string sp_name = "";
                    string sp_name1 = "";
                    string sp_drop = @"      if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].{0}') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].{0} ;";
                    if (mc_sp.Count > 0)
                    {
                        sp_name = mc_sp[0].Value;
                    }
                    // A second match pulls just the bracketed name out of the header. That name
                    // goes into sp_drop so that an existing procedure with the same name is
                    // removed before it is recreated.
                    mc_sp = Regex.Matches(sp_name, @"\[Stat_AutoData\w{8}\-\w{4}\-\w{4}\-\w{4}\-\w{12}\]", RegexOptions.IgnoreCase);
                    if (mc_sp.Count > 0)
                    {
                        sp_name1 = mc_sp[0].Value;
                    }
                    sp_drop = string.Format(sp_drop, sp_name1);
                    //获取 create procedure [dbo].[Stat_AutoData232268a1-ec62-414f-9b87-b8b4b7d7e790] 后续所有语句。
                    strsql1 = strsql1.Substring(strsql1.IndexOf(sp_name), strsql1.Length - strsql1.IndexOf(sp_name));
                    // The order is drop, then create, then the metadata batch. An exception in the
                    // drop or the create skips the batch and the file write, and lands in the
                    // catch.
                    DataSource.ExecuteNonQuery(sp_drop);
                    DataSource.ExecuteNonQuery(strsql1);
                    DataSource.ExecuteNonQuery(strsql);

                    //SP以sql脚本格式写入磁盘
                    string sPath = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\View\\Template\\AutoData\\Script\\" + systemid + "\\" + cid + "\\" + tiddsc + "\\sp.sql";
                    // sPath1 is the folder part of the path, including its trailing backslash.
                    string sPath1 = sPath.Substring(0,sPath.LastIndexOf('\\')+1);
                    if (!Directory.Exists(sPath1))
                    {
                        SolraDex.BAP.Util.FileUtil.CreateDirectory(sPath1);
                    }
                    // The old file is deleted first, so the file ends up holding only the current
                    // checkContent1.
                    if(File.Exists(sPath))
                    {
                        File.Delete(sPath);
                    }
                    FileStream fs;
                    if (File.Exists(sPath))
                        fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.None);
                    else
                        fs = new FileStream(sPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    // The script is written in the GB2312 encoding, and disposing the writer
                    // closes the underlying stream.
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        sw.WriteLine(sCheckContent1);
                    }                    

                    // For this type, an empty "result" marks success.
                    form.Ctx.Put("result", "");
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("result", ex);
                }
                
                //清除指标缓存
                OpProce p = new OpProce();
                // This call runs whether or not the save succeeded. Its error message, as a
                // string, overwrites any earlier result.
                try
                {
                    p.OpSpecialstoredprocedure(sTid);
                }
                catch (Exception ex1)
                {
                    form.Ctx.Put("result", ex1.Message.ToString());
                }
                return mapping.FindForward("success");
            }
            else if (sType == "2")
            {
                // Tid, relrid, Rowid and Colid together pick the cell row to replace.
                string sRowId = request["Rowid"] == null ? "" : request["Rowid"];
                string sColId = request["Colid"] == null ? "" : request["Colid"];
                string relRid = request["relrid"] == null ? "" : request["relrid"];
                sRowId = sRowId.Replace("'", "''");
                sColId = sColId.Replace("'", "''");
                relRid = relRid.Replace("'", "''");
                strsql = " delete stat_rptcellsql where tid='" + sTid + "' and  relrid ='" + relRid + "'and  rowid ='" + sRowId + "' and colid='" + sColId + "' ";
                // Blank or whitespace-only SQL leaves only the delete, so the cell's SQL is
                // cleared.
                if (sCheckContent1.Trim() != "")
                {
                    strsql = strsql + "  insert into stat_rptcellsql(id,Tid,relrid,Rowid,colid,sql5) values(newid(),'" + sTid + "','" + relRid + "','" + sRowId + "','" + sColId + "','" + sCheckContent1.Replace("'", "''") + "')";
                }
                try
                {
                    DataSource.ExecuteNonQuery(strsql);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("result", ex);
                }
                return mapping.FindForward("success");
            }
            else if (sType == "BD")
            {
               
                // Same steps as type "2", but for Stat_RptCellCmpSQL and its sql column.
                string sRowId = request["Rowid"] == null?"":request["Rowid"];
                string sColId = request["Colid"] == null ? "" : request["Colid"];
                string relRid = request["relrid"] == null ? "" : request["relrid"];
                sRowId = sRowId.Replace("'", "''");
                sColId = sColId.Replace("'", "''");
                relRid = relRid.Replace("'", "''");
                strsql = " delete Stat_RptCellCmpSQL where tid='" + sTid + "' and  relrid ='" + relRid + "'and  rowid ='" + sRowId + "' and colid='" + sColId + "' ";
                if (sCheckContent1.Trim() != "")
                {
                    strsql = strsql + "  insert into Stat_RptCellCmpSQL(id,Tid,relrid,Rowid,colid,sql) values(newid(),'" + sTid + "','" + relRid + "','" + sRowId + "','" + sColId + "','" + sCheckContent1.Replace("'", "''") + "')";
                }
                try
                {
                    DataSource.ExecuteNonQuery(strsql);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("result", ex);
                }
                return mapping.FindForward("success");
            }
            else
            {
                // Any other type changes nothing and just forwards.
                return mapping.FindForward("success");
            }
        }
    }
}
