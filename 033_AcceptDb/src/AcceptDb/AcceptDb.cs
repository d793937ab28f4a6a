/*
 * Imports a distributed package into the statistics database; the package is a zip of XML table
 * dumps. Main unzips it and orders its XML files so stat_rptcatalog.xml comes first and
 * stat_rptpostil_files.xml last. It reads the catalog Cid, and only when that Cid has no node
 * periods yet does it create period rows, clear the tables the package replaces and merge each
 * file into its table through UpdateDB. binaryToFiles then writes the stored cll and rtf blobs to
 * disk through sqlBinaToFile, and stored procedures rebuild the catalog's data tables.
 * Common.InitConfigInfo must run first, because every step logs through the static log field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using log4net;
using System.Collections;

namespace AcceptDb
{
    public class AcceptDb
    {
        /// <summary>
        /// Shared logger, assigned by Common.InitConfigInfo; Main calls that before any other step
        /// because every method here logs through this field.
        /// </summary>
        public static log4net.ILog log;

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling each quote, e.g. a'b
        /// becomes a''b; Convert.ToString turns null into an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 根据表stat_rptcatalog中指定的cid将字段中的二进制转为cll格式存储
        /// </summary>
        /// <param name="cCid"></param>
        /// <param name="bppath"></param>
        public void binaryToFiles(String cCid, String bppath)
        {

            // The catalog id is escaped once here and reused in every query below.
            string xincid = EscapeSql(cCid);

            // nj selects the template ids of every group linked to the catalog; it is nested as a
            // subquery in the template, description, postil and expansion queries, so all of them
            // cover the same set of templates.
            string nj =
                "select [Tid] from [Stat_RptTemplates] where [Gid] in (select [Gid] from [Stat_RptGroupsCatalog_R] where [Cid]='" +
                xincid + "')";
            // nj1 and nj2 narrow those templates to the style file ids recorded for postils and
            // for expansion definitions.
            string nj1 =
               "select [StyleFile] from [Stat_RptCellPostil] where [Tid] in (" + nj + ")";
            string nj2 =
               "select [StyleFile] from [Stat_Rpttemplatesexpdfn] where [Tid] in (" + nj + ")";

            // Each query returns an id column and a binary column, and sqlBinaToFile names each
            // written file after the id; the catalog query matches only the single given Cid.
            string cCatalogBackSql = "select [fileId],[fileCellData] from [Stat_RptCatalog_Files] where [fileId] in ('" + xincid + "')";
            string cTmpBackSql = "select [fileId],[fileCellData] from [Stat_RptTemplate_Files] where [fileId] in (" + nj + ")";
            string cDscrBackSql = "select [fileId],[fileDocData] from [Stat_RptTemplateDsc_Files] where [fileId] in (" + nj + ")";
            string cPostilBackSql = "select [fileId],[fileCellData] from [Stat_RptPostil_Files] where [fileId] in (" + nj1 + ")";
            string cDscrBackSql1 = "select [fileId],[fileCellData] from [Stat_RptTemplatesExp_Files] where [fileId] in (" + nj2 + ")";

            // These relative paths resolve against the process's current directory, so the files
            // land in the portal tree only when the tool runs from a folder beside BapPortal.
            string doc = "..\\BapPortal\\modules\\Stat\\doc";
            string cover = doc + "\\CoverTemp";
            string posti = doc + "\\PostilTemp";
            string temp = doc + "\\temp";
            string tempdsc = doc + "\\tempDsc";
            
            // Each folder is created ahead of the sqlBinaToFile calls because FileStream does not
            // create missing directories.
            if (!Directory.Exists(doc))
            {
                Directory.CreateDirectory(doc);
            }
            if (!Directory.Exists(cover))
            {
                Directory.CreateDirectory(cover);
            }
            if (!Directory.Exists(posti))
            {
                Directory.CreateDirectory(posti);
            }
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            if (!Directory.Exists(tempdsc))
            {
                Directory.CreateDirectory(tempdsc);
            }


             log.Debug("开始往目录" + cover + "中写cll");
            sqlBinaToFile(cCatalogBackSql, "fileId", "fileCellData", cover, "cll"); //1.1.将stat_rptcatalog中的fileCellData字段的二进制转为cll格式文件存储到某一目录下
            log.Debug("开始往目录" + temp + "中写cll");
            sqlBinaToFile(cTmpBackSql, "fileId", "fileCellData", temp, "cll");//1.2.将stat_rpttemplates中的fileCellData字段的二进制转为cll格式文件存储到某一目录下
            log.Debug("开始往目录" + tempdsc + "中写cll");
            sqlBinaToFile(cDscrBackSql, "fileId", "fileDocData", tempdsc, "rtf");//1.3.将Stat_RptTemplateDsc_Files中的fileDocData字段的二进制转为rtf格式文件存储到某一目录下

            log.Debug("开始往目录" + posti + "中写cll");
            sqlBinaToFile(cPostilBackSql, "fileId", "fileCellData", posti, "cll");//1.4.将Stat_RptPostil_Files中的fileCellData字段的二进制转为cll格式文件存储到某一目录下(批注文件)
            sqlBinaToFile(cDscrBackSql1, "fileId", "fileCellData", posti, "cll");//1.5.将stat_rpttemplatesexpfiles中的fileCellData字段的二进制转为cll格式文件存储到某一目录下(说明区域定制文件)
        }

      

        /// <summary>
        /// 从web.config读配置信息 
        /// </summary>
        /// <param name="cnode"></param>
        /// <returns></returns>
        public static string GetAppValue(string cnode,string path)
        {
           
            // Loads the file at path and returns the key attribute of the cnode element found
            // under the document's first child node; a missing file yields an empty string.
            System.Xml.XmlDocument xmldoc = new XmlDocument();
            string configvalue = "";
            try
            {
                if (System.IO.File.Exists(path))
                {
                    xmldoc.Load(path);
                    XmlNode xn = xmldoc.FirstChild.SelectSingleNode(cnode);
                    // If the node is not found, xn is null and this access throws, which ends in
                    // the ApplicationException below.
                    configvalue = xn.Attributes["key"].Value;
                }             
            }
            catch (System.Exception ex)
            {
                // Any failure, including a missing node or attribute, is rethrown as
                // ApplicationException carrying only the original message.
                throw new ApplicationException(ex.Message);
            }
            return configvalue;
        }

        /// <summary>
        /// Looks up an appSettings entry. It takes the document's second child node as the root,
        /// which is the root element when an XML declaration comes first. It returns the value
        /// attribute of the child whose first attribute equals cnode; with several matches the last
        /// one wins, and no match or no file gives an empty string.
        /// </summary>
        public static string GetAppValue2(string cnode, string path)
        {
            System.Xml.XmlDocument xmldoc = new XmlDocument();
            string configvalue = "";
            try
            {
                if (System.IO.File.Exists(path))
                {
                    xmldoc.Load(path);
                    XmlNodeList xnlist = xmldoc.ChildNodes[1].SelectSingleNode("appSettings").ChildNodes;
                    for (int i = 0; i < xnlist.Count; i++)
                    {
                        System.Xml.XmlNode tempNode = xnlist[i];
                        // Comment and text nodes have no attributes, so they are skipped here.
                        if (tempNode.Attributes!=null)
                        {
                            // An element without attributes makes Attributes[0] null, and the
                            // resulting exception ends in the ApplicationException below.
                            if (tempNode.Attributes[0].Value == cnode)
                            {
                                configvalue = tempNode.Attributes["value"].Value;
                            }
                        }
                    }
                }               
            }
            catch (System.Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
            return configvalue;
        }



        /// <summary>
        /// Reads the XML dump with its inline schema and returns the Cid of the first row; an empty
        /// table throws. Main points it at stat_rptcatalog.xml.
        /// </summary>
        private string getCid(String path)
        {
            DataSet newdataset = new DataSet();
            newdataset.ReadXml(path, XmlReadMode.ReadSchema);
            DataTable newdatatable = newdataset.Tables[0];      
            return newdatatable.Rows[0]["Cid"].ToString();
        }


        /// <summary>
        /// 接收下发盘主程序
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            // Configures log4net and sets the log field; this must come before every log call
            // below.
            Common.InitConfigInfo();
            // result collects a user-facing message that is shown only in the catch block.
            string result = string.Empty;
            string cCID= string.Empty;
            string zfile = "";
            string bppath = "";
            try
            {
                // When STAT_RPTNODESTATE is empty, this seeds it from the latest period (highest
                // orderID) of a fixed node. It then creates a local unit with a new id and links
                // it to that period and to the unit hierarchy table. On later runs IF NOT EXISTS
                // turns the whole batch into a no-op.
                string Addattrisinsql = @"IF NOT EXISTS(SELECT * FROM  STAT_RPTNODESTATE )
                                BEGIN 
	                                DECLARE @pid NVARCHAR(50) 
	                                DECLARE @uid NVARCHAR(50) 
     
                                    SELECT TOP 1 @pid=Pid FROM Stat_RptNodePeriods WHERE nodeid='7e9dcfe0-3e12-4bc3-a219-f0527dc95289' ORDER BY orderID DESC
                                    INSERT INTO STAT_RPTNODESTATE
                                    SELECT TOP 1 SystemID,NodeId,@pid FROM Stat_RptNodePeriods WHERE nodeid='7e9dcfe0-3e12-4bc3-a219-f0527dc95289' ORDER BY orderID DESC
                                    SELECT @uid=NEWID()  
                                    insert into  dbo.Stat_RptUnits (uid,NAME,uspell,UnitType) VALUES (@uid,'本地党组织','BDDZZ','1')
                                    insert into  stat_RptUnits_Periods_R values (@uid,@pid,'7e9dcfe0-3e12-4bc3-a219-f0527dc95289')
                                    INSERT INTO stat_RptUnits_Hiber SELECT @uid,'00000000-0000-0000-0000-000000000000','0' 
                                END";

                DataSource.ExecuteNonQuery(Addattrisinsql);    //给STAT_RPTNODESTATE表中插入单位信息			       

                cCID = "";          
                // Fills StatWebConstant.Instance, including the TemplateZIPPath used below, so it
                // has to run before that property is read.
                ConstantConfig.LoadConfig(@"..\BapPortal\modules\stat\config\constant.cfg.xml");
                // This single connection is handed to every UpdateDB call.
                SqlConnection conn = DataSource.getConnection();
                AcceptDb dataBaseCreater = new AcceptDb();

                log.Debug("读取配置信息中的下发盘文件名");
                // The package name comes from the FileName appSetting and is resolved against the
                // current directory; if the setting is missing, indexing it throws and execution
                // jumps to the catch block.
                string filenameA = System.Configuration.ConfigurationSettings.AppSettings["FileName"].ToString();
                string filenameB = System.IO.Path.Combine(System.Environment.CurrentDirectory,@filenameA);
                
                // Only result and the log are set here; File.Copy below then throws for the
                // missing file, and the catch block reports it.
                if (!System.IO.File.Exists(filenameB))
                {
                    result = "下发盘中没有文件";
                    log.Error("下发盘中没有文件");
                }

                // Splitting on the directory separator leaves the bare file name as the last
                // element, e.g. C:\in\pkg.zip gives pkg.zip.
                String[] filename = filenameB.Split(Path.DirectorySeparatorChar.ToString().ToCharArray());
                string unzipFileName = filename[filename.Length - 1];
                log.Debug("读取配置信息中的TemplateZIP文件夹路径信息");
                if (!System.IO.Directory.Exists(StatWebConstant.Instance.TemplateZIPPath))
                {
                    System.IO.Directory.CreateDirectory(StatWebConstant.Instance.TemplateZIPPath);
                }
                
                string templateZIPFilePath = System.IO.Path.Combine(StatWebConstant.Instance.TemplateZIPPath, unzipFileName);
                // temp receives the index in files of the postil data file found by the loop
                // below.
                int temp = 0;
                if (!templateZIPFilePath.EndsWith(".zip"))
                {
                    result = "下发盘格式错误，只能接收.zip后缀的文件";
                    log.Error("下发盘格式错误，只能接收.zip后缀的文件");
                }
                // The package is copied into TemplateZIPPath, overwriting any earlier copy, and is
                // unpacked beside that copy into a folder named after it.
                System.IO.File.Copy(filenameB, templateZIPFilePath, true);
                // Replace strips every .zip occurrence from the path, e.g. D:\zip\pkg.zip becomes
                // D:\zip\pkg.
                string unztargetPath = templateZIPFilePath.Replace(".zip", "");
                //解压文件
                log.Debug("解压下发盘");
                dataBaseCreater.UnZipFile(templateZIPFilePath, unztargetPath);
                  
                //对解压后的文件目录进行读取
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(unztargetPath);
                // Only top-level XML files count; UnZipFile flattens the archive, so every
                // extracted entry ends up at this level.
                System.IO.FileInfo[] files = dirInfo.GetFiles("*.xml", System.IO.SearchOption.TopDirectoryOnly);
                // dlist holds the lowercased file names in processing order; net receives the full
                // paths in the order they will be imported.
                ArrayList dlist = new System.Collections.ArrayList();
                ArrayList net = new System.Collections.ArrayList();
                // Names are lowercased so the comparisons with files below ignore case.
                for (int kl = 0; kl < files.Length; kl++)
                {
                    dlist.Add(files[kl].Name.ToLower());
                }
                // Only dlist entries that equal a lowercased file name select a file. The net
                // effect of the removals, additions and Reverse is this order:
                // stat_rptcatalog.xml, stat_rptgroups.xml and stat_rpttemplates.xml, then the
                // other XML files in the reverse of the order GetFiles returned them.
                dlist.Remove("stat_rptcatalog.xml");
                dlist.Remove("stat_rptgroups.xml");
                dlist.Remove("stat_rpttemplates.xml");
                dlist.Remove("Stat_RptCellPostil.xml");
                dlist.Remove("Stat_RptPostil_Files.xml");
                dlist.Add("stat_rpttemplates.xml");
                dlist.Add("stat_rptgroups.xml");
                dlist.Add("stat_rptcatalog.xml");
                dlist.Add("Stat_RptCellPostil.xml");
                dlist.Add("Stat_RptPostil_Files.xml");

                dlist.Reverse();  //先把arraylist的顺序反转一下
                //因为存在批注，流程上要求必须先把下发盘中的主表文件执行完成以后才能执行批注，所以这里进行遍历，先把批注的部分往后移，
                //这样最后一个就只能是批注了 
                for (int m = 0; m < dlist.Count; m++)
                {
                    for (int n = 0; n < files.Length; n++)
                    {
                        if (dlist[m].ToString() == files[n].Name.ToLower())
                        {
                            // The postil data file is not added in sequence; its index is
                            // remembered so it can be appended after everything else.
                            if (dlist[m].ToString() == "stat_rptpostil_files.xml")
                            {
                                temp = n;
                                break;
                            }
                            net.Add(files[n].FullName);
                            break;
                        }
                    }
                }

                net.Add(files[temp].FullName);//这里把批注文件添加到最后一个元素中

                //将读取出来的文件序列执行更新操作
                log.Debug("从下发盘的xml文件中读取信息，开始写数据库");
                // The Cid comes from the first row of stat_rptcatalog.xml, so the package must
                // contain that file; without it ReadXml throws and the import stops in the catch
                // block.
                cCID = dataBaseCreater.getCid(unztargetPath.TrimEnd(' ', '\\') + "\\" + "stat_rptcatalog.xml");
  
                
                // If node periods are already linked to this Cid, the year counts as imported,
                // nothing below runs, and only a debug line is logged.
                String query = "select * from stat_RptNodePeriods where pid in (select pid from stat_RptPeriodsCatalog_R WHERE CID='" + EscapeSql(cCID) + "')";
                DataTable queryresult = DataSource.ExecuteQuery(query);

                if (queryresult.Rows.Count == 0)
                {
                    log.Debug("若当前年度的批次信息不存在，则开始批次信息导入");

                    log.Debug("1.先删除数据库中当前统计年度的单元格定制信息");
                    // Cell SQL customizations of every template in the catalog's groups are
                    // removed before the package's rows are merged back.
                    DataSource.ExecuteNonQuery("delete from Stat_RptCellSQL where tid in (select tid from stat_rpttemplates where gid in(select gid from stat_rptgroupscatalog_r where cid='" + EscapeSql(cCID) + "'))");


                    for (int j = 0; j < net.Count; j++)
                    {
                        String filepath = net[j].ToString();
                        String[] flow = filepath.Split(Path.DirectorySeparatorChar);
                        // filepathend is the bare file name without .xml, e.g.
                        // ...\Stat_RptGroups.xml gives Stat_RptGroups; the checks below compare it
                        // lowercased to pick the target table.
                        string filepathend = flow[flow.Length - 1].Replace(".xml", "");
                        // net[0] is always stat_rptcatalog.xml, so this block reads the catalog
                        // rows and builds their period records before any table is merged.
                        if (j == 0)
                        {
                            //从xml文件中获取对应要插入表的行
                            DataSet newdataset = new DataSet();
                            newdataset.ReadXml(filepath, XmlReadMode.ReadSchema);
                            DataTable newdatatable = newdataset.Tables[0];
                            // The system id of the first row decides the node table for all rows.
                            int systemId = Convert.ToInt32(newdatatable.Rows[0]["SystemID"]);
                            for (int p = 0; p < newdatatable.Rows.Count; p++)
                            {

                                string cids = newdatatable.Rows[p]["Cid"].ToString();
                                string name = newdatatable.Rows[p]["name"].ToString();
                                int orderid = Convert.ToInt32(newdatatable.Rows[p]["orderId"]);
                                // Start and end times are parsed with the current culture's date
                                // format.
                                DateTime StartTime = Convert.ToDateTime(newdatatable.Rows[p]["StartTime"].ToString());
                                DateTime EndTime = Convert.ToDateTime(newdatatable.Rows[p]["EndTime"].ToString());
                                string times = newdatatable.Rows[p]["description"].ToString();  //获取批次的时间属性

                                int rows = DataSource.ExecuteQuery("select * from Stat_RptCatalog where cid='" + EscapeSql(cids) + "'").Rows.Count;
                                string tablename = "";
                                // Each listed system id selects the table whose nodeid column
                                // names the nodes that receive periods; any other id falls back to
                                // Z_NODETREE.
                                if (systemId.ToString() == "2015")
                                {
                                    tablename = "Z_Node_PartyStat_R";
                                }
                                else if (systemId.ToString() == "5010")
                                {
                                    tablename = "Z_Node_ZENVEREXStat_R";
                                }
                                else if (systemId.ToString() == "3000" || systemId.ToString() == "3001" || systemId.ToString() == "3002")
                                {
                                    tablename = "Z_Node_ZaldetorStat_R";
                                }
                                else { tablename = "Z_NODETREE"; }
                                log.Debug("2.在数据库中插入当年统计年度的批次信息");
                                // Every node listed in the chosen table gets its own period row
                                // below.
                                DataTable selectnodeid = DataSource.ExecuteQuery("select nodeid from " + tablename);  //查询某个表中的nodeid
                                // Periods of this catalog that belong to another system are
                                // deleted first; this runs once per catalog row.
                                DataSource.ExecuteNonQuery("delete from stat_rptNodePeriods where pid in (select pid from Stat_RptPeriodsCatalog_R   where cid='" + EscapeSql(cids) + "') and systemId<>" + systemId);  //根据directsystemid这期间数据删除原来的数据
                       
                                foreach (DataRow row in selectnodeid.Rows)
                                {
                           
                                        // A fresh pid is drawn for each node and catalog row.
                                        Guid newpid = System.Guid.NewGuid();
                                        // The period row is inserted only when this node has none
                                        // yet for this catalog and system.
                                        DataSource.ExecuteNonQuery(@"if not exists ( select * from Stat_RptNodePeriods where pid  in (select pid from Stat_RptPeriodsCatalog_R   where cid='" + EscapeSql(cids) + @"') and systemID = '" + systemId + @"'and nodeid='" + EscapeSql(row["nodeid"]) + @"')  insert into Stat_RptNodePeriods values('" + newpid + @"','" + systemId + @"','" + EscapeSql(row["nodeid"]) + @"','" + EscapeSql(name) + @"','" + orderid + @"')");//插入当年度的批次信息
                                        // The catalog link is inserted only if a row with newpid
                                        // exists, which happens only when the previous statement
                                        // actually inserted it, so a skipped node gets no link
                                        // row. StartTime and EndTime are spliced in as text.
                                        DataSource.ExecuteNonQuery(@"if  exists (select * from Stat_RptNodePeriods where pid ='" + newpid + "' ) insert into Stat_RptPeriodsCatalog_R values('" + newpid + @"','" + EscapeSql(cids) + @"','" + EscapeSql(name) + @"','" + StartTime + @"','" + EndTime + @"')");
                                        

                                }
                               
                            }
                        
                        }

                        //以下是执行统计年度的信息插入

                        if (filepathend.ToLower() == "stat_rpttemplates")
                        {
                            log.Debug("3.删除数据库中当前统计年度的模板信息");
                            // Templates related to the catalog in Stat_RptUnitRptRelate are
                            // deleted one by one; the UpdateDB call at the end of this same
                            // iteration then inserts the package's rows.
                            DataTable data = DataSource.ExecuteQuery("select tid from Stat_RptUnitRptRelate where cid='" + EscapeSql(cCID) + "'");

                            foreach (DataRow row in data.Rows)
                            {
                                DataSource.ExecuteNonQuery("delete from stat_rpttemplates where tid ='" + EscapeSql(row["tid"]) + "'");
                            }
                        }

                        if (filepathend.ToLower() == "stat_rptgroups")
                        {
                            log.Debug("4.删除数据库中当前统计年度的模板分类信息");
                            // Template groups follow the same pattern: delete the related rows,
                            // then let UpdateDB insert the package's rows.
                            DataTable data = DataSource.ExecuteQuery(" select gid from Stat_RptUnitRptRelate where cid = '" + EscapeSql(cCID) + "'");
                            foreach (DataRow row in data.Rows)
                            {
                                DataSource.ExecuteNonQuery("delete from stat_rptgroups where gid='" + EscapeSql(row["gid"]) + "'");
                            }
                        }

                        if (filepathend.ToLower() == "stat_rptcatalog")
                        {
                            log.Debug("5.删除数据库中当前统计年度的信息");
                            // The catalog row itself is deleted so UpdateDB re-adds it from the
                            // package; the period rows created above are not touched.
                            DataSource.ExecuteNonQuery("delete from stat_rptcatalog where cid = '" + EscapeSql(cCID) + "'");
                        }

                       

                        // These tables are merged only when the database has a user table of that
                        // name, so a package that carries them still imports into a database
                        // without them.
                        if (filepathend.ToLower() == "stat_rptareadfnedit")
                        {
                            string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptAreaDfnEdit]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                            DataTable dt1 = DataSource.ExecuteQuery(mysql);
                            if (dt1.Rows.Count > 0)
                            {
                                dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                            }

                        }
                        else if (filepathend.ToLower() == "stat_rptcatalogcfg")
                        {
                            string mysql = @"SELECT name FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Stat_RptCatalogCfg]') AND type in (N'U')";
                            DataTable dt1 = DataSource.ExecuteQuery(mysql);
                            if (dt1.Rows.Count > 0)
                            {
                                dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                            }
                        }
                        else if (filepathend.ToLower() == "stat_rptcatalogtid")
                        {
                            string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptCatalogTid]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                            DataTable dt1 = DataSource.ExecuteQuery(mysql);
                            if (dt1.Rows.Count > 0)
                            {
                                dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                            }

                        }
                            else if (filepathend.ToLower() == "stat_rptcomputercdfn")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptComputeRCDfn]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }
                            }
                            else if (filepathend.ToLower() == "stat_rpttemplatesexpdfn")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptTemplatesExpDfn]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }

                            }
                            else if (filepathend.ToLower() == "stat_rpttemplatesexp_files")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptTemplatesExp_Files]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }
                            }
                            else if (filepathend.ToLower() == "stat_rptsqlview")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[stat_rptSQLview]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }
                            }
                            else if (filepathend.ToLower() == "stat_rptcellcmpsql")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptCellCmpSQL]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }
                            }
                            else if (filepathend.ToLower() == "stat_cellmerge")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_CellMerge]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }
                            }
                            else if (filepathend.ToLower() == "stat_rptareadfndisplay")
                            {
                                string mysql = @"select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptAreaDfnDisplay]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable dt1 = DataSource.ExecuteQuery(mysql);
                                if (dt1.Rows.Count > 0)
                                {
                                    dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                                }
                            }
                            else if (filepathend.ToLower() == "s_constant")
                            {
                                // Only the first row is used: any s_constant entry with that cname
                                // is deleted, and the row is inserted afresh.
                                log.Debug("6.s_constant 插入是否锁表信息");
                                DataSet newdataset = new DataSet();
                                newdataset.ReadXml(filepath, XmlReadMode.ReadSchema);
                                newdataset.ReadXml(filepath);
                                DataTable newdatatable = newdataset.Tables[0];
                                log.Debug(filepath);
                                if (newdatatable.Rows.Count > 0)
                                {
                                    string deletesql = "delete from s_constant where cname='{0}'";
                                    deletesql = string.Format(deletesql, EscapeSql(newdatatable.Rows[0]["cname"].ToString()));
                                    
                                        DataSource.ExecuteNonQuery(deletesql);
                                   

                                    string column = "insert into s_constant(cname ,cvalue,cdscp) values('{0}','{1}','{2}') ";
                                    column = string.Format(column, EscapeSql(newdatatable.Rows[0]["cname"].ToString()), EscapeSql(newdatatable.Rows[0]["cvalue"].ToString()), EscapeSql(newdatatable.Rows[0]["cdscp"].ToString()));
                                    DataSource.ExecuteNonQuery(column);
                                }

                            }
                            else
                            {

                                // Every other file is merged into the table named after the file,
                                // so each XML file name must match a table name.
                                dataBaseCreater.UpdateDB(conn, filepathend, filepath);
                            }
                        

                    }


                    //判断是否存在当期年份，如果存在需要删除后面再insert
                    //1.首先得到该年份的cid
                    //2.得到数据表中年份的条数
                    //3.条数大于0，执行一个delete当年的数据操作存储过程
                    //4.执行建表操作
                    
                    string sql = "select * from Stat_RptCatalog where cid = '" + EscapeSql(cCID) + "'";
                        //把需要的cll文件存放到临时目录中以供下一步操作
                    if (cCID != "")
                    {
                        // binaryToFiles runs after the merge so the blob tables it reads already
                        // hold the package's rows.
                        log.Debug("将cll模版拷贝到指定的目录");
                        dataBaseCreater.binaryToFiles(cCID, bppath);
                    }
                    // If the catalog row exists, as it does once stat_rptcatalog.xml has been
                    // merged, the delete procedure drops this Cid's user data tables before the
                    // create procedure builds them again.
                    if (DataSource.ExecuteQuery(sql).Rows.Count > 0)
                    {
                        zfile = "当前年度信息存在，先执行删除当前统计年度信息的存储过程：Stat_Delete_RptUserDataTbl_CID '" + cCID + "'";
                        log.Debug(zfile);
                        DataSource.ExecuteNonQuery("exec Stat_Delete_RptUserDataTbl_CID '" + EscapeSql(cCID) + "'");
                    }
                    zfile = "执行新建当前统计年度的存储过程：Stat_Create_RptUserDataTbl_CID '" + cCID + "'";
                    log.Debug(zfile); 
                    DataSource.ExecuteNonQuery("exec Stat_Create_RptUserDataTbl_CID '" + EscapeSql(cCID) + "'");

                }
                else
                {
                    log.Debug("已经有当前年度的对应批次");
                }

            }
            catch (Exception ex)
            {
                                // Any failure above lands here. The message is shown to the user,
                                // and proc_AcceptDBInfoDel is asked to remove what was imported
                                // for cCID, which is still empty if the failure came before
                                // getCid.
                                result = "执行过程中出现异常";
                string errMessage = ex.Message;
                // ex.Data may carry extra detail under errMessage; concatenating with an empty
                // string turns a missing entry into an empty string, so it is skipped.
                if ((ex.Data["errMessage"]) + "" != "")
                {
                    errMessage += ex.Data["errMessage"];
                }
                zfile = "执行过程中出现异常:" + errMessage;
                log.Error(zfile);
                // A failure of the cleanup is logged and appended to the message instead of being
                // rethrown.
                try
                {
                    DataSource.ExecuteNonQuery("exec proc_AcceptDBInfoDel '" + EscapeSql(cCID) + "'");
                    zfile = "由于执行导入下发盘发生异常，删除导入的下发盘信息，执行存储过程 proc_AcceptDBInfoDel '" + cCID + "'";
                    log.Debug(zfile);
                }
                catch (Exception ex2)
                {
                    result = result + "，并且删除下发盘信息失败！";
                    zfile = result + ex2.Message;
                    log.Error(zfile);
                }
                MessageBox.Show(errMessage + result);
            }

        }


        /// <summary>
        /// 更改文件的属性
        /// </summary>
        /// <param name="@file"></param>
        private static void ChangeFileAttributesToWritable(String @file)
        {
            // Resetting attributes to Normal clears read-only and similar flags so FileMode.Create
            // can replace the file; a missing file is left alone.
            if (File.Exists(@file))
            {
                FileInfo fileInfo = new FileInfo(@file);
                fileInfo.Attributes = FileAttributes.Normal;
            }
        }


        /// <summary>
        /// With overwrite true, an existing file is truncated and replaced; with false,
        /// FileMode.CreateNew throws IOException if the file exists. The whole buffer is written in
        /// one call.
        /// </summary>
        public static void WriteFile(string file, byte[] buffer, bool overwrite)
        {
            ChangeFileAttributesToWritable(file);
            FileStream fs = null;
            if (overwrite)
            {
                fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            else
            {
                fs = new FileStream(file, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }

        #region binary到file

        /// <summary>
        /// Runs cSql and writes each row's binary column to cDirPath\id.fileKind, replacing
        /// existing files; e.g. id abc with kind cll gives CoverTemp\abc.cll.
        /// </summary>
        private void sqlBinaToFile(String cSql, String cIdFieldName, String cBinaFieldName, String cDirPath, String fileKind)
        {
            DataTable dt = DataSource.ExecuteQuery(cSql);
            String cXlsFilename = "";
            foreach (DataRow dr in dt.Rows)
            {
                cXlsFilename = cDirPath + "\\" + dr[cIdFieldName].ToString() + "." + fileKind;
                // A DBNull blob concatenates to an empty string, so rows with no stored file are
                // skipped rather than cast.
                if (dr[cBinaFieldName] + string.Empty == string.Empty)
                {
                    continue;
                }
                byte[] buffer = (byte[])dr[cBinaFieldName];
                WriteFile(cXlsFilename, buffer, true);
            }
        }

        #endregion

        #region 解压zip文件

        /// <summary>
        /// 解压zip文件
        /// </summary>
        /// <param name="ZipFile">压缩文件</param>
        /// <param name="UnZipFilePath">解压到那个文件下</param>
        public void UnZipFile(string ZipFile, string UnZipFilePath)
        {
            // Nothing happens when the archive does not exist.
            if (File.Exists(ZipFile) == true)
            {
                if (!Directory.Exists(UnZipFilePath))
                {
                    Directory.CreateDirectory(UnZipFilePath);
                }
                ZipEntry zipEntry;
                ZipInputStream zipStream = new ZipInputStream(File.OpenRead(ZipFile));
                while ((zipEntry = zipStream.GetNextEntry()) != null)
                {
                    // Path.GetFileName drops any folder part, so the archive is flattened into
                    // UnZipFilePath. Directory entries yield an empty name and are skipped, and of
                    // two entries with the same name in different folders only the later one
                    // remains.
                    string fileName = Path.GetFileName(zipEntry.Name);
                    if (fileName != String.Empty)
                    {
                        FileStream outFileStream = File.Create((UnZipFilePath) + "\\" + fileName);
                        int bufferSize = 2048;
                        byte[] buffer = new byte[2048];
                        // Copies the current entry's data in 2048-byte chunks until Read returns 0
                        // at the end of the entry.
                        while (true)
                        {
                            bufferSize = zipStream.Read(buffer, 0, buffer.Length);
                            if (bufferSize <= 0)
                            {
                                break;
                            }
                            outFileStream.Write(buffer, 0, bufferSize);
                        }
                        outFileStream.Close();
                    }
                }
                zipStream.Close();
            }

        }

        #endregion






        /// <summary>
        /// Merges the rows of an XML dump into the database table tableName. Rows whose primary key
        /// already exists are overwritten, other rows are added, and rows absent from the XML stay
        /// untouched. For stat_rpttemplates it then runs each template's sqlView statements.
        /// </summary>
        public void UpdateDB(SqlConnection conn, string tableName, string tablePath)
        {

            //获取当前库中的表信息
            string xmlpath = tablePath;
            DataSet set = new DataSet();
            set.ReadXml(xmlpath, XmlReadMode.ReadSchema);
            // SqlCommandBuilder derives the INSERT and UPDATE commands from this select, and it
            // needs the primary key that AddWithKey loads; Fill reads the whole table into memory.
            SqlDataAdapter con = new SqlDataAdapter("select * from " + tableName, conn);
            SqlCommandBuilder com = new SqlCommandBuilder(con);
            con.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataSet bbset = new DataSet();
            con.Fill(bbset, tableName);

            DataTable exitDT = bbset.Tables[tableName];//要修改的表
            DataColumn[] dc = exitDT.PrimaryKey;//获取表的主键
            // Without a primary key rows cannot be matched, so the table is left unchanged.
            if (dc.Length < 1)
            {
                return;
            }

            if (set.Tables.Count > 0)
            {
                DataTable newDT = set.Tables[0];//从xmlpath解析而来的需要修改的表

                #region new

                //遍历新表
                for (int i = 0; i < newDT.Rows.Count; i++)
                {
                    DataRow newRow = newDT.Rows[i];
                    DataRow addDR = exitDT.NewRow();

                    //对主键进行处理
                    object[] obj = new object[dc.Length];
                    for (int j = 0; j < dc.Length; j++)
                    {
                        obj[j] = newRow[dc[j].ColumnName];
                    }
                    // Builds a DataTable.Select filter from the key values, e.g. Tid='t1' and
                    // Cid='c1' for a two-column key; EscapeSql stops quotes inside the values from
                    // breaking the filter.
                    string temp = "";
                    for (int j = 0; j < dc.Length; j++)
                    {
                        DataColumn mydc = dc[j];
                        temp += mydc.ColumnName + "='" + EscapeSql(newRow[mydc.ColumnName]) + "'";
                        if (j < dc.Length - 1)
                            temp += " and ";
                    }
                    //查询新表中主键是否存在
                    DataRow[] exitFind = exitDT.Select(temp);
                    if (exitFind.Length > 0)
                    {
                        DataRow exitFindRow = exitFind[0];

                        // Columns are copied by position, so the XML table needs at least as many
                        // columns as the database table, in the same order.
                        for (int j = 0; j < exitDT.Columns.Count; j++)
                        {
                            if (newRow[j].GetType().ToString() == "System.String")
                            {
                                if (Regex.IsMatch(exitFindRow[j].ToString(), @"(\r\n){2,}")) //如果是以多个换行结束，则替换成单个换行
                                {
                                    exitFindRow[j] = Regex.Replace(newRow[j].ToString(), @"(\r\n){2,}", "\r\n");
                                }

                                // The final value is set by this if/else: a trailing run of \r\n
                                // is cut off, e.g. a\r\nb\r\n\r\n becomes a\r\nb, and any other
                                // value is copied unchanged.
                                if (Regex.IsMatch(newRow[j].ToString(), @"(\r\n){1,}$")) //如果以回车结尾，则去掉结尾的回车
                                {
                                    exitFindRow[j] = Regex.Replace(newRow[j].ToString(), @"(\r\n){1,}$", "");
                                }
                                else
                                {
                                    exitFindRow[j] = newRow[j];
                                }
                            }
                            else
                            {
                                exitFindRow[j] = newRow[j];
                            }
                            // MaxLength -1 lifts the length limit that the schema load put on the
                            // column, so longer values from the package are accepted.
                            exitDT.Columns[j].MaxLength = -1;
                        }
                    }
                    else
                    {
                        // A key not found in the table gets a fresh row, filled the same way and
                        // appended, which Update will insert.
                        for (int j = 0; j < exitDT.Columns.Count; j++)
                        {
                            if (newRow[j].GetType().ToString() == "System.String")
                            {
                                if (Regex.IsMatch(addDR[j].ToString(), @"(\r\n){2,}"))
                                {
                                    addDR[j] = Regex.Replace(newRow[j].ToString(), @"(\r\n){2,},", "\r\n");
                                }

                                if (Regex.IsMatch(newRow[j].ToString(), @"(\r\n){1,}$"))
                                {
                                    addDR[j] = Regex.Replace(newRow[j].ToString(), @"(\r\n){1,}$", "");
                                }
                                else
                                {
                                    addDR[j] = newRow[j];
                                }
                            }
                            else
                            {
                                addDR[j] = newRow[j];
                            }
                            exitDT.Columns[j].MaxLength = -1;
                        }
                        exitDT.Rows.Add(addDR);
                    }
                }
                #endregion

                // The builder's commands write every modified and added row, and AcceptChanges
                // then marks them unchanged; a failure propagates to Main's catch block.
                try
                {
                    //先update从数据库得到的数据
                    //执行update表
                    con.Update(bbset, tableName);
                    bbset.AcceptChanges();
                }
               catch (Exception ex)
                { 
                    throw ex;
                
                }

                // Each template's sqlView holds statements separated by semicolons. When one
                // fails, the pass stops and all templates are tried again from the first, so a
                // statement that relies on one not yet run can succeed later. There are at most
                // Rows.Count + 1 passes, e.g. 3 templates allow 4, and a failure in the last pass
                // is swallowed.
                if (tableName.ToLower() == "stat_rpttemplates")
                {
                    bool reExc = true;
                    int attempts = 0;
                    while (reExc && attempts++ <= newDT.Rows.Count)
                    {
                        reExc = false;
                        foreach (DataRow dr in newDT.Rows)
                        {
                            string[] views = (string.Format("{0}", dr["sqlView"])).Split(';');
                            for (int i = 0; i < views.Length && !reExc; i++)
                            {
                                if (!string.IsNullOrEmpty(views[i]))
                                {
                                    try
                                    {
                                        DataSource.ExecuteNonQuery(@views[i] + "");
                                    }
                                    catch
                                    {
                                        reExc = true;
                                    }
                                }
                            }
                            if (reExc)
                            {
                                break;
                            }
                        }
                    }
                }             

            }//if (set.Tables.Count > 0)

        }//UpdateDB 方法


    }


}
