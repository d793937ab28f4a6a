// SortDirection: the sort order SortExtensions.OrderBy takes; its two members are the ones
// SortExtensions tests ("OrderBy" for Ascending, else "OrderByDescending").
namespace SolraDex.Framework.Web.Mvc.Sorting
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
