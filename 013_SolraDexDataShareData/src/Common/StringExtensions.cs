namespace SolraDex.DataShare.Data.Common
{
    /// <summary>
    /// The extension form of GetLastSignDelete that ObbevikCommon calls (s.GetLastSignDelete(",")); it
    /// exists nowhere else, and 030's CommonsMethod.GetLastSignDelete(s, sign) does the work.
    /// </summary>
    internal static class StringExtensions
    {
        public static string GetLastSignDelete(this string s, string sign)
        {
            return SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(s, sign);
        }
    }
}
