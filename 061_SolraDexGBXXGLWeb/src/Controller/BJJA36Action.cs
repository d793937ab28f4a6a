/*
 * Builds a relatives page and import routine for a personnel record, joining relative rows in A36
 * with person rows in A01 and storing the links in A01_A36_R. A relative counts as a person when
 * their space-stripped name, birth date formatted as yyyy-mm-dd, and a sex code derived from the
 * relationship code all match an A01 row. "Show" lists the person's relatives who exist in A01,
 * each followed by that relative's own A36 rows, and records the links on the way. "Search" lists
 * A01 persons found by name fragment, each followed by their A36 rows. "Save" copies chosen rows
 * into the person's A36, links them, then calls SynA36. Every query is built by string
 * concatenation with values passed through SqlEscape, and results reach the view through form.Ctx.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using NVelocity;
using System.Web;
using System.Data;


namespace SolraDex.GBXXGL.Web.Controller
{
    public class BJJA36Action : Action
    {
        /// <summary>
        /// Relationship codes for which strPsex returns "2"; any code not listed yields "1". Codes
        /// are matched by exact string equality, so case and surrounding spaces must match.
        /// </summary>
        private static string[] nv = { "12", "31", "32", "33", "34", "35", "36", "37", "38", "39",
                                       "52", "54", "56", "58", "42", "44", "45", "48", "62", "64",
                                       "67", "72", "74", "75", "77", "7C", "7D", "7G", "7H", "82",
                                       "84", "86", "88", "90", "94", "96", "98" };
        /// <summary>
        /// All three request parameters must be present, because ToString is called on each value
        /// and a missing one throws before any branch runs.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Show, Search and any unrecognised Opt keep "success"; only Save switches the
            // forward.
            string forward = "success";
            string personId = request["personid"].ToString();
            string strID = request["recordid"].ToString();
            string opt = request["Opt"].ToString();
            
            // Opt is compared case-sensitively; an unknown value skips all three branches and only
            // personId is put into the context.
            if(opt == "Show")
            {
                bool bolir = false;
                // Spaces are stripped from A3601 so it can match replace(A0101,' ','') in A01, and
                // style 120 cut to varchar(10) turns A3607 into yyyy-mm-dd, the same text
                // IsPersonInDB compares. R is the GB4761 caption and is null when the relationship
                // code has no entry there.
                string strSQL = "select replace(a36.A3601,' ','') as a3601,a36.a3604B,convert(varchar(10),a36.a3607,120) as A3607,a36.a3611,a36.RecordID,GB4761.dmcpt as R from a36 left outer join GB4761 on A36.a3604B=gb4761.dmcod where A36.a00='" + SqlEscape(personId) + "' order by ID";
                DataTable DT_X = DataSource.ExecuteQuery(strSQL);
                //创建亲属信息表
                DataTable DT_R = new DataTable();
                // Same column layout as the table built in SearchPersonR, so one view can render
                // either result. RA00 holds the A00 of the matched A01 person, and RPerson is "--"
                // on a top-level row or the relative's name on a nested row.
                DT_R.Columns.Add("RecordID");  //记录号
                DT_R.Columns.Add("A3601");     //姓名
                DT_R.Columns.Add("A3604B");    //关系
                DT_R.Columns.Add("A3607");     //出生年月
                DT_R.Columns.Add("A3611");     //政治面貌
                DT_R.Columns.Add("RA00");      //所属档案
                DT_R.Columns.Add("R");
                DT_R.Columns.Add("RPerson");

                // Relatives with no matching A01 person produce no output at all.
                foreach (DataRow dr in DT_X.Rows)   //先查询直系亲属信息
                {
                    // The sex code comes from the relationship code: "31" is in nv, so the search
                    // uses A0104 '2', while a code not in nv uses '1'.
                    if (IsPersonInDB(dr["a3601"].ToString(), dr["a3607"].ToString(), dr["a3604B"].ToString()))  //如果直系亲属已经在系统中
                    {
                        // Writes the links in both directions on every Show; the "if not exists"
                        // guards inside keep repeated visits from adding duplicate links. Because
                        // DataTable column names ignore case, dr["A3601"] reads the space-stripped
                        // alias a3601.
                        bolir = InsertA01_A36_R(personId,
                            dr["A3601"].ToString(),
                            dr["A3607"].ToString(),
                            dr["a3604B"].ToString());
                        string strPerson = "";                  //读出人员基本信息
                        string strSex = strPsex(dr["a3604B"].ToString());
                        // Repeats IsPersonInDB's lookup to get the person's A00; when several A01
                        // rows match, the first one is used.
                        string strAdd = "select * from a01 where replace(a0101,' ','')='" + SqlEscape(dr["A3601"].ToString()) + "' and convert(varchar(10),A0107,120)='" + SqlEscape(dr["A3607"].ToString()) + "' and A0104='" + strSex + "'";
                        DataTable DTemp;
                        DTemp = DataSource.ExecuteQuery(strAdd);
                        // If the row is gone by now, the relative is skipped rather than listed
                        // without an A00.
                        if (DTemp.Rows.Count > 0)
                            strPerson = DTemp.Rows[0]["A00"].ToString();
                        else
                            continue;


                        DataRow drNew = DT_R.NewRow();
                        drNew["RecordID"] = dr["RecordID"];
                        drNew["A3601"] = dr["A3601"];
                        drNew["A3604B"] = dr["A3604B"];
                        // Already yyyy-mm-dd text from the query, so no formatting is needed here.
                        drNew["A3607"] = dr["A3607"].ToString();
                        drNew["A3611"] = dr["A3611"];
                        drNew["RA00"] = strPerson;
                        drNew["R"] = dr["R"];
                        // "--" marks a relative of the current person rather than a relative of a
                        // relative.
                        drNew["RPerson"] = "--";
                        DT_R.Rows.Add(drNew);

                        // 下面继续查询其亲属信息
                        strAdd = "select a36.*,convert(varchar(10),a36.a3607,120) as a3607F,GB4761.dmcpt as R from a36 left outer join GB4761 on A36.a3604B=gb4761.dmcod where a00='" + SqlEscape(strPerson) + "' order by ID";
                        // a36.* returns A3607 as a raw date, so the formatted alias a3607F is read
                        // instead; A3601 here keeps its spaces, unlike the top-level rows.
                        DTemp = DataSource.ExecuteQuery(strAdd);
                        foreach (DataRow dr1 in DTemp.Rows)
                        {
                            DataRow drNew1 = DT_R.NewRow();
                            drNew1["RecordID"] = dr1["RecordID"];
                            drNew1["A3601"] = dr1["A3601"];
                            drNew1["A3604B"] = dr1["A3604B"];
                            drNew1["A3607"] = dr1["A3607F"];
                            drNew1["A3611"] = dr1["A3611"];
                            drNew1["RA00"] = strPerson;
                            drNew1["R"] = dr1["R"];
                            // Nested rows carry the relative's name and A00, which lets the view
                            // group them under the row added above.
                            drNew1["RPerson"] = dr["A3601"].ToString();
                            DT_R.Rows.Add(drNew1);
                        }
                    }
                }

                // DT is only set by Show and Search, so the Save view receives none.
                form.Ctx.Put("DT", DT_R);
            }
            else if (opt == "Save")
            {
                // recordid is comma-separated, for example "a,b" gives two ids; each id may be an
                // A36 RecordID or an A01 A00, and InsertA36 tries both in that order. An empty
                // value yields one empty id.
                string[] arList = strID.Split(',');
                // The result reaches the view under the key "error" as "OK" or "Fail".
                if (InsertA36(personId, arList) == true)
                    form.Ctx.Put("error", "OK");
                else
                    form.Ctx.Put("error", "Fail");
                forward = "Save";
            }
            else if (opt == "Search")
            {
                // The value is used as a name fragment for a LIKE match, not as a key.
                string RA00 = request["RA00"].ToString();
                DataTable DT_R = SearchPersonR(RA00);
                
                form.Ctx.Put("DT", DT_R);
            }

            // Put for every Opt so the view can always reach the current person.
            form.Ctx.Put("personId", personId);
            return mapping.FindForward(forward);
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a '...' literal, for example O'Neil becomes
        /// O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }

        private DataTable SearchPersonR(string RName)
        {
            // The inner join drops persons with no a01_function row; an empty name gives '%%' and
            // matches every joined person. Only quotes are escaped, so % and _ in the input act as
            // wildcards.
            string strSQL = "select a01.a00,a01.a0101,convert(varchar(10),a0107,120) as a0107,a01_function.a02_a0215_all_mingce from a01 inner join a01_function on a01.a00=a01_function.a00 where replace(a01.a0101,' ','') like '%" + SqlEscape(RName) + "%'";
            DataTable DT_X = DataSource.ExecuteQuery(strSQL);
            DataTable DT;
            DataTable DT1 = new DataTable();
            DT1.Columns.Add("RecordID");  //记录号
            DT1.Columns.Add("A3601");     //姓名
            DT1.Columns.Add("A3604B");    //关系
            DT1.Columns.Add("A3607");     //出生年月
            DT1.Columns.Add("A3611");     //政治面貌
            DT1.Columns.Add("RA00");      //所属档案
            DT1.Columns.Add("R");
            DT1.Columns.Add("RPerson");

            foreach (DataRow dr in DT_X.Rows)
            {
                DataRow drNew = DT1.NewRow();
                // RecordID holds the person's A00 here, which is why InsertA36 also accepts an A00
                // as a selected id.
                drNew["RecordID"] = dr["A00"];
                drNew["A3601"] = dr["A0101"];
                drNew["A3604B"] = "--";
                drNew["A3607"] = dr["A0107"];
                // The A3611 column of this table carries a02_a0215_all_mingce for person rows.
                drNew["A3611"] = dr["A02_A0215_All_MingCe"];
                drNew["RA00"] = dr["A00"];
                drNew["R"] = "--";
                drNew["RPerson"] = "--";
                DT1.Rows.Add(drNew);

                strSQL = "select a36.A3601,a36.a3604B,convert(varchar(10),A3607,120) as A3607,A3611,RecordID,GB4761.dmcpt as R from a36 left outer join GB4761 on A36.a3604B=gb4761.dmcod where a00='" + SqlEscape(dr["A00"].ToString()) + "' order by ID";
                // One extra query per person found, returning that person's relatives with
                // captions.
                DT = DataSource.ExecuteQuery(strSQL);
                foreach (DataRow dr1 in DT.Rows)
                {
                    DataRow drNew1 = DT1.NewRow();
                    drNew1["RecordID"] = dr1["RecordID"];
                    drNew1["A3601"] = dr1["A3601"];
                    drNew1["A3604B"] = dr1["A3604B"];
                    drNew1["A3607"] = dr1["A3607"];
                    drNew1["A3611"] = dr1["A3611"];
                    drNew1["RA00"] = dr["A00"];
                    drNew1["R"] = dr1["R"];
                    // Nested rows are tagged with the person's name, matching how Show tags
                    // relatives' rows.
                    drNew1["RPerson"] = dr["A0101"].ToString();
                    DT1.Rows.Add(drNew1);
                }

            }

            return DT1;
        }
        /// <summary>
        /// 通过亲属关系编码，得到在A01表格中的性别编码（1 男，2女）
        /// </summary>
        /// <param name="strA36048">亲属关系编码</param>
        /// <returns></returns>
        private string strPsex(string strA36048)
        {
            // Defaults to "1" and becomes "2" on the first match in nv.
            string strSex = "1";
            for (int i = 0; i < nv.Length; i++)
            {
                if (nv[i] == strA36048)
                {
                    strSex = "2";
                    break;
                }
            }
            return strSex;
        }
        /// <summary>
        /// Returns true when at least one A01 row matches. sBirth must already be yyyy-mm-dd, and
        /// strName must already be free of spaces, since only the stored A0101 has its spaces
        /// removed.
        /// </summary>
        public bool IsPersonInDB(string strName,string sBirth,string strR)          //strR是gb编码
        {
            //通过亲属关系编码，得到基本人员中的性别编码（1 男，2女）
            string strSex = strPsex(strR);      
            //根据亲属信息在人员表中（A0101）查询
            string strSQL = "select * from A01 where replace(A0101,' ','')='" + SqlEscape(strName) + "' and convert(varchar(10),A0107,120)='" + SqlEscape(sBirth) + "' and A0104='" + strSex + "'";
            DataTable DT_X = DataSource.ExecuteQuery(strSQL);
            // 如果能查询到，就返回true 反之返回 false
            if (DT_X.Rows.Count > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 将选中的亲属记录导入到本人的家庭成员中
        /// </summary>
        /// <param name="strA00">档案主键值</param>
        /// <param name="recordId">选中的记录号</param>
        /// <returns></returns>
        public bool InsertA36(string strA00, string[] recordId)
        {
            string strSQL;
            // Each selected id is handled on its own; any exception stops the loop, returns false
            // and skips SynA36.
            string strID = "1";
            try
            {
                bool b;
                DataTable DTemp;
                DataTable DT;
                foreach (string strRecordid in recordId)
                {
                    // Computed afresh for each id, so consecutive inserts get increasing numbers:
                    // with IDs 1 to 3 present the next is 4. If the insert below is skipped as a
                    // duplicate, the same number is offered to the next id.
                    strSQL = "select isnull(max(ID),0)+1 from a36 where a00='" + SqlEscape(strA00) + "'";
                    DTemp = DataSource.ExecuteQuery(strSQL);
                    strID = DTemp.Rows[0][0].ToString();
                    // The id is first looked up as an A36 RecordID, the kind of value Show and
                    // Search put in RecordID for relative rows.
                    strSQL = "select *,convert(varchar(10),a3607,120) as a3607F from A36 where RecordID='" + SqlEscape(strRecordid) + "'";
                    DT = DataSource.ExecuteQuery(strSQL);                   //一次只导入一个家庭成员
                    if (DT.Rows.Count > 0)
                    {//判断是否已经存在该记录，不存在就添加
                        // A row counts as a duplicate when the person already has a relative with
                        // the same name, birth date and A3611, with null A3611 treated as ''. No
                        // column list is given, so the values must follow A36's column order: ID,
                        // A00, A3699, A3601, then BJXA3604C, a null, the formatted birth date and
                        // so on, with a new GUID as the second-to-last value.
                        strSQL = "if not exists (select * from A36 where A00='" + SqlEscape(strA00) + "' and A3601='" + SqlEscape(DT.Rows[0]["A3601"].ToString()) + "' and convert(varchar(10),A3607,120)='" + SqlEscape(DT.Rows[0]["A3607F"].ToString()) + "' and isnull(A3611,'')='" + SqlEscape(DT.Rows[0]["A3611"].ToString()) + "') insert into A36 values (" + strID + ",'" + SqlEscape(strA00) + "','" + SqlEscape(DT.Rows[0]["A3699"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3601"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["BJXA3604C"].ToString()) + "',"
                                                                                                    + "null"
                                                                                                    + ",'" + SqlEscape(DT.Rows[0]["A3607F"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3611"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3617"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3621"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3624"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3627"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3631"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3637"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3641"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3644"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["A3647"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["BJXA3601"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["BJXA3603"].ToString()) + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["BJXA3605"].ToString()) + "','"
                                                                                                    + Guid.NewGuid().ToString() + "','"
                                                                                                    + SqlEscape(DT.Rows[0]["BJXA3602"].ToString()) + "')";
                        DataSource.ExecuteNonQuery(strSQL);                                                         //插入到A36中
                        // A link is only attempted when the copied relative also exists as an A01
                        // person, using the same matching as Show.
                        if (IsPersonInDB(DT.Rows[0]["A3601"].ToString(), DT.Rows[0]["A3607F"].ToString(), DT.Rows[0]["A3604B"].ToString()))  //如果直系亲属以人员形式在系统中存在，插入到A01_A36_R中
                            b = InsertA01_A36_R(strA00, DT.Rows[0]["A3601"].ToString(), DT.Rows[0]["A3607F"].ToString(), DT.Rows[0]["A3604B"].ToString());
                    }
                    else
                    {
                        // Otherwise the id is treated as an A01 A00, as produced by SearchPersonR
                        // person rows; a person with no a01_function row is ignored.
                        strSQL = "select * from a01 inner join a01_function on a01.a00=a01_function.a00 where a01.a00='" + SqlEscape(strRecordid) + "'";
                        DataTable DT1 = DataSource.ExecuteQuery(strSQL);
                        if (DT1.Rows.Count > 0)
                        {
                            // Here the columns are listed explicitly, and person fields fill the
                            // relative columns, for example the A0101 name goes into A3601.
                            strSQL = "if not exists (select * from A36 where A00='" + SqlEscape(strA00) + "' and A3601='" + SqlEscape(DT1.Rows[0]["A0101"].ToString()) + "' and A3607='" + SqlEscape(DT1.Rows[0]["A0107"].ToString()) + "' and A3611='" + SqlEscape(DT1.Rows[0]["A02_A0215_All_MingCe"].ToString()) + "') insert into A36 (ID,A00,A3601,A3607,A3611,A3617,A3621,A3624,A3627,A3637,RecordID) values ("
                                                + strID + ",'"
                                                + SqlEscape(strA00) + "','"
                                                + SqlEscape(DT1.Rows[0]["A0101"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["A0107"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["A02_A0215_All_MingCe"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["A01_A0111B_BJXA0111C"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["A0117"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["BJJA08_BJJA0801"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["A0141"].ToString()) + "','"
                                                + SqlEscape(DT1.Rows[0]["A05_A0501B_Dmcod"].ToString()) + "','"
                                                + Guid.NewGuid().ToString() + "')";
                            DataSource.ExecuteNonQuery(strSQL);
                            // The five-argument overload is used because the person's A00 and
                            // A0104 sex are already known, so no relationship code is needed.
                            b = InsertA01_A36_R(strA00, DT1.Rows[0]["A0101"].ToString(), DT1.Rows[0]["A0107"].ToString(), DT1.Rows[0]["A0104"].ToString(), DT1.Rows[0]["A00"].ToString());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string strR = ex.Message;
                return false;
            }

            try
            {
                // new Guid throws when strA00 is not a GUID, which returns false even though the
                // inserts above already ran; this call also runs when no id produced an insert.
                SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@A00", new Guid(strA00)) };
                DataSource.ExecuteNonQuery("SynA36", parms);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 插入本地直系亲属关系表中
        /// </summary>
        /// <param name="strA00">档案主键值</param>
        public bool InsertA01_A36_R(string strA00, string strName, string sBirth, string strR)      //strR是gb编码
        {
            // Links in two steps: first the relative's A01 A00 to the A36 row under strA00, then
            // strA00 to the row in the relative's own A36 that names the owner. It returns false
            // when any lookup finds nothing, and the first link may already be written when the
            // second step fails.
            string strSQL = "select * from A36 where A00='" + SqlEscape(strA00) + "' and replace(A3601,' ','')='" + SqlEscape(strName) + "' and A3607='" + SqlEscape(sBirth) + "'";
            DataTable DT = DataSource.ExecuteQuery(strSQL);
            string strRecordid;
            if (DT.Rows.Count > 0)
                strRecordid = DT.Rows[0]["RecordID"].ToString();
            else
                return false;
            
            // The sex code is derived from the relationship code, so the lookup matches
            // IsPersonInDB's criteria.
            string strSex = strPsex(strR);
            strSQL = "select * from a01 where replace(a0101,' ','')='" + SqlEscape(strName) + "' and convert(varchar(10),A0107,120)='" + SqlEscape(sBirth) + "' and A0104='" + strSex + "'";
            DT = DataSource.ExecuteQuery(strSQL);
            string strRA00;
            if (DT.Rows.Count > 0)
                strRA00 = DT.Rows[0]["A00"].ToString();
            else
                return false;
            // The "if not exists" check keeps repeated calls from adding the same RA00 and
            // RecordID pair twice; the first value is a fresh GUID for the link row.
            strSQL = "if not exists (select * from A01_A36_R where RA00='" + SqlEscape(strRA00) + "' and RecordID='" + SqlEscape(strRecordid) + "') insert into A01_A36_R values('" + Guid.NewGuid().ToString() + "','" + SqlEscape(strRA00) + "','" + SqlEscape(strRecordid) + "')";
            DataSource.ExecuteNonQuery(strSQL);             //插入到A01_A36_R表中

            strSQL = "select replace(A0101,' ','') as a0101,convert(varchar(10),A0107,120) as a0107 from a01 where a00='" + SqlEscape(strA00) + "'";
            DT = DataSource.ExecuteQuery(strSQL);
            // Reading Rows[0] throws when strA00 has no A01 row; InsertA36 catches that, the Show
            // branch does not.
            string strA3601 = DT.Rows[0]["A0101"].ToString();
            string strA3607 = DT.Rows[0]["A0107"].ToString();

            // Looks for the owner among the relative's own A36 rows, by the owner's name and birth
            // date.
            strSQL = "select * from a36 where a00='" + SqlEscape(strRA00) + "' and A3601='" + SqlEscape(strA3601) + "' and A3607='" + SqlEscape(strA3607) + "'";
            DT = DataSource.ExecuteQuery(strSQL);
            if (DT.Rows.Count > 0)
            {
                strSQL = "if not exists (select * from A01_A36_R where RA00='" + SqlEscape(strA00) + "' and RecordID='" + SqlEscape(DT.Rows[0]["RecordID"].ToString()) + "') insert into A01_A36_R values('" + Guid.NewGuid().ToString() + "','" + SqlEscape(strA00) + "','" + SqlEscape(DT.Rows[0]["RecordID"].ToString()) + "')";
                DataSource.ExecuteNonQuery(strSQL);
            }
            else
                return false;

            return true;
        }
        /// <summary>
        /// 插入本地直系亲属关系表中
        /// </summary>
        /// <param name="strA00">档案主键值</param>
        public bool InsertA01_A36_R(string strA00, string strName, string sBirth, string strSex, string RA00)      //strSex ==A01.A0104
        {
            // Unlike the four-argument overload, this one does not return false when no A36 row
            // matches; it uses a new GUID as the RecordID instead.
            string strSQL = "select * from A36 where A00='" + SqlEscape(strA00) + "' and replace(A3601,' ','')='" + SqlEscape(strName) + "' and A3607='" + SqlEscape(sBirth) + "'";
            DataTable DT = DataSource.ExecuteQuery(strSQL);
            string strRecordid;
            if (DT.Rows.Count > 0)
                strRecordid = DT.Rows[0]["RecordID"].ToString();
            else
                strRecordid = Guid.NewGuid().ToString();

            // RA00 is taken as given, so no A01 lookup by name, birth date and sex is done.
            strSQL = "if not exists (select * from A01_A36_R where RA00='" + SqlEscape(RA00) + "' and RecordID='" + SqlEscape(strRecordid) + "') insert into A01_A36_R values('" + Guid.NewGuid().ToString() + "','" + SqlEscape(RA00) + "','" + SqlEscape(strRecordid) + "')";
            DataSource.ExecuteNonQuery(strSQL);             //插入到A01_A36_R表中

            strSQL = "select replace(A0101,' ','') as a0101,convert(varchar(10),A0107,120) as a0107 from a01 where a00='" + SqlEscape(strA00) + "'";
            DT = DataSource.ExecuteQuery(strSQL);
            string strA3601 = DT.Rows[0]["A0101"].ToString();
            string strA3607 = DT.Rows[0]["A0107"].ToString();

            // Same reverse step as the other overload: the owner must appear in RA00's A36 for the
            // second link to be written.
            strSQL = "select * from a36 where a00='" + SqlEscape(RA00) + "' and A3601='" + SqlEscape(strA3601) + "' and A3607='" + SqlEscape(strA3607) + "'";
            DT = DataSource.ExecuteQuery(strSQL);
            if (DT.Rows.Count > 0)
            {
                strSQL = "if not exists (select * from A01_A36_R where RA00='" + SqlEscape(strA00) + "' and RecordID='" + SqlEscape(DT.Rows[0]["RecordID"].ToString()) + "') insert into A01_A36_R values('" + Guid.NewGuid().ToString() + "','" + SqlEscape(strA00) + "','" + SqlEscape(DT.Rows[0]["RecordID"].ToString()) + "')";
                DataSource.ExecuteNonQuery(strSQL);
            }
            else
                return false;

            return true;
        }
    }
}
