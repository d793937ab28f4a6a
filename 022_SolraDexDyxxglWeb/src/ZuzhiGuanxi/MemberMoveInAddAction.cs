/*
 * Completes incoming person transfers and picks one of four paths from the request. When FilePath
 * is given, the code first checks the extracted package under the DataImport folder. It then gives
 * each listed person's A00 key a fresh GUID in the package XML files, imports the person records
 * in one batch, converts code items for older packages, and records each transfer through
 * ZuzhiGuanxiData.MoveInSucessBase. Otherwise, the isNotObbevik request value and the Reseiveflag
 * inside urlparms decide which ZuzhiGuanxiData accept or reject call runs for each person. Every
 * accept path appends entries to Person.strLogNewdydr, writes them through the logger and then
 * clears them. An exception in any transfer call forwards to "first".
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.DataMove.Data;
using WriteLog = SolraDex.DataMove.Data.WriteLog;
using DataSource = SolraDex.DataMove.Data.DataSource;
using CommonsMethod = SolraDex.DataMove.Data.CommonsMethod;
using NVelocity.Context;


namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    /// <summary>
    /// Controller action whose Execute returns a named forward from the mapping: "success" after
    /// normal handling, or "first" when the path check or a transfer call fails.
    /// </summary>
    class MemberMoveInAddAction : Action
    {
        /// <summary>
        /// urlparms holds one entry per person, separated by ':'. Each entry has positional fields
        /// separated by ','. For each field the code keeps only the text between its first and
        /// second '='. For example, "a=ID1,b=ID2,c=T1,d=X1" yields ID1, ID2, T1 and X1. The keys
        /// themselves are never checked, so only the order of the fields matters.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Person.strLogNewdydr is not local to this method, and the loops below append to it.
            // Clearing it first keeps text left over from an earlier call out of this request's
            // log entry.
            Person.strLogNewdydr = "";
            string urlparms = request["urlparms"];
            // FilePath is relative to the DataImport folder, such as the "ticks/name" value that
            // MemberMoveInLoadFileAction puts into the context after an upload.
            string FilePath = WebCommon.GetContextValue(form, request, "FilePath");
            string Where = SolraDex.ezWeb.Constant.AppPath + "modules\\dyxxgl\\view\\Manage\\ZuzhiGuanxi\\ZipFolder\\DataImport\\";
            if (FilePath != null && FilePath != "")
            {
                FilePath = Where + FilePath;
                // The relative value is joined to Where and then fully resolved, so ".." segments
                // take effect. For example, "..\..\x" resolves outside Where, IsInsideFolder
                // returns false, and the request returns to "first" before any file is read.
                if (!IsInsideFolder(Where, FilePath))
                {
                    return mapping.FindForward("first");
                }
                if (urlparms != null && urlparms != "")
                {
                    string[] parms = urlparms.Split(':');
                    string newid = "";
                    string guidid = "";
                    string personid = "";
                    string reseivetime = "";
                    // First pass: rekeys each listed person inside the package files before
                    // anything is imported. The import and the transfer records therefore both use
                    // the new GUIDs, not the ids the page sent.
                    for (int i = 0; i < parms.Length; i++)
                    {
                        string[] oneparms = parms[i].Split(',');
                        // Field 0 is the person's current A00 in the package. newA00Write returns
                        // the replacement GUID, or an empty string when no A01 row carries that
                        // id.
                        guidid = oneparms[0].Split('=')[1];
                        guidid = newA00Write(FilePath, guidid);
                        // A single entry leaves personid without any separator. Several entries
                        // build "g1,g2," with a trailing comma, which is then handed to
                        // CommonsMethod.GetLastSignDelete together with ",".
                        if (parms.Length == 1)
                        {
                            personid = guidid;
                        }
                        else
                        {
                            personid = personid + guidid + ",";
                        }
                        // Field 2 is only used here to build the log text.
                        reseivetime = oneparms[2].Split('=')[1];
                        Person.strLogNewdydr += @"党员调入:人员ID," + guidid + ";调入时间," + reseivetime + ";";
                    }
                    CommonsMethod.GetLastSignDelete(ref personid, ",");
                    DataTable SynTable = new DataTable();
                    ArrayList SqlLst = new ArrayList();
                    WriteLog log = new WriteLog("人员调入");
                    log.SetFileName("人员调入");
                    string InfsetPath = InfsetDefineDao.GetInfSetDefineFromBaoAndDatabase(FilePath, "A");
                    ImportPerson person = new ImportPerson(FilePath, null, InfsetPath, "", personid, log);
                    // The session must hold NODE_ID, otherwise ToString throws. By that point the
                    // package files have already been rekeyed, but no SQL has run yet.
                    SendParaObj para = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(), string.Empty, 2000);
                    // The update statements are collected before the insert statements, and both
                    // run in the single ExecuteNonQueryLst call below. That call shares the same
                    // SendParaObj, which is passed by ref to each step.
                    SqlLst.AddRange(person.GetPersonUpdateSql(ref para));//执行人员记录的更新和插入
                    SqlLst.AddRange(person.GetPersonsInsertSql(ref para));
                    string[] dmCols = { "SynA01_C02" };
                    // SynA01_C02 is the only entry in dmCols. The batch and the conversion that
                    // follows write to the same log object.
                    DataSource.ExecuteNonQueryLst(ref SqlLst, "", personid, "", "", "", "", log, FilePath, dmCols, null, null, "2000", para);//批量执行语句

                    // Runs after the batch and receives the same comma-joined new ids. It only
                    // does work when ConfigFile.xml marks the package as older.
                    ConvertDmcodIfPriorV3dot4dot4Zip(FilePath, personid, log);//如果Zip内V3.4.4以前版本数据转换

                    string personid3 = "";
                    string reseivetime2 = "";
                    string personid4 = "";
                    for (int i = 0; i < parms.Length; i++)
                    {
                        string[] oneparms = parms[i].Split(',');
                        personid3 = oneparms[1].Split('=')[1];
                        reseivetime2 = oneparms[2].Split('=')[1];
                        personid4 = oneparms[3].Split('=')[1];
                    }
                    try
                    {
                        //修改成功 审核中人员列表

                        string[] allpersonids = personid.Split(',');
                        // personid and parms are walked by the same index, so the j-th new GUID is
                        // paired with the j-th urlparms entry. Fields 1, 3 and 2 of that entry
                        // supply the remaining arguments, in that order.
                        for (int j = 0; j < allpersonids.Length; j++)
                        {
                            string[] oneparms = parms[j].Split(',');
                            ZuzhiGuanxiData.MoveInSucessBase(allpersonids[j], oneparms[1].Split('=')[1], oneparms[3].Split('=')[1], oneparms[2].Split('=')[1]);
                        }
                    }
                    catch (Exception)
                    {
                        //修改失败  
                        return mapping.FindForward("first");
                    }

                    #region 修改成功   start
                    DataOpType op = DataOpType.插入;
                    IevLog logger = LogManage.getLogger(typeof(MemberMoveInAddAction));
                    // The pattern needs a comma, then a word boundary, then any text up to a
                    // semicolon. Every appended entry such as ",<id>;" provides this, so a match
                    // means at least one entry was added.
                    Regex regex = new Regex(",\\b.*;");
                    if (regex.IsMatch(Person.strLogNewdydr) && Person.strLogNewdydr != "")
                    {
                        // Writes one data-modify entry for tables A01, a01_node_r and C03, keyed
                        // by the comma-joined new ids. Both log buffers are then cleared so the
                        // next request starts empty.
                        logger.DataModify(Person.strLogNewdydr, Person.strLogOlddydr, "A01,a01_node_r,C03", op, personid);
                        Person.strLogNewdydr = "";
                        Person.strLogOlddydr = "";
                    }
                    #endregion   end

                    // "successed" in the context lets the view report the import. It is set only
                    // when every step above completed.
                    form.Ctx.Put("result", "successed");
                    return mapping.FindForward("success");
                }
                else
                {
                    // A package without any urlparms imports nothing and still forwards to
                    // "success".
                    return mapping.FindForward("success");
                }
            }
            else if (request["isNotObbevik"] == "true") //指父级的选择框
            {
                if (urlparms != null && urlparms != "")
                {
                    string[] parms = urlparms.Split(':');
                    string failedNames = "";
                    string ids = "";
                    // Reseiveflag=1 and Reseiveflag=0 are searched for anywhere in urlparms, not
                    // in a fixed field. If neither appears, no person is processed and the request
                    // forwards to "success" without setting "result".
                    if (urlparms.IndexOf("Reseiveflag=1") != -1)      //父级同意
                    {
                        for (int i = 0; i < parms.Length; i++)
                        {
                            string[] oneparms = parms[i].Split(',');
                            string personid = oneparms[0].Split('=')[1];
                            // ids joins the field-0 values with no separator, so "A" and "B" give
                            // "AB". This combined string is the key passed to DataModify.
                            ids = ids + oneparms[0].Split('=')[1];
                            string personid2 = oneparms[1].Split('=')[1];
                            string reseivetime = oneparms[2].Split('=')[1];
                            string receive_H7z01 = oneparms[3].Split('=')[1];
                            Person.strLogNewdydr += @"党员调入:人员ID," + personid + ";调入时间," + reseivetime + ";";
                            try
                            {
                                string failedName = "";
                                // failedName stays empty because this call's return value is not
                                // taken. As a result, only reject paths ever add names to
                                // failedNames.
                                ZuzhiGuanxiData.MoveInOrganSucess_kqx(personid, personid2, receive_H7z01, reseivetime);
                                if (failedName != "" && failedName != null)
                                {
                                    failedNames += failedName + ",";
                                }
                                // "result" is set after each successful person. If a later person
                                // throws, the request still forwards to "first", and the earlier
                                // persons remain processed.
                                form.Ctx.Put("result", "successed");
                            }
                            catch (Exception)
                            {//修改失败  
                                return mapping.FindForward("first");
                            }
                        }

                        #region 修改成功   start
                        // Same logging step as the package path, but the table list also names
                        // t_transferperson.
                        DataOpType op = DataOpType.插入;
                        IevLog logger = LogManage.getLogger(typeof(MemberMoveInAddAction));
                        Regex regex = new Regex(",\\b.*;");
                        if (regex.IsMatch(Person.strLogNewdydr) && Person.strLogNewdydr != "")
                        {
                            logger.DataModify(Person.strLogNewdydr, Person.strLogOlddydr, "A01,a01_node_r,t_transferperson,C03", op, ids);
                            Person.strLogNewdydr = "";
                            Person.strLogOlddydr = "";
                        }
                        #endregion   end
                    }
                    else if (urlparms.IndexOf("Reseiveflag=0") != -1)  //父级拒绝
                    {
                        for (int i = 0; i < parms.Length; i++)
                        {
                            string[] oneparms = parms[i].Split(',');
                            string personid = oneparms[0].Split('=')[1];
                            string applyid = oneparms[1].Split('=')[1];
                            string opinion = oneparms[2].Split('=')[1];
                            bool flag = true;
                            try
                            {
                                // Any non-empty string returned by MoveInOrganFail is collected
                                // for the alert below. Field 2 is read into opinion but is not
                                // passed on.
                                string failedName = ZuzhiGuanxiData.MoveInOrganFail(personid, applyid, flag);
                                if (failedName != "" && failedName != null)
                                {
                                    failedNames += failedName + ",";
                                }
                                form.Ctx.Put("result", "successed");
                            }
                            catch (Exception)
                            {//修改失败  
                                return mapping.FindForward("first");
                            }
                        }
                    }
                    // Removes the one trailing comma, so "X,Y," becomes "X,Y".
                    if (failedNames.EndsWith(","))
                    {
                        failedNames = failedNames.Substring(0, failedNames.Length - 1);
                    }
                    if (failedNames != "")
                    {
                        // The collected names are placed inside an alert script written straight
                        // to the response.
                        response.Write("<script>alert('如下人员调出出错：" + failedNames + "')</script>");//返回需要
                    }
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("success");
                }
            }
            else if (request["isNotObbevik"] == "all")    //全部设为相同单位
            {
                if (urlparms != null && urlparms != "")
                {
                    string[] parms = urlparms.Split(':');
                    string failedNames = "";
                    string ids = "";
                    if (urlparms.IndexOf("Reseiveflag=1") != -1)      //父级同意
                    {
                        for (int i = 0; i < parms.Length; i++)
                        {
                            string[] oneparms = parms[i].Split(',');
                            string personid = oneparms[0].Split('=')[1];
                            ids = ids + oneparms[0].Split('=')[1];
                            string personid2 = oneparms[1].Split('=')[1];
                            string reseivetime = oneparms[2].Split('=')[1];
                            string receive_H7z01 = oneparms[3].Split('=')[1];
                            Person.strLogNewdydr += @"党员调入:人员ID," + personid + ";调入时间," + reseivetime + ";";
                            //拿当前的人员试一下能不能查出来   
                            DataTable isNotObbeVik = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select isNotObbevik from T_TransferPerson where applyid = '" + personid.Replace("'", "''") + "'");
                            // Only the first returned row's first column is compared, as text,
                            // with "1"; any other value takes the plain call. If the query returns
                            // no rows, Rows[0] throws here, outside the try.
                            if (isNotObbeVik.Rows[0].ItemArray[0].ToString() == "1")
                            {
                                try
                                {
                                    string failedName = "";
                                    // A stored flag of "1" sends this person through the same
                                    // accept call that the "true" mode uses for everyone.
                                    ZuzhiGuanxiData.MoveInOrganSucess_kqx(personid, personid2, receive_H7z01, reseivetime);
                                    if (failedName != "" && failedName != null)
                                    {
                                        failedNames += failedName + ",";
                                    }
                                    form.Ctx.Put("result", "successed");
                                }
                                catch (Exception)
                                {//修改失败  
                                    return mapping.FindForward("first");
                                }
                            }
                            else
                            {
                                try
                                {
                                    string failedName = "";
                                    // Plain accept call, the same one the default mode uses.
                                    ZuzhiGuanxiData.MoveInOrganSucess(personid, personid2, receive_H7z01, reseivetime);
                                    if (failedName != "" && failedName != null)
                                    {
                                        failedNames += failedName + ",";
                                    }
                                    form.Ctx.Put("result", "successed");
                                }
                                catch (Exception)
                                {//修改失败  
                                    return mapping.FindForward("first");
                                }
                            }
                        }

                        #region 修改成功   start
                        // Logged the same way as in the "true" mode, keyed by the ids concatenated
                        // in the loop above.
                        DataOpType op = DataOpType.插入;
                        IevLog logger = LogManage.getLogger(typeof(MemberMoveInAddAction));
                        Regex regex = new Regex(",\\b.*;");
                        if (regex.IsMatch(Person.strLogNewdydr) && Person.strLogNewdydr != "")
                        {
                            logger.DataModify(Person.strLogNewdydr, Person.strLogOlddydr, "A01,a01_node_r,t_transferperson,C03", op, ids);
                            Person.strLogNewdydr = "";
                            Person.strLogOlddydr = "";
                        }
                        #endregion   end
                    }
                    else if (urlparms.IndexOf("Reseiveflag=0") != -1)  //父级拒绝
                    {
                        for (int i = 0; i < parms.Length; i++)
                        {
                            string[] oneparms = parms[i].Split(',');
                            string personid = oneparms[0].Split('=')[1];
                            string applyid = oneparms[1].Split('=')[1];
                            string opinion = oneparms[2].Split('=')[1];
                            //拿当前的人员试一下能不能查出来   
                            DataTable isNotObbeVik = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select isNotObbevik from T_TransferPerson where applyid = '" + personid.Replace("'", "''") + "'");
                            if (isNotObbeVik.Rows[0].ItemArray[0].ToString() == "1")
                            {
                                // A stored flag of "1" uses the three-argument overload with true,
                                // matching the "true" mode.
                                bool flag = true;
                                try
                                {
                                    string failedName = ZuzhiGuanxiData.MoveInOrganFail(personid, applyid,flag);
                                    if (failedName != "" && failedName != null)
                                    {
                                        failedNames += failedName + ",";
                                    }
                                    form.Ctx.Put("result", "successed");
                                }
                                catch (Exception)
                                {//修改失败  
                                    return mapping.FindForward("first");
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Any other stored value uses the two-argument overload,
                                    // matching the default mode.
                                    string failedName = ZuzhiGuanxiData.MoveInOrganFail(personid, applyid);
                                    if (failedName != "" && failedName != null)
                                    {
                                        failedNames += failedName + ",";
                                    }
                                    form.Ctx.Put("result", "successed");
                                }
                                catch (Exception)
                                {//修改失败  
                                    return mapping.FindForward("first");
                                }
                            }
                        }
                    }
                    if (failedNames.EndsWith(","))
                    {
                        failedNames = failedNames.Substring(0, failedNames.Length - 1);
                    }
                    if (failedNames != "")
                    {
                        response.Write("<script>alert('如下人员调出出错：" + failedNames + "')</script>");//返回需要
                    }
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("success");
                }
            }
            else
            {
                // Default mode, used when isNotObbevik is absent or holds any other value. Every
                // person goes through the plain MoveInOrganSucess or the two-argument
                // MoveInOrganFail.
                if (urlparms != null && urlparms != "")
                {
                    string[] parms = urlparms.Split(':');
                    string failedNames = "";
                    string ids = "";
                    if (urlparms.IndexOf("Reseiveflag=1") != -1)      //父级同意
                    {
                        for (int i = 0; i < parms.Length; i++)
                        {
                            string[] oneparms = parms[i].Split(',');
                            string personid = oneparms[0].Split('=')[1];
                            // ids is concatenated without separators, in the same way as in the
                            // other modes.
                            ids = ids + oneparms[0].Split('=')[1];
                            string personid2 = oneparms[1].Split('=')[1];
                            string reseivetime = oneparms[2].Split('=')[1];
                            string receive_H7z01 = oneparms[3].Split('=')[1];
                            Person.strLogNewdydr += @"党员调入:人员ID," + personid + ";调入时间," + reseivetime + ";";
                            try
                            {
                                string failedName = "";
                                ZuzhiGuanxiData.MoveInOrganSucess(personid, personid2, receive_H7z01, reseivetime);
                                if (failedName != "" && failedName != null)
                                {
                                    failedNames += failedName + ",";
                                }
                                form.Ctx.Put("result", "successed");
                            }
                            catch (Exception)
                            {//修改失败  
                                return mapping.FindForward("first");
                            }
                        }

                        #region 修改成功   start
                        // Logging covers A01, a01_node_r, t_transferperson and C03 for the
                        // accepted persons.
                        DataOpType op = DataOpType.插入;
                        IevLog logger = LogManage.getLogger(typeof(MemberMoveInAddAction));
                        Regex regex = new Regex(",\\b.*;");
                        if (regex.IsMatch(Person.strLogNewdydr) && Person.strLogNewdydr != "")
                        {
                            logger.DataModify(Person.strLogNewdydr, Person.strLogOlddydr, "A01,a01_node_r,t_transferperson,C03", op, ids);
                            Person.strLogNewdydr = "";
                            Person.strLogOlddydr = "";
                        }
                        #endregion   end
                    }
                    else if (urlparms.IndexOf("Reseiveflag=0") != -1)  //父级拒绝
                    {
                        for (int i = 0; i < parms.Length; i++)
                        {
                            string[] oneparms = parms[i].Split(',');
                            string personid = oneparms[0].Split('=')[1];
                            string applyid = oneparms[1].Split('=')[1];
                            string opinion = oneparms[2].Split('=')[1];
                            try
                            {
                                // The two-argument overload is used here. A returned non-empty
                                // name is gathered for the alert after the loop.
                                string failedName = ZuzhiGuanxiData.MoveInOrganFail(personid, applyid);
                                if (failedName != "" && failedName != null)
                                {
                                    failedNames += failedName + ",";
                                }
                                form.Ctx.Put("result", "successed");
                            }
                            catch (Exception)
                            {//修改失败  
                                return mapping.FindForward("first");
                            }
                        }
                    }
                    // Trims the trailing comma, in the same way as the other modes do before the
                    // alert.
                    if (failedNames.EndsWith(","))
                    {
                        failedNames = failedNames.Substring(0, failedNames.Length - 1);
                    }
                    if (failedNames != "")
                    {
                        response.Write("<script>alert('如下人员调出出错：" + failedNames + "')</script>");//返回需要
                    }
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("success");
                }
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                // GetFullPath normalises "." and ".." segments. A separator is appended to the
                // root so that a sibling folder such as "DataImportX" does not pass the prefix
                // test against "DataImport".
                string root = Path.GetFullPath(baseFolder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                // The prefix comparison ignores case, so a path that differs from the root only in
                // letter case still counts as inside.
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that GetFullPath rejects, such as null or one with invalid characters,
                // is treated as outside the folder.
                return false;
            }
        }

        /// <summary>
        /// 当前包标识，是早于V3.4.4的压缩包
        /// </summary>
        public bool isBeforeEditionV3dot4dot4Zip { get; set; }

        #region 如果Zip内V3.4.4以前版本数据转换
        /// <summary>
        /// 如果Zip内V3.4.4以前版本数据转换
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="persons"></param>
        /// <param name="log"></param>
        private void ConvertDmcodIfPriorV3dot4dot4Zip(string FilePath, string persons,WriteLog log)
        {
            {
                // Sets isBeforeEditionV3dot4dot4Zip from the package config. If the config cannot
                // be read, the property keeps its previous value, which is false on a new
                // instance.
                isBeforeEditionV3dot4dot4ZipCheck(FilePath);//检查是否V3.4.4之前的（主要针对代码项）数据
                if (isBeforeEditionV3dot4dot4Zip)
                {
                    // Turns the comma list into a union of literals. For example, "g1,g2" becomes
                    // select 'g1' A00 union select 'g2' A00, and the result is stored in table
                    // ImportPersonTemp2017. UNION drops duplicate ids.
                    string sql = "select A00 into ImportPersonTemp2017  from ( select '" + persons.Replace(",", "' A00 union select '") + "' A00 ) tblInPersonIDs";

                    SqlConnection objConnection = null;
                    SqlTransaction objTransaction = null;
                    try
                    {
                        objConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]);
                        objConnection.Open();
                        objTransaction = objConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                        // Any existing ImportPersonTemp2017 is dropped in the same batch and
                        // transaction as the SELECT INTO. A table left behind by an earlier run
                        // therefore does not make SELECT INTO fail.
                        SqlCommand objCommand = new SqlCommand("IF EXISTS(SELECT 1 FROM sys.objects WHERE object_id=OBJECT_ID('ImportPersonTemp2017')) DROP TABLE ImportPersonTemp2017;" + sql, objConnection, objTransaction);
                        objCommand.CommandTimeout = 450;
                        objCommand.ExecuteNonQuery();

                        log.WriteLoge("----同步人员的相关代码项开始");
                        // The stored procedure receives the key column name A00 and a subquery
                        // over the temp table. It runs in the same transaction, so it can see the
                        // rows created above.
                        SqlCommand objCommand2 = new SqlCommand("SynDmcodWhenImportData", objConnection, objTransaction);
                        objCommand2.CommandType = CommandType.StoredProcedure;
                        SqlParameter pm = new SqlParameter();
                        pm = objCommand2.Parameters.Add("X00", SqlDbType.NVarChar, 3);
                        pm.Value = "A00";
                        pm = objCommand2.Parameters.Add("WhereX00", SqlDbType.VarChar, 100);
                        pm.Value = " select A00 from ImportPersonTemp2017 ";
                        // Timeouts are in seconds: 450 for building the temp table and 6000 for
                        // the procedure.
                        objCommand2.CommandTimeout = 6000;
                        objCommand2.ExecuteNonQuery();
                        log.WriteLoge("----同步人员的相关代码项结束");

                        // The commit covers both the temp table and whatever the procedure
                        // changed.
                        objTransaction.Commit();
                        objConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and rolled back but not rethrown, so Execute goes on
                        // to record the transfers even when the conversion fails.
                        log.WriteLoge(ex.Message);
                        if (objTransaction != null)
                        {
                            objTransaction.Rollback();//修改失败时回滚至批量修改之前的状态
                            log.WriteLoge("------人员调入转换数据时出错(针对V3.4.4调整的代码项)，数据回滚：objTransaction.Rollback();");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 通过基础配置生成table
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        private DataTable GetRuleTable(string rule)
        {
            // An empty or blank rule returns null rather than an empty table. A null rule throws
            // at Trim.
            if (rule.Trim().Length == 0)
                return null;
            string[] sArray = rule.Split(',');
            DataTable drp = new DataTable("Rule");

            DataColumn dcp = new DataColumn("tblcod", typeof(string));
            drp.Columns.Add(dcp);
            dcp = new DataColumn("fldcod", typeof(string));
            drp.Columns.Add(dcp);
            dcp = new DataColumn("flag", typeof(string));
            drp.Columns.Add(dcp);
            dcp = new DataColumn("defined", typeof(string));
            drp.Columns.Add(dcp);

            for (int i = 0; i < sArray.Length; i++)
            {
                // Each comma-separated item needs at least four '='-separated parts. For example,
                // "T=F=1=x" gives tblcod T, fldcod F, flag 1 and defined x; fewer parts throw
                // IndexOutOfRangeException.
                string[] larray = sArray[i].Split('=');
                DataRow r = drp.NewRow();
                r[0] = larray[0];
                r[1] = larray[1];
                r[2] = larray[2];
                r[3] = larray[3];
                drp.Rows.Add(r);
            }
            return drp;
        }

        /// <summary>
        /// 导入包是否V3.4.4之前的（主要针对代码项）数据
        /// </summary>
        /// <param name="filePath">包所在硬盘目录</param>
        private void isBeforeEditionV3dot4dot4ZipCheck(string filePath)
        {
            // Any read or parse error is swallowed. A missing ConfigFile.xml or a missing
            // DataMoveVersion column also leaves the property unchanged.
            try
            {
                DataTable tb = new DataTable();
                if (File.Exists(filePath + "\\ConfigFile.xml"))
                {
                    DataTable temp = new DataTable();
                    temp.ReadXml(filePath + "\\ConfigFile.xml");
                    // Only the first row's DataMoveVersion is considered.
                    if (temp != null && temp.Rows.Count > 0 && temp.Columns.Contains("DataMoveVersion"))
                    {
                        // A version string that does not contain the substring "1.1.1." marks the
                        // package as older. A string that contains it clears the mark.
                        if (temp.Rows[0]["DataMoveVersion"].ToString().IndexOf("1.1.1.") == -1)
                        {
                            isBeforeEditionV3dot4dot4Zip = true;//由配置数据判定包是否V3.4.4之前的代码项（及其他相关）数据情形
                        }
                        else
                        {
                            isBeforeEditionV3dot4dot4Zip = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 更新A01下面的主键TableName
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="person"></param>
        private string newA00Write(string FilePath, string person)
        {
            // Gives one person a new A00 key across the extracted package. A01.xml rows whose A00
            // equals person get a fresh GUID, and the matching photo is copied under the new name.
            // Rows in the other recognised table files are then rewritten through ht, which maps
            // the old key to the new one.
            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            Hashtable ht = new Hashtable();
            string[] oldPKID = { person, System.Guid.NewGuid().ToString() };
            string newA000 = "";
            string newA00 = "";
            string newA003 = "";
            string newA002 = "";
            string newA004 = "";
            string picPath = FilePath + @"//pic//";
            string picpath1 = "";

            // A01.xml is read with its inline schema. It must hold at least one row, because
            // Rows[0] is read on the next line.
            ds.ReadXml(FilePath + "//A01.xml", XmlReadMode.ReadSchema);
            // The first row's BJXA0106 alone decides whether photos are handled. A non-empty value
            // sends every row through the photo branches.
            picpath1 = ds.Tables[0].Rows[0]["BJXA0106"].ToString();
            if (picpath1 != "")
            {
                DirectoryInfo dir1 = new DirectoryInfo(picPath);
                // Without a pic folder, the key is still replaced but no photo is copied.
                if (Directory.Exists(picPath))
                {
                    FileInfo[] files = dir1.GetFiles();
                    for (int l = 0; l < ds.Tables[0].Rows.Count; l++)
                    {
                        // A GUID is drawn for every row, but it is only used when the row's A00
                        // equals the incoming id.
                        Guid g = Guid.NewGuid();
                        if (oldPKID[0].ToString() == ds.Tables[0].Rows[l]["A00"].ToString())
                        {
                            // ht maps the old key to the new GUID for use with the other table
                            // files. A second A01 row with the same old key would make
                            // Hashtable.Add throw.
                            ht.Add(ds.Tables[0].Rows[l]["A00"], g);
                            ds.Tables[0].Rows[l]["A00"] = g;
                            newA000 = g.ToString() + ",";
                            // newA002 collects each new GUID followed by a comma. One match gives
                            // "g,", which becomes "g" when returned; no match returns an empty
                            // string.
                            newA002 += newA000;

                            for (int n = 0; n < files.Length; n++)
                            {
                                if (files[n].Name == "{" + person + "}.jpg")
                                {
                                    // "{oldid}.jpg" is copied, not moved, to "{newguid}.jpg" in
                                    // the same folder, overwriting any existing file of that name.
                                    files[n].CopyTo(picPath + @"\" + "{" + ds.Tables[0].Rows[l]["A00"] + "}.jpg", true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int l = 0; l < ds.Tables[0].Rows.Count; l++)
                    {
                        Guid g = Guid.NewGuid();
                        if (oldPKID[0].ToString() == ds.Tables[0].Rows[l]["A00"].ToString())
                        {
                            ht.Add(ds.Tables[0].Rows[l]["A00"], g);
                            ds.Tables[0].Rows[l]["A00"] = g;
                            newA000 = g.ToString() + ",";
                            newA002 += newA000;
                        }
                    }

                }
            }
            else
                for (int l = 0; l < ds.Tables[0].Rows.Count; l++)
                {
                    Guid g = Guid.NewGuid();
                    if (oldPKID[0].ToString() == ds.Tables[0].Rows[l]["A00"].ToString())
                    {
                        ht.Add(ds.Tables[0].Rows[l]["A00"], g);
                        ds.Tables[0].Rows[l]["A00"] = g;
                        newA000 = g.ToString() + ",";
                        newA002 += newA000;
                    }
                }
            // A01.xml is written back before the other files are read, so the package now holds
            // only the new key. A second call with the old id finds no row and returns an empty
            // string.
            ds.WriteXml(FilePath + "//A01.xml", XmlWriteMode.WriteSchema);

            DirectoryInfo dir = new DirectoryInfo(FilePath);
            FileInfo[] files1 = dir.GetFiles();
            ArrayList list = new ArrayList();
            // The loop starts at index 3, so the first three entries returned by GetFiles are
            // never considered. Each remaining name, with ".xml" removed, is kept only when
            // s_infsetdefine has a row whose tblcod matches it.
            for (int i = 3; i < files1.Length; i++)
            {
                // Adding a comma and then trimming it leaves just the name, so "A05.xml" becomes
                // "A05".
                newA003 = files1[i].Name.Replace(".xml", "") + ",";
                newA003 = newA003.TrimEnd(',');
                list.Add(newA003);
                DataTable infsetTable = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select * from s_infsetdefine where tblcod = '" + newA003.Replace("'", "''") + "'");
                if (infsetTable.Rows.Count == 0)
                {
                    list.Remove(newA003);
                }
            }
            for (int k = 0; k < list.Count; k++)
            {
                ds1 = new DataSet();
                newA004 = list[k].ToString() + ".xml";
                // Each kept file is read again with its schema, into a new DataSet.
                ds1.ReadXml(FilePath + "//" + newA004, XmlReadMode.ReadSchema);

                for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                {
                    if (oldPKID[0].ToString() == ds1.Tables[0].Rows[j]["A00"].ToString())
                    {
                        // The row's old A00 is looked up in ht to get the GUID chosen above. The
                        // whole file is written again after every matching row.
                        ds1.Tables[0].Rows[j]["A00"] = ht[ds1.Tables[0].Rows[j]["A00"]];
                        ds1.WriteXml(FilePath + "//" + newA004, XmlWriteMode.WriteSchema);
                    }
                }
            }


            // Removes the trailing comma before returning, giving a GUID or a comma-joined list of
            // GUIDs.
            newA00 = newA002.TrimEnd(',');
            return newA00;
        }
        #endregion
    }
}
