/*
 * Carries one s_FieldsDefine field definition: table and field codes, caption, type, code group,
 * length and display width, validation settings, flags for key, required, password, read-only,
 * query and edit use, default value and code, help text and order. Every property only reads or
 * writes its backing field, with no checks, so any value is accepted. s_FieldsDefineDao builds
 * these objects from query rows and also loads them by table code through NHibernate.
 */
using System;
using NHibernate;
using log4net;

namespace SolraDex.Query.Data
{
    public class s_FieldsDefine
    {
        #region
        /// <summary>
        /// Each instance starts with a fresh random Guid. s_FieldsDefineDao.Gets_FieldsDefine never
        /// copies the stored ID, so objects built there carry this new value and not the row's ID.
        /// </summary>
        private Guid iD = Guid.NewGuid();
        /// <summary>
        /// String fields start empty rather than null, so text that is never set reads as "".
        /// </summary>
        private string tblCod = "";
        private string fldCod = "";
        private string dmGrp = "";
        private string fldCpt = "";
        private string fldTyp = "";
        private string fieldDsc = "";
        /// <summary>
        /// The Cdt values, user font settings, UserDefault, DefaultValue, DefaultCode and HelpInfo
        /// are not read by Gets_FieldsDefine, so objects built there always keep these initial
        /// values.
        /// </summary>
        private string cdtType = "";
        private string cdtVal1 = "";
        private string cdtVal2 = "";
        private string cdtErrInf = "";
        /// <summary>
        /// Length and width start at 0. Gets_FieldsDefine assigns them only when the column text is
        /// non-empty, so a null column leaves 0.
        /// </summary>
        private int fieldLength = 0;
        private int displayWidth = 0;
        /// <summary>
        /// Boolean flags start false. The DAO sets them with Convert.ToBoolean on the column text,
        /// so they change only when that text reads as True or False.
        /// </summary>
        private bool isPrim = false;
        private bool isHaveCode = false;
        /// <summary>
        /// IsMust and IsPass are ints, unlike the neighbouring bool flags. The DAO fills them with
        /// int.Parse, so their columns must hold numeric text, and a null column leaves 0.
        /// </summary>
        private int isMust = 0;
        private int isPass = 0;
        private bool useCnt = false;
        private string userFnt = "";
        private bool userFntEnable = false;
        private bool editEnable = false;
        private bool qryEnable = false;
        /// <summary>
        /// ReadOnly is also an int. The DAO passes the column through Convert.ToInt32, which turns
        /// a true bit value into 1 and a false one into 0.
        /// </summary>
        private int readOnly = 0;
        private bool userDefault = false;
        private string defaultValue = "";
        private string defaultCode = "";
        private bool isCanDel = false;
        private string helpInfo = "";
        /// <summary>
        /// fdorder has no initializer and starts at 0; Gets_FieldsDefine never sets it, so objects
        /// built there always report 0.
        /// </summary>
        private int fdorder;
        #endregion
        public Guid ID
        {
            set { iD = value; }
            get { return iD; }
        }

        /// <summary>
        /// TblCod
        /// </summary>
        public string TblCod
        {
            set { tblCod = value; }
            get { return tblCod; }
        }

