/*
 * Holds one field definition as a plain property bag. It carries the field's table and field
 * codes, caption, type, size, display width, integer flags, validation condition settings and
 * default values. s_FieldsDefineDao fills an instance from a joined s_FieldsDefine row and returns
 * it. Gets_InfsetDefine reaches the owning table's definition through TblCod, so TblCod must be
 * set before it is called.
 */
namespace SolraDex.GBXXGL.Data
{
    public class s_FieldsDefine
    {
        private string fldCod = "";
        private string dmGrp = "";
        private string tblCod = "";
        private string fldCpt = "";
        private string fldTyp = "";
        /// <summary>
        /// Integer members start at 0. s_FieldsDefineDao.Gets_FieldsDefine leaves them at 0 when
        /// the matching database column is null, because it skips the parse for an empty value.
        /// </summary>
        private int fieldLength;
        private string fieldDsc = "";
        private int displayWidth;
        /// <summary>
        /// Flags are stored as ints, not bools. The DAO converts a true bit column to 1 and a false
        /// one to 0 through Convert.ToInt32, and a null column leaves the flag at 0.
        /// </summary>
        private int isPrim;
        private int isHaveCode;
        private int isMust;
        private int isPass;
        /// <summary>
        /// s_FieldsDefineDao.Gets_FieldsDefine never sets these members: the condition fields,
        /// UseCnt, UserFnt, UserFntEnable, UserDefault, DefaultValue and DefaultCode. Objects built
        /// there keep the empty strings and zeros set here.
        /// </summary>
        private string cdtType = "";
        private string cdtVal1 = "";
        private string cdtVal2 = "";
        private string cdtErrInf = "";
        private int useCnt;
        private string userFnt = "";
        private int userFntEnable;
        private int editEnable;
        private int qryEnable;
        private int readOnly;
        private int userDefault;
        private string defaultValue = "";
        private string defaultCode = "";
        private int isCanDel;
        /// <summary>
        /// Unlike the other strings, tblCpt has no initializer and stays null until set. The DAO's
        /// base query exposes the owning table's tabledsc under the alias TblCpt, but
        /// Gets_FieldsDefine does not copy it into this property.
        /// </summary>
        private string tblCpt;

        public s_FieldsDefine()
        {

        }

        public string FldCod
        {
            get { return fldCod; }
            set { fldCod = value; }
        }

        public string DmGrp
        {
            get { return dmGrp; }
            set { dmGrp = value; }
        }

        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }

        public string FldCpt
        {
            get { return fldCpt; }
            set { fldCpt = value; }
        }

        public string FldTyp
        {
            get { return fldTyp; }
            set { fldTyp = value; }
        }

        public int FieldLength
        {
            get { return fieldLength; }
            set { fieldLength = value; }
        }

        public string FieldDsc
        {
            get { return fieldDsc; }
            set { fieldDsc = value; }
        }

        public int DisplayWidth
        {
            get { return displayWidth; }
            set { displayWidth = value; }
        }

        public int IsPrim
        {
            get { return isPrim; }
            set { isPrim = value; }
        }

        public int IsHaveCode
        {
            get { return isHaveCode; }
            set { isHaveCode = value; }
        }

        public int IsMust
        {
            get { return isMust; }
            set { isMust = value; }
        }

        public int IsPass
        {
            get { return isPass; }
            set { isPass = value; }
        }

        public string CdtType
        {
            get { return cdtType; }
            set { cdtType = value; }
        }

        public string CdtVal1
        {
            get { return cdtVal1; }
            set { cdtVal1 = value; }
        }

        public string CdtVal2
        {
            get { return cdtVal2; }
            set { cdtVal2 = value; }
        }

        public string CdtErrInf
        {
            get { return cdtErrInf; }
            set { cdtErrInf = value; }
        }

        public int UseCnt
        {
            get { return useCnt; }
            set { useCnt = value; }
        }

        public string UserFnt
        {
            get { return userFnt; }
            set { userFnt = value; }
        }

        public int UserFntEnable
        {
            get { return userFntEnable; }
            set { userFntEnable = value; }
        }

        public int EditEnable
        {
            get { return editEnable; }
            set { editEnable = value; }
        }

        public int QryEnable
        {
            get { return qryEnable; }
            set { qryEnable = value; }
        }

        public int ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public int UserDefault
        {
            get { return userDefault; }
            set { userDefault = value; }
        }

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public string DefaultCode
        {
            get { return defaultCode; }
            set { defaultCode = value; }
        }

        public int IsCanDel
        {
            get { return isCanDel; }
            set { isCanDel = value; }
        }

        public string TblCpt
        {
            set { tblCpt = value; }
            get { return tblCpt; }
        }
        /// <summary>
        /// Creates a new s_InfsetDefineDAO on every call and looks up by the current TblCod.
        /// Nothing is cached on this object, so each call runs a fresh lookup.
        /// </summary>
        public s_InfsetDefine Gets_InfsetDefine()
        {
            s_InfsetDefineDAO defineDao = new s_InfsetDefineDAO();
            return defineDao.Gets_InfsetDefine(this.TblCod);
        }
    }
}
