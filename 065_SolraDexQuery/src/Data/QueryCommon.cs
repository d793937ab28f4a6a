/*
 * Builds SQL text for code table conditions. EscapeSql doubles single quotes for every value
 * placed in a literal. IsDmLeafNode and the GetValue_Dmcod family read S_CodeTableDefine to find
 * whether a code group has a hierarchy table. They then build a "select dmcod" subquery that
 * includes the listed codes and excludes those marked with "!". GetValue_Dmcod calls
 * GetValue_Dmcod_not for the excluded part and IsDmLeafNode for each hierarchical value.
 * GetValue_In turns a delimited list into quoted IN items, and IsGuid tests whether text parses as
 * a Guid.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Query.Data
{
    public class QueryCommon
    {
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value">字符串常量的值</param>
        /// <returns>转义后的字符串</returns>
        internal static string EscapeSql(string value)
        {
            // Null becomes the empty string; "O'Brien" becomes "O''Brien". The result is only
            // correct inside a single-quoted literal.
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 检查代码维护表中一个代码是否是叶子结点
        /// </summary>
        /// <param name="dmcod">代码</param>
        /// <param name="dmgrp">代码维护表</param>
        /// <returns>true是叶子，false不是叶子</returns>
        public static bool IsDmLeafNode(string dmcod, string dmgrp)
        {
            try
            {
                string hiberarchy = "";
                // A missing definition row gives a null scalar, which becomes the empty string.
                hiberarchy = (DataSource.ExecuteScalar("select isnull(Hiberarchy,'')  from S_CodeTableDefine where dmgrp='" + EscapeSql(dmgrp) + "'") ?? "").ToString();
                // A code group without a hierarchy table has no levels, so every code counts as a
                // leaf.
                if (hiberarchy.Trim() == "")//没有分层限制,一定都是叶子
                { return true; }
                // Counts rows in the hierarchy table whose DmParentCod is this code; any child
                // makes it a non-leaf.
                if (int.Parse((DataSource.ExecuteScalar("select count(*) from " + hiberarchy + " where DmParentCod= '" + EscapeSql(dmcod) + "'"))?.ToString()) > 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                // Any failure, including an unparsable count, reports "not a leaf", so callers
                // then also match rows parented by the value.
                return false;
            }
        }
        /// <summary>
        /// 根据一个代码查询条件，返回一个以','分隔的过滤好的字符串
        /// </summary>
        /// <param name="value">,分隔的字符串</param>
        /// <param name="dmgrp">代码表代码</param>
        /// <returns>返回一个以','分隔的字符串; IN条件的子查询, 例如: "select dmcod from 表名 where dmcod in ('aa','bb') "</returns>
        public static string GetValue_Dmcod(string value, string dmgrp)
        {
            // Splits on commas. The string[] overload does the work; an item prefixed with "!"
            // marks an exclusion.
            return GetValue_Dmcod(value.Split(','), dmgrp);
        }

        public static string GetValue_Dmcod(string value, string dmgrp, char splitstr)
        {
            return GetValue_Dmcod(value.Split(splitstr), dmgrp);
        }

        public static string GetValue_Dmcod(string[] arr1, string dmgrp)
        {
            System.Collections.IList arr = new System.Collections.ArrayList();
            System.Collections.IList arr_not = new System.Collections.ArrayList();
            foreach (string value in arr1)
            {
                // For example, "a,!b" gives include list [a] and exclude list [b].
                if (value.StartsWith("!")) { arr_not.Add(value.Substring(1)); }
                else
                {
                    arr.Add(value);
                }
            }

            string str_Where = "", hiberarchy = "";
            hiberarchy = (DataSource.ExecuteScalar("select isnull(Hiberarchy,'')  from S_CodeTableDefine where dmgrp='" + EscapeSql(dmgrp) + "'") ?? "").ToString();
            if (hiberarchy.Trim() == "")//没有分层限制
            {
                foreach (string value in arr)
                {
                    string str_where = "";
                    // Empty items, such as those from "a,,b", are skipped.
                    if (value != "")
                    {
                        str_where = " (dmcod='" + EscapeSql(value) + "') ";
                        if (str_Where == "") { str_Where = str_where; }
                        else { str_Where = str_Where + " or " + str_where; }
                    }
                }

                string notsql = "";
                if (arr_not.Count > 0)//反选值
                {
                    notsql = GetValue_Dmcod_not(arr_not, dmgrp);
                }
                if (str_Where.Trim() != "")
                {
                    if (notsql != "") { notsql = " and " + notsql; }
                    // dmgrp is used as the table name. For "a,!b" the result is roughly: select
                    // dmcod from G where ((dmcod='a')) and not ((dmcod='b')).
                    str_Where = "select dmcod from " + dmgrp + " where (" + str_Where + ")" + notsql;
                }
                else
                {
                    // With only exclusions the subquery selects every code except those. With no
                    // usable values at all it returns the empty string, so callers must handle "no
                    // condition".
                    if (notsql != "") { str_Where = "select dmcod from " + dmgrp + " where " + notsql; }
                    else { str_Where = ""; }
                }
            }
            else
            {
                foreach (string value in arr)
                {
                    string str_where = "";
                    if (value != "")
                    {
                        // Each value costs up to two more queries through IsDmLeafNode, and one
                        // more when the value is excluded.
                        if (IsDmLeafNode(value, dmgrp))//如果本身是叶子节点，则为表内关键字
                        {
                            // A leaf matches only its own row at parent level 0 or 1.
                            str_where = " (dmcod='" + EscapeSql(value) + "' and (dmparentlev='0' or dmparentlev='1')) ";
                        }
                        else
                        {
                            // A non-leaf matches its own row and also every row whose DmParentCod
                            // is this value.
                            str_where = "(dmcod='" + EscapeSql(value) + "' and (dmparentlev='0' or dmparentlev='1'))  or ( DmParentCod = '" + EscapeSql(value) + "')";
                        }
                        if (str_Where == "")
                        {
                            str_Where = str_where;
                        }
                        else
                        { str_Where = str_Where + " or " + str_where; }
                    }
                }

                string notsql = "";
                if (arr_not.Count > 0)//反选值
                {
                    notsql = GetValue_Dmcod_not(arr_not, dmgrp);
                }
                if (str_Where.Trim() != "")
                {
                    if (notsql != "") { notsql = " and " + notsql; }
                    // Same assembly as the flat case, but it selects from the hierarchy table
                    // instead of dmgrp.
                    str_Where = "select dmcod from " + hiberarchy + " where (" + str_Where + ")" + notsql;
                }
                else
                {
                    if (notsql != "") { str_Where = "select dmcod from " + hiberarchy + " where " + notsql; }
                    else { str_Where = ""; }
                }
            }
            return str_Where;
        }

        /// <summary>
        /// 代码表反选值，生成not条件,用于GetValue_Dmcod
        /// </summary>
        /// <param name="arr1">反选的代码值列表,条件之间是或的关系</param>
        /// <param name="dmgrp">代码表</param>
        /// <returns></returns>
        public static string GetValue_Dmcod_not(System.Collections.IList arr1, string dmgrp)
        {
            // Runs its own hierarchy lookup, so it also works when called directly. It returns
            // either " not (...)" or the empty string.
            string str_Where = "";
            string hiberarchy = "";
            hiberarchy = (DataSource.ExecuteScalar("select isnull(Hiberarchy,'')  from S_CodeTableDefine where dmgrp='" + EscapeSql(dmgrp) + "'") ?? "").ToString();
            if (hiberarchy.Trim() == "")//没有分层限制
            {
                foreach (string value in arr1)
                {
                    string str_where = "";
                    if (value != "")
                    {
                        str_where = " (dmcod='" + EscapeSql(value) + "') ";
                        if (str_Where == "") { str_Where = str_where; }
                        else { str_Where = str_Where + " or " + str_where; }
                    }
                }

                // The alternatives are joined with "or" and the whole group is negated, so a code
                // is excluded when it matches any listed value.
                if (str_Where.Trim() != "")
                {
                    str_Where = " not ( " + str_Where + ")";
                }
                else
                {
                    str_Where = "";
                }
            }
            else
            {
                foreach (string value in arr1)
                {
                    string str_where = "";
                    if (value != "")
                    {
                        if (IsDmLeafNode(value, dmgrp))//如果本身是叶子节点，则为表内关键字
                        {
                            str_where = " (dmcod='" + EscapeSql(value) + "' and (dmparentlev='0' or dmparentlev='1')) ";
                        }
                        else
                        {
                            str_where = "(dmcod='" + EscapeSql(value) + "' and (dmparentlev='0' or dmparentlev='1'))  or ( DmParentCod = '" + EscapeSql(value) + "')";
                        }
                        if (str_Where == "")
                        { str_Where = str_where; }
                        else
                        { str_Where = str_Where + " or " + str_where; }

                    }
                }
                if (str_Where.Trim() != "")
                {
                    str_Where = " not (" + str_Where + ")";
                }
                else
                {
                    str_Where = "";
                }
            }
            return str_Where;
        }

        /// <summary>
        /// 把以特定字符串分隔的字符串转换成in语句中的以逗号分隔的各个单元,分两种情况 1类似'AAA','BBB','CCC' 2类似AAA,BBB,CCC
        /// </summary>
        /// <param name="value">特定字符串</param>
        /// <param name="splitstr">分隔符</param>
        /// <returns>以逗号分隔的字符串</returns>
        public static string GetValue_In(string value, char splitstr)
        {

            // A null value passes this check and then throws at Split.
            string str_Where = "";
            if (value != "")
            {
                string[] arr1 = value.Split(splitstr);
                foreach (string str in arr1)
                {
                    if (str != string.Empty)
                    {
                        string item = str;
                        // Removes at most one quote from each end, then escapes and re-quotes.
                        // With ',' as the separator, "'AAA',BBB,," gives "'AAA','BBB'", and empty
                        // items are dropped.
                        if (item.StartsWith("'")) { item = item.Substring(1); }
                        if (item.EndsWith("'")) { item = item.Substring(0, item.Length - 1); }
                        item = "'" + EscapeSql(item) + "'";
                        if (str_Where == string.Empty)
                        {
                            str_Where = item;
                        }
                        else
                        {
                            str_Where += "," + item;
                        }
                    }
                }
            }
            return str_Where;
        }

        /// <summary>
        /// 判断一个字符串是不是Guid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsGuid(string value)
        {
            // The Guid constructor throws for null or unparsable text. The catch clears value, so
            // the check below returns false.
            try
            {
                Guid pk = new Guid(value);
            }
            catch (Exception ex)
            {
                value = "";
            }
            if (value == "") return false;
            return true;
        }
    }
}
