/*
 * Deletes one B00V together with its attached rows. B01Virtual_A00 and B01Virtual_B00 are cleared
 * before the B01Virtual row itself, all in one batch. A missing B00V or a database error forwards
 * to error; otherwise the action forwards to success with a message.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Web;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    ///  删除虚单位
    /// </summary>
    public class DeleteB01VirtualAction : SolraDex.ezWeb.Controller.Action
    {
        public DeleteB01VirtualAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String B00V = (request["B00V"] ?? "").Replace("'", "''");
            if (B00V == "") return mapping.FindForward("error"); 

            #region 删除虚单位
            // The same {0} value fills all three statements, and the child rows are removed before
            // the parent row.
            string sql = "delete from b01virtual_a00 where b00v='{0}'; delete from B01Virtual_B00 where B00V='{0}' ;delete from B01Virtual where B00V='{0}' ;";
            try
            {
                DataSource.ExecuteNonQuery(string.Format(sql, B00V));
            }
            catch (Exception ex) { return mapping.FindForward("error"); }

            form.Ctx.Put("info", "删除虚单位成功!");

            return mapping.FindForward("success");
            #endregion
        }
    }
}
