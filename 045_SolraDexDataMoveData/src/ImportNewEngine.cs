/*
 * Runs one step of a staged import each time the class is constructed with an ImportObject, whose
 * Index picks the stage: 1 updates unit records, 2 updates existing people, and any other value
 * inserts new people. People are handled in batches of PersonCountPerTran ids taken from the front
 * of a comma-separated list, and each successful batch shortens the list stored on the
 * ImportObject so a later run continues where this one stopped. Each batch builds SQL through
 * ImportNewPerson or ImportNewUnit, runs it with DataSource.ExecuteNonQueryLst together with
 * procedure names from Get_Proc, and on success sends the SendParaObj passed by ref into the SQL
 * building. Results go back only through the ImportObject's flags, AlertMessage, Index, id lists
 * and LogZipPath, and the session entry dsXMLData is read for names and removed once FLAGEnd is
 * set.
 */
using System;
using System.Web;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using SolraDex.DXA.Adapter.JalviRex;


namespace SolraDex.DataMove.Data
{
    public class ImportNewEngine
    {
        /// <summary>
        /// The parameterless constructor does no work; only the ImportObject overload runs an
        /// import step.
        /// </summary>
        public ImportNewEngine() { }
        public ImportNewEngine(ImportObject objImp)
        {
            // Index selects the stage, and the stage methods raise it when their list is used up,
            // so repeated runs go 1, 2, then insertion, which also takes any Index other than 1
            // and 2.
            if (objImp.Index == 1)
            {
                DoDepartmentImport(objImp);
            }
            else if (objImp.Index == 2)
            {
                DoUpdatePersonImport(objImp);
            }
            else
            {
                DoInsertPersonImport(objImp);
            }
        }

        /// <summary>
        /// 单位导入
        /// </summary>
        private void DoDepartmentImport(ImportObject objImp)
        {
            // The session value is converted with ToString, so a missing NODE_ID throws here
            // before any import work starts.
            string BB01_NODEID = HttpContext.Current.Session["NODE_ID"].ToString();
            SendParaObj spo = new SendParaObj(BB01_NODEID, string.Empty, objImp.Systemid);
            // Unlike the person stages, the whole B01_ids list is handled in one call; the
            // SendParaObj goes by ref so the callee can fill or replace it before it is sent.
            objImp.AlertMessage = ImportUnitTranUpdateGB(objImp, objImp.B01_ids, ref spo);
            if (objImp.FLAGSuccess)
            {
                // Send runs only after the SQL succeeded; on failure Index stays at 1 and B01_ids
                // is kept, so a later run with this ImportObject repeats the unit stage.
                spo.Send();
                objImp.Index += 1;
                objImp.B01_ids = "";
            }
        }

