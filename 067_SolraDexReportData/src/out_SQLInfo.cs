/*
 * Holds the settings for one tabular output: the query text, the where and order fragments, a
 * custom condition, the column count, widths, names and placement, and the page layout. The class
 * only stores and returns these values. It builds nothing, validates nothing and never combines
 * them.
 */
namespace SolraDex.Report.Data
{
    public class out_SQLInfo
    {
        #region "Public Property"
        private string strsql;
        private int outputColumns;
        private string columnsWidth;
        private string columnsName;
        private string columnsPlace;
        private string customCondition;

        #region "输出页面设置"
        //左边距
        private double leftMargin;
        //上边距
        private double topMargin;
        //页头边距
        private double headerMargin;
        //是否横排
        private int orientation;  
        //输出纸张大小 1:A4;2:B4;3:B5
        private int paperSize;
        #endregion


        /// <summary>
        /// These fragments are kept apart from strsql, and nothing here joins them to it.
        /// </summary>
        private string wheresql;
        private string orderSql;
        #endregion

        #region "Class construction/termination"
        /// <summary>
        /// Only strsql and outputColumns are set here. The other string fields start as null and
        /// the numeric ones as 0, so code that checks these properties against "" must also allow
        /// for null.
        /// </summary>
        public out_SQLInfo()
        {
            strsql = "";
            outputColumns = 0;
        }
        #endregion

        #region "Public Property"
        /// <summary>
        /// 查询语句
        /// </summary>
        public string strSQL
        {
            get { return strsql; }
            set { strsql = value; }
        }

        /// <summary>
        /// 输出列数
        /// </summary>
        public int OutputColumns
        {
            get { return outputColumns; }
            set { outputColumns = value; }
        }

        /// <summary>
        /// 输出列宽度
        /// </summary>
        public string ColumnsWidth
        {
            get { return columnsWidth; }
            set { columnsWidth = value; }
        }

        /// <summary>
        /// 输出列名
        /// </summary>
        public string ColumnsName
        {
            get { return columnsName; }
            set { columnsName = value; }
        }

        /// <summary>
        /// 输出列位置
        /// </summary>
        public string ColumnsPlace
        {
            get { return columnsPlace; }
            set { columnsPlace = value; }
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        public string WhereSql
        {
            get { return wheresql; }
            set { wheresql = value; }
        }

        /// <summary>
        /// 自定义条件
        /// </summary>
        public string CustomCondition
        {
            get { return customCondition; }
            set { customCondition = value; }
        }

        /// <summary>
        /// 左边距
        /// </summary>
        public double LeftMargin
        {
            get { return leftMargin; }
            set { leftMargin = value; }
        }
        /// <summary>
        /// 上边距
        /// </summary>
        public double TopMargin
        {
            get { return topMargin; }
            set { topMargin = value; }
        }
        /// <summary>
        /// 页头边距
        /// </summary>
        public double HeaderMargin
        {
            get { return headerMargin; }
            set { headerMargin = value; }
        }
        /// <summary>
        /// 是否横排
        /// </summary>
        public int Orientation
        {
            // Orientation is stored as an int rather than a flag, and any value is accepted as
            // given.
            get { return orientation; }
            set { orientation = value; }
        }
        /// <summary>
        /// 输出纸张大小
        /// </summary>
        public int PaperSize
        {
            // No range check is made, so codes outside the ones listed at the field are stored
            // unchanged.
            get { return paperSize; }
            set { paperSize = value; }
        }
        /// <summary>
        /// 排序
        /// </summary>
        public string OrderSql
        {
            get { return orderSql; }
            set { orderSql = value; }
        }
        #endregion


    }
}
