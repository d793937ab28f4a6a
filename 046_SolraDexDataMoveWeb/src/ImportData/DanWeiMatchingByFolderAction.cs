/*
 * Matches folders of uploaded import data against organisational units, or loads per-person Excel
 * workbooks from those folders into an in-memory DataSet. Execute reads the request parameters and
 * keeps the target inside the import root. For "unit" it maps each subfolder name to a unit row.
 * For "person" it reads the unit folders that were matched, then the person folders inside them,
 * and fills one DataSet whose schema comes from an XML field map plus the live database tables.
 * Each person's rows are tied together by a fresh A00 GUID, which may later be swapped for the A00
 * of an existing person, and the finished DataSet is left in the session under "DsFromExcel".
 */
using SolraDex;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
namespace SolraDex.DataMove.Web.ImportData
{
    /// <summary>
    /// Framework action. It holds no fields, so every call works only from its request, form
    /// context and the files on disk.
    /// </summary>
    class DanWeiMatchingByFolderAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns the "success" forward by default, "person" after a person import and "error"
        /// when the unit or person step throws. Results go to the form context as DWDt, RYDt and
        /// errorMessage.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string folderName = "";
            string type = "";
            // isHB defaults to "0". Every database lookup below runs only when it is exactly "1",
            // so without the parameter the unit matches come back empty.
            string isHB = "0";
            string templateName = "";
            string templatedir = "";
            string forward = "success";
            string pici = "";
            if (request["folderName"] != null)
            {
                folderName = request["folderName"].ToString();
            }
            if (request["type"] != null)
            {
                type = request["type"].ToString();
            }
            if (request["isHB"] != null)
            {
                isHB = request["isHB"].ToString();
            }
            if (request["pici"] != null)
            {
                pici = request["pici"].ToString();
            }
            if (request["template"] != null)
            {
                templateName = request["template"].ToString();
            }
            if (request["templatedir"] != null)
            {
                templatedir = request["templatedir"].ToString();
            }
            // All folder imports must resolve under this root. folderName is appended to it
            // unchanged and checked by IsUnderFolder before any directory is read.
            string importRoot = Constant.AppPath + "modules\\DataMove\\ZipFolder\\DataImport\\";
            string fullPath = importRoot + folderName;
            DataTable DWDt = new DataTable();
            DataTable RYDt = new DataTable();
            // If folderName is empty, resolves outside the root, or does not exist, nothing is
            // read and the default "success" forward is returned with no data in the context.
            if (folderName != "" && IsUnderFolder(importRoot, fullPath) && System.IO.Directory.Exists(fullPath))
            {
                try
                {
                    if (type == "unit")
                    {
                        // Unit mode adds one DWDt row per immediate subfolder. The unit code and
                        // name stay empty when no unit matches.
                        DWDt = readDWInfo(fullPath, isHB);
                        form.Ctx.Put("DWDt", DWDt);
                    }
                    else if (type == "person")
                    {
                        // unitNameToCod is a list of "code,name" pairs separated by ';', e.g.
                        // "U1,Sales;U2,Audit;" gives two rows. A missing parameter, or a non-empty
                        // entry without a comma, throws and falls into the catch below, which
                        // gives the "error" forward.
                        string[] unitInfo = request["unitNameToCod"].ToString().Split(';');
                        string defaultJB03 = "";
                        if (request["defaultJB03"] != null)
                        {
                            defaultJB03 = request["defaultJB03"].ToString();
                        }
                        string errorMessage = "";
                        DataTable unitDB = new DataTable();
                        unitDB.Columns.Add("Dmcod");
                        unitDB.Columns.Add("Dmcpt");

                        for (int i = 0; i < unitInfo.Length; i++)
                        {
                            // Skips the empty piece that a trailing ';' leaves after Split.
                            if (unitInfo[i] != "")
                            {
                                DataRow dr = unitDB.NewRow();
                                dr["Dmcod"] = unitInfo[i].Split(',')[0];
                                dr["Dmcpt"] = unitInfo[i].Split(',')[1];
                                unitDB.Rows.Add(dr);
                            }
                        }

                        // readRYInfo catches its own failures and reports them only through
                        // errorMessage. So a bad template still reaches the "person" forward, with
                        // an empty table and the message.
                        RYDt = readRYInfo(fullPath, templatedir, templateName, unitDB, isHB, pici, defaultJB03, ref errorMessage);
                        forward = "person";
                        form.Ctx.Put("RYDt", RYDt);
                        form.Ctx.Put("errorMessage", errorMessage);
                    }
                }
                catch(Exception ex)
                {
                    form.Ctx.Put("errorMessage", ex.Message);
                    forward = "error";
                }
                
            }

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling quotes, e.g. a'b becomes
        /// a''b. Null becomes the empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// True only when path, once fully resolved, lies strictly inside baseDir. Example: base
        /// C:\app\Import and path C:\app\Import\..\Other resolve to C:\app\Other, which does not
        /// start with C:\app\Import\, so the result is false.
        /// </summary>
        private static bool IsUnderFolder(string baseDir, string path)
        {
            try
            {
                // The trailing separator is trimmed and then added back once. This stops a sibling
                // such as C:\app\ImportX from matching base C:\app\Import, and it means the base
                // folder itself never counts as inside.
                string root = System.IO.Path.GetFullPath(baseDir).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
                string full = System.IO.Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that GetFullPath rejects, such as one with invalid characters, is
                // treated as outside.
                return false;
            }
        }

        /// <summary>
        /// 读取单位文件夹，并按文件夹名称匹配单位信息
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isHB"></param>
        /// <returns></returns>