        /// <summary>
        /// 人员导入更新
        /// </summary>
        private void DoUpdatePersonImport(ImportObject objImp)
        {
           
            // The s_Constant flag switches the current-import log on; the scalar is concatenated
            // with an empty string so a null result becomes "" and the flag counts as off.
            string sql = "SELECT CValue FROM dbo.s_Constant WHERE CName='isUserImprotCurrentLog'";
            string isUserImprotCurrentLog = DataSource.ExecuteScalar(sql) + "";

            string BB01_NODEID = HttpContext.Current.Session["NODE_ID"].ToString();
            SendParaObj spo = new SendParaObj(BB01_NODEID, string.Empty, objImp.Systemid);
            if (objImp.A01_ids.Length > 0)
            {

                //记录当前导入人数
                string[] A01s = objImp.A01_ids.Split(',');
                // The current-import log gets the present time only while at least one full batch
                // remains, not on the final short batch.
                if (A01s.Length >= objImp.PersonCountPerTran)
                {
                    if (isUserImprotCurrentLog == "1")
                    {
                        //导入的的文件的具体路径
                        string FilePathname = HttpContext.Current.Session["FilePathname"] + "";
                        string userIndex = HttpContext.Current.Session["USER_ID"] + "";
                        ImportCurrentLog.UpdataCurrentLog(FilePathname, DateTime.Now);
                    }
                }

                
                
                
                // Worked example with 25 ids and a batch size of 10: the first run sends ids 1-10
                // and keeps 15, the second sends 11-20 and keeps 5, and the third falls to the
                // short-batch branch.
                if (A01s.Length >= objImp.PersonCountPerTran)
                {
                    string tmpUpdatePersons = "";
                    for (int i = 0; i < objImp.PersonCountPerTran; i++)
                    {
                        tmpUpdatePersons = tmpUpdatePersons + A01s[i].ToString() + ",";
                    }
                    // The loop leaves a trailing comma, which is handed to GetLastSignDelete
                    // together with the separator before the list is used.
                    tmpUpdatePersons = CommonsMethod.GetLastSignDelete(tmpUpdatePersons, ",");

                    objImp.AlertMessage = ImportPersonTranUpdateGB(objImp, tmpUpdatePersons, ref spo);
                    if (objImp.FLAGSuccess)
                    {
                        spo.Send();
                        string tmpOtherString = "";
                        // Only on success are the unsent ids rebuilt into A01_ids; Index is not
                        // raised here even when nothing is left, so the empty-list branch advances
                        // it on the next run.
                        for (int i = objImp.PersonCountPerTran; i < A01s.Length; i++)
                        {
                            tmpOtherString = tmpOtherString + A01s[i].ToString() + ",";
                        }
                        tmpOtherString = CommonsMethod.GetLastSignDelete(tmpOtherString, ",");
                        objImp.A01_ids = tmpOtherString;
                    }
                    else
                    {
                        // On failure the list is left untouched, so the same batch is tried again,
                        // and the log is zipped so its archive name can be shown through
                        // LogZipPath.
                        objImp.LogZipPath = ZipLog(objImp.Log.PPath, objImp.Log.FFileName);
                    }
                }
                else if (A01s.Length < objImp.PersonCountPerTran)
                {
                    // Fewer ids than a batch remain, so all of them go in one call and success
                    // moves Index on to the insert stage.
                    objImp.AlertMessage = ImportPersonTranUpdateGB(objImp, objImp.A01_ids, ref spo);
                    if (objImp.FLAGSuccess)
                    {
                        spo.Send();
                        objImp.Index += 1;
                        objImp.A01_ids = "";
                    }
                    else
                    {
                        objImp.LogZipPath = ZipLog(objImp.Log.PPath, objImp.Log.FFileName);
                    }
                }
            }
            else
            {
                // An empty list means every batch already succeeded, e.g. 20 ids in batches of 10
                // leave "" after the second run, so this run only advances Index without touching
                // the database.
                objImp.AlertMessage = "";
                objImp.FLAGSuccess = true;
                objImp.Index += 1;
            }
            // FLAGEnd is set by the transaction helpers when ImportNewPerson reports DoImportEnd;
            // because cleanup requires dsXMLData and then removes it, the zip and log deletion run
            // at most once per stored data set.
            if (objImp.FLAGEnd)
            {
                if (HttpContext.Current.Session["dsXMLData"] != null)
                {
                    HttpContext.Current.Session.Remove("dsXMLData");
                    // The log is zipped here only if no failure path has already filled
                    // LogZipPath.
                    if (objImp.LogZipPath == "")
                    {
                        objImp.LogZipPath = ZipLog(objImp.Log.PPath, objImp.Log.FFileName);
                    }
                    if (isUserImprotCurrentLog == "1")
                    {
                        //导入的的文件的具体路径
                        string FilePathname = HttpContext.Current.Session["FilePathname"] + "";
                        string userIndex = HttpContext.Current.Session["USER_ID"] + "";
                        ImportCurrentLog.DeleteCurrentLog(FilePathname);
                    }
                }
            }
        }

