/*
 * Exports every configuration row that belongs to one report catalog as a folder of XML files, one
 * per table, and zips that folder for download. Execute takes catalogIDs from the request and
 * builds nested SELECTs that lead from catalog to groups to templates. It runs the key ones first
 * to check that they execute and that the catalog exists, then collects one JoinSelectSql per
 * table, adding two tables only when a sysobjects lookup finds them. Each query is written through
 * ASqlAPathGoToAXmlFile and the folder is zipped. The status, error text, download path and all
 * SQL used are then put into the form context before forwarding to "success".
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
    class ToXmlToZipAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造 ToXmlToZipAction 的新实例
        /// </summary>
        public ToXmlToZipAction()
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
            // "ZipWrong". It becomes "ok" only if nothing was appended, and "not" when input or
            // validation fails.
            string cIsSucceedZip = "none";
            string cErrorTxt = "";
            string cCatalogID = "";  // hdp03ztdzfx|hdp04ztdzfx
            string cTempateZipPath = "";  // D:\\zipForTempate\\
            string cTempateZipIISPath = "";  // /zipForTempate
            string cWhere = "";
            try
            {
                // If catalogIDs is absent, ToString on the null value throws and the empty catch
                // leaves everything empty, which leads to the "not" branch. Single quotes are
                // doubled so the ID can sit inside the quoted literals below.
                cCatalogID = request["catalogIDs"].ToString().Replace("'", "''");
                cTempateZipPath = StatWebConstant.Instance.TemplateZIPPath;
                cTempateZipIISPath = StatWebConstant.Instance.TemplateZIPIISPath;
            }
            catch { }

            // All three values are required: the catalog ID for every query, and the two
            // configured paths for the output folder and the returned download link.
            if (cCatalogID != "" && cTempateZipPath != "" && cTempateZipIISPath != "")
            {
                cErrorTxt += "catalogIDs：" + cCatalogID;

                // Group IDs linked to the catalog; every Gid filter below nests this query.
                string cSql2 = "select [Gid] from [Stat_RptGroupsCatalog_R] where [Cid]='" + cCatalogID + "'";
                // Template IDs of all those groups; every Tid filter below nests this query, so
                // each template of the catalog is exported.
                string cSql1 = "select [Tid] from [Stat_RptTemplates] where [Gid] in (" + cSql2 + ")";

                //wherein
                string cWhereIn_Gid = " where [Gid] in (" + cSql2 + ")";
                string cWhereIn_Tid = " where [Tid] in (" + cSql1 + ")";

                // Selects file rows keyed either by the catalog ID itself or by one of the
                // catalog's template IDs.
                string cWhere100 = " where [fileId]='" + cCatalogID + "' or [fileId] in (" + cSql1 + ")";

                // StyleFile values of the templates' Stat_RptCellPostil rows; cWhere110 uses them
                // to pick matching Stat_RptPostil_Files rows.
                string cSql11 = "select [StyleFile] from [Stat_RptCellPostil] " + cWhereIn_Tid;

                string cWhere110 = " where [fileId] in (" + cSql11 + ")";

                // The catalog row must exist, and it also supplies the folder and zip name.
                string cSql3 = "select * from [Stat_RptCatalog] where [Cid]='" + cCatalogID + "'";
                bool bIsSucceed = false;
                try
                {
                    // Results are discarded: these calls only check that the nested queries run,
                    // so a failure stops the export before any file is written.
                    DataSource.ExecuteQuery(cSql2);
                    DataSource.ExecuteQuery(cSql1);
                    DataSource.ExecuteQuery(cSql11);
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
                    cErrorTxt += ex.Message;
                }

                if (bIsSucceed)
                {

                    // Link rows are selected by catalog ID directly, with no group filter.
                    string cSql5 = "select * from [Stat_RptGroupsCatalog_R] where [Cid]='" + cCatalogID + "'";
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
                    string cSql14l = "select * from [Stat_RptCatalogCfg] where Cid='" + cCatalogID + "'";
                    string cSql15l = "select * from [Stat_RptCheckPoint] " + cWhereIn_Tid;
                    string cSql16l = "select * from [Stat_RptCompareTemplates] where Cid='" + cCatalogID + "'";
                    string cSql17l = "select * from [Stat_RptCompareTempCell] " + cWhereIn_Tid;
                    // Each {0} becomes the catalog ID, so catalog C1 selects collectUS_C1,
                    // collectUT_C1, SCCheck_C1 and EditEnable_C1.
                    string cSql171 = "Select * from s_constant where cname = 'collectUS_{0}' or cname = 'collectUT_{0}' or cname = 'SCCheck_{0}' or cname = 'EditEnable_{0}'";
                    cSql171 = string.Format(cSql171, cCatalogID);

                    // Each lookup returns a row only when the named dbo user table exists;
                    // otherwise the export query stays empty and that table is skipped.
                    string cSqlAreaDfnEdit = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptAreaDfnEdit]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlTemplatesExpDfn = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptTemplatesExpDfn]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    string cSqlAreaDfnEdit2="";
                    string cSqlTemplatesExpDfn2 = "";

                    DataTable dTab = DataSource.ExecuteQuery(cSqlAreaDfnEdit);
                    if (dTab.Rows.Count > 0) { cSqlAreaDfnEdit2 = "select * from [Stat_RptAreaDfnEdit] " + cWhereIn_Tid; }
                    dTab = DataSource.ExecuteQuery(cSqlTemplatesExpDfn);
                    if (dTab.Rows.Count > 0) {cSqlTemplatesExpDfn2 = "select * from [Stat_RptTemplatesExpDfn] " + cWhereIn_Tid; }

                    // List order is the order in which the XML files are written; the two optional
                    // tables come last.
                    System.Collections.ArrayList alJoinSelectSqls = new System.Collections.ArrayList();
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCatalog]", cSql3));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptGroupsCatalog_R]", cSql5));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptGroups]", cSql6));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptTemplates]", cSql7));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptTemplate_Files]", cSql8));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptTemplateDsc_Files]", cSql9));

                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptAreaDfn]", cSql10));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCellPostil]", cSql11f));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptPostil_Files]", cSql11f_2));

                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCellState]", cSql12c));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCheckCdt]", cSql12c_2));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCoverDfn]", cSql12c_3));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCoverPos]", cSql12c_4));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptDataDefine]", cSql12q));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptDataDfn]", cSql12r));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptRCDfn]", cSql12d));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCatalog_Files]", cSql12x));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCellSQL]", cSql13l));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCatalogCfg]", cSql14l));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCheckPoint]", cSql15l));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCompareTemplates]", cSql16l));
                    alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptCompareTempCell]", cSql17l));
                    alJoinSelectSqls.Add(new JoinSelectSql("[S_Constant]", cSql171));
                    // An optional table is added only when its existence check produced a query.
                    if (cSqlAreaDfnEdit2 != "") { alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptAreaDfnEdit]", cSqlAreaDfnEdit2)); }
                    if (cSqlTemplatesExpDfn2 != "") { alJoinSelectSqls.Add(new JoinSelectSql("[Stat_RptTemplatesExpDfn]", cSqlTemplatesExpDfn2)); }

                    // Rows[0] is present because validation already found at least one row for
                    // this query.
                    DataTable dTab1 = DataSource.ExecuteQuery(cSql3);
                    // Spaces and backslashes are trimmed from both ends so the name works as one
                    // folder name; an empty name falls back to the catalog ID.
                    string cZipFileName = dTab1.Rows[0]["name"].ToString().Trim(new char[] { ' ', '\\' });
                    if (cZipFileName == "")
                    {
                        cZipFileName = cCatalogID;
                    }
                    // Trailing backslashes and spaces on the root are removed first, so root
                    // E:\zip\ with name Cat1 gives E:\zip\Cat1\.
                    string zipFileFill = cTempateZipPath.TrimEnd(new char[] { '\\', ' ' }) + "\\" + cZipFileName + "\\";//压缩文件文件夹

                    #region 创建目录
                    FileUtil.CreateDirectory(zipFileFill);
                    #endregion

                    JoinSelectSql fjss = null;
                    string c_onecXmlfilePath = "";//xml文件路径
                    for (int iii = 0; iii < alJoinSelectSqls.Count; iii++)
                    {
                        fjss = (JoinSelectSql)alJoinSelectSqls[iii];
                        // Brackets and spaces are stripped, so [Stat_RptGroups] becomes
                        // Stat_RptGroups.xml.
                        c_onecXmlfilePath = zipFileFill + fjss.TableName.Trim(new char[] { '[', ']',' ' }) + ".xml";
                        // Success returns an empty string, so the status changes only when a table
                        // fails.
                        cIsSucceedZip += ASqlAPathGoToAXmlFile(fjss.Sql, c_onecXmlfilePath);
                        // For every table, records the table name followed by the current status
                        // text.
                        cErrorTxt += "\r\n\r\n表：" + fjss.TableName.Trim(new char[] { '[', ']', ' ' }) + "\r\n错误信息：" + cIsSucceedZip;
                        // Gathers every export query for the allsql context value.
                        cWhere += "\r\n" + fjss.Sql;
                    }


                    //压缩
                    try
                    {
                        // The zip is placed beside the folder: E:\zip\Cat1\ becomes
                        // E:\zip\Cat1.zip.
                        string cZipFileFullName = zipFileFill.TrimEnd(new char[] { '\\', ' ' }) + ".zip";//压缩包文件
                        ZipUtil.ServerDir = cTempateZipPath;
                        ZipUtil.ZipFolder(zipFileFill, cZipFileFullName);
                        // With virtual path " \zip\ " and name Cat1 the link becomes
                        // \zip\Cat1.zip; zipFilePath is set only when zipping did not throw.
                        cTempateZipIISPath = "\\" + cTempateZipIISPath.Trim(new char[] { '\\', ' ' }) + "\\" + cZipFileName + ".zip";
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
                    // Validation failed: the key queries and filters are appended to the error
                    // text for diagnosis.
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
            // Runs one query and writes the DataSet holding the result to cPath as XML with inline
            // schema. Any exception is returned as its message, and success returns an empty
            // string.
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
