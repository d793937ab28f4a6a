// ValueOrEmpty(): the extension 020's WebUtil.GetWebPara and AutoDataTidsAction call on request values
// and context entries (namespace SolraDex.ezWeb.Context): the value as text, "" for null (an absent
// request field or context key) and DBNull.
namespace SolraDex.ezWeb.Context
{
    public static class ValueOrEmptyExtension
    {
        public static string ValueOrEmpty(this object value)
        {
            return System.Convert.ToString(value);
        }
    }
}
