/*
 * Searches persons by name, limited to the persons the current user may see, by inner-joining a01
 * with the subquery from UserRight.GetPersonRight_All. With useext=1 the search text comes from
 * "query", the row limit may come from "limit", and the DataTable goes to the view as QueryPerson.
 * Otherwise the rows are written straight to the response as
 * {persons:[{name:'...',id:'...'},...]}; and the response is ended. That path returns null instead
 * of a forward.
 */
using System;
using System.Linq;
using System.Text;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;

using NVelocity.Context;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class GetPersonIDByNameAction : SolraDex.ezWeb.Controller.Action
    {
        public GetPersonIDByNameAction()
        {
            
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strName = request["name"] ?? "";
            string strpagesize = request["pagesize"] ?? "";

            string strUseExt = request["useext"] ?? "";
            if (strUseExt == "1")
            {
                strName = request["query"] ?? "";
                string strLimit = request["limit"] ?? "";
                if (strpagesize == "")
                {
                    // limit is used only when pagesize was not supplied.
                    strpagesize = strLimit;
                }
                //处理姓名中带空格的姓名
                if (strName.IndexOf(" ") != -1)
                {
                    // When the name already contains a space, another space is inserted at index
                    // 2; e.g. "ab c" becomes "ab  c".
                    strName = strName.Insert(2, " ");
                }
                string strUserRight = UserRight.GetPersonRight_All();
                // {0} is the TOP count. {1} is matched against a0101 with spaces removed and as an
                // A0102 prefix. {2} is matched against a0101 as stored. Both receive the same
                // escaped name.
                strUserRight = "select top {0} a01.a0101,a01.a00 from a01 inner join (" + strUserRight + ")" + " as b on a01.a00=b.a00 and (replace(a01.a0101,' ','') like '%{1}%' or a01.a0101 like '%{2}%' or a01.A0102 like '{1}%')";
                int pageSize;
                // A missing or non-numeric page size leaves pageSize at 0, giving TOP 0 and no
                // rows.
                int.TryParse(strpagesize, out pageSize);
                // Single quotes are doubled before the name is placed inside the SQL literals.
                string strSafeName = strName.Replace("'", "''");
                string strSql = string.Format(strUserRight, pageSize, strSafeName, strSafeName);
                DataTable dTable = DataSource.ExecuteQuery(strSql);
                

                form.Ctx.Put("QueryPerson", dTable);
                return mapping.FindForward("success");

            }
            else
            {
                //处理姓名中带空格的姓名
                if (strName.IndexOf(" ") != -1)
                {
                    strName = strName.Insert(2, " ");
                }
                string strUserRight = UserRight.GetPersonRight_All();
                strUserRight = "select top {0} a01.a0101,a01.a00 from a01 inner join (" + strUserRight + ")" + " as b on a01.a00=b.a00 and (replace(a01.a0101,' ','') like '%{1}%' or a01.a0101 like '%{2}%' or a01.A0102 like '{1}%')";
                int pageSize;
                int.TryParse(strpagesize, out pageSize);
                string strSafeName = strName.Replace("'", "''");
                string strSql = string.Format(strUserRight, pageSize, strSafeName, strSafeName);
                DataTable dTable = DataSource.ExecuteQuery(strSql);

                StringBuilder sbPersons = new StringBuilder();
                sbPersons.Append("{persons:[");
                foreach (DataRow dRow in dTable.Rows)
                {
                    // Column 0 is a0101 and column 1 is a00, following the select list.
                    sbPersons.Append("{name:'" + dRow[0] + "',id:'" + dRow[1] + "'},");
                }
                string strPersons = sbPersons.ToString();
                // TrimEnd drops the comma after the last person; with no rows the output is
                // {persons:[]};.
                strPersons = strPersons.TrimEnd(',');
                strPersons += "]};";
                response.Write(strPersons);
                response.End();
                return null; 
            }
            
        }
    }
}
