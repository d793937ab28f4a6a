/*
 * Holds one query-template record and builds a SELECT statement from it. Most properties are plain
 * get/set pairs. MainTable and MainField fall back to values derived from GroupId when they are
 * blank. TypeID and TEMPLATEDESCs do not return stored state: each read creates a DAO and queries
 * the database. The SQL property reads the condition rows once. It joins each referenced table
 * through a link expression looked up in s_TableLinkInf, and then appends one WHERE term per
 * condition row in list order.
 */
using System;
using System.Collections;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Data
{
    #region BAP_QUERY_TEMPLATE
    /// <summary>
    ///  BAP_QUERY_TEMPLATE 的摘要说明
    /// </summary>
    public class BAP_QUERY_TEMPLATE
    {
        #region 数据表BAP_QUERY_TEMPLATE结构

        private System.Guid typeID;

        /// <summary>
        /// Starts as a fresh Guid, so a new template already has a unique key before it is saved.
        /// </summary>
        private Guid templateID = Guid.NewGuid();
        private String templateName = "";
        private String template_Desc = "";
        private String templateSQL = "";
        private String mainTable = "";
        private String mainField = "";
        private String whereSQL = "";
        private String joinSQL = "";

        private String paramHtml = "";

        /// <summary>
        /// Defaults to empty, which makes MainTable and MainField fall back to "A01" and "A00"
        /// until a group is set.
        /// </summary>
        private String groupId="";

        private bool isAdvanced;
        private int pIndex;
        private int isremind;
        private BAP_CT_QUERY_TEMPLATE_TYPE parentBAP_CT_QUERY_TEMPLATE_TYPE;
        #endregion 数据表BAP_QUERY_TEMPLATE结构
        public BAP_QUERY_TEMPLATE()
        {
        }

        public Guid TemplateID
        {
            get { return templateID; }
            set { templateID = value; }
        }


        public String TemplateName
        {
            get { return templateName; }
            set { templateName = value; }
        }

        public String Template_Desc
        {
            get { return template_Desc; }
            set { template_Desc = value; }
        }

        public String TemplateSQL
        {
            get { return templateSQL; }
            set { templateSQL = value; }
        }

        public String MainTable
        {
            // An explicitly set table name always wins. Otherwise the group code gets "01"
            // appended: GroupId "B" gives "B01", and an empty or null GroupId gives "A01".
            get { if ((mainTable == null) || (mainTable == string.Empty))
                {
                    if ((GroupId != null) && (GroupId != string.Empty))
                    {
                        return GroupId + "01";
                    }
                    else
                    {
                        return "A01";
                    }
                }
                else
                {
                    return mainTable;
                } }
            set { mainTable = value; }
        }

        public String MainField
        {
            // Follows the same fallback as MainTable but appends "00": GroupId "B" gives "B00",
            // and an empty or null GroupId gives "A00".
            get { if ((mainField == null) || (mainField == string.Empty))
                {
                    if ((GroupId != null) && (GroupId != string.Empty))
                    {
                        return GroupId + "00";
                    }
                    else
                    {
                        return "A00";
                    }
                }
                else
                {
                    return mainField;
                } }
            set { mainField = value; }
        }

        public String WhereSQL
        {
            get { return whereSQL; }
            set { whereSQL = value; }
        }

        public String JoinSQL
        {
            get { return joinSQL; }
            set { joinSQL = value; }
        }

        public Guid TypeID
        {
            // Every read opens a DAO and runs a scalar query against the group relation table,
            // keyed by this template's ID. Repeated reads therefore hit the database each time.
            get { return new BAP_QUERY_TEMPLATEDAO().Get_QUERY_TEMPLATEByGroupID(TemplateID.ToString()); }
            set { typeID = value; }
        }
        public String ParamHtml
        {
            get { return paramHtml; }
            set { paramHtml = value; }
        }

        public String GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        public bool IsAdvanced
        {
            get { return isAdvanced; }
            set { isAdvanced = value; }
        }
        public int PIndex
        {
            get { return pIndex; }
            set { pIndex = value; }
        }
        public int IsRemind
        {
            get { return isremind; }
            set { isremind = value; }
        }

        public BAP_CT_QUERY_TEMPLATE_TYPE ParentBAP_CT_QUERY_TEMPLATE_TYPE
        {
            get { return parentBAP_CT_QUERY_TEMPLATE_TYPE; }
            set { parentBAP_CT_QUERY_TEMPLATE_TYPE = value; }
        }

        public IList TEMPLATEDESCs
        {
            // Each read builds a new DAO and reloads this template's condition rows. SQL copies
            // the list into a local so it is fetched only once per build.
            get { return new BAP_QUERY_TEMPLATEDESCDAO().GetByTemplateID(templateID.ToString()); }
        }

        #region 独立方法
        /// <summary>
        /// 返回序列化的语句
        /// </summary>
        /// <returns></returns>
        public string SQL
        {
            // Example trace with the defaults, no joins, and one row (LeftTerm "A01.A0101",
            // operator "=", value "x", And_Or empty): the result is "SELECT A00 FROM A01 WHERE
            // A01.A0101= 'x' ".
            get
            {
                string select = "SELECT";
                string form = "";
                string where = " WHERE";
                IList templatedescs = TEMPLATEDESCs;
                int paranums = templatedescs.Count;
                select = select + " " + this.MainField + " FROM " + this.MainTable;

                for (int i = 0; i < paranums; i++)
                {

                    BAP_QUERY_TEMPLATEDESC var = templatedescs[i] as BAP_QUERY_TEMPLATEDESC;
                    // A table that already appears in the join text is not joined a second time.
                    // The first row is always considered, because the join text is still empty
                    // then.
                    if (i == 0
                        ||
                         form.ToLower().IndexOf(" " + var.TblCod.ToLower() + " ") == -1
                        )//借助空格判断 避免A01和AA01出现
                    {
                        // The main table itself is never joined. For any other table, the ON
                        // expression comes from the s_TableLinkInf row whose srctbl is the main
                        // table and whose destbl is this table. If no such row exists, the result
                        // is empty and the table is silently left out.
                        if (var.TblCod.ToLower() != this.MainTable.ToLower())
                        {
                            string key = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf " +
                            "where srctbl='" + this.MainTable + "' and destbl='" + var.TblCod + "'") + "";
                            if (key != "")
                            {
                                form = form + " left JOIN " + var.TblCod + " ON " + key;
                            }
                        }

                    }

                    // Null values become empty, and single quotes are doubled so each value can
                    // sit inside a quoted SQL literal.
                    String v1 = (var.Value1_Value ?? "").Replace("'", "''");
                    String v2 = (var.Value2_Value ?? "").Replace("'", "''");
                    // The flag is compared with "true" case-insensitively. A parameter value is
                    // wrapped as ${name} instead of being used literally, so a value of dept ends
                    // up as '${dept}' in the output.
                    if ((var.Value1_IsParameter ?? "").ToLower() == Boolean.TrueString.ToLower())
                    {
                        v1 = "${" + v1 + "}";
                    }
                    if ((var.Value2_IsParameter ?? "").ToLower() == Boolean.TrueString.ToLower())
                    {
                        v2 = "${" + v2 + "}";
                    }



                    // Any operator containing "between" uses both values as range bounds. Every
                    // other operator uses only the first value. Bracket text and the And_Or
                    // connector are copied from the row as they stand, including the connector on
                    // the last row.
                    if (var.Operator_Value.ToLower().IndexOf("between") >= 0)
                    {
                        where = where + " " + var.Bracket_Left + var.LeftTerm_Value + " between  '" + v1 + "' AND '" + v2 + "' " + var.Bracket_Right + " " + var.And_Or;

                    }
                    else
                    {
                        where = where + " " + var.Bracket_Left + var.LeftTerm_Value + var.Operator_Value + " '" + v1 + "' " + var.Bracket_Right + " " + var.And_Or;

                    }
                }

                // The WHERE keyword is always present, so a template with no condition rows
                // produces text ending in " WHERE".
                return select + form + where;
            }
        }
        #endregion
    }

    #endregion BAP_QUERY_TEMPLATE
}
