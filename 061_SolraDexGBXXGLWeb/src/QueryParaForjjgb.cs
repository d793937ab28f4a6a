/*
 * A plain holder for three string values, Tihuan, TihuanValue and ParaName, each a property over
 * its own private field with no checks.
 */
namespace SolraDex.GBXXGL.Web
{
    public class QueryParaForjjgb
    {
        public QueryParaForjjgb()
        {
        }

        /// <summary>
        /// Each field stays null until it is set.
        /// </summary>
        private string tihuan;

        public string Tihuan
        {
            get { return tihuan; }
            set { tihuan = value; }
        }

        private string tihuanvalue;

        public string TihuanValue
        {
            get { return tihuanvalue; }
            set { tihuanvalue = value; }
        }

        private string paraname;

        public string ParaName
        {
            get { return paraname; }
            set { paraname = value; }
        }
    }
}
