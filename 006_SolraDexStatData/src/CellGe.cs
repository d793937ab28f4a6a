/*
 * Holds one cell reference as sheet, row and column numbers together with its text value and a
 * description. The class only stores what callers set, so the numbers start at 0 and the strings
 * at null.
 */
namespace SolraDex.Stat.Data
{
    public class CellGe
    {
        private int aCol;

        private int aRow;

        private int aSheet;

        private string theValue;

        private string description;

        public CellGe()
        {
        }

        public int ACol
        {
            get { return aCol; }
            set { aCol = value; }
        }


        public int ARow
        {
            get { return aRow; }
            set { aRow = value; }
        }


        public int ASheet
        {
            get { return aSheet; }
            set { aSheet = value; }
        }


        public string TheValue
        {
            get { return theValue; }
            set { theValue = value; }
        }


        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
