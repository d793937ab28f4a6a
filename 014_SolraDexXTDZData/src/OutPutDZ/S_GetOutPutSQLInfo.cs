/*
 * Turns JSON text describing query conditions into DataTables by one of two routes. The first
 * deserializes a JSON array into JsonToDataTable objects with JsonExSerializer. It copies each
 * object into a row of the fixed 21-column string table built by newDataTable, adding a fresh
 * QuerySubID per row. The second parses flat JSON objects by hand, splitting on braces and on
 * commas outside quotes, and builds its columns from the keys of the first object.
 * SplitOutsideQuotes keeps quoted commas inside one field.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.XTDZ;
using SolraDex.XTDZ.Data;
using JsonExSerializer;
using NVelocity.Context;
using SolraDex.BAP.Util;

namespace SolraDex.XTDZ.Data.OutPutDZ
{
    public class S_GetOutPutSQLInfo
    {
        public S_GetOutPutSQLInfo() 
        {       
        }

        public DataTable getJsonToDataTable(string jsondata)
        {
            DataTable dttatle = new DataTable();
            return dttatle;
        }

        public bool SaveToDefinitionXML(string jsondata)
        {
            bool bo = false;
            return bo;
        }
        /// <summary>
        /// Builds an empty table named after filedatasource with 21 string columns;
        /// JsonSerlizeMethon relies on these exact names when it fills rows.
        /// </summary>
        public DataTable newDataTable(string filedatasource)
        {
            DataTable dt = new DataTable(filedatasource);
            DataColumn column1 = new DataColumn("QuerySubID");
            column1.DataType = typeof(string);
            dt.Columns.Add(column1);
            DataColumn column2 = new DataColumn("TemplateId");
            column2.DataType = typeof(string);
            dt.Columns.Add(column2);
            DataColumn column3 = new DataColumn("ItemID");
            column3.DataType = typeof(string);
            dt.Columns.Add(column3);
            DataColumn column4 = new DataColumn("TblCod");
            column4.DataType = typeof(string);
            dt.Columns.Add(column4);
            DataColumn column5 = new DataColumn("FldCod");
            column5.DataType = typeof(string);
            dt.Columns.Add(column5);
            DataColumn column6 = new DataColumn("FldCpt");
            column6.DataType = typeof(string);
            dt.Columns.Add(column6);
            DataColumn column7 = new DataColumn("DmGrp");
            column7.DataType = typeof(string);
            dt.Columns.Add(column7);
            DataColumn column8 = new DataColumn("DataType");
            column8.DataType = typeof(string);
            dt.Columns.Add(column8);
            DataColumn column9 = new DataColumn("Operator_ID");
            column9.DataType = typeof(string);
            dt.Columns.Add(column9);
            DataColumn column10 = new DataColumn("Operator_Name");
            column10.DataType = typeof(string);
            dt.Columns.Add(column10);
            DataColumn column11 = new DataColumn("Operator_Value");
            column11.DataType = typeof(string);
            dt.Columns.Add(column11);
            DataColumn column12 = new DataColumn("Operator_Element");
            column12.DataType = typeof(string);
            dt.Columns.Add(column12);
            DataColumn column13 = new DataColumn("Value1_IsParameter");
            column13.DataType = typeof(string);
            dt.Columns.Add(column13);
            DataColumn column14 = new DataColumn("Value1_value");
            column14.DataType = typeof(string);
            dt.Columns.Add(column14);
            DataColumn column15 = new DataColumn("Value2_IsParameter");
            column15.DataType = typeof(string);
            dt.Columns.Add(column15);
            DataColumn column16 = new DataColumn("Value2_value");
            column16.DataType = typeof(string);
            dt.Columns.Add(column16);
            DataColumn column17 = new DataColumn("SubCondition");
            column17.DataType = typeof(string);
            dt.Columns.Add(column17);
            DataColumn column18 = new DataColumn("SubConDesc");
            column18.DataType = typeof(string);
            dt.Columns.Add(column18);
            DataColumn column19 = new DataColumn("And_Or");
            column19.DataType = typeof(string);
            dt.Columns.Add(column19);
            DataColumn column20 = new DataColumn("Bracket");
            column20.DataType = typeof(string);
            dt.Columns.Add(column20);
            DataColumn column21 = new DataColumn("flagView");
            column21.DataType = typeof(string);
            dt.Columns.Add(column21);
            return dt;
        }
        public DataTable JsonSerlizeMethon(string jsondata,string filedatasource) 
        {
            // The serializer is created for an array of JsonToDataTable, so jsondata is read as a
            // JSON array of such objects.
            JsonExSerializer.Serializer ser = new Serializer(typeof(JsonToDataTable[]));
            JsonToDataTable[] result = (JsonToDataTable[])ser.Deserialize(jsondata); 

            DataTable dt = newDataTable(filedatasource);
            for (int i = 0; i < result.Length; i++)
            {
                DataRow dr = dt.NewRow();
                // QuerySubID is not taken from the input. Each row gets a new Guid, so parsing the
                // same JSON twice gives different ids.
                dr["QuerySubID"] = Guid.NewGuid();

                dr["And_Or"] = result[i].And_Or ;
                dr["Bracket"] = result[i].Bracket ;
                dr["DataType"] = result[i].DataType ;
                dr["DmGrp"] = result[i].DmGrp ;
                dr["flagView"] = result[i].flagView ;
                dr["FldCod"] = result[i].FldCod ;
                dr["FldCpt"] = result[i].FldCpt ;
                dr["ItemID"] = result[i].ItemID ;
                dr["Operator_Element"] = result[i].Operator_Element ;
                dr["Operator_ID"] = result[i].Operator_ID ;
                dr["Operator_Name"] = result[i].Operator_Name ;
                dr["Operator_Value"] = result[i].Operator_Value ;
                dr["SubConDesc"] = result[i].SubConDesc ;
                dr["SubCondition"] = result[i].SubCondition ;
                dr["TblCod"] = result[i].TblCod ;
                dr["TemplateId"] = result[i].TemplateId ;
                dr["Value1_IsParameter"] = result[i].Value1_IsParameter ;
                dr["Value1_value"] = result[i].Value1_value ;
                dr["Value2_IsParameter"] = result[i].Value2_IsParameter ;
                dr["Value2_value"] = result[i].Value2_value ;         
                // Rows keep the array order, one row per element; an empty array yields the empty
                // table with its columns.
                dt.Rows.Add(dr);
            }
            return dt;
        }

        public DataTable JsonToDataTableMethon(string jsonstr,string tabname)
        {
            DataTable dt = new DataTable(tabname);
            bool bo = true;

            DataColumn column; 
            string jsonStr = jsonstr;
            // Keeps only the text between the first '[' and the character before the first ']',
            // which drops the last object's closing brace. For example, [{"a":"1"},{"a":"2"}]
            // becomes {"a":"1"},{"a":"2".
            if (jsonStr.IndexOf("[") > -1)
            {
                int indexfrom = jsonStr.IndexOf("[") + 1;
                int indexto = jsonStr.IndexOf("]") - 1;
                jsonStr = jsonStr.Substring(indexfrom, (indexto - indexfrom));
            }
            jsonStr = jsonStr.Trim();
            // Removing ",{" and "{" leaves the objects separated only by '}', as in
            // "a":"1"}"a":"2". The split below turns this into one entry per object and discards
            // empty entries.
            jsonStr = jsonStr.Replace(",{", "").Replace("{", "");
            string[] jsonStrArray = jsonStr.Split(new char[] { '}' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < jsonStrArray.Length; i++)
            {
                DataRow dr = dt.NewRow();
                string[] strCell = SplitOutsideQuotes(jsonStrArray[i], ',');
                for (int j = 0; j < strCell.Length; j++)
                {
                    // Splitting on the first ':' only keeps any further colons in the value, so
                    // "t":"10:30" gives column t and value 10:30. A cell without any ':' throws
                    // IndexOutOfRangeException at the value lookup.
                    string strColName = strCell[j].Split(new char[] { ':' }, 2)[0].Trim();
                    string strVal = strCell[j].Split(new char[] { ':' }, 2)[1].Trim();
                    // All double and single quotes are stripped from names and values, including
                    // quotes that were part of the value.
                    strColName = strColName.Replace("\"", "").Replace("'", "");
                    strVal = strVal.Replace("\"", "").Replace("'", "");
                    // Columns come from the first object only. A later object with a key the first
                    // object lacked throws when that cell is assigned, and a key it omits leaves
                    // that cell DBNull.
                    if (bo)
                    {
                        column = new DataColumn(strColName);
                        column.DataType = typeof(string);
                        dt.Columns.Add(column);
                    }
                    dr[strColName] = strVal;
                }
                dt.Rows.Add(dr);
                bo = false;
            }
            return dt;
        }

        /// <summary>
        /// Walks the string once, remembering which quote character opened a quoted run. Separators
        /// inside the run are ignored, and only the same quote closes it, so a ' inside "..." does
        /// not end the run. For example, "b":"x,y","c":"z" splits into "b":"x,y" and "c":"z".
        /// </summary>
        private static string[] SplitOutsideQuotes(string s, char sep)
        {
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            char quote = '\0';
            int start = 0;
            for (int k = 0; k < s.Length; k++)
            {
                char c = s[k];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == sep)
                {
                    parts.Add(s.Substring(start, k - start));
                    start = k + 1;
                }
            }
            // The tail after the last separator is always added, so n separators outside quotes
            // give n+1 parts.
            parts.Add(s.Substring(start));
            return parts.ToArray();
        }
    }

}
