/*
 * Loads the member list for the select-members page. It takes the P1 rows of A01 whose BJXA0112
 * equals the organization, sets PartyGroupA00 for people already in the chosen group, and leaves
 * out people linked to the organization's other groups. For add and for unknown OpType values, the
 * organization is a quoted literal. For edit, it is a subquery on the group's D00. The resulting
 * table is stored as dtPartyGroupA01.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.PartyGroup
{
    /// <summary>
    /// 显示选择成员页面成员数据
    /// </summary>
    public class ShowPartyGroupPersonInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSQL = "";
            try
            {
                string strOpType = request["OpType"] ?? "";
                string strOrganId = request["organId"] ?? "";
                string strPartyGroupId = request["partyGroupId"] ?? "";

                if (strOpType == "add")
                {
                    if (string.IsNullOrEmpty(strOrganId))
                    {
                        // Concatenating with "" turns a null context value into an empty string
                        // for the check below.
                        strOrganId = "" + form.Ctx.Get("organId");
                    }
                    if (string.IsNullOrEmpty(strOrganId))
                    {
                        strOrganId = "00000000-0000-0000-0000-000000000000";
                    }
                    // For add no group exists yet, so the group id is fixed to the all-zero GUID
                    // string, whatever was posted.
                    strPartyGroupId = "00000000-0000-0000-0000-000000000000";
                    strOrganId = "'" + strOrganId.Replace("'", "''") + "'";
                }
                else if (strOpType == "edit")
                {
                    if (string.IsNullOrEmpty(strPartyGroupId))
                    {
                        strPartyGroupId = "" + form.Ctx.Get("partyGroupId");
                    }
                    if (string.IsNullOrEmpty(strPartyGroupId))
                    {
                        strPartyGroupId = "00000000-0000-0000-0000-000000000000";
                    }
                    // For edit, the organization is read from the group row and the posted organId
                    // is ignored. Example: group g1 gives (SELECT TOP 1 D00 FROM
                    // dbo.D01_PartyGroup_R WHERE DGroupID = 'g1').
                    strOrganId = @"  (SELECT TOP 1 D00 FROM dbo.D01_PartyGroup_R WHERE DGroupID = '" + strPartyGroupId.Replace("'", "''") + "')";
                }
                else
                {
                    // Any other OpType, including none, uses the posted organId as it stands.
                    strOrganId = "'" + strOrganId.Replace("'", "''") + "'";
                }

                // The group id is quoted once here for all branches, after the branches above have
                // settled its value.
                strPartyGroupId = "'" + strPartyGroupId.Replace("'", "''") + "'";
                #region dtPartyGroupA01

                // The LEFT JOIN on this group's links marks current members, since PartyGroupA00
                // is non-null only for them. The NOT IN clause drops anyone linked to a different
                // group of the same organization, so each listed person belongs to this group or
                // to none of the organization's groups.
                strSQL
                    = @"  SELECT    A01.A00 ,
                                                                                PartyMana.Dmcod D00 ,
                                                                                PartyMana.DmCpt D0101 ,
                                                                                A01.A0104 ,
                                                                                A01.A0117 ,
                                                                                A01.A0101 ,
                                                                                dbo.DateFmt4(A01.A0107) A0107 ,
                                                                                GB22611.DmCpt A0104_Dmcpt ,
                                                                                GB3304.DmCpt A0117_Dmcpt ,
                                                                                D01_PartyGroup_A01_R.A00 PartyGroupA00
                                                                                
                                                                        FROM      A01
                                                                                LEFT JOIN ( SELECT  *
                                                                                            FROM    D01_PartyGroup_A01_R
                                                                                            WHERE   DGroupID = " + strPartyGroupId //检索党小组列表，需要需要在查询条件中关联主键
                                                                            + @"                      ) D01_PartyGroup_A01_R ON D01_PartyGroup_A01_R.A00 = A01.A00
                                                                                LEFT JOIN GB22611 ON GB22611.Dmcod = A01.A0104
                                                                                LEFT JOIN GB3304 ON GB3304.Dmcod = A01.A0117  
                                                                                LEFT JOIN dbo.PartyMana ON PartyMana.Dmcod = A01.BJXA0112
                                                                        WHERE     A01.BJXA0111 = 'P1'  and  CanMana = 1
                                                                                AND BJXA0112 = " + strOrganId
                                                                            + " and A01.A00 not in (SELECT A00 FROM dbo.D01_PartyGroup_A01_R WHERE DGroupID <> " + strPartyGroupId
                    + " and  DGroupID IN (SELECT DGroupID FROM D01_PartyGroup_R WHERE D00 =" + strOrganId + "))";//排除其他小组的党员
                // The table is put into the context as returned, even when it has no rows.
                DataTable dt = DataSource.ExecuteQuery(strSQL);
                form.Ctx.Put("dtPartyGroupA01", dt);
                #endregion

                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                form.Ctx.Put("err", ex.Message);
                return mapping.FindForward("error");
            }
        }
    }
}
