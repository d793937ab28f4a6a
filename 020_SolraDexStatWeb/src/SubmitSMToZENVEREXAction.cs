/*
 * Exports a report catalog's explanatory data for one unit, or for a list of subordinate units, as
 * folders of gb2312 XML files and zips them under modules\stat\doc. Execute reads Uid, Uids, Cid
 * and ischild from the request, calls SetXmlAndZip and stores either the zip path or an error
 * message in form.Ctx. SetXmlAndZip loads unit, period, template and export-definition data,
 * prepares the working folders and calls GetOneUnitZipName once per unit. That method writes a
 * cover file, one data file per template export row and an index file, all through DtToXml, and in
 * batch mode zips each unit separately.
 */
using System;
using System.Data;
using System.Web;

using ICSharpCode.SharpZipLib.Zip;
using System.Text;
using System.Xml;
using System.Collections;
using System.IO;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.Stat.Data;
using SolraDex.DXA.Adapter.StatDataManage;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web
{
    /// <summary>
    /// 报表 提交数据到指标百科
    /// </summary>
    public class SubmitSMToZENVEREXAction : SolraDex.ezWeb.Controller.Action
    {
        public SubmitSMToZENVEREXAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string filePath = string.Empty;
            string Uid = request["Uid"];
            string Uids = request["Uids"];//下级单位id
            string Cid = request["Cid"];
            SysUtil su = new SysUtil();
            string node = su.NodeID;
            string sys = su.SystemID;
            //当点击批量生成的按钮时
            bool isChild = false;
            // Only the exact string "true" selects batch mode; anything else, including a missing
            // parameter, exports the single unit Uid.
            string ischild = request["ischild"];
            if (ischild == "true")
            {
                isChild = true;
            }


            try
            {
                SubmitUtil subUtil = new SubmitUtil();
                MyDataSource MyDataSource = new MyDataSource();
                // MyDataSource gets the same connection string as DataSource; SetXmlAndZip uses it
                // only for its scalar queries.
                MyDataSource.sqlConnection = DataSource.GetConnStr();
                filePath = SetXmlAndZip(Uid, Uids, Cid, isChild, node, sys, MyDataSource);
                form.Ctx.Put("filePath", filePath);
            }
            catch (Exception ex)
            {
                // The message prefers values stored in ex.Data under "MyErr" and "MyErrSql",
                // joined; only when both are absent or empty does it fall back to ex.Message. The
                // view then receives retmessage instead of filePath.
                filePath = "" + ex.Data["MyErr"] + ex.Data["MyErrSql"] + "";
                if (filePath == "")
                {
                    filePath = ex.Message;
                }
                form.Ctx.Put("retmessage", filePath);
            }

            return mapping.FindForward("success");

        }
        /// <summary>
        /// 保存到文本  符合指标百科接口文件
        /// </summary>
        /// <param name="Uid">单位编号</param>
        /// <param name="Cid">报表目录编号</param>
        /// <param name="isChild">是否为所有下级单位一起提交。如果是则生成多个xml然后压缩</param>
        /// <returns>zip路径</returns>
        public string SetXmlAndZip(string Uid, string Uids, string Cid, bool isChild, string nodeId, string systemId, MyDataSource ds)
        {

            string RptName = "";
            string UnitCode = "";
            string sqlRptName = @"select A.Uid,A.RptName,B.DmCod from stat_rptunits A 
inner join Stat_RptUnits_DmCod_R B on A.Uid=B.Uid 
where A.uid='{0}'";
            sqlRptName = string.Format(sqlRptName, Quote(Uid));
            DataTable dt = DataSource.ExecuteQuery(sqlRptName);
            // With no matching unit row, RptName and UnitCode stay empty and the folder and zip
            // names are built without a report name.
            if (dt.Rows.Count > 0)
            {
                RptName = "" + dt.Rows[0]["RptName"];
                UnitCode = dt.Rows[0]["DmCod"].ToString();
            }
            // _filename keeps the selected unit's report name for the top folder and the final
            // zip, because RptName is overwritten for each child in batch mode.
            string _filename = RptName;
            string sql = @"select description from stat_rptNodePeriods where pid in (select pid from stat_rptUnits_Periods_R where uid='" + Quote(Uid) + "')";
            // Concatenation turns a null scalar into just the suffix, so a unit without a period
            // description still gets a usable name part.
            string description = ds.ExecuteScalar(sql) + "说明";

            // DateTime.Now.ToString() follows the current culture; replacing ':', '/' and '\' with
            // '-' makes it usable in a folder name, and the trailing "_" separates it from the
            // description.
            string timeNow = System.DateTime.Now.ToString().Replace(':', '-').Replace('/', '-').Replace('\\', '-') + "_";
            timeNow = timeNow + description + "_";
            // filePath ends with a backslash because file names are appended to it directly;
            // filePath2 names the same folder without it for the directory calls.
            string filePath = Constant.AppPath + @"modules\stat\doc\" + timeNow + RptName + @"\";
            string filePath2 = Constant.AppPath + @"modules\stat\doc\" + timeNow + RptName;
            // A folder of the same name is deleted with its contents first, so stale files from an
            // earlier run are not zipped.
            if (Directory.Exists(filePath2))
            {
                System.IO.Directory.Delete(filePath2, true);

            }
            SolraDex.BAP.Util.FileUtil.CreateDirectory(filePath2);
            DirectoryInfo dif = new DirectoryInfo(filePath2);
            dif.Attributes = FileAttributes.Normal;
            File.SetAttributes(filePath2, FileAttributes.Normal);
            // Selects the catalog's templates in groups with cmpodr 1 or 2; Torderid turns an
            // order such as "3-2" into 302 by replacing '-' with '0', and IsFB is 1 for such
            // hyphenated orders, so plain templates sort first, then by group and numeric order.
            string sql_tem = @"SELECT t.NAME AS Tname,t.Tid,g.cmpodr AS Gorder ,t.cmpodr as Torder,
                replace(replace(t.description,char(10),''),char(13),'') as [description],
                convert(int, REPLACE(t.cmpodr,'-','0') ) as [Torderid],
                CASE CHARINDEX('-',t.cmpodr) WHEN 0 THEN 0 ELSE 1 END AS IsFB
                FROM dbo.Stat_RptTemplates t 
                INNER JOIN Stat_RptGroups g ON g.Gid = t.Gid
                INNER JOIN Stat_RptGroupsCatalog_R r ON r.Gid = g.Gid
                WHERE r.cid='{0}' AND  g.cmpodr IN (1,2) 
                ORDER BY IsFB,g.cmpodr,Torderid,t.cmpodr ";
            sql_tem = string.Format(sql_tem, Quote(Cid));
            DataTable dataDt = DataSource.ExecuteQuery(sql_tem);
            // SMDt lists each template's export definitions with their orderid and flag;
            // GetOneUnitZipName filters it by Tid for every template row.
            sql_tem = @"select p.tid,orderid,flag from stat_rpttemplatesexpdfn p
inner join stat_rpttemplates t on p.tid=t.tid
inner join stat_rptgroupscatalog_r r on r.gid=t.gid
where r.cid='{0}'";
            sql_tem = string.Format(sql_tem, Quote(Cid));
            DataTable SMDt = DataSource.ExecuteQuery(sql_tem);
            sql = @"SELECT name  FROM dbo.Stat_RptCatalog WHERE cid='" + Quote(Cid) + "'";
            string Cname = ds.ExecuteScalar(sql) + "";
            string isHalf = "0";
            string year = "0000";
            // The first four characters of the catalog name become the year; names shorter than
            // four characters keep "0000".
            if ((!string.IsNullOrEmpty(Cname)) && (Cname.Length >= 4))
            {
                year = Cname.Substring(0, 4);
            }
            // isHalf becomes "1" when the half-year text appears anywhere after the first
            // character of the catalog name.
            if ((!string.IsNullOrEmpty(Cname)) && Cname.IndexOf("半年") > 0)
            {
                isHalf = "1";
            }
            Cname = Cname + "说明";
            if (isChild)
            {
                string sqlRptNameChild = @"select A.Uid,A.RptName,B.DmCod from stat_rptunits A 
inner join Stat_RptUnits_DmCod_R B on A.Uid=B.Uid 
where A.uid in ({0})";

                // QuoteList turns the comma-separated Uids into an IN list of quoted, escaped
                // literals.
                sqlRptNameChild = string.Format(sqlRptNameChild, QuoteList(Uids));
                DataTable dtChild = DataSource.ExecuteQuery(sqlRptNameChild);
                if (dtChild.Rows.Count > 0)
                {
                    for (int k = 0; k < dtChild.Rows.Count; k++)
                    {
                        Uid = dtChild.Rows[k]["Uid"].ToString();
                        RptName = dtChild.Rows[k]["RptName"].ToString();
                        UnitCode = dtChild.Rows[k]["DmCod"].ToString();
                        // filePath_child, with a trailing backslash, and filePath_child2 name the
                        // same child folder inside the top folder, named by timeNow plus the
                        // child's report name.
                        string filePath_child = filePath + timeNow + RptName + @"\";
                        string filePath_child2 = filePath2 + @"\" + timeNow + RptName;
                        if (Directory.Exists(filePath_child2))
                        {
                            System.IO.Directory.Delete(filePath_child2, true);

                        }
                        SolraDex.BAP.Util.FileUtil.CreateDirectory(filePath_child2);
                        DirectoryInfo dirchild = new DirectoryInfo(filePath_child2);
                        dirchild.Attributes = FileAttributes.Normal;
                        File.SetAttributes(filePath_child2, FileAttributes.Normal);

                        // Argument order matters: the child's RptName fills the _filename
                        // parameter, the top unit's name fills unitName and timeNow fills guid, so
                        // the child's zip lands inside the top folder.
                        GetOneUnitZipName(Uid, UnitCode, Cid, RptName, _filename, timeNow, filePath_child, Cname, dataDt, SMDt, year, isHalf, isChild);
                        // Once the child's zip exists, its unzipped folder is deleted, so the
                        // final archive holds only one zip per child unit.
                        if (Directory.Exists(filePath_child2))
                        {
                            System.IO.Directory.Delete(filePath_child2, true);

                        }
                    }

                }
            }
            else
            {
                // In single mode the files are written straight into the top folder and zipped
                // below.
                GetOneUnitZipName(Uid, UnitCode, Cid, RptName, _filename, timeNow, filePath, Cname, dataDt, SMDt, year, isHalf, isChild);
            }

            string datatime = DateTime.Now.ToString("yyyy-MM-dd");
            datatime = datatime.Replace("-", "");
            // The zip name joins the date as yyyyMMdd, the catalog name with its suffix, and the
            // selected unit's report name; an older zip with that name is replaced.
            string saveFileName = datatime + "_" + Cname + "_" + _filename;
            string zipPath = Constant.AppPath + @"modules\stat\doc\" + saveFileName + ".zip";
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            // ServerDir is assigned on the ZipUtil type itself, so it is shared state that has to
            // be set right before each ZipFolder call.
            ZipUtil.ServerDir = Constant.AppPath + @"modules\stat\doc\" + timeNow + _filename + @"\";
            ZipUtil.ZipFolder(Constant.AppPath + @"modules\stat\doc\" + timeNow + _filename, zipPath);
            string datestr = DateTime.Now.ToString("yyyy-MM-dd");
            datestr = datestr.Replace("-", "");
            string str = datestr + "_" + Cname + "_" + _filename;
            // Returns a path relative to the application root, rebuilt the same way as
            // saveFileName.
            return @"\modules\stat\doc\" + str + ".zip";
        }
        /// <summary>
        /// Writes one unit's files into FilePath, which must end with a backslash since file names
        /// are appended to it, and in batch mode zips that folder into the top folder.
        /// </summary>
        private void GetOneUnitZipName(string Uid, string UnitCode, string Cid, string _filename, string unitName, string guid, string FilePath, string Cname, DataTable dataDt, DataTable SMDt, string year, string isHalf, bool isChild)
        {
            if (isChild)
            {
                // In batch mode unitName becomes the top folder's name relative to
                // modules\stat\doc, with a trailing backslash, used below to place this unit's
                // zip.
                unitName = guid + unitName + @"\";
            }
            string sqlRpts = @"SELECT * FROM dbo.[Stat_RptTemplatesExpData{0}] WHERE uid='{1}'";
            // The table name embeds Cid inside brackets, with "]" doubled so the value cannot
            // close the identifier early.
            sqlRpts = string.Format(sqlRpts, (Cid ?? "").Replace("]", "]]"), Quote(Uid));
            DataTable dtRpt = DataSource.ExecuteQuery(sqlRpts);
            //----------保存到文本>>>
            //文本内容
            System.Data.DataTable dt_template = new System.Data.DataTable("Table");
            dt_template.Columns.Add("Tag");
            dt_template.Columns.Add("Val");
            string vTag = "";
            string vVal = "";
            // The extra pass with i == -1 writes the cover entry and cover file before any
            // template row.
            for (int i = -1; i < dataDt.Rows.Count; i++)
            {
                if (i == -1)
                {
                    vVal = "RPT000_SM01.xml";
                    // The cover tag is year (4) + half flag (1) + six zeros, 11 characters in all;
                    // every later tag reuses these first 11 characters.
                    vTag = year + isHalf + "000000_SM01";
                    DataRow dr = dt_template.NewRow();
                    dr["Tag"] = vTag;
                    dr["Val"] = vVal;
                    dt_template.Rows.Add(dr);
                    creatCoverXml(FilePath, vVal, Uid, UnitCode, year, isHalf);

                }
                else
                {
                    string TorderStr = dataDt.Rows[i]["Torder"].ToString();
                    string Tid = dataDt.Rows[i]["Tid"].ToString();
                    string filter = "Tid='" + Tid + "'";
                    string sort = "orderid";
                    // Export definitions for this template, sorted by orderid; a template with
                    // none gets no index entry and no file.
                    DataRow[] drs = SMDt.Select(filter, sort);
                    int num = drs.Length;
                    if (num > 0)
                    {
                        for (int j = 0; j < num; j++)
                        {
                            DataRow dr = drs[j];
                            string TNO = TorderStr;
                            string SMNo = "";
                            // The suffix is numbered from 01: j = 0 gives "_SM01" and j = 9 gives
                            // "_SM10".
                            if ((j + 1).ToString().Length == 1)
                            {
                                SMNo = "_SM0" + (j + 1).ToString();
                            }
                            else
                            {
                                SMNo = "_SM" + (j + 1).ToString();
                            }

                            string tagstr = "";
                            // For an order like "3-2", TNO becomes "3" and tagstr "_02"; a hyphen
                            // at position 0 is not split.
                            if (TorderStr.IndexOf("-") > 0)
                            {
                                tagstr = TorderStr.Split('-')[1].ToString();
                                TNO = TorderStr.Split('-')[0].ToString();
                                if (tagstr.Length == 1)
                                {
                                    tagstr = "0" + tagstr;
                                }
                                tagstr = "_" + tagstr;

                            }
                            // Pads TNO to three characters with "000", or "Z00" when the group
                            // order is 2: "3" gives "003" or "Z03", "12" gives "012" or "Z12". An
                            // order longer than three characters makes Substring throw.
                            if (dataDt.Rows[i]["Gorder"].ToString() != "2")//假如是附表的话 文件名加个Z
                                TNO = "000".Substring(0, 3 - TNO.Length) + TNO + tagstr;
                            else
                                TNO = "Z00".Substring(0, 3 - TNO.Length) + TNO + tagstr;

                            vVal = "RPT" + TNO + SMNo + ".xml";
                            // Keeps the first 11 characters minus the length of i+1 from the
                            // previous tag and appends i+1 and the SM suffix; e.g. i = 11 keeps 9
                            // characters and appends "12". This depends on the cover tag having
                            // set an 11-character prefix.
                            vTag = vTag.Substring(0, 11 - ((i + 1).ToString().Length)) + (i + 1) + SMNo;
                            DataRow drc = dt_template.NewRow();
                            drc["Tag"] = vTag;
                            drc["Val"] = vVal;
                            dt_template.Rows.Add(drc);

                            string orderid = dr["orderid"].ToString();
                            string flag = dr["flag"].ToString();

                            //插入内容
                            filter = "Tid='" + Tid + "' and orderid='" + orderid + "'";
                            creatDataXml(FilePath, vVal, dtRpt.Select(filter), _filename, flag);
                        }
                    }

                }
            }
            // The index file name is appended directly to the folder path, like the other file
            // names.
            string filename = FilePath + "说明入口.xml";
            DtToXml(dt_template, filename);
            string interFace = "\n  <Interface>\n    <ver>v1.0</ver>\n  </Interface>";
            // The index file is read back, an Interface element is inserted right after the
            // <NewDataSet> start tag (12 characters long), and the text is rewritten as gb2312
            // from the start of the file.
            FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            byte[] buff = new byte[fs.Length];
            fs.Read(buff, 0, int.Parse(fs.Length.ToString()));
            //将byte[]转换为string类型
            string s = Encoding.Default.GetString(buff);
            fs.Flush();
            fs.Close();
            fs = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            //在string类型s的“数据片断”之前加上interFace
            s = s.Substring(0, s.IndexOf("<NewDataSet>") + 12) + interFace + s.Substring(s.IndexOf("<NewDataSet>") + 12, s.Length - s.IndexOf("<NewDataSet>") - 12);
            //把修改后的s写入File流中，注：写入的为gb2312格式，与xml声明的编码一致
            byte[] newbuff = Encoding.GetEncoding("gb2312").GetBytes(s);
            fs.Write(newbuff, 0, newbuff.Length);
            fs.Flush();
            fs.Close();
            //批量生成时每一个单位做一个压缩
            string datatime = DateTime.Now.ToString("yyyy-MM-dd");
            datatime = datatime.Replace("-", "");
            string saveFileName = datatime + "_" + Cname + "_" + _filename;
            // Only batch mode zips here; in single mode SetXmlAndZip zips the top folder itself.
            if (isChild)
            {
                string zipPath = Constant.AppPath + @"modules\stat\doc\" + unitName + saveFileName + ".zip";
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
                ZipUtil.ServerDir = Constant.AppPath + @"modules\stat\doc\" + unitName + guid + _filename + @"\";
                ZipUtil.ZipFolder(Constant.AppPath + @"modules\stat\doc\" + unitName + guid + _filename, zipPath);

            }
        }
        /// <summary>
        /// 插入封面
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="Val"></param>
        /// <param name="uid"></param>
        /// <param name="uintcode"></param>
        /// <param name="year"></param>
        /// <param name="isHalf">1为半年报</param>
        private void creatCoverXml(string FilePath, string Val, string uid, string uintcode, string year, string isHalf)
        {
            System.Data.DataTable dt_template = new System.Data.DataTable("Table");
            dt_template.Columns.Add("Tag");
            dt_template.Columns.Add("Val");
            // nowday is later split on '-' into three parts for F006 to F008, so its text must
            // contain at least two hyphens.
            string sqlNode = @" SELECT TOP 1 *,dbo.DateFmt4(GETDATE()) AS [nowday]  FROM dbo.Stat_RptUnits WHERE uid='{0}' ";
            sqlNode = string.Format(sqlNode, Quote(uid));
            DataTable nodeDs = DataSource.ExecuteQuery(sqlNode);
            // Without a unit row no cover file is written, although the index still lists the
            // cover entry.
            if (nodeDs.Rows.Count < 1)
            {
                return;
            }

            Hashtable ht = new Hashtable();

            ht["DWBH"] = "";
            ht["DWBH"] = uintcode;
            ht["F001"] = year + "年";
            ht["F002"] = "年";
            if (isHalf == "1")//半年报
                ht["F002"] = "半年";
            ht["F003"] = nodeDs.Rows[0]["RptName"].ToString();
            ht["F004"] = nodeDs.Rows[0]["RelLeader"].ToString();
            ht["F005"] = nodeDs.Rows[0]["RelMan"].ToString();
            ht["F006"] = nodeDs.Rows[0]["nowday"].ToString().Split('-')[0];
            ht["F007"] = nodeDs.Rows[0]["nowday"].ToString().Split('-')[1];
            ht["F008"] = nodeDs.Rows[0]["nowday"].ToString().Split('-')[2];
            ht["F009"] = nodeDs.Rows[0]["Tel"].ToString();


            // Hashtable order is unspecified, so the keys are sorted to write the rows as DWBH,
            // then F001 to F009.
            ArrayList AHKeyList = new ArrayList(ht.Keys);
            AHKeyList.Sort();
            for (int i = 0; i < AHKeyList.Count; i++)
            {
                DataRow dr = dt_template.NewRow();
                dr["Tag"] = AHKeyList[i].ToString();
                dr["Val"] = ht[AHKeyList[i].ToString()];
                dt_template.Rows.Add(dr);

            }


            string filename = FilePath + Val;
            DtToXml(dt_template, filename);
        }

        /// <summary>
        /// Only the first matching row's val is used; an empty row set, an empty val or an unknown
        /// flag still writes a file, with an empty table.
        /// </summary>
        private void creatDataXml(string FilePath, string Val, System.Data.DataRow[] RptSMRow, string unitName, string flag)
        {



            System.Data.DataTable dt_template = new System.Data.DataTable("Table");
            dt_template.Columns.Add("Tag");
            dt_template.Columns.Add("Val");


            Hashtable ht = new Hashtable();


            if (RptSMRow.Length > 0)
            {
                DataRow dr1 = RptSMRow[0];

                string valStr = dr1["val"] + "";
                if (valStr != "")
                {
                    // Flag 1: lines are split on newlines and cells on '§', skipping cell 0; e.g.
                    // a second line "x§5§7" gives A2=5 and B2=7. T001 records the number of lines.
                    if (flag == "1")//1方块形
                    {
                        valStr = valStr.Replace(Environment.NewLine, "Ж");
                        string[] xcqArr = valStr.Split('Ж');
                        string count2 = xcqArr.Length + "";
                        for (int i = 0; i < xcqArr.Length; i++)
                        {
                            string hangStr = xcqArr[i] + "";
                            string[] cellStrArr = hangStr.Split('§');
                            for (int j = 1; j < cellStrArr.Length; j++)
                            {


                                // Chr returns "" past column 26, so tags beyond Z become just the
                                // row number.
                                string cellDw = Chr(j + 64) + (i + 1);
                                string cellVal = cellStrArr[j] + "";
                                DataRow drc = dt_template.NewRow();
                                drc["Tag"] = cellDw;
                                drc["Val"] = cellVal;
                                dt_template.Rows.Add(drc);
                            }
                        }
                        DataRow drCount2 = dt_template.NewRow();
                        drCount2["Tag"] = "T001";
                        drCount2["Val"] = count2;
                        dt_template.Rows.Add(drCount2);
                    }
                    else if (flag == "2")//2 （多段）
                    {
                        // Flag 2: the part before the first '※' is a grid as above, but both the
                        // first and the last cell of each line are dropped; the next two parts
                        // become T001 and T002, and fewer than two '※' make q[1] or q[2] throw.
                        string[] q = valStr.Split('※');
                        string valStr0 = q[0] + "";
                        valStr0 = valStr0.Replace(Environment.NewLine, "Ж");
                        string[] xcqArr = valStr0.Split('Ж');
                        for (int i = 0; i < xcqArr.Length; i++)
                        {
                            string hangStr = xcqArr[i] + "";
                            string[] cellStrArr = hangStr.Split('§');
                            for (int j = 1; j < cellStrArr.Length - 1; j++)
                            {


                                string cellDw = Chr(j + 64) + (i + 1);
                                string cellVal = cellStrArr[j] + "";
                                DataRow drc = dt_template.NewRow();
                                drc["Tag"] = cellDw;
                                drc["Val"] = cellVal;
                                dt_template.Rows.Add(drc);
                            }
                        }

                        string count_1 = q[1] + "";
                        string count_2 = q[2] + "";

                        DataRow drCount1 = dt_template.NewRow();
                        drCount1["Tag"] = "T001";
                        drCount1["Val"] = count_1;
                        dt_template.Rows.Add(drCount1);

                        DataRow drCount2 = dt_template.NewRow();
                        drCount2["Tag"] = "T002";
                        drCount2["Val"] = count_2;
                        dt_template.Rows.Add(drCount2);
                    }
                    else if (flag == "3")//3 （表头）
                    {
                        // Flag 3: a single row; pieces after the first become A1, B1 and so on.
                        string[] exValue = valStr.Split('§');
                        for (int i = 1; i < exValue.Length; i++)
                        {
                            string cellVal = exValue[i] + "";
                            string cellDw = Chr(i + 64) + 1;
                            DataRow drc = dt_template.NewRow();
                            drc["Tag"] = cellDw;
                            drc["Val"] = cellVal;
                            dt_template.Rows.Add(drc);
                        }
                    }
                    else if (flag == "4")//4 (文本框单个)
                    {
                        // Flag 4: '#' characters are removed and '∮' becomes a newline; the whole
                        // text goes into A1.
                        valStr = valStr.Replace("#", "");
                        valStr = valStr.Replace("∮", Environment.NewLine);
                        DataRow drc = dt_template.NewRow();
                        drc["Tag"] = "A1";
                        drc["Val"] = valStr;
                        dt_template.Rows.Add(drc);
                    }
                    else if (flag == "5")//5 (文本框多个)
                    {
                        valStr = valStr.Replace("#", "");
                        valStr = valStr.Replace("∮", Environment.NewLine);
                        // Flag 5: after the same replacements, the text splits on '$' into A1, A2,
                        // …, and a literal "null" piece becomes empty.
                        string[] wbArr = valStr.Split('$');
                        for (int x = 0; x < wbArr.Length; x++)
                        {
                            string cellVal = wbArr[x] + "";
                            string cellDw = "A" + (x + 1);
                            if (cellVal == "null")
                            {
                                cellVal = "";
                            }
                            DataRow drc = dt_template.NewRow();
                            drc["Tag"] = cellDw;
                            drc["Val"] = cellVal;
                            dt_template.Rows.Add(drc);
                        }

                    }

                }

            }







            string filename = FilePath + Val;
            DtToXml(dt_template, filename);


        }
        /// <summary>
        /// Wraps the table in a new DataSet, whose default name produces the &lt;NewDataSet&gt;
        /// root the index rewrite looks for, and writes it with an inline schema as indented GB2312
        /// XML, replacing any existing file. Each table passed here is newly created, so adding it
        /// to the DataSet cannot clash with another owner.
        /// </summary>
        private void DtToXml(DataTable dt, string xmlFilePath)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            string schema = ds.GetXmlSchema();
            if (ds == null)
                return;
            FileStream fs = new FileStream(xmlFilePath, FileMode.Create);
            XmlTextWriter writer = new XmlTextWriter(fs, Encoding.GetEncoding("GB2312"));
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.Indentation = 6;
            // Passing true writes standalone="yes" in the XML declaration.
            writer.WriteStartDocument(true);
            ds.WriteXml(writer, XmlWriteMode.WriteSchema);
            writer.Close();
            fs.Close();
        }

        /// <summary>
        /// 把数字转换为Excel列字母
        /// </summary>
        /// <param name="asciiCode"></param>
        /// <returns></returns>
        private string Chr(int asciiCode)
        {
            // Maps 65 to 90 onto "A" to "Z", e.g. 66 gives "B"; every other code gives an empty
            // string.
            if (asciiCode >= 65 && asciiCode <= 90)
            {
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                byte[] byteArray = new byte[] { (byte)asciiCode };
                string strCharacter = asciiEncoding.GetString(byteArray);
                return (strCharacter);
            }
            else
                return "";
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string Quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的编号列表转换为带引号的SQL列表
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private static string QuoteList(string values)
        {
            // E.g. "a, 'b', c'd" becomes "'a','b','c''d'": items are trimmed, an item already
            // wrapped in quotes is unwrapped and its doubled quotes collapsed so it is not escaped
            // twice, then each item is escaped and quoted. Null passes through as null.
            if (values == null)
            {
                return null;
            }
            string[] parts = values.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim();
                if (p.Length >= 2 && p.StartsWith("'") && p.EndsWith("'"))
                {
                    p = p.Substring(1, p.Length - 2).Replace("''", "'");
                }
                parts[i] = "'" + Quote(p) + "'";
            }
            return string.Join(",", parts);
        }
    }
}
