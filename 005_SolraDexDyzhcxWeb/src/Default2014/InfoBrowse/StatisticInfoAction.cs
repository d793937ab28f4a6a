/*
 * Produces the verification statistics for one roster category of the 2014 information-browse
 * page. Request values are resolved with the form context as fallback, and the node's root
 * organisation is looked up. When computeFlag is "true", a stored procedure recomputes the chosen
 * category before it is read. A switch on StatisticType then picks the category name and the
 * data-layer call that returns the StatisticInfo text. That name's cut-off date completes the two
 * HTML title strings put into the context.
 */
using System;
using SolraDex.Dyzhcx.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Dyzhcx.Data.LeadAttention.Default2014;
using SolraDex.Dyzhcx.Data.Organ;


namespace SolraDex.Dyzhcx.Web.Default2014.InfoBrowse
{
	/// <summary>
	/// （2014版）信息浏览里的各个信息花名册的891888核实Action
	/// </summary>
	public class StatisticInfoAction : SolraDex.ezWeb.Controller.Action
	{
        /// <summary>
        /// 执行各个信息花名册的核实统计Action
        /// </summary>
        /// <returns></returns>
        public override ActionForward Execute(
            HttpRequest request, 
            HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
		{
            string OrganID, statisticType, nodeID; // 当前组织ID，核实统计类型，节点ID
            string OrganName = "";                 // 当前组织单位名称
            string GroupName = "";                 // 信息分类名称
            string Date = "";                     // 截止日期
            string StatisticTitle = "";           // 核实统计标题
            string StatisticInfo = "";            // 核实信息
            // showType skips string.Concat, so it can be null, and it is passed to the Statistic_
            // methods exactly as read, with no form-context fallback.
            string showType = request["showType"];  // 要显示信息的类型：0没有核实通过的1核实通过的，2全部信息

            OrganID = string.Concat(request["OrganID"], "");
            statisticType = string.Concat(request["StatisticType"], "");
            nodeID = string.Concat(request["NodeID"], "");
            // Only the exact text "true" triggers recomputation below; any other value, "True"
            // included, reads the stored results as they are.
            string computeFlag = string.Concat(request["computeFlag"], ""); //核实标识是否为false，是的话计算相关数据，否则直接取 

            // 获取当前节点树的根组织ID
            string orgSqlStr = @"select * from (select distinct a.Dmcod as Dmcod,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') 
                            as ParentCod ,a.DmAbr1 as DmCpt, a.inpfrq as inpfrq from partymana a inner join d01 b on a.dmcod = b.d00 
                            inner join D01_Node_R as r on b.d00 = r.D00  inner join partymana_hiber c on a.dmcod = c.dmcod 
                            and (c.dmparentlev = 0 or c.dmparentlev = 1) left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID ='" 
                + nodeID.Replace("'", "''") + @"'left join PartyMana as p on d.d00 = p.Dmcod	where r.NodeID ='"
                + nodeID.Replace("'", "''") + "' and a.canmana=1) as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}'" 
                + "order by inpfrq asc";
            // The query keeps the node's manageable organisations that have a parent level of 0 or
            // 1 and no parent row in D01_Node_R for this node, so their ParentCod takes the IsNull
            // default. The first Dmcod by inpfrq becomes the root. It uses nodeID as read from the
            // request, before the context fallback below.
            string nodeParentOrganID = string.Empty;
            // If nothing matches, nodeParentOrganID stays empty; only the LiuDongPartyM branch
            // reads it.
            if (DataSource.ExecuteQuery(orgSqlStr).Rows.Count > 0)
            {
                nodeParentOrganID = DataSource.ExecuteQuery(orgSqlStr).Rows[0][0].ToString();
            }


            // Request values win here; the form context is read only when the request gave an
            // empty string.
            if (computeFlag == "" || computeFlag == null)
            {
                computeFlag = string.Concat(form.Ctx.Get("computeFlag"), "");
            }
                if (OrganID == "" || OrganID == null)
                {
                    OrganID = string.Concat(form.Ctx.Get("OrganID"), "");
                }
                if (statisticType == "" || statisticType == null)
                {
                    statisticType = string.Concat(form.Ctx.Get("StatisticType"), "");
                }
                if (nodeID == "" || nodeID == null)
                {
                    nodeID = string.Concat(form.Ctx.Get("NodeID"), "");
                }
            // A blank OrganID, or the literal text "undefined", becomes the same GUID string the
            // root query uses as its IsNull default.
            if (OrganID == "" || OrganID == null || OrganID == "undefined")
            {
                OrganID = "{00000000-0000-0000-0000-000000000000}";
            }
            if (statisticType == null)
            {
                statisticType = "1";
            }
            // Every category recomputes through dbo.Dyzhcx_ComputeByGroupID, with only the
            // @GroupID value differing. An unlisted type uses the dzzsz group ID, matching the
            // display default below.
            if (computeFlag == "true")
            {
                switch (statisticType)
                {
                    //党组织设置
                    case "dzzsz":
                        DataSource.ExecProcedure("@GroupID", "C6E831C2-19AA-48A3-BE4B-88CF34EE02E6", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //党员基本情况
                    case "dyjbqk":
                        DataSource.ExecProcedure("@GroupID", "BE3D5628-AD67-47E6-B787-5254115CF1D6", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //发展党员情况
                    case "fzdyqk":
                        DataSource.ExecProcedure("@GroupID", "1A77A192-FC78-44E7-AD2B-CD26807F7D55", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //建国前入党老党员情况
                    case "oldparty":
                        DataSource.ExecProcedure("@GroupID", "884E3AA7-504C-42D3-9958-FE23F955BAF5", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //党员受奖惩情况
                    case "rewardOrPunish":
                        DataSource.ExecProcedure("@GroupID", "8B376721-4D7C-4B53-A83F-E02E9C16B20B", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //党员出国（境）情况
                    case "Aboard":
                        DataSource.ExecProcedure("@GroupID", "1376A498-0169-4D3E-83A4-8F977208C9DC", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //党员教育培训情况
                    case "educate":
                        DataSource.ExecProcedure("@GroupID", "3BCC9224-B83D-4EFE-9873-4CE98C471B6F", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //困难党员基本情况
                    case "KnPartyM":
                        DataSource.ExecProcedure("@GroupID", "{915EE85C-D11E-4ab3-9D42-F2F3D12A0BDE}", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    //流动党员基本情况
                    case "LiuDongPartyM":
                        DataSource.ExecProcedure("@GroupID", "{2B2AEBFA-70A4-4059-9DA0-5C7ED0D4E7C7}", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    case "wydbqk":
                        DataSource.ExecProcedure("@GroupID", "{0F135BAE-51A0-48A9-9EB3-33CD680A304A}", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    case "hjqk":
                        DataSource.ExecProcedure("@GroupID", "{DA4CA4BD-C818-433A-8621-7E42A7F1B40D}", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                    
                    default:
                        DataSource.ExecProcedure("@GroupID", "C6E831C2-19AA-48A3-BE4B-88CF34EE02E6", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                }
            }


            // 查询对应的核实信息
            OrganName = Organ.GetOrgDmAbr1ByID(OrganID); //当前组织单位名称
            // GroupName is both the displayed category title and the argument passed with "2014"
            // to GetStatisticDate, so editing a name also changes which date is found.
            switch (statisticType)
            {
                case "dzzsz":  //党组织设置
                    GroupName = "党组织设置";
                    StatisticInfo = PartyOrganSetting.Statistic_GetPartyOrganSettingInfo(
                        OrganID, showType);
                    break;
                case "dyjbqk":  //党员基本情况
                    GroupName = "党员基本情况";
                    StatisticInfo = PartyBaseInfo.Statistic_GetPartyBaseInfo(OrganID, showType);
                    break;
                // For example, StatisticType=fzdyqk with computeFlag=true first runs the procedure
                // with the fzdyqk group ID. It then returns
                // DevelopPartyInfo.Statistic_GetDevelopPartyInfo(OrganID, showType), titled
                // 发展党员情况.
                case "fzdyqk":  //发展党员情况
                    GroupName = "发展党员情况";
                     StatisticInfo = DevelopPartyInfo.Statistic_GetDevelopPartyInfo(OrganID, showType);
                    break;
                case "oldparty":  //建国前入党老党员情况
                    GroupName = "建国前入党老党员情况";
                    StatisticInfo = OldParty.Statistic_GetOldPartyInfo(OrganID, showType);
                    break;
                case "educate":  //党员教育培训情况
                    GroupName = "党员教育培训情况";
                    StatisticInfo = PartyEducate.Statistic_GetPartyEducateInfo(OrganID, showType);
                    break;
                case "rewardOrPunish":  //党员受奖惩情况
                    GroupName = "党员受奖惩情况";
                    StatisticInfo = rewardOrPunishInfo.Statistic_GetPartyRewardOrPunishInfo(OrganID, showType);
                    break;
                case "Aboard":  //党员出国（境）情况
                    GroupName = "党员出国（境）情况";
                    StatisticInfo = PartyAboardInfo.Statistic_GetPartyAboardInfo(OrganID, showType);
                    break;
                case "KnPartyM":  //困难党员基本情况
                    GroupName = "困难党员基本情况";
                    StatisticInfo = infoPartyHardLife.Statistic_GetKnPartyBaseInfo(OrganID, showType);
                    break;
                case "LiuDongPartyM":  //流动党员基本情况
                    GroupName = "流动党员基本情况";
                    // Only this statistic also receives the root organisation and the node ID
                    // resolved above.
                    StatisticInfo = MovePartyMInfo.Statistic_GetMovePartyInfo(OrganID, nodeParentOrganID, nodeID, showType);
                    break;
                // Any unlisted type, including an empty one, shows the dzzsz statistics under that
                // name.
                default:  //党组织设置
                    GroupName = "党组织设置";
                    StatisticInfo = PartyOrganSetting.Statistic_GetPartyOrganSettingInfo(OrganID, showType);

                    break;
            }

            // 信息分类的截止日期
            Date = SolraDex.Dyzhcx.Data.LeadAttention.Common.s_LeadAttention_Group.GetStatisticDate("2014", GroupName);
            
            // 当前信息内容
            StatisticTitle = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + OrganName
                + @" " + GroupName + @"（" + Date + @"）";

            // Both titles are HTML fragments that use &nbsp; entities for spacing, and the
            // organisation name and date are inserted as plain text.
            string dataTitle = "当前组织：" +OrganName + @"&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;截止时间：" + Date;
            
            // Only these three values reach the context; GroupName, Date and nodeParentOrganID
            // serve just to build them.
            form.Ctx.Put("StatisticTitle", StatisticTitle);
            form.Ctx.Put("StatisticInfo", StatisticInfo);
            form.Ctx.Put("dataTitle", dataTitle);
          
           
            return mapping.FindForward("success");
        }

    }
}
