/*
 * Holds the formatting settings for one output field as plain strings. One set is for the field
 * itself: description, name, table, function, system code, display and format. A SubGrp set holds
 * the matching values for its subgroup, along with the Tbl99 and TblA0226 entries. The class only
 * stores the values and checks nothing.
 */
namespace SolraDex.Report.Data
{
    /// <summary>
    /// 格式定义
    /// </summary>
    public class out_clsMcStyle
    {
        #region "定义Private变量"
        /// <summary>
        /// Every setting is a string, including ones that might look numeric or boolean. Callers
        /// must interpret the text themselves.
        /// </summary>
        private string mstrSubGrpDescTitle;
        private string mstrFldDesc;
        private string mstrFld;
        private string mstrSubGrpFunc;
        private string mstrTblFunc;
        private string mstrTbl;
        private string mstrSysCode;
        private string mstrFldFormat;
        private string mstrTbl99;
        private string mstrTblA0226;
        private string mstrFldDisp;
        private string mstrSubGrpFldDesc;
        private string mstrSubGrpFld;
        private string mstrSubGrpTbl;
        private string mstrSubGrpSysCode;
        #endregion

        #region "Class construction/termination"
        /// <summary>
        /// Every field starts as "", so a property never returns null unless a caller assigns null
        /// to it.
        /// </summary>
        public out_clsMcStyle()
        {
            mstrSubGrpDescTitle = "";
            mstrFldDesc = "";
            mstrFld = "";
            mstrSubGrpFunc = "";
            mstrTblFunc = "";
            mstrTbl = "";
            mstrSysCode = "";
            mstrFldFormat = "";
            mstrTbl99 = "";
            mstrTblA0226 = "";
            mstrFldDisp = "";
            mstrSubGrpFldDesc = "";
            mstrSubGrpFld = "";
            mstrSubGrpTbl = "";
            mstrSubGrpSysCode = "";
        }
        #endregion

        #region "Public Property"

        /// <summary>
        /// All the properties are direct pass-throughs. A value set is returned exactly as given,
        /// with no trimming or checking.
        /// </summary>
        public string SubGrpDescTitle
        {
            get { return mstrSubGrpDescTitle; }
            set { mstrSubGrpDescTitle = value; }
        }
        public string FldDesc
        {
            get { return mstrFldDesc; }
            set { mstrFldDesc = value; }
        }
        public string Fld
        {
            get { return mstrFld; }
            set { mstrFld = value; }
        }
        public string SubGrpFunc
        {
            get { return mstrSubGrpFunc; }
            set { mstrSubGrpFunc = value; }
        }
        public string TblFunc
        {
            get { return mstrTblFunc; }
            set { mstrTblFunc = value; }
        }
        public string Tbl
        {
            get { return mstrTbl; }
            set { mstrTbl = value; }
        }
        public string SysCode
        {
            get { return mstrSysCode; }
            set { mstrSysCode = value; }
        }
        public string FldFormat
        {
            get { return mstrFldFormat; }
            set { mstrFldFormat = value; }
        }
        public string Tbl99
        {
            get { return mstrTbl99; }
            set { mstrTbl99 = value; }
        }
        public string TblA0226
        {
            get { return mstrTblA0226; }
            set { mstrTblA0226 = value; }
        }
        public string FldDisp
        {
            get { return mstrFldDisp; }
            set { mstrFldDisp = value; }
        }
        public string SubGrpFldDesc
        {
            get { return mstrSubGrpFldDesc; }
            set { mstrSubGrpFldDesc = value; }
        }
        public string SubGrpFld
        {
            get { return mstrSubGrpFld; }
            set { mstrSubGrpFld = value; }
        }
        public string SubGrpTbl
        {
            get { return mstrSubGrpTbl; }
            set { mstrSubGrpTbl = value; }
        }
        public string SubGrpSysCode
        {
            get { return mstrSubGrpSysCode; }
            set { mstrSubGrpSysCode = value; }
        }
        #endregion
    }
}
