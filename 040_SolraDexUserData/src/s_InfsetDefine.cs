/*
 * Serializable table definition that loads its field definitions through s_FieldsDefineDao and
 * hands them out as s_FieldsDefine objects. HaveChildren and Children query again on every read
 * and keep no cache. Children passes TblCod and Systemid to the query and copies Systemid into
 * each child, the last link in the group, table and field chain started by s_GroupDefine.Children.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace SolraDex.User.Data
{
    /// <summary>
    /// s_InfsetDefine Data Model.
    /// </summary>
    [Serializable]
    public class s_InfsetDefine
    {
        #region Field
        /// <summary>
        /// Overwritten on each read of HaveChildren or Children, so they hold only the latest
        /// result.
        /// </summary>
        private bool haveChildren = false;
        private System.Collections.IList children;
        private string _Systemid;
        private string _TblCod;
        /// <summary>
        /// _TableDEsc and _TableDsc are separate fields; s_GroupDefine.Children fills only
        /// TableDsc, so TableDEsc stays null on objects built there.
        /// </summary>
        private string _TableDEsc;
        /// <summary>
        /// Bool flags default to false; TableProp is a byte (0 to 255) and IsUseCnt a short, both 0
        /// when unset.
        /// </summary>
        private bool _IsSingleRecord;
        private byte _TableProp;
        private bool _IsCanDel;
        private string _TableDsc;
        private string _GrpCod;
        private short _IsUseCnt;

        #endregion
        /// <summary>
        /// Adds nothing; fields keep their defaults, strings null.
        /// </summary>
        public s_InfsetDefine()
        {
        }
        #region Property
        /// <summary>
        /// Checks for fields by TblCod alone, while Children also filters them by Systemid, so the
        /// two can disagree for the same object.
        /// </summary>
        public bool HaveChildren
        {
             get
            {
                DataTable dt = new s_FieldsDefineDao().GetFieldsDefine(TblCod);
                if (dt.Rows.Count < 1)
                {
                    haveChildren = false;
                }
                else
                {
                    haveChildren = true;
                }
                return haveChildren;
            }

        }
        public System.Collections.IList Children
        {
            get
            {
                // A fresh list per read: e.g. two matching rows yield two s_FieldsDefine objects
                // with FldCod, FieldDsc and this object's Systemid set and every other property at
                // its default.
                children = new System.Collections.ArrayList();
                DataTable dt = new s_FieldsDefineDao().GetFieldsDefine(TblCod,Systemid);
                s_FieldsDefine infSet;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    infSet = new s_FieldsDefine();
                    // ToString() turns a NULL FldCod or FieldDsc into "", since DBNull.ToString()
                    // returns an empty string.
                    infSet.FldCod = dt.Rows[i]["FldCod"].ToString();
                    infSet.FieldDsc = dt.Rows[i]["FieldDsc"].ToString();
                    infSet.Systemid = Systemid;
                    children.Add(infSet);
                }
                return children;
            }

        }
        /// <summary>
        /// Systemid
        /// </summary>
        public string Systemid
        {
            get { return _Systemid; }
            set { _Systemid = value; }
        }

        /// <summary>
        /// TblCod
        /// </summary>
        public string TblCod
        {
            get { return _TblCod; }
            set { _TblCod = value; }
        }

        /// <summary>
        /// TableDEsc
        /// </summary>
        public string TableDEsc
        {
            get { return _TableDEsc; }
            set { _TableDEsc = value; }
        }

        /// <summary>
        /// IsSingleRecord
        /// </summary>
        public bool IsSingleRecord
        {
            get { return _IsSingleRecord; }
            set { _IsSingleRecord = value; }
        }

        /// <summary>
        /// TableProp
        /// </summary>
        public byte TableProp
        {
            get { return _TableProp; }
            set { _TableProp = value; }
        }

        /// <summary>
        /// IsCanDel
        /// </summary>
        public bool IsCanDel
        {
            get { return _IsCanDel; }
            set { _IsCanDel = value; }
        }

        /// <summary>
        /// TableDsc
        /// </summary>
        public string TableDsc
        {
            get { return _TableDsc; }
            set { _TableDsc = value; }
        }

        /// <summary>
        /// GrpCod
        /// </summary>
        public string GrpCod
        {
            get { return _GrpCod; }
            set { _GrpCod = value; }
        }

        /// <summary>
        /// IsUseCnt
        /// </summary>
        public short IsUseCnt
        {
            get { return _IsUseCnt; }
            set { _IsUseCnt = value; }
        }
        #endregion

    }
}
