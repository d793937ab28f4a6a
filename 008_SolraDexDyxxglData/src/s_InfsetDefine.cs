/*
 * Entity holding one s_InfsetDefine row: an information set's code, its descriptions, its group
 * and its flags. s_InfsetDefineDAO gets instances back from NHibernate queries on this type, so
 * TblCod, GrpCod and IsSingleRecord must keep the names used in those queries.
 */
using System;
namespace SolraDex.Dyxxgl.Data
{
    public class s_InfsetDefine
    {
        private string _TblCod;
        private string _TableDEsc;
        /// <summary>
        /// When true, s_InfsetDefineDAO.IsSingleRecord reports the set as single-record.
        /// </summary>
        private Boolean _IsSingleRecord;
        private string _TableProp;
        private Boolean _IsCanDel;
        private string _TableDsc;
        private string _GrpCod;
        /// <summary>
        /// Held as a string, unlike the boolean flags above.
        /// </summary>
        private string _IsUseCnt;


        public s_InfsetDefine()
        {

        }


        public string TblCod
        {

            set { _TblCod = value; }
            get { return _TblCod; }

        }
        public string TableDEsc
        {

            set { _TableDEsc = value; }
            get { return _TableDEsc; }

        }
        public Boolean IsSingleRecord
        {

            set { _IsSingleRecord = value; }
            get { return _IsSingleRecord; }

        }
        public string TableProp
        {

            set { _TableProp = value; }
            get { return _TableProp; }

        }
        public Boolean IsCanDel
        {

            set { _IsCanDel = value; }
            get { return _IsCanDel; }

        }
        public string TableDsc
        {

            set { _TableDsc = value; }
            get { return _TableDsc; }

        }
        public string GrpCod
        {

            set { _GrpCod = value; }
            get { return _GrpCod; }

        }
        public string IsUseCnt
        {
            set { _IsUseCnt = value; }
            get { return _IsUseCnt; }
        }
    }
}
