/*
 * Imports an extracted data package of people, units and organization departments from a folder
 * under the application's DataImport directory. Execute reads the selected id lists and options
 * from the request. It walks the parent/child trees in B01_Agent.xml and D01_Agent.xml and sorts
 * each unit and department into ones the database already holds and ones still to be attached. It
 * then rewrites the package's XML files with new parent links, runs CheckAgent, and hands the
 * lists to ImportEngine on one of two paths. Id lists travel as comma-separated strings and parent
 * links as "child>parent" pairs. One WriteLog field and the folder containment check are shared by
 * every step.
 */
using System;
using System.Data;
using System.Web;
using System.Data.Odbc;
using System.IO;
using System.Data.OleDb;
using System.Collections;

using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using NVelocity;
using NVelocity.Context;

namespace SolraDex.DataMove.Web.ImportData
{
    /// <summary>
    /// Web action with a single entry point, Execute; every other member is a helper it calls,
    /// directly or through recursion.
    /// </summary>
    class ImportDataAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Every path returns the "success" forward, so the outcome reaches the view only through
        /// form.Ctx keys such as AlertMessage and FLAGEnd, plus the engine state on the 2000 path.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string dataRule = WebCommon.GetContextValue(form, request, "datarule");
            #region 入库的字段
            // Replace strips every "New_" and "Local_" occurrence anywhere in the string, so
            // "New_a,Local_b" becomes "a,b" before any lookup.
            string A01_ids_Rule = WebCommon.GetContextValue(form, request, "A01_ids_Rule").Replace("New_", "").Replace("Local_", "");
            string B01_ids_Rule = WebCommon.GetContextValue(form, request, "B01_ids_Rule").Replace("New_", "").Replace("Local_", "");
            string D01_ids_Rule = WebCommon.GetContextValue(form, request, "D01_ids_Rule").Replace("New_", "").Replace("Local_", "");

            string A01_ids = WebCommon.GetContextValue(form, request, "A01_ids").Replace("New_", "").Replace("Local_", "");
            string B01_ids = WebCommon.GetContextValue(form, request, "B01_ids").Replace("New_", "").Replace("Local_", "");
            string D01_ids = WebCommon.GetContextValue(form, request, "D01_ids").Replace("New_", "").Replace("Local_", "");

