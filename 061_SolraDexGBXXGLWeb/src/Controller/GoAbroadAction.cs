/*
 * Builds a SQL selection of a01 people who have a non-empty A1201 in a12, limited to the people
 * the current user's rights allow. It passes that SQL text to the stored procedure
 * GBXXGL_GoAbroadAction and puts the returned table in "dt". Optional outTime and backTime values
 * narrow the A1237 dates. "type" is passed to the procedure and also picks the view. "country" is
 * passed through unchanged.
 */
using SolraDex.Security;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using NVelocity.Context;
using SolraDex.GBXXGL.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class GoAbroadAction : SolraDex.ezWeb.Controller.Action
    {
        public GoAbroadAction()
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
            string country = string.Empty;
            int tblType = 0;
            string sqlNodePerson = UserRight.GetPersonRight();
            // {0} receives the rights subquery, which must return an a00 column for the tblabroad
            // join. The dmcod '01' join and the BJXA0109 filter apply to every request.
            string sql = @"select distinct a01.a00,a01.a0101,a12.a1201,dbo.DateFmt4(a12.a1237) as pdate,bjxa1231 as purpose from a01 inner join ({0})tblabroad on tblabroad.a00=a01.a00 inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 and a01_jb03_r.dmcod='01' inner join a12 on a01.a00=a12.a00 where isnull(A1201,'')<>'' and a01.BJXA0109='1' ";
            sql = string.Format(sql, sqlNodePerson);

            if ((request["outTime"]??"") != "")
            {
                outTime = request["outTime"].ToString().Replace("'", "''");
                // datediff(day, outTime, A1237) > 0 keeps only A1237 days strictly after outTime.
                // A record one day later is kept. A record on the same day is dropped.
                sql=sql+ string.Format( " and datediff(day,'{0}',A1237)>0 ",outTime );
            }
            if ((request["backTime"] ?? "") != "")
            {
                backTime = request["backTime"].ToString().Replace("'", "''");
                // In the same way, this keeps only A1237 days strictly before backTime.
                sql = sql + string.Format(" and datediff(day,A1237,'{0}')>0 ",backTime );
            }
            if ((request["type"] ?? "") != "")
                tblType = int.Parse(request["type"].ToString());
            if ((request["country"] ?? "") != "")
                country = request["country"].ToString();
            else
                country = "";
             SqlParameter[] pars={
                                    new SqlParameter("@sqlA00",sql),
                                    new SqlParameter("@tbltype",tblType),
                                    new SqlParameter("@country",country)
                                };

            // @sqlA00 carries the whole query text as a value, so the procedure receives SQL
            // rather than a list of ids.
            DataTable dt = DataSource.ExecuteQuery("GBXXGL_GoAbroadAction",pars);               
            form.Ctx.Put("dt", dt);
            // Any non-zero type goes to the "showPerson" forward. Only 0 reaches "success".
            if(tblType!=0)
                return mapping.FindForward("showPerson");
            
            return mapping.FindForward("success");
        }
    }
}
