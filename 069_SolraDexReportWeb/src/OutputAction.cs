/*
 * Prepares a stored Word template for opening in the browser. It records the request's ObjectID,
 * DataObjectName, ObjectIDName and filename in static fields. It loads the first s_System_Files
 * row whose FileName matches filename with LIKE. It writes the row's bytes to
 * modules\report\doc\<filename>.doc under the application path. Finally it puts "<filename>.doc"
 * into the view context as fileName.
 */
using SolraDex.Report.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System;
using System.Data.SqlClient;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;



/// <summary>
/// 已选模板 - OutputAction
/// </summary>
///
namespace SolraDex.Report.Web 
{
	public class OutputAction:SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// These fields are static, so all requests share them and every call to Execute overwrites
		/// them.
		/// </summary>
		public static string _objectId;			//主体或者是证件的ID或者其他的什么ID
		public static string _dataObjectName;		//数据提取名
		public static string _objectIdName;
		public static string fname;				
	
		/// <summary>
		/// 当输出页面的时候，程序会跳转到该处。
		/// 首先，根据输出文档的文件名和对应的到具体的内存数据库去找相应的文档，然后把该文件保存到指定的虚拟路径下，
		/// 最后在浏览器端打开该文件。
		/// </summary>
		/// <param name="request"></param>
		/// <param name="response"></param>
		/// <param name="form"></param>
		/// <param name="mapping"></param>
		/// <returns></returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
		{
			_objectId = request.QueryString["ObjectID"].ToString();	
			_dataObjectName = request.QueryString["DataObjectName"].ToString();
			_objectIdName = request.QueryString["ObjectIDName"].ToString();	
			string fileName = request["filename"].ToString();
			fname = fileName;
			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
			//得到数据库中文件名对应的文档内容。

			SqlDataAdapter myDataAdapter = new SqlDataAdapter("select FileData from s_System_Files where FileName like @fileName", myConnection);
			// The file name is used as a LIKE pattern, so % or _ in it also match other names;
			// only the first row is used.
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@fileName", fileName);
			DataSet myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"temdata");
			DataTable dt = new DataTable();
			dt = myDataSet.Tables["temdata"];
			
			String url = ""; 
			url  = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" + fileName + ".doc";
			
			 // If no row matches, this line throws; a DBNull FileData fails the cast.
			 byte[] File = (byte[]) dt.Rows[0][0];
			///如果从数据库取到了模板内容
			if(File.Length != 0)		//说明从数据库中读取到了字节流	
			{
				//将文档保存到虚拟路径下
				if (System.IO.File.Exists(url))
					System.IO.File.Delete(url);
				// An empty byte array leaves any existing file untouched; otherwise the old file
				// is deleted and written again.
				FileStream fs = new FileStream(url, FileMode.Create);
				fs.Write(File,0,File.Length);
				fs.Close();
			}

			object fileName2;
			fileName2 = fileName + ".doc";

			// The view receives only the file name with .doc appended, not the full path.
			form.Ctx.Put("fileName",fileName2);

 			return mapping.FindForward("success");
		}
	}
}
