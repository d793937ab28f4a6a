/*
 * Imports an uploaded Excel summary workbook into the database. The text of cell A1 on the first
 * sheet selects one of two report layouts. In either layout, numbered rows from row index 4 are
 * counted, exported to a DataTable, normalised and bulk-copied into a cleared staging table. A
 * stored procedure then runs with the organisation name from cell B2. The member layout is
 * validated first; its errors collect in the per-thread errorList and a zipped log. Results reach
 * the page through form.Ctx keys such as ShowMsg, error, errorLog, FilePath and ErrorFile.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using System.Web;
using Aspose.Cells;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using SolraDex.ezWeb;
using System.Text;
using System.Linq;

namespace SolraDex.Dyxxgl.Web.InfoCollect {
	class LoadFileAction : Action {
		/// <summary>
		/// Any exception inside the try block is caught and logged, and the page gets a zipped log.
		/// Apart from the case with no uploaded file, every outcome forwards to success.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
            string logDir = Constant.AppPath + "modules\\datamove\\MoveLog\\";
            // The error paths zip logDir + logName, so this name is the one they pair with logDir.
            string logName = "基本信息汇总表导入日志" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".txt";
            WriteLog log = new WriteLog(logName);
            //接收上传的文件，保存在服务器
            HttpFileCollection uploadedFiles = request.Files;
            string resInfo = "";
            if (request["resultType"] != null) {
                resInfo = request["resultType"].ToString();
            }
            // This forward is used only when the request has no uploaded file; it is "success"
            // unless resultType names another forward.
            string resultType = resInfo == "" ? "success" : resInfo;
            // The tick count makes each upload's saved name distinct and is returned to the page
            // in FilePath.
            var uploadId = DateTime.Now.Ticks.ToString();
			string uploadDir = Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\" + uploadId;
            string newFileName = "noFile";
            string newFileNameShort = "";
			//保存文件
            try {
                // Only the first posted file is handled; any others are ignored.
                if (uploadedFiles.Count > 0) {
                    HttpPostedFile uploadedFile = uploadedFiles[0];
                    newFileNameShort = uploadedFile.FileName;
                    // Strips any client-side path and the extension; "C:\data\report.xlsx" becomes
                    // "report". A name with no dot makes LastIndexOf return -1, so Substring
                    // throws and the catch block reports the error.
                    newFileNameShort = newFileNameShort.Substring(newFileNameShort.LastIndexOf("\\") + 1);
                    newFileNameShort = Path.GetFileName(newFileNameShort);
                    newFileNameShort = newFileNameShort.Substring(0, newFileNameShort.LastIndexOf("."));
                    // The file is always saved with an .xls extension, whatever the uploaded one
                    // was.
                    newFileName = uploadDir + newFileNameShort + ".xls";
                    log.WriteLoge("保存文件名为:" + newFileName);
                    if (!System.IO.Directory.Exists(Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\")) {
                        System.IO.Directory.CreateDirectory(Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\");
                    }
                    uploadedFile.SaveAs(newFileName);
                    //获取文件信息
                    Aspose.Cells.License li = new Aspose.Cells.License();
                    // The license is looked up first under bin, then under modules\report\bin; if
                    // neither file exists, no license is set.
                    if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic")) {
                        li.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
                    } else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic")) {
                        li.SetLicense(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic");
                    }
                    var book = new Workbook();
                    book.Open(newFileName);
                    Worksheet sheet = book.Worksheets[0];
                    Cells cells = sheet.Cells;
                    // Cell A1 holds the report title that decides which of the two import branches
                    // runs.
                    string sheetName = cells[0, 0].Value + "";
                    // A title that contains neither expected text only sets ErrorFile, and nothing
                    // is imported.
                    if (sheetName.IndexOf("党组织和所在单位基本信息汇总表") == -1 && sheetName.IndexOf("党员基本信息汇总表") == -1) {
                        form.Ctx.Put("ErrorFile", true);
                        return mapping.FindForward("success");
                    }
                    //获取数据
                    if (sheetName.IndexOf("党组织和所在单位基本信息汇总表") != -1) {
                        log.WriteLoge("导入党组织和所在单位基本信息汇总表");
                        string dzzMc = cells[1, 1].StringValue;
                        // The name from B2 is cut to 70 characters; an 85-character name keeps its
                        // first 70.
                        dzzMc = dzzMc.Length > 70 ? dzzMc.Substring(0, 70) : dzzMc;
                        int i0 = 0;
                        int rowNum = 4;
                        string temp = cells[rowNum, 0].StringValue;
                        // Counts consecutive rows from index 4 whose column A holds an integer; if
                        // rows 4, 5 and 6 are numbered, the loop stops with rowNum = 7.
                        while (Int32.TryParse(temp, out i0) && !string.IsNullOrEmpty(temp)) {
                            rowNum++;
                            temp = cells[rowNum, 0].StringValue;
                        }
                        // Exports rowNum - 3 rows from row 4 and 10 columns from column B; with
                        // rowNum = 7 that is rows 4 to 7. The row past the numbered ones is
                        // usually removed later because its first two columns are empty.
                        DataTable dzzxxhzbDt = cells.ExportDataTable(4, 1, rowNum - 3, 10);//提取数据
                        ConvertDzzxxhzData(dzzxxhzbDt);//清洗数据
                        ImportDzzxxhzDataToTempTable(dzzxxhzbDt);
                        // The staging table is already filled when this check runs; only the
                        // stored procedure is skipped for an empty name.
                        if (string.IsNullOrEmpty(dzzMc)) {
                            form.Ctx.Put("error", "党组织和所在单位基本信息汇总表中无汇总的基层党委。");
                            return mapping.FindForward("success");
                        }
                        //执行导入党组织、组织区表过程
                        DataSource.ExecuteNonQuery(string.Format(" EXEC dbo.ImportDzzxxhzData @jcdwName = N'{0}' ", dzzMc.Trim().Replace("'", "''")));
                        form.Ctx.Put("ShowMsg", "党组织和所在单位基本信息汇总表导入成功，导入的基层组织为“" + dzzMc + "”。");
                        form.Ctx.Put("FilePath", uploadId + "/" + newFileNameShort);
                        return mapping.FindForward("success");
                    }
                    if (sheetName.IndexOf("党员基本信息汇总表") != -1) {
                        log.WriteLoge("导入党员基本信息汇总表");
                        string jcdwMc = cells[1, 1].StringValue;
                        // The organisation name for this report also comes from B2 and is cut to
                        // 70 characters.
                        jcdwMc = jcdwMc.Length > 70 ? jcdwMc.Substring(0, 70) : jcdwMc;
                        int i1 = 0;
                        int dyRowNum = 4;
                        string dyTemp = cells[dyRowNum, 0].StringValue;
                        while (Int32.TryParse(dyTemp, out i1) && !string.IsNullOrEmpty(dyTemp)) {
                            dyRowNum++;
                            dyTemp = cells[dyRowNum, 0].StringValue;
                        }
                        // Validation runs before export and trims each checked cell in place, so
                        // the exported table holds trimmed text.
                        if (!ValidDyxxhzData(log, cells, dyRowNum)) {
                            // A copy is stored because errorList is cleared the next time this
                            // thread validates a workbook.
                            form.Ctx.Put("error", new List<string>(errorList));
                            // Passes the log path and the matching .zip path to CompressData; the
                            // page gets only the log name under errorLog.
                            string[] zipFiles = new string[] { logDir + logName, logDir + logName + ".zip" };
                            CompressData compress = new CompressData();
                            compress.ZipFile(zipFiles);
                            form.Ctx.Put("errorLog", logName);
                            return mapping.FindForward("success");
                        }
                        // Exports the same rows and columns B through T that ValidDyxxhzData
                        // checked (columns 1 to 19).
                        DataTable dyxxhzbDt = cells.ExportDataTable(4, 1, dyRowNum - 3, 19);//提取数据
                        ConvertDyxxhzData(dyxxhzbDt);//清洗数据
                        ImportDyxxhzDataToTempTable(dyxxhzbDt);
                        if (string.IsNullOrEmpty(jcdwMc)) {
                            form.Ctx.Put("error", "党员信息汇总表中无汇总的基层党委。");
                            return mapping.FindForward("success");
                        }
                        //执行导入党员信息过程
                        object importRes = DataSource.ExecuteScalar(string.Format(" DECLARE @importRes VARCHAR(1) ;EXEC dbo.ImportDyxxhzData N'{0}',@importRes OUTPUT ;SELECT @importRes AS result", jcdwMc.Trim().Replace("'", "''")));
                        int res = 0;
                        // An output of "1" selects the longer success message; null, non-numeric
                        // or other values give the short one.
                        if (importRes != null && Int32.TryParse(importRes.ToString(), out res) && res == 1) {
                            form.Ctx.Put("ShowMsg", "党员基本信息汇总表导入成功，导入的基层组织为“" + jcdwMc + "”。党员基本信息汇总表存在减员与调出人员需手动修改");
                        } else {
                            form.Ctx.Put("ShowMsg", "党员基本信息汇总表导入成功，导入的基层组织为“" + jcdwMc + "”。");
                        }
                        form.Ctx.Put("FilePath", uploadId + "/" + newFileNameShort);
                        return mapping.FindForward("success");
                    }
                    log.WriteLoge("返回到页面上的路径FilePath/" + uploadId + "/" + newFileNameShort);
                    form.Ctx.Put("FilePath", uploadId + "/" + newFileNameShort);
                }
                return mapping.FindForward(resultType);
            } catch (System.Exception ex) {
                // Every exception gets the same message under "error", whatever its cause; the
                // detail goes only to the log.
                log.WriteLoge(ex.Message);
                form.Ctx.Put("error", "文件:" + newFileNameShort + "的访问被拒绝。");
                string[] zipFiles = new string[] { logDir + logName, logDir + logName + ".zip" };
                CompressData compress = new CompressData();
                compress.ZipFile(zipFiles);
                form.Ctx.Put("errorLog", logName);
                return mapping.FindForward("success");
            }
		}
        /// <summary>
        /// Static, but held per thread, so each request filling it works on its own error list.
        /// </summary>
        public static List<string> errorList {
            get {
                if (_error == null) {
                    _error = new List<string>();
                }
                return _error;
            }
            set { _error = value; }
        }
        [ThreadStatic]
        private static List<string> _error;


        /// <summary>
        /// 验证党员基本信息汇总表的正确性
        /// </summary>
        private static bool ValidDyxxhzData(WriteLog log, Aspose.Cells.Cells cells, int startDyRow) {
            errorList.Clear();

            // Matches the first run of ASCII letters or digits, the code part of a drop-down
            // value.
            string regex = @"[0-9A-Za-z]+";
            string error = "";
            log.WriteLoge("最后一行为：" + (startDyRow - 1));
            
            // The lists are wrapped in commas so that IndexOf("," + j + ",") matches only whole
            // numbers; j = 1 does not match inside ",11,".
            string dataCols = ",6,9,10,";
            string regCols = ",5,7,11,";
            string intCols = ",4,8,15,16,18,";
            Hashtable cardNo = new Hashtable();
            Hashtable columnDataTypes = new Hashtable();
            Hashtable columnDataMaxLengths = new Hashtable();
            // Column types and maximum lengths of the staging table are keyed by ordinal position
            // as a string. Sheet column j is checked against the table column at ordinal j.
            DataTable dtColumns = DataSource.ExecuteQuery("SELECT COLUMN_NAME ,ORDINAL_POSITION POrder,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH MaxLength FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='Dyxxhzb_2017_Import' ");
            for (int j = 0; j < dtColumns.Rows.Count; j++) {
                DataRow dr = dtColumns.Rows[j];
                string ordinalPosition = dr["POrder"] + "";
                string dataType = dr["DATA_TYPE"] + "";
                string maxLength = dr["MaxLength"] + "";
                if (!columnDataTypes.Contains(ordinalPosition)) {
                    columnDataTypes.Add(ordinalPosition, dataType);
                }
                if (!columnDataMaxLengths.Contains(ordinalPosition)) {
                    columnDataMaxLengths.Add(ordinalPosition, maxLength);
                }
            }
            for (int i = 4; i < startDyRow; i++) {
                for (int j = 1; j < 20; j++) {
                    string val = cells[i, j].StringValue;
                    // The trimmed value is written back to the cell, but the checks below use the
                    // untrimmed val.
                    cells[i, j].PutValue(val.Trim());
                    //日期时间格式检查
                    if (dataCols.IndexOf("," + j + ",") != -1) {
                        DateTime date = new DateTime(1770, 1, 1);
                        if (DateTime.TryParse(val, out date)) {
                            // The allowed range is the SQL Server datetime range; parseable dates
                            // outside it are reported.
                            if (DateTime.Compare(date, DateTime.Parse("1753-1-1")) < 0 || DateTime.Compare(DateTime.Parse("9999-12-31"), date) < 0) {
                                error = new StringBuilder().Append("第").Append(i + 1).Append("行，第").Append(j + 1).Append("列的日期数据必须介于 1/1/1753 12:00:00 AM 和 12/31/9999 11:59:59 PM 之间，当前表格中的数据为：").Append(val).Append(";").ToString();
                                log.WriteLoge(error);
                                errorList.Add(error);
                            }
                        } else if (!string.IsNullOrEmpty(val)) {
                            error = new StringBuilder().Append("第").Append(i + 1).Append("行，第").Append(j + 1).Append("列的日期数据有问题，当前表格中的数据为：").Append(val).Append(";").ToString();
                            log.WriteLoge(error);
                            errorList.Add(error);
                        }
                        // Date cells holding a formula are reported, and the cell is overwritten
                        // with its text value.
                        if (cells[i, j].IsFormula) {
                            error = new StringBuilder().Append("第").Append(i + 1).Append("行，第").Append(j + 1).Append("列的日期数据有问题（不应为公式）;").ToString();
                            log.WriteLoge(error);
                            errorList.Add(error);
                            cells[i, j].PutValue(val);
                        }
                    }
                    //需要验证正则规则的数据
                    if (regCols.IndexOf("," + j + ",") != -1) {
                        string valClip = Regex.Match(val ?? "", regex).Value;
                        int num = 0;
                        // Counts matches of the extracted code across three code tables; valClip
                        // holds only letters and digits. A count that cannot be parsed skips the
                        // check.
                        if (Int32.TryParse(DataSource.ExecuteScalar("SELECT COUNT(1) FROM (SELECT Dmcod FROM GB3304 UNION ALL SELECT Dmcod FROM dbo.ZB64 UNION ALL SELECT Dmcod FROM dbo.ZB80) tbl WHERE tbl.Dmcod IN ('" + valClip + "')") + "", out num)) {
                            // An empty extracted code is allowed; only a non-empty code found in
                            // none of the tables is an error.
                            if (num == 0 && !string.IsNullOrEmpty(valClip)) {
                                error = new StringBuilder().Append("第").Append(i + 1).Append("行，第").Append(j + 1).Append("列的数据有问题，请从下拉列表中选择，当前表格中的数据为：").Append(val).Append(";").ToString();
                                log.WriteLoge(error);
                                errorList.Add(error);
                            }
                        }
                    }
                    //检查数据中是否有换行符
                    if (val.IndexOf("\r\n") != -1 || val.IndexOf("\n") != -1) {
                        error = new StringBuilder().Append("第").Append(i + 1).Append("行，第").Append(j + 1).Append("列的数据有问题（有换行符），当前表格中的数据为：").Append(val).Append(";").ToString();
                        log.WriteLoge(error);
                        errorList.Add(error);
                    }
                    //排除除数字类型字段不比较是否超过最大长度，长度需要比较的字段也减掉数字类型字段
                    if (regCols.IndexOf("," + j + ",") == -1 && intCols.IndexOf("," + j + ",") == -1) {
                        string dataType = columnDataTypes[j.ToString()] + "";
                        string maxLength = columnDataMaxLengths[j.ToString()] + "";
                        int max = 0;
                        // Only nvarchar columns with a numeric maximum length are compared; any
                        // other type passes.
                        if (dataType.ToLower() == "nvarchar" && Int32.TryParse(maxLength, out max)) {
                            if (val.Length > max) {
                                error = new StringBuilder().Append("第").Append(i + 1).Append("行，第").Append(j + 1).Append("列的数据长度超过了最大长度，当前表格中的数据为：").Append(val).Append(";当前表格允许的最大长度为：").Append(maxLength).Append(";").ToString();
                                log.WriteLoge(error);
                                errorList.Add(error);
                            }
                        }
                    }
                }
                //验证身份证号是否重复
                var cardStr = cells[i, 3].StringValue;
                if (!string.IsNullOrEmpty(cardStr)) {
                    if (cardNo.ContainsKey(cardStr)) {
                        error = new StringBuilder().Append("第").Append(i + 1).Append("行的身份证号和第").Append(cardNo[cardStr]).Append("行的身份证号重复，重复的身份证号为：").Append(cardStr).Append(";").ToString();
                        log.WriteLoge(error);
                        errorList.Add(error);
                    } else {
                        cardNo.Add(cardStr, i + 1);
                    }
                } else {
                    error = new StringBuilder().Append("第").Append(i + 1).Append("行的身份证号为空，需要完善").Append(";").ToString();
                    log.WriteLoge(error);
                    errorList.Add(error);
                }
            }
            return errorList.Count == 0;

        }

        /// <summary>
        /// Drops rows whose first two columns are empty, reduces columns 1, 7 and 8 to their
        /// leading code, and maps column 2's text to "01", "02", "03" or "".
        /// </summary>
        private static void ConvertDzzxxhzData(DataTable dzzxxhzbDt) {
            string regex = @"[0-9A-Za-z]+";
            for (int j = 0; j < dzzxxhzbDt.Rows.Count; j++) {
                DataRow dr = dzzxxhzbDt.Rows[j];
                if (string.IsNullOrEmpty(dr[0] + "") || string.IsNullOrEmpty(dr[1] + "")) {
                    dzzxxhzbDt.Rows.Remove(dr);
                    // Removing a row shifts the next one into index j, so j is stepped back to
                    // revisit it.
                    j--;
                    continue;
                }
                // "01 some label" becomes "01"; text with no letters or digits becomes "".
                dzzxxhzbDt.Rows[j][1] = Regex.Match(dr[1] + "", regex).Value;
                dzzxxhzbDt.Rows[j][7] = Regex.Match(dr[7] + "", regex).Value;
                dzzxxhzbDt.Rows[j][8] = Regex.Match(dr[8] + "", regex).Value;
                var dzzlbStr = dr[2] + "";

                // Checked in this order, so text holding more than one phrase takes the first
                // match; text with none becomes "".
                if (dzzlbStr.Contains("与上级党组织相同"))
                    dzzxxhzbDt.Rows[j][2] = "01";
                else if (dzzlbStr.Contains("法人单位"))
                    dzzxxhzbDt.Rows[j][2] = "02";
                else if (dzzlbStr.Contains("联合支部"))
                    dzzxxhzbDt.Rows[j][2] = "03";
                else
                    dzzxxhzbDt.Rows[j][2] = "";



            }


        }

        /// <summary>
        /// 清空党组织及所在单位基本信息汇总数据临时表,并将数据批量导入
        /// </summary>
        private static void ImportDzzxxhzDataToTempTable(DataTable dzzxxhzbDt) {
            //清理临时表
            DataSource.ExecuteNonQuery("  IF EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('Dzzxxhzb_2017_Import') AND type = 'U') " +
            " DELETE FROM dbo.Dzzxxhzb_2017_Import ");
            //用于批量导入的连接
            using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"])) {
                // A separate SqlConnection from the DBConStr app setting is used for the bulk
                // copy.
                sqlCon.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlCon)) {
                    // With 600,000 rows or fewer, BatchSize keeps its default and all rows go in
                    // one batch.
                    if (dzzxxhzbDt.Rows.Count > 600000) {
                        bulkCopy.BatchSize = 600000;
                    }
                    // The timeout is in seconds, so 6000 allows 100 minutes.
                    bulkCopy.BulkCopyTimeout = 6000;
                    bulkCopy.DestinationTableName = "Dzzxxhzb_2017_Import";
                    #region 数据'列'映射关系
                    // Source names are the Column1 to Column10 names of the exported DataTable, so
                    // the mapping depends on that naming. The columns reach the staging table in
                    // export order, from sheet column B onward.
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column1", "D0101"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column2", "D0121"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column3", "D0123"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column4", "BJXD0125"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column5", "BJXD0121"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column6", "BJXD0124"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column7", "B0101"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column8", "B0131"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column9", "B9911"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column10", "DmlevCod"));
                    #endregion
                    bulkCopy.WriteToServer(dzzxxhzbDt);
                }
                sqlCon.Close();
            }
        }
        /// <summary>
        /// Clears the member staging table if it exists and bulk-copies all 19 exported columns
        /// into it over one connection. It uses the same batch and timeout rules as
        /// ImportDzzxxhzDataToTempTable.
        /// </summary>
        private static void ImportDyxxhzDataToTempTable(DataTable dyxxhzbDt) {
            //清理临时表
            DataSource.ExecuteNonQuery("  IF EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('Dyxxhzb_2017_Import') AND type = 'U') " +
            " DELETE FROM dbo.Dyxxhzb_2017_Import ");
            //用于批量导入的连接
            using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"])) {
                sqlCon.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlCon)) {
                    if (dyxxhzbDt.Rows.Count > 600000) {
                        bulkCopy.BatchSize = 600000;
                    }
                    bulkCopy.BulkCopyTimeout = 6000;
                    bulkCopy.DestinationTableName = "Dyxxhzb_2017_Import";
                    #region 数据'列'映射关系
                    // Column1 to Column19 are sheet columns B to T in order; Column3, from sheet
                    // column D, feeds A0184.
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column1", "A0101"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column2", "D0101"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column3", "A0184"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column4", "A0104"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column5", "A0117"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column6", "A0107"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column7", "BJJA0801"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column8", "A0141"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column9", "C0201"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column10", "C0217"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column11", "BJXA0101"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column12", "A3707C"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column13", "A3707B"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column14", "A3711"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column15", "C0234"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column16", "A3902"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column17", "BJJC0901"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column18", "A3905"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column19", "A3906C"));
                    #endregion
                    bulkCopy.WriteToServer(dyxxhzbDt);
                }
                sqlCon.Close();
            }
        }
        /// <summary>
        /// Drops rows whose first two columns are empty, reduces columns 4, 6 and 10 to their
        /// codes, and turns text in columns 3, 7, 14, 15 and 17 into codes or booleans.
        /// </summary>
        private static void ConvertDyxxhzData(DataTable dyxxhzbDt) {
            string regex = @"[0-9A-Za-z]+";
            for (int j = 0; j < dyxxhzbDt.Rows.Count; j++) {
                DataRow dr = dyxxhzbDt.Rows[j];
                if (string.IsNullOrEmpty(dr[0] + "") || string.IsNullOrEmpty(dr[1] + "")) {
                    dyxxhzbDt.Rows.Remove(dr);
                    j--;
                    continue;
                }
                // The originals are read before any overwrite, so the status mapping at column 14
                // still sees the text of column 7.
                var xbm = dr[3] + "";
                var dysx = dr[7] + "";
                var zzzt = dr[14] + "";
                var dzwptw = dr[15] + "";
                var jdyw = dr[17] + "";
                dyxxhzbDt.Rows[j][4] = Regex.Match(dr[4] + "", regex).Value;
                dyxxhzbDt.Rows[j][6] = Regex.Match(dr[6] + "", regex).Value;
                dyxxhzbDt.Rows[j][10] = Regex.Match(dr[10] + "", regex).Value;
                #region 各个字段的特殊转化处理
                if (!string.IsNullOrEmpty(xbm)) {
                    // Text that contains both characters ends up as 2, because the second check
                    // runs last.
                    if (xbm.Contains("男")) dyxxhzbDt.Rows[j][3] = 1;
                    if (xbm.Contains("女")) dyxxhzbDt.Rows[j][3] = 2;
                }
                if (!string.IsNullOrEmpty(dysx)) {
                    // Any non-empty text that matches neither phrase is stored as "01"; an empty
                    // cell stays empty.
                    if (dysx.Contains("正式党员") || dysx.Contains("中共党员")) dyxxhzbDt.Rows[j][7] = "01";
                    else if (dysx.Contains("预备党员")) dyxxhzbDt.Rows[j][7] = "02";
                    else dyxxhzbDt.Rows[j][7] = "01";
                }
                if (!string.IsNullOrEmpty(zzzt)) {
                    // "1" or "2" is set only when the status text and column 7 match together. A
                    // status containing the suspension phrase becomes "4" whatever else it says,
                    // and any other status keeps its text.
                    if (zzzt.IndexOf("正常") != -1) {
                        if (dysx.Contains("正式党员") || dysx.Contains("中共党员"))
                            dyxxhzbDt.Rows[j][14] = "1";
                        if (dysx.Contains("预备党员"))
                            dyxxhzbDt.Rows[j][14] = "2";
                    }
                    if (zzzt.Contains("停止党籍"))
                        dyxxhzbDt.Rows[j][14] = "4";
                }
                // Only text containing the character 是 gives true; empty or other text gives
                // false.
                if (dzwptw.Contains("是")) dyxxhzbDt.Rows[j][15] = true;
                else
                    dyxxhzbDt.Rows[j][15] = false;
                if (jdyw.Contains("是")) dyxxhzbDt.Rows[j][17] = true;
                else
                    dyxxhzbDt.Rows[j][17] = false;
                #endregion

            }


        }
        private static void checkDyxxhzDataP3Person() { }
	}

}