        private DataTable readDWInfo(string path, string isHB)
        {
            // Each row pairs a subfolder name with the unit whose full name equals it. Unmatched
            // folders still get a row, with DBNull code and name.
            DataTable MatchDt = new DataTable();
            MatchDt.Columns.Add("folderName");//文件夹名称
            MatchDt.Columns.Add("Dmcod");//单位code
            MatchDt.Columns.Add("Dmcpt");//单位名称

            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
            System.IO.DirectoryInfo[] subFolders = folder.GetDirectories();//获得文件夹目录

            foreach (System.IO.DirectoryInfo subFolder in subFolders)
            {
                DataRow dr = MatchDt.NewRow();
                // The returned row is read by position: column 0 as the code, column 1 as the
                // name.
                DataRow drUnit = getUnitInfoByFullName(subFolder.Name, isHB);
                dr["folderName"] = subFolder.Name;
                dr["Dmcod"] = drUnit[0];
                dr["Dmcpt"] = drUnit[1];
                MatchDt.Rows.Add(dr);
            }

            return MatchDt;
        }


        /// <summary>
        /// Returns the first unit, by porder, whose BName equals the folder name and whose BTYPE is
        /// '1'. If nothing matches, or isHB is not "1", it returns a detached blank row whose
        /// fields read as DBNull.
        /// </summary>
        private DataRow getUnitInfoByFullName(string fullName, string isHB)
        {
            DataTable _Dt = new DataTable();
            _Dt.Columns.Add("b00");
            _Dt.Columns.Add("bname");
            DataRow _Dr = _Dt.NewRow();
            if (isHB == "1")
            {
                _Dt = DataSource.ExecuteQuery("select b00,bname from HBGBUNIT where BName='" + SqlText(fullName) + "' and BTYPE='1' ORDER BY porder");
                // A blank row from the query's own table keeps the b00,bname column order, so
                // positional reads by the caller still work.
                _Dr = (_Dt.Rows.Count > 0 ? _Dt.Rows[0] : _Dt.NewRow());
            }



            return _Dr;

        }

