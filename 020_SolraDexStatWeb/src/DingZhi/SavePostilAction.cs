/*
 * Stores one report note for a template, given a tid, a type of 0 (table), 1 (row), 2 (column) or
 * 3 (cell), a sheet and a clicked row and column. It first finds the defined area of the sheet
 * that holds the cell and makes the position relative to that area. Next it normalises the
 * coordinates for the note type and skips the save if a note with the same tid, RelRid, RowId and
 * ColId already exists. Finally it inserts the Stat_RptCellPostil row and an uploaded file under a
 * new GUID, and passes the tid back as curTid.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// SavePostilAction 的摘要说明。
	/// </summary>
	class SavePostilAction : SolraDex.ezWeb.Controller.Action
	{
		public SavePostilAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string tid = request["tid"];
			// Single quotes are doubled so the tid can sit inside the quoted SQL literals below; a
			// null tid becomes empty.
			string safeTid = (tid ?? "").Replace("'", "''");
			string type = request["type"];
			string col = request["col"];
			string row = request["row"];
			string sheet = request["sheet"];
			string relrid = "";
			int abscol = 0;
			int absrow = 0;
			int rownum = 0;
			int colnum = 0;

			// sheet, row and col must be integer strings, because Int32.Parse throws on null or
			// non-numeric input before anything is saved.
			string sqlgetrelrid ="select * from Stat_RptAreaDfn where tid='"+safeTid+"' and ShId="+System.Int32.Parse(sheet)+"";
			DataTable dtgetrelrid = DataSource.ExecuteQuery(sqlgetrelrid);
			if(dtgetrelrid.Rows.Count>0)
			{
				for(int i=0;i<dtgetrelrid.Rows.Count;i++)
				{
					abscol = System.Int32.Parse( dtgetrelrid.Rows[i]["abscol"].ToString());
					absrow = System.Int32.Parse(dtgetrelrid.Rows[i]["absrow"].ToString());
					rownum = System.Int32.Parse(dtgetrelrid.Rows[i]["rownum"].ToString());
					colnum = System.Int32.Parse(dtgetrelrid.Rows[i]["colnum"].ToString());

					// The first area that CommonDealCell.TestIn accepts wins. For example, row 12,
					// col 5 in an area at absrow 10, abscol 3 takes that area's RelRid and becomes
					// row 2, col 2. If no area matches, relrid stays empty and types 1 to 3 save
					// nothing.
					if(CommonDealCell.TestIn(System.Int32.Parse(row),System.Int32.Parse(col),absrow,abscol,rownum,colnum))
					{
						relrid = dtgetrelrid.Rows[i]["RelRid"].ToString();
						col = (System.Int32.Parse(col) - abscol).ToString();
						row = (System.Int32.Parse(row) - absrow).ToString();
						break;
					}
				}
			}
			//表
			if(type =="0")
			{
				// A table note ignores the area lookup and is always keyed as RelRid 0, row 0, col
				// 0, so each tid holds at most one.
				col = "0";
				row = "0";
				relrid = "0";
				string strfind = "select * from Stat_RptCellPostil where tid = '"+safeTid+"'";
				strfind +=" and RelRid="+relrid+"";
				strfind +=" and RowId=" + row;
				strfind +=" and ColId="+ col;
				DataTable dtb = DataSource.ExecuteQuery(strfind);
				// Clearing relrid is how every branch suppresses the insert for a duplicate.
				if(dtb.Rows.Count>0)
					relrid="";//重复的批注不加入
			}
			//行
			if(type =="1"&&relrid!="")
			{
				// With RowId zeroed, every cell in the same area column maps to one key, so a
				// second note there counts as a duplicate.
				row = "0";
				string strfind = "select * from Stat_RptCellPostil where tid = '"+safeTid+"' and RowId=" + row+" and ColId="+col+" and RelRid="+relrid+"";
				DataTable dtb = DataSource.ExecuteQuery(strfind);
				if(dtb.Rows.Count>0)
					relrid="";
			}
			//列
			if(type =="2"&&relrid!="")
			{
				// With ColId zeroed, every cell in the same area row shares one key.
				col = "0";
				string strfind = "select * from Stat_RptCellPostil where tid = '"+safeTid+"' and RowId=" + row+" and ColId="+col+" and RelRid="+relrid+"";
				DataTable dtb = DataSource.ExecuteQuery(strfind);
				if(dtb.Rows.Count>0)
					relrid="";
			}
			//单元格
			if(type=="3"&&relrid!="")
			{
				string strfind = "select * from Stat_RptCellPostil where tid = '"+safeTid+"' and RowId=" + row+" and ColId="+col+" and RelRid="+relrid+"";
				DataTable dtb = DataSource.ExecuteQuery(strfind);
				if(dtb.Rows.Count>0)
					relrid="";
			}

			// Any other type value with a matched area skips the duplicate checks and is inserted
			// with the relative coordinates.
			if(relrid!="")
			{
				// The same GUID string is the StyleFile of the note row and the FileId and
				// FileName of the stored file, and this links the two records.
				Guid guid = System.Guid.NewGuid();
				string gids= guid.ToString();
				//存数据到数据库。
				string strsql = "insert into Stat_RptCellPostil (Tid, RelRid, RowId, ColId, StyleFile) values('"+safeTid+"',";
				strsql +=relrid+",";
				strsql +=row+",";
				strsql +=col+",";
				strsql +="'"+gids+"')";
				// The insert runs only when a file was uploaded, so a request without one saves
				// nothing. Only the first uploaded file is read.
				if(request.Files.Count>0)
				{
					byte[] Data =new byte[(int)request.Files[0].InputStream.Length];    
					request.Files[0].InputStream.Read(Data,0,Data.Length);
					string contentType = request.Files[0].ContentType;
					// The note row is inserted before the file record is saved.
					DataSource.ExecuteNonQuery(strsql);
					//Files表中添加数据
					Stat_RptPostil_Files upFile = new Stat_RptPostil_Files();
					upFile.FileId = new System.Guid(gids);
					upFile.FileName = gids;
					upFile.FileCellData = Data;
					Stat_RptPostil_FilesDAO upFiles = new Stat_RptPostil_FilesDAO();
					upFiles.Save(upFile);
				}
			}
			//传递传上来的tid
			IContext context = form.Ctx;
			context.Put("curTid",tid);
			return mapping.FindForward("success");
		}
	}
}
