/*
 * Deletes one or several BJ108 records named by bap_sys_id. Any record whose Attribute is 0 is
 * kept. The temp marker tells the success page what happened: it is empty when everything was
 * deleted, 3 when a record in a list was kept, and 2 when a single record was kept.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	///		删除 DeleteBJ108Action 的摘要说明。
	/// </summary>
	public class DeleteBJ108Action :SolraDex.ezWeb.Controller.Action
	{
		//构造函数
		public DeleteBJ108Action()
		{
		}

		/// <summary>
		/// 删除归口信息方法
		/// </summary>
		/// <param name="request">Http请求</param>
		/// <param name="response">Http响应</param>
		/// <param name="form">表单对象</param>
		/// <param name="mapping">映射对象</param>
		/// <returns>返回值</returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string theid = request["bap_sys_id"];
			if (theid == null || theid=="")
				return mapping.FindForward("error");
			BJ108DAO bj108=new BJ108DAO();
            string temp = "";
			// Only a comma after the first character makes this a list. The ids are then split
			// from the posted form value of bap_sys_id.
			if(theid.IndexOf(",")>0) 
			{
				string[] theids = request.Form["bap_sys_id"].ToString().Split(',');
				for (int i = 0; i < theids.Length; i++)
				{

                    // Each record is read before deletion so that its Attribute can be checked.
                    // The loop carries on past kept records.
                    BJ108 data = bj108.GetBJ108(theids[i]);
                    //如Attribute为0，则不允许删除
                    if (data.Attribute != 0)
                        bj108.Delete(theids[i]);
                    else
                        temp = "3";  
				}
			}
			else
			{
                // In the single-id case the same Attribute check applies, but the marker is 2
                // instead of 3.
                BJ108 data = bj108.GetBJ108(theid);
                if (data.Attribute != 0)
                    bj108.Delete(theid);
                else
                    temp = "2";  
			}
            //标示符标示是否有无法删除的数据
            form.Ctx.Put("temp", temp);
			return mapping.FindForward("success");
		}
	}
}
