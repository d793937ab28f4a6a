/*
 * Lists the distinct year and class-name pairs of a training table, filtered by an optional year
 * and name fragment, and passes the result to the view as classnamedt.
 */
using System;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class JYGetClassNameAction : SolraDex.ezWeb.Controller.Action
    {
        public JYGetClassNameAction()
        {

        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string year = request["year"] ?? "";
            string cName = request["cName"] ?? "";
            string tablecod = request["tablecod"] ?? "";
            // Every character except letters, digits, underscore and period is removed from the
            // table code before it is placed in the FROM clause.
            tablecod = System.Text.RegularExpressions.Regex.Replace(tablecod, "[^A-Za-z0-9_.]", "");
            string querySql = "";
            string _fieldDate = "";
            string _fieldTitle = "";
            string _fOrderBy = "";
            // A11 uses A1107 as the date and A1131 as the title. Any other table uses BJJA6201 and
            // BJJA6204 cast to varchar.
            if (tablecod.ToUpper() == "A11")
            {
                _fieldDate = "A1107";
                _fieldTitle = "A1131";
                _fOrderBy = "order by year desc,name";
            }
            else
            {
                _fieldDate = "BJJA6201";
                _fieldTitle = "cast(BJJA6204 as varchar (2000))";
                _fOrderBy = "order by year,name desc";
            }

            // Only the literal "empty" drops the year filter; a blank year still produces a
            // comparison with ''.
            if (year == "empty")
            {
                year = "";
            }
            else
            {
                year = "where year(" + _fieldDate + ") = '" + year.Replace("'", "''") + "'";
            }
            if (cName != "")
            {
                cName = (year == "" ? " where " : " and ") + _fieldTitle + " like '%" + cName.Replace("'", "''") + "%'";
            }
            // For A11, year 2020 and cName "abc", this builds: select distinct year(A1107) as
            // year,A1131 as name from A11 where year(A1107) = '2020' and A1131 like '%abc%'order
            // by year desc,name.
            querySql = "select distinct year(" + _fieldDate + ") as year," + _fieldTitle + " as name from " + tablecod + " " + year + cName + _fOrderBy;
            DataTable dt = DataSource.ExecuteQuery(querySql);
            form.Ctx.Put("tablename", tablecod);
            form.Ctx.Put("classnamedt", dt);
            return mapping.FindForward("success");
        }
    }
}
