/*
 * Records a transfer request for one person. It passes the applicant, the target JB01 code, the
 * node and the user id to TransferDataDAO.Save_TransferPerson, and always forwards to success.
 */
using System;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 保存调动干部
    /// PostParams:personID--干部ID
    ///            continueTime--申请人
    ///            jb01Dmcod--拟调入高管
    /// </summary>
    internal class SaveTransferPersonAction : ezWeb.Controller.Action
    {
        public SaveTransferPersonAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string person_id = request["personID"];
            // The applicant arrives in the continueTime parameter.
            string applyer = request["continueTime"];
            string desJB01 = request["jb01Dmcod"];
            string nodeID = UserRight.GetNodeId();
            string userID = UserRight.GetUserId();

            TransferDataDAO dao = new TransferDataDAO();
            // Missing parameters reach the DAO as null.
            dao.Save_TransferPerson(person_id, applyer, desJB01, nodeID, userID);

            return mapping.FindForward("success");
        }
    }
}
