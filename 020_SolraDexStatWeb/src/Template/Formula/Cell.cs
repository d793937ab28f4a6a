/*
 * Cell holds one target position in a table, given by tID, areaID and row and column ids, together
 * with the formula that computes its value. FormulaCalculate.GenCell and FormulaReplace.GenCells
 * create cells. GetData evaluates the formula on demand against a DataTable whose rows carry
 * RowID, ColID and Val columns.
 */
using System.Data;
namespace SolraDex.Stat.Web.Template.Formula
{
    /// <summary>
    /// 表格中每个单元格保存的数据。
    /// </summary>
    public class Cell
    {
        private string tID;
        private string areaID;
        private string rowID;
        private string colID;
        private string calculateFormula;
        /// <summary>
        /// Passed through to Parser.Parse, where true makes a unit holding an operator look up each
        /// listed index separately and then combine the values.
        /// </summary>
        private bool hasReplaceFormula;
        public Cell(string tID, string areaID, string rowID, string colID, string calculateFormula, bool hasReplaceFormula)
        {
            this.tID = tID;
            this.areaID = areaID;
            this.rowID = rowID;
            this.colID = colID;
            this.calculateFormula = calculateFormula;
            this.hasReplaceFormula = hasReplaceFormula;
        }
        /// <summary>
        /// A new Parser, with its own rule tables, is built on every call, so no state carries over
        /// between evaluations.
        /// </summary>
        public object GetData(DataTable dtDataAll)
        {
            Parser p = new Parser();
            return p.Parse(dtDataAll, calculateFormula, hasReplaceFormula);
        }
        public string TID
        {
            get
            {
                return tID;
            }
        }
        public string AreaID
        {
            get
            {
                return areaID;
            }
        }
        public string RowID
        {
            get
            {
                return rowID;
            }
        }
        public string ColID
        {
            get
            {
                return colID;
            }
        }
        public string CalculateFormula
        {
            get
            {
                return calculateFormula;
            }
        }
    }
}
