/*
 * Edits one BJ108 record named by bap_sys_id. The first visit, without actionUpdate, loads the
 * record and shows the form. A submit reloads the record, takes DmCpt and DmHnd from the request,
 * checks the name and updates. pageno is passed through to the page when present.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
namespace SolraDex.User.Web.Controller
{
	public class UpdateBJ108Action :SolraDex.ezWeb.Controller.Action
	{
		//构造函数
		public UpdateBJ108Action()
		{

		}
		/// <summary>
		/// 修改归口信息方法
		/// </summary>
		/// <param name="request">Http请求</param>
		/// <param name="response">Http响应</param>
		/// <param name="form">表单对象</param>
		/// <param name="mapping">映射对象</param>
		/// <returns>返回值</returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string theid = null;
			if ((request["pageno"] ?? "") != "") 
			{
				 form.Ctx.Put("pageno",request["pageno"]);
			}
			// A missing id becomes an empty string, which leads to the error forward.
			theid =(request["bap_sys_id"]??"");
			if (theid =="")
				return mapping.FindForward("error");
			form.Ctx.Put("action","actionUpdate");
			form.Ctx.Put("datasource",new DataSource());
			BJ108DAO bj108=new BJ108DAO();
			form.Ctx.Put("dao",bj108);
			Z_NodeTreeDAO node=new Z_NodeTreeDAO ();
			System.Collections.IList list=null;
			list=node.GetPage();
			// The node tree, DAO and DataSource are put in the context before the branch, so both
			// the form and the error page have them.
			form.Ctx.Put("objectNode",list);

			if (request["actionUpdate"] == null )
			{
				BJ108 data = bj108.GetBJ108(theid);
				form.Ctx.Put("object",data);
				return mapping.FindForward("first");
			}
			else
			{
                BJ108 data = bj108.GetBJ108(theid);
                // DmCpt is copied into DmAbr1, DmAbr2 and InpAbr, so all four match after an edit.
                // Fields not set here keep their stored values.
                data.DmCpt = request["DmCpt"];
                data.DmAbr1 = request["DmCpt"];
                data.DmAbr2 = request["DmCpt"]; 
                data.InpAbr = request["DmCpt"];
                data.DmHnd = request["DmHnd"];
                //名称是否重复检查
                if (bj108.IsExist(data.DmCpt, data.Dmcod))
                {
                    // On a duplicate name, the edited record and the id are passed back with the
                    // message so the form can be shown again. IsExist also receives this record's
                    // Dmcod.
                    form.Ctx.Put("object", data);
                    form.Ctx.Put("id", theid);
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的归口!", data.DmCpt));
                    return mapping.FindForward("error");
                }
                // The update is keyed by the id from the request.
                bj108.Update(data, theid);
				return mapping.FindForward("success");// success
			}
		}
	}
}
