/*
 * Serializable record for one field definition, holding code, caption, description and type
 * strings, a length, width and order, default values, condition values with an error text, help
 * text, group, table and system codes, an ID and a set of bool and byte flags. Properties only
 * read and write fields. s_InfsetDefine.Children creates these from query rows but sets only
 * FldCod, FieldDsc and Systemid, so every other property keeps its default on those objects.
 */
using System;

namespace SolraDex.User.Data
{
    /// <summary>
    /// s_FieldsDefine Data Model.
    /// </summary>
    [Serializable]
    public class s_FieldsDefine
    {
        #region Field

        /// <summary>
        /// Starts null like every string field here; Systemid is a string here and in
        /// s_InfsetDefine, which copies its own value in when building children, while
        /// s_Function_Group uses an int SystemId.
        /// </summary>
        private string _Systemid;
        private string _HelpInfo;
        private string _DefaultCode;
        /// <summary>
        /// DisplayWidth and fdorder are ints defaulting to 0, so definitions with no fdorder set
        /// all tie at 0.
        /// </summary>
        private int _DisplayWidth;
        /// <summary>
        /// EditEnable and the other bool flags default to false, so a new definition reports every
        /// one of them as off.
        /// </summary>
        private bool _EditEnable;
        /// <summary>
        /// ReadOnly, IsMust and IsPass are bytes, not bools like EditEnable, so each can hold 0 to
        /// 255 and a test for "set" must not assume only 0 or 1.
        /// </summary>
        private byte _ReadOnly;
        /// <summary>
        /// CdtVal1, CdtVal2, CdtType and CdtErrInf are plain strings; nothing in this class parses
        /// or compares them.
        /// </summary>
        private string _CdtVal2;
        /// <summary>
        /// IsCanDel is a bool here but an int in s_GroupDefine, so values copied between them need
        /// converting.
        /// </summary>
        private bool _IsCanDel;
        private string _CdtErrInf;
        private string _CdtVal1;
        private bool _UseCnt;
        private bool _UserFntEnable;
        /// <summary>
        /// UserFntEnable and UserFnt, like UserDefault and DefaultValue, are stored independently:
        /// clearing the flag leaves the paired string as it was.
        /// </summary>
        private string _UserFnt;
        private bool _IsHaveCode;
        /// <summary>
        /// FieldDsc is filled by s_InfsetDefine.Children from the FieldDsc column with ToString(),
        /// so a NULL there arrives as "".
        /// </summary>
        private string _FieldDsc;
        private byte _IsMust;
        private bool _IsPrim;
        /// <summary>
        /// FldCod is the other value s_InfsetDefine.Children fills, also via ToString(), so a NULL
        /// code becomes "" rather than null.
        /// </summary>
        private string _FldCod;
        /// <summary>
        /// ID has no initializer, unlike BJ108's generated id, so it stays Guid.Empty until
        /// assigned.
        /// </summary>
        private Guid _ID;
        private byte _IsPass;
        private string _DmGrp;
        private string _CdtType;
        /// <summary>
        /// TblCod is not set by s_InfsetDefine.Children even though that parent queries by its own
        /// TblCod, so children built there read null here.
        /// </summary>
        private string _TblCod;
        private string _FldCpt;
        private bool _QryEnable;
        /// <summary>
        /// FieldLength is a short, so it holds at most 32767; an unchecked cast from int wraps,
        /// e.g. (short)40000 gives -25536.
        /// </summary>
        private short _FieldLength;
        private bool _UserDefault;
        private string _DefaultValue;
        /// <summary>
        /// FldTyp is a string, not checked against FieldLength or any type list in this class.
        /// </summary>
        private string _FldTyp;
        /// <summary>
        /// Backs the lowercase fdorder property; DataSource.ParseDataTable2IList looks columns up
        /// by property name, so it would need a column matching fdorder.
        /// </summary>
        private int _fdorder;

        #endregion

        #region Property

        /// <summary>
        /// Systemid
        /// </summary>
        public string Systemid
        {
            get
            {
                return _Systemid;
            }
            set
            {
                _Systemid = value;
            }
        }

        /// <summary>
        /// HelpInfo
        /// </summary>
        public string HelpInfo
        {
            get
            {
                return _HelpInfo;
            }
            set
            {
                _HelpInfo = value;
            }
        }

        /// <summary>
        /// DefaultCode
        /// </summary>
        public string DefaultCode
        {
            get
            {
                return _DefaultCode;
            }
            set
            {
                _DefaultCode = value;
            }
        }

        /// <summary>
        /// DisplayWidth
        /// </summary>
        public int DisplayWidth
        {
            get
            {
                return _DisplayWidth;
            }
            set
            {
                _DisplayWidth = value;
            }
        }

