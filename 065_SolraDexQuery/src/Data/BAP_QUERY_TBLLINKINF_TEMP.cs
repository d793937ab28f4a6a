/*
 * Holds four strings that describe a link between two tables: a source table code and description,
 * and a destination table code and description. Each property reads or writes its own backing
 * field, with no checks and no other logic.
 */
using NHibernate;
using log4net;

namespace SolraDex.Query.Data
{
    public class BAP_QUERY_TBLLINKINF_TEMP
    {

        public BAP_QUERY_TBLLINKINF_TEMP()
        {
        }


        public string SrcTblCod
        {
            get
            {
                return srcTblCod;
            }
            set
            {
                srcTblCod = value;
            }
        }

        public string SrcTblDsc
        {
            get
            {
                return srcTblDsc;
            }
            set
            {
                srcTblDsc = value;
            }
        }


        public string DesTblCod
        {
            get
            {
                return desTblCod;
            }
            set
            {
                desTblCod = value;
            }
        }

        public string DesTblDsc
        {
            get
            {
                return desTblDsc;
            }
            set
            {
                desTblDsc = value;
            }
        }

        /// <summary>
        /// The backing fields start as empty strings rather than null, so a new instance returns ""
        /// from every getter until a value is set.
        /// </summary>
        private string srcTblCod = "";
        private string srcTblDsc = "";
        private string desTblCod = "";
        private string desTblDsc = "";
    }


}
