/*
 * Runs three CellSql generation steps for one template id, in a fixed order, on a fresh CellSql
 * instance.
 */
using SolraDex.Stat.Data;
using log4net;

namespace SolraDex.Stat.Web.Template
{
    public class TemplateView
    {
        public void GenViewAndSQL(string tID)
        {
            CellSql sql = new CellSql();

            sql.GenView(tID);

            sql.GenSQL(tID);

            sql.GenSp(tID);

        }
    }
}
