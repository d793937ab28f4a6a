/*
 * Serves the comparison and review screens: Execute reads the request's "type", runs one data
 * step, and forwards to the view named by "forward". Each step puts its results into form.Ctx
 * under fixed keys such as "dtcompare", "dt" and "mess" for the view to read. The person query
 * keeps its injected join and filter text in form.Ctx ("sqlinner", "sqlwhere") so that page
 * changes can reuse it. A thdShenHeAllPerson worker kept in the session slot "thdShenHe" lets
 * whole-population review run across several requests; State 2 means its results are ready. Most
 * comparison lists read bap_compare_info rows whose batch has iscanuse=1, and SaveCompareBatch
 * stamps and closes that open batch together with the unbatched BAP_DataCheck_List_R rows.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.GBCompare;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Holds no fields, so every request's data travels only through form.Ctx, the request values
    /// and the session.
    /// </summary>
    internal class CompareAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Matches "type" exactly and case-sensitively; an unknown type runs no step but still
        /// forwards, so the view may see none of its keys.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string actionType = WebCommon.GetContextValue(form, request, "type");
            string forwardStr = WebCommon.GetContextValue(form, request, "forward");
            // An absent "forward" value becomes "success", so a plain request with no parameters
            // loads the jb01 list and shows the success view.
            forwardStr = ((forwardStr == "") ? "success" : forwardStr);
            if (actionType == "")
            {
                this.GetCompareJb01(form);
            }
            else if (actionType == "Query")
            {
                this.GetcomparePerson(request, form);
            }
            else if (actionType == "Compare")
            {
                this.ComparePerson(request, form);
            }
            else if (actionType == "Result")
            {
                this.GetCompareResult(request, form);
            }
            else if (actionType == "SaveBatch")
            {
                this.SaveCompareBatch(request, form);
            }
            else if (actionType == "AllPersonShenhe")
            {
                this.GetAllPersonCompareResult(request, form);
            }
            return mapping.FindForward(forwardStr);
        }

        /// <summary>
        /// Polls the session worker but does not start it; only ShenHeAllPerson calls runwork. When
        /// "forward" is "mess" it only reports readiness and leaves the worker in the session, so a
        /// later non-"mess" call can still fetch the table.
        /// </summary>
        private void GetAllPersonCompareResult(HttpRequest request, ActionForm form)
        {
            string forward = WebCommon.GetContextValue(form, request, "forward");
            thdShenHeAllPerson asyncWorker;
            // The same session slot is shared with ShenHeAllPerson, so both methods see the same
            // worker and its State.
            if (HttpContext.Current.Session["thdShenHe"] == null)
            {
                asyncWorker = new thdShenHeAllPerson();
                HttpContext.Current.Session["thdShenHe"] = asyncWorker;
            }
            else
            {
                asyncWorker = (thdShenHeAllPerson)HttpContext.Current.Session["thdShenHe"];
            }
            // Only State 2 counts as finished; any other state, including a worker created just
            // above, reports "Not OK".
            if (asyncWorker.State == 2)
            {
                if (forward == "mess")
                {
                    form.Ctx.Put("mess", "OK");
                }
                else
                {
                    // The error column joins four parts: the general error, a heading plus
                    // a01error and a05error, a '<br/>' only when both the basic and duty parts
                    // exist, then a heading plus a02error. For example, error='', a01error='X',
                    // a05error='', a02error='Y' gives '基本信息<br/>X<br/>职务信息<br/>Y'. The inner join
                    // limits rows to open batches (iscanuse=1).
                    string sql = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 order by jb01.inpfrq,a01_order ";
                    DataTable compareTable = DataSource.ExecuteQuery(sql);
                    // Clearing the slot after the read makes the next review request create a
                    // fresh worker instead of returning stale results.
                    HttpContext.Current.Session["thdShenHe"] = null;
                    form.Ctx.Put("dtcompare", compareTable);
                }
            }
            else
            {
                form.Ctx.Put("mess", "Not OK");
            }
        }

        /// <summary>
        /// Takes three lists matched by position: comma-separated person ids, comma-separated duty
        /// record ids and '◎'-separated wh texts. It first upserts one BAP_DataCheck_List_R row per
        /// record, then runs every check template and marks matching records as failed, then builds
        /// a per-record summary. personId and whText need at least as many entries as recordid, or
        /// the indexing throws.
        /// </summary>
        private void RMShenHe(string personId, string recordid, string whText)
        {
            string[] personIds = personId.Split(',');
            string[] errRecordIds = recordid.Split(',');
            string[] whTexts = whText.Split('◎');
            // Appending "" turns a null scalar result into an empty user name instead of a null
            // string.
            string userName = DataSource.ExecuteScalar("select NAME from bap_user where user_id='" + UserRight.GetUserId() + "'") + "";
            ArrayList arrayList = new ArrayList();
            BAP_QUERY_TEMPLATEDAO templateDao = new BAP_QUERY_TEMPLATEDAO();
            // Each template row supplies TemplateSQL, JoinSQL, WhereSQL and TemplateID, and these
            // are used below to build and label one check query.
            DataTable templates = templateDao.Get_SpecialTypeCheck("5B9089C9-C7C1-43F9-B005-F9A688498913");
            BAP_DataCheck_ListDAO checkListDao = new BAP_DataCheck_ListDAO();
            string isPass = "1";
            string nodeId = UserRight.GetNodeId();
            string text3 = "";
            DataTable checkResults = null;
            for (int i = 0; i < errRecordIds.Length; i++)
            {
                if ((errRecordIds[i] ?? "") != "")
                {
                    // The whole table is reloaded on every pass, so a record id repeated later in
                    // the list finds the row inserted earlier and takes the update branch.
                    DataTable checkListTable = DataSource.ExecuteQuery("select * from BAP_DataCheck_List_R");
                    DataRow[] existingRows = checkListTable.Select("ErrRecordID = '" + errRecordIds[i] + "'");
                    // A new record is inserted with IsPass '1' for the current node and logged. An
                    // existing record only has its temWH text replaced, and its IsPass is kept.
                    if (existingRows.Length == 0)
                    {
                        string sql = "insert into BAP_DataCheck_List_R values( newid(),'" + personIds[i] + "','" + errRecordIds[i] + "',null,'" + isPass + "','" + nodeId + "','" + whTexts[i] + "')";
                        DataSource.ExecuteNonQuery(sql);
                        checkListDao.WriteToLog(personIds[i], errRecordIds[i], "", "BAP_DataCheck_List_R", userName);
                    }
                    else
                    {
                        string sql = "update BAP_DataCheck_List_R set temWH = '" + whTexts[i] + "' where A00='" + personIds[i] + "' and ErrRecordID = '" + errRecordIds[i] + "'";
                        DataSource.ExecuteNonQuery(sql);
                    }
                }
            }
            // Each template query runs once; its rows are then filtered in memory for each record
            // id.
            foreach (DataRow templateRow in templates.Rows)
            {
                string strWhere = templateRow["WhereSQL"].ToString();
                string templateSql = templateRow["TemplateSQL"] + "";
                string joinSql = templateRow["JoinSQL"] + "";
                string sql2 = templateSql + " " + joinSql + " " + strWhere;
                DataTable checkRows = DataSource.ExecuteQuery(sql2);
                for (int j = 0; j < errRecordIds.Length; j++)
                {
                    if (errRecordIds[j] != "")
                    {
                        DataRow checkResult = null;
                        string sql3 = "select bjqe05.a00 from bjqe05 where bjqe05.recordid = '" + errRecordIds[j] + "'";
                        // The person id passed to get_CheckResult comes from bjqe05 for that
                        // record, not from the caller's personIds.
                        string recordA00 = DataSource.ExecuteScalar(sql3) + "";
                        DataRow[] recordRows = checkRows.Select("recordid = '" + errRecordIds[j] + "'");
                        // Any template row for the record means the record fails that template.
                        // Columns after the first are concatenated into checkValues, which keeps
                        // growing across rows: rows (id,'A','B') and (id,'C') pass 'AB' and then
                        // 'ABC'.
                        if (recordRows.Length != 0)
                        {
                            string checkValues = "";
                            for (int k = 0; k < recordRows.Length; k++)
                            {
                                if (recordRows[k].ItemArray.Length > 1)
                                {
                                    for (int l = 1; l < recordRows[k].ItemArray.Length; l++)
                                    {
                                        checkValues += recordRows[k].ItemArray.GetValue(l);
                                    }
                                }
                                checkResult = templateDao.get_CheckResult(recordA00, errRecordIds[j], templateRow["TemplateID"].ToString(), checkValues);
                                // The table of the first result row becomes the collector for all
                                // templates and records, and later result rows are imported into
                                // it.
                                if (checkResults == null)
                                {
                                    checkResults = checkResult.Table;
                                }
                                else
                                {
                                    checkResults.ImportRow(checkResult);
                                }
                            }
                            isPass = "0";
                        }
                        // Only failures are written: a record that fails one template stays at
                        // IsPass 0 even if a later template finds nothing. The reset to "1" below
                        // gives each record a fresh start.
                        if (isPass == "0")
                        {
                            string sql4 = "update BAP_DataCheck_List_R set IsPass = '" + isPass + "' where ErrRecordID = '" + errRecordIds[j] + "'";
                            DataSource.ExecuteNonQuery(sql4);
                        }
                        isPass = "1";
                    }
                }
            }
            // The column order here must match the value order in the ItemArray assigned below,
            // because values are placed by position.
            DataTable resultTable = new DataTable();
            DataColumn column = new DataColumn("A00");
            resultTable.Columns.Add(column);
            column = new DataColumn("name");
            resultTable.Columns.Add(column);
            column = new DataColumn("sex");
            resultTable.Columns.Add(column);
            column = new DataColumn("birth");
            resultTable.Columns.Add(column);
            column = new DataColumn("etype");
            resultTable.Columns.Add(column);
            column = new DataColumn("job");
            resultTable.Columns.Add(column);
            column = new DataColumn("errdsc");
            resultTable.Columns.Add(column);
            column = new DataColumn("checktype");
            resultTable.Columns.Add(column);
            column = new DataColumn("recordid");
            resultTable.Columns.Add(column);
            column = new DataColumn("wh");
            resultTable.Columns.Add(column);
            column = new DataColumn("startDate");
            resultTable.Columns.Add(column);
            // For each record, rows from the collected check results are merged when any exist.
            // Otherwise the person details are fetched with an empty template id and the record is
            // marked as having no error.
            for (int m = 0; m < errRecordIds.Length; m++)
            {
                string a00 = "";
                string text6 = "";
                string errDesc = "";
                string text8 = "";
                string errType = "";
                string jobs = "";
                string sex = "";
                string personName = "";
                string birthday = "";
                string wh = "";
                string etype = "";
                string startDate = "";
                bool noCheckResult = false;
                // Empty entries, such as the one after a trailing separator, are skipped, so they
                // produce no row.
                if (errRecordIds[m] != "")
                {
                    a00 = personIds[m];
                    wh = whTexts[m];
                    DataRow[] resultRows = null;
                    if (checkResults != null)
                    {
                        resultRows = checkResults.Select("recordid='" + errRecordIds[m] + "'");
                    }
                    else
                    {
                        noCheckResult = true;
                    }
                    if (resultRows != null)
                    {
                        if (resultRows.Length != 0)
                        {
                            // With several result rows, the person fields keep the last row's
                            // values. The descriptions are all kept, separated by <br>, and each
                            // part+job text is added once, checked with IndexOf.
                            for (int n = 0; n < resultRows.Length; n++)
                            {
                                personName = resultRows[n]["name"] + "";
                                a00 = resultRows[n]["A00"] + "";
                                sex = resultRows[n]["sex"] + "";
                                etype = resultRows[n]["etype"] + "";
                                startDate = resultRows[n]["startDate"] + "";
                                string job = resultRows[n]["job"] + "";
                                // An empty job is shown as a fixed label instead of a blank.
                                if (job == "")
                                {
                                    job = "人员离退";
                                }
                                // Removing "0:00:00" drops the midnight time when the date's text
                                // form includes it, for example "1980-1-1 0:00:00" becomes
                                // "1980-1-1 ".
                                birthday = resultRows[n]["birthday"].ToString().Replace("0:00:00", "");
                                if (resultRows[n]["template_desc"] + "" != "")
                                {
                                    errType = "0";
                                    errDesc = errDesc + resultRows[n]["template_desc"] + "<br>";
                                    if (jobs.IndexOf(resultRows[n]["part"] + job + "") < 0)
                                    {
                                        jobs = jobs + resultRows[n]["part"] + job + "<br>";
                                    }
                                    // If saving the check result throws, the person's
                                    // BAP_DataCheck_List_R row for this record and node is deleted
                                    // instead.
                                    try
                                    {
                                        checkListDao.SaveCheckResult(a00, resultRows[n]["templateid"] + "", resultRows[n]["recordid"] + "", resultRows[n]["template_desc"] + "", nodeId, "", userName);
                                    }
                                    catch (Exception)
                                    {
                                        string sql5 = "delete from bap_datacheck_list_r where A00 = '" + a00 + "' and errrecordid = '" + resultRows[n]["recordid"] + "' and nodeid = '" + nodeId + "'";
                                        DataSource.ExecuteNonQuery(sql5);
                                    }
                                }
                            }
                        }
                        else
                        {
                            noCheckResult = true;
                        }
                    }
                    else
                    {
                        noCheckResult = true;
                    }
                    // The fallback replaces the jobs text instead of adding to it, clears the
                    // description and sets errType "1", in contrast to "0" for records with
                    // descriptions.
                    if (noCheckResult)
                    {
                        DataRow personRow = templateDao.get_CheckResult(a00, errRecordIds[m], "", "");
                        personName = personRow["name"] + "";
                        sex = personRow["sex"] + "";
                        startDate = personRow["startDate"] + "";
                        etype = personRow["etype"] + "";
                        birthday = personRow["birthday"].ToString().Replace("0:00:00", "");
                        string job = personRow["job"] + "";
                        if (job == "")
                        {
                            job = "人员离退";
                        }
                        jobs = personRow["part"] + job + "<br>";
                        errDesc = "";
                        errType = "1";
                    }
                    DataRow newRow = resultTable.NewRow();
                    newRow.ItemArray = new object[]
                    {
                        a00,
                        personName,
                        sex,
                        birthday,
                        etype,
                        jobs,
                        errDesc,
                        errType,
                        errRecordIds[m],
                        wh,
                        startDate
                    };
                    resultTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Lists the jb01 codes that the user's jb01 right subquery allows and that belong to the
        /// current node, in inpfrq order, under "dtjb01".
        /// </summary>
        private void GetCompareJb01(ActionForm form)
        {
            string sql = string.Concat(new string[]
            {
                "select distinct jb01.dmcod,jb01.dmcpt,jb01.inpfrq from jb01  inner join (",
                UserRight.GetJB01Right(),
                ") rt on rt.dmcod=jb01.dmcod  where jb01.nodeid='",
                UserRight.GetNodeId(),
                "' order by jb01.inpfrq "
            });
            form.Ctx.Put("dtjb01", DataSource.ExecuteQuery(sql));
        }

        /// <summary>
        /// Runs the person search and pages it. Defaults are page size 50, page 1 and show-all "0".
        /// sqlinner and sqlwhere are read from form.Ctx and written back, and pageChangeUrl carries
        /// isbz, so the next page reuses the same query.
        /// </summary>
        private void GetcomparePerson(HttpRequest request, ActionForm form)
        {
            string sqlInner = form.Ctx.Get("sqlinner") + "";
            string sqlWhere = form.Ctx.Get("sqlwhere") + "";
            string pageSize = WebCommon.GetContextValue(form, request, "pagesize");
            string isShowAll = WebCommon.GetContextValue(form, request, "isshowall");
            string curPage = WebCommon.GetContextValue(form, request, "curpage");
            pageSize = ((pageSize == "") ? "50" : pageSize);
            curPage = ((curPage == "") ? "1" : curPage);
            isShowAll = ((isShowAll == "") ? "0" : isShowAll);
            string isBz = WebCommon.GetContextValue(form, request, "isbz");
            string sql;
            // isbz "1" searches bap_compare_a01 under the BZ person right and sorts by department.
            // Any other value searches a01 under the user's person right, limited to bjxa0110
            // containing "01".
            if (isBz == "1")
            {
                sql = string.Concat(new string[]
                {
                    "select distinct a01.A00,a01.A0101,dbo.ComparePersonDWZW(a01.A00) as dwzw,zb09.dmcpt as zj,a01.curGradeTime zjtime,zb02.dmcpt as DeptName,(case isnull(iszairenshiguan,0) when 1 then '是' else '否' end) as isShiGuan,a01.bjxa0118 from bap_compare_a01 a01 inner join (",
                    CompareQueryAction.GetBZDataBasePersonRight(),
                    ") rt on rt.a00=a01.a00 left join zb09 on a01.A0501B=zb09.dmcod left join zb02 on a01.BJXA0118=zb02.dmcod ",
                    sqlInner,
                    "where 1=1  ",
                    sqlWhere,
                    " order by a01.bjxa0118 "
                });
            }
            else
            {
                string personRight = UserRight.GetPersonRight();
                // If the injected join mentions a02_function, the sort uses af2.a02_order from
                // that join. The same expression is also selected, because SELECT DISTINCT
                // requires ORDER BY columns to be in the select list.
                string orderBy = (sqlInner.IndexOf("a02_function") >= 0) ? " af2.a02_order " : " af.a01_order ";
                sql = string.Concat(new string[]
                {
                    "select distinct a01.A00,a01.A0101,af.A02_A0215_All_MingCe as dwzw,af.A05_A0501B as zj,af.curGradeTime as zjtime,zb02.dmcpt as DeptName,(case when bjxa0109='1' and bjxa0110 like '%01%' then '是' else '否' end) as isShiGuan, ",
                    orderBy,
                    "from a01 left join a01_function af on af.a00=a01.a00 inner join (",
                    personRight,
                    ") rt on rt.a00=a01.a00 left join zb02 on a01.BJXA0118=zb02.dmcod ",
                    sqlInner,
                    "where a01.bjxa0110 like '%01%' ",
                    sqlWhere,
                    " order by  ",
                    orderBy
                });
            }
            DataTable personTable = null;
            try
            {
                personTable = DataSource.ExecuteQuery(sql);
                // curIndex is the first row number on the page: page 3 with size 50 gives
                // (3-1)*50+1 = 101. Non-numeric values make int.Parse throw.
                int curIndex = (int.Parse(curPage) - 1) * int.Parse(pageSize) + 1;
                PageCtrl pageCtrl = new PageCtrl();
                string pageCount = pageCtrl.GetPageCount_c(pageSize, personTable.Rows.Count, "0").ToString();
                DataTable pageTable = pageCtrl.Get_ShowTable_c(personTable, pageSize, curPage, isShowAll);
                string prePage = pageCtrl.IsHavePrePage(curPage);
                string nextPage = pageCtrl.IsHaveNextPage(curPage, pageCount);
                form.Ctx.Put("AllCount", personTable.Rows.Count);
                form.Ctx.Put("pagesize", pageCtrl._pagesize);
                form.Ctx.Put("isshowall", isShowAll);
                form.Ctx.Put("curpage", curPage);
                form.Ctx.Put("pagecount", pageCount);
                form.Ctx.Put("prepage", prePage);
                form.Ctx.Put("nextpage", nextPage);
                form.Ctx.Put("dt", pageTable);
                form.Ctx.Put("curIndex", curIndex);
                form.Ctx.Put("sqlinner", sqlInner);
                form.Ctx.Put("sqlwhere", sqlWhere);
                form.Ctx.Put("pageChangeUrl", "/gbxxgl/GBCompare/Compare.do?forward=list&type=Query&isbz=" + isBz);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts or polls the shared session worker. When State is 2 it loads the open-batch
        /// comparison table, returns "OK" and clears the slot. Otherwise it calls runwork unless
        /// State is 1, which the code treats as already running.
        /// </summary>
        private void ShenHeAllPerson(ActionForm form)
        {
            thdShenHeAllPerson asyncWorker;
            if (HttpContext.Current.Session["thdShenHe"] == null)
            {
                asyncWorker = new thdShenHeAllPerson();
                HttpContext.Current.Session["thdShenHe"] = asyncWorker;
            }
            else
            {
                asyncWorker = (thdShenHeAllPerson)HttpContext.Current.Session["thdShenHe"];
            }
            if (asyncWorker.State == 2)
            {
                string sql = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 order by jb01.inpfrq,a01_order ";
                DataTable compareTable = DataSource.ExecuteQuery(sql);
                HttpContext.Current.Session["thdShenHe"] = null;
                form.Ctx.Put("dtcompare", compareTable);
                form.Ctx.Put("mess", "OK");
                return;
            }
            if (asyncWorker.State != 1)
            {
                asyncWorker.runwork();
            }
        }

        private void ComparePerson(HttpRequest request, ActionForm form)
        {
            string compareType = WebCommon.GetContextValue(form, request, "ctype");
            string isBz = WebCommon.GetContextValue(form, request, "isbz");
            string sqlJoin = WebCommon.GetContextValue(form, request, "sqljoin");
            string sqlWhere = WebCommon.GetContextValue(form, request, "sqlwhere");
            string personIds = WebCommon.GetContextValue(form, request, "persons");
            // Builds a quoted SQL list with single quotes doubled: "a,b'c" becomes "'a','b''c'".
            // The same text goes to the procedure and into the IN clauses below.
            personIds = "'" + personIds.Replace("'", "''").Replace(",", "','") + "'";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@type", compareType),
                new SqlParameter("@personidstr", personIds),
                new SqlParameter("@sqljoin", sqlJoin),
                new SqlParameter("@sqlwhere", sqlWhere),
                new SqlParameter("@isbz", isBz),
                new SqlParameter("@isReBulit", 1)
            };
            try
            {
                if (compareType == "2")
                {
                    DataTable procResult = DataSource.ExecuteQuery("proc_ComparePerson", parameters, 50000);
                    string sql = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 where isnull(error,'')<>'' order by jb01.inpfrq,a01_order ";
                    form.Ctx.Put("dtcompare", DataSource.ExecuteQuery(sql));
                    form.Ctx.Put("mess", "00");
                }
                else
                {
                    DataTable procResult = DataSource.ExecuteQuery("proc_ComparePerson", parameters);
                    string sql2 = "select distinct BJQE05.A00 as a00,bjqe05.bjqe0557 as wh,bjqe05.RECORDID from bjQE05 inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and bdf.mtype='07' left join a01 on a01.a00 = bjqe05.A00 where bjqe05.BJQE0547 in ('1','0') and a01.a00 in (" + personIds + ")  order by bjqe05.a00";
                    string a00List = "";
                    string recordIdList = "";
                    string whList = "";
                    DataTable dutyRecords = DataSource.ExecuteQuery(sql2);
                    foreach (DataRow dataRow in dutyRecords.Rows)
                    {
                        a00List = a00List + dataRow["a00"] + ",";
                        recordIdList = recordIdList + dataRow["RECORDID"] + ",";
                        whList = whList + dataRow["wh"] + "◎";
                    }
                    string sql3 = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 where bi.a00 in (" + personIds + ")  order by jb01.inpfrq,a01_order ";
                    DataTable compareTable = DataSource.ExecuteQuery(sql3);
                    // Clone copies only the schema. Each source row's values are copied into the
                    // reused array and added as a new row, so the result holds separate rows with
                    // the same values.
                    DataTable resultTable = compareTable.Clone();
                    object[] objArray = new object[resultTable.Columns.Count];
                    for (int i = 0; i < compareTable.Rows.Count; i++)
                    {
                        compareTable.Rows[i].ItemArray.CopyTo(objArray, 0);
                        resultTable.Rows.Add(objArray);
                    }
                    form.Ctx.Put("dtcompare", resultTable);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lists open-batch rows that have at least one non-empty error column, optionally filtered
        /// by status with quotes doubled, and sets "isnow" to "0".
        /// </summary>
        private void GetCompareResult(HttpRequest request, ActionForm form)
        {
            string status = WebCommon.GetContextValue(form, request, "status");
            string statusWhere = (status != "") ? (" and  bi.status='" + status.Replace("'", "''") + "' ") : " ";
            string sql = "select distinct bi.rid,bi.a00,bi.a0101,bi.status,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00  where (a01error  <> '' OR a02error <> '' OR error <> '') " + statusWhere + "order by jb01.inpfrq,a01_order ";
            DataTable compareTable = DataSource.ExecuteQuery(sql);
            DataTable resultTable = compareTable.Clone();
            object[] objArray = new object[resultTable.Columns.Count];
            for (int i = 0; i < compareTable.Rows.Count; i++)
            {
                compareTable.Rows[i].ItemArray.CopyTo(objArray, 0);
                resultTable.Rows.Add(objArray);
            }
            form.Ctx.Put("dtcompare", resultTable);
            form.Ctx.Put("isnow", "0");
        }

        /// <summary>
        /// Returns not-yet-batched review rows (empty checkdate) that have a non-empty description.
        /// strType "1" or "0" filters on ispass, and any other value keeps both. pids goes into an
        /// IN clause as given, so it must already be a quoted list such as ComparePerson builds.
        /// </summary>
        public DataTable GetRMShenHe(string strType, string pids)
        {
            string whereStr = "";
            string orderBy = "order by jb01.inpfrq,a01_order";
            if (strType == "1")
            {
                whereStr = " and bclr.ispass = 1 ";
            }
            else if (strType == "0")
            {
                whereStr = " and bclr.ispass = 0 ";
            }
            if (pids != "")
            {
                whereStr = whereStr + " and a01.a00 in (" + pids + ")";
            }
            string sql = " select distinct bclr.errRecordId as rid ,bclr.a00 as a00,a01.a0101,isnull(bcl.errRecorddesc,'') as error,jb01.dmcpt,( isnull(b01.b0101,'') +isnull(bjqe05.bjqe0508,'')+isnull(zb08.dmcpt,'')+isnull(BJQE05.BJQE0514,'')) as a02_a0215_all , jb01.inpfrq,af.a01_order,'任免审核' as  shenheType from bap_datacheck_list_r bclr left join a01 on a01.a00 = bclr.a00 left join a01_jb01_r on a01.a00 = a01_jb01_r.a00 left join jb01 on a01_jb01_r.dmcod=jb01.dmcod   left join a01_function af on af.a00=a01.a00 left join bjqe05 on bjqe05.recordid = bclr.errrecordid left join b01 on b01.b00=bjqe05.b00 left join zb08 on zb08.dmcod = bjqe05.bjqe0511 left join bap_datacheck_list bcl on bcl.objectid = bclr.a00 and bcl.errrecordid = bclr.errrecordid  inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and mtype='07' where isnull(bclr.checkdate,'')='' and  isnull(bcl.errRecorddesc, '') <>'' ";
            sql = sql + whereStr + orderBy;
            DataTable dataTable = DataSource.ExecuteQuery(sql);
            int count = dataTable.Rows.Count;
            if (count > 0)
            {
                string prevA00 = "";
                string prevRid = "";
                // Walks backwards and merges each row into the row above it when a00 and rid
                // match, adding its error text after <br>. Rows (p,r,'E1'),(p,r,'E2'),(p,r,'E3')
                // become one row 'E1<br>E2<br>E3'. Only neighbouring rows merge, so duplicates
                // that the sort separates stay apart.
                for (int i = count - 1; i >= 0; i--)
                {
                    if (i > 0)
                    {
                        prevA00 = dataTable.Rows[i - 1]["a00"] + "";
                        prevRid = dataTable.Rows[i - 1]["rid"] + "";
                    }
                    if (prevA00 == dataTable.Rows[i]["a00"] + "" && prevRid == dataTable.Rows[i]["rid"] + "" && i != 0)
                    {
                        string errorText = "";
                        errorText = ("<br>" + dataTable.Rows[i]["error"] + "") ?? "";
                        DataRow dataRow = dataTable.Rows[i - 1];
                        dataRow["error"] = dataRow["error"] + errorText;
                        // Delete only marks the row, so the row indices stay stable during the
                        // loop. AcceptChanges below removes the marked rows.
                        dataTable.Rows[i].Delete();
                    }
                }
                dataTable.AcceptChanges();
            }
            return dataTable;
        }

        /// <summary>
        /// Closes the open batch under the date given in "batchdate". DateTime.Parse runs before
        /// the try block, so an unparseable date throws out of this method.
        /// </summary>
        private void SaveCompareBatch(HttpRequest request, ActionForm form)
        {
            string batchDate = WebCommon.GetContextValue(form, request, "batchdate");
            batchDate = DateTime.Parse(batchDate).ToString("yyyy-MM-dd");
            // A closed batch (iscanuse=0) with the same yyyy-MM-dd date blocks saving and only
            // sets the duplicate-date message.
            string commandText = "select top 1 batchid from bap_compare_batch where dbo.DateFmt4(batchdate)='" + batchDate + "' and iscanuse=0 ";
            string message = "审核批次保存失败！";
            bool isSuccess = false;
            try
            {
                string batchId = DataSource.ExecuteScalar(commandText) + "";
                if (batchId == "")
                {
                    commandText = "delete from bap_compare_batch where batchdate=''";
                    // Open batches get the date and iscanuse=0, so queries that join on iscanuse=1
                    // return nothing until a new batch is opened.
                    commandText = commandText + " update bap_compare_batch set batchdate='" + batchDate + "',iscanuse=0 where iscanuse=1 ";
                    DataSource.ExecuteNonQuery(commandText);
                    commandText = "delete from bap_datacheck_list_r where checkdate=''";
                    // Stamping checkdate on unbatched review rows removes them from GetRMShenHe,
                    // which only reads rows with an empty checkdate.
                    commandText = commandText + "update bap_datacheck_list_r set checkdate='" + batchDate + "' where checkdate='1900-01-01' or isnull(checkdate,'')=''";
                    DataSource.ExecuteNonQuery(commandText);
                    message = "审核批次保存成功！";
                    isSuccess = true;
                }
                else
                {
                    message = "已存在相同日期的审核批次！";
                }
            }
            catch (Exception)
            {
            }
            // After an exception, issuccess stays false and the failure message is kept.
            form.Ctx.Put("issuccess", isSuccess);
            form.Ctx.Put("mess", message);
        }
    }
}
