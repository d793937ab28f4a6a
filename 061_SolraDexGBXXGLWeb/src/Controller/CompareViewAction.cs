/*
 * Serves the comparison-result page. On first load it fills the batch and department drop-downs.
 * Later it runs the filtered result query, or builds its SQL text for the view. Execute routes on
 * "type": an empty type fills the lists, "getCompareInfo" queries one request's page, and
 * "getCompareInfoSQL" only produces SQL. The three filters (batch, department, state) travel
 * through the ASP.NET session. A first-page query stores them, and both later pages and the SQL
 * export read them back. GetCompareInfo and GetCompareInfoSQL assemble the same joins and
 * conditions piece by piece. They borrow CompareQueryAction.GetBZDataBasePersonRight for the
 * rights subquery.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using Newtonsoft.Json;
using System.Data;
using System.Text;

namespace SolraDex.GBXXGL.Web.Controller
{
    class CompareViewAction:Action
    {
        /// <summary>
        /// 查看比对结果
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // An empty type marks the initial page load; any other value selects a data request.
            string type=WebCommon.GetContextValue(form,request,"type");//通过类型来判断是初始加载还是后续加载
            string forwardValue = WebCommon.GetContextValue(form, request, "forward");
            // The forward name comes from the request and falls back to "success".
            forwardValue = forwardValue == "" ? "success" : forwardValue;
            if (string .IsNullOrEmpty(type))
            {
                FillCompareBatch(form);//填充比对批次项
                FillDepartmentalism(form);//填充处室项
            }
            else if (type == "getCompareInfo")//点击查询按钮，查询比对结果的基础数据
            {
                // int.Parse throws when limit or start is missing or not a number, so both must
                // always be sent.
                int limit = int.Parse(request["limit"]);
                int start = int.Parse(request["start"]);
                //在session中保存第一次点击查询按钮所传来的值
                if (start == 0)
                {
                    // The session is refreshed only on the first page (start 0) and only when all
                    // three filters arrive. Later pages reuse the stored filters, so paging keeps
                    // the filters of the first query.
                    if (request["batch"] != null && request["departmentalism"] != null && request["state"] != null)
                    {
                        HttpContext.Current.Session["batch"] = request["batch"].ToString();//比对批次
                        HttpContext.Current.Session["departmentalism"] = request["departmentalism"].ToString();//处室
                        HttpContext.Current.Session["state"] = request["state"].ToString();//状态（表示处理状态）
                    }
                }
                // Convert.ToString turns a session key that was never set into an empty string
                // rather than null.
                GetCompareInfo(form, Convert.ToString(System.Web.HttpContext.Current.Session["batch"]), Convert.ToString(System.Web.HttpContext.Current.Session["departmentalism"]), Convert.ToString(System.Web.HttpContext.Current.Session["state"]), limit, start);
            }
            else if (type == "getCompareInfoSQL")
            {
                // The SQL text is built only after a query has stored all three filters. Otherwise
                // compareInfoSQL is not put in the context.
                if (!string.IsNullOrEmpty(Convert.ToString(HttpContext.Current.Session["batch"])) && !string.IsNullOrEmpty(Convert.ToString(HttpContext.Current.Session["departmentalism"])) && !string.IsNullOrEmpty(Convert.ToString(HttpContext.Current.Session["state"])))
                {
                    GetCompareInfoSQL(form, System.Web.HttpContext.Current.Session["batch"].ToString(), System.Web.HttpContext.Current.Session["departmentalism"].ToString(), System.Web.HttpContext.Current.Session["state"].ToString());
                }
            }
            return mapping.FindForward(forwardValue);
        }
        #region 私有方法

        /// <summary>
        /// 填充数据比对批次项
        /// </summary>
        /// <param name="form">上下文</param>
        private void FillCompareBatch(ActionForm form)
        {
            // Lists only batches that have a date and at least one Bap_Compare_Info row, newest
            // first. The left join to a01_function does not remove any rows.
            string sql = " select DISTINCT Bap_Compare_Batch.BatchID,Bap_Compare_Batch.BatchDate  " +
                @"from 
Bap_Compare_Batch
inner join Bap_Compare_Info on Bap_Compare_Batch.BatchId = Bap_Compare_Info.BatchId
left join a01_function on a01_function.a00 = Bap_Compare_Info.a00
where 
BatchDate IS NOT NULL
AND Bap_Compare_Info.BatchId IS NOT null
ORDER BY BatchDate DESC";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // The rows are copied into a table with string columns so the formatted date text can
            // be stored in place of the raw value.
            DataTable dtName = new DataTable("tdt");
            dtName.Columns.Add("BatchId", Type.GetType("System.String"));
            dtName.Columns.Add("BatchDate", Type.GetType("System.String"));
            foreach (DataRow item in dt.Rows)
            {
                if (item["BatchDate"].ToString() != string.Empty)
                {
                    DataRow dr = dtName.NewRow();
                    dr["BatchId"] = item["BatchId"].ToString();
                    // ToLongDateString formats the date with the server's current culture.
                    dr["BatchDate"] = DateTime.Parse(item["BatchDate"].ToString()).ToLongDateString();
                    dtName.Rows.Add(dr);
                }
                else
                {
                    // A batch with an empty date text is shown with today's date.
                    DataRow dr = dtName.NewRow();
                    dr["BatchId"] = item["BatchId"];
                    dr["BatchDate"] = DateTime.Now.ToLongDateString();
                    dtName.Rows.Add(dr);
                }
            }
            form.Ctx.Put("dtBatch", dtName);
        }

        /// <summary>
        /// 填充处室
        /// </summary>
        /// <param name="form">上下文</param>
        private void FillDepartmentalism(ActionForm form)
        {
            StringBuilder sql = new StringBuilder("select distinct jb01.Dmcod,jb01.DmCpt,jb01.InpFrq from jb01 ");
            sql.Append("inner join (");
            //一个用户可能管理多个单位，要求仅显示该用户管理的单位
            sql.Append(UserRight.GetJB01Right());
            // Only department codes '1' to '5' are offered. They must also be in the user's JB01
            // right set and belong to the current node id, and they are ordered by InpFrq.
            sql.Append(") as rt on rt.dmcod=jb01.dmcod where jb01.dmcod in ('1','2','3','4','5') and jb01.nodeid='");
            sql.Append(UserRight.GetNodeId());
            sql.Append("' order by jb01.InpFrq");
            DataTable dt = DataSource.ExecuteQuery(sql.ToString());
            form.Ctx.Put("dtDepartmentalism",dt);
        }

        /// <summary>
        /// 获取比对结果
        /// </summary>
        /// <param name="form">上下文</param>
        /// <param name="batch">批次</param>
        /// <param name="departmentalism">处室</param>
        /// <param name="state">状态</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="start">开始位置</param>
        private void GetCompareInfo(ActionForm form, string batch, string departmentalism, string state, int pageSize, int start)
        {
            // The query is the inner select sqlTmp wrapped twice. Alias A holds the joined rows
            // and B adds a RowNumber ordered by dmcod and a01_order. The outer WHERE then applies
            // the error filter.
            StringBuilder sqlCount = new StringBuilder("select ");
            StringBuilder sqlNoCount = new StringBuilder("select ");

            sqlCount.Append(" * from ( SELECT ROW_NUMBER() OVER (ORDER BY dmcod,a01_order) AS RowNumber,* FROM ");

            sqlNoCount.Append(" * from ( SELECT ROW_NUMBER() OVER (ORDER BY dmcod,a01_order) AS RowNumber,* FROM ");

            sqlCount.Append("(");
            sqlNoCount.Append("(");
            StringBuilder sql = new StringBuilder("select ");
            // errorinfo shows Error when it is non-empty. Otherwise it concatenates A01Error,
            // A05Error and A02Error, with null counted as empty.
            StringBuilder cloumns = new StringBuilder(" distinct RID,Bap_Compare_Info.a00,IsNull(Bap_Compare_Batch.BatchDate,getdate()) as BatchDate,Bap_Compare_Info.a0101,jb01.dmcod,jb01.dmcpt,a01_function.a01_order,a01_function.A02_A0215_All_MingCe,Bap_Compare_Info.Error,Bap_Compare_Info.A01Error,Bap_Compare_Info.A02Error,Bap_Compare_Info.A05Error,(case ISNULL(Bap_Compare_Info.Error,'') when '' then (isnull(Bap_Compare_Info.A01Error,'')+isnull(Bap_Compare_Info.A05Error,'')+isnull(Bap_Compare_Info.A02Error,'')) else Bap_Compare_Info.Error end) as errorinfo ");
            StringBuilder table = new StringBuilder(" from Bap_Compare_Info left join a01_function  on a01_function.a00=Bap_Compare_Info.a00 inner join jb01 on jb01.dmcod=Bap_Compare_Info.jb01cod inner join Bap_Compare_Batch on Bap_Compare_Batch.BatchId=Bap_Compare_Info.BatchId ");
            StringBuilder lastBatchTable = new StringBuilder("inner join ( ");
            // T holds, for each a00 and Jb01Cod pair, the latest batch date, with a null date
            // counted as now. Joining on it keeps only each person's rows from that latest batch.
            lastBatchTable.Append("select Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod,max(ISNULL(Bap_Compare_Batch.BatchDate,getdate())) as BD from Bap_Compare_Info inner join Bap_Compare_Batch on Bap_Compare_Info.BatchId=Bap_Compare_Batch.BatchId group by Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod");
            lastBatchTable.Append(") as T on Bap_Compare_Info.a00=T.a00 and Bap_Compare_Info.Jb01Cod=T.Jb01Cod and IsNull(Bap_Compare_Batch.BatchDate,getDate())=T.BD  ");
            //增加权限条件
            StringBuilder rightTable = new StringBuilder("inner join ( ");
            // A person is visible if listed by either the standard-table right subquery or the
            // person right subquery. The union merges both lists of a00 values.
            rightTable.Append(CompareQueryAction.GetBZDataBasePersonRight());
            rightTable.Append(" union ");
            rightTable.Append(UserRight.GetPersonRight()); 
            rightTable.Append(" ) as C on C.a00=dbo.Bap_Compare_Info.a00");
            StringBuilder condition = new StringBuilder();
            bool needAnd = false;
            // The first active filter opens the WHERE and later ones add "and". For example,
            // department "3", batch "All" and state "0" give: where Bap_Compare_Info.jb01cod='3'
            // and Bap_Compare_Info.status='0'. "All" skips a filter.
            if (departmentalism != "All")
            {
                condition.Append(" where Bap_Compare_Info.jb01cod='");
                // Doubling each single quote keeps a value such as O'Neil inside the SQL string
                // literal.
                condition.Append(departmentalism.Replace("'", "''"));
                condition.Append("'");
                needAnd = true;
            }
            if (batch != "All")
            {
                if (needAnd)
                {
                    condition.Append(" and ");
                }
                else
                {
                    condition.Append(" where ");
                }
                condition.Append("Bap_Compare_Info.batchid='");
                condition.Append(batch.Replace("'", "''"));
                condition.Append("'");
                needAnd = true;
            }
            if (state != "All")
            {
                if (needAnd)
                {
                    condition.Append(" and ");
                }
                else
                {
                    condition.Append(" where ");
                }
                condition.Append("Bap_Compare_Info.status='");
                condition.Append(state.Replace("'", "''"));
                condition.Append("'");
            }
            StringBuilder sqlTmp = new StringBuilder(sql.ToString());
            sqlTmp.Append(cloumns);//列
            sqlTmp.Append(table);//表
            // The latest-batch join applies only when all batches are requested; a chosen batch
            // shows that batch's rows as they are.
            if (batch == "All")//只选择所有批次的权限显示最新批次功能，如果选择具体批次只显示具体批次的内容
                sqlTmp.Append(lastBatchTable);
            sqlTmp.Append(rightTable);
            sqlTmp.Append(condition);
            sqlCount.Append(sqlTmp);
            sqlCount.Append(") as A ");
            sqlCount.Append(" ) as B  WHERE 1=1 ");
            // The outer filter drops rows whose four error fields are all null or empty, then
            // orders by dmcod and a01_order.
            sqlCount.Append(" and (isnull(Error,'')+isnull(A01Error,'')+isnull(A02Error,'')+isnull(A05Error,''))<>'' order by dmcod,a01_order ");

            //查询不包含总记录数
            sqlNoCount.Append(sqlTmp);
            sqlNoCount.Append(") as A ");
            sqlNoCount.Append(" ) as B  WHERE 1=1 ");
            sqlNoCount.Append(" and (isnull(Error,'')+isnull(A01Error,'')+isnull(A02Error,'')+isnull(A05Error,''))<>'' order by dmcod,a01_order");

            // The whole filtered set is fetched. start and pageSize are not applied in the SQL and
            // are only put into the context beside the rows.
            DataTable dt = DataSource.ExecuteQuery(sqlCount.ToString());
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("start",start);
            form.Ctx.Put("pagesize",pageSize);
        }
        /// <summary>
        /// 返回Json格式的数据
        /// </summary>
        /// <param name="count"></param>
        /// <param name="dt"></param>
        /// <param name="start"></param>
        /// <param name="totalcount"></param>
        /// <returns></returns>
        private string GetJsonString(int count,DataTable dt,int start,int totalcount)
        {
            // Writes an object literal by hand with unquoted keys totalProperty and root and
            // single-quoted string values.
            StringBuilder jsonBulider = new StringBuilder("{");
            jsonBulider.Append("totalProperty:");
            jsonBulider.Append(count);
            jsonBulider.Append(",");
            jsonBulider.Append("root:");
            jsonBulider.Append("[");
            for (int i = 0; i < dt.Rows.Count;i++ )
            {
                int num = start + 1;
                if (num >= start)
                {
                    if (num < totalcount)
                    {
                        if (num > start)
                        {
                            jsonBulider.Append(",");
                        }
                    }
                }
                // Each row gives a00, a0101 as name, dmcpt as department and a02_a0215_all as
                // business.
                jsonBulider.Append("{");
                jsonBulider.Append("a00:'");
                jsonBulider.Append(dt.Rows[i]["a00"].ToString());
                jsonBulider.Append("',");
                jsonBulider.Append("name:'");
                jsonBulider.Append(dt.Rows[i]["a0101"].ToString());
                jsonBulider.Append("',");
                jsonBulider.Append("departmentalism:'");
                jsonBulider.Append(dt.Rows[i]["dmcpt"].ToString());
                jsonBulider.Append("',");
                jsonBulider.Append("bussiness:'");
                jsonBulider.Append(dt.Rows[i]["a02_a0215_all"].ToString());
                jsonBulider.Append("',");
                jsonBulider.Append("errorInfo:'");
                // Error takes precedence. Otherwise A01Error, A05Error and A02Error are joined in
                // that order, with <br /> after each of the first two that are present.
                if (!string.IsNullOrEmpty(dt.Rows[i]["Error"].ToString()))
                {
                    jsonBulider.Append(dt.Rows[i]["Error"].ToString());
                }
                else
                {
                    if (!string.IsNullOrEmpty(dt.Rows[i]["A01Error"].ToString()))
                    {
                        jsonBulider.Append(dt.Rows[i]["A01Error"].ToString());
                        jsonBulider.Append("<br />");
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i]["A05Error"].ToString()))
                    {
                        jsonBulider.Append(dt.Rows[i]["A05Error"].ToString());
                        jsonBulider.Append("<br />");
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i]["A02Error"].ToString()))
                    {
                        jsonBulider.Append(dt.Rows[i]["A02Error"].ToString());
                    }
                }
                jsonBulider.Append("'");
                jsonBulider.Append("}");
            }
            jsonBulider.Append("]");
            jsonBulider.Append("}");
            return jsonBulider.ToString();
        }
        /// <summary>
        /// 获取当前查询SQL
        /// </summary>
        /// <param name="form"></param>
        /// <param name="batch"></param>
        /// <param name="departmentalism"></param>
        /// <param name="state"></param>
        public void GetCompareInfoSQL(ActionForm form, string batch, string departmentalism, string state)
        {
            // Builds the export SQL without running it and stores the text in the context as
            // compareInfoSQL. The joins, rights subquery and conditions match GetCompareInfo, but
            // the query is not wrapped in row-number subqueries.
            string compareInfoSQL = string.Empty;
            StringBuilder sql = new StringBuilder("select ");

            // The columns carry display aliases and read a01_function.a02_a0215_all. errorinfo
            // uses the same Error-first rule as GetCompareInfo.
            StringBuilder cloumns = new StringBuilder(" distinct RID as 信息编号,jb01.dmcod as 处室编号,a01_function.a01_order as 人员排序编号,Bap_Compare_Info.a00 as 人员编号,Bap_Compare_Info.a0101 as 姓名,jb01.dmcpt as 处室,a01_function.a02_a0215_all as 单位及职务,(case ISNULL(Bap_Compare_Info.Error,'') when '' then (isnull(Bap_Compare_Info.A01Error,'')+isnull(Bap_Compare_Info.A05Error,'')+isnull(Bap_Compare_Info.A02Error,'')) else Bap_Compare_Info.Error end) as 审核结果  ");
            StringBuilder table = new StringBuilder(" from Bap_Compare_Info left join a01_function  on a01_function.a00=Bap_Compare_Info.a00 inner join jb01 on jb01.dmcod=Bap_Compare_Info.jb01cod inner join Bap_Compare_Batch on Bap_Compare_Batch.BatchId=Bap_Compare_Info.BatchId ");
            StringBuilder lastBatchTable = new StringBuilder("inner join ( ");
            lastBatchTable.Append("select Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod,max(ISNULL(Bap_Compare_Batch.BatchDate,getdate())) as BD from Bap_Compare_Info inner join Bap_Compare_Batch on Bap_Compare_Info.BatchId=Bap_Compare_Batch.BatchId group by Bap_Compare_Info.a00,Bap_Compare_Info.Jb01Cod");
            lastBatchTable.Append(") as T on Bap_Compare_Info.a00=T.a00 and Bap_Compare_Info.Jb01Cod=T.Jb01Cod and IsNull(Bap_Compare_Batch.BatchDate,getDate())=T.BD  ");
            //增加权限条件
            StringBuilder rightTable = new StringBuilder("inner join ( ");
            rightTable.Append(CompareQueryAction.GetBZDataBasePersonRight());
            rightTable.Append(" union ");
            rightTable.Append(UserRight.GetPersonRight());
            rightTable.Append(" ) as C on C.a00=dbo.Bap_Compare_Info.a00");
            StringBuilder condition = new StringBuilder();
            bool needAnd = false;
            // The conditions are built the same way as in GetCompareInfo, with the same quote
            // doubling and the same "All" skipping.
            if (departmentalism != "All")
            {
                condition.Append(" where Bap_Compare_Info.jb01cod='");
                condition.Append(departmentalism.Replace("'", "''"));
                condition.Append("'");
                needAnd = true;
            }
            if (batch != "All")
            {
                if (needAnd)
                {
                    condition.Append(" and ");
                }
                else
                {
                    condition.Append(" where ");
                }
                condition.Append("Bap_Compare_Info.batchid='");
                condition.Append(batch.Replace("'", "''"));
                condition.Append("'");
                needAnd = true;
            }
            if (state != "All")
            {
                if (needAnd)
                {
                    condition.Append(" and ");
                }
                else
                {
                    condition.Append(" where ");
                }
                condition.Append("Bap_Compare_Info.status='");
                condition.Append(state.Replace("'", "''"));
                condition.Append("'");
            }

            //最后查询条件
            StringBuilder lastCondition;
            // The query is not wrapped here, so the error filter must join the condition clause
            // directly. When all three filters are "All", condition is empty and the filter must
            // open the WHERE itself. In every other case condition has already opened it, so the
            // filter starts with "and". For example, batch "7" alone gives: where
            // Bap_Compare_Info.batchid='7' and (...)<>''.
            if (batch == "All" && departmentalism == "All" && state == "All")
            {
                lastCondition = new StringBuilder(" where (isnull(Error,'')+isnull(A01Error,'')+isnull(A02Error,'')+isnull(A05Error,''))<>'' order by jb01.dmcod,a01_function.a01_order");
            }
            else if (departmentalism != "All")
            {
                lastCondition = new StringBuilder(" and (isnull(Error,'')+isnull(A01Error,'')+isnull(A02Error,'')+isnull(A05Error,''))<>'' order by jb01.dmcod,a01_function.a01_order");
            }
            else if (batch != "All")
            {
                lastCondition = new StringBuilder(" and (isnull(Error,'')+isnull(A01Error,'')+isnull(A02Error,'')+isnull(A05Error,''))<>'' order by jb01.dmcod,a01_function.a01_order");
            }
            else if (state != "All")
            {
                lastCondition = new StringBuilder(" and (isnull(Error,'')+isnull(A01Error,'')+isnull(A02Error,'')+isnull(A05Error,''))<>'' order by jb01.dmcod,a01_function.a01_order");
            }
            else
            {
                lastCondition = new StringBuilder("  order by jb01.dmcod,a01_function.a01_order");
            }
            // The pieces are joined in this order: select, columns, tables, the optional
            // latest-batch join, the rights join, the conditions, then the error filter and
            // ordering.
            StringBuilder sqlTmp = new StringBuilder(sql.ToString());
            sqlTmp.Append(cloumns);//列
            sqlTmp.Append(table);//表
            if (batch == "All")//只选择所有批次的权限显示最新批次功能，如果选择具体批次只显示具体批次的内容
                sqlTmp.Append(lastBatchTable);
            sqlTmp.Append(rightTable);
            sqlTmp.Append(condition);
            sqlTmp.Append(lastCondition);
            compareInfoSQL = sqlTmp.ToString();
            form.Ctx.Put("compareInfoSQL", compareInfoSQL);
        }
        #endregion
    }
}
