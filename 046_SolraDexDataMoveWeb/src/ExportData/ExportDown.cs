/*
 * Builds an export package in a fresh folder and puts the package's relative path in the context
 * as path. FlagAll=true exports the node's top organs with everything below them. Otherwise
 * PartyPersonBrowse picks between two modes: exporting people from the person browse page (one
 * person, a whole category, or selected people with their parent organs) and exporting units,
 * organs and people from explicit id lists. Every branch sets exportfile.Path and BagSource before
 * calling an export method, and writes to the export log as it goes.
 */
using System;
using SolraDex.ezWeb.Action;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using System.Data;

namespace SolraDex.DataMove.Web.ExportData
{
    class ExportDown : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Taken from the session when the action is constructed; the whole-export branch uses it
        /// to find the top organs.
        /// </summary>
        string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string path = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataExport\";
            string allFlag = WebCommon.GetContextValue(form, request, "FlagAll");
            // The current tick count names a per-request subfolder, so two exports never write
            // into the same folder. The page later gets "ticks/file name", which is relative to
            // the DataExport folder.
            string timeFlag = DateTime.Now.Ticks.ToString();
            path = path + "//" + timeFlag + "//";
            // The log name is passed to the constructor and to SetFileName, and every branch
            // writes its progress to this log.
            DataMove.Data.WriteLog log = new SolraDex.DataMove.Data.WriteLog("导出日志"); //日志记录对象
            log.SetFileName("导出日志");
           
