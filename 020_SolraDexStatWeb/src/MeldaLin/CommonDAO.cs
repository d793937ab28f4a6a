/*
 * Reads and writes report data with SQL built from strings. SaveByXml takes the area definitions
 * stored for a tid. For each area it calls Save, which turns numeric cells of an XML workbook into
 * rows of the cid's data table; when the area's RelRid is 200 or more, it first writes per-row
 * comments. The Clear methods remove file records and data rows for a uid at narrowing scopes,
 * guided by stat_rptunitrptrelate. Every string placed in SQL goes through EscapeValue or
 * EscapeName. Further helpers cover file upload, an existence check and an update-time stamp.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;
using System.Data;
using System.Web;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;


namespace SolraDex.Stat.Web.MeldaLin
{
    public class CommonDAO
    {

        /// <summary>
        /// Read from the session when the object is built, so construction needs a current HTTP
        /// context with a session; a missing key becomes "".
        /// </summary>
        string SystemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
        string NodeID = System.Web.HttpContext.Current.Session["Node_ID"] + "";

        public CommonDAO()
        {
            
        }


        /// <summary>
        /// Imports one tid's worksheet data from doc. Each stat_rptareadfn row gives a sheet index,
        /// a start cell, a size, and the relative row and column the area maps to. RelRid decides
        /// whether the area is plain data or data with row comments.
        /// </summary>
        public void SaveByXml(XmlDocument doc, string uid, string cid, string tid)
        {
            int beginRow = 0;
            int beginCol = 0;
            int endRow = 0;
            int endCol = 0;
            int sheedId = 0;

            int shId = 0;

            int AbsRow,AbsCol;
            int RelRow, RelCol;
            int RelRid;

            int currentRow = 0;

            string sql = "select * from stat_rptareadfn where Tid='" + EscapeValue(tid) + "'";

            DataTable dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
            {

                foreach (DataRow rows in dt.Rows)
                {
                    shId = Int32.Parse(rows["shId"].ToString());

                    beginRow = Int32.Parse(rows["AbsRow"].ToString());
                    beginCol = Int32.Parse(rows["AbsCol"].ToString());
                    // Sizes are counts, so AbsRow 5 with RowNum 3 covers rows 5 to 7 inclusive.
                    endRow = beginRow + Int32.Parse(rows["RowNum"].ToString()) - 1;
                    endCol = beginCol + Int32.Parse(rows["ColNum"].ToString()) - 1;

                    RelRow = Int32.Parse(rows["Relrow"].ToString());
                    RelCol = Int32.Parse(rows["RelCol"].ToString());

                    RelRid = Int32.Parse(rows["RelRid"].ToString());

                    // Starting value for the comment path. If no sheet row reaches beginRow, it
                    // stays here and sets the end of the data range passed to Save below.
                    currentRow = beginRow;
                    // data
                    if (RelRid <= 100)
                    {
                        // RelRid 100 or below goes straight to Save. Values from 101 to 199 match
                        // neither branch, so the area is skipped.
                        string tblName = "[Stat_RptData" + EscapeName(cid) + "]";
                        Save(doc, shId, beginRow, beginCol, endRow, endCol, RelRid, RelRow, RelCol, tblName, uid, tid);
                    }
                    // comment 行批注
                    else if (RelRid >= 200)
                    {
                        // Uses the same sheet lookup as Save: the element at shId + 1 among the
                        // Workbook's children, whose first child holds the rows.
                        XmlNodeList nodeList1 = doc.SelectSingleNode("Workbook").ChildNodes;
                        XmlNode node1 = nodeList1.Item(shId + 1);
                        XmlElement ele1 = (XmlElement)node1;

                        XmlNodeList nodeList2 = ele1.FirstChild.ChildNodes;
                        foreach (XmlNode node2 in nodeList2)
                        {
                            XmlElement ele2 = (XmlElement)node2;
                            // Every row and cell must carry a numeric Index attribute; a missing
                            // one makes Int32.Parse throw and aborts the import.
                            int eleIndex = Int32.Parse(ele2.GetAttribute("Index").ToString());

                            // 行批注
                            if (eleIndex >= beginRow)
                            {
                                // Rows from beginRow onward are read with no upper bound. Index 8
                                // with beginRow 5 and RelRow 1 gives RowId 4.
                                currentRow = eleIndex - beginRow + RelRow;
                                XmlNodeList childs = ele2.SelectNodes("Cell");

                                string cmt = "";


                                bool Flag = false; //是否存在批注
                                // One slot per area column; columns with no Cell element stay
                                // null.
                                string[] cmtArray = new string[endCol - beginCol + 1];
                                foreach (XmlNode child in childs)
                                {
                                    XmlElement element = (XmlElement)child;
                                    int index = Int32.Parse(element.GetAttribute("Index").ToString());
                                    if (index >= beginCol && index <= endCol)
                                    {
                                        string innerText = element.FirstChild.InnerText;
                                        // A row counts as commented if any in-range cell has
                                        // non-blank text.
                                        if (innerText.Trim() != "")
                                        Flag = true;
                                        cmtArray[index - beginCol] = innerText;
                                    }
                                }

                                // Each slot adds its text and a line break, and a null slot adds
                                // only the break, so columns keep their position. Cells "a",
                                // missing and "b" give "a\n\nb\n" before trimming.
                                foreach (string content in cmtArray)
                                {

                                    if (content != "")
                                    {
                                        cmt = cmt + content + "\n";
                                    }
                                    else
                                    {
                                        cmt = cmt + "\n";
                                    }

                                }


                                // 批注尾部换行符去除
                                if (Regex.IsMatch(cmt, "\\n$"))
                                {
                                    // Line breaks at the very end are dropped before the comment
                                    // is stored.
                                    cmt = Regex.Replace(cmt, "\\n$", "");
                                }

                                // Semicolons are stored as "^".
                                cmt = cmt.Replace(";", "^");
                                if (Flag)
                                {
                                    // Writes one comment row per sheet row, keyed by the mapped
                                    // RowId.
                                    string sql1 = "insert into [Stat_RptComment" + EscapeName(cid) + "] (Uid,Tid,RelRid,RowId,Comment) values ('" + EscapeValue(uid) + "','" + EscapeValue(tid) + "','" + RelRid + "','" + currentRow + "','" + EscapeValue(cmt) + "')";
                                    try
                                    {
                                        DataSource.ExecuteNonQuery(sql1);
                                    }
                                    catch (Exception ex)
                                    {
                                        throw ex;
                                    }
                                }
                            }
                        }

                        try
                        {
                            // Saves the area's values down to the last row seen. currentRow +
                            // beginRow - RelRow maps back to that row's sheet Index: RowId 5 with
                            // beginRow 5 and RelRow 1 gives 9.
                            Save(doc, shId, beginRow, beginCol, currentRow + beginRow - RelRow, endCol, RelRid, RelRow, RelCol, "[Stat_RptData" + EscapeName(cid) + "]", uid, tid);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }

                    }
                    
                }
            }
        }



        /// <summary>
        /// 根据传递的参数，保存Excel或Xml数据
        /// </summary>
        /// <param name="doc">XmlDom</param>
        /// <param name="sheetId">sheetId</param>
        /// <param name="beginRow">起始行</param>
        /// <param name="beginCol">起始列</param>
        /// <param name="endRow">结束行</param>
        /// <param name="endCol">结束列</param>
        /// <param name="relrid">编报关系，用于生成批注</param>
        /// <param name="relRow">相对行</param>
        /// <param name="relCol">相对列</param>
        public void Save(XmlDocument doc, int sheetId, int beginRow, int beginCol, int endRow, int endCol, int relrid, int relRow, int relCol, string tblName, string uid, string tid) 
        {
            // Each cell inside the area becomes one row in tblName when its value is a nonzero
            // number. Positions are shifted so the area's top-left cell lands on relRow, relCol.
            int currentRow = 0,currentCol = 0;
            XmlNodeList nodeList1 = doc.SelectSingleNode("Workbook").ChildNodes;
            // Sheet N is the child at N + 1 of the Workbook element, so the first child is never
            // read as a sheet here.
            sheetId++;
            XmlNode node1 = nodeList1.Item(sheetId);
            XmlElement ele1 = (XmlElement)node1;

            XmlNodeList nodeList2 = ele1.FirstChild.ChildNodes;
            foreach (XmlNode node2 in nodeList2)
            {
                try
                {
                    XmlElement ele2 = (XmlElement)node2;
                    int eleIndex = Int32.Parse(ele2.GetAttribute("Index").ToString());
                    if (eleIndex >= beginRow && eleIndex <= endRow)
                    {

                        // Rows are mapped by offset: Index 7 with beginRow 5 and relRow 1 gives
                        // RowId 3.
                        currentRow = eleIndex - beginRow + relRow;


                        XmlNodeList childs = ele2.SelectNodes("Cell");

                        foreach (XmlNode child in childs)
                        {
                            XmlElement element = (XmlElement)child;
                            int index = Int32.Parse(element.GetAttribute("Index").ToString());

                            if (index >= beginCol && index <= endCol)
                            {
                                // Columns are mapped the same way: Index 4 with beginCol 3 and
                                // relCol 1 gives ColId 2.
                                currentCol = index - beginCol + relCol;


                                string val = string.Empty;
                                    val = element.FirstChild.InnerText;
                                string pattern = "";
                                // Whitespace-only cells and the placeholders "--", "-" and "*" are
                                // skipped.
                                if (Regex.Replace(val, @"\s", "") != "")
                                {
                                    if (val != "--" && val != "-" && val != "*")
                                    {
                                        #region 对数字类型值进行计算
                                        long value = 0;
                                        int decimalFlag = 0;
                                        // Accepts an optional minus, digits and an optional
                                        // fraction, such as "-12.5". Forms like ".5", "1." or
                                        // "1e3" fall to the else branch and give 0.
                                        if (Regex.IsMatch(val, @"^(-?\d+)(\.\d+)?$") || Regex.IsMatch(val, @"^-?\d+$"))
                                        {
                                            if (val.IndexOf(".") != -1)
                                            {
                                                // Values are stored as scaled integers, with the
                                                // fraction length in v_Type. "12.34" gives
                                                // decimalFlag 2 and passes the expression
                                                // "12.34*100" to Evaluator.EvalToInteger.
                                                decimalFlag = val.Substring(val.IndexOf(".") + 1).Length;
                                                string temp = val + "*" + System.Math.Pow(10, decimalFlag).ToString();
                                                value = Evaluator.EvalToInteger(temp);
                                            }
                                            else
                                            {
                                                // Whole numbers are stored unchanged with v_Type 0;
                                                // digit strings beyond the Int64 range throw.
                                                value = System.Convert.ToInt64(val);
                                            }
                                        }
                                        else
                                        {
                                            value = 0;
                                        }
                                        #endregion

                                        string sql = "insert into " + tblName + " (Uid,Tid,RelRid,RowId,ColId,Val,v_Type) values ('" + EscapeValue(uid) + "','" + EscapeValue(tid) + "','" + relrid + "','" + currentRow + "','" + currentCol + "','" + value + "','" + decimalFlag + "')";
                                        
                                        try
                                        {
                                            // Zero results, including non-numeric text, are not
                                            // stored, so a missing row means an empty or zero
                                            // cell.
                                            if(value!=0)
                                            {
                                                DataSource.ExecuteNonQuery(sql);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw ex;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the whole Save call, including the rows not yet reached.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Runs the given statement unchanged; the caller builds and escapes it.
        /// </summary>
        public void DeleteBySQL(String sql)
        {
            DataSource.ExecuteNonQuery(sql);
        }


        /// <summary>
        /// An empty byte array leaves any existing file untouched. Otherwise the file is replaced
        /// with exactly these bytes.
        /// </summary>
        public void UploadFile(string filepath, byte[] UpFile)
        {
            if (UpFile.Length != 0)
            {
                if (File.Exists(filepath))
                    File.Delete(filepath);
                FileStream files = new FileStream(filepath, FileMode.Create);
                files.Write(UpFile, 0, UpFile.Length);
                files.Close();
            }
        }


        /// <summary>
        /// 判断是否已经录入数据源文件
        /// </summary>
        /// <returns></returns>
        public bool IsExistFile(string uid, string tid)
        {
            // True when at least one stat_rptdata_files row exists for this uid and tid.
            string sql = "select count(*) from stat_rptdata_files where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
            int num = Int32.Parse(DataSource.ExecuteScalar(sql) + "");
            if (num > 0)
                return true;
            return false;
        }




        /// <summary>
        /// Removes all file records and data rows of a uid. For every tid linked to the uid, it
        /// clears the file records, then deletes that uid and tid from the data table of every cid
        /// linked to the uid. Tids {1,2} and cids {A,B} give four data deletes.
        /// </summary>
        public void ClearByUid(string uid)
        {
            string tid=string.Empty;
            string cid=string.Empty;

          try
          {
            string tidSql = "select distinct tid from stat_rptunitrptrelate where uid='" + EscapeValue(uid) + "'";
            DataTable tidDT = DataSource.ExecuteQuery(tidSql);
            foreach (DataRow rows in tidDT.Rows)
            {
                tid = rows["tid"].ToString();
                string filesSql = "delete from Stat_RptData_Files where uid='" + EscapeValue(uid) + "'  and tid='" + EscapeValue(tid) + "'";
                DataSource.ExecuteNonQuery(filesSql);

                // The cid list does not depend on tid, yet it is queried again on each pass.
                string cidSql = "select distinct cid from stat_rptunitrptrelate where uid='" + EscapeValue(uid) + "'";
                DataTable cidDT = DataSource.ExecuteQuery(cidSql);
                foreach (DataRow rows2 in cidDT.Rows)
                {
                    cid = rows2["cid"].ToString();
                    string sql = "delete from [Stat_RptData" + EscapeName(cid) + "] where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
                    DataSource.ExecuteNonQuery(sql);
                }
            }
          }
          catch (Exception ex)
          {
              throw ex;
          }
          finally
          {
              
          }

        }

        /// <summary>
        /// Works like ClearByUid but is limited to the tids linked to this uid and cid, and deletes
        /// only from this cid's data table. File records are matched by uid and tid alone.
        /// </summary>
        public void ClearByCid(string uid, string cid)
        {
            string tid=string.Empty;

            try
            {
                string tidSql = "select distinct tid from stat_rptunitrptrelate where uid='" + EscapeValue(uid) + "' and cid='" + EscapeValue(cid) + "'";
                DataTable tidDT = DataSource.ExecuteQuery(tidSql);
                foreach (DataRow rows in tidDT.Rows)
                {
                    tid = rows["tid"].ToString();
                    string filesSql = "delete from Stat_RptData_Files where uid='" + EscapeValue(uid) + "'  and tid='" + EscapeValue(tid) + "'";
                    DataSource.ExecuteNonQuery(filesSql);

                    string sql = "delete from [Stat_RptData" + EscapeName(cid) + "] where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
                    DataSource.ExecuteNonQuery(sql);
                    
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// Narrows ClearByCid further to the tids linked under the given gid.
        /// </summary>
        public void ClearByGid(string uid, string cid,string gid)
        {
            string tid=string.Empty;

            try
            {
                string tidSql = "select distinct tid from stat_rptunitrptrelate where uid='" + EscapeValue(uid) + "' and cid='" + EscapeValue(cid) + "' and gid='" + EscapeValue(gid) + "'";
                DataTable tidDT = DataSource.ExecuteQuery(tidSql);
                foreach (DataRow rows in tidDT.Rows)
                {
                    tid = rows["tid"].ToString();
                    string filesSql = "delete from Stat_RptData_Files where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
                    DataSource.ExecuteNonQuery(filesSql);

                    string sql = "delete from [Stat_RptData" + EscapeName(cid) + "] where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
                    DataSource.ExecuteNonQuery(sql);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }

        }

        /// <summary>
        /// Clears a single tid directly, without consulting stat_rptunitrptrelate; gid is not used
        /// in either statement.
        /// </summary>
        public void ClearByTid(string uid, string cid, string gid, string tid)
        {
            try
            {

                string filesSql = "delete from Stat_RptData_Files where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
                DataSource.ExecuteNonQuery(filesSql);

                string sql = "delete from [Stat_RptData" + EscapeName(cid) + "] where uid='" + EscapeValue(uid) + "' and tid='" + EscapeValue(tid) + "'";
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }
        }


        /// <summary>
        /// 上报或撤上报时修改最后上报时间
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="tid"></param>
        public void UpdateStat_RptDataUpdateTime(string uid, string tid)
        {
            // Inserts or updates the uid and tid stamp with the server's current time, but only
            // when dbo.Stat_RptDataUpdateTime exists as a user table; otherwise the statement does
            // nothing.
            try
            {
                DataSource.ExecuteNonQuery(string.Format(@"IF EXISTS ( SELECT  1
                                                                FROM    sys.objects
                                                                WHERE   object_id = OBJECT_ID('dbo.Stat_RptDataUpdateTime')
                                                                        AND type = 'U' )
                                                        BEGIN
                                                            IF NOT EXISTS ( SELECT  *
                                                                            FROM    dbo.Stat_RptDataUpdateTime
                                                                            WHERE   Uid = '{0}'
                                                                                    AND Tid = '{1}' )
                                                                BEGIN
                                                                    INSERT  INTO dbo.Stat_RptDataUpdateTime
                                                                            ( Uid, Tid, UpdateTime )
                                                                    VALUES  ( '{0}', '{1}', GETDATE() );
                                                                END;
                                                            ELSE
                                                                BEGIN
                                                                    UPDATE  dbo.Stat_RptDataUpdateTime
                                                                    SET     UpdateTime = GETDATE()
                                                                    WHERE   Uid = '{0}'
                                                                            AND Tid = '{1}';
                                                                END;
                                                        END;",EscapeValue(uid),EscapeValue(tid)));
            }
            catch (Exception ex)
            {
                // Any error is caught here and not passed on, so callers cannot tell whether the
                // stamp was written.
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, so a'b becomes a''b; null
        /// becomes empty.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles closing brackets for use inside a bracketed SQL name, so x]y becomes x]]y; null
        /// becomes empty.
        /// </summary>
        private static string EscapeName(string value)
        {
            return value == null ? "" : value.Replace("]", "]]");
        }

    }

}