        /// <summary>
        /// FldCod
        /// </summary>
        public string FldCod
        {
            set { fldCod = value; }
            get { return fldCod; }
        }
        /// <summary>
        /// DmGrp
        /// </summary>
        public string DmGrp
        {
            set { dmGrp = value; }
            get { return dmGrp; }
        }
        /// <summary>
        /// FldCpt
        /// </summary>
        public string FldCpt
        {
            set { fldCpt = value; }
            get { return fldCpt; }
        }
        /// <summary>
        /// FldTyp
        /// </summary>
        public string FldTyp
        {
            set { fldTyp = value; }
            get { return fldTyp; }
        }
        /// <summary>
        /// FieldLength
        /// </summary>
        public int FieldLength
        {
            set { fieldLength = value; }
            get { return fieldLength; }
        }
        /// <summary>
        /// FieldDsc
        /// </summary>
        public string FieldDsc
        {
            set { fieldDsc = value; }
            get { return fieldDsc; }
        }
        /// <summary>
        /// DisplayWidth
        /// </summary>
        public int DisplayWidth
        {
            set { displayWidth = value; }
            get { return displayWidth; }
        }
        /// <summary>
        /// IsPrim
        /// </summary>
        public bool IsPrim
        {
            set { isPrim = value; }
            get { return isPrim; }
        }
        /// <summary>
        /// IsHaveCode
        /// </summary>
        public bool IsHaveCode
        {
            set { isHaveCode = value; }
            get { return isHaveCode; }
        }

        /// <summary>
        /// IsMust
        /// </summary>
        public int IsMust
        {
            set { isMust = value; }
            get { return isMust; }
        }

        /// <summary>
        /// IsPass
        /// </summary>
        public int IsPass
        {
            set { isPass = value; }
            get { return isPass; }
        }

        /// <summary>
        /// CdtType
        /// </summary>
        public string CdtType
        {
            set { cdtType = value; }
            get { return cdtType; }
        }

        /// <summary>
        /// CdtVal1
        /// </summary>
        public string CdtVal1
        {
            set { cdtVal1 = value; }
            get { return cdtVal1; }
        }

        /// <summary>
        /// CdtVal2
        /// </summary>
        public string CdtVal2
        {
            set { cdtVal2 = value; }
            get { return cdtVal2; }
        }

        /// <summary>
        /// CdtErrInf
        /// </summary>
        public string CdtErrInf
        {
            set { cdtErrInf = value; }
            get { return cdtErrInf; }
        }

        /// <summary>
        /// UseCnt
        /// </summary>
        public bool UseCnt
        {
            set { useCnt = value; }
            get { return useCnt; }
        }

        /// <summary>
        /// UserFnt
        /// </summary>
        public string UserFnt
        {
            set { userFnt = value; }
            get { return userFnt; }
        }

        /// <summary>
        /// UserFntEnable
        /// </summary>
        public bool UserFntEnable
        {
            set { userFntEnable = value; }
            get { return userFntEnable; }
        }

        /// <summary>
        /// EditEnable
        /// </summary>
        public bool EditEnable
        {
            set { editEnable = value; }
            get { return editEnable; }
        }

        /// <summary>
        /// QryEnable
        /// </summary>
        public bool QryEnable
        {
            set { qryEnable = value; }
            get { return qryEnable; }
        }

        /// <summary>
        /// ReadOnly
        /// </summary>
        public int ReadOnly
        {
            set { readOnly = value; }
            get { return readOnly; }
        }

        /// <summary>
        /// UserDefault
        /// </summary>
        public bool UserDefault
        {
            set { userDefault = value; }
            get { return userDefault; }
        }

        /// <summary>
        /// DefaultValue
        /// </summary>
        public string DefaultValue
        {
            set { defaultValue = value; }
            get { return defaultValue; }
        }

        /// <summary>
        /// DefaultCode
        /// </summary>
        public string DefaultCode
        {
            set { defaultCode = value; }
            get { return defaultCode; }
        }
        /// <summary>
        /// IsCanDel
        /// </summary>
        public bool IsCanDel
        {
            get { return isCanDel; }
            set { isCanDel = value; }
        }
        /// <summary>
        /// HelpInfo
        /// </summary>
        public string HelpInfo
        {
            get
            {
                return this.helpInfo;
            }
            set
            {
                this.helpInfo = value;
            }
        }
        /// <summary>
        /// 字段顺序
        /// </summary>
        public int Fdorder
        {
            get
            {
                return this.fdorder;
            }
            set
            {
                this.fdorder = value;
            }
        }
    }
}
