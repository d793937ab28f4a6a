/*
 * Returns the distinct area numbers already stored for a template, as comma-separated text such as
 * "1,2,5". Only numbers within the RelRid band of the requested kind are returned, and the reply
 * ends the response.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using System.Data;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 获取已经定义了的序列号,例如范围1的编号，范围2的编号
    /// </summary>
    class GetBianHaoInDBAction : Action
    {
        public GetBianHaoInDBAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curKind = "";
            string curTid = "";
            if (request["tid"] != null)
                curTid = request[ "tid" ];
            // With no tid, no kind, or a kind other than the three below, nothing is written and
            // the request falls through to the success1 forward.
            if (request["kind"] != null && curTid != "")
            {
                curKind = request["kind"];
                if (curKind != "")
                {
                    string sql = "";
                    if (curKind == "KuangNei")
                    {
                        // KuangNei numbers are those from 1 to 50.
                        sql = "select DISTINCT  RelRid from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and RelRid>0 and RelRid<=50";
                        DataTable shuzuO = DataSource.ExecuteQuery(sql);
                        string strbh = "";
                        if (shuzuO.Rows.Count > 0)
                        {
                            // The first number starts the list and each later one is prefixed with
                            // a comma; no rows give an empty reply.
                            strbh = shuzuO.Rows[0][0].ToString() ;
                            for (int i = 1; i < shuzuO.Rows.Count; i++)
                            {
                                strbh += ("," + shuzuO.Rows[i][0].ToString() );
                            }
                        }
                        response.Write(strbh);
                        response.End();
                    }
                    else if (curKind == "KuangWai")
                    {
                        // KuangWai numbers run from -50 to -1.
                        sql = "select DISTINCT  RelRid from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and RelRid>=-50 and RelRid<=-1";
                        DataTable shuzuO = DataSource.ExecuteQuery(sql);
                        string strbh = "";
                        if (shuzuO.Rows.Count > 0)
                        {
                            strbh = shuzuO.Rows[0][0].ToString();
                            for (int i = 1; i < shuzuO.Rows.Count; i++)
                            {
                                strbh += ("," + shuzuO.Rows[i][0].ToString() );
                            }
                        }
                        response.Write(strbh);
                        response.End();
                    }
                    else if (curKind == "MingCe")
                    {
                        // MingCe numbers are those above 201, which also puts them above the 200
                        // threshold at which CheckClash1 treats an area as 1000 rows tall.
                        sql = "select DISTINCT  RelRid from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and RelRid>201";
                        DataTable shuzuO = DataSource.ExecuteQuery(sql);
                        string strbh = "";
                        if (shuzuO.Rows.Count > 0)
                        {
                            strbh = shuzuO.Rows[0][0].ToString() ;
                            for (int i = 1; i < shuzuO.Rows.Count; i++)
                            {
                                strbh += ("," + shuzuO.Rows[i][0].ToString() );
                            }
                        }
                        response.Write(strbh);
                        response.End();
                    }
                   
                }   
            }
                       
            return mapping.FindForward("success1");
        }
    }
}
