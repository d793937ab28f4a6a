/*
 * Prepares a unit's filled report for printing. For one fixed template id, it builds a list of
 * CellGe values from the unit's Stat_RptUnits row, placed at the cell positions given in
 * Stat_RptDataDefine. For every other template, it caches the blank template file in the temp
 * folder if it is not there yet. It then writes the unit's stored file for that template into the
 * file folder and sets isHaveFile to tell the view whether such a file exists.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	/// UnitPrintOut 的摘要说明。
	/// </summary>
	public class UnitPrintOut:SolraDex.ezWeb.Controller.Action
	{
		public UnitPrintOut()
		{

		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
		{
			
			// The QueryString values are read directly, so a missing uid, cid, gid or tid throws.
			string uid = request.QueryString["uid"].ToString().Replace("'", "''");
			string cid = request.QueryString["cid"].ToString().Replace("'", "''");
			string gid = request.QueryString["gid"].ToString();
			string tid = request.QueryString["tid"].ToString().Replace("'", "''");
			if (tid == "ff494372-27e0-445e-bb80-9df887b7ff41")
			{
				form.Ctx.Put("unitInfoList", this.putCellGeArrayList(uid,cid,tid));
				form.Ctx.Put("isHaveFile",false);
			}
			else
			{
				string tempFolder = SolraDex.ezWeb.Constant.AppPath+"modules\\stat\\doc\\temp\\";
				string fileFolder = SolraDex.ezWeb.Constant.AppPath +"modules\\stat\\file\\";
				string m_strFilePath = tempFolder+tid+".cll";
				// The unit file name joins uid and tid inside braces; e.g. uid U and tid T give
				// {U-T}.cll.
				string cllFilePath = fileFolder +"{"+uid+"-"+tid+"}.cll";
				// If either resolved path falls outside its folder, the request is answered with
				// no file. A tid containing directory segments would cause this.
				if (!IsInsideFolder(m_strFilePath, tempFolder) || !IsInsideFolder(cllFilePath, fileFolder))
				{
					form.Ctx.Put("isHaveFile",false);
					return mapping.FindForward("success");
				}
				if(!File.Exists(m_strFilePath))
				{
					// The blank template is copied from the database only once; later requests
					// reuse the cached file.
					CreateTempCell(tid,m_strFilePath);
				}
				
				CommonDAO commonDao = new CommonDAO();
				bool isRealExist = commonDao.IsExistFile(uid,tid);
                
				if (isRealExist)
				{
					string sql = "select top 1 fileCellData from stat_rptdata_files where uid='"+uid+"' and tid='"+tid+"'";
					byte[] fileByte = (byte[])DataSource.ExecuteScalar(sql);
					// Any earlier copy is replaced, so the written file matches the latest stored
					// data.
					if(File.Exists(cllFilePath))
					{	
						File.Delete(cllFilePath);
					}
					FileStream myFile1=new FileStream(cllFilePath,FileMode.Create);  
					myFile1.Write(fileByte,0,fileByte.Length);
					myFile1.Close();
					form.Ctx.Put("isHaveFile",true);
				}
                else
                {
					form.Ctx.Put("isHaveFile",false);
				}
			}
			return mapping.FindForward("success");
		}

		private static bool IsInsideFolder(string filePath, string folder)
		{
			// Appending a separator keeps a sibling such as "temp2" from counting as inside
			// "temp". The comparison ignores case.
			string fullFolder = Path.GetFullPath(folder);
			if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				fullFolder += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(filePath).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
		}

		public void CreateTempCell(string tid,string m_strFilePath)
		{

			string sql  = "select fileCellData from Stat_RptTemplate_Files where fileId = '"+tid+"'";
			DataTable dt = DataSource.ExecuteQuery(sql);
			if (dt.Rows.Count > 0)
			{
				byte[] fs = (byte[])dt.Rows[0][0];
				// An empty stored template writes no file, so the next request reads the database
				// again.
				if (fs.Length != 0)
				{
					FileStream myFile1=new FileStream(m_strFilePath,FileMode.Create); 
					myFile1.Write(fs,0,fs.Length);
					myFile1.Close();
				}
				
			}
            
		}
		//获取到相应的数据集合存到ArrayList里
		public IList putCellGeArrayList(string uid,string cid,string tid)
		{
			string sql2="select * from Stat_RptUnits where [Uid]='"+uid+"'";
			DataTable dt2 = DataSource.ExecuteQuery(sql2);
			string sql1 = "select [cid],[tid],[fldname],[fldaddr],[fldaddrCol],[fldaddrRow],[fldSheet] from Stat_RptDataDefine where [Cid]='"+cid+"' and [Tid]='"+tid+"'";
			DataTable dt1 = DataSource.ExecuteQuery(sql1);
			ArrayList list = new ArrayList();
			if(dt1.Rows.Count>0)
			{
				// Rows[0] requires the unit to exist. Its Address value is split on '|' into
				// numbered parts.
				DataRow objRow = dt2.Rows[0];
				String[] s =  objRow["Address"].ToString().Split('|');
				string fieldName="";
				foreach(DataRow dr in dt1.Rows)
				{
					fieldName="";
					CellGe cell = new CellGe();
					cell.ACol = Convert.ToInt32(dr["fldaddrCol"]);
					cell.ARow = Convert.ToInt32(dr["fldaddrRow"]);
					cell.ASheet = Convert.ToInt32(dr["fldSheet"]);
					fieldName = dr["fldname"].ToString();
					// A field name such as Address3 takes the part numbered by its last character,
					// here s[2]. An out-of-range number gives an empty value, and a non-digit last
					// character throws.
					if(fieldName.Length>7&&fieldName.Substring(0,7) == "Address")
					{
						int addrIndex = Convert.ToInt32(fieldName.Substring(Convert.ToInt32(fieldName.Length)-1, 1))-1;
						if (addrIndex >= 0 && addrIndex < s.Length)
						{
							cell.TheValue = s[addrIndex];
						}
						else
						{
							cell.TheValue = "";
						}
					}
					else
					{
						// Any other field name must be a column of Stat_RptUnits, because it
						// indexes the unit's row directly.
						cell.TheValue = objRow[dr["fldname"].ToString()].ToString();
					}
					list.Add(cell);
				}
			}
			else
			{
			}
			return list;
		}
	}
}
