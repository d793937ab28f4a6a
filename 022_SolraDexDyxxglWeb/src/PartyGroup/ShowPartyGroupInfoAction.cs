/*
 * Prepares the party-group form. OpType and partyGroupId come from the request, or else from
 * values already in the context. For add, it only forwards. For edit, it puts the group's name,
 * organization id and organization name into the context. A missing OpType is reported through err
 * on the success forward.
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
    /// 显示党小组详细信息
    /// </summary>
    public class ShowPartyGroupInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSQL = "";
            try
            {
                string strOpType = request["OpType"] ?? "";
                string strPartyGroupId = request["partyGroupId"] ?? "";

                if (string.IsNullOrEmpty(strOpType))
                {
                    // Concatenating with "" turns a null context value into an empty string, so
                    // the check below covers both cases.
                    strOpType = "" + form.Ctx.Get("OpType");
                }
                if (string.IsNullOrEmpty(strOpType))
                {
                    form.Ctx.Put("err", "请指定编辑类型：添加或编辑");
                    return mapping.FindForward("success");
                }

                if (strOpType == "add")
                {
                    return mapping.FindForward("success");
                }
                else if (strOpType == "edit")
                {
                    if (string.IsNullOrEmpty(strPartyGroupId))
                    {
                        strPartyGroupId = "" + form.Ctx.Get("partyGroupId");
                    }
                    if (string.IsNullOrEmpty(strPartyGroupId))
                    {
                        // With no id from the request or the context, the all-zero GUID string is
                        // used so the query still receives a quoted literal.
                        strPartyGroupId = "00000000-0000-0000-0000-000000000000";
                    }
                    // Quotes inside the id are doubled, and the whole id is wrapped in quotes
                    // before it is spliced into the WHERE clause.
                    strPartyGroupId = "'" + strPartyGroupId.Replace("'", "''") + "'";
                    #region dtPartyGroup
                    // A LEFT JOIN to PartyMana on D00 supplies the organization name, returned as
                    // D0101.
                    strSQL
                        = @"  SELECT partygroup.DGroupID ,
                                                                            partygroup.D00 ,
                                                                            partygroup.DGroupName ,
                                                                            PartyMana.DmCpt D0101
                                                                            
                                                                    FROM   dbo.D01_PartyGroup_R partygroup
                                                                            LEFT JOIN dbo.PartyMana ON PartyMana.Dmcod = partygroup.D00
                                                                    WHERE  CanMana = 1 AND partygroup.DGroupID = " + strPartyGroupId
                        + @"    ORDER BY partymana.dmcpt,dgroupname
                                                                    ";
                    DataTable dtPartyGroupWork = DataSource.ExecuteQuery(strSQL);
                    // Only the first row is read. When nothing matches, none of the three keys is
                    // set and the page finds them absent.
                    if (dtPartyGroupWork != null && dtPartyGroupWork.Rows.Count > 0)
                    {
                        form.Ctx.Put("partyGroupName", "" + dtPartyGroupWork.Rows[0]["DGroupName"]);
                        form.Ctx.Put("organId", "" + dtPartyGroupWork.Rows[0]["D00"]);
                        form.Ctx.Put("organName", "" + dtPartyGroupWork.Rows[0]["D0101"]);
                    }
                    #endregion
                    return mapping.FindForward("success");
                }
                // Any OpType other than add or edit also ends in success with nothing loaded.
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
