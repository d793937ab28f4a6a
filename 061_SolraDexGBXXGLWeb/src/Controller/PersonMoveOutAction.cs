/*
 * Builds a Hashtable for each of two tables. Each one maps "Table" to the table name and maps
 * every listed field code to its posted form value, preferring the field's "_hidden" companion;
 * the action then forwards to "success". DoSave takes a Hashtable of that shape and looks up the
 * table's field definitions in s_FieldsDefine. It formats each known field's value by its FldTyp,
 * adds generated key columns, runs one INSERT, and returns the key values. EscapeSql and
 * SqlNumericOrQuoted turn values into SQL literal text for those statements.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// PersonMoveOut 的摘要说明
    /// </summary>
    class PersonMoveOutAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest  request,
            System.Web.HttpResponse  response,
            ActionForm form,
            ActionMapping mapping)
        {
            string strKeyFieldValue = QueryWebCommon.GetContextValue(form, request, "A00");
            string Table1 = QueryWebCommon.GetContextValue(form, request, "Table1");
            string Table2 = QueryWebCommon.GetContextValue(form, request, "Table2");
            string Fields1 = QueryWebCommon.GetContextValue(form, request, "Fields1");
            string Fields2 = QueryWebCommon.GetContextValue(form, request, "Fields2");
            string nodeid = QueryWebCommon.GetContextValue(form, request, "nodeid");
            string unitname = QueryWebCommon.GetContextValue(form, request, "unitname");
            
            //指定要保存的一组字段
            string[] FldCods = Fields1.Split(',');
            string[] FldCods2 = Fields2.Split(',');
            // The extra slot is for the "Table" entry. Hashtable.Add throws on a duplicate key, so
            // a field listed twice, or a field named "Table", makes the request fail.
            Hashtable ht = new Hashtable(FldCods.Length + 1);
            ht.Add("Table", Table1);
            for (int i = 0; i < FldCods.Length; i++)
            {
                string fld = FldCods[i];
                // Names containing "_hidden" and the "_" placeholder are skipped, because a hidden
                // value is read through its base field name below.
                if (FldCods[i].IndexOf("_hidden") != -1 || FldCods[i] == "_")
                {
                    continue;
                }
                // A00 is left out entirely when its posted value is missing or empty.
                if (FldCods[i].ToString() == "A00")
                {
                    if ((request.Form[FldCods[i]] ?? "") == "")
                    {
                        continue;
                    }
                }
                // For example, B01 posted as "text" together with B01_hidden="5" stores "5".
                // Without a hidden field, the plain posted value is stored, which may be null.
                ht.Add(FldCods[i], (request.Form[FldCods[i] + "_hidden"] == null ? request.Form[FldCods[i]] : request.Form[FldCods[i] + "_hidden"]));
            }
              
           // The second table is built by the same rules from Table2 and Fields2.
           Hashtable ht2 = new Hashtable(FldCods2.Length + 1);
            ht2.Add("Table", Table2);
            for (int i = 0; i < FldCods2.Length; i++)
            {
                string fld = FldCods2[i];
                if (FldCods2[i].IndexOf("_hidden") != -1 || FldCods2[i] == "_")
                {
                    continue;
                }
                if (FldCods2[i].ToString() == "A00")
                {
                    if ((request.Form[FldCods2[i]] ?? "") == "")
                    {
                        continue;
                    }
                }
                ht2.Add(FldCods2[i], (request.Form[FldCods2[i] + "_hidden"] == null ? request.Form[FldCods2[i]] : request.Form[FldCods2[i] + "_hidden"]));
            }
           
            return mapping.FindForward("success");
        }


        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // A null value becomes an empty string, and each single quote is doubled. For example,
            // O'Brien becomes O''Brien.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 数值原样写入,否则作为字符串写入
        /// </summary>
        private static string SqlNumericOrQuoted(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            decimal number;
            // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
            // spaces, so "12.5" and "1e3" pass through unquoted. It does not accept thousands
            // separators, so "1,000" is quoted.
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return text;
            }
            return "'" + EscapeSql(text) + "'";
        }

        /// <summary>
        /// 取得表格中对应表的字段集合
        /// </summary>
        private DataTable GetFields(string tableName)
        {
            // Each returned row describes one field of the table. DoSave relies on its FldCod,
            // FldTyp and IsPrim columns.
            string strSql = "select * from s_FieldsDefine where TblCod='{0}'";
            strSql = string.Format(strSql, EscapeSql(tableName));
            DataTable dt = DataSource.ExecuteQuery(strSql);

            return dt;
        }

        /// <summary>
        /// 判断是否存在记录
        /// </summary>
        private bool HasRecord(string tableName, string A00)
        {
            string strSql = "select A00 from {0} where A00='{1}'";
            // Only the A00 value goes through EscapeSql; the table name is inserted as given.
            strSql = string.Format(strSql, tableName, EscapeSql(A00));

            DataTable dt = DataSource.ExecuteQuery(strSql);

            // Returns true when no row has this A00 and false when one does.
            bool bool_return = dt.Rows.Count > 0 ? false : true;
            return bool_return;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public string[] DoSave(Hashtable ht, string A00)
        {
            // RecordID[0] starts as A00 and may be replaced below by a primary field value or a
            // new Guid. RecordID[1] is set only when the table has a RecordID column.
            string[] RecordID = new string[2];
            RecordID[0] = A00;
            string strFld = string.Empty;
            string strValue = string.Empty;
            string strExpression = string.Empty;

            string lngCustID = "1";//版本客户ID

            bool blnFldValIsStr = true;//标记SQL语句中字段值是否为字符,set时不使用

            string strSQL = string.Empty;//查询SQL

            // ht must contain a "Table" entry, and its field definitions drive every step below.
            DataTable dtbl = GetFields(ht["Table"].ToString());//取表格中对应表的字段集合

            DataRow[] drs = new DataRow[0];
            //写入数据值
            foreach (string s in ht.Keys)
            {
                // Keys are visited in Hashtable order, which is not fixed. Column names and values
                // are still appended together, so they stay aligned.
                if (s != "Table")
                {
                    blnFldValIsStr = true;
                    strSQL = " FldCod='" + EscapeSql(s) + "'";
                    drs = dtbl.Select(strSQL);
                    if (drs.Length == 0)
                        continue; //只处理合法字段
                    DataRow dr = drs[0];
                    // R and D fields are written through SqlNumericOrQuoted, while C and G fields
                    // are quoted. A type not listed here keeps the default and is also quoted.
                    if (dr["FldTyp"].ToString().ToUpper() == "R" || dr["FldTyp"].ToString().ToUpper() == "D") //数值和日期型数据
                    {
                        blnFldValIsStr = false;
                    }
                    if (dr["FldTyp"].ToString().ToUpper() == "C") //字符类型,固定长度
                    {
                        blnFldValIsStr = true;
                    }
                    if (dr["FldTyp"].ToString().ToUpper() == "G") //字符类型,不定长度
                    {
                        blnFldValIsStr = true;
                    }

                    // An empty value switches to the unquoted branch, which writes null.
                    if (ht[s].ToString() == string.Empty)//如果字段值为空,则直接为null
                    {
                        blnFldValIsStr = false;
                    }
                    string fld = "[" + s + "]";
                    // Checking for the bracketed name keeps a column from being written twice.
                    if (strFld.IndexOf(fld) == -1)//防止有重读字段的发生
                    {
                        strFld += "[" + s + "],";
                        strExpression += "[" + s + "]=";
                        //如果字段值为Null,使用Null来
                        if (blnFldValIsStr)
                        {
                            if (dr["FldTyp"].ToString().ToUpper() == "G")//如果是备注型的,如果字段值为空,则直接为null
                            {
                                strValue += ht[s].ToString() == string.Empty ? "null" : ("'" + EscapeSql(ht[s]) + "',");
                                strExpression += ht[s].ToString() == string.Empty ? "null" : ("'" + EscapeSql(ht[s]) + "',");
                            }
                            else
                            {
                                strValue += "'" + EscapeSql(ht[s]) + "',";
                                strExpression += "'" + EscapeSql(ht[s]) + "',";
                            }

                        }
                        else
                        {
                            // For example, an R field "12" adds "12," and an empty value adds
                            // "null,".
                            strValue += (ht[s].ToString() == string.Empty ? "null" : SqlNumericOrQuoted(ht[s])) + ",";
                            strExpression += (ht[s].ToString() == string.Empty ? "null" : SqlNumericOrQuoted(ht[s])) + ",";
                        }
                    }

                }
            }

            //添加 ID内容,若已存在则不添加  同时 判断是否有 RecordID 字段,若存在第二个时间随机数
            strSQL = " FldCod='ID'";

            // ID and RecordID are not taken from ht. They are added after the loop.
            bool blnHasIDFld = dtbl.Select(strSQL).Length > 0 ? true : false;

            strSQL = " FldCod='RecordID'";

            bool blnHasRecordIDFld = dtbl.Select(strSQL).Length > 0 ? true : false;

            strSQL = " IsPrim=1 and FldCod<>'ID' and FldCod<>'RecordID'";
            // Only the first IsPrim field other than ID and RecordID is considered. If ht holds a
            // value for it, that value becomes RecordID[0].
            drs = dtbl.Select(strSQL);//只取一个首要唯一字段或定位字段,即支持多列
            if (drs.Length > 0)
            {
                DataRow dr = drs[0];
                //如果存在时间首要唯一字段,完全使用Hash表里的字段值
                if (ht[dr["FldCod"].ToString()] != null)
                    RecordID[0] = ht[dr["FldCod"].ToString()].ToString();
                else if (blnHasIDFld == false && blnHasRecordIDFld == false)
                {
                    string fld = "[" + dr["FldCod"] + "]";
                    if (strFld.IndexOf(fld) == -1)//防止有重读字段的发生
                    {
                        strFld += "[" + dr["FldCod"] + "],";
                        strExpression += "[" + dr["FldCod"] + "]= ";
                        if (dr["FldTyp"].ToString() == "C")
                        {
                            // A new Guid is generated only when the table has neither an ID nor a
                            // RecordID column and this field's FldTyp is exactly "C".
                            RecordID[0] = Guid.NewGuid().ToString();
                            strValue += "'" + RecordID[0] + "',";
                            strExpression += "'" + RecordID[0] + "',";
                        }
                    }
                }

            }
            if (blnHasRecordIDFld)
            {
                strFld += "[RecordID],";
                // A fresh Guid fills the RecordID column on every insert.
                RecordID[1] = Guid.NewGuid().ToString();
                strValue += "'" + RecordID[1] + "',";
            }
            if (blnHasIDFld)
            {
                // ID is appended last without a comma, and its value is also added last below.
                strFld += "[ID]";
                strSQL = "IsPrim=1";

                string strOrderBy = "FldCod ASC";
                // The first IsPrim field by FldCod order scopes the numbering. The new ID is the
                // highest ID among rows with the same value in that field, plus one. For example,
                // existing IDs 1 and 2 give 3, and an empty result falls back to "1".
                string id = dtbl.Select(strSQL, strOrderBy)[0]["FldCod"].ToString();
                string strGetID = "select max([ID])+1 from " + ht["Table"] + " where " + id + "='" + EscapeSql(ht[id]) + "'";
                object obj = DataSource.ExecuteScalar(strGetID);
                lngCustID =obj.ToString() == string.Empty ? "1" : obj.ToString();
                strValue += lngCustID;

            }
            //删除多余的","
            strFld = strFld.TrimEnd(',');
            // Removes the trailing commas that the loop and key steps leave behind.
            strValue = strValue.TrimEnd(',');
            if (strFld == string.Empty || strValue == string.Empty)
                throw (new Exception("至少应该包含一个字段!"));

            // The result looks like INSERT INTO T ([A01],[ID]) VALUES ('x',3).
            strSQL = "INSERT INTO {0} ({1}) VALUES ({2})";//SQLServer
            strSQL = string.Format(strSQL, ht["Table"], strFld, strValue);
            DataSource.ExecuteNonQuery(strSQL);


            // Returns the primary or generated key in slot 0 and the RecordID Guid, if any, in
            // slot 1.
            return RecordID;
        }
    }
}
