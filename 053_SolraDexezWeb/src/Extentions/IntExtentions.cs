/*
 * Treats a nullable int as empty when it is null or zero.
 */
namespace SolraDex.ezWeb.Extentions
{
    public static class IntExtentions
    {
        public static bool IsNullOrEmpty(this int? i)
        {
            return i == 0 || i == null;
        }
    }
}
