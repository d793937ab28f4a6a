using SolraDex.Dyzhcx.Data.LeadAttention.Common;

// The 2032 pages' statistic groups (005 Department_Two StatisticInfoAction); each group id is the one
// that action recomputes with dbo.Dyzhcx2032_ComputeByGroupID.
namespace SolraDex.Dyzhcx.Data.LeadAttention.Department_Two
{
    public class fgqyDjQk
    {
        public static string Statistic_GetfgqyDjQkInfo(string organId, string showType) { return StatisticInfo.Render("C92CF5F0-25FF-4888-A106-43B47B14010A", organId, showType); }
    }
    public class gmysFgQyDj
    {
        public static string Statistic_GetgmysFgQyDjInfo(string organId, string showType) { return StatisticInfo.Render("A14B2D8C-7AA6-4585-B2B4-4CD6B23C06A9", organId, showType); }
    }
    public class xshZzDjQk
    {
        public static string Statistic_GetxshZzDjQkInfo(string organId, string showType) { return StatisticInfo.Render("BCA7C990-170A-4b5f-9950-3AC7621655B8", organId, showType); }
    }
    public class jdSqDj
    {
        public static string Statistic_GetjdSqDjInfo(string organId, string showType) { return StatisticInfo.Render("FD193ACE-948D-419f-8F2C-5C65D40C9FB5", organId, showType); }
    }
}
