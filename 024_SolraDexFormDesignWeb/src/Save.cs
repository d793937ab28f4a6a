/*
 * Handles a form post by turning the fields into a name/value table and saving it through
 * CommonDAO.Save. For tables A22 and BJJA56 it then stores uploaded files against the last value
 * Save returned. Any failure puts its message under "error" and forwards to error; on success the
 * returned values are exposed as arrPKValue.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;


namespace SolraDex.FormDesign.Web
{
	public class Save:Action
	{
		public Save()
		{
		}

		#region 实现抽象类

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			#region 获取前台的信息

			string[] keys = request.Form.AllKeys;

			System.Collections.Hashtable paraName_ValueTable = new System.Collections.Hashtable(keys.Length);
			for(int i=0;i<keys.Length;i++)
			{
				int indexOfRule_1 = keys[i].IndexOf("_hidden");

				string ss = keys[i];

				if(indexOfRule_1 != -1 )
				{
					continue;

				}

				// A field named exactly "_" is never passed to Save.
				if(keys[i].ToString().Equals("_"))
				{
					continue;
				}


				//修改简干表照片问题
				//其中一个表单(干部基本信息例外)若不支持人员信息修改时，将不显示'表格取名为A00的控件，而采用hidden方式
				//而此时动态生成的表格有A00控件，值为空，提交后引起前台异常，故此处去除该控件的提交
				if(keys[i].ToString()=="A00" && (request.Form[keys[i]]+"")=="")
				{
					continue;
				}

				
				// As in Delete, a key+"_hidden" field, when present, supplies the value for key.
				// Form keys are unique, so Add never sees a duplicate.
				paraName_ValueTable.Add(keys[i],(request.Form[keys[i] + "_hidden"]==null ? request.Form[keys[i]] : request.Form[keys[i]+ "_hidden"] ));
			}

			#endregion

			CommonDAO dao = new CommonDAO();
			string[] values;
			// Everything inside the try ends in the error forward with the exception message,
			// including a post with no Table field, which fails at the switch.
			try
			{
				//*******************保存表单数据*******************
				values = dao.Save(paraName_ValueTable);
				//**************上传照片***********************
				switch(paraName_ValueTable["Table"].ToString())
				{
					case "A22":
						//保存表彰情况照片
						UploadFiles.A22(values[values.Length-1],paraName_ValueTable,request.Files);
						break;
					case "BJJA56":
						//保存教育培训结训证书
						UploadFiles.BJJA56(values[values.Length-1],paraName_ValueTable,request.Files);
						break;
					default:
						break;
				}
			}
			catch(Exception ex)
			{
				form.Ctx.Put("error",ex.Message);
				return mapping.FindForward("error");
			}
			form.Ctx.Put("arrPKValue",values);
			return mapping.FindForward("success");
		}

		#endregion
	}
}
