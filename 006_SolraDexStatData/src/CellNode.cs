/*
 * Describes one report cell by its row, column and relation key, plus the table, catalog, unit and
 * group ids it belongs to. It also carries the numeric result computed for the cell in Val and
 * v_Type. The string constructors parse the row, the column and optionally the relation key with
 * Convert.ToInt32; nothing else is computed or checked.
 */
using System;

namespace SolraDex.Stat.Data
{
    /// 单元格节点对象CellNode
    /// <summary>
    /// 单元格节点对象，存储单元格的唯一标识信息，以及在此基础上的单元格计算结果信息
    /// 
    /// </summary>
    public class CellNode
    {
        private int m_Col;
        private int m_Row;
        private int m_Relrid;
        private double m_Val;
        private int m_v_Type;

        private string m_Tid;
        private string m_Cid;
        private string m_Uid;
        private string m_Gid;

        public CellNode()
        { }

        /// <summary>
        /// Arguments come row first, then column. A null string becomes 0, while a non-numeric one
        /// such as "A1" throws FormatException.
        /// </summary>
        public CellNode(string row, string col)
        {
            Col = Convert.ToInt32(col);
            Row = Convert.ToInt32(row);
        }
        public CellNode(string row, string col, string tid)
        {
            Col = Convert.ToInt32(col);
            Row = Convert.ToInt32(row);
            Tid = tid;
        }

        /// <summary>
        /// The fourth string is parsed into Relrid the same way, so "12" yields 12.
        /// </summary>
        public CellNode(string row, string col, string tid, string relried)
        {
            Col = Convert.ToInt32(col);
            Row = Convert.ToInt32(row);
            Tid = tid;
            Relrid = Convert.ToInt32(relried);
        }

        /// 列
        public int Col
        {
            get { return m_Col; }
            set { m_Col = value; }
        }
        /// 行
        public int Row
        {
            get { return m_Row; }
            set { m_Row = value; }
        }
        /// 关系式关键字
        public int Relrid
        {
            get { return m_Relrid; }
            set { m_Relrid = value; }
        }

        /// <summary>
        /// Stays 0 until a calculation assigns it.
        /// </summary>
        public double Val
        {
            get { return m_Val; }
            set { m_Val = value; }
        }


        public int v_Type
        {
            get { return m_v_Type; }
            set { m_v_Type = value; }
        }


        public string Tid
        {
            get { return m_Tid; }
            set { m_Tid = value; }
        }


        public string Cid
        {
            get { return m_Cid; }
            set { m_Cid = value; }
        }

        public string Uid
        {
            get { return m_Uid; }
            set { m_Uid = value; }
        }

        public string Gid
        {
            get { return m_Gid; }
            set { m_Gid = value; }
        }
    }



}
