/*
 * Saves bulk code assignments at the current node: b01_jb01_r and b01_jb02_r rows for units,
 * a01_jb03_r and a01_jb01_r rows for people. Both actions split the request string into
 * '#'-separated entries of '|'-separated fields, read old values and names for the change log, and
 * append delete and insert statements to one SQL batch. The batch runs once after every entry is
 * parsed, so a failure while reading any entry runs none of it and puts the message in info.
 */
using System;
using System.Data;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 单位信息集维护集合操作类
    /// </summary>
    class SaveUnitAddListAction : Action
    {
        public SaveUnitAddListAction()
        {
        }
        static SolraDex.ezWeb.Log.IevLog ezlogger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(SaveUnitAddListAction));

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each entry is "b00|code"; quotes are stripped from the whole string before
            // splitting.
            string para_b00 = request["strB00"] ?? "";
            para_b00 = para_b00.Replace("'", "");
            string unit = "";
            string[] para_b00s = para_b00.Split('#');
            string nodeId = UserRight.GetNodeId();
            String updateSql = string.Empty;
            string str1 = " select b0101 from b01 where b00='{0}' ";


            string str2 = " select dmcod from b01_jb01_r where b00='{0}' and nodeid='{1}' ";
            

            string str3 = " select BJXB0114 from b01 where b00='{0}' ";
            

            string para_unittype="";

            try
            {
                for (int i = 0; i < para_b00s.Length; i++)
                {
                        String[] arg_b00 = para_b00s[i].Split('|');
                        if (arg_b00.Length < 0)
                            continue;
                        string tempresult1 = string.Empty;
                        string tempresult2 = string.Empty;
                        string tempresult3= string.Empty;
                        para_b00 = arg_b00[0];
                        unit = arg_b00[1].ToString();
                        // Three lookups per entry: the unit name for the log, the current
                        // b01_jb01_r code at this node as the old value, and BJXB0114, which is
                        // copied into b01_jb02_r.
                        tempresult1 = string.Concat(DataSource.ExecuteScalar(string.Format(str1, para_b00)));
                        tempresult2 = string.Concat(DataSource.ExecuteScalar(string.Format(str2, para_b00, nodeId)));
                        tempresult3 = string.Concat(DataSource.ExecuteScalar(string.Format(str3, para_b00)));
                        para_unittype = tempresult3;

                        // A non-empty code sets BJXB0115 and replaces this node's b01_jb01_r rows
                        // with one new row; an empty code leaves both untouched.
                        if ((unit ?? "") != "")
                        {
                            updateSql = updateSql + " update b01 set BJXB0115='" + unit + "' where b00='" + para_b00 + "' ";
                            updateSql = updateSql + " delete from b01_jb01_r where b00='" + para_b00 + "' and nodeid='" + nodeId + "' ";
                            updateSql = updateSql + " insert into b01_jb01_r(rid,b00,dmcod,nodeid)values(newid(),'" + para_b00 + "','" + unit + "','" + nodeId + "') ";
                        }

                        // b01_jb02_r is rewritten from BJXB0114 whenever that field has a value,
                        // even when no new code was sent.
                        if (para_unittype != null && para_unittype != "")
                        {
                            updateSql = updateSql + " delete from b01_jb02_r where b00='" + para_b00 + "' and nodeid='" + nodeId + "' ";
                            updateSql = updateSql + " insert into b01_jb02_r(rid,b00,dmcod,nodeid)values(newid(),'" + para_b00 + "','" + para_unittype + "','" + nodeId + "') ";
                        }

                        string result3 = unit ?? "";
                        // Logged per entry with the new code, the old code and the unit name,
                        // ahead of running the batch.
                        ezlogger.DataModify(result3, tempresult2, "b01_jb01_r", SolraDex.ezWeb.Log.DataOpType.Add, tempresult1);                  
                }
                // One execution for every statement gathered in the loop.
                DataSource.ExecuteNonQuery(updateSql);
            }
            catch (Exception ex20)
            {
                form.Ctx.Put("info", ex20.Message);
                return mapping.FindForward("success");
            }
            form.Ctx.Put("info", "success");
            return mapping.FindForward("success");
        }
    }



    /// <summary>
    /// 人员信息集维护集合操作类
    /// </summary>
    class SavePersonAddListAction : Action
    {
        public SavePersonAddListAction()
        {
        }
        static SolraDex.ezWeb.Log.IevLog ezlogger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(SavePersonAddListAction));

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // Each entry is "a00|units|job": units is a comma list of jb03 codes and job a single
            // jb01 code; an entry without all three fields throws on the index and lands in the
            // catch.
            string para_a00 = request["strA00"] ?? "";
            string para_desc = request["Desc"] ?? "";
            para_a00 = para_a00.Replace("'", "");
            string job = "";
            string unit = "";
            string[] para_a00s = para_a00.Split('#');
            string nodeId = UserRight.GetNodeId();
            String updateSql = string.Empty;
            string sql = "select a0101 from a01 where a00='{0}'";
            string sql4 = " select dmcpt from a01_jb03_r inner join jb03 on jb03.dmcod=a01_jb03_r.dmcod and jb03.nodeid=a01_jb03_r.nodeid "
                            + " where  a01_jb03_r.nodeid='{0}' and a01_jb03_r.a00='{1}'";
            string sql5 = " select dmcpt from a01_jb01_r inner join jb01 on jb01.dmcod=a01_jb01_r.dmcod and jb01.nodeid=a01_jb01_r.nodeid  "
                            + " where a01_jb01_r.a00='{0}' and a01_jb01_r.nodeid='{1}'";
            try
            {
                for (int i = 0; i < para_a00s.Length; i++)
                {
                    String[] arg_a00 = para_a00s[i].Split('|');
                    if (arg_a00.Length < 0)
                        continue;
                    string oldResult = string.Empty;
                    string newResult = string.Empty;
                    string result = string.Empty;
                    DataTable dt = null;
                    DataTable dt1 = null;
                    para_a00 = arg_a00[0];
                    unit = arg_a00[1].ToString();

                    job = arg_a00[2].ToString();

                    result = string.Concat(DataSource.ExecuteScalar(string.Format(sql, para_a00)));
                    // Old jb03 captions are joined with a trailing comma each, so captions X and Y
                    // give "X,Y,", matching how newResult is built for the comparison.
                    dt = DataSource.ExecuteQuery(string.Format(sql4, nodeId, para_a00));
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        oldResult = oldResult + dt.Rows[j][0].ToString() + ",";
                    }

                    if ((unit ?? "") != "")
                    {
                        // bjxa0110 stores the whole comma list as sent, while a01_jb03_r gets one
                        // row per code after this node's rows are deleted.
                        updateSql = updateSql + " update a01 set bjxa0110='" + unit + "' where a00='" + para_a00 + "'  ";

                        updateSql = updateSql + " delete from a01_jb03_r where a00='" + para_a00 + "' and nodeid='" + nodeId + "' ";
                        string[] units = unit.Split(',');

                        // The loop stops at the first empty code, so "U1,U2," inserts U1 and U2,
                        // but "U1,,U2" inserts only U1.
                        for (int j = 0; j < units.Length && ((units[j].ToString() ?? "") != ""); j++)
                        {
                            updateSql =updateSql+ "insert into a01_jb03_r(rid,a00,dmcod,nodeid)values(newid(),'" + para_a00 + "','" + units[j].ToString() + "','" + nodeId + "')  ";                     
                            newResult = newResult + string.Concat(DataSource.ExecuteScalar(string.Format("select dmcpt from jb03 where dmcod='{0}' and nodeid='{1}'", units[j].ToString(), nodeId))) + ",";                          
                        }
                    }

                    // The comparison ignores case but not order, so the same codes in another
                    // order still count as a change and are logged.
                    if ((oldResult.ToLower() ?? "") != (newResult.ToLower() ?? ""))
                    {
                        ezlogger.DataModify(newResult, oldResult, "A01,a01_jb03_r", SolraDex.ezWeb.Log.DataOpType.Add, result);
                    }

                    oldResult = "";
                    newResult = "";

                    // ExecuteScalar gives only the first caption, and string.Concat turns no row
                    // into an empty string.
                    oldResult = string.Concat(DataSource.ExecuteScalar(string.Format(sql5, para_a00, nodeId)));
                    if ((job ?? "") != "")
                    {
                        updateSql = updateSql + " delete from a01_jb01_r where a00='" + para_a00 + "' and nodeid='" + nodeId + "' ";
                        updateSql = updateSql + "insert into a01_jb01_r(rid,a00,dmcod,nodeid)values(newid(),'" + para_a00 + "','" + job + "','" + nodeId + "') ";
                        // The new caption is read from jb01 directly, since the a01_jb01_r insert
                        // has not run yet.
                        newResult = string.Concat(DataSource.ExecuteScalar(string.Format("select dmcpt from jb01 where dmcod='{0}' and nodeid='{1}'", job, nodeId)) );
                    }

                    if ((oldResult.ToLower() ?? "") != (newResult.ToLower() ?? ""))
                    {
                        ezlogger.DataModify(newResult, oldResult, "a01_jb01_r", SolraDex.ezWeb.Log.DataOpType.Add, result);
                    }
                }
                // The whole batch for all entries runs here in one call.
                DataSource.ExecuteNonQuery(updateSql);
            }
            catch (Exception ex20)
            {
                form.Ctx.Put("info", ex20.Message);
                return mapping.FindForward("success");
            }
            form.Ctx.Put("info", "success");
            return mapping.FindForward("success");
        }
    }
}
