/*
 * Loads up to 200 people together with their batch-editable training fields, for the batch-edit
 * grid. Each filter is read from the request, or from the form context when the request lacks it,
 * which lets JYSaveAction re-run the query after saving. The headers come from the batch-editable
 * field definitions. s_FieldsDefineDao turns those headers into the select list and any extra join
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL.Data;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class JYGetPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public JYGetPersonAction()
        {

        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //查询条件
            string personname = request["personname"] ?? "";
            // An empty request value falls back to the context entry; a missing entry becomes an
            // empty string.
            if (personname == "")
            {
                personname = form.Ctx.Get("personname") + string.Empty;
            }
            string classyear = request["classyear"] ?? "";
            if (classyear == "")
            {
                classyear = form.Ctx.Get("classyear") + string.Empty;
            }
            string classname = request["classname"] ?? "";
            if (classname == "")
            {
                classname = form.Ctx.Get("classname") + string.Empty;
            }
            string tableid = request["tableid"] ?? "";

            personname = personname.Trim();
            classyear = classyear.Trim();
            classname = classname.Trim();
            tableid = tableid.Trim();

            // The table id falls back to the context only after trimming, so a context value is
            // used untrimmed.
            if (tableid == "")
            {
                tableid = form.Ctx.Get("tableid") + string.Empty;
            }

            // Single quotes are doubled because these values are placed inside SQL string literals
            // below.
            personname = personname.Replace("'", "''");
            classyear = classyear.Replace("'", "''");
            classname = classname.Replace("'", "''");
            tableid = System.Text.RegularExpressions.Regex.Replace(tableid, "[^A-Za-z0-9_.]", "");

            string system_id = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + string.Empty;
            string colValue = "";
            string sourceIdName = "";
            string personNameExpression = "";
            string sql = "";
            // Spaces are removed from both A0101 and A0102 before the LIKE, so "Li Ming" is also
            // found by searching "LiMing".
            if (personname != "")
            {
                personNameExpression = string.Format("and a01.a00  in(select a01.a00 from a01 left join {0} t on t.a00 = a01.a00 where replace(a0101,' ','') like '%{1}%' or replace(a0102,' ','')like '%{1}%')", tableid, personname);
            }
            IList head = new ArrayList();
            // Uses the same header query as JYBatchReworkAction: fields flagged IsBatchEdit for
            // this system and table, in porder order.
            sql = "select s_fieldsdefine.*,sfs.porder as porder from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs.IsBatchEdit=1 and systemid ='" + system_id + "' where tblcod='" + tableid + "'order by porder ";





            DataTable dt = DataSource.ExecuteQuery(sql);
            foreach (DataRow r in dt.Rows)
            {
                head.Add(r);
            }
            s_FieldsDefineDao s_Dao = new s_FieldsDefineDao();
            // EditSelectSql returns the column list with a trailing separator, which the next step
            // removes. It also fills colValue, which is appended after the table join.
            string col = s_Dao.EditSelectSql(ref head, ref colValue);
            if (col != "")
            {
                col = col.Substring(0, col.Length - 1);
            }




            string fromsql = " inner join " + tableid + " on a01.a00 = " + tableid + ".a00 ";
            string wheresql = "";
            string orderbysql = "";

            // Class name and year filters are built against A11 columns for "a11" and against
            // BJJA62 columns otherwise. The sort is newest first, then title, then a00.
            if (tableid.ToLower() == "a11")
            {
                if (classname != "")
                {
                    classname = "and a11.a1131 like ('%" + classname + "%')";
                }
                if (classyear != "")
                {
                    classyear = "and year(a11.a1107) = '" + classyear + "'";
                }
                else
                {
                    classyear = "";
                }
                orderbysql = "A1107 desc,a1131,a00";
            }
            else
            {

                if (classname != "")
                {
                    classname = "and cast(BJJA62.BJJA6204 as varchar(2000)) like '%" + classname + "%'";
                }
                if (classyear != "")
                {
                    classyear = "and year(BJJA62.BJJA6201) = '" + classyear + "'";
                }
                else
                {
                    classyear = "";
                }
                orderbysql = "BJJA6201 desc,cast(BJJA6204 as varchar (2000)),a00";
            }

            // Only an upper-case BJXA1109 in the column list is replaced, by dbo.a11_bj065 aliased
            // back to BJXA1109, so the grid key stays the same.
            if (tableid.ToUpper() == "A11")
            {
                col = col.Replace("bjxa1109".ToUpper(), "dbo.a11_bj065(bjxa1109) as BJXA1109");
            }


            // recordid, a00 and name come first, ahead of the configured columns. TOP 200 caps the
            // grid.
            sql = "select top 200 " + tableid + ".recordid as recordid,a01.a00 as a00, a01.a0101 as name," + col + " from A01 " + fromsql + colValue + " where 1=1 " + personNameExpression + classyear + classname + " Order by " + orderbysql;
            DataTable contentdt = DataSource.ExecuteQuery(sql);

            form.Ctx.Put("headdl", head);
            form.Ctx.Put("contentdt", contentdt);
            return mapping.FindForward("success");
        }

       
    }
}