        /// <summary>
        /// 人员导入新增
        /// </summary>
        private void DoInsertPersonImport(ImportObject objImp)
        {
            // Same s_Constant flag as in the update stage, read again for this stage's cleanup.
            string sql = "SELECT CValue FROM dbo.s_Constant WHERE CName='isUserImprotCurrentLog'";
            string isUserImprotCurrentLog = DataSource.ExecuteScalar(sql) + "";
            string BB01_NODEID = HttpContext.Current.Session["NODE_ID"].ToString();
            if (objImp.A01_ids_Rule.Length > 0)
            {
                // This SendParaObj uses the fixed system id 1011, the same id Get_Proc queries,
                // instead of objImp.Systemid.
                SendParaObj spo = new SendParaObj(BB01_NODEID, string.Empty, 1011);
                string[] A01_ids_Rule = objImp.A01_ids_Rule.Split(',');
                // Batching works as in the update stage, but over A01_ids_Rule and without writing
                // the current-import log.
                if (A01_ids_Rule.Length >= objImp.PersonCountPerTran)
                {
                    string tmpInsertPersons = "";
                    for (int i = 0; i < objImp.PersonCountPerTran; i++)
                    {
                        tmpInsertPersons = tmpInsertPersons + A01_ids_Rule[i].ToString() + ",";
                    }
                    tmpInsertPersons = CommonsMethod.GetLastSignDelete(tmpInsertPersons, ",");
                    objImp.AlertMessage = ImportPersonTranInsertGB(objImp, tmpInsertPersons, ref spo);
                    if (objImp.FLAGSuccess)
                    {
                        spo.Send();
                        string tmpOtherString = "";
                        for (int i = objImp.PersonCountPerTran; i < A01_ids_Rule.Length; i++)
                        {
                            tmpOtherString = tmpOtherString + A01_ids_Rule[i].ToString() + ",";
                        }
                        tmpOtherString = CommonsMethod.GetLastSignDelete(tmpOtherString, ",");
                        objImp.A01_ids_Rule = tmpOtherString;
                    }
                    else
                    {

                        objImp.LogZipPath = ZipLog(objImp.Log.PPath, objImp.Log.FFileName);
                    }
                }
                else if (A01_ids_Rule.Length < objImp.PersonCountPerTran)
                {
                    objImp.AlertMessage = ImportPersonTranInsertGB(objImp, objImp.A01_ids_Rule.ToString(), ref spo);
                    if (objImp.FLAGSuccess)
                    {
                        spo.Send();
                        // Index moves past the insert stage, but FLAGEnd is set only by a later
                        // run, which lands here again and finds the list empty.
                        objImp.Index += 1;
                        objImp.A01_ids_Rule = "";
                    }
                    else
                    {
                        objImp.LogZipPath = ZipLog(objImp.Log.PPath, objImp.Log.FFileName);
                    }
                }
            }
            else
            {
                objImp.AlertMessage = "";
                objImp.FLAGSuccess = true;
                // Insertion is the last stage, so an empty list ends the import instead of
                // advancing Index.
                objImp.FLAGEnd = true;
            }
            if (objImp.FLAGEnd)
            {
                if (HttpContext.Current.Session["dsXMLData"] != null)
                {
                    HttpContext.Current.Session.Remove("dsXMLData");
                    if (objImp.LogZipPath == "")
                    {
                        objImp.LogZipPath = ZipLog(objImp.Log.PPath, objImp.Log.FFileName);
                    }
                    if (isUserImprotCurrentLog == "1")
                    {
                        //导入的的文件的具体路径
                        string filePathName = HttpContext.Current.Session["FilePathname"] + "";
                        
                        ImportCurrentLog.DeleteCurrentLog(filePathName);
                        
                    }
                }
            }
        }

