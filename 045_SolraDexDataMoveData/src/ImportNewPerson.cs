/*
 * Turns people staged in the session DataSet "dsXMLData" into ordered lists of SQL statement
 * strings for one import batch, and records on a SendParaObj which tables and IDs the batch
 * touches. Each of the three public methods maps the batch's old person IDs to new ones through
 * CompareResultTable, fills per-table SQL templates from the rule tables DtImprtSql and
 * DtSortType, and returns the statements in execution order. The rule tables are built once and
 * then kept in the DataSet for later batches. Failures return an empty list and leave a message in
 * OpError and an ImportErrprDegree name in OpBreakMess for the caller to act on.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using NHibernate;
using NHibernate.Criterion;
using SolraDex.ezWeb;
using ICSharpCode.SharpZipLib.Zip;
using NVelocity;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// One instance carries a single batch: the old IDs to update, the old IDs to insert, the table
    /// list and the source system ID. OpError and OpBreakMess are written only on failure paths,
    /// and the constructor clears only OpBreakMess, so both keep earlier values after a later
    /// successful call. GetPersonJB01JB03Sql rewrites Persons, so it has to run after the other two
    /// methods on the same instance.
    /// </summary>
    public class ImportNewPerson
    {
        /// <summary>
        /// Receives a line at the start and end of each method, every generated statement and each
        /// failure message.
        /// </summary>
        private WriteLog log;
        /// <summary>
        /// 导入调配关系标识
        /// </summary>
        private string Persons = "";
        /// <summary>
        /// 导入新任人员标识
        /// </summary>
        private string InsertPersons = "";
        /// <summary>
        /// 压缩文件在Zip目录下的地址
        /// </summary>
        private string forderPath = "";
        /// <summary>
        /// 表名
        /// </summary>
        private string tblName = "";
        /// <summary>
        /// This is a field initializer, so it runs for both constructors and needs a current
        /// HttpContext whose session holds "NODE_ID"; without one, construction throws
        /// NullReferenceException. The value is written into the a01_node_r, A01_JB01_R and
        /// A01_JB03_R statements.
        /// </summary>
        private string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
        /// <summary>
        /// 导入系统标识（1001 行政领导;1002 调补配领导;1003 中层干部系统;1004 处级后备库系统;1005 科级后备库系统;
        /// 1006 参公管理;1007 专技管理系统;1008 老干部管理系统;1009 高级专家管理信息系统;1010 工人技师管理系统;
        /// 1011 处级干部管理系统;1012 科级干部管理系统;1013 一般任职管理;1014 优秀青年干部;
        /// 2999 事业单位领导数据库系统-单位及副职'
        /// 2000 事业单位领导数据库系统-中层干部市直单位用
        /// 1018 车改管理+经发).
        /// </summary>
        private string systemID = "";
        /// <summary>
        /// 是否是导入任职日期在当月的
        /// </summary>
        private string a12_A1237 = "";
        /// <summary>
        /// 得到对象的错误信息描述
        /// </summary>
        private string _operror = "";
        /// <summary>
        /// 得到操作终止描述
        /// </summary>
        private string _opBreakMess = "";
        /// <summary>
        /// 数据来源系统标识
        /// </summary>
        public string SystemID
        {
            get
            {
                return systemID;
            }
            set
            {
                systemID = value;
            }
        }
        /// <summary>
        /// 是否是导入任职日期在当月的
        /// </summary>
        public string A12_A1237
        {
            // In GetPersonUpdateSql a non-empty value limits the A12 delete to rows whose a1237
            // year and month, concatenated, equal it. A value with '=' after its first character
            // instead stops the delete for A11 and BJJA62.
            get
            {
                return a12_A1237;
            }
            set
            {
                a12_A1237 = value;
            }
        }
        /// <summary>
        /// 得到对象的错误信息描述
        /// </summary>
        public string OpError
        {
            get
            {
                return _operror;
            }
            set
            {
                _operror = value;
            }
        }
        /// <summary>
        /// 得到操作终止描述
        /// </summary>
        public string OpBreakMess
        {
            // Holds the name of an ImportErrprDegree member, such as "DoImportEnd" or "NextBatch",
            // and is set alongside OpError whenever a method gives up.
            get
            {
                return _opBreakMess;
            }
            set
            {
                _opBreakMess = value;
            }
        }
        /// <summary>
        /// 对象的错误信息描述
        /// </summary>
        public enum ImportErrprDegree
        {
            /// <summary>
            /// 结束人员导入流程
            /// </summary>
            DoImportEnd = 1,
            /// <summary>
            /// 执行下一批操作
            /// </summary>
            NextBatch = 2,
            /// <summary>
            /// 导入下一个人
            /// </summary>
            NextPerson = 3

        }
        /// <summary>
        /// 空的构造函数
        /// </summary>
        public ImportNewPerson()
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ForderPath">数据文件在Zip目录下的位置</param>
        /// <param name="TblName">表名</param>
        /// <param name="Persons">需要更新的人员ID</param>
        /// <param name="InsertPersons">需要插入的人员ID</param>
        /// <param name="sysid">数据来源系统标识</param>
        public ImportNewPerson(string ForderPath, string TblName, string Persons, string InsertPersons, string sysid, WriteLog log)
        {
            // Persons and InsertPersons are comma-separated old IDs that are matched against
            // CompareResultTable.OldA00. TblName is the comma-separated list of table codes, such
            // as "A01,A02,A12"; after A01, the tables are handled in that order.
            this.Persons = Persons;
            this.InsertPersons = InsertPersons;
            this.forderPath = ForderPath;
            this.log = log;
            this.tblName = TblName;
            this.SystemID = sysid;
            this.OpBreakMess = "";
        }
        /// <summary>
        /// 得到分批更新人员数据库的sql（基本信息的sql，退休，辞职，死亡，任调的sql单独处理）
        /// </summary>
        /// <param name="spo"></param>
        /// <param name="strFactA00s">取得导入人员的新ID集合</param>
        /// <returns></returns>
        public ArrayList GetPersonUpdateSql(ref SendParaObj spo, ref string strFactA00s)
        {
            // Builds the update batch: A01 statements come first, then, for each listed table, any
            // deletes followed by the filled update templates, so the list must run in order. Only
            // CompareResultTable rows with OpType '1' are used. On success strFactA00s receives
            // the comma-separated new IDs. spo gets an A01 update, an a01_node_r insert and
            // per-table delete or insert entries.
            log.WriteLoge("GetPersonUpdateSql方法开始:");
            // An empty Persons means this batch has nothing to update, so the caller is told to
            // move on (NextBatch) rather than stop.
            if (Persons.Trim().Length == 0)
            {
                OpError = "GetPersonUpdateSql方法得不到需要更新的人员，方法结束";
                OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            // Later batches can't recover from missing session data or a missing comparison table,
            // so these cases return DoImportEnd.
            if (System.Web.HttpContext.Current.Session["dsXMLData"] == null)
            {
                OpError = "GetPersonUpdateSql方法得不到人员数据集dsXMLData，方法结束";
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            DataSet ds = (DataSet)System.Web.HttpContext.Current.Session["dsXMLData"];
            if (ds.Tables["CompareResultTable"] == null)
            {
                OpError = "GetPersonUpdateSql方法得不到人员操作信息表CompareResultTable，方法结束";
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            DataTable dtCom = ds.Tables["CompareResultTable"];

            string[] aryA00 = Persons.Split(new char[] { ',' });
            string str = "";
            string factA00s = "";
            string updateA00 = "";
            // Builds the quoted list for DataTable.Select: Persons "p1,p2" gives "'p1','p2'".
            string upA00s = "'" + Persons.Replace(",", "','") + "'";
            if (Persons != null && Persons != "")
            {
                for (int i = 0; i < aryA00.Length; i++)
                {
                    // Builds the A00 filter list, converting each old ID to Guid inside the Select
                    // expression. For example, "p1,p2" becomes "Convert('p1',
                    // 'System.Guid'),Convert('p2', 'System.Guid')"; the trailing comma is cut
                    // next.
                    str = str + "Convert('" + aryA00[i].ToString() + "', 'System.Guid'),";
                }
                if (str.IndexOf(',') > -1)
                {
                    str = str.Substring(0, (str.Length - 1));
                }
            }
            // OpType '1' selects the people marked for update; rows of other types for the same
            // IDs are ignored here.
            DataRow[] rows = dtCom.Select("OldA00 in (" + upA00s + ") and OpType='1' ");
            Hashtable ht1 = new Hashtable();
            for (int i = 0; i < rows.Length; i++)
            {
                string oldIDr = string.Concat(rows[i]["OldA00"]);
                string newIDr = string.Concat(rows[i]["NewA00"]);
                // Hashtable.Add throws ArgumentException if two rows share an OldA00. No try
                // covers this part, so the exception leaves the method.
                ht1.Add(oldIDr, newIDr);
                string newIDstr = "Convert('" + newIDr + "', 'System.Guid')";
                updateA00 = (updateA00 == "" ? newIDstr : (updateA00 + "," + newIDstr));
                // factA00s lists the new IDs in CompareResultTable row order, such as "n1,n2". It
                // is the ID list given to the spo entries and returned to the caller.
                factA00s = (factA00s == "" ? newIDr : (factA00s + "," + newIDr));

            }
            // Each requested ID must map to exactly one row. Persons "p1,p2,p3" with only two
            // OpType '1' rows gives 2 != 3, and the batch is skipped. A trailing comma in Persons
            // adds an empty element to the count.
            if (ht1.Count != aryA00.Length)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                OpError = "GetPersonUpdateSql方法在得到保存人员A00d的哈希表htCom时出错，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            // Set only once the mapping is complete; earlier returns leave the caller's variable
            // unchanged.
            strFactA00s = factA00s;
            ImportRule imRule = new ImportRule();
            ImportNewRule imNewRule = new ImportNewRule();
            DataTable dtRuleSql = null;
            DataTable dtSortType = null;
            // When either rule table is missing, both are built together from the DataSet and the
            // batch's table list. They are stored in the session DataSet, so later calls in the
            // same session reuse them.
            if (ds.Tables["DtImprtSql"] == null || ds.Tables["DtSortType"] == null)
            {
                imRule = new ImportRule(ds, tblName);
                if (imRule.Error != "")
                {
                    OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                    OpError = "GetPersonUpdateSql方法中，执行ImportRule得到字段检查规则时出错，方法结束！错误描述为：" + imRule.Error;
                    log.WriteLoge(OpError);
                    ArrayList emp = new ArrayList();
                    return emp;
                }
                imNewRule = new ImportNewRule(imRule);
                if (imNewRule.Error != "")
                {
                    OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                    OpError = "GetPersonUpdateSql方法中，执行ImportNewRule得到sql模版语句时出错，方法结束！错误描述为：" + imNewRule.Error;
                    log.WriteLoge(OpError);
                    ArrayList emp = new ArrayList();
                    return emp;
                }
                dtRuleSql = imNewRule.DtImprtSql;
                dtRuleSql.TableName = "DtImprtSql";
                ds.Tables.Add(dtRuleSql);
                dtSortType = imNewRule.DtSortType;
                dtSortType.TableName = "DtSortType";
                ds.Tables.Add(dtSortType);
            }
            else
            {
                // On this cached path, imNewRule stays the parameterless instance created above,
                // and checkMoreTable is later called on that instance.
                dtRuleSql = (DataTable)ds.Tables["DtImprtSql"];
                dtSortType = (DataTable)ds.Tables["DtSortType"];
            }
            // For example, a DtSortType row with tblcod "a02" and fldcod "a0201" is stored under
            // "A02_A0201". Templates are filled by looking up "<TABLE>_<FIELD>" here, and a
            // duplicate key throws on Add.
            Hashtable htSortType = new Hashtable();       //用于把字段数据求出来（键为tblcod+'_'+fldcod大写，值为fldtype）
            for (int i = 0; i < dtSortType.Rows.Count; i++)
            {
                string tblCode = dtSortType.Rows[i]["tblcod"].ToString().ToUpper();
                string fldCode = dtSortType.Rows[i]["fldcod"].ToString().ToUpper();
                string fldType = string.Concat(dtSortType.Rows[i]["fldtype"]);
                string key = tblCode + "_" + fldCode.ToUpper();
                htSortType.Add(key, fldType);
            }
            ArrayList arInsertsql = new ArrayList();   //用于保存插入语句的ArrayList 
            #region 对a01的处理

            // Cleared when A01 or its rule row is missing; either case ends the whole import.
            bool IsSqlCanCreate = true;   //用于判断是否能产生SQL
            if (ds.Tables["A01"] != null)
            {
                DataTable dt1 = (DataTable)ds.Tables["A01"];
                // Takes only the A01 rows of this batch, matched on their A00 values converted to
                // Guid.
                DataRow[] ncomRows = dt1.Select("A00 in (" + str + ")");
                // The first A01 rule row supplies the update template, the update field order and
                // the insert field order.
                DataRow[] rowsimportsql = dtRuleSql.Select("tblcod='A01'");
                if (rowsimportsql.Length > 0)
                {
                    // The A01 update and the a01_node_r insert are registered on spo before any
                    // statement is built, both with the same new-ID list.
                    tableSendObj sendtablea011 = new tableSendObj(factA00s, "A01", EnumCommon.HandleTypes.update);
                    spo.Addtable(sendtablea011);
                    tableSendObj sendtablea01 = new tableSendObj(factA00s, "a01_node_r", EnumCommon.HandleTypes.insert);
                    spo.Addtable(sendtablea01);
                    string updatesql = rowsimportsql[0]["updatesql"].ToString();           //得到A01信息更新语句
                    string updatesort = rowsimportsql[0]["updatesort"].ToString();           //得到A01信息更新语句
                    string insertsort = rowsimportsql[0]["insertsort"].ToString();           //得到A01信息更新语句
                    // usort lists the fields to fill in the update template. isort is read at the
                    // same position j, so the photo check below looks at the insert-order field
                    // name in that slot.
                    string[] usort = updatesort.Split(new char[] { ',' });
                    string[] isort = insertsort.Split(new char[] { ',' });
                    log.WriteLoge("更新语句规则:A01 ； SQL:" + updatesql);
                    for (int i = 0; i < ncomRows.Length; i++)
                    {
                        // The template is reloaded for each person because the fill below rewrites
                        // updatesql in place.
                        updatesql = rowsimportsql[0]["updatesql"].ToString();           //得到A01信息更新语句
                        string oldA00 = ncomRows[i]["A00"].ToString();
                        // The old A00 is looked up in ht1 by its string form, so it must match the
                        // OldA00 text in CompareResultTable.
                        string newA00 = ht1[oldA00].ToString();
                        #region 按规则拼写更新语句
                        for (int j = 0; j < usort.Length; j++)
                        {
                            string fldcode = usort[j].ToUpper();
                            string fvalue = ncomRows[i][fldcode].ToString();
                            // The key field gets the new ID, so the statement addresses the
                            // person's target record rather than the imported one.
                            if (fldcode == "A00") fvalue = newA00;
                            //对于相片地址只取照片名称
                            if (isort[j].ToUpper() == "BJXA0106")
                            {
                                // Only the file name of the photo field is kept. "d:\pics\x1.jpg"
                                // becomes "x1.jpg", and "a/b\c.jpg" is cut at the last backslash
                                // to "c.jpg" before the slash check runs.
                                if (ncomRows[i][usort[j].ToString().ToUpper()].ToString().Trim().Length != 0)
                                {
                                    string name = ncomRows[i][usort[j].ToString().ToUpper()].ToString().Trim();
                                    if (name.IndexOf("\\") != -1)
                                    {
                                        name = name.Substring((name.LastIndexOf("\\") + 1));
                                    }
                                    if (name.IndexOf("/") != -1)
                                    {
                                        name = name.Substring((name.LastIndexOf("/") + 1));
                                    }
                                    // Fills the {BJXA0106} placeholder with the quoted, escaped
                                    // file name before the generic fill for the field.
                                    updatesql = updatesql.Replace("{BJXA0106}", "'" + EscapeLiteral(name) + "'");
                                }
                            }

                            // ReplaceSql gets the template by ref, the value, the field type from
                            // htSortType and the field code. Every field in the sort list needs a
                            // DtSortType entry; otherwise the lookup returns null and ToString
                            // throws, outside any try.
                            ImportRule.ReplaceSql(ref updatesql, fvalue, htSortType[("A01_" + fldcode)].ToString(), fldcode);

                        }
                        
                        #endregion
                        // After each person's A01 update comes a bjxa0198 flag update on the same
                        // new ID.
                        arInsertsql.Add(updatesql);
                        // System "2000" writes '2' and any other system writes '1'.
                        // GetPersonsInsertSql uses the opposite default, writing '1' only for
                        // "1011".
                        if (systemID == "2000")
                        {
                            arInsertsql.Add("update a01 set bjxa0198='2' where a00 ='" + EscapeLiteral(newA00) + "'");
                        }
                        else
                        {
                            arInsertsql.Add("update a01 set bjxa0198='1' where a00 ='" + EscapeLiteral(newA00) + "'");
                        }


                        log.WriteLoge("SQL=:" + updatesql);
                    }

                }
                else
                {
                    IsSqlCanCreate = false;
                    OpError = "GetPersonUpdateSql方法执行时，没有找到信息集(A01)的生成语句规则，方法结束";
                    log.WriteLoge(OpError);
                }
            }
            else
            {
                IsSqlCanCreate = false;
                OpError = "GetPersonUpdateSql方法执行时，没有找到信息集(A01)，方法结束";
                log.WriteLoge(OpError);
            }
            if (!IsSqlCanCreate)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                return new ArrayList();
            }
            #endregion
            #region 对其他子集的处理
            // Tables are processed in the order given; empty entries, such as one left by a
            // trailing comma, are skipped.
            string[] arTblName = tblName.Split(new char[] { ',' });

            /********多重情况要先删除历史数据，然后准备插入新的数据**********/
            for (int i = 0; i < arTblName.Length; i++)
            {
                string ItblName = arTblName[i].ToUpper();
                if (ItblName != "")
                {
                    ImportRule imRule1 = new ImportRule();
                    // checkMoreTable decides whether the table holds several rows per person. Only
                    // those tables get their existing rows deleted before the new ones are
                    // written.
                    bool IsMore = imRule1.checkMoreTable(ItblName);
                    log.WriteLoge("产生消息");
                    if (IsMore)
                    {
                        // A delete entry is registered on spo only when getRecordID returns
                        // something for these IDs in this table.
                        string restr = spo.getRecordID("a00", factA00s, ItblName);
                        if (restr != "")
                        {
                            tableSendObj sendtable = new tableSendObj(factA00s, ItblName, EnumCommon.HandleTypes.delete);
                            spo.Addtable(sendtable);
                        }
                    }

                    for (int k = 0; k < aryA00.Length; k++)
                    {
                        // Blank entries in the ID list produce no delete.
                        if (aryA00[k].Trim().Length > 0)
                        {
                            string oldA00 = aryA00[k].Trim();
                            string newA00 = ht1[oldA00].ToString();
                            if (IsMore)
                            {
                                // With A12_A1237 set, only A12 rows of the matching month are
                                // deleted. DATEPART results are cast without zero padding, so
                                // month 3 contributes "3", not "03", and A12_A1237 must be written
                                // the same way.
                                if (a12_A1237 != "" && ItblName == "A12")
                                {
                                    arInsertsql.Add(" delete from " + ItblName
                                     + " where a00 ='" + EscapeLiteral(newA00) + "' and cast(DATEPART(year,a1237) as varchar(10))+cast(DATEPART(month,a1237) as varchar(10))='" + EscapeLiteral(a12_A1237) + "'");
                                }
                                else if (a12_A1237.IndexOf('=') > 0 && (ItblName == "A11" || ItblName.ToUpper() == "BJJA62"))
                                {
                                   
                                }
                                else
                                {                                   
                                    // This is the default for multi-row tables: every existing row
                                    // of the person is deleted, including A12 rows when A12_A1237
                                    // is empty. When A12_A1237 contains '=', A12 still takes the
                                    // month branch, because that test comes first, while A11 and
                                    // BJJA62 get no delete at all.
                                    arInsertsql.Add(" delete from " + ItblName
                                    + " where a00 ='" + EscapeLiteral(newA00) + "'");
                                }
                            }
                        }
                    }
                    log.WriteLoge("产生消息完");
                    // A01 was handled above; if it appears in the table list it is skipped here.
                    if (ItblName.ToUpper() != "A01")
                    {
                        // A missing table or rule ends the import (DoImportEnd), while any
                        // exception thrown inside only skips the batch (NextBatch). Both return an
                        // empty list, but spo keeps the entries already added.
                        try
                        {
                            if (ds.Tables[ItblName] != null)
                            {
                                DataTable dt1 = (DataTable)ds.Tables[ItblName];
                                DataRow[] ncomRows = dt1.Select("A00 in (" + str + ")");
                                DataRow[] rowsimportsql = dtRuleSql.Select("tblcod='" + ItblName + "'");
                                if (rowsimportsql.Length > 0)
                                {
                                    string updatesql = rowsimportsql[0]["updatesql"].ToString();
                                    string updatesort = rowsimportsql[0]["updatesort"].ToString();
                                    string insertsort = rowsimportsql[0]["insertsort"].ToString();
                                    string[] usort = updatesort.Split(new char[] { ',' });
                                    string[] isort = insertsort.Split(new char[] { ',' });
                                    log.WriteLoge("更新语句规则:" + arTblName[i].ToUpper() + " SQL:" + updatesql);

                                    // Collects one key per written row for spo: the new GUID for
                                    // multi-row tables, otherwise the person's new ID. It keeps a
                                    // trailing comma, such as "g1,g2,".
                                    string update_A00 = "";
                                    for (int k = 0; k < ncomRows.Length; k++)
                                    {
                                        updatesql = rowsimportsql[0]["updatesql"].ToString();
                                        // A GUID is generated for every row but used only when the
                                        // table is multi-row.
                                        Guid nguid = Guid.NewGuid();
                                        string oldA00 = ncomRows[k]["a00"].ToString();
                                        string newA00 = ht1[oldA00].ToString();
                                        #region 按规则拼写更新语句
                                        // Here checkMoreTable is called on imNewRule, not on the
                                        // ImportRule instance used for the deletes above.
                                        bool IsMoreTable = imNewRule.checkMoreTable(ItblName);
                                        //需要创建主键的表
                                        for (int j = 0; j < usort.Length; j++)
                                        {
                                            string fldcode = usort[j].ToUpper();
                                            string fvalue = ncomRows[k][fldcode].ToString();
                                            if (fldcode == "A00") fvalue = newA00;
                                            ImportRule.ReplaceSql(ref updatesql, fvalue, htSortType[ItblName + "_" + fldcode].ToString(), fldcode);
                                        }
                                        #endregion
                                        #region 如果是需要创建主键的表 需要特殊手术
                                        log.WriteLoge("SQL=:" + updatesql);
                                        // Each A02 statement is wrapped in DISABLE and ENABLE of
                                        // trigger A02_Insert, so that trigger doesn't fire for the
                                        // imported rows. The three statements must run in this
                                        // order.
                                        if (ItblName == "A02") { arInsertsql.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert "); }

                                        if (IsMoreTable)
                                        {
                                            // Replaces the newid() text in the template with the
                                            // pre-generated GUID, written between two single
                                            // quotes on each side. The row key is then known here
                                            // and can be passed to spo.
                                            updatesql = updatesql.Replace("newid()", "''" + nguid + "''");
                                            update_A00 = update_A00 + nguid + ",";
                                        }
                                        else
                                        {
                                            update_A00 = update_A00 + newA00 + ",";
                                        }
                                        arInsertsql.Add(updatesql);
                                        if (arTblName[i].ToUpper() == "A02")
                                        {
                                            arInsertsql.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                        }
                                        #endregion
                                    }
                                    // Registers an insert for the table with the collected row
                                    // keys, after all its rows are built.
                                    tableSendObj sendtable = new tableSendObj(update_A00, arTblName[i].ToString(), EnumCommon.HandleTypes.insert);
                                    spo.Addtable(sendtable);
                                }
                                else
                                {
                                    // A table listed in tblName that has no rule row stops the
                                    // whole import.
                                    OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                                    OpError = "没有找到信息集(" + ItblName + ")的生成语句规则";
                                    log.WriteLoge(OpError);
                                    return new ArrayList();
                                }
                            }
                            else
                            {
                                // A table listed in tblName but absent from the DataSet also stops
                                // the import.
                                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                                OpError = "没有找到信息集(" + ItblName + ")";
                                log.WriteLoge(OpError);
                                return new ArrayList();
                            }

                        }
                        catch (System.Exception error)
                        {
                            OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                            OpError = "GetPersonUpdateSql方法执行过程中产生异常，错误描述为：" + error.Message;
                            log.WriteLoge(OpError);
                            return new ArrayList();
                        }
                    }
                }
            }
            #endregion
            // Statements come back in execution order: A01 updates and flags first, then each
            // table's deletes and updates.
            log.WriteLoge("GetPersonsUpdateSql方法结束:");
            return arInsertsql;
        }
        /// <summary>
        /// 得到分批插入人员数据库的sql
        /// </summary>
        /// <param name="spo"></param>
        /// <param name="strFactA00s">取得导入人员的新ID集合</param>
        /// <returns></returns>
        public ArrayList GetPersonsInsertSql(ref SendParaObj spo, ref string strFactA00s)
        {
            // Builds the insert batch from CompareResultTable rows with OpType '2'. It produces
            // A01 inserts, then per-table deletes and inserts, then a01_node_r links and bjxa0198
            // flags for every new ID. The checks and rule caching follow the same steps as
            // GetPersonUpdateSql and share its cached rule tables.
            log.WriteLoge("GetPersonsInsertSql方法开始:");
            if (InsertPersons.Trim().Length == 0)
            {
                // No insert IDs means this batch has nothing to insert, so the caller moves to the
                // next one.
                OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                OpError = "GetPersonsInsertSql方法得不到需要插入的人员，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            if (System.Web.HttpContext.Current.Session["dsXMLData"] == null)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                OpError = "GetPersonsInsertSql方法得不到人员数据集dsXMLData，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            DataSet ds = (DataSet)System.Web.HttpContext.Current.Session["dsXMLData"];
            if (ds.Tables["CompareResultTable"] == null)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                OpError = "GetPersonsInsertSql方法得不到人员操作信息表CompareResultTable，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            DataTable dtCom = ds.Tables["CompareResultTable"];

            string[] aryA00 = InsertPersons.Split(new char[] { ',' });
            string str = "";
            if (InsertPersons != null && InsertPersons != "")
            {
                for (int i = 0; i < aryA00.Length; i++)
                {
                    // The same Guid filter as in the update path, built here from InsertPersons.
                    str = str + "Convert('" + aryA00[i].ToString() + "', 'System.Guid'),";
                }
                if (str.IndexOf(',') > -1)
                {
                    str = str.Substring(0, (str.Length - 1));
                }
            }

            string upA00s = "'" + InsertPersons.Replace(",", "','") + "'";
            string inserA00 = "";
            string factA00s = "";
            // OpType '2' marks people to be inserted.
            DataRow[] rows = dtCom.Select("OldA00 in (" + upA00s + ") and OpType='2' ");
            Hashtable ht1 = new Hashtable();
            for (int i = 0; i < rows.Length; i++)
            {
                string oldIDr = string.Concat(rows[i]["OldA00"]);
                string newIDr = string.Concat(rows[i]["NewA00"]);
                ht1.Add(oldIDr, newIDr);
                string newIDstr = "Convert('" + newIDr + "', 'System.Guid')";
                inserA00 = (inserA00 == "" ? newIDstr : (inserA00 + "," + newIDstr));
                factA00s = (factA00s == "" ? newIDr : (factA00s + "," + newIDr));

            }
            // Every insert ID needs exactly one OpType '2' row. "q1,q2" with one matching row
            // gives 1 != 2, and the batch is skipped.
            if (ht1.Count != aryA00.Length)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                OpError = "GetPersonsInsertSql方法在得到保存人员A00d的哈希表htCom时出错，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }

            strFactA00s = factA00s;
            ImportRule imRule = new ImportRule();
            ImportNewRule imNewRule = new ImportNewRule();
            DataTable dtRuleSql = null;
            DataTable dtSortType = null;
            // Shares the cache with GetPersonUpdateSql, so whichever method runs first in the
            // session builds the rule tables.
            if (ds.Tables["DtImprtSql"] == null || ds.Tables["DtSortType"] == null)
            {
                imRule = new ImportRule(ds, tblName);
                if (imRule.Error != "")
                {
                    OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                    OpError = "GetPersonsInsertSql方法中，执行ImportRule得到字段检查规则时出错，方法结束！错误描述为：" + imRule.Error;
                    log.WriteLoge(OpError);
                    ArrayList emp = new ArrayList();
                    return emp;
                }
                imNewRule = new ImportNewRule(imRule);
                if (imNewRule.Error != "")
                {
                    OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                    OpError = "GetPersonsInsertSql方法中，执行ImportNewRule得到sql模版语句时出错，方法结束！错误描述为：" + imNewRule.Error;
                    log.WriteLoge(OpError);
                    ArrayList emp = new ArrayList();
                    return emp;
                }
                dtRuleSql = imNewRule.DtImprtSql;
                dtRuleSql.TableName = "DtImprtSql";
                ds.Tables.Add(dtRuleSql);
                dtSortType = imNewRule.DtSortType;
                dtSortType.TableName = "DtSortType";
                ds.Tables.Add(dtSortType);
            }
            else
            {
                dtRuleSql = (DataTable)ds.Tables["DtImprtSql"];
                dtSortType = (DataTable)ds.Tables["DtSortType"];
            }
            Hashtable htSortType = new Hashtable();       //用于把字段数据求出来（键为tblcod+'_'+fldcod大写，值为fldtype）
            for (int i = 0; i < dtSortType.Rows.Count; i++)
            {
                string tblCode = dtSortType.Rows[i]["tblcod"].ToString().ToUpper();
                string fldCode = dtSortType.Rows[i]["fldcod"].ToString().ToUpper();
                string fldType = string.Concat(dtSortType.Rows[i]["fldtype"]);
                string key = tblCode + "_" + fldCode.ToUpper();
                htSortType.Add(key, fldType);
            }

            ArrayList arInsertsql = new ArrayList();   //用于保存插入语句的ArrayList 
            #region 对A01表的处理
            bool IsSqlCanCreate = true;   //用于判断是否能产生SQL
            if (ds.Tables["A01"] != null)
            {
                DataTable dt1 = (DataTable)ds.Tables["A01"];
                DataRow[] ncomRows = dt1.Select("A00 in (" + str + ")");
                DataRow[] rowsimportsql = dtRuleSql.Select("tblcod='A01'");
                if (rowsimportsql.Length > 0)
                {
                    // The A01 entry on spo is registered as an update, even though insert
                    // statements are built for A01 here.
                    tableSendObj sendtablea01 = new tableSendObj(factA00s, "A01", EnumCommon.HandleTypes.update);
                    spo.Addtable(sendtablea01);
                    // Uses the insert template and insert field order of the A01 rule row.
                    string insertsql = rowsimportsql[0]["insertsql"].ToString();           //得到A01信息插入语句
                    log.WriteLoge("插入语句规则:A01 ； SQL:" + insertsql);
                    string insertsort = rowsimportsql[0]["insertsort"].ToString();           //得到A01信息插入语句
                    string[] isort = insertsort.Split(new char[] { ',' });
                    for (int i = 0; i < ncomRows.Length; i++)
                    {
                        // The template is reloaded for each person because the fill rewrites
                        // insertsql in place.
                        insertsql = rowsimportsql[0]["insertsql"].ToString();           //得到A01信息插入语句
                        string oldA00 = ncomRows[i]["A00"].ToString();
                        string newA00 = ht1[oldA00].ToString();
                        #region 按规则拼写插入语句
                        for (int j = 0; j < isort.Length; j++)
                        {
                            string fldcode = isort[j].ToUpper();
                            string fvalue = ncomRows[i][fldcode].ToString();

                            if (fldcode == "A00") fvalue = newA00;
                            //对于相片地址只取照片名称
                            if (fldcode == "BJXA0106")
                            {
                                // Here the photo check compares the field being filled, so it
                                // applies only when BJXA0106 is in the insert field list. The path
                                // is cut to the file name as in the update path.
                                if (ncomRows[i][fldcode].ToString().Trim().Length != 0)
                                {
                                    string name = ncomRows[i][fldcode].ToString().Trim();
                                    if (name.IndexOf("\\") != -1)
                                    {
                                        name = name.Substring((name.LastIndexOf("\\") + 1));
                                    }
                                    if (name.IndexOf("/") != -1)
                                    {
                                        name = name.Substring((name.LastIndexOf("/") + 1));
                                    }
                                    insertsql = insertsql.Replace("{BJXA0106}", "'" + EscapeLiteral(name) + "'");
                                }
                            }


                            // Every insert field must have a DtSortType entry under "A01_<FIELD>".
                            ImportRule.ReplaceSql(ref insertsql, fvalue, htSortType["A01_" + fldcode].ToString(), fldcode);
                        }
                        #endregion
                        arInsertsql.Add(insertsql);
                        log.WriteLoge("SQL=:" + insertsql);
                    }
                }
                else
                {
                    OpError = "GetPersonsInsertSql方法执行时，没有找到信息集(A01)的生成语句规则";
                    log.WriteLoge(OpError);
                    IsSqlCanCreate = false;
                }
            }
            else
            {
                OpError = "GetPersonsInsertSql方法执行时，没有找到信息集(A01)对应的文件";
                log.WriteLoge(OpError);
                IsSqlCanCreate = false;
            }
            // Without A01 rows or an A01 rule the import ends.
            if (!IsSqlCanCreate)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                return new ArrayList();
            }
            #endregion
            #region 对其他子集的处理
            string[] arTblName = tblName.Split(new char[] { ',' });
            /********多重情况要先删除历史数据，然后准备插入新的数据**********/
            for (int i = 0; i < arTblName.Length; i++)
            {
                string ItblName = arTblName[i].ToUpper();
                // A01 is excluded up front here, so no delete is generated for it.
                if (ItblName != "" && ItblName != "A01")
                {
                    ImportRule imRule1 = new ImportRule();
                    bool IsMore = imRule1.checkMoreTable(ItblName);
                    for (int k = 0; k < aryA00.Length; k++)
                    {
                        if (aryA00[k].Trim().Length > 0)
                        {
                            if (IsMore)
                            {
                                // Existing rows of multi-row tables are deleted through
                                // sp_executesql, with the new ID passed as a uniqueidentifier
                                // parameter. The lookup uses the untrimmed old ID, and
                                // string.Concat turns a missing key into "".
                                arInsertsql.Add(" exec sp_executesql N' delete from " + ItblName
                               + " where a00 =@p1',N'@p1  uniqueidentifier',@p1='" + EscapeLiteral(string.Concat(ht1[aryA00[k]])) + "'");
                            }
                        }
                    }
                    try
                    {
                        // The outcomes match the update path: a missing table or rule ends the
                        // import, and exceptions skip the batch.
                        if (ds.Tables[ItblName] != null)
                        {
                            DataTable dt1 = (DataTable)ds.Tables[ItblName];
                            DataRow[] ncomRows = dt1.Select("A00 in (" + str + ")");
                            DataRow[] rowsimportsql = dtRuleSql.Select("tblcod='" + ItblName + "'");
                            string insertsort = rowsimportsql[0]["insertsort"].ToString();
                            string[] isort = insertsort.Split(new char[] { ',' });
                            if (rowsimportsql.Length > 0)
                            {
                                string insertsql = rowsimportsql[0]["insertsql"].ToString();
                                log.WriteLoge("插入语句规则:" + ItblName + " SQL:" + insertsql);
                                string insert_A00 = "";
                                for (int k = 0; k < ncomRows.Length; k++)
                                {


                                    // A GUID is generated for every row but used only when IsMore
                                    // is true.
                                    Guid nguid = Guid.NewGuid();
                                    string oldA00 = ncomRows[k]["a00"].ToString();
                                    string newA00 = ht1[oldA00].ToString();
                                    insertsql = rowsimportsql[0]["insertsql"].ToString();
                                    #region 按规则拼写插入语句

                                    for (int j = 0; j < isort.Length; j++)
                                    {
                                        string fldcode = isort[j].ToUpper();
                                        string fvalue = ncomRows[k][fldcode].ToString();
                                        if (fldcode == "A00") fvalue = newA00;
                                        ImportRule.ReplaceSql(ref insertsql, fvalue, htSortType[ItblName + "_" + fldcode].ToString(), fldcode);
                                    }
                                    #endregion
                                    // A02 rows are wrapped in the trigger disable and enable pair,
                                    // as in the update path.
                                    if (arTblName[i].ToUpper() == "A02") { arInsertsql.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert "); }
                                    if (IsMore)
                                    {
                                        // newid() is replaced by the row's GUID, as in the update
                                        // path.
                                        insertsql = insertsql.Replace("newid()", "''" + nguid + "''");
                                        insert_A00 = insert_A00 + nguid + ",";
                                    }
                                    else
                                    {
                                        insert_A00 = newA00 + ",";
                                    }
                                    arInsertsql.Add(insertsql);
                                    if (arTblName[i].ToUpper() == "A02")
                                    {
                                        arInsertsql.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                                    }
                                    log.WriteLoge("SQL=:" + insertsql);
                                }
                                // Multi-row tables are registered as Delupinsert and the others as
                                // insert, both with the new person IDs.
                                if (IsMore)
                                {
                                    tableSendObj sendtable3 = new tableSendObj(factA00s, ItblName.ToString(), EnumCommon.HandleTypes.Delupinsert);
                                    spo.Addtable(sendtable3);
                                }
                                else
                                {
                                    tableSendObj sendtable3 = new tableSendObj(factA00s, ItblName.ToString(), EnumCommon.HandleTypes.insert);
                                    spo.Addtable(sendtable3);
                                }
                            }
                            else
                            {
                                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                                OpError = "没有找到信息集(" + ItblName + ")的生成语句规则";
                                log.WriteLoge(OpError);
                                return new ArrayList();
                            }
                        }
                        else
                        {
                            OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                            OpError = "没有找到信息集(" + ItblName + ")对应的文件";
                            log.WriteLoge(OpError);
                            return new ArrayList();
                        }
                    }
                    catch (System.Exception error)
                    {
                        OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                        OpError = "GetPersonsInsertSql方法执行过程总，产生异常。错误描述为：" + error.Message;
                        log.WriteLoge(OpError);
                        return new ArrayList();
                    }
                }
            }
            #endregion
            #region A01_node_r数据的插入

            log.WriteLoge("A01_node_r 数据插入开始");
            // One a01_node_r entry is registered for all new IDs.
            tableSendObj sendtabler = new tableSendObj(factA00s, "a01_node_r", EnumCommon.HandleTypes.insert);
            spo.Addtable(sendtabler);
            // One pass per new ID, in CompareResultTable order.
            string[] aryA001 = factA00s.Split(new char[] { ',' });
            string psti = "";

            for (int i = 0; i < aryA001.Length; i++)
            {

                // Links the person to the session's node only if no a01_node_r row exists for that
                // a00, so repeating the batch adds no duplicate link. pk is always 1.
                psti = "if not EXISTS (select * from a01_node_r where a00 ='" + EscapeLiteral(aryA001[i].ToString()) + "'  )  insert into a01_node_r(a00,nodeid,pk) values ('"
                           + EscapeLiteral(aryA001[i].ToString()) + "' ,'" + EscapeLiteral(nodeid) + "',1)";
                log.WriteLoge("A01_node_r_sql:" + psti);

                arInsertsql.Add(psti);
                // System "1011" writes bjxa0198 '1'; any other system writes '2'.
                if (systemID == "1011")
                {
                    arInsertsql.Add("update a01 set bjxa0198='1' where a00 ='" + EscapeLiteral(aryA001[i].ToString()) + "'");
                }
                else
                {
                    arInsertsql.Add("update a01 set bjxa0198='2' where a00 ='" + EscapeLiteral(aryA001[i].ToString()) + "'");
                }

            }
            log.WriteLoge("A01_node_r 数据插入结束");
            #endregion
            log.WriteLoge("GetPersonsInsertSql方法结束:");
            // Returned order: A01 inserts, per-table deletes and inserts, then node links and
            // flags.
            return arInsertsql;
        }
        /// <summary>
        /// 得到插入或更新管理处室(A01_JB01_R)数据的sql
        /// </summary>
        /// <param name="spo"></param>
        /// <returns></returns>
        public ArrayList GetPersonJB01JB03Sql(string haveglcs, string havegbsf, ref SendParaObj spo)
        {
            // Builds statements for the management department (A01_JB01_R) and management category
            // (A01_JB03_R) of every person in the batch, updates and inserts alike, from the
            // A01_Agent table. haveglcs and havegbsf decide whether the JB01 upserts and the JB03
            // inserts, with their spo entries, are added; each counts as on when it is "true" or
            // "1". If A01_Agent is missing, an empty list comes back with no error set.
            log.WriteLoge("GetPersonJB01JB03Sql方法开始:");
            // Null lists become empty so the checks and concatenation below work.
            if (Persons == null) Persons = "";
            if (InsertPersons == null) InsertPersons = "";
            // Unlike the other two methods, an empty batch here ends the import.
            if (Persons.Trim().Length == 0 && InsertPersons.Trim().Length == 0)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                OpError = "GetPersonJB01JB03Sql方法得不到需要更新的人员，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            if (System.Web.HttpContext.Current.Session["dsXMLData"] == null)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                OpError = "GetPersonJB01JB03Sql方法得不到人员数据集dsXMLData，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            DataSet ds = (DataSet)System.Web.HttpContext.Current.Session["dsXMLData"];
            if (ds.Tables["CompareResultTable"] == null)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.DoImportEnd.ToString();
                OpError = "GetPersonUpdateSql方法得不到人员操作信息表CompareResultTable，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            // Overwrites the Persons field itself with both lists; for example, "p1,p2" and "q1"
            // give "p1,p2,q1". The change stays on the instance.
            Persons = (Persons == "" ? InsertPersons : (Persons + "," + InsertPersons));
            // Cuts the trailing comma left when InsertPersons is empty: "p1,p2" + "," + "" becomes
            // "p1,p2".
            if (Persons.IndexOf(",") > -1 && Persons.EndsWith(","))
            {
                Persons = Persons.Substring(0, (Persons.Length - 1));
            }
            string[] aryA00 = Persons.Split(new char[] { ',' });
            string str = "";
            if (Persons != null && Persons != "")
            {
                for (int i = 0; i < aryA00.Length; i++)
                {
                    str = str + "Convert('" + aryA00[i].ToString() + "', 'System.Guid'),";
                }
                if (str.IndexOf(',') > -1)
                {
                    str = str.Substring(0, (str.Length - 1));
                }
            }
            string factA00s = "";
            DataTable dtCom = ds.Tables["CompareResultTable"];
            string upA00s = "'" + Persons.Replace(",", "','") + "'";
            // There is no OpType filter, so both update and insert rows supply the new IDs.
            DataRow[] rows = dtCom.Select("OldA00 in (" + upA00s + ")");
            Hashtable ht1 = new Hashtable();
            for (int i = 0; i < rows.Length; i++)
            {
                string oldIDr = string.Concat(rows[i]["OldA00"]);
                string newIDr = string.Concat(rows[i]["NewA00"]);
                ht1.Add(oldIDr, newIDr);
                factA00s = (factA00s == "" ? newIDr : (factA00s + "," + newIDr));
            }
            // Every ID of the combined list must map to one row; a mismatch skips the batch.
            if (ht1.Count != aryA00.Length)
            {
                OpBreakMess = ImportNewPerson.ImportErrprDegree.NextBatch.ToString();
                OpError = "GetPersonUpdateSql方法得不到人员ID的对比数据htCom，方法结束";
                log.WriteLoge(OpError);
                ArrayList emp = new ArrayList();
                return emp;
            }
            #region 更新或插入管理处室(A01_JB01_R)/人员管理分类代码(A01_JB03_R)数据
            ArrayList arProgrammeSql = new ArrayList();
            if (ds.Tables["A01_Agent"] != null)
            {
                DataTable dt1 = (DataTable)ds.Tables["A01_Agent"];
                // A01_Agent rows are matched on the column 编码, which holds the old ID, converted
                // to Guid like A00 elsewhere.
                DataRow[] ncomRows = dt1.Select("[编码] in (" + str + ")");
                int dtcount = ncomRows.Length;
                #region 更新或插入管理处室(A01_JB01_R)数据
                log.WriteLoge("A01_JB01_R数据插入开始");
                string psti = "";
                for (int i = 0; i < dtcount; i++)
                {
                    string oldA00 = ncomRows[i]["编码"].ToString();
                    string newA00 = ht1[oldA00].ToString();
                    // An upsert keyed on a00 and the session node: an existing row gets the new
                    // department code, otherwise a row with a fresh newid() is inserted. The
                    // statement is built for every person but kept only when haveglcs allows.
                    psti = "if EXISTS (select * from A01_JB01_R where a00 ='"
                     + EscapeLiteral(newA00) + "' and nodeid='" + EscapeLiteral(nodeid) + "')  update A01_JB01_R set dmcod='"
                      + EscapeLiteral(ncomRows[i]["人员所属管理处室代码"].ToString()) + "'  where a00 ='" + EscapeLiteral(newA00) + "' and nodeid='" + EscapeLiteral(nodeid) + "' else " +
                    "\t insert into A01_JB01_R(RID,a00,dmcod,nodeid) values (newid(),'" + EscapeLiteral(newA00) + "','" + EscapeLiteral(ncomRows[i]["人员所属管理处室代码"].ToString())
                    + "'  ,'" + EscapeLiteral(nodeid) + "')";
                    if (haveglcs == "true" || haveglcs == "1")
                    {
                        log.WriteLoge("A01_jb01_r_sql:" + psti);
                        arProgrammeSql.Add(psti);
                    }
                }
                if (haveglcs == "true" || haveglcs == "1")
                {
                    // One update entry covers all people of the batch.
                    tableSendObj sendtable2 = new tableSendObj(factA00s, "A01_JB01_R", EnumCommon.HandleTypes.update);
                    spo.Addtable(sendtable2);
                }
                log.WriteLoge("A01_JB01_R数据插入结束");
                #endregion
                #region A01_JB03_R数据的插入
                log.WriteLoge("A01_JB03_R数据插入开始");
                string strdelete = "";
                string strinsert = "";
                string strA01 = "";
                for (int i = 0; i < dtcount; i++)
                {
                    string oldA00 = ncomRows[i]["编码"].ToString();
                    string newA00 = ht1[oldA00].ToString();
                    // The person's JB03 rows for this node are deleted before the re-insert. The
                    // delete is always added, whatever havegbsf is.
                    strdelete = "delete from A01_JB03_R where a00 ='"
                      + EscapeLiteral(newA00) + "' and nodeid='" + EscapeLiteral(nodeid) + "'";
                    log.WriteLoge("A01_jb03_r_delete_sql:" + strdelete);
                    arProgrammeSql.Add(strdelete);
                    string BJXA0110 = string.Concat(ncomRows[i]["人员管理分类代码"]);
                    // A01.BJXA0110 receives the whole category string, and this update is also
                    // always added.
                    strA01 = "update A01 set BJXA0110='" + EscapeLiteral(BJXA0110) + "' where a00 ='"
                     + EscapeLiteral(newA00) + "'";
                    log.WriteLoge("A01_BJXA0110_update_sql:" + strA01);
                    arProgrammeSql.Add(strA01);
                    // The category field may hold several comma-separated codes; "01,03" yields
                    // two A01_JB03_R inserts, with dmcod '01' and '03'. An empty field yields one
                    // insert with an empty code.
                    string[] aryBJXA0110 = BJXA0110.Split(new char[] { ',' });
                    for (int m = 0; m < aryBJXA0110.Length; m++)
                    {
                        strinsert = "insert into A01_JB03_R(RID,a00,dmcod,nodeid) values (newid(),'"
                      + EscapeLiteral(newA00) + "','" + EscapeLiteral(aryBJXA0110[m].ToString()) + "' ,'" + EscapeLiteral(nodeid) + "')";
                        if (havegbsf == "true" || havegbsf == "1")
                        {
                            log.WriteLoge("A01_jb03_r_insert_sql:" + strinsert);
                            arProgrammeSql.Add(strinsert);
                        }
                    }
                }
                log.WriteLoge("A01_JB03_R数据插入结束");
                if (havegbsf == "true" || havegbsf == "1")
                {
                    // Registers two spo entries for A01_JB03_R, delupinsert first and then insert,
                    // both with the new IDs.
                    tableSendObj sendtabler2 = new tableSendObj(factA00s, "A01_JB03_R", EnumCommon.HandleTypes.delupinsert);
                    spo.Addtable(sendtabler2);
                    

                    tableSendObj sendtabler = new tableSendObj(factA00s, "A01_JB03_R", EnumCommon.HandleTypes.insert);
                    spo.Addtable(sendtabler);
                }
                #endregion
            }
            #endregion
            log.WriteLoge("GetPersonJB01JB03Sql方法结束:");
            return arProgrammeSql;
        }
        /// <summary>
        /// 将值转换为SQL字符串常量的内容（单引号加倍）
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal; for
            // example, a'b becomes a''b. A null value gives an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

    }
}
