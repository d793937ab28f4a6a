using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Data.SqlClient;

using System.Configuration;
using System.Web;
using Aspose.Cells;
using SolraDex.DataMove.Data;
using System.Net.Sockets;
using ICSharpCode.SharpZipLib.Zip;
using SolraDex.DXA.Adapter.JalviRex;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using System.Data.OleDb;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 导入机构的时候使用该类
    /// </summary>
    public class ImportOrgan
    {
        #region 属性

        /// <summary>
        /// Holds the person-id table (A00, userID, NodeID) built by the most recent
        /// GetPersonFromOrgan or PersonImport call; its rows carry the session user id so they can
        /// be staged in A01_DataImport_Temp per user.
        /// </summary>
        private DataTable tempTable;

        /// <summary>
        /// 表的临时数据，用于删除临时表
        /// </summary>
        public DataTable TempTable
        {
            get { return tempTable; }
            set { tempTable = value; }
        }

        /// <summary>
        /// Comma-separated A00 values of the people collected by the last person method, with the
        /// trailing comma removed through CommonsMethod.GetLastSignDelete; it stays empty until one
        /// of those methods runs.
        /// </summary>
        private string allPersonFromOrgan = "";
        /// <summary>
        /// 所有本次导入的人员编码
        /// </summary>
        public string AllPersonFromOrgan
        {
            get { return allPersonFromOrgan; }
            set { allPersonFromOrgan = value; }
        }
        
        /// <summary>
        /// Set from column D0104 of the first selected organisation's row in D01_Agent.xml when
        /// GetPersonFromOrgan runs; it stays empty if no such row is found.
        /// </summary>
        private string organName = "";

        /// <summary>
        /// 机构名称
        /// </summary>
        public string OrganName
        {
            get { return organName; }
            set { organName = value; }
        }

        /// <summary>
        /// Comma-separated D00 values of organisations to update; the constructor drops from it the
        /// ids that InsertOrgans also lists, so those organisations take the insert path instead.
        /// </summary>
        private string Organs = "";

        /// <summary>
        /// Count of distinct person ids found by the last GetPersonFromOrgan call, before any
        /// BJXA0198 filtering.
        /// </summary>
        private int personcount;

        /// <summary>
        /// 本次导入的人员数
        /// </summary>
        public int Personcount
        {
            get { return personcount; }
            set { personcount = value; }
        }

        /// <summary>
        /// Running total of D01 rows matched by GetOrganUpdateSql and the GetOrgansInsertSql
        /// overloads; those methods only add to it, so calling several of them on one instance sums
        /// their counts.
        /// </summary>
        private int organcount = 0;

        /// <summary>
        /// 导入的机构数
        /// </summary>
        public int Organcount
        {
            get { return organcount; }
            set { organcount = value; }
        }
       
        /// <summary>
        /// Comma-separated entries of the form D00&gt;parentD00 for organisations to insert; the
        /// part after '&gt;' may be empty. Code that reads the parent with Split('&gt;')[1] needs
        /// every entry to contain a '&gt;'.
        /// </summary>
        private string InsertOrgans="";

        /// <summary>
        /// Folder of the extracted XML files; each file is opened as forderPath plus a backslash
        /// plus the file name.
        /// </summary>
        private string forderPath = "";
        /// <summary>
        /// 机构（单位）规则对象
        /// </summary>
        private DataTable rule = new DataTable();

        /// <summary>
        /// 日志对象
        /// </summary>
        private WriteLog log;

        /// <summary>
        /// Comma-separated target table codes; every method walks this list, handles D01 first and
        /// skips it inside the loop.
        /// </summary>
        private string tblName = "";

        /// <summary>
        /// 信息集的字符“,”连接
        /// </summary>
        private string a_InfoIds = "";

        /// <summary>
        /// 信息集的字符“,”连接
        /// </summary>
        public string A_InfoIds
        {
            get { return a_InfoIds; }
            set { a_InfoIds = value; }
        }

        /// <summary>
        /// File name of the D01 data set; the update and insert methods throw when it is not in
        /// forderPath.
        /// </summary>
        private const string e_File_D01="D01.xml";

        /// <summary>
        /// 规则Hash
        /// </summary>
        private Hashtable ruleHash = new Hashtable();

        /// <summary>
        /// 规则Hash
        /// </summary>
        public Hashtable RuleHash
        {
            get { return ruleHash; }
            set { ruleHash = value; }
        }

        /// <summary>
        /// 确定orderby子句的字段的类型。
        /// </summary>
        private Hashtable sortHash = new Hashtable();

        /// <summary>
        /// 确定orderby子句的字段的类型 SortHash
        /// </summary>
        public Hashtable SortHash
        {
            get { return sortHash; }
            set { sortHash = value; }
        }

        /// <summary>
        /// Passed to ImportPerson together with ruleHash and sortHash; unlike those two, it is not
        /// replaced by ImportPerson's results afterwards.
        /// </summary>
        private Hashtable typeHash = new Hashtable();
        /// <summary>
        ///  TypeHash
        /// </summary>
        public Hashtable TypeHash
        {
            get { return typeHash; }
            set { typeHash = value; }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public ImportOrgan()
        {

        }

        /// <summary>
        /// 重载构造函数
        /// </summary>
        /// <param name="ForderPath">解压文件的目录</param>
        /// <param name="Rule">规则表</param>
        /// <param name="TblName">要导入的目标表用","组合是字符串</param>
        /// <param name="Organs">要导入的机构的D00_list用","组合的字符串</param>
        /// <param name="InsertOrgans">要新插入的机构的D00:用","组合的字符串</param>
        /// <param name="log">日志变量</param>
        public ImportOrgan(string ForderPath, DataTable Rule, string TblName, string Organs, string InsertOrgans, WriteLog log)
        {

            // Removes from Organs every id that InsertOrgans lists. Example: Organs "A,B,C" and
            // InsertOrgans "B>P": a comma is appended giving "A,B,C,", "B," is replaced giving
            // "A,C,", and the last character is cut to leave "A,C". If every id is removed the
            // string ends empty, and an empty Organs becomes "," and then "".
            if (InsertOrgans.Trim().Length != 0)
            {
                string[] insertOrgans = InsertOrgans.Split(',');
                Organs += ",";
                for (int i = 0; i < insertOrgans.Length; i++)
                {
                    // Only the D00 part before '>' is searched for; an entry without '>' is
                    // searched for whole.
                    Organs = Organs.Replace(insertOrgans[i].Split('>')[0].ToString() + ",", "");

                }
                // Cuts the comma appended above; the guard covers the case where the replacements
                // left nothing.
                if (Organs.Length > 0)
                {
                    Organs = Organs.Substring(0, Organs.Length - 1);
                }
            }
            this.Organs = Organs;
            this.InsertOrgans = InsertOrgans;
            forderPath = ForderPath;
            rule = Rule;
            // Without a supplied rule table an empty one is built with the string columns tblcod,
            // fldcod, flag and defined, so rule is not null after this constructor.
            if (rule == null)
            {
                DataTable tbl = new DataTable("Rule");
                DataColumn d = new DataColumn("tblcod", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                d = new DataColumn("fldcod", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                d = new DataColumn("flag", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                d = new DataColumn("defined", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                rule = tbl;
            }
            this.log = log;
            tblName = TblName;
        }

        /// <summary>
        /// 机构的迁移对象
        /// </summary>
        /// <param name="ForderPath">解压文件的目录</param>
        /// <param name="TblName">要导入的目标表用","组合是字符串</param>
        /// <param name="Organs">要导入的机构的D00_list用","组合的字符串</param>
        /// <param name="InsertOrgans">要新插入的机构的D00:用","组合的字符串</param>
        /// <param name="log">日志变量</param>
        /// <param name="Rule">机构的规则Hashtable</param>
        /// <param name="sort">机构规则排序Hashtable</param>
        /// <param name="type">机构规则类型Hashtable</param>
        public ImportOrgan(string ForderPath, string TblName, string Organs, string InsertOrgans, WriteLog log, Hashtable Rule, Hashtable sort, Hashtable type)
        {
            // Same removal of inserted ids from Organs as in the first constructor, giving the
            // same result for the same inputs.
            if (InsertOrgans.Trim().Length != 0)
            {
                string[] insertOrgans = InsertOrgans.Split(',');
                Organs += ",";
                for (int i = 0; i < insertOrgans.Length; i++)
                {
                    Organs = Organs.Replace(insertOrgans[i].Split('>')[0].ToString() + ",", "");
                }
                if (Organs.Length > 0)
                {
                    Organs = Organs.Substring(0, Organs.Length - 1);
                }
            }
            this.Organs = Organs;
            this.InsertOrgans = InsertOrgans;
            forderPath = ForderPath;
            // The three hashtables are stored by reference and later handed to ImportPerson; the
            // person methods read sortHash.Count, so sort has to be a real table when they run.
            ruleHash = Rule;
            sortHash = sort;
            typeHash = type;
            if (rule == null)
            {
                DataTable tbl = new DataTable("Rule");
                DataColumn d = new DataColumn("tblcod", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                d = new DataColumn("fldcod", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                d = new DataColumn("flag", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                d = new DataColumn("defined", System.Type.GetType("System.String"));
                tbl.Columns.Add(d);
                rule = tbl;
            }
            this.log = log;
            tblName = TblName;
        }
        #endregion

        #region 升级的接口方法
        /// <summary>
        /// 获取修改机构的SQL语句
        /// </summary>
        /// <param name="spo">发送消息对象</param>
        /// <returns>ArrayList的对象</returns>
        public ArrayList GetOrganUpdateSql(ref SendParaObj spo)
        {
            // Returns an empty list when Organs is blank. Otherwise it builds updates for the
            // matching D01 rows of D01.xml, each followed by Partymana statements from
            // ImportUnit.ZB02Update, and then, for each other table in tblName, either deletes
            // plus rule statements or plain rule statements. A missing D01.xml or a missing table
            // file throws and discards everything built so far.
            log.WriteLoge("GetOrganUpdateSql方法开始:");
            if (Organs.Trim().Length == 0)
                return new ArrayList();
            else
            {
                ArrayList all = new ArrayList();
                string personDataRow = "";

                // This local array shadows the field, so later uses of tblName in this method mean
                // the split list.
                String[] tblName=this.tblName.Split(',');

                #region 单位

                if (System.IO.File.Exists(forderPath + "\\" + e_File_D01))
                {
                    DataSet dset = new DataSet();
                    dset.ReadXml(forderPath + "\\"+e_File_D01, XmlReadMode.ReadSchema);
                    System.Data.DataTable dtB01 = dset.Tables[0];

                    // IDs becomes a DataTable filter list and personDataRow a plain id list.
                    // Example: Organs "a,b" gives IDs "Convert('a', 'System.Guid'),Convert('b',
                    // 'System.Guid')" and personDataRow "a,b". The Convert wrappers make the
                    // Select below compare the ids as Guid values.
                    string[] odata = Organs.Split(',');
                    string IDs = "";
                    if (Organs != null && Organs != "")
                    {
                        for (int i = 0; i < odata.Length; i++)
                        {
                            IDs = IDs + "Convert('" + odata[i].ToString() + "', 'System.Guid'),";
                            personDataRow = personDataRow + odata[i].ToString() + ",";
                        }
                        // Cuts the comma that follows the last item.
                        if (IDs.IndexOf(',') > -1)
                        {
                            IDs = IDs.Substring(0, IDs.Length - 1);
                        }
                        if (personDataRow.IndexOf(',') > -1)
                        {
                            personDataRow = personDataRow.Substring(0, personDataRow.Length - 1);
                        }
                    }

                    // spo gets one entry that names every D01 id with the Update type. It is added
                    // before any statement is built, so it stays on spo even if a later file read
                    // throws.
                    SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(personDataRow, "d01", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update);
                    spo.Addtable(table_send1);

                    #region 更改中层信息
                    // 更改中层信息
                    DataSet dsetPartymana_Agent = new DataSet();
                    // PARTYMANA_Agent.xml is read without an existence check, so if it is missing
                    // ReadXml throws and the method ends without a list.
                    dsetPartymana_Agent.ReadXml(forderPath + "\\PARTYMANA_Agent.xml", XmlReadMode.ReadSchema);
                    System.Data.DataTable dtPartymana_Agent = dsetPartymana_Agent.Tables[0];


                    // Only rows of D01.xml whose D00 is in the list are processed; ids with no row
                    // are skipped, and organcount grows only by the number of matched rows.
                    DataRow[] dataRow_D01 = dtB01.Select("D00 in (" + IDs + ")");

                    organcount += dataRow_D01.Length;

                    // The rule is first loaded from the folder and then rebuilt from its own
                    // RuleTable; the second instance supplies UpdateRule, UpdateSort and SortType.
                    ImportRule importRule = new ImportRule(forderPath, "D01");
                    importRule = new ImportRule(importRule.RuleTable, "D01");

                    log.WriteLoge("更新语句规则:D01 ； SQL:" + importRule.UpdateRule);

                    string insertSql = "";

                    for (int i = 0; i < dataRow_D01.Length; i++)
                    {
                        // Each row starts from a fresh copy of the update template. For each
                        // column named in UpdateSort, the row value, its type from SortType and
                        // the upper-cased column name go to ImportRule.ReplaceSql, which rewrites
                        // insertSql through ref. Every UpdateSort name must be a column of D01.xml
                        // and a key of SortType, or the lookup fails.
                        insertSql = importRule.UpdateRule;
                        for (int j = 0; j < importRule.UpdateSort.Count; j++)
                        {
                            ImportRule.ReplaceSql(ref insertSql, dataRow_D01[i][importRule.UpdateSort[j].ToString().ToUpper()], importRule.SortType[importRule.UpdateSort[j].ToString().ToUpper()].ToString(), importRule.UpdateSort[j].ToString().ToUpper());
                        }
                        all.Add(insertSql);

                        // ZB02Update statements follow each D01 update in the list and are
                        // produced only when PARTYMANA_Agent.xml has rows.
                        if (dtPartymana_Agent.Rows.Count > 0)
                        {
                            ImportUnit ci = new ImportUnit();
                            ci.ZB02Update("Partymana", dtPartymana_Agent, dataRow_D01[i]["d00"].ToString(), ref all);
                        }

                        this.log.WriteLoge("SQL=:" + insertSql);
                    }
                    #endregion 更改中层信息
                }
                else
                {
                    this.log.WriteLoge("没有找到信息集(D01)对应的文件");
                    throw new Exception("没有找到信息集" + "D01" + "对应的文件");
                }

                #endregion 单位


                // The other tables are handled after D01, so their statements come after all D01
                // updates in the returned list.
                for (int index = 0; index < tblName.Length; index++)
                {
                    // checkMoreTable decides for each table whether its organisation rows are
                    // replaced, with a Delete entry on spo and deletes queued before the writes,
                    // or only updated, with an Update entry.
                    if (tblName[index].ToString().ToUpper() != "D01")
                    {
                        //获取目标表是否多人字段，如果多人字段则需要先删除关联表对该机构数据然后再导入
                        bool blResult = new ImportRule().checkMoreTable(tblName[index].ToString().ToUpper());

                        // 删除关联表
                        string[] odata1 = Organs.Split(',');
                        {
                            SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send2;
                            if (blResult)
                            {
                                table_send2 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(Organs, tblName[index].ToString(), SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete);
                            }
                            else
                            {
                                table_send2 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(Organs, tblName[index].ToString(), SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update);
                            }
                            spo.Addtable(table_send2);
                        }
                        // For a replaced table one delete is queued per non-blank organisation id
                        // before any of the table's writes; SqlText doubles single quotes in the
                        // id.
                        for (int i = 0; i < odata1.Length; i++)
                        {
                            if (odata1[i].ToString().Trim().Length > 0)
                            {

                                if (blResult)
                                {
                                    all.Add(" delete from " + tblName[index].ToString().ToUpper() + " where d00 ='" + SqlText(odata1[i].ToString()) + "'");
                                }

                            }
                        }

                        // A table in tblName whose XML file is missing stops the whole method with
                        // an exception.
                        if (System.IO.File.Exists(forderPath + "\\" + tblName[index].ToUpper() + ".xml"))
                        {

                            DataSet dset = new DataSet();
                            dset.ReadXml(forderPath + "\\" + tblName[index].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            System.Data.DataTable dtB01 = dset.Tables[0];
                            string IDs = "";
                            if (Organs != null && Organs != "")
                            {
                                for (int i = 0; i < odata1.Length; i++)
                                {
                                    IDs = IDs + "Convert('" + odata1[i].ToString() + "', 'System.Guid'),";
                                }
                                if (IDs.IndexOf(',') > -1)
                                {
                                    IDs = IDs.Substring(0, IDs.Length - 1);
                                }
                            }
                            // Matches every row of the table that belongs to a selected
                            // organisation, so an organisation with several rows gets several
                            // statements.
                            DataRow[] dataRow_D01 = dtB01.Select("D00 in (" + IDs + ")");

                            ImportRule importRule = new ImportRule(forderPath, tblName[index].ToUpper());
                            importRule = new ImportRule(importRule.RuleTable, tblName[index].ToUpper());

                            // 删除关联表
                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {
                                // One more delete is queued for each matched row; it uses the same
                                // D00 key as the deletes above.
                                if (blResult)
                                {
                                    all.Add(" delete from " + tblName[index].ToString().ToUpper() + " where d00 ='" + SqlText(dataRow_D01[i]["d00"].ToString()) + "'");
                                }
                            }

                            log.WriteLoge("更新语句规则:" + tblName[index].ToUpper() + " SQL:" + importRule.UpdateRule);
                            string insertSql = "";

                            string d00List = "";
                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {
                                // A new Guid is drawn for every row. For replaced tables each
                                // "newid()" in the built statement becomes that Guid in quotes, so
                                // all occurrences within one statement share one value while two
                                // rows get two different values.
                                Guid g = Guid.NewGuid();
                                insertSql = importRule.UpdateRule;
                                for (int j = 0; j < importRule.UpdateSort.Count; j++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, dataRow_D01[i][importRule.UpdateSort[j].ToString().ToUpper()], importRule.SortType[importRule.UpdateSort[j].ToString().ToUpper()].ToString(), importRule.UpdateSort[j].ToString().ToUpper());
                                }
                                if (blResult)
                                {
                                    insertSql = insertSql.Replace("newid()", "'" + g + "'");
                                    d00List = d00List + g + ",";
                                }
                                else
                                {
                                    // 单表不需要Id
                                    d00List = dataRow_D01[i]["d00"] + ",";
                                }

                                log.WriteLoge("SQL=:" + insertSql);
                                all.Add(insertSql);
                            }

                        }
                        else
                        {
                            this.log.WriteLoge("没有找到信息集(" + tblName[index] + ")对应的文件");
                            throw new Exception("没有找到信息集" + tblName[index] + "对应的文件");
                        }

                    }
                }
                log.WriteLoge("GetOrgansUpdateSql方法结束:");
                return all;
            }

        }
        /// <summary>
        /// 获取插入机构的SQL语句
        /// </summary>
        /// <returns>ArrayList对象</returns>
        public ArrayList GetOrgansInsertSql()
        {
            // Returns an empty list when InsertOrgans is blank. Otherwise it builds inserts for
            // the matching D01 rows and the rows of the other tables. When D01_Agent.xml exists it
            // then adds the Partymana, d01_node_r and Partymana_hiber statements that place each
            // new organisation in the level table. Unlike the overload that takes spo, it
            // registers nothing for sending.
            log.WriteLoge("GetOrgansInsertSql方法开始:");
            if (InsertOrgans.Trim().Length == 0)
                return new ArrayList();
            else
            {
                #region

                ArrayList all = new ArrayList();

                #region 单位

                if (System.IO.File.Exists(forderPath + "\\"+e_File_D01))
                {
                    DataSet dset = new DataSet();
                    dset.ReadXml(forderPath + "\\"+e_File_D01, XmlReadMode.ReadSchema);
                    System.Data.DataTable dtB01 = dset.Tables[0];

                    // Only the part before '>' is used as the id. Example: "u1>p1,u2>" yields the
                    // Convert filter for u1 and u2.
                    string[] odata = InsertOrgans.Split(',');
                    string IDs = "";
                    if (InsertOrgans != null && InsertOrgans != "")
                    {

                        for (int j = 0; j < odata.Length; j++)
                        {
                            IDs = IDs + "Convert('" + odata[j].Split('>')[0].ToString() + "', 'System.Guid'),";
                        }
                        if (IDs.IndexOf(',') > -1)
                        {
                            IDs = IDs.Substring(0, IDs.Length - 1);
                        }
                    }

                    // Entries with no row in D01.xml produce no insert, and organcount grows only
                    // by the number of matched rows.
                    DataRow[] dataRow_D01 = dtB01.Select("D00 in (" + IDs + ")");
                    organcount += dataRow_D01.Length;

                    ImportRule importRule = new ImportRule(forderPath, "D01");
                    importRule = new ImportRule(importRule.RuleTable, "D01");

                    log.WriteLoge("插入语句规则:D01 ； SQL:" + importRule.InsertRule);

                    string insertSql = "";

                    for (int j = 0; j < dataRow_D01.Length; j++)
                    {
                        // The same substitution loop as the update path, driven by InsertRule and
                        // InsertSort instead.
                        insertSql = importRule.InsertRule;
                        for (int k = 0; k < importRule.InsertSort.Count; k++)
                        {
                            ImportRule.ReplaceSql(ref insertSql, dataRow_D01[j][importRule.InsertSort[k].ToString().ToUpper()], importRule.SortType[importRule.InsertSort[k].ToString().ToUpper()].ToString(),importRule.InsertSort[k].ToString().ToUpper());
                        }
                        all.Add(insertSql);
                        log.WriteLoge("SQL=:" + insertSql);
                    }

                }
                else
                {
                    this.log.WriteLoge("没有找到信息集(D01)对应的文件");
                    throw new Exception("没有找到信息集" + "D01" + "对应的文件");
                }
                #endregion 单位

                string[] tblName=this.tblName.Split(',');
                for (int index = 0; index < tblName.Length; index++)
                {
                    if (tblName[index].ToString().ToUpper() != "D01")
                    {
                        //获取目标表是否多人字段，如果多人字段则需要先删除关联表对该机构数据然后再导入
                        bool blResult = new ImportRule().checkMoreTable(tblName[index].ToString().ToUpper());

                        // For replaced tables a delete is queued by id for every non-blank entry,
                        // and another one per matched row below. Tables that are not replaced get
                        // inserts only.
                        string[] odata1 = InsertOrgans.Split(',');
                        for (int i = 0; i < odata1.Length; i++)
                        {
                            if (odata1[i].ToString().Trim().Length > 0)
                            {

                                if (blResult)
                                {
                                    all.Add(" delete from " + tblName[index].ToString().ToUpper() + " where d00 ='" + SqlText(odata1[i].ToString().Split('>')[0].ToString()) + "'");
                                }

                            }
                        }

                        // A missing table file throws, so the level-table statements below are
                        // never reached.
                        if (System.IO.File.Exists(forderPath + "\\" + tblName[index].ToUpper() + ".xml"))
                        {
                            DataSet dset = new DataSet();
                            dset.ReadXml(forderPath + "\\" + tblName[index].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            System.Data.DataTable dtB01 = dset.Tables[0];
                            string IDs = "";
                            if (InsertOrgans != null && InsertOrgans != "")
                            {

                                for (int j = 0; j < odata1.Length; j++)
                                {
                                    IDs = IDs + "Convert('" + odata1[j].ToString().Split('>')[0].ToString() + "', 'System.Guid'),";
                                }
                                if (IDs.IndexOf(',') > -1)
                                {
                                    IDs = IDs.Substring(0, IDs.Length - 1);
                                }
                            }
                            DataRow[] dataRow_D01 = dtB01.Select("D00 in (" + IDs + ")");
                            ImportRule importRule = new ImportRule(forderPath, tblName[index].ToUpper());
                            importRule = new ImportRule(importRule.RuleTable, tblName[index].ToUpper());
                            string insertSql = "";

                            // 删除关联表
                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {
                                if (blResult)
                                {
                                    all.Add(" delete from " + tblName[index].ToString().ToUpper() + " where d00 ='" + SqlText(dataRow_D01[i]["d00"].ToString()) + "'");
                                }
                            }


                            log.WriteLoge("插入语句规则:" + tblName[index].ToUpper() + " SQL:" + importRule.InsertRule);

                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {

                                insertSql = importRule.InsertRule;
                                for (int j = 0; j < importRule.InsertSort.Count; j++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, dataRow_D01[i][importRule.InsertSort[j].ToString().ToUpper()], importRule.SortType[importRule.InsertSort[j].ToString().ToUpper()].ToString(), importRule.InsertSort[j].ToString().ToUpper());
                                }

                                all.Add(insertSql);
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                        }
                        else
                        {
                            this.log.WriteLoge("没有找到信息集(" + tblName[index] + ")对应的文件");
                            throw new Exception("没有找到信息集" + tblName[index]  + "对应的文件");
                        }

                    }
                }

                // 机构插入时处理中层
                ArrayList al_temp = new ArrayList();
                // Level processing runs only when D01_Agent.xml exists; without that file the list
                // holds only the row inserts. PARTYMANA_Agent.xml is then read without a check and
                // must exist.
                if (System.IO.File.Exists(forderPath + "\\D01_Agent.xml"))
                {
                    DataSet dsetD01 = new DataSet();
                    dsetD01.ReadXml(forderPath + "\\D01_Agent.xml", XmlReadMode.ReadSchema);
                    System.Data.DataTable dtD01 = dsetD01.Tables[0];

                    string[] odata = InsertOrgans.Split(',');

                    DataSet dsetPartymana_Agent = new DataSet();
                    dsetPartymana_Agent.ReadXml(forderPath + "\\PARTYMANA_Agent.xml", XmlReadMode.ReadSchema);
                    System.Data.DataTable dtPartymana_Agent = dsetPartymana_Agent.Tables[0];

                    // The parent part is read with Split('>')[1], so an entry without '>' throws
                    // IndexOutOfRangeException here.
                    for (int i = 0; i < odata.Length; i++)
                    {
                        // 对于单位
                        if (odata[i].Split('>')[1].Trim().Length == 0)
                        {
                            // 首先导入单位自身的对应表
                            ImportUnit ci = new ImportUnit();
                            // 新增的单位插入
                            ci.ZB02InsertOrUpdate("Partymana", dtPartymana_Agent, odata[i].Split('>')[0].ToString(), odata[i].Split('>')[1].ToString(), ref all);

                            // An entry with a blank parent part gets its Partymana row, a
                            // d01_node_r row for the session NODE_ID, and a single Partymana_hiber
                            // row to the all-zero Guid string at level 0. Its children in
                            // D01_Agent.xml are not walked in this branch.
                            GetD01_node(odata[i].Split('>')[0].ToString(), ref all);
                            all.Add(getPartymana_hiber(odata[i].Split('>')[0].ToString(), "00000000-0000-0000-0000-000000000000", 0));
                        }
                        // 否则需要将其下的所有单位及其中层信息插入
                        else
                        {
                            // 下面需要找到并插入的节点
                            DataTable dt = DataSource.ExecuteQuery("select * from PARTYMANA_hiber where dmcod='" + SqlText(odata[i].Split('>')[1].ToString()) + "'");
                            // 插入最上层的节点
                            ImportUnit ci = new ImportUnit();
                            // dt holds the parent's existing Partymana_hiber rows, loaded by the
                            // query above. It serves as the in-memory level table that
                            // TraverseLevel later reads and extends.
                            ci.ZB02InsertOrUpdate("Partymana", dtPartymana_Agent, odata[i].Split('>')[0].ToString(), odata[i].Split('>')[1].ToString(), ref all);
                            GetD01_node(odata[i].Split('>')[0].ToString(), ref all);
                            // 对每个找到的节点，计算出对应的层号并替换掉老的单位节点编码
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Each ancestor row of the parent is relabelled as a row of the
                                // new organisation and its level is raised by one. Level-0 rows
                                // are relabelled but not written. Example: parent P with rows
                                // (P,G,1) and (P,R,2) yields (U,G,2) and (U,R,3) for new unit U.
                                // The relabelling lets TraverseLevel find U's ancestors by
                                // selecting dmcod = U.
                                dr["dmcod"] = odata[i].Split('>')[0].ToString();
                                if (Convert.ToInt16(dr["DmParentLev"]) == 0)
                                    continue;
                                dr["DmParentLev"] = Convert.ToInt16(dr["DmParentLev"]) + 1;
                                all.Add(getPartymana_hiber(odata[i].Split('>')[0].ToString(), dr["DmParentCod"].ToString(), Convert.ToInt16(dr["DmParentLev"])));
                            }
                            // 将这个单位本身插入到中层表和代码对照表
                            DataRow drInsert = dt.NewRow();
                            // The direct link to the parent gets level 1, or level 0 when the
                            // parent part equals the all-zero Guid string. In the example this
                            // gives (U,P,1). The row is also added to dt so U's children inherit
                            // it.
                            if (odata[i].Split('>')[1].ToString() == "00000000-0000-0000-0000-000000000000")
                                drInsert["DmParentLev"] = 0;
                            else
                                drInsert["DmParentLev"] = 1;
                            drInsert["dmparentcod"] = odata[i].Split('>')[1].ToString();
                            drInsert["dmcod"] = odata[i].Split('>')[0].ToString();
                            dt.Rows.Add(drInsert);

                            all.Add(getPartymana_hiber(odata[i].Split('>')[0].ToString(), odata[i].Split('>')[1].ToString(), Convert.ToInt16(drInsert["DmParentLev"])));
                            // 下面的任务就是找到这个节点的所有子节点，并递归地遍历插入表
                            DataRow[] drs = B01.GetByParentFromDataTable(odata[i].Split('>')[0].ToString(), dtD01);
                            if (drs.Length > 0)
                            {
                                foreach (DataRow drOrg in drs)
                                {
                                    TraverseLevel(drOrg["D00"].ToString(), drOrg["dmparentcod"].ToString(), ref all, dtD01, ref dt, dtPartymana_Agent);
                                }
                            }
                        }
                    }
                }
                log.WriteLoge("GetOrgansInsertSql方法结束:");
                return all;
                #endregion
            }
        }
        /// <summary>
        /// 获取插入机构单位的层次的SQL语句
        /// </summary>
        /// <param name="spo">参数spo对象</param>
        /// <returns>ArrayList对象</returns>
        public ArrayList GetOrgansHiber(ref SendParaObj spo)
        {
            #region
            // Builds only the level-table part of an insert for InsertOrgans: Partymana,
            // d01_node_r and Partymana_hiber statements, plus a D0127 update on d01 for
            // organisations that have a parent. Matching entries are recorded on spo. The result
            // is empty when InsertOrgans is blank or D01_Agent.xml is missing, because
            // personDataRow then stays empty.
            ArrayList all = new ArrayList();
            string personDataRow = "";

            #region 单位

            // 机构插入时处理中层
            if (InsertOrgans.Trim().Length > 0)
            {
                if (System.IO.File.Exists(forderPath + "\\D01_Agent.xml"))
                {
                    DataSet dsetD01 = new DataSet();
                    dsetD01.ReadXml(forderPath + "\\D01_Agent.xml", XmlReadMode.ReadSchema);
                    System.Data.DataTable dtD01 = dsetD01.Tables[0];
                    string[] odata = InsertOrgans.Split(',');

                    DataSet dsetPartymana_Agent = new DataSet();
                    dsetPartymana_Agent.ReadXml(forderPath + "\\PARTYMANA_Agent.xml", XmlReadMode.ReadSchema);
                    System.Data.DataTable dtPartymana_Agent = dsetPartymana_Agent.Tables[0];

                    string[] orgDatas = InsertOrgans.Split(',');

                    if ((InsertOrgans != null && InsertOrgans != ""))
                    {

                        for (int j = 0; j < orgDatas.Length; j++)
                        {
                            // Collects the id part of every entry for the batch entries at the
                            // end. Example: "u1>p1,u2>" becomes "u1,u2".
                            personDataRow = personDataRow + orgDatas[j].Split('>')[0].ToString() + ",";
                        }
                        if (personDataRow.IndexOf(',') > -1)
                        {
                            personDataRow = personDataRow.Substring(0, personDataRow.Length - 1);
                        }
                    }
                    for (int i = 0; i < odata.Length; i++)
                    {
                        if (odata[i].Split('>')[1].Trim().Length == 0)
                        {
                            // 首先导入单位自身的对应表
                            ImportUnit ci = new ImportUnit();
                            // 新增的单位插入
                            ci.ZB02InsertOrUpdate("Partymana", dtPartymana_Agent, odata[i].Split('>')[0].ToString(), odata[i].Split('>')[1].ToString(), ref all);


                            // This GetD01_node overload also registers a d01_node_r Insert entry
                            // on spo.
                            GetD01_node(odata[i].Split('>')[0].ToString(), ref all, ref spo);

                            all.Add(getPartymana_hiber(odata[i].Split('>')[0].ToString(), "00000000-0000-0000-0000-000000000000", 0));

                            // A top-level entry gets its own Partymana entry and a Partymana_hiber
                            // entry in the form id=all-zero Guid string. The batch entries added
                            // at the end list these ids again.
                            SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(odata[i].Split('>')[0].ToString(), "Partymana", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
                            spo.Addtable(table_send1);
                            table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(odata[i].Split('>')[0].ToString()+"=00000000-0000-0000-0000-000000000000", "Partymana_hiber", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
                            spo.Addtable(table_send1);
                        }
                        // 否则需要将其下的所有单位及其中层信息插入
                        else
                        {
                            // 下面需要找到并插入的节点
                            DataTable dt = DataSource.ExecuteQuery("select * from PARTYMANA_hiber where dmcod='" + SqlText(odata[i].Split('>')[1].ToString()) + "'");

                            // 插入最上层的节点
                            // 插入partymana表
                            ImportUnit ci = new ImportUnit();
                            // 新增的单位插入
                            ci.ZB02InsertOrUpdate("Partymana", dtPartymana_Agent, odata[i].Split('>')[0].ToString(), odata[i].Split('>')[1].ToString(), ref all);
                            // Besides the steps of GetOrgansInsertSql, this branch queues an
                            // update that sets the organisation's D0127 in d01 to its parent id,
                            // just before the direct-link row is built.
                            GetD01_node(odata[i].Split('>')[0].ToString(), ref all, ref spo);
                            // 对每个找到的节点，计算出对应的层号并替换掉老的单位节点编码
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Same relabelling as in GetOrgansInsertSql: ancestors of the
                                // parent become ancestors of the new organisation one level
                                // higher, and level-0 rows are kept in dt but not written.
                                dr["dmcod"] = odata[i].Split('>')[0].ToString();
                                if (Convert.ToInt16(dr["DmParentLev"]) == 0)
                                    continue;
                                dr["DmParentLev"] = Convert.ToInt16(dr["DmParentLev"]) + 1;
                                all.Add(getPartymana_hiber(odata[i].Split('>')[0].ToString(), dr["DmParentCod"].ToString(), Convert.ToInt16(dr["DmParentLev"])));
                            }
                            // 将这个单位本身插入到中层表和代码对照表
                            DataRow drInsert = dt.NewRow();

                            // 更新单位
                            all.Add("update d01 set D0127 ='" + SqlText(odata[i].Split('>')[1].ToString()) + "' where d00 ='" + SqlText(odata[i].Split('>')[0].ToString()) + "'");

                            // The direct link gets level 0 for the all-zero Guid string parent and
                            // 1 otherwise, and it joins dt so TraverseLevel passes it on to the
                            // children.
                            if (odata[i].Split('>')[1].ToString() == "00000000-0000-0000-0000-000000000000")
                                drInsert["DmParentLev"] = 0;
                            else
                                drInsert["DmParentLev"] = 1;
                            drInsert["dmparentcod"] = odata[i].Split('>')[1].ToString();
                            drInsert["dmcod"] = odata[i].Split('>')[0].ToString();
                            dt.Rows.Add(drInsert);

                            all.Add(getPartymana_hiber(odata[i].Split('>')[0].ToString(), odata[i].Split('>')[1].ToString(), Convert.ToInt16(drInsert["DmParentLev"])));
                            // 下面的任务就是找到这个节点的所有子节点，并递归地遍历插入表
                            DataRow[] drs = B01.GetByParentFromDataTable(odata[i].Split('>')[0].ToString(), dtD01);
                            if (drs.Length > 0)
                            {
                                foreach (DataRow drOrg in drs)
                                {
                                    // Each child subtree is walked recursively; TraverseLevel
                                    // queues its statements into all but adds nothing to spo.
                                    TraverseLevel(drOrg["D00"].ToString(), drOrg["dmparentcod"].ToString(), ref all, dtD01, ref dt, dtPartymana_Agent);
                                }
                            }
                        }
                    }
                }
            }
            // The batch entries are sent only when at least one id was collected. The hiber entry
            // reuses InsertOrgans with '>' turned into '=', so "u1>p1,u2>" becomes "u1=p1,u2=".
            if (personDataRow.Replace(",", "").Replace(" ", "") != "")
            {
                SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(personDataRow, "Partymana", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
                spo.Addtable(table_send1);
                table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(InsertOrgans.Replace(">", "="), "Partymana_hiber", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
                spo.Addtable(table_send1);
            }
            return all;

            #endregion 单位


            #endregion
        }

        /// <summary>
        /// 获取机构的插入SQL语句
        /// </summary>
        /// <param name="insertOrganStr">参数insertOrganStr对象</param>
        /// <param name="spo">参数spo对象</param>
        /// <returns>返回Arraylist对象</returns>
        public ArrayList GetOrgansInsertSql(string insertOrganStr, ref SendParaObj spo)
        {
            // Insert path driven by the insertOrganStr argument rather than the InsertOrgans
            // field. It queues row inserts for D01 and the other tables and records a d01 Insert
            // entry plus per-table entries on spo; the level-table work is left to GetOrgansHiber.
            // A blank argument returns an empty list without touching spo.
            ArrayList all = new ArrayList();

            string personDataRow = "";

            if (insertOrganStr.Trim().Length > 0)
            {

                // 导入单位信息

                if (System.IO.File.Exists(forderPath + "\\"+e_File_D01))
                {
                    DataSet dset = new DataSet();
                    dset.ReadXml(forderPath + "\\" +e_File_D01, XmlReadMode.ReadSchema);
                    System.Data.DataTable dtB01 = dset.Tables[0];
                    // Entries may carry '>parent'; only the id before '>' goes into IDs and
                    // personDataRow. Example: "u1>p1,u2>" gives personDataRow "u1,u2".
                    string[] odata = insertOrganStr.Split(',');
                    string IDs = "";
                    if (insertOrganStr != null && insertOrganStr != "")
                    {

                        for (int i = 0; i < odata.Length; i++)
                        {
                            IDs = IDs + "Convert('" + odata[i].Split('>')[0].ToString() + "', 'System.Guid'),";
                            personDataRow = personDataRow + odata[i].Split('>')[0].ToString() + ",";
                        }
                        if (IDs.IndexOf(',') > -1)
                        {
                            IDs = IDs.Substring(0, IDs.Length - 1);
                        }
                        if (personDataRow.IndexOf(',') > -1)
                        {
                            personDataRow = personDataRow.Substring(0, personDataRow.Length - 1);
                        }
                    }

                    // 插入关系表代码
                    SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(personDataRow, "d01", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
                    // The d01 entry lists all ids before any other table file is checked, so it
                    // remains on spo even if a later file is missing.
                    spo.Addtable(table_send1);

                    DataRow[] dtRows = dtB01.Select("D00 in (" + IDs + ")");
                    // Only matched rows count, so ids absent from D01.xml add nothing.
                    organcount += dtRows.Length;

                    ImportRule importRule = new ImportRule(forderPath, "D01");
                    importRule = new ImportRule(importRule.RuleTable, "D01");

                    log.WriteLoge("插入语句规则:D01 ； SQL:" + importRule.InsertRule);

                    string insertSql = "";
                    for (int j = 0; j < dtRows.Length; j++)
                    {
                        insertSql = importRule.InsertRule;
                        for (int k = 0; k < importRule.InsertSort.Count; k++)
                        {
                            ImportRule.ReplaceSql(ref insertSql, dtRows[j][importRule.InsertSort[k].ToString().ToUpper()], importRule.SortType[importRule.InsertSort[k].ToString().ToUpper()].ToString(),importRule.InsertSort[k].ToString().ToUpper());
                        }
                        all.Add(insertSql);
                        log.WriteLoge("SQL=:" + insertSql);
                    }


                }
                else
                {
                    this.log.WriteLoge("没有找到信息集(D01)对应的文件");
                    throw new Exception("没有找到信息集" + "D01" + "对应的文件");
                }

                string[] tblName=this.tblName.Split(',');
                for (int index = 0; index < tblName.Length; index++)
                {
                    if (tblName[index].ToString().ToUpper() != "D01")
                    {
                        //获取目标表是否多人字段，如果多人字段则需要先删除关联表对该机构数据然后再导入
                        bool blResult = new ImportRule().checkMoreTable(tblName[index].ToString().ToUpper());

                        string[] odata1 = insertOrganStr.Split(',');
                        // A send entry is added once per entry of insertOrganStr, and each one
                        // carries the full id list. With three organisations, a table therefore
                        // gets three identical entries.
                        for (int i = 0; i < odata1.Length; i++)
                        {
                            SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send2;
                            if (blResult)
                            {
                                table_send2 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(personDataRow, tblName[index].ToString(), SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete);
                            }
                            else
                            {
                                table_send2 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(personDataRow, tblName[index].ToString(), SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update);
                            }
                            spo.Addtable(table_send2);
                            if (odata1[i].ToString().Trim().Length > 0)
                            {

                                if (blResult)
                                {
                                    all.Add(" delete from " + tblName[index].ToString().ToUpper() + " where d00 ='" + SqlText(odata1[i].ToString().Split('>')[0].ToString()) + "'");
                                }

                            }
                        }

                        // A listed table without its XML file throws, ending the method after the
                        // D01 inserts and any earlier tables were built.
                        if (System.IO.File.Exists(forderPath + "\\" +tblName[index].ToUpper() + ".xml"))
                        {
                            DataSet dset = new DataSet();
                            dset.ReadXml(forderPath + "\\" +tblName[index].ToUpper() + ".xml", XmlReadMode.ReadSchema);
                            System.Data.DataTable dtB01 = dset.Tables[0];
                            string IDs = "";
                            if (insertOrganStr != null && insertOrganStr != "")
                            {

                                for (int j = 0; j < odata1.Length; j++)
                                {
                                    IDs = IDs + "Convert('" + odata1[j].Split('>')[0].ToString() + "', 'System.Guid'),";
                                }
                                if (IDs.IndexOf(',') > -1)
                                {
                                    IDs = IDs.Substring(0, IDs.Length - 1);
                                }
                            }
                            DataRow[] dataRow_D01 = dtB01.Select("D00 in (" + IDs + ")");
                            ImportRule importRule = new ImportRule(forderPath, tblName[index].ToUpper());
                            importRule = new ImportRule(importRule.RuleTable, tblName[index].ToUpper());
                            string insertSql = "";

                            // 删除关联表
                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {

                                if (blResult)
                                {
                                    // Per-row deletes repeat the id-based deletes queued above for
                                    // replaced tables.
                                    all.Add(" delete from " + tblName[index].ToString().ToUpper() + " where d00 ='" + SqlText(dataRow_D01[i]["d00"].ToString()) + "'");
                                }

                            }

                            log.WriteLoge("插入语句规则:" + tblName[index].ToUpper() + " SQL:" + importRule.InsertRule);

                            string d00List = "";
                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {
                                Guid g = Guid.NewGuid();
                                insertSql = importRule.InsertRule;
                                for (int j = 0; j < importRule.InsertSort.Count; j++)
                                {
                                    ImportRule.ReplaceSql(ref insertSql, dataRow_D01[i][importRule.InsertSort[j].ToString().ToUpper()], importRule.SortType[importRule.InsertSort[j].ToString().ToUpper()].ToString(),importRule.InsertSort[j].ToString().ToUpper());
                                }

                                // Replaced tables get a fresh Guid per row in place of "newid()";
                                // other tables keep the statement as ReplaceSql produced it.
                                if (blResult)
                                {
                                    insertSql = insertSql.Replace("newid()", "'" + g + "'");
                                    d00List = d00List + g + ",";
                                }

                                all.Add(insertSql);
                                log.WriteLoge("SQL=:" + insertSql);
                            }
                            // 默认为D01的ID
                            if (!blResult)
                            {
                                d00List = personDataRow;
                            }
                        }
                        else
                        {
                            this.log.WriteLoge("没有找到信息集(" + tblName[index] + ")对应的文件");
                            throw new Exception("没有找到信息集" +tblName[index] + "对应的文件");
                        }

                    }
                }
            }

            return all;
        }

        /// <summary>
        /// 机构插入（单位）用工关系
        /// </summary>
        /// <param name="spo"></param>
        /// <returns></returns>
        public ArrayList GetOrgansUnit_RInsertSql(ref SendParaObj spo)
        {
            // Builds guarded inserts into d01_b01_r. Each one links an inserted or updated
            // organisation to the unit named in its 单位ID column of D01_Agent.xml, and one
            // d01_b01_r Insert entry on spo lists the pairs. The list is empty when D01_Agent.xml
            // is missing or empty, or when no id matches.
            ArrayList arr = new ArrayList();
            // 新增及修改的操作造成原来单位的用工关系丢失
            // 下面用代码对所有单位添加用工关系（已经完成的）
            if (System.IO.File.Exists(forderPath + "\\D01_Agent.xml"))
            {
                DataSet dset = new DataSet();
                dset.ReadXml(forderPath + "\\D01_Agent.xml", XmlReadMode.ReadSchema);

                if (dset.Tables[0].Rows.Count > 0)
                {
                    // Both id lists are joined and blank items skipped, which covers an empty
                    // side. Example: InsertOrgans "u1>p1" and Organs "" give the items "u1>p1" and
                    // "", and only u1 is used.
                    string[] odata = (InsertOrgans + "," + Organs).Split(',');

                    string IDs = "";
                    if (odata.Length > 0)
                    {
                        for (int j = 0; j < odata.Length; j++)
                        {
                            if (odata[j].Trim().Length > 0)
                            {
                                IDs = IDs + "Convert('" + odata[j].Split('>')[0].ToString() + "', 'System.Guid'),";
                            }
                        }
                        if (IDs.IndexOf(',') > -1)
                        {
                            IDs = IDs.Substring(0, IDs.Length - 1);
                        }
                    }
                    // With no usable id the Select is skipped entirely and no spo entry is made.
                    if (IDs.Trim().Length > 0)
                    {

                        DataRow[] dataRow_D01 = dset.Tables[0].Select("D00 in (" + IDs + ")");

                        if (dataRow_D01.Length > 0)
                        {
                            string ChangeD00 = "";
                            for (int i = 0; i < dataRow_D01.Length; i++)
                            {


                                // Rows missing either id are skipped. Each kept row adds a pair
                                // d00=单位ID to ChangeD00, for example "o1=b1,o2=b2" once the
                                // trailing comma is cut.
                                if (dataRow_D01[i]["单位ID"].ToString().Length > 0 && dataRow_D01[i]["d00"].ToString().Length > 0)
                                {

                                    ChangeD00 = ChangeD00 + dataRow_D01[i]["d00"].ToString() + "=" + dataRow_D01[i]["单位ID"].ToString() + ",";
                                    string unitId = SqlText(dataRow_D01[i]["单位ID"].ToString());
                                    string organId = SqlText(dataRow_D01[i]["d00"].ToString());
                                    // The link is inserted only if the unit exists in b01, the
                                    // organisation exists in d01 and the pair is not yet in
                                    // d01_b01_r. Repeating the list therefore adds no second copy,
                                    // but it has to run after the d01 inserts, or new
                                    // organisations are not linked.
                                    arr.Add(" if exists (select * from b01 where   b00='" + unitId + "')   begin       if exists (select * from d01 where d00='" + organId + "')     begin   if not exists (select * from d01_b01_r where d00='" + organId + "' and b00='" + unitId + "')   insert into d01_b01_r values(newid(),'" + organId + "','" + unitId + "')  end  end  ");

                                }
                            }


                            // 更改serinfo
                            if (ChangeD00.IndexOf(',') > -1)
                            {
                                ChangeD00 = ChangeD00.Substring(0, ChangeD00.Length - 1);

                            }
                            // The entry is added whenever some row matched, even if ChangeD00
                            // stayed empty because every matched row lacked an id.
                            SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(ChangeD00, "d01_b01_r", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
                            spo.Addtable(table_send1);
                        }
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// 获取人员的生成SQL语句
        /// </summary>
        /// <param name="spo">参数spo对象</param>
        /// <returns>返回Arraylist对象</returns>
        public ArrayList GetPersonFromOrgan(ref SendParaObj spo)
        {
            //获取人员信息集
            // 此处根据选择的目录读取
            log.WriteLoge("GetPersonFromOrgan开始");

            // Returns null when A01_Agent.xml is missing. Otherwise it gathers the people whose
            // bjxa0112 names a selected organisation and stages them in A01_DataImport_Temp within
            // one transaction. Only the staged rows whose BJXA0198 is 2 or null after
            // ImportEngine.InsertTempTable are kept, and the method returns what ImportPerson
            // builds for those ids.
            if (System.IO.File.Exists(forderPath + "\\A01_Agent.xml"))
            {
                DataSet dset = new DataSet();
                dset.ReadXml(forderPath + "\\A01_Agent.xml", XmlReadMode.ReadSchema);
                log.WriteLoge("读入 人员xml完成");
                System.Data.DataTable dt = dset.Tables[0];

                string organs = "";
                // Update and insert ids are joined so that people of both kinds of organisation
                // are collected; entries still carrying '>parent' are cut to the id where they are
                // used.
                if (Organs.Length > 0)
                {
                    if (InsertOrgans.Length > 0)
                    {
                        organs = Organs + "," + InsertOrgans;
                    }
                    else
                    {
                        organs = Organs;
                    }
                }
                else
                {
                    if (InsertOrgans.Length > 0)
                    {
                        organs = InsertOrgans;
                    }
                    else
                    {
                        organs = "";
                    }
                }

                // 获得单位名称
                string[] pers = organs.Split(',');
                string organFilter = "";

                string personDataRow = "";

                ArrayList al = new ArrayList();
                if (pers.Length > 0)
                {
                    // organName comes from the first selected organisation only; nothing is set
                    // when that entry is blank, D01_Agent.xml is missing or no row matches.
                    if (pers[0].Trim().Length > 0 && System.IO.File.Exists(forderPath + "\\D01_Agent.xml"))
                    {
                        DataSet dset_D01 = new DataSet();
                        dset_D01.ReadXml(forderPath + "\\D01_Agent.xml", XmlReadMode.ReadSchema);
                        System.Data.DataTable dt_D01 = dset_D01.Tables[0];
                        DataRow[] dataRow_D01 = dt_D01.Select("D00 ='" + pers[0].Trim().Split('>')[0].ToString() + "'");
                        if (dataRow_D01.Length > 0)
                        {
                            organName = dataRow_D01[0]["D0104"].ToString();
                        }
                    }
                }

                // Splits the organisations into Select filters of up to ten ORed conditions each.
                // At i = 0 the still-empty filter is pushed, and empty filters are skipped later.
                // Example: 23 organisations give al = ["", ids 0-9, ids 10-19, ids 20-22], the
                // last one added after the loop.
                for (int i = 0; i < pers.Length; i++)
                {
                    if (i % 10 == 0)
                    {
                        al.Add(organFilter);
                        organFilter = "";
                        if (pers[i].ToString().Trim().Length > 0)
                        {
                            // A finished filter reads, for two ids a and b: bjxa0112 in
                            // (Convert('a', 'System.Guid')) or bjxa0112 in (Convert('b',
                            // 'System.Guid')).
                            organFilter = organFilter + "bjxa0112    in (Convert('" + pers[i].ToString().Split('>')[0] + "', 'System.Guid'))";
                            personDataRow = personDataRow + "'" + pers[i].ToString() + "'";
                        }
                    }
                    else
                    {
                        if (pers[i].ToString().Trim().Length > 0)
                        {
                            organFilter = organFilter + " or bjxa0112    in (Convert('" + pers[i].ToString().Split('>')[0] + "', 'System.Guid'))";
                            personDataRow = personDataRow + ",'" + pers[i].ToString() + "'";
                        }

                    }
                }
                al.Add(organFilter);

                log.WriteLoge("拼人员串结束");
                log.WriteLoge(organFilter);

                String orgIds = "";
                string retStr = ""; // 储存本次导入的人员编码
                DataTable importPersonIdTable = new DataTable();
                // The table is named after the staging table and has its A00, userID and NodeID
                // columns, so Merge lines up its columns by name with the rows read from
                // A01_DataImport_Temp.
                importPersonIdTable.TableName = "A01_DataImport_Temp";
                DataColumn dcId = new DataColumn();
                dcId.DataType = System.Type.GetType("System.Guid");
                dcId.ColumnName = "A00";
                importPersonIdTable.Columns.Add(dcId);
                dcId = new DataColumn();
                dcId.DataType = System.Type.GetType("System.String");
                dcId.ColumnName = "userID";
                importPersonIdTable.Columns.Add(dcId);
                dcId = new DataColumn();
                dcId.DataType = System.Type.GetType("System.Guid");
                dcId.ColumnName = "NodeID";
                importPersonIdTable.Columns.Add(dcId);

                ArrayList Staffid = new ArrayList();

                for (int i = 0; i < al.Count; i++)
                {
                    if (al[i].ToString().Trim().Length > 0)
                    {
                        DataRow[] personRows = dt.Select(al[i].ToString());
                        for (int j = 0; j < personRows.Length; j++)
                        {
                            // Rows with a blank 编码 are skipped. Staffid holds the trimmed codes
                            // already taken, so a person matched by several filters or rows is
                            // added once.
                            if (personRows[j]["编码"].ToString().Trim().Length > 0)
                            {
                                if (Staffid.Contains(personRows[j]["编码"].ToString().Trim())==false)
                                {
                                    Staffid.Add(personRows[j]["编码"].ToString().Trim());
                                    DataRow drIdTable = importPersonIdTable.NewRow();
                                    drIdTable["A00"] = personRows[j]["编码"].ToString();
                                    // Session["User_ID"] is read for every kept row, so this must
                                    // run inside a web request whose session holds that key.
                                    drIdTable["userID"] = System.Web.HttpContext.Current.Session["User_ID"].ToString();
                                    retStr = retStr + personRows[j]["编码"].ToString() + ",";
                                    importPersonIdTable.Rows.Add(drIdTable); // 增加人员编码
                                }
                            }
                        }
                    }
                }
                log.WriteLoge("数据过滤");

                // 将人员数记录下来
                personcount = Staffid.Count;
                log.WriteLoge("本次导入的人员数量为:" + Staffid.Count);

                // allPersonFromOrgan keeps every collected id, even though retStr is later
                // narrowed to the filtered staging rows.
                allPersonFromOrgan = CommonsMethod.GetLastSignDelete(retStr, ",");
                this.tempTable = importPersonIdTable;

                SqlConnection conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                // trans starts as null so the catch block can tell whether BeginTransaction was
                // reached.
                SqlTransaction trans = null;
                try
                {
                conn.Open();
                trans = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                log.WriteLoge("删除临时表A01_DataImport_Temp:");
                // The current user's earlier staging rows are deleted first so the merge starts
                // from an empty set for this user; other users' rows are left alone.
                SqlCommand cmd = new SqlCommand("delete from A01_DataImport_Temp where userid = @userid", conn, trans);
                cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["user_id"].ToString());
                cmd.CommandTimeout = 450;
                cmd.ExecuteNonQuery();

                cmd = new SqlCommand("select * from A01_DataImport_Temp where  userid = @userid", conn, trans);
                cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["user_id"].ToString());
                // SqlCommandBuilder supplies the insert command used by adap.Update. The rows of
                // tempTable were never accepted, so they keep the Added state through Merge and
                // Update inserts them.
                SqlDataAdapter adap = new SqlDataAdapter(cmd);
                SqlCommandBuilder bul = new SqlCommandBuilder(adap);
                DataSet ds = new DataSet();
                adap.Fill(ds);
                if (this.tempTable.Rows.Count > 0)
                {  // 增加人员编码
                    ds.Tables[0].Merge(this.tempTable);
                }
                adap.Update(ds);

                // 导入数据集
                new ImportEngine().InsertTempTable(conn, trans);

                // Each staged person gets the nodeid of their a01_node_r row with pk = 1. This
                // runs after InsertTempTable and before the BJXA0198 filter that reads the staged
                // rows.
                cmd = new SqlCommand(" update A01_DataImport_Temp set A01_DataImport_Temp.nodeid = a.nodeid " + " from a01_node_r as a where a.a00=A01_DataImport_Temp.a00 and a.pk=1 ", conn, trans);

                cmd.CommandTimeout = 450;
                cmd.ExecuteNonQuery();
                // retStr is rebuilt from this user's staged rows with BJXA0198 equal to 2 or null,
                // so only those people reach ImportPerson; personcount and allPersonFromOrgan
                // still count the full set.
                cmd = new SqlCommand("select  *  from  A01_DataImport_Temp   where  (BJXA0198=2 or BJXA0198 is null) and   userid = @userid", conn, trans);
                cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["user_id"].ToString());
                adap = new SqlDataAdapter(cmd);
                DataTable dtHandTemp = new DataTable();
                adap.Fill(dtHandTemp);
                retStr = "";
                if (dtHandTemp.Rows.Count > 0)
                {
                    for (int i = 0; i < dtHandTemp.Rows.Count; i++)
                    {
                        retStr = retStr + dtHandTemp.Rows[i]["a00"].ToString() + ",";
                    }
                    retStr = CommonsMethod.GetLastSignDelete(retStr, ",");
                }
                // Commit comes after the filter query, so the filter sees the rows staged within
                // this same transaction.
                trans.Commit();
                }
                catch
                {
                    // Rollback is attempted only when a transaction was started and is still bound
                    // to a connection; the original exception is then rethrown.
                    if (trans != null && trans.Connection != null)
                    {
                        trans.Rollback();
                    }
                    throw;
                }
                finally
                {
                    // The connection is closed on both the success and the failure path.
                    conn.Close();
                }

                // orgIds is empty here, so ImportPerson receives only person ids. The flag is
                // false when sortHash already has entries and true otherwise. ruleHash and
                // sortHash are then replaced by ImportPerson's, so a later call on this instance
                // can take the other branch.
                ImportPerson ip = new ImportPerson(forderPath, a_InfoIds, CommonsMethod.GetLastSignDelete(orgIds, ","), CommonsMethod.GetLastSignDelete(retStr, ","), log, ruleHash, sortHash, typeHash);
                ArrayList retlist;
                if (sortHash.Count > 0)
                {
                    retlist = ip.GetPersonsInsertSqlForBeforeDelete(false, ref spo);
                }
                else
                {
                    retlist = ip.GetPersonsInsertSqlForBeforeDelete(true, ref spo);
                }

                ruleHash = ip.RRuleHash;
                sortHash = ip.RuleSort;

                return retlist;
            }
            return null;
        }


        /// <summary>
        /// 获取人员的生成SQL语句2
        /// </summary>
        /// <returns>Arraylist类型</returns>
        public ArrayList GetPersonFromOrgan()
        {
            //获取人员信息集
            // 此处根据选择的目录读取
            log.WriteLoge("GetPersonFromOrgan开始");

            // Same collection as the overload taking spo, but without database staging: retStr
            // keeps every collected id, nothing is filtered by BJXA0198, and ImportPerson is
            // called without spo. Returns null when A01_Agent.xml is missing.
            if (System.IO.File.Exists(forderPath + "\\A01_Agent.xml"))
            {
                DataSet dset = new DataSet();

                dset.ReadXml(forderPath + "\\A01_Agent.xml", XmlReadMode.ReadSchema);
                log.WriteLoge("读入 人员xml完成");
                System.Data.DataTable dt = dset.Tables[0];

                string organs = "";
                if (Organs.Length > 0)
                {
                    if (InsertOrgans.Length > 0)
                    {
                        organs = Organs + "," + InsertOrgans;
                    }
                    else
                    {
                        organs = Organs;
                    }
                }
                else
                {
                    if (InsertOrgans.Length > 0)
                    {
                        organs = InsertOrgans;
                    }
                    else
                    {
                        organs = "";
                    }
                }

                // 获得单位名称
                string[] pers = organs.Split(',');
                string organFilter = "";

                string personDataRow = "";

                ArrayList al = new ArrayList();
                if (pers.Length > 0)
                {
                    if (pers[0].Trim().Length > 0)
                    {
                        DataSet dset_D01 = new DataSet();
                        dset_D01.ReadXml(forderPath + "\\D01_Agent.xml", XmlReadMode.ReadSchema);
                        System.Data.DataTable dt_D01 = dset_D01.Tables[0];
                        DataRow[] dataRow_D01 = dt_D01.Select("D00 ='" + pers[0].Trim().Split('>')[0].ToString() + "'");
                        organName = dataRow_D01[0]["D0104"].ToString();
                    }
                }

                // Same grouping of up to ten ORed bjxa0112 conditions per filter as in the other
                // overload, with an empty first filter that is skipped later.
                for (int i = 0; i < pers.Length; i++)
                {
                    if (i % 10 == 0)
                    {
                        al.Add(organFilter);
                        organFilter = "";
                        if (pers[i].ToString().Trim().Length > 0)
                        {
                            organFilter = organFilter + "bjxa0112    in (Convert('" + pers[i].ToString().Split('>')[0] + "', 'System.Guid'))";
                            personDataRow = personDataRow + "'" + pers[i].ToString() + "'";
                        }
                    }
                    else
                    {
                        if (pers[i].ToString().Trim().Length > 0)
                        {
                            organFilter = organFilter + " or bjxa0112    in (Convert('" + pers[i].ToString().Split('>')[0] + "', 'System.Guid'))";
                            personDataRow = personDataRow + ",'" + pers[i].ToString() + "'";
                        }
                    }
                }
                al.Add(organFilter);
                log.WriteLoge("拼人员串结束");
                log.WriteLoge(organFilter);

                String orgIds = "";
                string retStr = ""; // 储存本次导入的人员编码
                DataTable importPersonIdTable = new DataTable();
                importPersonIdTable.TableName = "A01_DataImport_Temp";
                DataColumn dcId = new DataColumn();
                dcId.DataType = System.Type.GetType("System.Guid");
                dcId.ColumnName = "A00";
                importPersonIdTable.Columns.Add(dcId);
                dcId = new DataColumn();
                dcId.DataType = System.Type.GetType("System.String");
                dcId.ColumnName = "userID";
                importPersonIdTable.Columns.Add(dcId);
                dcId = new DataColumn();
                dcId.DataType = System.Type.GetType("System.Guid");
                dcId.ColumnName = "NodeID";
                importPersonIdTable.Columns.Add(dcId);

                ArrayList Staffid = new ArrayList();

                // Each non-empty filter selects its people from A01_Agent.xml. Staffid drops
                // repeats, and Session["User_ID"] must be present for every kept row.
                for (int i = 0; i < al.Count; i++)
                {
                    if (al[i].ToString().Trim().Length > 0)
                    {
                        DataRow[] personRows = dt.Select(al[i].ToString());
                        for (int j = 0; j < personRows.Length; j++)
                        {
                            if (personRows[j]["编码"].ToString().Trim().Length > 0)
                            {
                                if (Staffid.Contains(personRows[j]["编码"].ToString().Trim()) == false)
                                {
                                    Staffid.Add(personRows[j]["编码"].ToString().Trim());
                                    DataRow drIdTable = importPersonIdTable.NewRow();
                                    drIdTable["A00"] = personRows[j]["编码"].ToString();
                                    drIdTable["userID"] = System.Web.HttpContext.Current.Session["User_ID"].ToString();
                                    retStr = retStr + personRows[j]["编码"].ToString() + ",";
                                    importPersonIdTable.Rows.Add(drIdTable); // 增加人员编码
                                }
                            }
                        }
                    }
                }
                log.WriteLoge("数据过滤");

                // 将人员数记录下来
                personcount = Staffid.Count;
                log.WriteLoge("本次导入的人员数量为:" + Staffid.Count);

                // Both allPersonFromOrgan and the list passed to ImportPerson hold the full
                // collected set here.
                allPersonFromOrgan = CommonsMethod.GetLastSignDelete(retStr, ",");
                
                this.tempTable = importPersonIdTable;

                // As in the other overload, the flag depends on sortHash.Count and the hashes are
                // replaced afterwards by ImportPerson's RRuleHash and RuleSort.
                ImportPerson ip = new ImportPerson(forderPath, a_InfoIds, CommonsMethod.GetLastSignDelete(orgIds, ","), CommonsMethod.GetLastSignDelete(retStr, ","), log, ruleHash, sortHash, typeHash);
                ArrayList retlist;
                if (sortHash.Count > 0)
                {
                    retlist = ip.GetPersonsInsertSqlForBeforeDelete(false);
                }
                else
                {
                    retlist = ip.GetPersonsInsertSqlForBeforeDelete(true);
                }

                ruleHash = ip.RRuleHash;
                sortHash = ip.RuleSort;

                return retlist;
            }
            return null;
        }
        #endregion


        #region 机构平行导入(通用转换器)
        #region 整理机构单位树
        /// <summary>
        /// 遍历一颗最后层级发生变化子树，递归，根据新的父节点的层号重新计算子节点的层号
        /// </summary>
        /// <param name="dmcod">代码表编码</param>
        /// <param name="DmParent">中层表的父节点</param>
        /// <param name="all">存储SQL语句的数组</param>
        /// <param name="dt">org节点树</param>
        /// <param name="UnitLevel">单位节点的中层表数据</param>
        /// <param name="dtPartymana_Agent">代码对照表</param>
        private void TraverseLevel(string dmcod, string DmParent, ref ArrayList all, DataTable dt, ref DataTable UnitLevel, DataTable dtPartymana_Agent)
        {
            // 作为当前节点时直接更新它的上级节点为父节点
            all.Add("update d01 set D0127 ='" + SqlText(DmParent) + "' where d00 ='" + SqlText(dmcod) + "'");
            // 取P为父放进pList
            DataRow[] pList;
            // Handles one child organisation dmcod under DmParent. It sets D0127 in d01 to the
            // parent, upserts the Partymana row and deletes the child's old Partymana_hiber rows.
            // It then writes one row per non-zero ancestor of the parent one level higher, plus a
            // level-1 row to the parent, and recurses into its own children. UnitLevel grows with
            // every call, which is how deeper levels find all their ancestors.
            DataRow[] parentList;
            // 子节点的对于的上级节点放进parentList
            parentList = UnitLevel.Select("dmcod='" + DmParent + "'");
            // Children are looked up in the D01_Agent table, which is passed down unchanged from
            // the top call.
            pList = B01.GetByParentFromDataTable(dmcod, dt);
            // 插入代码对照表
            ImportUnit ci = new ImportUnit();
            // The Partymana statements are queued before the delete of the old hiber rows and
            // before the new hiber rows.
            ci.ZB02InsertOrUpdate("Partymana", dtPartymana_Agent, dmcod, DmParent, ref all);

            // 删除中层表的内容
            all.Add("delete from partymana_hiber where dmcod ='" + SqlText(dmcod) + "'");
            // 以中层表实际有父节点的数量为限循环
            foreach (DataRow drParent in parentList)
            {
                // Level-0 ancestor rows are not inherited. Example: with UnitLevel holding
                // (U,G,2), (U,P,1) and (U,Z,0) for parent U, child C gets (C,G,3) and (C,P,2) here
                // and (C,U,1) below. The delete of C's old rows is queued first, so these rows
                // replace them.
                if (Convert.ToInt16(drParent["DmParentLev"]) == 0)
                {
                    continue;
                }
                // Each inherited row is also added to UnitLevel so that C's own children find it
                // when selecting dmcod = C.
                DataRow NewCopyrow = UnitLevel.NewRow();
                all.Add(getPartymana_hiber(dmcod, drParent["DmParentCod"].ToString(), Convert.ToInt16(drParent["DmParentLev"]) + 1));
                //org.D00等于partymana_hiber.dmcod
                // 准备将子节点原来的父节点复制一份并与当前节点关联 
                NewCopyrow["DmParentCod"] = drParent["DmParentCod"].ToString();
                NewCopyrow["DmParentLev"] = Convert.ToInt16(drParent["DmParentLev"]) + 1;
                NewCopyrow["dmcod"] = dmcod;

                UnitLevel.Rows.Add(NewCopyrow);
            }

            // 将这个单位本身插入到中层表
            DataRow drInsert = UnitLevel.NewRow();
            drInsert["DmParentCod"] = DmParent;
            // The direct link here always has level 1, unlike the top organisation, whose link may
            // be level 0.
            drInsert["DmParentLev"] = 1;
            drInsert["dmcod"] = dmcod;
            UnitLevel.Rows.Add(drInsert);
            all.Add(getPartymana_hiber(dmcod, DmParent, 1));
            // 找到这个节点的所有子节点，并递归地遍历插入表
            if (pList.Length > 0)
            {
                foreach (DataRow dr in pList)
                {
                    // Each child is handled depth-first, and all of its statements are queued
                    // before the next sibling's.
                    TraverseLevel(dr["D00"].ToString(), dr["dmparentcod"].ToString(), ref all, dt, ref UnitLevel, dtPartymana_Agent);
                }
            }
        }
        #endregion
        /// <summary>
        /// 生成插入或更新中层表的SQL语句
        /// </summary>
        /// <param name="dmcod">代码表编码</param>
        /// <param name="DmParentCod">上级编码</param>
        /// <param name="DmParentLev">上级层级</param>
        /// <returns>sql</returns>
        private string getPartymana_hiber(string dmcod, string DmParentCod, int DmParentLev)
        {
            // Returns one T-SQL batch that either updates DmParentLev of the existing (dmcod,
            // DmParentCod) row or inserts the three values in table column order. Example: ("u",
            // "p", 2) sets level 2 on the u/p row if it exists, else runs insert
            // values('u','p',2). The codes are quote-doubled; the level is an int and is written
            // bare.
            dmcod = SqlText(dmcod);
            DmParentCod = SqlText(DmParentCod);
            string sql;
            sql = "if exists (select * from Partymana_hiber where dmcod='" + dmcod +
                "'   and DmParentCod='" + DmParentCod + "')  " +
                "update Partymana_hiber set DmParentLev=" + DmParentLev + "  where dmcod='" + dmcod + "'  and DmParentCod='" + DmParentCod + "'  " +
                "else    insert into Partymana_hiber values('" + dmcod + "','" + DmParentCod + "'," + DmParentLev + ")";
            return sql;
        }

        private static string SqlText(string value)
        {
            // Maps null to an empty string and doubles every single quote so the value can sit
            // inside a quoted SQL literal. Example: O'Hara becomes O''Hara.
            return (value ?? "").Replace("'", "''");
        }

        #region 单位节点关系
        private void GetD01_node(string dmcod, ref ArrayList al)
        {
            // NODE_ID is read from the current request's session, so this only works inside a
            // request whose session has that key; calling ToString on a missing value throws
            // NullReferenceException. The statement inserts (d00, nodeid) into d01_node_r unless
            // that pair already exists.
            string pk_userinfo = SqlText(HttpContext.Current.Session["NODE_ID"].ToString());
            string cod = SqlText(dmcod);

            string sql = "if exists (select * from d01_node_r  where d00 ='" + cod + "' and nodeid='" + pk_userinfo + "') update d01_node_r set nodeid='" + pk_userinfo + "' where d00='" + cod + "'  and nodeid='" + pk_userinfo + "' else insert into d01_node_r  values ('" + cod + "','" + pk_userinfo + "')";

            al.Add(sql);
        }

        private void GetD01_node(string dmcod, ref ArrayList al, ref SendParaObj spo)
        {
            // Same statement as the other overload, plus a d01_node_r Insert entry on spo that
            // carries the id as given, without quote doubling.
            string pk_userinfo = SqlText(HttpContext.Current.Session["NODE_ID"].ToString());
            string cod = SqlText(dmcod);

            string sql = "if exists (select * from d01_node_r  where d00 ='" + cod + "' and nodeid='" + pk_userinfo + "') update d01_node_r set nodeid='" + pk_userinfo + "' where d00='" + cod + "'  and nodeid='" + pk_userinfo + "' else insert into d01_node_r  values ('" + cod + "','" + pk_userinfo + "')";

            al.Add(sql);

            SolraDex.DXA.Adapter.JalviRex.tableSendObj table_send1 = new SolraDex.DXA.Adapter.JalviRex.tableSendObj(dmcod, "d01_node_r", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Insert);
            spo.Addtable(table_send1);
        }
        #endregion
        #endregion

        #region 新增函数
        /// <summary>
        /// 获取临时表人员数量完成验证
        /// </summary>
        /// <param name="a00">人员编码</param>
        /// <returns>数值类型</returns>
        private int CheckData(string a00)
        {
            // Counts the a01 rows with the given a00, treating null as an empty string and
            // doubling quotes.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from a01 where a00 = '" + (a00 ?? "").Replace("'", "''") + "'"));
        }

        #region 平行组织导入
        /// <summary>
        /// 另行组织导入
        /// </summary>
        /// <param name="alPersonStr">导入的人员</param>
        /// <param name="personDataRow">人员的数据行</param>
        /// <returns>Arraylist的对象</returns>
        public ArrayList PersonImport(ArrayList alPersonStr, DataRow[] personDataRow)
        {
            // 确定人员过滤条件
            string organs = ""; // 机构的koid
            string personIds = "";// 导入的人员

            DataTable importPersonIdTable = new DataTable();
            importPersonIdTable.TableName = "A01_DataImport_Temp";
            DataColumn dcId = new DataColumn();
            dcId.DataType = System.Type.GetType("System.Guid");
            dcId.ColumnName = "A00";
            importPersonIdTable.Columns.Add(dcId);
            dcId = new DataColumn();
            dcId.DataType = System.Type.GetType("System.String");
            dcId.ColumnName = "userID";
            importPersonIdTable.Columns.Add(dcId);
            dcId = new DataColumn();
            dcId.DataType = System.Type.GetType("System.Guid");
            dcId.ColumnName = "NodeID";
            importPersonIdTable.Columns.Add(dcId);

            // Staffid holds the trimmed A00 values already taken, so each person from
            // personDataRow is kept once, in first-seen order.
            ArrayList Staffid = new ArrayList();

            // 根据关系表只取出需要导入的人员添加到Staffid
            for (int i = 0; i < personDataRow.Length; i++)
            {
                // Rows with a blank A00 are skipped. personDataRow must have an A00 column, and
                // each kept row reads Session["User_ID"], which must be set.
                if (personDataRow[i]["A00"].ToString().Trim().Length > 0)
                {
                    if (Staffid.Contains(personDataRow[i]["A00"].ToString().Trim()) == false)
                    {
                        Staffid.Add(personDataRow[i]["A00"].ToString().Trim());
                        DataRow drIdTable = importPersonIdTable.NewRow();
                        drIdTable["A00"] = personDataRow[i]["A00"].ToString();
                        drIdTable["userID"] = System.Web.HttpContext.Current.Session["User_ID"].ToString();
                        personIds = personIds + personDataRow[i]["A00"].ToString() + ",";
                        importPersonIdTable.Rows.Add(drIdTable); // 增加人员编码
                    }
                }
            }
            // allPersonFromOrgan and tempTable are set here and are not written to the database by
            // this method.
            allPersonFromOrgan = CommonsMethod.GetLastSignDelete(personIds, ",");
            this.tempTable = importPersonIdTable;

            // ImportPerson gets null for all three rule hashtables and the flag true, regardless
            // of the current sortHash.
            ImportPerson ip = new ImportPerson(forderPath, a_InfoIds, CommonsMethod.GetLastSignDelete(organs, ",")/* 该值为空*/, CommonsMethod.GetLastSignDelete(personIds, ",")/* "不为空" */, log, null, null, null);
            ArrayList retlist;
            retlist = ip.GetPersonsInsertSqlForBeforeDelete(true);

            // 用于返回Hashtable中的条件在xml不存在时不进入导入
            ruleHash = ip.RRuleHash;
            // sortHash now holds ImportPerson's RuleSort, which the GetPersonFromOrgan methods
            // later read through sortHash.Count.
            sortHash = ip.RuleSort;

            // 返回Sql语句
            return retlist;
        }

        /// <summary>
        /// 另行组织导入
        /// </summary>
        /// <param name="alPersonStr">导入的人员</param>
        /// <param name="personDataRow">人员的数据行</param>
        /// <param name="spo">sendparaobj存储数据</param>
        /// <returns>Arraylist的对象</returns>
        public ArrayList PersonImport(ArrayList alPersonStr, DataRow[] personDataRow, ref SendParaObj spo)
        {
            // 确定人员过滤条件
            string organs = ""; // 机构的koid
            string personIds = "";// 导入的人员

            DataTable importPersonIdTable = new DataTable();
            importPersonIdTable.TableName = "A01_DataImport_Temp";
            DataColumn dcId = new DataColumn();
            dcId.DataType = System.Type.GetType("System.Guid");
            dcId.ColumnName = "A00";
            importPersonIdTable.Columns.Add(dcId);
            dcId = new DataColumn();
            dcId.DataType = System.Type.GetType("System.String");
            dcId.ColumnName = "userID";
            importPersonIdTable.Columns.Add(dcId);
            dcId = new DataColumn();
            dcId.DataType = System.Type.GetType("System.Guid");
            dcId.ColumnName = "NodeID";
            importPersonIdTable.Columns.Add(dcId);

            // Same selection as the overload without spo: distinct non-blank A00 values, each
            // tagged with the session user id.
            ArrayList Staffid = new ArrayList();

            // 根据关系表只取出需要导入的人员添加到Staffid
            for (int i = 0; i < personDataRow.Length; i++)
            {
                if (personDataRow[i]["A00"].ToString().Trim().Length > 0)
                {
                    if (Staffid.Contains(personDataRow[i]["A00"].ToString().Trim()) == false)
                    {
                        Staffid.Add(personDataRow[i]["A00"].ToString().Trim());
                        DataRow drIdTable = importPersonIdTable.NewRow();
                        drIdTable["A00"] = personDataRow[i]["A00"].ToString();
                        drIdTable["userID"] = System.Web.HttpContext.Current.Session["User_ID"].ToString();
                        personIds = personIds + personDataRow[i]["A00"].ToString() + ",";
                        importPersonIdTable.Rows.Add(drIdTable); // 增加人员编码
                    }
                }
            }
            // Like the other overload, this only fills allPersonFromOrgan and tempTable and stages
            // nothing.
            allPersonFromOrgan = CommonsMethod.GetLastSignDelete(personIds, ",");
            this.tempTable = importPersonIdTable;

            ImportPerson ip = new ImportPerson(forderPath, a_InfoIds, CommonsMethod.GetLastSignDelete(organs, ",")/* 该值为空*/, CommonsMethod.GetLastSignDelete(personIds, ",")/* "不为空" */, log,null,null,null  );
            ArrayList retlist;
            // The only difference from the other overload is that spo is passed on, so
            // ImportPerson can add its entries there.
            retlist = ip.GetPersonsInsertSqlForBeforeDelete(true, ref spo);

            // 用于返回Hashtable中的条件在xml不存在时不进入导入
            ruleHash = ip.RRuleHash;
            // ruleHash and sortHash are replaced by ImportPerson's tables, as in the other
            // overload.
            sortHash = ip.RuleSort;

            // 返回Sql语句
            return retlist;
        }      
        #endregion 平行组织导入
        #endregion 新增函数
    }
}