        /// <summary>
        /// Looks up one unit row by B00. When isHB is not "1" the row comes from a table with no
        /// columns, so reading a named field such as BNAME would throw. The caller in readRYInfo
        /// always passes "1".
        /// </summary>
        private DataRow getUnitInfoByB00(string B00, string isHB)
        {
            DataTable _Dt = new DataTable();
            DataRow _Dr = _Dt.NewRow();
            if (isHB == "1")
            {
                _Dt = DataSource.ExecuteQuery("SELECT B00,NodeID,BNAME,ParentID FROM dbo.HBGBUNIT WHERE B00 = '" + SqlText(B00) + "'");
                _Dr = (_Dt.Rows.Count > 0 ? _Dt.Rows[0] : _Dt.NewRow());
            }

            return _Dr;

        }
        /// <summary>
        /// 读取人员信息
        /// </summary>
        /// <param name="path"></param>
        /// <param name="templateName"></param>
        /// <param name="unitDB"></param>
        /// <param name="isHB"></param>
        /// <returns></returns>
        private DataTable readRYInfo(string path, string templatedir, string templateName, DataTable unitDB, string isHB, string pici, string BJXA0110, ref string errorMessage)
        {
            // Builds the DataSet from every person folder under each matched unit folder and
            // returns its first table. Per-person problems go into the errorMess column. Any
            // exception aborts the whole read, leaves the returned table empty and sets
            // errorMessage.
            DataTable infoDt = new DataTable();
            string error = "";
            try
            {
                string xmlTemplatePath = "";
                // templatedir comes in with '|' as the folder separator and is normalised to end
                // in exactly one backslash. Example: "A|B|" becomes "A\B\".
                templatedir = templatedir.Replace("|", "\\").TrimEnd('\\') + "\\";
                xmlTemplatePath = Constant.AppPath + "modules\\" + templatedir + templateName + ".xls.data.xml";
                string outputTemplateDir = Constant.AppPath + "modules\\REPORT\\doc\\OutputTemplate\\";
                string outputTemplatePath = outputTemplateDir + templateName + ".xls";
                // Two files are needed: the XML field map under modules and the reference workbook
                // of the same name in OutputTemplate. Both must resolve inside their folders, and
                // the XML must exist.
                if (!IsUnderFolder(Constant.AppPath + "modules\\", xmlTemplatePath) || !IsUnderFolder(outputTemplateDir, outputTemplatePath) || !System.IO.File.Exists(xmlTemplatePath))
                {
                    throw (new Exception("导入模板不存在！"));
                }

                List<MTable> lstMTable = new List<MTable>();
                lstMTable = getlstMTableByXmlPath(xmlTemplatePath);

                // Tables come out in the same order as lstMTable. Later code relies on index i in
                // the DataSet matching lstMTable[i].
                DataSet ds = new DataSet();
                ds = getXmlDataSetByListTable(lstMTable);

                System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
                System.IO.DirectoryInfo[] subFolders = folder.GetDirectories();//文件夹 标记为单位名称

                //处理错误信息
                ds.Tables["A01"].Columns.Add("MatchUnitName");
                // Together with MatchUnitName, these extra A01 columns carry display and status
                // data for each person. They exist only in memory, since the schema was copied
                // from the database.
                ds.Tables["A01"].Columns.Add("isUpdate");
                ds.Tables["A01"].Columns.Add("errorMess");
                ds.Tables["A01"].Columns.Add("picPath");
                ds.Tables["A01"].Columns.Add("attachPath");

                foreach (System.IO.DirectoryInfo subFolder in subFolders)
                {
                    // Only folders whose name equals a unit name from the request are read. Any
                    // other folder is skipped without a message.
                    if (unitDB.Select("Dmcpt='" + subFolder.Name + "'").Length > 0)
                    {
                        System.IO.DirectoryInfo[] subFolders1 = subFolder.GetDirectories();  //获得人员文件夹目录,文件夹标记为人员姓名

                        foreach (System.IO.DirectoryInfo subFolder1 in subFolders1)
                        {
                            // A person folder counts only if it holds at least one .xls file, and
                            // only the first one returned is read.
                            if (subFolder1.GetFiles("*.xls").Length > 0)
                            {
                                System.IO.FileInfo excelFile = subFolder1.GetFiles("*.xls")[0];
                                string checkError = "";
                                CheckImportTemplate(excelFile.FullName, outputTemplatePath, ref checkError);
                                // If the sheet layout differs from the reference workbook, only
                                // table index 0 is read. That still produces a row the error can
                                // be attached to, so the person stays in the list.
                                string tableName = (checkError == "" ? "all" : "0");
                                // Cleared per person. After the loop, errorMessage holds only the
                                // last workbook's messages, while each person's own text is kept
                                // in errorMess.
                                errorMessage = "";
                                getSheetDataIntoDs(excelFile.FullName, lstMTable, tableName, ref ds, ref errorMessage);

                                if (checkError != "")
                                {
                                    // Uses the last A01 row, on the assumption that the call just
                                    // made appended this person's row. getSheetDataIntoDs also
                                    // adds a bare row on failure to keep that true.
                                    DataRow dr = ds.Tables["A01"].Rows[ds.Tables["A01"].Rows.Count - 1];
                                    dr["MatchUnitName"] = getUnitInfoByB00(unitDB.Select("Dmcpt='" + subFolder.Name + "'")[0]["Dmcod"].ToString(), "1")["BNAME"];
                                    dr["errorMess"] = checkError;
                                    // For a rejected workbook the name comes from the person
                                    // folder, because no sheet data was read for it.
                                    dr["A0101"] = subFolder1.Name;
                                }
                                else
                                {
                                    DataRow dr = ds.Tables["A01"].Rows[ds.Tables["A01"].Rows.Count - 1];
                                    dr["MatchUnitName"] = getUnitInfoByB00(unitDB.Select("Dmcpt='" + subFolder.Name + "'")[0]["Dmcod"].ToString(), "1")["BNAME"];
                                    // The unit code from the request is written over whatever the
                                    // sheet gave for BJXA0118.
                                    dr["BJXA0118"] = unitDB.Select("Dmcpt='" + subFolder.Name + "'")[0]["Dmcod"].ToString();
                                    dr["errorMess"] = errorMessage;
                                    // The photo name is derived from the row's A00 GUID.
                                    // dealPersonSpecialData rewrites it if the person turns out to
                                    // exist already.
                                    dr["BJXA0106"] = "{" + dr["A00"] + "}.jpg";
                                    // The first .jpg in the person folder, if any, is remembered
                                    // as the photo source. The folder itself is kept as the
                                    // attachment location.
                                    dr["picPath"] = subFolder1.GetFiles("*.jpg").Length > 0 ? subFolder1.GetFiles("*.jpg")[0].FullName : "";
                                    dr["attachPath"] = subFolder1.FullName;

                                    if (isHB == "1")
                                    {
                                        // In the isHB "1" case the template must define
                                        // BJJA99_LINXUAN. This step again takes its last row as
                                        // the current person's row and stamps it with the unit
                                        // code and the current time.
                                        DataRow dr1 = ds.Tables["BJJA99_LINXUAN"].Rows[ds.Tables["BJJA99_LINXUAN"].Rows.Count - 1];
                                        dr1["BJJA2301B"] = unitDB.Select("Dmcpt='" + subFolder.Name + "'")[0]["Dmcod"];
                                        dr1["BJJA2304"] = System.DateTime.Now;
                                        dr1["BJJA2305"] = System.DateTime.Now;

                                    }
                                    // Runs after all of this person's tables are filled, because
                                    // it may rewrite A00 in every table.
                                    dealPersonSpecialData(lstMTable, dr, pici, isHB, BJXA0110, ref ds);
                                }
                            }
                        }
                    }
                }
                HttpContext.Current.Session["DsFromExcel"] = "";
                // Later steps read this DataSet from the session. Every call replaces the previous
                // one.
                HttpContext.Current.Session["DsFromExcel"] = ds;
                // The first table in template order is returned for display.
                infoDt = ds.Tables[0];
            }
            catch (Exception ex)
            {
                error = ex.Message;
                errorMessage = error;
            }
            return infoDt;
        }


