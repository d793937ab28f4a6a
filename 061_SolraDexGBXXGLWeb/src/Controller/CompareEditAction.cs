/*
 * Handles one request about comparison records: Execute reads a "type" value and a "forward" name,
 * calls at most one handler, and always returns the forward named by "forward" (or "success" when
 * it is empty). Each handler builds T-SQL text from fixed fragments plus request values escaped by
 * EscapeSqlValue, runs it through DataSource, and puts its result on the form or its Ctx for the
 * view. GetCompareInfo and GetCompareInfoSQL assemble the same join chain: the latest batch per
 * a00 and Jb01Cod, limited to the union of two permission queries and to Status=0. The first pages
 * that chain into JSON through GetJsonString; the second stores it whole as display SQL.
 * GetPersonInfo and DoCheck join several rows' error columns with "<br />", and
 * DoCheckForAddPerson moves A00 across three tables before closing open records.
 */
using System;
using System.Linq;
using System.Text;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Web.Script.Serialization;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 信息维护构件
    /// </summary>
    public class CompareEditAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 获取参数

            // type selects the handler; an empty or unmatched value runs no handler and only
            // forwards.
            string type = WebCommon.GetContextValue(form, request, "type");
            string Forward = WebCommon.GetContextValue(form, request, "forward");

            // An empty forward falls back to "success", so FindForward always receives a name.
            Forward = Forward == "" ? "success" : Forward;

            #endregion

            #region 调用相关函数

            if (type == "getCompareInfo")
            {
                // Paging runs only when both limit and start are present; int.Parse throws on
                // non-numeric text, and nothing here catches it.
                if (!string.IsNullOrEmpty(request["limit"]) && !string.IsNullOrEmpty(request["start"]))
                {
                    int limit = int.Parse(request["limit"]);
                    int start = int.Parse(request["start"]);

                    GetCompareInfo(form, limit, start);
                }
            }
            else if (type == "addPersonInfo")
            {
                // AddPersonInfo is called only when personId is non-empty.
                if (!string.IsNullOrEmpty(request["personId"]))
                {
                    string personId = request["personId"];

                    AddPersonInfo(form, personId);
                }
            }
            else if (type == "getPersonInfo")
            {
                if (!string.IsNullOrEmpty(request["personId"]))
                {
                    string personId = request["personId"];
                    // rid is not checked; a null rid passes through EscapeSqlValue as null, and
                    // StringBuilder.Append(null) adds nothing, so the query then compares rid with
                    // ''.
                    string rid = request["rid"];

                    GetPersonInfo(form, rid, personId);
                }
            }
            else if (type == "getCheckInfo")
            {
                // Unlike the branches above, these values come through GetContextValue and reach
                // the handler without an emptiness check.
                string isbz = WebCommon.GetContextValue(form, request, "isbzry");
                string personId = WebCommon.GetContextValue(form, request, "personId");

                DoCheck(form, isbz, personId);
            }
            else if (type == "addPersonCheck")
            {
                string pid = WebCommon.GetContextValue(form, request, "pid");
                string formValue = WebCommon.GetContextValue(form, request, "formValue");

                DoCheckForAddPerson(form, pid, formValue);
            }
            else if (type == "getCompareInfoSQL")
            {
                GetCompareInfoSQL(form);
            }

            #endregion

            return mapping.FindForward(Forward);
        }

        /// <summary>
        /// 获取比对信息
        /// </summary>
        /// <param name="form"></param>
        /// <param name="pageSize"></param>
        /// <param name="start"></param>
        public void GetCompareInfo(ActionForm form, int pageSize, int start)
        {
            // The outer query keeps the first pageSize rows whose one-based ROW_NUMBER (ordered by
            // a01_order) is above start. With start=20 and pageSize=10, it returns rows 21 to 30.
            StringBuilder sb = new StringBuilder("select top ");
            sb.Append(pageSize);
            sb.Append(" * from ( SELECT ROW_NUMBER() OVER (ORDER BY a01_order) AS RowNumber,* FROM ");
            sb.Append("(");

            StringBuilder sb2 = new StringBuilder("select ");
            // distinct removes identical rows that the joins below can produce for one record.
            StringBuilder sb3 = new StringBuilder(" distinct RID,isbzry,Bap_Compare_Info.a00,IsNull(Bap_Compare_Batch.BatchDate,getdate()) as BatchDate,Bap_Compare_Info.a0101,jb01.dmcod,jb01.dmcpt,a01_function.a01_order,a01_function.A02_A0215_All_MingCe,Bap_Compare_Info.Error,Bap_Compare_Info.A01Error,Bap_Compare_Info.A02Error,Bap_Compare_Info.A05Error ");

            // The left join keeps records that have no a01_function row, leaving a01_order and the
            // post text null; the inner joins drop records that have no matching jb01 code or
            // batch.
            StringBuilder sb4 = new StringBuilder(" from Bap_Compare_Info left join a01_function  on a01_function.a00=Bap_Compare_Info.a00 inner join jb01 on jb01.dmcod=Bap_Compare_Info.jb01cod inner join Bap_Compare_Batch on Bap_Compare_Batch.BatchId=Bap_Compare_Info.BatchId ");

            StringBuilder sb5 = new StringBuilder("inner join ( ");
            // Subquery T finds the newest batch date for each a00 and Jb01Cod pair, with a null
            // BatchDate counted as the current time. Joining back on that date keeps only rows
            // from the latest batch.
            sb5.Append("select Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod,max(ISNULL(Bap_Compare_Batch.BatchDate,getdate())) as BD from Bap_Compare_Info inner join Bap_Compare_Batch on Bap_Compare_Info.BatchId=Bap_Compare_Batch.BatchId group by Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod");
            sb5.Append(") as T on Bap_Compare_Info.a00=T.a00 and Bap_Compare_Info.Jb01Cod=T.Jb01Cod and IsNull(Bap_Compare_Batch.BatchDate,getDate())=T.BD  ");

            StringBuilder sb6 = new StringBuilder("inner join ( ");
            // The two permission queries are unioned into C; only records whose a00 appears in C
            // are returned.
            sb6.Append(CompareQueryAction.GetBZDataBasePersonRight());
            sb6.Append(" union ");
            sb6.Append(UserRight.GetPersonRight());
            sb6.Append(" ) as C on C.a00=dbo.Bap_Compare_Info.a00");

            // Only Status=0 rows are listed; DoCheckForAddPerson sets matching rows to status 1,
            // which removes them from this list.
            StringBuilder sb7 = new StringBuilder(" where Status=0");

            // sb8 is the unpaged inner query, kept apart so its full row count can be read for
            // totalProperty.
            StringBuilder sb8 = new StringBuilder(sb2.ToString());
            sb8.Append(sb3);
            sb8.Append(sb4);
            sb8.Append(sb5);
            sb8.Append(sb6);
            sb8.Append(sb7);

            sb.Append(sb8);

            sb.Append(") as A ");
            sb.Append(" ) as B  WHERE RowNumber > ");
            sb.Append(start);

            DataTable dt = DataSource.ExecuteQuery(sb.ToString());
            // The total runs the whole inner query a second time and counts the returned rows in
            // memory.
            int count = DataSource.ExecuteQuery(sb8.ToString()).Rows.Count;

            string result = GetJsonString(count, dt);

            // The JSON goes on the form itself, while the other handlers write to form.Ctx.
            form.Put("compareInfo", result);
        }

        /// <summary>
        /// 增加人员信息
        /// </summary>
        /// <param name="form"></param>
        /// <param name="personId"></param>
        public void AddPersonInfo(ActionForm form, string personId)
        {
        }

        /// <summary>
        /// 获取人员比对信息
        /// </summary>
        /// <param name="form"></param>
        /// <param name="rid"></param>
        /// <param name="personId"></param>
        public void GetPersonInfo(ActionForm form, string rid, string personId)
        {
            // rid and personId sit inside quoted literals, so single quotes in them are doubled
            // first.
            StringBuilder sb = new StringBuilder("select Error, A01Error,A02Error,A05Error,isbzry from Bap_Compare_Info where rid='");
            sb.Append(EscapeSqlValue(rid));
            sb.Append("' and a00='");
            sb.Append(EscapeSqlValue(personId));
            sb.Append("'");

            DataTable dt = DataSource.ExecuteQuery(sb.ToString());

            if (dt.Rows.Count > 0)
            {
                string errorInfo = string.Empty;
                string baseInfo = string.Empty;
                string offerInfo = string.Empty;
                string leaveInfo = string.Empty;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    #region 批量替换<br />标签

                    // A separator is added at the start of each row after the first, and only to a
                    // field that already holds text. A01Error values "x", "", "y" give "x<br /><br
                    // />y", and an empty first row never produces a leading "<br />".
                    if (i != 0)
                    {
                        if (errorInfo != string.Empty)
                        {
                            errorInfo += "<br />";
                        }
                        if (baseInfo != string.Empty)
                        {
                            baseInfo += "<br />";
                        }
                        if (offerInfo != string.Empty)
                        {
                            offerInfo += "<br />";
                        }
                        if (leaveInfo != string.Empty)
                        {
                            leaveInfo += "<br />";
                        }
                    }

                    #endregion

                    #region 解析错误信息

                    // Error text is collected only from rows whose isbzry is "0"; the A01, A02 and
                    // A05 columns are collected from every row.
                    if (dt.Rows[i]["Error"].ToString() != string.Empty && dt.Rows[i]["isbzry"].ToString() == "0")
                    {
                        errorInfo += dt.Rows[i]["Error"].ToString();
                    }

                    baseInfo += dt.Rows[i]["A01Error"].ToString();
                    offerInfo += dt.Rows[i]["A02Error"].ToString();
                    leaveInfo += dt.Rows[i]["A05Error"].ToString();

                    #endregion
                }

                form.Ctx.Put("Error", errorInfo);
                form.Ctx.Put("A01Error", baseInfo);
                form.Ctx.Put("A02Error", offerInfo);
                form.Ctx.Put("A05Error", leaveInfo);

                // isbzry is read from the first row only.
                form.Ctx.Put("isbzry", dt.Rows[0]["isbzry"].ToString());
            }

            // personId is always put on the context; when no row matched, the error keys are left
            // unset.
            form.Ctx.Put("personId", personId);
        }

        /// <summary>
        /// 获取数据的Json格式
        /// </summary>
        /// <param name="count"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string GetJsonString(int count, DataTable dt)
        {
            // The output is a JavaScript object literal with unquoted keys and single-quoted
            // strings, not strict JSON. totalProperty is the unpaged count, and root holds only
            // this page's rows.
            StringBuilder sb = new StringBuilder("{");

            sb.Append("totalProperty:");
            sb.Append(count);

            sb.Append(",");

            sb.Append("root:");
            sb.Append("[");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(",");
                }

                sb.Append("{");

                sb.Append("name:'");

                // name is an anchor whose href calls showWindow with RID, a00, a0101 and a mode
                // string. Its arguments pass through EncodeLinkArg because they sit inside double
                // quotes within the outer single-quoted literal.
                sb.Append("<a href=javascript:showWindow(\"");
                sb.Append(EncodeLinkArg(dt.Rows[i]["RID"].ToString()));
                sb.Append("\",\"");
                sb.Append(EncodeLinkArg(dt.Rows[i]["a00"].ToString()));
                sb.Append("\",\"");
                sb.Append(EncodeLinkArg(dt.Rows[i]["a0101"].ToString()));
                sb.Append("\",\"");
                // The mode is "addperson" only when Error is non-empty and isbzry is "1"; every
                // other row gets "editperson".
                if (!string.IsNullOrEmpty(dt.Rows[i]["Error"].ToString()) && dt.Rows[i]["isbzry"].ToString() == "1")
                {
                    sb.Append("addperson");
                }
                else
                {
                    sb.Append("editperson");
                }
                sb.Append("\")>");
                sb.Append(EncodeJsonText(dt.Rows[i]["a0101"].ToString()));
                sb.Append("</a>");

                sb.Append("',");

                sb.Append("departmentalism:'");
                sb.Append(EncodeJsonText(dt.Rows[i]["dmcpt"].ToString()));
                sb.Append("',");

                sb.Append("bussiness:'");
                sb.Append(EncodeJsonText(dt.Rows[i]["A02_A0215_All_MingCe"].ToString()));
                sb.Append("',");

                sb.Append("errorInfo:'");

                // A non-empty Error replaces all detail text. Otherwise A01Error and A05Error
                // follow the first header label and A02Error follows the second. For example,
                // A01Error "a" and A02Error "b" give header1<br />a<br />header2<br />b.
                if (!string.IsNullOrEmpty(dt.Rows[i]["Error"].ToString()))
                {
                    sb.Append(EncodeJsonText(dt.Rows[i]["Error"].ToString()));
                }
                else
                {
                    if (!string.IsNullOrEmpty(dt.Rows[i]["A01Error"].ToString()) || !string.IsNullOrEmpty(dt.Rows[i]["A05Error"].ToString()))
                    {
                        sb.Append("基本信息:<br />");
                    }

                    if (!string.IsNullOrEmpty(dt.Rows[i]["A01Error"].ToString()))
                    {
                        sb.Append(EncodeJsonText(dt.Rows[i]["A01Error"].ToString()));
                        sb.Append("<br />");
                    }

                    if (!string.IsNullOrEmpty(dt.Rows[i]["A05Error"].ToString()))
                    {
                        sb.Append(EncodeJsonText(dt.Rows[i]["A05Error"].ToString()));
                        sb.Append("<br />");
                    }

                    if (!string.IsNullOrEmpty(dt.Rows[i]["A02Error"].ToString()))
                    {
                        sb.Append("职务信息:<br />");
                        sb.Append(EncodeJsonText(dt.Rows[i]["A02Error"].ToString()));
                    }
                }

                sb.Append("'");

                sb.Append("}");
            }

            sb.Append("]");

            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// 获取比对信息SQL语句
        /// </summary>
        /// <param name="form"></param>
        public void GetCompareInfoSQL(ActionForm form)
        {
            string sql = string.Empty;

            StringBuilder sb2 = new StringBuilder("select ");
            // These are the same joins and filters as GetCompareInfo, with display-name aliases.
            // The result column merges errors in SQL by the rule GetJsonString applies in C#, but
            // without "<br />" separators; ISNULL keeps one null column from nulling the whole
            // concatenation.
            StringBuilder sb3 = new StringBuilder("  distinct RID as 信息编号,a01_order as 人员排序编号,Bap_Compare_Info.a00 as 人员编号,a0101 as 姓名,jb01.dmcpt as 处室,a01_function.A02_A0215_All_MingCe as 单位及职务,(case when ISNULL(Bap_Compare_Info.Error,'')<>'' then Bap_Compare_Info.Error ELSE (case when ISNULL(Bap_Compare_Info.A01Error,'')+ISNULL(Bap_Compare_Info.A05Error,'')='' then '' ELSE ('基本信息：'+ISNULL(Bap_Compare_Info.A01Error,'')+ISNULL(Bap_Compare_Info.A05Error,''))  end)+(case ISNULL(Bap_Compare_Info.A02Error,'') when  '' then '' ELSE ('职级信息：'+Bap_Compare_Info.A02Error)  end) end) as 审核结果  ");

            StringBuilder sb4 = new StringBuilder(" from Bap_Compare_Info left join a01_function  on a01_function.a00=Bap_Compare_Info.a00 inner join jb01 on jb01.dmcod=Bap_Compare_Info.jb01cod inner join Bap_Compare_Batch on Bap_Compare_Batch.BatchId=Bap_Compare_Info.BatchId ");

            StringBuilder sb5 = new StringBuilder("inner join ( ");
            sb5.Append("select Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod,max(ISNULL(Bap_Compare_Batch.BatchDate,getdate())) as BD from Bap_Compare_Info inner join Bap_Compare_Batch on Bap_Compare_Info.BatchId=Bap_Compare_Batch.BatchId group by Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod");
            sb5.Append(") as T on Bap_Compare_Info.a00=T.a00 and Bap_Compare_Info.Jb01Cod=T.Jb01Cod and IsNull(Bap_Compare_Batch.BatchDate,getDate())=T.BD  ");

            StringBuilder sb6 = new StringBuilder("inner join ( ");
            sb6.Append(CompareQueryAction.GetBZDataBasePersonRight());
            sb6.Append(" union ");
            sb6.Append(UserRight.GetPersonRight());
            sb6.Append(" ) as C on C.a00=dbo.Bap_Compare_Info.a00");

            StringBuilder sb7 = new StringBuilder(" where Status=0");

            // The rows are ordered by a01_order instead of paged, and the SQL text is only stored
            // on the context, never executed here.
            StringBuilder sb8 = new StringBuilder(" order by a01_order");

            StringBuilder sb9 = new StringBuilder(sb2.ToString());
            sb9.Append(sb3);
            sb9.Append(sb4);
            sb9.Append(sb5);
            sb9.Append(sb6);
            sb9.Append(sb7);
            sb9.Append(sb8);

            sql = sb9.ToString();

            form.Ctx.Put("compareInfoSQL", sql);
        }

        /// <summary>
        /// 审核功能
        /// </summary>
        /// <param name="form"></param>
        /// <param name="isbz"></param>
        /// <param name="persons"></param>
        public void DoCheck(ActionForm form, string isbz, string persons)
        {
            // A comma list becomes a quoted list, so a,b becomes 'a','b'. Quotes inside the ids
            // are doubled first so they stay inside each literal.
            persons = "'" + persons.Replace("'", "''").Replace(",", "','") + "'";

            // Only personidstr and isbz vary; type is fixed at 1, sqljoin and sqlwhere are empty,
            // and isReBulit is "0".
            SqlParameter[] parameters = new SqlParameter[] {
                new SqlParameter("@type",1)
                ,new SqlParameter("@personidstr", persons)
                ,new SqlParameter("@sqljoin", "")
                ,new SqlParameter("@sqlwhere", "")
                ,new SqlParameter("@isbz", isbz)
                ,new SqlParameter("@isReBulit", "0")
            };

            try
            {
                // The name proc_ComparePerson and these parameters are passed to
                // DataSource.ExecuteQuery, and the returned rows are read like a query result.
                DataTable dt = DataSource.ExecuteQuery("proc_ComparePerson", parameters);

                if (dt.Rows.Count > 0)
                {
                    string baseInfo = string.Empty;
                    string offerInfo = string.Empty;
                    string leaveInfo = string.Empty;

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        #region 批量替换<br />标签

                        // Separators follow the same rule as in GetPersonInfo; no Error column is
                        // read here.
                        if (i != 0)
                        {
                            if (baseInfo != string.Empty)
                            {
                                baseInfo += "<br />";
                            }
                            if (offerInfo != string.Empty)
                            {
                                offerInfo += "<br />";
                            }
                            if (leaveInfo != string.Empty)
                            {
                                leaveInfo += "<br />";
                            }
                        }

                        #endregion

                        baseInfo += dt.Rows[i]["A01Error"].ToString();
                        offerInfo += dt.Rows[i]["A02Error"].ToString();
                        leaveInfo += dt.Rows[i]["A05Error"].ToString();
                    }

                    form.Ctx.Put("A01Error", baseInfo);
                    form.Ctx.Put("A02Error", offerInfo);
                    form.Ctx.Put("A05Error", leaveInfo);

                    // isSuccess is set only when at least one row came back. With no rows, or when
                    // an exception is caught, nothing is put on the context.
                    form.Ctx.Put("isSuccess", "true");
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 审核功能
        /// </summary>
        /// <param name="form"></param>
        /// <param name="pid"></param>
        /// <param name="formValue"></param>
        public void DoCheckForAddPerson(ActionForm form, string pid, string formValue)
        {
            // Both values go into quoted literals in every statement below, so their quotes are
            // doubled once here.
            string safePid = EscapeSqlValue(pid);
            string safeFormValue = EscapeSqlValue(formValue);

            StringBuilder sb = new StringBuilder("update Bap_Compare_Info set A00='");
            sb.Append(safeFormValue);
            sb.Append("' where A00='");
            sb.Append(safePid);
            sb.Append("'");

            StringBuilder sb2 = new StringBuilder("update Bap_Compare_A02 set A00='");
            sb2.Append(safeFormValue);
            sb2.Append("' where A00='");
            sb2.Append(safePid);
            sb2.Append("'");

            StringBuilder sb3 = new StringBuilder("update Bap_Compare_A01 set A00='");
            sb3.Append(safeFormValue);
            sb3.Append("' where A00='");
            sb3.Append(safePid);
            sb3.Append("'");

            // The three updates move rows from pid to formValue in Bap_Compare_Info,
            // Bap_Compare_A02 and Bap_Compare_A01 as separate statements. The status update must
            // come after them, because it selects by the new A00 value.
            DataSource.ExecuteNonQuery(sb.ToString());
            DataSource.ExecuteNonQuery(sb2.ToString());
            DataSource.ExecuteNonQuery(sb3.ToString());

            // Open records for the new id move from status 0 to 1 only when isbzry=1 and error is
            // non-empty; error<>'' also skips null errors. Those rows then drop out of the
            // Status=0 listing.
            string updateSql = "update Bap_Compare_Info set status=1 where status=0 and isbzry=1 and error<>'' and a00='" + safeFormValue + "'";

            DataSource.ExecuteNonQuery(updateSql);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // null comes back as null; otherwise each single quote is doubled, so a'b becomes a''b
            // for use inside a quoted T-SQL literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 编码显示文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EncodeJsonText(string value)
        {
            // HTML encoding runs first, so markup shows as text: <b> becomes &lt;b&gt;. JavaScript
            // escaping then keeps quotes and backslashes from ending the single-quoted literal.
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(value));
        }

        /// <summary>
        /// 编码链接参数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EncodeLinkArg(string value)
        {
            return HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(value).Replace(" ", "\\u0020"));
        }
    }
}
