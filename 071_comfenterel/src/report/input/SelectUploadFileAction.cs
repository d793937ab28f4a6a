/*
 * Serves an upload dialog for a report and writes uploaded files into a database column. When
 * files are posted, it loads the report definition, opens a connection for each named data source
 * plus an optional default one, and runs, for every accepted file, an UPDATE that stores its bytes
 * in a row found from key values in data. If any update succeeds, it writes a completion page.
 * Otherwise it writes the upload form. Errors are written to the response as text, and the writer
 * and open connections are closed in finally.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
namespace com.fenterel.report.input
{
	using ReportCalculator = com.fenterel.report.view.ReportCalculator;
	using ReportHandler = com.fenterel.report.view.ReportHandler;
	using DataBaseConfig = com.fenterel.report.utils.DataBaseConfig;


	internal class SelectUploadFileAction
	{
		/// <summary>
		/// update and data hold settings in the form getField reads: a name, one separator
		/// character, then a value up to the next semicolon. update supplies tbl, updateCol, keyCol
		/// and keyValue; ext lists the accepted file suffixes.
		/// </summary>
		public static void execute(HttpContext httpContext)
		{
			HttpRequest request = httpContext.Request;
			HttpResponse response = httpContext.Response;
			string update = request["update"];
			string data = request["data"];
			string originData = request["originData"];
			string ext = request["ext"];
			string report = request["report"];
			System.IO.TextWriter @out = null;
			OleDbConnection[] connection = null;
			try
			{
				// The charset is set before the writer is taken, so all later output uses GBK.
				response.ContentType = "text/html;charset=GBK";
				@out = response.Output;
				// Becomes true once any UPDATE completes, and then only the completion page is
				// written.
				bool hasSetBlog = false;
				int size = System.Web.HttpContext.Current.Request.Files.Count;
				HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
				if (size > 0)
				{
					// 读取报表配置及数据源配置
					string reportHome = com.fenterel.report.usermodel.Context.ReportConfig.ReportFileHome;
					string filename = reportHome + "/" + report;
					// The combined path is resolved and must lie inside the report home. If it
					// does not, it is reported as a missing file.
					if (!IsInsideFolder(reportHome, filename))
						throw new System.IO.FileNotFoundException("报表文件不存在", report);
					System.IO.FileStream fis = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					com.fenterel.report.cellset.CellSet cellSet = (new com.fenterel.report.cellset.CellSetReader(fis)).read();
					com.fenterel.report.usermodel.ReportDefine rd = new com.fenterel.report.usermodel.ReportDefine(cellSet);
					com.fenterel.report.usermodel.Env env = new com.fenterel.report.usermodel.Env(rd);
					string[] names = rd.DataSetConfigs.DataSourceNames;
					IList<object> dsnList = new List<object>();
					// Null or blank data-source names are skipped, so they get no connection.
					for (int i = 0; i < names.Length; i++)
					{
						string name1 = names[i];
						if (name1 != null && !"".Equals(name1.Trim()))
							dsnList.Add(name1);
					}
					// One slot more than the named sources is kept for the default data source. It
					// stays null when no default connection is opened.
					connection = new OleDbConnection[dsnList.Count + 1];
					// 创建数据连接
					for (int i = 0; i < dsnList.Count; i++)
					{
						string name1 = (string) dsnList[i];
						DataBaseConfig dataBaseConfig = com.fenterel.report.usermodel.Context.ReportConfig.getDataBaseConfig(name1);
						// A missing configuration falls back to a new DataBaseConfig, which
						// supplies the encoding and database type.
						if (dataBaseConfig == null)
							dataBaseConfig = new DataBaseConfig();
						connection[i] = ReportCalculator.getConnectionFromCfg(name1);
						env.setConnection(name1, connection[i], dataBaseConfig.Encode, com.fenterel.bases.util.DBTypes.getDBType(dataBaseConfig.DbType), dataBaseConfig.SqlEncode);
					}
					// 创建参数页面配置的默认数据源
					int dsnCount = rd.DataSetConfigs.dsnCount;
					string dsn = com.fenterel.report.usermodel.Context.DefaultDataSourceName;
					// A default connection is added only when the report's dsnCount exceeds the
					// named sources and a non-blank default name is configured.
					if (dsnCount > dsnList.Count)
					{
						if (!string.ReferenceEquals(dsn, null) && dsn.Trim().Length > 0)
						{
							DataBaseConfig dataBaseConfig = com.fenterel.report.usermodel.Context.ReportConfig.getDataBaseConfig(dsn);
							if (dataBaseConfig == null)
							{
								dataBaseConfig = new DataBaseConfig();
							}
							connection[dsnList.Count] = ReportCalculator.getConnectionFromCfg(dsn);
							env.setConnection(connection[dsnList.Count], dataBaseConfig.Encode, com.fenterel.bases.util.DBTypes.getDBType(dataBaseConfig.DbType), dataBaseConfig.SqlEncode);
						}
					}

					for (int inf = 0; inf < size; inf++)
					{
						if (!files[inf].FileName.Equals(string.Empty))
						{
							// The suffix is the text after the last dot, or the whole name when
							// there is no dot. It is accepted when it appears case-insensitively
							// anywhere in ext, so "jpg" passes for ext "*.jpg;*.png", and "*.*"
							// accepts any file.
							string suffix = files[inf].FileName.Substring(files[inf].FileName.LastIndexOf('.') + 1);
							if (!ext.Equals("*.*") && ext.ToLower().IndexOf(suffix.ToLower()) == -1)
							{
								@out.Write("请上传指定的后缀名的文件！");
							}
							else
							{
								System.IO.Stream stream = files[inf].InputStream;
								if (stream != null)
								{
									// Every connection slot is tried in turn. Any exception,
									// including one from a null slot, is swallowed by the empty
									// catch, so the file counts as stored if any connection
									// succeeds.
									for (int i = 0;i < connection.Length;i++)
									{
										try
										{
											// StreamToBytes rewinds the stream afterwards, so each
											// connection reads the full file again.
											byte[] byteData = StreamToBytes(stream);
											OleDbConnection cn = connection[i];
											OleDbCommand MyCommand = null;

											string tbl = getField(update, "tbl");
											string updateCol = getField(update, "updateCol");
											string keyCol = getField(update, "keyCol");
											string keyValue = getField(update, "keyValue");
											// Table and column names go into the SQL text
											// directly, so each must pass IsIdentifier or this
											// connection is skipped.
											if (!IsIdentifier(tbl) || !IsIdentifier(updateCol) || !IsIdentifier(keyCol))
												continue;

											// With tbl=pics, updateCol=img and keyCol=id, the
											// statement is "update pics  set  img=?  where  id=7",
											// with the file bytes bound to the single placeholder.
											string query = "update " + tbl + "  set  " + updateCol + "=?  where  " + WhereStr(keyCol, keyValue, data);
											MyCommand = new OleDbCommand(query, cn);
											MyCommand.Parameters.Add("@" + updateCol, OleDbType.LongVarBinary).Value = byteData;
											MyCommand.ExecuteNonQuery();

											if (MyCommand != null)
											{
												MyCommand.Dispose();
											}
											if (cn != null && cn.State != ConnectionState.Closed)
												SupportClass.TransactionManager.manager.Close(cn);
											hasSetBlog = true;
										}
										catch
										{
										}
									}
								}
							}
						}
					}
				}

				// 图片上传成功
				if (hasSetBlog)
				{
					@out.Write("<p align=center>文件已上载!<br>");
					@out.Write("<span style=\"cursor:pointer;color:blue\" onclick=\"window.close()\">关闭窗口</span>\n");
					@out.Write("&nbsp;&nbsp;&nbsp;&nbsp;<span style=\"cursor:pointer;color:blue\" onclick=\"opener.location=opener.location;window.close()\">关闭窗口并刷新报表</span>\n<p>\n");
					return ;
				}

				// The form below is written only when nothing was stored, either on first display
				// or after every upload failed.
				string curContexts = ReportHandler.getUrlPrefix(httpContext);

				@out.Write("<HTML> ");
				@out.Write("<head><title>上传对话框</title></head>\n");
				@out.Write("<BODY BGCOLOR=\"white\" leftMargin=15 topMargin=10>\n");
				// The form posts back to reportHandler.aspx with action 3 and the URL-encoded
				// report name. It uses multipart encoding so the chosen file is sent.
				@out.Write("<FORM name=form1 METHOD=POST onsubmit=\"okbtn.disabled=false;return check();\" ACTION=\"" + curContexts + "/reportHandler.aspx?action=" + 3 + "&report=" + HttpUtility.UrlEncode(report) + "\"   ENCTYPE=\"multipart/form-data\">\n");
				@out.WriteLine("<DIV style=\"FONT-SIZE: 16px; COLOR: royalblue; FONT-FAMILY: ˎ̥\">请选取上传文件</DIV>");
				@out.WriteLine(HttpUtility.HtmlEncode(request["file1"]));
				if (request.Form["file1"] != null)
					@out.WriteLine("success");

				@out.WriteLine("<br>");
				@out.WriteLine("<input type=file name=file1 style=\"width:350px\">");
				@out.WriteLine("<p>");
				@out.WriteLine("<INPUT type=submit id=okbtn value=提交  style=\"border:none; WIDTH: 45px; COLOR: fuchsia; HEIGHT: 20px; BACKGROUND-COLOR: gold\">");
				@out.WriteLine("<p>");
				@out.WriteLine("<!--   -->");
				@out.WriteLine("<div style=\"font-family:ˎ̥;font-size:13px;font-style:italic; color:tomato\">");
				// update, data, originData and ext are HTML-encoded into hidden fields, so the
				// next post carries them back to this action.
				@out.Write("<input type=hidden name=update value=\"" + HttpUtility.HtmlEncode(update) + "\">\n");
				@out.Write("<input type=hidden name=data value='" + HttpUtility.HtmlEncode(data) + "'>\n");
				@out.Write("<input type=hidden name=originData value='" + HttpUtility.HtmlEncode(originData) + "'>\n");
				@out.Write("<input type=hidden name=ext value='" + HttpUtility.HtmlEncode(ext) + "'>\n");
				@out.WriteLine("</div>");
				@out.Write("</FORM>\n");
				@out.WriteLine("<script language=javascript>");
				@out.WriteLine("\tfunction check() {");
				@out.WriteLine("\t\treturn  true;");
				@out.WriteLine("\t}");
				@out.WriteLine("</script>");
				@out.Write("</BODY> </HTML>\n");
				@out.Flush();
			}
			catch (Exception ex)
			{
				// Any failure, including a missing report file, is written as its message text.
				if (@out != null)
				{
					@out.Write(ex.Message);
				}
			}
			finally
			{
				// Runs on every path, including the early return after a successful upload.
				if (@out != null)
				{
					@out.Close();
				}
				if (connection != null)
				{
					for (int i = 0;i < connection.Length;i++)
					{
						if (connection[i] != null)
						{
							if (connection[i].State == ConnectionState.Open)
								connection[i].Close();
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Reads the whole stream into an array sized by Length with one Read call, then seeks back
		/// to the start. The stream must therefore support Length and Seek.
		/// </summary>
		public static byte[] StreamToBytes(System.IO.Stream stream)
		{
			byte[] bytes = new byte[stream.Length];
			stream.Read(bytes, 0, bytes.Length);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			return bytes;
		}
		
		/// <summary>
		/// Delegates directly to ReportHandler.getUrlPrefix.
		/// </summary>
		public static string getUrlPrefix(HttpContext httpContext)
		{
			string result = ReportHandler.getUrlPrefix(httpContext);
			return result;
		}
		
		
		/// <summary>
		/// Finds sub case-insensitively anywhere in strs, skips it and one following character, and
		/// returns the text up to the next semicolon or the end. For example,
		/// getField("tbl=pics;keyCol=id", "keyCol") gives "id". It returns null when sub is absent.
		/// </summary>
		private static string getField(string strs,string sub)
		{
			string value_Renamed = null;
			int idx = strs.ToLower().IndexOf(sub.ToLower());
			if (idx == - 1)
			{
				value_Renamed = null;
			}
			else
			{
				int begin = idx + sub.Length + 1;
				string deals = strs.Substring(begin);
				int end = deals.IndexOf(";");
				if (end > - 1)
				{
					value_Renamed = deals.Substring(0, (end) - (0));
				}
				else
				{
					end = deals.Length;
					value_Renamed = deals.Substring(0, (end) - (0));
				}
			}
			return value_Renamed;
		}
		
		
		/// <summary>
		/// Pairs each comma-separated key column with the same position in keyValue, whose entries
		/// are field names looked up in data. Numeric values are written bare; others are quoted
		/// with single quotes doubled, and a missing field becomes ''. For example, keyCol
		/// "id,name", keyValue "k1,k2" and data "k1=5;k2=O'Neil" give "id=5 and name='O''Neil'".
		/// keyValue needs at least as many entries as keyCol.
		/// </summary>
		private static string WhereStr(string keyCol, string keyValue,string data)
		{
			string result = string.Empty;
			string[] keyCols = keyCol.Split(',');
			string[] keyValues = keyValue.Split(',');
			for (int i = 0; i < keyCols.Length; i++)
			{
				string value_Renamed = getField(data, keyValues[i].ToString());
				if (IsNumeric(value_Renamed))
				{
					result += keyCols[i] + "=" + value_Renamed;
				}
				else
				{
					result += keyCols[i] + "='" + (value_Renamed ?? string.Empty).Replace("'", "''") + "'";
				}
				if (i < keyCols.Length - 1)
				{
					result += " and ";
				}
			}
			return result;
		}

		/// <summary>
		/// Both paths are made absolute, with ".." segments resolved, before comparing. The
		/// trailing separator on the root means a sibling folder such as reports2 does not count as
		/// inside reports.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			string root = System.IO.Path.GetFullPath(folder + "/");
			string full = System.IO.Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Accepts one or more comma-separated names made of letters, digits, underscores, dots and
		/// square brackets, such as "dbo.[pics]" or "id, code". It rejects null, spaces inside a
		/// name, and quotes.
		/// </summary>
		private static bool IsIdentifier(string name)
		{
			return name != null && System.Text.RegularExpressions.Regex.IsMatch(name, @"^[\w\.\[\]]+(\s*,\s*[\w\.\[\]]+)*$");
		}

		/// <summary>
		/// Returns true when double.Parse succeeds under the current culture. Null or unparsable
		/// text makes Parse throw, and the method returns false.
		/// </summary>
		public static bool IsNumeric(string s) //数值型[0-9]
		{
			bool flag = true;
			double r;
			try
			{
				r = double.Parse(s);
			}
			catch
			{
				r = 0;
				flag = false;
			}
			return flag;
		}
	}
}
