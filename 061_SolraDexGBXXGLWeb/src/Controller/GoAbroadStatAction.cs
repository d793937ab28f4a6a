/*
 * Builds the same rights-limited selection of a01 people with a non-empty A1201, optionally
 * narrowed by the A1237 outTime and backTime bounds. It hands the SQL text to the stored procedure
 * GBXXGL_GoAbroadPersonStat and puts the result in the view context as "statdt".
 */
using SolraDex.Security;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GoAbroadStatAction : SolraDex.ezWeb.Controller.Action
    {
        public GoAbroadStatAction()
        {
        }

        public override ActionForward Execute(
            HttpRequest request,
            HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string outTime = string.Empty;
            string backTime = string.Empty;            
            string sqlNodePerson = UserRight.GetPersonRight();
            string sql = @"select distinct a01.a00,a01.a0101,a12.a1201 from a01 inner join ({0})tblabroad on tblabroad.a00=a01.a00 inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 and a01_jb03_r.dmcod='01' inner join a12 on a01.a00=a12.a00 where isnull(A1201,'')<>'' and a01.BJXA0109='1' ";
            sql = string.Format(sql, sqlNodePerson);
            // outTime is tested only for null. An empty outTime therefore still adds its clause
            // with an empty literal, while an empty backTime below adds nothing.
            if (request["outTime"]!=null)
            {
                outTime = request["outTime"].ToString().Replace("'", "''");
                sql = sql + string.Format(" and datediff(day,'{0}',A1237)>0 ", outTime);
            }
            if (!string.IsNullOrEmpty(request["backTime"]))
            {
                backTime = request["backTime"].ToString().Replace("'", "''");
                sql = sql + string.Format(" and datediff(day,A1237,'{0}')>0 ", backTime);
            }
           
            // Only the SQL text is sent. This procedure gets no type or country parameter.
            SqlParameter[] pars={
                                    new SqlParameter("@sqlA00",sql),                                    
                                };
            DataTable dt = DataSource.ExecuteQuery("GBXXGL_GoAbroadPersonStat", pars);
            

            form.Ctx.Put("statdt", dt);
            
            return mapping.FindForward("success");
        }
    }
}
