/*
 * Turns the B02 rows of an imported data set, held in the web session under "dsXMLData", into SQL
 * text for selected units. The constructor only stores a folder path, an id string and the log.
 * GetB02UpdateSql does the work. It reads per-field types and a statement template through
 * ImportRule and ImportNewRule. Then, for each requested unit that has rows, it emits one delete
 * statement followed by one filled-in statement per row.
 */
using System;
using System.Data;
using System.Collections;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 单位导入的类，主要用作单位导入
    /// </summary>
    public class ImportNewUnit
    {
        private WriteLog log = default(WriteLog);
        private string forderPath = "";
        private string _unitIds = "";
        public string UnitIds
        {
            get { return _unitIds; }
            set { 
                _unitIds = value;
            }
        }

        /// <summary>
        /// Stores the arguments without checking them; a null log makes GetB02UpdateSql throw at
        /// its first logging call, before any work.
        /// </summary>
        public ImportNewUnit(string ForderPath, string B00Ids, WriteLog log)
        {
            UnitIds = B00Ids;
            forderPath = ForderPath;
            this.log = log;
        }

        /// <summary>
        /// 生成单位的更新Sql语句，并把结果返回
        /// </summary>
        /// <returns></returns>
        public ArrayList GetB02UpdateSql(string B01_ids, ref SolraDex.DXA.Adapter.JalviRex.SendParaObj spo)
        {
            log.WriteLoge("GetB02UpdateSql方法开始:");
            ArrayList sqlAry = new ArrayList();
			// The data set comes from the current HTTP session, so this method needs a live
			// request context, and the cast throws if the entry holds another type.
			DataSet ds = (DataSet)System.Web.HttpContext.Current.Session["dsXMLData"];
            ImportRule rule = new ImportRule();
            ImportNewRule newRule = new ImportNewRule();
            DataTable dtImprtSql = null;
            DataTable dtSortType = null;

            rule = new ImportRule(ds, "B02");
            newRule = new ImportNewRule(rule);

            dtImprtSql = newRule.DtImprtSql;
            dtSortType = newRule.DtSortType;

            // Maps an upper-case "TBLCOD_FLDCOD" key to the field type, e.g. tblcod b02 with
            // fldcod b0201 gives B02_B0201. This loop is outside the try, so a duplicate key makes
            // Hashtable.Add throw out of the method.
            Hashtable tableSortType = new Hashtable();
            for (int i = 0; i < dtSortType.Rows.Count; i++)
            {
                string tblcod = dtSortType.Rows[i]["tblcod"].ToString().ToUpper();
                string fldcod = dtSortType.Rows[i]["fldcod"].ToString().ToUpper();
                string fldtype = dtSortType.Rows[i]["fldtype"] + "";
                string keyName = tblcod + "_" + fldcod.ToUpper();
                tableSortType.Add(keyName, fldtype);
            }

            // Index in sqlAry where the current unit's statements begin; the catch trims from here
            // so that a unit is either fully present or absent.
            int unitStart = 0;
            try
            {
                // Ids are split on commas exactly as given, with no trimming, so "a, b" looks up "
                // b".
                string[] ids = B01_ids.Split(',');
                #region B02
                if (ds.Tables.Contains("B02"))
                {
                    DataTable dt = ds.Tables["B02"];
                    for (int j = 0; j < ids.Length; j++)
                    {
                        // Doubling single quotes keeps the id valid both inside the
                        // DataTable.Select filter and inside the SQL literal of the delete
                        // statement.
                        string id = ids[j].Replace("'", "''");
                        DataRow[] dr = dt.Select("B00='" + id + "'");
                        if (dr.Length == 0)
                        {
                            continue;
                        }
                        // For ids "u1,u2" where u1 has two rows, u1 fills indexes 0 to 2 (the
                        // delete plus two statements) and u2 starts at 3.
                        unitStart = sqlAry.Count;
                        sqlAry.Add(" delete from B02 where b00 ='" + id + "'");
                        for (int i = 0; i < dr.Length; i++)
                        {
                            // The statement template and its field order come from the first B02
                            // rule row. If none exists, this throws and only the statements of
                            // units completed so far are returned.
                            DataRow[] rows = dtImprtSql.Select("tblcod='B02'");
                            string dr_sql = rows[0]["updatesql"].ToString();
                            string str_sort = rows[0]["updatesort"].ToString();
                            // Each name in updatesort is upper-cased, its value is read from the
                            // same column of the row and its type from the map. A name with no
                            // column or no type entry throws, and the catch drops this unit's
                            // statements.
                            foreach (string sort in str_sort.Split(','))
                            {
                                string fldcod = sort.ToUpper();
                                string fldvalue = dr[i][fldcod].ToString();
                                string fldtype = tableSortType["B02_" + fldcod].ToString();
                                ImportRule.ReplaceSql(ref dr_sql, fldvalue, fldtype, fldcod);
                            }
                            sqlAry.Add(dr_sql);
                        }
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // Statements of units completed before the failure stay in the returned list.
                sqlAry.RemoveRange(unitStart, sqlAry.Count - unitStart);
                log.WriteLoge("导入B02发生异常，错误描述：" + e.Message);
            }
            return sqlAry;
        }
	}

}
