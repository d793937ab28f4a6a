/*
 * Holds the settings and running state passed to an import page: id lists and their rule strings,
 * per-batch limits, a folder path, messages, flags and a log. Every property reads and writes its
 * own backing field with no checks or side effects, so any rule on the values lies with the code
 * that sets and reads them.
 */
using System;

using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 导入对象类      主要作为向导入页面的一个参数信息对象
    /// </summary>
    public class ImportObject
    {
        /// <summary>
        /// Fields without an initializer start as null or zero; only the two batch limits,
        /// OrganForPerson, the log, the two flags, LogZipPath and CanDoImport get explicit starting
        /// values.
        /// </summary>
        private int _systemid;
        private string _d01_ids;
        private string _a01_ids_Rule;
        private string _b01_ids_Rule;
        private string d01_ids_Rule;
        private string _a_ids;
        private string _b_ids;
        private string _d_ids;
        private string _b01_ids;
        private string _a01_ids;

        //单次导入人员的最大个数
        private int _personcount = 10;
        //单次导入单位的最大个数
        private int _orgcount = 1;

        private string _forlderPath;
        private string _alertMessage;
        private string _organForPerson = "";

        private int _index;
        /// <summary>
        /// Each instance creates its own WriteLog, so two ImportObject values share a log only when
        /// one is assigned through Log.
        /// </summary>
        private WriteLog _log = new WriteLog();

        private bool _flagSuccess = false;
        private bool _flagEnd = false;
        private string _logZipPath = "";

        private string _havegk;
        private string _haveglcs;
        private string _havegbsf;
        private string _a12_A1237;

        /// <summary>
        /// 单次导入人员的最大个数
        /// </summary>
        public int PersonCountPerTran
        {
            // Defaults to 10; the setter stores zero or negative values unchanged.
            get { return _personcount; }
            set { _personcount = value; }
        }
        /// <summary>
        /// 单次导入单位的最大个数
        /// </summary>
        public int OrganCountPerTran
        {
            // Defaults to 1 and, like the person limit, is stored without validation.
            get { return _orgcount; }
            set { _orgcount = value; }
        }

        #region 属性定义
        public int Systemid
        {
            get { return _systemid; }
            set { _systemid = value; }
        }

        /// <summary>
        /// The plain id lists and their _Rule counterparts are separate fields, so setting one
        /// never updates the other.
        /// </summary>
        public string D01_ids
        {
            get { return _d01_ids; }
            set { _d01_ids = value; }
        }

        public string A01_ids_Rule
        {
            get { return _a01_ids_Rule; }
            set { _a01_ids_Rule = value; }
        }
        public string B01_ids_Rule
        {
            get { return _b01_ids_Rule; }
            set { _b01_ids_Rule = value; }
        }

        public string D01_ids_Rule
        {
            get { return d01_ids_Rule; }
            set { d01_ids_Rule = value; }
        }

        public string A_ids
        {
            get { return _a_ids; }
            set { _a_ids = value; }
        }

        public string B_ids
        {
            get { return _b_ids; }
            set { _b_ids = value; }
        }
        public string D_ids
        {
            get { return _d_ids; }
            set { _d_ids = value; }
        }

        public string B01_ids
        {
            get { return _b01_ids; }
            set { _b01_ids = value; }
        }
        public string A01_ids
        {
            get { return _a01_ids; }
            set { _a01_ids = value; }
        }
        public string ForlderPath
        {
            get { return _forlderPath; }
            set { _forlderPath = value; }
        }
        public string AlertMessage
        {
            get { return _alertMessage; }
            set { _alertMessage = value; }
        }
        /// <summary>
        /// Starts as an empty string rather than null, so callers can concatenate or compare it
        /// before it is ever set.
        /// </summary>
        public string OrganForPerson
        {
            get { return _organForPerson; }
            set { _organForPerson = value; }
        }
        /// <summary>
        /// A plain integer starting at 0; nothing here bounds it against the length of any id list.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        public WriteLog Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// Both flags start false and change only through their setters.
        /// </summary>
        public bool FLAGSuccess
        {
            get { return _flagSuccess; }
            set { _flagSuccess = value; }
        }

        public bool FLAGEnd
        {
            get { return _flagEnd; }
            set { _flagEnd = value; }
        }

        /// <summary>
        /// Starts empty, unlike ForlderPath and AlertMessage, which start null.
        /// </summary>
        public string LogZipPath
        {
            get { return _logZipPath; }
            set { _logZipPath = value; }
        }

        /// <summary>
        /// These four strings start null and are stored exactly as set.
        /// </summary>
        public string Havegk
        {
            get { return _havegk; }
            set { _havegk = value; }
        }
        public string Haveglcs
        {
            get { return _haveglcs; }
            set { _haveglcs = value; }
        }
        public string Havegbsf
        {
            get { return _havegbsf; }
            set { _havegbsf = value; }
        }
        public string A12_A1237
        {
            get { return _a12_A1237; }
            set { _a12_A1237 = value; }
        }

        /// <summary>
        /// The only boolean here that starts true; it stays true until a caller sets it false.
        /// </summary>
        private bool _canDoImport = true;
        public bool CanDoImport
        {
            get { return _canDoImport; }
            set { _canDoImport = value; }
        }
        #endregion
    }

}
