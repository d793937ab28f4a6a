/*
 * Accepts an uploaded photo, checks its width-to-height ratio and byte size, and saves it as
 * FileName.jpg under the ZHAOPIAN_PATH folder. It then records the file name in A01.BJXA0106 for
 * the matching A00 and calls CommonDAO.updatePicObbevik. Check outcomes go back through the result
 * key on the success forward; an empty FileName or a path outside the folder forwards to error
 * instead.
 */
using System;
using System.IO;
using System.Configuration;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;
using System.Drawing;

namespace SolraDex.FormDesign.Web
{
	public class UploadPicAction:Action
	{
		public UploadPicAction()
		{
		}

		#region Action 成员
		public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			HttpFileCollection hfc=request.Files;
			if(hfc.Count>0)
			{
				HttpPostedFile file=request.Files[0];
				try
				{
					Image image=Image.FromStream(file.InputStream);
					float height=image.Height;
					float width=image.Width;
					// A zero height becomes 1 so the division below cannot divide by zero.
					if(height==0)
					{
						height=1;
					}
					float hw=width/height;
					// Only ratios from 0.75 to 0.85 pass: a 300×375 image gives 0.8 and passes,
					// while a 400×400 one gives 1.0 and is rejected as error1.
					if(hw<0.75||hw>0.85)
					{
						form.Ctx.Put("result", "error1");
						return mapping.FindForward("success");
					}
				}
				catch(Exception e)
				{
					// An image that cannot be read records the message under error but still goes
					// on to the size check and the save.
					string s=e.Message;
					form.Ctx.Put("error", s);
				}

				//限制大小  单位K
				int limitsize=200;
				try
				{
					// A missing or non-numeric ZHAOPIAN_SIZE keeps the 200 KB default, and with
					// 200 the limit is 204800 bytes.
					limitsize=int.Parse(System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_SIZE"]);
				}
				catch(Exception e1)
				{
					string s1 = e1.Message;
				}
                              
				//以下是不可以上传的情况         
				if(file.ContentLength>1024*limitsize)   
				{                
					form.Ctx.Put("result", "error");    
					return mapping.FindForward("success");   
				}            


				//保存的地址            
				string fileName;             
				fileName= System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];             
				if(!fileName.EndsWith("/")&&!fileName.EndsWith("\\"))               
					fileName=fileName+"/";

				//改名字                       
				string name1;             
				name1=request["FileName"]+string.Empty;             
				if(name1==string.Empty)           
				{              
					return mapping.FindForward("error"); 
				}    
	
				if(fileName.IndexOf(":") == -1)
				{
					name1 = Constant.AppPath;   
		
					name1 += fileName;   
				}
				else
				{
					name1 = fileName;
				}

	
				string photoFolder = name1;
				name1=name1+request["FileName"]+".jpg";             
				if(!IsInsideFolder(photoFolder, name1))
				{
					return mapping.FindForward("error");
				}
				if(File.Exists(name1))   
					File.Delete(name1); 
				file.SaveAs(name1);
				#region 设置数据库中的照片路径

				// The saved path ends in .jpg, so its last 42 characters are a 38-character
				// FileName plus the extension, and the first 38 of those are taken as the A00 key.
				string seekName=name1.Substring(name1.Length-42,42);
				string a00= seekName.Substring(0,38);
				string sql = "Update A01 set BJXA0106='"+seekName.Replace("'","''")+"' where A00='"+a00.Replace("'","''")+"'"; 

				DataSource.ExecuteNonQuery(sql);

				CommonDAO.updatePicObbevik(a00);		

				#endregion



				form.Ctx.Put("result", "success");
			}
			return mapping.FindForward("success");
		}

		#endregion

		/// <summary>
		/// Resolves both paths and tests, ignoring case, that the file's full path starts with the
		/// folder plus a trailing separator; a FileName such as ..\x resolves outside and fails.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			string root = Path.GetFullPath(folder);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

	}
}