        #region 人员导入
        //对修改的人员
        private string ImportPersonTranUpdateGB(ImportObject objImp, string updatepersons, ref SendParaObj spo)
        {
            bool bSuccess = true;
            string AlertString = "";
            // The update ids go in the third constructor argument with null in the fourth; the
            // insert helper swaps these two.
            ImportNewPerson inperson = new ImportNewPerson(objImp.ForlderPath, objImp.A_ids, updatepersons, null, objImp.Systemid.ToString(), objImp.Log);

            string strngetCanDep = "";
            // Besides the statement list, the ref argument returns a text that is passed on to
            // ExecuteNonQueryLst; a non-empty OpBreakMess means the builder stopped early.
            ArrayList curImportPersons = inperson.GetPersonUpdateSql(ref spo, ref strngetCanDep);
            string comStr = inperson.OpBreakMess;
            // Both an empty OpBreakMess and at least one statement are required, so an empty
            // statement list is also reported as a failure.
            if (comStr == "" && curImportPersons.Count > 0)
            {
                //如果为工部门或公司部门，执行更新公司的部门和负责人操作------start
                if (objImp.Havegbsf == "1" || objImp.Haveglcs == "1")
                {

                    // The extra statements are appended to the same list so they run in the same
                    // ExecuteNonQueryLst call; an empty extra list is treated as a failure too.
                    ArrayList markOPJB01JB03Sql = inperson.GetPersonJB01JB03Sql(objImp.Haveglcs, objImp.Havegbsf, ref spo);
                    comStr = inperson.OpBreakMess;
                    if (comStr == "" && markOPJB01JB03Sql.Count > 0)
                    {
                        curImportPersons.AddRange(markOPJB01JB03Sql);
                    }
                    else
                    {
                        bSuccess = false;
                        // Only the DoImportEnd break stops the whole import; any other break
                        // leaves CanDoImport true, so the batch may be tried again.
                        objImp.CanDoImport = (comStr == "DoImportEnd") ? false : true;
                        objImp.FLAGSuccess = false;
                        AlertString = "更新人员失败:" + inperson.OpError;
                    }
                }

                if (bSuccess)
                {
                    try
                    {
                        string[] prolodNoList = Get_Proc(objImp.A_ids);
                        // For updates the returned text goes in the second slot, for inserts in
                        // the third; the procedure names go in the tenth slot, while the unit
                        // import uses the eleventh.
                        DataSource.ExecuteNonQueryLst(ref curImportPersons, strngetCanDep, (string)null, null, null, null, null, objImp.Log, objImp.ForlderPath, prolodNoList, null, null, objImp.Systemid.ToString());
                        objImp.FLAGSuccess = true;
                        // Names are looked up after the SQL has run, through the
                        // CompareResultTable mapping, so the message may list no names at all.
                        string strName = getName(updatepersons, "A");
                        AlertString = "更新人员成功: " + strName;
                    }
                    catch (Exception e)
                    {
                        // Any exception from Get_Proc, the execution or getName lands here;
                        // CanDoImport is not changed, so an exception does not end the import by
                        // itself.
                        objImp.Log.WriteLoge("出现异常在" + e.Message);
                        objImp.FLAGSuccess = false;
                        AlertString = "更新人员失败";
                    }
                }
            }
            else
            {
                objImp.CanDoImport = (comStr == "DoImportEnd") ? false : true;
                objImp.FLAGSuccess = false;
                AlertString = "更新人员失败:" + inperson.OpError;
            }
            //插入失败无需继续导入
            if (!objImp.CanDoImport)
            {
                // Forcing FLAGEnd makes the calling stage run its cleanup block in this same run.
                objImp.FLAGEnd = true;
                objImp.FLAGSuccess = false;
            }
            return AlertString;

        }



