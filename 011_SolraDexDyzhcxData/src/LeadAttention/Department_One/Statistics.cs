using SolraDex.Dyzhcx.Data.LeadAttention.Common;

// The 2031 pages' statistic groups (005 Department_One StatisticInfoAction: df local, dz party groups,
// jc grass-roots); each group id is the one that action recomputes with dbo.Dyzhcx2031_ComputeByGroupID.
// wyhzc_df (committee posts) stands in its own file.
namespace SolraDex.Dyzhcx.Data.LeadAttention.Department_One
{
    public class dzzsz_df
    {
        public static string Statistic_GetdfdzzInfo(string organId, string showType) { return StatisticInfo.Render("87004B8C-5F1A-4055-8E02-7D7E83A996D4", organId, showType); }
    }
    public class ldbz_df
    {
        public static string Statistic_GetdfldbzInfo(string organId, string showType) { return StatisticInfo.Render("480EFBEF-254D-4207-83FB-D9657B191C93", organId, showType); }
    }
    public class kddnmz_df
    {
        public static string Statistic_GetdfkdInfo(string organId, string showType) { return StatisticInfo.Render("8079A139-D83E-4b20-A0C0-C53FAAB8E3D3", organId, showType); }
    }
    public class dzsz_dz
    {
        public static string Statistic_GetdzszInfo(string organId, string showType) { return StatisticInfo.Render("FCFE053E-E91B-4330-83C1-C58CC48C6289", organId, showType); }
    }
    public class dzcy_dz
    {
        public static string Statistic_GetdzcyInfo(string organId, string showType) { return StatisticInfo.Render("B007B401-9C06-4240-B29C-0FA1B6D81E29", organId, showType); }
    }
    public class ldbz_dz
    {
        public static string Statistic_GetdzmzshhInfo(string organId, string showType) { return StatisticInfo.Render("E49C6574-D18C-4c32-9504-F80666657CF9", organId, showType); }
    }
    public class dzzsz_jc
    {
        public static string Statistic_GetjcdzzszInfo(string organId, string showType) { return StatisticInfo.Render("FFE5AF36-CCA1-4af0-879A-52463BDE24A1", organId, showType); }
    }
    public class wyhzc_jc
    {
        public static string Statistic_GetjcwyhglInfo(string organId, string showType) { return StatisticInfo.Render("E0010737-8B7E-4ae0-95D7-6909BFD25331", organId, showType); }
    }
    public class ldbz_jc
    {
        public static string Statistic_GetjcldbzshhInfo(string organId, string showType) { return StatisticInfo.Render("D8BABAF4-3EA8-4200-8079-91882279955B", organId, showType); }
    }
}
