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
    internal class CompareAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string contextValue = WebCommon.GetContextValue(form, request, "type");
            string forwardStr = WebCommon.GetContextValue(form, request, "forward");
            forwardStr = ((forwardStr == "") ? "success" : forwardStr);
            if (contextValue == "")
            {
                this.GetCompareJb01(form);
            }
            else if (contextValue == "Query")
            {
                this.GetcomparePerson(request, form);
            }
            else if (contextValue == "Compare")
            {
                this.ComparePerson(request, form);
            }
            else if (contextValue == "Result")
            {
                this.GetCompareResult(request, form);
            }
            else if (contextValue == "SaveBatch")
            {
                this.SaveCompareBatch(request, form);
            }
            else if (contextValue == "AllPersonShenhe")
            {
                this.GetAllPersonCompareResult(request, form);
            }
            return mapping.FindForward(forwardStr);
        }

        private void GetAllPersonCompareResult(HttpRequest request, ActionForm form)
        {
            string forward = WebCommon.GetContextValue(form, request, "forward");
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
                if (forward == "mess")
                {
                    form.Ctx.Put("mess", "OK");
                }
                else
                {
                    string str = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 order by jb01.inpfrq,a01_order ";
                    DataTable dataTable = DataSource.ExecuteQuery(str);
                    HttpContext.Current.Session["thdShenHe"] = null;
                    form.Ctx.Put("dtcompare", dataTable);
                }
            }
            else
            {
                form.Ctx.Put("mess", "Not OK");
            }
        }

        private void RMShenHe(string personId, string recordid, string whText)
        {
            string[] personIds = personId.Split(',');
            string[] errRecordIds = recordid.Split(',');
            string[] whTexts = whText.Split('◎');
            string userName = DataSource.ExecuteScalar("select NAME from bap_user where user_id='" + UserRight.GetUserId() + "'") + "";
            ArrayList arrayList = new ArrayList();
            BAP_QUERY_TEMPLATEDAO templateDao = new BAP_QUERY_TEMPLATEDAO();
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
                    DataTable checkListTable = DataSource.ExecuteQuery("select * from BAP_DataCheck_List_R");
                    DataRow[] existingRows = checkListTable.Select("ErrRecordID = '" + errRecordIds[i] + "'");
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
                        string recordA00 = DataSource.ExecuteScalar(sql3) + "";
                        DataRow[] recordRows = checkRows.Select("recordid = '" + errRecordIds[j] + "'");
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
                        if (isPass == "0")
                        {
                            string sql4 = "update BAP_DataCheck_List_R set IsPass = '" + isPass + "' where ErrRecordID = '" + errRecordIds[j] + "'";
                            DataSource.ExecuteNonQuery(sql4);
                        }
                        isPass = "1";
                    }
                }
            }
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
                            for (int n = 0; n < resultRows.Length; n++)
                            {
                                personName = resultRows[n]["name"] + "";
                                a00 = resultRows[n]["A00"] + "";
                                sex = resultRows[n]["sex"] + "";
                                etype = resultRows[n]["etype"] + "";
                                startDate = resultRows[n]["startDate"] + "";
                                string job = resultRows[n]["job"] + "";
                                if (job == "")
                                {
                                    job = "人员离退";
                                }
                                birthday = resultRows[n]["birthday"].ToString().Replace("0:00:00", "");
                                if (resultRows[n]["template_desc"] + "" != "")
                                {
                                    errType = "0";
                                    errDesc = errDesc + resultRows[n]["template_desc"] + "<br>";
                                    if (jobs.IndexOf(resultRows[n]["part"] + job + "") < 0)
                                    {
                                        jobs = jobs + resultRows[n]["part"] + job + "<br>";
                                    }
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
            DataTable dataTable = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dtjb01", dataTable);
        }

        private void GetcomparePerson(HttpRequest request, ActionForm form)
        {
            string contextValue = WebCommon.GetContextValue(form, request, "sqlinner");
            string contextValue2 = WebCommon.GetContextValue(form, request, "sqlwhere");
            string text = WebCommon.GetContextValue(form, request, "pagesize");
            string text2 = WebCommon.GetContextValue(form, request, "isshowall");
            string text3 = WebCommon.GetContextValue(form, request, "curpage");
            text = ((text == "") ? "50" : text);
            text3 = ((text3 == "") ? "1" : text3);
            text2 = ((text2 == "") ? "0" : text2);
            string text4 = WebCommon.GetContextValue(form, request, "isbz");
            string sql;
            if (text4 == "1")
            {
                string bZDataBasePersonRight = CompareQueryAction.GetBZDataBasePersonRight();
                sql = string.Concat(new string[]
                {
                    "select distinct a01.A00,a01.A0101,dbo.ComparePersonDWZW(a01.A00) as dwzw,zb09.dmcpt as zj,a01.curGradeTime zjtime,zb02.dmcpt as DeptName,(case isnull(iszairenshiguan,0) when 1 then '是' else '否' end) as isShiGuan,a01.bjxa0118 from bap_compare_a01 a01 inner join (",
                    bZDataBasePersonRight,
                    ") rt on rt.a00=a01.a00 left join zb09 on a01.A0501B=zb09.dmcod left join zb02 on a01.BJXA0118=zb02.dmcod ",
                    contextValue,
                    "where 1=1  ",
                    contextValue2,
                    " order by a01.bjxa0118 "
                });
            }
            else
            {
                string personRight = UserRight.GetPersonRight();
                string text5 = (contextValue.IndexOf("a02_function") >= 0) ? " af2.a02_order " : " af.a01_order ";
                sql = string.Concat(new string[]
                {
                    "select distinct a01.A00,a01.A0101,af.A02_A0215_All_MingCe as dwzw,af.A05_A0501B as zj,af.curGradeTime as zjtime,zb02.dmcpt as DeptName,(case when bjxa0109='1' and bjxa0110 like '%01%' then '是' else '否' end) as isShiGuan, ",
                    text5,
                    "from a01 left join a01_function af on af.a00=a01.a00 inner join (",
                    personRight,
                    ") rt on rt.a00=a01.a00 left join zb02 on a01.BJXA0118=zb02.dmcod ",
                    contextValue,
                    "where a01.bjxa0110 like '%01%' ",
                    contextValue2,
                    " order by  ",
                    text5
                });
            }
            DataTable dataTable3 = null;
            try
            {
                dataTable3 = DataSource.ExecuteQuery(sql);
                int num = (int.Parse(text3) - 1) * int.Parse(text) + 1;
                PageCtrl pageCtrl = new PageCtrl();
                string pagecount2 = pageCtrl.GetPageCount_c(text, dataTable3.Rows.Count, "0").ToString();
                DataTable dataTable4 = pageCtrl.Get_ShowTable_c(dataTable3, text, text3, text2);
                string prepage2 = pageCtrl.IsHavePrePage(text3);
                string nextpage2 = pageCtrl.IsHaveNextPage(text3, pagecount2);
                form.Ctx.Put("AllCount", dataTable3.Rows.Count);
                form.Ctx.Put("pagesize", pageCtrl._pagesize);
                form.Ctx.Put("isshowall", text2);
                form.Ctx.Put("curpage", text3);
                form.Ctx.Put("pagecount", pagecount2);
                form.Ctx.Put("prepage", prepage2);
                form.Ctx.Put("nextpage", nextpage2);
                form.Ctx.Put("dt", dataTable4);
                form.Ctx.Put("curIndex", num);
                form.Ctx.Put("sqlinner", contextValue);
                form.Ctx.Put("sqlwhere", contextValue2);
                form.Ctx.Put("pageChangeUrl", "/gbxxgl/GBCompare/Compare.do?forward=list&type=Query&isbz=" + text4);
            }
            catch (Exception)
            {
            }
        }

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
                string str = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 order by jb01.inpfrq,a01_order ";
                DataTable dataTable = DataSource.ExecuteQuery(str);
                HttpContext.Current.Session["thdShenHe"] = null;
                form.Ctx.Put("dtcompare", dataTable);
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
            string contextValue = WebCommon.GetContextValue(form, request, "ctype");
            string contextValue2 = WebCommon.GetContextValue(form, request, "isbz");
            string contextValue3 = WebCommon.GetContextValue(form, request, "sqljoin");
            string contextValue4 = WebCommon.GetContextValue(form, request, "sqlwhere");
            string text = WebCommon.GetContextValue(form, request, "persons");
            text = "'" + text.Replace("'", "''").Replace(",", "','") + "'";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@type", contextValue),
                new SqlParameter("@personidstr", text),
                new SqlParameter("@sqljoin", contextValue3),
                new SqlParameter("@sqlwhere", contextValue4),
                new SqlParameter("@isbz", contextValue2),
                new SqlParameter("@isReBulit", 1)
            };
            try
            {
                if (contextValue == "2")
                {
                    DataTable dataTable = DataSource.ExecuteQuery("proc_ComparePerson", parameters, 50000);
                    string sql = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 where isnull(error,'')<>'' order by jb01.inpfrq,a01_order ";
                    DataTable dataTable2 = DataSource.ExecuteQuery(sql);
                    form.Ctx.Put("dtcompare", dataTable2);
                    form.Ctx.Put("mess", "00");
                }
                else
                {
                    DataTable dataTable3 = DataSource.ExecuteQuery("proc_ComparePerson", parameters);
                    string sql2 = "select distinct BJQE05.A00 as a00,bjqe05.bjqe0557 as wh,bjqe05.RECORDID from bjQE05 inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and bdf.mtype='07' left join a01 on a01.a00 = bjqe05.A00 where bjqe05.BJQE0547 in ('1','0') and a01.a00 in (" + text + ")  order by bjqe05.a00";
                    string str = "";
                    string str2 = "";
                    string str3 = "";
                    DataTable dataTable4 = DataSource.ExecuteQuery(sql2);
                    foreach (DataRow dataRow in dataTable4.Rows)
                    {
                        str = str + dataRow["a00"] + ",";
                        str2 = str2 + dataRow["RECORDID"] + ",";
                        str3 = str3 + dataRow["wh"] + "◎";
                    }
                    string sql3 = "select distinct bi.rid,bi.a00,bi.a0101,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00 where bi.a00 in (" + text + ")  order by jb01.inpfrq,a01_order ";
                    DataTable dataTable5 = DataSource.ExecuteQuery(sql3);
                    DataTable dataTable6 = dataTable5.Clone();
                    object[] objArray = new object[dataTable6.Columns.Count];
                    for (int i = 0; i < dataTable5.Rows.Count; i++)
                    {
                        dataTable5.Rows[i].ItemArray.CopyTo(objArray, 0);
                        dataTable6.Rows.Add(objArray);
                    }
                    form.Ctx.Put("dtcompare", dataTable6);
                }
            }
            catch (Exception)
            {
            }
        }

        private void GetCompareResult(HttpRequest request, ActionForm form)
        {
            string contextValue = WebCommon.GetContextValue(form, request, "status");
            string str = (contextValue != "") ? (" and  bi.status='" + contextValue.Replace("'", "''") + "' ") : " ";
            string sql = "select distinct bi.rid,bi.a00,bi.a0101,bi.status,(case when error<>'' then error else '' end)+(case when a01error<>'' or a05error<>'' then '基本信息<br/>'+a01error+a05error else '' end)+(case when a02error<>'' and a01error+a05error<>'' then '<br/>' else '' end)+(case when a02error<>'' then '职务信息<br/>'+a02error else '' end) as error,jb01.dmcpt,af.a02_a0215_all,jb01.inpfrq,af.a01_order,'比对审核' as shenheType from bap_compare_info bi inner join bap_compare_batch bb on bb.batchid=bi.batchid and bb.iscanuse=1 left join jb01 on jb01.dmcod=bi.jb01cod left join a01_function af on af.a00=bi.a00  where (a01error  <> '' OR a02error <> '' OR error <> '') " + str + "order by jb01.inpfrq,a01_order ";
            DataTable dataTable = DataSource.ExecuteQuery(sql);
            DataTable dataTable2 = dataTable.Clone();
            object[] objArray = new object[dataTable2.Columns.Count];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                dataTable.Rows[i].ItemArray.CopyTo(objArray, 0);
                dataTable2.Rows.Add(objArray);
            }
            form.Ctx.Put("dtcompare", dataTable2);
            form.Ctx.Put("isnow", "0");
        }

        public DataTable GetRMShenHe(string strType, string pids)
        {
            string str = "";
            string text = "order by jb01.inpfrq,a01_order";
            if (strType == "1")
            {
                str = " and bclr.ispass = 1 ";
            }
            else if (strType == "0")
            {
                str = " and bclr.ispass = 0 ";
            }
            if (pids != "")
            {
                str = str + " and a01.a00 in (" + pids + ")";
            }
            string sql = " select distinct bclr.errRecordId as rid ,bclr.a00 as a00,a01.a0101,isnull(bcl.errRecorddesc,'') as error,jb01.dmcpt,( isnull(b01.b0101,'') +isnull(bjqe05.bjqe0508,'')+isnull(zb08.dmcpt,'')+isnull(BJQE05.BJQE0514,'')) as a02_a0215_all , jb01.inpfrq,af.a01_order,'任免审核' as  shenheType from bap_datacheck_list_r bclr left join a01 on a01.a00 = bclr.a00 left join a01_jb01_r on a01.a00 = a01_jb01_r.a00 left join jb01 on a01_jb01_r.dmcod=jb01.dmcod   left join a01_function af on af.a00=a01.a00 left join bjqe05 on bjqe05.recordid = bclr.errrecordid left join b01 on b01.b00=bjqe05.b00 left join zb08 on zb08.dmcod = bjqe05.bjqe0511 left join bap_datacheck_list bcl on bcl.objectid = bclr.a00 and bcl.errrecordid = bclr.errrecordid  inner join  bjqedutyflow bdf on bjqe05.RECORDID=bdf.RECORDID and mtype='07' where isnull(bclr.checkdate,'')='' and  isnull(bcl.errRecorddesc, '') <>'' ";
            sql = sql + str + text;
            DataTable dataTable = DataSource.ExecuteQuery(sql);
            int count = dataTable.Rows.Count;
            if (count > 0)
            {
                string str2 = "";
                string str3 = "";
                for (int i = count - 1; i >= 0; i--)
                {
                    if (i > 0)
                    {
                        str2 = dataTable.Rows[i - 1]["a00"] + "";
                        str3 = dataTable.Rows[i - 1]["rid"] + "";
                    }
                    if (!(str2 != dataTable.Rows[i]["a00"] + "") && !(str3 != dataTable.Rows[i]["rid"] + "") && i != 0)
                    {
                        string text2 = "";
                        text2 = ("<br>" + dataTable.Rows[i]["error"] + "") ?? "";
                        DataRow dataRow = dataTable.Rows[i - 1];
                        dataRow["error"] = dataRow["error"] + text2;
                        dataTable.Rows[i].Delete();
                    }
                }
                dataTable.AcceptChanges();
            }
            return dataTable;
        }

        private void SaveCompareBatch(HttpRequest request, ActionForm form)
        {
            string text = WebCommon.GetContextValue(form, request, "batchdate");
            text = DateTime.Parse(text).ToString("yyyy-MM-dd");
            string commandText = "select top 1 batchid from bap_compare_batch where dbo.DateFmt4(batchdate)='" + text + "' and iscanuse=0 ";
            string text2 = "审核批次保存失败！";
            bool flag = false;
            try
            {
                string text3 = DataSource.ExecuteScalar(commandText) + "";
                if (text3 == "")
                {
                    commandText = "delete from bap_compare_batch where batchdate=''";
                    commandText = commandText + " update bap_compare_batch set batchdate='" + text + "',iscanuse=0 where iscanuse=1 ";
                    DataSource.ExecuteNonQuery(commandText);
                    commandText = "delete from bap_datacheck_list_r where checkdate=''";
                    commandText = commandText + "update bap_datacheck_list_r set checkdate='" + text + "' where checkdate='1900-01-01' or isnull(checkdate,'')=''";
                    DataSource.ExecuteNonQuery(commandText);
                    text2 = "审核批次保存成功！";
                    flag = true;
                }
                else
                {
                    text2 = "已存在相同日期的审核批次！";
                }
            }
            catch (Exception)
            {
            }
            form.Ctx.Put("issuccess", flag);
            form.Ctx.Put("mess", text2);
        }
    }
}
