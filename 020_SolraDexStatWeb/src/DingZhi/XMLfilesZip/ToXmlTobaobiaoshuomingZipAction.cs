/*
 * Exports the Stat_RptTemplatesExpDfn rows for the templates of one report catalog as a single XML
 * file, and zips it in a folder named after the catalog with 说明 appended. Execute reads catalogIDs
 * and runs the catalog-to-group-to-template queries once, to check that they execute and that the
 * catalog exists. It then writes the one export through ASqlAPathGoToAXmlFile and zips the folder.
 * The status, error text, download path and the SQL used are put into the form context before
 * forwarding to "success".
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
    /// 由根据模板和目录生成的wordxml文件压缩文件 的Action
    /// </summary>
    class ToXmlTobaobiaoshuomingZipAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造 ToXmlTobaobiaoshuomingZipAction 的新实例
        /// </summary>
        public ToXmlTobaobiaoshuomingZipAction()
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
            // Stays "none" only if neither "XmlWrong" nor "ZipWrong" was appended; it then becomes
            // "ok", and it is set to "not" when input or validation fails.
            string cIsSucceedZip = "none";
            string cErrorTxt = "";
            string cCatalogID = "";  // hdp03ztdzfx|hdp04ztdzfx
            string cTempateZipPath = "";  // D:\\zipForTempate\\
            string cTempateZipIISPath = "";  // /zipForTempate
            string cWhere = "";
            // Holds the export query; it stays empty when validation fails, so allsql then carries
            // no query.
            string cSql = "";
            try
            {
                // A missing catalogIDs makes ToString throw on null; the empty catch leaves the
                // value empty and leads to the "not" branch. Quotes are doubled for the literals
                // below.
                cCatalogID = request["catalogIDs"].ToString().Replace("'", "''");
                cTempateZipPath = StatWebConstant.Instance.TemplateZIPPath;
                cTempateZipIISPath = StatWebConstant.Instance.TemplateZIPIISPath;
            }
            catch { }

            if (cCatalogID != "" && cTempateZipPath != "" && cTempateZipIISPath != "")
            {
                cErrorTxt += "catalogIDs：" + cCatalogID;

                string cSql2 = "select [Gid] from [Stat_RptGroupsCatalog_R] where [Cid]='" + cCatalogID + "'";
                string cSql1 = "select [Tid] from [Stat_RptTemplates] where [Gid] in (" + cSql2 + ")";

                //wherein
                string cWhereIn_Gid = " where [Gid] in (" + cSql2 + ")";
                string cWhereIn_Tid = " where [Tid] in (" + cSql1 + ")";

                string cSql11 = "select [StyleFile] from [Stat_RptCellPostil] " + cWhereIn_Tid;

                string cWhere110 = " where [fileId] in (" + cSql11 + ")";

                string cSql3 = "select * from [Stat_RptCatalog] where [Cid]='" + cCatalogID + "'";
                bool bIsSucceed = false;
                try
                {
                    // Results are discarded; these calls only check that the queries run and that
                    // the catalog row exists before any file is written.
                    DataSource.ExecuteQuery(cSql2);
                    DataSource.ExecuteQuery(cSql1);
                    DataSource.ExecuteQuery(cSql11);
                    if (DataSource.ExecuteQuery(cSql3).Rows.Count == 0)
                    {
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

                    DataTable dTab1 = DataSource.ExecuteQuery(cSql3);
                    // The suffix is appended to the trimmed name column, so catalog name Cat1
                    // gives the folder and zip name Cat1说明.
                    string cZipFileName = dTab1.Rows[0]["name"].ToString().Trim(new char[] { ' ', '\\' })+"说明";
                    if (cZipFileName == "")
                    {
                        cZipFileName = cCatalogID+"说明";
                    }
                    // Root E:\zip\ with name Cat1说明 gives E:\zip\Cat1说明\; trailing separators on
                    // the root are removed first.
                    string zipFileFill = cTempateZipPath.TrimEnd(new char[] { '\\', ' ' }) + "\\" + cZipFileName + "\\";//压缩文件文件夹

                    #region 创建目录
                    FileUtil.CreateDirectory(zipFileFill);
                    #endregion

                    string c_onecXmlfilePath = "";//xml文件路径
                    // The same catalog-to-group-to-template chain as the validation queries,
                    // written inline; {0} is replaced by the quote-doubled catalog ID.
                    cSql = @"SELECT * FROM Stat_RptTemplatesExpDfn WHERE tid IN ( 
		                                                select tid  from stat_rpttemplates where gid in (
			                                                select gid from stat_rptgroupscatalog_r where cid='{0}' 
		                                                )
	                                                )";
                    cSql = string.Format(cSql,cCatalogID);
                    c_onecXmlfilePath = zipFileFill + "Stat_RptTemplatesExpDfn.xml";
                    string cXmlErr = ASqlAPathGoToAXmlFile(cSql, c_onecXmlfilePath);
                    // Only the marker XmlWrong goes into the status; the message itself goes to
                    // the error text.
                    if (cXmlErr != "")
                    {
                        cIsSucceedZip += "XmlWrong";
                    }
                    cErrorTxt += "\r\n\r\n表Stat_RptTemplatesExpDfn：" + cSql + "\r\n错误信息：" + cXmlErr;


                    //压缩
                    try
                    {
                        // The zip is placed beside the folder, with .zip in place of the trailing
                        // backslash.
                        string cZipFileFullName = zipFileFill.TrimEnd(new char[] { '\\', ' ' }) + ".zip";//压缩包文件
                        ZipUtil.ServerDir = cTempateZipPath;
                        ZipUtil.ZipFolder(zipFileFill, cZipFileFullName);
                        cTempateZipIISPath = "\\" + cTempateZipIISPath.Trim(new char[] { '\\', ' ' }) + "\\" + cZipFileName + ".zip";
                        form.Ctx.Put("zipFilePath", cTempateZipIISPath);
                    }
                    catch (Exception ex)
                    {
                        cIsSucceedZip += "ZipWrong";
                        cErrorTxt += ex.Message;
                    }
                    // A value still equal to "none" means both the XML write and the zip step
                    // succeeded.
                    if (cIsSucceedZip.Trim(new char[] { ' ' }) == "none")
                    {
                        cIsSucceedZip = "ok";
                    }
                }
                else
                {
                    cIsSucceedZip = "not";
                    cErrorTxt += "\r\n" + cSql2 + "\r\n" + cSql1 + "\r\n" + cSql11 + "\r\n" +
                        cWhereIn_Gid + "\r\n" + cWhereIn_Tid + "\r\n" + cWhere110;
                }

                // Logs the export query, or nothing if validation failed before it was built.
                cWhere += "\r\n\r\n" + cSql;
                form.Ctx.Put("allsql", cWhere);
            }
            else
            {
                cIsSucceedZip = "not";
                cErrorTxt = "catalogIDs为空。\r\n或者\r\n没有在Constant.cs和D:modules\\Stat\\config\\constant.cfg.xml配置zip文件存放的虚拟目录。";
            }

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
