/*
 * Produces a group statistics table for the current user and caches it in the StatValue table.
 * Unless stat is "1", it first reads the latest saved result through GetStatValue. When nothing is
 * saved, it runs proc_AllGroupStatInfo and replaces the user's saved row with the new titles and
 * values joined by "#". The table, the stat flag and, after a fresh run, the run time go into the
 * template context. Any exception forwards to "failure" with its message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;
using System.Configuration;
using NVelocity.Context;
using SolraDex.BAP.Util;

namespace SolraDex.Query.Web.Controller
{
    public class GroupStatAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request,  System.Web.HttpResponse response,  ezWeb.Action.ActionForm form,  ezWeb.Action.ActionMapping mapping)
        {
            string isgirl = QueryWebCommon.GetContextValue(request, form, "isgirl"); //是否为女干部
            string unhanzu = QueryWebCommon.GetContextValue(request, form, "unhanzu");// 是否少数民族             
            string stat = QueryWebCommon.GetContextValue(form, request, "stat");//PB查询
            string path = "success";
            DataTable dtGroupInfo = null;
            string userID = UserRight.GetUserId();
            string nodeId=UserRight.GetNodeId();
            string procname = "proc_AllGroupStatInfo";
            // xtdm is 1 only when the system id is "1017", otherwise 0. It is stored as text in
            // XTDmcod, so cached results are kept apart per system.
            int xtdm = UserRight.GetSysID()=="1017"?1:0;
            string xtdmcod = xtdm.ToString();
            try
            {
                // stat "1" forces recalculation; any other value tries the cache first.
                if (stat != "1")//是否作过统计保存
                {
                    dtGroupInfo = GetStatValue(userID, nodeId, procname,xtdmcod);
                    // An empty cache switches stat to "1", so the procedure runs in this same
                    // request.
                    stat = dtGroupInfo.Rows.Count == 0 ? "1" : stat;
                }

                if (stat == "1")
                {

                    // @isstr is fixed to 1. isgirl and unhanzu are passed as the raw request
                    // strings and may be empty.
                    SqlParameter[] sqlParameterdtGroupInfo = new SqlParameter[] {
                  new SqlParameter("@isstr", 1),
                    new SqlParameter("@isgirl",isgirl),
                        new SqlParameter("@unhanzu",unhanzu),
                        new SqlParameter("@userID",userID)
                    };
                    // The literal here equals procname, and StatValue rows are keyed on procname,
                    // so the two must stay equal for the cache lookup to find what is saved here.
                    dtGroupInfo = DataSource.ExecuteQuery("proc_AllGroupStatInfo", CommandType.StoredProcedure,  sqlParameterdtGroupInfo);
                    //保存统计信息


                    /********************************************************
                     ** 将统计值保存到StatValue表
                     ********************************************************/
                    if (dtGroupInfo.Rows.Count > 0)
                    {
                        // Each row's title and info are appended followed by "#"; for example,
                        // titles A and B give "A#B#". The trailing "#" yields an empty last
                        // element on split, which GetStatValue skips.
                        string statresults = "";
                        string statwhere = "";
                        for (int i = 0; i <= dtGroupInfo.Rows.Count - 1; i++)
                        {
                            statwhere = statwhere + dtGroupInfo.Rows[i]["title"].ToString() + "#";
                            statresults = statresults + dtGroupInfo.Rows[i]["info"].ToString() + "#";
                        }
                        // Running delete then insert in one batch keeps at most one row per
                        // statname, user, system code and node. sqlwhere is always saved empty.
                        string statsql = "delete StatValue where statname=@statname and [UserID]=@UserID and XTDmcod=@XTDmcod and [NodeID]=@NodeID;insert into StatValue (statname,condition,results,[rowcount],sqlwhere,date,[UserID],XTDmcod,NodeID) values (@statname,@condition,@results,@rowcount,@sqlwhere,@date,@UserID,@XTDmcod,@NodeID)";
                        // The date is stored as DateTime.Now.ToString() in the current culture.
                        // GetStatValue reads it back with DateTime.Parse, so both must run under
                        // the same culture.
                        SqlParameter[] statpar = new SqlParameter[] { new SqlParameter("@statname", procname), new SqlParameter("@condition", statwhere), new SqlParameter("@results", statresults), new SqlParameter("@rowcount", dtGroupInfo.Rows.Count), new SqlParameter("@sqlwhere", ""), new SqlParameter("@date", System.DateTime.Now.ToString()),
                                                                     new SqlParameter("@UserID", userID),new SqlParameter("@XTDmcod", xtdmcod),new SqlParameter("@NodeID", nodeId)};
                        // This write goes through SqlHelper with the DBConStr app setting rather
                        // than DataSource. ExecuteDataset is called only for its side effect.
                        SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, statsql, statpar);
                    }
                    // statdate is set only after a fresh run; on the cached path the page gets
                    // dates from the table's "date" column.
                    string statdate = System.DateTime.Now.ToString();
                    form.Ctx.Put("statdate", statdate);


                }
                // stat is passed back so the page can tell a cached result from a fresh one.
                form.Ctx.Put("stat", stat);
                form.Ctx.Put("dtGroupInfo", dtGroupInfo);
            }
            catch (Exception ex)
            {
                path = "failure";  
                form.Ctx.Put("ErrInfo", ex.Message);
            }

            return mapping.FindForward(path);
        }

        /// <summary>
        /// 获取需统计的内容
        /// </summary>
        public DataTable GetStatValue(string userid,string nodeid,string procname,string xtdmcod)
        { 
            DataTable dt =DataSource.ExecuteQuery("select * from StatValue where statname=@statname and [UserID]=@UserID and XTDmcod=@XTDmcod and NodeID=@NodeID order by date desc", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@statname", procname ?? ""), new SqlParameter("@UserID", userid ?? ""), new SqlParameter("@XTDmcod", xtdmcod ?? ""), new SqlParameter("@NodeID", nodeid ?? "") });
            DataTable dtTemp = new DataTable();
            DataColumn dc = new DataColumn("info"); dtTemp.Columns.Add(dc);
            dc = new DataColumn("fc"); dtTemp.Columns.Add(dc);
            dc = new DataColumn("title"); dtTemp.Columns.Add(dc);
            dc = new DataColumn("date"); dtTemp.Columns.Add(dc);
            // When no row is saved, the method returns an empty table, which Execute treats as "no
            // cache".
            if (dt.Rows.Count > 0)
            {
                string results = dt.Rows[0]["results"] + "";
                string sqlwhere = dt.Rows[0]["sqlwhere"] + "";
                string condition=dt.Rows[0]["condition"]+"";
                // DateTime.Parse throws on unparseable text; Execute's catch turns that into a
                // "failure" forward.
                DateTime date = DateTime.Parse(dt.Rows[0]["date"] + "");
                string[] aryResults = results.Split('#');
                string[] aryCondition = condition.Split('#');
                string strResult = "";
                string strTmp = "";
                string strsqlwhere = "";
                for (int i = 0; i < aryResults.Length; i++)
                {
                    strResult = aryResults[i];
                    if (strResult != "")
                    {
                        // Every "@" in a stored value is returned as "#".
                        strResult = strResult.Replace("@", "#");
                        // Titles are paired with values by index only when both lists have the
                        // same length; otherwise each row gets the whole condition string. For
                        // example, "A#B#" and "1#2#" each split into three parts, giving pairs A-1
                        // and B-2, and the empty third part is skipped.
                        strTmp = (aryCondition.Length == aryResults.Length) ? aryCondition[i] : condition;
                        // fc always receives the row's sqlwhere, which Execute saves as empty.
                        strsqlwhere = sqlwhere;
                        DataRow dr = dtTemp.NewRow();
                        dr.ItemArray = new object[] { strResult, strsqlwhere, strTmp, date };
                        dtTemp.Rows.Add(dr);
                    }
                }
            }
            return dtTemp;
 
        }
    }
}
