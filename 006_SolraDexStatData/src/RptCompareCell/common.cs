/*
 * Records and removes comparison points in the Stat_RptCompareTempCell table; each point pairs a
 * current cell (table id, row, column, relation key) with the previous cell it is compared
 * against. Set builds an entity and passes it to InsertOrUpdate, which asks
 * Stat_RptCompareTempCellDAO whether a record already exists for the current cell and then saves
 * or updates it. Clear deletes points with direct SQL through DataSource. The string overloads
 * convert their arguments and forward to the int overloads, and Check lets callers reject empty
 * input before calling Set.
 */
using System;


namespace SolraDex.Stat.Data.RptCompareCell
{
    /// <summary>
    /// 插入更新 Stat_RptCompareTempCell 表数据的共同方法。
    /// 使得暂存本次比较点信息与 自定义比较树节点相关联。
    /// 
    /// 本次 在 Stat_RptCompareTempCell 表中的存放主体内容（本次内容+标明本次）：
    /// tid(本次),relrid,rowid,colid (目录或树节点)；
    /// lastTid(上次),lastRelrid, lastRowid,lastColid(上次图形界面选择的点)

    /// </summary>
    public class Common
    {
        public Common()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
        /// ab'c becomes ab''c, and null stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 描述：写入 Stat_RptCompareTempCell 暂存默认形式比较点（比较主体是本次，上次是标签） 
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="rowid"></param>
        /// <param name="colid"></param>
        /// <param name="relrid"></param>
        /// <param name="lastTid"></param>
        /// <param name="lastRowid"></param>
        /// <param name="lastColid"></param>
        /// <param name="lastRelrid"></param>
        public static void Set(string tid, string rowid, string colid, string relrid, string lastTid, string lastRowid, string lastColid, string lastRelrid)
        {
            // Convert.ToInt32 turns a null string into 0 and throws FormatException for text such
            // as "" or "x", so run Check first when the values come from user input.
            Set(tid, Convert.ToInt32(rowid), Convert.ToInt32(colid), Convert.ToInt32(relrid), lastTid, Convert.ToInt32(lastRowid), Convert.ToInt32(lastColid), Convert.ToInt32(lastRelrid));
        }
        /// <summary>
        /// 描述：写入 Stat_RptCompareTempCell 暂存默认形式比较点（比较主体是本次，上次是标签）
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="rowid"></param>
        /// <param name="colid"></param>
        /// <param name="relrid"></param>
        /// <param name="lastTid"></param>
        /// <param name="lastRowid"></param>
        /// <param name="lastColid"></param>
        /// <param name="lastRelrid"></param>
        public static void Set(string tid, int rowid, int colid, int relrid, string lastTid, int lastRowid, int lastColid, int lastRelrid)
        {
            Stat_RptCompareTempCell comTemp = new Stat_RptCompareTempCell();
            // This fresh RecordId is kept only when the point is new; when InsertOrUpdate finds an
            // existing row, it updates under that row's id instead.
            comTemp.RecordId = Guid.NewGuid();
            // new Guid throws for a null or malformed id, and the same applies to lastTid below,
            // so nothing is written when either one is bad.
            comTemp.Tid = new Guid(tid);
            comTemp.RowId = rowid;
            comTemp.ColId = colid;
            comTemp.RelRid = relrid;

            comTemp.LastColId = lastColid;
            comTemp.LastRelRid = lastRelrid;
            comTemp.LastTid = new Guid(lastTid);
            comTemp.LastRowId = lastRowid;

            InsertOrUpdate(comTemp);
        }
        /// <summary>
        /// 描述：从 Stat_RptCompareTempCell 暂存默认形式比较点，删除一个点
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="rowid"></param>
        /// <param name="colid"></param>
        /// <param name="relrid"></param>
        /// <param name="lastTid"></param>
        /// <param name="lastRowid"></param>
        /// <param name="lastColid"></param>
        /// <param name="lastRelrid"></param>
        public static void Clear(string tid, int rowid, int colid, int relrid, string lastTid, int lastRowid, int lastColid, int lastRelrid)
        {
            string sql = "Delete from Stat_RptCompareTempCell where tid='{0}' and lastTid='{1}' and rowid='{2}' and lastRowid='{3}' and colid='{4}' and lastColid='{5}' and relrid='{6}' and lastRelrid='{7}'";
            // All eight values must match, so a point whose previous cell was replaced by a later
            // Set is removed only when the new previous values are passed. The ints are formatted
            // inside quotes; for example, rowid 5 becomes '5'.
            sql = String.Format(sql, Escape(tid), Escape(lastTid), rowid, lastRowid, colid, lastColid, relrid, lastRelrid);

            DataSource.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 描述：从 Stat_RptCompareTempCell 暂存默认形式比较点，删除一个点
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="rowid"></param>
        /// <param name="colid"></param>
        /// <param name="relrid"></param>
        /// <param name="lastTid"></param>
        /// <param name="lastRowid"></param>
        /// <param name="lastColid"></param>
        /// <param name="lastRelrid"></param>
        public static void Clear(string tid, string rowid, string colid, string relrid, string lastTid, string lastRowid, string lastColid, string lastRelrid)
        {
            Clear(tid, Convert.ToInt32(rowid), Convert.ToInt32(colid), Convert.ToInt32(relrid), lastTid, Convert.ToInt32(lastRowid), Convert.ToInt32(lastColid), Convert.ToInt32(lastRelrid));
        }
        /// <summary>
        /// 描述：清除 Stat_RptCompareTempCell 暂存默认形式比较点的所有点
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="lastTid"></param>
        public static void Clear(string tid, string lastTid)
        {
            // Removes every point recorded for this current/previous table pair, whatever the cell
            // positions.
            string sql = "Delete from Stat_RptCompareTempCell where tid='{0}' and lastTid='{1}'";
            sql = String.Format(sql, Escape(tid), Escape(lastTid));

            DataSource.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 描述：写入 Stat_RptCompareTempCell 暂存默认形式比较点
        /// </summary>
        /// <param name="c"></param>
        public static void InsertOrUpdate(Stat_RptCompareTempCell c)
        {
            Stat_RptCompareTempCellDAO DAO = new Stat_RptCompareTempCellDAO();
            // GetRecordID matches on tid, relation key, row and column only, so a current cell
            // holds a single point. Calling Set again for the same cell replaces its previous-cell
            // values rather than adding a second row.
            string RecordID = DAO.GetRecordID(c);

            // An empty string is the not-found result.
            if (RecordID == "")
                DAO.Save(c);
            else
                DAO.Update(c, RecordID);
        }
        /// <summary>
        /// 描述：写入 Stat_RptCompareTempCell 暂存默认形式比较点的时候的合法性检查
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="relrid"></param>
        /// <param name="rowid"></param>
        /// <param name="colid"></param>
        /// <param name="lastTid"></param>
        /// <param name="lastRelrid"></param>
        /// <param name="lastRowid"></param>
        /// <param name="lastColid"></param>
        /// <returns></returns>
        public static bool Check(string tid, string relrid, string rowid, string colid, string lastTid, string lastRelrid, string lastRowid, string lastColid)
        {
            bool flag = true;

            // Only an exact empty string fails; a null argument passes here and then reaches Set.
            // The parameter order here is tid, relrid, rowid, colid, which differs from Set's
            // order of tid, rowid, colid, relrid.
            if (tid == "" || rowid == "" || relrid == "" || colid == "" || lastTid == "" || lastRelrid == "" || lastRowid == "" || lastColid == "")
                flag = false;

            return flag;
        }
    }
}
