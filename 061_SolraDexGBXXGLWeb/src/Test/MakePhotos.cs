/*
 * Lists one photo file name per A01 row, copies a template image onto every name not yet present
 * in a fixed folder, then forwards to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Test
{
	internal class MakePhotos:SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request, 
			HttpResponse response, 
			ActionForm form, 
			ActionMapping mapping)
		{
			// Rows with a null or blank BJXA0106 get a name built from their A00 value in braces
			// plus .jpg, so every row yields a file name.
			string s="SELECT CASE WHEN ISNULL(BJXA0106,'')<>'' THEN BJXA0106 ELSE '{'+CONVERT(NVARCHAR(50),A00)+'}.jpg' END AS photoname "+
				" FROM dbo.A01" ;
			System.Data.DataTable dt1=DataSource.ExecuteQuery(s);
			string Grassfile="F:\\示例用户\\01-示例项目\\5 SRC\\A-源代码\\BAPPortal\\照片\\";
			string file = "{00000000-0000-0000-0000-000000000000}.jpg" ;
			string fileName ="";
			if(dt1.Rows.Count>0)
			{
				for(int i=0;i<dt1.Rows.Count;i++)
				{
					fileName =Grassfile + dt1.Rows[i][0].ToString();			
					if(! System.IO.File.Exists(fileName))
					{
						System.IO.File.Copy(Grassfile + file,fileName);
					}
				}
			}
			return mapping.FindForward("success");
		}
	}
}
