/*
 * Web actions for a data-export feature. Each Execute reads request parameters, works out what to
 * export, puts values for the view into form.Ctx and returns a named forward from the mapping.
 * ExportDanWeiAction turns the user's tree selections into a comma list of unit B00 values.
 * ExportDataNavigation and InfosWindowAction load info-set lists for the selection pages.
 * ExportDown builds a package with ExportFile in a tick-named folder under DataExport.
 * ExportDown4HB and ExportDownFromGBAll build a package the same way, then copy it into
 * DataImport, unpack it and pass it to FixXmlFile, ImportEngine and CheckAgent to set up an
 * import, with the tick string of the request naming every folder and path involved.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.DataMove.Web.ZALDETOR.ExportData
{
    /// <summary>
    /// Collects the B00 codes of units the user may export, minus the ones the user deselected and
    /// their direct children, and stores them comma-joined under B01_ids.
    /// </summary>
    class ExportDanWeiAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //功能集
            string GKStrs = request["GKStrs"] ?? "";
            //不导出干部单位
            String UnSelectDWStrs = request["UnSelectDWStrs"] ?? "";
            //不导出干部单位下面的子节点单位
            String UnSelectDwDmcodHaveChild = request["UnSelectDwDmcodHaveChild"] ?? "";
            // QuoteList turns each non-empty list into SQL literals, e.g. a, 'b' becomes 'a','b'.
            // Empty lists stay "" so the checks below can test for that.
            GKStrs = (GKStrs == "" ? GKStrs : QuoteList(GKStrs));
            UnSelectDWStrs = (UnSelectDWStrs == "" ? UnSelectDWStrs : QuoteList(UnSelectDWStrs));
            UnSelectDwDmcodHaveChild = (UnSelectDwDmcodHaveChild == "" ? UnSelectDwDmcodHaveChild : QuoteList(UnSelectDwDmcodHaveChild));
            //树的类型
            string treetype = request["TreeType"] ?? "";
            //单位树权限
            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            string newb00 = string.Empty;
            //得到用户的单位权限DWQC
            string uniteRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            // GetSubDw fills newb00 through its ref parameter with quoted child codes, and with
            // the parents themselves too when the tree type is not 1.
            if (UnSelectDwDmcodHaveChild != "")
            {
                GetSubDw(UnSelectDwDmcodHaveChild, ref newb00, uniteRight, treetype);
            }
            string sldw_sql = "";
                         
            // Tree type 1 reads B01_JB02_R and matches DmCod against the chosen function set. When
            // GKStrs is empty a fixed literal keeps the IN list from being empty, so the statement
            // stays well formed.
            if (treetype == "1")
            {
                sldw_sql = "select B01_JB02_R.B00 from B01_JB02_R inner join ( " + uniteRight + " ) as ur on ur.b00=B01_JB02_R.B00 where DmCod in (" + (GKStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : GKStrs) + ")";

                // The exclusion list starts with the deselected units, or the same fixed literal.
                // It then gains the parents whose children were deselected and the children
                // GetSubDw found. In this branch the parents come straight from
                // UnSelectDwDmcodHaveChild, because GetSubDw adds them only for other tree types.
                string ids = (UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs);
                ids = (UnSelectDwDmcodHaveChild == "" ? ids : ids + "," + UnSelectDwDmcodHaveChild);
                ids = (newb00 == "" ? ids : ids + "," + newb00);
                // ids cannot be empty here, so the NOT IN filter and the nodeid restriction are
                // added to the query.
                sldw_sql = (ids == "" ? sldw_sql : sldw_sql + " and B01_JB02_R.B00 not in (" + ids + ") and B01_JB02_R.nodeid = '" + nodeid + "'");
                //带有树结构的单位目录--单位
            }
            else
            {
                //公司树--单位
                sldw_sql = "select B01.B00 from B01 inner join ( " + uniteRight + " ) as ur on ur.b00=B01.B00 ";
                // For other tree types the data comes from B01. GetSubDw has already put the
                // parents into newb00, so the exclusion list is only UnSelectDWStrs plus newb00.
                string ids = (UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs);
                ids = (newb00 == "" ? ids : ids + "," + newb00);
                sldw_sql = (ids == "" ? sldw_sql : sldw_sql + " where b01.b00 not in (" + ids + ")");
            }
          
           
            DataTable dt = DataSource.ExecuteQuery(sldw_sql);

            string ids_Dw = string.Empty;
            // B00 values are joined unquoted, e.g. rows X and Y give X,Y. This differs from the
            // quoted lists used inside the SQL.
            foreach (DataRow dr in dt.Rows)
            {
                ids_Dw = (ids_Dw == "" ? dr["B00"].ToString() : ids_Dw + "," + dr["B00"].ToString());
            }
            form.Ctx.Put("B01_ids", ids_Dw);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 单位树当选了某些节点
        /// 然后去选节点下的节点时
        /// 由于子节点的不应以这样导出数据
        /// 所以在表zb02_hiber下面寻找父节点ID为这些节点ID的节点加入到子节点数组中
        /// </summary>
        /// <param name="parentids">父节点</param>
        /// <param name="newb00"></param>
        /// <returns></returns>
        public string GetSubDw(string parentids, ref string newb00, string uniteRight, string treetype)
        {
            // Runs one query per parent code and looks only one level down. A parent outside the
            // user's rights yields no rows, because the rights join is on DmParentCod.
            string sqlsbub="";
            string[] ids=parentids.Split(',');
            // The length check keeps an empty string from being split into one empty item and
            // queried as ''. newb00 then comes back unchanged.
            if (parentids.Length > 0)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    string cid = ids[i].ToString();
                    // Items arrive already quoted by QuoteList. QuoteItem strips and re-adds the
                    // quotes, so 'x' stays 'x' instead of becoming '''x'''.
                    string quotedCid = QuoteItem(cid);
                    sqlsbub = "select * from zb02_hiber inner join ( " + uniteRight + " ) as ur on ur.b00=zb02_hiber.DmParentCod where DmParentCod =" + quotedCid;
                    DataTable dtc = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqlsbub);
                    // Outside tree type 1 the parent itself is also added to the exclusion list,
                    // since Execute's else branch does not add UnSelectDwDmcodHaveChild on its
                    // own.
                    if (treetype != "1")
                    {
                        newb00 = (newb00 == "" ? quotedCid : newb00 + "," + quotedCid);
                    }
                    foreach (DataRow dr in dtc.Rows)
                    {
                        // Child codes are quoted by hand the way QuoteItem does it, doubling
                        // embedded quotes, e.g. o'k becomes 'o''k'.
                        string dmcod = dr["DmCod"].ToString().Replace("'", "''");
                        newb00 = (newb00 == "" ? "'" + dmcod + "'" : newb00 + ",'" + dmcod + "'");
                    }

                    parentids = parentids.Replace(cid, "");
                }

            }
            // The same list is returned and also left in the ref parameter. Execute reads it
            // through the ref parameter.
            return newb00;
        }

        /// <summary>
        /// Splits on commas and quotes each item. An empty item, e.g. from a trailing comma in
        /// "a,", becomes '' and gives 'a',''.
        /// </summary>
        private static string QuoteList(string list)
        {
            string[] items = list.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = QuoteItem(items[i]);
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Trims, removes one pair of surrounding quotes and undoubles the quotes inside, then
        /// re-quotes and doubles every quote. Applying it twice gives the same result: 'o''k'
        /// becomes o'k and then 'o''k' again.
        /// </summary>
        private static string QuoteItem(string item)
        {
            string v = item.Trim();
            if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'"))
            {
                v = v.Substring(1, v.Length - 2).Replace("''", "'");
            }
            return "'" + v.Replace("'", "''") + "'";
        }
    }


    /// <summary>
    /// Loads the info-set codes of groups A and B from InfsetDefineDao with the argument 1013 and
    /// passes them to the view as tblcodA and tblcodB.
    /// </summary>
    class ExportDataNavigation : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tblcodA = InfsetDefineDao.GetAllInfsets("A", "1013");
            string tblcodB = InfsetDefineDao.GetAllInfsets("B", "1013");

            form.Ctx.Put("tblcodA", tblcodA);
            form.Ctx.Put("tblcodB", tblcodB);

            return mapping.FindForward("success");
        }
    }
    
    /// <summary>
    /// Builds one export package with ExportFile and hands the page its path relative to
    /// DataExport. When the checked export reports problems, it forwards to err with the message
    /// instead.
    /// </summary>
    class ExportDown : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The package folder is DataExport plus a folder named from DateTime.Now.Ticks, e.g.
            // ticks 12345 give ...DataExport\//12345//. The same tick string prefixes the path
            // sent to the page.
            string serverPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataExport\\";
            string ticks = DateTime.Now.Ticks.ToString();
            serverPath = serverPath + "//" + ticks + "//";
            string A01_ids = request["A01_ids"] ?? "";
            string B01_ids = request["B01_ids"] ?? "";
            string D01_ids = request["D01_ids"] ?? "";
            string A_ids = request["A_ids"] ?? "";
            string B_ids = request["B_ids"] ?? "";
            string D_ids = request["D_ids"] ?? "";
            string Type = "干部库";
            string TSsige = request["TSsige"] ?? "";
            string typeclass = request["E_typeclass"] ?? "";
            string a00Strs = request["a00Strs"] ?? "";
            //因为是从指标中传递过来的时候，有可能会在一起，在这里处理一下，免得导入失败.
            a00Strs = a00Strs.Replace("'", "").Trim();
            // A non-empty person list switches to a person-only export. The table list becomes
            // every group-a info set with iscandel 0 that has a field linked to systemid 1011, and
            // the unit and D lists are cleared.
            if (a00Strs != null && a00Strs != "")
            {
                string LastInfset = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) ";
                DataTable dtLastInfset = DataSource.ExecuteQuery(LastInfset);
                string lastInfset1 = string.Empty;
                for (int i = 0; i < dtLastInfset.Rows.Count; i++)
                {
                    lastInfset1 =(lastInfset1 == "" ? dtLastInfset.Rows[i]["tblcod"].ToString():lastInfset1 + ","+dtLastInfset.Rows[i]["tblcod"].ToString());
                }
                // A01_Node_History is appended only when the query found tables, so an empty table
                // list stays empty.
                if (typeclass.ToLower() == "allgb" && lastInfset1 != "")
                {
                    lastInfset1 = lastInfset1 + ",A01_Node_History";
                }
                A01_ids = a00Strs;
                B01_ids = "";
                D01_ids = "";
                A_ids = lastInfset1;
                B_ids = "";
                D_ids = "";
            }
            //加入节点信息
            if (typeclass.ToLower() == "allgb" && A_ids != "" && a00Strs == "")
            {
                // This is reached only without a person list. So A01_Node_History is added at most
                // once, whichever path ran, and never to an empty table list.
                A_ids = A_ids + ",A01_Node_History";
            }
            ExportFile ef = null;
            string Erro = string.Empty;
            // TSsige equal to true, in any letter case, selects the constructor with the extra
            // flag and the exportOrganAgent overload that reports problems through Erro. The other
            // branch leaves Erro empty.
            if (TSsige.ToLower() == "true")
            {                
                ef = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", Type, true, true);
                ef.Path = serverPath;
                // The stored path is ticks/returned file name, e.g. 12345/x.zip, relative to
                // DataExport.
                form.Ctx.Put("path", ticks + "/" + ef.exportOrganAgent(true, out Erro));
            }
            else
            {
                ef = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", Type, true);
                ef.Path = serverPath;
                form.Ctx.Put("path", ticks + "/" + ef.exportOrganAgent());
            }
            // Line breaks in the error text become <br> so the error page shows them as separate
            // lines.
            if (Erro != string.Empty)
            {
                form.Ctx.Put("err", Erro.Replace("\r\n", "<br>"));
                return mapping.FindForward("err");
            }

            return mapping.FindForward("success");
        }
    }

    //后台项目的导出方法，一次性导出
    class ExportDown4HB : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Exports with exportOrganAgent_1("sg"), copies the package into DataImport and unpacks
        /// it. Depending on what FixXmlFile finds, it then routes to gbjyimport, directimport or
        /// the normal import page.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string serverPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataExport\\";
            string ticks = DateTime.Now.Ticks.ToString();
            serverPath = serverPath + "//" + ticks + "//";
            string A01_ids = request["A01_ids"] ?? "";
            string B01_ids = request["B01_ids"] ?? "";
            string D01_ids = request["D01_ids"] ?? "";
            string A_ids = request["A_ids"] ?? "";
            string B_ids = request["B_ids"] ?? "";
            string D_ids = request["D_ids"] ?? "";
            string Type = "干部库";
            string TSsige = request["TSsige"] ?? "";
            string typeclass = request["E_typeclass"] ?? "";
            string a00Strs = request["a00Strs"] ?? "";
            //因为是从指标中传递过来的时候，有可能会在一起，在这里处理一下，免得导入失败.
            a00Strs = a00Strs.Replace("'", "").Trim();
            if (a00Strs != null && a00Strs != "")
            {
                string LastInfset = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) ";
                // Only this table-list query uses the connection string named DBConStrSG in
                // AppSettings. The export itself is left to ExportFile.
                SqlConnection sqlconn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrSG"]);
                DataTable dtLastInfset = DataSource.ExecuteQuery(LastInfset, sqlconn);
                string lastInfset1 = string.Empty;
                for (int i = 0; i < dtLastInfset.Rows.Count; i++)
                {
                    lastInfset1 = (lastInfset1 == "" ? dtLastInfset.Rows[i]["tblcod"].ToString() : lastInfset1 + "," + dtLastInfset.Rows[i]["tblcod"].ToString());
                }
                if (typeclass.ToLower() == "allgb" && lastInfset1 != "")
                {
                    lastInfset1 = lastInfset1 + ",A01_Node_History";
                }
                A01_ids = a00Strs;
                B01_ids = "";
                D01_ids = "";
                A_ids = lastInfset1;
                B_ids = "";
                D_ids = "";
            }
            //加入节点信息
            if (typeclass.ToLower() == "allgb" && A_ids != "" && a00Strs == "")
            {
                A_ids = A_ids + ",A01_Node_History";
            }
            ExportFile ef = null;
            string Erro = string.Empty;
            ef = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", Type, true);
            ef.Path = serverPath;
            //这里调用的是项目的导出的方法
            string gz = ef.exportOrganAgent_1("sg");
            form.Ctx.Put("path", ticks + "/" + gz);
            if (Erro != string.Empty)
            {
                form.Ctx.Put("err", Erro.Replace("\r\n", "<br>"));
                return mapping.FindForward("err");
            }
            string filepathname = "noFile";
            typeclass = request["typeclass"] ?? "";
            SolraDex.DataMove.Data.WriteLog log = new SolraDex.DataMove.Data.WriteLog("数据上传日志");
            //文件上传路径
            string filepathtmp = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // No separator follows DataImport\ + ticks. With ticks 12345 and package x.zip, gz
            // becomes x, filepathname is DataImport\12345x.zip and the unpack folder is
            // DataImport\12345\x\.
            filepathtmp = filepathtmp + ticks;
            // Drops the extension at the last dot, e.g. x.zip becomes x. This bare name is reused
            // for the zip path, the unpack folder and the session value.
            gz = gz.Substring(0, gz.LastIndexOf("."));
            filepathname = filepathtmp + gz + ".zip";
            log.WriteLoge("保存文件名为:" + filepathname);
            if (!System.IO.Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
            {
                System.IO.Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
            }
            // FilesCopy appends each file name straight onto filepathtmp, so the copy of x.zip
            // lands at DataImport\12345x.zip. That is exactly the filepathname handed to UnZip as
            // args[0].
            FilesCopy(filepathtmp, serverPath);
            string[] args = { filepathname, filepathtmp + "\\" + gz + "\\" };
            log.WriteLoge("2参数分别为：" + args[0].ToString() + "|" + args[1].ToString());
            // A failed unpack is logged and ends the request on the error page.
            try
            {
                //解压文件   
                SolraDex.DataMove.Data.CompressData cd = new CompressData();
                cd.UnZip(args);  //解压文件
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message);
                form.Ctx.Put("err", HttpUtility.HtmlEncode(ex.Message));
                return mapping.FindForward("err");
            }
            //文件上传的路径给页面
            System.Web.HttpContext.Current.Session["FilePathname"] = ticks + "/" + gz;
            log.WriteLoge("返回到页面上的路径FilePath/" + ticks + "/" + gz);
            //此处是干部时间问题修改
            try
            {
                // From here filepathtmp points at the unpacked folder, which FixXmlFile and
                // ImportEngine both read.
                filepathtmp = filepathtmp + "\\" + gz + "\\";
                FixXmlFile fxh = new FixXmlFile(filepathtmp, log);
                // When a fix is needed the request ends at gbjyimport. ImportEngine runs, and its
                // state is copied into form.Ctx, only when FixXmlFile found both persons and time
                // values.
                if (fxh.NeedFix)
                {
                    if (fxh.Persons.Length > 0 && fxh.GBJYTime.Length > 0)
                    {
                        // ImportEngine gets the unpacked folder, the person list, the table list
                        // A11,BJJA62 and the time values FixXmlFile found. Its results are read
                        // back only through the properties copied below.
                        ImportEngine engine = new ImportEngine(fxh.Persons, "", null, "", "", null, "A11,BJJA62", "", "", "", filepathtmp, 1011, 1, "false", "false", "false", log, fxh.GBJYTime);
                        form.Ctx.Put("Index", engine.Index.ToString());
                        form.Ctx.Put("AlertMessage", engine.AlertMessage.ToString());
                        form.Ctx.Put("FLAGSuccess", engine.FLAGSuccess.ToString());
                        form.Ctx.Put("FLAGEnd", engine.FLAGEnd.ToString());
                        form.Ctx.Put("OrganForPerson", engine.OrganForPerson.ToString());
                        form.Ctx.Put("D_ids", null);
                        form.Ctx.Put("D01_ids", null);
                        form.Ctx.Put("D01_ids_Rule", null);
                        form.Ctx.Put("A_ids", engine.A_ids.ToString());
                        form.Ctx.Put("A01_ids", engine.A01_ids.ToString());
                        form.Ctx.Put("A01_ids_Rule", engine.A01_ids_Rule.ToString());
                        form.Ctx.Put("B_ids", engine.B_ids.ToString());
                        form.Ctx.Put("B01_ids", engine.B01_ids.ToString());
                        form.Ctx.Put("B01_ids_Rule", engine.B01_ids_Rule.ToString());
                        form.Ctx.Put("havegk", engine.Havegk.ToString());
                        form.Ctx.Put("haveglcs", engine.Haveglcs.ToString());
                        form.Ctx.Put("havegbsf", engine.Havegbsf.ToString());
                        form.Ctx.Put("logFileName", engine.Log.FFileName);
                        form.Ctx.Put("ForlderPath", engine.ForlderPath.ToString());
                        form.Ctx.Put("a12_A1237", engine.A12_A1237.ToString());
                    }
                    form.Ctx.Put("Erro", fxh.Erro);
                    return mapping.FindForward("gbjyimport");
                }
                else if (fxh.Erro.Length > 0)
                {
                    // When no fix is needed, any error text from FixXmlFile sends the request to
                    // directimport instead of finishing the normal import setup.
                    form.Ctx.Put("Erro", fxh.Erro);//Erro
                    return mapping.FindForward("directimport");
                } 
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message);
                form.Ctx.Put("err", HttpUtility.HtmlEncode(ex.Message));
                return mapping.FindForward("err");
            }
            // FilePath is HTML-encoded because it is placed into the page. The session copy set
            // above is stored as is.
            form.Ctx.Put("FilePath", System.Web.HttpUtility.HtmlEncode(ticks + "/" + gz));
            //判断该压缩包是否具备数据检查的特性。
            CheckAgent ca = new CheckAgent(args[1].ToString());
            // CheckAgent works on args[1], the unpacked folder, before the request forwards to
            // success.
            ca.FromXML();
            return mapping.FindForward("success");
        }
        //复制文件
        private void FilesCopy(string NewPath, string OldPath)
        {
            // Creates NewPath when missing, then copies every top-level file of OldPath, without
            // subfolders, to NewPath + name. No separator is added, so the copies sit beside
            // NewPath with its name as a prefix. File.Copy without the overwrite flag throws if
            // such a file already exists.
            if (!System.IO.Directory.Exists(NewPath))
            {
                System.IO.Directory.CreateDirectory(NewPath);
                System.IO.DirectoryInfo Olddirection = new System.IO.DirectoryInfo(OldPath);
                System.IO.FileInfo[] FArray = Olddirection.GetFiles();
                foreach (System.IO.FileInfo file in FArray)
                {
                    System.IO.File.Copy(OldPath + file.Name, NewPath + file.Name);
                }
            }
            else
            {
                System.IO.DirectoryInfo Olddirection = new System.IO.DirectoryInfo(OldPath);
                System.IO.FileInfo[] FArray = Olddirection.GetFiles();
                foreach (System.IO.FileInfo file in FArray)
                {
                    System.IO.File.Copy(OldPath + file.Name, NewPath + file.Name);
                }
            }
        }
    }
    //导出数据
    class ExportDownFromGBAll : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Follows the ExportDown4HB flow. The difference is that the table list comes from the
        /// DBConStrQY connection and the package is built with the qy ExportFile argument and the
        /// parameterless exportOrganAgent_1.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string serverPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataExport\\";
            string ticks = DateTime.Now.Ticks.ToString();
            serverPath = serverPath + "//" + ticks + "//";
            string A01_ids = request["A01_ids"] ?? "";
            string B01_ids = request["B01_ids"] ?? "";
            string D01_ids = request["D01_ids"] ?? "";
            string A_ids = request["A_ids"] ?? "";
            string B_ids = request["B_ids"] ?? "";
            string D_ids = request["D_ids"] ?? "";
            string Type = "干部库";
            string TSsige = request["TSsige"] ?? "";
            string typeclass = request["E_typeclass"] ?? "";
            string a00Strs = request["a00Strs"] ?? "";
            //因为是从指标中传递过来的时候，有可能会在一起，在这里处理一下，免得导入失败.
            a00Strs = a00Strs.Replace("'", "").Trim();
            if (a00Strs != null && a00Strs != "")
            {
                string LastInfset = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) ";
                // Only this table-list query uses the connection string named DBConStrQY in
                // AppSettings.
                SqlConnection sqlconn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
                DataTable dtLastInfset = DataSource.ExecuteQuery(LastInfset, sqlconn);
                string lastInfset1 = string.Empty;
                for (int i = 0; i < dtLastInfset.Rows.Count; i++)
                {
                    lastInfset1 = (lastInfset1 == "" ? dtLastInfset.Rows[i]["tblcod"].ToString() : lastInfset1 + "," + dtLastInfset.Rows[i]["tblcod"].ToString());
                }
                if (typeclass.ToLower() == "allgb" && lastInfset1 != "")
                {
                    lastInfset1 = lastInfset1 + ",A01_Node_History";
                }
                A01_ids = a00Strs;
                B01_ids = "";
                D01_ids = "";
                A_ids = lastInfset1;
                B_ids = "";
                D_ids = "";
            }
            //加入节点信息
            if (typeclass.ToLower() == "allgb" && A_ids != "" && a00Strs == "")
            {
                A_ids = A_ids + ",A01_Node_History";
            }
            ExportFile ef = null;
            string Erro = string.Empty;
            // ExportFile receives qy as its last argument here, whereas ExportDown4HB passes sg to
            // exportOrganAgent_1 instead.
            ef = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", Type, true, "qy");
            ef.Path = serverPath;
            string gz = ef.exportOrganAgent_1();
            form.Ctx.Put("path", ticks + "/" + gz);
            if (Erro != string.Empty)
            {
                form.Ctx.Put("err", Erro.Replace("\r\n", "<br>"));
                return mapping.FindForward("err");
            }
            string filepathname = "noFile";
            typeclass = request["typeclass"] ?? "";
            SolraDex.DataMove.Data.WriteLog log = new SolraDex.DataMove.Data.WriteLog("数据上传日志");
            //文件上传路径
            string filepathtmp = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            filepathtmp = filepathtmp + ticks;
            // As in ExportDown4HB, ticks 12345 and x.zip give DataImport\12345x.zip for the copy
            // and DataImport\12345\x\ for the unpacked files.
            gz = gz.Substring(0, gz.LastIndexOf("."));
            filepathname = filepathtmp + gz + ".zip";
            log.WriteLoge("保存文件名为:" + filepathname);
            if (!System.IO.Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
            {
                System.IO.Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
            }
            FilesCopy(filepathtmp, serverPath);
            string[] args = { filepathname, filepathtmp + "\\" + gz + "\\" };
            log.WriteLoge("2参数分别为：" + args[0].ToString() + "|" + args[1].ToString());
            // If unpacking throws, the message is logged and shown HTML-encoded on the err page,
            // and no session path is set.
            try
            {
                //解压文件   
                SolraDex.DataMove.Data.CompressData cd = new CompressData();
                cd.UnZip(args);  //解压文件
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message);
                form.Ctx.Put("err", HttpUtility.HtmlEncode(ex.Message));
                return mapping.FindForward("err");
            }
            //文件上传的路径给页面
            System.Web.HttpContext.Current.Session["FilePathname"] = ticks + "/" + gz;
            log.WriteLoge("返回到页面上的路径FilePath/" + ticks + "/" + gz);
            //此处是干部时间问题修改
            try
            {
                filepathtmp = filepathtmp + "\\" + gz + "\\";
                FixXmlFile fxh = new FixXmlFile(filepathtmp, log);
                // A needed fix always forwards to gbjyimport. ImportEngine runs only when
                // FixXmlFile found persons and time values, otherwise only Erro reaches that page.
                if (fxh.NeedFix)
                {
                    if (fxh.Persons.Length > 0 && fxh.GBJYTime.Length > 0)
                    {
                        ImportEngine engine = new ImportEngine(fxh.Persons, "", null, "", "", null, "A11,BJJA62", "", "", "", filepathtmp, 1011, 1, "false", "false", "false", log, fxh.GBJYTime);
                        form.Ctx.Put("Index", engine.Index.ToString());
                        form.Ctx.Put("AlertMessage", engine.AlertMessage.ToString());
                        form.Ctx.Put("FLAGSuccess", engine.FLAGSuccess.ToString());
                        form.Ctx.Put("FLAGEnd", engine.FLAGEnd.ToString());
                        form.Ctx.Put("OrganForPerson", engine.OrganForPerson.ToString());
                        form.Ctx.Put("D_ids", null);
                        form.Ctx.Put("D01_ids", null);
                        form.Ctx.Put("D01_ids_Rule", null);
                        form.Ctx.Put("A_ids", engine.A_ids.ToString());
                        form.Ctx.Put("A01_ids", engine.A01_ids.ToString());
                        form.Ctx.Put("A01_ids_Rule", engine.A01_ids_Rule.ToString());
                        form.Ctx.Put("B_ids", engine.B_ids.ToString());
                        form.Ctx.Put("B01_ids", engine.B01_ids.ToString());
                        form.Ctx.Put("B01_ids_Rule", engine.B01_ids_Rule.ToString());
                        form.Ctx.Put("havegk", engine.Havegk.ToString());
                        form.Ctx.Put("haveglcs", engine.Haveglcs.ToString());
                        form.Ctx.Put("havegbsf", engine.Havegbsf.ToString());
                        form.Ctx.Put("logFileName", engine.Log.FFileName);
                        form.Ctx.Put("ForlderPath", engine.ForlderPath.ToString());
                        form.Ctx.Put("a12_A1237", engine.A12_A1237.ToString());
                    }
                    form.Ctx.Put("Erro", fxh.Erro);
                    return mapping.FindForward("gbjyimport");
                }
                else if (fxh.Erro.Length > 0)
                {
                    form.Ctx.Put("Erro", fxh.Erro);//Erro
                    return mapping.FindForward("directimport");
                } 
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message);
                form.Ctx.Put("err", HttpUtility.HtmlEncode(ex.Message));
                return mapping.FindForward("err");
            }
            form.Ctx.Put("FilePath", System.Web.HttpUtility.HtmlEncode(ticks + "/" + gz));
            //判断该压缩包是否具备数据检查的特性。
            CheckAgent ca = new CheckAgent(args[1].ToString());
            ca.FromXML();
            return mapping.FindForward("success");
        }
        //复制文件
        private void FilesCopy(string NewPath, string OldPath)
        {
            // Copies top-level files only, to NewPath + file name with no separator, which matches
            // the filepathname built in Execute. A name that already exists there makes File.Copy
            // throw.
            if (!System.IO.Directory.Exists(NewPath))
            {
                System.IO.Directory.CreateDirectory(NewPath);
                System.IO.DirectoryInfo Olddirection = new System.IO.DirectoryInfo(OldPath);
                System.IO.FileInfo[] FArray = Olddirection.GetFiles();
                foreach (System.IO.FileInfo file in FArray)
                {
                    System.IO.File.Copy(OldPath + file.Name, NewPath + file.Name);
                }
            }
            else
            {
                System.IO.DirectoryInfo Olddirection = new System.IO.DirectoryInfo(OldPath);
                System.IO.FileInfo[] FArray = Olddirection.GetFiles();
                foreach (System.IO.FileInfo file in FArray)
                {
                    System.IO.File.Copy(OldPath + file.Name, NewPath + file.Name);
                }
            }
        }
    }
    /// <summary>
    /// Gives the info-set selection window the ids chosen before, if any, and the info sets of the
    /// requested group.
    /// </summary>
    class InfosWindowAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = request["ids"] ?? "";
            // infoIds is put only when ids is non-empty, while grpcod and the table are always
            // put, even for an empty grpcod.
            if (ids != null && ids != "")
            {
                form.Ctx.Put("infoIds", ids);
            }
            string grpcod = request["grpcod"] ?? "";
            // An empty grpcod is passed to GetInfSets as is.
            DataTable infoTbl = InfsetDefineDao.GetInfSets(grpcod);
            form.Ctx.Put("infoTbl", infoTbl);
            form.Ctx.Put("grpcod", grpcod);
            return mapping.FindForward("success");
        }
    }
}
