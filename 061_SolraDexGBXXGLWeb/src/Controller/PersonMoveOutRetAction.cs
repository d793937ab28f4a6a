/*
 * Undoes a pending move-out. With sqlType "quashPerson" it sets the given A01_node_move row to
 * state '4' with the current end time and sets bjxa0109 of the person's A01 row to 1. It then
 * passes the person id to DoObbevik for A01 and A01_node_move with handle type 3. Any "info"
 * parameter is echoed into the context, and the action always forwards to "success".
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class PersonMoveOutRetAction : Action
    {
        public PersonMoveOutRetAction()
        {

        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // sqlType must be present; a missing value throws when ToString is called on null.
            string sqlType = request["sqlType"].ToString();
            string rid = string.Empty;
            string A00 = string.Empty;
            #region 调岗撤销
            if (sqlType == "quashPerson")
            {
                rid = (request["rid"] ?? "").ToString();
                A00 = (request["a00"] ?? "").ToString();
                // Both updates run as one batch; rid and a00 have quotes doubled before
                // formatting.
                string sql = " update a01_node_move set state='4',endtime=getdate() where rid='{0}' ;update a01 set bjxa0109=1 where a00='{1}' ";
                DataSource.ExecuteNonQuery(string.Format(sql, rid.Replace("'", "''"), A00.Replace("'", "''")));
            }

            #endregion

            if ((request["info"] ?? "") != "")
                form.Ctx.Put("info", request["info"] ?? "");

            try
            {
                // tm holds one entry per table named in datass, both the same person id. This step
                // runs for any sqlType, with an empty id when the undo branch was not taken.
                string[] tm = new string[] { A00.Replace("'", ""), A00.Replace("'", "") };
                string datass = "A01,A01_node_move";
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] tt = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)3, (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)3 };
                ObbevikCommon.DoObbevik(tm, datass, null, tt, "人员调出回退:" + datass);
                
            }
            catch (Exception)
            {
                // A failure here still forwards to "success" without setting "info".
                return mapping.FindForward("success");
            }

           

            return mapping.FindForward("success");
        }


    }

}
