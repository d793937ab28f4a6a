/*
 * Loads the current values of one field for a list of persons so the page can display them.
 * Request parameters name the table, the field list and an optional code table, and the result
 * goes to the context as showdt. When a code table is given, it is left-joined on dmcod to add the
 * dmcpt caption. An empty person list, or names that fail the identifier checks, leave showdt as
 * an empty table.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    class pageShowAction : SolraDex.ezWeb.Controller.Action
    {
        public pageShowAction() { }
        public override ActionForward Execute(System.Web.HttpRequest request,
                                                  System.Web.HttpResponse response,
                                                      ActionForm form,
                                                          ActionMapping mapping)
        {
            string strPersonIds = request["personid"] == null ? "" : request["personid"];
            string strDmgrp = request["dmgrp"] == null ? "" : request["dmgrp"];
            string strfldCods = request["fldcod"] == null ? "" : request["fldcod"];
            string strTableName = request["tablename"] == null ? "" : request["tablename"];


            string[] arrPersonId = strPersonIds.Split(new char[] { ',' });
            string strPersonWhere = "";
            string strShowSql = "";


            DataTable dt = new DataTable();
            if (strPersonIds != "")
            {
                for (int i = 0; i < arrPersonId.Length; i++)
                {
                    if (arrPersonId[i] != "")
                    {
                        strPersonWhere += "'" + arrPersonId[i].Replace("'", "''") + "',";
                    }
                }
                // Drops the trailing comma from the quoted list, which needs at least one
                // non-empty ID; for example, "1,,2" gives '1','2'.
                strPersonWhere = strPersonWhere.Substring(0, strPersonWhere.Length - 1);

                if (strDmgrp != "")
                {
                    strShowSql = "select a00 ," + strfldCods + " ," + strDmgrp + ".dmcpt as dmcpt from " + strTableName + " left join " + strDmgrp + " on " + strDmgrp + ".dmcod =" + strTableName + "." + strfldCods + " where " + strTableName + ".a00 in(" + strPersonWhere + ")";
                }
                else
                {
                    strShowSql = "select a00," + strfldCods + " from " + strTableName + " where a00 in(" + strPersonWhere + ")";
                }

                // The query runs only when the table, the field list and any code table match the
                // identifier patterns below; otherwise dt stays empty.
                if (IsSqlName(strTableName) && IsSqlNameList(strfldCods) && (strDmgrp == "" || IsSqlName(strDmgrp)))
                {
                    dt = DataSource.ExecuteQuery(strShowSql);
                }


            }

            form.Ctx.Put("requset", request);
            form.Ctx.Put("ishavegrp", strDmgrp);
            form.Ctx.Put("showdt", dt);


            return mapping.FindForward("success");
        }

        private static bool IsSqlName(string name)
        {
            // Accepts word characters with optional dot-separated parts, such as "a01" or
            // "dbo.a01", and rejects spaces, quotes and empty input.
            return Regex.IsMatch(name, @"^\w+(\.\w+)*$");
        }

        private static bool IsSqlNameList(string names)
        {
            // Same name pattern repeated with comma separators and optional spaces, e.g. "a0101,
            // a0107".
            return Regex.IsMatch(names, @"^\w+(\.\w+)*(\s*,\s*\w+(\.\w+)*)*$");
        }
    }
}
