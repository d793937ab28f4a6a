/*
 * Saves a posted person form into a main table and related tables. Field names that start with a
 * table name and an underscore are grouped by table. The main table named by the Table field is
 * saved first through CommonDAO.Save. The first key that save returns is then passed as PKValue to
 * each related table's save. The returned key array goes into the context for the success view,
 * and any exception goes to the error view.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using SolraDex.FormDesign.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;

using log4net;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 保存人员信息
    /// </summary>
    public class UpdatePersonInfoAction : SolraDex.ezWeb.Controller.Action
    {
        #region 已定义的Key
        /// <summary>
        /// 对应表名
        /// </summary>
        public const string table = "Table";
        /// <summary>
        /// 对应主键字段名
        /// </summary>
        public const string pk = "PK";
        /// <summary>
        /// 对应主键字段值
        /// </summary>
        public const string pkValue = "PKValue";
        /// <summary>
        /// 表单名称,不存入数据库
        /// </summary>
        public const string formName = "FormName";
        #endregion
        /// <summary>
        /// A separate logger is created for each instance of this action; it records every posted
        /// field and the stack trace of failures.
        /// </summary>
        private ILog logger = LogManager.GetLogger(typeof(UpdatePersonInfoAction));
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string[] arrPKValue;
            try
            {
                CommonDAO dao = new CommonDAO();

                logger.Info("begin processing save person infomation");


                string[] arrField = request.Form.AllKeys;
                // Table names come from field prefixes that are checked against sys.objects. The
                // list can include the main table itself, in which case the loop below saves it a
                // second time with the returned key.
                List<string> listTableName = GetTableNames(arrField);

                string mainTable = request.Form[table];
                Hashtable ht = new Hashtable(arrField.Length);
                // The main table's hash also carries whatever Table, PK, PKValue and FormName
                // values the form posted.
                GetFieldKeyValue(request, arrField, mainTable, ht);
                arrPKValue = dao.Save(ht);

                for (int i = 0; i < listTableName.Count; i++)
                {
                    string subTable = listTableName[i] + string.Empty;
                    if (subTable != string.Empty)
                    {
                        ht = new Hashtable(arrField.Length);
                        // Related tables are saved only when the main save returned at least one
                        // key. PKValue and Table are added first, so the ContainsKey check skips
                        // the posted values for those keys.
                        if (arrPKValue.Length != 0)
                        {
                            ht.Add(pkValue, arrPKValue[0]);
                            ht.Add(table, subTable);
                            GetFieldKeyValue(request, arrField, subTable, ht);
                            dao.Save(ht);
                        }
                    }
                }
                logger.Info(" return key :" + arrPKValue);
            }
            catch (Exception ex)
            {
                logger.Error(ex.StackTrace);
                form.Ctx.Put("error", ex.Message);
                return mapping.FindForward("error");
            }
            form.Ctx.Put("arrPKValue", arrPKValue);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 组装常规类型的数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="arrField">字段名</param>
        /// <param name="mainTable">表名</param>
        /// <param name="ht">键值对</param>
        private void GetFieldKeyValue(HttpRequest request, string[] arrField, string mainTable, Hashtable ht)
        {
            foreach (string field in arrField)
            {
                logger.Info(string.Format("{0}={1},{2}", field, request.Form[field],request.Form[field + "_hidden" ]));
                // Companion _hidden fields and a field named "_" are never stored on their own.
                // When a _hidden value is posted, it is used instead of its base field's value.
                if (field.IndexOf("_hidden") != -1 || field == "_")
                    continue;
                //A00为空不保存
                if (field.ToString() == "A00" && (request.Form[field] ?? "") == "")
                {
                    // An empty A00 is left out, so the save receives no A00 entry at all.
                    continue;
                }
                // Contains matches the table name anywhere in the field name, and the "Table_"
                // prefix is then stripped. Example: table A01 and field A01_A0101 give the key
                // A0101.
                if (field.Contains(mainTable) || field == table || field == pk || field == pkValue || field == formName)
                {
                    string fieldName = field.Replace(mainTable + "_", "");
                    // When two fields map to the same key, the first value is kept.
                    if (!ht.ContainsKey(fieldName))
                        ht.Add(fieldName, request.Form[field + "_hidden"] == null ? request.Form[field] : request.Form[field + "_hidden"]);
                }

            }
        }

        /// <summary>
        /// 取复合相关字段关系表的表名
        /// </summary>
        /// <param name="arrField"></param>
        /// <returns></returns>
        private List<string> GetTableNames(string[] arrField)
        {
            List<string> listTableName = new List<string>();
            foreach (string field in arrField)
            {
                if (field.Contains("_"))
                {
                    // Only the text before the first underscore is taken; for example, A01_A0101
                    // gives A01.
                    string tableName = field.Split("_".ToCharArray())[0];
                    if (!listTableName.Contains(tableName))
                    {
                        // Each distinct prefix is looked up once and kept only when a user table
                        // (type U) with that name exists.
                        string result = FormDesign.Data.DataSource.ExecuteScalar(string.Format("SELECT COUNT(1) FROM sys.objects WHERE OBJECT_ID = OBJECT_ID('{0}') AND type ='U'", tableName.Replace("'", "''"))) + string.Empty;
                        if (result.Trim() == "1")
                            listTableName.Add(tableName);
                    }
                }
            }
            return listTableName;
        }
    }
}