            // Only the exact lower-case string "true" selects the whole export; any other value,
            // including empty, goes to the partial paths.
            if (allFlag == "true")
            {
                log.WriteLoge("整体导出开始");
                DataTable dt = DataMove.Data.Organ.GetTopOrgan(nodeid);
                if (dt.Rows.Count > 0)
                {
                    string tops = "";
                    // The codes are joined with a trailing comma, so two top organs X and Y give
                    // "X,Y,".
                    foreach (DataRow top in dt.Rows) tops += top["Dmcod"] + ",";
                    // Runs before the package is built; this method takes nothing back from it.
                    DataMove.Data.D01.GetAllIDsUnder("", tops);//导出的组织（顶级组织及其下级），导出记录按其统计
                    // The package is labelled with the first top organ's name only, even when the
                    // node has several top organs.
                    DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile("2000", dt.Rows[0]["Dmcpt"].ToString(), "flag");
                    exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.ZhengTiSource;
                    exportfile.Path = path;
                    string AllExportPath = timeFlag + "/" + exportfile.exportAllForDy();
                    form.Ctx.Put("path", AllExportPath);
                    log.WriteLoge("整体导出成功,导出路径为:" + AllExportPath);
                }
                else
                {
                    // The literal "false" takes the place of a path, so the page tells failure
                    // from success by this value.
                    form.Ctx.Put("path", "false");
                    log.WriteLoge("整体导出失败!");
                }
            }
            else
            {
                log.WriteLoge("非整体导入开始");
                string PersonBrowseflag = WebCommon.GetContextValue(form, request, "PartyPersonBrowse");  //人员浏览界面导出标识
                string SinglePerson = WebCommon.GetContextValue(form, request, "PersonSingle"); //是否只导出某一个人
                string PartyPersonBrowseType = WebCommon.GetContextValue(form, request, "PartyPersonBrowseType"); //人员类型
                string AllTypePerson = WebCommon.GetContextValue(form, request, "AllTypePerson"); //是否导出所有类别的党员 1表示导出所有的党员
                // An empty AllTypePerson becomes "0", so only an explicit "1" selects the
                // whole-category exports below.
                if (AllTypePerson == "")
                {
                    AllTypePerson = "0";
                }
                if (PersonBrowseflag == "true")
                {
                    if (SinglePerson.ToLower() == "true") //人员浏览界面选中某一个党员导出
                    {
                        string A01_id = "";
                        string ids = WebCommon.GetContextValue(form, request, "A01_ids");
                        // A01_ids arrives as GUID strings run together with no separator, 36
                        // characters each. A 74-character value gives perlength 2; the 2 leftover
                        // characters are dropped.
                        int perlength = ids.Length / 36; //计算选中的人员为多少个
                        for (int i = 0; i < perlength; i++)
                        {
                            // Unlike the category branches, this branch does not check the chunks
                            // with Guid.TryParse; each 36-character slice is taken as it is.
                            string id = ids.Substring(36 * i, 36); //截取拼凑成相应的sql语句
                            A01_id = A01_id + id + ",";
                        }
                        DataMove.Data.CommonsMethod.GetLastSignDelete(ref A01_id, ",");
                        ids = DataMove.Data.CommonsMethod.AddSign(A01_id);

                        // Only A01_id, comma-joined and passed to GetLastSignDelete, reaches the
                        // export. The quoted form built by AddSign is not passed in.
                        DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile(A01_id, "", "", "", "", "", "2000", "", true);
                        exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DaoChuSource; //包创建的来源
                        exportfile.Path = path;
                        form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonSingle());
                    }
                    else //人员浏览  选中整个分类导出
                    {
                        // The type is compared case-insensitively; "liuru" and "liuchu" have their
                        // own branches, and any other value falls to the plain person export.
                        if (PartyPersonBrowseType.ToLower() == "liuru")
                        {
                            if (AllTypePerson == "1") //流入人员整个类别导出
                            {
                                // The whole flow-in category is exported with every id argument
                                // empty, so selected ids play no part here.
                                DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile("", "", "", "", "", "", "2000", "", true);
                                exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DangYuanFlowInSource; //包创建的来源
                                exportfile.Path = path;
                                form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonForLiuruDyAll());
                            }
                            else //人员浏览界面拼人流入人员类别导出
                            {
                                string ParentIds = "";          //父亲结点数组
                                string ParentNames = "";        //父结点数组
                                log.WriteLoge("导人以及对应的组织和单位（在人员浏览界面)");
                                string A01_id = "";
                                string ids = WebCommon.GetContextValue(form, request, "A01_ids");
                                int perlength = ids.Length / 36;
                                for (int i = 0; i < perlength; i++)
                                {
                                    string id = ids.Substring(36 * i, 36);
                                    Guid guid;
                                    // Chunks that do not parse as GUIDs are skipped, so malformed
                                    // input shrinks the id list instead of failing the export.
                                    if (Guid.TryParse(id, out guid))
                                    {
                                        A01_id = A01_id + id + ",";
                                    }
                                }
                                DataMove.Data.CommonsMethod.GetLastSignDelete(ref A01_id, ",");
                                ids = DataMove.Data.CommonsMethod.AddSign(A01_id);
                                // The query collects every organ code the chosen people need.
                                // These are the BJXA0112 organ of each person and the dmparentcod
                                // rows that partymana_hiber holds for those organs. Those parents
                                // count only when d01_node_r ties them to the session node or to a
                                // node for which IsParentChildNode returns 1. The union drops
                                // duplicate codes.
                                string CheckSql = "select dmparentcod from (select dmparentcod from partymana_hiber inner join d01_node_r on partymana_hiber.dmparentcod=d01_node_r.d00 and  (d01_node_r.NodeID ='" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'   or dbo.IsParentChildNode('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)	where dmcod in (select BJXA0112  from a01 where a00 in (" + ids + "))  union select BJXA0112  as dmparentcod from a01 where a00 in (" + ids + ")) a ";
                                DataTable dt = DataMove.Data.DataSource.ExecuteQuery(CheckSql);
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // Blank codes are skipped so the joined list holds no empty
                                    // entries.
                                    if (dt.Rows[i]["dmparentcod"].ToString().Trim().Length > 0)
                                    {
                                        ParentIds = ParentIds + dt.Rows[i]["dmparentcod"].ToString() + ",";
                                    }
                                }
                                DataMove.Data.CommonsMethod.GetLastSignDelete(ref ParentIds, ",");
                                ParentNames = "";
                                // ParentNames stays empty; the parent organs reach the export only
                                // through ParentIds in the third argument.
                                DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile(A01_id, ParentNames, ParentIds, "", "", "", "2000", "", true);
                                exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DangYuanFlowInSource; //包创建的来源
                                exportfile.Path = path;
                                // The flow-in, flow-out and plain selected-person exports all call
                                // exportPersonForPinkunDy. Only BagSource tells them apart.
                                form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonForPinkunDy());
                            }
                        }
                        else
                        {
                            if (PartyPersonBrowseType.ToLower() == "liuchu")
                            {
                                if (AllTypePerson == "1") //流出人员整个类别导出
                                {
                                    // Same shape as the flow-in category export, but tagged with
                                    // the flow-out BagSource and sent to
                                    // exportPersonForLiuchuDyAll.
                                    DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile("", "", "", "", "", "", "2000", "", true);
                                    exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DangYuanFlowOutSource; //包创建的来源
                                    exportfile.Path = path;
                                    form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonForLiuchuDyAll());
                                }
                                else
                                {
                                    string ParentIds = "";          //父亲结点数组
                                    string ParentNames = "";        //父结点数组
                                    log.WriteLoge("流出党员带组织导出（选人导）");
                                    string A01_id = "";
                                    string ids = WebCommon.GetContextValue(form, request, "A01_ids");
                                    int perlength = ids.Length / 36;
                                    for (int i = 0; i < perlength; i++)
                                    {
                                        string id = ids.Substring(36 * i, 36);
                                        Guid guid;
                                        if (Guid.TryParse(id, out guid))
                                        {
                                            A01_id = A01_id + id + ",";
                                        }
                                    }
                                    DataMove.Data.CommonsMethod.GetLastSignDelete(ref A01_id, ",");
                                    ids = DataMove.Data.CommonsMethod.AddSign(A01_id);
                                    // Same organ query as in the flow-in branch. The people and
                                    // their organs are gathered the same way, and only BagSource
                                    // differs.
                                    string CheckSql = "select dmparentcod from (select dmparentcod from partymana_hiber inner join d01_node_r on partymana_hiber.dmparentcod=d01_node_r.d00 and  (d01_node_r.NodeID ='" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'   or dbo.IsParentChildNode('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)	where dmcod in (select BJXA0112  from a01 where a00 in (" + ids + "))  union select BJXA0112  as dmparentcod from a01 where a00 in (" + ids + ")) a ";
                                    DataTable dt = DataMove.Data.DataSource.ExecuteQuery(CheckSql);
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        if (dt.Rows[i]["dmparentcod"].ToString().Trim().Length > 0)
                                        {
                                            ParentIds = ParentIds + dt.Rows[i]["dmparentcod"].ToString() + ",";
                                        }
                                    }
                                    DataMove.Data.CommonsMethod.GetLastSignDelete(ref ParentIds, ",");
                                    ParentNames = "";
                                    DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile(A01_id, ParentNames, ParentIds, "", "", "", "2000", "", true);

                                    exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DangYuanFlowOutSource; //包创建的来源

                                    exportfile.Path = path;
                                    form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonForPinkunDy());
                                }

                            }
                            else  //从人员浏览界面纯正的的单纯的导出 不存在不带组织部分的导出 将连组织一块导出
                            {
                                if (AllTypePerson == "1") //从人员浏览界面带整个分类洗人员的导出选中
                                {
                                    string ids = WebCommon.GetContextValue(form, request, "A01_ids");
                                    // Here the raw A01_ids value goes in the third argument with
                                    // no 36-character splitting or GUID check.
                                    DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile("", "", ids, "", "", "", "2000", "", true);
                                    exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DangYuanSource;// 包创建的来源
                                    exportfile.Path = path;
                                    form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonForPinkunDyAll());
                                }
                                else
                                {
                                    string ParentIds = "";          //父亲结点数组
                                    string ParentNames = "";        //父结点数组
                                    log.WriteLoge("导人以及对应的组织和单位（在人员浏览界面)");
                                    string A01_id = "";
                                    string ids = WebCommon.GetContextValue(form, request, "A01_ids");
                                    int perlength = ids.Length / 36;
                                    for (int i = 0; i < perlength; i++)
                                    {
                                        string id = ids.Substring(36 * i, 36);
                                        Guid guid;
                                        if (Guid.TryParse(id, out guid))
                                        {
                                            A01_id = A01_id + id + ",";
                                        }
                                    }
                                    DataMove.Data.CommonsMethod.GetLastSignDelete(ref A01_id, ",");
                                    ids = DataMove.Data.CommonsMethod.AddSign(A01_id);
                                    // The same organ query again. This branch fires for any type
                                    // other than liuru or liuchu, including an empty one.
                                    string CheckSql = "select dmparentcod from (select dmparentcod from partymana_hiber inner join d01_node_r on partymana_hiber.dmparentcod=d01_node_r.d00 and  (d01_node_r.NodeID ='" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'   or dbo.IsParentChildNode('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)	where dmcod in (select BJXA0112  from a01 where a00 in (" + ids + "))  union select BJXA0112  as dmparentcod from a01 where a00 in (" + ids + ")) a ";
                                    DataTable dt = DataMove.Data.DataSource.ExecuteQuery(CheckSql);
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        if (dt.Rows[i]["dmparentcod"].ToString().Trim().Length > 0)
                                        {
                                            ParentIds = ParentIds + dt.Rows[i]["dmparentcod"].ToString() + ",";
                                        }
                                    }
                                    DataMove.Data.CommonsMethod.GetLastSignDelete(ref ParentIds, ",");
                                    ParentNames = "";
                                    DataMove.Data.ExportFile exportfile = new DataMove.Data.ExportFile(A01_id, ParentNames, ParentIds, "", "", "", "2000", "", true);
                                    exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.DangYuanSource;// 包创建的来源
                                    exportfile.Path = path;
                                    form.Ctx.Put("path", timeFlag + "/" + exportfile.exportPersonForPinkunDy());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Six id lists are read: A01_ids, B01_ids and D01_ids for people, units and
                    // organs, plus A_ids, B_ids and D_ids for the sets. D01_idsThenBelow and
                    // exportpic are read as well, and every value is logged before use.
                    log.WriteLoge("导出单位，组织和人员");
                    string A01_id = WebCommon.GetContextValue(form, request, "A01_ids");
                    string B01_id = WebCommon.GetContextValue(form, request, "B01_ids");
                    string D01_id = WebCommon.GetContextValue(form, request, "D01_ids");
                    string A01Sets = WebCommon.GetContextValue(form, request, "A_ids");
                    string B01Sets = WebCommon.GetContextValue(form, request, "B_ids");
                    string D01Sets = WebCommon.GetContextValue(form, request, "D_ids");
                    string D01_idsThen = WebCommon.GetContextValue(form, request, "D01_idsThenBelow");
                    string exportpic = WebCommon.GetContextValue(form, request, "exportpic");
                    log.WriteLoge("参数 A01_ids的值:" + A01_id);
                    log.WriteLoge("参数 B01_ids的值:" + B01_id);
                    log.WriteLoge("参数 D01_ids的值:" + D01_id);
                    log.WriteLoge("参数 A_ids的值:" + A01Sets);
                    log.WriteLoge("参数 B_ids的值:" + B01Sets);
                    log.WriteLoge("参数 D_ids的值:" + D01Sets);
                    log.WriteLoge("参数 exportPic的值:" + exportpic);
                    log.WriteLoge("参数 D01_idsThenBelow的值:" + D01_idsThen);
                    
                    bool showpic = true;
                    // Photos are left out only when exportpic is "false" in any letter case; an
                    // empty or missing value keeps them in.
                    if (exportpic.ToUpper() != "FALSE")
                        showpic = true;
                    else
                        showpic = false;
                    // This runs on the organ ids as they arrived, before ExDoOrganID regroups them
                    // on the next line.
                    DataMove.Data.D01.GetAllIDsUnder(D01_id, D01_idsThen);//导出的组织，导出记录按其统计
                    D01_id = DataMove.Data.D01.ExDoOrganID(D01_id, D01_idsThen);
                    log.WriteLoge("组合之后的组织字串:" + D01_id);
                    string fullpath = "";
                    if (D01_id.Trim() != "")
                    {
                        // Only the first organ names the package: D01_id "X,Y" makes fullpath the
                        // name of X. With no organs, fullpath stays empty.
                        string orgid = D01_id.Split(',')[0].ToString();
                        fullpath = DataMove.Data.D01.GetOrganName(orgid);
                    }
                    DataMove.Data.ExportFile exportfile = new SolraDex.DataMove.Data.ExportFile(A01_id, B01_id, D01_id, A01Sets, B01Sets, D01Sets, "2000", fullpath, showpic);
                    // This branch reuses the whole-export BagSource, not one of the person
                    // sources.
                    exportfile.BagSource = SolraDex.DataMove.Data.CommonsMethod.BagSource.ZhengTiSource;
                    exportfile.Path = path;
                    // exportWithoutPerson supplies the file name; with ticks 123 and file name F,
                    // the page receives "123/F".
                    string dmfileName = timeFlag + "/" + exportfile.exportWithoutPerson();
                    form.Ctx.Put("path", dmfileName);
                    log.WriteLoge("导出成功，导出的路径为:" + dmfileName);
                }
            }
            return mapping.FindForward("success");
        }
    }
}
