/*
 * Prepares an unpacked cadre data package for import and then starts the import. The package lives
 * in a per-session folder under the DataImport area. Execute reads the posted selections and
 * rewrites the package's XML files: it renumbers person IDs, fills the person and unit agent
 * tables, and adds supplementary travel records. It then passes the folder and the selections to
 * ImportEngine and copies the engine's state into the template context. Every helper builds the
 * same base path from Constant.AppPath, reads one XML file with its schema, edits rows in
 * Tables[0] and writes the file back with the schema.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action; 
using SolraDex.ezWeb.Controller; 
using System.Data;
using System.IO;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using NVelocity.Context;
using SolraDex.DataMove.Data;

namespace SolraDex.GBDataMove.Web.ImportData {
    /// <summary>
    /// The controller calls Execute for each submission. Execute fills the instance fields below,
    /// and ganbudanweichuli reads B01_ids_status only after Execute has set it.
    /// </summary>
    class ImportDataAction : SolraDex.ezWeb.Controller.Action {
        /// <summary>
        /// Collects user-facing message text separated by &lt;br /&gt;. It is appended to only when
        /// the session folder name is empty.
        /// </summary>
        private string Mag = "";
        /// <summary>
        /// Set to true when Execute receives a non-empty BJJA23_info. While true, Update_A01_aAgent
        /// adds category code 06 to every matched person.
        /// </summary>
        private bool isHouBei = false;
        WriteLog log =new WriteLog("数据导入");
        //忽略的
        String B01_ids_Rule;//需要重建替换、不需要替换的单位 如：a=A0011;c=A0041
        /// <summary>
        /// These fields hold the raw posted values, with any New_ and Local_ prefixes still
        /// present, unlike the locals of the same names inside Execute.
        /// </summary>
        String B01_ids;//需要重建替换的单位 如;a,c
        /// <summary>
        /// A comma-separated list of entries, each made of colon-separated fields. ganbudanweichuli
        /// turns each entry into one row of its six-column table.
        /// </summary>
        string B01_ids_status;

        public bool IsHouBei
        {
            get { return isHouBei; }
            set { isHouBei = value; }
        }
        /// <summary>
        /// Every parameter that is read through Replace, and the session values FilePathname and
        /// NODE_ID, must be present, because calling a method on a null value throws before any
        /// file is touched. The steps run in a fixed order, since each one reads files that the
        /// earlier steps rewrote.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {

            /*************************以下是取得的从页面传送过来的参数******************/
            String datarule = request["datarule"];//数据校验的参数
            // The page prefixes IDs with New_ or Local_, and these Replace calls remove them. For
            // example, "New_a=A0011;Local_c=A0041" becomes "a=A0011;c=A0041".
            String A01_ids_Rule = request["A01_ids_Rule"].Replace("New_", "").Replace("Local_", "");//需要重建替换、不需要替换的单位 如：a=A0011;c=A0041
            String B01_ids_Rule = request["B01_ids_Rule"].Replace("New_", "").Replace("Local_", "");//需要重建替换、不需要替换的单位 如：a=A0011;c=A0041
            String D01_ids_Rule = request["D01_ids_Rule"].Replace("New_", "").Replace("Local_", "");//需要重建替换、不需要替换的单位 如：a=A0011;c=A0041
            String A01_ids = request["A01_ids"].Replace("New_", "").Replace("Local_", "");//需要重建替换的人员 如;a,c,
            String B01_ids = request["B01_ids"].Replace("New_", "").Replace("Local_", "");//需要重建替换的单位 如;a,c
            String D01_ids = request["D01_ids"].Replace("New_", "").Replace("Local_", "");//岗位重建，暂时保留，还不知道是干什么用的
            String A_ids = request["A_ids"].Replace("New_", "").Replace("Local_", "");//人员要拷贝过去的字段：HXDAC:WBHXD0245B,HXDAC:WBHXD0043,
            String B_ids = request["B_ids"].Replace("New_", "").Replace("Local_", "");//单位要拷贝过去的字段：XXXXXXXXXX
            String D_ids = request["D_ids"].Replace("New_", "").Replace("Local_", "");//岗位暂时先保留
            String Forlder = HttpContext.Current.Session["FilePathname"].ToString(); //临时文件夹名称
            String dwdm = request["danweiStr"];//记录人员id以及所属单位对应关系，用于自动处理单位没有补录的问题。
            String BY_A00_roBstr = request["bjxa0112Str"];//记录人员id以及补录的单位号对应关系。
            String FlagOfLocalSystem = request["FlagOfLocalSystem"];//是否属于外来系统
            
            string havegk = request["ishavegk"];
            string haveglcs = request["ishaveglcs"];
            string havegbsf = request["ishavegbsf"];
            // The value is compared case-insensitively with "cjgb" and "allgb" below. Any other
            // value skips both renumbering passes.
            string E_typeclass = request["E_typeclass"] ?? "";//这个是区分是干部出国的还是干部调整数据导入的。
            string infos = request["BJJA23_info"] ?? "";//补录的出国干部信息crc
            string gbsf = request["gbsf"] ?? "";//人员类别为带“补录”的需要补录的信息：A00,类别，处室
            string ImportDataType = request["ImportDataType"] ?? "";
            // The flag must be set before Update_A01_aAgent runs, because that method reads
            // IsHouBei while it builds the category codes.
            if (infos != "")
            {
                IsHouBei = true;
            }
          
            //人员单位
            this.B01_ids_Rule = request["B01_ids_Rule"];//管理不需要的单位就写  c,u  两个
            this.B01_ids = request["B01_ids"];
            B01_ids_status = request["B01_ids_status"];
            log.SetFileName("干部数据导入");
            log.WriteLoge("USER_ID:" + HttpContext.Current.Session["USER_ID"]??"");
            log.WriteLoge("USER_NAME:" + HttpContext.Current.Session["USER_NAME"]??"");
            log.WriteLoge("接受参数（数据校验规则）:datarule=" + datarule);
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids=" + A01_ids);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids=" + B01_ids);
            log.WriteLoge("接受参数（需要覆盖的人员）:A01_ids_Rule=" + A01_ids_Rule);
            log.WriteLoge("接受参数（需要覆盖的单位）:B01_ids_Rule=" + B01_ids_Rule);
            log.WriteLoge("接受参数（人员信息项）:A_ids=" + A_ids);
            log.WriteLoge("接受参数（单位信息项）:B_ids=" + B_ids);
            log.WriteLoge("接受参数（压缩包名字）:Forlder=" + Forlder);
            log.WriteLoge("接受参数（人员的补录or单位的补录）:bjxa0112Str=" + BY_A00_roBstr);
            log.WriteLoge("接受参数（是否为外来系统的数据，从来判断是否需要进行补充数据的操作）:bjxa0112Str=" + BY_A00_roBstr);
            log.WriteLoge("接受参数(单位补录信息):dwstr=" + dwdm);
            // 处理压缩包名字中的 "/"------------------------
            Forlder = Forlder.Replace("/", "\\");
            String path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // The folder name is appended with no separator, because the base path already ends in
            // a backslash. When the name is empty, the path stays at the base folder and the
            // message is recorded, but processing still continues.
            if (Forlder != null && Forlder != "") {
                path = path + Forlder;
            }
            if (Forlder == "" || Forlder == null) {
                Mag += "没有找到压缩文件<br />";
                log.WriteLoge("异常：没有找到压缩文件");

            }
            //更新人员文件中的单位字段
            DataSet aa = GetATbl(Forlder, "A01_node_history.xml");
            // The cjgb pass renumbers people in the database. For each package row whose A00
            // differs from A00_History, the old ID is renamed to the new one if a01 still holds
            // it. Example: A00=X2 and A00_History=X1. ExistsA00(X1, X2) is true while a01 has X1,
            // and UpdateOldA00 then renames X1 to X2 unless X2 already exists.
            if (E_typeclass.ToLower()=="cjgb")
            {
                if (aa != null)
                {
                    if (aa.Tables.Count>0)
                    {
                        for (int k = 0; k < aa.Tables[0].Rows.Count;k++)
                        {
                            // Concatenating with "" turns DBNull into an empty string, so missing
                            // values compare as equal empties instead of throwing.
                            if (aa.Tables[0].Rows[k]["A00"] + "" != aa.Tables[0].Rows[k]["A00_History"] + "")
                            {
                              bool existsFlag=  ExistsA00(aa.Tables[0].Rows[k]["A00_History"] + "", aa.Tables[0].Rows[k]["A00"] + "");
                               if (existsFlag)
                               {
                                   UpdateOldA00(aa.Tables[0].Rows[k]["A00_History"] + "", aa.Tables[0].Rows[k]["A00"] + "");
                               }
                            }
                        }
                    }
                }
            }
            // The allgb pass renumbers the package files instead. For each person in A01.xml, the
            // database history is searched for rows that record this A00 as a historical ID. The
            // files named in A_ids are then rewritten so that the old ID becomes the current one.
            if (E_typeclass.ToLower() == "allgb")
            {
                DataSet A01 = GetATbl(Forlder,"A01.xml");
                if (A01 != null)
                {
                    if (A01.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < A01.Tables[0].Rows.Count; i++) // a00循环
                        {
                            // This runs one database query per person in A01.xml.
                            DataTable A01_Node = GetA01_Node_History(A01.Tables[0].Rows[i]["A00"] + "");
                            if (A01_Node != null)
                            {
                                if (A01_Node.Rows.Count > 0)
                                {
                                    string tempStr = A_ids;
                                    // A01_Agent is added so that its 编码 column is renamed as well,
                                    // because UpdateAllA00 falls back to that column when a file
                                    // has no A00. The Contains check keeps it from being listed
                                    // twice.
                                    if (!A_ids.Contains("A01_Agent"))
                                    {
                                        tempStr += ",A01_Agent";//加入补录的基本情况表
                                    }
                                    // Only the first history row is used, and its A00 becomes the
                                    // replacement ID.
                                    UpdateAllA00(Forlder, tempStr, A01_Node.Rows[0]["A00_History"] + "", A01_Node.Rows[0]["A00"] + "");
                                }
                            }
                        }
                    }
                }

            }
            //获取系统登陆者当前所在节点
            String node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            //校验人员的单位在补录登记表中的补录单位的主要任职单位必填项是否都已经补录。
            Update_B01_Agent(dwdm, Forlder); //## 单位补录处理 先更新B01_Agent.xml里的信息;
            CheckAgent ca = new CheckAgent(path,node_id);
            ca.ToXML();//自动处理单位
             
            // 处理人员XML中A01.Agent的信息
            string context = D01_ids + D01_ids_Rule;
            // The person agent updates, and the second CheckAgent pass, run only when no D01 IDs
            // and no D01 rule were posted. A non-empty gbsf takes precedence over bjxa0112Str.
            if (context.Trim().Length == 0)
            {
                if (gbsf != "")
                {
                    Update_A01_aAgentWithSF(gbsf, Forlder, log);
                }
                else
                {
                    Update_A01_aAgent(BY_A00_roBstr, Forlder);
                }
               // A second CheckAgent is created on the same folder after A01_Agent.xml has been
               // rewritten.
               CheckAgent ca1 = new CheckAgent(path, node_id);
                 ca1.ToXML();
            }
            //保存基础信息表，信函类人员的
            if (infos != "")
            {
                // The IDs and rule strings are joined with a comma only when both are non-empty.
                // For example, "a,c" and "b=A0117" give "a,c,b=A0117", and "a,c" with an empty
                // rule stays "a,c". Update_BJJA23_XML pairs each comma-separated item, by
                // position, with the ';'-separated records in infos.
                string aInfos = "";
                if (A01_ids != "" && A01_ids_Rule != "")
                {
                    aInfos = A01_ids + ","+A01_ids_Rule;
                }
                else 
                {
                    aInfos = A01_ids + A01_ids_Rule;
                }
                Update_BJJA23_XML(aInfos, infos, Forlder);
            }
           
            // The engine receives the stripped selections and the package folder. Its properties
            // are copied into the template context below, and the three D keys are always set to
            // null, whatever D01 input was posted.
            ImportEngine e = new ImportEngine(ImportDataType, A01_ids, B01_ids, null, A01_ids_Rule, B01_ids_Rule, D01_ids_Rule, A_ids, B_ids, D_ids, "", path, 1011, 1, havegk, haveglcs, havegbsf, log);
            string FLAGEndStr = e.FLAGEnd.ToString();
          
                form.Ctx.Put("Index", e.Index.ToString());
                form.Ctx.Put("AlertMessage", e.AlertMessage.ToString());
                form.Ctx.Put("FLAGSuccess", e.FLAGSuccess.ToString());
                form.Ctx.Put("FLAGEnd", e.FLAGEnd.ToString());
                form.Ctx.Put("OrganForPerson", e.OrganForPerson.ToString());
                form.Ctx.Put("D_ids", null);
                form.Ctx.Put("D01_ids", null);
                form.Ctx.Put("D01_ids_Rule", null);
                form.Ctx.Put("A_ids", e.A_ids.ToString()); //人员要拷贝过去的字段
                form.Ctx.Put("A01_ids", e.A01_ids.ToString()); //以及需要被覆盖的人员id数组
                form.Ctx.Put("A01_ids_Rule", e.A01_ids_Rule.ToString()); //要覆盖的，和需要被替换掉的(不需要被覆盖的)，比方说A01_ids_Rule:b=A0117
                form.Ctx.Put("B_ids", e.B_ids.ToString()); //单位要拷贝过去的字段
                form.Ctx.Put("B01_ids", e.B01_ids.ToString()); //以及需要被覆盖的单位id数组
                form.Ctx.Put("B01_ids_Rule", e.B01_ids_Rule.ToString()); //要覆盖的，和需要被替换掉的(不需要被覆盖的)，比方说B01_ids_Rule:b=B0111;q=B0104
                form.Ctx.Put("havegk", e.Havegk.ToString());
                form.Ctx.Put("haveglcs", e.Haveglcs.ToString());
                form.Ctx.Put("havegbsf", e.Havegbsf.ToString());
                form.Ctx.Put("logFileName", e.Log.FFileName); // 本次存储到数据库的日志名称
                form.Ctx.Put("ForlderPath", e.ForlderPath.ToString());  
                form.Ctx.Put("ImportDataType", ImportDataType);
                
          
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 取得指定字段对应的字段说明
        /// </summary>
        /// <param name="A_ids"></param>
        /// <returns></returns>
        public string[] Get_Proc(String A_ids) {
            // Returns the PName of every s_ProduceList row that matches one of the comma-separated
            // table codes in A_ids together with one of the ProduceIDs registered for system 1011.
            // It runs one query per code and ID pair. For example, A_ids "A01,A02" with two
            // ProduceIDs runs four queries, and the results are merged in that order.
            String[] value = A_ids.Split(',');
            DataTable dt = new DataTable();
            String sql = "select ProduceID from JB_SystemID_ProduceList_R where SystemID = 1011";
            // If the query fails, dt stays an empty table. ss then has length zero and no PName
            // lookups run.
            try {
                dt = DataSource.ExecuteQuery(sql);
            } catch { }
            
            String[] ss = new String[dt.Rows.Count];
            
            if (dt != null && dt.Rows.Count > 0) {
                for (int i = 0; i < dt.Rows.Count; i++) {
                    ss[i] = dt.Rows[i]["ProduceID"].ToString();
                }
            } 
            DataSet al = new DataSet();
            try {
                if(value.Length != 0 && ss.Length != 0){
                    for (int i = 0; i < value.Length; i++) {
                        for (int j = 0; j < ss.Length; j++) {
                            String mssql = "select PName from s_ProduceList where ProduceID = '" + EscapeSql(ss[j]) + "' and TblName = '" + EscapeSql(value[i]) + "'";
                            // Merge adds each query's rows to al, so the names from every pair end
                            // up together.
                            al.Merge(DataSource.ExecuteQuery(mssql));
                        }
                    }
                }
            } catch {}
            // When nothing matched or a query failed, an empty array is returned, never null.
            String[] str = new String[0];
            if (al.Tables.Count > 0 && al.Tables[0].Rows.Count > 0) {
                str = new String[al.Tables[0].Rows.Count];
                if (al != null && al.Tables.Count > 0) {
                    if (al.Tables[0].Rows.Count > 0) {
                        for (int i = 0; i < al.Tables[0].Rows.Count; i++) {
                            str[i] = al.Tables[0].Rows[i]["PName"].ToString();
                        }
                    }
                }
            }
            return str;

        }
        /// <summary>
        /// 单位数据处理后的情况 
        /// </summary>
        /// <returns></returns>
        public void ganbudanweichuli() {
            // Execute must have set B01_ids_status first, because a null value throws on Split.
            // Each comma entry is split on ':' and its fields fill the columns in order. For
            // example, "b1:1:0:P:C:G" gives b00=b1 and fills the other five columns. Entries with
            // an empty first field are skipped. Fewer than six fields leaves the remaining columns
            // empty, while more than six makes Rows.Add throw.
            string[] ss = B01_ids_status.Split(',');
            DataTable dt = new DataTable();
            dt.Columns.Add("b00");
            dt.Columns.Add("更新插入标志");
            dt.Columns.Add("是否补录过标志");
            dt.Columns.Add("隶属单位");
            dt.Columns.Add("管理处室");
            dt.Columns.Add("归口");

            for (int i=0;i< ss.Length;i++){
                string[] item = ss[i].Split(':');
                if (item[0] != "")
                {
                    
                    dt.Rows.Add(item);
                }
            }
        }
        /// <summary>
        /// 更新A01_Agent.xml中的A01路径的干部类别代码和人员管理分类代码
        /// </summary>
        /// <returns></returns>
        public bool Update_A01_aAgent(string byInfo, string fordername)
        {
            // The method behaves differently depending on the session SYSTEM_ID. For 1051, each
            // entry has the form ID=code: the code goes to A3117B in A31.xml and to 主要任职单位代码 in
            // A01_Agent.xml. For any other system, entries have the form
            // ID=category=class[=office[=unit]] and update several columns of A01_Agent.xml. In
            // every case, rows are matched on column 0.
            string path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            DataSet ds = new DataSet();
            string[] aInfos = new string[0];
            // The SYSTEM_ID session value must exist, or ToString throws.
            if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1051")
            {
                if (byInfo != null && byInfo != "")
                {
                    //单位ID的时候是BJXA0117Value_
                    //人员ID的时候是BJXA0118Value_
                    string byinfo = byInfo.Replace("BJXA0118Value_", "");
                    // For example, "BJXA0118Value_p1=X,BJXA0118Value_p2=Y" becomes the entries
                    // "p1=X" and "p2=Y".
                    aInfos = byinfo.Split(',');//BJXA01181Value_人员编号=代码,代码,代码#人员ID=代码,代码,代码,#人员ID=代码,代码,代码,
                }
                try
                {
                    // If the read fails, ds stays empty. The edit and the write are then skipped,
                    // and the method still goes on to A01_Agent.xml.
                    ds.ReadXml(path + "\\" + fordername + "\\A31.xml", XmlReadMode.ReadSchema);

                }
                catch { }
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < aInfos.Length; i++)
                        {
                            string[] A = aInfos[i].Split('=');
                            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                            {
                                //判断此A00是否和补录字符串记录中的一致
                                if (A[0] == ds.Tables[0].Rows[j][0].ToString())
                                {
                                    // Each entry must contain '=', or A[1] throws. An empty code
                                    // changes nothing and the scan continues over later rows,
                                    // because break only follows a write.
                                    if (A[1] != "")
                                    {
                                        ds.Tables[0].Rows[j]["A3117B"] = A[1]; //人员管理分类代码
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                try
                {
                    // A31.xml is written only when a table was loaded. A failed write returns
                    // false before A01_Agent.xml is touched.
                    if (ds.Tables.Count > 0)
                        ds.WriteXml(path + "\\" + fordername + "\\A31.xml", XmlWriteMode.WriteSchema);
                }
                catch
                {
                    return false;
                }
                DataSet ds1 = new DataSet();
                try
                {
                    ds1.ReadXml(path + "\\" + fordername + "\\A01_Agent.xml", XmlReadMode.ReadSchema);

                }
                catch { return false; }
                if (ds1.Tables.Count > 0)
                {
                    if (ds1.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < aInfos.Length; i++)
                        {
                            string[] A = aInfos[i].Split('=');
                            for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                            {
                                //判断此A00是否和补录字符串记录中的一致
                                if (A[0] == ds1.Tables[0].Rows[j][0].ToString())
                                {
                                    if (A[1] != "")
                                    {
                                        ds1.Tables[0].Rows[j]["主要任职单位代码"] = A[1]; //主要任职单位代码
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                try
                {
                    ds1.WriteXml(path + "\\" + fordername + "\\A01_Agent.xml", XmlWriteMode.WriteSchema);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    // In this branch, a file that cannot be read ends the method with false before
                    // any entry is parsed.
                    ds.ReadXml(path + "\\" + fordername + "\\A01_Agent.xml", XmlReadMode.ReadSchema);

                }
                catch { return false; }
                if (byInfo != null && byInfo != "")
                {
                    //单位ID的时候是BJXA0117Value_
                    //人员ID的时候是BJXA0118Value_
                    string byinfo = byInfo.Replace("BJXA0109Value_", "");
                    aInfos = byinfo.Split(',');//BJXA01181Value_人员编号=代码,代码,代码#人员ID=代码,代码,代码,#人员ID=代码,代码,代码,
                }
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < aInfos.Length; i++)
                        {
                            string[] A = aInfos[i].Split('=');
                            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                            {
                                //判断此A00是否和补录字符串记录中的一致
                                if (A[0] == ds.Tables[0].Rows[j][0].ToString())
                                {
                                    string gblb = A[1];
                                    // For example, while IsHouBei is true, a category of "01"
                                    // becomes "01,06" and an empty category becomes "06".
                                    if (IsHouBei)
                                    {
                                        if (gblb == "")
                                            gblb = "06";
                                        else
                                            gblb += ",06";
                                    }
                                    ds.Tables[0].Rows[j]["干部类别代码"] = gblb; //干部类别代码
                                    // Each entry needs at least three '='-separated parts, or A[2]
                                    // throws.
                                    ds.Tables[0].Rows[j]["人员管理分类代码"] = A[2]; //人员管理分类代码
                                    if (A.Length > 3)
                                    {
                                        ds.Tables[0].Rows[j]["人员所属管理处室代码"] = A[3]; //人员所属管理处室代码
                                    }
                                    // The unit code is written only when the entry has exactly
                                    // five parts and the fifth part is longer than 10 characters.
                                    // Shorter values leave the existing code in place.
                                    if (A.Length == 5)
                                    {
                                        if (A[4].Length > 10)
                                            ds.Tables[0].Rows[j]["主要任职单位代码"] = A[4]; //主要任职单位代码
                                    }
                                    // Only the first row with a matching ID is updated for each
                                    // entry.
                                    break;
                                }
                            }
                        }
                    }
                }
                try
                {
                    ds.WriteXml(path + "\\" + fordername + "\\A01_Agent.xml", XmlWriteMode.WriteSchema);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 对于补录信息时指定人员主要任职单位的情况下，补录的身份和处室从页面参数中获取，page2中又进行修改。
        /// </summary>
        /// <returns></returns>
        public void Update_A01_aAgentWithSF(string gbsf, string fordername,SolraDex.DataMove.Data.WriteLog log)
        {
            // Runs only when SYSTEM_ID is not 1051, and gbsf holds comma-separated entries of the
            // form A00_category_office. A row matches when its 编码 followed by "_" appears anywhere
            // in an entry, ignoring case. For example, 编码 p1 matches "P1_02_C3" and sets category
            // 02 and office C3. Every entry is checked, so a later match overwrites an earlier
            // one. Entries that do not split into exactly three parts are ignored.
            string path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
             if (HttpContext.Current.Session["SYSTEM_ID"].ToString() != "1051")
            {
                try
                {
                    ds.ReadXml(path + "\\" + fordername + "\\A01_Agent.xml", XmlReadMode.ReadSchema);
                    log.WriteLoge("开始修改人员的补录身份和处室");
                    // The file is written back only when a table was loaded. Any exception is
                    // logged with its message and is not rethrown, so Execute carries on.
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            string[] items = gbsf.Split(',');
                            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                            {
                                string id = ds.Tables[0].Rows[j]["编码"] + "_";
                                for (int i = 0; i < items.Length; i++)
                                {
                                    string[] item = items[i].Split('_');
                                    if (items[i].ToString().ToUpper().IndexOf(id.ToUpper()) != -1)
                                    {
                                        if (item.Length == 3)
                                        {
                                            string A00 = item[0].ToUpper();
                                            string gblb = item[1];
                                            string bysf = item[2];
                                            ds.Tables[0].Rows[j]["人员管理分类代码"] = gblb; 
                                            ds.Tables[0].Rows[j]["人员所属管理处室代码"] = bysf;
                                            log.WriteLoge("当前人员为:" + A00 + ",人员的补录处室为："+ bysf + ",人员的补录身份为：" + gblb );
                                        }
                                    }

                                }

                            }
                        }
                        ds.WriteXml(path + "\\" + fordername + "\\A01_Agent.xml", XmlWriteMode.WriteSchema);
                        log.WriteLoge("结束修改人员的补录身份和处室");
                    }
                }
                catch (Exception e)
                {
                    string info=e.Message;
                    log.WriteLoge("修改人员的补录身份和处室出错,错位详情为：" + info);
                }
            }


        }
        /// <summary>
        /// 更新B01_Agent.xml中的B01路径的隶属单位代码  。单位ID的时候是BJXA0117Value_
        /// </summary>
        /// <returns></returns>
        public bool Update_B01_Agent(string byInfo, string fordername)
        {
            // byInfo, once the XXXX markers are removed, holds comma-separated entries of the form
            // unitID=parent=office=gk. These are matched against 单位ID in B01_Agent.xml, and only
            // the first matching row is updated. A file that cannot be read returns false. When
            // there are no entries, the file is still written back unchanged.
            string path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            DataSet ds = new DataSet();
            try
            {
                ds.ReadXml(path + "\\" + fordername + "\\B01_Agent.xml", XmlReadMode.ReadSchema);
            }
            catch { return false; }
            string[] aInfos = new string[0];
            if (byInfo != null && byInfo != "")
            {
                //单位ID的时候是BJXA0117Value_
                //人员ID的时候是BJXA0118Value_
                string byinfo = byInfo.Replace("XXXX", "");
                aInfos = byinfo.Split(',');//复制条件XXXXa0117a=001XXXXa0117b=001
            }
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < aInfos.Length; i++)
                    {
                        string[] A = aInfos[i].Split('=');
                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                        {
                            //判断此单位ID是否和补录字符串记录中的一致
                            if (A[0] == ds.Tables[0].Rows[j]["单位ID"].ToString())
                            {
                                // A non-empty parent code goes to both 隶属单位代码 and dmparentcod. The
                                // office and gk codes are always written, so every entry needs
                                // four parts or A[3] throws.
                                if (A[1] != "")
                                {
                                    ds.Tables[0].Rows[j]["隶属单位代码"] = A[1]; //隶属单位代码
                                    ds.Tables[0].Rows[j]["dmparentcod"] = A[1];
                                }
                                ds.Tables[0].Rows[j]["单位所属管理处室代码"] = A[2]; //单位所属管理处室代码
                                ds.Tables[0].Rows[j]["单位所属归口代码"] = A[3]; //单位所属归口代码
                                break;
                            }
                        }
                    }
                }
            }
            try
            {
                ds.WriteXml(path + "\\" + fordername + "\\B01_Agent.xml", XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 对于B55 出国干部cjqk中需要补录的基础信息进行保存。
        /// </summary>
        /// <param name="aInfos"></param>
        /// <param name="byInfo"></param>
        /// <param name="fordername"></param>
        /// <returns></returns>
        public bool Update_BJJA23_XML(string aInfos, string byInfo, string fordername)
        {

            // Appends one new BJJA23 row for each comma-separated ID in aInfos. The row's fields
            // come from the ';'-separated record at the same index in byInfo. That record must
            // have at least 13 comma fields, and byInfo must have at least as many records as
            // aInfos has IDs. A file that cannot be read returns false.
            string path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            DataSet ds = new DataSet();

            try
            {
                ds.ReadXml(path + "\\" + fordername + "\\BJJA23.xml", XmlReadMode.ReadSchema);

            }
            catch { return false; }
            string[] newInfos = new string[0];
            if (byInfo != null && byInfo != "")
            {
                string byinfo = byInfo.Replace("XXXX", "");
                newInfos = byinfo.Split(';');
            }
            string[] infos = new string[0];
            if (aInfos != null && aInfos != "")
            {
                string anInfos = aInfos.Replace("XXXX", "");
                infos = anInfos.Split(',');
            }
            //  newInfos  人员id1+,+护照编号+,+通行证编号+,+因公或因私+,+发照日期+，+签发日期+，+签证种类代码+,+签发机关+,+目的地国家代码+,+自费标志+,+自费公费备注+,+截止日期
            for (int i = 0; i < infos.Length; i++)
            {
                // The file must already contain at least one table, because new rows are added to
                // Tables[0].
                DataRow dr = ds.Tables[0].NewRow();

                dr["A00"] = infos[i].ToString().Trim();
                dr["ID"] = "1";
                // Every added row gets a fresh GUID as RecordID, with ID and BJJA2399 set to "1".
                dr["RecordID"] = System.Guid.NewGuid();
                string[] entity = newInfos[i].Split(',');
                dr["BJJA2301B"] = entity[8].ToString().Trim();
                dr["BJJA2302"] = entity[11].ToString().Trim();
                dr["BJJA2303"] = entity[5].ToString().Trim();
                // Empty date fields at record positions 1, 3 and 4 are filled with today's short
                // date string, which depends on the server's culture.
                if (entity[3].ToString().Trim() == "")
                    dr["BJJA2304"] = DateTime.Now.ToShortDateString();
                else
                    dr["BJJA2304"] = entity[3].ToString().Trim();
                if (entity[1].ToString().Trim() == "")
                    dr["BJJA2305"] = DateTime.Now.ToShortDateString();
                else
                    dr["BJJA2305"] = entity[1].ToString().Trim();
                dr["BJJA2314"] = entity[12].ToString().Trim();
                dr["BJJA2316"] = entity[6].ToString().Trim();
                dr["BJJA2321"] = entity[9].ToString().Trim();
                dr["BJJA2322"] = entity[7].ToString().Trim();
                dr["BJJA2324"] = entity[2].ToString().Trim();
                dr["BJJA2325"] = entity[10].ToString().Trim();
                dr["BJJA2387"] = entity[0].ToString().Trim();
                if (entity[4].ToString().Trim() == "")
                    dr["BJJA2388"] = DateTime.Now.ToShortDateString();
                else
                    dr["BJJA2388"] = entity[4].ToString().Trim();
                dr["BJJA2399"] = "1";
                ds.Tables[0].Rows.Add(dr);
            }

            try
            {
                ds.WriteXml(path + "\\" + fordername + "\\BJJA23.xml", XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Builds a table named Rule with the columns tblcod, fldcod, flag and defined from
        /// comma-separated entries of the form a=b=c=d. For example, "A01=A0101=1=x" gives one row.
        /// A blank rule returns null, and any entry with fewer than four parts throws.
        /// </summary>
        private DataTable GetRuleTable(string rule) {
            if (rule.Trim().Length == 0)
                return null;

            String[] Alls = rule.Split(',');

            DataTable dt = new DataTable("Rule");
            DataColumn dc = new DataColumn("tblcod", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("fldcod", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("flag", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("defined", typeof(string));
            dt.Columns.Add(dc);
            for (int i = 0; i < Alls.Length; i++) {
                String[] A1s = Alls[i].Split('=');
                DataRow nr = dt.NewRow();
                nr[0] = A1s[0];
                nr[1] = A1s[1];
                nr[2] = A1s[2];
                nr[3] = A1s[3];
                dt.Rows.Add(nr);
            }
            return dt;
        }
        /// <summary>
        /// 取得文件中的A01表文件
        /// </summary>
        /// <returns></returns>
        private DataSet GetATbl(string forder, string fileName) {
            // Returns null when the file does not exist. A file that exists but cannot be parsed
            // returns an empty DataSet, so callers must also check Tables.Count.
            DataSet ds = new DataSet();
            string folderName = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\\\" + forder + "\\" + fileName;
            if (File.Exists(folderName))
            {
                try
                {
                    ds.ReadXml(folderName, XmlReadMode.ReadSchema);
                }
                catch
                { }
            }
            else
            {
                return null;
            }
            return ds; 
        }
        /// <summary>
        /// 判断数据库中已经存在这个新A00值了
        /// </summary>
        /// <param name="oldA00"></param>
        /// <param name="newA00"></param>
        private bool ExistsA00(string oldA00, string newA00)
        {
            // Returns true only when a01 holds oldA00 and oldA00 differs from newA00. When nothing
            // is found, ExecuteScalar's result concatenates to "" and the method returns false.
            string strSql = "select a00 from a01 where a00 = '" + EscapeSql(oldA00) + "' and a00 <> '" + EscapeSql(newA00) + "'";
            return (DataSource.ExecuteScalar(strSql) + "" 
                =="" ? false : true);
        }
        /// <summary>
        /// 更新文件中的人员编号
        /// </summary>
        /// <param name="forder"></param>
        /// <param name="newA00"></param>
        /// <param name="oldA00"></param>
        private void UpdateAllA00(string forder,string aInfos,string oldA00 ,string newA00)
        {
            // Each comma-separated name in aInfos is treated as an XML file in the package folder.
            // For example, "A01,A02,A01_Agent" gives A01.xml, A02.xml and A01_Agent.xml. Names
            // whose full path resolves outside the folder, or that cannot be resolved, are
            // skipped. In each file, matching A00 values are replaced, or 编码 values when the first
            // table has no A00 column.
            string path = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\\\" + forder + "\\";
            String[] filesName = aInfos.Split(',');
            foreach (string fileName in filesName)
            {
                string filePath;
                try
                {
                    filePath = Path.GetFullPath(path + fileName + ".xml");
                    if (!IsInFolder(filePath, path))
                        continue;
                }
                catch
                {
                    continue;
                }
                DataSet ds = new DataSet();
                try
                {
                    ds.ReadXml(filePath, XmlReadMode.ReadSchema);
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (ds.Tables[0].Columns.Contains("A00"))
                            {
                                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                                {
                                    if ((ds.Tables[0].Rows[j]["A00"] + "") == oldA00)
                                        ds.Tables[0].Rows[j]["A00"] = newA00;
                                }
                            }
                            else
                            {
                                if (ds.Tables[0].Columns.Contains("编码"))
                                {
                                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                                    {
                                        if ((ds.Tables[0].Rows[j]["编码"] + "") == oldA00)
                                            ds.Tables[0].Rows[j]["编码"] = newA00;
                                    }
                                }
                            }
                        }
                    }
                }
                catch {}
                try
                {
                    ds.WriteXml(filePath, XmlWriteMode.WriteSchema);
                }
                catch
                {
                }
            }
        }
        private static bool IsInFolder(string filePath, string folder)
        {
            // A separator is appended to the root so that a sibling folder with a longer name
            // cannot pass the prefix test. For example, root C:\a\b\ does not match C:\a\bc\x.xml.
            // The comparison ignores case.
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return filePath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 在最详细的一列中获取人员的历史编号
        /// </summary>
        /// <param name="a00"></param>
        /// <returns></returns>
        private DataTable GetA01_Node_History(string a00){
            // Returns the rows that record a00 as a historical ID under a different current ID.
            // Execute uses the first row as the replacement.
            string strSql = "select * from a01_node_history where a00_history = '" + EscapeSql(a00) + "' and a00 <> a00_history";
            return DataSource.ExecuteQuery(strSql);
        }
        private void UpdateOldA00(string oldA00,string newA00)
        {
            // The rename is done in a single statement and happens only when no a01 row already
            // has newA00, so two people never end up with the same ID.
            string strSql = "if not exists(select * from a01 where a00 ='" + EscapeSql(newA00) + "')" 
	                    +    "begin update a01 set a00= '" + EscapeSql(newA00) + "' where a00= '"+EscapeSql(oldA00)+"' end";
            DataSource.ExecuteNonQuery(strSql);
        }
        private static string EscapeSql(string value)
        {
            // Doubles every single quote, so ab'c becomes ab''c inside a quoted SQL literal. Null
            // is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
