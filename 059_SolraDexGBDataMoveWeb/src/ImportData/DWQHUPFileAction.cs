/*
 * Restores a backup folder into the database. It reads the folder named by the rootb00 constant
 * under BakFolder, turns each exported XML table into a DataTable, and writes the tables back as
 * one batch of SQL. Execute drives the run through DealXMLAction, which loads every table listed
 * in S_INPUT_OUTPUT_XML, hands a copy to UpdateData, then imports attachments, copies photos and
 * rebuilds BJJA16 rows from the A1701 text of each A01 record. The rootb00 and optype fields are
 * set by Execute and read later by ReadXMLToDT and UpdateData, so those helpers depend on Execute
 * running first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Controller;
using NVelocity.App;
using NVelocity.Runtime;
using NVelocity.Context;
using System.Runtime.InteropServices;
using System.Xml;
using SolraDex.ezWeb;
using SolraDex.GBXXGL;
using SolraDex.GBXXGL.Web;
using SolraDex.GBXXGL.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolraDex.GBDataMove.Web.ImportData
{
    /// <summary>
    /// Web action reached through the controller's ActionMapping. One Execute call performs the
    /// whole restore and picks the "success", "nobakfolder" or "err" forward.
    /// </summary>
    class DWQHUPFileAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Code read from s_constant in Execute. It names the backup subfolder and is used to fill
        /// B0144B values in B01 rows. It stays empty when the lookup fails.
        /// </summary>
        public string rootb00 = "";
        /// <summary>
        /// Set to "huifu" on every Execute call. UpdateData checks it to decide whether to put
        /// "call proc_deleteall" at the head of its batch.
        /// </summary>
        public string optype = "";
        /// <summary>
        /// Returns "nobakfolder" when the backup folder is absent, and "err" with the exception
        /// message in the context when any step throws.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Backups live in BakFolder under the application path; the subfolder named by rootb00
            // is appended below.
            string apppath = Constant.AppPath + "\\BakFolder\\";
            optype = "huifu";
            // A missing row yields a null scalar whose ToString throws. The empty catch then
            // leaves rootb00 as "", so apppath points at BakFolder itself.
            try { rootb00 = DataSource.ExecuteScalar("select CValue from s_constant where CName = 'rootb00' ").ToString(); }
            catch { }

            try
            {
                apppath += rootb00;
                if (Directory.Exists(apppath))
                {
                    DataTable dt_A01 = new DataTable();
                    DataTable dt_B01 = new DataTable();
                    // DealXMLAction fills both tables through the ref parameters. They stay empty
                    // when the table list has no A01 or B01 entry.
                    DealXMLAction(apppath, ref dt_A01, ref dt_B01);
                    // Runs only after the import has been written, so it sees the new A01 rows.
                    UpDateUnitSortResultAction.SetA01Order_All();
                    // The view reads the imported rows and a DataSource instance from the
                    // NVelocity context under these keys.
                    form.Ctx.Put("data_a01", dt_A01);
                    form.Ctx.Put("data_b01", dt_B01);
                    form.Ctx.Put("dataSource", new DataSource());
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("nobakfolder");
                }

            }
            catch (Exception ex)
            {
                // The helper methods rethrow as a plain Exception carrying only the message, so
                // this text is all the view receives.
                form.Ctx.Put("err", ex.Message.ToString());
                return mapping.FindForward("err");
            }
        }

        /// <summary>
        /// Always returns true or throws. The order is: load all tables, write them, import
        /// attachments, then copy photos and rebuild BJJA16 from A01.
        /// </summary>
        private bool DealXMLAction(string fullpath, ref DataTable dt_A01, ref DataTable dt_B01)
        {
            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            // Each distinct TBLCOD names one XML file at Tables\<TBLCOD>.xml. A missing file still
            // adds an empty table with the right columns.
            DataTable tablenames = DataSource.ExecuteQuery("SELECT DISTINCT TBLCOD FROM  S_INPUT_OUTPUT_XML");
            DataTable tb = new DataTable();
            try
            {
                //加载数据
                foreach (DataRow dr in tablenames.Rows)
                {
                    tb = ReadXMLToDT(fullpath + "\\Tables\\" + dr["TBLCOD"].ToString() + ".xml", dr["TBLCOD"].ToString());
                    ds.Tables.Add(tb);
                }
                // UpdateData removes B01 and A01 from the DataSet it receives, so it gets a copy
                // and ds keeps those tables for the photo and A17 steps below.
                ds1 = ds.Copy();
                UpdateData(ds1);
                // Attachments are handled only after UpdateData, so the person rows they belong to
                // have already been written.
                DealAttachMent(fullpath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            //处理照片
            string filepath = Constant.AppPath + Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
            if (ds.Tables.Contains("A01"))
            {
                moveFiles(fullpath + "\\Photos\\", filepath, ds.Tables["A01"]);
                // This copy is handed back to Execute and also fed to UpdateA17.
                dt_A01 = ds.Tables["A01"].Copy();
                UpdateA17(dt_A01);
            }
            if (ds.Tables.Contains("B01"))
                dt_B01 = ds.Tables["B01"].Copy();
            return true;
        }
        /// <summary>
        /// 更新A17
        /// </summary>
        /// <param name="dt_A01"></param>
        public void UpdateA17(DataTable dt_A01)
        {
            // Rebuilds each person's BJJA16 rows from the free-text A1701 field. The person's rows
            // are deleted, then one row is inserted per nonblank line, holding the start and end
            // month and the text after the dates. All of one person's statements run as one
            // ExecuteNonQuery_2 call.
            foreach (DataRow dr_A01 in dt_A01.Rows)
            {
                ArrayList arrSql = new ArrayList();
                string starttime = "";
                string endtime = "";
                string organization = "";
                string strsql = "";

                string a00 = dr_A01["A00"].ToString();
                DateTime d1;
                string A1701 = dr_A01["A1701"].ToString().Trim();
                // These rules turn a line break followed by up to 17 half-width or full-width
                // spaces and an opening parenthesis (full-width or ASCII) into a "∮" marker. This
                // keeps a bracketed note on the next line in the same entry; the marker becomes a
                // line break again after the split.
                A1701 = Regex.Replace(A1701, @"\r\n（", "∮（");
                A1701 = Regex.Replace(A1701, @"\r\n {0,17}（", "∮（");
                A1701 = Regex.Replace(A1701, @"\r\n　{0,17}（", "∮（");
                A1701 = Regex.Replace(A1701, @"\r\n\(", "∮(");
                A1701 = Regex.Replace(A1701, @"\r\n {0,17}\(", "∮(");
                A1701 = Regex.Replace(A1701, @"\r\n　{0,17}\(", "∮(");
                // Whitespace before any parenthesis is dropped, including spaces left over from
                // the joins above.
                A1701 = Regex.Replace(A1701, @"\s*（", "（");
                A1701 = Regex.Replace(A1701, @"\s*\(", "(");
                // A bare "\n" becomes "\r\n", and the "\r\r\n" this makes from an existing "\r\n"
                // is collapsed, so the text splits cleanly on "\r\n".
                A1701 = Regex.Replace(A1701, @"\n", "\r\n");
                A1701 = Regex.Replace(A1701, @"\r\r\n", "\r\n");

                // The delete is always added first, so strAll is never empty and a person with a
                // blank A1701 ends with no BJJA16 rows.
                arrSql.Add("delete from BJJA16 where A00 = '" + EscapeSql(a00) + "';");
                string[] arr = Regex.Split(A1701, "\r\n");
                for (int i = 0; i < arr.Length; i++)
                {
                    starttime = "";
                    endtime = "";
                    organization = "";
                    strsql = "";
                    string strtem = arr[i].ToString().Trim().Replace("∮", "\r\n");
                    // The date range and the organization are separated by two spaces. A longer
                    // run of spaces yields empty parts here.
                    string[] arrtemp = Regex.Split(strtem, "  ");
                    if (arrtemp.Length >= 2)
                    {
                        // All dash forms and "~" are folded to "-", repeated "--" is collapsed,
                        // then every "-" is doubled so the split on "--" separates the range. For
                        // example, "1990.09--1994.07" becomes "1990.09-1994.07", then
                        // "1990.09--1994.07", and splits into "1990.09" and "1994.07".
                        string[] time = Regex.Split(arrtemp[0].Trim().Replace("~", "-").Replace("―", "-").Replace("—", "-").Replace("--", "-").Replace("--", "-").Replace("-", "--"), "--");
                        if (time.Length >= 2)
                        {
                            starttime = time[0].Trim();
                            // The last piece is the end, so an open range such as "1994.07--"
                            // gives an empty end time.
                            endtime = time[time.Length - 1].Trim();
                        }
                        else if (time.Length == 1)
                        {
                            starttime = time[0].Trim();
                        }
                        // Later parts are joined back with two spaces, and no separator is added
                        // for an empty part. So "X", "", "Y" becomes "X  Y".
                        for (int j = 1; j < arrtemp.Length; j++)
                        {
                            if (j != 1 && arrtemp[j].Trim() != string.Empty)
                            {
                                organization += "  ";
                            }
                            organization += arrtemp[j];
                        }
                    }
                    else if (arrtemp.Length == 1)
                    {
                        // A line with no double space is taken wholly as the organization and has
                        // no dates.
                        organization = arrtemp[0].ToString().Trim();
                    }
                    if ((starttime.Trim() != string.Empty || endtime.Trim() != string.Empty) || organization.Trim() != string.Empty)
                    {
                        // Dots are removed and day 01 appended, so "1990.09" becomes "19900901"
                        // and is checked as 1990-09-01. Anything that is not eight characters,
                        // such as "1990.9" giving "1990901", or that is not a valid date, is
                        // cleared.
                        starttime = starttime.Replace(".", "");
                        if (starttime != "")
                        {
                            starttime = starttime + "01";
                        }
                        if (starttime.Length == 8)
                        {
                            if (!DateTime.TryParse(starttime.Substring(0, 4) + "-" + starttime.Substring(4, 2) + "-" + starttime.Substring(6, 2), out d1))
                            {
                                starttime = "";
                            }
                        }
                        else
                        {
                            starttime = "";
                        }

                        // The end time follows the same rule: dots removed, 01 appended, then
                        // cleared unless it is a valid eight-character date.
                        endtime = endtime.Replace(".", "");
                        if (endtime != "")
                        {
                            endtime = endtime + "01";
                        }
                        if (endtime.Length == 8)
                        {
                            if (!DateTime.TryParse(endtime.Substring(0, 4) + "-" + endtime.Substring(4, 2) + "-" + endtime.Substring(6, 2), out d1))
                            {
                                endtime = "";
                            }
                        }
                        else
                        {
                            endtime = "";
                        }

                        // ID is the line's position in the split text plus one, so skipped blank
                        // lines leave gaps in the numbering. BJJA1699 is always 1.
                        strsql = string.Format(@"insert into BJJA16(RecordID,A00,ID,BJJA1601,BJJA1602,BJJA1603,BJJA1699) values(uuid(),'{0}','{1}','{2}','{3}','{4}',1);"
, EscapeSql(a00), i + 1, starttime, endtime, EscapeSql(organization));
                        // Empty quoted values, such as a cleared date, turn into SQL null.
                        strsql = strsql.Replace("''", "null");
                        arrSql.Add(strsql);
                    }
                }
                string strAll = "";
                foreach (var item in arrSql)
                {
                    strAll += item;
                }
                if (strAll != string.Empty)
                {
                    DataSource.ExecuteNonQuery_2(strAll);
                }
            }
        }

        /// <summary>
        /// 把XML文件转为table
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        private DataTable ReadXMLToDT(string fullpath, string TableName)
        {
            // Builds a string-typed table. Its columns come from S_INPUT_OUTPUT_XML for the table
            // code, in porder order, or from a fixed list for FILEINFO. Each value is read from
            // the attribute named by the uppercase column code.
            DataTable dt = new DataTable();
            DataTable dt_FldCod = new DataTable();
            if (TableName.ToLower() == "fileinfo")
            {
                dt_FldCod.Columns.Add("FLDCOD", typeof(System.String));
                DataRow dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "A00";
                dt_FldCod.Rows.Add(dr_FldCod);
                dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "RECORDID";
                dt_FldCod.Rows.Add(dr_FldCod);
                dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "ID";
                dt_FldCod.Rows.Add(dr_FldCod);
                dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "FILENAME";
                dt_FldCod.Rows.Add(dr_FldCod);
                dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "FILETYPE";
                dt_FldCod.Rows.Add(dr_FldCod);
                dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "BEIZHU";
                dt_FldCod.Rows.Add(dr_FldCod);
                dr_FldCod = dt_FldCod.NewRow();
                dr_FldCod["FLDCOD"] = "CREATEDATE";
                dt_FldCod.Rows.Add(dr_FldCod);

                dt.Columns.Add("A00", typeof(System.String));
                dt.Columns.Add("RECORDID", typeof(System.String));
                dt.Columns.Add("ID", typeof(System.String));
                dt.Columns.Add("FILENAME".ToUpper(), typeof(System.String));
                dt.Columns.Add("FILETYPE".ToUpper(), typeof(System.String));
                dt.Columns.Add("BEIZHU".ToUpper(), typeof(System.String));
                dt.Columns.Add("CREATEDATE".ToUpper(), typeof(System.String));
            }
            else
            {
                dt_FldCod = DataSource.ExecuteQuery("SELECT FLDCOD FROM  S_INPUT_OUTPUT_XML where TBLCOD ='" + TableName + "' order by porder  ");
                foreach (DataRow dr in dt_FldCod.Rows)
                {
                    dt.Columns.Add(dr["FLDCOD"].ToString(), typeof(System.String));
                }
            }

            // A missing file is not an error: the named table comes back with its columns and no
            // rows.
            if (!File.Exists(fullpath))
            {
                dt.TableName = TableName;
                return dt;
            }
            XmlDocument xdoc = new XmlDocument();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;//忽略文档里面的注释
            XmlReader reader = XmlReader.Create(fullpath, settings);
            xdoc.Load(reader);
            // Expects a root element named "xml" whose children hold the row elements; each
            // grandchild element becomes one DataRow. A document without that root makes the next
            // line throw.
            XmlNode root = xdoc.SelectSingleNode("xml");
            XmlNodeList nodelist = root.ChildNodes;
            foreach (XmlNode node in nodelist)
            {
                XmlNodeList childnodelist = node.ChildNodes;
                foreach (XmlNode ii in childnodelist)
                {
                    DataRow dr = dt.NewRow();
                    XmlElement xe = (XmlElement)ii;
                    foreach (DataRow drfld in dt_FldCod.Rows)
                    {
                        // GetAttribute returns an empty string for a missing attribute, so absent
                        // fields load as "".
                        dr[drfld["FLDCOD"].ToString()] = xe.GetAttribute(drfld["FLDCOD"].ToString().ToUpper()).ToString();
                        // For B01 rows whose B00 is not rootb00, the B0144B cell is replaced by
                        // rootb00 when it compares equal, as an object, to the empty string
                        // literal. The row whose B00 is rootb00 keeps its value.
                        if (TableName.ToUpper() == "B01" && drfld["FLDCOD"].ToString().ToUpper() == "B0144B" && rootb00 != "")
                        {
                            if (xe.GetAttribute("B00").ToString() != rootb00)
                            {
                                dr[drfld["FLDCOD"].ToString()] = dr[drfld["FLDCOD"].ToString()] == (object)"" ? rootb00 : dr[drfld["FLDCOD"].ToString()];
                            }
                        }
                        else if (TableName.ToUpper() == "B01" && drfld["FLDCOD"].ToString().ToUpper() == "B01_ORDER")
                        {
                            try
                            {
                                // B01_ORDER values longer than four characters keep only their
                                // last three digits, so "0010005" gives "005", stored as "5".
                                // Shorter values are parsed whole, so "0012" gives "12". Any value
                                // that does not parse, including an empty one, becomes "999".
                                if (xe.GetAttribute(drfld["FLDCOD"].ToString().ToUpper()).ToString().Length > 4)
                                {
                                    string cjs = xe.GetAttribute(drfld["FLDCOD"].ToString().ToUpper()).ToString();
                                    dr[drfld["FLDCOD"].ToString()] = int.Parse(cjs.Substring(cjs.Length - 3)).ToString();
                                }
                                else
                                {
                                    dr[drfld["FLDCOD"].ToString()] = int.Parse(xe.GetAttribute(drfld["FLDCOD"].ToString().ToUpper()).ToString()).ToString();
                                }

                            }
                            catch { dr[drfld["FLDCOD"].ToString()] = "999"; }
                        }

                    }

                    dt.Rows.Add(dr);
                }
            }
            // The reader is closed only when the whole file has loaded without throwing.
            reader.Close();
            dt.TableName = TableName;
            return dt;
        }
        /// <summary>
        /// 更新数据到主数据库
        /// </summary>
        /// <param name="ds"></param>
        private bool UpdateData(DataSet ds)
        {
            // Collects every statement in strAllSql and runs them in one ExecuteNonQuery_2 call at
            // the end. B01, A01 and A39 rows become INSERT ... ON DUPLICATE KEY UPDATE statements;
            // other tables use delete-then-insert.
            string strAllSql = "";
            try
            {
                if (optype.ToLower() == "huifu")
                {
                    // With optype "huifu", the batch opens with proc_deleteall, ahead of all
                    // inserts.
                    strAllSql += " call proc_deleteall; ";
                }
                DataTable dt_field = null;
                DataTable dt_update = null;
                string fldcod = "";
                string fldsql = "";
                string tblsql = "";

                string wheresql = "";
                string insertsql = "";
                string updatesql = "";
                string strsql = "";
                string[] persontable = { "A01", "B01", "A39" };
                //处理先后关系，先处理B01  插入表格中有些数字不能为0，而为空，需要特殊处理，规则：若为number类型 则为0
                if (ds.Tables.Contains("B01"))
                {
                    dt_field = DataSource.ExecuteQuery("SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = 'B01' ");
                    DataTable tableTBL = ds.Tables["B01"];

                    foreach (DataRow dr in tableTBL.Rows)
                    {
                        fldcod = "";
                        tblsql = "(";
                        wheresql = "";
                        fldsql = "";
                        foreach (DataColumn dc in tableTBL.Columns)
                        {
                            string fldtyp = "C";
                            // Column types come from s_FieldsDefine. A column with no entry there
                            // is treated as type "C".
                            if (dt_field.Select("FldCod='" + dc.ColumnName + "'").Length == 0)
                            {
                                fldtyp = "C";
                            }
                            else
                            {
                                fldtyp = dt_field.Select("FldCod='" + dc.ColumnName + "'")[0][1].ToString();
                            }
                            fldcod += dc.ColumnName.ToUpper() + ",";
                            // Each cell adds a "{COLUMN}" placeholder, and ReplaceSql is then
                            // called on that same string with the cell's value and type. This is
                            // done for both the VALUES list and the UPDATE assignments.
                            tblsql += "{" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref tblsql, dr[dc.ColumnName].ToString(), fldtyp, dc.ColumnName.ToString());

                            fldsql += dc.ColumnName.ToUpper() + "= {" + dc.ColumnName + "},";

                            ImportDataHelper.ReplaceSql(ref fldsql, dr[dc.ColumnName].ToString(), fldtyp, dc.ColumnName.ToString());
                        }
                        tblsql = tblsql.TrimEnd(',');
                        tblsql += ")";
                        fldcod = fldcod.TrimEnd(',');
                        insertsql = " INSERT INTO  B01(" + fldcod + ") VALUES " + tblsql;
                        fldsql = fldsql.TrimEnd(',');
                        // Formatted below into " INSERT INTO B01(...) VALUES (...) ON DUPLICATE
                        // KEY UPDATE COL= ..., ...;", so an existing key is updated in place.
                        updatesql = " UPDATE  " + fldsql + " ";
                        strsql = " {0} ON DUPLICATE KEY  {1};  ";
                        updatesql = string.Format(strsql, insertsql, updatesql);
                        strAllSql += updatesql;

                    }
                    ds.Tables.Remove("B01");
                }
                if (ds.Tables.Contains("A01"))
                {
                    dt_field = DataSource.ExecuteQuery("SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = 'A01' ");
                    DataTable tableTBL = ds.Tables["A01"];

                    foreach (DataRow dr in tableTBL.Rows)
                    {
                        string del = "";
                        // This call runs immediately, not inside the batch. So rows matching this
                        // A0184 are removed before the batch, including its proc_deleteall,
                        // executes.
                        if (dr["a0184"] + "" != "")
                        {
                            del = " call proc_DeletePersonByA0184('" + EscapeSql(dr["a0184"] + "") + "');";
                            DataSource.ExecuteNonQuery_2(del);
                        }
                        fldcod = "";
                        tblsql = "(";
                        wheresql = "";
                        fldsql = "";
                        foreach (DataColumn dc in tableTBL.Columns)
                        {
                            string fldtyp = "C";
                            if (dt_field.Select("FldCod='" + dc.ColumnName + "'").Length == 0)
                            {
                                fldtyp = "C";
                            }
                            else
                            {
                                fldtyp = dt_field.Select("FldCod='" + dc.ColumnName + "'")[0][1].ToString();
                            }
                            fldcod += dc.ColumnName.ToUpper() + ",";
                            tblsql += "{" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref tblsql, dr[dc.ColumnName].ToString(), fldtyp, dc.ColumnName.ToString());

                            fldsql += dc.ColumnName.ToUpper() + "= {" + dc.ColumnName + "},";

                            ImportDataHelper.ReplaceSql(ref fldsql, dr[dc.ColumnName].ToString(), fldtyp, dc.ColumnName.ToString());
                        }
                        tblsql = tblsql.TrimEnd(',');
                        tblsql += ")";
                        fldcod = fldcod.TrimEnd(',');
                        insertsql = " INSERT INTO  A01(" + fldcod + ") VALUES " + tblsql;
                        fldsql = fldsql.TrimEnd(',');
                        updatesql = " UPDATE " + fldsql + " ";
                        strsql = " {0} ON DUPLICATE KEY  {1};  ";
                        updatesql = string.Format(strsql, insertsql, updatesql);
                        strAllSql += updatesql;

                    }
                    ds.Tables.Remove("A01");
                }
                foreach (DataTable tableTBL in ds.Tables)
                {

                    dt_field = DataSource.ExecuteQuery("SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = '" + tableTBL.TableName + "' ");
                    // Rows are read from a copy, but columns are taken from the original table;
                    // both have the same schema.
                    dt_update = tableTBL.Copy();
                    // The counter restarts for each table; only A02 uses it.
                    int zxm = 0;
                    foreach (DataRow dr in dt_update.Rows)
                    {
                        fldcod = "";
                        tblsql = "(";
                        wheresql = "";
                        fldsql = "";
                        foreach (DataColumn dc in tableTBL.Columns)
                        {
                            string fldtyp = "C";
                            if (dt_field.Select("FldCod='" + dc.ColumnName + "'").Length == 0)
                            {
                                fldtyp = "C";
                            }
                            else
                            {
                                fldtyp = dt_field.Select("FldCod='" + dc.ColumnName + "'")[0][1].ToString();
                            }
                            fldcod += dc.ColumnName.ToUpper() + ",";
                            tblsql += "{" + dc.ColumnName + "},";
                            ImportDataHelper.ReplaceSql(ref tblsql, dr[dc.ColumnName].ToString(), fldtyp, dc.ColumnName.ToString());

                            fldsql += dc.ColumnName.ToUpper() + "= {" + dc.ColumnName + "},";

                            ImportDataHelper.ReplaceSql(ref fldsql, dr[dc.ColumnName].ToString(), fldtyp, dc.ColumnName.ToString());
                        }
                        // A02 rows get an extra ID column, numbered 1, 2, 3 in file order across
                        // the whole table.
                        if (tableTBL.TableName.ToUpper() == "A02")
                        {
                            zxm += 1;
                            tblsql = tblsql + zxm + ",";
                            fldcod += "ID,";
                        }
                        tblsql = tblsql.TrimEnd(',');
                        tblsql += ")";
                        fldcod = fldcod.TrimEnd(',');
                        fldsql = fldsql.TrimEnd(',');
                        updatesql = " UPDATE " + fldsql + " ";
                        // A01 and B01 were removed above, so of these three names only A39 reaches
                        // this branch.
                        if (persontable.Contains(tableTBL.TableName.ToUpper()))
                        {
                            insertsql = " INSERT INTO  " + tableTBL.TableName.ToUpper() + "(" + fldcod + ") VALUES " + tblsql;
                            strsql = " {0} ON DUPLICATE KEY  {1};  ";
                            updatesql = string.Format(strsql, insertsql, updatesql);
                            strAllSql += updatesql;
                        }
                        else
                        {
                            // Each row first deletes any row with the same RECORDID, then inserts.
                            insertsql = "delete from " + tableTBL.TableName.ToUpper() + " where RECORDID = '" + EscapeSql(dr["RECORDID"] + "") + "'; INSERT INTO  " + tableTBL.TableName.ToUpper() + "(" + fldcod + ") VALUES " + tblsql + ";";
                            wheresql = " DELETE FROM " + tableTBL.TableName.ToUpper() + " WHERE A00 = '" + EscapeSql(dr["A00"] + "") + "'; ";
                            // The per-person delete is added only the first time that exact
                            // statement appears in the batch. So the first row for an A00 clears
                            // that person's existing rows in the table, and later rows for the
                            // same person only add inserts.
                            if (strAllSql.IndexOf(wheresql) > -1)
                            {
                                strAllSql += insertsql;
                            }
                            else
                            {
                                strAllSql += wheresql + insertsql;
                            }
                        }
                    }
                }
                if (strAllSql != "")
                {
                    // Appended last, so any A01 row still holding an empty or null BJXA0109 gets
                    // '1' after all inserts.
                    strAllSql += "update A01 set BJXA0109 = '1' where ifnull(BJXA0109,'')='';";
                    DataSource.ExecuteNonQuery_2(strAllSql);
                }
                return true;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Imports the rows of Tables\FILEINFO.xml as attachments. For each row of a known catalog
        /// type, it writes the target table row and the s_attachment_file records, then copies all
        /// accepted files in one pass at the end. Returns true or throws.
        /// </summary>
        private bool DealAttachMent(string fullpath)
        {
            DataTable dt1 = DataSource.ExecuteQuery(@"SELECT CID,CatalogName FROM s_attachment_catalog");
            // The current tick count seeds the per-row folder number. It is raised by one for
            // every row, skipped or not, so each accepted file gets a distinct folder name.
            long i = DateTime.Now.Ticks;
            string j = i.ToString();
            List<string[]> sourceList = new List<string[]>();
            string[] sourceone = new string[4];
            FileInfo sourcefile = null;
            string strsql = "";
            string attachmentpath = "";
            string tableName = "";
            try
            {
                DataTable dt = ReadXMLToDT(fullpath + "\\Tables\\FILEINFO.xml", "FILEINFO");
                if (dt.Rows.Count > 0)
                {
                    // ID is a string column, so the sort is textual: "10" comes before "2".
                    dt.DefaultView.Sort = "ID ASC ";
                    DataTable dtsort = dt.DefaultView.ToTable();
                    foreach (DataRow dr in dtsort.Rows)
                    {
                        i++;
                        j = i.ToString();
                        // Rows whose FILETYPE has no matching CatalogName in s_attachment_catalog
                        // are skipped.
                        if (dt1.Select("CatalogName='" + dr["FILETYPE"].ToString().Trim() + "'").Length == 0)
                        {
                            continue;
                        }
                        //按类型 区分判断  表名
                        sourceone = new string[4];
                        sourcefile = null;
                        // Only these three catalog names map to a target table; any other catalog
                        // type falls to the default branch and is skipped.
                        switch (dr["FILETYPE"].ToString().Trim())
                        {
                            case "考察材料":
                                tableName = "A47";
                                // This relative path, of the form
                                // \attachment\<type>\<number>\<FILENAME>, is stored in the
                                // database and later used to build the copy destination.
                                attachmentpath = "\\attachment\\考察材料\\" + j + "\\" + dr["FILENAME"].ToString().Trim();
                                sourceone[0] = "考察材料";
                                break;
                            case "年度考核登记表":
                                tableName = "A15";
                                attachmentpath = "\\attachment\\年度考核登记表\\" + j + "\\" + dr["FILENAME"].ToString().Trim();
                                sourceone[0] = "年度考核登记表";
                                break;
                            case "档案专审表":
                                tableName = "A38B";
                                attachmentpath = "\\attachment\\档案专审表\\" + j + "\\" + dr["FILENAME"].ToString().Trim();
                                sourceone[0] = "档案专审表";
                                break;
                            default:
                                tableName = "";
                                attachmentpath = "";
                                sourceone[0] = "";
                                break;
                        }
                        if (tableName == "")
                        {
                            continue;
                        }
                        sourceone[1] = attachmentpath;
                        sourceone[2] = dr["FILENAME"].ToString().Trim();
                        // The source file is looked for in the backup's attachment folder, in a
                        // subfolder named by A00.
                        sourceone[3] = fullpath + @"\attachment" + "\\" + dr["A00"].ToString().Trim() + "\\" + dr["FILENAME"].ToString().Trim();
                        sourcefile = new FileInfo(sourceone[3]);
                        // Skips rows whose file is missing, or whose resolved path lies outside
                        // the backup's attachment folder, as a FILENAME or A00 containing "..\"
                        // could make it.
                        if (sourcefile == null || !sourcefile.Exists || !sourcefile.FullName.StartsWith(Path.GetFullPath(fullpath + @"\attachment\"), StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // Replaces the record in the target table, clears the
                        // S_Attachment_File_XID link rows for this RECORDID, and adds a new
                        // s_attachment_file row with a fresh Guid as FID, plus a link row joining
                        // that FID to the RECORDID.
                        strsql = @"delete FROM {0} WHERE recordid = '{1}';
                                    insert into {0}(recordid,a00,id)values('{1}','{2}','{3}');
                                    delete from S_Attachment_File_XID where XID = '{1}';
                                    delete from s_attachment_file where FID in (SELECT FID FROM S_Attachment_File_XID WHERE XID='{1}');
                                    INSERT INTO s_attachment_file (FID,UpdateDate,Comment,Porder ,FilePath,ContentLength,ContentType,RelativePath,NodeID,FType,FileName,CID,CreateDate,beizhu)
                                    VALUES ('{10}',SYSDATE(),'{4}','1','','{5}','{6}','{7}','{8}','0','{4}','{9}','{12}','{11}');
                                    insert into S_Attachment_File_XID(RID,FID,XID)values(uuid(),'{10}','{1}');";
                        // A blank CREATEDATE falls back to the current time, written in the
                        // server's default text format.
                        string time = string.IsNullOrEmpty(dr["CREATEDATE"] + "") ? DateTime.Now.ToString() : (dr["CREATEDATE"] + "").Trim();
                        strsql = string.Format(strsql, tableName, EscapeSql(dr["RECORDID"].ToString()), EscapeSql(dr["A00"].ToString()), EscapeSql(dr["ID"].ToString()), EscapeSql(dr["FILENAME"].ToString().Trim()), sourcefile.Length, EscapeSql(sourcefile.Extension.ToLower()), EscapeSql(attachmentpath), UserRight.GetNodeId(), dt1.Select("CatalogName='" + dr["FILETYPE"].ToString().Trim() + "'")[0]["CID"].ToString(), Guid.NewGuid(), EscapeSql(dr["BEIZHU"].ToString().Trim()), EscapeSql(time));
                        // Runs once per row, unlike the batched writes of UpdateData, so rows
                        // already written stay if a later row fails.
                        DataSource.ExecuteNonQuery(strsql);
                        sourceList.Add(sourceone);
                    }
                    // Files are copied only after every row's SQL has run, so an exception earlier
                    // in the loop leaves no files copied.
                    moveAttachmentFiles(sourceList);
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
        /// quote is not doubled again: O'Brien\ becomes O\'Brien\\. A null value becomes an empty
        /// string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// 复制文件名与A0106相符的照片
        /// </summary>
        /// <param name="srcFolder"></param>
        /// <param name="destFolder"></param>
        private static void moveFiles(string srcFolder, string destFolder, DataTable dt_A01)
        {
            // Copies every file in srcFolder whose name equals some A0106 value of the imported
            // A01 rows, overwriting any existing copy. Nothing happens for a null or empty table
            // or a missing folder.
            if (dt_A01 != null)
            {
                if (dt_A01.Rows.Count > 0)
                {
                    if (Directory.Exists(srcFolder))
                    {
                        DirectoryInfo root = new DirectoryInfo(srcFolder);
                        FileInfo[] files = root.GetFiles();
                        foreach (FileInfo file in files)
                        {
                            // The match uses the whole file name, extension included, against the
                            // A0106 text.
                            if (dt_A01.Select("A0106='" + file.Name + "'").Length > 0)
                            {
                                file.CopyTo(Path.Combine(destFolder, file.Name), true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each entry holds the catalog name, relative path, file name and source path. The
        /// destination is the relative path, with the file name removed, under AppPath\Resource.
        /// </summary>
        private static void moveAttachmentFiles(List<string[]> list)
        {
            string attachmentpath = "";
            FileInfo sourcefile = null;
            foreach (string[] sourceList in list)
            {
                sourcefile = new FileInfo(sourceList[3]);
                if (sourcefile != null && sourcefile.Exists)
                {
                    attachmentpath = Constant.AppPath + "\\Resource" + sourceList[1].Replace(sourceList[2], "");
                    if (!Directory.Exists(attachmentpath)) Directory.CreateDirectory(attachmentpath);
                    sourcefile.CopyTo(Path.Combine(attachmentpath, sourcefile.Name), true);
                }
            }
        }
    }
}
