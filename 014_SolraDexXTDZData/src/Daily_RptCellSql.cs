/*
 * Plain data holder for the SQL text attached to one report cell. A record is identified by its ID
 * and located by TID, RELRID, ROWID and COLID. Daily_RptCellSqlDAO looks records up by those four
 * values and saves or updates them.
 */
using System;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Daily_RptCellSql 的摘要说明。
    /// </summary>
    public class Daily_RptCellSql
    {
        public Daily_RptCellSql()
        {
        }

        #region 声明

        /// <summary>
        /// Primary key that Daily_RptCellSqlDAO.Save passes to Update when a record with the same
        /// four coordinates already exists; it is Guid.Empty until assigned.
        /// </summary>
        private Guid _id;
        private Guid _tid;
        /// <summary>
        /// RELRID, ROWID and COLID are integers here but are compared as quoted strings in the DAO
        /// lookup.
        /// </summary>
        private int _relrid;
        private int _rowid;
        private int _colid;
        private string _sql;
        /// <summary>
        /// SQL through SQL5 are separate text slots and are null until set; nothing in this class
        /// relates one to another.
        /// </summary>
        private string _sql1;
        private string _sql2;
        private string _sql3;
        private string _sql4;
        private string _sql5;

        #endregion

        #region  属性

        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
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
        public string SQL
        {
            get { return _sql; }
            set { _sql = value; }
        }
        public string SQL1
        {
            get { return _sql1; }
            set { _sql1 = value; }
        }
        public string SQL2
        {
            get { return _sql2; }
            set { _sql2 = value; }
        }
        public string SQL3
        {
            get { return _sql3; }
            set { _sql3 = value; }
        }
        public string SQL4
        {
            get { return _sql4; }
            set { _sql4 = value; }
        }
        public string SQL5
        {
            get { return _sql5; }
            set { _sql5 = value; }
        }

        #endregion
    }

}
