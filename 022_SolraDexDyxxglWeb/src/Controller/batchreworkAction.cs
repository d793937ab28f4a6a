/*
 * Builds the grid for batch editing or batch adding records of one info set for a list of persons.
 * Inputs come from the request or, when absent, from the view context, which lets
 * insertValueAction call Execute directly after setting them. Columns are limited by the user's
 * field rights. Table A15 is also pivoted into one row per person with a column per year. Persons
 * lacking any record are listed by name, and comma-separated code columns are turned into captions
 * before everything goes into the context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using NVelocity;
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Web;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Controller
{
    class batchreworkAction : SolraDex.ezWeb.Controller.Action
    {

        public batchreworkAction()
        {
        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each parameter falls back to the context value of the same key, and string.Concat
            // makes a missing context entry an empty string.
            string tableId = request.Params["convene"] ?? "";
            if (tableId == "")
            {
                tableId = string.Concat(form.Ctx.Get("convene"));
            }
            string p_id = request.Params["p_id"] ?? "";
            if (p_id == "")
            {
                p_id = string.Concat(form.Ctx.Get("p_id"));
            }
            string type = request.Params["type"] ?? "";
            if (type == "")
            {
                type = string.Concat(form.Ctx.Get("type"));
            }
            // p_id is a comma-separated list of person ids; empty pieces, such as one after a
            // trailing comma, are skipped further down.
            String[] arrP_id = p_id.Split(new char[] { ',' });
            string fldID = "";
            string tempId = "";
            string mapping_forward = "";
            string systemId = String.Concat(HttpContext.Current.Session["SYSTEM_ID"]);
            //这里是判断当前用户有权限的子集字段.
            ArrayList arrYearHeader = new ArrayList();
            ArrayList arrYearRow = new ArrayList();
            Hashtable hashRecord = new Hashtable();
            s_FieldsDefineDao clsFldDefDao = new s_FieldsDefineDao();

            string fieldRightSQL = UserRight.GetFieldsRight();
            string fieldRightSysIDSQL = UserRight.GetFieldsRight();
            string whereField = "";
            // type "WH" means batch edit and selects fields flagged IsBatchEdit; any other value,
            // including empty, is treated as batch add.
            if (type == "WH")
            {
                whereField = "IsBatchEdit";
            }
            else
            {
                whereField = "IsBatchAdd";
            }
            IList clsdts = clsFldDefDao.Gets_FieldsDefineCanBatchEdit(tableId, fieldRightSQL, whereField, systemId);
            //判断是否是单列
            string sqlsinglerecord = "select IsSingleRecord from s_InfsetDefine where tblcod = '" + tableId.Replace("'", "''") + "'";
            // tempId becomes "true" only when the scalar reads "False"; any other result,
            // including no row, leaves it empty.
            if (DataSource.ExecuteScalar(sqlsinglerecord) + "" == "False")
            {
                tempId = "true";
            }
            foreach (System.Data.DataRow row in clsdts)
            {
                fldID = fldID + row["FldCod"] + ",";
            }
            // clsdts and arrP_id are passed by ref, so the later loops and the headdl entry use
            // whatever the DAO leaves in them.
            DataTable dt = clsFldDefDao.Get_ConveneTable(tableId, tempId, ref clsdts, ref arrP_id);
            int cols = dt.Columns.Count - 1;
            //如果为A15的话执行按年显示
            if (tableId == "A15")
            {
                ArrayList arrYear = new ArrayList();
                string conyear = "";
                string flag = "";
                int index = 0;
                // The seed "1" is always a header. Because every record hash already holds the
                // person's name under key "1", that column normally shows the name rather than a
                // year value.
                arrYear.Add("1");
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    if (dr["BJXA1502"].ToString() != "0" && dr["BJXA1502"].ToString() != "")
                    {
                        arrYear.Add(dr["BJXA1502"].ToString());
                    }
                }
                // Sorting and then dropping consecutive repeats yields distinct years; e.g. row
                // years 2020, 2019, 2020 give headers 1, 2019, 2020. Years "0" and empty are never
                // added.
                arrYear.Sort();
                for (int i = 0; i < arrYear.Count; i++)
                {
                    if (conyear == "" || conyear != arrYear[i].ToString())
                    {
                        arrYearHeader.Add(arrYear[i].ToString());
                    }
                    conyear = arrYear[i].ToString();
                }
                // Rows are grouped by consecutive A00 values, so one person's rows interrupted by
                // another person's would produce two output rows.
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    if (dr["A00"] + "" != (hashRecord["0"] + ""))
                    {
                        // When a new person starts, the previous person's hash is stored, except
                        // at the first row, where the hash is still the empty initial one.
                        if (hashRecord.Count > 0 && index!=0)
                        {
                            arrYearRow.Add(hashRecord);
                        }
                        hashRecord = new Hashtable();
                        hashRecord.Add(dr["A00"].ToString(), dr["name"].ToString());
                        hashRecord.Add("1", dr["name"].ToString());
                        hashRecord.Add("0", dr["A00"].ToString());
                    }
                    for (int n = 0; n < arrYearHeader.Count; n++)
                    {
                        // A header that differs from this row's year gets an empty cell only if it
                        // is not filled yet, so a value from an earlier row of the same person is
                        // kept.
                        if (dr["BJXA1502"].ToString() != arrYearHeader[n].ToString() && arrYearHeader[n] != "")
                        {
                            if (!hashRecord.ContainsKey(arrYearHeader[n].ToString()))
                            {
                                hashRecord.Add(arrYearHeader[n].ToString(), "");
                            }
                        }
                        else
                        {
                            if (dr["BJXA1502"].ToString() != "0" && arrYearHeader[n] != "")
                            {
                                if (hashRecord.ContainsKey(arrYearHeader[n].ToString()))
                                {
                                    // The cell value is taken from the row's fourth column by
                                    // position, not by name.
                                    hashRecord[arrYearHeader[n].ToString()] = dr.ItemArray[3].ToString();
                                }else{
                                    hashRecord.Add(arrYearHeader[n].ToString(), dr.ItemArray[3].ToString());
                                }
                            }
                        }
                    }
                    // After creation the hash normally holds its A00 key, so this usually adds
                    // only the final person at the last row. E.g. A00 rows p1, p1, p2: p1 is
                    // stored when p2 starts, and p2 is stored at the end.
                    if (!hashRecord.ContainsKey(dr["A00"].ToString()) || index == dt.Rows.Count-1)
                    {
                        arrYearRow.Add(hashRecord);
                    }
                    index++;
                }
                form.Ctx.Put("arrYearRow", arrYearRow);
                form.Ctx.Put("Year", arrYearHeader);
            }
            //获取系统年份
            string now = System.DateTime.Today.Year.ToString();
            ArrayList arrNoRName = new ArrayList();
            // Ids in p_id that have no row in dt are looked up in a01, and their a0101 values are
            // collected for the page.
            for (int j = 0; j < arrP_id.Length; j++)
            {
                if (arrP_id[j] != "")
                {
                    DataRow[] dtrow = dt.Select("a00='" + arrP_id[j].Replace("'", "''") + "'");
                    if (dtrow.Length == 0)
                    {
                        string name = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + arrP_id[j].Replace("'", "''") + "'")+"";
                        arrNoRName.Add(name);
                    }
                }
            }
            string arrayValue = "";
            string code = "";
            if(dt.Columns.Contains("BJXA1109")){
                arrayValue = "BJXA1109";
                code = "bj065";
            }
            // If both columns are present, BJXA0110 with code table JB03 wins because it is
            // checked last.
            if(dt.Columns.Contains("BJXA0110")){
                arrayValue = "BJXA0110";
                code = "JB03";
            }
            if (arrayValue != "")
            {
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    string vaule = dr[arrayValue]+"";
                    if (vaule != "")
                    {
                        // The cell's comma-separated codes become a quoted IN list; e.g. "01, 02"
                        // gives '01','02'. The cell is then replaced by the matching DmCpt values
                        // joined by commas, in the order the query returns them.
                        string[] array = vaule.Split(new char[] { ',' });
                        string sqlvalue = "";
                        for (int j = 0; j < array.Length; j++)
                        {
                            sqlvalue = sqlvalue + "'" + array[j].Trim().Replace("'", "''") + "',";
                        }
                        sqlvalue = sqlvalue.Substring(0, sqlvalue.Length - 1);
                        string sql = "select * from " + code + " where Dmcod in (" + sqlvalue + ")";
                        DataTable dtarray = DataSource.ExecuteQuery(sql);
                        string values = "";
                        foreach (System.Data.DataRow dr1 in dtarray.Rows)
                        {
                            values = values + dr1["DmCpt"] + ",";
                        }
                        // If none of the codes match, values stays empty and the cell is cleared.
                        if (values != "")
                        {
                            values = values.Substring(0, values.Length - 1);
                        }
                        dr[arrayValue] = values;
                    }
                }
                // AcceptChanges marks the rewritten cells as unchanged, so the table carries no
                // pending edits to the template.
                dt.AcceptChanges();
            }

            //插入到工作台变量中
            form.Ctx.Put("now", now);
            // p_id may already be in the context from insertValueAction; it is replaced with the
            // request-or-context value read above.
            form.Ctx.Remove("headdl");
            form.Ctx.Put("headdl", clsdts);
            form.Ctx.Remove("p_id");
            form.Ctx.Put("p_id", p_id);
            form.Ctx.Put("contentdt", dt);
            form.Ctx.Put("cols", cols);
            form.Ctx.Put("tableId", tableId);
            form.Ctx.Put("tempId", tempId);
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("arrNoRName", arrNoRName);
            if (type == "WH")
            {
                mapping_forward = "success";
            }
            else
            {
                if (tableId == "A15")
                {
                    mapping_forward = "A15success";
                }
                else
                {
                    mapping_forward = "addsuccess";
                }
            }
            return mapping.FindForward(mapping_forward);
        }
    }
}
