/*
 * Builds a zip of XML report files for one reporting unit, or for a list of child units, and
 * passes the zip's web path to the view. Execute reads the request, refills the static
 * column-shift table and calls SetXmlAndZip. SetXmlAndZip loads unit, period, template, area and
 * explanation metadata once, then calls GetOneUnitZipName for each unit. GetOneUnitZipName writes
 * cover, data, comment and explanation XML files plus two index files through DtToXml into a temp
 * folder; in child mode it also zips each unit's folder into the zip folder. Finally the top
 * folder is zipped under modules\stat\doc, and ZipUtil.ServerDir is set before every ZipFolder
 * call.
 */
using System;
using System.Web;
using System.Data;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web
{
    /// <summary>
    /// Controller action; the class holds no instance state, and its only shared field is the
    /// static TSTidht table.
    /// </summary>
    public class SubmitToZENVEREXAction : SolraDex.ezWeb.Controller.Action
    {
        public SubmitToZENVEREXAction()
        { }


        /// <summary>
        /// Success puts the returned zip path into the context as "filePath", and failure puts an
        /// error text into "retmessage". Either way the forward named by the upper-cased "type"
        /// parameter is returned, so the view must check which key is set.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string myErr = string.Empty;

            // "Uid" is the top unit, "Uids" is a comma-separated child list used only when ischild
            // is "true", and "Cid" selects the report catalog and the per-catalog data tables.
            string filename = request["Uid"];
            string Uids = request["Uids"];
            string Cid = request["Cid"];

            SysUtil sysUtil = new SysUtil();
            string nodeId = sysUtil.NodeID;
            string systemID = sysUtil.SystemID;
            string sysName = sysUtil.SysName;
            string nodeTableName = SysUtil.GetNodeTableName(systemID);

            // The forward name is upper-cased, so mapping entries must be declared in upper case.
            string type = request["type"].ToString().ToUpper();

            // Each ';'-separated entry is a key followed by one or more comma-separated column
            // numbers. dealTSTidht turns these into TSTidht entries that creatDataXml uses to
            // shift column positions.
            string dealTST = "ed3f3820-c0e6-41ac-84f0-78b3ca7da979,8;abeea765-f1f3-4ea1-9d70-57ea94c10eaa,8";
            // Runs on every request and rewrites the same keys in the static table, so repeated
            // calls leave it unchanged.
            dealTSTidht(dealTST);

            bool ischild = false;
            string ischildstr = request["ischild"];
            // Only the exact lower-case string "true" selects child mode; any other value, or a
            // missing one, means single-unit mode.
            if (ischildstr == "true")
            {
                ischild = true;
            }

            try
            {
                SubmitUtil f = new SubmitUtil();

                MyDataSource ds = new MyDataSource();
                // The connection string must be set before SetXmlAndZip, because that method runs
                // its scalar queries through this object.
                ds.sqlConnection = DataSource.GetConnStr();
                myErr = SetXmlAndZip(filename, Uids, Cid, ischild, nodeId, systemID, ds);

                // On success myErr holds the relative zip path, not an error.
                form.Ctx.Put("filePath", myErr);
            }
            catch (Exception e)
            {
                //data err   
                myErr = e.Data["MyErr"] + "" + e.Data["MyErrSql"] + "";
                // The two Data entries are joined with empty strings, so when both are absent the
                // result is "" and the exception message is used instead.
                if (myErr == "")
                {
                    myErr = e.Message;
                }
                form.Ctx.Put("retmessage", myErr);
            }

            return mapping.FindForward(type);
        }

        /// <summary>
        /// Static, so it is shared by every request. A key is an entry key from dealTSTidht plus a
        /// 1-based position, and the value is a column threshold as a string.
        /// </summary>
        private static Hashtable TSTidht = new Hashtable();
        /// <summary>
        /// Example: "k,8,12;" gives TSTidht["k1"] = "8" and TSTidht["k2"] = "12". The empty segment
        /// after the trailing ';' is skipped.
        /// </summary>
        private void dealTSTidht(string str)
        {
            string[] dealTST = str.Split(';');
            for (int i = 0; i < dealTST.Length; i++ )
            {
                if ((dealTST[i] ?? "") != "")
                {
                    string[] tmpdealTST = dealTST[i].Split(',');
                    // Starts at 1 because index 0 is the key itself; the position j becomes the
                    // key suffix.
                    for (int j = 1; j < tmpdealTST.Length; j++)
                    {
                        TSTidht[tmpdealTST[0] + j] = tmpdealTST[j];
                    }
                }
            }
        }

        /// <summary>
        /// Returns the web-relative path "\modules\stat\doc\&lt;ZipName&gt;.zip". The zip is built
        /// from the temp folder in single mode, and from the folder of per-child zips in child
        /// mode.
        /// </summary>
        public string SetXmlAndZip(string filename, string Uids, string Cid, bool isChild, string nodeId, string systemId, MyDataSource ds)
        {
            string filePath = "";
            string unitName = "";
            string unitCode = "";

            //取得单位信息
            string strUnitSql = "SELECT A.Uid, ISNULL(NULLIF(A.RptName,''),A.name) RptName, B.DmCod FROM Stat_RptUnits A INNER JOIN Stat_RptUnits_DmCod_R B ON A.Uid=B.UID WHERE A.Uid = '{0}'";
            // SqlStr doubles single quotes, so the id cannot end the quoted literal.
            strUnitSql = string.Format(strUnitSql, SqlStr(filename));
            DataTable dt_strUnitSql = DataSource.ExecuteQuery(strUnitSql);
            // If the unit has no row or no code mapping, unitName and unitCode stay empty and the
            // folder names are just the timestamp prefix.
            if (dt_strUnitSql.Rows.Count > 0)
            {
                unitName = dt_strUnitSql.Rows[0]["RptName"] + "";
                unitCode = dt_strUnitSql.Rows[0]["DmCod"] + "";
            }

            // CName keeps the top unit's name. In child mode unitName is overwritten per child
            // below, and the outer folder and zip names are built from CName.
            string CName = unitName;
            string date = "SELECT Description FROM Stat_RptNodePeriods WHERE Pid IN (SELECT Pid FROM Stat_RptUnits_Periods_R WHERE Uid = '" + SqlStr(filename) + "')";

            // The period description becomes part of the folder prefix.
            string date1 = ds.ExecuteScalar(date).ToString();

            // Despite the name, this is the current time in the server culture's default format.
            // Path-breaking ':', '/' and '\' characters are replaced by '-', and a trailing '_' is
            // added.
            string guid = DateTime.Now.ToString().Replace(':', '-').Replace('/', '-').Replace('\\', '-') + "_";
            guid += date1 + "_";

            //check文件夹是否存在
            string FilePath = Constant.AppPath + @"modules\stat\doc\submit_zenverex_temp\" + guid + unitName + @"\";
            // FilePath, with a trailing backslash, is used to build file names; ServerDir, without
            // one, is used for directory calls. Both name the same folder.
            string ServerDir = Constant.AppPath + @"modules\stat\doc\submit_zenverex_temp\" + guid + unitName;


            string ZipPath = Constant.AppPath + @"modules\stat\doc\submit_zenverex_zip\" + guid + unitName;
            // The temp folder is removed recursively before being recreated, so files from an
            // earlier run with the same prefix do not end up in the zip. The zip folder is only
            // created if absent, never cleared.
            if (Directory.Exists(ServerDir)) { Directory.Delete(ServerDir, true); }
            SolraDex.BAP.Util.FileUtil.CreateDirectory(ServerDir);
            if (!Directory.Exists(ZipPath)) { SolraDex.BAP.Util.FileUtil.CreateDirectory(ZipPath); }

            DirectoryInfo d = new DirectoryInfo(ServerDir);
            // Both calls reset the new folder's attributes to Normal.
            d.Attributes = FileAttributes.Normal;
            File.SetAttributes(ServerDir, FileAttributes.Normal);
            // Templates for groups with cmpodr 1 or 2 in this catalog. For example, a cmpodr of
            // "3-2" gives Torderid 302 (the '-' is replaced by '0') and IsFB 1. Sorting by IsFB
            // first puts every plain table before every split table.
            string Sql = @"
            SELECT t.name AS Tname,t.Tid,g.cmpodr AS Gorder ,t.cmpodr AS Torder,
            REPLACE(REPLACE(t.description,CHAR(10),''),CHAR(13),'') AS [description],
            CONVERT(INT, REPLACE(t.cmpodr,'-','0') ) AS [Torderid],
            CASE CHARINDEX('-',t.cmpodr) WHEN 0 THEN 0 ELSE 1 END AS IsFB
            FROM dbo.Stat_RptTemplates t 
            INNER JOIN Stat_RptGroups g ON g.Gid = t.Gid
            INNER JOIN Stat_RptGroupsCatalog_R r ON r.Gid = g.Gid
            WHERE r.Cid='{0}' AND  g.cmpodr IN (1,2) 
            ORDER BY IsFB,g.cmpodr,Torderid,t.cmpodr ";
            Sql = string.Format(Sql, SqlStr(Cid));
            // TDt drives both loops in GetOneUnitZipName: one index row and one output file per
            // template row.
            DataTable TDt = DataSource.ExecuteQuery(Sql);

            // Area definitions for the same templates, ordered by position. They are filtered per
            // Tid later and give the creatDataXml input.
            Sql = @"
            SELECT a.* 
            FROM Stat_RptAreaDfn a 
            WHERE Tid  IN (
                SELECT t.Tid FROM Stat_RptTemplates t 
                INNER JOIN Stat_RptGroups g ON g.Gid = t.Gid
                INNER JOIN Stat_RptGroupsCatalog_R r ON r.Gid = g.Gid
                WHERE r.Cid='{0}' AND  g.cmpodr IN (1,2) 
            ) ORDER BY Tid, AbsRow,AbsCol ";
            Sql = string.Format(Sql, SqlStr(Cid));
            DataTable Tdt = DataSource.ExecuteQuery(Sql);

            // Explanation definitions for every template linked to the catalog, with no group
            // filter. Per Tid, their OrderId order sets the _SMnn numbering.
            Sql = @"
            SELECT p.Tid,OrderId,flag 
            FROM Stat_RptTemplatesExpDfn p
            INNER JOIN Stat_RptTemplates t ON p.Tid=t.Tid
            INNER JOIN Stat_RptGroupsCatalog_R r ON r.Gid=t.Gid
            WHERE r.Cid='{0}'";
            Sql = string.Format(Sql, SqlStr(Cid));
            DataTable SMDt = DataSource.ExecuteQuery(Sql);

            //取得当前报表的名称
            string Sql_Cname = "SELECT name FROM dbo.Stat_RptCatalog WHERE Cid= '" + SqlStr(Cid) + "'";
            // The catalog name is used for the year, the half-year flag and the final zip name.
            string CId_Cname = (ds.ExecuteScalar(Sql_Cname)).ToString();


            string IsHalf = "0";
            string year = "0000";
            if (CId_Cname != "")
            {
                // Year is the first four characters of the catalog name when it has at least four;
                // otherwise it stays "0000". This keeps the tag prefix at four characters.
                if (CId_Cname.Length >= 4)
                {
                    year = CId_Cname.Substring(0, 4);
                }
            }
            // IndexOf > 0 means "半年" must appear after the first character; a name starting with
            // it leaves IsHalf at "0".
            if (CId_Cname != "" && CId_Cname.IndexOf("半年") > 0)
            {
                IsHalf = "1";
            }

            if (isChild)
            {

                // Loads name and code for each child id. SqlStrList quotes and escapes each id
                // before it goes into the IN list.
                string childUnitSql = @"
                SELECT 
                A.Uid,
                ISNULL(NULLIF(A.RptName,''),A.name) RptName,
                B.DmCod 
                FROM Stat_RptUnits A 
                INNER JOIN Stat_RptUnits_DmCod_R B ON A.Uid=B.UID 
                WHERE A.Uid IN ({0})";
                childUnitSql = string.Format(childUnitSql, SqlStrList(Uids));
                DataTable dtChildUnitSql = DataSource.ExecuteQuery(childUnitSql);

                if (dtChildUnitSql.Rows.Count > 0)
                {
                    for (int k = 0; k < dtChildUnitSql.Rows.Count; k++)
                    {
                        // The parameters filename, unitName and unitCode are reused as loop
                        // variables for each child.
                        filename = dtChildUnitSql.Rows[k]["Uid"].ToString();
                        unitName = dtChildUnitSql.Rows[k]["RptName"].ToString();
                        unitCode = dtChildUnitSql.Rows[k]["DmCod"].ToString();

                        // Each child gets a subfolder guid+childName inside the parent temp
                        // folder. The file path and the directory path name the same folder.
                        string childFilePath = FilePath + guid + unitName + @"\";
                        string childServerDir = ServerDir + @"\" + guid + unitName;
                        SolraDex.BAP.Util.FileUtil.CreateDirectory(childServerDir);
                        DirectoryInfo dd = new DirectoryInfo(childServerDir);
                        dd.Attributes = FileAttributes.Normal;
                        File.SetAttributes(childServerDir, FileAttributes.Normal);

                        //获得报表数据，生成XML文件
                        GetOneUnitZipName(filename, unitCode, Cid, unitName, CName, guid, childFilePath, CId_Cname, TDt, Tdt, SMDt, year, IsHalf, isChild);
                    }
                }
            }
            else
            {
                // Argument order differs from the parameter names: the unit's own name goes into
                // _filename, the top unit name into unitName, and the catalog name into Cname.
                GetOneUnitZipName(filename, unitCode, Cid, unitName, CName, guid, FilePath, CId_Cname, TDt, Tdt, SMDt, year, IsHalf, isChild);
            }

            // ToString("yyyy-MM-dd") with the dashes removed gives an eight-digit yyyyMMdd suffix,
            // so runs on the same day produce the same name.
            string ZipName = CId_Cname + "_" + CName + "_" + System.DateTime.Now.ToString("yyyy-MM-dd").Replace("-", "");
            string ZipFile = Constant.AppPath + @"modules\stat\doc\" + ZipName + ".zip";
            // Any zip with the same name is deleted first, so the newest run replaces it.
            if (File.Exists(ZipFile)) File.Delete(ZipFile);

            string action = Constant.AppPath + @"modules\stat\doc\submit_zenverex_temp\" + guid + CName + @"\";
            string act = Constant.AppPath + @"modules\stat\doc\submit_zenverex_temp\" + guid + CName;
            // For children, the folder that gets zipped is the one in submit_zenverex_zip, which holds
            // the per-child zips. For a single unit it is the temp folder itself.
            if (isChild)
            {
                action = Constant.AppPath + @"modules\stat\doc\submit_zenverex_zip\" + guid + CName + @"\";
                act = Constant.AppPath + @"modules\stat\doc\submit_zenverex_zip\" + guid + CName;
            }

            // ServerDir is set to the trailing-backslash form of the folder right before ZipFolder
            // is called on that folder, as at every zip call in this class.
            ZipUtil.ServerDir = action;

            ZipUtil.ZipFolder(act, ZipFile);



            // The leading backslash makes this relative to the application root, matching the
            // Constant.AppPath-based ZipFile path.
            filePath = @"\modules\stat\doc\" + ZipName + ".zip";

            return filePath;
        }

        /// <summary>
        /// 建议客户端为每一个要工作的进程建立一个独立的工作目录。在报送过程中，一旦工作目录中已经存在XML报文并且目录名称与报送包名称一致，那么客户端将以该报文为依据尝试发送过程而不会执行生成报文的过程。通过上述方法可以将报文生成过程和报送过程清晰的分隔开来。
        /// 客户端工作目录中只能包含报送包文件和工作子目录，并不允许包含其它文件和子目录（客户端会自动清除掉其中不符合要求的文件和子目录）。报送包文件名为工作目录名+”.zip”，报文文件名 为工作子目录名+”.xml”
        /// 工作目录中包含一个入口文件和任意数量的报表文件。入口文件名样例为“GETS_INTERFACE_000TEST00.xml”，请用自定义的单位代码取代样例中的“000TEST00.xml”，用当前报送包的版本标识（目前为“ver”）取代样例中的 “”。报表文件名最长不超过18个字符，并请使用1―n的流水号规则进行自定义 编号。
        /// 入口文件中需要包含ver和tblName两个标签，tblName应与Access ODBC数据源中的目标表名一致。
        /// 报表文件只能包含一个<NewDataSet>标签；<NewDataSet>标签中只能包含一个<Table>标签； <Table>标签中只能包含Tag和Val两个标签；Tag标签中的内容应与目标表单元格标识一 致；Val标签中的内容将被写入目标表相应单元格中。
        /// </summary>
        private void GetOneUnitZipName(string filename, string UnitCode, string Cid, string _filename, string unitName, string guid, string FilePath, string Cname, DataTable dataDt, DataTable AreaDt, DataTable SMDt, string year, string isHalf, bool isChild)
        {
            // In child mode, unitName (the top unit's name) becomes the relative folder
            // guid+name+"\". Both child zip paths below are built under it, matching the ZipPath
            // folder created by SetXmlAndZip.
            if (isChild)
            {
                unitName = guid + unitName + @"\";
            }


            string Sql = @"
            SELECT * 
            FROM dbo.[Stat_RptData{0}] 
            WHERE uid='{1}'";
            // Data, comment and explanation tables are per catalog: Cid is put inside brackets in
            // the table name, with ']' doubled by SqlName. Each query loads only rows for this
            // unit.
            Sql = string.Format(Sql, SqlName(Cid), SqlStr(filename));
            DataTable RptDataDt = DataSource.ExecuteQuery(Sql);

            Sql = @"
            SELECT * 
            FROM dbo.[Stat_RptComment{0}] 
            WHERE uid ='{1}' ";
            Sql = string.Format(Sql, SqlName(Cid), SqlStr(filename));
            DataTable RptCommentDt = DataSource.ExecuteQuery(Sql);

            Sql = @"
            SELECT * 
            FROM dbo.[Stat_RptTemplatesExpData{0}] 
            WHERE uid='{1}'";
            Sql = string.Format(Sql, SqlName(Cid), SqlStr(filename));
            DataTable RptSMDt = DataSource.ExecuteQuery(Sql);

            // The index table for "入口.xml": one Tag/Val row per output file, starting with the
            // cover.
            DataTable rom = new DataTable("Table");
            rom.Columns.Add("Tag");
            rom.Columns.Add("Val");

            //补充状态 开始
            string tag = "";//11位标签字符串
            string val = "";//表名字符串

            // Starting at -1 adds the cover entry before the template rows. For -1, yy stays "000"
            // and FB stays "", which gives val "RPT000.xml".
            for (int dtRow = -1; dtRow < dataDt.Rows.Count; dtRow++)
            {
                // The tag base is 4 year characters, the half flag and six zeros: 11 characters in
                // all.
                tag = year + isHalf + "000000";
                val = "RPT";
                string FB = "";
                string yy = "000";
                if (dtRow >= 0)
                {
                    string torder = dataDt.Rows[dtRow]["Torder"].ToString();//某个表的Torder
                    string gorder = dataDt.Rows[dtRow]["Gorder"].ToString();//这个表所在分类的Gorder
                    string isfb = dataDt.Rows[dtRow]["IsFB"].ToString();//是否表根是否带有‘-’
                    FB = "";
                    // Example: Torder "3-2" in group 1 gives yy "003" and FB "_02", so the file is
                    // "RPT003_02.xml". Torder "5" in group 2 gives "Z05", so the file is
                    // "RPTZ05.xml".
                    yy = torder;
                    if (isfb == "1")
                    {
                        FB = torder.Split('-')[1].ToString();
                        yy = torder.Split('-')[0].ToString();
                        FB = "_" + FB.PadLeft(2, '0');
                    }
                    // Every group other than "2" gets a "0" prefix, and group "2" gets "Z". Both
                    // pad the number to two digits.
                    if (gorder != "2")//表示基层表
                    {
                        yy = "0" + yy.PadLeft(2, '0');//一位表号+两位流水号
                    }
                    else
                    {
                        yy = "Z" + yy.PadLeft(2, '0');
                    }
                }

                val = val + yy + FB + ".xml";
                // The last digits of the 11-character tag are replaced by the 1-based row number.
                // Row -1 ends in "0", row 2 in "3", and row 11 keeps the first 9 characters plus
                // "12".
                tag = tag.Substring(0, 11 - (dtRow + 1).ToString().Length) + (dtRow + 1);
                DataRow dr1 = rom.NewRow();
                dr1["Tag"] = tag;
                dr1["Val"] = val;
                rom.Rows.Add(dr1);//添加包含表名和文件信息的XML

                // The cover row keeps yy "000" and is written by creatCoverXml; the other rows are
                // written from the unit's data.
                if (yy == "000")
                {
                    creatCoverXml(FilePath, val, filename, UnitCode, year, isHalf);
                }
                else
                {
                    // Data is sorted by RelRid, RowId, ColId; comments by RelRid, RowId; areas by
                    // AbsRow, AbsCol. creatDataXml relies on the area order to number floating
                    // areas.
                    string strfilter = "Tid='" + dataDt.Rows[dtRow]["Tid"].ToString() + "'";
                    string strsort = "RelRid,RowId,ColId";//数据排序
                    string FBstrsort = "RelRid,RowId";//数据排序
                    string AreaFilter = " AbsRow,AbsCol ";
                    //根据表根是否带有'-'调用不同方法
                    if (FB == "")
                    {
                        // Plain tables take their cell values from Stat_RptData; split tables (FB
                        // set) take line-broken text from Stat_RptComment.
                        creatDataXml(FilePath, val, RptDataDt.Select(strfilter, strsort), _filename, AreaDt.Select(strfilter, AreaFilter));
                    }
                    else
                    {
                        creatDataFBXml(FilePath, val, RptCommentDt.Select(strfilter, FBstrsort), _filename, AreaDt.Select(strfilter, AreaFilter));
                    }
                }
            }

            //补充定义完成生成包含
            string tmpFile = FilePath + "入口" + ".xml";//文件存放路径
            // Writes the main index to "入口.xml" in the unit folder. It is reopened further down to
            // add the Interface element.
            DtToXml(rom, tmpFile);

            //生成说明入口xml
            DataTable RomSM = new DataTable("Table");
            // The explanation index mirrors the main one: a cover entry first, then one entry per
            // explanation definition of each template.
            RomSM.Columns.Add("Tag");
            RomSM.Columns.Add("Val");
            for (int dtRow = -1; dtRow < dataDt.Rows.Count; dtRow++)
            {
                // Writes a second copy of the cover, named "RPT000_SM01.xml", and its index row.
                if (dtRow == -1)
                {
                    val = "RPT000_SM01.xml";
                    tag = year + isHalf + "000000_SM01";
                    DataRow drSM1 = RomSM.NewRow();
                    drSM1["Tag"] = tag;
                    drSM1["Val"] = val;
                    RomSM.Rows.Add(drSM1);//添加包含表名和文件信息的XML
                    creatCoverXml(FilePath, val, filename, UnitCode, year, isHalf);
                }
                if (dtRow >= 0)
                {
                    string torder = dataDt.Rows[dtRow]["Torder"].ToString();//某个表的Torder
                    string gorder = dataDt.Rows[dtRow]["Gorder"].ToString();//这个表所在分类的Gorder
                    string TId = dataDt.Rows[dtRow]["Tid"].ToString();//某个表的Tid
                    string isfb = dataDt.Rows[dtRow]["IsFB"].ToString();//是否表根是否带有‘-’
                    //统计表批分析汇总;分户;分类;地区;
                    //筛选入口说明的数据构成
                    string strfilter = "Tid='" + TId + "'";
                    string strsort = "orderid";//数据排序
                    // Only templates with explanation definitions get entries. The nth definition
                    // by orderid gets the suffix _SMnn; for example, the second one gets "_SM02".
                    DataRow[] SM_array = SMDt.Select(strfilter, strsort);
                    int SMLen = SM_array.Length;
                    if (SMLen > 0)
                    {
                        for (int smrow = 0; smrow < SMLen; smrow++)
                        {
                            DataRow drsm = SM_array[smrow];

                            string yy = torder;
                            string yyfb = "";
                            if (isfb == "1")
                            {
                                yyfb = torder.Split('-')[1].ToString();
                                yy = torder.Split('-')[0].ToString();
                                yyfb = "_" + yyfb.PadLeft(2, '0');
                            }

                            string smfb = "";
                            smfb = "_SM" + (smrow + 1).ToString().PadLeft(2, '0');
                            //根据不同的gorder，torder，filename，change文件名称，内容写在对应的xml里面

                            if (gorder != "2")//表示基层表
                            {
                                yy = "0" + yy.PadLeft(2, '0') + yyfb;//一位表号+两位流水号

                            }
                            else
                            {
                                yy = "Z" + yy.PadLeft(2, '0') + yyfb;
                            }
                            val = "RPT" + yy + smfb + ".xml";

                            // The tag is rebuilt from the previous row's tag. Its first characters
                            // keep the year prefix, the row number replaces the tail and smfb is
                            // appended. For example, row 0's first definition gives prefix + "1" +
                            // "_SM01".
                            tag = tag.Substring(0, 11 - (dtRow + 1).ToString().Length) + (dtRow + 1) + smfb;
                            DataRow drSM = RomSM.NewRow();
                            drSM["Tag"] = tag;
                            drSM["Val"] = val;
                            RomSM.Rows.Add(drSM);

                            string Tempid = drsm["orderid"].ToString();
                            string type = drsm["flag"].ToString();//1:表批；2：分析；3：汇总；4,5,7：入口说明；6：分户表批
                            // Picks the unit's stored explanation for this template and order id;
                            // creatDataSMXml reads only the first matching row.
                            strfilter = string.Format("Tid = '{0}' and orderid = '{1}'", TId, Tempid);
                            creatDataSMXml(FilePath, val, RptSMDt.Select(strfilter), _filename, type);
                        }
                    }
                }
            }
            string tmpSMFile = FilePath + "说明入口" + ".xml";//文件存放路径
            // Writes the explanation index to "说明入口.xml".
            DtToXml(RomSM, tmpSMFile);


            //原入口 开始
            string str = "\n  <Interface>\n    <ver>v1.0</ver>\n  </Interface>";
            // Reads the whole index file back as bytes and decodes it with the system default
            // encoding.
            FileStream file = File.Open(tmpFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            byte[] ss = new byte[file.Length];
            file.Read(ss, 0, int.Parse(file.Length.ToString()));
            string ssstr = Encoding.Default.GetString(ss);
            file.Flush();
            file.Close();

            file = File.Open(tmpFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            // Inserts the Interface/ver block right after the first "<NewDataSet>" (12
            // characters), which is the root start tag written by DtToXml. The block therefore
            // comes before the inline schema.
            ssstr = ssstr.Substring(0, ssstr.IndexOf("<NewDataSet>") + 12) + str + ssstr.Substring(ssstr.IndexOf("<NewDataSet>") + 12, ssstr.Length - ssstr.IndexOf("<NewDataSet>") - 12);
            // Re-encodes as gb2312 to match the encoding declared by DtToXml, and writes from the
            // start of the reopened file.
            byte[] info = System.Text.Encoding.GetEncoding("gb2312").GetBytes(ssstr);

            file.Write(info, 0, info.Length);
            file.Flush();
            file.Close();

            //压缩子节点
            if (isChild)
            {

                // Child zip name: catalog name, the child's name and the yyyyMMdd date.
                string ChildZipname = Cname + "_" + _filename + "_" + System.DateTime.Now.ToString("yyyy-MM-dd").Replace("-", "");
                string ChildZipFile = Constant.AppPath + @"modules\stat\doc\submit_zenverex_zip\" + unitName + ChildZipname + ".zip";


                //压缩单文件
                ZipUtil.ServerDir = Constant.AppPath + @"modules\stat\doc\submit_zenverex_temp\" + unitName + guid + _filename + @"\";
                // The folder zipped here is temp\guid+topName\guid+childName, the same folder
                // SetXmlAndZip passed in as childFilePath.
                ZipUtil.ZipFolder(Constant.AppPath + @"modules\stat\doc\submit_zenverex_temp\" + unitName + guid + _filename, ChildZipFile);
            }

        }

        /// <summary>
        /// 判断机构是否是顶级机构
        /// </summary>
        private bool IsGrpUnitAtTop(string uid)
        {
            // True when Stat_RptGrpUnits_Hiber has a row whose dmcod equals uid, with the fixed
            // parent code in the query and parent level 0.
            bool isGrpUnitAtTop = false;

            String sql = "select * from Stat_RptGrpUnits_Hiber where dmcod="
                + "'" + SqlStr(uid) + "'" + " and dmparentcod"
                + "='00000000-0000-0000-0000-000000000000' and dmparentlev=0";
            DataTable dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
                isGrpUnitAtTop = true;

            return isGrpUnitAtTop;
        }




        /// <summary>
        /// 生成封面xml
        /// </summary>
        private void creatCoverXml(string FilePath, string Val, string uid, string uintcode, string year, string isHalf)
        {
            // Cover table: fixed F-numbered fields plus DWBH, filled from the unit row and the
            // caller's year and half flag.
            DataTable Relbak = new DataTable("Table");
            Relbak.Columns.Add("Tag");
            Relbak.Columns.Add("Val");
            string sql = @" SELECT TOP 1 *,dbo.DateFmt4(GETDATE()) AS [nowday]  FROM dbo.Stat_RptUnits WHERE uid='{0}' ";
            sql = string.Format(sql, SqlStr(uid));
            DataTable dt = DataSource.ExecuteQuery(sql);
            // If the unit row is not found, no cover file is written.
            if (dt.Rows.Count < 1)
            {
                return;
            }
            else
            {
                Hashtable HashList = new Hashtable();
                HashList["DWBH"] = uintcode;
                HashList["F001"] = year + "年";
                // "1" gives the half-year label; any other value gives the yearly one.
                HashList["F002"] = isHalf == "1" ? "半年" : "年";

                DataRow dr_dt = dt.Rows[0];
                // The database date is split on '-', and its first three parts fill F006–F008, so
                // the formatted value needs at least three parts.
                string[] nowday = dr_dt["nowday"].ToString().Split('-');

                HashList["F003"] = dr_dt["RptName"].ToString();
                HashList["F004"] = dr_dt["RelLeader"].ToString();
                HashList["F005"] = dr_dt["RelMan"].ToString();
                HashList["F006"] = nowday[0];
                HashList["F007"] = nowday[1];
                HashList["F008"] = nowday[2];
                HashList["F009"] = dr_dt["Tel"].ToString();


                // Keys are sorted by ordinal string order, so the rows come out as DWBH, F001 …
                // F009 whatever the hashtable's order.
                ArrayList HashList_Key = new ArrayList(HashList.Keys);
                HashList_Key.Sort();
                for (int i = 0; i < HashList_Key.Count; i++)
                {
                    DataRow dr = Relbak.NewRow();
                    string HKey = (HashList_Key[i]).ToString();
                    dr["Tag"] = HKey;
                    dr["Val"] = HashList[HKey];
                    Relbak.Rows.Add(dr);
                }

                string tmpFile = FilePath + Val;//文件存放路径
                DtToXml(Relbak, tmpFile);
            }
        }

        /// <summary>
        /// Writes one plain table: H001 holds the unit name, each fixed cell gets a column-letter
        /// and row tag, and floating-area values follow as T001, T002 … in area order.
        /// </summary>
        private void creatDataXml(string FilePath, string Val, DataRow[] RptDataRow, string unitName, DataRow[] RptAreaRow)
        {
            DataTable RptData = new DataTable("Table");
            RptData.Columns.Add("Tag");
            RptData.Columns.Add("Val");
            Hashtable ht = new Hashtable();
            DataRow dr = RptData.NewRow();
            dr["Tag"] = "H001";
            dr["Val"] = unitName;
            RptData.Rows.Add(dr);

            string sql = "SELECT Tid, RelRId, ColId, RowID FROM dbo.Stat_CellMerge WHERE Tid ='{0}'";
            // Tid comes from the first area row, so this needs at least one area definition for
            // the template.
            sql = string.Format(sql, RptAreaRow[0]["Tid"]);
            DataTable CellMergeDt = DataSource.ExecuteQuery(sql);

            for (int q = 0; q < RptDataRow.Length; q++)
            {
                DataRow drData = RptDataRow[q];
                string valstr = drData["Val"].ToString();
                string relridstr = drData["RelRid"].ToString();
                // v_Type is the number of decimal places: a value of 0 keeps the value as stored,
                // and other values go through changeValue. For example, "12345" with 2 becomes
                // "123.45".
                int vtype = int.Parse(drData["v_Type"].ToString());
                string valstr_change = "";
                if (vtype != 0)
                {
                    valstr_change = changeValue(valstr, vtype);
                }
                else
                {
                    valstr_change = valstr;
                }

                // A RelRid containing '-' marks a floating area. Its value is kept by RelRid (a
                // later cell overwrites an earlier one) and emitted in the second pass, not as a
                // cell tag.
                if (relridstr.IndexOf("-") > -1) { ht[relridstr] = valstr_change; continue; }

                int colid = int.Parse(drData["ColId"].ToString());
                int rowid = int.Parse(drData["RowId"].ToString());
                int relrid = int.Parse(relridstr);
                string Tid = RptAreaRow[0]["Tid"].ToString();

                // Coordinates are remapped only when the template has merge rows; otherwise the
                // stored RowId and ColId are used directly.
                if (CellMergeDt.Rows.Count > 0)
                {

                    string sss = " Tid='{0}' and RelRid='{1}' and ColId='{2}' and RowId='{3}' ";

                    sss = string.Format(sss, Tid, relrid, colid, rowid);
                    // A cell listed in Stat_CellMerge is covered by a merge and gets no tag.
                    if (CellMergeDt.Select(sss).Length > 0) continue;

                    sql = @"
                    SELECT 
                        --Tid ,
                        --RelRid ,
                        RelRow ,
                        RelCol ,
                        displayRowNum ,
                        displayColNum
                    FROM dbo.Stat_RptAreaDfnDisplay WHERE Tid = '{0}' AND RelRid='{1}'";
                    sql = string.Format(sql, Tid, relrid);
                    // Display start positions for this area; getDisplayNum matches them by RelRow
                    // and RelCol.
                    DataTable dtAreaDfnDisplay = DataSource.ExecuteQuery(sql);

                    sql = @"
                    SELECT 
                        --Tid ,
                        --RelRid ,
                        --Caption ,
                        --ShId ,
                        --TitleAbsRow ,
                        --TitleAbsCol ,
                        --AbsRow ,
                        --AbsCol ,
                        RelRow ,
                        RelCol ,
                        RowNum ,
                        ColNum ,
                        --ExtendType ,
                        orderId
                    FROM dbo.Stat_RptAreaDfn WHERE Tid = '{0}' AND RelRid='{1}'";
                    sql = string.Format(sql, Tid, relrid);
                    DataTable dtAreaDfn = DataSource.ExecuteQuery(sql);
                    // The column is resolved with the row fixed at 1, and the row with the column
                    // fixed at 1. Each lookup therefore matches the area that contains that row-1
                    // or column-1 position.
                    colid = getDisplayNum(relrid, colid, 1, dtAreaDfn, dtAreaDfnDisplay, CellMergeDt, "C");
                    rowid = getDisplayNum(relrid, 1, rowid, dtAreaDfn, dtAreaDfnDisplay, CellMergeDt, "R");
                }

                //现在客户端无T008，T009，DST009，DST008，所以处理ST008这几个新增列，将Xml中的列偏移
                if (TSTidht.Count > 0)
                {
                    // Checks up to nine thresholds for this template, stopping at the first
                    // missing key. Each threshold the current column exceeds moves it one left.
                    // For example, threshold "8" turns column 10 into 9 but leaves column 8 as it
                    // is.
                    for (int V = 1; V < 10; V++)
                    {
                        // Keys are matched against the lower-cased Tid, so the keys loaded by
                        // dealTSTidht must be lower case.
                        if ((TSTidht[Tid.ToLower() + V] + "") == "") break;
                        if (colid > int.Parse((TSTidht[Tid.ToLower() + V]) + ""))
                        {
                            colid--;
                        }
                    }
                }

                string t_rowid = rowid.ToString();
                int t_colid = 0;
                string t_colid_str = "";

                // Columns 1–26 map to A–Z and 27–52 to AA–AZ; for example, 28 gives "AB". Beyond
                // that, Chr returns an empty letter.
                if (colid > 26)
                {
                    t_colid = colid - 26;
                    t_colid_str = "A";//"AA",26+1,A==1 A+z==26 A+a==27
                }
                else
                {
                    t_colid = colid;
                }

                // For example, column 3 and row 5 give "C5".
                string tag = t_colid_str + Chr(t_colid + 64) + t_rowid;
                DataRow dr1 = RptData.NewRow();
                dr1["Tag"] = tag;
                dr1["Val"] = valstr_change;
                RptData.Rows.Add(dr1);


            }

            // j counts every floating area in AbsRow/AbsCol order, even one without data, but only
            // areas with a value get a row. If only the second and third floating areas have data,
            // they become T002 and T003.
            int j = 0;
            for (int s = 0; s < RptAreaRow.Length; s++)
            {
                DataRow RArea = RptAreaRow[s];
                string RelRidStr = RArea["RelRid"].ToString();
                if (RelRidStr.IndexOf("-") == -1) continue;
                {
                    j++;
                    if (ht.ContainsKey(RelRidStr))
                    {
                        DataRow drRArea = RptData.NewRow();

                        drRArea["Tag"] = "T" + j.ToString().PadLeft(3, '0');
                        drRArea["Val"] = ht[RelRidStr].ToString();
                        RptData.Rows.Add(drRArea);
                    }
                }
            }

            string tmpFile = FilePath + Val;//文件存放路径
            // FileMode.Create in DtToXml replaces any earlier file with this name.
            DtToXml(RptData, tmpFile);
        }


        /// <summary>
        /// 主表和分类表数据生成
        /// </summary>
        private void creatDataFBXml(string FilePath, string Val, DataRow[] RptCommentRow, string unitName, DataRow[] RptAreaRow)
        {
            // Split tables: each comment row's text is split on '\n', and line k goes to column
            // letter k (A, B, …) on the row's RowId. For example, "x\ny" on RowId 4 gives A4 = "x"
            // and B4 = "y".
            DataTable RptData = new DataTable("Table");
            RptData.Columns.Add("Tag");
            RptData.Columns.Add("Val");
            Hashtable ht = new Hashtable();
            DataRow dr = RptData.NewRow();
            dr["Tag"] = "H001";
            dr["Val"] = unitName;
            RptData.Rows.Add(dr);
            string Tag;
            for (int i = 0; i < RptCommentRow.Length; i++)
            {
                DataRow dr_RptComment = RptCommentRow[i];
                string valstr = dr_RptComment["Comment"].ToString();
                string valstr_change = "";
                if (valstr != "")
                {
                    // An empty comment adds no rows. Lines past the 26th get an empty column
                    // letter from Chr.
                    string[] strs = valstr.Split('\n');
                    for (int k = 0; k < strs.Length; k++)
                    {
                        valstr_change = strs[k].ToString();
                        int m = k + 1;//第几行

                        // Despite its name, colid0 holds RowId, which becomes the row number in
                        // the tag.
                        int colid0 = int.Parse(dr_RptComment["RowId"].ToString());
                        string rowid0 = colid0.ToString();
                        string colid0_str = (Chr(m + 64));
                        Tag = colid0_str + rowid0;

                        DataRow dr1 = RptData.NewRow();
                        dr1["Tag"] = Tag;
                        dr1["Val"] = valstr_change;
                        RptData.Rows.Add(dr1);
                    }
                }
            }

            string tmpFile = FilePath + Val;//文件存放路径
            DtToXml(RptData, tmpFile);
        }

        /// <summary>
        /// 核实解释
        /// </summary>
        private void creatDataSMXml(string FilePath, string Val, DataRow[] RptSMRow, string unitName, string flag)
        {
            // Turns one stored explanation string into Tag/Val rows according to flag. Only the
            // first matching row is read, and an empty or unmatched value still writes a file
            // holding just the H-less skeleton table.
            DataTable RptData = new DataTable("Table");
            RptData.Columns.Add("Tag");
            RptData.Columns.Add("Val");
            Hashtable ht = new Hashtable();

            if (RptSMRow.Length > 0)
            {
                DataRow drSM = RptSMRow[0];
                string valsml = drSM["val"] + "";
                if (valsml != "")
                {
                    // Flags 1 and 6: the text before the first '※' is a header grid (lines
                    // separated by CRLF, cells by '§', the leading cell skipped). T001 holds the
                    // line count, and 'Ψ'-separated body items follow as T002 onward. Example:
                    // "§a§b\r\n§c※xΨ1Ψ2" gives A1 = a, B1 = b, A2 = c, T001 = "2", T002 = "1",
                    // T003 = "2".
                    if (flag == "1" || flag == "6")
                    {
                        string[] strs = valsml.Split('※');
                        // CRLF is first replaced by the single character 'Ж', so the text can be
                        // split by Split(char).
                        valsml = strs[0].Replace("\r\n", @"Ж");
                        string[] table_str = valsml.Split('Ж');
                        string s = table_str.Length.ToString();
                        for (int i = 0; i < table_str.Length; i++)
                        {
                            //表头
                            string valsm = table_str[i] ?? "";
                            string[] celltmp = valsm.Split('§');
                            for (int j = 1; j < celltmp.Length; j++)
                            {
                                string tag = Chr(j + 64) + (i + 1).ToString();

                                string val = celltmp[j] ?? "";
                                DataRow dr1 = RptData.NewRow();
                                dr1["Tag"] = tag;
                                dr1["Val"] = val;
                                RptData.Rows.Add(dr1);


                            }
                        }
                        DataRow D001 = RptData.NewRow();
                        D001["Tag"] = "T001";
                        D001["Val"] = s;
                        RptData.Rows.Add(D001);

                        //表体
                        int z = 1;
                        // Body segments after the first '※' are split on 'Ψ', and the item before
                        // the first 'Ψ' in each segment is dropped. z starts at 1 and is increased
                        // before use, so numbering continues after T001.
                        for (int i = 1; i < strs.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(strs[i]))
                            {
                                string[] _table_str = strs[i].Split('Ψ');
                                for (int j = 1; j < _table_str.Length; j++)
                                {
                                    z++;
                                    DataRow D_ = RptData.NewRow();
                                    string z1 = z.ToString();
                                    D_["Tag"] = "T" + z1.PadLeft(3, '0');

                                    D_["Val"] = _table_str[j];
                                    RptData.Rows.Add(D_);
                                }
                            }
                        }
                    }
                    else if (flag == "2")
                    {
                        // Flag 2 uses the same header grid, but the last cell on each line is
                        // skipped. The second and third '※' segments become T001 and T002, so the
                        // text needs at least three segments.
                        string[] strs = valsml.Split('※');
                        string valsm = strs[0] ?? "";
                        valsm = valsm.Replace("\r\n", @"Ж");
                        string[] table_str = valsm.Split('Ж');
                        for (int dsk = 0; dsk < table_str.Length; dsk++)
                        {
                            //表头
                            string _valsm = table_str[dsk] ?? "";
                            string[] celltmp = _valsm.Split('§');
                            for (int j = 1; j < celltmp.Length - 1; j++)
                            {
                                string tag = (Chr(j + 64) + (dsk + 1).ToString());

                                string val = celltmp[j] ?? "";
                                DataRow dr1 = RptData.NewRow();
                                dr1["Tag"] = tag;
                                dr1["Val"] = val;
                                RptData.Rows.Add(dr1);
                            }
                        }


                        string Tzl = strs[1] ?? "";
                        string fzl = strs[2] ?? "";
                        DataRow DT1 = RptData.NewRow();
                        DT1["Tag"] = "T001";
                        DT1["Val"] = Tzl;
                        RptData.Rows.Add(DT1);
                        DataRow DT2 = RptData.NewRow();
                        DT2["Tag"] = "T002";
                        DT2["Val"] = fzl;
                        RptData.Rows.Add(DT2);
                    }
                    else if (flag == "3")
                    {
                        // Flag 3 is a single row: the '§' cells after the first become A1, B1, and
                        // so on.
                        string[] strs = valsml.Split('§');
                        for (int i = 1; i < strs.Length; i++)
                        {
                            string valsm = strs[i] ?? "";
                            string tag = (Chr(i + 64) + "1");

                            DataRow dr1 = RptData.NewRow();
                            dr1["Tag"] = tag;
                            dr1["Val"] = valsm;
                            RptData.Rows.Add(dr1);
                        }
                    }
                    else if (flag == "4")
                    {
                        // Flag 4 removes '#', turns '∮' into CRLF and stores the whole text in A1.
                        valsml = valsml.Replace("#", "").Replace("∮", "\r\n");
                        DataRow dr1 = RptData.NewRow();
                        dr1["Tag"] = "A1";
                        dr1["Val"] = valsml;
                        RptData.Rows.Add(dr1);
                    }
                    else if (flag == "5")
                    {
                        valsml = valsml.Replace("#", "").Replace("∮", "\r\n");
                        // Flag 5 cleans up the same way, then splits on '$'. A segment starting
                        // with "TK" gives each of its 'Ψ' items after the first its own A-number;
                        // any other segment takes one A-number. Example: "p$TKΨqΨr" gives A1 = p,
                        // A2 = q, A3 = r.
                        string[] strs = valsml.Split('$');
                        int k = 0;
                        for (int i = 0; i < strs.Length; i++)
                        {
                            string strs_i = strs[i];
                            if (strs_i.IndexOf("TK") == 0)
                            {
                                string[] ussstr = strs_i.Split('Ψ');
                                for (int ss = 1; ss < ussstr.Length; ss++)
                                {
                                    k++;
                                    string tag = "A" + k;
                                    DataRow dr1 = RptData.NewRow();
                                    dr1["Tag"] = tag;
                                    dr1["Val"] = ussstr[ss];
                                    RptData.Rows.Add(dr1);
                                }
                            }
                            else
                            {
                                k++;
                                string tag = "A" + k;
                                // The literal text "null" is written as an empty value.
                                if (strs_i == "null") strs_i = "";
                                DataRow dr1 = RptData.NewRow();
                                dr1["Tag"] = tag;
                                dr1["Val"] = strs_i;
                                RptData.Rows.Add(dr1);

                            }
                        }
                    }
                    else if (flag == "7")
                    {
                        // Flag 7 splits lines on newline or '※'. Cells start at index 2 and are
                        // shifted back one letter, so "§x§y§z" gives A = y and B = z. Rows count
                        // from 0 when the first line is empty, otherwise from 1.
                        valsml = valsml.Replace(Environment.NewLine, "※");
                        string[] strs = valsml.Split('※');
                        for (int i = 0; i < strs.Length; i++)
                        {
                            string valsm = strs[i] ?? "";
                            string[] celltmp = valsm.Split('§');
                            for (int j = 2; j < celltmp.Length; j++)
                            {
                                string tag = Chr(j + 64 - 1) + (string.IsNullOrEmpty(strs[0]) ? i + "" : (i + 1) + "");

                                string val = celltmp[j] ?? "";
                                DataRow dr1 = RptData.NewRow();
                                dr1["Tag"] = tag;
                                dr1["Val"] = val;
                                RptData.Rows.Add(dr1);
                            }
                        }
                    }
                }
            }

            string tmpFile = FilePath + Val;//文件存放路径
            DtToXml(RptData, tmpFile);
        }

        /// <summary>
        /// 将DataTable装载到DataSet中，生成Xml格式
        /// </summary>
        private void DtToXml(DataTable dt, String xmlFilePath)
        {
            // The table is added to a new DataSet, so the root element is NewDataSet and each row
            // is a Table element. A DataTable can belong to only one DataSet, and each table in
            // this class is passed here once.
            DataSet Ds = new DataSet();
            Ds.Tables.Add(dt);
            string sts = Ds.GetXmlSchema();
            FileStream fs = new FileStream(xmlFilePath, FileMode.Create);
            // GB2312 is the declared encoding, and the 入口.xml rewrite in GetOneUnitZipName uses
            // the same one.
            XmlTextWriter txtWriter = new XmlTextWriter(fs, Encoding.GetEncoding("GB2312"));
            // Formatting属性指定XmlTextWriter如何格式化,这是个缩进
            txtWriter.Formatting = Formatting.Indented;
            txtWriter.Indentation = 6;
            // Writes an XML declaration with standalone="yes".
            txtWriter.WriteStartDocument(true);
            // WriteSchema puts the inline schema as the first child of NewDataSet, before the
            // rows.
            Ds.WriteXml(txtWriter, XmlWriteMode.WriteSchema);
            txtWriter.Close();
            fs.Close();
        }

        /// <summary>
        /// 根据小数位数插入小数点
        /// </summary>
        private string changeValue(string val, int num)
        {
            // Inserts a decimal point num places from the right. For example, ("12345",2) gives
            // "123.45", ("45",2) gives "0.45" and ("5",3) gives "0.005".
            if (val.Length > num)
            {
                val = val.Insert(val.Length - num, ".");
            }
            else if (val.Length == num)
            {
                val = "0." + val;
            }
            else if (val.Length < num)
            {
                val = "0." + val.PadLeft(num, '0');
            }
            return val;
        }

        /// <summary>
        /// 根据ASCII码得到对应的大写字母，如果字母不是大写字母或不在A～Z的字母范围内返回一个空的字符串。
        /// </summary>
        private string Chr(int asciiCode)
        {
            // Only 65–90 map to 'A'–'Z'. Callers add 64 to a 1-based index, so indexes 1–26 give
            // letters and any other index gives "".
            if (asciiCode >= 65 && asciiCode <= 90)
            {
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                byte[] byteArray = new byte[] { (byte)asciiCode };
                string strCharacter = asciiEncoding.GetString(byteArray);
                return (strCharacter);
            }
            else
            {
                return ("");
            }
        }

        /// <summary>
        /// 获取数据显示所在的相对行或列
        /// </summary>
        /// <param name="relrid">关系框ID</param>
        /// <param name="colid">表格数据所在的绝对列</param>
        /// <param name="rowid">表格数据所在的绝对行</param>
        /// <param name="dtAreaDfn">关系框集</param>
        /// <param name="dtAreaDfnDisplay">关系框数据显示</param>
        /// <param name="dtCellMerge">关系框合并单元格</param>
        /// <param name="type">类型，"R"：行， "C"：列</param>
        public int getDisplayNum(int relrid, int colid, int rowid,
            DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge, string type)
        {
            // Returns the display position of a row or column. The default is the raw value when
            // no area matches or the matching area has no display row.
            string strSQL = "";
            int num = 0; //所在的相对行或列

            if (type == "R")
            {
                num = rowid;
            }
            else if (type == "C")
            {
                num = colid;
            }

            // Checks every area, without stopping at a match, so the last area containing (rowid,
            // colid) decides the result.
            if (dtAreaDfn.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAreaDfn.Rows)
                {
                    int sColId = int.Parse(dr["RelCol"].ToString());
                    int sRowId = int.Parse(dr["RelRow"].ToString());
                    int rowNum = int.Parse(dr["RowNum"].ToString());
                    int colNum = int.Parse(dr["ColNum"].ToString());

                    //查找该区域，找出对应的显示方式displayRowNum，displayColNum
                    if (rowid >= sRowId && rowid < (sRowId + rowNum) &&
                        (colid >= sColId && colid < (sColId + colNum)))
                    {
                        // The display definition is found by the area's starting RelRow and
                        // RelCol.
                        strSQL = string.Format("RelRow = '{0}' AND RelCol = '{1}'", sRowId, sColId);
                        if (dtAreaDfnDisplay.Select(strSQL).Length > 0)
                        {
                            DataRow sdr = dtAreaDfnDisplay.Select(strSQL)[0];
                            int displayColNum = int.Parse(sdr["displayColNum"].ToString());
                            int displayRowNum = int.Parse(sdr["displayRowNum"].ToString());

                            if (type == "C")
                            {
                                strSQL = string.Format("RelRid='{0}' AND rowid = '{1}' AND colid >= '{2}' AND colid <= '{3}'",
                                    new object[] { relrid, rowid, sColId, colid });
                                int mergeCount = dtCellMerge.Select(strSQL).Length;

                                // Display start plus the offset inside the area, minus the merged
                                // cells on the same row from the area start up to this column.
                                // Example: display 3, area start 2, column 5 and one merged cell
                                // give 3 + 5 − 2 − 1 = 5.
                                num = displayColNum + colid - sColId - mergeCount;
                            }

                            else if (type == "R")
                            {
                                strSQL = string.Format("RelRid='{0}' AND colid = '{1}' AND rowid >= '{2}' AND rowid <= '{3}'",
                                    new object[] { relrid, colid, sRowId, rowid });
                                int mergeCount = dtCellMerge.Select(strSQL).Length;

                                // The same calculation for rows, counting merged cells in the same
                                // column from the area's first row up to this row.
                                num = displayRowNum + rowid - sRowId - mergeCount;
                            }
                        }
                    }
                }


            }

            return num;
        }

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string SqlStr(string value)
        {
            // Doubles each single quote, so "a'b" becomes "a''b". A null value is returned as
            // null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的值列表转为SQL字符串值列表
        /// </summary>
        private static string SqlStrList(string value)
        {
            // Example: " 'a', b" becomes "'a','b'". Items are trimmed, one pair of surrounding
            // quotes is removed, and each item is escaped and quoted again.
            if (value == null) return null;
            string[] items = value.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2);
                }
                // An empty input gives the single item "''".
                items[i] = "'" + SqlStr(item) + "'";
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// 转义SQL方括号标识符中的右括号
        /// </summary>
        private static string SqlName(string value)
        {
            // Doubles ']', so a ']' in the value stays part of the bracketed table name.
            return value == null ? null : value.Replace("]", "]]");
        }
    }
}