        /// <summary>
        /// EditEnable
        /// </summary>
        public bool EditEnable
        {
            get
            {
                return _EditEnable;
            }
            set
            {
                _EditEnable = value;
            }
        }

        /// <summary>
        /// ReadOnly
        /// </summary>
        public byte ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
            }
        }

        /// <summary>
        /// CdtVal2
        /// </summary>
        public string CdtVal2
        {
            get
            {
                return _CdtVal2;
            }
            set
            {
                _CdtVal2 = value;
            }
        }

        /// <summary>
        /// IsCanDel
        /// </summary>
        public bool IsCanDel
        {
            get
            {
                return _IsCanDel;
            }
            set
            {
                _IsCanDel = value;
            }
        }

        /// <summary>
        /// CdtErrInf
        /// </summary>
        public string CdtErrInf
        {
            get
            {
                return _CdtErrInf;
            }
            set
            {
                _CdtErrInf = value;
            }
        }

        /// <summary>
        /// CdtVal1
        /// </summary>
        public string CdtVal1
        {
            get
            {
                return _CdtVal1;
            }
            set
            {
                _CdtVal1 = value;
            }
        }

        /// <summary>
        /// UseCnt
        /// </summary>
        public bool UseCnt
        {
            get
            {
                return _UseCnt;
            }
            set
            {
                _UseCnt = value;
            }
        }

        /// <summary>
        /// UserFntEnable
        /// </summary>
        public bool UserFntEnable
        {
            get
            {
                return _UserFntEnable;
            }
            set
            {
                _UserFntEnable = value;
            }
        }

        /// <summary>
        /// UserFnt
        /// </summary>
        public string UserFnt
        {
            get
            {
                return _UserFnt;
            }
            set
            {
                _UserFnt = value;
            }
        }

        /// <summary>
        /// IsHaveCode
        /// </summary>
        public bool IsHaveCode
        {
            get
            {
                return _IsHaveCode;
            }
            set
            {
                _IsHaveCode = value;
            }
        }

        /// <summary>
        /// FieldDsc
        /// </summary>
        public string FieldDsc
        {
            get
            {
                return _FieldDsc;
            }
            set
            {
                _FieldDsc = value;
            }
        }

        /// <summary>
        /// IsMust
        /// </summary>
        public byte IsMust
        {
            get
            {
                return _IsMust;
            }
            set
            {
                _IsMust = value;
            }
        }

        /// <summary>
        /// IsPrim
        /// </summary>
        public bool IsPrim
        {
            get
            {
                return _IsPrim;
            }
            set
            {
                _IsPrim = value;
            }
        }

        /// <summary>
        /// FldCod
        /// </summary>
        public string FldCod
        {
            get
            {
                return _FldCod;
            }
            set
            {
                _FldCod = value;
            }
        }

        /// <summary>
        /// ID
        /// </summary>
        public Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        /// <summary>
        /// IsPass
        /// </summary>
        public byte IsPass
        {
            get
            {
                return _IsPass;
            }
            set
            {
                _IsPass = value;
            }
        }

        /// <summary>
        /// DmGrp
        /// </summary>
        public string DmGrp
        {
            get
            {
                return _DmGrp;
            }
            set
            {
                _DmGrp = value;
            }
        }

        /// <summary>
        /// CdtType
        /// </summary>
        public string CdtType
        {
            get
            {
                return _CdtType;
            }
            set
            {
                _CdtType = value;
            }
        }
        

        /// <summary>
        /// TblCod
        /// </summary>
        public string TblCod
        {
            get
            {
                return _TblCod;
            }
            set
            {
                _TblCod = value;
            }
        }

        /// <summary>
        /// FldCpt
        /// </summary>
        public string FldCpt
        {
            get
            {
                return _FldCpt;
            }
            set
            {
                _FldCpt = value;
            }
        }

        /// <summary>
        /// QryEnable
        /// </summary>
        public bool QryEnable
        {
            get
            {
                return _QryEnable;
            }
            set
            {
                _QryEnable = value;
            }
        }

        /// <summary>
        /// FieldLength
        /// </summary>
        public short FieldLength
        {
            get
            {
                return _FieldLength;
            }
            set
            {
                _FieldLength = value;
            }
        }

        /// <summary>
        /// UserDefault
        /// </summary>
        public bool UserDefault
        {
            get
            {
                return _UserDefault;
            }
            set
            {
                _UserDefault = value;
            }
        }

        /// <summary>
        /// DefaultValue
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                _DefaultValue = value;
            }
        }

        /// <summary>
        /// FldTyp
        /// </summary>
        public string FldTyp
        {
            get
            {
                return _FldTyp;
            }
            set
            {
                _FldTyp = value;
            }
        }

        /// <summary>
        /// fdorder
        /// </summary>
        public int fdorder
        {
            get
            {
                return _fdorder;
            }
            set
            {
                _fdorder = value;
            }
        }
        #endregion

    }
}
