/*
 * Builds or reloads a statistics report. When isLoad is set, it reads the newest cached summary
 * row from StatValue for this statistic, user, code key and node. Otherwise it runs the stored
 * procedure named by "name", binding only the parameters that procpara lists. It then flattens the
 * rows into '#'-joined strings, replaces the cached row, and puts the same five values into the
 * form context. Both paths forward to "success". An empty result or any exception forwards to
 * "error" with a message.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using System.Data;
using System.Web.SessionState;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// StatAction 的统计摘要说明。
    /// </summary>
    public class StatAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each value comes from the form context or the request through
            // WebCommon.GetContextValue. The names, codes and BJ074Names arrive URL-encoded and
            // are decoded below.
            string statname = (string)WebCommon.GetContextValue(form, request, "name");
            string isLoad = (string)WebCommon.GetContextValue(form, request, "isLoad");
            string procpara = (string)WebCommon.GetContextValue(form, request, "procpara");
            string GKNames = (string)WebCommon.GetContextValue(form, request, "GKNames");
            string GKDmcod = (string)WebCommon.GetContextValue(form, request, "GKDmcod");
            string BJ074Names = (string)WebCommon.GetContextValue(form, request, "BJ074Names");
            string isstr = (string)WebCommon.GetContextValue(form, request, "isstr");
            string isgirl = (string)WebCommon.GetContextValue(form, request, "isgirl");
            string unhanzu = (string)WebCommon.GetContextValue(form, request, "unhanzu");
            statname = HttpUtility.UrlDecode(statname);
            GKNames = HttpUtility.UrlDecode(GKNames);
            GKDmcod = HttpUtility.UrlDecode(GKDmcod);
            BJ074Names = HttpUtility.UrlDecode(BJ074Names);
            string sysid = SolraDex.GBXXGL.Web.UserRight.GetSysID();
            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            string userID = SolraDex.GBXXGL.Web.UserRight.GetUserId();
            string UserRight = SolraDex.GBXXGL.Web.UserRight.GetPersonRight();
            string UnitRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            // XTDmcod is part of the cache key. When both isgirl and unhanzu are empty, the
            // concatenation is just "_" and GKDmcod is used instead. Otherwise, for example,
            // isgirl "1" with unhanzu "" gives "1_".
            string XTDmcod = (isgirl + "_" + unhanzu) == "_" ? GKDmcod : (isgirl + "_" + unhanzu);

            // A null isLoad also takes this branch, because null is not equal to "".
            if (isLoad != "")
            {
                //如果统计存在,则展示统计的数据
                DataTable dtResult = DataSource.ExecuteQuery("select * from StatValue where statname='" + (statname ?? "").Replace("'", "''") + "' and [UserID]='" + userID + "' and XTDmcod='" + (XTDmcod ?? "").Replace("'", "''") + "' and NodeID='" + nodeid + "' order by date desc");

                // Rows are ordered by date descending, so row 0 is the newest cached summary. When
                // nothing is cached, the page still forwards to "success" but with none of these
                // values in the context.
                if (dtResult.Rows.Count > 0)
                {
                    form.Ctx.Put("condition", dtResult.Rows[0]["condition"].ToString());
                    form.Ctx.Put("results", dtResult.Rows[0]["results"].ToString());
                    form.Ctx.Put("rowcount", dtResult.Rows[0]["rowcount"].ToString());
                    form.Ctx.Put("sqlwhere", dtResult.Rows[0]["sqlwhere"].ToString());
                    form.Ctx.Put("date", dtResult.Rows[0]["date"].ToString());
                    //页面渲染
                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("success");

                }

            }
            else
            {
                //动态组装存储过程参数
                DataTable dt = null;
                // sp stays null when procpara is empty, so the procedure is then called with no
                // parameters.
                SqlParameter[] sp = null;
                // ps and ps2 are parallel arrays: the value at each index of ps2 is bound to the
                // name at the same index of ps. Both arrays must be changed together.
                string[] ps = { "@GKNames", "@BJXB0114", "@UserRight", "@UnitRight", "@NodeID", "@StrZb09", "@userID", "@isstr", "@isgirl", "@unhanzu" };
                string[] ps2 = { GKNames, GKDmcod, UserRight, UnitRight, nodeid, BJ074Names, userID, isstr, isgirl, unhanzu };
                //获取存储过程参数
                if (procpara != "")
                {
                    // procpara is a '|'-separated list of parameter names and sp is sized by its
                    // entry count. Names are matched case-insensitively and filled in ps order,
                    // not in procpara order.
                    int len = procpara.Split('|').Length;
                    sp = new SqlParameter[len];
                    int k = 0;
                    // The trailing '|' lets every candidate be searched as "name|", so a listed
                    // name must end at a separator. For example, "@NodeID|@userID" becomes
                    // "@NodeID|@userID|" and matches both "@nodeid|" and "@userid|".
                    procpara = procpara + "|";
                    for (int i = 0; i < ps.Length; i++)
                    {
                        string pstr = ps[i].ToString().ToLower() + "|";
                        if (procpara.ToLower().IndexOf(pstr) >= 0)
                        {
                            sp[k] = new SqlParameter(ps[i], ps2[i]);
                            k++;
                        }
                    }
                }

                // A failure in the procedure call or in the cache write ends in the catch, which
                // forwards to "error" with the exception message.
                try
                { 
                    //执行统计生成的存储过程

                    dt = DataSource.ExecuteQuery(statname, sp);
                    //生成报表成功
                    if (dt.Rows.Count > 0)
                    {
                        // The procedure's rows must carry "sql", "val" and "con" columns, and row
                        // 0 must also carry "rowNum".
                        string condition = "";
                        string results = "";
                        string sqlwhere = "";

                        string tmpcon = "";
                        //对报表数据进行字符串摘要处理
                        for (int i = 0; i <= dt.Rows.Count - 1; i++)
                        {
                            // Every row appends its sql and val values plus a trailing '#'. For
                            // example, two rows give "a#b#" and "1#2#".
                            condition = condition + dt.Rows[i]["sql"].ToString() + "#";
                            results = results + dt.Rows[i]["val"].ToString() + "#";

                            string currcon = dt.Rows[i]["con"].ToString();
                            // sqlwhere keeps only the last change of con: the previous con joined
                            // to the new one. Con values A, A, B end as "AB", while a single value
                            // A throughout ends as "A".
                            if (tmpcon != currcon)
                            {
                                sqlwhere = tmpcon + currcon;
                                tmpcon = currcon;
                            }

                        }

                        //将生成的报表数据插入统计表
                        string sql = "delete StatValue where statname=@statname and [UserID]=@UserID and XTDmcod=@XTDmcod and [NodeID]=@NodeID;" +
                                     "insert into StatValue (statname,condition,results,[rowcount],sqlwhere,date,[UserID],XTDmcod,NodeID) values " +
                                     "(@statname,@condition,@results,@rowcount,@sqlwhere,@date,@UserID,@XTDmcod,@NodeID)";
                        // The delete and the insert run as one batch, so each statname, user,
                        // XTDmcod and node keeps a single cached row, which is the row the isLoad
                        // branch reads back. The date is stored as DateTime.Now text in the
                        // server's current culture format.
                        SqlParameter[] pp = {
                                                new SqlParameter("@statname",statname),
                                                new SqlParameter("@condition",condition),
                                                new SqlParameter("@results",results),
                                                new SqlParameter("@rowcount",dt.Rows[0]["rowNum"].ToString()),
                                                new SqlParameter("@sqlwhere",sqlwhere),
                                                new SqlParameter("@date",DateTime.Now.ToString()),
                                                new SqlParameter("@UserID",userID),
                                                new SqlParameter("@XTDmcod",XTDmcod),
                                                new SqlParameter("@NodeID",nodeid) 
                                              };
                        DataSource.ExecuteSql(sql, pp);
                        form.Ctx.Put("condition", condition);
                        form.Ctx.Put("results", results);
                        // The context gets the same values that were just stored, so a fresh run
                        // and a later reload show the same data. The date is taken again here, so
                        // it can differ slightly from the stored one.
                        form.Ctx.Put("rowcount", dt.Rows[0]["rowNum"].ToString());
                        form.Ctx.Put("sqlwhere", sqlwhere);
                        form.Ctx.Put("date", DateTime.Now.ToString());
                        //页面渲染
                        return mapping.FindForward("success");
                    }
                    else
                    {
                        // A procedure that returns no rows is treated as an error.
                        form.Ctx.Put("error", "执行存储过程出错");
                        return mapping.FindForward("error");
                    }
                }
                catch (Exception ex)
                {
                    //生成报表出现脚本致命错误
                    form.Ctx.Put("error", ex.Message);
                    return mapping.FindForward("error");
                }
            }

        }
    }
}