        /// <summary>
        /// 读取防错系统中各表对应的列信息
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public List<MTable> getlstMTableByXmlPath(String xmlPath)
        {
            // Reads a root "Tables" element. Each child is one table with Name, SheetIndex, Multi
            // and isMust attributes, plus optional StartRow and EndRow. A missing required
            // attribute or a non-numeric value throws and aborts the import in readRYInfo.
            List<MTable> lstMTable = new List<MTable>();

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities referenced by
            // the template.
            doc.XmlResolver = null;
            doc.Load(xmlPath);

            XmlNodeList xmlTables = doc.SelectSingleNode("Tables").ChildNodes;
            foreach (XmlNode xmlTable in xmlTables)
            {
                MTable mTable = new MTable();
                // Names are upper-cased, which is why later lookups use upper-case names such as
                // "A01" and "BJJA99_LINXUAN".
                mTable.Name = xmlTable.Attributes["Name"].Value.ToUpper();
                mTable.SheetIndex = Int16.Parse(xmlTable.Attributes["SheetIndex"].Value);
                // Only the exact text "true" makes a table multi-row. Anything else, including
                // "True", counts as a single-record table.
                mTable.Multi = xmlTable.Attributes["Multi"].Value == "true" ? true : false;
                // For multi-row tables, StartRow and EndRow give the inclusive range of 0-based
                // sheet rows to scan. When absent, both are 0.
                mTable.StartRow = xmlTable.Attributes["StartRow"] == null ? 0 : Int16.Parse(xmlTable.Attributes["StartRow"].Value);
                mTable.EndRow = xmlTable.Attributes["EndRow"] == null ? 0 : Int16.Parse(xmlTable.Attributes["EndRow"].Value);
                mTable.isMust = Int16.Parse(xmlTable.Attributes["isMust"].Value);

                // The fields are the children of the table element's first child node.
                XmlNodeList xmlChildNodes = xmlTable.ChildNodes[0].ChildNodes;
                foreach (XmlNode xmlChildNode in xmlChildNodes)
                {
                    if (mTable.Multi == false)
                    {
                        MFillSet mFillSet = new MFillSet();
                        mFillSet.Name = xmlChildNode.Attributes["Name"].Value;
                        mFillSet.Col = Int16.Parse(xmlChildNode.Attributes["Col"].Value);
                        mFillSet.Row = Int16.Parse(xmlChildNode.Attributes["Row"].Value);
                        // Only the presence of isMust or isHaveCode matters, not its value:
                        // isMust="0" still gives 1.
                        mFillSet.isMust = xmlChildNode.Attributes["isMust"] == null ? 0 : 1;
                        mFillSet.ReferenceTable = xmlChildNode.Attributes["ReferenceTable"] == null ? "" : xmlChildNode.Attributes["ReferenceTable"].Value;
                        mFillSet.DefaultValue = xmlChildNode.Attributes["DefaultValue"] == null ? "" : xmlChildNode.Attributes["DefaultValue"].Value;
                        mFillSet.isHaveCode = xmlChildNode.Attributes["isHaveCode"] == null ? 0 : 1;
                        // maxLength defaults to 0. That rejects every non-empty code when
                        // isHaveCode is set.
                        mFillSet.maxLength = xmlChildNode.Attributes["maxLength"] == null ? 0 : Int16.Parse(xmlChildNode.Attributes["maxLength"].Value);


                        mTable.lstMFillSets.Add(mFillSet);
                    }
                    else
                    {
                        MColumn mColumn = new MColumn();
                        mColumn.Name = xmlChildNode.Attributes["Name"].Value;
                        mColumn.Col = Int16.Parse(xmlChildNode.Attributes["Col"].Value);
                        mColumn.isMust = xmlChildNode.Attributes["isMust"] == null ? 0 : 1;
                        mColumn.ReferenceTable = xmlChildNode.Attributes["ReferenceTable"] == null ? "" : xmlChildNode.Attributes["ReferenceTable"].Value;
                        mColumn.DefaultValue = xmlChildNode.Attributes["DefaultValue"] == null ? "" : xmlChildNode.Attributes["DefaultValue"].Value;
                        mColumn.isHaveCode = xmlChildNode.Attributes["isHaveCode"] == null ? 0 : 1;
                        mColumn.maxLength = xmlChildNode.Attributes["maxLength"] == null ? 0 : Int16.Parse(xmlChildNode.Attributes["maxLength"].Value);

                        mTable.lstMColumns.Add(mColumn);
                    }

                }
                lstMTable.Add(mTable);
            }

            return lstMTable;
        }

        /// <summary>
        /// Builds empty tables with one untyped (string) column per field from the definition
        /// alone. It differs from getXmlDataSetByListTable, which takes column types from the
        /// database.
        /// </summary>
        public DataSet getXmlDataSetByListTableDefine(List<MTable> lstMTable)
        {
            DataSet ds = new DataSet();
            for (int i = 0; i < lstMTable.Count; i++)
            {
                DataTable Dt = new DataTable();
                Dt.TableName = lstMTable[i].Name;
                if (!lstMTable[i].Multi)
                {
                    for (int j = 0; j < lstMTable[i].lstMFillSets.Count; j++)
                    {
                        DataColumn dCol = new DataColumn();
                        dCol.ColumnName = lstMTable[i].lstMFillSets[j].Name;
                        Dt.Columns.Add(dCol);
                    }
                }
                else
                {
                    for (int j = 0; j < lstMTable[i].lstMColumns.Count; j++)
                    {
                        DataColumn dCol = new DataColumn();
                        dCol.ColumnName = lstMTable[i].lstMColumns[j].Name;
                        Dt.Columns.Add(dCol);
                    }
                }
                ds.Tables.Add(Dt);

            }

            return ds;
        }
        /// <summary>
        /// 根据数据集表名求出字段信息
        /// </summary>
        /// <param name="lstMTable"></param>
        /// <returns></returns>
        public DataSet getXmlDataSetByListTable(List<MTable> lstMTable)
        {

            DataSet ds = new DataSet();
            // "1<>1" returns no rows but the full column schema with database types. The type
            // checks in the Deal methods depend on those types.
            string selectTable = "select * from {0} where 1<>1 ";
            string sql = "";
            for (int i = 0; i < lstMTable.Count; i++)
            {
                string tableName = lstMTable[i].Name;

                DataTable Dt = new DataTable();
                sql = string.Format(selectTable, tableName);
                Dt = DataSource.ExecuteQuery(sql);
                Dt.TableName = tableName;
                // The stored table is a copy of the query result, renamed to the template's table
                // name.
                DataTable newDt = Dt.Copy();

                ds.Tables.Add(newDt);

            }

            return ds;
        }
        /// <summary>
        /// 获取excel中数据信息
        /// </summary>
        /// <param name="excelPath"></param>
        /// <param name="ds"></param>
        /// <param name="lstMTable"></param>
        /// <param name="tableIndex"></param>

