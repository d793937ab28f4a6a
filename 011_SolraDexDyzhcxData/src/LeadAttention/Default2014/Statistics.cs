using SolraDex.Dyzhcx.Data.LeadAttention.Common;

// The 2014 verification pages' statistic groups (005 Default2014 StatisticInfoAction); each group id is
// the one that action recomputes with dbo.Dyzhcx_ComputeByGroupID.
namespace SolraDex.Dyzhcx.Data.LeadAttention.Default2014
{
    public class PartyOrganSetting
    {
        public static string Statistic_GetPartyOrganSettingInfo(string organId, string showType) { return StatisticInfo.Render("C6E831C2-19AA-48A3-BE4B-88CF34EE02E6", organId, showType); }
    }
    public class PartyBaseInfo
    {
        public static string Statistic_GetPartyBaseInfo(string organId, string showType) { return StatisticInfo.Render("BE3D5628-AD67-47E6-B787-5254115CF1D6", organId, showType); }
    }
    public class DevelopPartyInfo
    {
        public static string Statistic_GetDevelopPartyInfo(string organId, string showType) { return StatisticInfo.Render("1A77A192-FC78-44E7-AD2B-CD26807F7D55", organId, showType); }
    }
    public class OldParty
    {
        public static string Statistic_GetOldPartyInfo(string organId, string showType) { return StatisticInfo.Render("884E3AA7-504C-42D3-9958-FE23F955BAF5", organId, showType); }
    }
    public class rewardOrPunishInfo
    {
        public static string Statistic_GetPartyRewardOrPunishInfo(string organId, string showType) { return StatisticInfo.Render("8B376721-4D7C-4B53-A83F-E02E9C16B20B", organId, showType); }
    }
    public class PartyAboardInfo
    {
        public static string Statistic_GetPartyAboardInfo(string organId, string showType) { return StatisticInfo.Render("1376A498-0169-4D3E-83A4-8F977208C9DC", organId, showType); }
    }
    public class PartyEducate
    {
        public static string Statistic_GetPartyEducateInfo(string organId, string showType) { return StatisticInfo.Render("3BCC9224-B83D-4EFE-9873-4CE98C471B6F", organId, showType); }
    }
    public class infoPartyHardLife
    {
        public static string Statistic_GetKnPartyBaseInfo(string organId, string showType) { return StatisticInfo.Render("915EE85C-D11E-4ab3-9D42-F2F3D12A0BDE", organId, showType); }
    }
    public class MovePartyMInfo
    {
        /// <summary>Without a chosen organisation (the zero Guid) the node's top organisation is shown.</summary>
        public static string Statistic_GetMovePartyInfo(string organId, string nodeTopOrganId, string nodeId, string showType)
        {
            if (organId.Trim('{', '}') == System.Guid.Empty.ToString() && nodeTopOrganId != "") organId = nodeTopOrganId;
            return StatisticInfo.Render("2B2AEBFA-70A4-4059-9DA0-5C7ED0D4E7C7", organId, showType);
        }
    }
}
