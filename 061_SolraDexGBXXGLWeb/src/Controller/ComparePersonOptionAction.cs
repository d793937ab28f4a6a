/*
 * Handles one web request against a compare store of person and job records (Bap_Compare_A01,
 * Bap_Compare_A02, Bap_Compare_info) by reading the "type" value and running one private handler.
 * Each handler reads its inputs through WebCommon.GetContextValue and builds SQL text by
 * concatenation or string.Format, with quoted values passed through SqlEscape. It runs that SQL or
 * a stored procedure through DataSource and turns the outcome into a message plus a success flag
 * set by reference. Execute then writes the flag and message into the NVelocity context as
 * "issuccess" and "mess" and returns the named forward. The PersonInfo branch fills the context
 * with four tables instead.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System;
using System.Data.SqlClient;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Holds no fields, so everything a request needs comes from the form, the request and the
    /// database, and no state carries over between calls.
    /// </summary>
    internal class ComparePersonOptionAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 执行Action
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // An empty or unmatched type runs no handler, yet the request still forwards with
            // issuccess false and an empty mess.
            string type = WebCommon.GetContextValue(form, request, "type");
            string forward = WebCommon.GetContextValue(form, request, "forward");
            bool issuccess = false;
            string msg = "";
            // An empty forward value falls back to the mapping named "success".
            forward = forward == "" ? "success" : forward;
            if (type == "NewPerson") //增加对比人员
            {
                msg = AddNewPerson(request, form, ref issuccess);
            }
            else if (type == "DelPerson") //删除对比人员
            {
                msg = DelPerson(request, form, ref issuccess);
            }
            else if (type == "DelPersonZW")//删除对比人员职务
            {
                msg = DelPersonZW(request, form, ref issuccess);
            }
            else if (type == "MatchPerson")//自动匹配人员或人员职务
            {
                msg = MatchPerson(request, form, ref issuccess);
            }
            else if (type == "PersonInfo")//获取对比人员或人员职务信息
            {
                // This branch returns no message and never sets the flag, so issuccess stays false
                // even when the four queries succeed; the view must read the tables it puts, not
                // the flag.
                GetPersonInfo(request, form);
            }
            else if (type == "SynPerson") //同步人员到正式库或是职务到正式库
            {
                msg = SynPersonA01Info(request, form, ref issuccess);
            }
            else if (type == "AlterPerson")//修改人员信息
            {
                msg = AlterPersonBZJBInfo(request, form, ref issuccess);
            }
            else if (type == "AlterPersonZW")//修改人员职务
            {
                msg = AlterPersonBZZWInfo(request, form, ref issuccess);
            }
            else if (type == "JudgePerson")//判断标准库是否存在同名人员
            {
                msg = JudgePerson(request, form, ref issuccess);
            }
            else if (type == "JudgePersonExists")//判断正式库的人员在标准库中是否存在
            {
                msg = JudgePersonExists(request, form, ref issuccess);
            }

            // These two keys are written for every type, including PersonInfo and unmatched types,
            // after the chosen handler has returned.
            form.Ctx.Put("issuccess", issuccess);
            form.Ctx.Put("mess", msg);

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// 增加人员到标准库
        /// </summary>
        private string AddNewPerson(HttpRequest request, ActionForm form, ref bool issucess)
        {
            // The name is stored with ASCII spaces removed, e.g. "Zhang San" becomes "ZhangSan";
            // full-width spaces are kept here, unlike the comparison in JudgePerson.
            string a0101 = WebCommon.GetContextValue(form, request, "A0101");
            string a0101_teim = a0101.Replace(" ", "");
            string bjxa0118 = WebCommon.GetContextValue(form, request, "BJXA0118");
            string a0201b = WebCommon.GetContextValue(form, request, "A0201b");
            string bjxa0201c = WebCommon.GetContextValue(form, request, "BJXA0201C");
            string a0215b = WebCommon.GetContextValue(form, request, "A0215B");
            string a0217 = WebCommon.GetContextValue(form, request, "A0217");
            // The new GUID becomes the key of the A01 row and is reused as A00 of the A02 row,
            // which links the job row to the person.
            string a00 = Guid.NewGuid().ToString();

            // If all four job fields are empty or only spaces, only the A01 insert runs and no job
            // row is created.
            string checkValue = a0201b + bjxa0201c + a0215b + a0217;
            string mess = "新建标准库对比人员成功！";

            // Placeholders {0} to {6} are filled at the Format call below: {0} the new key, {1}
            // the trimmed name, {2} BJXA0118, {3} to {6} the four job fields.
            string strsql = @" insert into Bap_Compare_A01(A00,A0101,BJXA0118) values('{0}','{1}','{2}');";
            // The record GUID is concatenated straight into the format string; its default text
            // holds only hex digits and hyphens, so it adds no braces that string.Format would
            // misread.
            string recordID = Guid.NewGuid().ToString();
            if (checkValue.Trim() != "")
            {
                // An empty A0201b is written as SQL null rather than an empty string; the two
                // conditions test the same thing.
                if (a0201b == "" || a0201b == string.Empty)
                {
                    // ID is fixed at 1 because this is the first and only job row created for the
                    // new person.
                    strsql += @" insert into Bap_Compare_A02(A00,RecordID,ID,A0201b,BJXA0201C,A0215B,A0217) values('{0}','" + recordID + "',1,null,'{4}','{5}','{6}');";
                }
                else
                {
                    strsql += @" insert into Bap_Compare_A02(A00,RecordID,ID,A0201b,BJXA0201C,A0215B,A0217) values('{0}','" + recordID + "',1,'{3}','{4}','{5}','{6}');";
                }
            }

            // Both statements are sent as one batch, so one Format call fills the placeholders of
            // the A01 and A02 inserts together.
            strsql = string.Format(strsql, a00, SqlEscape(a0101_teim), SqlEscape(bjxa0118), SqlEscape(a0201b), SqlEscape(bjxa0201c), SqlEscape(a0215b), SqlEscape(a0217));
            try
            {
                DataSource.ExecuteNonQuery(strsql);
                issucess = true;
            }
            catch (Exception ex)
            {
                // Any exception leaves issucess false and only swaps the message; the exception
                // itself is not reported.
                mess = "新建标准库对比人员失败！";
            }
            return mess;
        }

        /// <summary>
        /// 检查A00是否存在
        /// </summary>
        public int CheckA00(string recordA00)
        {
            // Counts the Bap_Compare_A02 rows whose recordA00 equals the given value; 0 means none
            // exist. A null argument gives the text "''" in the WHERE clause.
            int rel = Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from Bap_Compare_A02  where recordA00 = '" + SqlEscape(recordA00) + "'"));
            return rel;
        }

        /// <summary>
        /// 判断标准库是否存在同名人员
        /// </summary>
        private string JudgePerson(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string a0101 = WebCommon.GetContextValue(form, request, "A0101");
            string bjxa0118 = WebCommon.GetContextValue(form, request, "BJXA0118");
            // Names match after the full-width space character is removed from both sides, and
            // BJXA0118 must match exactly, so "张 三" (full-width space) and "张三" count as the same
            // name.
            string strsql = "select top 1 a00 from bap_compare_a01 where replace(a0101,'　','')=replace('" + SqlEscape(a0101) + "','　','') and bjxa0118='" + SqlEscape(bjxa0118) + "'";
            string mess = "";
            try
            {
                // No matching row makes ExecuteScalar yield null, and Convert.ToString turns that
                // into "", so an empty a00 means no same-name person.
                string a00 = Convert.ToString(DataSource.ExecuteScalar(strsql));
                mess = a00 == "" ? "标准库不存在同名人员" : "标准库存在同名人员";
                // The flag is inverted relative to the message: true means no duplicate was found,
                // so the caller may go on.
                issucess = a00 == "" ? true : false;
            }
            catch (Exception ex)
            {
                mess = "判断标准库是否存在同名人员失败！";
            }
            return mess;
        }

        /// <summary>
        /// 判断正式库人员在标准库中是否存在
        /// </summary>
        private string JudgePersonExists(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string a00s = WebCommon.GetContextValue(form, request, "A00s");
            // A comma-separated id list becomes a quoted IN list, e.g. "a,b" becomes "'a','b'";
            // escaping runs first so any quote inside an id is doubled. An empty input gives "''".
            a00s = "'" + SqlEscape(a00s).Replace(",", "','") + "'";
            string strsql = "select A0101 from bap_compare_a01 where A00 in (" + a00s + ")";
            string mess = "";
            try
            {
                System.Data.DataTable dt = DataSource.ExecuteQuery(strsql);
                string message = "";
                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        // Names are joined with the full-width comma, e.g. two rows X and Y give
                        // "X，Y，", and the trailing comma is cut off on the next step.
                        message = message + row["A0101"].ToString() + "，";
                    }
                }
                if (message.Length > 0) message = message.Substring(0, message.Length - 1);
                // When names were found, they follow the "exists" text directly, e.g.
                // "标准库存在同名人员X，Y".
                mess = message == "" ? "标准库不存在同名人员" : "标准库存在同名人员" + message;
                // As in JudgePerson, true means none of the given ids are in the compare store.
                issucess = message == "" ? true : false;
            }
            catch (System.Exception ex)
            {
                mess = "判断标准库是否存在同名人员失败！";
            }
            return mess;
        }

        /// <summary>
        /// 删除人员
        /// </summary>
        private string DelPerson(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string persons = WebCommon.GetContextValue(form, request, "persons");
            // Same quoted IN list conversion as in JudgePersonExists, applied to person A00
            // values.
            persons = "'" + SqlEscape(persons).Replace(",", "','") + "'";
            string mess = "删除标准库对比人员成功！";
            // Rows in Bap_Compare_info and Bap_Compare_A02 with the same A00 are removed before
            // the A01 row, so no job or info row is left pointing at a deleted person.
            string strsql = @"delete from Bap_Compare_info where A00 in ({0});";
            strsql += @"delete from Bap_Compare_A02 where A00 in ({0});";
            strsql += @"delete from Bap_Compare_A01 where A00 in ({0});";
            // All three statements use the single placeholder {0}, so one Format argument fills
            // every IN list.
            strsql = string.Format(strsql, persons);
            try
            {
                DataSource.ExecuteNonQuery(strsql);
                issucess = true;
            }
            catch (Exception ex)
            {
                mess = "删除标准库对比人员失败！";
            }
            return mess;
        }

        /// <summary>
        /// 删除职务
        /// </summary>
        private string DelPersonZW(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string records = WebCommon.GetContextValue(form, request, "records");
            // These are RecordID values of job rows; only those A02 rows are deleted, and the A01
            // person rows stay.
            records = "'" + SqlEscape(records).Replace(",", "','") + "'";
            string mess = "删除标准库人员职务成功！";
            string strsql = @"delete from Bap_Compare_A02 where recordid in ({0});";
            strsql = string.Format(strsql, records);
            try
            {
                DataSource.ExecuteNonQuery(strsql);
                issucess = true;
            }
            catch (Exception ex)
            {
                mess = "删除标准库人员职务失败！";
            }
            return mess;
        }

        /// <summary>
        /// 匹配处理人员和人员职务
        /// </summary>
        private string MatchPerson(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string persons = WebCommon.GetContextValue(form, request, "persons");
            // The list keeps its quotes, e.g. "'a','b'", and is passed as a parameter value, so
            // the procedure receives the same quoted shape that the inline IN lists use.
            persons = "'" + SqlEscape(persons).Replace(",", "','") + "'";
            string mess = "匹配人员过程执行成功！";
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@personstr", persons) };
            try
            {
                // The returned table is not read; success only means the procedure ran without an
                // exception.
                System.Data.DataTable dt = DataSource.ExecuteQuery("proc_MatchComparPerson", parms);
                issucess = true;
            }
            catch (Exception ex)
            {
                mess = "匹配人员过程执行失败！";
            }
            return mess;
        }

        /// <summary>
        /// 查询人员信息
        /// </summary>
        private void GetPersonInfo(HttpRequest request, ActionForm form)
        {
            string a00 = WebCommon.GetContextValue(form, request, "A00");
            // A00 is escaped once here and then concatenated into all four queries below.
            a00 = SqlEscape(a00);
            // Each flag counts as set only when it equals the literal "true"; any other value,
            // including empty, counts as false.
            string isZairen_1 = WebCommon.GetContextValue(form, request, "isZairen_1");
            string isZairen_2 = WebCommon.GetContextValue(form, request, "isZairen_2");
            string isShangmc = WebCommon.GetContextValue(form, request, "isShangmc");
            string IsShangmc2 = WebCommon.GetContextValue(form, request, "IsShangmc2");

            // Reads the person from a01, not the compare table; zj, zjcpt and zjdate come from
            // database functions, and IsZaiRenShiGuan is 1 only when bjxa0109 is '1' and bjxa0110
            // contains '01', e.g. '1' and '0301' give 1 and '是'.
            string strsql = @"select distinct A00,a0101,bjxa0118,zb02.dmcpt as bjxa0118cpt,dbo.A05_A0501B_close(a01.a00) zj,dbo.A05_A0501B(A01.A00) zjcpt,dbo.GetCurGradeTime(A01.A00) zjdate,(case when bjxa0109='1' and bjxa0110 like '%01%' then 1 else 0 end) as IsZaiRenShiGuan,(case when bjxa0109='1' and bjxa0110 like '%01%' then '是' else '否' end) as IsZaiRenShiGuandesc from a01 left join zb02 on zb02.dmcod=a01.bjxa0118 where a00='" + a00 + "'; ";
            string strsqlA02 = "";
            string strsqlA02s = "";
            // Two flags choose one of four filters on a02: a false isZairen_1 adds a0255=1, a
            // false isShangmc adds BJXA0202=0. Both true returns every job row; both false applies
            // both filters. All four variants order by a0243 descending, then id.
            if (isZairen_1 == "true")
            {
                if (isShangmc == "true")
                    strsqlA02 = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt from a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' order by a02.a0243 desc,id;";
                else
                    strsqlA02 = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt from a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' and BJXA0202=0 order by a02.a0243 desc,id;";
            }
            else
            {
                if (isShangmc == "true")
                    strsqlA02 = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt from a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' and a02.a0255=1 order by a02.a0243 desc,id;";
                else
                    strsqlA02 = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt from a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' and a02.a0255=1 and BJXA0202=0 order by a02.a0243 desc,id;";
            }
            // The same four-way choice is applied to Bap_Compare_A02 using isZairen_2 and
            // IsShangmc2; these queries also return the IsExists column.
            if (isZairen_2 == "true")
            {
                if (IsShangmc2 == "true")
                    strsqlA02s = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt, IsExists from Bap_Compare_A02 a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' order by A02.a0243 desc, id;";
                else
                    strsqlA02s = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt, IsExists from Bap_Compare_A02 a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' and BJXA0202=0 order by A02.a0243 desc, id;";
            }
            else
            {
                if (IsShangmc2 == "true")
                    strsqlA02s = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt, IsExists from Bap_Compare_A02 a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' and a02.a0255=1 order by A02.a0243 desc, id;";
                else
                    strsqlA02s = "select distinct A00, ID, RecordID,A0201B, zb02.dmcpt as A0201Bcpt,BJXA0201C, A0215B,zb08.dmcpt as A0215Bcpt, A0217, A0219, zb42.dmcpt as A0219cpt,A0221, zb09.dmcpt as A0221cpt,A0243, A0245, A0255, zb14.dmcpt as A0255cpt,A0265, A0267, BJXA0203,BJ001.dmcpt as BJXA0203cpt, IsExists from Bap_Compare_A02 a02 left join zb02 on zb02.dmcod=a02.a0201b left join zb08 on zb08.dmcod=a02.a0215b left join zb42 on zb42.dmcod=a02.a0219 left join zb09 on zb09.dmcod=a02.A0221 left join zb14 on zb14.dmcod=a02.a0255 left join BJ001 on BJ001.dmcod=a02.BJXA0203 where a00='" + a00 + "' and a02.a0255=1 and BJXA0202=0 order by A02.a0243 desc, id;";
            }

            // The compare-side person reads stored A0501b, CurGradeTime and IsZaiRenShiGuan
            // instead of computing them, and takes the zjcpt caption from zb09; its aliases match
            // those of the a01 query, so both tables share column names.
            string strsqlA01s = "select distinct A00,a0101,bjxa0118,zb02.dmcpt as bjxa0118cpt,A0501b zj,zb09.dmcpt as zjcpt,CurGradeTime zjdate,IsZaiRenShiGuan,(case when IsZaiRenShiGuan=1 then '是' else '否' end) as IsZaiRenShiGuandesc, IsExists from Bap_Compare_A01 a01 left join zb02 on zb02.dmcod=a01.bjxa0118 left join zb09 on zb09.dmcod=a01.a0501b where a00='" + a00 + "'; ";
            try
            {
                // The queries run one after another; if any throws, the later ones do not run and
                // none of the four context keys is written, since every Put comes after the last
                // query.
                System.Data.DataTable dtA01 = DataSource.ExecuteQuery(strsql);
                System.Data.DataTable dtA02 = DataSource.ExecuteQuery(strsqlA02);
                System.Data.DataTable dtA01s = DataSource.ExecuteQuery(strsqlA01s);
                System.Data.DataTable dtA02s = DataSource.ExecuteQuery(strsqlA02s);

                // dtA01 and dtA02 hold the main-table data, and dtCompareA01 and dtCompareA02 hold
                // the compare-store data for the same A00.
                form.Ctx.Put("dtA01", dtA01);
                form.Ctx.Put("dtA02", dtA02);
                form.Ctx.Put("dtCompareA01", dtA01s);
                form.Ctx.Put("dtCompareA02", dtA02s);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 同步人员到正式库或是职务到正式库
        /// </summary>
        private string SynPersonA01Info(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string persons = WebCommon.GetContextValue(form, request, "persons");
            // Both lists are built whatever syntype is, and an empty input becomes "''", so the
            // procedure always receives two list parameters.
            persons = "'" + SqlEscape(persons).Replace(",", "','") + "'";
            string records = WebCommon.GetContextValue(form, request, "records");
            records = "'" + SqlEscape(records).Replace(",", "','") + "'";
            string syntype = WebCommon.GetContextValue(form, request, "syntype");
            // Syntype "2" selects the job-record prefix and every other value the person prefix;
            // "成功!" or "失败！" is appended later.
            string mess = syntype == "2" ? "同步任职记录过程执行" : "同步人员过程执行";
            // The procedure gets the sync type and both quoted id lists as parameters.
            SqlParameter[] parms = new SqlParameter[] {
                new SqlParameter("@type", syntype),
                new SqlParameter("@personidstr", persons),
                new SqlParameter("@recordidstr", records) };
            try
            {
                // The returned table is expected to carry an issyn column and an a0101 column,
                // which the next lines read for each person that could not be synced.
                System.Data.DataTable dt = DataSource.ExecuteQuery("proc_SynComparePerson", parms);
                issucess = true;
                // The success text is set first and may be replaced below when some rows did not
                // sync.
                mess += "成功!";
                // DataTable.Select with "issyn=False" keeps the rows whose issyn value is false.
                System.Data.DataRow[] notSyns = dt.Select("issyn=False");
                if (notSyns.Length > 0)
                {
                    // A single unsynced row makes the whole call report failure.
                    issucess = false;
                    string names = "";
                    for (int i = 0; i < notSyns.Length; i++)
                    {
                        string name = notSyns[i]["a0101"] + "";
                        // Names are joined with "、", e.g. A and B give "A、B".
                        names = names == "" ? name : names + "、" + name;
                    }
                    // Only syntype "2" and "3" replace the message; for any other syntype with
                    // unsynced rows, the success text stays while issucess is false.
                    if (syntype == "2")
                    {
                        mess = "人员" + names + "职务同步失败，人员在标准库中不存在,故不能同步职务";
                    }
                    if (syntype == "3")
                    {
                        mess = "人员" + names + "同步失败，人员在正式库中不存在,故不能同步人员";
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure word is appended to the prefix chosen above, e.g. "同步人员过程执行失败！".
                mess += "失败！";
            }
            return mess;
        }

        /// <summary>
        /// 修改人员信息
        /// </summary>
        private string AlterPersonBZJBInfo(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string A00 = WebCommon.GetContextValue(form, request, "A00");
            string bjxa0118 = WebCommon.GetContextValue(form, request, "bjxa0118");
            string a0501b = WebCommon.GetContextValue(form, request, "a0501b");
            string curgratetime = WebCommon.GetContextValue(form, request, "curgratetime");
            string IsZaiRenShiGuan = WebCommon.GetContextValue(form, request, "IsZaiRenShiGuan");
            // An empty value becomes the bare SQL literal null and anything else a quoted, escaped
            // string, e.g. "" gives null and "12" gives '12'.
            bjxa0118 = bjxa0118 == "" ? "null" : "'" + SqlEscape(bjxa0118) + "'";
            a0501b = a0501b == "" ? "null" : "'" + SqlEscape(a0501b) + "'";
            curgratetime = curgratetime == "" ? "null" : "'" + SqlEscape(curgratetime) + "'";
            int zaiRen;
            // Only an integer is written, unquoted; "1" gives 1, while "yes" or "" gives null.
            IsZaiRenShiGuan = int.TryParse(IsZaiRenShiGuan, out zaiRen) ? zaiRen.ToString() : "null";
            // Updates four columns of the one row with this A00; the request key "curgratetime"
            // feeds the column curgradetime.
            string strsql = " update bap_compare_a01 set bjxa0118={0},a0501b={1},curgradetime={2},IsZaiRenShiGuan={3} where a00='{4}';";
            string mess = "更新人员基本信息成功";
            try
            {
                // Format runs inside the try, so a failure while building the text is also
                // reported as a failed update.
                strsql = string.Format(strsql, bjxa0118, a0501b, curgratetime, IsZaiRenShiGuan, SqlEscape(A00));
                // An A00 that matches no row updates nothing and raises no SQL error, so it still
                // reports success.
                DataSource.ExecuteNonQuery(strsql);
                issucess = true;
            }
            catch (Exception ex)
            {
                mess = "更新人员基本信息失败！";
            }
            return mess;
        }

        /// <summary>
        /// 修改人员职务
        /// </summary>
        private string AlterPersonBZZWInfo(HttpRequest request, ActionForm form, ref bool issucess)
        {
            string a00 = WebCommon.GetContextValue(form, request, "A00");
            string ID = WebCommon.GetContextValue(form, request, "ID");
            string recordid = WebCommon.GetContextValue(form, request, "recordid");
            string a0201b = WebCommon.GetContextValue(form, request, "a0201b");
            string bjxa0201c = WebCommon.GetContextValue(form, request, "bjxa0201c");
            string a0215b = WebCommon.GetContextValue(form, request, "a0215b");
            string a0217 = WebCommon.GetContextValue(form, request, "a0217");
            string a0221 = WebCommon.GetContextValue(form, request, "a0221");
            string a0255 = WebCommon.GetContextValue(form, request, "a0255");
            string a0245 = WebCommon.GetContextValue(form, request, "a0245");
            string a0243 = WebCommon.GetContextValue(form, request, "a0243");
            string a0265 = WebCommon.GetContextValue(form, request, "a0265");
            string a0267 = WebCommon.GetContextValue(form, request, "a0267");
            string a0219 = WebCommon.GetContextValue(form, request, "a0219");
            string bjxa0203 = WebCommon.GetContextValue(form, request, "bjxa0203");

            // The same empty-to-null rule is applied to all twelve job fields before they are
            // placed unquoted into the SQL.
            a0201b = a0201b == "" ? "null" : "'" + SqlEscape(a0201b) + "'";
            bjxa0201c = bjxa0201c == "" ? "null" : "'" + SqlEscape(bjxa0201c) + "'";
            a0215b = a0215b == "" ? "null" : "'" + SqlEscape(a0215b) + "'";
            a0217 = a0217 == "" ? "null" : "'" + SqlEscape(a0217) + "'";
            a0221 = a0221 == "" ? "null" : "'" + SqlEscape(a0221) + "'";
            a0255 = a0255 == "" ? "null" : "'" + SqlEscape(a0255) + "'";
            a0245 = a0245 == "" ? "null" : "'" + SqlEscape(a0245) + "'";
            a0243 = a0243 == "" ? "null" : "'" + SqlEscape(a0243) + "'";
            a0265 = a0265 == "" ? "null" : "'" + SqlEscape(a0265) + "'";
            a0267 = a0267 == "" ? "null" : "'" + SqlEscape(a0267) + "'";
            a0219 = a0219 == "" ? "null" : "'" + SqlEscape(a0219) + "'";
            bjxa0203 = bjxa0203 == "" ? "null" : "'" + SqlEscape(bjxa0203) + "'";
            int idValue;
            // ID is written only on the insert path; a non-integer ID is stored as null.
            ID = int.TryParse(ID, out idValue) ? idValue.ToString() : "null";

            // Upsert keyed on recordid: an existing row gets its twelve fields updated, otherwise
            // a new row is inserted. A00 and ID are only used on the insert path.
            string strsql = " if exists(select recordid from bap_compare_a02 where recordid='{12}') ";
            string strUpdate = " update bap_compare_a02 set a0201b={0},bjxa0201c={1},a0215b={2},a0217={3},a0221={4},a0255={5},a0243={6},a0245={7},a0265={8},a0267={9},a0219={10},bjxa0203={11} where recordid='{12}';";
            // Placeholder numbers follow the Format argument order, not the column list, e.g.
            // A0219 takes {10}, A0243 takes {6} and A0255 takes {5}; new rows start with IsExists
            // 0.
            string strInsert = " insert into bap_compare_a02(A00, RecordID, ID, A0201B, BJXA0201C, A0215B, A0217, A0219, A0221, A0243, A0245, A0255, A0265, A0267, BJXA0203, IsExists) values('{13}','{12}',{14},{0},{1},{2},{3},{10},{4},{6},{7},{5},{8},{9},{11},0);";
            // IF and ELSE each govern a single statement, so the T-SQL batch needs no BEGIN and
            // END.
            strsql += strUpdate + " else " + strInsert;
            string mess = "保存人员职务信息成功";
            try
            {
                // Arguments 0 to 11 are the prepared field literals, 12 the escaped recordid, 13
                // the escaped A00 and 14 the ID text.
                strsql = string.Format(strsql, a0201b, bjxa0201c, a0215b, a0217, a0221, a0255, a0243, a0245, a0265, a0267, a0219, bjxa0203, SqlEscape(recordid), SqlEscape(a00), ID);
                DataSource.ExecuteNonQuery(strsql);
                issucess = true;
            }
            catch (Exception ex)
            {
                mess = "保存人员职务信息失败！";
            }
            return mess;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so a value can sit inside a quoted SQL literal, e.g.
            // O'Neil becomes O''Neil; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
