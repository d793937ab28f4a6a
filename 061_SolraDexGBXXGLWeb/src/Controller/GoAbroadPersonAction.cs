/*
 * Lists a01 people with a non-empty A1201 who fall within the current user's person rights,
 * ordered by a01_order. Optional filters are an A1237 date window, a name fragment, and a
 * comma-separated list of A1201 fragments. All clauses are collected into one condition string,
 * placed into a single query, and run directly. The table goes to the view as "dt".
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
    class GoAbroadPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public GoAbroadPersonAction()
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
            string pname = string.Empty;
            
            string sqlNodePerson = UserRight.GetPersonRight();
            // condition starts as a space, and every clause added to it begins with "and". That
            // lets it follow the fixed WHERE filters with no further joining.
            string  condition = " ";
            if ((request["outTime"] ?? "") != "")
            {
                outTime = request["outTime"].ToString().Replace("'", "''");
               condition = condition + string.Format(" and datediff(day,'{0}',A1237)>0 ", outTime);
            }
            if ((request["backTime"] ?? "") != "")
            {
                backTime = request["backTime"].ToString().Replace("'", "''");
                condition = condition + string.Format(" and datediff(day,A1237,'{0}')>0 ", backTime);
            }
            if ((request["country"] ?? "") != "")
                country = request["country"].ToString();
            else
                country = "";

            string sqlother = "";
            if (country.Length > 0)
            {
                string[] cou = country.Split(',');
                for (int i = 0; i < cou.Length; i++)
                    sqlother = sqlother + " a1201 like  '%" + cou[i].Replace("'", "''") + "%'  or";
                // Cutting the last two characters removes the trailing "or". For "A,B" this leaves
                // "a1201 like '%A%' or a1201 like '%B%'", which matches either fragment.
                sqlother = sqlother.Substring(0, sqlother.Length - 2);

            }
            if ((request["pname"] ?? "") != "")
            {
                pname = request["pname"].ToString().Replace("'", "''");
                // The same fragment is tested against both a0101 and a0102, so a match in either
                // column is enough.
                condition = condition + string.Format(" and (a01.a0101 like '%{0}%' or a01.a0102 like '%{0}%' )",pname );
            }
            // sqlother is empty when no country was sent, so the parenthesised OR group is added
            // only when a list was given.
            if (sqlother.Length > 1)
                condition = condition + " and (" + sqlother + ")";
            
            // {0} takes the rights subquery and {1} the collected condition. The condition
            // therefore sits after the fixed filters and before ORDER BY.
            string sql = " select distinct a01.a00,a01.a0101,a01_function.a02_a0215_all,dbo.DateFmt4(a12.a1237) as pdate,a12.a1201 as pcountry,a1217,bjxa1231 as purpose,a01_function.a01_order from a01  inner join a01_function on a01.a00=a01_function.a00   inner join a12 on a12.a00=a01.a00  inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 and a01_jb03_r.dmcod='01'  inner join ({0})tblabroad on tblabroad.a00=a01.a00  where isnull(A1201,'')<>'' and a01.BJXA0109='1' {1} order by a01_function.a01_order ";


         
            DataTable dt = DataSource.ExecuteQuery( string.Format(sql,sqlNodePerson,condition)); 
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
        }
    }
}
