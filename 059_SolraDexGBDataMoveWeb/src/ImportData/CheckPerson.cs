/*
 * Checks each person in an uploaded import folder against the database before import. The folder
 * is the session's FilePathname. A person whose code is already linked in A01_ImportRelation is
 * converted through UpdateA00Data and the result is logged. For every other person, existing A01
 * records with the same name, birth year and month, and sex are collected. Two parallel tables are
 * built from these matches, one describing the imported person and one the stored person, and both
 * are handed to the view along with any error.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.DataMove.Data;
using SolraDex.DBLog.Web;
using System.Data.SqlClient;

using NVelocity;
using NVelocity.App;

namespace SolraDex.GBDataMove.Web.ImportData
{
    class CheckPerson : SolraDex.ezWeb.Controller.Action
    {
        string path = "A01_Agent.xml";  //人员基本情况表 
        string pathtemp = "A01_function.xml";
        string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        /// <summary>
        /// The log file name holds the current time with its colons removed, since colons are not
        /// allowed in Windows file names.
        /// </summary>
        WriteLog log = new WriteLog("updateA00" + DateTime.Now.ToString().Replace(":", "") + ".txt");

        /// <summary>
        /// Doubles every apostrophe so the value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil.
        /// </summary>
        private static string SqlText(object value)
        {
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns the year at index 0 and the month at index 1. A DateTime gives unpadded numbers;
        /// text is split on '-' or '/', so text in year-month-day order gives the same two leading
        /// parts.
        /// </summary>
        private static string[] BirthParts(object value)
        {
            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                return new string[] { d.Year.ToString(), d.Month.ToString() };
            }
            return value.ToString().Split('-', '/');
        }

        #region public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSet ds1 = new DataSet();//导入数据
            DataSet tempds = new DataSet();
            DataTable tbl = new DataTable();
            DataTable OldTbl = new DataTable();
            #region 读取文件

            string foldertemp = request["foldername"];
            string xmlpath1 = Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            // Forward slashes become backslashes so the session path joins cleanly with the
            // backslash-built folder paths below.
            xmlpath1 = xmlpath1.Replace("/", "\\");
            string xmlpath2 = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // xmlpathtemp is the import folder itself; A01_function.xml is appended to it at read
            // time and it is also passed to UpdateA00Data.
            string xmlpathtemp = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\" + xmlpath1;
            // When FilePathname is empty nothing is read, ds1 has no tables, and the loop below
            // throws into the catch, which reports the error, so the page gets neither table.
            if (xmlpath1 != null && xmlpath1 != "")
            {
                xmlpath2 = xmlpath2 + xmlpath1 + "\\" + path;
                try
                {
                    ds1.ReadXml(xmlpath2, XmlReadMode.Auto);
                    tempds.ReadXml(xmlpathtemp + "\\" + pathtemp, XmlReadMode.Auto);
                }
                catch (System.Exception ex)
                {
                    form.Ctx.Put("err", ex.Message.ToString());
                    // A read failure ends the action here with only err set, so neither result
                    // table is built.
                    return mapping.FindForward("success");
                }

            }
            #endregion
            //添加表头
            tbl.Columns.Add("导入人员标识", typeof(string));
            tbl.Columns.Add("姓名", typeof(string));

            tbl.Columns.Add("信息", typeof(string));

            tbl.Columns.Add("数据库中同名人员标识", typeof(string));


            // OldTbl has the same columns as tbl; rows are added to both in pairs, so row i of
            // each describes the same match, imported side versus database side.
            OldTbl.Columns.Add("导入人员标识", typeof(string));
            OldTbl.Columns.Add("姓名", typeof(string));

            OldTbl.Columns.Add("信息", typeof(string));

            OldTbl.Columns.Add("数据库中同名人员标识", typeof(string));
            try
            {
                foreach (DataRow dr in ds1.Tables[0].Rows)
                {
                    // Finds whether this imported code is already linked to a local A00.
                    string sqlStr = "SELECT importA00,A00  from A01_ImportRelation where importA00='" + SqlText(dr["编码"]) + "'";

                    DataTable resultTable = DataSource.ExecuteQuery(sqlStr);
                    string strSql;
                    if (resultTable.Rows.Count != 0)
                    {
                        // Already-linked people only get converted and logged; they add no rows to
                        // either table.
                        UpdateA00Data ptlA00 = new UpdateA00Data();
                        ptlA00.Path = xmlpathtemp;
                        if (ptlA00.ImportA002A00(resultTable.Rows[0]["a00"].ToString(), dr["编码"].ToString(),log))
                        {
                            log.WriteLoge(dr["编码"].ToString() + "人员转换完成！");
                        }
                        else
                        {
                            log.WriteLoge(dr["编码"].ToString() + "人员转换失败！");
                        }
                    }
                    else
                    {
                        #region
                        // Candidates exclude the record whose A00 equals the imported code and any
                        // A00 already linked. Sex is matched through the GB22611 caption joined on
                        // A0104.
                        strSql = "SELECT a01.[A00],a01_function.GetPersonBaseInf as inf FROM a01 ";
                        strSql += "LEFT JOIN [dbo].[GB22611] ON [dbo].[GB22611].[Dmcod]=a01.[A0104] ";
                        strSql += "LEFT JOIN [dbo].[A01_Function] ON [dbo].[A01].[A00] = [dbo].[A01_Function].[A00] ";
                        strSql += "WHERE a01.[A00]<>'" + SqlText(dr["编码"]) + "' and  a01.[A0101]='" + SqlText(dr["姓名"]);
                        // 出生日期 gives the year as part 0 and the month as part 1, split on '-' or
                        // '/' (a DateTime value gives its own year and month).
                        strSql += "' AND Month(a01.A0107)='" + SqlText(BirthParts(dr["出生日期"])[1]);
                        strSql += "'  AND Year(a01.A0107)='" + SqlText(BirthParts(dr["出生日期"])[0]);
                        strSql += "' AND  [GB22611].[DmCpt]='" + SqlText(dr["性别"]) + "' ";
                        strSql += "and a01.a00 not in (select a00 from A01_ImportRelation) ";
                        resultTable = DataSource.ExecuteQuery(strSql);
                        // Each candidate produces one row pair, so a person with no candidates
                        // adds nothing and one with three adds three pairs sharing the same
                        // imported id.
                        foreach (DataRow drc in resultTable.Rows)
                        {

                            DataRow dr1 = tbl.NewRow();
                            DataRow dr2 = OldTbl.NewRow();

                            dr1["导入人员标识"] = dr["编码"].ToString();
                            dr1["姓名"] = dr["姓名"].ToString();
                            string perinf = "";
                            try
                            {
                                // If the function XML has no row for this code, the exception is
                                // swallowed and the imported-side info stays empty.
                                perinf = tempds.Tables[0].Select("a00='" + SqlText(dr["编码"]) + "'")[0]["GetPersonBaseInf"].ToString();
                            }
                            catch
                            {
                            }
                            dr1["信息"] = perinf;
                            dr1["数据库中同名人员标识"] = drc["a00"];

                            dr2["导入人员标识"] = dr["编码"].ToString();
                            dr2["姓名"] = dr["姓名"].ToString();
                            dr2["信息"] = drc["inf"].ToString();
                            dr2["数据库中同名人员标识"] = drc["a00"].ToString();

                            tbl.Rows.Add(dr1);
                            OldTbl.Rows.Add(dr2);
                        }
                        #endregion
                    }
                }
                // The tables are published only when every imported row was processed; an
                // exception mid-loop leaves them unset and sets err instead.
                form.Ctx.Put("DWDataTble", tbl);
                form.Ctx.Put("OldDWDataTble", OldTbl);
            }
            catch (System.Exception ex)
            {
                form.Ctx.Put("err", ex.Message.ToString());
            }

            // The action forwards to "success" whether or not an error occurred, so the view must
            // check err.
            return mapping.FindForward("success");
        }
        #endregion

    }
}
