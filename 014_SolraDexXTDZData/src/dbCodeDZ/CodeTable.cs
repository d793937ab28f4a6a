/*
 * A plain data holder for one code-table entry: eight strings, three integers and one Boolean.
 * Each property reads or writes its own private field directly, with no checks. Fields that were
 * never set keep their defaults: strings are null, integers are 0 and ISCANUSE is false.
 */
using System;
namespace  SolraDex.XTDZ.Data.dbCodeDZ
{
    public class CodeTable
    {
        //字典表数据类
        private string _dmcod;
        private string _dmgrp;
        private string _dmcpt;
        private string _dmlevcod;
        private string _dmabr1;
        private string _dmabr2;
        private string _inpabr;
        private string _dmhnd;
        /// <summary>
        /// Int32 and int are the same type, so INPFRQ, YESPRV and ATTRIBUTE pass values through
        /// with no conversion.
        /// </summary>
        private Int32 _inpfrq;
        private Int32 _yesprv;
        private Int32 _attribute;
        private Boolean _iscanuse;
        public string DMCOD { get { return _dmcod; } set { this._dmcod = value;} }
        public string DMGRP { get { return _dmgrp; } set { this._dmgrp = value; } }
        public string DMCPT { get { return _dmcpt; } set { this._dmcpt = value; } }
        public string DMLEVCOD { get { return _dmlevcod; } set { this._dmlevcod = value; } }
        public string DMABR1 { get { return _dmabr1; } set { this._dmabr1 = value; } }
        public string DMABR2 { get { return _dmabr2; } set { this._dmabr2 = value; } }
        public string INPABR { get { return _inpabr; } set { this._inpabr = value; } }
        public string DMHND { get { return _dmhnd; } set { this._dmhnd = value; } }
        public int INPFRQ { get { return _inpfrq; } set { this._inpfrq = value; } }
        public int YESPRV { get { return _yesprv; } set { this._yesprv = value; } }
        public int ATTRIBUTE { get { return _attribute; } set { this._attribute = value; } }

        public Boolean ISCANUSE { get { return _iscanuse; } set { this._iscanuse = value; } }

    }
}
