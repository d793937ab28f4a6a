/*
 * Builds the data for a batch edit or batch add grid over one information set for a list of
 * persons. The table code, person ids and mode come from request parameters, with context values
 * as fallback. It loads the permitted columns and the data through s_FieldsDefineDao and pivots
 * A15 rows by their BJXA1502 value into one hashtable per person. It also lists the names of
 * requested persons that have no row. Comma-separated codes in BJXA1109 or BJXA0110 are replaced
 * with their DmCpt texts before everything goes to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;
using System.Data;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.Controller
{
    class batchreworkAction : SolraDex.ezWeb.Controller.Action
    {
        public batchreworkAction()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string tableId = request.Params["convene"] ?? "";
            if ((tableId ?? "") == "")
            {
                // + "" turns a missing context value into an empty string.
                tableId = form.Ctx.Get("convene") + "";

            }
            string s_a00 = request.Params["p_id"] ?? "";
            if ((s_a00 ?? "") == "")
            {
                s_a00 = form.Ctx.Get("p_id") + "";

            }


            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "")
            {
                type = form.Ctx.Get("type") + "";

            }
            // Splitting an empty s_a00 yields one empty element, which the missing-person loop
            // skips.
            string[] arrA00 = s_a00.Split(',');//获取id数组
            string headname = "";//用来存放表头的字段列表
            string tempId = "";
            string ifrecord = "";
            string forw = "";//转向参数
            string userId = HttpContext.Current.Session["SYSTEM_ID"] + "";//获得用户id

            ArrayList arrYear = new ArrayList();
            ArrayList arrYearRow = new ArrayList();
            Hashtable htYearRow = new Hashtable();
            //新建dao类
            s_FieldsDefineDao dao = new s_FieldsDefineDao();

            //新建字段权限关系字典
            string strFldRightRelation = UserRight.GetFieldsRight();

            //获得授权字段列表
            string strFldRight = UserRight.GetFieldsRight();

            //获得字段列表
            String strBatchEditfield = "";

            // Mode "WH" selects the IsBatchEdit flag and forwards to success; any other mode
            // selects IsBatchAdd and forwards to A15success for A15 or addsuccess otherwise.
            if (type == "WH")
            {
                strBatchEditfield = "IsBatchEdit";
            }
            else
            {
                strBatchEditfield = "IsBatchAdd";
            }
            IList headdl = dao.Gets_FieldsDefineCanBatchEdit(tableId, strFldRightRelation, strBatchEditfield, userId);
            //处理表头
            string strSd = "select IsSingleRecord from s_InfsetDefine where tblcod = '" + tableId.Replace("'", "''") + "'";
            // ifrecord becomes "true" only when IsSingleRecord reads as False; True or a null
            // result leaves it empty.
            if (DataSource.ExecuteScalar(strSd) + "" == "False")
            {
                ifrecord = "true";
            }

            // headdl holds DataRows, and each FldCod is appended followed by a comma.
            foreach (DataRow row in headdl)
            {
                headname += row["FldCod"] + ",";
            }

            //获得dataTable对象
            DataTable d = dao.Get_ConveneTable(tableId, ifrecord, ref headdl, ref arrA00);//将findfield放在里面
            // cols is one less than the number of columns in d.
            int colunmNum = d.Columns.Count - 1;//获得datatable列数

            //处理A15的特殊情况
            if (tableId == "A15")
            {
                ArrayList arrTemp = new ArrayList();
                string strTempYear = "";
                string strdaXiao = "";
                int i = 0 ;
                // arrTemp is seeded with "1", so the year list always contains "1" plus every
                // BJXA1502 value that is neither "0" nor empty.
                arrTemp.Add("1");
                foreach (DataRow rownum in d.Rows)
                {
                    if (rownum["BJXA1502"].ToString() != "0" && rownum["BJXA1502"].ToString() != "")
                        arrTemp.Add(rownum["BJXA1502"].ToString());
                }

                // Values are sorted as strings, and consecutive duplicates are then dropped. E.g.
                // seed "1" plus row values 7, 3, 7 sort to 1, 3, 7, 7 and give arrYear 1, 3, 7.
                arrTemp.Sort();
                for (int i2 = 0; i2 < arrTemp.Count; i2++)
                {
                    if (strTempYear == "" || strTempYear != arrTemp[i2].ToString())
                        arrYear.Add(arrTemp[i2].ToString());

                    strTempYear = arrTemp[i2].ToString();//去掉相同的值
                }
                
                foreach (DataRow row in d.Rows)
                {
                    // A new table starts whenever A00 differs from the current table's "0" entry.
                    // It maps the A00 to the name, "1" to the name and "0" to the A00. Rows must
                    // arrive grouped by person for one table per person.
                    if( row["A00"] + "" != htYearRow["0"] + "")
                    {
                        // The finished table of the previous person is stored here, but never on
                        // the first row, where i is 0.
                        if( htYearRow.Count  > 0 && i != 0)
                        arrYearRow.Add(htYearRow);//将以前的表格内容放入数组中
                        htYearRow = new Hashtable();
                        htYearRow.Add(row["A00"].ToString(), row["name"].ToString());
                        htYearRow.Add("1", row["name"].ToString() );
                        htYearRow.Add("0", row["A00"].ToString() );
                    }
                        

                    for (int j = 0; j < arrYear.Count; j++)
                    {
                        // For each year, a row with a different BJXA1502 only fills an empty slot
                        // when none exists yet. A matching non-zero row writes ItemArray[3], the
                        // fourth column of the row, into that slot.
                        if (row["BJXA1502"].ToString() != arrYear[j].ToString() && arrYear[j] != "")
                        {
                            if (!htYearRow.ContainsKey(arrYear[j].ToString()))
                            {
                                htYearRow.Add(arrYear[j].ToString(), "");
                            }

                        }
                        else
                        {
                            if (row["BJXA1502"].ToString() != "0" && arrYear[j] != "")
                            {
                                if (htYearRow.ContainsKey(arrYear[j].ToString()))
                                {
                                    htYearRow[arrYear[j].ToString()] = row.ItemArray[3].ToString();
                                }
                                else
                                {
                                    htYearRow.Add(arrYear[j].ToString(), row.ItemArray[3].ToString());
                                }
                            }
                        }
                    }
                    // A new table always receives the row's A00 as a key, so this adds the final
                    // table on the last row.
                    if (!htYearRow.ContainsKey(row["A00"].ToString())||i == d.Rows.Count - 1)
                    {
                        arrYearRow.Add(htYearRow);
                    }
                    i++;
                }
                form.Ctx.Put("arrYearRow", arrYearRow);
                form.Ctx.Put("Year", arrYear);
            }

            //得到当前日期的年
            string now = System.DateTime.Today.Year.ToString();
            //处理不在库里的人员
            ArrayList arrNoNname = new ArrayList();
            // Requested ids with no row in d have their a0101 looked up and listed in arrNoRName.
            for (int k = 0; k < arrA00.Length; k++)
            {
                if (arrA00[k] != "")
                {
                    string strSafeA00 = arrA00[k].Replace("'", "''");
                    System.Data.DataRow[] rows = d.Select("a00='" + strSafeA00 + "'");
                    if (rows.Length == 0)
                    {
                        string d1 = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + strSafeA00 + "'") + "";
                        arrNoNname.Add(d1);
                    }

                }
            }

            //处理代码表
            string CodeCol = "";
            string CodeTableName = "";
            // If both columns exist, BJXA0110 with JB03 wins because it is checked second.
            if (d.Columns.Contains("BJXA1109"))
            {
                CodeCol = "BJXA1109";
                CodeTableName = "bj065";
            }
            if (d.Columns.Contains("BJXA0110"))
            {
                CodeCol = "BJXA0110";
                CodeTableName = "JB03";
            }
            if (CodeCol != "")
            {
                foreach (DataRow row in d.Rows)
                {
                    string newVal = row[CodeCol] + "";
                    if (newVal != "")
                    {
                        string[] arrVal = newVal.Split(',');
                        string dmCods = "";
                        for (int i = 0; i < arrVal.Length; i++)
                        {
                            // Builds a quoted IN list; e.g. "01,02" becomes '01','02' once the
                            // trailing comma is removed.
                            dmCods = dmCods + "'" + arrVal[i].Replace("'", "''") + "'" + ",";
                        }
                        dmCods = dmCods.Substring(0, dmCods.Length - 1);
                        string strSql = "select * from " + CodeTableName + " where DmCod in (" + dmCods + ")";
                        // JB03 lookups are limited to the session's NODE_ID.
                        if (CodeTableName == "JB03")
                        {
                            string strCurNode = HttpContext.Current.Session["NODE_ID"] + "";
                            strSql = strSql + " and nodeid='" + strCurNode + "'";
                        }
                        DataTable dtVal = DataSource.ExecuteQuery(strSql);
                        string aaa = "";
                        if (dtVal.Rows.Count > 0)
                        {
                            foreach (DataRow rowVal in dtVal.Rows)
                            {
                                aaa = aaa + rowVal["DmCpt"] + ",";
                            }
                            // Names follow the order of the query result, not the order of codes
                            // in the cell. Unmatched codes are dropped, and a cell with no matches
                            // becomes empty.
                            aaa = aaa.Substring(0, aaa.Length - 1);
                        }
                        row[CodeCol] = aaa;
                    }
                }
                // Marks the replaced cell values as the rows' current state, so they no longer
                // show as modified.
                d.AcceptChanges();
            }
            form.Ctx.Put("now", now);

            //传表头
            form.Ctx.Remove("headdl");
            // headdl and p_id are replaced with the values computed in this request.
            form.Ctx.Put("headdl", headdl);


            form.Ctx.Remove("p_id");
            form.Ctx.Put("p_id", s_a00);
            form.Ctx.Put("contentdt", d);
            form.Ctx.Put("cols", colunmNum);
            form.Ctx.Put("tableId", tableId);
            form.Ctx.Put("tempId", ifrecord);
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("arrNoRName", arrNoNname);
            if (type == "WH")
            {
               forw = "success";
            }
            else
            {
                if ( tableId =="A15")
                {
                    forw="A15success";
                }
                else{
                    forw ="addsuccess";
                }
            }
            return mapping.FindForward(forw);
        }
    }
}
