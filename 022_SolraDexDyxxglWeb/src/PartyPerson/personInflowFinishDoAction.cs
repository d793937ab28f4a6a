/*
 * Records the end time of an inflow for one or more people. The ids and the time arrive in
 * urlParms, split on 'Ж', and are kept in session so a later request without urlParms reuses them.
 * Every id is first checked against its bjja98 row. Then, inside one transaction, ids linked to
 * the session's node_id get bjja9804 written, unlinked ids are collected, and the names of both
 * groups go to the form context. After commit, obbevikOperation runs on A01 and bjja98 for every
 * posted id.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    class personInflowFinishDoAction : Action
    {
        /// <summary>
        /// Set in Execute and read in the catch block to decide on a rollback.
        /// </summary>
        public SqlTransaction myTrans;


        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A non-empty urlParms replaces the stored value; otherwise the one saved by an
            // earlier request is used.
            if ((request.Params["urlParms"] ?? "") != "")
            {
                HttpContext.Current.Session["url_Parms"] = (request.Params["urlParms"] ?? "");
            }
            string parms = HttpContext.Current.Session["url_Parms"].ToString();
            if (parms != "")
            {
                // Part 0 holds comma-separated ids and part 1 the end time; empty parts fall back
                // to strPersonid or bjja9804 in the context.
                string[] strArray = parms.Split('Ж');
                string strPersonid = strArray[0].ToString();
                if (strPersonid == "")
                {
                    strPersonid = Convert.ToString(form.Ctx.Get("strPersonid"));
                }

                string flowtime = strArray[1].ToString();

                if (flowtime == "")
                {
                    flowtime = Convert.ToString(form.Ctx.Get("bjja9804"));
                }
                String[] strArrayID = strPersonid.Split(',');

                for (int i = 0; i < strArrayID.Length; i++)
                {
                    // Each id is checked outside the transaction, before anything is written.
                    DataTable dt = DataSource.ExecuteQuery("select BJJA9801 from bjja98 where A00='" + strArrayID[i].Replace("'", "''") + "'");
                    string dt1 = "";
                    if (dt.Rows.Count > 0)
                    {
                        dt1 = dt.Rows[0].ItemArray[0].ToString();
                    }
                    else
                    {
                        // An id without a bjja98 row ends the whole request with bjja98isNull, so
                        // no id is written.
                        form.Ctx.Put("bjja98isNull", "bjja98isNull");
                        return mapping.FindForward("success");
                    }
                    if (dt1 == null || dt1 == "")
                    {
                        // With no BJJA9801 the end time may not be later than the server clock,
                        // e.g. tomorrow's date gives timeWrong.
                        DateTime newt = DateTime.Parse(flowtime);
                        DateTime old = DateTime.Now;
                        int result = DateTime.Compare(newt, old);
                        if (newt > old)
                        {
                            form.Ctx.Put("wrongTime", "结束流入时间不能大于当前时间！");
                            return mapping.FindForward("timeWrong");
                        }
                    }
                    else
                    {
                        // Otherwise the end time may not precede BJJA9801; an equal time passes.
                        // DateTime.Parse throws on text it cannot read.
                        DateTime newt = DateTime.Parse(flowtime);
                        DateTime old = DateTime.Parse(dt1);
                        int result = DateTime.Compare(newt, old);
                        if (newt < old)
                        {
                            return mapping.FindForward("timeWrong");
                        }
                    }

                }

                SqlConnection conn = DataSource.Connection();
               
                SqlCommand cmd = new SqlCommand();
                // The queries and writes below share myTrans through cmd, so they commit or roll
                // back together.
                myTrans = conn.BeginTransaction();
                cmd.Connection = conn;
                cmd.Transaction = myTrans;

                String[] sqlExecute = new String[strArrayID.Length];
                String sql = "";
                String successPersons = "";//保存成功流出的信息采集的名字
                String failePersons = "";//保存失败流出的
                String failedPersons = "";//保存失败流出的

                try
                {

                    for (int i = 0; i < strArrayID.Length; i++)
                    {

                        // An id counts as done only when a01_node_r links it to the session's
                        // node_id; that row's a0101 is what successPersons reports.
                        DataTable dt3 = DataSource.ExecuteQuery("select a01.a00,a0101 from a01 inner join a01_node_r on a01.a00=a01_node_r.a00 " +
                            "where a01.a00='" + strArrayID[i].Replace("'", "''") + "' and a01_node_r.nodeid='" + HttpContext.Current.Session["node_id"].ToString() + "'", myTrans);

                        if (dt3.Rows.Count > 0)
                        {
                            successPersons = successPersons + dt3.Rows[0].ItemArray[1].ToString() + ",";
                            // Updates bjja9804 on an existing bjja98 row, otherwise inserts one
                            // with only a00 and bjja9804.
                            sql = "if exists(select a00 from bjja98 where a00='" + strArrayID[i].Replace("'", "''") + "') update bjja98 set bjja9804='" + flowtime.Replace("'", "''") + "'where a00 = '" + strArrayID[i].Replace("'", "''") + "'" +
                                "else insert into bjja98(a00,bjja9804) values('" + strArrayID[i].Replace("'", "''") + "','" + flowtime.Replace("'", "''") + "')";
                            DataSource.ExecuteNonQuery(sql, cmd);

                            // When a sync is configured for BJJA98, SynExecute.executeSynCZ runs
                            // with the same command.
                            if (SolraDex.Dyxxgl.Data.Common.SynExecute.isExistSyn("BJJA98"))
                            {
                                sqlExecute.SetValue(SynExecute.executeSynCZ("BJJA98", "A00", strArrayID[i], cmd), i);//执行基础数据同步方法
                            }
                        }
                        else
                        {
                            failePersons = failePersons + strArrayID[i].Replace("'", "''") + ",";
                        }
                    }
                    if (successPersons != "")
                    {
                        // Drops the trailing comma, e.g. "A,B," becomes "A,B".
                        successPersons = successPersons.Remove(successPersons.Length - 1);

                        form.Ctx.Put("successPersons", successPersons);
                       
                        form.Ctx.Put("result", "successed");
                    }

                    if (failePersons != "")
                    {
                        //对组合成的id进行修改以便放在筛选的语句in(
                        failePersons = failePersons.Remove(failePersons.Length - 1);
                        // For example x,y becomes 'x','y'.
                        failePersons = "'" + failePersons.Replace(",", "','") + "'";

                        DataTable dtfaile = DataSource.ExecuteQuery("select a0101 from a01 where a00 in(" + failePersons + ")", myTrans);
                        if (dtfaile.Rows.Count > 0)
                        {
                            for (int j = 0; j < dtfaile.Rows.Count; j++)
                            {
                                failedPersons = failedPersons + dtfaile.Rows[j].ItemArray[0].ToString() + ",";
                            }
                            failedPersons = failedPersons.Remove(failedPersons.Length - 1);
                            form.Ctx.Put("failedPersons", failedPersons);
                        }


                        // allcancel is set when the number of names found equals the number of
                        // posted ids; otherwise result is successed.
                        if (strArrayID.Length == dtfaile.Rows.Count)
                        {
                            form.Ctx.Put("compareCount", "allcancel");
                        }
                        else
                        {
                            form.Ctx.Put("result", "successed");
                        }
                    }

                    // Commit comes before obbevikOperation, so those calls run outside the
                    // transaction and for every posted id, failed ones included.
                    myTrans.Commit();
                    conn.Close();
                    for (int j = 0; j < strArrayID.Length; j++)
                    {
                        DataSource.obbevikOperation("A01", strArrayID[j], EnumCommon.HandleTypes.Update, HttpContext.Current.Session["node_id"].ToString(), "", true);
                        DataSource.obbevikOperation("bjja98", strArrayID[j], EnumCommon.HandleTypes.Update, HttpContext.Current.Session["node_id"].ToString(), "", true);
                    }       

                   
                    
                }
                catch (Exception ex)
                {
                    // After a commit the transaction's Connection is null, so an exception from
                    // the later calls skips the rollback; the message goes to error and the
                    // success forward is still returned.
                    if (myTrans.Connection != null)
                    {
                        myTrans.Rollback();
                    }
                    conn.Close();
                    form.Ctx.Put("error", ex.Message.ToString());
                }
            }
            return mapping.FindForward("success");
        }
    }
}