            string A_ids = WebCommon.GetContextValue(form, request, "A_ids").Replace("New_", "").Replace("Local_", "");
            string B_ids = WebCommon.GetContextValue(form, request, "B_ids").Replace("New_", "").Replace("Local_", "");
            string D_ids = WebCommon.GetContextValue(form, request, "D_ids").Replace("New_", "").Replace("Local_", "");
            // filePath is the package folder name relative to the import root. It is used here and
            // is also passed unchanged to the Update_* methods, which rebuild the full path
            // themselves.
            string Forlder = WebCommon.GetContextValue(form, request, "filePath");
            string bjxa0112Str = WebCommon.GetContextValue(form, request, "bjxa0112Str");//人员的新指定单位
            string FlagOfLocalSystem = WebCommon.GetContextValue(form, request, "FlagOfLocalSystem");
            string InputDataSystem = WebCommon.GetContextValue(form, request, "InputDataSystem");
            string PersonSingle = WebCommon.GetContextValue(form, request, "PersonSingle");
            // log is the instance WriteLog field. Renaming its file here sends every later
            // WriteLoge of this request to the same file, including writes by ImportEngine, which
            // is handed the same object.
            log.SetFileName("数据导入");
            ///写日志
            log.WriteLoge("接受参数（数据校验规则）:datarule=" + dataRule);
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids=" + A01_ids);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids=" + B01_ids);
            log.WriteLoge("接受参数（需要覆盖的组织）:D01_ids=" + D01_ids);
            ///写日志
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids_Rule=" + A01_ids_Rule);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids_Rule=" + B01_ids_Rule);
            log.WriteLoge("接受参数（需要覆盖的组织）:D01_ids_Rule=" + D01_ids_Rule);
            ///写日志
            log.WriteLoge("接受参数（人员信息项）:A_ids=" + A_ids);
            log.WriteLoge("接受参数（单位信息项）:B_ids=" + B_ids);
            log.WriteLoge("接受参数（组织信息项）:D_ids=" + D_ids);
            ///写日志
            log.WriteLoge("接受参数（压缩包名字）:Forlder=" + Forlder);
            log.WriteLoge("接受参数（人员新指定的组织ID）:bjxa0112Str=" + bjxa0112Str);
            log.WriteLoge("接受参数（是否为外来系统的数据，从来判断是否需要进行补充数据的操作）:bjxa0112Str=" + bjxa0112Str);
            #endregion
            string forlderName = WebCommon.GetContextValue(form, request, "foldername");


            // All package files must resolve inside this folder; importRoot keeps the bare root
            // for the containment check while folderData grows.
            string folderData = Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            string importRoot = folderData;
            // Turning forward slashes into backslashes before the check makes a client value like
            // "a/b" resolve with Windows separators.
            Forlder = Forlder.Replace('/', '\\');

            if (Forlder != null && Forlder != "")
            {
                folderData += Forlder;
                // IsUnderFolder resolves ".." segments, so a filePath such as "..\x" lands outside
                // importRoot and the request stops before any file is read.
                if (!IsUnderFolder(importRoot, folderData))
                {
                    log.WriteLoge("异常：压缩文件路径不在导入目录内:" + Forlder);
                    form.Ctx.Put("AlertMessage", "导入失败!");
                    form.Ctx.Put("FLAGEnd", "False");
                    return mapping.FindForward("success");
                }
            }
            // An empty folder name only records a message in Mag. The code continues, and the
            // File.Exists checks below then look in the import root itself.
            if (Forlder == "" || Forlder == null)
            {
                Mag += "没有找到压缩文件" + "<br />";
                log.WriteLoge("异常：没有找到压缩文件");
            }
            #region 更新和接入单位
            // B01StrXml collects existing unit ids for the engine. B01StrDB collects
            // "child>parent" pairs for units to attach. B01ParnetIDs becomes the expanded pair
            // list written into B01_Agent.xml on the 2000 path.
            string B01StrXml = "";// 用于传入xml 
            string B01StrDB = "";//用于入库
            string B01ParnetIDs = "";
            try
            {
                // Without B01_Agent.xml the whole unit section is skipped and all three strings
                // stay empty.
                if (File.Exists(folderData + "\\" + "B01_Agent.xml"))
                {

                    DataSet b01Agent = new DataSet();
                    b01Agent.ReadXml(folderData + "\\" + "B01_Agent.xml", XmlReadMode.ReadSchema);
                    if (B01_ids.Trim().Length > 0)
                    {
                        // Each selected id is kept in B01StrXml. Its direct children in the agent
                        // file (rows whose dmparentcod equals it) are then split by whether table
                        // b01 already has them.
                        for (int i = 0; i < B01_ids.Split(',').Length; i++)
                        {
                            B01StrXml += B01_ids.ToString().Split(',')[i] + ",";
                            DataRow[] rowsChild = b01Agent.Tables[0].Select("dmparentcod='" + B01_ids.ToString().Split(',')[i] + "'");
                            if (rowsChild.Length > 0)
                            {
                                foreach (DataRow row in rowsChild)
                                {
                                    DataTable dt = DataSource.ExecuteQuery("select * from b01 where b00 ='" + EscapeSql(row["单位ID"].ToString()) + "'");
                                    if (dt.Rows.Count > 0)
                                    {
                                        // An existing child whose BJXB0199 is "1" is not added to
                                        // B01StrXml, but its subtree is still walked by the
                                        // flagged GetUpdateUnit overload.
                                        if (dt.Rows[0]["BJXB0199"].ToString() == "1")
                                        { GetUpdateUnit(ref B01StrXml, ref B01StrDB, b01Agent.Tables[0], row["单位ID"].ToString(), true); }
                                        else
                                        { GetUpdateUnit(ref B01StrXml, ref B01StrDB, b01Agent.Tables[0], row["单位ID"].ToString(), false); }

                                    }
                                    else
                                    {
                                        //需要接入的单位
                                        B01StrDB += row["单位ID"].ToString() + ">" + B01_ids.ToString().Split(',')[i] + ",";
                                        // A child missing from b01 is recorded as
                                        // "child>selected". GetInsertUnit then appends its whole
                                        // subtree; for example, selected S, new child C and
                                        // grandchild G give "C>S,G>C,".
                                        GetInsertUnit(ref B01StrDB, b01Agent.Tables[0], row["单位ID"].ToString());
                                    }
                                }
                            }
                        }

                    }
                    #region 纪检单位
                    CommonsMethod.GetLastSignDelete(ref B01StrDB, ",");//去除尾部的,
                    if (B01_ids_Rule.Trim().Length > 0)
                    {
                        // The pairs found in the file are appended after the client's rule pairs,
                        // giving one list such as "x>y,C>S,G>C".
                        B01_ids_Rule = B01_ids_Rule + "," + B01StrDB;
                    }
                    else
                    {
                        B01_ids_Rule = B01StrDB;
                    }
                    CommonsMethod.GetLastSignDelete(ref B01_ids_Rule, ",");//去除尾部的,
                    if (B01_ids_Rule.Trim().Length > 0)
                    {
                        // Every entry must be an "a>b" pair, or index [1] throws and the catch
                        // below fails the import. Each pair is copied, then every child of its
                        // right side b is appended with its subtree. For example, "C>S" where S
                        // has children C and D yields "C>S,C>S,D>S," plus their descendants.
                        for (int i = 0; i < B01_ids_Rule.Split(',').Length; i++)
                        {
                            B01ParnetIDs += B01_ids_Rule.ToString().Split(',')[i].ToString().Split('>')[0] + ">" + B01_ids_Rule.ToString().Split(',')[i].ToString().Split('>')[1] + ",";
                            DataRow[] rowsChild = b01Agent.Tables[0].Select("dmparentcod='" + B01_ids_Rule.ToString().Split(',')[i].ToString().Split('>')[1] + "'");
                            if (rowsChild.Length > 0)
                            {
                                foreach (DataRow row in rowsChild)
                                {
                                    B01ParnetIDs += row["单位ID"].ToString() + ">" + B01_ids_Rule.ToString().Split(',')[i].ToString().Split('>')[1] + ",";
                                    GetInsertUnit(ref B01ParnetIDs, b01Agent.Tables[0], row["单位ID"].ToString());
                                }
                            }
                        }
                    }
                    #endregion
                    CommonsMethod.GetLastSignDelete(ref B01ParnetIDs, ",");
                    CommonsMethod.GetLastSignDelete(ref B01_ids_Rule, ",");
                    CommonsMethod.GetLastSignDelete(ref B01StrXml, ",");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the unit section, such as an unreadable XML file or a malformed
                // pair, ends the request here, before any package file has been rewritten.
                log.WriteLoge("出现异常在:" + ex.Message.ToString());
                form.Ctx.Put("AlertMessage", "导入失败!");
                form.Ctx.Put("FLAGEnd", "False");
                return mapping.FindForward("success");
            }
            #endregion
            #region 组织部门
            // D01StrXml lists departments already in table d01. D01StrDB lists "child>parent"
            // pairs for new ones.
            string D01StrXml = "";// 用于传入xml 
            string D01StrDB = "";//用于入库
            try
            {
                if (File.Exists(folderData + "\\" + "D01_Agent.xml"))
                {
                    DataSet d01Agent = new DataSet();
                    d01Agent.ReadXml(folderData + "\\" + "D01_Agent.xml", XmlReadMode.ReadSchema);
                    if (D01_ids.Trim().Length > 0)
                    {
                        for (int i = 0; i < D01_ids.Split(',').Length; i++)
                        {
                            // A selected department goes into D01StrXml only if d01 already has
                            // it. Unlike the unit section, a selected id absent from the database
                            // is left out of that list.
                            if (Convert.ToInt16(DataSource.ExecuteScalar("select count(*) from d01 where d00 ='" + EscapeSql(D01_ids.ToString().Split(',')[i]) + "'")) > 0)
                            {
                                D01StrXml += D01_ids.ToString().Split(',')[i] + ",";
                            }
                            DataRow[] rowsChild = d01Agent.Tables[0].Select("dmparentcod='" + D01_ids.ToString().Split(',')[i] + "'");
                            if (rowsChild.Length > 0)
                            {

                                foreach (DataRow row in rowsChild)
                                {
                                    // Existing children are added to D01StrXml and new ones are
                                    // recorded as "child>selected". Both then go through
                                    // GetUpdateOrgan, which keeps sorting their descendants the
                                    // same way.
                                    if (Convert.ToInt16(DataSource.ExecuteScalar("select count(*) from d01 where d00 ='" + EscapeSql(row["d00"].ToString()) + "'")) > 0)
                                    {
                                        D01StrXml += row["d00"].ToString() + ",";
                                        GetUpdateOrgan(ref D01StrXml, ref D01StrDB, d01Agent.Tables[0], row["d00"].ToString());
                                    }
                                    else
                                    {
                                        D01StrDB += row["d00"].ToString() + ">" + D01_ids.ToString().Split(',')[i] + ",";
                                        GetUpdateOrgan(ref D01StrXml, ref D01StrDB, d01Agent.Tables[0], row["d00"].ToString());
                                    }
                                }
                            }
                        }

                    }
                    #region 性质单位
                    CommonsMethod.GetLastSignDelete(ref D01StrDB, ",");
                    // Department pairs are merged into the rule list as for units, but without a
                    // separate expansion pass. D01_ids_Rule itself becomes the pair list written
                    // into D01.xml.
                    if (D01_ids_Rule.Trim().Length > 0)
                    {
                        D01_ids_Rule = D01_ids_Rule + "," + D01StrDB;

                    }
                    else
                    {
                        D01_ids_Rule = D01StrDB;
                    }
                    CommonsMethod.GetLastSignDelete(ref D01_ids_Rule, ",");
                    #endregion
                    CommonsMethod.GetLastSignDelete(ref D01_ids_Rule, ",");
                    CommonsMethod.GetLastSignDelete(ref D01StrXml, ",");
                }
            }
            catch (Exception ex)
            {
                log.WriteLoge("出现异常在:" + ex.Message.ToString());
                form.Ctx.Put("AlertMessage", "导入失败!");
                form.Ctx.Put("FLAGEnd", "False");
                return mapping.FindForward("success");
            }


            #endregion

            try
            {
                // The three department lists are joined with ","; an empty one leaves an empty
                // entry such as "a,,b>c".
                D01.SetImportIDs(D01_ids + "," + D01StrXml + "," + D01_ids_Rule);//导入的组织，导入记录按其统计
                // System "2000" with PersonSingle not "1" selects the engine-driven import, and
                // the same test is repeated further down. This branch writes the expanded
                // B01ParnetIDs into the unit file, leaves A01_Agent.xml untouched, and a false
                // result from an Update_* call does not stop the flow.
                if (InputDataSystem == "2000" && PersonSingle != "1")
                {
                    Update_B01XML(B01ParnetIDs, Forlder);
                    Update_D01XML(D01_ids_Rule, Forlder);
                    //新增完全反补单位，组织部门数据 
                    CheckAgent checkAgent = new CheckAgent(folderData);
                    if (!checkAgent.ToXMLWithOutPerson())
                    {
                        // A false result ends the request without putting AlertMessage or FLAGEnd
                        // into the context.
                        log.WriteLoge("出现错误在反补阶段");
                        return mapping.FindForward("success");
                    }
                }
                else
                {
                    // Only this branch rewrites A01_Agent.xml, applying the department and duty
                    // each person code was given in bjxa0112Str.
                    Update_A01_aAgent(bjxa0112Str, Forlder);//更新人员的指定组织部门

                    // Here the unit file receives B01_ids_Rule, the client pairs plus the new-unit
                    // pairs, rather than the expanded B01ParnetIDs.
                    Update_B01XML(B01_ids_Rule, Forlder);
                    Update_D01XML(D01_ids_Rule, Forlder);
                    //新增完全反补单位，组织部门数据 
                    CheckAgent checkAgent = new CheckAgent(folderData);
                    if (!checkAgent.ToXML())
                    {
                        log.WriteLoge("出现错误在反补阶段");
                        return mapping.FindForward("success");
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors in the rewrite and check stage, including a malformed bjxa0112Str entry
                // thrown from Update_A01_aAgent, are logged only; no alert is placed in the
                // context.
                log.WriteLoge("出现错误在反补阶段" + ex.Message);
                return mapping.FindForward("success");
            }



            if (InputDataSystem == "2000" && PersonSingle != "1")
            {
                try
                {
                    // The engine receives the raw person lists, the unit and department lists
                    // built above, the package folder, system code 2000 and the shared log. Its
                    // resulting state is copied key by key into form.Ctx for the view.
                    ImportEngine engine = new ImportEngine(A01_ids, B01StrXml, D01StrXml, A01_ids_Rule, B01_ids_Rule, D01_ids_Rule, A_ids, B_ids, D_ids, "", folderData
                        , 2000, 1,
                        "", "", log);
                    form.Ctx.Put("Index", engine.Index.ToString());
                    form.Ctx.Put("AlertMessage", engine.AlertMessage.ToString());
                    form.Ctx.Put("FLAGSuccess", engine.FLAGSuccess.ToString());
                    form.Ctx.Put("FLAGEnd", engine.FLAGEnd.ToString());
                    form.Ctx.Put("OrganForPerson", engine.OrganForPerson.ToString());

                    form.Ctx.Put("D_ids", engine.D_ids.ToString());
                    form.Ctx.Put("D01_ids", engine.D01_ids.ToString());
                    form.Ctx.Put("D01_ids_Rule", engine.D01_ids_Rule.ToString());

                    form.Ctx.Put("A_ids", engine.A_ids.ToString());
                    form.Ctx.Put("A01_ids", engine.A01_ids.ToString());
                    form.Ctx.Put("A01_ids_Rule", engine.A01_ids_Rule.ToString());

                    form.Ctx.Put("B_ids", engine.B_ids.ToString());
                    form.Ctx.Put("B01_ids", engine.B01_ids.ToString());
                    form.Ctx.Put("B01_ids_Rule", engine.B01_ids_Rule.ToString());
                    form.Ctx.Put("logFileName", engine.Log.FFileName);
                    form.Ctx.Put("ForlderPath", engine.ForlderPath.ToString());

                    Hashtable ht = new Hashtable();
                    // An empty Hashtable is always placed under "ht" on this path.
                    form.Ctx.Put("ht", ht);
                }
                catch (Exception ex)
                {
                    log.WriteLoge("出现异常在:" + ex.Message.ToString());
                    form.Ctx.Put("AlertMessage", "导入失败!");
                    form.Ctx.Put("FLAGEnd", "False");
                    return mapping.FindForward("success");
                }
            }
            else
            {
                try
                {
                    // A blank dataRule yields a null rule table, which is passed on unchanged.
                    DataTable rule = GetRuleTable(dataRule);

                    // This path passes the client's unit and department selections rather than
                    // B01StrXml and D01StrXml. B01_ids_Rule and D01_ids_Rule do carry the pairs
                    // appended above.
                    bool flagTrans = ImportEngine.ImportOutOfSystem(folderData, rule, A_ids, A01_ids, A01_ids_Rule, log, B01_ids, B01_ids_Rule, D01_ids, D01_ids_Rule);

                    // The boolean from ImportOutOfSystem alone decides the message; an exception
                    // is treated as failure below.
                    if (flagTrans)
                    {
                        form.Ctx.Put("AlertMessage", "导入成功!");
                        form.Ctx.Put("FLAGEnd", "True");
                    }
                    else
                    {
                        form.Ctx.Put("AlertMessage", "导入失败!");
                        form.Ctx.Put("FLAGEnd", "False");
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLoge("出现异常在:" + ex.Message.ToString());
                    form.Ctx.Put("AlertMessage", "导入失败!");
                    form.Ctx.Put("FLAGEnd", "False");
                }

            }
            return mapping.FindForward("success");
        }
        #region 查Proc
        /// <summary>
        /// 通过Table对应存储过程
        /// </summary>
        /// <param name="A_ids"></param>
        /// <returns></returns>
        public string[] Get_Proc(string A_ids)
        {
            // Looks up stored-procedure names for comma-separated table codes. It reads every
            // ProduceID registered for SystemID 2000, then queries s_ProduceList once per table
            // per ProduceID, so "T1,T2" with three ids runs six queries.
            string[] str = A_ids.Split(',');
            DataTable dt = new DataTable();
            string sql = "select ProduceID from JB_SystemID_ProduceList_R where SystemID = 2000";
            try
            {
                dt = DataSource.ExecuteQuery(sql);
            }
            catch { }
            // If the first query threw, dt is still the empty table created above, so produceId
            // has length zero and no name queries run.
            string[] produceId = new string[dt.Rows.Count];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    produceId[i] = dt.Rows[i]["ProduceID"].ToString();
                }
            }
            DataSet ds = new DataSet();
            try
            {
                if (str.Length > 0 && produceId.Length > 0)
                {
                    for (int i = 0; i < str.Length; i++)
                    {
                        for (int j = 0; j < produceId.Length; j++)
                        {
                            string sql2 = "select PName from s_ProduceList where ProduceID = '" + EscapeSql(produceId[j]) + "' and TblName = '" + EscapeSql(str[i]) + "'";
                            // Each result table is merged into ds, and the names are read from
                            // ds.Tables[0] only. Failures in this loop are swallowed, keeping
                            // whatever was merged so far.
                            ds.Merge(DataSource.ExecuteQuery(sql2));
                        }
                    }
                }
            }
            catch { }
            // The result is sized to the merged rows; with no rows the method returns an empty
            // array, never null.
            string[] Mag = new string[ds.Tables.Count > 0 ? ds.Tables[0].Rows.Count : 0];
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        Mag[i] = ds.Tables[0].Rows[i]["PName"].ToString();
                    }
                }
            }
            return Mag;
        }
        #endregion
        #region 信息指定接口函数
        /// <summary>
        /// 更新人员的指定组织部门和职务
        /// </summary>
        /// <param name="byInfo"></param>
        /// <param name="fordername"></param>
        /// <returns></returns>
        public bool Update_A01_aAgent(string byInfo, string fordername)
        {

            // Rewrites A01_Agent.xml in place, setting bjxa0112 and bjxa0111 on person rows by
            // code. It returns false if the folder escapes the import root or the file cannot be
            // read or written.
            string folderData = Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            if (!IsUnderFolder(folderData, folderData + "\\" + fordername))
            {
                return false;
            }
            DataSet d = new DataSet();

            try
            {
                d.ReadXml(folderData + "\\" + fordername + "\\A01_Agent.xml", XmlReadMode.ReadSchema);
            }
            catch { return false; }
            string[] newInfo = null;
            if (byInfo != "" || byInfo != null)
            {
                // Example: "BJXA0112Value_c1=g1=d1,c2==d2" gives entries "c1=g1=d1" and "c2==d2".
                // The second sets bjxa0112 to Guid.Empty and bjxa0111 to "d2". An entry with fewer
                // than three parts throws, and the exception propagates to the caller.
                string info = byInfo.Replace("BJXA0112Value_", "");//编码=组织部门ID=职务信息|编码=组织部门ID=职务信息|编码2=组织部门ID2=职务信息
                newInfo = info.Split(',');
            }
            if (d.Tables.Count > 0)
            {
                if (d.Tables[0].Rows.Count > 0)
                {
                    // The outer loop runs over entries and the inner loop over rows. break stops
                    // at the first row whose 编码 matches, so only one row per code changes.
                    for (int k = 0; k < newInfo.Length; k++)
                    {
                        string[] newInfoStr = newInfo[k].Split('=');
                        for (int i = 0; i < d.Tables[0].Rows.Count; i++)
                        {

                            if (newInfoStr[0] == d.Tables[0].Rows[i]["编码"].ToString())
                            {

                                if (newInfoStr[1].Trim().Length == 0)
                                {
                                    d.Tables[0].Rows[i]["bjxa0112"] = Guid.Empty;
                                }
                                else
                                {
                                    d.Tables[0].Rows[i]["bjxa0112"] = newInfoStr[1];
                                }
                                d.Tables[0].Rows[i]["bjxa0111"] = newInfoStr[2];
                                break;
                            }
                        }
                    }

                }
            }
            try
            {

                // Writing with the schema lets later ReadSchema reads restore the same column
                // types.
                d.WriteXml(folderData + "\\" + fordername + "\\A01_Agent.xml", XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 更新B01下单位的ID添加隶属单位代码
        /// </summary>
        /// <param name="InsertStr"></param>
        /// <param name="fordername"></param>
        /// <returns></returns>
        public bool Update_B01XML(string InsertStr, string fordername)
        {
            // Applies "unitID>parentCode" pairs to B01_Agent.xml by setting 隶属单位代码 on the first
            // row whose 单位ID matches. A blank parent part writes Guid.Empty. A missing file counts
            // as success, and any exception returns false.
            string folderData = Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            if (!IsUnderFolder(folderData, folderData + "\\" + fordername))
            {
                return false;
            }
            DataSet d = new DataSet();

            try
            {
                if (File.Exists(folderData + "\\" + fordername + "\\B01_Agent.xml"))
                {
                    d.ReadXml(folderData + "\\" + fordername + "\\B01_Agent.xml", XmlReadMode.ReadSchema);
                    string[] newInfo = null;

                    if (InsertStr.Length > 0)
                    {
                        newInfo = InsertStr.Split(',');
                    }
                    if (d.Tables.Count > 0)
                    {
                        if (d.Tables[0].Rows.Count > 0)
                        {
                            for (int k = 0; k < newInfo.Length; k++)
                            {
                                // Entries without '>' fail at index [1]; the catch then returns
                                // false and the file is not written.
                                string[] newInfoStr = newInfo[k].Split('>');
                                for (int i = 0; i < d.Tables[0].Rows.Count; i++)
                                {

                                    if (newInfoStr[0] == d.Tables[0].Rows[i]["单位ID"].ToString())
                                    {

                                        if (newInfoStr[1].Trim().Length == 0)
                                        {
                                            d.Tables[0].Rows[i]["隶属单位代码"] = new Guid("00000000-0000-0000-0000-000000000000");
                                        }
                                        else
                                        {
                                            d.Tables[0].Rows[i]["隶属单位代码"] = newInfoStr[1];
                                        }
                                        break;
                                    }
                                    d.Tables[0].Rows[i]["党管单位标示"] = "1";
                                }
                            }
                        }
                    }
                    d.WriteXml(folderData + "\\" + fordername + "\\B01_Agent.xml", XmlWriteMode.WriteSchema);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 更新D01的D0127
        /// </summary>
        /// <param name="InsertStr"></param>
        /// <param name="fordername"></param>
        /// <returns></returns>
        public bool Update_D01XML(string InsertStr, string fordername)
        {
            // Works like Update_B01XML, but on D01.xml (not D01_Agent.xml), matching column D00
            // and setting D0127. A blank parent part writes Guid.Empty.
            string folderData = Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            if (!IsUnderFolder(folderData, folderData + "\\" + fordername))
            {
                return false;
            }
            DataSet d = new DataSet();

            try
            {
                if (File.Exists(folderData + "\\" + fordername + "\\D01.xml"))
                {
                    d.ReadXml(folderData + "\\" + fordername + "\\D01.xml", XmlReadMode.ReadSchema);
                    string[] newInfo = null;

                    if (InsertStr.Length > 0)
                    {
                        newInfo = InsertStr.Split(',');
                    }
                    if (d.Tables.Count > 0)
                    {
                        if (d.Tables[0].Rows.Count > 0)
                        {
                            for (int k = 0; k < newInfo.Length; k++)
                            {
                                string[] newInfoStr = newInfo[k].Split('>');
                                for (int i = 0; i < d.Tables[0].Rows.Count; i++)
                                {

                                    if (newInfoStr[0] == d.Tables[0].Rows[i]["D00"].ToString())
                                    {

                                        if (newInfoStr[1].Trim().Length == 0)
                                        {
                                            d.Tables[0].Rows[i]["D0127"] = new Guid("00000000-0000-0000-0000-000000000000");
                                        }
                                        else
                                        {
                                            d.Tables[0].Rows[i]["D0127"] = newInfoStr[1];
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    d.WriteXml(folderData + "\\" + fordername + "\\D01.xml", XmlWriteMode.WriteSchema);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 数据处理规则

        /// <summary>
        /// Turns comma-separated "tblcod=fldcod=flag=defined" entries into a four-column string
        /// table named Rule. For example, "t=f=1=v,t=g=0=" gives rows (t,f,1,v) and (t,g,0,""). An
        /// entry with fewer than four parts throws, and blank input returns null.
        /// </summary>
        private DataTable GetRuleTable(string rule)
        {
            if (rule.Trim().Length == 0)
            {
                return null;
            }
            string[] ruleArr = rule.Split(',');

            //表名：Rule
            DataTable table = new DataTable("Rule");

            //1）表代码：tblcod
            DataColumn DataColumn = new DataColumn("tblcod", typeof(string));
            table.Columns.Add(DataColumn);

            //2）字段代码：fldcod
            DataColumn = new DataColumn("fldcod", typeof(string));
            table.Columns.Add(DataColumn);

            //3）确认标识：flag
            DataColumn = new DataColumn("flag", typeof(string));
            table.Columns.Add(DataColumn);

            //4）默认值：defined 
            DataColumn = new DataColumn("defined", typeof(string));
            table.Columns.Add(DataColumn);

            for (int i = 0; i < ruleArr.Length; i++)
            {
                string[] ruleItem = ruleArr[i].Split('=');
                DataRow row = table.NewRow();
                row[0] = ruleItem[0];
                row[1] = ruleItem[1];
                row[2] = ruleItem[2];
                row[3] = ruleItem[3];
                table.Rows.Add(row);
            }
            return table;
        }
        #endregion
        #region 拼组单位组织部门表ID
        /// <summary>
        /// Accumulates HTML messages separated by &lt;br /&gt;; Execute only appends to it.
        /// </summary>
        private string Mag = "";  //记录提示信息
        /// <summary>
        /// One writer per action instance; Execute renames its file before the first write.
        /// </summary>
        WriteLog log = new WriteLog("数据导入"); //写入LOG日志
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling single quotes keeps a value inside a quoted SQL literal, so "a'b" becomes
            // "a''b"; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        /// <param name="baseFolder"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsUnderFolder(string baseFolder, string path)
        {
            try
            {
                // Adding the separator after trimming stops a sibling such as "DataImportX" from
                // passing a prefix test against "DataImport". The comparison ignores case, and any
                // path error, such as illegal characters, returns false.
                string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 递归传递单位上级ID
        /// </summary>
        /// <param name="insertUnit"></param>
        /// <param name="dt"></param>
        /// <param name="parentid"></param>
        private void GetInsertUnit(ref string insertUnit, DataTable dt, string parentid)
        {
            // Appends "child>parent," for every descendant of parentid in the unit table, depth
            // first. For example, P→C→G gives "C>P,G>C,".
            DataRow[] rows = dt.Select("dmparentcod='" + parentid + "'");
            if (rows.Length > 0)
            {

                foreach (DataRow row in rows)
                {
                    insertUnit += row["单位ID"].ToString() + ">" + parentid + ",";
                    GetInsertUnit(ref insertUnit, dt, row["单位ID"].ToString());
                }
            }
        }
        /// <summary>
        /// 递归传递单位上级ID
        /// </summary>
        /// <param name="insertOrgan"></param>
        /// <param name="dt"></param>
        /// <param name="parentid"></param>
        private void GetInsertOrgan(ref string insertOrgan, DataTable dt, string parentid)
        {
            // Same walk as GetInsertUnit, but over column D00 of a department table, producing
            // "child>parent," pairs.
            DataRow[] rows = dt.Select("dmparentcod='" + parentid + "'");
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    insertOrgan += row["D00"].ToString() + ">" + parentid + ",";
                    GetInsertOrgan(ref insertOrgan, dt, row["D00"].ToString());
                }
            }
        }
        /// <summary>
        /// 获取需要单位更新和接入的表
        /// </summary>
        /// <param name="UpdateUnit"></param>
        /// <param name="UnitThenInsert"></param>
        /// <param name="dt"></param>
        /// <param name="parentid"></param>
        private void GetUpdateUnit(ref string UpdateUnit, ref string UnitThenInsert, DataTable dt, string parentid)
        {
            // Adds parentid to UpdateUnit, then looks at each child in the agent table. A child
            // that b01 already has is recursed into. A child that b01 lacks is recorded as
            // "child>parent" and not descended into. Example: P with existing child C and new
            // child N gives "P,C," and "N>P,".
            UpdateUnit += parentid + ",";
            DataRow[] rows = dt.Select("dmparentcod='" + parentid + "'");
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    if (Convert.ToInt16(DataSource.ExecuteScalar("select count(*) from b01 where b00 ='" + EscapeSql(row["单位ID"].ToString()) + "'")) > 0)
                    {
                        GetUpdateUnit(ref UpdateUnit, ref UnitThenInsert, dt, row["单位ID"].ToString());
                    }
                    else
                    {
                        //需要接入的单位
                        UnitThenInsert += row["单位ID"].ToString() + ">" + parentid + ",";
                    }
                }
            }
        }
        private void GetUpdateUnit(ref string UpdateUnit, ref string UnitThenInsert, DataTable dt, string parentid, bool flagShare)
        {
            // flagShare true skips adding parentid to UpdateUnit but still walks its children.
            // Each child's own flag comes from whether its b01 row has BJXB0199 "1". New children
            // are recorded as pairs without their subtrees.
            if (!flagShare)
            {
                UpdateUnit += parentid + ",";
            }
            DataRow[] rows = dt.Select("dmparentcod='" + parentid + "'");
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    DataTable dt2 = DataSource.ExecuteQuery("select * from b01 where b00 ='" + EscapeSql(row["单位ID"].ToString()) + "'");
                    if (dt2.Rows.Count > 0)
                    {
                        if (dt2.Rows[0]["BJXB0199"].ToString() == "1")
                        {
                            GetUpdateUnit(ref UpdateUnit, ref UnitThenInsert, dt, row["单位ID"].ToString(), true);
                        }
                        else
                        {
                            GetUpdateUnit(ref UpdateUnit, ref UnitThenInsert, dt, row["单位ID"].ToString(), false);
                        }
                    }
                    else
                    {
                        //需要接入的单位
                        UnitThenInsert += row["单位ID"].ToString() + ">" + parentid + ",";
                    }
                }
            }
        }
        /// <summary>
        /// 获取需要组织部门更新和接入的表
        /// </summary>
        /// <param name="UpdateOrgan"></param>
        /// <param name="OrganThenInsert"></param>
        /// <param name="dt"></param>
        /// <param name="parentid"></param>
        private void GetUpdateOrgan(ref string UpdateOrgan, ref string OrganThenInsert, DataTable dt, string parentid)
        {
            // Unlike the unit walkers, parentid itself is not appended. Each child goes to
            // UpdateOrgan if d01 has it, or to OrganThenInsert as "child>parent", and recursion
            // continues under both. Example: P with new child N whose child E exists gives "N>P,"
            // and "E,".
            DataRow[] rows = dt.Select("dmparentcod='" + parentid + "'");
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    if (Convert.ToInt16(DataSource.ExecuteScalar("select count(*) from d01 where d00 ='" + EscapeSql(row["D00"].ToString()) + "'")) > 0)
                    {
                        UpdateOrgan += row["D00"].ToString() + ",";
                        GetUpdateOrgan(ref UpdateOrgan, ref OrganThenInsert, dt, row["D00"].ToString());
                    }
                    else
                    {
                        //需要接入的单位
                        OrganThenInsert += row["D00"].ToString() + ">" + parentid + ",";
                        GetUpdateOrgan(ref UpdateOrgan, ref OrganThenInsert, dt, row["D00"].ToString());
                    }
                }
            }
        }

        #endregion
    }
}
