using System;
using System.Collections;
using System.Text;
using System.IO;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;
using SolraDex.BAP.Util;
using System.Web;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;

namespace SolraDex.XTDZ.Web.Daily
{
    /// <summary>
    /// 日常表DZ,定制导出
    /// </summary>
    class OutDingZhiInfo : SolraDex.ezWeb.Controller.Action
    {
        public OutDingZhiInfo()
		{
		}

        /// <summary>
        /// Exports the chosen templates. Each table's rows are written to their own XML file in one
        /// temp folder, and that folder is then zipped. The zip path and name reach the view only
        /// when every step succeeded.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Starts as "none". Each failure appends text to it, so any error message or
            // "ZipWrong" makes the final check fail.
            string errorStr = "none";
            string ErrorMessage="";
            string tidVal = "";
            string gidVal = "";
            string tblDir = "";
            string userReport301 = "日常统计定制信息";//zip文件名
            string rptZipFilePath="";
            tblDir = System.IO.Path.GetTempPath();//获取临时文件夹名   
            //Templates Biz tables / 模板主表 biz资料 /
            #region Templates Biz tables / 模板主表 biz资料
            if (request["arrTid"] != "")
            {
                // Both id lists are cleaned before they are spliced into the IN clauses below.
                tidVal = SafeIdList(request["arrTid"]);
                gidVal = SafeIdList(request["arrGid"]);
                //biz资料 / 模板主表 biz表
                string Sql_Daily_RptTemplates = "select * from Daily_RptTemplates where tid in (" + tidVal + ")";
                //biz Data / Report Template Description Document biz表
                string Sql_Daily_RptTemplate_Files = "select * from Daily_RptTemplate_Files where fileid in (" + tidVal + ")";
                //biz Data / Report of the report area defined table biz表
                string Sql_Daily_RptAreaDfn = "select * from Daily_RptAreaDfn where tid in (" + tidVal + ")";
                //biz Data / Report Record Report area delimits the table biz表
                string Sql_Daily_RptRecordDefine = "select * from Daily_RptRecordDefine where rid in (select rid from Daily_RptAreaDfn where tid in (" + tidVal + "))";
                //biz Data / Report Summary of the report table biz表 定制表（Daily_RptRCDfn）
                string Sql_Daily_RptRCDfn = "select * from Daily_RptRCDfn where tid in (" + tidVal + ")";
                //biz Data / SQL statistics report cell biz表 定制表（Daily_RptCellSQL）
                string Sql_Daily_RptCellSQL = "select * from Daily_RptCellSQL where tid in (" + tidVal + ")";
                //biz data / group of statements define the report table biz表 定制表（Daily_RptGroups）
                string Sql_Daily_RptGroups = "select * from Daily_RptGroups where gid in (" + gidVal + ")";
                //biz Data / model biz report collection of 表
                string Sql_Daily_RptRecordSet = "select * from Daily_RptRecordSet where tid in (" + tidVal + ")";
                //biz Data / biz statistics and collection of records interface table 表
                string Sql_Daily_RptRecordInterface_R = "select * from Daily_RptRecordInterface_R where recordsetid in (select id from Daily_RptRecordSet where tid in (" + tidVal + "))";
                //biz Data / Report Register interface parameters 表 biz表
                string Sql_Daily_RptRecordInterface = "select * from Daily_RptRecordInterface where id in (select interfaceid from Daily_RptRecordInterface_R where recordsetid in (select id from Daily_RptRecordSet where tid in (" + tidVal + ")))";
                //biz Data / Source report directory biz for the SQL offers select table 表
                string Sql_Daily_RptReSqlSelect = "select * from Daily_RptReSqlSelect";
                // This query and the ReSqlSelect query have no filter, so those two tables are
                // exported whole whatever the selection.
                string Sql_Daily_RptTemplates_Type = "select * from Daily_RptTemplates_Type";
                //biz Data / Report Template defines the title of the table 表
                string Sql_Daily_RptAutoTitleDfn = "select * from Daily_RptAutoTitleDfn where tid in (" + tidVal + ")";
                //biz Data / Report on the template title biz表
                string Sql_Daily_RptAutoTitle = "select * from Daily_RptAutoTitle where tid in (" + tidVal + ")";
                //biz Data / Report Stats / Runtime 表 biz表 定制表（Daily_RptAutoCellSQL）
                string Sql_Daily_RptAutoCellSQL = "select * from Daily_RptAutoCellSQL where tid in (" + tidVal + ")";               
                //存放需要连表的临时表名称和相应的SQL语句
                ArrayList tblArray = new ArrayList();
                // Once brackets and spaces are trimmed, the bracketed name becomes the XML file
                // name, e.g. "[Daily_RptGroups]" gives Daily_RptGroups.xml.
                tblArray.Add(new JoinTable("[Daily_RptTemplates]", Sql_Daily_RptTemplates));
                tblArray.Add(new JoinTable("[Daily_RptTemplate_Files]", Sql_Daily_RptTemplate_Files));
                tblArray.Add(new JoinTable("[Daily_RptAreaDfn]", Sql_Daily_RptAreaDfn));
                tblArray.Add(new JoinTable("[Daily_RptRecordDefine]", Sql_Daily_RptRecordDefine));
                tblArray.Add(new JoinTable("[Daily_RptRCDfn]", Sql_Daily_RptRCDfn));
                tblArray.Add(new JoinTable("[Daily_RptCellSQL]", Sql_Daily_RptCellSQL));
                tblArray.Add(new JoinTable("[Daily_RptGroups]", Sql_Daily_RptGroups));
                tblArray.Add(new JoinTable("[Daily_RptRecordSet]", Sql_Daily_RptRecordSet));
                tblArray.Add(new JoinTable("[Daily_RptRecordInterface_R]", Sql_Daily_RptRecordInterface_R));
                tblArray.Add(new JoinTable("[Daily_RptRecordInterface]", Sql_Daily_RptRecordInterface));
                tblArray.Add(new JoinTable("[Daily_RptReSqlSelect]", Sql_Daily_RptReSqlSelect));
                tblArray.Add(new JoinTable("[Daily_RptTemplates_Type]", Sql_Daily_RptTemplates_Type));
                tblArray.Add(new JoinTable("[Daily_RptAutoTitleDfn]", Sql_Daily_RptAutoTitleDfn));
                tblArray.Add(new JoinTable("[Daily_RptAutoTitle]", Sql_Daily_RptAutoTitle));
                tblArray.Add(new JoinTable("[Daily_RptAutoCellSQL]", Sql_Daily_RptAutoCellSQL));
                //用于存放XML文件
                string dir = tblDir.TrimEnd(new char[] { '\\', ' ' }) + "\\" + userReport301 + "\\";
                // Does nothing if the folder already exists.
                Directory.CreateDirectory(dir);
                JoinTable tbl = null;
                string path = "";

                for (int i = 0; i < tblArray.Count; i++)
                {
                    tbl = (JoinTable)tblArray[i];
                    path = dir + tbl.TableName.Trim(new char[] { '[', ']', ' ' }) + ".xml";
                    // Returns "" on success, so only failures change errorStr.
                    errorStr += SqlGoToAXmlFile(tbl.Sql, path);
                }

                //打包化处理
                try
                {
                    // The zip sits beside the folder with the same name plus ".zip".
                    rptZipFilePath = dir.TrimEnd(new char[] { '\\', ' ' }) + ".zip";
                    ZipUtil.ServerDir = tblDir;
                    ZipUtil.ZipFolder(dir, rptZipFilePath);
                }
                catch (Exception ex)
                {
                    errorStr += "ZipWrong";
                    ErrorMessage = ex.Message;
                }

                //中文文件名需要编码处理
                string rptZipFileName = HttpUtility.UrlEncode(userReport301 + ".zip");
                // Trim removes spaces only, so any appended error text keeps the zip path out of
                // the context.
                if (errorStr.Trim(' ') == "none")
                {
                    form.Ctx.Put("zipFilePath", rptZipFilePath);
                    form.Ctx.Put("zipNname", rptZipFileName);
                }
            }
            #endregion
            return mapping.FindForward("success");
        }

