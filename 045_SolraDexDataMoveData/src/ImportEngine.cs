/*
 * Runs a staged, resumable import of unit, organization and person data into the SQL Server
 * database, one step per ImportEngine construction; the data comes from an export folder, or from
 * Excel data held in Session. A constructor copies the caller's id lists, stage number and options
 * into fields, runs the step chosen by index and systemid, and leaves the advanced state in its
 * properties: Index, the shortened id lists, OrganForPerson, SuccessKey, FLAGSuccess, FLAGEnd,
 * AlertMessage and LogZipPath. Step methods build SQL with ImportUnit, ImportOrgan and
 * ImportPerson, execute it in their own transaction or through DataSource.ExecuteNonQueryLst, and
 * report the outcome through FlagSuccess. Steps receive a SendParaObj that gathers outgoing table
 * and procedure entries, and the constructors send it only after the step succeeded; a failed step
 * zips the log and keeps index and lists as they were, so the same step can run again. Session
 * must hold NODE_ID, and several person steps also read user_id.
 */
using System;
using System.Resources;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using SolraDex.DXA.Adapter;
using System.Web;
using System.Web.Security;
using System.Configuration;
using System.Collections.Generic;
using System.Data.OleDb;
using SolraDex.DXA.Adapter.JalviRex;
namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 导入流程
    /// </summary>
    public class ImportEngine
    {
        #region 全局设置
        /// <summary>
        /// Batch size for the person update and insert stages of the folder-based constructors, one
        /// batch per construction. Example: 23 ids are taken as 10, then 10, then 3, and only the
        /// short batch of 3 advances the stage. With exactly 10 ids, the full batch leaves an empty
        /// list behind, and the following call advances through the empty-list branch instead.
        /// </summary>
        public const int personCountPerTran = 10;
        public const int OrganCountPerTran = 1;

        #endregion

        #region 导入参数
        /// <summary>
        /// Chooses the branch in the constructors that test it: 2000 selects the unit, organization
        /// and per-organization person path, and any other value selects the unit, update and
        /// insert path. It is also handed as text to ImportPerson for photo copying, and in the
        /// Excel path it is the system id used for the SendParaObj of updates and for the procedure
        /// lookup.
        /// </summary>
        private int systemid;
        /// <summary>
        /// 导入业务系统ID
        /// </summary>
        public int Systemid
        {
            get { return systemid; }
            set { systemid = value; }
        }
        /// <summary>
        /// Comma-separated organization ids. SecondOrganTran calls SYND01_Function once for each of
        /// them, and at stage 3 of the 2000 path they head the list of organizations whose people
        /// are imported one by one.
        /// </summary>
        private string d01_ids;
        /// <summary>
        /// 组织信息Ids
        /// </summary>
        public string D01_ids
        {
            get { return d01_ids; }
            set { d01_ids = value; }
        }
        /// <summary>
        /// Set to true by the index -1 step of the hashtable constructor, both when migrant persons
        /// were imported and when the bag had none, but not when that import failed.
        /// </summary>
        private bool flagLiudong = false;
        /// <summary>
        /// 判断是否导入过了流动人口
        /// </summary>
        public bool FlagLiudong
        {
            get { return flagLiudong; }
            set { flagLiudong = value; }
        }
        /// <summary>
        /// Filled by GetBagSource from ConfigFile.xml. It is read only by the index -1 step, which
        /// imports migrant persons only when the value equals LiuruBag.
        /// </summary>
        private  CommonsMethod.BagSource bagsource;
        /// <summary>
        /// 是否是流动人口
        /// </summary>
        public CommonsMethod.BagSource BagSource
        {
            get { return bagsource; }
            set { bagsource = value; }
        }
        /// <summary>
        /// Person ids for the insert stage, consumed from the front in batches.
        /// ImportPersonTranFromOrgan and ImportPersonTranForliudong overwrite it through the
        /// A01_ids_Rule property with the ids their ImportOrgan reports, and then use those ids for
        /// the per-person procedure and the photo copy.
        /// </summary>
        private string a01_ids_Rule;
        /// <summary>
        /// 规则人员Ids
        /// </summary>
        public string A01_ids_Rule
        {
            get { return a01_ids_Rule; }
            set { a01_ids_Rule = value; }
        }
        /// <summary>
        /// Rule unit ids. An entry may carry a '&gt;' suffix, and FirstUnitTran takes only the text
        /// before the first '&gt;' as the GUID, so 'g1&gt;g2' gives g1.
        /// </summary>
        private string b01_ids_Rule;
        /// <summary>
        /// 规则组织Ids
        /// </summary>
        public string B01_ids_Rule
        {
            get { return b01_ids_Rule; }
            set { b01_ids_Rule = value; }
        }
        /// <summary>
        /// Rule organization ids, with the same '&gt;' suffix handling in SecondOrganTran. At stage
        /// 3 of the 2000 path they are appended after d01_ids to form the organization list for
        /// person import.
        /// </summary>
        private string d01_ids_Rule;
        /// <summary>
        /// 规则组织Ids
        /// </summary>
        public string D01_ids_Rule
        {
            get { return d01_ids_Rule; }
            set { d01_ids_Rule = value; }
        }
        /// <summary>
        /// Comma-separated table names handed to ImportOrgan and ImportPerson. Get_Proc runs one
        /// s_ProduceList query for each name and each procedure id.
        /// </summary>
        private string a_ids;
        /// <summary>
        /// 人的表名
        /// </summary>
        public string A_ids
        {
            get { return a_ids; }
            set { a_ids = value; }
        }
        /// <summary>
        /// Unit table names handed to ImportUnit. FirstUnitTranGB resolves its procedure names from
        /// them.
        /// </summary>
        private string b_ids;
        /// <summary>
        /// 组织表名
        /// </summary>
        public string B_ids
        {
            get { return b_ids; }
            set { b_ids = value; }
        }
        /// <summary>
        /// Organization table names, handed to ImportOrgan by SecondOrganTran.
        /// </summary>
        private string d_ids;
        /// <summary>
        /// 机构Ids
        /// </summary>
        public string D_ids
        {
            get { return d_ids; }
            set { d_ids = value; }
        }
        /// <summary>
        /// Unit ids. FirstUnitTran records delete entries for B01_NODE_R and S_SystemID_B01_R with
        /// them and calls SYNB01_Dygl_Function for each id. Every entry must parse as a GUID;
        /// otherwise the Guid constructor throws and the whole unit transaction rolls back.
        /// </summary>
        private string b01_ids;
        /// <summary>
        /// 组织ID集合，不是规则的组织ID
        /// </summary>
        public string B01_ids
        {
            get { return b01_ids; }
            set { b01_ids = value; }
        }
        /// <summary>
        /// Person ids for the update stage. After each successful full batch it is shortened by
        /// that batch, and it is set to '' when the last, short batch succeeds.
        /// </summary>
        private string a01_ids;
        /// <summary>
        /// 人员ID集合，不是规则的人员
        /// </summary>
        public string A01_ids
        {
            get { return a01_ids; }
            set { a01_ids = value; }
        }
        /// <summary>
        /// Export folder. Files inside it are addressed by appending a backslash and the name:
        /// ConfigFile.xml by GetBagSource, A01.xml by the migrant step, IsDoSyn.xml by the update
        /// step.
        /// </summary>
        private string forlderPath;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string ForlderPath
        {
            get { return forlderPath; }
            set { forlderPath = value; }
        }
        /// <summary>
        /// Text returned by the last step method. The skip branches set it to '' when there was
        /// nothing to do.
        /// </summary>
        private string alertMessage;
        /// <summary>
        /// 提示消息
        /// </summary>
        public string AlertMessage
        {
            get { return alertMessage; }
            set { alertMessage = value; }
        }
        //备忘录
        private string organForPerson = "";
        /// <summary>
        /// 用于传递组织递归关系的过程备忘录
        /// </summary>
        public string OrganForPerson
        {
            get { return organForPerson; }
            set { organForPerson = value; }
        }
        /// <summary>
        /// Stage number. On the 2000 path each successful organization increments it past 3, so
        /// every later call lands in the branch that reads organForPerson. The hashtable
        /// constructor also accepts -1 for the migrant-only step. A failed step leaves the number
        /// unchanged, so passing it back repeats that step.
        /// </summary>
        private int index;
        /// <summary>
        /// 导入阶段标示
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        /// <summary>
        /// Shared with ImportUnit, ImportOrgan, ImportPerson and DataSource. Its PPath and
        /// FFileName locate the file that ZipLog compresses and the path that WriteBap_Op_log
        /// stores.
        /// </summary>
        private WriteLog log = new WriteLog();
        /// <summary>
        /// 日志
        /// </summary>
        public WriteLog Log
        {
            get { return log; }
            set { log = value; }
        }
        /// <summary>
        /// Set by the step methods: true just before they return their success text, false in their
        /// catch. The constructors read it right after the step to choose between sending and
        /// advancing, or zipping the log.
        /// </summary>
        private bool FlagSuccess = false;
        /// <summary>
        /// 标示显示当前插入结果的正确性
        /// </summary>
        public bool FLAGSuccess
        {
            get { return FlagSuccess; }
            set { FlagSuccess = value; }
        }
        /// <summary>
        /// Starts false. It is set true only by the terminal branches, when the last list is empty
        /// or the migrant step succeeded, and reset to false only by a failed migrant step.
        /// </summary>
        private bool FlagEnd = false;
        /// <summary>
        /// 标示显示整个导入过程是否导入完毕
        /// </summary>
        public bool FLAGEnd
        {
            get { return FlagEnd; }
            set { FlagEnd = value; }
        }
        /// <summary>
        /// Zip file name returned by ZipLog. It stays '' until a step fails, or until an Excel
        /// import reaches its end.
        /// </summary>
        private string logZipPath = "";
        /// <summary>
        /// 导入日志压缩文件路径
        /// </summary>
        public string LogZipPath
        {
            get { return logZipPath; }
            set { logZipPath = value; }
        }
        /// <summary>
        /// Passed to ImportUnit.GetUnitsJB01JB02Sql in the unit steps of the non-2000 path.
        /// </summary>
        private string havegk;
        /// <summary>
        /// 是否有干部信息
        /// </summary>
        public string Havegk
        {
            get { return havegk; }
            set { havegk = value; }
        }
        /// <summary>
        /// Passed to the JB01/JB03 person builders and, for units, to GetUnitsJB01JB02Sql.
        /// </summary>
        private string haveglcs;
        /// <summary>
        /// 是否有工作分工，联系方式，亲属信息
        /// </summary>
        public string Haveglcs
        {
            get { return haveglcs; }
            set { haveglcs = value; }
        }

        /// <summary>
        /// Passed to the JB01/JB03 person builders. The first and the hashtable constructors leave
        /// it null.
        /// </summary>
        private string havegbsf;
        /// <summary>
        /// 是否导入荣誉信息，培训经历
        /// </summary>
        public string Havegbsf
        {
            get { return havegbsf; }
            set { havegbsf = value; }
        }
        /// <summary>
        /// Handed to each ImportOrgan and ImportPerson in the person steps and replaced afterwards
        /// by ImportOrgan.RuleHash. Whatever one organization's step leaves behind is therefore
        /// what the property exposes for the next construction.
        /// </summary>
        private Hashtable ruleHashTable =new Hashtable();
        /// <summary>
        /// 规则判断各个组织的存储类型
        /// </summary>
        public Hashtable RuleHashTable
        {
            get { return ruleHashTable; }
            set { ruleHashTable = value; }
        }
        /// <summary>
        /// Handed along with ruleHashTable and replaced in the same way from ImportOrgan.SortHash
        /// after each person step.
        /// </summary>
        private Hashtable sortHashTable = new Hashtable();
        /// <summary>
        /// Sort值用于Id
        /// </summary>
        public Hashtable SortHashTable
        {
            get { return sortHashTable; }
            set { sortHashTable = value; }
        }
        /// <summary>
        /// Only the constructors assign it; the person steps pass it to ImportOrgan and
        /// ImportPerson without reassigning it.
        /// </summary>
        private Hashtable typeHashTable = new Hashtable();
        /// <summary>
        /// 用以传递各个组织的存储类型
        /// </summary>
        public Hashtable TypeHashTable
        {
            get { return typeHashTable; }
            set { typeHashTable = value; }
        }

        /// <summary>
        /// Set only by the a12 constructor and forwarded by the ImportPersonTranUpdateGB overload
        /// that copies it into ImportPerson.A12_A1237.
        /// </summary>
        private string a12_A1237 = "";
        /// <summary>
        /// A12表中的有无子女
        /// </summary>
        public string A12_A1237
        {
            get { return a12_A1237; }
            set { a12_A1237 = value; }
        }

        /// <summary>
        /// Set by the ImportDataType constructor. WriteBap_Op_log writes it as OP_NAME and falls
        /// back to 'datamove' when it is null or empty.
        /// </summary>
        private string _importDataType = "";
        /// <summary>
        /// 导入数据类型
        /// </summary>
        public string ImportDataType
        {
            get { return _importDataType; }
            set { _importDataType = value; }
        }


        #endregion

        #region 构造函数

        /// <summary>
        /// Runs no step and reads no Session. The list fields stay null and index stays 0 until
        /// they are set through the properties.
        /// </summary>
        public ImportEngine()
        {

        }

       /// <summary>
        /// 构造函数
       /// </summary>
       /// <param name="A01_ids">人员id</param>
       /// <param name="B01_ids">组织ID</param>
       /// <param name="D01_ids">机构Id</param>
       /// <param name="A01_ids_Rule">规则人员Ids</param>
       /// <param name="B01_ids_Rule">规则组织ID</param>
       /// <param name="D01_ids_Rule">规则机构ID</param>
       /// <param name="A_ids">人员表</param>
       /// <param name="B_ids">组织表</param>
       /// <param name="D_ids">机构表</param>
       /// <param name="OrganForPerson">组织Id集合（代表递归的人员）</param>
       /// <param name="Forlder">文件路径</param>
       /// <param name="systemid">业务系统Id</param>
       /// <param name="index">阶段标示</param>
       /// <param name="havegk">是否有干部</param>
       /// <param name="haveglcs">是否有工作分工</param>
       /// <param name="log">日志</param>
        public ImportEngine(string A01_ids, string B01_ids, string D01_ids, string A01_ids_Rule, string B01_ids_Rule, string D01_ids_Rule, string A_ids, string B_ids, string D_ids, string OrganForPerson, string Forlder, int systemid, int index,string havegk, string haveglcs, WriteLog log)
        {
            
            // Needs a current HTTP request with NODE_ID in Session; a missing key makes ToString
            // throw before any field is assigned. Node_id becomes the first argument of every
            // SendParaObj built in this constructor.
            string Node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            this.a01_ids = A01_ids;
            this.b01_ids = B01_ids;
            this.d01_ids = D01_ids;
            this.a01_ids_Rule = A01_ids_Rule;
            this.b01_ids_Rule = B01_ids_Rule;
            this.d01_ids_Rule = D01_ids_Rule;
            this.a_ids = A_ids;
            this.b_ids = B_ids;
            this.d_ids = D_ids;
            this.index = index;
            this.forlderPath = Forlder;
            this.systemid = systemid;
            this.organForPerson = OrganForPerson;
            this.havegk = havegk;
            this.haveglcs = haveglcs;
            this.log = log;
            // Sets bagsource from ConfigFile.xml and never throws. In this constructor nothing
            // reads the result.
            GetBagSource(forlderPath);
            //导入单位，机构是带单个，导入人员是批量
            if (systemid == 2000)
            {
                // Stage 1 of the 2000 path: units in one transaction. On success the collected
                // entries are sent and index moves to 2. On failure index stays 1 and LogZipPath
                // names the zipped log, so an unchanged call repeats the stage.
                if (index == 1)//导入单位
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                    AlertMessage = FirstUnitTran(ref spo);//生成单位语句
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }

                }
                else if (index == 2)//导入组织
                {

                    // Stage 2: organizations, with the same success and failure handling as stage
                    // 1.
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                    AlertMessage = SecondOrganTran(ref spo);//生成组织语句
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }

                }
                else if (index == 3)//导入人员
                {
                    // The parameters D01_ids and D01_ids_Rule hide the properties of the same
                    // name, so these two lines write the parameters; the values equal the fields
                    // assigned above.
                    D01_ids = this.d01_ids;//生成语句返回所有需要导入的组织Ids
                    D01_ids_Rule = this.d01_ids_Rule;//接收递归和规则的Ids
                    // The comma is added only when both lists are non-empty. 'd1,d2' with 'r1'
                    // gives 'd1,d2,r1'; 'd1' with '' gives 'd1'; '' with 'r1' gives 'r1'; two
                    // empty lists give ''.
                    string pids = "";
                    if (D01_ids.Length > 0)//导入组织的时候,加上了规则判断有多少个规则组织，里面的组织Id暂时变为规则Id，用于递归该组织的人
                    {
                        if (D01_ids_Rule.Length > 0)
                        {

                            pids = D01_ids + "," + D01_ids_Rule;

                        }
                        else
                        {
                            pids = D01_ids;
                        }
                    }
                    else
                    {
                        if (D01_ids_Rule.Length > 0)
                        {
                            pids = D01_ids_Rule;
                        }
                        else
                        {
                            pids = "";
                        }
                    }
                    // The full list is stored before the first import. If that import fails,
                    // organForPerson keeps every organization and index stays 3.
                    organForPerson = pids;
                    // Split on '' returns one empty element, so groupid always has at least one
                    // entry here.
                    string[] groupid = pids.Split(',');//解析当前原始D01ID和递归出来的D01ID
                    if (groupid.Length > 0)
                    {
                        string newgroupid = "";
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                        // Only the first organization is imported in this call. Example: pids
                        // 'd1,d2,r1' imports d1 and, on success, leaves 'd2,r1' in organForPerson
                        // with index 4.
                        AlertMessage = ImportPersonTranFromOrgan(groupid[0].ToString(), ref spo);//导入人员
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;
                            // The tail is rebuilt from element 1 onward with a trailing comma and
                            // then passed to GetLastSignDelete with ','.
                            for (int i = 1; i < groupid.Length; i++)
                            {
                                newgroupid = newgroupid + groupid[i].ToString() + ",";
                            }
                            newgroupid = CommonsMethod.GetLastSignDelete(newgroupid, ",");
                            //把除去导入的组织剩下的更新进去
                            organForPerson = newgroupid;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }
                    else
                    {
                        AlertMessage = "全部导入成功";
                        FlagEnd = true;
                    }

                }
                else//导入人员
                {
                    // Calls with index above 3 consume organForPerson one organization at a time.
                    // Example: 'd2,r1' at index 4 imports d2 and leaves 'r1' at index 5; the call
                    // after the last organization sees an empty list and sets FlagEnd.
                    string pids = this.organForPerson;
                    // Trim makes a list of spaces count as empty, which ends the import.
                    if (pids.Trim().Length > 0)
                    {
                        string[] groupid = pids.Split(',');
                        if (groupid.Length > 0)
                        {
                            SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                            AlertMessage = ImportPersonTranFromOrgan(groupid[0].ToString(), ref spo);//导入人员
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;
                                string newgroupid = "";
                                for (int i = 1; i < groupid.Length; i++)
                                {
                                    newgroupid = newgroupid + groupid[i].ToString() + ",";
                                }
                                newgroupid = CommonsMethod.GetLastSignDelete(newgroupid, ",");
                                organForPerson = newgroupid;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else
                        {
                            AlertMessage = "全部导入成功";
                            FlagEnd = true;
                        }
                    }
                    else
                    {
                        AlertMessage = "全部导入成功";
                        FlagEnd = true;
                    }
                }

            }
            else//系统导入
            {
                // Non-2000 systems, stage 1: units through FirstUnitTranGB with 1011 in the
                // SendParaObj. On this path index is advanced before Send is called.
                if (index == 1)//导入单位
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    AlertMessage = FirstUnitTranGB(ref spo);//生成单位语句
                    if (FlagSuccess)
                    {
                        this.index++;
                        spo.Send();
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }
                }
                else if (index == 2)//人员更新
                {
                    // Stage 2 updates existing persons from A01_ids in batches of
                    // personCountPerTran. The SendParaObj is built even when there is nothing to
                    // update.
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    if (A01_ids.Length > 0)
                    {
                        string[] a01_arr = A01_ids.Split(',');
                        // Example with 23 ids: the first two calls take 10 each and leave 13, then
                        // 3; the third call takes the short branch. With exactly 10 ids the full
                        // batch leaves '', and index is advanced by the empty-list branch on the
                        // next call.
                        if (a01_arr.Length >= personCountPerTran)
                        {
                            string strpersons = "";
                            for (int i = 0; i < personCountPerTran; i++)
                            {
                                strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            // The joined batch, e.g. 'p1,...,p10', goes through GetLastSignDelete
                            // to handle the trailing comma before it is used as the id list.
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            AlertMessage = ImportPersonTranUpdateGB(strpersons, ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                // The remainder starts at position personCountPerTran. It replaces
                                // a01_ids only when the batch succeeded, so a failed batch is
                                // retried whole.
                                for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                a01_ids = other_strpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                        {

                            // A batch smaller than personCountPerTran is the last one: on success
                            // the list is cleared and index moves on to the insert stage.
                            AlertMessage = ImportPersonTranUpdateGB(a01_ids.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;//如果小于指定死的可以直接认为全部导入，如果全部导入成功，分配规则导入
                                a01_ids = "";//置空，防止错误导入
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }

                    }
                    else
                    {
                        // Nothing to update: the stage counts as a success and advances without
                        // touching the database or sending anything.
                        AlertMessage = "";
                        FlagSuccess = true;
                        this.index++;
                    }
                }
                else//规则人员id规则
                {
                    // Stage 3 and above: inserts persons from A01_ids_Rule in the same batch
                    // pattern, through ImportPersonTranInsertGB.
                    if (A01_ids_Rule.Length > 0)
                    {
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                        string[] a01_arr = A01_ids_Rule.Split(',');
                        // Same split as the update stage. 12 ids insert 10 and keep 2; the next
                        // call inserts 2 and raises index.
                        if (a01_arr.Length >= personCountPerTran)
                        {
                            string strpersons = "";
                            for (int i = 0; i < personCountPerTran; i++)
                            {
                                strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            AlertMessage = ImportPersonTranInsertGB(strpersons, ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();

                                string other_strpersons = "";
                                for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                a01_ids_Rule = other_strpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                        {
                            //规则
                            AlertMessage = ImportPersonTranInsertGB(a01_ids_Rule.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                // After the short batch index grows past 3 again, so the next call
                                // returns to this branch, finds an empty list and ends the import.
                                this.index++;//如果小于指定死的可以直接认为全部导入
                                a01_ids_Rule = "";//置空，防止错误导入
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }

                        //规则结束之后全部导入完毕
                    }
                    else
                    {
                        // Reached on the call after the last insert batch, or at once when there
                        // were no ids to insert. It ends the import with success and an empty
                        // message.
                        AlertMessage = "";
                        FlagSuccess = true;
                        //规则
                        FlagEnd = true;
                    }

                }

            }
           
        }

        /// <summary>
        /// 如果人员id人员单位组织有规则就调用这个构造函数
        /// </summary>
        /// <param name="A01_ids">人员id</param>
        /// <param name="B01_ids">单位组织id</param>
        /// <param name="D01_ids">机构id</param>
        /// <param name="A01_ids_Rule">规则人员Ids</param>
        /// <param name="B01_ids_Rule">规则组织id</param>
        /// <param name="D01_ids_Rule">机构单位id</param>
        /// <param name="A_ids">人表名</param>
        /// <param name="B_ids">组织表名</param>
        /// <param name="D_ids">机构表名</param>
        /// <param name="OrganForPerson">备忘录</param>
        /// <param name="Forlder">文件夹路径</param>
        /// <param name="systemid">业务系统id</param>
        /// <param name="index">索引</param>
        /// <param name="havegk">是否有干部选项</param>
        /// <param name="haveglcs">是否有工作分工选项</param>
        /// <param name="log">日志</param>
        public ImportEngine(string A01_ids, string B01_ids, string D01_ids, string A01_ids_Rule, string B01_ids_Rule, string D01_ids_Rule, string A_ids, string B_ids, string D_ids, string OrganForPerson, string Forlder, int systemid, int index, string havegk, string haveglcs,string havegbsf, WriteLog log)
        {

            // Same field setup as the first constructor plus havegbsf. systemid is stored but not
            // tested here, so every stage runs the non-2000 path with 1011 in each SendParaObj,
            // and stage 3 onward inserts rule persons.
            string Node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            this.a01_ids = A01_ids;
            this.b01_ids = B01_ids;
            this.d01_ids = D01_ids;
            this.a01_ids_Rule = A01_ids_Rule;
            this.b01_ids_Rule = B01_ids_Rule;
            this.d01_ids_Rule = D01_ids_Rule;
            this.a_ids = A_ids;
            this.b_ids = B_ids;
            this.d_ids = D_ids;
            this.index = index;
            this.forlderPath = Forlder;
            this.systemid = systemid;
            this.organForPerson = OrganForPerson;
            this.havegk = havegk;
            this.haveglcs = haveglcs;
            this.havegbsf = havegbsf;
            this.log = log;
            GetBagSource(forlderPath);
           
            // Units through FirstUnitTranGB; index advances before Send, as on the first
            // constructor's non-2000 path.
            if (index == 1)//导入单位
            {
                SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                AlertMessage = FirstUnitTranGB(ref spo);//生成单位语句
                if (FlagSuccess)
                {
                    this.index++;
                    spo.Send();
                }
                else
                {
                    LogZipPath = ZipLog();
                }
            }
            else if (index == 2)//人员更新
            {
                // Person updates in batches of personCountPerTran, trimmed from the front of
                // a01_ids after each successful full batch.
                SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                if (A01_ids.Length > 0)
                {
                    string[] a01_arr = A01_ids.Split(',');
                    if (a01_arr.Length >= personCountPerTran)
                    {
                        string strpersons = "";
                        for (int i = 0; i < personCountPerTran; i++)
                        {
                            strpersons = strpersons + a01_arr[i].ToString() + ",";
                        }
                        strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                        AlertMessage = ImportPersonTranUpdateGB(strpersons, ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();

                            string other_strpersons = "";
                            for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                            {
                                other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                            }
                            other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                            a01_ids = other_strpersons;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }
                    }
                    else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                    {
                        // The short batch finishes the update list and moves the engine to the
                        // insert stage.
                        AlertMessage = ImportPersonTranUpdateGB(a01_ids.ToString(), ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;//如果小于指定死的可以直接认为全部导入，如果全部导入成功，分配规则导入
                            a01_ids = "";//置空，防止错误导入
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }

                }
                else
                {
                    AlertMessage = "";
                    FlagSuccess = true;
                    this.index++;
                }
            }
            else//规则人员id规则
            {
                // Inserts A01_ids_Rule in batches. An empty list ends the import with FlagEnd.
                if (A01_ids_Rule.Length > 0)
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    string[] a01_arr = A01_ids_Rule.Split(',');
                    if (a01_arr.Length >= personCountPerTran)
                    {
                        string strpersons = "";
                        for (int i = 0; i < personCountPerTran; i++)
                        {
                            strpersons = strpersons + a01_arr[i].ToString() + ",";
                        }
                        strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                        AlertMessage = ImportPersonTranInsertGB(strpersons, ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();

                            string other_strpersons = "";
                            for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                            {
                                other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                            }
                            other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                            a01_ids_Rule = other_strpersons;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }
                    }
                    else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                    {
                        //规则
                        AlertMessage = ImportPersonTranInsertGB(a01_ids_Rule.ToString(), ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;//如果小于指定死的可以直接认为全部导入
                            a01_ids_Rule = "";//置空，防止错误导入
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }

                    //规则结束之后全部导入完毕
                }
                else
                {
                    AlertMessage = "";
                    FlagSuccess = true;
                    // Like the other constructors, this end branch leaves LogZipPath empty.
                    FlagEnd = true;
                }

            }

        }


        /// <summary>
        /// Identical to the havegbsf constructor, except that ImportDataType is stored after
        /// GetBagSource. The bap_op_log rows written by ImportPersonTranUpdateGB and
        /// ImportPersonTranInsertGB then carry it as OP_NAME instead of 'datamove'.
        /// </summary>
        public ImportEngine(string ImportDataType, string A01_ids, string B01_ids, string D01_ids, string A01_ids_Rule, string B01_ids_Rule, string D01_ids_Rule, string A_ids, string B_ids, string D_ids, string OrganForPerson, string Forlder, int systemid, int index, string havegk, string haveglcs, string havegbsf, WriteLog log)
        {

            string Node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            this.a01_ids = A01_ids;
            this.b01_ids = B01_ids;
            this.d01_ids = D01_ids;
            this.a01_ids_Rule = A01_ids_Rule;
            this.b01_ids_Rule = B01_ids_Rule;
            this.d01_ids_Rule = D01_ids_Rule;
            this.a_ids = A_ids;
            this.b_ids = B_ids;
            this.d_ids = D_ids;
            this.index = index;
            this.forlderPath = Forlder;
            this.systemid = systemid;
            this.organForPerson = OrganForPerson;
            this.havegk = havegk;
            this.haveglcs = haveglcs;
            this.havegbsf = havegbsf;
            this.log = log;
            GetBagSource(forlderPath);
            this.ImportDataType = ImportDataType;

            // Stage 1: units for system 1011, the same as in the havegbsf constructor.
            if (index == 1)//导入单位
            {
                SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                AlertMessage = FirstUnitTranGB(ref spo);//生成单位语句
                if (FlagSuccess)
                {
                    this.index++;
                    spo.Send();
                }
                else
                {
                    LogZipPath = ZipLog();
                }
            }
            else if (index == 2)//人员更新
            {
                // Stage 2: person updates. Each successful batch also writes one bap_op_log row
                // per id, tagged with the stored ImportDataType.
                SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                if (A01_ids.Length > 0)
                {
                    string[] a01_arr = A01_ids.Split(',');
                    if (a01_arr.Length >= personCountPerTran)
                    {
                        string strpersons = "";
                        for (int i = 0; i < personCountPerTran; i++)
                        {
                            strpersons = strpersons + a01_arr[i].ToString() + ",";
                        }
                        strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                        AlertMessage = ImportPersonTranUpdateGB(strpersons, ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();

                            string other_strpersons = "";
                            for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                            {
                                other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                            }
                            other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                            a01_ids = other_strpersons;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }
                    }
                    else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                    {
                        AlertMessage = ImportPersonTranUpdateGB(a01_ids.ToString(), ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;//如果小于指定死的可以直接认为全部导入，如果全部导入成功，分配规则导入
                            a01_ids = "";//置空，防止错误导入
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }

                }
                else
                {
                    AlertMessage = "";
                    FlagSuccess = true;
                    this.index++;
                }
            }
            else//规则人员id规则
            {
                // Inserts of rule persons. The short batch raises index, and the following call
                // with an empty list sets FlagEnd.
                if (A01_ids_Rule.Length > 0)
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    string[] a01_arr = A01_ids_Rule.Split(',');
                    if (a01_arr.Length >= personCountPerTran)
                    {
                        string strpersons = "";
                        for (int i = 0; i < personCountPerTran; i++)
                        {
                            strpersons = strpersons + a01_arr[i].ToString() + ",";
                        }
                        strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                        AlertMessage = ImportPersonTranInsertGB(strpersons, ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();

                            string other_strpersons = "";
                            for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                            {
                                other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                            }
                            other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                            a01_ids_Rule = other_strpersons;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }
                    }
                    else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                    {
                        //规则
                        AlertMessage = ImportPersonTranInsertGB(a01_ids_Rule.ToString(), ref spo);
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;//如果小于指定死的可以直接认为全部导入
                            a01_ids_Rule = "";//置空，防止错误导入
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }

                    //规则结束之后全部导入完毕
                }
                else
                {
                    AlertMessage = "";
                    FlagSuccess = true;
                    FlagEnd = true;
                }

            }

        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="A01_ids">人员id</param>
        /// <param name="B01_ids">组织ID</param>
        /// <param name="D01_ids">机构Id</param>
        /// <param name="A01_ids_Rule">规则人员Ids</param>
        /// <param name="B01_ids_Rule">规则组织ID</param>
        /// <param name="D01_ids_Rule">规则机构ID</param>
        /// <param name="A_ids">人员表</param>
        /// <param name="B_ids">组织表</param>
        /// <param name="D_ids">机构表</param>
        /// <param name="OrganForPerson">组织Id集合（代表递归的人员）</param>
        /// <param name="Forlder">文件路径</param>
        /// <param name="systemid">业务系统Id</param>
        /// <param name="index">阶段标示</param>
        /// <param name="havegk">是否有干部</param>
        /// <param name="haveglcs">是否有工作分工</param>
        /// <param name="log">日志</param>
        public ImportEngine(string A01_ids, string B01_ids, string D01_ids, string A01_ids_Rule, string B01_ids_Rule, string D01_ids_Rule, string A_ids, string B_ids, string D_ids, string OrganForPerson, string Forlder, int systemid, int index, string havegk, string haveglcs, string havegbsf, WriteLog log, string a12_A1237)
        {

            // Follows the first constructor's two paths and also stores havegbsf and a12_A1237.
            // The difference is in the non-2000 update stage, which calls the
            // ImportPersonTranUpdateGB overload that passes a12_A1237 to ImportPerson and writes
            // no bap_op_log rows.
            string Node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            this.a01_ids = A01_ids;
            this.b01_ids = B01_ids;
            this.d01_ids = D01_ids;
            this.a01_ids_Rule = A01_ids_Rule;
            this.b01_ids_Rule = B01_ids_Rule;
            this.d01_ids_Rule = D01_ids_Rule;
            this.a_ids = A_ids;
            this.b_ids = B_ids;
            this.d_ids = D_ids;
            this.index = index;
            this.forlderPath = Forlder;
            this.systemid = systemid;
            this.organForPerson = OrganForPerson;
            this.havegk = havegk;
            this.haveglcs = haveglcs;
            this.havegbsf = havegbsf;
            this.log = log;
            this.a12_A1237 = a12_A1237;
            GetBagSource(forlderPath);
            //导入单位，机构是带单个，导入人员是批量
            if (systemid == 2000)
            {
                // The 2000 path here matches the first constructor stage for stage: units,
                // organizations, then one organization per call.
                if (index == 1)//导入单位
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                    AlertMessage = FirstUnitTran(ref spo);//生成单位语句
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }

                }
                else if (index == 2)//导入组织
                {

                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                    AlertMessage = SecondOrganTran(ref spo);//生成组织语句
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }

                }
                else if (index == 3)//导入人员
                {
                    D01_ids = this.d01_ids;//生成语句返回所有需要导入的组织Ids
                    D01_ids_Rule = this.d01_ids_Rule;//接收递归和规则的Ids
                    string pids = "";
                    if (D01_ids.Length > 0)//导入组织的时候,加上了规则判断有多少个规则组织，里面的组织Id暂时变为规则Id，用于递归该组织的人
                    {
                        if (D01_ids_Rule.Length > 0)
                        {

                            pids = D01_ids + "," + D01_ids_Rule;

                        }
                        else
                        {
                            pids = D01_ids;
                        }
                    }
                    else
                    {
                        if (D01_ids_Rule.Length > 0)
                        {
                            pids = D01_ids_Rule;
                        }
                        else
                        {
                            pids = "";
                        }
                    }
                    // Holds the whole joined list until the first organization succeeds; the
                    // remaining organizations then replace it.
                    organForPerson = pids;
                    string[] groupid = pids.Split(',');//解析当前原始D01ID和递归出来的D01ID
                    if (groupid.Length > 0)
                    {
                        string newgroupid = "";
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                        AlertMessage = ImportPersonTranFromOrgan(groupid[0].ToString(), ref spo);//导入人员
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;
                            for (int i = 1; i < groupid.Length; i++)
                            {
                                newgroupid = newgroupid + groupid[i].ToString() + ",";
                            }
                            newgroupid = CommonsMethod.GetLastSignDelete(newgroupid, ",");
                            //把除去导入的组织剩下的更新进去
                            organForPerson = newgroupid;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }
                    else
                    {
                        AlertMessage = "全部导入成功";
                        FlagEnd = true;
                    }

                }
                else//导入人员
                {
                    string pids = this.organForPerson;
                    if (pids.Trim().Length > 0)
                    {
                        string[] groupid = pids.Split(',');
                        if (groupid.Length > 0)
                        {
                            SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                            AlertMessage = ImportPersonTranFromOrgan(groupid[0].ToString(), ref spo);//导入人员
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;
                                string newgroupid = "";
                                for (int i = 1; i < groupid.Length; i++)
                                {
                                    newgroupid = newgroupid + groupid[i].ToString() + ",";
                                }
                                newgroupid = CommonsMethod.GetLastSignDelete(newgroupid, ",");
                                organForPerson = newgroupid;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else
                        {
                            AlertMessage = "全部导入成功";
                            FlagEnd = true;
                        }
                    }
                    else
                    {
                        AlertMessage = "全部导入成功";
                        FlagEnd = true;
                    }
                }

            }
            else//系统导入
            {
                // Non-2000 path: units first, then updates, then inserts.
                if (index == 1)//导入单位
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    AlertMessage = FirstUnitTranGB(ref spo);//生成单位语句
                    if (FlagSuccess)
                    {
                        this.index++;
                        spo.Send();
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }
                }
                else if (index == 2)//人员更新
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    if (A01_ids.Length > 0)
                    {
                        string[] a01_arr = A01_ids.Split(',');
                        if (a01_arr.Length >= personCountPerTran)
                        {
                            string strpersons = "";
                            for (int i = 0; i < personCountPerTran; i++)
                            {
                                strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            // This overload resolves procedures with Get_Proc(a_ids) without
                            // checking IsDoSyn.xml.
                            AlertMessage = ImportPersonTranUpdateGB(strpersons, ref spo, a12_A1237);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                a01_ids = other_strpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                        {

                            AlertMessage = ImportPersonTranUpdateGB(a01_ids.ToString(), ref spo, a12_A1237);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;//如果小于指定死的可以直接认为全部导入，如果全部导入成功，分配规则导入
                                a01_ids = "";//置空，防止错误导入
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }

                    }
                    else
                    {
                        AlertMessage = "";
                        FlagSuccess = true;
                        this.index++;
                    }
                }
                else//规则人员id规则
                {
                    if (A01_ids_Rule.Length > 0)
                    {
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                        string[] a01_arr = A01_ids_Rule.Split(',');
                        if (a01_arr.Length >= personCountPerTran)
                        {
                            string strpersons = "";
                            for (int i = 0; i < personCountPerTran; i++)
                            {
                                strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            // Inserts use the plain overload, so each inserted id gets a
                            // bap_op_log row with OP_NAME 'datamove'.
                            AlertMessage = ImportPersonTranInsertGB(strpersons, ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                a01_ids_Rule = other_strpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                        {
                            //规则
                            AlertMessage = ImportPersonTranInsertGB(a01_ids_Rule.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;//如果小于指定死的可以直接认为全部导入
                                a01_ids_Rule = "";//置空，防止错误导入
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }
                        //规则结束之后全部导入完毕
                    }
                    else
                    {
                        AlertMessage = "";
                        FlagSuccess = true;
                        FlagEnd = true;
                    }
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="A01_ids">人员id</param>
        /// <param name="B01_ids">组织ID</param>
        /// <param name="D01_ids">机构Id</param>
        /// <param name="A01_ids_Rule">规则人员Ids</param>
        /// <param name="B01_ids_Rule">规则组织ID</param>
        /// <param name="D01_ids_Rule">规则机构ID</param>
        /// <param name="A_ids">人员表</param>
        /// <param name="B_ids">组织表</param>
        /// <param name="D_ids">机构表</param>
        /// <param name="OrganForPerson">组织Id集合（代表递归的人员）</param>
        /// <param name="Forlder">文件路径</param>
        /// <param name="systemid">业务系统Id</param>
        /// <param name="index">阶段标示</param>
        /// <param name="havegk">是否有干部</param>
        /// <param name="haveglcs">是否有工作分工</param>
        /// <param name="log">日志</param>
        /// <param name="RuleHashTable">规则hash表</param>
        /// <param name="sort">各个组织sort</param>
        /// <param name="type">整个递归过程中所有组织的存储类型</param>
        public ImportEngine(string A01_ids, string B01_ids, string D01_ids, string A01_ids_Rule, string B01_ids_Rule, string D01_ids_Rule, string A_ids, string B_ids, string D_ids, string OrganForPerson, string Forlder, int systemid, int index, string havegk, string haveglcs, WriteLog log, Hashtable RuleHashTable, Hashtable sort, Hashtable type)
        {

            // Like the first constructor, but it also receives the rule, sort and type tables that
            // carry state between per-organization person steps, and it adds stage -1 for migrant
            // persons on the 2000 path. havegbsf is not assigned here.
            string Node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            this.a01_ids = A01_ids;
            this.b01_ids = B01_ids;
            this.d01_ids = D01_ids;
            this.a01_ids_Rule = A01_ids_Rule;
            this.b01_ids_Rule = B01_ids_Rule;
            this.d01_ids_Rule = D01_ids_Rule;
            this.a_ids = A_ids;
            this.b_ids = B_ids;
            this.d_ids = D_ids;
            this.index = index;
            this.forlderPath = Forlder;
            this.systemid = systemid;
            this.organForPerson = OrganForPerson;
            this.havegk = havegk;
            this.haveglcs = haveglcs;
            this.log = log;
            this.ruleHashTable = RuleHashTable;
            this.sortHashTable = sort;
            this.typeHashTable = type; GetBagSource(forlderPath);
            //导入单位，机构是带单个，导入人员是批量

            #region  星火导入
            if (systemid == 2000)
            {
                ///导入流动人口
                if (index == -1)
                {
                    // Only a bag whose source is LiuruBag imports migrants. Any other source
                    // counts as success with nothing to do and ends the import.
                    if (this.bagsource.Equals(CommonsMethod.BagSource.LiuruBag))
                    {
                        // ImportLiudongPerson reads A01.xml outside any try, so a missing or
                        // unreadable file throws out of this constructor. A false result, meaning
                        // a batch or the final Send failed, keeps FlagEnd false and zips the log.
                        bool flag = this.ImportLiudongPerson(this.forlderPath + "\\A01.xml");
                        if (flag)
                        {
                            FlagSuccess = true;
                            FlagEnd = true;
                            this.alertMessage = "全部流动党员已经导入完毕!";
                            this.flagLiudong = true;
                        }
                        else
                        {
                            FlagSuccess = false;
                            FlagEnd = false;
                            LogZipPath = ZipLog(); 
                        }
                    }
                    else
                    {
                        FlagSuccess = true;
                        FlagEnd = true;
                        this.alertMessage = "没有流动党员!";
                        this.flagLiudong = true;
                    }

                }
                // Index -1 handles only the migrant members and does not run the stages below.
                else if (index == 1)//导入单位
                {
                    // Stage 1 on the 2000 path, unchanged from the first constructor.
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                    AlertMessage = FirstUnitTran(ref spo);//生成单位语句
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }

                }
                else if (index == 2)//导入组织
                {

                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                    AlertMessage = SecondOrganTran(ref spo);//生成组织语句
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }

                }
                else if (index == 3)//导入人员
                {
                    // The parameters hide the same-named properties, so these assignments only
                    // reset the parameters to the field values.
                    D01_ids = this.d01_ids;//生成语句返回所有需要导入的组织Ids
                    D01_ids_Rule = this.d01_ids_Rule;//接收递归和规则的Ids
                    string pids = "";
                    if (D01_ids.Length > 0)//导入组织的时候,加上了规则判断有多少个规则组织，里面的组织Id暂时变为规则Id，用于递归该组织的人
                    {
                        if (D01_ids_Rule.Length > 0)
                        {

                            pids = D01_ids + "," + D01_ids_Rule;

                        }
                        else
                        {
                            pids = D01_ids;
                        }
                    }
                    else
                    {
                        if (D01_ids_Rule.Length > 0)
                        {
                            pids = D01_ids_Rule;
                        }
                        else
                        {
                            pids = "";
                        }
                    }
                    organForPerson = pids;
                    string[] groupid = pids.Split(',');//解析当前原始D01ID和递归出来的D01ID
                    if (groupid.Length > 0)
                    {
                        string newgroupid = "";
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                        // ImportPersonTranFromOrgan uses the rule, sort and type tables received
                        // by this constructor and replaces the rule and sort tables with what that
                        // organization's ImportOrgan returns.
                        AlertMessage = ImportPersonTranFromOrgan(groupid[0].ToString(), ref spo);//导入人员
                        if (FlagSuccess)
                        {
                            spo.Send();
                            this.index++;
                            for (int i = 1; i < groupid.Length; i++)
                            {
                                newgroupid = newgroupid + groupid[i].ToString() + ",";
                            }
                            newgroupid = CommonsMethod.GetLastSignDelete(newgroupid, ",");
                            //把除去导入的组织剩下的更新进去
                            organForPerson = newgroupid;
                        }
                        else
                        {
                            LogZipPath = ZipLog();
                        }

                    }
                    else
                    {
                        // In this constructor the end branches set FlagSuccess as well as FlagEnd.
                        AlertMessage = "全部导入成功";

                        FlagEnd = true;
                        FlagSuccess = true;
                    }

                }
                else//导入人员
                {
                    // Index above 3: the next organization from organForPerson, one per call,
                    // until the list is empty.
                    string pids = this.organForPerson;
                    if (pids.Trim().Length > 0)
                    {
                        string[] groupid = pids.Split(',');
                        if (groupid.Length > 0)
                        {
                            SendParaObj spo = new SendParaObj(Node_id, string.Empty, 2000);
                            AlertMessage = ImportPersonTranFromOrgan(groupid[0].ToString(), ref spo);//导入人员
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;
                                string newgroupid = "";
                                for (int i = 1; i < groupid.Length; i++)
                                {
                                    newgroupid = newgroupid + groupid[i].ToString() + ",";
                                }
                                newgroupid = CommonsMethod.GetLastSignDelete(newgroupid, ",");
                                organForPerson = newgroupid;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else
                        {
                            AlertMessage = "全部导入成功";

                            FlagEnd = true;
                            FlagSuccess = true;
                        }
                    }
                    else
                    {
                        AlertMessage = "全部导入成功";

                        FlagEnd = true;
                        FlagSuccess = true;
                    }
                }   
            }
            #endregion
            #region 市委系统
            else//系统导入
            {
                if (index == 1)//导入单位
                {
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                    AlertMessage = FirstUnitTranGB(ref spo);//生成单位语句
                    // On failure the stage stays where it is and the log is zipped.
                    if (FlagSuccess)
                    {
                        spo.Send();
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog();
                    }
                }
                else if (index == 2)//人员更新
                {

                    // Here the SendParaObj is created only when there are ids to update.
                    if (A01_ids.Length > 0)
                    {
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                        string[] a01_arr = A01_ids.Split(',');
                        if (a01_arr.Length >= personCountPerTran)
                        {
                            string strpersons = "";
                            for (int i = 0; i < personCountPerTran; i++)
                            {
                                strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            AlertMessage = ImportPersonTranUpdateGB(strpersons, ref spo);
                            // Each successful person batch sends its message to other nodes.
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                a01_ids = other_strpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                        {
                            // Short final update batch: the list is cleared and the engine moves
                            // on to inserts.
                            AlertMessage = ImportPersonTranUpdateGB(a01_ids.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;//如果小于指定死的可以直接认为全部导入，如果全部导入成功，分配规则导入
                                a01_ids = "";//置空，防止错误导入
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                    }
                    else
                    {
                        AlertMessage = "";
                        FlagSuccess = true;
                        this.index++;
                    }
                }
                else//规则人员id规则
                {
                    // Insert stage, the same as in the first constructor.
                    if (A01_ids_Rule.Length > 0)
                    {
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                        string[] a01_arr = A01_ids_Rule.Split(',');
                        if (a01_arr.Length >= personCountPerTran)
                        {
                            string strpersons = "";
                            for (int i = 0; i < personCountPerTran; i++)
                            {
                                strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            AlertMessage = ImportPersonTranInsertGB(strpersons, ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                for (int i = personCountPerTran; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                a01_ids_Rule = other_strpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPerTran)//如果剩下的数量小于写定死的，则传剩下的个数
                        {
                            //规则
                            AlertMessage = ImportPersonTranInsertGB(a01_ids_Rule.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;//如果小于指定死的可以直接认为全部导入
                                a01_ids_Rule = "";//置空，防止错误导入
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }
                        //规则结束之后全部导入完毕
                    }
                    else
                    {
                        // Empty insert list: success and end of the whole import.
                        AlertMessage = "";
                        FlagSuccess = true;
                        FlagEnd = true;
                    }
                } 
            }
            #endregion
           
        }
          

        #endregion

        #region 产生语句方法

        /// <summary>
        /// 导入星火：生成导入单位的语句
        /// </summary>
        public string FirstUnitTran(ref SendParaObj spo)
        {
            // Builds all unit SQL before any connection opens: updates first, then delete entries
            // for B01_NODE_R and S_SystemID_B01_R recorded in spo for b01_ids, then single inserts
            // for the rule ids, then GetUnitHiber's statements. The statements are executed in
            // exactly this order.
            ImportUnit unit = new ImportUnit(forlderPath, null, b_ids, b01_ids, b01_ids_Rule, log, ref spo);
            ArrayList listsql = unit.GetUnitsUpdateSql(ref spo);
            // These table entries only go into spo for the later Send; the statements executed
            // locally come from ImportUnit.
            tableSendObj t1 = new tableSendObj(b01_ids, "B01_NODE_R", EnumCommon.HandleTypes.Delete);
            spo.Addtable(t1);
            tableSendObj t2 = new tableSendObj(b01_ids, "S_SystemID_B01_R", EnumCommon.HandleTypes.Delete);
            spo.Addtable(t2);
            listsql.AddRange(unit.GetUnitsInsertSqlSingle(b01_ids_Rule,ref spo));
            log.WriteLoge("GetUnitsInsertSqlSingle执行结束");
            listsql.AddRange(unit.GetUnitHiber(ref spo));
            log.WriteLoge("GetUnitHiber执行结束");
            // With no statements the step succeeds with a count of 0 and skips the procedure
            // calls, even when b01_ids is not empty.
            if (listsql.Count > 0)
            {
                SqlConnection objConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                SqlTransaction objTransaction = null;
                #region 打日志
                log.WriteLoge("------------------------------------------------------------------------------------------");
                log.WriteLoge("开始进行SQL批量执 行:");
                #endregion
                try
                {
                    objConnection.Open();
                    // One ReadCommitted transaction covers both the statements and the per-unit
                    // procedures, so a failure anywhere rolls all of them back.
                    objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    #region 打日志
                    log.WriteLoge("共" + listsql.Count + "个sql需要执行");
                    #endregion
                    for (int i = 0; i < listsql.Count; i++)
                    {
                        #region 打日志
                        log.WriteLoge("开始执行sql:" + listsql[i].ToString());
                        #endregion
                        SqlCommand objCommand1 = new SqlCommand(listsql[i].ToString(), objConnection, objTransaction);
                        #region 打日志
                        log.WriteLoge("number:" + i.ToString());
                        #endregion
                        objCommand1.ExecuteNonQuery();
                    }
                    #region 打日志
                    log.WriteLoge("执行sql循环结束");
                    #endregion
                    //执行生成代码的过程
                    if (b01_ids.Trim().Length > 0)
                    {
                        // SYNB01_Dygl_Function runs once per unit id with TblCod 'B01' and a
                        // 450-second timeout, and the same call text is added to spo.
                        string[] b01 = b01_ids.Split(',');
                        for (int i = 0; i < b01.Length; i++)
                        {
                            SqlCommand myCommand = new SqlCommand("SYNB01_Dygl_Function", objConnection, objTransaction);
                            myCommand.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = myCommand.Parameters.Add("B00", SqlDbType.UniqueIdentifier, 32);
                            parameter.Value = new Guid(b01[i].ToString());

                            parameter = myCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                            parameter.Value = "B01";
                            myCommand.CommandTimeout = 450;
                            myCommand.ExecuteNonQuery();
                            spo.AddProcedure(" SYNB01_Dygl_Function '" + b01[i].ToString() + "','B01'");
                        }
                    }
                    if (b01_ids_Rule.Trim().Length > 0)
                    {
                        string[] b01 = b01_ids_Rule.Split(',');
                        for (int i = 0; i < b01.Length; i++)
                        {
                            SqlCommand myCommand = new SqlCommand("SYNB01_Dygl_Function", objConnection, objTransaction);
                            myCommand.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = myCommand.Parameters.Add("B00", SqlDbType.UniqueIdentifier, 32);
                            // A rule entry 'g1>g2' calls the procedure for g1, and spo records the
                            // call text for g1.
                            parameter.Value = new Guid(b01[i].ToString().Split('>')[0]);

                            parameter = myCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                            parameter.Value = "B01";
                            myCommand.CommandTimeout = 450;
                            myCommand.ExecuteNonQuery();
                            spo.AddProcedure(" SYNB01_Dygl_Function '" + b01[i].ToString().Split('>')[0] + "','B01'");
                        }
                    }
                    // FlagSuccess is set before Commit; if Commit throws, the catch sets it back
                    // to false.
                    FlagSuccess = true;
                    objTransaction.Commit();

                    // The count reported is ImportUnit.Unitcount, not the number of ids passed in.
                    return "单位导入完成，共导入单位:" + unit.Unitcount.ToString() + "个";

                }
                catch (Exception e)
                {
                    #region 打日志
                    log.WriteLoge("出现异常在" + e.Message);
                    #endregion
                   
                    // objTransaction is null only when Open or BeginTransaction failed, and then
                    // there is nothing to roll back.
                    if (objTransaction != null)
                    {
                        objTransaction.Rollback();
                        #region 打日志
                        log.WriteLoge("数据回滚：objTransaction.Rollback();");
                        #endregion 
                    }
                    FlagSuccess = false;
                    return "导入单位失败";
                }
                finally
                {
                    // The connection is closed on both outcomes; spo is left for the constructor
                    // to send or drop.
                    objConnection.Close();
                }
            }
            else
            {
                FlagSuccess = true;
                return "单位导入完成，共导入单位:0个";
            }

        }

        /// <summary>
        /// 导入星火：生成导入组织的语句
        /// </summary>
        public string SecondOrganTran(ref SendParaObj spo)
        {
            // Organization counterpart of FirstUnitTran. The inserts for rule ids come first, then
            // the updates, a D01_NODE_R delete entry in spo, and the GetOrgansHiber and
            // GetOrgansUnit_RInsertSql statements.
            ArrayList listsql = new ArrayList();
            ImportOrgan organ = new ImportOrgan(forlderPath, null, d_ids, d01_ids, d01_ids_Rule, log);
            log.WriteLoge("GetPersonFromOrgan开始");
            listsql.AddRange(organ.GetOrgansInsertSql(d01_ids_Rule, ref spo));
            log.WriteLoge("GetOrgansInsertSql执行结束");
            listsql.AddRange(organ.GetOrganUpdateSql(ref spo));
            log.WriteLoge("GetOrganUpdateSql执行结束");
            tableSendObj t1 = new tableSendObj(d01_ids, "D01_NODE_R", EnumCommon.HandleTypes.Delete);
            spo.Addtable(t1);
            listsql.AddRange(organ.GetOrgansHiber(ref spo));
            log.WriteLoge("GetOrgansHiber执行结束");
            listsql.AddRange(organ.GetOrgansUnit_RInsertSql(ref spo));
            log.WriteLoge("GetOrgansUnit_RInsertSql执行结束");
            if (listsql.Count > 0)
            {
                SqlConnection objConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                SqlTransaction objTransaction = null;
                #region 打日志
                log.WriteLoge("------------------------------------------------------------------------------------------");
                log.WriteLoge("开始进行SQL批量执行:");
                #endregion
                try
                {
                    objConnection.Open();
                    objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    for (int i = 0; i < listsql.Count; i++)
                    {
                        log.WriteLoge("开始执行sql:" + listsql[i].ToString());
                        SqlCommand objCommand1 = new SqlCommand(listsql[i].ToString(), objConnection, objTransaction);
                        log.WriteLoge("number:" + i.ToString());
                        objCommand1.ExecuteNonQuery();
                    }
                    //执行生成代码的过程
                    if (d01_ids.Trim().Length > 0)
                    {
                        // SYND01_Function runs once per organization id with TblCod 'D01', inside
                        // the same transaction, and its call text is recorded in spo.
                        string[] d01 = d01_ids.Split(',');
                        for (int i = 0; i < d01.Length; i++)
                        {
                            SqlCommand myCommand = new SqlCommand("SYND01_Function", objConnection, objTransaction);
                            myCommand.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = myCommand.Parameters.Add("D00", SqlDbType.UniqueIdentifier, 32);
                            parameter.Value = new Guid(d01[i].ToString());

                            parameter = myCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                            parameter.Value = "D01";
                            myCommand.CommandTimeout = 450;
                            myCommand.ExecuteNonQuery();
                            spo.AddProcedure(" SYND01_Function '" + d01[i].ToString() + "','D01'");
                        }
                    }
                    if (d01_ids_Rule.Trim().Length > 0)
                    {
                        string[] d01 = d01_ids_Rule.Split(',');
                        for (int i = 0; i < d01.Length; i++)
                        {
                            SqlCommand myCommand = new SqlCommand("SYND01_Function", objConnection, objTransaction);
                            myCommand.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = myCommand.Parameters.Add("D00", SqlDbType.UniqueIdentifier, 32);
                            // Rule organization entries use only the text before '>', as for
                            // units.
                            parameter.Value = new Guid(d01[i].ToString().Split('>')[0]);

                            parameter = myCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                            parameter.Value = "D01";
                            myCommand.CommandTimeout = 450;
                            myCommand.ExecuteNonQuery();
                            spo.AddProcedure(" SYND01_Function '" + d01[i].ToString().Split('>')[0] + "','D01'");
                        }
                    }
                    FlagSuccess = true;
                    objTransaction.Commit();

                    return "组织导入完成，共导入组织:" + organ.Organcount.ToString() + "个";
                }
                catch (Exception e)
                {
                    #region 打日志
                    log.WriteLoge("出现异常在" + e.Message);
                    #endregion

                    if (objTransaction != null)
                    {
                        objTransaction.Rollback();
                        log.WriteLoge("数据回滚：objTransaction.Rollback();");
                    }
                    FlagSuccess = false;
                    return "导入组织失败";
                }
                finally
                {
                    objConnection.Close();
                }
            }
            else
            {
                // No statements: success with a count of 0, and no procedures run.
                FlagSuccess = true;
                return "组织导入完成，共导入单位:0个";
            }
        }

        /// <summary>
        /// 导入星火：导入某个组织下的人员
        /// </summary>
        /// <param name="organs">组织id</param>
        public string ImportPersonTranFromOrgan(string organs, ref SendParaObj spo)
        {
            // Imports the people of one organization id. ImportOrgan produces the SQL and the
            // person ids. Two transactions then run on one connection: the first deletes and
            // rebuilds persons, runs the per-person procedure and copies photos; the second
            // re-imports the temp rows marked BJXA0198 = 3.
            ArrayList listsql = new ArrayList();
            ImportOrgan organ = new ImportOrgan(forlderPath, "", "", organs, log, ruleHashTable, sortHashTable, typeHashTable);
            organ.A_InfoIds = A_ids;
            log.WriteLoge("GetPersonFromOrgan开始");
            ArrayList alperson = organ.GetPersonFromOrgan(ref spo);
            log.WriteLoge("GetPersonFromOrgan执行结束");
            // Overwrites a01_ids_Rule through the property with everyone ImportOrgan found, so the
            // procedure and photo loops below cover this organization's people.
            A01_ids_Rule = organ.AllPersonFromOrgan;
            string organName = "未知组织";
            if (organ.OrganName.Trim().Length > 0)
            {
                organName = organ.OrganName;
            }
            // The rule and sort tables are replaced so that the engine's properties carry this
            // organization's results.
            ruleHashTable = organ.RuleHash;
            SortHashTable = organ.SortHash;
            if (alperson != null && alperson.Count != 0)
            {
                listsql.AddRange(alperson);
                log.WriteLoge("alperson执行结束");
            }
            #region 打日志
            log.WriteLoge("------------------------------------------------------------------------------------------");
            log.WriteLoge("开始进行SQL批量执行:");
            #endregion
            SqlConnection objConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            // The connection and transaction are opened before the try, so a connection failure
            // leaves the method as an exception rather than as the failure text.
            objConnection.Open();
            objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联:");
                // Removes the a01 rows listed in the session user's temp rows whose BJXA0198 is 2
                // or null, before the generated SQL runs. Rows marked 3 are left for the second
                // phase.
                SqlCommand myCommand = new SqlCommand("delete from a01 where   a00 in (select a00 from A01_DataImport_Temp where (BJXA0198 =2 or BJXA0198 is null ) and  userid =@userid) ", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", HttpContext.Current.Session["user_id"].ToString());
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联删除完毕:");
                for (int i = 0; i < listsql.Count; i++)
                {
                    log.WriteLoge("开始执行sql:" + listsql[i].ToString());
                    myCommand = new SqlCommand(listsql[i].ToString(), objConnection, objTransaction);
                    log.WriteLoge("number:" + i.ToString());
                    myCommand.CommandTimeout = 450;
                    myCommand.ExecuteNonQuery();
                }
                // Copies the saved nodeid back and drops this user's temp rows marked 2, inside
                // the first transaction.
                BackDataFromTempTable(objConnection, objTransaction);
                //执行生成代码的过程
                if (A01_ids_Rule.Trim().Length > 0)
                {
                    string[] a01 = A01_ids_Rule.Split(',');
                    for (int i = 0; i < a01.Length; i++)
                    {
                        SqlCommand procCommand = new SqlCommand("SYNA01_Function_Dygl", objConnection, objTransaction);
                        procCommand.CommandType = CommandType.StoredProcedure;
                        SqlParameter parameter = procCommand.Parameters.Add("A00", SqlDbType.UniqueIdentifier, 32);
                        // Each person id must be a GUID string, or the Guid constructor throws and
                        // the first transaction rolls back.
                        parameter.Value = new Guid(a01[i].ToString());

                        parameter = procCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                        parameter.Value = "A01";
                        procCommand.CommandTimeout = 450;
                        procCommand.ExecuteNonQuery();
                        spo.AddProcedure(" SYNA01_Function_Dygl '" + a01[i].ToString() + "','A01'");
                    }
                }
                // A false result from the photo copy is turned into an exception, so the whole
                // first transaction rolls back.
                if (!new ImportPerson(forlderPath, systemid.ToString()).PicOptions(A01_ids_Rule, log))
                {
                    throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                }
                log.WriteLoge("人员照片导入完成");
                // The first phase is committed here. A failure in the second phase rolls back only
                // the second transaction.
                objTransaction.Commit();
                objConnection.Close();

                //导入之前被删除的人员
                objConnection.Open();
                objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                // Temp rows marked 3 for this user give the a00 list that ImportPerson turns into
                // insert SQL for the second transaction.
                myCommand = new SqlCommand("select * from A01_DataImport_Temp   where BJXA0198=3 and  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", HttpContext.Current.Session["user_id"].ToString());
                SqlDataAdapter adapter = new SqlDataAdapter(myCommand);
                DataTable deletedTable = new DataTable();
                adapter.Fill(deletedTable);
                ImportPerson person = new ImportPerson(forlderPath, A_ids, "", CommonsMethod.GetDataFromDataTable(deletedTable, "a00"), log, ruleHashTable, sortHashTable, typeHashTable, true);
                ArrayList beforeDeleteSql = person.GetPersonsInsertSqlForBeforeDelete(true, ref spo);
                for (int i = 0; i < beforeDeleteSql.Count; i++)
                {
                    log.WriteLoge("开始执行sql:" + beforeDeleteSql[i].ToString());
                    myCommand = new SqlCommand(beforeDeleteSql[i].ToString(), objConnection, objTransaction);
                    log.WriteLoge("number:" + i.ToString());
                    myCommand.CommandTimeout = 450;
                    myCommand.ExecuteNonQuery();
                }
                objTransaction.Commit();
                objConnection.Close();
                FlagSuccess = true;
                // The count is ImportOrgan.Personcount for this single organization.
                return "组织:" + organName + "的人员导入完成，共导入人员:" + organ.Personcount.ToString() + "个";
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message + e.TargetSite.ToString());
                #endregion
                if (objTransaction != null)
                {
                    objTransaction.Rollback();
                    log.WriteLoge("数据回滚：objTransaction.Rollback();");
                }
                FlagSuccess = false;
                return "导入人员失败";
            }
        }

        /// <summary>
        /// 导入流动党员
        /// </summary>
        /// <param name="A01FilePath">A01数据文件路径</param>
        public bool ImportLiudongPerson(string A01FilePath)
        {
            // Imports migrant persons from one A01.xml. It selects rows with BJXA0111 = 'P4',
            // splits their A00 values into groups of at most countPerTran, imports each group in
            // its own transaction, and sends one shared SendParaObj at the end.
            int countPerTran = 100;
            DataSet ds = new DataSet();
            ds.ReadXml(A01FilePath, XmlReadMode.ReadSchema);
            DataRow[] drs = ds.Tables[0].Select("BJXA0111 = 'P4'");
            ArrayList groups = new ArrayList();
            string ids = "";
            if (drs.Length > 0)
            {
                // 80 matching rows form one group. 250 rows form groups of 100, 100 and 50 in the
                // else branch.
                if (drs.Length <= countPerTran)
                {
                    ids = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        ids = ids + drs[i]["A00"].ToString() + ",";
                    }
                    CommonsMethod.GetLastSignDelete(ref ids, ",");
                    groups.Add(ids);
                }
                else
                {
                    int count = 0;
                    string group = "";
                    for (int i = 0; i < drs.Length; i++)
                    {
                        // count reaches countPerTran - 1 on the 100th id of a group, or the loop
                        // reaches its last row; either one closes the group and starts a new one.
                        group = group == "" ? drs[i]["A00"].ToString() : group + "," + drs[i]["A00"].ToString();
                        if (count == countPerTran - 1 || i == drs.Length - 1)
                        {
                            if (group != "")
                                groups.Add(group);
                            else
                                groups = new ArrayList();
                            count = 0;
                            group = "";
                        }
                        else
                        {
                            count++;
                        }
                    }
                }
            }
            // One SendParaObj serves all groups, so entries from successful groups are sent even
            // if another group failed.
            SendParaObj spo = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(), string.Empty, 2000);
            bool result = true;
            for (int i = 0; i < groups.Count; i++)
            {
                try
                {
                    ImportPersonTranForliudong(CommonsMethod.GetArrayFromString(groups[i].ToString(), ','), drs, ref spo);
                    // A failed group does not stop the loop; it only makes the method return
                    // false.
                    if (!FlagSuccess)
                    {
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLoge("出现异常在" + ex.Message);
                    result = false;
                }
            }
            try
            {
                // Send runs once, after all groups. A throw is logged and makes the result false.
                spo.Send();
            }
            catch (Exception ex)
            {
                log.WriteLoge("出现异常在" + ex.Message);
                result = false;
            }
            // With no matching rows there are no groups, and the result is true unless Send
            // throws.
            return result;
        }

        /// <summary>
        /// 导入一批流动党员
        /// </summary>
        /// <param name="LiudongStr">流动党员id</param>
        /// <param name="drs">流动党员数据</param>
        public string ImportPersonTranForliudong(ArrayList LiudongStr, DataRow[] drs)
        {
            // Imports one group of migrant ids. ImportOrgan.PersonImport supplies the SQL, the
            // imported ids and a temp table. Temp rows keep each person's node across the a01
            // delete and reinsert, the per-person procedure runs, and photos are copied, all in
            // one transaction. This overload records nothing in a SendParaObj.
            ArrayList listsql = new ArrayList();
            ImportOrgan organ = new ImportOrgan(forlderPath, "", "", "", log, ruleHashTable, sortHashTable, typeHashTable);
            organ.A_InfoIds = A_ids;
            log.WriteLoge("GetPersonFromOrgan开始");
            ArrayList alperson = organ.PersonImport(LiudongStr, drs);
            log.WriteLoge("GetPersonFromOrgan执行结束");
            // Replaces a01_ids_Rule with the ids PersonImport reported.
            A01_ids_Rule = organ.AllPersonFromOrgan;
            DataTable tempTable = organ.TempTable;
            string organName = "未知组织";
            if (organ.OrganName.Trim().Length > 0)
            {
                organName = organ.OrganName;
            }
            ruleHashTable = organ.RuleHash;
            SortHashTable = organ.SortHash;
            if (alperson != null && alperson.Count != 0)
            {
                listsql.AddRange(alperson);
                log.WriteLoge("alperson执行结束");
            }
            #region 打日志
            log.WriteLoge("------------------------------------------------------------------------------------------");
            log.WriteLoge("开始进行SQL批量执行:");
            #endregion
            SqlConnection objConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            objConnection.Open();
            objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                // Every statement below is limited by, or tagged with, the Session user_id, which
                // must be present.
                string userId = HttpContext.Current.Session["user_id"].ToString();
                log.WriteLoge("删除临时表A01_DataImport_Temp:");
                // Clears this user's temp rows.
                SqlCommand myCommand = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                // The select returns no rows. It gives the adapter the temp table's schema, and
                // SqlCommandBuilder derives from it the commands that adapter.Update uses.
                myCommand = new SqlCommand("select * from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                SqlDataAdapter adapter = new SqlDataAdapter(myCommand);
                SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
                DataSet dsTemp = new DataSet();
                adapter.Fill(dsTemp);
                myCommand = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                // The prepared rows are merged into the empty table, and Update writes them
                // according to their row state.
                if (tempTable.Rows.Count > 0)
                {
                    dsTemp.Tables[0].Merge(tempTable);
                }
                adapter.Update(dsTemp);
                // Copies into the temp rows the node of each person's pk=1 a01_node_r row, so the
                // value survives the delete below.
                myCommand = new SqlCommand(" update A01_DataImport_Temp set A01_DataImport_Temp.nodeid = a.nodeid  from a01_node_r as a where a.a00=A01_DataImport_Temp.a00 and a.pk=1 ", objConnection, objTransaction);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联:");
                // Removes the a01 rows of every person now in this user's temp rows, before the
                // generated SQL recreates them.
                myCommand = new SqlCommand("delete from a01 where a00 in (select a00 from A01_DataImport_Temp where  userid =@userid) ", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联删除完毕:");
                for (int i = 0; i < listsql.Count; i++)
                {
                    log.WriteLoge("开始执行sql:" + listsql[i].ToString());
                    myCommand = new SqlCommand(listsql[i].ToString(), objConnection, objTransaction);
                    log.WriteLoge("number:" + i.ToString());
                    myCommand.CommandTimeout = 450;
                    myCommand.ExecuteNonQuery();
                }
                // Puts the saved node back onto each pk=1 a01_node_r row whose temp row holds a
                // non-null nodeid.
                myCommand = new SqlCommand(" update a01_node_r set a01_node_r.nodeid =a.nodeid  from A01_DataImport_Temp as a  where a.a00=a01_node_r.a00 and a01_node_r.pk=1 and a.nodeid is not null ", objConnection, objTransaction);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("再次删除临时表A01_DataImport_Temp:");
                // Leaves no temp rows for this user once the group is done.
                myCommand = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                //执行生成代码的过程
                if (A01_ids_Rule.Trim().Length > 0)
                {
                    // SYNA01_Function_Dygl runs per person id, here without recording the call in
                    // a SendParaObj.
                    string[] a01 = A01_ids_Rule.Split(',');
                    for (int i = 0; i < a01.Length; i++)
                    {
                        SqlCommand procCommand = new SqlCommand("SYNA01_Function_Dygl", objConnection, objTransaction);
                        procCommand.CommandType = CommandType.StoredProcedure;
                        SqlParameter parameter = procCommand.Parameters.Add("A00", SqlDbType.UniqueIdentifier, 32);
                        parameter.Value = new Guid(a01[i].ToString());

                        parameter = procCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                        parameter.Value = "A01";
                        procCommand.CommandTimeout = 450;
                        procCommand.ExecuteNonQuery();
                    }
                }
                // A false result from the photo copy raises an exception, so the whole group rolls
                // back.
                if (!new ImportPerson(forlderPath, systemid.ToString()).PicOptions(A01_ids_Rule, log))
                {
                    throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                }
                log.WriteLoge("人员照片导入完成");
                objTransaction.Commit();
                FlagSuccess = true;
                return "组织:" + organName + "的人员导入完成，共导入人员:" + organ.Personcount.ToString() + "个";
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message + e.TargetSite.ToString());
                #endregion
                if (objTransaction != null)
                {
                    objTransaction.Rollback();
                    log.WriteLoge("数据回滚：objTransaction.Rollback();");
                }
                FlagSuccess = false;
                return "导入人员失败";
            }
        }

        /// <summary>
        /// 导入一批流动党员(发送消息)
        /// </summary>
        /// <param name="LiudongStr">流动党员id</param>
        /// <param name="drs">流动党员数据</param>
        public string ImportPersonTranForliudong(ArrayList LiudongStr, DataRow[] drs, ref SendParaObj spo)
        {
            // The overload used by ImportLiudongPerson. It runs the same steps as the overload
            // above; in addition PersonImport receives spo, an a01_node_r Insert entry with all
            // imported ids is recorded, and the connection is closed in finally.
            ArrayList listsql = new ArrayList();
            ImportOrgan organ = new ImportOrgan(forlderPath, "", "", "", log, ruleHashTable, sortHashTable, typeHashTable);
            organ.A_InfoIds = A_ids;
            log.WriteLoge("GetPersonFromOrgan开始");
            ArrayList alperson = organ.PersonImport(LiudongStr, drs, ref spo);
            log.WriteLoge("GetPersonFromOrgan执行结束");
            A01_ids_Rule = organ.AllPersonFromOrgan;
            DataTable tempTable = organ.TempTable;
            string organName = "未知组织";
            if (organ.OrganName.Trim().Length > 0)
            {
                organName = organ.OrganName;
            }
            ruleHashTable = organ.RuleHash;
            SortHashTable = organ.SortHash;
            if (alperson != null && alperson.Count != 0)
            {
                listsql.AddRange(alperson);
                log.WriteLoge("alperson执行结束");
            }
            #region 打日志
            log.WriteLoge("------------------------------------------------------------------------------------------");
            log.WriteLoge("开始进行SQL批量执行:");
            #endregion
            SqlConnection objConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            objConnection.Open();
            objTransaction = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                string userId = HttpContext.Current.Session["user_id"].ToString();
                log.WriteLoge("删除临时表A01_DataImport_Temp:");
                SqlCommand myCommand = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                myCommand = new SqlCommand("select * from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                SqlDataAdapter adapter = new SqlDataAdapter(myCommand);
                SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
                DataSet dsTemp = new DataSet();
                adapter.Fill(dsTemp);
                myCommand = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                if (tempTable.Rows.Count > 0)
                {
                    dsTemp.Tables[0].Merge(tempTable);
                }
                adapter.Update(dsTemp);
                myCommand = new SqlCommand(" update A01_DataImport_Temp set A01_DataImport_Temp.nodeid = a.nodeid  from a01_node_r as a where a.a00=A01_DataImport_Temp.a00 and a.pk=1 ", objConnection, objTransaction);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联:");
                myCommand = new SqlCommand("delete from a01 where a00 in (select a00 from A01_DataImport_Temp where  userid =@userid) ", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("通过临时表A01_DataImport_Temp删除A01关联删除完毕:");
                for (int i = 0; i < listsql.Count; i++)
                {
                    log.WriteLoge("开始执行sql:" + listsql[i].ToString());
                    myCommand = new SqlCommand(listsql[i].ToString(), objConnection, objTransaction);
                    log.WriteLoge("number:" + i.ToString());
                    myCommand.CommandTimeout = 450;
                    myCommand.ExecuteNonQuery();
                }
                myCommand = new SqlCommand(" update a01_node_r set a01_node_r.nodeid =a.nodeid  from A01_DataImport_Temp as a  where a.a00=a01_node_r.a00 and a01_node_r.pk=1 and a.nodeid is not null ", objConnection, objTransaction);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                log.WriteLoge("再次删除临时表A01_DataImport_Temp:");
                myCommand = new SqlCommand("delete from A01_DataImport_Temp where  userid =@userid", objConnection, objTransaction);
                myCommand.Parameters.AddWithValue("@userid", userId);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
                // Records every imported person id for a01_node_r in the shared SendParaObj.
                tableSendObj t1 = new tableSendObj(A01_ids_Rule, "a01_node_r", EnumCommon.HandleTypes.Insert);
                spo.Addtable(t1);
                //执行生成代码的过程
                if (A01_ids_Rule.Trim().Length > 0)
                {
                    string[] a01 = A01_ids_Rule.Split(',');
                    for (int i = 0; i < a01.Length; i++)
                    {
                        SqlCommand procCommand = new SqlCommand("SYNA01_Function_Dygl", objConnection, objTransaction);
                        procCommand.CommandType = CommandType.StoredProcedure;
                        SqlParameter parameter = procCommand.Parameters.Add("A00", SqlDbType.UniqueIdentifier, 32);
                        parameter.Value = new Guid(a01[i].ToString());

                        parameter = procCommand.Parameters.Add("TblCod", SqlDbType.VarChar, 20);
                        parameter.Value = "A01";
                        procCommand.CommandTimeout = 450;
                        procCommand.ExecuteNonQuery();
                    }
                }
                if (!new ImportPerson(forlderPath, systemid.ToString()).PicOptions(A01_ids_Rule, log))
                {
                    throw new Exception("照片复制的时候出错，请检查照片文件夹有没有ASP.NET用户的权限");
                }
                log.WriteLoge("人员照片导入完成");
                objTransaction.Commit();
                FlagSuccess = true;
                return "组织:" + organName + "的人员导入完成，共导入人员:" + organ.Personcount.ToString() + "个";
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message + e.TargetSite.ToString());
                #endregion
                if (objTransaction != null)
                {
                    objTransaction.Rollback();
                    log.WriteLoge("数据回滚：objTransaction.Rollback();");
                }
                FlagSuccess = false;
                return "导入人员失败";
            }
            finally
            {
                objConnection.Close();
            }
        }

        /// <summary>
        /// 读取数据包的来源
        /// </summary>
        /// <param name="path">文件夹路径</param>
        private void GetBagSource(string path)
        {
            // Example: a first row whose BagSource reads 'LiuruBag' sets that enum member. Any
            // read or parse error, such as a missing file or an unknown name, falls back to
            // NomalBag. A file with no rows or without the column leaves bagsource unchanged.
            try
            {
                string fileName = "ConfigFile.xml";
                path = path + "\\" + fileName;
                DataSet ds = new DataSet();
                ds.ReadXml(path, XmlReadMode.ReadSchema);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[0].Columns.Contains("BagSource"))
                    {
                        bagsource = (CommonsMethod.BagSource)Enum.Parse(typeof(CommonsMethod.BagSource), ds.Tables[0].Rows[0]["BagSource"].ToString());
                    }
                }
            }
            catch
            {
                bagsource = CommonsMethod.BagSource.NomalBag;
            }
        }

        public string ImportPersonTranFromLiudong(ref SendParaObj spo)
        {
            return "导入人员失败";
        }

        /// <summary>
        /// 导入市委:导入单位
        /// </summary>
        /// <returns></returns>
        public string FirstUnitTranGB(ref SendParaObj spo)
        {
            // Unit step for system 1011. It builds update, insert and JB01/JB02 SQL (the last
            // chosen by havegk and haveglcs) and hands it, with the unit ids and the procedures
            // from Get_Proc(b_ids), to DataSource.ExecuteNonQueryLst; success means that no
            // exception was thrown.
            ImportUnit unit = new ImportUnit(forlderPath, null, b_ids, b01_ids, b01_ids_Rule, log,ref spo);
            ArrayList listsql = unit.GetUnitsUpdateSql(ref spo);
            listsql.AddRange(unit.GetUnitsInsertSql(ref spo));
            listsql.AddRange(unit.GetUnitsJB01JB02Sql(havegk, haveglcs,ref spo));
            try
            {
                string[] delpros = new string[] { };
                string[] procs1 = Get_Proc(b_ids);
                string[] procs2 = new string[] { };
                DataSource.ExecuteNonQueryLst(ref listsql, null, null, b01_ids, b01_ids_Rule, null, null, log, forlderPath, delpros, procs1, procs2,"1011");
                FlagSuccess = true;
                // The count comes from the ids rather than from the database. 'a,b' with '' gives
                // 'a,b,' trimmed to 'a,b', so 2; two empty lists give ',' trimmed to '', so 0.
                string id = (b01_ids + "," + B01_ids_Rule).Trim(',');
                string count;
                if (id != "")
                {
                    count = id.Split(',').Length.ToString();
                }
                else
                  count = "0";
                return "单位导入完成，共导入单位：" + count + "个";

            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion

                FlagSuccess = false;
                return "导入单位失败";
            }
        }
        public string FirstUnitTranGB()
        {
            // Variant that calls the builder methods without a SendParaObj; it is otherwise the
            // same as the overload above.
            ImportUnit unit = new ImportUnit(forlderPath, null, b_ids, b01_ids, b01_ids_Rule, log);
            ArrayList listsql = unit.GetUnitsUpdateSql();
            listsql.AddRange(unit.GetUnitsInsertSql());
            listsql.AddRange(unit.GetUnitsJB01JB02Sql(havegk, haveglcs));
            try
            {
                string[] delpros = new string[] { };
                string[] procs1 = Get_Proc(b_ids);
                string[] procs2 = new string[] { };
                DataSource.ExecuteNonQueryLst(ref listsql, null, null, b01_ids, b01_ids_Rule, null, null, log, forlderPath, delpros, procs1, procs2,"1011");
                FlagSuccess = true;
                string id = (b01_ids + "," + B01_ids_Rule).Trim(',');
                string count;
                if (id != "")
                {
                    count = id.Split(',').Length.ToString();
                }
                else
                    count = "0";
                return "单位导入完成，共导入单位：" + count + "个";

            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion

                FlagSuccess = false;
                return "导入单位失败";
            }
        }

        /// <summary>
        /// 导入市委:更新人员(批量)
        /// </summary>
        /// <param name="updatepersons">需要更新的人员id</param>
        /// <returns></returns>
        public string ImportPersonTranUpdateGB(string updatepersons, ref SendParaObj spo)
        {
            // Updates one batch of persons for system 1011 and writes one bap_op_log row per id on
            // success. Building the SQL happens before the try, so an exception there leaves the
            // method instead of returning the failure text.
            ImportPerson person = new ImportPerson(forlderPath, null, a_ids, updatepersons, null, log);
            ArrayList listsql = person.GetPersonUpdateSql(ref spo);
            listsql.AddRange(person.GetPersonJB01JB03Sql(haveglcs, havegbsf, ref spo));
            try
            {
                string [] procs1 ; 
                #region 工具生成特殊处理
                // IsDoSyn.xml switches procedure runs. If the file is present and its first cell
                // is '1' or 'true', the Get_Proc list runs. If it is present with any other value,
                // or with no rows, none run. If it is absent, the list runs.
                if (System.IO.File.Exists(forlderPath + "\\IsDoSyn.xml"))//处理由工具导出整库数据时是否需要生成代码的问题
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(forlderPath + "\\IsDoSyn.xml", XmlReadMode.ReadSchema);
                    string temp = "";
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        temp = ds.Tables[0].Rows[0][0].ToString();
                    }
                    if (temp == "1" || temp == "true")
                    {
                        procs1 = Get_Proc(a_ids);
                    }
                    else
                    {
                        procs1 = new string[] { };
                    }
                }
                else
                {
                    procs1 = Get_Proc(a_ids);//生成代码
                }
                #endregion
                DataSource.ExecuteNonQueryLst(ref listsql, updatepersons, null, null, null, null, null, log, forlderPath,
                    procs1, null, null, "1011");
                FlagSuccess = true;
                // The names are read back after execution, so they reflect the updated rows.
                string Personnames = getName(updatepersons, "A");
                //插bap_op_log
                foreach (string id in updatepersons.Split(','))
                {
                    // The log rows are written inside the same try, so an exception while logging
                    // also sets FlagSuccess to false and returns the failure text.
                    WriteBap_Op_log(id.ToString(), false);
                }
                return "更新人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion
                FlagSuccess = false;
                return "更新人员失败";
            }

        }

        public string ImportPersonTranUpdateGB(string updatepersons, ref SendParaObj spo, string a12_A1237)
        {
            // Same as the overload above, except that it sets ImportPerson.A12_A1237 first,
            // resolves procedures without the IsDoSyn.xml check, and writes no bap_op_log rows.
            ImportPerson person = new ImportPerson(forlderPath, null, a_ids, updatepersons, null, log);
            person.A12_A1237 = a12_A1237;
            ArrayList listsql = person.GetPersonUpdateSql(ref spo);
            listsql.AddRange(person.GetPersonJB01JB03Sql(haveglcs, havegbsf, ref spo));
            try
            {
                string[] procs1 = Get_Proc(a_ids);
                DataSource.ExecuteNonQueryLst(ref listsql, updatepersons, null, null, null, null, null, log, forlderPath,
                    procs1, null, null, "1011");
                FlagSuccess = true;
                string Personnames = getName(updatepersons, "A");
                return "更新人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion
                FlagSuccess = false;
                return "更新人员失败";
            }

        }
        public string ImportPersonTranUpdateGB(string updatepersons)
        {
            // Variant without a SendParaObj, with the same execution as the a12 overload but
            // without A12_A1237.
            ImportPerson person = new ImportPerson(forlderPath, null, a_ids, updatepersons, null, log);
            ArrayList listsql = person.GetPersonUpdateSql();
            listsql.AddRange(person.GetPersonJB01JB03Sql(haveglcs, havegbsf));
            try
            {
                string[] procs1 = Get_Proc(a_ids);
                DataSource.ExecuteNonQueryLst(ref listsql, updatepersons, null, null, null, null, null, log, forlderPath,
                    procs1, null, null, "1011");
                FlagSuccess = true;
                string Personnames = getName(updatepersons, "A");
                return "更新人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion
                FlagSuccess = false;
                return "更新人员失败";
            }

        }

        /// <summary>
        /// 导入市委:插入人员(批量)
        /// </summary>
        /// <param name="insertpersons">需要插入的人员id</param>
        /// <returns></returns>
        public string ImportPersonTranInsertGB(string insertpersons, ref SendParaObj spo)
        {
            // ImportPerson receives the ids as its insert list and SystemID '1011' before
            // GetPersonsInsertSql runs. Procedures are looked up through the A_ids property, which
            // returns a_ids.
            ImportPerson person = new ImportPerson(forlderPath, null, a_ids, null, insertpersons, log);
            person.SystemID = "1011";
            ArrayList listsql = person.GetPersonsInsertSql(ref spo);
            listsql.AddRange(person.GetPersonJB01JB03Sql(haveglcs, havegbsf, ref spo));
            try
            {
                string[] procs1 = Get_Proc(A_ids);
                DataSource.ExecuteNonQueryLst(ref listsql, null, insertpersons, null, null, null, null, log, forlderPath,
                    procs1, null, null, "1011");
                FlagSuccess = true;
                string Personnames = getName(insertpersons, "A");
                //插bap_op_log
                foreach (string id in insertpersons.Split(','))
                {
                    // One bap_op_log row for each inserted id, as in the update step.
                    WriteBap_Op_log(id.ToString(), false);
                }
                return "新增人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion
                FlagSuccess = false;
                return "新增人员失败";
            }
        }
        public string ImportPersonTranInsertGB(string insertpersons)
        {
            // Variant without a SendParaObj; unlike the overload above, it does not set
            // ImportPerson.SystemID and writes no log rows.
            ImportPerson person = new ImportPerson(forlderPath, null, a_ids, null, insertpersons, log);
            ArrayList listsql = person.GetPersonsInsertSql();
            listsql.AddRange(person.GetPersonJB01JB03Sql(haveglcs, havegbsf));
            try
            {
                string[] procs1 = Get_Proc(A_ids);
                DataSource.ExecuteNonQueryLst(ref listsql, null, insertpersons, null, null, null, null, log, forlderPath,
                    procs1, null, null, "1011");
                FlagSuccess = true;
                string Personnames = getName(insertpersons, "A");
                return "新增人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在" + e.Message);
                #endregion
                FlagSuccess = false;
                return "新增人员失败";
            }

        }

        /// <summary>
        /// 返回人员的姓名串或者组织的名称串,flag为'A'时处理A00,为'B'时处理B00
        /// </summary>
        /// <param name="str"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public string getName(string str, string flag)
        {
            // Quotes are doubled, then each comma becomes ',': "a,b'c" turns into "'a','b''c'" for
            // the IN list.
            str = "'" + str.Replace("'", "''").Replace(",", "','") + "'";
            string sql = "";
            // Any flag other than 'A' reads unit names from b01.
            if (flag == "A")
            {
                sql = "select A0101 from a01 where a00 in (" + str + ")";//人员
            }
            else
            {
                sql = "select B0101 from b01 where b00 in (" + str + ")"; //组织
            }
            DataTable temp= DataSource.ExecuteQuery(sql);
            string names = "";
            foreach (DataRow dr in temp.Rows)
            {
                // Names are joined with ', ' in the order the query returns them; ids without a
                // matching row add nothing.
                names = (names == "" ? dr[0].ToString() : names + ", " + dr[0].ToString());
            }
            return names;
        }

        /// <summary>
        /// 导入市委:生成代码过程
        /// </summary>
        /// <param name="A_ids">人员表名</param>
        /// <returns></returns>
        public string[] Get_Proc(string A_ids)
        {
            // Resolves the procedure names for system 1011. It reads the ordered ProduceID list,
            // then queries s_ProduceList for PName once for every table and every ProduceID and
            // merges the results. Example: tables 'T1,T2' with ProduceIDs p1 and p2 give four
            // queries in the order T1/p1, T1/p2, T2/p1, T2/p2.
            string[] alltables = A_ids.Split(',');

            DataTable temp = new DataTable();
            string sql = "select ProduceID from JB_SystemID_ProduceList_R where SystemID = 1011 order by produceid";
            try
            {
                temp = DataSource.ExecuteQuery(sql);
            }
            catch { }
            // If the ProduceID query failed, temp is still the empty DataTable, and the method
            // returns an empty array below.
            string[] offprocess = new string[temp.Rows.Count];
            if (temp != null && temp.Rows.Count > 0)
            {
                for (int i = 0; i < temp.Rows.Count; i++)
                {
                    offprocess[i] = temp.Rows[i]["ProduceID"].ToString();
                }
            }
            else
            {
                return new string[] { };
            }
            DataSet ds = new DataSet();
            // Errors inside the PName loop are swallowed, keeping whatever had been merged before
            // the failure.
            try
            {
                if (alltables.Length > 0 && offprocess.Length > 0)
                {
                    for (int i = 0; i < alltables.Length; i++)
                    {
                        for (int j = 0; j < offprocess.Length; j++)
                        {
                            string sqlProc = "select PName from s_ProduceList where ProduceID = '" + SqlEscape(offprocess[j]) + "' and TblName = '" + SqlEscape(alltables[i]) + "'";
                            ds.Merge(DataSource.ExecuteQuery(sqlProc));
                        }
                    }
                }
            }
            catch
            {
            }
            string[] result = new string[] { };
            // Only the first table of the merged DataSet is read, one name per row.
            if (ds.Tables[0].Rows.Count > 0)
            {
                result = new string[ds.Tables[0].Rows.Count];
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            result[i] = ds.Tables[0].Rows[i]["PName"].ToString();
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 将此次导入的时候的日志进行压缩，返回导入日志压缩文件的地址(写入数据库中)
        /// </summary>
        /// <returns>导入日志压缩文件的路径</returns>
        public string ZipLog()
        {
            // The array holds the current log file and a .zip path in the same folder whose name
            // is the log name with its dots removed: 'import.log' gives 'importlog.zip'. Only the
            // zip file name, without PPath, is returned.
            string[] SourceFiles = new string[2];
            SourceFiles[0] = log.PPath + log.FFileName;
            SourceFiles[1] = log.PPath + log.FFileName.Replace(".", "") + ".zip";
            CompressData cd = new CompressData();
            cd.ZipFile(SourceFiles);
            return log.FFileName.Replace(".", "") + ".zip";
        }

        /// <summary>
        /// 导入市委:插入临时表
        /// </summary>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        public void InsertTempTable(SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Refreshes temp rows from live data: first the node of each person's pk=1 a01_node_r
            // row, then BJXA0110 to BJXA0113 from a01. When s_constant holds dbtype with cvalue
            // '2', BJXA0198 is set to 2; otherwise it is copied from a01. Both statements run on
            // the caller's connection and transaction and are not limited to one user.
            ArrayList listsql = new ArrayList();
            String Sql = " update A01_DataImport_Temp set A01_DataImport_Temp.nodeid = a.nodeid  from a01_node_r as a where a.a00=A01_DataImport_Temp.a00 and a.pk=1 ";
            listsql.Add(Sql);
            Sql = " if EXISTS (select * from s_constant  where cname='dbtype' and cvalue='2')  update A01_DataImport_Temp   set A01_DataImport_Temp.BJXA0110 = a.BJXA0110,    A01_DataImport_Temp.BJXA0111 = a.BJXA0111,   A01_DataImport_Temp.BJXA0112 = a.BJXA0112,   A01_DataImport_Temp.BJXA0113 = a.BJXA0113,   A01_DataImport_Temp.BJXA0198 = 2    from a01 as a where a.a00=A01_DataImport_Temp.a00  else  update A01_DataImport_Temp   set A01_DataImport_Temp.BJXA0110 = a.BJXA0110,    A01_DataImport_Temp.BJXA0111 = a.BJXA0111,   A01_DataImport_Temp.BJXA0112 = a.BJXA0112,   A01_DataImport_Temp.BJXA0113 = a.BJXA0113,   A01_DataImport_Temp.BJXA0198 = a.BJXA0198    from a01 as a where a.a00=A01_DataImport_Temp.a00 ";
            listsql.Add(Sql);
            for (int i = 0; i < listsql.Count; i++)
            {
                SqlCommand myCommand = new SqlCommand(listsql[i].ToString(), objConnection, objTransaction);
                myCommand.CommandTimeout = 450;
                myCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 导入市委:返回数据的更新语句
        /// </summary>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        public void BackDataFromTempTable(SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Copies the saved node back onto each pk=1 a01_node_r row whose temp row holds one,
            // then removes the user's temp rows marked 2. Rows with other marks remain, which is
            // how the rows marked 3 are still there for the second phase of
            // ImportPersonTranFromOrgan.
            SqlCommand myCommand = new SqlCommand(" update a01_node_r set a01_node_r.nodeid =a.nodeid  from A01_DataImport_Temp as a  where a.a00=a01_node_r.a00 and a01_node_r.pk=1 and a.nodeid is not null ", objConnection, objTransaction);
            myCommand.CommandTimeout = 450;
            myCommand.ExecuteNonQuery();
            #region 打日志
            log.WriteLoge("再次删除临时表A01_DataImport_Temp:");
            #endregion
            myCommand = new SqlCommand("delete from A01_DataImport_Temp where BJXA0198=2 and  userid =@userid", objConnection, objTransaction);
            myCommand.Parameters.AddWithValue("@userid", HttpContext.Current.Session["user_id"].ToString());
            myCommand.CommandTimeout = 450;
            myCommand.ExecuteNonQuery();

        }
        /// <summary>
        /// 导入市委:外来人口导入
        /// </summary>
        /// <param name="fullpath">文件路径（更新人员过程中用到生成代码的xml里面有如何生成代码）</param>
        /// <param name="dt">源数据</param>
        /// <param name="A_ids">人表名</param>
        /// <param name="A01_ids">需要插入的人员ids</param>
        /// <param name="A01_ids_Rule">需要更新的人员ids</param>
        /// <param name="log">日志</param>
        /// <param name="B01_ids">groupname根据它生成人员各个字段是在哪个组织下面</param>
        /// <param name="B01_ids_Rule"></param>
        /// <param name="D01_ids"></param>
        /// <param name="D01_ids_Rule"></param>
        /// <returns></returns>
        public static bool ImportOutOfSystem(string fullpath, System.Data.DataTable dt, string A_ids, string A01_ids, string A01_ids_Rule, WriteLog log, string B01_ids, string B01_ids_Rule, string D01_ids, string D01_ids_Rule)
        {
            // Static person import for system 2000 from an already loaded DataTable. Existing a01
            // rows are split by BJXA0198, and two ImportPerson objects produce update, insert and
            // share-update SQL. Everything runs in one ExecuteNonQueryLst call with SynA01_C02 as
            // the procedure. Returns true on success, and false with a logged message on any
            // exception before the Send.
            try
            {
                ArrayList listsql = new ArrayList();
                string B01_AllList= "";
                string insert_B01_list = "";
                // An empty id list is replaced by a freshly generated GUID, so the IN clause below
                // is never empty.
                if ((A01_ids == null) || (A01_ids == ""))
                {
                    A01_ids = Guid.NewGuid().ToString();
                }
                DataTable myDataTable = new DataTable();
                if (A01_ids.Trim().Length > 0)
                {
                    // The ids are escaped and each comma becomes ',', so 'a,b' becomes ('a','b').
                    myDataTable = DataSource.ExecuteQuery("select * from a01 where a00 in ('" + SqlEscape(A01_ids).Replace(",", "','") + "')");
                }
                else
                {
                    myDataTable = DataSource.ExecuteQuery("select * from a01 where a00 in ('" + System.Guid.NewGuid() + "')");
                }
                for (int j = 0; j < myDataTable.Rows.Count; j++)
                {
                    // A BJXA0198 of '2' puts the a00 into insert_B01_list. Every other value,
                    // including empty, puts it into B01_AllList.
                    if (myDataTable.Rows[j]["bjxa0198"].ToString() == "2")
                    {
                        insert_B01_list = insert_B01_list + myDataTable.Rows[j]["a00"].ToString() + ",";
                    }
                    else
                    {
                        B01_AllList = B01_AllList + myDataTable.Rows[j]["a00"].ToString() + ",";
                    }
                }
                insert_B01_list =  CommonsMethod.GetLastSignDelete(insert_B01_list, ",");
                B01_AllList = CommonsMethod.GetLastSignDelete(B01_AllList, ",");

                // insert_B01_list goes in the fourth argument and A01_ids_Rule in the fifth, the
                // slots that ImportPersonTranUpdateGB and ImportPersonTranInsertGB use for ids to
                // update and ids to insert.
                ImportPerson person = new ImportPerson(fullpath, dt, A_ids, insert_B01_list, A01_ids_Rule, log); person.SystemID = "2000";
                SendParaObj spo = new SendParaObj(HttpContext.Current.Session["NODE_ID"].ToString(), string.Empty, 2000);
                listsql.AddRange(person.GetPersonUpdateSql(ref spo));
                listsql.AddRange(person.GetPersonsInsertSql(ref spo));

                // The second ImportPerson receives the remaining a00 values with no insert list
                // and adds only GetPersonUpdateSqlForShare statements.
                person = new ImportPerson(fullpath, dt, A_ids, B01_AllList, "", log);//只导入怕断档的党员
                listsql.AddRange(person.GetPersonUpdateSqlForShare(ref spo));

                string[] procs1 = new string[] { "SynA01_C02" };
                string[] procs2 = new string[] { };
                string[] procs3 = new string[] { };
                DataSource.ExecuteNonQueryLst(ref listsql, insert_B01_list, A01_ids_Rule, B01_ids, B01_ids_Rule, D01_ids, D01_ids_Rule, log, fullpath,
                    procs1, procs2, procs3, "2000");
                try
                {
                    // A failed Send is only logged; the data is already written, and true is still
                    // returned.
                    spo.Send();
                }
                catch (Exception ex)
                {
                    log.WriteLoge("ZIS发送错误");
                }
                log.WriteLoge("外包导入成功!");
                return true;
            }
            catch (Exception e)
            {
                #region 打日志
                log.WriteLoge("出现异常在:" + e.Message.ToString());
                #endregion
                return false;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles every single quote for values placed between quotes in built SQL; null stays
            // null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion



        #region 导入Excel变量

        #region Key索引

        /// <summary>
        /// Exposed as a property only; the Excel constructor takes its own isfromExcel argument
        /// instead.
        /// </summary>
        private bool _isFromExcel = false;
        /// <summary>
        /// 是否来自Excel
        /// </summary>
        public bool IsFromExcel
        {
            get { return _isFromExcel; }
            set { _isFromExcel = value; }
        }

        /// <summary>
        /// When it equals '1', the Excel update and insert steps append
        /// ImportPerson.DealHBLinXuanInfo statements for the batch.
        /// </summary>
        private string _isHouBeiLinXuan = "";
        /// <summary>
        /// 此处只针对厅级干部导入的时候使的
        /// "0":不是
        /// "1":是
        /// </summary>
        public string IsHouBeiLinXuan
        {
            get { return _isHouBeiLinXuan; }
            set { _isHouBeiLinXuan = value; }
        }

        /// <summary>
        /// After each successful Excel batch it holds every id of that batch, including ids skipped
        /// as attached.
        /// </summary>
        private string _successKey = "";
        /// <summary>
        /// 只用于写发送表的时候使的
        /// </summary>
        public string SuccessKey
        {
            get { return _successKey; }
            set { _successKey = value; }
        }
        #endregion

        #region 导入Excel构造函数
        //导入Excel构造函数
        public ImportEngine(bool isfromExcel,string A01_ids,string A01_ids_Rule,string A_ids,
            string Forlder, int systemid, int index,  string haveglcs, string havegbsf,
            WriteLog log, string isHouBeiLinXuan, string A01_attachids,int personCountPer)
        {
            // Excel import of persons in three stages: build the rule templates, update persons,
            // insert persons. Each batch holds personCountPer ids, and ids found in A01_attachids
            // are left out of the SQL. It reads no ConfigFile.xml and sets no unit or organization
            // lists. With isfromExcel false no stage runs.
            string Node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            this.a01_ids = A01_ids;
            this.a01_ids_Rule = A01_ids_Rule;
            this.a_ids = A_ids;
            this.index = index;
            this.forlderPath = Forlder;
            this.systemid = systemid;
            this.log = log;
            this.havegbsf = havegbsf;
            this.haveglcs = haveglcs;
            this.IsHouBeiLinXuan = isHouBeiLinXuan;
            // The Excel data set is taken from Session under DsFromExcel and handed to every
            // batch; a missing entry gives null.
            DataSet DsFromExcel = (DataSet)HttpContext.Current.Session["DsFromExcel"];
            if (isfromExcel)
            {
                if (index == 1)//先得到SQL语句模板
                {
                    log.WriteLoge("得到SQL语句模板开始");
                    this.alertMessage = GetSQLTemplate4Excel(A_ids);
                    // GetSQLTemplate4Excel returns '' on success and the exception message on
                    // failure, so an empty message means the rule templates are in Session.
                    this.FlagSuccess = (alertMessage == "" ? true : false);
                    if (FlagSuccess)
                    {
                        this.index++;
                    }
                    else
                    {
                        LogZipPath = ZipLog(); ;
                    }
                    log.WriteLoge("得到SQL语句模板结束");
                }
                else if (index == 2)//导入数据,更新
                {
                    // The update stage tags its SendParaObj with this engine's systemid, while the
                    // insert stage uses 1011.
                    SendParaObj spo = new SendParaObj(Node_id, string.Empty, systemid);
                    if (a01_ids.Length > 0)
                    {
                        string[] a01_arr = this.a01_ids.Split(',');

                        // Example with personCountPer 2, list 'p1,p2,p3' and A01_attachids 'p2':
                        // the first call updates p1, sets SuccessKey to 'p1,p2' and leaves 'p3';
                        // the second call takes the short branch, updates p3 and advances. With
                        // personCountPer 0 nothing is taken and the whole list carries over.
                        if (a01_arr.Length >= personCountPer)
                        {
                            string strpersons = "";
                            string allpersons = "";
                            for (int i = 0; i < personCountPer; i++)
                            {
                                // An id counts as attached when its text occurs anywhere inside
                                // A01_attachids; this is a plain substring search.
                                if (A01_attachids.IndexOf(a01_arr[i].ToString()) < 0)
                                    strpersons = strpersons + a01_arr[i].ToString() + ",";
                                allpersons = allpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            allpersons = CommonsMethod.GetLastSignDelete(allpersons, ",");
                            this.alertMessage = ImportPersonTranUpdateGB4Excel(DsFromExcel, strpersons, allpersons, ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                for (int i = personCountPer; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                this.a01_ids = other_strpersons;
                                this.SuccessKey = allpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPer)//如果剩下的数量小于写定死的，则传剩下的个数,此处属于更新
                        {
                            string strpersons = "";
                            for (int i = 0; i < a01_arr.Length; i++)
                            {
                                if (A01_attachids.IndexOf(a01_arr[i].ToString()) < 0)
                                    strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            // In the short branch allpersons is the whole remaining list, so
                            // SuccessKey and the name lookup cover every remaining id.
                            this.alertMessage = ImportPersonTranUpdateGB4Excel(DsFromExcel, strpersons, this.a01_ids.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                this.index++;
                                this.SuccessKey = this.a01_ids.ToString();
                                this.a01_ids = "";//置空，防止错误导入

                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }
                    }
                    else
                    {
                        AlertMessage = "";
                        FlagSuccess = true;
                        this.index++;
                    }
                }
                else  //规则人员id规则 插入
                {
                    // Insert stage: the same batching over a01_ids_Rule, through
                    // ImportPersonTranInsertGB4Excel.
                    if (a01_ids_Rule.Length > 0)
                    {
                        SendParaObj spo = new SendParaObj(Node_id, string.Empty, 1011);
                        string[] a01_arr = this.a01_ids_Rule.Split(',');
                        if (a01_arr.Length >= personCountPer)
                        {
                            string strpersons = "";
                            string allpersons = "";
                            for (int i = 0; i < personCountPer; i++)
                            {
                                if (A01_attachids.IndexOf(a01_arr[i].ToString()) < 0)
                                    strpersons = strpersons + a01_arr[i].ToString() + ",";
                                allpersons = allpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            allpersons = CommonsMethod.GetLastSignDelete(allpersons, ",");
                            this.alertMessage = ImportPersonTranInsertGB4Excel(DsFromExcel, strpersons, allpersons, ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                string other_strpersons = "";
                                for (int i = personCountPer; i < a01_arr.Length; i++)//把传进去的几个删除
                                {
                                    other_strpersons = other_strpersons + a01_arr[i].ToString() + ",";
                                }
                                other_strpersons = CommonsMethod.GetLastSignDelete(other_strpersons, ",");
                                this.a01_ids_Rule = other_strpersons;
                                this.SuccessKey = allpersons;
                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }
                        }
                        else if (a01_arr.Length < personCountPer)//如果剩下的数量小于写定死的，则传剩下的个数
                        {
                            string strpersons = "";
                            for (int i = 0; i < a01_arr.Length; i++)
                            {
                                if (A01_attachids.IndexOf(a01_arr[i].ToString()) < 0)
                                    strpersons = strpersons + a01_arr[i].ToString() + ",";
                            }
                            strpersons = CommonsMethod.GetLastSignDelete(strpersons, ",");
                            this.alertMessage = ImportPersonTranInsertGB4Excel(DsFromExcel, strpersons, this.a01_ids_Rule.ToString(), ref spo);
                            if (FlagSuccess)
                            {
                                spo.Send();
                                // index passes 3 here, and the next call, finding an empty rule
                                // list, sets FlagEnd.
                                this.index++;
                                this.SuccessKey = this.a01_ids_Rule.ToString();
                                this.a01_ids_Rule = "";//置空，防止错误导入

                            }
                            else
                            {
                                LogZipPath = ZipLog();
                            }

                        }

                        //规则结束之后全部导入完毕
                    }
                    else
                    {
                        AlertMessage = "";
                        FlagSuccess = true;
                        FlagEnd = true;
                    }
                }
            }
            // When the insert list is exhausted the log is zipped even on success, so LogZipPath
            // is also set at the normal end of an Excel import.
            if (FlagEnd)
            {
                LogZipPath = ZipLog();
            }
        }

        //加载Excel导入的模板(不直接更新数据库，把模板存到session里)
        public string GetSQLTemplate4Excel(string tables)
        {
            // Builds one ImportNewRule per table name and keeps them in a Hashtable stored in
            // Session as htSQLRule. Returns '' on success or the exception message, which the
            // Excel constructor treats as failure.
            string result = "";
            try
            {
                #region 开始读取规则模板

                string[] arrTable = tables.Split(',');
                System.Collections.Hashtable htSQLRule = new System.Collections.Hashtable();

                for (int i = 0; i < arrTable.Length; i++)
                {
                    string tableName = arrTable[i];

                    System.Data.DataTable dtRule = new System.Data.DataTable();
                    // ImportRule receives an empty DataTable and the table name, and the RuleTable
                    // it exposes is wrapped by ImportNewRule.
                    ImportRule importRuleObj = new ImportRule(dtRule, tableName);
                    ImportNewRule newImportRuleObj = new ImportNewRule(importRuleObj.RuleTable, tableName);
                    // Hashtable.Add throws on a repeated table name such as 'A01,A01', which fails
                    // the whole step with that exception's message.
                    htSQLRule.Add(tableName, newImportRuleObj);
                }
                //将DataSet放进session里
                System.Web.HttpContext.Current.Session.Remove("htSQLRule");
                // The Session entry is replaced only after every table succeeded, so a failure
                // leaves any earlier htSQLRule untouched.
                System.Web.HttpContext.Current.Session["htSQLRule"] = htSQLRule;

                #endregion
            }
            catch (Exception e)
            {
                result = e.Message;
            }
            return result;
        }

        //Excel导入更新人员
        public string ImportPersonTranUpdateGB4Excel(DataSet dsFormExcel, string updatepersons, string allpersons, ref SendParaObj spo)
        {
            // Builds update SQL from the Excel data for the non-attached ids and, when
            // IsHouBeiLinXuan is '1', DealHBLinXuanInfo statements for the whole batch, then the
            // JB01/JB03 statements. All of it runs through ExecuteNonQueryLst with the engine's
            // system id and the extra true argument.
            ImportPerson person = new ImportPerson(forlderPath, null, this.a_ids, updatepersons, null, log);
            person.SystemID = systemid.ToString();
            person.IsHouBeiLinXuanPerson = IsHouBeiLinXuan;
            ArrayList listsql = person.GetPersonUpdateSql4Excel(dsFormExcel, ref spo);
            //追加SQL语句
            if (IsHouBeiLinXuan == "1")
            {
                listsql.AddRange(person.DealHBLinXuanInfo(allpersons, updatepersons));
            }

            listsql.AddRange(person.GetPersonJB01JB03Sql4Excel(dsFormExcel, havegbsf, haveglcs, ref spo));
            try
            {
                // Procedure names come from the two-argument Get_Proc, looked up for this engine's
                // systemid instead of 1011.
                string[] procs1 = Get_Proc(a_ids, this.systemid.ToString());
                DataSource.ExecuteNonQueryLst(ref listsql, updatepersons, null, null, null, null, null, log, forlderPath,
                    procs1, null, null, person.SystemID, true);
                this.FlagSuccess = true;
                // Names are read for allpersons, so ids skipped as attached appear in the success
                // message too.
                string Personnames = getName(allpersons, "A");
                return "更新人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                log.WriteLoge("出现异常在" + e.Message);
                this.FlagSuccess = false;
                return "更新人员失败";
            }

        }

        //Excel导入插入人员
        public string ImportPersonTranInsertGB4Excel(DataSet dsFormExcel, string insertpersons, string allpersons, ref SendParaObj spo)
        {
            // Insert counterpart of the update step, with ImportPerson given the ids as its insert
            // list. The success message names only insertpersons, so attached ids are not listed.
            ImportPerson person = new ImportPerson(forlderPath, null, a_ids, null, insertpersons, log);
            person.SystemID = systemid.ToString();
            person.IsHouBeiLinXuanPerson = IsHouBeiLinXuan;
            ArrayList listsql = person.GetPersonsInsertSql4Excel(dsFormExcel, ref spo);
            //追加SQL语句
            if (IsHouBeiLinXuan == "1")
            {
                listsql.AddRange(person.DealHBLinXuanInfo(allpersons, insertpersons));
            }
            listsql.AddRange(person.GetPersonJB01JB03Sql4Excel(dsFormExcel, havegbsf, haveglcs, ref spo));

            try
            {
                string[] procs1 = Get_Proc(A_ids, this.systemid.ToString());
                DataSource.ExecuteNonQueryLst(ref listsql, null, insertpersons, null, null, null, null, log, forlderPath,
                    procs1, null, null, person.SystemID, true);

                this.FlagSuccess = true;
                string Personnames = getName(insertpersons, "A");
                return "新增人员成功: " + Personnames;
            }
            catch (Exception e)
            {
                log.WriteLoge("出现异常在" + e.Message);
                this.FlagSuccess = false;
                return "新增人员失败";
            }
        }


        //导入Excel的生成代码过程
        public string[] Get_Proc(string A_ids,string SystemID)
        {
            // Same lookup as Get_Proc(string), but for the given system id, which is escaped and
            // quoted as a string literal.
            string[] alltables = A_ids.Split(',');


            System.Data.DataTable temp = new System.Data.DataTable();
            string sql = "select ProduceID from JB_SystemID_ProduceList_R where SystemID = '" + SqlEscape(SystemID) + "' order by produceid";
            try
            {
                temp = DataSource.ExecuteQuery(sql);
            }
            catch { }
            string[] offprocess = new string[temp.Rows.Count];
            if (temp != null && temp.Rows.Count > 0)
            {
                for (int i = 0; i < temp.Rows.Count; i++)
                {
                    offprocess[i] = temp.Rows[i]["ProduceID"].ToString();
                }
            }
            else
            {
                return new string[] { };
            }
            DataSet ds = new DataSet();
            try
            {
                if (alltables.Length > 0 && offprocess.Length > 0)
                {
                    for (int i = 0; i < alltables.Length; i++)
                    {
                        for (int j = 0; j < offprocess.Length; j++)
                        {
                            string sqlProc = "select PName from s_ProduceList where ProduceID = '" + SqlEscape(offprocess[j]) + "' and TblName = '" + SqlEscape(alltables[i]) + "'";
                            ds.Merge(DataSource.ExecuteQuery(sqlProc));
                        }
                    }
                }
            }
            catch
            {
            }
            string[] result = new string[] { };
            if (ds.Tables[0].Rows.Count > 0)
            {
                result = new string[ds.Tables[0].Rows.Count];
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            result[i] = ds.Tables[0].Rows[i]["PName"].ToString();
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region Excel导入批量记录更改日志

        //批量记录更改日志
        private void WriteBap_Op_log(string a00, bool isdw)
        {
            //获得用户ip
            HttpRequest Request = System.Web.HttpContext.Current.Request;
            // Client address: the X-Forwarded-For header if present, else REMOTE_ADDR, else
            // UserHostAddress.
            string ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
                ip = Request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(ip))
                ip = Request.UserHostAddress;

            //节点，用户，系统
            string Node_id = System.Web.HttpContext.Current.Session["NODE_ID"] == null ? "" :
                System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            // Missing Session values become empty strings, so the row is still written.
            string user_id = System.Web.HttpContext.Current.Session["USER_ID"] == null ? "" :
                System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string system_id = System.Web.HttpContext.Current.Session["SYSTEM_ID"] == null ? "" :
                System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString();
            string user_name = System.Web.HttpContext.Current.Session["USER_NAME"] == null ? "" :
                System.Web.HttpContext.Current.Session["USER_NAME"].ToString();

            // isdw chooses the logged table: true gives b01, false gives a01.
            string op_table = isdw ? "b01" : "a01";

            //表名
            string op_class = "";
            // OP_NAME comes from ImportDataType, with 'datamove' when it is null or empty.
            if (ImportDataType == null || ImportDataType == "")
                op_class = "datamove";
            else
                op_class = ImportDataType;

            // Placeholder mapping: {0} the person id as OP_PK_VALUE, {1} and {2} the user id and
            // name, {3} the log file path as OP_OLD, {4} OP_NEW, {5} the IP, {6} node, {7} system,
            // {8} OP_DIFF, {9} OP_TABLE, {10} OP_NAME.
            string sql = "insert into bap_op_log(LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,OP_USER_ID,OP_USER_NAME,OP_OLD,OP_NEW,OP_CLASS,USERIP,nodeid,systemid,OP_DIFF) \r\nselect newid(), GETDATE(), 'database', '{10}', 'data', '{9}','{0}', '{1}', '{2}', '{3}','{4}', 'SolraDex.DataMove','{5}','{6}','{7}','{8}';";
            // Every value taken from Session, the request or the arguments goes through SqlEscape
            // before being placed between quotes; OP_NEW and OP_DIFF are written as empty strings.
            sql = string.Format(sql,
                SqlEscape(a00), SqlEscape(user_id), SqlEscape(user_name), SqlEscape(Log.PPath + Log.FFileName),
                "",
                SqlEscape(ip), SqlEscape(Node_id), SqlEscape(system_id),
                "", op_table, SqlEscape(op_class));
            // A separate call for each person id, made after ExecuteNonQueryLst has already
            // returned.
            DataSource.ExecuteNonQuery(sql);
        }
        #endregion

        #endregion
    }
}
