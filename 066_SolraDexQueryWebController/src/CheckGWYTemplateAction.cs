// CheckGWYTemplateAction: CheckGWYdanweiTemplateAction calls only its GetPageResult(pagesize, curpage,
// isshowall, sql, orderby, pkey), on QueryBase: counts the rows of sql and builds the SQL of page
// curpage (pagesize rows, ordered by orderby), or of all rows when isshowall is "1"; the caller reads
// Total, PageCount and SqlUse.
namespace SolraDex.Query.Web.Controller
{
    public class CheckGWYTemplateAction : QueryBase
    {
        public DQueryResult GetPageResult(string pagesize, string curpage, string isshowall, string sql, string orderby, string pkey)
        {
            int size = int.Parse(pagesize);
            return Query((int.Parse(curpage) - 1) * size, size, sql, orderby, "", isshowall, false, pkey);
        }
    }
}
