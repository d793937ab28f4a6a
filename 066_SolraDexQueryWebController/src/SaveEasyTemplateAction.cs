/*
 * Saves the simple-mode conditions of a query template and rebuilds its SQL. Execute reads the
 * posted condition rows and the template id from session, then deletes stored conditions that are
 * no longer posted. For each row it appends a WHERE fragment chosen by operator id, adds a left
 * join for any table other than the template's main table, and updates or inserts the condition
 * record. The finished select, where and join text is written back to the template, and a script
 * string reporting the result is put in the form context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 保存模板action
    /// </summary>
    internal class SaveEasyTemplateAction : Action
    {
        /// <summary>
        /// Expects form field "para" as rows separated by '@', with the part before the first '@'
        /// ignored. Each row is split on ',' into: [0] condition id, [1] table, [2] field, [3]
        /// IsNot, [4] operator id, [5] value1, [6] value2, [7] data type. A value containing ',' or
        /// '@' shifts these segments.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
                                              ActionMapping mapping)
        {
            IList subList = new ArrayList();
            BAP_QUERY_TEMPLATEDESC templateDes = new BAP_QUERY_TEMPLATEDESC();
            BAP_QUERY_TEMPLATEDESC updateTemplate = new BAP_QUERY_TEMPLATEDESC();
            BAP_QUERY_TEMPLATE queryTemplate = new BAP_QUERY_TEMPLATE();
            BAP_QUERY_TEMPLATEDESCDAO queryDesDao = new BAP_QUERY_TEMPLATEDESCDAO();
            BAP_QUERY_TEMPLATEDAO queryDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_CT_QUERY_TEMPLATE_TYPEDAO templateTypeDao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            s_FieldsDefine field = new s_FieldsDefine();
            s_FieldsDefineDao fieldDao = new s_FieldsDefineDao();
            QueryOperatorDAO queryOpDao = new QueryOperatorDAO();
            QueryOperator queryOp = new QueryOperator();

            StringBuilder sqlSelect = new StringBuilder();
            StringBuilder sqlWhere = new StringBuilder();
            StringBuilder sqlJoin = new StringBuilder();

            //字段描述
            string fldCpt = "";
            //引用编码库名称
            string dmGrp = "";

            //操作符
            string operator_id = "";

            //操作符
            string operator_value = "";

            //操作符中文
            string operator_name = "";

            //操作符元素
            string operator_element = "";

            //子条件id
            Guid subId;

            //对应模板id
            Guid tempId;

            //表名
            string tableName;

            //字段名
            string columnName;

            //数据库字段类型
            string dataType;

            //value1
            string value1;

            //value2
            string value2;

            StringBuilder sbReturn = new StringBuilder();


            string temIdAndSubStr = request.Form["para"] ?? "";

            // The template id comes from session; a missing entry becomes an empty string and the
            // Guid constructor throws FormatException.
            tempId = new Guid(HttpContext.Current.Session["templateId"] + "");
            //获取模板所对应的模板实体
            queryTemplate = queryDao.GetBAP_QUERY_TEMPLATE(tempId);

            // MainTable and MainField name the result's key column; every joined table is matched
            // to the main table on a column with the same name as MainField.
            string mainTable = queryTemplate.MainTable.ToString();

            string mainField = queryTemplate.MainField.ToString();

            string IsNot = "";
            string operators = "";
            string nextValue1 = "";
            string nextValue2 = "";

            string[] trs = temIdAndSubStr.Split('@');

            string tr = "";

            string td = "";

            // wheresql is the untouched prefix; comparing with it later tells whether any
            // condition was added.
            string wheresql = " Where 1=1 AND ";

            Hashtable table = new Hashtable();

            sqlWhere.Append(" Where 1=1 AND ");
            //删除数据库中已经不存的模板子条件行
            try
            {
                // Stored conditions whose id appears in no posted row are deleted before the rows
                // are saved; the inner scan checks all rows even after a match.
                subList = queryDesDao.GetByTemplateID(tempId.ToString());
                if (subList != null)
                {
                    for (int i = 0; i < subList.Count; i++)
                    {
                        templateDes = (BAP_QUERY_TEMPLATEDESC)subList[i];
                        bool exists = false;
                        for (int j = 1; j < trs.Length; j++)
                        {
                            tr = trs[j].ToString();
                            string[] columns = tr.Split(',');
                            //子条件Id
                            subId = new Guid(columns[0].ToString());
                            if (subId == templateDes.QuerySubID)
                            {
                                exists = true;
                            }
                        }
                        if (!exists)
                        {
                            queryDesDao.Delete(templateDes.QuerySubID.ToString());
                        }
                    }
                }

                //对投影列实体赋值并更新子条件表

                for (int counter = 1; counter < trs.Length; counter++)
                {
                    tr = trs[counter].ToString();

                    string[] columns = tr.Split(',');
                    //子条件Id
                    subId = new Guid(columns[0].ToString());

                    //表名
                    tableName = columns[1].ToString();

                    //字段名
                    columnName = columns[2].ToString();

                    IsNot = columns[3].ToString();

                    //操作符

                    operator_id = columns[4].ToString();

                    //创建Value1
                    value1 = columns[5].ToString();

                    //创建Value2

                    value2 = columns[6].ToString();

                    //数据库字段类型
                    dataType = columns[7].ToString();

                    // Single quotes are doubled before the values go inside quoted SQL literals;
                    // the stored record keeps the raw values.
                    string sqlValue1 = value1.Replace("'", "''");
                    string sqlValue2 = value2.Replace("'", "''");
                    string sqlIsNot = IsNot.Replace("'", "''");

                    // A table/field pair without a definition throws ArgumentException, which the
                    // catch rethrows; DAO calls for earlier rows have already been made.
                    field = fieldDao.Gets_FieldsDefine(tableName, columnName);
                    if (field == null)
                    {
                        throw new ArgumentException("未定义的字段：" + tableName + "." + columnName);
                    }
                    if (field != null)
                    {
                        fldCpt = field.FldCpt ?? "";
                        dmGrp = field.DmGrp ?? "";
                    }
                    //获取操作符信息
                    queryOp = queryOpDao.GetQueryOperator(operator_id);
                    // The operator name, SQL operator text and element come from the operator
                    // record with the posted id.
                    if (queryOp != null)
                    {
                        operator_name = queryOp.Name ?? "";
                        operator_value = queryOp.Operator ?? "";

                        operator_element = queryOp.Element + "";
                    }
                    // Ids 227 and 228 wrap the value in '%' on both sides, 229 needs both values
                    // and becomes a BETWEEN, and every other id places the operator between the
                    // column and one quoted value. A row with an empty value1 adds nothing. For a
                    // field with a code group, the IsNot segment goes into the literal instead of
                    // value1, though value1 must still be non-empty. Example: A05.A0501 with
                    // operator "like" and value1 ab gives "A05.A0501 like '%ab%' ".
                    switch (operator_id)
                    {
                        //通配其后的所有符合的内容不带引用编码库
                        case "227":
                        case "228":
                            if (value1 != "")
                            {
                                if (dmGrp == "")
                                {
                                    sqlWhere.Append(tableName + "." + columnName + " " + operator_value + " '%" + sqlValue1 + "%' ");
                                }
                                else
                                {
                                    sqlWhere.Append(tableName + "." + columnName + " " + operator_value + " '%" + sqlIsNot + "%' ");
                                }
                            }
                            break;
                        //在某个区间的带引用编码库
                        case "229":
                            if (value1 != "")
                            {
                                if (value2 != "")
                                {
                                    sqlWhere.Append(tableName + "." + columnName + " BETWEEN '" + sqlValue1 + "' AND '" + sqlValue2 + "' ");
                                }
                            }
                            break;
                        default:
                            if (value1 != "")
                            {
                                if (dmGrp == "")
                                {
                                    sqlWhere.Append(tableName + "." + columnName + " " + operator_value + " '" + sqlValue1 + "' ");
                                }
                                else
                                {
                                    sqlWhere.Append(tableName + "." + columnName + " " + operator_value + " '" + sqlIsNot + "' ");
                                }
                            }
                            break;
                    }
                    //取下一个TR
                    if ((counter + 1) < trs.Length && !sqlWhere.ToString().EndsWith(" AND "))
                    {
                        td = trs[counter + 1].ToString();
                        string[] columns1 = td.Split(',');

                        operators = columns1[4].ToString();

                        nextValue1 = columns1[5].ToString();

                        nextValue2 = columns1[6].ToString();
                        switch (operators)
                        {
                            case "229":
                                if ((nextValue1 != "") && (nextValue2 != ""))
                                    sqlWhere.Append(" AND ");
                                break;
                            default:
                                if (nextValue1 != "")
                                    sqlWhere.Append(" AND ");
                                break;
                        }
                    }

                    // Each table other than the main table is joined once.
                    if (mainTable != tableName)
                    {
                        if (!table.ContainsKey(tableName))
                        {
                            table.Add(tableName, tableName);
                            // Example: main table A01 with key A00 and a row on A05 gives " Left
                            // Join A05 ON A01.A00=A05.A00".
                            sqlJoin.Append(" Left Join " + tableName + " ON " + mainTable + "." + mainField + "=" + tableName + "." + mainField);
                        }
                    }

                    //如果操作数据库中存在,即更新
                    templateDes = queryDesDao.GetBAP_QUERY_TEMPLATEDESC(subId);
                    // An existing record is updated and keeps its stored IsNot; a new record is
                    // saved with IsNot empty. In both, the value names are stored equal to the
                    // values.
                    if (templateDes != null)
                    {
                        //子条件Id,主体编号，表名，是否，字段名，字段类型，Value1，Value2，状态(是否增加)
                        templateDes.QuerySubID = subId;
                        templateDes.TemplateID = tempId;
                        templateDes.TblCod = tableName;
                        templateDes.FldCod = columnName;
                        templateDes.FldCpt = fldCpt;
                        templateDes.DataType = dataType;
                        templateDes.DmGrp = dmGrp;
                        templateDes.Operator_Id = operator_id;
                        templateDes.Operator_Value = operator_value;
                        templateDes.Operator_Name = operator_name;
                        templateDes.Operator_Element = operator_element;
                        templateDes.Value1_Value = value1;
                        templateDes.Value1_Name = value1;
                        templateDes.Value2_Value = value2;
                        templateDes.Value2_Name = value2;
                        queryDesDao.Update(templateDes, subId);
                    }
                    else
                    {
                        updateTemplate.QuerySubID = subId;
                        updateTemplate.TemplateID = tempId;
                        updateTemplate.TblCod = tableName;
                        updateTemplate.FldCod = columnName;
                        updateTemplate.FldCpt = fldCpt;
                        updateTemplate.DataType = dataType;
                        updateTemplate.IsNot = "";
                        updateTemplate.DmGrp = dmGrp;
                        updateTemplate.Operator_Id = operator_id;
                        updateTemplate.Operator_Value = operator_value;
                        updateTemplate.Operator_Name = operator_name;
                        updateTemplate.Operator_Element = operator_element;
                        updateTemplate.Value1_Value = value1;
                        updateTemplate.Value1_Name = value1;
                        updateTemplate.Value2_Value = value2;
                        updateTemplate.Value2_Name = value2;
                        queryDesDao.Save(updateTemplate);
                    }

                }
                // If no condition was added, the where text still equals the prefix, so the
                // template SQL has no WHERE and WhereSQL is stored empty. Otherwise TemplateSQL is
                // "select distinct main.key from main" followed by the joins and the where text,
                // and WhereSQL keeps its " Where 1=1 AND " prefix.
                if (sqlWhere.ToString() == wheresql)
                {
                    sqlSelect.Append("select distinct " + mainTable + "." + mainField + " from " + mainTable + sqlJoin.ToString());
                    queryTemplate.WhereSQL = "";
                }
                else
                {
                    sqlSelect.Append("select distinct " + mainTable + "." + mainField + " from " + mainTable + sqlJoin.ToString() + sqlWhere.ToString());
                    queryTemplate.WhereSQL = sqlWhere.ToString();
                }

                queryTemplate.TemplateSQL = sqlSelect.ToString();
                queryTemplate.JoinSQL = sqlJoin.ToString();
                queryDao.Update(queryTemplate, tempId);

                // The reply is script text, put in the context as "HtmlText"; this path runs only
                // on success, because the catch rethrows.
                sbReturn.Append("alert('保存成功！');");
            }
            catch (Exception e)
            {
                sbReturn.Append("alert('保存失败！');");
                throw e;
            }
            form.Ctx.Put("HtmlText", sbReturn.ToString());
            return mapping.FindForward("success");
        }
    }
}
