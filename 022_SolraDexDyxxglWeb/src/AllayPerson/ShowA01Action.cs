/*
 * Loads a person's record tables for the view: A01, A37, A39, BJJA99, and the highest education,
 * degree and title. Each table is fetched from Person with the person id, the node id and the
 * fixed code "P3", and is stored in the form context. Both ids come from the request or, failing
 * that, the form context. When either id is missing, the keys are filled with null and the result
 * is still "success". It also records the photo path, or an empty string when no photo file
 * exists, and passes on the noheader flag.
 */
using System;
using System.Data;
using System.Web ;
using SolraDex.Dyxxgl.Data.Person ;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Configuration;

namespace SolraDex.Dyxxgl.Web.AllayPerson
{
	/// <summary>
	/// 文件名： 按ID查看A01人员信息ACTION类.
	/// 时间： 2006-07-07
	/// 描述： 查看A01人员信息.
	/// </summary>
	public class ShowA01Action : ezWeb.Controller.Action
	{
		#region Action创建的地方
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			try
			{
                // Passed unchanged as the last argument to every Person getter below.
                string positi = "P3";


                string personid = "";
				string nodeid = "";
                string noHeader = request["noheader"] == null ? "" : request["noheader"];

					personid=request["personid"]==null?"":request["personid"];

				nodeid=request["nodeid"]==null?"":request["nodeid"];

				if(personid=="")
				{
					personid = form.Ctx.Get("personid")+"";
				}
				if(nodeid=="")
				{
					nodeid = form.Ctx.Get("nodeid")+"";
				}
				// Both ids are required, and a missing one yields empty keys rather than an error.
				if(personid=="" || nodeid=="" )
				{
					form.Ctx.Put("A01s", null);
					form.Ctx.Put("A37s",null);
					form.Ctx.Put("A39s",null);
					form.Ctx.Put("BJJA99s",null);
					form.Ctx.Put("SuperXueli",null );
					form.Ctx.Put("SuperXueWei",null );
					form.Ctx.Put("SuperZhicheng",null );
					return mapping.FindForward("success");
				}

				DataTable lst;
				lst = Person.GetPersonA01(personid,nodeid,positi);
				form.Ctx.Put("A01s", lst);
				lst = Person.GetPersonA37(personid,nodeid,positi);
				form.Ctx.Put("A37s", lst);
				lst = Person.GetPersonA39(personid,nodeid,positi);
				form.Ctx.Put("A39s", lst);
				lst = Person.GetPersonBJJA99(personid,nodeid,positi);
				form.Ctx.Put("BJJA99s", lst);
				
				lst = Person.GetPersonSuperXueli(personid,nodeid,positi);
				form.Ctx.Put("SuperXueli", lst);
				lst = Person.GetPersonSuperXuewei(personid,nodeid,positi);
				form.Ctx.Put("SuperXuewei", lst);
				lst = Person.GetPersonSuperZhicheng(personid,nodeid,positi);
				form.Ctx.Put("SuperZhicheng", lst);

                string strShippath = ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];

                // The photo name wraps the id in braces, so id abc gives ZHAOPIAN_PATH +
                // "/{abc}.jpg".
                string strPath = strShippath + "/" + (personid != "" ? "{" + personid + "}.jpg" : "{00000000-0000-0000-0000-000000000002}.jpg");

                // Existence is tested under the application path, but the stored value is the
                // relative path, or an empty string when no file is there.
                form.Ctx.Put("ZPPath", (System.IO.File.Exists(ezWeb.Constant.AppPath + strPath) ? strPath : ""));

                form.Ctx.Put("noheader", noHeader);

				return mapping.FindForward("success");
			}
			catch(Exception)
			{
				// The exception is dropped without an errInfo message, unlike the delete action.
				return mapping.FindForward("error");
			}
		}
		#endregion Action创建的地方
			
	}
}
