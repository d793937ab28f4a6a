/*
 * Runs the calculation formulas configured on a report template and writes the computed cells back
 * into that template's data table. Compute and ComputeZALDETOR both load the template by tID and
 * split its formula text into one formula per line. For each line they re-read the current rows,
 * ask ComputeDao for the resulting cells and save those cells. Compute keys rows by user and uid.
 * ComputeZALDETOR keys them by paramValue and, unless type is "0", also by a QID read from
 * Daily_RptAutoTitleDfn. Each save deletes the target cell first and stores a non-zero value as a
 * scaled integer with its decimal count in V_Type, while errors on one line are collected as
 * messages instead of stopping the other lines.
 */
using System;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// 计算相关功能
    /// </summary>
    public class ComUtil
    {
        #region Compute
        /// <summary>
        /// 计算 返回计算过程中的错误描述
        /// </summary>
        public System.Collections.Hashtable Compute(string userID, string uID, string tID)
        {
            // The returned table carries the three message lists under these keys even on an early
            // return, so each key is always present.
            System.Collections.Hashtable result = new System.Collections.Hashtable();
            System.Collections.Generic.List<string> comExpDesc = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> comDfnExpDesc = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> comDBExpDesc = new System.Collections.Generic.List<string>();
            result.Add("comDfnExpDesc", comDfnExpDesc);
            result.Add("comExpDesc", comExpDesc);
            result.Add("comDBExpDesc", comDBExpDesc);

            SolraDex.XTDZ.Data.Daily_RptTemplatesDAO cdao = new Daily_RptTemplatesDAO();
            SolraDex.XTDZ.Data.Daily_RptTemplates cp = cdao.GetDaily_RptTemplates(tID);
            // An unknown template ends the run without any message, with every list empty.
            if (cp == null)
            {
                return result;
            }
            string compt = cp.Compt;
            // A template with no formula text is reported once in comDfnExpDesc, not as an error
            // of a single formula.
            if (string.IsNullOrEmpty(compt))
            {
                comDfnExpDesc.Add(string.Format("tid: ({0})没有定义计算式", tID));
                return result;
            }

            string[] cpString;
            // After Shrink removes spaces and one leading and trailing CRLF, each remaining line
            // is one formula; e.g. "\r\nA = B+C\r\nD=E\r\n" becomes the two formulas "A=B+C" and
            // "D=E".
            cpString = System.Text.RegularExpressions.Regex.Split(Shrink(compt), "\r\n");//配置的计算定义公式    
          
            ComputeDao ccdao = new ComputeDao();
            foreach (string item in cpString)
            {
                // 表达式计算
                string strSql = string.Format("SELECT * FROM [DAILY_RPTDATA{0}] WHERE USER_ID='{1}' and UID='{2}'", QuoteName(tID), Quote(userID), Quote(uID));
                System.Data.DataTable CurrentData;          
                // The rows are read again for every formula, so a formula sees the cells saved by
                // the formulas before it in the same table. A failure of this query is not caught
                // and ends Compute.
                CurrentData = DataSource.ExecuteQuery(strSql);
                
                System.Collections.Generic.List<Cell> listCell = new System.Collections.Generic.List<Cell>();
                // If GetComputeNodes throws, listCell stays the empty list created above, so the
                // save step writes nothing for this formula.
                try
                {
                    listCell = ccdao.GetComputeNodes(item, CurrentData, userID, uID, tID);
                }
                catch (Exception e)
                {
                    comExpDesc.Add(string.Format(@"计算式{0}在计算阶段出现错误,错误描述:{1},错误定位{2}", item, e.Message, e.TargetSite));
                }
                // Saving has its own try, so a save failure is reported together with the formula
                // text and the loop goes on with the next line.
                try
                {
                    Save(listCell);
                }
                catch (Exception e)
                {
                    comExpDesc.Add(string.Format(@"计算式{0}在保存阶段出现错误,错误描述:{1},错误定位{2}", item, e.Message, e.TargetSite));
                }
            }
            return result;
        }
        /// <summary>
        /// Saves the cells in list order; if one throws, the cells after it in this list are not
        /// saved.
        /// </summary>
        private void Save(System.Collections.Generic.List<Cell> listCell)
        {
            foreach (Cell item in listCell)
            {
                Save(item);
            }
        }
        /// <summary>
        /// Replaces one cell: it deletes any existing value for the same user, relrid, row, column
        /// and uid, then inserts the new value unless that value is exactly zero.
        /// </summary>
        public void Save(Cell o)
        {
            int Row = o.Row;
            int Col = o.Col;
            int relRid = o.Relrid;
            string tid = o.Tid;
            string uid = o.Uid;
            string cid = o.Cid;
            double CellValue = o.Val;
            int V_Type = 0;  
            // QuoteName doubles any ']' so the template id stays inside the bracketed table name,
            // and text values go through Quote so single quotes stay inside their literals.
            string strTableName = string.Format("[Daily_RptData{0}]", QuoteName(o.Tid));
            string str = @"delete from {0} where user_ID ='{1}' and relrid='{2}' and rowid='{3}' and colid='{4}' and uid='{5}'";
            str = string.Format(str, strTableName, Quote(o.UserID), o.Relrid, o.Row, o.Col, Quote(o.Uid));
            DataSource.ExecuteNonQuery(str);
            // A value of exactly zero ends here, leaving the cell deleted and nothing inserted.
            if (CellValue == 0)
            {
                return;
            }
            // A value whose text shows a decimal point is rounded to two places away from zero and
            // stored as an integer scaled by 10^V_Type, where V_Type is the count of digits after
            // the point; e.g. 3.456 rounds to 3.46, V_Type is 2, "3.46*100" is evaluated and 346
            // is stored.
            if (System.Text.RegularExpressions.Regex.IsMatch(CellValue.ToString(),"\\.")) //如果原始值中存在小数点则
            {
                CellValue = System.Math.Round(CellValue, 2, System.MidpointRounding.AwayFromZero);
                V_Type = CellValue.ToString().Substring(CellValue.ToString().IndexOf('.')+1).Length;
                string strCellValue = CellValue + "*" + System.Math.Pow(10, System.Convert.ToDouble(V_Type));
                CellValue = System.Convert.ToInt64(SolraDex.Expression.Evaluator.EvalToString(strCellValue));  //取整计算
            }
            else
            {
                // A whole value is stored unchanged with V_Type 0, e.g. 25 is stored as 25.
                CellValue = System.Convert.ToInt64(CellValue); 
            }
            string strsql = @"     
                                    insert into{0}(User_ID,UID,RelRid,Rowid,Colid,Val,V_type)
                                    values('{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}')";
            strsql = string.Format(strsql, strTableName, Quote(o.UserID), Quote(uid), relRid, Row, Col, CellValue, V_Type);
            DataSource.ExecuteNonQuery(strsql);
        }
        /// <summary>
        /// 去除空格及首尾换行
        /// </summary>
        private string Shrink(string obj)
        {
            // Removes every space anywhere in the text, then one CRLF at the very start and one at
            // the very end; tabs and inner blank lines are kept, and a blank line in the middle
            // still yields an empty formula.
            return System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(obj, " ", string.Empty), "^\\r\\n", string.Empty), "\\r\\n$", string.Empty);
        }
        private static string Quote(object value)
        {
            // Doubles single quotes so the value can sit inside a '...' SQL literal; null stays
            // null, which string.Format writes as an empty string.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        private static string QuoteName(object value)
        {
            // Doubles ']' so the value can sit inside a [...] SQL identifier; null stays null.
            return value == null ? null : value.ToString().Replace("]", "]]");
        }
        #endregion Compute
        #region ComputeZALDETOR
        /// <summary>
        /// 计算 返回计算过程中的错误描述
        /// </summary> 
        public System.Collections.Hashtable ComputeZALDETOR(string paramValue, string tID,string type)
        {
            // Uses the same three keys as Compute, so callers read both results the same way.
            System.Collections.Hashtable result = new System.Collections.Hashtable();
            System.Collections.Generic.List<string> comExpDesc = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> comDfnExpDesc = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> comDBExpDesc = new System.Collections.Generic.List<string>();
            result.Add("comDfnExpDesc", comDfnExpDesc);
            result.Add("comExpDesc", comExpDesc);
            result.Add("comDBExpDesc", comDBExpDesc);

            SolraDex.XTDZ.Data.Daily_RptTemplatesDAO cdao = new SolraDex.XTDZ.Data.Daily_RptTemplatesDAO();
            SolraDex.XTDZ.Data.Daily_RptTemplates cp = cdao.GetDaily_RptTemplates(tID);
            if (cp == null)
            {
                return result;
            }
            string compt = cp.Compt;
            if (string.IsNullOrEmpty(compt))
            {
                comDfnExpDesc.Add(string.Format("tid: ({0})没定义计算式", tID));
                return result;
            }

            string[] cpString;
            cpString = System.Text.RegularExpressions.Regex.Split(Shrink(compt), "\r\n");//配置的计算定义公式    

            ComputeDao ccdao = new ComputeDao();
            foreach (string item in cpString)
            {
                // 表达式计算
                string strSql = string.Format("SELECT * FROM [DAILY_RPTDATA{0}] WHERE paramValue='{1}'",QuoteName(tID), Quote(paramValue)) ;
                System.Data.DataTable CurrentData;      
                CurrentData = DataSource.ExecuteQuery(strSql);

                System.Collections.Generic.List<Cell> listCell = new System.Collections.Generic.List<Cell>();
                try
                {
                    listCell = ccdao.GetComputeNodes(item, CurrentData, null, paramValue, tID);
                }
                catch (Exception e)
                {
                    comExpDesc.Add(string.Format(@"计算式{0}计算阶段出现错误,:{1},出错方法{2}", item, e.Message, e.TargetSite));
                }
                try
                {
                    // A type of "0" saves by paramValue alone; any other value, null included,
                    // also scopes the cells by the template's QID.
                    if(type == "0")
                    {
                        SaveZALDETOR(listCell);
                    }
                    else
                    {
                        // The QID is looked up again for every formula line. When the template has
                        // no Daily_RptAutoTitleDfn row it is the empty string, and cells are then
                        // matched and inserted with an empty qID.
                        string qID = GetQID(tID);
                        Save(listCell,qID);
                    }
                }
                catch (Exception e)
                {
                    comExpDesc.Add(string.Format(@"计算式{0}保存阶段出现错误,:{1},出错方法{2}", item, e.Message, e.TargetSite));
                }
            }
            return result;
        }

        /// <summary>
        /// 获取细项
        /// </summary>
        private string GetQID(string tid)
        {
            // Returns the QID of the first row found for the template, or the empty string when no
            // row exists.
            string qid = "";
            string sql = @"Select QID from Daily_RptAutoTitleDfn where Tid = '{0}'";
            sql = string.Format(sql,Quote(tid));
            System.Data.DataTable table = DataSource.ExecuteQuery(sql);
            if(table.Rows.Count > 0)
            {
                qid = table.Rows[0][0].ToString();
            }
            return qid;
        }

        private void Save(System.Collections.Generic.List<Cell> listCell,string qID)
        {
            foreach (Cell item in listCell)
            {
                Save(item,qID);
            }
        }
        /// <summary>
        /// Works like Save(Cell) but is keyed by paramValue and qID instead of user and uid, so
        /// only the cells of that QID are replaced.
        /// </summary>
        public void Save(Cell o, string qID)
        {
            int Row = o.Row;
            int Col = o.Col;
            int relRid = o.Relrid;
            string tid = o.Tid;
            string paramValue = o.paramValue;
            string cid = o.Cid;
            double CellValue = o.Val;
            int V_Type = 0;
            string strTableName = string.Format("[Daily_RptData{0}]", QuoteName(o.Tid));
            string str = @"delete from {0} where relrid='{1}' and rowid='{2}' and colid='{3}' and paramValue='{4}' and qID='{5}'";
            str = string.Format(str, strTableName, o.Relrid, o.Row, o.Col, Quote(o.paramValue),Quote(qID));
            DataSource.ExecuteNonQuery(str);
            if (CellValue == 0)
            {
                return;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(CellValue.ToString(), "\\.")) //如果原始值中存在小数点则
            {
                CellValue = System.Math.Round(CellValue, 2, System.MidpointRounding.AwayFromZero);
                V_Type = CellValue.ToString().Substring(CellValue.ToString().IndexOf('.') + 1).Length;
                string strCellValue = CellValue + "*" + System.Math.Pow(10, System.Convert.ToDouble(V_Type));
                CellValue = System.Convert.ToInt64(SolraDex.Expression.Evaluator.EvalToString(strCellValue));  //取整计算
            }
            else
            {
                CellValue = System.Convert.ToInt64(CellValue);
            }
            // Unlike Save(Cell), a value that becomes zero after rounding is skipped as well; e.g.
            // 0.004 rounds to 0, "0*10" gives 0 and nothing is inserted.
            if (CellValue == 0)
            {
                return;
            }
            // DataID is filled by the database's newid(), so each inserted row gets a fresh
            // identifier.
            string strsql = @"insert into{0}(DataID,paramValue,RelRid,Rowid,Colid,Val,V_type,Qid)
                                    values(newid(),'{1}', '{2}', '{3}', '{4}', '{5}', '{6}','{7}')";
            strsql = string.Format(strsql, strTableName, Quote(paramValue), relRid, Row, Col, CellValue, V_Type,Quote(qID));
            DataSource.ExecuteNonQuery(strsql);
        }

        private void SaveZALDETOR(System.Collections.Generic.List<Cell> listCell)
        {
            foreach (Cell item in listCell)
            {
                SaveZALDETOR(item);
            }
        }
        /// <summary>
        /// Works like Save(Cell, string) without a QID: the delete removes the cell for the
        /// paramValue whatever its qID, and the insert supplies no DataID or Qid.
        /// </summary>
        public void SaveZALDETOR(Cell o)
        {
            int Row = o.Row;
            int Col = o.Col;
            int relRid = o.Relrid;
            string tid = o.Tid;
            string paramValue = o.paramValue;
            string cid = o.Cid;
            double CellValue = o.Val;
            int V_Type = 0;  
            string strTableName = string.Format("[Daily_RptData{0}]", QuoteName(o.Tid));
            string str = @"delete from {0} where relrid='{1}' and rowid='{2}' and colid='{3}' and paramValue='{4}'";
            str = string.Format(str, strTableName, o.Relrid, o.Row, o.Col, Quote(o.paramValue));
            DataSource.ExecuteNonQuery(str);
            if (CellValue == 0)
            {
                return;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(CellValue.ToString(), "\\.")) //如果原始值中存在小数点则
            {
                CellValue = System.Math.Round(CellValue, 2, System.MidpointRounding.AwayFromZero);
                V_Type = CellValue.ToString().Substring(CellValue.ToString().IndexOf('.') + 1).Length;
                string strCellValue = CellValue + "*" + System.Math.Pow(10, System.Convert.ToDouble(V_Type));
                CellValue = System.Convert.ToInt64(SolraDex.Expression.Evaluator.EvalToString(strCellValue));  //取整计算
            }
            else
            {
                CellValue = System.Convert.ToInt64(CellValue);
            }
            if (CellValue == 0)
            {
                return;
            }
            string strsql = @"     
                                    insert into{0}(paramValue,RelRid,Rowid,Colid,Val,V_type)
                                    values('{1}','{2}', '{3}', '{4}', '{5}', '{6}')";
            strsql = string.Format(strsql, strTableName, Quote(paramValue), relRid, Row, Col, CellValue, V_Type);
            DataSource.ExecuteNonQuery(strsql);
        }
        #endregion ComputeZALDETOR
    }
}
