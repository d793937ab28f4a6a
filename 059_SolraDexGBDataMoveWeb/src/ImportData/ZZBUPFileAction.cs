/*
 * Imports an unpacked data package from a folder under the DataImport directory into the database.
 * Each table code listed in S_INPUT_OUTPUT_XML is read from Tables\<code>.xml into a DataTable,
 * B01 (when present) is checked against the configured root unit, and the tables are written as
 * one SQL batch. Execute stores rootb00 and optype in fields that ReadXMLToDT, IsInitUnit and
 * UpdateData read later, so they must be set before DealXMLAction runs. After the batch, FILEINFO
 * attachments are registered and copied, matching photos are copied, the A1701 text of each A01
 * row is split into BJJA16 rows, and A01 ordering is recomputed. The A01 and B01 tables go to the
 * form context for the success view, or the exception message for the error view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Text.RegularExpressions;
using SolraDex.GBXXGL;

namespace SolraDex.GBDataMove.Web.ImportData
{
    /// <summary>
    /// ZZBUPFileAction上传Action
    /// ------------------------------------------
    /// 创建时间：2012-11-9>
    /// 修改时间：2012-11-9>
    /// </summary>
    class ZZBUPFileAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Root unit code from s_constant. It stays empty if the lookup fails, which turns off the
        /// B0144B substitution in ReadXMLToDT and changes the outcome of IsInitUnit.
        /// </summary>
        public string rootb00 = "";
        /// <summary>
        /// Import mode from the request. A value of "huifu" (any case) makes UpdateData clear all
        /// data first and import the root B01 row as well.
        /// </summary>
        public string optype = "";
        /// <summary>
        /// IsInitUnit only checks the unit while this is empty.
        /// </summary>
        public string oneb00 = "";
        /// <summary>
        /// 批量上传主处理函数。接收文件，执行自定义Action。
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing fullpath becomes "", which IsInsideFolder rejects below because it
            // resolves to the current directory rather than the import folder.
            string path = request["fullpath"] ?? "";
            optype = request["optype"] ?? "";
            try
            {
                // A null result or a failed query throws, and the empty catch below swallows it,
                // leaving rootb00 empty and the import going on without a root unit.
                rootb00 = SolraDex.GBXXGL.DataSource.ExecuteScalar("select CValue from s_constant where CName = 'rootb00' ").ToString();

            }
            catch { }

            try
            {
                // The request supplies the path, so it is resolved and must lie under the
                // DataImport folder before any file under it is read.
                if (!IsInsideFolder(SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\", path))
                {
                    throw new Exception("导入路径无效");
                }
                DataTable dt_A01 = new DataTable();
                DataTable dt_B01 = new DataTable();
                // The two tables are filled by reference. They stay empty when the package has no
                // A01 or B01 table.
                DealXMLAction(path, ref dt_A01, ref dt_B01);

                // Runs after all data, attachments and BJJA16 rows are written, so the ordering
                // sees the imported rows.
                SolraDex.GBXXGL.Web.UpDateUnitSortResultAction.SetA01Order_All();

                // The view reads these keys. The dataSource entry gives it a DataSource instance
                // to run its own queries with.
                form.Ctx.Put("data_a01", dt_A01);
                form.Ctx.Put("data_b01", dt_B01);
                form.Ctx.Put("dataSource", new SolraDex.GBXXGL.DataSource());


                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // Every failure, including the path check and the unit check, reaches the user
                // only as this message text.
                form.Ctx.Put("err", ex.Message.ToString());
                return mapping.FindForward("err");
            }
        }

        /// <summary>
        /// Reads every configured table from the package, checks the unit, writes the data and
        /// attachments, then copies photos and rebuilds BJJA16. The method returns true on every
        /// path that does not throw, so callers learn about failure only through exceptions.
        /// </summary>
        private bool DealXMLAction(String fullpath, ref DataTable dt_A01, ref DataTable dt_B01)
        {
            System.Data.DataSet dsTmp = new DataSet();
            System.Data.DataSet ds = new DataSet();
            // DISTINCT keeps each table code once, which matters because a DataSet rejects two
            // tables with the same name.
            DataTable table = SolraDex.GBXXGL.DataSource.ExecuteQuery("SELECT DISTINCT TBLCOD FROM  S_INPUT_OUTPUT_XML");
            DataTable tableXml = new DataTable();
            try
            {
                foreach (DataRow dr in table.Rows)
                {
                    // A missing XML file still yields an empty table with the configured columns,
                    // so later code can test for tables by name without checking files.
                    tableXml = ReadXMLToDT(fullpath + "\\Tables\\" + dr["TBLCOD"].ToString() + ".xml", dr["TBLCOD"].ToString());
                    dsTmp.Tables.Add(tableXml);
                }

                if (dsTmp.Tables.Contains("B01"))
                {
                    // Checked on a copy before anything is written, so a package from another unit
                    // fails with no database changes.
                    if (!IsInitUnit(dsTmp.Tables["B01"].Copy()))
                    {
                        throw new Exception("您所导入的数据文件非本单位的上报数据文件，无法导入。");
                    }
                }

                // UpdateData removes B01 and A01 from the set it is given. Passing a copy keeps
                // dsTmp whole for the photo and BJJA16 steps below.
                ds = dsTmp.Copy();
                UpdateData(ds);
                DealAttachMent(fullpath);
            }
            catch (Exception ex)
            {
                // Rethrowing with only the message drops the original exception type and stack.
                // Execute shows just the message.
                throw new Exception(ex.Message);
            }

            // ZHAOPIAN_PATH is read from the cached constants table and combined with AppPath. A
            // missing key throws here, outside the try block.
            string sPhotoPath = SolraDex.ezWeb.Constant.AppPath + SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
            if (dsTmp.Tables.Contains("A01"))
            {
                moveFiles(fullpath + "\\Photos\\", sPhotoPath, dsTmp.Tables["A01"]);
                dt_A01 = dsTmp.Tables["A01"].Copy();

                // Uses the imported rows, not the database, so only A01 rows in this package get
                // their BJJA16 rows rebuilt.
                UpdateA17(dt_A01);
            }
            if (dsTmp.Tables.Contains("B01"))
                dt_B01 = dsTmp.Tables["B01"].Copy();
            return true;

        }

        /// <summary>
        /// For each A01 row, splits its A1701 text into lines, each line into a date range and a
        /// text part, and replaces that row's BJJA16 rows with one row per non-blank line. Each A00
        /// runs as its own batch through ExecuteNonQuery_2.
        /// </summary>
        public void UpdateA17(DataTable dt_A01)
        {
            foreach (DataRow drA01 in dt_A01.Rows)
            {
                ArrayList sPGArr = new ArrayList();

                string sA1701Year = "";
                string sA1701Mon = "";
                string sA1701Name = "";
                string sSql = "";

                // A00 links the BJJA16 rows to the A01 row. It is used for both the delete and
                // every insert.
                string sA00 = drA01["A00"].ToString();

                DateTime dtTmp = new DateTime();
                string sA1701 = drA01["A1701"].ToString().Trim();

                // These six patterns mark a line break that comes before a full-width or ASCII
                // opening bracket (optionally after up to 17 ASCII or full-width spaces) with ∮.
                // The bracketed continuation then stays in the same entry when the text is split
                // on line breaks, and ∮ is turned back into a line break per entry.
                sA1701 = Regex.Replace(sA1701, @"\r\n（", "∮（");
                sA1701 = Regex.Replace(sA1701, @"\r\n {0,17}（", "∮（");
                sA1701 = Regex.Replace(sA1701, @"\r\n　{0,17}（", "∮（");
                sA1701 = Regex.Replace(sA1701, @"\r\n\(", "∮\\(");
                sA1701 = Regex.Replace(sA1701, @"\r\n {0,17}\(", "∮\\(");
                sA1701 = Regex.Replace(sA1701, @"\r\n　{0,17}\(", "∮\\(");
                // Removes any whitespace left before an opening bracket, so a bracket joins the
                // preceding text.
                sA1701 = Regex.Replace(sA1701, @"\s*（", "（");
                sA1701 = Regex.Replace(sA1701, @"\s*\(", "(");
                // Normalizes line endings in two steps: a bare \n becomes \r\n, and an existing
                // \r\n (now \r\r\n) collapses back. The split below then sees a single \r\n
                // separator either way.
                sA1701 = Regex.Replace(sA1701, @"\n", "\r\n");    // 先将\n转成\r\n
                sA1701 = Regex.Replace(sA1701, @"\r\r\n", "\r\n");    // 再将 \r\r\n 替换成 \r\n
                // The delete is always the first statement, so the per-row batch is never empty
                // and old BJJA16 rows are removed even when no line survives.
                sPGArr.Add("delete from BJJA16 where A00 = '" + EscapeSql(sA00) + "';");


                String[] arrAllA17 = Regex.Split(sA1701, "\r\n");
                for (int j = 0; j < arrAllA17.Length; j++)
                {
                    sA1701Year = "";
                    sA1701Mon = "";
                    sA1701Name = "";
                    sSql = "";

                    String myA17 = arrAllA17[j].ToString().Trim().Replace("∮", "\r\n");
                    // Two spaces separate the date part from the text part. For example
                    // "2001.09--2005.07  Study" gives ["2001.09--2005.07", "Study"].
                    string[] arr = Regex.Split(myA17, "  ");

                    if (arr.Length >= 2)
                    {

                        // Tilde and long dashes become "-", runs of dashes collapse, and each "-"
                        // is doubled so the split works on "--". For example "2001.09—2005.07"
                        // becomes "2001.09--2005.07" and splits into ["2001.09", "2005.07"].
                        string[] arrDate = Regex.Split(arr[0].Trim().Replace("~", "-").Replace("―", "-").Replace("—", "-").Replace("--", "-").Replace("--", "-").Replace("-", "--"), "--");
                        if (arrDate.Length >= 2)
                        {
                            sA1701Year = arrDate[0].Trim();
                            // The first piece is the start and the last piece is the end. A single
                            // piece sets only the start.
                            sA1701Mon = arrDate[arrDate.Length - 1].Trim();
                        }
                        else if (arrDate.Length == 1)
                        {
                            sA1701Year = arrDate[0].Trim();
                        }

                        // Rejoins the rest with two spaces. Empty pieces from longer space runs
                        // add no separator, so "A  B    C" yields the text "B  C".
                        for (int n = 1; n < arr.Length; n++)
                        {
                            if (n != 1 && arr[n].Trim() != string.Empty) sA1701Name += "  ";
                            sA1701Name += arr[n];
                        }

                    }
                    else if (arr.Length == 1)
                    {
                        // A line without a two-space separator is treated as text only, with no
                        // dates.
                        sA1701Name = arr[0].ToString().Trim();
                    }

                    if (sA1701Year.Trim() == string.Empty && sA1701Mon.Trim() == string.Empty && sA1701Name.Trim() == string.Empty)
                    {
                        // Skipped lines still use up their index j, so IDs written below can have
                        // gaps.
                        continue;
                    }

                    // Dots are removed and "01" is appended as the day. "2001.09" becomes
                    // "20010901", which parses as 2001-09-01 and is kept. "2001" becomes "200101",
                    // which has the wrong length and is cleared. Text such as "今" is also cleared.
                    // A cleared value is written as NULL.
                    sA1701Year = sA1701Year.Replace(".", "");
                    if (sA1701Year != "") sA1701Year += "01";
                    if (sA1701Year.Length == 8)
                    {
                        if (!DateTime.TryParse(sA1701Year.Substring(0, 4) + "-" + sA1701Year.Substring(4, 2) + "-" + sA1701Year.Substring(6, 2), out dtTmp))
                            sA1701Year = "";
                    }
                    else
                    {
                        sA1701Year = "";
                    }

                    // The end date follows the same rule as the start date. An open end that is
                    // not eight digits after padding becomes NULL.
                    sA1701Mon = sA1701Mon.Replace(".", "");
                    if (sA1701Mon != "") sA1701Mon += "01";
                    if (sA1701Mon.Length == 8)
                    {
                        if (!DateTime.TryParse(sA1701Mon.Substring(0, 4) + "-" + sA1701Mon.Substring(4, 2) + "-" + sA1701Mon.Substring(6, 2), out dtTmp))
                            sA1701Mon = "";
                    }
                    else
                    {
                        sA1701Mon = "";
                    }

                    // ID is the line position (j + 1) in the normalized text. BJJA1699 is always
                    // 1. SqlValue turns each empty string into NULL and quotes and escapes the
                    // rest.
                    sSql =
                        string.Format("insert into BJJA16(RecordID,A00,ID,BJJA1601,BJJA1602,BJJA1603,BJJA1699) values(uuid(),{0},{1},{2},{3},{4},1);",
                                      SqlValue(sA00), SqlValue((j + 1).ToString()),
                                      SqlValue(sA1701Year),
                                      SqlValue(sA1701Mon),
                                      SqlValue(sA1701Name));
                    sPGArr.Add(sSql);

                }
               
                string sResult = "";
                foreach (string s in sPGArr)
                {
                    sResult += s;
                }
                // Statements are concatenated without separators between them. Each one already
                // ends in ";", so the batch forms one multi-statement command.
                if (sResult != string.Empty) SolraDex.GBXXGL.DataSource.ExecuteNonQuery_2(sResult);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Null and empty both give "", so callers never get a null from this method.
            if (string.IsNullOrEmpty(value)) return "";
            // Backslashes are doubled before quotes are escaped. In the other order, the backslash
            // added for each quote would itself be doubled and the quote would end the literal.
            // For example, O'Neil becomes O\'Neil.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// 生成SQL值，空值为null
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlValue(string value)
        {
            // Empty strings map to SQL NULL, not to an empty literal.
            if (string.IsNullOrEmpty(value)) return "null";
            return "'" + EscapeSql(value) + "'";
        }

        #region 读取XML转成DataTable
        /// <summary>
        /// Builds a DataTable whose columns are the configured field codes and fills one row per
        /// record element. The table is named TableName whatever the file holds, so DataSet lookups
        /// by code work.
        /// </summary>
        private DataTable ReadXMLToDT(String fullpath, string TableName)
        {
            DataTable retDataTable = new DataTable();
            DataTable tablefiled = new DataTable("IO_XML_FIELDS");
            // FILEINFO has a fixed column list because it is not read from S_INPUT_OUTPUT_XML.
            // DealAttachMent depends on exactly these seven columns.
            if (TableName.ToLower() == "fileinfo")
            {
                tablefiled.Columns.Add("FLDCOD", typeof(string));
                DataRow row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "A00";
                tablefiled.Rows.Add(row2);
                row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "RECORDID";
                tablefiled.Rows.Add(row2);
                row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "ID";
                tablefiled.Rows.Add(row2);
                row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "FILENAME";
                tablefiled.Rows.Add(row2);
                row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "FILETYPE";
                tablefiled.Rows.Add(row2);
                row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "BEIZHU";
                tablefiled.Rows.Add(row2);
                row2 = tablefiled.NewRow();
                row2["FLDCOD"] = "CREATEDATE";
                tablefiled.Rows.Add(row2);
                retDataTable.Columns.Add("A00", typeof(string));
                retDataTable.Columns.Add("RECORDID", typeof(string));
                retDataTable.Columns.Add("ID", typeof(string));
                retDataTable.Columns.Add("FILENAME".ToUpper(), typeof(string));
                retDataTable.Columns.Add("FILETYPE".ToUpper(), typeof(string));
                retDataTable.Columns.Add("BEIZHU".ToUpper(), typeof(string));
                retDataTable.Columns.Add("CREATEDATE".ToUpper(), typeof(string));
            }
            else
            {
                // Columns follow porder, and every value is stored as a string. Typing happens
                // later in UpdateData through s_FieldsDefine.
                tablefiled = SolraDex.GBXXGL.DataSource.ExecuteQuery("SELECT FLDCOD FROM  S_INPUT_OUTPUT_XML where TBLCOD ='" + TableName + "' order by porder  ");

                foreach (DataRow row in tablefiled.Rows)
                {
                    retDataTable.Columns.Add(row["FLDCOD"].ToString(), typeof(string));
                }
            }
            if (!System.IO.File.Exists(fullpath))
            {
                retDataTable.TableName = TableName;
                return retDataTable;
            }

            XmlDocument doc = new XmlDocument();
            XmlReaderSettings set = new XmlReaderSettings();
            // Comment nodes would otherwise appear among the record children and fail the
            // XmlElement cast below.
            set.IgnoreComments = true;//这一句设置让其忽略注释。
            XmlReader reader = XmlReader.Create(fullpath, set);
            doc.Load(reader);
            // The document root must be named "xml". Each child of it is a group whose own
            // children are the records, so records sit two levels down.
            XmlNode root = doc.SelectSingleNode("xml");
            XmlNodeList xNL = root.ChildNodes;

            foreach (XmlNode xn in xNL)
            {
                XmlNodeList xNL2 = xn.ChildNodes;
                foreach (XmlNode xn1 in xNL2)
                {
                    DataRow row1 = retDataTable.NewRow();

                    XmlElement element = (XmlElement)xn1;

                    foreach (DataRow rows in tablefiled.Rows)
                    {
                        // Attribute names are the upper-cased field codes. GetAttribute returns ""
                        // for a missing attribute, so absent fields come through as empty strings,
                        // not nulls.
                        row1[rows["FLDCOD"].ToString()] = element.GetAttribute(rows["FLDCOD"].ToString().ToUpper()).ToString();
                        if (TableName.ToUpper() == "B01" && rows["FLDCOD"].ToString().ToUpper() == "B0144B" && rootb00 != "")
                        {
                            // Applies only to B01 rows whose B00 differs from rootb00, and only
                            // when rootb00 is known. The root row itself keeps its B0144B.
                            if (element.GetAttribute("B00").ToString() != rootb00)
                            {

                                row1[rows["FLDCOD"].ToString()] = row1[rows["FLDCOD"].ToString()] == "" ? rootb00 : row1[rows["FLDCOD"].ToString()];


                            }
                        }
                        else if (TableName.ToUpper() == "B01" && rows["FLDCOD"].ToString().ToUpper() == "B01_ORDER")
                        {
                            try
                            {
                                // Values longer than four characters keep only their last three.
                                // For example "001012" becomes "012" and then 12. Shorter ones are
                                // parsed whole, so "07" becomes "7".
                                if (element.GetAttribute(rows["FLDCOD"].ToString().ToUpper()).ToString().Length > 4)
                                {
                                    string sOrder = element.GetAttribute(rows["FLDCOD"].ToString().ToUpper()).ToString();
                                    row1[rows["FLDCOD"].ToString()] = int.Parse(sOrder.Substring(sOrder.Length - 3)).ToString();
                                }
                                else
                                {
                                    row1[rows["FLDCOD"].ToString()] = int.Parse(element.GetAttribute(rows["FLDCOD"].ToString().ToUpper()).ToString()).ToString();
                                }
                            }
                            catch
                            {
                                // Empty or non-numeric order values, such as "" or "1a", fall back
                                // to 999 rather than failing the import.
                                row1[rows["FLDCOD"].ToString()] = "999";
                            }
                        }
                    }

                    retDataTable.Rows.Add(row1);
                }
            }

            // The reader is closed only on the success path. An exception above leaves it to be
            // collected.
            reader.Close();

            retDataTable.TableName = TableName;
            return retDataTable;

        }

        #endregion

        #region 数据库操作
        /// <summary>
        /// a01 b01 自动更新
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private bool UpdateData(DataSet ds)
        {
            string ExeSQL = "";
            try
            {
                if (optype.ToLower() == "huifu")
                {
                    // In restore mode the batch starts by calling proc_deleteall, so it runs
                    // inside the same batch as the inserts that follow.
                    ExeSQL += " call proc_deleteall; ";
                }
                DataTable tablefiled = null;
                DataTable tableData = null;
                string sFildCols;
                string sFildValues;
                string sFildUpdate;
                string sInsert = "";
                string sUpdate = "";
                string sDelete = "";
                string sReplaceTemp = "";
                // Tables in this list are upserted. A01 and B01 are handled and removed before the
                // generic loop, so there only A39 takes the upsert path.
                string[] arrCanRepeatName = { "A01", "B01", "A39" };


                if (ds.Tables.Contains("B01"))
                {
                    tablefiled = SolraDex.GBXXGL.DataSource.ExecuteQuery("SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = 'B01' ");

                    DataTable tableTmp = ds.Tables["B01"];
                    foreach (DataRow dr in tableTmp.Rows)
                    {
                        // Outside restore mode, the root unit's own row is never written, so the
                        // local copy of the root is kept.
                        if (optype.ToLower() != "huifu" && dr["B00"].ToString().ToUpper() == rootb00.ToUpper())
                        {
                            continue;
                        }
                        sFildCols = "";
                        sFildValues = "(";
                        sFildUpdate = "";
                        sUpdate = "";
                        foreach (DataColumn dc in tableTmp.Columns)
                        {
                            string dbtype = "C";
                            // Columns missing from s_FieldsDefine are treated as type "C".
                            if (tablefiled.Select("FldCod='" + dc.ColumnName + "'").Length == 0)
                            {
                                dbtype = "C";
                            }
                            else
                            {
                                dbtype = tablefiled.Select("FldCod='" + dc.ColumnName + "'")[0][1].ToString();
                            }
                            sFildCols += dc.ColumnName.ToUpper() + ",";
                            // A "{column}" placeholder is appended and then passed to
                            // ImportDataHelper.ReplaceSql with the cell text, type and column
                            // name. The same is done for the UPDATE list, so both halves get the
                            // same value.
                            sFildValues += "{" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref sFildValues, dr[dc.ColumnName].ToString(), dbtype, dc.ColumnName.ToString());
                            sFildUpdate += dc.ColumnName.ToUpper() + "= {" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref sFildUpdate, dr[dc.ColumnName].ToString(), dbtype, dc.ColumnName.ToString());
                        }
                        sFildValues = sFildValues.TrimEnd(',');
                        sFildValues += ")";
                        sFildCols = sFildCols.TrimEnd(',');
                        sInsert = " INSERT INTO  B01(" + sFildCols + ") VALUES " + sFildValues;

                        sFildUpdate = sFildUpdate.TrimEnd(',');
                        sUpdate = " UPDATE  " + sFildUpdate + " ";

                        // INSERT ... ON DUPLICATE KEY UPDATE makes each B01 row
                        // insert-or-overwrite, depending on the table's keys.
                        sReplaceTemp = " {0} ON DUPLICATE KEY  {1};  ";
                        sUpdate = string.Format(sReplaceTemp, sInsert, sUpdate);

                        ExeSQL += sUpdate;

                    }
                    // Removing B01 keeps the generic loop below from writing it a second time.
                    ds.Tables.Remove("B01");
                }

                if (ds.Tables.Contains("A01"))
                {
                    tablefiled = SolraDex.GBXXGL.DataSource.ExecuteQuery("SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = 'A01' ");

                    DataTable tableTmp = ds.Tables["A01"];
                    foreach (DataRow dr in tableTmp.Rows)
                    {
                        string sUpdateDel = "";
                        // Rows with a non-empty a0184 first run proc_DeletePersonByA0184 directly,
                        // outside the batch. This happens before the batch and before any
                        // restore-mode proc_deleteall.
                        if ((dr["a0184"]) + "" != "")
                        {
                            sUpdateDel = " call proc_DeletePersonByA0184('" + EscapeSql(dr["a0184"] + "") + "');";
                            SolraDex.GBXXGL.DataSource.ExecuteNonQuery_2(sUpdateDel);
                        }
                        sFildCols = "";
                        sFildValues = "(";
                        sFildUpdate = "";
                        sUpdate = "";
                        foreach (DataColumn dc in tableTmp.Columns)
                        {
                            string dbtype = "C";
                            if (tablefiled.Select("FldCod='" + dc.ColumnName + "'").Length == 0)
                            {
                                dbtype = "C";
                            }
                            else
                            {
                                dbtype = tablefiled.Select("FldCod='" + dc.ColumnName + "'")[0][1].ToString();
                            }
                            sFildCols += dc.ColumnName.ToUpper() + ",";
                            sFildValues += "{" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref sFildValues, dr[dc.ColumnName].ToString(), dbtype, dc.ColumnName.ToString());
                            sFildUpdate += dc.ColumnName.ToUpper() + "= {" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref sFildUpdate, dr[dc.ColumnName].ToString(), dbtype, dc.ColumnName.ToString());
                        }
                        sFildValues = sFildValues.TrimEnd(',');
                        sFildValues += ")";
                        sFildCols = sFildCols.TrimEnd(',');
                        sInsert = " INSERT INTO  A01(" + sFildCols + ") VALUES " + sFildValues;

                        sFildUpdate = sFildUpdate.TrimEnd(',');
                        sUpdate = " UPDATE " + sFildUpdate + " ";

                        sReplaceTemp = " {0} ON DUPLICATE KEY  {1};  ";
                        sUpdate = string.Format(sReplaceTemp, sInsert, sUpdate);

                        ExeSQL += sUpdate;
                    }
                    // Removed for the same reason as B01, so the generic loop skips it.
                    ds.Tables.Remove("A01");
                }

                // Handles every remaining table, FILEINFO included if it is configured. The rows
                // come from a copy, while column names are read from dtX, and both carry the same
                // columns.
                foreach (DataTable dtX in ds.Tables)
                {
                    tablefiled = SolraDex.GBXXGL.DataSource.ExecuteQuery("SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = '" + dtX.TableName + "' ");
                    tableData = dtX.Copy();
                    int i = 0;
                    foreach (DataRow dr in  tableData.Rows )
                    {
                        sFildCols = "";
                        sFildValues = "(";
                        sFildUpdate = "";
                        sUpdate = "";
                        foreach (DataColumn dc in dtX.Columns)
                        {
                            string dbtype = "C";
                            if (tablefiled.Select("FldCod='" + dc.ColumnName + "'").Length == 0)
                            {
                                dbtype = "C";
                            }
                            else
                            {
                                dbtype = tablefiled.Select("FldCod='" + dc.ColumnName + "'")[0][1].ToString();
                            }

                            sFildCols += dc.ColumnName.ToUpper() + ",";
                            sFildValues += "{" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref sFildValues, dr[dc.ColumnName].ToString(), dbtype, dc.ColumnName.ToString());
                            sFildUpdate += dc.ColumnName.ToUpper() + "= {" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref sFildUpdate, dr[dc.ColumnName].ToString(), dbtype, dc.ColumnName.ToString());
                        }

                        // A02 rows get an extra ID column numbered 1, 2, 3… in file order. The
                        // counter restarts for each table, not for each A00.
                        if (dtX.TableName.ToUpper() == "A02")
                        {
                            i++;
                            sFildValues += i + ",";
                            sFildCols += "ID,";
                        }
                        sFildValues = sFildValues.TrimEnd(',');
                        sFildValues += ")";
                        sFildCols = sFildCols.TrimEnd(',');

                        sFildUpdate = sFildUpdate.TrimEnd(',');
                        sUpdate = " UPDATE " + sFildUpdate + " ";   
                        if (arrCanRepeatName.Contains(dtX.TableName.ToUpper()))
                        {
                            sInsert = " INSERT INTO  " + dtX.TableName.ToUpper() + "(" + sFildCols + ") VALUES " + sFildValues;
                            sReplaceTemp = " {0} ON DUPLICATE KEY  {1};  ";
                            sUpdate = string.Format(sReplaceTemp, sInsert, sUpdate);

                            ExeSQL += sUpdate;
                        }
                        else
                        {
                            // For non-upsert tables, each row deletes any row with the same
                            // RECORDID and then inserts, so repeated imports replace rows rather
                            // than duplicate them.
                            sInsert = "delete from " + dtX.TableName.ToUpper() + " where RECORDID = '" + EscapeSql(dr["RECORDID"] + "") + "'; INSERT INTO  " + dtX.TableName.ToUpper() + "(" + sFildCols + ") VALUES " + sFildValues + ";";

                            sDelete = " DELETE FROM " + dtX.TableName.ToUpper() +
                            " WHERE A00 = '" + EscapeSql(dr["A00"] + "") + "'; ";

                            // The delete-by-A00 statement is added only once per A00 per table.
                            // Two A05 rows for the same A00 give one DELETE ... WHERE A00, then
                            // two RECORDID delete and insert pairs, so the package's rows replace
                            // all existing rows for that A00.
                            if (ExeSQL.IndexOf(sDelete) > -1)
                            {
                                ExeSQL += sInsert;
                            }
                            else
                            {
                                ExeSQL += sDelete;
                                ExeSQL += sInsert;
                            }
                        }
                    }
                }

                if (ExeSQL != "")
                {
                    // Appended last, so it also covers A01 rows imported in this batch. Any A01
                    // row with a NULL or empty BJXA0109 gets '1'.
                    ExeSQL += "update A01 set BJXA0109 = '1' where ifnull(BJXA0109,'')='';";
                    SolraDex.GBXXGL.DataSource.ExecuteNonQuery_2(ExeSQL);
                }



                return true;
            }
            catch (Exception ex)
            {
                
                    
                        throw new Exception(ex.Message);
                   

            }
        }
        #endregion
        #region 导入附件
        #region 导入附件
        /// <summary>
        /// Registers the files listed in FILEINFO.xml in one of three attachment tables and the
        /// attachment file tables, then copies them to the resource folder. Rows are skipped when
        /// their type is not in s_attachment_catalog or not one of the three handled types, or when
        /// the file name is unusable or the source file is missing.
        /// </summary>
        private bool DealAttachMent(String fullpath)
        {
            DataTable dtAttType = SolraDex.GBXXGL.DataSource.ExecuteQuery("SELECT CID,CatalogName FROM s_attachment_catalog");

            // Clock ticks serve as folder names. The value is increased for every row, so each
            // attachment gets its own target folder even within one tick.
            long sTime = DateTime.Now.Ticks;
            string newdirname = sTime.ToString();
            List<string[]> lst = new List<string[]>();
            string[] arrMove = new string[4];
            System.IO.FileInfo fileinfo = null;

            string sAppDir = "";
            string sFileName = "";
            string sTableName = "";
            try
            {
                DataTable tableFileInfo = ReadXMLToDT(fullpath + "\\Tables\\FILEINFO.xml", "FILEINFO");

                if (tableFileInfo.Rows.Count > 0)
                {
                    // ID is a string column, so this sort is textual: "10" comes before "2".
                    tableFileInfo.DefaultView.Sort = "ID ASC ";
                    DataTable table = tableFileInfo.DefaultView.ToTable();
                    foreach (DataRow dr in table.Rows)
                    {
                        sTime++;
                        newdirname = sTime.ToString();
                        if (dtAttType.Select("CatalogName='" + dr["FILETYPE"].ToString().Trim() + "'").Length == 0)
                        {
                            continue;
                        }

                        string sAttName = dr["FILENAME"].ToString().Trim();
                        // A name that differs from its own file-name part contains a directory,
                        // such as "..\x.doc", and is skipped so it cannot point outside the
                        // package.
                        if (sAttName == string.Empty || sAttName != System.IO.Path.GetFileName(sAttName))
                        {
                            continue;
                        }

                        // Layout: [0] catalog folder name, [1] relative target path including the
                        // tick folder and file name, [2] file name, [3] full source path in the
                        // package.
                        arrMove = new string[4];
                        fileinfo = null;
                        switch (dr["FILETYPE"].ToString().Trim())
                        {
                            case "考察材料":
                                sTableName = "A47";
                                sAppDir = "\\attachment\\考察材料\\" + newdirname + "\\" + dr["FILENAME"].ToString().Trim();
                                arrMove[0] = "考察材料";

                                break;
                            case "年度考核登记表":
                                sTableName = "A15";
                                sAppDir = "\\attachment\\年度考核登记表\\" + newdirname + "\\" + dr["FILENAME"].ToString().Trim();
                                arrMove[0] = "年度考核登记表";
                                break;

                            case "档案专审表":
                                sTableName = "A38B";
                                sAppDir = "\\attachment\\档案专审表\\" + newdirname + "\\" + dr["FILENAME"].ToString().Trim();
                                arrMove[0] = "档案专审表";
                                break;

                            // A type that is in the catalog but not listed here is skipped. The
                            // continue applies to the foreach loop.
                            default:
                                sTableName = "";
                                sAppDir = "";
                                arrMove[0] = "";
                                continue;
                        }

                        arrMove[1] = sAppDir;
                        arrMove[2] = dr["FILENAME"].ToString().Trim();
                        arrMove[3] = fullpath + "\\attachment\\" + dr["A00"].ToString().Trim() + "\\" + dr["FILENAME"].ToString().Trim();
                        // The path is rebuilt from A00 and FILENAME, so A00 is also checked: a
                        // value such as ".." would resolve outside the attachment folder and is
                        // skipped.
                        if (!IsInsideFolder(fullpath + "\\attachment\\", arrMove[3]))
                            continue;
                        fileinfo = new System.IO.FileInfo(arrMove[3]);
                        if (fileinfo == null || !fileinfo.Exists)
                            continue;

                        // Placeholders: {0} table, {1} RECORDID, {2} A00, {3} ID, {4} file name
                        // (also used as the comment), {5} size, {6} extension, {7} relative path,
                        // {8} node, {9} catalog CID, {10} new file GUID, {11} BEIZHU, {12} create
                        // date.
                        sFileName = @"
                                    delete FROM {0} WHERE recordid = '{1}';
                                    insert into {0}(recordid,a00,id)values('{1}','{2}','{3}');
                                    delete from S_Attachment_File_XID where XID = '{1}';
                                    delete from s_attachment_file where FID in (SELECT FID FROM S_Attachment_File_XID WHERE XID='{1}');
                                    INSERT INTO s_attachment_file (FID,UpdateDate,Comment,Porder ,FilePath,ContentLength,ContentType,RelativePath,NodeID,FType,FileName,CID,CreateDate,beizhu)
                                    VALUES ('{10}',SYSDATE(),'{4}','1','','{5}','{6}','{7}','{8}','0','{4}','{9}','{12}','{11}');
                                    insert into S_Attachment_File_XID(RID,FID,XID)values(uuid(),'{10}','{1}');";

                        // An empty CREATEDATE falls back to the server's current time, formatted
                        // by the current culture.
                        string sCreateDate = string.IsNullOrEmpty(dr["CREATEDATE"] + "") ? System.DateTime.Now.ToString() : (dr["CREATEDATE"] + "").Trim();
                        sFileName = string.Format(sFileName, sTableName, EscapeSql(dr["RECORDID"].ToString()),
                            EscapeSql(dr["A00"].ToString()), EscapeSql(dr["ID"].ToString()),
                            EscapeSql(dr["FILENAME"].ToString().Trim()), fileinfo.Length, EscapeSql(fileinfo.Extension.ToLower()),
                            EscapeSql(sAppDir),
                            SolraDex.GBXXGL.Web.UserRight.GetNodeId(),
                            dtAttType.Select("CatalogName='" + dr["FILETYPE"].ToString().Trim() + "'")[0]["CID"].ToString(),
                            System.Guid.NewGuid(),
                            EscapeSql(dr["BEIZHU"].ToString().Trim()),
                            EscapeSql(sCreateDate));

                        // Each attachment runs its own statement batch here, unlike UpdateData,
                        // which sends one batch.
                        DataSource.ExecuteNonQuery(sFileName);
                        lst.Add(arrMove);
                    }
                    // Files are copied only after every row's statements have run.
                    moveAttachmentFiles(lst);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        #endregion

        #endregion

        #region 拷贝附件

        /// <summary>
        /// Both paths are made absolute and the base gets exactly one trailing separator. This way
        /// "DataImportX\a" does not pass as inside "DataImport", and "DataImport\..\x" resolves to
        /// its parent and fails. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string basePath = System.IO.Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            string target = System.IO.Path.GetFullPath(path);
            return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 拷贝相片
        /// </summary>
        /// <param name="srcFolder">源相片目录</param>
        /// <param name="destFolder">目标相片目录</param>
        /// <param name="dt_A01">A01信息表</param>
        private static void moveFiles(string srcFolder, string destFolder, DataTable dt_A01)
        {
            // Returns quietly when there is no A01 data or the package has no Photos folder.
            if (dt_A01 == null) return;
            if (dt_A01.Rows.Count == 0) return;
            if (!System.IO.Directory.Exists(srcFolder)) return;

            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(srcFolder);

            // 得到所有的文件信息.
            System.IO.FileInfo[] _fi = dir.GetFiles();

            // 遍历所有的文件.
            foreach (System.IO.FileInfo fi in _fi)
            {
                // Only files whose name equals some row's A0106 are copied. DataTable.Select
                // compares without regard to case unless the table's CaseSensitive is set.
                if (dt_A01.Select("A0106='" + fi.Name + "'").Length == 0)
                {
                    continue;
                }

                // Copies, rather than moves, and overwrites any photo of the same name in the
                // destination.
                fi.CopyTo(System.IO.Path.Combine(destFolder, fi.Name), true);
            }
        }

        /// <summary>
        /// Copies each recorded attachment into AppPath\Resource, creating its tick-named folder as
        /// needed. Entries whose source file has disappeared are skipped.
        /// </summary>
        private static void moveAttachmentFiles(List<string[]> list)
        {

            string newfilename = "";
            System.IO.FileInfo fileinfo = null;
            foreach (string[] s in list)
            {
                fileinfo = new System.IO.FileInfo(s[3]);
                if (fileinfo != null && fileinfo.Exists)
                {
                    // Removing the file name from the relative path leaves its folder. For example
                    // "\attachment\考察材料\634\a.doc" gives AppPath\Resource\attachment\考察材料\634\.
                    newfilename = SolraDex.ezWeb.Constant.AppPath + "\\Resource" + s[1].Replace(s[2], "");
                    if (!System.IO.Directory.Exists(newfilename)) System.IO.Directory.CreateDirectory(newfilename);
                    fileinfo.CopyTo(System.IO.Path.Combine(newfilename, fileinfo.Name), true);

                }
            }

        }

        #endregion

        #region 判断导入数据
        /// <summary>
        /// 判断导入数据单位是否是本系统设置的上传数据的单位
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private bool IsInitUnit(DataTable dt)
        {
            bool bflag = true;
            if (oneb00 == "")
            {
                // For example, with rootb00 "R": rows (B00=X, B0144B=R) and (B00=Y, B0144B=X)
                // pass. A single row (B00=X, B0144B=Z) fails because nothing hangs under R.
                if (dt.Rows.Count == 1 && dt.Select("B00 = '" + rootb00 + "'").Length == 1)
                {
                    bflag = true;
                }
                else if (dt.Select("B0144B = '" + rootb00 + "'").Length == 0 || dt.Select("B0144B = ''").Length != 0)
                {
                    bflag = false;
                }
            }
            return bflag;
        }

        #endregion
    }
}
