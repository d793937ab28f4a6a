/*
 * Builds one level of an organisation tree from table b01 for a view. Execute chooses between the
 * configured root unit and the children of a given B00, then stores the resulting DataTable and
 * the hasCheckBox flag in form.Ctx and forwards by name. Rows are linked through column B0144B,
 * which holds a row's parent B00. Each SQL string is filled with a value passed through
 * EscapeSqlValue before DataSource runs it.
 */
using System;
using System.Web;
using System.Data;
using log4net;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Web.Model;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTreeAction : SolraDex.ezWeb.Controller.Action
    {

        public NewOrgTreeAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String forward = QueryWebCommon.GetContextValue(request, form, "forward");
            String B00 = QueryWebCommon.GetContextValue(request, form, "B00");
            String hasCheckBox = QueryWebCommon.GetContextValue(request, form, "hasCheckBox");
            String MCType = QueryWebCommon.GetContextValue(request, form, "MCType");
            // MCType "BZMC" clears B00, so the request is answered with the root row instead of a
            // child list.
            if (MCType == "BZMC")
            {
                 B00 = "";
            }
            System.Data.DataTable dt = new System.Data.DataTable();
            
            // An empty B00 returns only the root unit; any other value lists the direct children
            // of that B00.
            if(B00=="")
            {
                dt = GetDJDanWei();
            }
            else
            {
                dt = GetCJDanWei(B00);
            }

            // Without a forward name the "success" mapping is used.
            if(forward=="")
            {
                forward="success";
            }
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("hasCheckBox", hasCheckBox);


            return mapping.FindForward(forward);
        }
        /// <summary>
        /// Returns "1" only when the first CVALUE found for the node under the fixed constant ID is
        /// exactly "1". Any other value gives "0", including a null result, which the concatenation
        /// turns into "".
        /// </summary>
        public string GetNodeJb02Type(string nodeid)
        {
            string sql = @"SELECT top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '"+(nodeid ?? "").Replace("'", "''")+@"') AND (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ";


            string type = DataSource.ExecuteScalar(sql) + "";
            if (type == "1")
            {
                type = "1";
            }
            else
            {
                type = "0";
            }
            return type;
        }

        /// <summary>
        /// Reads the root B00 from s_constant (cname 'RootB00') and selects that single row.
        /// HasChildren is the literal '1', so the root is always marked as having children whatever
        /// the join finds.
        /// </summary>
        public DataTable GetDJDanWei()
        {
            string B00 = DataSource.ExecuteScalar("SELECT cvalue FROM s_constant where cname='RootB00';") + "";
            string sql = @"select b01.B00,b01.B0101,b01.B0104,'1' as HasChildren from b01
                            left join b01 as b012 on b012.B0144B=b01.B00
                            where b01.b00='{0}'
                            GROUP BY b01.B00
                            ORDER BY b01.B01_Order";
            sql = string.Format(sql, EscapeSqlValue(B00));
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        /// <summary>
        /// Lists rows whose B0144B equals B00, comparing a null parent as '', ordered by B01_Order.
        /// HasChildren counts the rows that name each one as parent, so 0 marks a leaf. Example:
        /// B00 "A" with children "B" (which has two children) and "C" (none) yields B with 2 and C
        /// with 0.
        /// </summary>
        public DataTable GetCJDanWei(string B00)
        {
            string sql = @"select b01.B00,b01.B0101,b01.B0104,count(b012.B00) as HasChildren from b01
                            left join b01 as b012 on b012.B0144B=b01.B00
                            where IFNULL(b01.B0144B,'') = '{0}' 
                            GROUP BY b01.B00
                            ORDER BY b01.B01_Order";
            sql = string.Format(sql, EscapeSqlValue(B00));
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;

        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside the quoted SQL literals above, so
        /// O'Ne\ becomes O''Ne\\; null becomes "".
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

    }
}
