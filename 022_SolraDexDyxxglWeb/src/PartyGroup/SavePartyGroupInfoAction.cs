/*
 * Saves a party group and its member list. With OpType "add", it takes a new id from the database,
 * then inserts the group row and one link row per posted A00. With "edit", it deletes the group's
 * rows and inserts them again under the same id. Any other OpType writes nothing but still
 * forwards to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.Dyxxgl.Data;
using SolraDex.FormDesign.Data;

namespace SolraDex.Dyxxgl.Web.PartyGroup
{
    /// <summary>
    /// 保存党小组信息
    /// </summary>
    public class SavePartyGroupInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSQL = "";
            try
            {
                string strOpType = request["OpType"] ?? "";
                string strOrganId = (request["organId"] ?? "").Replace("'", "''");
                string strPartyGroupId = (request["partyGroupId"] ?? "").Replace("'", "''");
                string strPartyGroupName = (request["partyGroupName"] ?? "").Replace("'", "''");
                string strA00s = (request["A00s"] ?? "").Replace("'", "''");

                // Missing organization, name or members is reported through err on the success
                // forward, so the same page shows the message.
                if (string.IsNullOrEmpty(strOrganId) || string.IsNullOrEmpty(strPartyGroupName) || string.IsNullOrEmpty(strA00s))
                {
                    form.Ctx.Put("err", "参数不对，请确认组织、党小组名、党小组成员等信息是否完善");
                    return mapping.FindForward("success");
                }
                // Example: A00s "x,y" becomes " ( select 'x' a00  UNION SELECT 'y' a00  ) allA00",
                // a derived table with one a00 row per member for the INSERT ... SELECT below.
                strA00s = strA00s.Replace(",", "' a00  UNION SELECT '");
                strA00s = " ( select '" + strA00s + "' a00  ) allA00";
                if (strOpType == "add")
                {
                    // The new group id is the GUID returned by SQL Server's newid(); any posted
                    // partyGroupId is ignored for add.
                    strPartyGroupId = "" + Data.DataSource.ExecuteScalar("select newid()");
                    Data.DataSource.ExecuteNonQuery(String.Format("INSERT INTO dbo.D01_PartyGroup_R ( DGroupID, D00, DGroupName) select '{0}','{1}','{2}'",
                        strPartyGroupId, strOrganId, strPartyGroupName));
                    Data.DataSource.ExecuteNonQuery(String.Format("INSERT INTO dbo.D01_PartyGroup_A01_R ( RID, DGroupID, A00) select newid(),'{0}',a00 from {1}",
                       strPartyGroupId, strA00s));
                }
                else if (strOpType == "edit")
                {
                    //del
                    Data.DataSource.ExecuteNonQuery(String.Format(@" DELETE FROM  dbo.D01_PartyGroup_R where DGroupID = '{0}'",
                     strPartyGroupId, strOrganId));
                    // This clears the member links. Together with the group row deleted just
                    // above, the group is emptied, so the inserts below recreate it under the same
                    // id with the posted organization, name and members.
                    Data.DataSource.ExecuteNonQuery(String.Format(@" DELETE FROM  dbo.D01_PartyGroup_A01_R where DGroupID = '{0}' ",
                    strPartyGroupId));
                    //add
                    Data.DataSource.ExecuteNonQuery(String.Format("INSERT INTO dbo.D01_PartyGroup_R ( DGroupID, D00, DGroupName) select '{0}','{1}','{2}'",
                       strPartyGroupId, strOrganId, strPartyGroupName));
                    // Each posted a00 gets its own newid() RID.
                    Data.DataSource.ExecuteNonQuery(String.Format("INSERT INTO dbo.D01_PartyGroup_A01_R ( RID, DGroupID, A00) select newid(),'{0}',a00 from {1}",
                       strPartyGroupId, strA00s));
                }
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // The exception message reaches the error view under err.
                form.Ctx.Put("err", ex.Message);
                return mapping.FindForward("error");
            }
        }
    }
}
