/*
 * Serves three transfer pages, chosen by the type parameter: SQ is the start-transfer form, CX is
 * the query of transfers, and CP cancels a held transfer and then re-queries. The user's JB01
 * codes are collected first from direct user rights and role rights, and made into a quoted list
 * that limits the CX and CP queries. Each branch picks its own forward name.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 查询调动干部
    /// PostParams:type--不同页面的判断参数
    /// </summary>
    internal class ChangePageAction : ezWeb.Controller.Action
    {
        public ChangePageAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //SQ--StartTransfer、CX--QueryResult、CP--CancelPerson
            //type参数在这边用来区分不同的页面
            string type = request["type"];
            string forward = "";
            string nodeID = UserRight.GetNodeId();
            string userID = UserRight.GetUserId();
            string persondt = request["party"] ?? "";
            string yearMonth = request["time"] ?? "";
            string resultSql = "";

            // Direct grants count only when RightValue is '1'. Role grants count when rightValue
            // is '2' or null, because isnull maps null to '2'. The union removes duplicate codes.
            string sql = "select dmcod from Bap_User_JB01_R where UserID = '" + userID + "' and nodeid = '" + nodeID + "' and RightValue='1' "
                    + "union "
                    + "select dmcod from Bap_Role_JB01_R brjr  inner join BAP_USER_ROLE bur on brjr.RoleID = bur.Role_ID and bur.User_ID = '" + userID + "' where brjr.nodeid='" + nodeID + "' and isnull(brjr.rightValue,'2')='2'";

            DataTable jb01dt = DataSource.ExecuteQuery(sql);

            string RoleJB01 = string.Empty;

            // RoleJB01 takes only the first code returned. It stays empty when the user has no
            // codes.
            if (jb01dt.Rows.Count > 0)
                RoleJB01 = jb01dt.Rows[0]["dmcod"] + "";

            string dmcodString = "";
            for (int i = 0; i < jb01dt.Rows.Count; i++)
            {
                string dmcod = jb01dt.Rows[i]["dmcod"] + "";
                dmcodString = dmcodString == "" ? dmcod : dmcodString + "," + dmcod;
            }

            // For example, "a,b" becomes "'a','b'". With no codes the result is "''", so the IN
            // list still parses but matches only an empty code.
            dmcodString = "'" + dmcodString.Replace(",", "','") + "'";//a,b,c

            string userjb01editright = UserRight.GetJB01EditRight();

            //type参数在这边用来区分不同的页面
            TransferDataDAO transferDAO = new TransferDataDAO();
            DataTable resultdt = new DataTable();
            
            // A missing or unknown type leaves forward empty, so FindForward receives "".
            switch (type)
            {
                case "SQ":
                    //调动干部界面
                    string jb01 = "select JB01.Dmcod,JB01.Dmcpt from JB01 inner join (" + userjb01editright + ") ur on ur.Dmcod = JB01.Dmcod";
                    DataTable rightdt = DataSource.ExecuteQuery(jb01);
                    form.Ctx.Put("rightdt", rightdt);
                    forward = "SQsuccess";
                    break;
                case "CX":
                    //发起调动的查询界面
                    string status = request["Status"] ?? "";
                    // The DAO fills resultSql by ref. It is passed to the view as reSql.
                    resultdt = transferDAO.Get_PartQueryResult("", status, dmcodString, "", "", RoleJB01, "", ref resultSql);
                    form.Ctx.Put("PQRdt", resultdt);
                    form.Ctx.Put("reSql", resultSql);
                    form.Ctx.Put("datasource", new DataSource());
                    forward = "CXsuccess";
                    break;
                case "CP":
                    //暂存之后取消调动干部
                    string personID = request["personID"];
                    string rid = request["rid"];
                    string status2 = request["Status"] ?? "";

                    // The cancel runs before the re-query so the refreshed list no longer shows
                    // the cancelled person.
                    transferDAO.CancelTransferPerson(personID, rid);
                    resultdt = transferDAO.Get_PartQueryResult("", status2, dmcodString, "", "", RoleJB01, "", ref resultSql);
                    form.Ctx.Put("reSql", resultSql);
                    form.Ctx.Put("PQRdt", resultdt);
                    forward = "CPsuccess";
                    break;
                default: break;
            }

            return mapping.FindForward(forward);
        }
    }
}
