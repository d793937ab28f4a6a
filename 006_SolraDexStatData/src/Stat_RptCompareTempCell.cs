/*
 * Entity for one row of Stat_RptCompareTempCell. It pairs a current cell (Tid, RelRid, RowId,
 * ColId) with the previous cell it is compared against (the Last* members). Common.Set fills every
 * member, and Stat_RptCompareTempCellDAO either saves it or updates the row found for the same
 * current cell.
 */
using System;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// 该对象映射Stat_RptCompareTempCell表，方便存储默认模式下的可供比较的形式（relrid，本次，base形式）。
    /// </summary>
    public class Stat_RptCompareTempCell
    {
        private Guid tid;
        private int relRid;
        private int rowId;
        private int colId;

        private Guid lastTid;
        private int lastRelRid;
        private int lastRowId;
        private int lastColId;

        public Stat_RptCompareTempCell() { }
        /// <summary>
        /// Each instance starts with a new id, and InsertOrUpdate keeps it only when inserting.
        /// </summary>
        private Guid recordId = Guid.NewGuid();
        public Guid RecordId { get { return recordId; } set { recordId = value; } }
        public Guid Tid { get { return tid; } set { tid = value; } }
        public int RelRid { get { return relRid; } set { relRid = value; } }
        public int RowId { get { return rowId; } set { rowId = value; } }
        public int ColId { get { return colId; } set { colId = value; } }

        public Guid LastTid { get { return lastTid; } set { lastTid = value; } }
        public int LastRelRid { get { return lastRelRid; } set { lastRelRid = value; } }
        public int LastRowId { get { return lastRowId; } set { lastRowId = value; } }
        public int LastColId { get { return lastColId; } set { lastColId = value; } }
    }

}
