/*
 * Static helpers that read one stored query template row from the BAP_QUERY_TEMPLATE table through
 * DataSource.ExecuteQuery. They return the first column of the first matching row, or an empty
 * string when nothing matches. Each lookup builds its SQL by concatenating the template ID into a
 * quoted literal after doubling its single quotes. Two lookups append an extra filter on strD00 to
 * the stored WhereSQL. GetParaBunckByWhereSQL parses WhereSQL text for $-marked parameters and
 * packs them into a caret-separated string.
 */
using System;
using System.Data;

namespace SolraDex.Dyzhcx.Data.LeadAttention.Common
{
    public class BAP_QUERY_TEMPLATE
    {
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static String EscapeSqlLiteral(String strValue)
        {
            // Doubling each quote keeps the value inside its literal: a'b becomes a''b. A null
            // value is returned as null, so the caller's concatenation inserts nothing between the
            // quotes.
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <summary>
        /// 根据模板ID(TemplateID)得到WhereSQL
        /// </summary>
        /// <param name="strTemplateID"></param>
        /// <returns></returns>
        public static String GetWhereSqlByTemplateID(String strTemplateID)
        {
            String strSql = "select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID='" + EscapeSqlLiteral(strTemplateID) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // If several rows share the ID, only the first row the query returns is used.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0].ItemArray[0].ToString();
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 根据模板ID(TemplateID)得到GroupID
        /// </summary>
        /// <param name="strTemplateID"></param>
        /// <returns></returns>
        public static String GetGroupIDByTemplateID(String strTemplateID)
        {
            String strSql = "select groupId from BAP_QUERY_TEMPLATE where TemplateID='" + EscapeSqlLiteral(strTemplateID) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0].ItemArray[0].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 根据模板ID得到干部查询链接WHERESQL
        /// </summary>
        /// <param name="strTemplateID"></param>
        /// <param name="strD00"></param>
        /// <returns></returns>
        public static String GetA00WhereSqlByTemplateID(String strTemplateID, string strD00)
        {
            String strSql = "select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID='" + EscapeSqlLiteral(strTemplateID) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // The literal is built once because the fragment below uses it twice.
            string strD00Literal = "'" + EscapeSqlLiteral(strD00) + "'";
            // The fragment matches rows where BJXA0112 equals strD00, is null, or is a code whose
            // dmParentcod in partymana_hiber is strD00. It begins with "and", so it is appended
            // directly after the stored condition text.
            string strWhereSQL = "and (a01.BJXA0112 = " + strD00Literal + " or a01.BJXA0112 is null or a01.BJXA0112 in (select dmcod from partymana_hiber  where dmParentcod = " + strD00Literal + "))";
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0].ItemArray[0].ToString() + strWhereSQL;
            }
            else
            {
                // When the template is missing, the extra filter is dropped too and the caller
                // gets an empty string.
                return "";
            }
        }
        /// <summary>
        /// 根据模板ID得到党组织查询链接WHERESQL
        /// </summary>
        /// <param name="strTemplateID"></param>
        /// <param name="strD00"></param>
        /// <returns></returns>
        public static String GetD00WhereSqlByTemplateID(String strTemplateID, string strD00)
        {
            String strSql = "select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID='" + EscapeSqlLiteral(strTemplateID) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            string strWhereSQL = "and c.DmparentCod in(select dmcod from partymana_hiber where c.dmParentcod ='" + EscapeSqlLiteral(strD00) + "' )";
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0].ItemArray[0].ToString() + strWhereSQL;
            }
            else
            {
                return "";
            }
        }
        
        
        /// <summary>
        /// 根据模板ID(TemplateID)得到TemplateName
        /// </summary>
        /// <param name="strTemplateID"></param>
        /// <returns></returns>
        public static String GetNameByTemplateID(String strTemplateID)
        {
            String strSql = "select TemplateName from BAP_QUERY_TEMPLATE where TemplateID='" + EscapeSqlLiteral(strTemplateID) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0].ItemArray[0].ToString();
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 根据WHERESQL分出参数组返回给客户端
        /// </summary>
        /// <param name="strWhereSQL"></param>
        /// <param name="strD00"></param>
        /// <returns></returns>
        public static string GetParaBunckByWhereSQL(string strWhereSQL, string strD00)
        {
            // The result has the form ^name1='v'^name2='v', and every parameter gets the same
            // strD00 value.
            string strParName = "";  //参数名
            string strBunckRtn = "";  //没有赋值的参数组
            String[] strArray;
            int iPos = 0;
            string strTemp = "";
            if (strWhereSQL != "")
            {
                strArray = strWhereSQL.Split('|');
                strWhereSQL = strWhereSQL.Trim();

                // Parsing only happens when the trimmed text starts with '|'. Otherwise the method
                // returns an empty string.
                if (strWhereSQL.Substring(0, 1).ToString() == "|") //判断分割出的数组第一项是否为空,为空表示当前项是参数项
                {
                    strTemp = strWhereSQL;
                    // Each pass removes the marker it read, so the loop ends once no '$' remains
                    // after index 0.
                    while (strTemp.IndexOf("$") > 0)  //如果查询WHERE子句后还有$则表示还有参数继续循环
                    {
                        iPos = strTemp.IndexOf("$");
                        // A marker followed by '{' spans 38 characters plus '$', braces included.
                        // Any other marker spans 36 characters plus '$'.
                        if (strTemp.Substring(iPos + 1, 1) == "{")
                        {
                            strParName = strTemp.Substring(iPos + 1, 38);
                            // Replace removes every copy of this marker, so a parameter repeated
                            // in the text yields only one entry.
                            strTemp = strTemp.Replace(strTemp.Substring(iPos, 39), "");
                        }
                        else
                        {
                            strParName = strTemp.Substring(iPos + 1, 36);
                            strTemp = strTemp.Replace(strTemp.Substring(iPos, 37), "");
                        }

                        // For example, a marker $a-b that was 36 characters long becomes a_b.
                        // Hyphens turn into underscores and braces are dropped.
                        strParName = strParName.Replace("-", "_");
                        strParName = strParName.Replace("{", "");
                        strParName = strParName.Replace("}", "");
                        strBunckRtn = strBunckRtn + "^" + strParName + "='" + strD00 + "'";

                    }
                }
            }
            return strBunckRtn;

        }
    }
}
