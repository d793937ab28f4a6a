/*
 * Entity for a condition definition tied to one report cell. CONDITIONID is its key, and TID,
 * RELRID, ROWID and COLID place it the same way Daily_RptCellSql does. PORDER is an integer
 * position, and the remaining strings and integer flags carry the condition text and options.
 * Every member is a plain get/set with no validation.
 */
using System;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Daily_RptRCDfn 的摘要说明。
    /// </summary>
    public class Daily_RptRCDfn
    {
        #region 声明

        /// <summary>
        /// Guid.Empty until assigned; unlike Daily_RptGroups.Gid, no key is generated on
        /// construction.
        /// </summary>
        private Guid _conditionid;
        private Guid _tid;
        /// <summary>
        /// The cell coordinates and PORDER are ints and start at 0.
        /// </summary>
        private int _relrid;
        private int _rowid;
        private int _colid;
        private int _porder;
        /// <summary>
        /// String fields have no initializer, so they are null until set, unlike the empty-string
        /// defaults in Daily_RptGroups.
        /// </summary>
        private string _tblcod;
        private string _tblcpt;
        private string _fldcod;
        private string _fldcpt;
        private string _cdtstr;
        private string _cdtdesc;
        /// <summary>
        /// LOGIC and BRACKETS are held as free text; nothing here restricts their values.
        /// </summary>
        private string _logic;
        private string _brackets;
        private string _sqldesc;
        /// <summary>
        /// SQLTYP is an int with default 0.
        /// </summary>
        private int _sqltyp;
        private string _fldtjfnt;
        private string _fldtjfntdsc;
        /// <summary>
        /// ISSQL, ISCROSSAREA and ISPARAM are stored as ints rather than bool, and they start at 0.
        /// </summary>
        private int _issql;
        private int _iscrossarea;
        private int _isparam;
        #endregion

        #region  属性

        /// <summary>
        /// Sets nothing; all fields keep their language defaults.
        /// </summary>
        public Daily_RptRCDfn()
        { }

        public Guid CONDITIONID
        {
            get { return _conditionid; }
            set { _conditionid = value; }
        }
        public Guid TID
        {
            get { return _tid; }
            set { _tid = value; }
        }
        public int RELRID
        {
            get { return _relrid; }
            set { _relrid = value; }
        }
        public int ROWID
        {
            get { return _rowid; }
            set { _rowid = value; }
        }
        public int COLID
        {
            get { return _colid; }
            set { _colid = value; }
        }
        public int PORDER
        {
            get { return _porder; }
            set { _porder = value; }
        }
        public string TBLCOD
        {
            get { return _tblcod; }
            set { _tblcod = value; }
        }
        public string TBLCPT
        {
            get { return _tblcpt; }
            set { _tblcpt = value; }
        }
        public string FLDCOD
        {
            get { return _fldcod; }
            set { _fldcod = value; }
        }
        public string FLDCPT
        {
            get { return _fldcpt; }
            set { _fldcpt = value; }
        }
        public string CDTSTR
        {
            get { return _cdtstr; }
            set { _cdtstr = value; }
        }
        public string CDTDESC
        {
            get { return _cdtdesc; }
            set { _cdtdesc = value; }
        }
        public string LOGIC
        {
            get { return _logic; }
            set { _logic = value; }
        }
        public string BRACKETS
        {
            get { return _brackets; }
            set { _brackets = value; }
        }
        public string SQLDESC
        {
            get { return _sqldesc; }
            set { _sqldesc = value; }
        }
        public int SQLTYP
        {
            get { return _sqltyp; }
            set { _sqltyp = value; }
        }
        public string FLDTJFNT
        {
            get { return _fldtjfnt; }
            set { _fldtjfnt = value; }
        }
        public string FLDTJFNTDSC
        {
            get { return _fldtjfntdsc; }
            set { _fldtjfntdsc = value; }
        }
        public int ISSQL
        {
            get { return _issql; }
            set { _issql = value; }
        }
        public int ISCROSSAREA
        {
            get { return _iscrossarea; }
            set { _iscrossarea = value; }
        }
        public int ISPARAM
        {
            get { return _isparam; }
            set { _isparam = value; }
        }
        #endregion
    }

}
