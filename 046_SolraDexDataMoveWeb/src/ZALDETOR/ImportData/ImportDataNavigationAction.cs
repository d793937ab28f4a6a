/*
 * Import actions for a person data package unpacked under the DataImport folder.
 * ImportDataNavigationAction2 converts each row's A1201 text in the session's person XML into zb01
 * codes, saves the file back and keeps only A00 values already in A01. It then checks A12 for a
 * record in the same month and forwards to the normal page or, when codes fail to convert, to the
 * dmcod page. ImportShowWindow and ImportShowWindow2 each run one ImportEngine step from posted
 * state and put its state back into the template context. At Index 2, ImportShowWindow also writes
 * the posted people's link rows from the package's relation XML files.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class ImportDataNavigationAction2 : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Both session values must already be set; a missing one makes ToString throw before
            // anything is read.
            string path = HttpContext.Current.Session["FilePathname"].ToString();
            string filename = HttpContext.Current.Session["FileName"].ToString();
            // The session folder may use forward slashes, so they are turned into backslashes to
            // join with the backslash-separated import root.
            path = path.Replace("/", "\\");
            string str = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            if (path != null && path != "")
            {
                str = str + path;
            }

            DataSet ds = new DataSet();
            // Auto lets ReadXml use an inline schema or infer one. The first table is treated as
            // the person table and must exist.
            ds.ReadXml(str + "\\" + filename, System.Data.XmlReadMode.Auto);
            DataTable dtperson = ds.Tables[0];
            // BJXA1201 collects the converted codes that checkA1201 writes for each row, so it is
            // added when the file lacks it.
            if (!dtperson.Columns.Contains("BJXA1201"))
                dtperson.Columns.Add("BJXA1201", typeof(string));
            #region 验证人表代码值
            string a00s = "";
            string a00s_err = ""; 
            string a1201_err = "";
            // When A00 exists, every row must also have an A1201 column, and rows with a non-empty
            // A1201 must have BJXA1212, or the column indexer throws.
            if (dtperson.Columns.Contains("A00"))
            {
                for (int i = 0; i < dtperson.Rows.Count; i++)
                {
                    string strA00 = dtperson.Rows[i]["A00"].ToString();
                    string strA1201 = dtperson.Rows[i]["A1201"].ToString().Replace("\r\n", "").Replace(" ","");
                    
                    // Builds a00s as a comma-separated list of A00 values, skipping any value
                    // already found inside the list text.
                    if (a00s.IndexOf(strA00) < 0)
                    {
                        a00s = a00s == "" ? strA00 : a00s + "," + strA00;
                    }
                    if (strA1201 != "")
                    {
                        // The cleaned A1201 and BJXA1212 are written back, so the saved XML holds
                        // them without line breaks or spaces.
                        dtperson.Rows[i]["A1201"] = dtperson.Rows[i]["A1201"].ToString().Replace("\r\n", "").Replace(" ", ""); 
                        dtperson.Rows[i]["BJXA1212"] = dtperson.Rows[i]["BJXA1212"].ToString().Replace("\r\n", "").Replace(" ", ""); 
                        // A failed conversion records the person in a00s_err and the cleaned code
                        // text in a1201_err. a1201_err uses | as its separator because each entry
                        // may itself contain commas.
                        if (!checkA1201(strA1201, ref dtperson, i))
                        {
                            a00s_err = a00s_err == "" ? strA00 : a00s_err + "," + strA00;
                            a1201_err = a1201_err == "" ? strA1201 : a1201_err + "|" + strA1201;
                        }
                    }
                }
            }
            #endregion
           
            //保存修改后的值到XML
            dtperson.WriteXml(str + "\\" + filename, XmlWriteMode.WriteSchema); 
            #region 判断在人员库中是否存在此a00

            // checkA00s narrows a00s to the people already in A01. When none are there, isover is
            // set and the remaining checks are skipped.
            if (!checkA00s(ref a00s))
            {
                form.Ctx.Put("isover",true);
                return mapping.FindForward("success");
            }
            #endregion
            bool isfg = false;
            if (dtperson.Columns.Contains("A1237"))
            {
                // Uses only the first row's A00 and A1237. A month datediff of 0 finds an A12
                // record in the same calendar month, and that sets isfg.
                string a12sql = "select * from a12 where a00='" + dtperson.Rows[0]["a00"].ToString().Replace("'", "''") + "' and datediff(month,a1237,'" + Convert.ToDateTime(dtperson.Rows[0]["a1237"].ToString())+"')=0 ";
                DataTable dt = DataSource.ExecuteQuery(a12sql);
                DateTime now= Convert.ToDateTime(dtperson.Rows[0]["a1237"].ToString());
                // a12_A1237 joins year and month with no zero padding, so month 3 gives the year
                // followed by 3, and month 11 gives the year followed by 11.
                string a1237 = now.Year + "年" + now.Month + "月";
                string a12_A1237 = now.Year + "" + now.Month;
                if (dt.Rows.Count > 0)
                    isfg = true;
                BuildXmlFile mybf = new BuildXmlFile("A12", str);
                BuildXmlFile mybf2 = new BuildXmlFile("A12", dtperson, str);
        

                form.Ctx.Put("a1237",a1237);
                form.Ctx.Put("a12_A1237", a12_A1237);
                form.Ctx.Put("a_ids", "A12");
                form.Ctx.Put("isfg", isfg);
                // a01_ids is the list already narrowed by checkA00s, not every A00 in the file.
                form.Ctx.Put("a01_ids", a00s);
            }
            //存在代码值转换不了就去维护
            if (a00s_err != "")
            {
                // Only failing people who already exist in A01 send the user to code maintenance.
                // If none of them do, the normal page is shown.
                if (checkA00s(ref a00s_err))
                {
                    dtperson.Columns.Add("a0101", typeof(string));
                    for (int i = 0; i < dtperson.Rows.Count; i++)
                    {
                        // Each person's name is fetched from A01 with one query per row; a person
                        // not in A01 gets an empty string.
                        dtperson.Rows[i]["a0101"] = Convert.ToString(SolraDex.DataMove.Data.DataSource.ExecuteScalar("select a0101 from a01 where a00 ='" + dtperson.Rows[i]["A00"].ToString().Replace("'", "''") + "'"));
                    }
                    // The filter tests A00 against the failing people and A1201 against the
                    // failing code texts separately, turning each list into a quoted IN list. The
                    // cleaned A1201 values saved above match the cleaned text held in a1201_err.
                    DataRow[] a00_err_dr = dtperson.Select(" a00 in ('" + a00s_err.Replace(",", "','") + "') and a1201 in ('" + a1201_err.Replace("|", "','") + "')");


                    form.Ctx.Put("persondt", dtperson);

                    form.Ctx.Put("persondr", a00_err_dr);

                    return mapping.FindForward("dmcod");
                }
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 检查a00是否已存在于人员库中，并保留已存在的a00
        /// </summary>
        private bool checkA00s(ref string a00s)
        {
            bool result = false;

            // Quotes are doubled before each comma becomes ',', so a list a,b turns into
            // IN('a','b').
            string ck_sql = "select  a00 from a01 where a00 in('" + a00s.Replace("'", "''").Replace(",", "','") + "')";
            DataTable ck_dt = DataSource.ExecuteQuery(ck_sql);
            // Example: with p1,p2,p3 and only p1 and p3 in A01, a00s becomes p1,p3 and true is
            // returned. With no matches, a00s is left unchanged and false is returned.
            if (ck_dt.Rows.Count > 0)
            {
                a00s = "";
                for (int i = 0; i < ck_dt.Rows.Count; i++)
                {
                    string a00 = ck_dt.Rows[i]["A00"].ToString();
                    a00s = a00s == "" ? a00 : a00s + "," + a00;
                }

                result = true;
            }
            return result;
        }

        /// <summary>
        /// Converts each comma-separated entry of a1201 to a zb01 dmcod, matching on dmcpt, inpabr,
        /// dmabr1 or dmabr2 and using the first returned row, and appends the codes to row j's
        /// BJXA1201. It returns false at the first entry with no match and keeps codes already
        /// appended for earlier entries. For example, X,Y where only X maps to 01 leaves BJXA1201
        /// as 01 and returns false.
        /// </summary>
        private bool checkA1201(string a1201, ref DataTable dd,int j)
        {
            bool result = true;
            if (a1201.Length > 0)
            {
                string[] s1201 = a1201.Split(',');
                for (int i = 0; i < s1201.Length; i++)
                {
                    string code = s1201[i].ToString().Replace("'", "''");
                    string ck_sql = "select dmcod from zb01 where dmcpt ='" + code + "' or inpabr ='" + code + "' or dmabr1 ='" + code + "' or dmabr2 ='" + code + "'";
                    DataTable ck_dt = DataSource.ExecuteQuery(ck_sql);
                    if (ck_dt.Rows.Count > 0)
                    {
                        // Any existing BJXA1201 text is kept after its line breaks and spaces are
                        // removed, and the new code is added after a comma.
                        dd.Rows[j]["BJXA1201"] = dd.Rows[j]["BJXA1201"].ToString().Replace("\r\n", "").Replace(" ", "") == "" ? ck_dt.Rows[0]["dmcod"].ToString() : dd.Rows[j]["BJXA1201"].ToString().Replace("\r\n", "").Replace(" ", "") + "," + ck_dt.Rows[0]["dmcod"].ToString();
                    }
                    else
                        return false;
                }
            }
            return result;
        }
    }


    /// <summary>
    /// Runs one ImportEngine step for the posted Index and puts the engine's resulting state into
    /// the template context.
    /// </summary>
    class ImportShowWindow : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Convert.ToInt16 turns a missing Index into 0 and throws on text that is not a number
            // or does not fit a short.
            int Index = Convert.ToInt16(request["Index"]);
            string AlertMessage = request["AlertMessage"];
            string OrganForPerson = request["OrganForPerson"];
            string D_ids = request["D_ids"];
            string D01_ids = request["D01_ids"];
            string D01_ids_Rule = request["D01_ids_Rule"];
            string A_ids = request["A_ids"];
            string A01_ids = request["A01_ids"];
            string A01_ids_Rule = request["A01_ids_Rule"];

            string B_ids = request["B_ids"];
            string B01_ids = request["B01_ids"];
            string B01_ids_Rule = request["B01_ids_Rule"];

            string ForlderPath = request["ForlderPath"];

            string havegk = request["havegk"];
            string haveglcs = request["haveglcs"];
            string havegbsf = request["havegbsf"];
            
            // ForlderPath must resolve under the DataImport folder; otherwise CheckImportFolder
            // throws before any log or engine is created.
            ForlderPath = CheckImportFolder(ForlderPath);

            string logFileName = request["logFileName"];

            SolraDex.DataMove.Data.WriteLog wl = new SolraDex.DataMove.Data.WriteLog(logFileName, "开始另一次事务转换");

            // The engine is built before the link rows below are written. Its properties, not the
            // posted values, are what the page receives.
            SolraDex.DataMove.Data.ImportEngine IE = new SolraDex.DataMove.Data.ImportEngine(A01_ids, B01_ids, null, A01_ids_Rule, B01_ids_Rule, D01_ids_Rule, A_ids, B_ids, D_ids, "", ForlderPath, 1011, Index, havegk, haveglcs, havegbsf, wl);

            if (Index == 2 && !string.IsNullOrEmpty(A01_ids)) // persons only inserted (A01_ids_Rule) get their links in stage 3
            {
                #region 增加后续登记生活小组 和 管理关系
                // JoinDanPie turns the posted A00 list into Convert(...,'System.Guid') terms, so
                // the DataTable filters below compare A00 as GUID values.
                string personids = JoinDanPie(A01_ids);

                DataSet ds = new DataSet();
                ds.ReadXml(ForlderPath + @"/A01_JB01_R.xml");

                DataTable dt = ds.Tables[0];

                DataRow[] drs = dt.Select("A00 in (" + personids + ")");

                string sqlForJB01 = " ";

                // Each selected row becomes an IF NOT EXISTS insert, so a link with the same A00,
                // NodeID and Dmcod is not added again. All statements are sent to the database as
                // one batch.
                for (int i = 0; i < drs.Length; i++)
                {
                    string sqlR = " IF NOT EXISTS (SELECT * FROM a01_jb01_r WHERE a00 = '{0}' AND NodeID = '{1}' AND Dmcod = '{2}') BEGIN INSERT INTO dbo.A01_JB01_R (RID,A00,Dmcod,NodeID ) VALUES ( NEWID(),'{0}','{2}','{1}' ) END ";

                    sqlR = string.Format(sqlR, drs[i]["A00"].ToString().Replace("'", "''"), drs[i]["NodeID"].ToString().Replace("'", "''"), drs[i]["Dmcod"].ToString().Replace("'", "''"));

                    sqlForJB01 += sqlR;
                }

                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery(sqlForJB01);

                //执行生活小组更新




                ds = new DataSet();
                ds.ReadXml(ForlderPath + @"/A01_JB03_R.xml");

                DataTable dt1 = ds.Tables[0];

                DataRow[] drs1 = dt1.Select("A00 in (" + personids + ")");

                string sqlForJB03 = " ";

                // The JB03 links follow the same insert-if-missing pattern as the JB01 links.
                for (int i = 0; i < drs1.Length; i++)
                {
                    string sqlR = " IF NOT EXISTS (SELECT * FROM a01_jb03_r WHERE a00 = '{0}' AND NodeID = '{1}' AND Dmcod = '{2}') BEGIN INSERT INTO dbo.A01_JB03_R (RID,A00,Dmcod,NodeID ) VALUES ( NEWID(),'{0}','{2}','{1}' ) END ";

                    sqlR = string.Format(sqlR, drs1[i]["A00"].ToString().Replace("'", "''"), drs1[i]["NodeID"].ToString().Replace("'", "''"), drs1[i]["Dmcod"].ToString().Replace("'", "''"));

                    sqlForJB03 += sqlR;
                }

                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery(sqlForJB03);





                ds = new DataSet();
                ds.ReadXml(ForlderPath + @"/A01_Node_R.xml");

                DataTable dt2 = ds.Tables[0];

                DataRow[] drs2 = dt2.Select("A00 in (" + personids + ")");

                string sqlFora01Node = " ";

                // Node links are upserted instead: an existing A00 and NodeID pair has its PK
                // replaced; otherwise a new row is inserted.
                for (int i = 0; i < drs2.Length; i++)
                {
                    string sqlR = " IF EXISTS (SELECT * FROM a01_node_r WHERE a00 = '{0}' AND NodeID = '{1}' ) BEGIN UPDATE dbo.A01_Node_R SET pk = '{2}' WHERE a00 = '{0}' AND NodeID = '{1}' END ELSE BEGIN INSERT INTO dbo.a01_node_r (A00,NodeID,PK ) VALUES ( '{0}','{1}','{2}' ) END ";

                    sqlR = string.Format(sqlR, drs2[i]["A00"].ToString().Replace("'", "''"), drs2[i]["NodeID"].ToString().Replace("'", "''"), drs2[i]["PK"].ToString().Replace("'", "''"));

                    sqlFora01Node += sqlR;
                }

                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery(sqlFora01Node);

                #endregion
            }


            form.Ctx.Put("Index", IE.Index.ToString());
            // The posted message is HTML-encoded, and then only encoded <br> tags are restored as
            // real line breaks. The engine's message is appended as it is.
            form.Ctx.Put("AlertMessage", (HttpUtility.HtmlEncode(AlertMessage + "").Replace("&lt;br&gt;", "<br>") + "<br>" + IE.AlertMessage.ToString()));
            form.Ctx.Put("FLAGSuccess", IE.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", IE.FLAGEnd.ToString());
            form.Ctx.Put("OrganForPerson", IE.OrganForPerson.ToString());

            // The D lists are always cleared to null, while the A and B lists come from the
            // engine.
            form.Ctx.Put("D_ids", null);
            form.Ctx.Put("D01_ids", null);
            form.Ctx.Put("D01_ids_Rule",null);
            form.Ctx.Put("A_ids", IE.A_ids.ToString());
            form.Ctx.Put("A01_ids", IE.A01_ids.ToString());
            form.Ctx.Put("A01_ids_Rule", IE.A01_ids_Rule.ToString());

            form.Ctx.Put("B_ids", IE.B_ids.ToString());
            form.Ctx.Put("B01_ids", IE.B01_ids.ToString());
            form.Ctx.Put("B01_ids_Rule", IE.B01_ids_Rule.ToString());

            form.Ctx.Put("ForlderPath", IE.ForlderPath.ToString());
            form.Ctx.Put("havegk", IE.Havegk.ToString());
            form.Ctx.Put("haveglcs", IE.Haveglcs.ToString());
            form.Ctx.Put("havegbsf", IE.Havegbsf.ToString());
            form.Ctx.Put("logFileName", IE.Log.FFileName);
            form.Ctx.Put("LogZip", IE.LogZipPath);


            return mapping.FindForward("success");



        }
        /// <summary>
        /// 将人员信息集处理成可用于筛选的条件（Single quotation marks and Comma (Double quotation marks)）
        /// </summary>
        public string JoinDanPie(string s)
        {
            // Example: a,b becomes Convert('a','System.Guid'),Convert('b','System.Guid'), and an
            // empty string gives Convert('','System.Guid').
            s = s.Replace(",", "','System.Guid'),Convert('");
            s = "Convert('" + s + "','System.Guid')";

            return s;
        }

        /// <summary>
        /// 确认目录位于导入目录之下
        /// </summary>
        private static string CheckImportFolder(string folder)
        {
            // A null or empty folder passes through unchanged. Otherwise the folder is resolved
            // against the import root and must still start with it, so .. segments or an absolute
            // path elsewhere make it throw. The posted folder, not the resolved path, is returned.
            if (string.IsNullOrEmpty(folder))
                return folder;
            string baseDir = Path.GetFullPath(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
            string full = Path.GetFullPath(Path.Combine(baseDir, folder));
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("导入目录无效");
            return folder;
        }
    }

    /// <summary>
    /// Same step flow as ImportShowWindow without the Index 2 link writing, and with a12_A1237
    /// passed to the engine and put back into the context.
    /// </summary>
    class ImportShowWindow2 : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            int Index = Convert.ToInt16(request["Index"]);
            string AlertMessage = request["AlertMessage"];
            string OrganForPerson = request["OrganForPerson"];
            string D_ids = request["D_ids"];
            string D01_ids = request["D01_ids"];
            string D01_ids_Rule = request["D01_ids_Rule"];
            string A_ids = request["A_ids"];
            string A01_ids = request["A01_ids"];
            string A01_ids_Rule = request["A01_ids_Rule"];

            string B_ids = request["B_ids"];
            string B01_ids = request["B01_ids"];
            string B01_ids_Rule = request["B01_ids_Rule"];

            string ForlderPath = request["ForlderPath"];

            string havegk = request["havegk"];
            string haveglcs = request["haveglcs"];
            string havegbsf = request["havegbsf"];
            string a12_A1237 = request["a12_A1237"];

            ForlderPath = CheckImportFolder(ForlderPath);

            string logFileName = request["logFileName"];

            SolraDex.DataMove.Data.WriteLog wl = new SolraDex.DataMove.Data.WriteLog(logFileName, "开始另一次事务转换");

            SolraDex.DataMove.Data.ImportEngine IE = new SolraDex.DataMove.Data.ImportEngine(A01_ids, B01_ids, null, A01_ids_Rule, B01_ids_Rule, D01_ids_Rule, A_ids, B_ids, D_ids, "", ForlderPath, 1011, Index, havegk, haveglcs, havegbsf, wl, a12_A1237);

            form.Ctx.Put("Index", IE.Index.ToString());
            form.Ctx.Put("AlertMessage", (HttpUtility.HtmlEncode(AlertMessage + "").Replace("&lt;br&gt;", "<br>") + "<br>" + IE.AlertMessage.ToString()));
            form.Ctx.Put("FLAGSuccess", IE.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", IE.FLAGEnd.ToString());
            form.Ctx.Put("OrganForPerson", IE.OrganForPerson.ToString());

            form.Ctx.Put("D_ids", null);
            form.Ctx.Put("D01_ids", null);
            form.Ctx.Put("D01_ids_Rule", null);
            form.Ctx.Put("A_ids", IE.A_ids.ToString());
            form.Ctx.Put("A01_ids", IE.A01_ids.ToString());
            form.Ctx.Put("A01_ids_Rule", IE.A01_ids_Rule.ToString());

            form.Ctx.Put("B_ids", IE.B_ids.ToString());
            form.Ctx.Put("B01_ids", IE.B01_ids.ToString());
            form.Ctx.Put("B01_ids_Rule", IE.B01_ids_Rule.ToString());

            form.Ctx.Put("ForlderPath", IE.ForlderPath.ToString());
            form.Ctx.Put("havegk", IE.Havegk.ToString());
            form.Ctx.Put("haveglcs", IE.Haveglcs.ToString());
            form.Ctx.Put("havegbsf", IE.Havegbsf.ToString());
            form.Ctx.Put("logFileName", IE.Log.FFileName);
            form.Ctx.Put("LogZip", IE.LogZipPath);
            form.Ctx.Put("a12_A1237", IE.A12_A1237);


            return mapping.FindForward("success");



        }

        /// <summary>
        /// 确认目录位于导入目录之下
        /// </summary>
        private static string CheckImportFolder(string folder)
        {
            // Same check as in ImportShowWindow: a null or empty folder is returned as it is, and
            // anything that resolves outside the import root throws.
            if (string.IsNullOrEmpty(folder))
                return folder;
            string baseDir = Path.GetFullPath(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
            string full = Path.GetFullPath(Path.Combine(baseDir, folder));
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("导入目录无效");
            return folder;
        }

    }
}
