/*
 * A plain data holder for one definition record: two Guid keys, QID and TID, and twelve text
 * values. Each public property reads or writes its own private field directly, with no checks and
 * no conversion. Nothing in the class computes or links values, so callers must fill and read
 * every member themselves. The same value can be set any number of times, and the last set wins.
 */
using System;
using NHibernate;

namespace SolraDex.XTDZ.Data
{
    public class Daily_RptAutoTitleDfn
    {
        /// <summary>
        /// Both Guid fields start as Guid.Empty and keep that value until QID or TID is assigned,
        /// so an unset key can't be told apart from a key that was set to Guid.Empty.
        /// </summary>
        private Guid _qid;
        private Guid _tid;
        /// <summary>
        /// Every string field starts as null. No getter turns null into an empty string, so callers
        /// must handle null for any value that was never assigned.
        /// </summary>
        private string _name;
        private string _qdesc;
        private string _cdtFld;
        private string _cdtFldCpt;
        private string _titleFld;
        private string _titleFldCpt;
        private string _pramList;
        private string _pramListCpt;
        private string _Qsql;
        private string _autoCdtSql;
        private string _autoCdtTbl;
        private string _autoCdtFld;

        /// <summary>
        /// The parameterless constructor leaves every field at its default. If this class is loaded
        /// through NHibernate, keep this constructor, because NHibernate creates entities through
        /// it.
        /// </summary>
        public Daily_RptAutoTitleDfn() { }

        public Guid QID
        {
            get
            {
                return _qid;
            }
            set
            {
                this._qid = value;
            }

        }

        public Guid TID
        {
            get
            {
                return _tid;
            }
            set
            {
                this._tid = value;
            }

        }
        /// <summary>
        /// C# property names are case-sensitive, and these use mixed casing, such as name, Qdesc
        /// and Qsql. A rename or a change of case breaks every caller and binding that spells the
        /// name as it stands.
        /// </summary>
        public String name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
            }
        }
        public String Qdesc
        {
            get
            {
                return _qdesc;
            }
            set
            {
                this._qdesc = value;
            }
        }
        public String cdtFld
        {
            get
            {
                return _cdtFld;
            }
            set
            {
                this._cdtFld = value;
            }
        }
        public String cdtFldCpt
        {
            get
            {
                return _cdtFldCpt;
            }
            set
            {
                this._cdtFldCpt = value;
            }
        }
        public String titleFld
        {
            get
            {
                return _titleFld;
            }
            set
            {
                this._titleFld = value;
            }
        }
        public String titleFldCpt
        {
            get
            {
                return _titleFldCpt;
            }
            set
            {
                this._titleFldCpt = value;
            }
        }
        public String pramList
        {
            get
            {
                return _pramList;
            }
            set
            {
                this._pramList = value;
            }
        }
        public String pramListCpt
        {
            get
            {
                return _pramListCpt;
            }
            set
            {
                this._pramListCpt = value;
            }
        }
        public String Qsql
        {
            get
            {
                return _Qsql;
            }
            set
            {
                this._Qsql = value;
            }
        }

        public String autoCdtSql
        {
            get
            {
                return _autoCdtSql;
            }
            set
            {
                this._autoCdtSql = value;
            }
        }

        public String autoCdtTbl
        {
            get
            {
                return _autoCdtTbl;
            }
            set
            {
                this._autoCdtTbl = value;
            }
        }
        public String autoCdtFld
        {
            get
            {
                return _autoCdtFld;
            }
            set
            {
                this._autoCdtFld = value;
            }
        }
    }

}
