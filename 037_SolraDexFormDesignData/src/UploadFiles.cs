/*
 * Saves posted files under a fixed attachment folder and records the stored file names in table
 * columns. The A22, BJJA56 and A103 handlers each call SaveFiles, which gets the folder from
 * GetFilePath (creating it first), and then write the resulting name through DataSource. A22 and
 * BJJA56 store the bare name of the first posted file. A103 stores HTML download buttons for three
 * named upload fields.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
namespace SolraDex.FormDesign.Data
{
	public class UploadFiles
	{
		/// <summary>
		/// Folder under the application path; A103 turns its backslashes into forward slashes when
		/// it builds download links.
		/// </summary>
		static string path = @"\Resource\AttachMent\信息集上传文件\";
		public UploadFiles()
		{
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a '...' SQL literal; null passes
		/// through, and string.Format renders it as empty.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'","''");
		}

		#region 附件上传 TreeNode
		public static void A22(string id,System.Collections.Hashtable ht,HttpFileCollection upLoadFileCol )
		{
			if(upLoadFileCol.Count==0)
			{
				return ;
			}
			string maxFileName="";//最大附件名称名称
			// The id may be either the A00 key or the RecordID itself; appending "" to the scalar
			// turns a missing row (null) into an empty pid.
			string sql=@"select RecordID from A22 where A00='{0}' or RecordID='{0}'";
			sql=string.Format(sql,SqlText(id));
			string pid=DataSource.ExecuteScalar(sql)+"";
			try
			{
				// Only the first posted file is used; maxFileName gets the timestamp-prefixed
				// stored name, or stays empty if the file had no content or name, and that value
				// goes into A2255.
				SaveFiles(upLoadFileCol[0],ref maxFileName );
				sql=@"update A22 set A2255='{0}' where recordid='{1}'";
				sql=string.Format(sql,SqlText(maxFileName),SqlText(pid));
				DataSource.ExecuteNonQuery(sql);
			}
			catch
			{
			
			}
			
		}
		#endregion
	
		#region 文件上传 bjja56
		public static void BJJA56(string id,System.Collections.Hashtable ht,HttpFileCollection upLoadFileCol )
		{
			if(upLoadFileCol.Count==0)
			{
				return ;
			}
			string maxFileName="";//最大附件名称名称
			string sql;
			// Same flow as A22, but keyed by A00 directly with no lookup.
			string jaid=id;
			try
			{
				SaveFiles(upLoadFileCol[0],ref maxFileName );
				sql=@"update BJJA56 set bjja5604='{0}' where A00='{1}'";
				sql=string.Format(sql,SqlText(maxFileName),SqlText(jaid));
				DataSource.ExecuteNonQuery(sql);
			}
			catch
			{
			}
		}
		#endregion
	
		#region 邮编地名文件上传 a103
		public static void A103(string id,System.Collections.Hashtable ht,HttpFileCollection upLoadFileCol )
		{
			if(upLoadFileCol.Count==0)
			{
				return ;
			}
			// Each variable gets the stored name of the file posted under the field of the same
			// name, or stays empty.
			string A10306="";string A10307="";string A10308="";//最大附件名称名称
			string pid=id;
			// Quotes are doubled because the whole button is later placed inside a SQL literal,
			// where '' reads back as one quote.
			string title="<input type=''button'' onclick="+'"'+"openurl4down(''{0}'')"+'"'+" value="+'"'+"下载"+'"'+"/>";
			string sql;
			try
			{
				SaveFiles(upLoadFileCol["A10306"],ref A10306 );
				SaveFiles(upLoadFileCol["A10307"],ref A10307 );
				SaveFiles(upLoadFileCol["A10308"],ref A10308 );
				
				// Placeholders are unquoted so each can take either a quoted literal or the
				// column's own name.
				sql=@"update a103 set a10306={0} ,a10307={1},a10308={2} where recordid='{3}'";

				// An empty name maps to the column itself, leaving it unchanged. Otherwise the
				// slash path plus name is escaped for JavaScript, then for the HTML attribute,
				// then for SQL; each layer wraps the one before. For example, X-a.txt yields
				// openurl4down('/Resource/AttachMent/.../X-a.txt').
				A10306=A10306==""?"a10306":"'"+string.Format(title,SqlText(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(path.Replace(@"\\",@"/").Replace(@"\","/")+A10306))))+"'";
				A10307=A10307==""?"a10307":"'"+string.Format(title,SqlText(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(path.Replace(@"\\",@"/").Replace(@"\","/")+A10307))))+"'";
				A10308=A10308==""?"a10308":"'"+string.Format(title,SqlText(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(path.Replace(@"\\",@"/").Replace(@"\","/")+A10308))))+"'";
				sql=string.Format(sql,A10306,A10307,A10308,SqlText(pid));
				
				DataSource.ExecuteNonQuery(sql);
			}
			catch
			{
			
			}
			
		}
		
		#endregion
		/// <summary>
		/// Returns the full saved path, or empty when nothing was saved; strFileName receives only
		/// the stored file name.
		/// </summary>
		public static string  SaveFiles(HttpPostedFile upLoadFile, ref string strFileName)
		{
			
			string filePath= GetFilePath();
			int fileLength = upLoadFile.ContentLength;
			string sourceFile=upLoadFile.FileName;
			if( fileLength == 0 || sourceFile=="")
			{
				return "";
			}

			// GetFileName drops any client directory, so C:\docs\a.txt becomes a.txt before the
			// NowName prefix is added.
			strFileName = System.IO.Path.GetFileName(sourceFile);
			if( strFileName == null || strFileName == "")
			{
				return "";
			}
			strFileName = FileUtil.NowName()+"-"+strFileName;
			string baseDir = System.IO.Path.GetFullPath(filePath);
			// The trailing separator stops a sibling folder whose name merely starts with the same
			// text from passing the prefix check below.
			if(!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				baseDir += System.IO.Path.DirectorySeparatorChar;
			}
			filePath=filePath+strFileName;
			// Resolving the joined path catches names that would leave the folder; such a name
			// throws ArgumentException and nothing is saved.
			if(!System.IO.Path.GetFullPath(filePath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("Invalid file name.");
			}
			upLoadFile.SaveAs(filePath);
			return filePath;
		}
		/// <summary>
		/// 创建文件夹
		/// </summary>
		/// <param name="folderName">完整的文件夹名称</param>
		public static bool CreateFolder(string folderName)
		{
			// Any failure is reported as false; GetFilePath ignores the result.
			try
			{
				FileUtil.RecursiveCreateDirectory(folderName);
			}
			catch
			{
				return false;
			}
			return true;
		}
		private static string GetFilePath()
		{
			
			string path1 = SolraDex.ezWeb.Constant.AppPath+path;
			// The folder is created on every call, so SaveFiles can write without checking first.
			CreateFolder(path1);
			return  path1;
		}

	}
}
