/*
 * Exports the configuration rows of one report catalog as a folder of XML files, one per table,
 * and zips that folder for download; the export can be narrowed to chosen templates. Execute reads
 * catalogIDs and an optional comma-separated Tid list from the request. It builds nested SELECTs
 * that lead from catalog to groups to templates to style files, then runs the key ones first to
 * check that they execute and that the catalog exists. It collects one JoinSelectSqlPart per
 * table, adding several tables only when a sysobjects lookup finds them, and writes each result
 * through ASqlAPathGoToAXmlFile. It then zips the folder and puts the status, error text, download
 * path and all SQL used into the form context before forwarding to "success".
 */
using System;
using System.Data;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web;
using NVelocity.Context;
using System.IO;

namespace SolraDex.Stat.Web.DingZhi.XMLfilesZip
{

    /// <summary>
    /// 由根据模板和目录生成的 XML 文件压缩文件 的 Action
    /// </summary>
    class PartToXmlToZipAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造 PartToXmlToZipAction 的新实例
        /// </summary>
        public PartToXmlToZipAction()
        {
        }

        /// <summary>
        /// 提供服务接口
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <param name="response">响应对象</param>
        /// <param name="form">Action 表单</param>
        /// <param name="mapping">Action 配置</param>
        /// <returns>Action 转发</returns>
        public override ActionForward Execute(
            HttpRequest request,
            HttpResponse response,
            ActionForm form,
            ActionMapping mapping
            )
        {
            // Status text: it starts as "none" and collects every XML error message and
            // "ZipWrong". It becomes "ok" only if nothing was appended, and is set to "not" when
            // input or validation fails.
            string cIsSucceedZip = "none";
            string cErrorTxt = "";
            string cCatalogID = "";  // hdp03ztdzfx|hdp04ztdzfx
            string cTempateZipPath = "";  // D:\\zipForTempate\\
            string cTempateZipIISPath = "";  // /zipForTempate
            string cTid;
            string cWhere = "";
            // Tid is optional; a missing parameter becomes empty, which leaves both template
            // filters below empty so the whole catalog is exported.
            cTid = request["Tid"] ?? "";
            try
            {
                // If catalogIDs is absent, ToString on the null value throws and the empty catch
                // leaves everything empty, so the request falls into the "not" branch. Single
                // quotes are doubled so the ID can sit inside the quoted literals below.
                cCatalogID = request["catalogIDs"].ToString().Replace("'", "''");
                cTempateZipPath = StatWebConstant.Instance.TemplateZIPPath;
                cTempateZipIISPath = StatWebConstant.Instance.TemplateZIPIISPath;
            }
            catch { }

            // All three values are required: the catalog ID feeds every query, and the two
            // configured paths give the output folder and the returned download link.
            if (cCatalogID != "" && cTempateZipPath != "" && cTempateZipIISPath != "")
            {
                cErrorTxt += "catalogIDs：" + cCatalogID;

                string cWhereTid = "";
                string cWhereGid = "";
                if (cTid != "")
                {
                    // Turns a list such as a,b into a','b, so wrapping it in quotes yields
                    // ('a','b') for the IN clauses below.
                    cTid = cTid.Replace("'", "''").Replace(",", "','");
                    cWhereTid = " and Tid in ('" + cTid + "')  ";
                    // Keeps only groups that hold at least one chosen template, so cSql2 and every
                    // filter built on it skip groups without a selected template.
                    cWhereGid = " and gid in (select gid from Stat_RptTemplates where  Tid in ('" + cTid + "') ) ";
                }
                // Group IDs linked to the catalog; every Gid filter below nests this query, so the
                // database resolves the chain instead of code.
                string cSql2 = "select [Gid] from [Stat_RptGroupsCatalog_R] where [Cid]='" + cCatalogID + "' " + cWhereGid;

                // Template IDs in those groups, further limited to the chosen Tids when given;
                // every Tid filter below nests this query.
                string cSql1 = "select [Tid] from [Stat_RptTemplates] where [Gid] in (" + cSql2 + ") " + cWhereTid;

                //wherein
                string cWhereIn_Gid = " where [Gid] in (" + cSql2 + ")";
                string cWhereIn_Tid = " where [Tid] in (" + cSql1 + ")";

                // Selects file rows keyed either by the catalog ID itself or by one of the
                // selected template IDs.
                string cWhere100 = " where [fileId]='" + cCatalogID + "' or [fileId] in (" + cSql1 + ")";

                // StyleFile values of the selected templates' Stat_RptCellPostil rows; cWhere110
                // uses them to pick matching Stat_RptPostil_Files rows.
                string cSql11 = "select [StyleFile] from [Stat_RptCellPostil] " + cWhereIn_Tid;

                string cWhere110 = " where [fileId] in (" + cSql11 + ")";

                // StyleFile values of the selected templates' Stat_RptTemplatesExpDfn rows, used
                // through cWhere120 as the fileId filter for Stat_RptTemplatesExp_Files.
                string cSql12 = "select [StyleFile] from [Stat_RptTemplatesExpDfn] " + cWhereIn_Tid ;

                string cWhere120 = " where [fileId] in (" + cSql12 + ")";

                // The catalog row must exist, and it also supplies the name used for the folder
                // and the zip file.
                string cSql3 = "select * from [Stat_RptCatalog] where [Cid]='" + cCatalogID + "'";
                bool bIsSucceed = false;
                try
                {
                    // Results are discarded: these calls only check that the nested queries run,
                    // so a failing query stops the export before any file is written.
                    DataSource.ExecuteQuery(cSql2);
                    DataSource.ExecuteQuery(cSql1);
                    DataSource.ExecuteQuery(cSql11);
                    DataSource.ExecuteQuery(cSql12);
                    if (DataSource.ExecuteQuery(cSql3).Rows.Count == 0)
                    {
                        // Thrown so a missing catalog goes through the same catch and leaves
                        // bIsSucceed false.
                        throw new Exception("\r\n目录不存在。");
                    }
                    bIsSucceed = true;
                }
                catch (Exception ex)
                {
                    // The message joins the error text, and the else branch below then appends the
                    // key queries and filters for diagnosis.
                    cErrorTxt += ex.Message;
                }

                if (bIsSucceed)
                {

                    string cSql5 = "select * from [Stat_RptGroupsCatalog_R] where [Cid]='" + cCatalogID + "'" + cWhereGid;
                    string cSql6 = "select * from [Stat_RptGroups] " + cWhereIn_Gid;
                    string cSql7 = "select * from [Stat_RptTemplates] " + cWhereIn_Tid;
                    string cSql8 = "select * from [Stat_RptTemplate_Files] " + cWhere100;
                    string cSql9 = "select * from [Stat_RptTemplateDsc_Files] " + cWhere100;
                    string cSql10 = "select * from [Stat_RptAreaDfn] " + cWhereIn_Tid;
                    string cSql11f = "select * from [Stat_RptCellPostil] " + cWhereIn_Tid;
                    string cSql11f_2 = "select * from [Stat_RptPostil_Files] " + cWhere110;
                    string cSql12c = "select * from [Stat_RptCellState] " + cWhereIn_Tid;
                    string cSql12c_2 = "select * from [Stat_RptCheckCdt] " + cWhereIn_Tid;
                    string cSql12c_3 = "select * from [Stat_RptCoverDfn] " + cWhereIn_Gid;
                    string cSql12c_4 = "select * from [Stat_RptCoverPos] where [Cid]='" + cCatalogID + "'";
                    string cSql12q = "select * from [Stat_RptDataDefine] " + cWhereIn_Tid;
                    string cSql12r = "select * from [Stat_RptDataDfn] " + cWhereIn_Tid;
                    string cSql12d = "select * from [Stat_RptRCDfn] " + cWhereIn_Tid;
                    string cSql12x = "select * from [Stat_RptCatalog_Files] where [fileId]='" + cCatalogID + "'";
                    string cSql13l = "select * from [Stat_RptCellSQL] " + cWhereIn_Tid;
                    string cSql14l = "select * from [Stat_RptCatalogCfg] where Cid='" + cCatalogID + "'" + cWhereTid;
                    string cSql15l = "select * from [Stat_RptCheckPoint] " + cWhereIn_Tid;
                    string cSql16l = "select * from [Stat_RptCompareTemplates] where Cid='" + cCatalogID + "'" + cWhereTid;
                    string cSql17l = "select * from [Stat_RptCompareTempCell] " + cWhereIn_Tid;
                    // Each {0} is replaced by the catalog ID, so catalog C1 selects cname values
                    // collectUS_C1, collectUT_C1, SCCheck_C1, EditEnable_C1 and CheckPoint_C1.
                    string cSql171 = "Select * from s_constant where cname = 'collectUS_{0}' or cname = 'collectUT_{0}'" +
                        " or cname = 'SCCheck_{0}' or cname = 'EditEnable_{0}' or cname = 'CheckPoint_{0}'";
                    cSql171 = string.Format(cSql171, cCatalogID);
                    

                    // Each of these lookups returns a row only when the named dbo user table
                    // exists. Otherwise the matching export query stays empty, so databases
                    // without these tables still export.
                    string cSqlAreaDfnEdit = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptAreaDfnEdit]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlCatalogTid = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptCatalogTid]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlTemplatesExpDfn = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptTemplatesExpDfn]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlTemplatesExp_Files = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptTemplatesExp_Files]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlComputeRCDfn = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptComputeRCDfn]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlrptSQLview="select * from dbo.sysobjects where id = object_id(N'[dbo].[stat_rptSQLview]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlAreaDfnEdit2="";
                    string cSqlCatalogTid2="";
                    string cSqlTemplatesExpDfn2 = "";
                    string cSqlTemplatesExp_Files2 = "";
                    string cSqlComputeRCDfn2 = "";
                    string cSqlrptSQLview2 = "";

                    DataTable dTab = DataSource.ExecuteQuery(cSqlAreaDfnEdit);
                    if (dTab.Rows.Count > 0) { cSqlAreaDfnEdit2 = "select * from [Stat_RptAreaDfnEdit] " + cWhereIn_Tid; }
                    dTab = DataSource.ExecuteQuery(cSqlCatalogTid);
                    if (dTab.Rows.Count > 0) {cSqlCatalogTid2 = "select * from [Stat_RptCatalogTid] " + cWhereIn_Tid; }
                    dTab = DataSource.ExecuteQuery(cSqlTemplatesExpDfn);
                    if (dTab.Rows.Count > 0) {cSqlTemplatesExpDfn2 = "select * from [Stat_RptTemplatesExpDfn] " + cWhereIn_Tid; }
                    dTab = DataSource.ExecuteQuery(cSqlTemplatesExp_Files);
                    // Filters by the StyleFile values from cSql12 through cWhere120, not by
                    // template ID.
                    if (dTab.Rows.Count > 0) {cSqlTemplatesExp_Files2 = "select * from [Stat_RptTemplatesExp_Files] " + cWhere120; }
                    dTab = DataSource.ExecuteQuery(cSqlComputeRCDfn);
                    if (dTab.Rows.Count > 0) { cSqlComputeRCDfn2 = "select * from [Stat_RptComputeRCDfn] " + cWhereIn_Tid; }
                    dTab = DataSource.ExecuteQuery(cSqlrptSQLview);
                    if (dTab.Rows.Count > 0) { cSqlrptSQLview2 = "select * from [stat_rptSQLview] " + cWhereIn_Tid; }

                    // List order is the order in which the XML files are written; the fixed tables
                    // come first and the optional ones follow.
                    System.Collections.ArrayList alJoinSelectSqlParts = new System.Collections.ArrayList();
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCatalog]", cSql3));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptGroupsCatalog_R]", cSql5));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptGroups]", cSql6));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptTemplates]", cSql7));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptTemplate_Files]", cSql8));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptTemplateDsc_Files]", cSql9));

                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptAreaDfn]", cSql10));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCellPostil]", cSql11f));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptPostil_Files]", cSql11f_2));

                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCellState]", cSql12c));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCheckCdt]", cSql12c_2));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCoverDfn]", cSql12c_3));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCoverPos]", cSql12c_4));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptDataDefine]", cSql12q));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptDataDfn]", cSql12r));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptRCDfn]", cSql12d));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCatalog_Files]", cSql12x));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCellSQL]", cSql13l));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCatalogCfg]", cSql14l));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCheckPoint]", cSql15l));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCompareTemplates]", cSql16l));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCompareTempCell]", cSql17l));
                    alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[S_Constant]", cSql171));
                    // An optional table is added only when its existence check produced a
                    // non-empty query.
                    if (cSqlAreaDfnEdit2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptAreaDfnEdit]", cSqlAreaDfnEdit2)); }
                    if (cSqlCatalogTid2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCatalogTid]", cSqlCatalogTid2)); }
                    if (cSqlTemplatesExpDfn2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptTemplatesExpDfn]", cSqlTemplatesExpDfn2)); }
                    if (cSqlTemplatesExp_Files2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptTemplatesExp_Files]", cSqlTemplatesExp_Files2)); }
                    if (cSqlComputeRCDfn2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptComputeRCDfn]", cSqlComputeRCDfn2)); }
                    if (cSqlrptSQLview2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[stat_rptSQLview]", cSqlrptSQLview2)); }
                    
                    // Same existence-check pattern for Stat_RptCellCmpSQL, Stat_CellMerge and
                    // Stat_RptAreaDfnDisplay; each is appended only when its table is present.
                    string cGetstat_RptCellCmpSQL = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptCellCmpSQL]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    
                    string cCellCmpSQL = "";
                    DataTable dTab_20060327 = DataSource.ExecuteQuery(cGetstat_RptCellCmpSQL);
                    if (dTab_20060327.Rows.Count > 0) { cCellCmpSQL = "select * from [Stat_RptCellCmpSQL] " + cWhereIn_Tid; }
                    if (cCellCmpSQL != "") {alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptCellCmpSQL]", cCellCmpSQL)); }

                    string cGetstat_CellMerge = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_CellMerge]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";

                    string cStat_CellMerge = "";
                    DataTable dTab_20060412 = DataSource.ExecuteQuery(cGetstat_CellMerge);
                    if (dTab_20060412.Rows.Count > 0) { cStat_CellMerge = "select * from [Stat_CellMerge] " + cWhereIn_Tid; }
                    if (cStat_CellMerge != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_CellMerge]", cStat_CellMerge)); }

                    string cStat_RptAreaDfnDisplay = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptAreaDfnDisplay]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";

                    string cStat_RptAreaDfnDisplay2 = "";
                    DataTable dTab_20060412_display = DataSource.ExecuteQuery(cStat_RptAreaDfnDisplay);
                    if (dTab_20060412_display.Rows.Count > 0) { cStat_RptAreaDfnDisplay2 = "select * from [Stat_RptAreaDfnDisplay] " + cWhereIn_Tid; }
                    if (cStat_RptAreaDfnDisplay2 != "") { alJoinSelectSqlParts.Add(new JoinSelectSqlPart("[Stat_RptAreaDfnDisplay]", cStat_RptAreaDfnDisplay2)); }
                    

                    // Rows[0] is present here because validation already found at least one row
                    // for this same query.
                    DataTable dTab1 = DataSource.ExecuteQuery(cSql3);
                    // Spaces and backslashes are stripped from both ends of the name column so it
                    // can serve as one folder name; an empty result falls back to the catalog ID.
                    string cZipFileName = dTab1.Rows[0]["name"].ToString().Trim(new char[] { ' ', '\\' });
                    if (cZipFileName == "")
                    {
                        cZipFileName = cCatalogID;
                    }
                    // Trailing backslashes and spaces on the configured root are removed first so
                    // only one separator appears; for root E:\zip\ and name Cat1 this gives
                    // E:\zip\Cat1\.
                    string zipFileFill = cTempateZipPath.TrimEnd(new char[] { '\\', ' ' }) + "\\" + cZipFileName + "\\";//压缩文件文件夹

                    #region 创建目录
                    FileUtil.CreateDirectory(zipFileFill);
                    #endregion

                    JoinSelectSqlPart fjssp = null;
                    string c_onecXmlfilePath = "";//xml文件路径
                    for (int iii = 0; iii < alJoinSelectSqlParts.Count; iii++)
                    {
                        fjssp = (JoinSelectSqlPart)alJoinSelectSqlParts[iii];
                        // Brackets and spaces are stripped, so [Stat_RptCatalog] is written as
                        // Stat_RptCatalog.xml inside the folder.
                        c_onecXmlfilePath = zipFileFill + fjssp.TableName.Trim(new char[] { '[', ']',' ' }) + ".xml";
                        // A successful write returns an empty string, so cIsSucceedZip changes
                        // only when a table fails.
                        cIsSucceedZip += ASqlAPathGoToAXmlFile(fjssp.Sql, c_onecXmlfilePath);
                        // For every table, records the table name followed by the current status
                        // text, whether or not that table failed.
                        cErrorTxt += "\r\n\r\n表：" + fjssp.TableName.Trim(new char[] { '[', ']', ' ' }) + "\r\n错误信息：" + cIsSucceedZip;
                        // Gathers every export query for the allsql context value.
                        cWhere += "\r\n" + fjssp.Sql;
                    }


                    //压缩
                    try
                    {
                        // The zip is placed beside the folder: E:\zip\Cat1\ becomes
                        // E:\zip\Cat1.zip.
                        string cZipFileFullName = zipFileFill.TrimEnd(new char[] { '\\', ' ' }) + ".zip";//压缩包文件
                        ZipUtil.ServerDir = cTempateZipPath;
                        ZipUtil.ZipFolder(zipFileFill, cZipFileFullName);
                        // Builds the link returned to the page from the configured virtual path;
                        // with " \zip\ " and Cat1 it becomes \zip\Cat1.zip.
                        cTempateZipIISPath = "\\" + cTempateZipIISPath.Trim(new char[] { '\\', ' ' }) + "\\" + cZipFileName + ".zip";
                        // zipFilePath is put into the context only when zipping did not throw.
                        form.Ctx.Put("zipFilePath", cTempateZipIISPath);
                    }
                    catch (Exception ex)
                    {
                        cIsSucceedZip += "ZipWrong";
                        cErrorTxt += ex.Message;
                    }
                    // A value still equal to "none" means no XML write and no zip step reported an
                    // error.
                    if (cIsSucceedZip.Trim(new char[] { ' ' }) == "none")
                    {
                        cIsSucceedZip = "ok";
                    }
                }
                else
                {
                    // Validation failed: the status becomes "not", and the key queries and filters
                    // are appended so the error text shows what was run.
                    cIsSucceedZip = "not";
                    cErrorTxt += "\r\n" + cSql2 + "\r\n" + cSql1 + "\r\n" + cSql11 + "\r\n" +
                        cWhereIn_Gid + "\r\n" + cWhereIn_Tid + "\r\n" + cWhere110;
                }

                // The base queries are logged on both outcomes of the validation check.
                cWhere += "\r\n\r\n" + cSql2 + "\r\n" + cSql1 + "\r\n" + cSql11;
                form.Ctx.Put("allsql", cWhere);
            }
            else
            {
                cIsSucceedZip = "not";
                cErrorTxt = "catalogIDs为空。\r\n或者\r\n没有在Constant.cs和D:modules\\Stat\\config\\constant.cfg.xml配置zip文件存放的虚拟目录。";
            }

            // Both values are set on every path, and every path forwards to "success".
            form.Ctx.Put("isItSuccess", cIsSucceedZip);
            form.Ctx.Put("wrongText", cErrorTxt);

            // 返回 查询页面 转发
            return mapping.FindForward("success");
        }



        //A SQL 转为 A XML 文件
        public static string ASqlAPathGoToAXmlFile(string cSql, string cPath)
        {
            // Runs one query and writes the DataSet that holds the result to cPath as XML with its
            // inline schema, so the file carries column types as well as rows. Any exception from
            // the query or the write is returned as its message; success returns an empty string,
            // which callers test for.
            try
            {
                DataTable rsSet = DataSource.ExecuteQuery(cSql);
                rsSet.DataSet.WriteXml(cPath, System.Data.XmlWriteMode.WriteSchema);

                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
