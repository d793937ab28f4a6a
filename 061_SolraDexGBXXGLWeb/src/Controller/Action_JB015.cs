/*
 * Lists all BJ015 rows for the view and edits one BJ015 row by bap_sys_id. The edit action loads
 * the row and forwards to "first" when actionUpdate is absent. On the posted form it parses the
 * request into BJ015Form and calls dao.Update with the same id.
 */
using System;
using System.Collections.Generic;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Model;
using System.Collections;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class ListBJ015MessageAction : Action
    {
        public ListBJ015MessageAction()
		{ }

        public override ActionForward Execute(HttpRequest request,
HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BJ015DAO dao = new BJ015DAO();
            IList objects = null;

            // GetPage is called with no paging arguments, and the whole result goes to the view as
            // "objects".
            objects = dao.GetPage();
            

            form.Ctx.Put("objects", objects);

            return mapping.FindForward("success");
        }
    }
    public class UpdateBJ015Action : Action
    {
        //构造方法
        public UpdateBJ015Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string bap_sys_id = request["bap_sys_id"];
            // A missing or empty id returns the error forward before the context is filled.
            if (null == bap_sys_id || "" == bap_sys_id)
            {
                return mapping.FindForward("error");
            }
            else
            {
                form.Ctx.Put("action", "actionUpdate");
                form.Ctx.Put("datasource", new DataSource());
                BJ015DAO dao = new BJ015DAO();
                form.Ctx.Put("dao", dao);

                // 保存基本信息
                if (null == request["actionUpdate"])
                {
                    BJ015 object1 = dao.GetBJ015(bap_sys_id);
                    form.Ctx.Put("object", object1);
                    return mapping.FindForward("first");
                }
                else
                {
                    BJ015Form actionForm = form as BJ015Form;

                    actionForm.ParseRequest(request);
                    
                    // The save goes through the DAO with no name check and no DoObbevik call,
                    // unlike the JB01 and JB03 updates.
                    dao.Update(actionForm.Data, bap_sys_id);
                    return mapping.FindForward("success");
                }
            }
        }
    }
}
