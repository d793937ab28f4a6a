// StringExtentions: string extension the code calls as SolraDex.BAP.Util.Extentions.StringExtentions
// (044 QueryBase, 061 QueryWebCommon), like the IsGuid copies in 018 and 065: true when the value
// parses as a Guid.
using System;

namespace SolraDex.BAP.Util.Extentions
{
    public static class StringExtentions
    {
        public static bool IsGuid(this string value)
        {
            Guid g;
            return value != null && Guid.TryParse(value, out g);
        }
    }
}
