/*
 * Pairs a table name (Tbl) with a whole number (Col). The constructor starts them at "" and 0.
 */
namespace SolraDex.Report.Data
{
    public class out_clsTbl
    {
        #region "定义private变量"
        private string mstrTbl;
        private int minCol;
        #endregion

        #region "Class construction/termination"
        public out_clsTbl()
        {
            mstrTbl = "";
            minCol = 0;
        }
        #endregion

        #region "Public Property"
        public string Tbl
        {
            get { return mstrTbl; }
            set { mstrTbl = value; }
        }
        /// <summary>
        /// Col reads and writes the field minCol; only the names differ.
        /// </summary>
        public int Col
        {
            get { return minCol; }
            set { minCol = value; }
        }
        #endregion

    }
}
