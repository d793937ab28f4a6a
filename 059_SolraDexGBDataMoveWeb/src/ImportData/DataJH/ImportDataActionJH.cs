/*
 * Handles the import request for an uploaded package. It reads the selected person, unit and
 * information-set IDs and the flags from the request. It can check the package data held in
 * session under dsXMLData through ImportDataExecuteJH.DataJHFunction, and then runs the first
 * import transaction through ImportNewEngine. A failed check stops at the JHResult forward with
 * its messages and a zipped log. Otherwise the engine's state is copied into form.Ctx under the
 * names ImportShowWindow reads for the next transaction. SetSessionDataSet shows how the session
 * dataset is built from the package's XML files.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.IO;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.DataMove.Data;
//导入数据检查
namespace SolraDex.GBDataMove.Web.ImportData.DataJH
{
    class ImportDataActionJH : SolraDex.ezWeb.Controller.Action
    {
        private string Mag = "";
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // The log file name comes from the request, so every step of this import writes into
            // the same log. WriteLog's FFileName and PPath are later used to zip it.
            string LogName =request["logFileName"]; 
            WriteLog log = new WriteLog(LogName, "开始进行数据导入包校核及导入过程");
            // The New_ and Local_ prefixes are removed from every ID list so only bare IDs remain;
            // e.g. "New_12,Local_34" becomes "12,34". DataJHFunction splits these comma-separated
            // lists again.
            string A01_ids_Rule = request["A01_ids_Rule"].Replace("New_", "").Replace("Local_", "");
            string A01_ids = request["A01_ids"].Replace("New_", "").Replace("Local_", "");
            string B01_ids = request["B01_ids"].Replace("New_", "").Replace("Local_", "");
            string A_ids = request["A_ids"].Replace("New_", "").Replace("Local_", "");
            // FilePathname in session is the package name relative to the import folder. The same
            // value is the key for inserting and deleting the current import log entry.
            string Forlder=System.Web.HttpContext.Current.Session["FilePathname"].ToString();
            string havegk = request["Havegk"];
            string haveglcs = request["Haveglcs"];
            string havegbsf = request["Havegbsf"];
            // The next line inverts this value. A missing or empty DoJH gives "1" (run the package
            // check); any other value gives "0" (go straight to importing).
            string doJH = request["DoJH"]?? "";	// 导入数据校核
            doJH = doJH == "" ? "1" : "0";
            string percount = request["PerTranCount"];
           
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids=" + A01_ids);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids=" + B01_ids);
            log.WriteLoge("接受参数（需要新增的人员）:A01_ids_Rule=" + A01_ids_Rule);
            log.WriteLoge("接受参数（人员信息集）:A_ids=" + A_ids);
            log.WriteLoge("接受参数（压缩包名字）:Forlder=" + Forlder);
            log.WriteLoge("接受参数（当前节点是否有归口）:havegk=" + havegk);
            log.WriteLoge("接受参数（当前节点是否有干部处室）:haveglcs=" + haveglcs);
            log.WriteLoge("接受参数（当前节点是否有干部身份）:havegbsf=" + havegbsf);
            log.WriteLoge("接受参数（是否进行数据导入包校核）:DoJH=" + doJH);
            log.WriteLoge("接受参数（每次导入的对象数目）:PerTranCount=" + percount);
            // Forward slashes become backslashes so the name fits the Windows-style import root;
            // e.g. "sub/pkg" gives ...\DataImport\sub\pkg.
            Forlder = Forlder.Replace("/", @"\");
            string ForlderPath = Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            if (Forlder != null && Forlder != "")
            {
                ForlderPath += Forlder;
            }
            if (Forlder == "" || Forlder == null)
            {
                this.Mag += "没有找到压缩文件<br />";
                log.WriteLoge("异常：没有找到压缩文件");
            }
            // Both constants are read with ExecuteScalar and joined with "", so a missing row
            // gives empty text instead of null. A blank ImportObjectCount later falls back to a
            // default batch size.
            string sql = "select cvalue from s_constant where cname='ImportObjectCount'";
            string importCount = DataSource.ExecuteScalar(sql) + "";	// 取每次数据导入的对象数目
            string sql1 = "SELECT CValue FROM dbo.s_Constant WHERE CName='isUserImprotCurrentLog'";
            string isUserImprotCurrentLog = DataSource.ExecuteScalar(sql1) + "";	// 是否启用当前库的数据导入日志，0 不启用（默认） 1 启用
            // Only the literal "1" turns on the single-import gate below. Any other value,
            // including empty, leaves it off.
            form.Ctx.Put("isUserImprotCurrentLog", isUserImprotCurrentLog);
            string filePathName = "" + System.Web.HttpContext.Current.Session["FilePathname"];
            string fileNode = "" + System.Web.HttpContext.Current.Session["NODE_ID"];
            string fileUserId = "" + System.Web.HttpContext.Current.Session["USER_ID"];
            if (doJH == "1")	// 对导入的数据先作数据导入包校核
            {
                #region //导入包校核
                // 是否启用当前库的数据导入日志（虽然只是作数据导入包校核，不需要记日志，但日志检查是在这里做的）
                #region // 查询当前库日志
                if (isUserImprotCurrentLog == "1")
                {
                    // true 表示可以导入；false 表示不能导入
                    if (ImportCurrentLog.AllowImporting())
                    {
                        // isAllowImport tells the JHResult page whether the gate was passed.
                        form.Ctx.Put("isAllowImport", "1");
                        ImportCurrentLog.InsertCurrentLog(filePathName, fileNode, fileUserId, DateTime.Now);
                    }
                    else	// 已经在导入了
                    {
                        // Returning here skips both the check and the import, and leaves the
                        // session dataset in place.
                        form.Ctx.Put("isAllowImport", "0");
                        return mapping.FindForward("JHResult");
                    }
                }
                #endregion

                log.WriteLoge("开始进行数据校核");
                // DataJHFunction returns five message strings in a fixed order: missing session
                // dataset, missing sets, missing items, mandatory-field failures and logic-rule
                // failures. An empty string means that check passed.
                string[] A = ImportDataExecuteJH.DataJHFunction(ForlderPath, A01_ids_Rule, A01_ids);
                string ignoreJH = "0";	// 忽略校核 0（默认） 不忽略
                // The appSetting ImportIgnoreJH decides what happens after a failed check. Only
                // the value "1" carries the import parameters forward.
                if (System.Configuration.ConfigurationManager.AppSettings["ImportIgnoreJH"] != null)
                    ignoreJH = System.Configuration.ConfigurationManager.AppSettings["ImportIgnoreJH"];
                // Any non-empty slot fails the check; e.g. A[0] is "dsXMLData" when no package
                // data is in session.
                if (A[0] != "" || A[1] != "" || A[2] != "" || A[3] != "" || A[4] != "")
                {
                    // 导入包出现问题，删除当前导入日志
                    ImportCurrentLog.DeleteCurrentLog(filePathName);	// 删除日志
                    log.WriteLoge("数据校核不通过");
                    if (A[0] != "")
                    {
                        // Each failing slot gets its own context key with a red HTML label. The
                        // same text goes to the log without markup.
                        form.Ctx.Put("JHResultDataSet", "<font color='red'>Session中数据集合不存在：</font>" + A[0]);
                        log.WriteLoge("Session中数据集合不存在：" + A[0]);
                    }
                    if (A[1] != "")
                    {
                        form.Ctx.Put("JHResultXXJ", "<font color='red'>信息集不存在：</font>" + A[1]);
                        log.WriteLoge("信息集不存在：" + A[1]);
                    }
                    if (A[2] != "")
                    {
                        form.Ctx.Put("JHResultXXX", "<font color='red'>信息项不存在：</font>" + A[2]);
                        log.WriteLoge("信息项不存在：" + A[2]);
                    }
                    if (A[3] != "")
                    {
                        form.Ctx.Put("JHResultData", "<font color='red'>必填项校核结果：</font>" + A[3]);
                        log.WriteLoge("必填项校核结果：" + A[3]);
                    }
                    if (A[4] != "")
                    {
                        form.Ctx.Put("JHResultLoginJH", "<font color='red'>逻辑校核结果：</font>" + A[4]);
                        log.WriteLoge("逻辑校核结果：" + A[4]);
                    }

                    form.Ctx.Put("ignoreJH", ignoreJH);
                    // With ignoring on, the import parameters and the batch size are carried
                    // forward into form.Ctx, and the session dataset is kept.
                    if (ignoreJH == "1")	// 表示忽略校核
                    {
                        form.Ctx.Put("A_ids", A_ids);
                        form.Ctx.Put("A01_ids", A01_ids);
                        form.Ctx.Put("A01_ids_Rule", A01_ids_Rule);
                        form.Ctx.Put("Havegk", havegk.ToString());
                        form.Ctx.Put("Haveglcs", haveglcs.ToString());
                        form.Ctx.Put("Havegbsf", havegbsf.ToString());
                        form.Ctx.Put("logFileName", log.FFileName);
                        form.Ctx.Put("B01_ids", B01_ids);
                        // A blank ImportObjectCount gives 10. Otherwise int.Parse is used, so a
                        // non-numeric constant throws here.
                        int importCountPerTran = importCount.Trim() == "" ? 10 : int.Parse(importCount);	// 每次数据导入的对象数目
                        form.Ctx.Put("PerTranCount", importCountPerTran);
                    }
                    else
                    {
                        // Without ignoring, the checked data is dropped from session. A later
                        // check in this session then reports the dataset as missing.
                        if (System.Web.HttpContext.Current.Session["dsXMLData"] != null)
                        {
                            System.Web.HttpContext.Current.Session.Remove("dsXMLData");
                        }
                    }
                    // Only the zip's file name is stored, not its folder.
                    form.Ctx.Put("LogZipPathJH", ZipLog(log.PPath, log.FFileName));
                    form.Ctx.Put("flag", "1");
                    return mapping.FindForward("JHResult");
                }
                else
                {
                    log.WriteLoge("数据校核结束");
                }
                #endregion
            }
            #region // 数据导入
            // 切换数据库
            ImportObject teccol = new ImportObject();
            teccol.A01_ids = A01_ids;	// 允许覆盖的人员ID集合
            teccol.A01_ids_Rule = A01_ids_Rule;	// 规则id的集合
            teccol.A_ids = A_ids;	// 允许覆盖的人员信息集ID集合
            teccol.ForlderPath = ForlderPath;	// 压缩文件路径
            teccol.Systemid = 1011;	// 建立数据库驱动对象
            teccol.Index = 1;	//判断是否为第一次事务
            teccol.Haveglcs = haveglcs;
            teccol.Havegbsf = havegbsf;
            teccol.Havegk = havegk;
            teccol.Log = log;
            teccol.B01_ids = B01_ids;	// 允许覆盖的单位ID集合
            // A blank ImportObjectCount keeps the PersonCountPerTran value ImportObject already
            // holds. The ignore-check path above uses 10 instead.
            int importCountPerTran2 = importCount.Trim() == "" ? teccol.PersonCountPerTran : int.Parse(importCount);	// 每次数据导入的对象数目
            teccol.PersonCountPerTran = importCountPerTran2;

            if (isUserImprotCurrentLog == "1") // 启用了当前库的数据导入日志
            {
                ImportCurrentLog.InsertCurrentLog(filePathName, fileNode, fileUserId, DateTime.Now); // 插入当前库的数据导入日志
            }

            // The engine is created only for its effect on teccol. Afterwards this method reads
            // CanDoImport, Index, AlertMessage, FLAGSuccess, FLAGEnd and LogZipPath from teccol
            // and never uses newechol again.
            ImportNewEngine newechol = new ImportNewEngine(teccol);
            // When the engine reports it cannot import, the session dataset is dropped so its data
            // is not reused.
            if (!(teccol.CanDoImport == true))
            {
                if (System.Web.HttpContext.Current.Session["dsXMLData"] != null)
                {
                    System.Web.HttpContext.Current.Session.Remove("dsXMLData");
                }
            }

            // These keys match the request names ImportShowWindow reads. Note the lowercase
            // havegk, haveglcs and havegbsf here, against the capitalised names this action reads
            // from its own request.
            form.Ctx.Put("Index", teccol.Index.ToString());
            form.Ctx.Put("AlertMessage", teccol.AlertMessage.ToString());
            form.Ctx.Put("FLAGSuccess", teccol.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", teccol.FLAGEnd.ToString());
            form.Ctx.Put("A_ids", teccol.A_ids.ToString());
            form.Ctx.Put("A01_ids", teccol.A01_ids.ToString());
            form.Ctx.Put("A01_ids_Rule", teccol.A01_ids_Rule.ToString());
            form.Ctx.Put("havegk", teccol.Havegk.ToString());
            form.Ctx.Put("haveglcs", teccol.Haveglcs.ToString());
            form.Ctx.Put("havegbsf", teccol.Havegbsf.ToString());
            form.Ctx.Put("logFileName", teccol.Log.FFileName);
            form.Ctx.Put("ForlderPath", teccol.ForlderPath.ToString());
            form.Ctx.Put("LogZip", teccol.LogZipPath);
            form.Ctx.Put("B01_ids", teccol.B01_ids.ToString());
            // The resolved batch size is passed on because ImportShowWindow parses PerTranCount
            // with no fallback.
            form.Ctx.Put("PerTranCount", importCountPerTran2);

            return mapping.FindForward("success");
            #endregion
        }
        /// <summary>
        /// Zips a log file and returns only the zip's file name, which is the log name with every
        /// dot removed. E.g. path "logs\" and filename "imp.log" give CompressData.ZipFile the pair
        /// "logs\imp.log" and "logs\implog.zip", and the method returns "implog.zip".
        /// </summary>
        public string ZipLog(string path, string filename)
        {
            string[] logpath = new string[2];
            logpath[0] = path + filename;
            logpath[1] = path + filename.Replace(@".", "") + ".zip";
            CompressData zip = new CompressData();
            zip.ZipFile(logpath);
            return filename.Replace(@".", "") + ".zip";
        }
        /// <summary>
        /// Builds the package DataSet that DataJHFunction checks and stores it in session under
        /// dsXMLData. A01Info_Agent.xml lists the tables to load by TblCod. The first table of each
        /// listed XML file is copied, renamed to its code and added once. A01_Agent.xml and
        /// infoStruct.xml are added under fixed names. The method returns the session key on
        /// success, or error text after removing the session entry.
        /// </summary>
        private string SetSessionDataSet(string fullpath)
        {
            DataSet MyDataSet = new DataSet();
            string Result = "";
            string SessionKey = "dsXMLData";

            try
            {
                // Any earlier dataset is removed first, so the add at the end stores this one. If
                // A01Info_Agent.xml is missing, an empty DataSet is stored and the key is still
                // returned.
                if (System.Web.HttpContext.Current.Session[SessionKey] != null)
                {
                    System.Web.HttpContext.Current.Session.Remove(SessionKey);
                }
                if (File.Exists(fullpath + "\\A01Info_Agent.xml"))
                {
                    DataSet SetDataSet = new DataSet();
                    SetDataSet.ReadXml(fullpath + "\\A01Info_Agent.xml", XmlReadMode.ReadSchema);
                    DataTable SetDataTable = SetDataSet.Tables[0];
                    if (File.Exists(fullpath + "\\A01_Agent.xml"))
                    {
                        DataSet A01_Agent = new DataSet();
                        A01_Agent.ReadXml(fullpath + "\\A01_Agent.xml", XmlReadMode.ReadSchema);
                        if (A01_Agent.Tables.Count > 0)
                        {
                            DataTable tempTable2 = new DataTable();
                            // Copy is needed because a DataTable can belong to only one DataSet,
                            // and adding the original table would throw.
                            tempTable2 = A01_Agent.Tables[0].Copy();
                            tempTable2.TableName = "A01_Agent";
                            MyDataSet.Tables.Add(tempTable2);
                        }
                    }


                    for (int j = 0; j < SetDataTable.Rows.Count; j++)
                    {
                        string tblCode = "" + SetDataTable.Rows[j]["TblCod"];
                        if (File.Exists(fullpath + "\\" + tblCode + ".xml"))
                        {
                            DataSet TmpDataSet = new DataSet();
                            TmpDataSet.ReadXml(fullpath + "\\" + tblCode + ".xml", XmlReadMode.ReadSchema);
                            if (TmpDataSet.Tables.Count > 0)
                            {
                                DataTable tempTable = new DataTable();
                                tempTable = TmpDataSet.Tables[0].Copy();
                                tempTable.TableName = tblCode;
                                // This null check keeps the first table when A01Info_Agent.xml
                                // lists a code twice or names A01_Agent.
                                if (MyDataSet.Tables[tblCode] == null)
                                    MyDataSet.Tables.Add(tempTable);
                            }
                        }
                    }

                    // For every A01 row a CompareResultTable row is added with OldA00 and NewA00
                    // both set to that person's A00, and OpType "2".
                    if (MyDataSet.Tables["A01"] != null)
                    {
                        DataTable CompareResultTable = new DataTable("CompareResultTable");
                        DataColumn column = new DataColumn("OldA00");
                        CompareResultTable.Columns.Add(column);
                        column = new DataColumn("NewA00");
                        CompareResultTable.Columns.Add(column);
                        column = new DataColumn("OpType");
                        CompareResultTable.Columns.Add(column);
                        for (int r = 0; r < MyDataSet.Tables["A01"].Rows.Count; r++)
                        {
                            string a00 = "" + MyDataSet.Tables["A01"].Rows[r]["A00"];
                            DataRow compareRow = CompareResultTable.NewRow();
                            compareRow.ItemArray = new object[] { a00, a00, "2" };
                            CompareResultTable.Rows.Add(compareRow);
                        }
                        MyDataSet.Tables.Add(CompareResultTable);
                    }
                    // infoStruct is loaded from its own file only when no listed table already
                    // took that name.
                    if (MyDataSet.Tables["infoStruct"] == null)
                    {
                        if (File.Exists(fullpath + "\\infoStruct.xml"))
                        {
                            DataSet InfoStructDataSet = new DataSet();
                            InfoStructDataSet.ReadXml(fullpath + "\\infoStruct.xml", XmlReadMode.ReadSchema);
                            if (InfoStructDataSet.Tables.Count > 0)
                            {
                                DataTable infoStructTable = new DataTable();
                                infoStructTable = InfoStructDataSet.Tables[0].Copy();
                                infoStructTable.TableName = "infoStruct";
                                if (MyDataSet.Tables["infoStruct"] == null)
                                    MyDataSet.Tables.Add(infoStructTable);
                            }
                        }
                    }
                }

                if (System.Web.HttpContext.Current.Session[SessionKey] == null)
                {
                    System.Web.HttpContext.Current.Session.Add(SessionKey, MyDataSet);
                    Result = SessionKey;
                }
            }
            catch (Exception exception)
            {
                // On any read failure the session entry is removed, so DataJHFunction will report
                // the dataset as missing.
                MyDataSet = null;
                Result = "错误描述为：" + exception.Message;
                if (System.Web.HttpContext.Current.Session[SessionKey] != null)
                {
                    System.Web.HttpContext.Current.Session.Remove(SessionKey);
                }
            }

            return Result;
        }
    }
}
