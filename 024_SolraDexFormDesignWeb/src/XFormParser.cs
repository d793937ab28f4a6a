/*
 * Reads a form definition and returns a three-item list: the table name, a DataTable of controls
 * (kind, data field, caption, position, size) and the s_fieldsDefine rows for its fields. A
 * filename+".htm" file is preferred and is read only for its table name, giving one row per
 * defined field. Otherwise an .xfrm XML file supplies the controls and field codes, and those
 * codes narrow the field query.
 */
using System.Xml;
using System.Data;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.FormDesign.Data;




namespace SolraDex.FormDesign.Web
{
	public class XFormParser
	{
		public IList Parse(string filename)
		{
			DataTable table = new DataTable("s_Input_ControlDefine");
			string[] columns = new string [] {"Formname","controlid","datafield","caption","tag"};
			for(int i=0;i<columns.Length;i++)
			{
				table.Columns.Add(columns[i]);
			}

			columns = new string[] {"left","top","width","height","ControlOrder","cdID"};
			for(int i=0;i<columns.Length;i++)
			{
				// The position and size columns are typed int, so the string parts split from the
				// XML are converted when stored.
				table.Columns.Add(columns[i],typeof(int));
			}

			string tableName = "";
			string fldcods = "";


			#region 解析

			IList retArray = new ArrayList(3);

			string newFileName = filename+".htm";
			if(File.Exists(newFileName))
			{
				ParseFromHtmlFile(newFileName,ref table,ref tableName);
			}
			else if(File.Exists(filename) && filename.EndsWith(".xfrm"))
			{
				ParseFromXformFile(filename,ref table,ref tableName,ref fldcods);
				// Each field code was appended as 'code', so the trailing comma is cut:
				// 'A0101','A0107', becomes 'A0101','A0107'.
				if(fldcods.Length > 0)
				{
					fldcods = fldcods.Substring(0,fldcods.Length-1);
				}
			}
           
			#endregion 解析


			#region 补充必要的字段信息 如fdldcod  fldpt ....

			string sql = "";
			// With no field codes, as after the HTML branch or when neither file exists, every
			// field of the table is queried.
			if(fldcods != "")
			{
				sql = string.Format("select FldCod,FldCpt,FldTyp,DmGrp,IsHaveCode from s_fieldsDefine where tblcod='{0}' and fldcod in({1}) order by fldcod ",tableName.Replace("'","''"),fldcods);
			}
			else
			{
				sql = string.Format("select FldCod,FldCpt,FldTyp,DmGrp,IsHaveCode from s_fieldsDefine where tblcod='{0}' order by fldcod ",tableName.Replace("'","''"));
			}

			DataTable fldCods = DataSource.ExecuteQuery(sql);
			retArray.Add(tableName);
			retArray.Add(table);
			retArray.Add(fldCods);
			return retArray;

			#endregion 补充必要的字段信息 如fdldcod  fldpt ....
		}



		/// <summary>
		/// 解析文件
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="table"></param>
		private void ParseFromXformFile(string filename,ref DataTable table,ref string tableName,ref string fldcods)
		{
			tableName = "";
			fldcods = "";
			XmlDocument doc = new XmlDocument();

			XmlNode controls = null;
			doc.Load(filename);
			// Controls is looked for among the children of the root's first child. When several
			// match the last one is used, and with none the table stays empty.
			foreach(XmlNode node in doc.ChildNodes[0].ChildNodes[0].ChildNodes)
			{
				if(node.Name == "Controls")
				{
					controls = node;
				}
			}

			if(controls == null)
			{
				return;
			}

			foreach(XmlNode node in controls.ChildNodes)
			{
				DataRow row = table.NewRow();
				// The element name sets the control kind, and a Multiline value of True later
				// turns it into controlMt.
				if(node.Name == "System.Windows.Forms.Label")
				{
					row["controlid"] = "controll";
				}
				else if(node.Name == "SolraDex.MIS.Control.MISTextBox")
				{
					row["controlid"] = "controlt";
				}
				else if(node.Name =="System.Windows.Forms.PictureBox")
				{
					row["controlid"] = "controli";
				}
				else
				{
					row["controlid"] = "controlDf";
				}


				foreach(XmlNode node1 in node.ChildNodes)
				{
					switch(node1.Name)
					{
						case "Name":
							// Name and Text both write the caption, so whichever child comes later
							// wins.
							row["caption"] = node1.Attributes[0].Value;
							break;
						case "Location":
							// Location and Size are "x,y" pairs, so "12,40" gives left 12 and top
							// 40.
							string[] location = node1.Attributes[0].Value.Split(',');
							row["left"] = location[0];
							row["top"] = location[1];
							break;
						case "Size":
							string[] sizes = node1.Attributes[0].Value.Split(',');
							row["width"] = sizes[0];
							row["height"] = sizes[1];
							break;
						case "Text":
							row["caption"] = node1.Attributes[0].Value;
							break;
						case "Table":
							// The first Table child seen fixes tableName; a value such as "X/A01"
							// yields "A01".
							if(tableName != string.Empty)
							{
								break;
							}
							else
							{
								tableName = node1.Attributes[0].Value.IndexOf("/") != -1 ? node1.Attributes[0].Value.Split('/')[1] : node1.Attributes[0].Value;								
							}
							break;
						case "Field":
							row["datafield"] = node1.Attributes[0].Value.IndexOf("/") != -1 ? node1.Attributes[0].Value.Split('/')[1] : node1.Attributes[0].Value;
							fldcods = fldcods+"'"+row["datafield"].ToString().Replace("'","''")+"',"; 
							break;
						case "Multiline":
							if(node1.Attributes[0].Value=="True")
							{
								row["controlid"] = "controlMt";
							}							
							break;
						default:
							break; 
					}
				}
				table.Rows.Add(row);
			}

			///排序

			DataRow[] rows = table.Select("1=1","[top], [left]");
			// Rows are sorted by top then left through Select and a DataSet merge, and the sorted
			// copy replaces the caller's table through the ref parameter.
			DataSet ds = new DataSet();
			ds.Merge(rows);
			table = ds.Tables[0];
		}






		/// <summary>
		/// 解析文件
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="table"></param>
		private void ParseFromHtmlFile(string fileName, ref DataTable table, ref string tableName)
		{
			tableName = GetTableNameFromHtmlFile(fileName);

			string sql = "select * from s_fieldsdefine where tblcod='"+tableName.Replace("'","''")+"'";

			DataTable dt = DataSource.ExecuteQuery(sql);
			foreach(DataRow fieldsRow in dt.Rows)
			{
				DataRow row = table.NewRow();
				// controlid is overwritten below, so every row from this branch is controlMt with
				// placeholder position and size 1.
				row["controlid"] = "controlt";
				row["caption"] = "";
				row["left"] = 1;
				row["top"] = 1;
				row["width"] = 1;
				row["height"] = 1;
				row["datafield"] = fieldsRow["FldCod"];
				row["controlid"] = "controlMt";
				table.Rows.Add(row);
			}			
		}

		/// <summary>
		/// 得到表名
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private string GetTableNameFromHtmlFile(string fileName)
		{

			string tableName = "";

			string fileContent = FileUtil.GetFile(fileName);
			// The first input tag whose id is Table or table, followed by a value attribute on the
			// same line, supplies the name: <input id="Table" value="A01"> gives A01.
			string pattern = "<input(.)*?id=\"(Table|table)\"(.)*?value=\"(?<result>(.)*?)\"(.)*?>";
			Regex rex = new Regex(pattern);
			Match match = rex.Match(fileContent);
			tableName = match.Result("${result}");

			return tableName;
		}
	}
}
