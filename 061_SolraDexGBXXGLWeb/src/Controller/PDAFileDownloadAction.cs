/*
 * Builds a set of static HTML pages for offline use from the unit and person records chosen in the
 * request, then packs them into one zip file for download. Execute picks a template folder, clears
 * and refills the per-user output folder under strBackPath, and then calls the setup methods in a
 * fixed order. Each setup method fills a VelocityHelper template from form.Ctx and writes the
 * result with CreateFile. The methods pass data to each other through instance fields.
 * IndexPageSetup fills htGk, UnitPageSetup (through GetUnitHtml) fills htUnit and htPlace,
 * INIBaseInfo fills the infoset arrays, and PersonInfoSetup adds to searchStr, so each later step
 * relies on the steps before it.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using System.IO;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util;
using System.Collections;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;
using System.Configuration;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Fields carry state from one setup method to the next during an Execute call. strBackPath and
    /// nodeId are computed from UserRight when the instance is constructed, not when Execute runs.
    /// </summary>
    public class PDAFileDownloadAction : SolraDex.ezWeb.Controller.Action
    {
        // 静态输出根路径
        private string strBackPath = Constant.s_ConstantHashtable["PDAOUTPUTPATH"].ToString() + UserRight.GetUserId()+"\\";
        /// <summary>
        /// The helper methods read this field. Execute declares a local of the same name, which
        /// shadows it only inside Execute.
        /// </summary>
        private string nodeId = UserRight.GetNodeId();
        /// <summary>
        /// Application base directory. Template folders and the photo source folder are resolved
        /// against it.
        /// </summary>
        string strAppPath = System.AppDomain.CurrentDomain.BaseDirectory;                             
        /// <summary>
        /// Filled by PersonInfoSetup with comma-separated "name:unitAbbr:personid:unitId" entries
        /// and rendered into the name search page by SearchPageSetUp.
        /// </summary>
        private string searchStr = "";
        private string TemplatePath = "";
        /// <summary>
        /// Holds "true" when the extra search-link page and the second start page named for
        /// by-organisation search should be produced. Execute sets it from configuration or from
        /// the template choice.
        /// </summary>
        private string isSearchLinkPage = "";
        /// <summary>
        /// Request value. "1" selects the template family and the person query that reads
        /// preformatted base info.
        /// </summary>
        private string nodeType = "";
        /// <summary>
        /// File name (without .htm) of the start page. Every breadcrumb links back to it, so it
        /// must be final before the unit and person pages are rendered.
        /// </summary>
        private string indexPageName = "";
        /// <summary>
        /// Link text shown for the start page in breadcrumbs.
        /// </summary>
        private string indexName = "";
        private string OptionVirtualDW = "";
        /// <summary>
        /// Keys are "dmcpt(dmcod)" of each group row loaded by IndexPageSetup. Values start as ""
        /// and receive tree HTML from UnitPageSetup, which writes one unit page per key.
        /// </summary>
        Hashtable htGk = new Hashtable();
        /// <summary>
        /// Keyed by group dmcod and filled by IndexPageSetup alongside htGk.
        /// </summary>
        Hashtable htGk_BZ = new Hashtable();
        /// <summary>
        /// Keyed by unit id b00 for every unit of type DW met in GetUnitHtml. PersonInfoSetup
        /// appends one list item per person to the value, and PersonPageSetup writes one part page
        /// per key.
        /// </summary>
        Hashtable htUnit = new Hashtable();
        /// <summary>
        /// Maps unit id b00 to "dmcpt(dmcod)" of its group. The full value is used as the unit page
        /// file name in links, and the text before "(" is used as the breadcrumb label.
        /// </summary>
        Hashtable htPlace = new Hashtable();


        #region 图片路径配置变量
        /// <summary>
        /// Raw ZHAOPIAN_PATH setting, kept for building strPhotoPath.
        /// </summary>
        string strConfig = "";
        /// <summary>
        /// Absolute source folder of person photos, copied into photopage\photo by PersonInfoSetup.
        /// </summary>
        string strPhotoPath = "";
        #endregion

        /// <summary>
        /// Template for the per-person page. It is set in Execute once TemplatePath is final.
        /// </summary>
        string strInfoTemplage = "";

        /// <summary>
        /// 数据库查询语句数组
        /// </summary>
        string[] arrInfoset_dmcod;
        /// <summary>
        /// Descriptions of the selected infosets, index-aligned with arrInfoset_dmcod.
        /// </summary>
        string[] arrInfoset_dmcpt;
        /// <summary>
        /// SELECT text per infoset with a {0} placeholder for the person key. Same indexes as the
        /// two arrays above.
        /// </summary>
        string[] arrInfoset_SQL;

        /// <summary>
        /// PDA静态页面下载
        /// </summary>
        public PDAFileDownloadAction()
        {

        }

        #region Action重载方法

        /// <summary>
        /// 根据传入参数，产生静态页面
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each id list arrives as a comma-separated string ending in a comma. The setup
            // methods drop the last character before building IN lists.
            string strGk = request["gkid"] == null ? "" : request["gkid"];
            string strUnit = request["unitid"] == null ? "" : request["unitid"].Replace("'", "''");
            string strUnitV = request["unitvid"] == null ? "" : request["unitvid"].Replace("'", "''");
            string strPersonId = request["personid"] == null ? "" : request["personid"].Replace("'", "''");
            string strInfoSet = request["infoset"] == null ? "" : request["infoset"];            
            // SQL fragment kept in session under "SQL_" plus the sqlid value. PersonPageSetup
            // inserts it as the jiguan column. A missing session entry becomes "" through the +
            // "".
            string strJGValue = HttpContext.Current.Session["SQL_" + request["sqlid"]] + "";
            // Join clause matching strJGValue. It is taken from the form context and appended to
            // the non-"1" person query.
            string strJGJoinValue = form.Ctx.Get("jgjoinvalue") + "";
            string nodeId = UserRight.GetNodeId();


            //初始化图片路径变量
            strConfig = Constant.s_ConstantHashtable["ZHAOPIAN_PATH"] + "";
            // Drops the first character of the configured path and turns slashes into backslashes.
            // For example, "/photo/src" becomes strAppPath + "photo\\src".
            strPhotoPath = strAppPath + strConfig.Substring(1, strConfig.Length - 1).Replace("/", "\\");
            OptionVirtualDW = Constant.s_ConstantHashtable["PDAVIRTUALDWOP"] + "";
            nodeType = request["nodeType"] == null ? "" : request["nodeType"];
            string templateType = request["templateType"] == null ? "" : request["templateType"];

            TemplatePath = "";
            TemplatePath = Constant.s_ConstantHashtable["PDATEMPLATE"] + "";
            isSearchLinkPage = Constant.s_ConstantHashtable["ISSEARCHLINKPAGE"] + "";

            // With no explicit setting, the pdatemplate_bigfont30 template turns on the
            // search-link pages.
            if (isSearchLinkPage == "" && TemplatePath.ToLower().Equals("pdatemplate_bigfont30"))
            {
                isSearchLinkPage = "true";
            }

            // A configured template is used only if its folder exists under the application
            // directory. Otherwise TemplatePath is cleared and the fallback below picks one.
            if (TemplatePath != "")
            {
                TemplatePath = @"modules\gbxxgl\view\" + TemplatePath;
                if (!Directory.Exists(strAppPath + TemplatePath))
                {
                    TemplatePath = "";
                }
                else
                {
                    // Both branches name the start page file; only indexPageName differs between
                    // them.
                    if (isSearchLinkPage == "true")
                    {
                        indexPageName = "首页";
                        indexName = "首页";
                    }
                    else
                    {
                        indexPageName = "干部信息简易查询系统";
                        indexName = "首页";
                    }
                }
            }

            // Fallback: node type "1" gets pdatemplate, or pdatemplate_bigFont when templateType
            // is "B"; every other node type gets pdatemplate_qx.
            if (TemplatePath == "")
            {
                if (nodeType == "1")
                {
                    if (templateType == "B")
                        TemplatePath = @"modules\gbxxgl\view\pdatemplate_bigFont";
                    else
                        TemplatePath = "modules\\gbxxgl\\view\\pdatemplate";

                    indexPageName = "按机构查询";
                    indexName = indexPageName;
                }
                else
                {
                    TemplatePath = "modules\\gbxxgl\\view\\pdatemplate_qx";
                    indexPageName = "干部信息简易查询系统";
                    indexName = "首页";
                }
            }

            // Set only now, because TemplatePath can still change in the fallback branch above.
            strInfoTemplage = TemplatePath + @"\person_info.htm";

            // Deletes the previous output for this user and copies the template's html assets.
            // Every later page is written into the folders this creates, so it must run first.
            if (!InitStaticPage())
            {
                form.Ctx.Put("downpath", "错误：页面初始化失败！");
                return mapping.FindForward("success");
            }

            //如果包含机构统计页面文件夹，则拷贝
            if (Directory.Exists(strAppPath + TemplatePath + @"\JiGouTongJi"))
            {
                if (!FolderCopy(strAppPath + TemplatePath + @"\JiGouTongJi", strBackPath + @"JiGouTongJi\"))
                {
                    form.Ctx.Put("downpath", "错误：机构统计页面初始化失败！");
                    return mapping.FindForward("success");
                }
            }


            // Returns "" on success. Otherwise it returns the forward name and has already stored
            // the error text under downpath.
            string retValue = INIBaseInfo(strInfoSet, strGk, strUnit, strPersonId, form);
            
            if (retValue != "")
            {
                return mapping.FindForward(retValue);
            }
            // Start pages are built only when group ids were sent. This also fills htGk, which
            // UnitPageSetup appends to.
            if (strGk != "")
            {
                if (!IndexPageSetup(strGk, ref form))
                {
                    form.Ctx.Put("downpath", "错误:生成起始页面失败！");
                    return mapping.FindForward("success");
                }

                //按机构查询则需要生成多种起始页面
                if (isSearchLinkPage == "true")
                {
                    string tempPageName = indexPageName;
                    indexPageName = "按机构查询";
                    if (!IndexPageSetup(strGk, ref form))
                    {
                        form.Ctx.Put("downpath", "错误:生成起始页面失败！");
                        return mapping.FindForward("success");
                    }
                    indexPageName = tempPageName;
                }
            }

            // The search-link template is rendered with whatever form.Ctx holds at this point.
            if (nodeType == "1" || isSearchLinkPage == "true")
            {
                if (!SearchLinkPageSetUp(ref form))
                {
                    form.Ctx.Put("downpath", "错误:生成查询链接页面失败！");
                    return mapping.FindForward("success");
                }
            }

            // UnitPageSetup must come first, because its GetUnitHtml calls fill htPlace and
            // htUnit. The staffing, establishment and sanding pages read htPlace for their
            // breadcrumbs.
            if (strUnit != "")
            {
                if (!UnitPageSetup(strUnit, strUnitV, strPersonId, ref form))
                {
                    form.Ctx.Put("downpath", "错误：加载单位失败！");
                    return mapping.FindForward("success");
                }
                if (!UnitPZPageSetup(strUnit, ref form))
                {
                    form.Ctx.Put("downpath", "错误：加载单位失败！");
                    return mapping.FindForward("success");
                }
                if (!UnitBZPageSetup(strUnit, ref form))
                {
                    form.Ctx.Put("downpath", "错误：加载单位失败！");
                    return mapping.FindForward("success");
                }
                if (!UnitSanDingPageSetup(strUnit, ref form))
                {
                    form.Ctx.Put("downpath", "错误：加载单位失败！");
                    return mapping.FindForward("success");
                }
                
            }


            // Person pages are written only for units already present in htUnit, so they depend on
            // UnitPageSetup having run with a unit list.
            if (strPersonId != "")
            {
                if (!PersonPageSetup(strPersonId, strJGValue,strJGJoinValue, ref form))
                {
                    form.Ctx.Put("downpath", "错误：加载人员失败！");
                    return mapping.FindForward("success");
                }

                // The name search page needs searchStr, which PersonPageSetup has just filled.
                if (nodeType == "1" || isSearchLinkPage == "true")
                {
                    if (!SearchPageSetUp(ref form))
                    {
                        form.Ctx.Put("downpath", "错误：查询页面生成失败！");
                        return mapping.FindForward("success");
                    }
                }
            }

            // Zips the whole output folder. The path stored below is the web path of the file
            // GetZipPath writes.
            if (!GetZipPath())
            {
                form.Ctx.Put("downpath", "错误：生成压缩包失败！");
                return mapping.FindForward("success");
            }

            string strZipFile = @"/modules/gbxxgl/doc/pda.zip";
            form.Ctx.Put("downpath", strZipFile);
            return mapping.FindForward("success");
        }

        #endregion

        /// <summary>
        /// Prepares data shared by later steps. It loads the selected infoset definitions, renders
        /// GetInfoSet.htm once into strInfoSet_html and builds the per-infoset SQL arrays that
        /// PersonInfoSetup runs for each person. It also creates photopage\photo and one
        /// person\&lt;abbr&gt;&lt;code&gt;\ folder per selected unit. It returns "" on success, or
        /// "success" after putting an error message under downpath.
        /// </summary>
        public string INIBaseInfo(string strInfoSet, string strGkId, string strUnitId, string strPersonId, ActionForm form)
        {
            //去掉信息集合字符串末尾的“,” 作为判断人员信息集是否非空的标准
            if (strInfoSet.EndsWith(","))
                strInfoSet = strInfoSet.Substring(0, strInfoSet.Length - 1);
            // Quotes are stripped and commas become quoted separators. For example, "a02,a06"
            // becomes in ('a02','a06'). Codes missing from s_infsetdefine simply produce no row.
            string sql = @"select tblcod,tabledsc from s_infsetdefine where tblcod in ('" + strInfoSet.Replace("'", "").Replace(",", "','") + "') order by tblcod";
            DataTable dtTable = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dtInfo", dtTable);
            strInfoSet_html = VelocityHelper.Evaluate(form.Ctx, TemplatePath + @"\GetInfoSet.htm");
            int i = 0;
            // The arrays are sized by the rows found, not by the request list, so only known
            // infosets get an entry.
            arrInfoset_dmcod = new string[dtTable.Rows.Count];
            arrInfoset_dmcpt = new string[dtTable.Rows.Count];
            arrInfoset_SQL = new string[dtTable.Rows.Count];
            foreach (DataRow dr in dtTable.Rows)
            {
                arrInfoset_dmcod[i] = dr["tblcod"] + "";
                arrInfoset_dmcpt[i] = dr["tabledsc"] + "";
                // A code with no case in GetInfoSelectSql gets an empty query string.
                arrInfoset_SQL[i] = GetInfoSelectSql(arrInfoset_dmcod[i]);
                i++;
            }
            dtTable.Dispose();
            string txtRemark = strBackPath + @"\photopage\photo";
            string remarkFilePath = strBackPath + @"\photopage";
            if (!CreateFolder(remarkFilePath))
            {
                form.Ctx.Put("downpath", "错误：创建photopage目录失败！");
                return "success";
            }
            if (!CreateFolder(txtRemark))
            {
                form.Ctx.Put("downpath", "错误：创建\\photopage\\photo目录失败！");
                return "success";
            }
            // Math.Max keeps Substring valid when the unit list is empty. For example, "U1,U2,"
            // becomes in ('U1','U2').
            dtTable = DataSource.ExecuteQuery("select DmAbr1 as dmcpt ,dmcod from zb02 where zb02.dmcod in ('" + strUnitId.Substring(0, Math.Max(0, strUnitId.Length - 1)).Replace(",", "','") + "')");
            foreach (DataRow dr in dtTable.Rows)
            {
                // Folder name is the unit abbreviation plus its code, the same form
                // PersonInfoSetup uses for personUnitFilePath. Person pages land in these folders.
                if (!CreateFolder(strBackPath + @"\person\" + dr["dmcpt"]+dr["dmcod"]+@"\"))
                {
                    form.Ctx.Put("downpath", "错误：创建\\person\\" + dr["dmcpt"] + dr["dmcod"] + @"\目录失败！");
                    return "success";
                }
            }
            return "";
        }

        /// <summary>
        /// 生成起始页面
        /// </summary>
        /// <param name="strGk"></param>
        /// <returns></returns>
        public bool IndexPageSetup(string strGk, ref ActionForm form)
        {
            // A trailing comma leaves an empty last element. It only adds '' to the IN list.
            string[] gkarr = strGk.Replace("'", "").Split(',');
            string HtmlFilePath = strBackPath + indexPageName + ".htm";

            string _TemplateTxtPath = TemplatePath + "\\" + indexPageName + ".htm";
            string TemplateTxtPath2 = TemplatePath + @"\GuiKou.htm";
            string returnValue = "";
            string strPage = "";
            string hasBZ = "0";
            if (File.Exists(strAppPath + TemplatePath + @"\JiGouTongJi\JiGouTongJi.htm"))
            {
                hasBZ = "1";
            }
            
            
            try
            {
                string gkSql = @"select Dmcod,Dmcpt from jb02 where dmcod in  ('" + string.Join("','", gkarr) + "') and nodeid = '" + nodeId + "' order by inpfrq ";

                DataTable dtGuiKou = DataSource.ExecuteQuery(gkSql);
                foreach (DataRow dr in dtGuiKou.Rows)
                {
                    // Key form "dmcpt(dmcod)" matches LevClass.strKey from GetUnitHtml, so
                    // UnitPageSetup can append tree HTML under the same key. Repeated groups are
                    // skipped.
                    if (!htGk.ContainsKey(dr["dmcpt"] + "(" + dr["dmcod"] + ")"))
                        htGk.Add(dr["dmcpt"] + "(" + dr["dmcod"] + ")", "");

                    if (!htGk_BZ.ContainsKey(dr["dmcod"]))
                        htGk_BZ.Add(dr["dmcod"], "");

                }

                form.Ctx.Put("dtGuiKou", dtGuiKou);
                form.Ctx.Put("hasBZ", hasBZ);
                strPage = VelocityHelper.Evaluate(form.Ctx, _TemplateTxtPath);
                CreateFile(HtmlFilePath, strPage);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recursively builds the tree node for rootCod. Children are the searchDt rows whose
        /// DmParentCod is rootCod in the same group, in inpfrq order. Units and DelUnits are comma
        /// lists shared across all calls from UnitPageSetup. A unit reached as a child is removed
        /// from Units and recorded in DelUnits, so after every row is processed Units holds only
        /// the top-level units.
        /// </summary>
        public LevClass GetUnitLev(string rootCod, string parentCod, string levcod, string personId, string GKCod, string rootType,
                    ref string Units, ref string DelUnits, ref DataTable searchDt)
        {
            LevClass l = new LevClass();
            // The node's own level. It comes from the DmParentLev of the row that led here and is
            // compared with each child's level below.
            int lev = int.Parse(levcod);
            l.parentDmcod = parentCod;
            l.selDmcod = rootCod;
            l.html = GetUnitHtml(rootCod, personId, rootType, ref l);
            l.GKDmcod = GKCod;
            l.Type = rootType;

            // IndexOf works on substrings, so a code counts as present if it appears anywhere in
            // either list.
            if (Units.IndexOf(rootCod) < 0 && DelUnits.IndexOf(rootCod) < 0)
                Units = Units + rootCod + ",";
            DataRow[] drs = searchDt.Select(@"DmParentCod = '" + rootCod + @"' and GkDmcod='" + GKCod + "'", " inpfrq asc ");
            if (drs.Length != 0)
            {

                // Virtual units open a hidden list whose id matches the li and img ids from
                // GetUnitHtml ("-" replaced by "_"), so the page script UlControl can toggle it.
                if (l.Type == "DW_V")
                {
                    string strValue = rootCod.Replace("-", "_");
                    l.html = l.html + "<ul id='ul_" + strValue + "' name='ul_" + strValue + "' style='display:none;'>";
                }
                else
                    l.html = l.html + "<ul>";
                for (int i = 0; i < drs.Length; i++)
                {
                    int mylev = int.Parse(drs[i]["DmParentLev"].ToString());
                    // Skips rows more than one level below this node. For example, at level 1 a
                    // child row with DmParentLev 3 is not nested here.
                    if (mylev - lev > 1)
                        continue;
                    LevClass tll = GetUnitLev(drs[i]["DmCod"] + "", rootCod, drs[i]["DmParentLev"].ToString(), personId, drs[i]["GkDmcod"] + "", drs[i]["type"] + "", ref Units, ref DelUnits, ref searchDt);
                    tll.isChild = true;
                    l.childDmcod.Add(tll);
                    // The child's HTML is appended only when the text is not already inside the
                    // parent.
                    if (!l.html.Contains(tll.html))
                    {
                        l.html = l.html + tll.html;
                    }
                    // The child's HTML now lives in the parent, so it is cleared on the child
                    // object.
                    tll.html = "";
                    // A unit placed as a child must not also appear as a top-level entry. Removing
                    // it from Units and adding it to DelUnits keeps later calls from adding it
                    // back.
                    Units = Units.Replace(drs[i]["Dmcod"] + "", "");
                    DelUnits = DelUnits + drs[i]["Dmcod"] + ",";
                }
                l.html = l.html + "</ul>";

            }
            return l;
        }

        /// <summary>
        /// Returns the list item HTML for one unit and registers units of type "DW" in htUnit and
        /// htPlace. Type "DW" reads the unit and its group from zb02. Any other type reads a
        /// virtual unit from B01Virtual. Only the first result row is used, and an empty result
        /// throws, which the calling UnitPageSetup catches and turns into false.
        /// </summary>
        public string GetUnitHtml(string pid, string personId, string type, ref LevClass unit)
        {
            string html = "";
            string id = pid;

            string strSQL = "";
            if (type == "DW")
                strSQL = "select distinct zb02.dmcod as b00,zb02.DmAbr1 as unitName,jb02.dmcod as dmcod,jb02.dmcpt as dmcpt from zb02 left join b01_jb02_r as bjr on zb02.dmcod = bjr.b00 and bjr.nodeid = '" + nodeId + "' left join jb02 on bjr.dmcod = jb02.dmcod " +
                         " where zb02.dmcod = '" + id + "'" +
                          "order by dmcod";
            else
                strSQL = "select distinct bv.b00v as b00,bv.Name as unitName,jb02.dmcod as dmcod,jb02.dmcpt as dmcpt  " +
                    "from dbo.B01Virtual bv  " +
                    "inner join jb02 on jb02.dmcod=bv.jb02dmcod and jb02.nodeid=bv.nodeid  " +
                    "where bv.b00v='" + id + "' and"+
                     " jb02.nodeid='" + nodeId + "' ";

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            string b00 = dt.Rows[0]["b00"] + "";
            string unitName = dt.Rows[0]["unitName"] + "";
            string dmcod = dt.Rows[0]["dmcod"] + "";
            string dmcpt = dt.Rows[0]["dmcpt"] + "";
            string strVName = dmcpt + "(" + dmcod + ")";

            // Caps display names at 50 characters. For example, a 60-character name becomes its
            // first 47 characters plus "...".
            if (unitName.Length > 50)
            {
                unitName = unitName.Substring(0, 47) + "...";
            }

            if (type == "DW" && !htUnit.Contains(b00))
            {
                htUnit.Add(b00, "");
            }

            if (type == "DW" && !htPlace.Contains(b00))
            {
                htPlace.Add(b00, strVName);
            }



            // UnitPageSetup uses this group key to choose which htGk entry receives the top-level
            // HTML.
            unit.strKey = strVName;

            if (type == "DW")
            {
                // personId holds "a00:b00" pairs, so Contains finds units selected directly.
                // UnitId also accepts a unit that is the parent of a selected unit in the same
                // group.
                if (personId.Contains(id) || UnitId(b00, personId, nodeId))
                {
                    html = html + "<li><a href = '..\\part\\" +
                       unitName + b00 + ".htm' >" + unitName + "</a></li>";
                }
            }
            else if (type == "DW_V")
            {
                string strValue = id.Replace("-", "_");
                // Virtual units get no page link, only a plus icon and a click handler that
                // expands the list opened in GetUnitLev.
                html = html + "<li id='li_" + strValue + "' name='li_" + strValue + "'><img id='img_" + strValue + "' name='img_" + strValue + "' src='..\\html\\toc-plus.gif'><a  onclick='UlControl(document.all.img_" + strValue + ",document.all.ul_" + strValue + ");'>" +
                  unitName + "</a></li>";
            }
            return html;

        }

        /// <summary>
        /// 检测单位是否在人员授权范围内
        /// </summary>
        /// <param name="strB00"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        public bool UnitId(string strB00, string personId, string nodeId)
        {
            string ids = personId.Substring(0, personId.Length - 1).Replace(",", "','");
            string strSql =
                "select dmparentcod from ZB02_Hiber " +
                "left join b01_jb02_r j1 on j1.b00 = ZB02_Hiber.dmcod and j1.nodeid = '" + nodeId + "' " +
                "left join b01_jb02_r j2 on j2.b00=ZB02_Hiber.dmparentcod and j2.nodeid = '" + nodeId + "' " +
                "where dmparentcod ='" + strB00 + "'and cast(ZB02_Hiber.dmcod as varchar(36)) in ('" + ids.Substring(0, ids.Length).Replace(":", "','") + "') and j1.dmcod=j2.dmcod";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // No match, or a row with an empty parent, means the unit gets no link.
            if (dt.Rows.Count == 0 || dt.Rows[0]["dmparentcod"] + "" == "")
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 生成单位页面
        /// </summary>
        /// <param name="strUnit">单位ID</param>
        /// <returns></returns>
        public bool UnitPageSetup(string strUnit, string strUnitV, string strPersonId, ref ActionForm form)
        {
            string _TemplateTxtPath = TemplatePath + @"\unit.htm";

            string strPage = "";
            string strHtmlFilePath = strBackPath + @"\unit\";
            string searchunit = "";
            string delunit = "";

            if (!CreateFolder(strHtmlFilePath))
            {
                return false;
            }
            try
            {
                string personIds = strPersonId.Substring(0, Math.Max(0, strPersonId.Length - 1)).Replace(",", "','");
                // Looks up the hierarchy parents of every unit in the pair list whose parent is in
                // the same group.
                string strSql = "select dmparentcod from ZB02_Hiber left join b01_jb02_r j1 on j1.b00=ZB02_Hiber.dmcod and j1.nodeid='" + nodeId + "' left join b01_jb02_r j2 on j2.b00=ZB02_Hiber.dmparentcod and j2.nodeid='" + nodeId + "' where cast(ZB02_Hiber.dmcod as varchar(36)) in ('" + personIds.Substring(0, personIds.Length).Replace(":", "','") + "') and j1.dmcod=j2.dmcod";
               DataTable dt = DataSource.ExecuteQuery(strSql);
               // Starts from the full pair list, then appends each parent code with a trailing
               // comma, so the unit query below also returns the parents.
               string parentIds = strPersonId;

               for (int DtRows = 0; DtRows < dt.Rows.Count; DtRows++)
               {
                   parentIds = parentIds + dt.Rows[DtRows]["dmparentcod"] + ",";
               }
                #region 单位及虚拟单位查询
               // Colons are turned into separators too, so both halves of each "a00:b00" pair
               // enter the IN list.
               String s = parentIds.Substring(0, Math.Max(0, parentIds.Length - 1)).Replace(",", "','");
               strSql = @"select distinct *,(case t.type when 'DW_V' then 1  else 2 end) as typeorder from (
   select distinct dbo.ZB02_Hiber.DmCod AS DmCod," +
        @"(case when isnull(bv.b00v,'00000000-0000-0000-0000-000000000000')='00000000-0000-0000-0000-000000000000' then dbo.ZB02_Hiber.DmParentCod else bv.b00v end) AS DmParentCod," +
        @"dbo.ZB02_Hiber.DmParentLev AS DmParentLev,
       b1.B00 AS B00," +
            "b1.Dmcod AS GkDmcod, b1.NodeID AS NodeID,bv.b00v,'DW' as type,jb02.inpfrq as gkorder,zb02.inpfrq as inpfrq "+
  " from zb02_hiber "+
" INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + nodeId + "'" +
" inner join jb02 on jb02.dmcod=b1.dmcod and jb02.nodeid=b1.nodeid "+
" inner join zb02 on zb02.dmcod=zb02_hiber.dmcod " +
" left join B01Virtual_B00 bvr on bvr.b00=zb02.dmcod " +
" left join B01Virtual bv on bv.b00v=bvr.b00v " +
" where " +
           @" cast(ZB02_Hiber.dmcod as varchar(36)) in ('" + s.Substring(0, s.Length).Replace(":", "','") + @"') ";
               // Adds the chosen virtual units as level-1 rows. Each one's inpfrq is the smallest
               // inpfrq among its member units in strUnit, so it sorts beside its earliest member.
               if (strUnitV != "")
               {
                   strSql = strSql + " union " + 


    @"  select distinct bv.b00v as DmCod,'00000000-0000-0000-0000-000000000000' as DmParentCod,1 as DmParentLev,bv.b00v as b00," +
        "jb02.dmcod as GKDmcod,jb02.nodeid ,bv.b00v,'DW_V' as type,jb02.inpfrq as gkorder,B01Virtual_inpfrq.inpfrq as inpfrq " +
        "from B01Virtual bv  " +
        "inner join jb02 on jb02.dmcod=bv.jb02dmcod and jb02.nodeid=bv.nodeid " +
        "inner join " +
 @" (
  select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual 
  inner join 
  B01Virtual_B00 
  on B01Virtual.b00v = B01Virtual_B00.b00v 
  inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod 
   where B01Virtual_B00.b00 in ('" + strUnit.Substring(0, strUnit.Length - 1).Replace(",", "','") + @"') 
group by B01Virtual.b00v ) B01Virtual_inpfrq
 on B01Virtual_inpfrq.b00v=bv.b00v 
 where 
 jb02.nodeid='" + nodeId + "' and " + 
 @"
        bv.b00v in
 ('" + strUnitV.Substring(0, strUnitV.Length - 1).Replace(",", "','") + @"') 
";
               }
               // typeorder puts virtual units (1) before ordinary units (2) when the group order
               // and inpfrq are equal.
               strSql+= @" ) t order by gkorder,inpfrq,typeorder ";
               #endregion

                DataTable searchDt = DataSource.ExecuteQuery(strSql);



                Hashtable allLev = new Hashtable();
                foreach (DataRow dr in searchDt.Rows)
                {
                    // Every row is tried as a root. searchunit and delunit are shared across these
                    // calls, so units already placed as children are not counted as roots again.
                    LevClass ll = GetUnitLev(dr["DmCod"] + "", dr["DmParentCod"] + "", dr["DmParentLev"] + "", strPersonId, dr["GkDmcod"] + "", dr["type"] + "", ref searchunit, ref delunit, ref searchDt);
                    // Only the first tree built for a code is kept.
                    if (!allLev.ContainsKey(dr["DmCod"] + ""))
                    {
                        allLev.Add(dr["DmCod"] + "", ll);
                    }
                }
                // What is left in searchunit are the top-level units, in the order they were first
                // added.
                string[] arrsearch = searchunit.Replace("'", "").Split(',');
                for (int i = 0; i < arrsearch.Length; i++)
                {
                    if (arrsearch[i] != "")
                    {
                        LevClass ll = null;
                        if (allLev.ContainsKey(arrsearch[i]))
                        {
                            ll = (LevClass)allLev[arrsearch[i]];

                            string key = ll.strKey;
                            if (key != "")
                            {
                                // A key not yet in htGk is added by the indexer setter. The null
                                // value plus a string gives just that string.
                                htGk[key] = htGk[key] + ll.html;
                            }
                        }
                    }
                }


                // Every htGk entry gets a page, including groups that received no tree HTML.
                foreach (DictionaryEntry xml in htGk)
                {
                    string strUnitHtmlPath = strHtmlFilePath + xml.Key + ".htm";
                    string HtmlName = xml.Key.ToString();
                    // The display name is the text before the first "(" of the "dmcpt(dmcod)" key.
                    HtmlName = HtmlName.Substring(0, HtmlName.IndexOf('('));

                    // Breadcrumb from the unit folder back to the start page, then the group name.
                    string placeHtml = "<a href = '..\\" + indexPageName + ".htm'>"+indexName+"</a>->" + HtmlName;

                    form.Ctx.Put("pagename", HtmlName);
                    form.Ctx.Put("placelink", placeHtml);
                    form.Ctx.Put("unit", xml.Value);
                    strPage = VelocityHelper.Evaluate(form.Ctx, _TemplateTxtPath);
                    CreateFile(strUnitHtmlPath, strPage);
                }




            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 单位职数配备页面
        /// </summary>
        /// <param name="strUnit"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public bool UnitPZPageSetup(string strUnit, ref ActionForm form)
        {
            bool ret = true;

            string _TemplateTxtPath = TemplatePath + @"\unitbz.htm";

            if (!File.Exists(strAppPath + @"\" + _TemplateTxtPath))
            {
                return true;
            }

            string strHtmlFilePath = strBackPath + @"\part\";

        
            string strPage = "";

            if (!CreateFolder(strHtmlFilePath))
            {
                return false;
            }
            SqlConnection gbdbCon = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlCommand cint = gbdbCon.CreateCommand();
            cint.CommandTimeout = 0;
            try
            {
                gbdbCon.Open();
                cint.CommandType = CommandType.Text;
                #region 创建临时表
                // Creates #tb09, which is read back after the stored procedure runs.
                cint.CommandText = "if not exists(select   *   from   sysobjects   where   name   =   '#tb09') create table #tb09 ([b00] [uniqueidentifier] not null ,b0101 nvarchar(100),yp nvarchar(4000),sp nvarchar(4000),kqdesc nvarchar(4000)) ";
                cint.ExecuteNonQuery();
                #endregion
                #region 统计执行
                // Units are sent in batches of 320. In the first batch, indexes 0–79 go to
                // @strUnits1, 80–159 to @strUnits2, 160–239 to @strUnits3 and 240–319 to
                // @strUnits4.
                string[] arrUnits = strUnit.Split(',');
                int tCount = 1;
                // Ceiling division. For example, 700 entries give 700/320 = 2 remainder 60, so 3
                // batches.
                if (arrUnits.Length > 320)
                    tCount = (arrUnits.Length % 320 == 0) ? (arrUnits.Length / 320) : (arrUnits.Length / 320 + 1);

                cint.CommandType = CommandType.StoredProcedure;
                cint.CommandText = "GBXXGL_QXGKDWGBCQB_Stat";
                for (int j = 0; j < tCount; j++)
                {
                    string unitIDs1 = ""; string unitIDs2 = ""; string unitIDs3 = ""; string unitIDs4 = "";
                    int jCount = j + 1;
                    int jIndex = j * 320;
                    int jnum = jCount * 320;
                    // The last batch ends at the array length. For example, with 700 entries,
                    // batch 3 covers indexes 640–699.
                    jnum = jnum > arrUnits.Length ? arrUnits.Length : jnum;
                    for (int k = jIndex; k < jnum; k++)
                    {
                        string strVal = arrUnits[k];
                        // The empty entry left by the trailing comma is skipped.
                        if (strVal != "")
                        {
                            strVal = "'" + strVal + "'";
                            if (k < (jCount) * 80)
                                unitIDs1 = unitIDs1 == "" ? strVal : unitIDs1 + "," + strVal;
                            else if (k >= (jCount) * 80 && k < (jCount) * 160)
                                unitIDs2 = unitIDs2 == "" ? strVal : unitIDs2 + "," + strVal;
                            else if (k >= (jCount) * 160 && k < (jCount) * 240)
                                unitIDs3 = unitIDs3 == "" ? strVal : unitIDs3 + "," + strVal;
                            else if (k >= (jCount) * 240 && k < (jCount) * 320)
                                unitIDs4 = unitIDs4 == "" ? strVal : unitIDs4 + "," + strVal;
                        }
                    }
                    // The command object is reused for every batch, so old parameters must be
                    // cleared first.
                    cint.Parameters.Clear();
                    cint.Parameters.Add(new SqlParameter("@strUnits1", unitIDs1));
                    cint.Parameters.Add(new SqlParameter("@strUnits2", unitIDs2));
                    cint.Parameters.Add(new SqlParameter("@strUnits3", unitIDs3));
                    cint.Parameters.Add(new SqlParameter("@strUnits4", unitIDs4));
                    cint.Parameters.Add(new SqlParameter("@node", UserRight.GetNodeId()));
                    cint.ExecuteNonQuery();
                }
                #endregion

                // Two SELECTs in one batch. Fill puts the #tb09 rows in Tables[0] and the
                // unit/group list in Tables[1].
                string strSql = " select * from #tb09 ;" +
                                "select  distinct zb02.dmcod as b00,zb02.DmAbr1 as b0101,zb02.inpfrq as dworder,jb02.dmcod,jb02.dmcpt,jb02.inpfrq as gkorder " +
                                  "from  b01_jb02_r br inner join jb02 on br.nodeid = jb02.nodeid and jb02.dmcod = br.dmcod " +
                                "inner join zb02 on zb02.dmcod=br.b00 " +
                                "where br.nodeid='" + UserRight.GetNodeId().ToString() + "' and zb02.dmcod in ('" + strUnit.Substring(0, strUnit.Length - 1).Replace(",", "','") + "') order by dworder,gkorder ;";

                cint.CommandType = CommandType.Text;
                cint.CommandText = strSql;
                SqlDataAdapter sda = new SqlDataAdapter(cint);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                DataTable dt09 = ds.Tables[0];
                DataTable dtUnInfo = ds.Tables[1];

                PZInfo pzInfo = new PZInfo();
                foreach (DataRow dr in dtUnInfo.Rows)
                {
                    string b00abr1 = dr["dmcod"] + "";
                    string GKName = dr["dmcpt"] + "";
                    string strb00 = dr["b00"] + "";
                    string strb0101 = dr["b0101"] + "";
                    #region 赋值实体及生成静态页面
                    // Units without a #tb09 row still get a page, with only name and id set on
                    // PZInfo.
                    DataRow[] drs09 = dt09.Select("b00 = '" + strb00 + "'");
                    pzInfo = new PZInfo();
                    pzInfo.B0101 = strb0101;
                    pzInfo.B00 = strb00;
                    if (drs09.Length != 0)
                    {
                        pzInfo.YP = drs09[0]["yp"] + "";
                        pzInfo.SP = drs09[0]["sp"] + "";
                        pzInfo.KQ = "";
                        pzInfo.KQDesc = drs09[0]["kqdesc"] + "";
                    }
                    // File name abbreviation + id + "_职数.htm", the same name PersonPageSetup uses
                    // for b09link.
                    string strUnitHtmlPath = strHtmlFilePath + strb0101 + strb00 + "_职数.htm";
                    // htPlace[strb00] was set by GetUnitHtml. If it is missing, the concatenation
                    // yields empty text, not an exception.
                    string placeHtml = "<a href = '..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\unit\\" +
                        htPlace[strb00] + ".htm'>" + GKName + "</a>-><a href='..\\part\\" + strb0101 + strb00 + ".htm'>" + strb0101 + "</a>->职数配备情况";
                    form.Ctx.Put("pagename", strb0101 + "职数配备情况");
                    form.Ctx.Put("placelink", placeHtml);
                    form.Ctx.Put("pz", pzInfo);
                    strPage = VelocityHelper.Evaluate(form.Ctx, _TemplateTxtPath);
                    CreateFile(strUnitHtmlPath, strPage);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                ret = false;
            }
            finally
            {
                cint.CommandType = CommandType.Text;
                // Runs in finally, so the temp table is dropped on the connection after both
                // success and failure.
                cint.CommandText = "if  exists(select   *   from   sysobjects   where   name   =   '#tb09') drop table #tb09";
                cint.ExecuteNonQuery();
                gbdbCon.Close();
            }

            return ret;
        }

        /// <summary>
        /// 单位编制页面
        /// </summary>
        /// <param name="strUnit"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public bool UnitBZPageSetup(string strUnit, ref ActionForm form)
        {
            bool ret = true;

            string _TemplateTxtPath = TemplatePath + @"\unitbianzhi.htm";

            if (!File.Exists(strAppPath + @"\" + _TemplateTxtPath))
            {
                return true;
            }

            string strHtmlFilePath = strBackPath + @"\part\";


            string strPage = "";
            if (!CreateFolder(strHtmlFilePath))
            {
                return false;
            }
            try
            {

                // Same unit/group query as the staffing page, ordered by unit inpfrq and then
                // group inpfrq.
                string strSql = "select  distinct zb02.dmcod as b00,zb02.DmAbr1 as b0101,zb02.inpfrq as dworder,jb02.dmcod,jb02.dmcpt,jb02.inpfrq as gkorder " +
                 "from  b01_jb02_r br inner join jb02 on br.nodeid = jb02.nodeid and jb02.dmcod = br.dmcod " +
                 "inner join zb02 on zb02.dmcod=br.b00 " +
                 "where br.nodeid='" + UserRight.GetNodeId().ToString() + "' and zb02.dmcod in ('" + strUnit.Substring(0, strUnit.Length - 1).Replace(",", "','") + "') order by dworder,gkorder ";

                DataTable dtUnInfo = DataSource.ExecuteQuery(strSql);
                foreach (DataRow dr in dtUnInfo.Rows)
                {
                    string b00abr1 = dr["dmcod"] + "";
                    string GKName = dr["dmcpt"] + "";
                    string strb00 = dr["b00"] + "";
                    string strb0101 = dr["b0101"] + "";
                    #region 赋值实体及生成静态页面
                 
                    string strUnitHtmlPath = strHtmlFilePath + strb0101 + strb00 + "_编制.htm";
                    // Breadcrumb: start page, group unit page, unit part page, then this page's
                    // label.
                    string placeHtml = "<a href = '..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\unit\\" +
                        htPlace[strb00] + ".htm'>" + GKName + "</a>-><a href='..\\part\\" + strb0101 + strb00 + ".htm'>" + strb0101 + "</a>->编制情况";
                    form.Ctx.Put("pagename", strb0101 + "编制情况");
                    form.Ctx.Put("placelink", placeHtml);
                    strPage = VelocityHelper.Evaluate(form.Ctx, _TemplateTxtPath);
                    CreateFile(strUnitHtmlPath, strPage);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 单位三定方案
        /// </summary>
        /// <param name="strUnit"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public bool UnitSanDingPageSetup(string strUnit, ref ActionForm form)
        {
            bool ret = true;

            string _TemplateTxtPath = TemplatePath + @"\unitsanding.htm";

            if (!File.Exists(strAppPath + @"\" + _TemplateTxtPath))
            {
                return true;
            }

            string strHtmlFilePath = strBackPath + @"\sanding\";


            string strPage = "";
            if (!CreateFolder(strHtmlFilePath))
            {
                return false;
            }
            try
            {

                string strSql = "select  distinct zb02.dmcod as b00,zb02.DmAbr1 as b0101,zb02.inpfrq as dworder,jb02.dmcod,jb02.dmcpt,jb02.inpfrq as gkorder " +
                 "from  b01_jb02_r br inner join jb02 on br.nodeid = jb02.nodeid and jb02.dmcod = br.dmcod " +
                 "inner join zb02 on zb02.dmcod=br.b00 " +
                 "where br.nodeid='" + UserRight.GetNodeId().ToString() + "' and zb02.dmcod in ('" + strUnit.Substring(0, strUnit.Length - 1).Replace(",", "','") + "') order by dworder,gkorder ";

                DataTable dtUnInfo = DataSource.ExecuteQuery(strSql);
                foreach (DataRow dr in dtUnInfo.Rows)
                {
                    string b00abr1 = dr["dmcod"] + "";
                    string GKName = dr["dmcpt"] + "";
                    string strb00 = dr["b00"] + "";
                    string strb0101 = dr["b0101"] + "";
                    #region 赋值实体及生成静态页面

                    // No suffix on this file name, unlike the part\ pages; the separate sanding
                    // folder keeps it apart.
                    string strUnitHtmlPath = strHtmlFilePath + strb0101 + strb00 + ".htm";
                    string placeHtml = "<a href = '..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\unit\\" +
                        htPlace[strb00] + ".htm'>" + GKName + "</a>-><a href='..\\part\\" + strb0101 + strb00 + ".htm'>" + strb0101 + "</a>->三定方案";
                    form.Ctx.Put("pagename", strb0101 + "三定方案");
                    form.Ctx.Put("placelink", placeHtml);
                    strPage = VelocityHelper.Evaluate(form.Ctx, _TemplateTxtPath);
                    CreateFile(strUnitHtmlPath, strPage);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 生成人员单位页面PersonSetup方法
        /// </summary>
        /// <param name="strPersonId">人员id</param>
        /// <returns></returns>
        public bool PersonPageSetup(string strPersonId, string jgSql, string jgJoinSql, ref ActionForm form)
        {
            string _TemplateTxtPath = TemplatePath + @"\person.htm";

            string strPage = "";

            string strHtmlFilePath = strBackPath + @"\part\";

            if (!CreateFolder(strHtmlFilePath))
            {
                return false;
            }
            string Ids = strPersonId;
            // Reads the last character, so strPersonId must not be empty. Execute calls this only
            // when it is not.
            if (strPersonId.Substring(strPersonId.Length - 1, 1) == ",")
            {
                Ids = strPersonId.Substring(0, strPersonId.Length - 1);
            }
            // The trailing comma leaves an empty last element, which the insert loop skips.
            string[] idsArray = strPersonId.Split(',');
            int maxCount = 1000;
            int tCount = 1;
            int minNum = 0;
            int maxNum = 0;
            string strId = "";

            string strSql = "";
            // Ceiling division. For example, 2500 entries give 2 remainder 500, so 3 batches.
            if (idsArray.Length > maxCount)
            {
                tCount = idsArray.Length / maxCount;
                tCount = idsArray.Length % maxCount == 0 ? tCount : tCount+1;
            }

            SqlConnection gbdbCon = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlCommand cint = gbdbCon.CreateCommand();
            cint.CommandTimeout = 0;
            try
            {
                gbdbCon.Open();
                if (idsArray.Length > 0)
                {
                    cint.CommandType = CommandType.Text;
                    strSql = "if not exists(select   *   from   sysobjects   where   name   =   '#tls') create table #tls (a00 uniqueidentifier,b00 uniqueidentifier) ";
                    cint.CommandText = strSql;
                    cint.ExecuteNonQuery();

                    for (int n = 1; n <= tCount; n++)
                    {
                        // Batch n covers indexes (n-1)*1000 through n*1000-1, clipped to the last
                        // index. For example, with 2500 entries, batch 3 covers 2000–2499.
                        minNum = (n - 1) * maxCount;
                        maxNum = maxCount * n - 1;
                        maxNum = maxNum < idsArray.Length ? maxNum : idsArray.Length - 1;
                        strSql = "";
                        for (int i = minNum; i <= maxNum; i++)
                        {
                            strId = idsArray[i];
                            // An entry "a00:b00" becomes values ('a00','b00'). Empty entries and a
                            // bare ":" are skipped.
                            if (strId != "" && strId != ":")
                                strSql = strSql + @" insert into #tls(a00,b00) values ('" + strId.Replace(":", "','") + "');";
                        }
                        cint.CommandText = strSql;
                        cint.ExecuteNonQuery();
                    }
                }
                // Node type "1" reads preformatted base info and the current post list. Other node
                // types read separate fields that PersonInfoSetup assembles into one sentence.
                if (nodeType == "1")
                {
                    // newid() gives each row its own personid. It goes into file names and links,
                    // so two persons with the same name do not overwrite each other's pages.
                    strSql = @"select distinct newid() as personid,
    db1.a00 as a00,db1.b00 as b00 ,a01.a0101 as a0101," +
                        "zb02.DmAbr1 as b0101, a01f.getpersonbaseinf as baseinf,a01f.a02_a0215_all_MingCe as xrzw,a01.BJXA0106 as photoname,af2.a02_order  " +
                    "from   #tls as db1 " +
                    "left join a01 on a01.a00 = db1.a00   " +
                    "left join a01_function as a01f on a01.a00 = a01f.a00 " +
                    "left join b01 on b01.b00 = db1.b00 " +
                    " left join zb02 on zb02.dmcod=b01.b00 " +
                    " left join a02_function af2 on af2.a00=a01.a00 and af2.a0201b=db1.b00 order by af2.a02_order,a01.a0101 ";
                }
                else
                {
                    // jgSql is placed as a column expression and jgJoinSql as an extra join, both
                    // taken from the request context in Execute.
                    strSql = "select  newid() as personid, db1.a00 as a00,db1.b00 as b00 ,a01.a0101 as a0101,zb02.DmAbr1 as b0101, " +
                    "gb22611.dmcpt as sex,dbo.datefmt2(a01.a0107)+ltrim(rtrim(str(DATEPART(dd,a01.a0107))))+'日' as birth,dbo.GetAge(a01.a0107) as age, " + jgSql + " as jiguan," +
                    "a01.a0114b,isnull(zb01.dmcpt,'') as csd ,a01.BJXA0114c as csdbc," +
                    "GB3304.dmcpt as minzhu,a01.a0141 as a0141,gb4762.dmcpt as zzmm ,dbo.datefmt2(a01.a0144)+ltrim(rtrim(str(DATEPART(dd,a01.a0144))))+'日' as parttime, " +
                    "dbo.datefmt2(a01.A0134)+ltrim(rtrim(str(DATEPART(dd,a01.A0134))))+'日' as jobtime," +
                     "a01f.a02_a0215_all_mingce as job , a01.BJXA0106 as photoname,af2.a02_order  " +
                    " from   #tls as db1 " +
                    " left join a01 on a01.a00 = db1.a00   " +
                    " left join a01_function as a01f on a01.a00 = a01f.a00 " +
                    " left join b01 on b01.b00 = db1.b00 " +
                    " left join zb02 on zb02.dmcod=b01.b00  " +
                    "left join gb22611 on a01.a0104 = gb22611.dmcod  left join GB3304 on GB3304.dmcod = a01.a0117  left join GB4762 on GB4762.dmcod = a01.a0141 "+
              "left join zb01 on zb01.dmcod = a01.a0114b " + jgJoinSql +
                " left join a02_function af2 on af2.a00=a01.a00 and af2.a0201b=db1.b00 order by af2.a02_order,a01.a0101 ";
                }

                cint.CommandText = strSql;
                SqlDataAdapter sda = new SqlDataAdapter(cint);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                DataTable dtPersonInfo = ds.Tables[0];
                int n0 = 0;
                foreach (DataRow dr in dtPersonInfo.Rows)
                {
                    n0++;
                    string b00 = dr["b00"].ToString();
                    // Only units registered by GetUnitHtml get person pages. With no unit list,
                    // htUnit stays empty and nothing is written here.
                    if (htUnit.Contains(b00))
                    {
                        // The first person that fails stops the whole step.
                        if (!PersonInfoSetup(dr, ref form))
                        {
                            return false;
                        }
                    }
                    else
                        continue;
                }

                // htUnit values now hold the person list items appended by PersonInfoSetup.
                foreach (DictionaryEntry xml in htUnit)
                {
                    string sqlbase = "select DmAbr1 from zb02 where dmcod = '" + xml.Key + "'";
                    string strUnitHtmlName = DataSource.ExecuteScalar(sqlbase) + "";
                    string strUnitHtmlPath = strHtmlFilePath + strUnitHtmlName + xml.Key + ".htm";
                    string placeHtml = htPlace[xml.Key] + "";
                    // htUnit and htPlace are filled together in GetUnitHtml, so each key here has
                    // a "dmcpt(dmcod)" value containing "(".
                    placeHtml = placeHtml.Substring(0, placeHtml.IndexOf("("));
                    // Link names match the files written by UnitPZPageSetup, UnitBZPageSetup and
                    // UnitSanDingPageSetup.
                    string b09LinkPath = @"..\part\" + strUnitHtmlName + xml.Key + @"_职数.htm";
                    string bzLinkPath = @"..\part\" + strUnitHtmlName + xml.Key + @"_编制.htm";
                    string sdLinkPath = @"..\sanding\" + strUnitHtmlName + xml.Key + @".htm";

                    #region 获取该单位的上级单位
                    // Finds the level-1 hierarchy parent of the unit, matching only when
                    // b01.BJXB0104 equals '2'. A found parent adds a breadcrumb step to its part
                    // page.
                    string sql = @"select zb02_1.dmcod,zb02_1.dmabr1 from zb02 LEFT JOIN dbo.ZB02_Hiber
                                     ON zb02.DmCod=dbo.ZB02_Hiber.DmCod AND dmparentlev='1' 
                                     LEFT JOIN B01 ON zb02.DmCod=b01.b00 
                                     LEFT JOIN zb02 zb02_1 ON zb02_1.dmcod = dbo.ZB02_Hiber.DmParentCod
                                     WHERE b01.BJXB0104='2' AND zb02.DmCod='{0}'";
                    sql = string.Format(sql, xml.Key);
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    string placelink ="";
                    if (dt.Rows.Count > 0)
                    {
                        placelink = "<a href = '..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\unit\\" +
                        htPlace[xml.Key] + ".htm'>" + placeHtml + "</a>-></a>-><a href='..\\part\\" +
                        dt.Rows[0][1].ToString() + dt.Rows[0][0].ToString() + ".htm'>" + dt.Rows[0][1].ToString() + "</a>->" + strUnitHtmlName;
                    }
                    else
                    {
                        placelink = "<a href = '..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\unit\\" +
                        htPlace[xml.Key] + ".htm'>" + placeHtml + "</a>->" + strUnitHtmlName;
                    }
                    #endregion





                    form.Ctx.Put("pagename", strUnitHtmlName);
                    form.Ctx.Put("placelink", placelink);
                    form.Ctx.Put("person", xml.Value);
                    form.Ctx.Put("b09link", b09LinkPath);
                    form.Ctx.Put("bzlink", bzLinkPath);
                    form.Ctx.Put("sdlink", sdLinkPath);
                    strPage = VelocityHelper.Evaluate(form.Ctx, _TemplateTxtPath);
                    CreateFile(strUnitHtmlPath, strPage);
                }

            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                cint.CommandText = "if  exists(select   *   from   sysobjects   where   name   =   '#tls') drop table #tls";
                cint.ExecuteNonQuery();
                gbdbCon.Close();
            }
            return true;
        }

#region 单位人员信息页面生成
        /// <summary>
        /// PersonSetup子方法，生成人员信息页面
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        public bool PersonInfoSetup(DataRow dr, ref ActionForm from)
        {


            string a0000 = dr["A00"].ToString();
            // Removes full-width spaces from the name, which also goes into file names.
            string strPersonName = dr["a0101"].ToString().Replace("　", "");
            string unit = dr["B00"].ToString();
            string personid = dr["PersonID"].ToString();

            string abr1 = dr["B0101"].ToString();
            string personUnitFilePath = strBackPath + @"\person\" + abr1 + unit + @"\";
            string strPage = "";
            string bapString = "";
            string baseInfo = "";
            string photoName = "";
            string xrzw = "";
            // The link target person\abbr+unit\name+personid.htm is the same path written at the
            // end of this method.
            htUnit[unit] = htUnit[unit] + "<li><a href = '..\\person\\" + abr1 + unit + @"\" +
                 strPersonName + personid + ".htm'>" + strPersonName + "</a></li>";
            string n = strPersonName+":"+abr1+":"+personid;
            // Example entry "Name:Abbr:guid:U1". Entries are joined with commas and read by the
            // search page template.
            searchStr = searchStr == "" ? n+":"+unit : searchStr + "," + n + ":" + unit;

            try
            {
                if (nodeType == "1")
                {
                    baseInfo = dr["baseinf"] + "";
                    photoName = dr["photoname"] + "";
                    xrzw = dr["xrzw"] + "";
                }
                else
                {
                    // Builds a sentence from sex, the minzhu column, age and birth date. Then
                    // comes the jiguan text if present, otherwise birthplace plus its supplement.
                    baseInfo = dr["sex"] + @"，" + dr["minzhu"] + "，" +
                         dr["age"] + "岁(" + dr["birth"] + @"出生),";
                       if (dr["jiguan"] + "" != "")
                       {
                           baseInfo = baseInfo + dr["jiguan"] + "人 ，";
                       }
                       else if (dr["csd"] + "" != "" || dr["csdbc"] + "" != "")
                       {
                           baseInfo = baseInfo + dr["csd"] + dr["csdbc"] + @"人，";
                       }

                    baseInfo = (baseInfo + dr["zzmm"]) ?? "";
                    // Codes "01" and "02" get one wording for the date clause, "12" and "13" get
                    // no date clause, and every other code gets the other wording.
                    if (dr["a0141"] + "" == "01" || dr["a0141"] + "" == "02")
                    {
                        baseInfo = baseInfo + "(" + dr["parttime"] + @"参加组织)，";
                    }
                    else if ((dr["a0141"] + "" != "12") && (dr["a0141"] + "" != "13"))
                    {
                        baseInfo = baseInfo + "(" + dr["parttime"] + @"加入)，";
                    }
                    if (dr["jobtime"] + "" != "")
                        baseInfo = baseInfo + dr["jobtime"] + @"参加工作。";
                    if (dr["job"] + "" != "")
                        baseInfo = baseInfo + dr["job"] + @"。";
                    photoName = dr["photoname"] + "";
                }
                from.Ctx.Put("personname", strPersonName);
                from.Ctx.Put("pagename", strPersonName);
                from.Ctx.Put("baseinfo", baseInfo);
                from.Ctx.Put("xianrenzhiwu", xrzw);
                string placeHtml = htPlace[unit] + "";
                // Label is the group name before "(".
                placeHtml = placeHtml.Substring(0, placeHtml.IndexOf("("));
                
                #region 获取该单位的上级单位
                string sql = @"select zb02_1.dmcod,zb02_1.dmabr1 from zb02 LEFT JOIN dbo.ZB02_Hiber
                                     ON zb02.DmCod=dbo.ZB02_Hiber.DmCod AND dmparentlev='1' 
                                     LEFT JOIN B01 ON zb02.DmCod=b01.b00 
                                     LEFT JOIN zb02 zb02_1 ON zb02_1.dmcod = dbo.ZB02_Hiber.DmParentCod
                                     WHERE b01.BJXB0104='2' AND zb02.DmCod='{0}'";
                sql = string.Format(sql, unit);
                DataTable dt = DataSource.ExecuteQuery(sql);
                string placelink = "";
                if (dt.Rows.Count > 0)
                {
                    // Person pages sit two folders below the output root, so every link starts
                    // with ..\..\.
                    placelink = "<a href = '..\\..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\..\\unit\\" +
                    htPlace[unit] + ".htm'>" + placeHtml + "</a>-><a href='..\\..\\part\\" +
                    dt.Rows[0][1].ToString() + dt.Rows[0][0].ToString() + ".htm'>" + dt.Rows[0][1].ToString() + "</a>-><a href='..\\..\\part\\" + abr1 + unit + ".htm'>" + abr1 + "</a>";
                }
                else
                {
                    placelink = "<a href = '..\\..\\" + indexPageName + ".htm'>" + indexName + "</a>-><a href='..\\..\\unit\\" +
                    htPlace[unit] + ".htm'>" + placeHtml + "</a>-><a href='..\\..\\part\\" + abr1 + unit + ".htm'>" + abr1 + "</a>";
                }
                from.Ctx.Put("infoplacelink", placelink);
                #endregion
                string myPath = AppDomain.CurrentDomain.BaseDirectory;
                string remarkFilePath = strBackPath + @"\photopage\photo";
                string remarkFilePath1 = strBackPath + @"\photopage";
                // CreateFolder does nothing when the folder exists, so repeating this per person
                // only checks for it.
                if (!CreateFolder(remarkFilePath1))
                {
                    return false;
                }
                if (!CreateFolder(remarkFilePath))
                {
                    return false;
                }
                // A missing source photo still counts as success. A photo already copied for
                // another person is kept.
                if (!SingleFileCopy(strPhotoPath, photoName, remarkFilePath))
                {
                    return false;
                }
                string photopath  =  @"..\..\photopage\photo\" + photoName;
                string photopage =  @"..\..\photopage\" + a0000+abr1 + @"photo.htm";
                from.Ctx.Put("photopath", photopath);
                from.Ctx.Put("photopage", photopage);
                if (!SingleFileCopy(strPhotoPath, photoName, remarkFilePath))
                {
                    return false;
                }
                // For each infoset the query is formatted with this person's a00. The description
                // is stored under the lowercase code and the table under code + "dt"; for example,
                // "a02" and "a02dt".
                for (int i = 0; i < arrInfoset_dmcod.Length; i++)
                {
                    if (arrInfoset_dmcod[i]!="")
                    {
                        string infoSql = string.Format(arrInfoset_SQL[i], a0000);
                        DataTable infoDt = DataSource.ExecuteQuery(infoSql);
                        string strDtName=arrInfoset_dmcod[i].ToLower()+"dt";
                        from.Ctx.Put(arrInfoset_dmcod[i].ToLower(), arrInfoset_dmcpt[i]);
                        from.Ctx.Put(strDtName, infoDt);
                    }
                }

                // Rendered once in INIBaseInfo and reused for every person.
                from.Ctx.Put("strInfoSet", strInfoSet_html);
                strPage = VelocityHelper.Evaluate(from.Ctx, strInfoTemplage);

                string htmlName = personUnitFilePath + strPersonName + personid + ".htm";
                CreateFile(htmlName, strPage);
            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Renders the photo page for one person into photopage\, unless a file with that name
        /// already exists. _personpage points back to the person page. Any exception returns false.
        /// </summary>
        public bool personPhotoPage(string strPID,string strPhotoPath, string strUid, string strPersonName, string personGuid, ref ActionForm form)
        {



            string photoPageFolder = strBackPath + @"\photopage\";
            string strTemplate = TemplatePath + "\\personphotopage.htm";
            string strPage = "";

            string htmlName = photoPageFolder + strPID + strUid + "photo.htm";
            try
            {
                string personphotopath = strPersonName + ".htm";
                if (!File.Exists(htmlName))
                {
                    form.Ctx.Put("_personpage", @"..\person\" + strUid + @"\" + strPersonName + personGuid + ".htm");
                    form.Ctx.Put("_photopath", strPhotoPath);
                    strPage = VelocityHelper.Evaluate(form.Ctx, strTemplate);
                    CreateFile(htmlName, strPage);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// 获取信息集指定查询语句
        /// </summary>
        /// <param name="strTabCod"></param>
        /// <returns></returns>
        public string GetInfoSelectSql(string strTabCod)
        {
            string selectSql = "";
            string orderby = "";
            switch (strTabCod.ToLower())
            {
                case "a02":
                    // Unit and post text join the coded name with the free-text supplement. isnull
                    // keeps one missing part from blanking the whole value.
                    selectSql = @"select isnull(zb02.dmcpt,'')+isnull(a02.BJXA0201C,'') as unitname,"+
                           "isnull(zb08.dmcpt,'')+isnull(A0217,'') as job,"+
                           "zb09.dmcpt as zhiji,"+
                           "dbo.datefmt3(a02.a0243) as time,"+
                           "A0229 as fgwork,"+
                           "ZB14.dmcpt as rzzt "+
                    "from a02 left join zb02 on zb02.dmcod = a02.a0201b  " +
                    "left join zb08 on zb08.dmcod = a02.a0215b  " +
                    "left join zb09 on zb09.dmcod = a0221  "+
                    "left join ZB14 on ZB14.dmcod = a02.a0255  ";
                    break;
                case "bjja16"://奖惩
                    selectSql = "select dbo.datefmt3(BJJA1601) as startdate,dbo.datefmt3(BJJA1602) as enddate,"+
                        "bjja1603 from bjja16 ";
                    orderby = " order by startdate";
                    break;
                case "bjja08":
                    selectSql = "select dbo.datefmt3(BJJA0803) as startdate,dbo.datefmt3(BJJA0804) as enddate, "+
                    " dbo.BJJA08_BJJA0801_JBCL(zb64.dmcod,zb64.dmcpt,BJJA0813,BJJA0811) as xueli , " +
                    "bjja08.BJJA0806 as school ," +
                    "gb6864.dmcpt as xuewei," +
                    "dbo.datefmt3(BJJA0831) as xueweidate,bjja08.BJJA0813 AS xllb,BJJA0811 AS wcqk,BJJA0809 as zy " +
                    "from bjja08 left join zb64 on zb64.dmcod = bjja08.bjja0801  " +
                    "left join gb6864 on gb6864.dmcod = bjja08.BJJA0830 ";

                    orderby = " order by startdate";
                    break;
                case "a14z2":
                    selectSql = "select dbo.datefmt3(A14Z211) as date ," +
                      "bjxa14Z214C as part ," +
                      "ZB65AndZB66.dmcpt as name," +
                      "BJXA14Z204C as buchong from A14Z2 left join ZB65AndZB66 on ZB65AndZB66.dmcod = A14Z2.A14Z204B";
                    orderby = " order by date";
                    break;
                case "a14z3":
                    selectSql = "select dbo.datefmt3(A14Z307) as date," +
                       "BJXA14Z311C as part," +
                       "ZB67.dmcpt as name," +
                       "BJXA14Z304C as buchong from A14Z3 left join ZB67 on ZB67.dmcod = A14Z3.A14Z304B ";
                    orderby = " order by date";
                    break;
                case "a06":
                    selectSql = "select dbo.datefmt3(a0604) as date,"+
                    "GB8561.dmcpt as name from a06   left join GB8561 on GB8561.dmcod = a06.A0601 ";
                    orderby = " order by date";
                    break;
                case "a37":
                    selectSql = "select a3707a as jobphone ," +
                     "A3711 as address," +
                     "A3707B as homephone," +
                     "BJXA3702 as otherphone,"+
                     "A3707C as mobile from a37";
                    break;
                case "a36":
                    selectSql = "select GB4761.dmcpt as relation," +
                     "a3601 as name," +
                     "dbo.datefmt3(A3607) as birth," +
                    "GB4762.dmcpt as part," +
                    "a36.a3611 as job,"+
                    "a36.A3641 as isDeath,"+
                    "zb56.dmcpt as DeathDesc from a36 left join gb4761 on gb4761.dmcod =  a36.A3604B  " +
                    "left join GB4762 on GB4762.dmcod = a36.A3627  left join zb56 on zb56.dmcod = a36.A3641 ";
                    // Relatives sort by the relation code's inpfrq, then by birth date.
                    orderby = " order by gb4761.inpfrq Asc,A36.A3607 Asc ";
                    break;
                default:
                    selectSql = "";
                    break;
            }
            if (selectSql != "")
            {
                // Only a02 adds the extra a0255=1 filter to the person condition.
                if (strTabCod.ToLower() == "a02")
                {
                    selectSql = selectSql + " where " + strTabCod + ".a00 = '{0}' and a02.a0255=1 " + orderby;
                }
                else
                {
                    selectSql = selectSql + " where " + strTabCod + ".a00 = '{0}' " + orderby;
                }
            }
            return selectSql;

        }

#endregion


        /// <summary>
        /// Writes the name search page at the output root, passing searchStr to the template. It
        /// must run after PersonPageSetup, which fills searchStr. Any exception returns false.
        /// </summary>
        public bool SearchPageSetUp(ref ActionForm form)
        {

            string strSearchFilePath = strBackPath + @"按姓名查询.htm";


            string strTemplatePath = TemplatePath + @"\按姓名查询.htm";
            string strPage = "";
            string strcontent = "";
            try
            {
                form.Ctx.Put("searchInfo", searchStr);
                strPage = VelocityHelper.Evaluate(form.Ctx, strTemplatePath);
                
                CreateFile(strSearchFilePath,strPage);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the search-link page at the output root from the template of the same name, using
        /// the current form.Ctx.
        /// </summary>
        public bool SearchLinkPageSetUp(ref ActionForm form)
        {
            string strSearchFilePath = strBackPath + @"干部查询.htm";
            string strTemplatePath = TemplatePath + @"\干部查询.htm";
            string strPage = "";

            try
            {
                strPage = VelocityHelper.Evaluate(form.Ctx, strTemplatePath);
                
                CreateFile(strSearchFilePath, strPage);

            }
            catch (Exception ex)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// 初始化文件环境
        /// </summary>
        /// <returns></returns>
        public bool InitStaticPage()
        {
            //生成的目录头部路径
            string _sourceFilePath = strBackPath;
            string _sourceFilePath2 = _sourceFilePath + @"html\";

            string _targetFilePath = System.AppDomain.CurrentDomain.BaseDirectory;

            string templateFilePath2_3 = _targetFilePath + TemplatePath + "\\html";


            // A folder that does not exist counts as deleted.
            if (!DirectoryDelete(_sourceFilePath))
            {
                return false;
            }
            if (!CreateFolder(_sourceFilePath))
            {
                return false;
            }

            if (!CreateFolder(_sourceFilePath2))
            {
                return false;
            }

            // Copies only files directly inside the html folder; FileCopy does not go into
            // subfolders.
            if (!FileCopy(templateFilePath2_3, _sourceFilePath2))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Creates DesFolder, then copies the top-level files of SourceFolder into it. DesFolder
        /// must end with a separator, because FileCopy appends file names to it directly.
        /// </summary>
        public bool FolderCopy(string SourceFolder, string DesFolder)
        {
            if (!CreateFolder(DesFolder))
            {
                return false;
            }

            if (!FileCopy(SourceFolder, DesFolder))
            {
                return false;
            }

            return true;


        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="DirectoryPath">目录路径</param>
        /// <returns></returns>
        public bool DirectoryDelete(string DirectoryPath)
        {
            if (System.IO.Directory.Exists(DirectoryPath))
            {
                if (SetDirectoryAttribute(DirectoryPath))
                {
                    try
                    {
                        System.IO.Directory.Delete(DirectoryPath, true);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                    return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 设置文件夹属性
        /// </summary>
        /// <param name="DirectoryPath"></param>
        /// <returns></returns>
        public bool SetDirectoryAttribute(string DirectoryPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(DirectoryPath);
            System.IO.FileSystemInfo[] fInfo = dInfo.GetFileSystemInfos();
            if (fInfo.Length > 0)
            {
                for (int i = 0; i < fInfo.Length; i++)
                {
                    if (fInfo[i].Attributes == FileAttributes.Directory)
                    {
                        SetDirectoryAttribute(fInfo[i].FullName);
                    }
                    try
                    {
                        File.SetAttributes(fInfo[i].FullName, FileAttributes.Normal);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public bool CreateFolder(string folderName)
        {
            if (!System.IO.Directory.Exists(folderName))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(folderName);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 文件夹拷贝
        /// </summary>
        /// <param name="SrcDirPath"></param>
        /// <param name="DestDirPath"></param>
        /// <returns></returns>
        public bool FileCopy(string SrcDirPath, string DestDirPath)
        {
            DirectoryInfo DInfo = new DirectoryInfo(SrcDirPath);
            if (DInfo.Exists)
            {
                try
                {
                    FileInfo[] FInfo = DInfo.GetFiles();
                    for (int i = 0; i < FInfo.Length; i++)
                    {
                        string strFile = DestDirPath + FInfo[i].Name;
                        System.IO.File.Copy(FInfo[i].FullName, strFile, true);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 模板写成文件方法
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="FileContents"></param>

        public bool CreateFile(string FileName, string FileContents)
        {
            try
            {
                System.IO.File.WriteAllText(FileName, FileContents, System.Text.Encoding.UTF8);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Joins folder and file name with a backslash. It copies only when the source exists and
        /// the target does not. It returns true in both skip cases and false only on an exception.
        /// </summary>
        public bool SingleFileCopy(string SrcDirPath, string FileName, string DestDirPath)
        {
            try
            {
                string srcPathFileName = SrcDirPath +@"\"+FileName;
                string destPathFileName = DestDirPath +@"\"+ FileName;
                if (System.IO.File.Exists(srcPathFileName))
                {
                    if (!System.IO.File.Exists(destPathFileName))
                    {
                        System.IO.File.Copy(srcPathFileName, destPathFileName);
                    }
                }
                return true;

            }
            catch
             {
                 return false;
             }


        }

        /// <summary>
        /// Removes the trailing backslash from strBackPath and zips that folder into
        /// modules\gbxxgl\doc\pda.zip under Constant.AppPath. Execute returns the web path of that
        /// same file. Any exception returns false.
        /// </summary>
        public bool GetZipPath()
        {
            string strDt = DateTime.Now + "";
            string strZipFilePath = Constant.AppPath + @"modules\gbxxgl\doc\pda.zip";
            try
            {
                string zipPath = strBackPath.Substring(0, strBackPath.Length - 1);
                ZipUtil.ServerDir = strBackPath;
                ZipUtil.ZipFolder(zipPath, strZipFilePath);
            }
            catch
            {
                return false;

            }
            return true;


        }
        /// <summary>
        /// Rendered infoset HTML. INIBaseInfo sets it and PersonInfoSetup passes it to every person
        /// page.
        /// </summary>
        string strInfoSet_html = "";


    }

}
