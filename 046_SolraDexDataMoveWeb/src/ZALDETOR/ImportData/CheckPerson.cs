/*
 * Checks the persons in an uploaded import package against the database before import. It reads
 * the person list from A01_Agent.xml and the function data from A01_function.xml in the session's
 * upload folder. A person already mapped in A01_ImportRelation has its id converted through
 * UpdateA00Data. Every other person is matched by name, birth year and month, and sex against
 * database persons with no import relation. Each match adds a pair of rows, one with the imported
 * details and one with the existing person's details, to two tables the view shows. Conversion
 * results go to a log file.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.IO;

using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;


namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class CheckPerson : SolraDex.ezWeb.Controller.Action
    {
        string path = "A01_Agent.xml";
        string pathtemp = "A01_function.xml";
        /// <summary>
        /// Field initializers run when the action is built, so building it needs a current HTTP
        /// context with NODE_ID in the session.
        /// </summary>
        string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        /// <summary>
        /// Colons are removed from the time text because a Windows file name cannot contain them.
        /// </summary>
        WriteLog log = new WriteLog("updateA00" + DateTime.Now.ToString().Replace(":", "") + ".txt");
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSet ds = new DataSet();
            DataSet dstemp = new DataSet();
            DataTable dtable = new DataTable();
            DataTable oldtable = new DataTable();
            string folderName = request["foldername"];
            string filePath = Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            // The session path is switched to backslashes so it joins with the Windows-style base
            // folder.
            filePath = filePath.Replace("/", "\\");
            string FilePathTemp = SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            string importFolder = SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\" + filePath;
            // Without a folder in the session no file is read and ds has no tables. ds.Tables[0]
            // then throws in the loop below, and the outer catch leaves the view without result
            // tables.
            if (filePath != null && filePath != "")
            {
                FilePathTemp = FilePathTemp + filePath + "\\" + path;
                try
                {
                    ds.ReadXml(FilePathTemp, XmlReadMode.Auto);
                    dstemp.ReadXml(importFolder + "\\" + pathtemp, XmlReadMode.Auto);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("err", ex.Message.ToString());
                    return mapping.FindForward("success");
                }
            }
            // dtable holds the imported side of each possible match and oldtable the database
            // side. They are filled together, so row i of one pairs with row i of the other.
            dtable.Columns.Add("导入人员标识", typeof(string));
            dtable.Columns.Add("姓名", typeof(string));
            dtable.Columns.Add("信息", typeof(string));
            dtable.Columns.Add("数据库中同名人员标识", typeof(string));

            oldtable.Columns.Add("导入人员标识", typeof(string));
            oldtable.Columns.Add("姓名", typeof(string));
            oldtable.Columns.Add("信息", typeof(string));
            oldtable.Columns.Add("数据库中同名人员标识", typeof(string));
            try
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string sql = "SELECT importA00,A00  from A01_ImportRelation where importA00='" + dr["编码"].ToString().Replace("'", "''") + "'";
                    DataTable dttemp = DataSource.ExecuteQuery(sql);
                    // A person already in A01_ImportRelation is not offered for matching. Instead,
                    // its imported id is converted to the mapped database id and the outcome is
                    // logged.
                    if (dttemp.Rows.Count != 0)
                    {
                        UpdateA00Data updatea00 = new UpdateA00Data();
                        updatea00.Path = importFolder;
                        if (updatea00.ImportA002A00(dttemp.Rows[0]["a00"].ToString(), dr["编码"].ToString(), log))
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
                        sql = "SELECT a01.[A00],a01_function.GetPersonBaseInf as inf FROM a01 ";
                        sql += "LEFT JOIN [dbo].[GB22611] ON [dbo].[GB22611].[Dmcod]=a01.[A0104] ";
                        sql += "LEFT JOIN [dbo].[A01_Function] ON [dbo].[A01].[A00] = [dbo].[A01_Function].[A00] ";
                        // A candidate must have a different id from the imported person, the same
                        // name, birth year, month and sex, and must not already be the target of
                        // an import relation.
                        sql += "WHERE a01.[A00]<>'" + dr["编码"].ToString().Replace("'", "''") + "' and  a01.[A0101]='" + dr["姓名"].ToString().Replace("'", "''");
                        // Index 1 of BirthParts is the month and index 0 is the year.
                        sql += "' AND Month(a01.A0107)='" + BirthParts(dr["出生日期"])[1].ToString().Replace("'", "''");
                        sql += "'  AND Year(a01.A0107)='" + BirthParts(dr["出生日期"])[0].ToString().Replace("'", "''");
                        sql += "' AND  [GB22611].[DmCpt]='" + dr["性别"].ToString().Replace("'", "''") + "' ";
                        sql += "and a01.a00 not in (select a00 from A01_ImportRelation) ";
                        dttemp = DataSource.ExecuteQuery(sql);
                        foreach (DataRow trow in dttemp.Rows)
                        {

                            DataRow dr1 = dtable.NewRow();
                            DataRow dr2 = oldtable.NewRow();
                            dr1["导入人员标识"] = dr["编码"].ToString();
                            dr1["姓名"] = dr["姓名"].ToString();
                            string infos = "";
                            try
                            {
                                // The imported detail text is the GetPersonBaseInf of the row with
                                // the same a00 in the function file. If there is no such row, the
                                // exception is swallowed and the text stays empty.
                                infos = dstemp.Tables[0].Select("a00='" + dr["编码"].ToString() + "'")[0]["GetPersonBaseInf"].ToString();
                            }
                            catch { }
                            dr1["信息"] = infos;
                            dr1["数据库中同名人员标识"] = trow["a00"];
                            dr2["导入人员标识"] = dr["编码"].ToString();
                            dr2["姓名"] = dr["姓名"].ToString();
                            dr2["信息"] = trow["inf"].ToString();
                            dr2["数据库中同名人员标识"] = trow["a00"].ToString();
                            dtable.Rows.Add(dr1);
                            oldtable.Rows.Add(dr2);
                        }

                    }
                }
                form.Ctx.Put("DWDataTble", dtable);
                form.Ctx.Put("OldDWDataTble", oldtable);
            }
            catch
            {

            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns the year and month as strings. A DateTime is read directly. Any other value is
        /// split on '-' or '/', so text in year-month-day order gives year, month and day, and
        /// callers use only the first two.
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
    }
}