        #region 函数
        /// <summary>
        /// 把逗号分隔的编号整理为带引号的安全列表
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private static string SafeIdList(string ids)
        {
            // Keeps only items made of word characters and hyphens, strips quotes and spaces, and
            // quotes each item again, e.g. "1, 'a-2',x;y" gives '1','a-2'. Items that fail the
            // pattern are dropped without notice.
            StringBuilder list = new StringBuilder();
            foreach (string id in (ids ?? "").Split(','))
            {
                string item = id.Trim(new char[] { '\'', ' ' });
                if (Regex.IsMatch(item, @"^[\w\-]+$"))
                {
                    if (list.Length > 0)
                    {
                        list.Append(",");
                    }
                    list.Append("'").Append(item).Append("'");
                }
            }
            // An empty list would produce "in ()", which is invalid SQL. "''" keeps the clause
            // valid and matches only an empty id.
            return list.Length > 0 ? list.ToString() : "''";
        }

        /// <summary>
        /// "biz Data / Reports biz needs to query the table list of temporary table
        /// "与SQL语句来源相关的类
        /// </summary>
        public class JoinTable
        {
            /// <summary>
            /// 临时表名称
            /// </summary>
            private string tableName;
            /// <summary>
            /// 产生临时表的SQL语句
            /// </summary>
            private string sql;

            /// <summary>
            /// Fixed pairing of a file-name key and the query that fills that file.
            /// </summary>
            public JoinTable(string tableName, string sql)
            {
                this.tableName = tableName;
                this.sql = sql;
            }

            public string TableName
            {
                get { return tableName; }
            }

            public string Sql
            {
                get { return sql; }
            }
        }

        /// <summary>
        /// SQL转换到xml文件
        /// </summary>
        /// <param name="cSql"></param>
        /// <param name="cPath"></param>
        /// <returns></returns>
        public static string SqlGoToAXmlFile(string cSql, string cPath)
        {
            try
            {
                // Relies on the returned table belonging to a DataSet. WriteSchema stores column
                // types, so the file reads back with the same types.
                DataTable dtTemp = DataSource.ExecuteQuery(cSql);
                dtTemp.DataSet.WriteXml(cPath,XmlWriteMode.WriteSchema);
                return "";
            }
            catch (Exception ex)
            {
                // Returns the error text instead of throwing, so the loop still exports the
                // remaining tables.
                return ex.Message;
            }
        }
        #endregion
    }
}
