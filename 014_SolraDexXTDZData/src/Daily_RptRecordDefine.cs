/*
 * Carries the values of one Daily_RptRecordDefine row as plain get/set properties. Each property
 * reads and writes its same-named private field, with no validation or derived values.
 */
using System;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Has no behavior of its own, so anything that loads or stores it sees exactly the values last
    /// assigned.
    /// </summary>
    public class Daily_RptRecordDefine
    {
        /// <summary>
        /// The Guid fields start as Guid.Empty until they are assigned.
        /// </summary>
        private Guid _id;
        /// <summary>
        /// The string fields start as null, not as empty text.
        /// </summary>
        private string _systemid;
        private Guid _rid;
        private string _srctblcod;
        private string _srctblcpt;
        private string _destblcod;
        private string _destblcpt;
        private string _srcfldcod;
        private string _srcfldcpt;
        private string _desfldcod;
        private string _desfldcpt;
        private string _jointype;
        private string _joinstr;
        private string _joindesc;
        /// <summary>
        /// Starts at 0; this class never orders anything by it.
        /// </summary>
        private int _porder;
        /// <summary>
        /// Leaves every field at its default; callers or the persistence layer fill them through
        /// the setters.
        /// </summary>
        public Daily_RptRecordDefine()
        {
        }

        /// <summary>
        /// A plain accessor with no checks, so any Guid, including Guid.Empty, can be stored.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public string SYSTEMID
        {
            get { return _systemid; }
            set { _systemid = value; }
        }
        public Guid RID
        {
            get { return _rid; }
            set { _rid = value; }
        }

        public string SRCTBLCOD
        {
            get { return _srctblcod; }
            set { _srctblcod = value; }
        }
        public string SRCTBLCPT
        {
            get { return _srctblcpt; }
            set { _srctblcpt = value; }
        }
        public string DESTBLCOD
        {
            get { return _destblcod; }
            set { _destblcod = value; }
        }
        public string DESTBLCPT
        {
            get { return _destblcpt; }
            set { _destblcpt = value; }
        }
        public string SRCFLDCOD
        {
            get { return _srcfldcod; }
            set { _srcfldcod = value; }
        }
        public string SRCFLDCPT
        {
            get { return _srcfldcpt; }
            set { _srcfldcpt = value; }
        }
        public string DESFLDCOD
        {
            get { return _desfldcod; }
            set { _desfldcod = value; }
        }
        public string DESFLDCPT
        {
            get { return _desfldcpt; }
            set { _desfldcpt = value; }
        }
        public string JOINTYPE
        {
            get { return _jointype; }
            set { _jointype = value; }
        }
        public string JOINSTR
        {
            get { return _joinstr; }
            set { _joinstr = value; }
        }
        public string JOINDESC
        {
            get { return _joindesc; }
            set { _joindesc = value; }
        }
        public int PORDER
        {
            get { return _porder; }
            set { _porder = value; }
        }

    }
}
