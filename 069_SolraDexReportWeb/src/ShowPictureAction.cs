/*
 * Replaces a text marker in a Word document with an image. Execute uses fixed names in the temp
 * folder: it opens test.doc and has InsertImage put 123.jpg where the marker text appears.
 * InsertImage saves the changed document as ddd.doc in the same folder, deleting any earlier copy.
 * HandleMergeImage maps a .jpg merge-field value to a file in that folder.
 */
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;

using System;
using System.IO;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;

using Aspose.Word.Reporting;
using Aspose.Word;


namespace SolraDex.Report.Web 
{
	/// <summary>
	/// ShowPictureAction 的摘要说明。
	/// </summary>
	
	internal class ShowPictureAction : SolraDex.ezWeb.Controller.Action
	{
	
		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
		{
			string fname = "test";
			
			string picturePath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
			string wordPath = picturePath + fname + ".doc";
			string senderPath = picturePath + "123.jpg";


			InsertImage(wordPath, "示例人员{6838694C-44E6-AF6B-E00E-45B010D5C8FA}.jpg" , senderPath);

			return mapping.FindForward("success");
		}

		public void InsertImage(string filename, string imageReplace,string imageFilePath)
		{
			FileStream fs = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			Aspose.Word.Document doc = new Aspose.Word.Document(fs);
			DocumentBuilder builder = new DocumentBuilder(doc);

			Body body = doc.Sections[0].Body;
			Paragraphs paragraphs = body.Paragraphs;

			// Only the first section's body is scanned. A run is replaced only if its own text
			// holds the whole marker; a marker split across runs matches at paragraph level but is
			// left in place.
			for(int i = 0; i < paragraphs.Count; i++)
			{
				string paratext = paragraphs[i].GetText();
			
				if(paratext.Contains(imageReplace))
				{
					Runs runs = paragraphs[i].Runs;
					for(int j=0;j<runs.Count;j++)
					{
						Aspose.Word.Run run = runs[j];
						if(run.Text.Contains(imageReplace))
						{
							builder.MoveTo(run);
							builder.InsertImage(imageFilePath);
							paragraphs[i].RemoveChild(run);
						}
					}
				}
			}
			
			string fpath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH;               //虚拟路径
		
			// The filename parameter is reused as the output path, so the input document is never
			// overwritten.
			filename = fpath + "ddd" +".doc";


			if (System.IO.File.Exists(filename))
				System.IO.File.Delete(filename);
			doc.Save(filename);
		}


		private void HandleMergeImage(object sender, MergeImageFieldEventArgs e) 
		{
			// Only values ending in ".jpg" (case-sensitive) get a path; for other values,
			// ImageFileName is left as it was.
			string FileName = (e.FieldValue as string);
			if(FileName.EndsWith(".jpg")) 
			{
				e.ImageFileName = System.IO.Path.Combine(SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH, FileName);
			}
		}




	
	}
}
