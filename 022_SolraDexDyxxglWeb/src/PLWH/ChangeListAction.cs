/*
 * Builds and runs a list query over the records whose keys are held in session "selectedid". The
 * list shows each record's key, a caption column chosen by "plwhtype", and every batch-editable
 * field of the table named in request "xxjname". Field metadata for that table is read first and
 * drives both the select list and the joins to code tables. The result is put into the form
 * context as "dtList". The action forwards to "success" whether or not a query ran.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Web.PLWH
{
    class ChangeListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSql = "";
            DataTable dt = null;
            DataTable dtSingle = null;
            // Request "xxjname" and "plwhtype" and session "selectedid" must all be present,
            // because calling ToString on a missing value throws NullReferenceException.
            string xxmc = request["xxjname"].ToString();
            string selectedid = HttpContext.Current.Session["selectedid"].ToString();
            string strType = request["plwhtype"].ToString();
            string KeyID = "";
            string keyName = "";
            string keyValue = "";
            string keyValueName = "";
            string grpcod = "";
            // The table name is later concatenated unquoted into FROM and JOIN clauses, so it must
            // be non-empty and made only of letters, digits and underscores; otherwise nothing is
            // queried.
            if (xxmc!="" && SqlGuard.IsIdentifier(xxmc))
            {
                strSql="select tblcod,fldcod,dmgrp,fldcpt,fldtyp from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = '"+xxmc+"'";
                dt = DataSource.ExecuteQuery(strSql);
                // grpcod is the base table, KeyID is its key column, and keyValue is the column
                // shown under the caption keyValueName. Only the types A, B and D are mapped.
                switch (strType)
                { 
                    case "A":
                        grpcod = "A01";
                        KeyID = "A00";
                        keyValue = "a01.a0101";
                        keyValueName = "姓名";
                        break;
                    case "B":
                        grpcod = "B01";
                        KeyID = "B00";
                        keyValue = "b01.b0101";
                        keyValueName = "单位名称";
                        break;
                    case "D":
                        grpcod = "D01";
                        KeyID = "D00";
                        keyValue = "d01.d0101";
                        keyValueName = "组织名称";
                        break;
                }
                // For type A the select list starts as "select A01.A00,a01.a0101 as [caption],",
                // and each field below adds one more column.
                string sql = "select " + grpcod + "." + KeyID + "," + keyValue + " as [" + keyValueName + "],";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // ItemArray indexes follow the metadata select order: 0 tblcod, 1 fldcod, 2
                    // dmgrp, 3 fldcpt, 4 fldtyp. An empty dmgrp means the raw column is shown;
                    // otherwise the caption is taken from a code table.
                    if (dt.Rows[i].ItemArray[2].ToString() == null || dt.Rows[i].ItemArray[2].ToString() == "")
                    {
                        // Fields typed "T" are converted with style 21 into varchar(10), which
                        // keeps only the yyyy-mm-dd part.
                        if (dt.Rows[i].ItemArray[4].ToString() == "T")
                        {
                            sql = sql + "isnull(convert(varchar(10)," + dt.Rows[i].ItemArray[1].ToString() + ",21),'') as [" + dt.Rows[i].ItemArray[3].ToString() + "],";
                        }
                        else
                        {
                            sql = sql + "isnull(" + dt.Rows[i].ItemArray[1].ToString() + ",'') as [" + dt.Rows[i].ItemArray[3].ToString() + "],";
                        }
                    }
                    else
                    {
                        // The alias is dmgrp plus "_" plus the row index, so code table X at row 2
                        // becomes X_2. The index keeps aliases distinct when two fields share a
                        // code table, and it must match the alias built in the join loop below.
                        sql = sql + "isnull(" + dt.Rows[i].ItemArray[2].ToString() + "_" + i + ".dmcpt,'') as [" + dt.Rows[i].ItemArray[3].ToString() + "],";
                    }
                }
                // Drops the trailing comma. When there are no field rows, this removes the comma
                // after the caption column.
                sql = sql.Substring(0, sql.Length - 1);
                sql = sql + " from " + grpcod + " ";
                // When the chosen table is the base table itself, its columns are already in FROM
                // and no join is added.
                if (xxmc != grpcod)
                {
                    // isSingleRecord "True" gives a plain left join. Otherwise only rows whose
                    // column named table plus "99" equals 1 are joined. BJJA95 uses an inner join,
                    // so keys without such a row drop out of the list. A table with no metadata
                    // row gets a plain left join.
                    dtSingle = DataSource.ExecuteQuery("select isSingleRecord from s_infsetDefine where tblcod ='" + xxmc + "'");
                    if (dtSingle.Rows.Count > 0)
                    {
                        if (dtSingle.Rows[0].ItemArray[0].ToString() == "True")
                        {
                            sql = sql + " left join " + xxmc + " on " + grpcod + "." + KeyID + " = " + xxmc + "." + KeyID + " ";
                        }
                        else
                        {
                            if (xxmc == "BJJA95")
                            {
                                sql = sql + " inner join " + xxmc + " on " + grpcod + "." + KeyID + " = " + xxmc + "." + KeyID + " and " + xxmc + "99=1 ";
                            }
                            else
                            {
                                sql = sql + " left join " + xxmc + " on " + grpcod + "." + KeyID + " = " + xxmc + "." + KeyID + " and " + xxmc + "99=1 ";
                            }
                        }       
                    }
                    else
                    {
                        sql = sql + " left join " + xxmc + " on " + grpcod + "." + KeyID + " = " + xxmc + "." + KeyID + " ";
                    }
                }
                // Adds one left join per coded field, with the same alias as the first loop,
                // matching the code table's dmcod to the field's value.
                for (int m = 0; m < dt.Rows.Count; m++)
                {
                    if (dt.Rows[m].ItemArray[2].ToString() != null && dt.Rows[m].ItemArray[2].ToString() != "")
                    {
                        sql = sql + "left join " + dt.Rows[m].ItemArray[2].ToString() + " " + dt.Rows[m].ItemArray[2].ToString() + "_" + m + " on " + dt.Rows[m].ItemArray[2].ToString() + "_" + m + ".dmcod=" + xxmc + "." + dt.Rows[m].ItemArray[1].ToString() + " ";
                    }
                }
                // Doubles quotes, then turns the comma list into quoted items; for example, 12,34
                // becomes '12','34'.
                selectedid = "'" + SqlGuard.Escape(selectedid).Replace(",", "','") + "'";
                sql = sql + " where " + grpcod + "." + KeyID + " in (" + selectedid + ")";
                dt = DataSource.ExecuteQuery(sql);
                // dt now holds the list result rather than the field metadata.
                form.Ctx.Put("dtList", dt);
            }
            return mapping.FindForward("success");
        }
    }
}