        //对增加的人员
        private string ImportPersonTranInsertGB(ImportObject objImp, string insertpersons, ref SendParaObj spo)
        {
            bool bSuccess = true;
            string AlertString = "";
            // The insert ids go in the fourth constructor argument with null in the third,
            // mirroring the update helper.
            ImportNewPerson inperson = new ImportNewPerson(objImp.ForlderPath, objImp.A_ids, null, insertpersons, objImp.Systemid.ToString(), objImp.Log);

            string strngetCanDep = "";
            ArrayList curImportPersons = inperson.GetPersonsInsertSql(ref spo,ref strngetCanDep);
            string comStr = inperson.OpBreakMess;
            if (comStr == "" && curImportPersons.Count > 0)
            {
                //如果为工部门或公司部门，执行更新公司的部门和负责人操作------start
                if (objImp.Havegbsf == "1" || objImp.Haveglcs == "1")
                {

                    ArrayList markOPJB01JB03Sql = inperson.GetPersonJB01JB03Sql(objImp.Haveglcs, objImp.Havegbsf,ref spo);
                    comStr = inperson.OpBreakMess;
                    if (comStr == "" && markOPJB01JB03Sql.Count > 0)
                    {
                        curImportPersons.AddRange(markOPJB01JB03Sql);
                    }
                    else
                    {
                        bSuccess = false;
                        objImp.CanDoImport = (comStr == "DoImportEnd") ? false : true;
                        objImp.FLAGSuccess = false;
                        AlertString = "新增人员失败:" + inperson.OpError;
                    }

                }
                //如果为工部门或公司部门，执行更新公司的部门和负责人操作------end
                if (bSuccess)
                {
                    try
                    {
                        string[] prolodNoList = Get_Proc(objImp.A_ids);
                        // Same execution as for updates, except the text from GetPersonsInsertSql
                        // goes in the third slot.
                        DataSource.ExecuteNonQueryLst(ref curImportPersons, (string)null, strngetCanDep, null, null, null, null, objImp.Log, objImp.ForlderPath, prolodNoList, null, null, objImp.Systemid.ToString());
                        objImp.FLAGSuccess = true;
                        string strName = getName(insertpersons, "A");
                        AlertString = "新增人员成功: " + strName;
                    }
                    catch (Exception e)
                    {
                        objImp.Log.WriteLoge("出现异常在" + e.Message);
                        objImp.FLAGSuccess = false;
                        AlertString = "新增人员失败";
                    }
                }
            }
            else
            {
                objImp.CanDoImport = (comStr == "DoImportEnd") ? false : true;
                objImp.FLAGSuccess = false;
                AlertString = "新增人员失败:" + inperson.OpError;
            }
            //插入失败无需继续导入
            if (!objImp.CanDoImport)
            {
                objImp.FLAGEnd = true;
                objImp.FLAGSuccess = false;
            }
            return AlertString;
        }
        #endregion

        #region 压缩日志文件
        //压缩日志文件
        public string ZipLog(string path, string filename)
        {
            CompressData PDFzip = new CompressData();
            // All dots are stripped from the name before adding the extension, e.g. path "D:/log/"
            // with "imp.log" zips into "D:/log/implog.zip", and "a.b.txt" becomes "abtxt.zip".
            PDFzip.ZipFile(new string[] { path + filename, path + filename.Replace(".", "") + ".zip" });
            // Only the archive file name is returned, without the path, and that is what
            // LogZipPath keeps.
            return filename.Replace(".", "") + ".zip";
        }
        #endregion