        public void getSheetDataIntoDs(string excelPath, List<MTable> lstMTable, string tableIndex, ref DataSet ds, ref string errorMessage)
        {
            // Loads an Aspose.Cells license file from the first of two fixed locations that
            // exists. If neither exists, no license is set.
            Aspose.Cells.License licCell = new Aspose.Cells.License();
            if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                licCell.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                licCell.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            int tableNum = 0;
            errorMessage = "";
            // One GUID per workbook. It becomes A00 in every row read here and is what ties a
            // person's rows together across tables.
            Guid a00 = Guid.NewGuid();
            Aspose.Cells.Workbook Workbook1 = new Aspose.Cells.Workbook();
            // The workbook is opened outside the try. A file that cannot be opened therefore
            // propagates to readRYInfo and ends the whole import instead of marking one person.
            Workbook1.Open(excelPath);
            try
            {
                // "all" reads every template table. Any other value is parsed as the single table
                // index to read.
                if (tableIndex == "all")
                {
                    for (int i = 0; i < lstMTable.Count; i++)
                    {
                        Aspose.Cells.Worksheet wk = Workbook1.Worksheets[lstMTable[i].SheetIndex];
                        if (lstMTable[i].Multi)
                        {
                            int Row = lstMTable[i].StartRow;
                            // Scans from StartRow to EndRow inclusive and stops at the first row
                            // that yields no data.
                            while (Row <= lstMTable[i].EndRow)
                            {
                                DataRow dr = ds.Tables[i].NewRow();

                                string emptyText = "";
                                string errorDr = "";
                                Hashtable htDefault = new Hashtable();
                                DealMultiInfosetDr(wk, lstMTable[i], a00, Row, ref emptyText, ref errorDr, ref dr, ref htDefault);
                                // emptyText concatenates every field value. If it equals just the
                                // GUID, only A00 was filled. Example: fields A00, X, Y with X and
                                // Y blank give emptyText equal to the GUID, so the scan stops and
                                // that row is not added.
                                if (emptyText == "" || emptyText == a00.ToString()) break;
                                else
                                {
                                    if (errorDr != "")
                                    {
                                        errorMessage = errorMessage + errorDr;
                                    }
                                    // Fields whose Col is -1 take their template defaults only
                                    // now, after the sheet values are read.
                                    foreach (DictionaryEntry de in htDefault)
                                    {
                                        dr[de.Key.ToString()] = de.Value.ToString();
                                    }
                                    ds.Tables[i].Rows.Add(dr);
                                    Row++;
                                }

                            }
                        }
                        else
                        {

                            DataRow dr = ds.Tables[i].NewRow();
                            Hashtable htDefault = new Hashtable();
                            DealSingleInfosetDr(wk, lstMTable[i], a00, ref errorMessage, ref dr, ref htDefault);
                            foreach (DictionaryEntry de in htDefault)
                            {
                                dr[de.Key.ToString()] = de.Value.ToString();
                            }
                            ds.Tables[i].Rows.Add(dr);
                        }

                    }
                }
                else
                {
                    // In this branch the defaults collected in htDefault are not copied into the
                    // row.
                    tableNum = Int16.Parse(tableIndex);
                    Aspose.Cells.Worksheet wk = Workbook1.Worksheets[lstMTable[tableNum].SheetIndex];
                    if (lstMTable[tableNum].Multi)
                    {
                        int Row = lstMTable[tableNum].StartRow;
                        while (Row <= lstMTable[tableNum].EndRow)
                        {
                            DataRow dr = ds.Tables[tableNum].NewRow();

                            string emptyText = "";
                            string errorDr = "";
                            Hashtable htDefault = new Hashtable();
                            DealMultiInfosetDr(wk, lstMTable[tableNum], a00, Row, ref emptyText, ref errorDr, ref dr, ref htDefault);
                            if (emptyText == "" || emptyText == a00.ToString()) break;
                            else
                            {
                                if (errorDr != "")
                                {
                                    errorMessage = errorMessage + errorDr;
                                }
                                ds.Tables[tableNum].Rows.Add(dr);
                                Row++;
                            }

                        }
                    }
                    else
                    {
                        DataRow dr = ds.Tables[tableNum].NewRow();
                        Hashtable htDefault = new Hashtable();
                        DealSingleInfosetDr(wk, lstMTable[tableNum], a00, ref errorMessage, ref dr, ref htDefault);
                        ds.Tables[tableNum].Rows.Add(dr);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any read failure is added to the messages. An A01 row carrying this GUID is made
                // sure to exist, so the caller still finds a row for the person.
                string error = ex.Message;
                errorMessage = errorMessage + error;
                if (ds.Tables["A01"].Select("A00='" + a00 + "'").Length == 0)
                {
                    DataRow drA01 = ds.Tables["A01"].NewRow();
                    drA01["A00"] = a00;
                    ds.Tables["A01"].Rows.Add(drA01);
                }
            }

        }

        /// <summary>
        /// 检查excel中页签和模板式样里是否一致
        /// 一致则说明导入模板正常
        /// 不一致则说明导入模板与系统提供模板不匹配
        /// </summary>
        /// <param name="importExcelPath"></param>
        /// <param name="templateExcelPath"></param>
        /// <param name="errorMessage"></param>
        public void CheckImportTemplate(string importExcelPath, string templateExcelPath, ref string errorMessage)
        {
            // Compares the uploaded workbook with the reference workbook sheet by sheet. It leaves
            // errorMessage unchanged when they agree, so the caller must pass it in empty.
            Aspose.Cells.License licCell = new Aspose.Cells.License();
            if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                licCell.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                licCell.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            Aspose.Cells.Workbook workbookImport = new Aspose.Cells.Workbook();
            workbookImport.Open(importExcelPath);
            Aspose.Cells.Workbook workbookTemplate = new Aspose.Cells.Workbook();
            workbookTemplate.Open(templateExcelPath);
            // A different sheet count is reported first and ends the check before any names are
            // compared.
            if (workbookTemplate.Worksheets.Count != workbookImport.Worksheets.Count)
            {
                errorMessage = "导入模板页签个数与系统提供模板不符，请重新检查上传模板。";
                return;
            }
            else
            {
                for (int i = 0; i < workbookTemplate.Worksheets.Count; i++)
                {
                    // Names are compared by position and case-sensitively. The first mismatch sets
                    // the message and returns.
                    if (workbookTemplate.Worksheets[i].Name != workbookImport.Worksheets[i].Name)
                    {
                        errorMessage = "导入模板页签名称与系统提供模板不符，请重新检查上传模板。";
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Fills dr from sheet row r using the table's column list. Errors are added to errorDr and
        /// the values seen are built into emptyText. Sheet indices are 0-based, but messages show
        /// them plus one, so cell [4,2] is reported as row 5, column 3.
        /// </summary>
        public void DealMultiInfosetDr(Aspose.Cells.Worksheet wk, MTable mTable, Guid a00, int r, ref string emptyText, ref string errorDr, ref DataRow dr, ref Hashtable htDefault)
        {
            int row = 0;
            int col = 0;
            string name = "";
            int isMust = 0;
            int isHaveCode = 0;
            int maxLength = 0;
            string defaultValue = "";
            string wordCode = "";
            string haveNullText = "【{0}】的第{1}行第{2}列应为必录项<br />";

            for (int j = 0; j < mTable.lstMColumns.Count; j++)
            {
                col = mTable.lstMColumns[j].Col;
                row = r;
                name = mTable.lstMColumns[j].Name;
                isMust = mTable.lstMColumns[j].isMust;
                isHaveCode = mTable.lstMColumns[j].isHaveCode;
                defaultValue = mTable.lstMColumns[j].DefaultValue;
                maxLength = mTable.lstMColumns[j].maxLength;
                // A00 is never read from the sheet. It always takes the workbook's GUID.
                if (name == "A00")
                {
                    dr[name] = a00;
                }
                else
                {
                    // Col -1 marks a field that comes from the template rather than the sheet.
                    // Adding the same name twice throws and is caught by getSheetDataIntoDs.
                    if (col == -1)
                        htDefault.Add(name, defaultValue);
                    else
                    {
                        if (wk.Cells[row, col].Value != null)
                        {
                            if (wk.Cells[row, col].Value.ToString().Trim() != "")
                            {
                                // Assigning the trimmed text to a typed column makes the DataRow
                                // convert it. A value that does not convert throws and lands in
                                // the catch, which stores a placeholder and reports the cell.
                                if (dr.Table.Columns[name].DataType == typeof(Int32))
                                {
                                    try
                                    {
                                        dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = 0;
                                        errorDr = errorDr + string.Format("【{0}】的第{1}行第{2}列应录入整数<br />", wk.Name, (row + 1), (col + 1));
                                    }

                                }
                                else if (dr.Table.Columns[name].DataType == typeof(DateTime))
                                {
                                    try
                                    {
                                        dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Unparsable dates are stored as the current time and
                                        // numbers as 1 (0 for integers). The row still gets added,
                                        // and the message is what flags it.
                                        dr[name] = DateTime.Now;
                                        errorDr = errorDr + string.Format("【{0}】的第{1}行第{2}列应录入时间<br />", wk.Name, (row + 1), (col + 1));
                                    }
                                }
                                else if (dr.Table.Columns[name].DataType == typeof(decimal))
                                {
                                    try
                                    {
                                        dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = 1;
                                        errorDr = errorDr + string.Format("【{0}】的第{1}行第{2}列应录入整数或一位小数<br />", wk.Name, (row + 1), (col + 1));
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        if (isHaveCode == 1)
                                        {
                                            // Coded cells are read as "label,code" and keep the
                                            // part after the first comma. Example: "Label,01" with
                                            // maxLength 2 stores "01". Text without a comma throws
                                            // and becomes "error".
                                            wordCode = wk.Cells[row, col].Value.ToString().Trim().Split(',')[1];
                                            // A code is rejected if any character encodes to two
                                            // bytes in GB2312, or if it is longer than maxLength.
                                            if ((isChineseLetter(wordCode)) || wordCode.Length > maxLength)
                                            {
                                                dr[name] = "error";
                                                errorDr = errorDr + string.Format("【{0}】的第{1}行第{2}列代码值填写形式有误<br />", wk.Name, (row + 1), (col + 1));
                                            }
                                            else
                                            {
                                                dr[name] = wordCode;
                                            }
                                        }
                                        else
                                        {
                                            dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = "error";
                                        errorDr = errorDr + string.Format("【{0}】的第{1}行第{2}列填写有误<br />", wk.Name, (row + 1), (col + 1));
                                    }
                                }
                            }
                            else
                            {
                                // Blank or missing cells are stored as DBNull and reported only
                                // when the field is mandatory.
                                dr[name] = System.DBNull.Value;
                                if (isMust == 1)
                                {
                                    errorDr = errorDr + string.Format(haveNullText, wk.Name, (row + 1), (col + 1));
                                }
                            }
                        }
                        else
                        {
                            dr[name] = System.DBNull.Value;
                            if (isMust == 1)
                            {
                                errorDr = errorDr + string.Format(haveNullText, wk.Name, (row + 1), (col + 1));
                            }
                        }
                    }
                }
                // DBNull adds nothing to emptyText, but placeholders such as 0 or "error" do, so a
                // row with a bad value never ends the scan.
                emptyText = emptyText + dr[name];
            }
        }

        /// <summary>
        /// Same rules as DealMultiInfosetDr, but each field has its own fixed Row and Col, so it
        /// fills exactly one record. Errors are added straight to errorMessage.
        /// </summary>
        public void DealSingleInfosetDr(Aspose.Cells.Worksheet wk, MTable mTable, Guid a00, ref string errorMessage, ref DataRow dr, ref Hashtable htDefault)
        {

            int row = 0;
            int col = 0;
            string name = "";
            int isMust = 0;
            int isHaveCode = 0;
            int maxLength = 0;
            string defaultValue = "";
            string wordCode = "";
            string haveNullText = "【{0}】的第{1}行第{2}列应为必录项<br />";
            for (int j = 0; j < mTable.lstMFillSets.Count; j++)
            {
                col = mTable.lstMFillSets[j].Col;
                row = mTable.lstMFillSets[j].Row;
                name = mTable.lstMFillSets[j].Name;
                isMust = mTable.lstMFillSets[j].isMust;
                isHaveCode = mTable.lstMFillSets[j].isHaveCode;
                defaultValue = mTable.lstMFillSets[j].DefaultValue;
                maxLength = mTable.lstMFillSets[j].maxLength;
                if (name == "A00")
                {
                    dr[name] = a00;
                }
                else
                {
                    if (col == -1)
                        htDefault.Add(name, defaultValue);
                    else
                    {
                        if (wk.Cells[row, col].Value != null)
                        {
                            if (wk.Cells[row, col].Value.ToString().Trim() != "")
                            {
                                if (dr.Table.Columns[name].DataType == typeof(Int32))
                                {
                                    try
                                    {
                                        dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = 0;
                                        errorMessage = errorMessage + string.Format("【{0}】的第{1}行第{2}列应录入为阿拉伯数字<br />", wk.Name, (row + 1), (col + 1));
                                    }

                                }
                                else if (dr.Table.Columns[name].DataType == typeof(DateTime))
                                {
                                    try
                                    {
                                        dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = DateTime.Now;
                                        errorMessage = errorMessage + string.Format("【{0}】的第{1}行第{2}列应录入为时间<br />", wk.Name, (row + 1), (col + 1));
                                    }

                                }
                                else if (dr.Table.Columns[name].DataType == typeof(decimal))
                                {
                                    try
                                    {
                                        dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = 1;
                                        errorMessage = errorMessage + string.Format("【{0}】的第{1}行第{2}列应录入整数或一位小数<br />", wk.Name, (row + 1), (col + 1));
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        if (isHaveCode == 1)
                                        {
                                            wordCode = wk.Cells[row, col].Value.ToString().Trim().Split(',')[1];
                                            if ((isChineseLetter(wordCode)) || wordCode.Length > maxLength)
                                            {
                                                dr[name] = "error";
                                                errorMessage = errorMessage + string.Format("【{0}】的第{1}行第{2}列代码值填写形式有误<br />", wk.Name, (row + 1), (col + 1));
                                            }
                                            else
                                            {
                                                dr[name] = wordCode;
                                            }
                                        }
                                        else
                                        {
                                            dr[name] = wk.Cells[row, col].Value.ToString().Trim();
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        dr[name] = "error";
                                        errorMessage = errorMessage + string.Format("【{0}】的第{1}行第{2}列填写有误<br />", wk.Name, (row + 1), (col + 1));
                                    }
                                }
                            }
                            else
                            {
                                dr[name] = System.DBNull.Value;
                                if (isMust == 1)
                                {
                                    errorMessage = errorMessage + string.Format(haveNullText, wk.Name, (row + 1), (col + 1));
                                }
                            }
                        }
                        else
                        {
                            dr[name] = System.DBNull.Value;
                            if (isMust == 1)
                            {
                                errorMessage = errorMessage + string.Format(haveNullText, wk.Name, (row + 1), (col + 1));
                            }
                        }
                    }
                }
            }
        }

        public void dealPersonSpecialData(List<MTable> lstMTable, DataRow dr, string pici, string isHB, string BJXA0110, ref DataSet ds)
        {
            string A00 = "";
            string A0101 = "";
            string A0104 = "";
            string A0184 = "";
            string BJXA0109ExitsValue = "";
            string BJXA0110ExitsValue = "";
            bool existFlag = false;
            string firstA00 = "";
            bool continueFlag = false;
            // A00 here is the workbook GUID. A0101, A0104, A0184 and A0107 are read as text, with
            // DBNull becoming the empty string.
            A00 = dr["A00"].ToString();
            A0101 = dr["A0101"] + "";
            A0104 = dr["A0104"] + "";
            A0184 = dr["A0184"] + "";
            string A0107 = dr["A0107"] + "";
            if (A0107 != "")
            {
                // Dots in A0107 become dashes before the value goes into the SQL datetime
                // conversion in checkPersonExist.
                A0107 = A0107.Replace(".", "-");
            }
            firstA00 = A00;

            // If a stored person matches, A00 is replaced by that person's A00 and their stored
            // BJXA0109 and BJXA0110 values are returned.
            checkPersonExist(ref A00, A0101, A0104, A0184, A0107, ref existFlag, ref BJXA0109ExitsValue, ref BJXA0110ExitsValue);

            if (existFlag)
            {

                if (isHB == "1")//若是后备，则判断是否已经认定
                {
                    // Looks for a BJJA99_LinXuan row with State 6 for the matched A00 and the
                    // batch pici.
                    string sql = "SELECT * FROM dbo.BJJA99_LinXuan WHERE State=6 AND A00='" + SqlText(A00) + "' AND BJJA2387='" + SqlText(pici) + "'";
                    if (DataSource.ExecuteQuery(sql).Rows.Count > 0)
                    {
                        // Such a person is flagged and skipped. isUpdate is set, and the
                        // mandatory-table check below does not run.
                        ds.Tables["A01"].Select("A00='" + firstA00 + "'")[0]["errorMess"] = "已认定的后备干部不能重复导入。";
                        ds.Tables["A01"].Select("A00='" + firstA00 + "'")[0]["isUpdate"] = "1";
                        continueFlag = true;
                    }
                    else
                    {
                        // Otherwise every row carrying the workbook GUID, in every table, is moved
                        // to the stored A00. In A01 the photo name and the stored BJXA0109 are
                        // also updated.
                        for (int i = 0; i < ds.Tables.Count; i++)
                        {
                            DataRow[] drArray = ds.Tables[i].Select("A00='" + firstA00 + "'");

                            for (int j = 0; j < drArray.Length; j++)
                            {
                                if (ds.Tables[i].TableName == "A01")
                                {
                                    drArray[j]["BJXA0106"] = "{" + A00 + "}.jpg";
                                    drArray[j]["isUpdate"] = "1";
                                    drArray[j]["BJXA0109"] = BJXA0109ExitsValue;
                                    // Adds the requested value to the stored comma list unless
                                    // IndexOf already finds it there. Example: stored "01,02" and
                                    // requested "03" give "01,02,03".
                                    drArray[j]["BJXA0110"] = (BJXA0110ExitsValue.IndexOf(BJXA0110) == -1 ? BJXA0110ExitsValue + "," + BJXA0110 : BJXA0110ExitsValue);
                                }
                                drArray[j]["A00"] = A00;
                            }
                        }
                        // Later lookups must use the stored A00, because the rows no longer carry
                        // the GUID.
                        firstA00 = A00;

                    }
                }
            }
            else
            {
                if (isHB == "1")//后备则修改集体锁定值
                {
                    // A person not found in the database simply takes the requested value.
                    ds.Tables["A01"].Select("A00='" + firstA00 + "'")[0]["BJXA0110"] = BJXA0110;
                }
            }

            if (!continueFlag)
            {
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataRow[] drArray = ds.Tables[i].Select("A00='" + firstA00 + "'");

                    // A template table marked mandatory that has no row for this person adds a
                    // note to the person's errorMess.
                    if (lstMTable[i].isMust == 1 && drArray.Length == 0)
                    {
                        ds.Tables["A01"].Select("A00='" + firstA00 + "'")[0]["errorMess"] += "【" + lstMTable[i].Name + "】为必填信息集。";
                    }

                }
            }

        }

        /// <summary>
        /// Sets flag only when some A01 row has the same A0184 and a row also matches name, A0104
        /// and A0107. Otherwise flag and the ref values stay as passed in.
        /// </summary>
        public void checkPersonExist(ref string A00, string A0101, string A0104, string A0184, string A0107, ref bool flag, ref string BJXA0109, ref string BJXA0110)
        {
            string sql = "SELECT A00 FROM dbo.A01 WHERE A0184='{0}'";
            string strtemp = "";
            sql = string.Format(sql, SqlText(A0184));
            DataTable Dt = DataSource.ExecuteQuery(sql);

            if (Dt.Rows.Count > 0)
            {
                // The second query removes full-width spaces from both names before comparing
                // them. It does not filter on A0184 again.
                sql = "SELECT A00,BJXA0109,BJXA0110 FROM dbo.A01 WHERE replace(A0101,'　','')=replace('{0}','　','') AND A0104='{1}' AND A0107=convert(datetime,'{2}')";
                sql = string.Format(sql, SqlText(A0101), SqlText(A0104), SqlText(A0107));
                DataTable Dt1 = DataSource.ExecuteQuery(sql);
                flag = Dt1.Rows.Count > 0 ? true : false;
                if (flag)
                {
                    A00 = Dt1.Rows[0]["A00"].ToString();
                    BJXA0109 = Dt1.Rows[0]["BJXA0109"].ToString();
                    BJXA0110 = Dt1.Rows[0]["BJXA0110"].ToString();

                    if (BJXA0110 == "")
                    {
                        // When BJXA0110 is empty, it is rebuilt from A01_JB03_R. FOR XML PATH('')
                        // joins the codes, so 01 and 02 give ",01,02".
                        sql = "SELECT ','+Dmcod FROM dbo.A01_JB03_R WHERE A00='" + SqlText(A00) + "' FOR XML PATH('')";
                        strtemp = DataSource.ExecuteScalar(sql).ToString();
                        // Drops the leading comma: ",01,02" becomes "01,02". An empty result stays
                        // empty.
                        BJXA0110 = strtemp == "" ? "" : strtemp.Substring(1);
                    }

                }
            }
        }

        /// <summary>
        /// 判断是否含有中文字符
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool isChineseLetter(string input)
        {
            string strTemp = "";
            // Empty input has no characters to test, so it counts as not Chinese.
            if (input == "") return false;
            for (int i = 0; i < input.Length; i++)
            {
                strTemp = input.Substring(i, 1);

                // Each character is encoded on its own in GB2312. Any character taking two bytes
                // makes the whole string count as Chinese.
                byte[] byte_len = System.Text.Encoding.GetEncoding("gb2312").GetBytes(strTemp);
                if (byte_len.Length == 2)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
