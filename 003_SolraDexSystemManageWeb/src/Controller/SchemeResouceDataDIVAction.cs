/*
 * Routes the resource-assignment page by point id. Once nodeid, pointid and systemid are all
 * present, it stores nodeid and pointid in the context and compares the upper-cased pointid with
 * fixed ids. One id loads function groups through GetRoot and forwards to "first". Four others
 * load query-template groups through GetQueryTemplateRoot and forward to "second". Any other id
 * forwards to "success", and a missing parameter forwards to "error".
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.SystemManage.Data;
using System.Collections.Generic;

namespace SolraDex.SystemManage.Web.Controller
{
	/// <summary>
	/// SchemeResouceDataDIVAction 的摘要说明。
	/// </summary>
	/// 
	/// <para>名称:SchemeResouceDataDIVAction</para>
    /// <para>说明:功能授权类</para>
	///

	class SchemeResouceDataDIVAction : Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// All three parameters are required; if any one is missing, everything is skipped and
			// the action forwards to "error".
			if(request["nodeid"] != null && request["pointid"] != null && request["systemid"] != null)
			{
				string nodeid = request["nodeid"].ToString();
				string pointid = request["pointid"].ToString();
				// A non-numeric systemid throws a FormatException here, before anything is put in
				// the context.
				int systemid = Convert.ToInt32(request["systemid"]);				
				form.Ctx.Put("nodeid",nodeid);
				form.Ctx.Put("pointid",pointid);
				SchemePointData ss = new SchemePointData();

				// 后台功能特殊处理
				if(pointid.ToUpper() == "A32C497A-821D-4D87-80A4-D5AC89226631")
				{
					IList all = GetRoot(nodeid ,pointid ,systemid);
					form.Ctx.Put("all",all); 
					return mapping.FindForward("first");
				}

					// 查询功能的特殊处理
				else if(pointid.ToUpper() == "42B07EEA-19B8-441F-8873-DEC8AB786544"||
				     pointid.ToUpper()== "93E39E34-21F3-4CFE-B98B-7281A4A6AA30"||
						pointid.ToUpper()== "E3D05BE0-EA6E-4880-9237-9F5F5FDE673C"||
						pointid.ToUpper()== "638C4288-0EB8-45EC-A502-6991E86E9945")
				{
					IList all =GetQueryTemplateRoot(nodeid, pointid ,systemid);
					form.Ctx.Put("all",all); 
					return mapping.FindForward("second");
				}

				else
				{
					return mapping.FindForward("success");

				}
			}
			return mapping.FindForward("error");
		}
		/// <summary>
		/// Builds one s_Function_Group per row returned for the node and system, stamping each with
		/// the caller's nodeid and systemid. An empty table yields an empty list.
		/// </summary>
		private IList GetRoot(string nodeid , string pointid ,int systemid)
		{
			IList list = new ArrayList();
			SolraDex.User.Data.Function function = new SolraDex.User.Data.Function();
			DataTable dt = function.GetFunction_GroupRoot(nodeid ,systemid);

			for(int k = 0 ; k < dt.Rows.Count ;k++)
			{
				s_Function_Group sfg = new s_Function_Group();
				// The direct cast needs GroupId to come back as a Guid; a DBNull or any other type
				// throws InvalidCastException.
				sfg.GroupId = (Guid) dt.Rows[k]["GroupId"];
				sfg.GroupName = dt.Rows[k]["GroupName"].ToString();
				sfg.NodeId = new Guid(nodeid);
				sfg.SystemId = Convert.ToInt32(systemid);
				list.Add(sfg);			
			}
			return list;
		}
		/// <summary>
		/// Looks up template groups by pointid rather than nodeid. It maps CodeID, CodeName and
		/// CodeValue onto each s_Query_Template_Group, while NodeID comes from the request's
		/// nodeid.
		/// </summary>
		private IList GetQueryTemplateRoot(string nodeid , string pointid ,int systemid)
		{
			IList list = new ArrayList();
			Query_TemplateDao qt = new Query_TemplateDao();
			DataTable dt = qt.GetTemplate_GroupRoot(pointid ,systemid);

			for(int k = 0 ; k < dt.Rows.Count ;k++)
			{
				s_Query_Template_Group sqtg = new s_Query_Template_Group();
				sqtg.GroupID = (Guid) dt.Rows[k]["CodeID"];
				sqtg.GroupName = dt.Rows[k]["CodeName"].ToString();
				sqtg.NodeID = new Guid(nodeid);
				sqtg.CodeValue = dt.Rows[k]["CodeValue"].ToString();
				list.Add(sqtg);			
			}
			return list;
		}

    }
}