        #region 获得指定业务的过程
        /// <summary>
        /// 获得指定业务的过程信息
        /// </summary>
        /// <param name="A_ids"></param>
        /// <returns></returns>
        public string[] Get_Proc(string A_ids)
        {
            // A_ids is split on commas into names matched against TblName; the unit import passes
            // "B02", giving a single name.
            string[] tbl = A_ids.Split(',');//参数--索引
            DataTable dt2 = new DataTable();
            String sql2 = "select ProduceID from JB_SystemID_ProduceList_R where SystemID = 1011 order by produceid";
            try
            {
                // A failed query is ignored and leaves the empty table, so the method then returns
                // an empty array.
                dt2 = DataSource.ExecuteQuery(sql2);
            }
            catch { }
            string[] prodece = new string[dt2.Rows.Count];
            if (dt2 != null && dt2.Rows.Count > 0)
            {
                for (int k = 0; k < dt2.Rows.Count; k++)
                {
                    prodece[k] = dt2.Rows[k]["ProduceID"].ToString();
                }
            }
            else
            {
                return new string[] { };
            }
            DataSet ds = new DataSet();
            try
            {
                if (tbl.Length > 0 && prodece.Length > 0)
                {
                    for (int j = 0; j < tbl.Length; j++)
                    {
                        for (int i = 0; i < prodece.Length; i++)
                        {
                            // One query runs for each name and procedure pair, with single quotes
                            // doubled; every result is merged into ds and only its first table is
                            // read below.
                            string sql = "select PName from s_ProduceList where ProduceID = '" + prodece[i].Replace("'", "''") + "' and TblName = '" + tbl[j].Replace("'", "''") + "'";
                            ds.Merge(DataSource.ExecuteQuery(sql));
                        }
                    }
                }
            }
            catch { }
            string[] proList = new string[] { };
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                proList = new string[ds.Tables[0].Rows.Count];
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int p = 0; p < ds.Tables[0].Rows.Count; p++)
                        {
                            proList[p] = ds.Tables[0].Rows[p]["PName"].ToString();
                        }
                    }
                }
            }
            return proList;
        }
        #endregion

        public string getName(string str, string flag)
        {

            String sResult = "";
            // Without dsXMLData in the session, or without CompareResultTable in it, the result is
            // an empty string and no query runs.
            if (HttpContext.Current.Session["dsXMLData"] != null)
            {
                DataSet dsEnd = (DataSet)HttpContext.Current.Session["dsXMLData"];
                if (dsEnd.Tables["CompareResultTable"] != null)
                {
                    DataTable dtEnd = dsEnd.Tables["CompareResultTable"];
                    // Ids are quoted for an IN list, e.g. 5,7 becomes '5','7'.
                    str = "'" + str.Replace("'", "''").Replace(",", "','") + "'";
                    DataRow[] NewA00 = dtEnd.Select("OldA00 in (" + str + ")");
                    string newIDS = "";
                    for (int i = 0; i < NewA00.Length; i++)
                    {
                        string oldA00 = NewA00[i]["OldA00"] + "";
                        string newA00 = (NewA00[i]["NewA00"] + "").Replace("'", "''");
                        // Mapped ids are gathered into a quoted list, e.g. rows mapping to 12 and
                        // 14 give '12','14'.
                        newIDS = newIDS == "" ? "'" + newA00 + "'" : newIDS + ",'" + newA00 + "'";
                    }
                    string name = "";
                    if (flag == "A")
                    {
                        // For people, no matching mapping rows means no query is made and the
                        // result is empty.
                        if (newIDS == "")
                        {
                            return sResult;
                        }
                        name = "select A0101 from a01 where a00 in (" + newIDS + ")";
                    }
                    else
                    {
                        // Units are looked up by the ids as given, without going through the
                        // CompareResultTable mapping.
                        name = "select B0101 from b01 where b00 in (" + str + ")";
                    }
                    DataTable t = DataSource.ExecuteQuery(name);
                    foreach (DataRow row in t.Rows)
                    {
                        // Names are joined with a comma and a space, in the order the query
                        // returns them.
                        sResult = sResult == "" ? row[0].ToString() : sResult + ", " + row[0].ToString();
                    }
                }

            }
            return sResult;
        }

        //更新单位编制信息
        private string ImportUnitTranUpdateGB(ImportObject objImp, string B00Ids, ref SendParaObj spo)
        {
            string curMess = string.Empty;
            // The builder and the execution both take their ids from objImp.B01_ids.
            ImportNewUnit importnewUnit = new ImportNewUnit(objImp.ForlderPath, objImp.B01_ids, objImp.Log);

            //插入单位编制信息集---start
            ArrayList AddB02SqlArr = new ArrayList();
            // GetB02UpdateSql runs outside the try, so an exception there reaches
            // DoDepartmentImport instead of setting FLAGSuccess.
            AddB02SqlArr = importnewUnit.GetB02UpdateSql(objImp.B01_ids, ref spo);
            try
            {
                if (AddB02SqlArr.Count > 0)
                {
                    string[] prolodNoList = Get_Proc("B02");
                    DataSource.ExecuteNonQueryLst(ref AddB02SqlArr, null, null, objImp.B01_ids, null, null, null, objImp.Log, objImp.ForlderPath, null, prolodNoList, null, objImp.Systemid.ToString());

                    objImp.FLAGSuccess = true;
                    string strName = getName(objImp.B01_ids, "B");
                    curMess = "B02插入成功: " + strName;
                }
                else
                {
                    // An empty statement list still counts as success, so the unit stage advances
                    // without running any SQL.
                    objImp.FLAGSuccess = true;
                    curMess = "无单位编制信息集（B02）插入信息";
                }
            }
            catch (Exception e)
            {
                objImp.Log.WriteLoge("出现异常在" + e.Message);
                // A failed execution keeps B01_ids and Index unchanged through DoDepartmentImport,
                // so the unit stage is repeated.
                objImp.FLAGSuccess = false;
                curMess = "B02插入失败";
            }
            //插入单位编制信息集---end
            return curMess;

        }
    }

}
