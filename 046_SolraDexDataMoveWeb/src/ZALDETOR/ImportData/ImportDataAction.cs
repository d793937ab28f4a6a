/*
 * Runs one import request for an uploaded package. It reads the request parameters, removes the
 * "New_" and "Local_" markers from the id lists, logs them, and finds the package folder under the
 * application's DataImport directory. It then reconciles historical person codes (A00), either in
 * the database ("cjgb") or inside the package XML files ("allgb"). Next it patches B01_Agent.xml,
 * A01_Agent.xml and BJJA23.xml with values posted from the form and runs CheckAgent on the folder.
 * Finally it builds an ImportEngine, copies its properties into the view context and starts
 * ThreadWork. Each XML helper reads a file with its schema, changes the first table in memory and
 * writes it back with its schema, returning false when reading or writing fails.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using NVelocity.Context;
using System.Data;
using System.Web.UI;
using System.IO;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using SolraDex.BAP.Util;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    /// <summary>
    /// Keeps the raw B01 request values and the reserve flag in fields so the helper methods can
    /// read them once Execute has set them.
    /// </summary>
    class ImportDataAction:ezWeb.Controller.Action
    {
        /// <summary>
        /// Execute calls SetFileName on this writer before its first write, so every parameter line
        /// goes to that named log.
        /// </summary>
        WriteLog log = new WriteLog("数据导入");
        /// <summary>
        /// Collects HTML message lines separated by &lt;br /&gt;; only the missing-package case
        /// appends to it.
        /// </summary>
        string Mag = "";
        /// <summary>
        /// Raw request values, stored without the New_/Local_ stripping that Execute applies to its
        /// locals of the same names.
        /// </summary>
        string B01_ids_Rule;
        string B01_ids;
        /// <summary>
        /// Comma-separated entries whose parts are separated by colons, as split by
        /// ganbudanweichuli.
        /// </summary>
        string B01_ids_status;
        /// <summary>
        /// Becomes true when Execute receives a non-empty BJJA23_info, and it must be set before
        /// Update_A01_aAgent runs, which then adds category code "06" to each matched person.
        /// </summary>
        private bool isHouBei = false;
        public bool IsHouBei
        {
            get
            {
                return isHouBei;
            }
            set
            {
                isHouBei = value;
            }
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Only logged here; ImportEngine is not given this value.
            string datarule = request["datarule"];                        //EXCEL需要处理的数据校验 //数据校验
            // Each id list has every New_ and Local_ marker removed, so "New_X1,Local_X2" becomes
            // "X1,X2"; these parameters must be present, because Replace is called on the value
            // directly.
            string A01_ids_Rule = request["A01_ids_Rule"].Replace("New_", "").Replace("Local_", "");//已经存在本系统且需要更新的人员
            string B01_ids_Rule = request["B01_ids_Rule"].Replace("New_", "").Replace("Local_", "");
            string D01_ids_Rule = request["D01_ids_Rule"].Replace("New_", "").Replace("Local_", ""); //已经存在本系统且需要更新的人员
            string A01_ids = request["A01_ids"].Replace("New_", "").Replace("Local_", "");//已经存在本系统且需要更新的人员
            string B01_ids = request["B01_ids"].Replace("New_", "").Replace("Local_", "");//已经存在本系统且需要更新的单位
            string D01_ids = request["D01_ids"].Replace("New_", "").Replace("Local_", "");//已经存在本系统且需要更新的人员
            string A_ids = request["A_ids"].Replace("New_", "").Replace("Local_", "");  //人员要导入的信息集
            string B_ids = request["B_ids"].Replace("New_", "").Replace("Local_", "");//单位要导入的信息集
            string D_ids = request["D_ids"].Replace("New_", "").Replace("Local_", "");  //人员要导入的信息集
            // The upload step must already have stored the package folder name in the session;
            // ToString is called on it without a check.
            string Forlder = System.Web.HttpContext.Current.Session["FilePathname"].ToString(); //上载的数据压缩包名字
            string danweiStr = request["danweiStr"];
            string bjxa0112Str = request["bjxa0112Str"];         //补录信息
            string FlagOfLocalSystem = request["FlagOfLocalSystem"];       //是否为外来系统的数据，从来判断是否需要进行补充数据的操作
            string ishavegk = request["ishavegk"];//是否导入归口
            string ishaveglcs = request["ishaveglcs"];//是否导入管理处室
            string ishavegbsf = request["ishavegbsf"];
            // Selects the history-code branch below: "cjgb" renames codes in the database and
            // "allgb" renames codes inside the package files; any other value skips both.
            string E_typeclass = request["E_typeclass"] ?? "";  //获取参数localgb cjgb allgb
            string BJJA23_info = request["BJJA23_info"] ?? "";  // 后备库的信息


            // Set before any agent file is patched, because Update_A01_aAgent reads IsHouBei.
            if (BJJA23_info != "")
            {
                IsHouBei = true;
            }          

            // Copies of the unstripped parameters go into the fields, while the stripped locals
            // are the ones passed on to ImportEngine.
            this.B01_ids_Rule = request["B01_ids_Rule"];
            this.B01_ids = request["B01_ids"];
            B01_ids_status = request["B01_ids_status"];

            // The log file is renamed before the parameter dump so all the lines below land in the
            // same file.
            log.SetFileName("干部数据导入");
            log.WriteLoge("接受参数（数据校验规则）:datarule=" + datarule);
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids=" + A01_ids);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids=" + B01_ids);
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids_Rule=" + A01_ids_Rule);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids_Rule=" + B01_ids_Rule);
            log.WriteLoge("接受参数（人员信息项）:A_ids=" + A_ids);
            log.WriteLoge("接受参数（单位信息项）:B_ids=" + B_ids);
            log.WriteLoge("接受参数（压缩包名字）:Forlder=" + Forlder);
            log.WriteLoge("接受参数（人员的补录or单位的补录）:bjxa0112Str=" + bjxa0112Str);
            log.WriteLoge("接受参数（是否为外来系统的数据，从来判断是否需要进行补充数据的操作）:bjxa0112Str=" + bjxa0112Str);
            log.WriteLoge("接受参数(单位补录信息):dwstr=" + danweiStr);

            #region 获取上文件的相关路径
            // Forward slashes become backslashes before the name is appended, so "up/pkg1" is
            // turned into "up\pkg1" under the DataImport directory.
            Forlder = Forlder.Replace("/", "\\");
            string Filepath = ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // When the folder name is empty, Filepath stays at the DataImport root and only the
            // message and log entry record the problem.
            if (Forlder != null && Forlder != "")
            {
                Filepath = Filepath + Forlder;
            }
            if (Forlder == "" || Forlder == null)
            {
                Mag += "没有找到压缩文件<br />";
                log.WriteLoge("异常：没有找到压缩文件");
            }
            #endregion

            #region 处理历史编码问题
            // GetATbl returns null when the file is absent and an empty DataSet when parsing
            // fails, and both cases skip the loop below.
            DataSet ds = GetATbl(Forlder, "A01_node_history.xml");
            // In the "cjgb" branch each package pair (A00, A00_History) with different values
            // renames the old code in table a01.
            if (E_typeclass.ToLower()== "cjgb")
            {
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                       for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Rows whose current and historical codes are equal need no renaming
                            // and are skipped.
                            if (string.Concat(ds.Tables[0].Rows[i]["A00"]) != string.Concat(ds.Tables[0].Rows[i]["A00_History"]))
                            {
                                // The rename runs only when the database still has a row with the
                                // historical code; UpdateOldA00 then checks that the new code is
                                // not already taken.
                                if (ExistsA00(string.Concat(ds.Tables[0].Rows[i]["A00_History"]), string.Concat(ds.Tables[0].Rows[i]["A00"])))
                                {
                                    UpdateOldA00(string.Concat(ds.Tables[0].Rows[i]["A00_History"]), string.Concat(ds.Tables[0].Rows[i]["A00"]));
                                }
                            }
                        }
                    }                
                }
            }
            #endregion

            #region 在处理历史编码的时候把更新的信息项补上
                // In the "allgb" branch the database history maps package codes to current ones.
                // For example, if A01.xml holds person "P1" and a01_node_history has A00_History
                // "P1" with A00 "P2", every listed package table has "P1" rewritten to "P2".
                if (E_typeclass.ToLower() == "allgb")
                {
                    DataSet ds1 = GetATbl(Forlder, "A01.xml");
                    if (ds1 != null)
                    {
                        // A01.xml must parse into at least one table here, because Tables[0] is
                        // read without a count check.
                        if (ds1.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                            {
                                DataTable dt = GetA01_Node_History(string.Concat(ds1.Tables[0].Rows[i]["A00"]));
                                if (dt != null)
                                {
                                    if (dt.Rows.Count > 0)
                                    {
                                        // A01_Agent is added so the agent file is renamed along
                                        // with the data tables; the Contains test is a substring
                                        // match on the whole list.
                                        string othinfo = A_ids;
                                        if (!A_ids.Contains("A01_Agent"))
                                        {
                                            othinfo += ",A01_Agent";
                                        }

                                        // Only the first history row is used when several match
                                        // the same code.
                                        UpdateAllA00(Forlder, othinfo, string.Concat(dt.Rows[0]["A00_History"]), string.Concat(dt.Rows[0]["A00"]));
                                    }
                                }
                            }
                        }
                    }
                }
            #endregion

            #region 自动执行规则
            // The session must hold NODE_ID; it is passed to both CheckAgent instances.
            string nodeID=System.Web.HttpContext.Current.Session["NODE_ID"].ToString();

            // 处理单位使用的规则须进行更新
            Update_B01_Agent(danweiStr, Forlder);
            // B01_Agent.xml has just been rewritten with danweiStr, so this CheckAgent is built
            // and run against the patched package folder.
            CheckAgent checkGBDWAgent = new CheckAgent(Filepath, nodeID);
            checkGBDWAgent.ToXML();        //干部单位自动执行的规则  B01_Agent
            // The person agent file is patched and checked only when both D01 lists are blank; for
            // example, D01_ids "" with D01_ids_Rule " " still counts as blank after Trim.
            string ruleInfo = D01_ids + D01_ids_Rule;//是否是后备
            if (ruleInfo.Trim().Length == 0)
            {
                Update_A01_aAgent(bjxa0112Str, Forlder);
                CheckAgent checkGBAgent = new CheckAgent(Filepath, nodeID);
                checkGBAgent.ToXML();    //干部人员自动执行的规则  A01_Agent
            }

            #region 将后备的补录信息存入系统
            if (BJJA23_info != "")
            {
                string A_ids_num="";
                // Joins the two lists with a comma only when both are non-empty: "a1" and "a2"
                // give "a1,a2", "a1" and "" give "a1", and two empty lists give "".
                if (A01_ids != "" && A01_ids_Rule != "")
                {
                    A_ids_num = A01_ids + "," + A01_ids_Rule;
                }
                else
                {
                    A_ids_num = A01_ids + A01_ids_Rule;
                }
                // The joined ids are paired by position with the semicolon-separated records in
                // BJJA23_info.
                Update_BJJA23_XML(A_ids_num, BJJA23_info,Forlder);
            }


            #endregion
            #endregion
            
            // D01_ids is passed as null, and the literal system id and mode 1 are fixed; the
            // engine's properties are read straight after construction and copied into the view
            // context.
            ImportEngine importengin = new ImportEngine( A01_ids, B01_ids,null, A01_ids_Rule, B01_ids_Rule, D01_ids_Rule, A_ids, B_ids, D_ids, "", Filepath, int.Parse("1011"), 1, ishavegk, ishaveglcs, ishavegbsf,log);
            ((IContext)form.Ctx).Put("Index", importengin.Index.ToString());
            ((IContext)form.Ctx).Put("AlertMessage", importengin.AlertMessage.ToString());
            ((IContext)form.Ctx).Put("FLAGSuccess", importengin.FLAGSuccess.ToString());
            ((IContext)form.Ctx).Put("FLAGEnd", importengin.FLAGEnd.ToString());
            ((IContext)form.Ctx).Put("OrganForPerson", importengin.OrganForPerson.ToString());
            ((IContext)form.Ctx).Put("D_ids", null);
            ((IContext)form.Ctx).Put("D01_ids", null);
            ((IContext)form.Ctx).Put("D01_ids_Rule", null);

            ((IContext)form.Ctx).Put("A_ids", importengin.A_ids.ToString());
            ((IContext)form.Ctx).Put("A01_ids", importengin.A01_ids.ToString());
            ((IContext)form.Ctx).Put("A01_ids_Rule", importengin.A01_ids_Rule.ToString());
            ((IContext)form.Ctx).Put("B_ids", importengin.B_ids.ToString());
            ((IContext)form.Ctx).Put("B01_ids", importengin.B01_ids.ToString());
            ((IContext)form.Ctx).Put("B01_ids_Rule", importengin.B01_ids_Rule.ToString());
            ((IContext)form.Ctx).Put("havegk", importengin.Havegk.ToString());
            ((IContext)form.Ctx).Put("haveglcs", importengin.Haveglcs.ToString());
            ((IContext)form.Ctx).Put("havegbsf", importengin.Havegbsf.ToString());

            ((IContext)form.Ctx).Put("logFileName", importengin.Log.FFileName);
            ((IContext)form.Ctx).Put("ForlderPath", importengin.ForlderPath.ToString());

            // Started with the stripped A01_ids only after the context has been filled.
            ThreadWork tw = new ThreadWork(A01_ids);
            tw.runwork();

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="A_ids"></param>
        /// <returns></returns>
        public string[] Get_Proc(string A_ids)
        {
            // Splitting an empty string still yields one empty element, so the outer loop below
            // runs at least once.
            string[] aidss = A_ids.Split(',');

            DataTable flags = new DataTable();

            string flagSql = "select ProduceID from JB_SystemID_ProduceList_R where SystemID = 1011";
            try
            {
                flags = DataSource.ExecuteQuery(flagSql);
            }
            catch { }

            string[] flag = new string[flags.Rows.Count];
            if (flags != null && flags.Rows.Count > 0)
            {
                for (int i = 0; i < flags.Rows.Count; i++)
                {
                    flag[i] = flags.Rows[i]["ProduceID"].ToString();
                }
            }

            DataSet ds = new DataSet();
            try
            {
                // Runs one query per table/produce pair, so 2 tables and 3 produce ids mean 6
                // queries. Merge appends every result into one table of PName rows.
                if (aidss.Length > 0 && flag.Length > 0)
                {
                    for (int i = 0; i < aidss.Length; i++)
                    {
                        for (int j = 0; j < flag.Length; j++)
                        {
                            string sql = "select PName from s_ProduceList where ProduceID = '" + EscapeSql(flag[j]) + "' and TblName = '" + EscapeSql(aidss[i]) + "'";
                            ds.Merge(DataSource.ExecuteQuery(sql));
                        }
                    }
                }
            }
            catch { }

            // An empty array is returned when no produce ids or no matching procedures exist.
            string[] procs = new string[0];

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                procs = new string[ds.Tables[0].Rows.Count];
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            procs[i] = ds.Tables[0].Rows[i]["PName"].ToString();
                        }
                    }
                }
            }

            return procs;
        }
        /// <summary>
        /// 方法
        /// </summary>
        public void ganbudanweichuli()
        {
            //单位数据搜索表

            string[] temParr = B01_ids_status.Split(',');

            // The six columns follow the order of the colon-separated parts in each B01_ids_status
            // entry.
            DataTable resDt = new DataTable();
            resDt.Columns.Add("b00");
            resDt.Columns.Add("更新插入标志");
            resDt.Columns.Add("是否补录过标志");
            resDt.Columns.Add("隶属单位");
            resDt.Columns.Add("管理处室");
            resDt.Columns.Add("归口");
            for (int i = 0; i < temParr.Length; i++)
            {
                string[] tempArr_StatusUpdateExists_LSDW = temParr[i].Split(':');

                // Entries with an empty first part, such as the one left by a trailing comma, are
                // not added.
                if (tempArr_StatusUpdateExists_LSDW[0] != "")
                {
                    resDt.Rows.Add(tempArr_StatusUpdateExists_LSDW);
                }
            }
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="byInfo"></param>
        /// <returns></returns>
        public bool Update_A01_aAgent(string byInfo, string fordername)
        {
            // Every agent helper builds the package path from this root plus the folder name
            // passed in.
            string adress = ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            DataSet ds = new DataSet();
            try
            {
                ds.ReadXml(adress + "\\" + fordername + "\\A01_Agent.xml", XmlReadMode.ReadSchema);
            }
            catch { return false; }
            string[] mxls = null;

            // byInfo holds comma-separated entries "id=category=classification[=office[=unit]]",
            // each possibly prefixed by BJXA0109Value_, which is removed first.
            if (byInfo != null)
            {
                //把无用信息“BJXA0109Value_” 删除
                string res1 = byInfo.Replace("BJXA0109Value_", "");
                //把每一个人员需要更新补录的人信息拆分
                mxls = res1.Split(',');
            }
            if (ds.Tables.Count > 0 && mxls != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < mxls.Length; i++)
                    {
                        string[] temAt = mxls[i].Split('=');
                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                        {
                            // The id is compared with the first column of each row, and only the
                            // first matching row is updated before the break.
                            if (temAt[0] == ds.Tables[0].Rows[j][0].ToString())
                            {
                                string res = temAt[1];
                                // For reserve imports "06" is added to the category list: ""
                                // becomes "06" and "01" becomes "01,06".
                                if (IsHouBei == true)
                                {
                                    if (res == "")
                                    {
                                        res = "06";
                                    }
                                    else
                                    {
                                        res += ",06";
                                    }
                                }
                               
                                ds.Tables[0].Rows[j]["干部类别代码"] = res;
                                // The third part is always required; the office and unit parts are
                                // optional.
                                ds.Tables[0].Rows[j]["人员管理分类代码"] = temAt[2];

                                if (temAt.Length > 3)
                                {
                                    ds.Tables[0].Rows[j]["人员所属管理处室代码"] = temAt[3];
                                }
                                if (temAt.Length == 5)
                                {
                                    // A unit code of 10 characters or fewer leaves the existing
                                    // 主要任职单位代码 unchanged.
                                    if (temAt[4].Length > 10)
                                        ds.Tables[0].Rows[j]["主要任职单位代码"] = temAt[4];
                                }
                                break;
                            }

                        }
                    }
                }
            }
            // The file is written back even when nothing matched or byInfo was null.
            try
            {
                ds.WriteXml(adress + "\\" + fordername + "\\A01_Agent.xml", XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="byInfo"></param>
        /// <returns></returns>
        public bool Update_B01_Agent(string byInfo, string fordername)
        {

            string adress = ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            DataSet ds = new DataSet();
            try
            {
                // A missing or unreadable B01_Agent.xml returns false without writing anything.
                ds.ReadXml(adress + "\\" + fordername + "\\B01_Agent.xml", XmlReadMode.ReadSchema);
            }
            catch { return false; }
            string[] mxls = null;

            if (byInfo != null)
            {
                // Each entry reads "unitID=parent=office=category" after the XXXX marker text is
                // removed, and it is matched against the 单位ID column.
                string res1 = byInfo.Replace("XXXX", "");
                mxls = res1.Split(',');
            }
            if (ds.Tables.Count > 0 && mxls != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < mxls.Length; i++)
                    {
                        string[] temAt = mxls[i].Split('=');
                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                        {
                            if (temAt[0] == ds.Tables[0].Rows[j]["单位ID"].ToString())
                            {
                                // An empty parent code keeps both 隶属单位代码 and dmparentcod, while
                                // the office and category parts always overwrite their columns.
                                if (temAt[1] != "")
                                {
                                    ds.Tables[0].Rows[j]["隶属单位代码"] = temAt[1];
                                    ds.Tables[0].Rows[j]["dmparentcod"] = temAt[1];
                                }
                                ds.Tables[0].Rows[j]["单位所属管理处室代码"] = temAt[2];
                                ds.Tables[0].Rows[j]["单位所属归口代码"] = temAt[3];
                                break;
                            }
                        }
                    }
                }
            }
            try
            {
                ds.WriteXml(adress + "\\" + fordername + "\\B01_Agent.xml", XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="byInfo"></param>
        /// <returns></returns>
        public bool Update_BJJA23_XML(string aInfos,string byInfo, string fordername)
        {
            string adress = ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            
            DataSet ds = new DataSet();
            try
            {
                // A missing or unreadable BJJA23.xml returns false without adding rows.
                ds.ReadXml(adress + "\\" + fordername + "\\BJJA23.xml", XmlReadMode.ReadSchema);
            }
            catch { return false; }
            string[] mxls = null;
            if (byInfo != null)
            {
                //把每一个人员需要更新补录的人信息拆分
                string res1 = byInfo.Replace("XXXX", "");
                // Records are separated by semicolons; each must hold at least 13 comma-separated
                // fields, indexed 0 to 12 below.
                mxls = res1.Split(';');
            } 
            string[] A_ids = null;
            if (aInfos != null)
            {
                string Ainfos = aInfos.Replace("XXXX", "");
                //把每一个人员需要更新补录的人信息拆分
                A_ids = Ainfos.Split(',');
            }
            
            // Person ids and records are paired by index, so record m describes A_ids[m]; both
            // strings must be supplied, and there must be at least as many records as ids.
            for (int m = 0; m < A_ids.Length; m++)
            {
                // Each pair adds a new row with ID "1", a fresh Guid as RecordID and BJJA2399 "1".
                // Existing rows are never replaced, so repeating the call adds duplicates.
                DataRow row = ds.Tables[0].NewRow();
                row["A00"] = A_ids[m].ToString().Trim();
                row["ID"] = "1";
                row["RecordID"] = System.Guid.NewGuid();
                
                string[] tempArr = mxls[m].Split(',');
                row["BJJA2301B"] = tempArr[8].ToString().Trim();
                row["BJJA2302"] = tempArr[11].ToString().Trim();
                row["BJJA2303"] = tempArr[5].ToString().Trim();
                // Fields 3, 1 and 4 are dates that fall back to today's short date, in the server
                // culture, when blank.
                if ((tempArr[3].ToString().Trim() ?? "") == "")
                    row["BJJA2304"] = DateTime.Now.ToShortDateString();
                else
                   row["BJJA2304"] = tempArr[3].ToString().Trim();
                if ((tempArr[1].ToString().Trim() ?? "") == "")
                    row["BJJA2305"] = DateTime.Now.ToShortDateString();
                else
                   row["BJJA2305"] = tempArr[1].ToString().Trim();

                row["BJJA2314"] = tempArr[12].ToString().Trim();
                row["BJJA2316"] = tempArr[6].ToString().Trim();
                row["BJJA2321"] = tempArr[9].ToString().Trim();
                row["BJJA2322"] = tempArr[7].ToString().Trim();
                row["BJJA2324"] = tempArr[2].ToString().Trim();
                row["BJJA2325"] = tempArr[10].ToString().Trim();
                // Field 0 of the record goes to BJJA2387, and fields 5 to 12 fill the other
                // columns in the order assigned above.
                row["BJJA2387"] = tempArr[0].ToString().Trim();
                if ((tempArr[4].ToString().Trim() ?? "") == "")
                    row["BJJA2388"] = DateTime.Now.ToShortDateString();
                else
                    row["BJJA2388"] = tempArr[4].ToString().Trim();
                row["BJJA2399"] ="1"; ;

                ds.Tables[0].Rows.Add(row);
            }
           
            
            try
            {
                ds.WriteXml(adress + "\\" + fordername + "\\BJJA23.xml", XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        private DataTable GetRuleTable(String rule)
        {
            // A blank rule string yields null instead of an empty table.
            if (rule.Trim().Length == 0)
                return null;

            string[] array = rule.Split(',');
            DataTable dt = new DataTable("Rule");

            DataColumn dc;
            dc = new DataColumn("tblcod", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("fldcod", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("flag", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("defined", typeof(string));
            dt.Columns.Add(dc);

            for (int i = 0; i < array.Length; i++)
            {
                // Each comma entry must have four '=' parts, which fill tblcod, fldcod, flag and
                // defined; for example "T1=F1=1=x" becomes one row.
                String[] ru = array[i].Split('=');
                DataRow row = dt.NewRow();

                row[0] = ru[0];
                row[1] = ru[1];
                row[2] = ru[2];
                row[3] = ru[3];
                dt.Rows.Add(row);
            }

            return dt;
        }

        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="forder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private DataSet GetATbl(string forder, string fileName)
        {
            DataSet ds = new DataSet();
            string url = ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\\" + forder + @"\" + fileName;
            // A missing file returns null, while a file that fails to parse returns an empty
            // DataSet with no tables.
            if (File.Exists(url))
            {
                try
                {
                    ds.ReadXml(url, XmlReadMode.ReadSchema);
                }
                catch { };
            }
            else
            {
                return null;
            }
            return ds;
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="oldA00"></param>
        /// <param name="newA00"></param>
        /// <returns></returns>
        private bool ExistsA00(string oldA00, string newA00)
        {
            string sql = "select a00 from a01 where a00 = '" + EscapeSql(oldA00) + "' and a00 <> '" + EscapeSql(newA00) + "'";
            // A null scalar turns into "" through Concat, so the result is true only when a row
            // with oldA00 exists and oldA00 differs from newA00.
            return string.Concat(DataSource.ExecuteScalar(sql)) == "" ? false : true;
        }
        /// <summary>
        /// 处理历史编码
        /// </summary>
        /// <param name="forder"></param>
        /// <param name="aInfos"></param>
        /// <param name="oldA00"></param>
        /// <param name="newA00"></param>
        private void UpdateAllA00(string forder, string aInfos, string oldA00, string newA00)
        {
            string url = ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\\" + forder + @"\";
            // Each name in the comma list is treated as a package file "<name>.xml".
            string[] tables = aInfos.Split(',');
            foreach (string tableName in tables)
            {
                // Names that resolve outside the package folder, such as "..\X", are skipped.
                if (!IsInsideFolder(url, url + tableName + ".xml"))
                {
                    continue;
                }
                DataSet ds = new DataSet();
                try
                {
                    ds.ReadXml(url + tableName + ".xml", XmlReadMode.ReadSchema);
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The A00 column is used when present; otherwise the 编码 column is
                            // rewritten, and tables with neither are written back unchanged.
                            if (ds.Tables[0].Columns.Contains("A00"))
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    if (string.Concat(ds.Tables[0].Rows[i]["A00"]) == oldA00)
                                    {
                                        ds.Tables[0].Rows[i]["A00"] = newA00;
                                    }
                                }
                            }
                            else if (ds.Tables[0].Columns.Contains("编码"))
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    if (string.Concat(ds.Tables[0].Rows[i]["编码"]) == oldA00)
                                    {
                                        ds.Tables[0].Rows[i]["编码"] = newA00;
                                    }
                                }
                            }
                        }
                    }
                }
                catch { continue; }
                try
                {
                    ds.WriteXml(url + tableName + ".xml", XmlWriteMode.WriteSchema);
                }
                catch { }
            }
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="a00"></param>
        /// <returns></returns>
        private DataTable GetA01_Node_History(string a00)
        {
            // Returns the history rows for one old code that now map to a different current code.
            string sql = "select * from a01_node_history where a00_history = '" + EscapeSql(a00) +
                "' and a00 <> a00_history";
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 方法
        /// </summary>
        /// <param name="oldA00"></param>
        /// <param name="newA00"></param>
        private void UpdateOldA00(string oldA00, string newA00)
        {
            // The rename runs only when no a01 row already uses newA00, so two people never end up
            // with the same code.
            string sql = "if not exists(select * from a01 where a00 ='" + EscapeSql(newA00) + "')begin update a01 set a00= '" +
                        EscapeSql(newA00) + "' where a00= '" + EscapeSql(oldA00) + "' end";
            DataSource.ExecuteNonQuery(sql);
        }
        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so "a'b" becomes "a''b" inside a quoted SQL literal; null
            // stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        private static bool IsInsideFolder(string folder, string file)
        {
            try
            {
                string fullFolder = Path.GetFullPath(folder);
                // A trailing separator is appended so that a file in "pkg2" is not taken as lying
                // inside "pkg".
                if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    fullFolder += Path.DirectorySeparatorChar;
                }
                string fullFile = Path.GetFullPath(file);
                // Compares case-insensitively, and any path that Path.GetFullPath rejects counts
                // as outside.
                return fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
    }
}
