/*
 * Makes sure every cell annotation of one template has a check point that runs Stat_PostilLJJH,
 * then lists the template's check points. Execute first reads the existing Stat_PostilLJJH check
 * points, the template's cell annotations and its area, display and merge tables. For each
 * annotation without a matching check point, it builds a readable name from the group.table order
 * and the display column and row from getDisplayNum. It then queues an insert. All inserts run as
 * one batch, and the outcome goes into "result".
 */
using System;
using System.IO.Compression;
using System.Web;
using System.Net.Mail;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using log4net;
using log4net.Core;
using NVelocity.App;
using NVelocity.Context;

using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;
using Aspose.Cells;

namespace SolraDex.Stat.Web.DingZhi
{
    class createPostilLjjhAction : SolraDex.ezWeb.Controller.Action
{
#region IExcuteAction 成员

        public createPostilLjjhAction() { }
  public override ActionForward Execute(HttpRequest request,           HttpResponse response,           ActionForm form,           ActionMapping mapping)
  {

      // Quotes in Tid are doubled here so that i_Tid can go straight into the quoted literals
      // below.
      string i_Tid = request["Tid"] == null ? "" : request["Tid"].ToString().Replace("'", "''");   
      string i_systemId = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";

      //公用变量
      string strsql = "";
      string relrid = "";
      string colid = "";
      string rowid = "";
      string tidname = "";
      string postilText = "";
      string SqlStr = "";
      string postiltype = "";
      string postilpieceId = "";
      string tiddsc = "";
          string orderId_m = "0";

     

      strsql = "select *  FROM  Stat_RptCheckPoint WHERE SqlStr LIKE '%Stat_PostilLJJH%' AND tid='{0}'";
      strsql = string.Format(strsql,i_Tid );
      DataTable dtCheckPoint = DataSource.ExecuteQuery(strsql);
      // New check points are numbered on from the current highest id. With no rows the scalar
      // prints as an empty string, which is read as 0, so numbering starts at 1.
      strsql = "select max(id) as id  from Stat_RptCheckPoint where tid='{0}'";
          strsql = string.Format(strsql, i_Tid);
      orderId_m = DataSource.ExecuteScalar(strsql)+"";
      if (orderId_m == "")
      {
          orderId_m = "0";
      }
      int orderId_mi=int.Parse(orderId_m);


         // tiddsc joins group order and template order with a dot: group 3 and template 12 give
         // 3.12. It is taken only when the join returns exactly one row; otherwise it stays empty
         // and names read just 表.
         string sql_dscpin = "select stat_rptcatalog.cid,stat_rptcatalog.systemid,(convert(nvarchar(10),Stat_RptGroups.cmpodr,10)+'.'+convert(nvarchar(10),Stat_RptTemplates.cmpodr,10)) as tiddsc from Stat_RptGroupsCatalog_R  inner join Stat_RptGroups on Stat_RptGroups.gid=Stat_RptGroupsCatalog_R.gid inner join Stat_RptTemplates on Stat_RptTemplates.gid = Stat_RptGroups.gid   inner join stat_rptcatalog on stat_rptcatalog.cid=Stat_RptGroupsCatalog_R.cid  where tid = '"+i_Tid+"'";
         DataTable dtdsc = DataSource.ExecuteQuery(sql_dscpin);
         if(dtdsc.Rows.Count==1)
         {
         tiddsc = dtdsc.Rows[0]["tiddsc"].ToString();//获取tid对应的tid描述
         }

      //获取该表格所有批注信息
      strsql = "select * from Stat_RptCellPostil where Tid='{0}'";
      strsql = string.Format(strsql, i_Tid);
      DataTable dtCellPostil = DataSource.ExecuteQuery(strsql);


      DataTable dtAreaDfn = new DataTable();
      DataTable dtAreaDfnDisplay = new DataTable();
      DataTable dtCellMerge = new DataTable();
      // Each load swallows failures and leaves an empty table, in which case getDisplayNum falls
      // back to the raw row and column numbers.
      string sqlqueryDfn = "select * from Stat_RptAreaDfn where tid='" + i_Tid+"'";
                  try
                  {
                      dtAreaDfn = DataSource.ExecuteQuery(sqlqueryDfn);
                  }
                  catch { }
      sqlqueryDfn = "select * from Stat_RptAreaDfnDisplay where tid='" + i_Tid+"'";
                  try
                  {
      dtAreaDfnDisplay = DataSource.ExecuteQuery(sqlqueryDfn);
                  }
                  catch { }
                  sqlqueryDfn = "select * from stat_cellmerge where tid='" + i_Tid + "'";
                  try
                  {
      dtCellMerge = DataSource.ExecuteQuery(sqlqueryDfn);
                  }
                  catch { }

      strsql = "";
      // chrUnits collects piece ids wrapped in commas, such as ",7,,12,", so a search for ",1,"
      // cannot match inside ",12,".
      string chrUnits = "";

                  // When the template has no cell annotations, nothing is checked or inserted and
                  // result is never set.
                  if (dtCellPostil.Rows.Count > 0)
      {
          foreach (DataRow dr in dtCellPostil.Rows)
          {
              //获取公式关键信息
              relrid = dr["RelRid"].ToString();
              colid = dr["ColId"].ToString();
              rowid = dr["RowId"].ToString();

              postilpieceId = dr["pieceId"]+"";
              tidname = "";
              postilText = "";
              SqlStr = "";
              postiltype = dr["flag"]+"";

              //拼 SQL
              SqlStr = "SqlStr='EXEC Stat_PostilLJJH ''{0}'',''{1}'',''{2}'',''{3}'',''{4}'',''{5}'',''@Unitid'''";

              // Cells that share a piece id get a single check point for the whole piece. The call
              // leaves their coordinates blank, and later rows of the same piece in this request
              // are skipped.
              if (postilpieceId != "")
              {
                  SqlStr = string.Format(SqlStr, i_Tid, "", "", "", postiltype, postilpieceId);
                  //同一批注块只处理一次
                  if (chrUnits.IndexOf("," + postilpieceId + ",") >= 0)
                  {
                      continue;
                  }
                  chrUnits += "," + postilpieceId + ",";
              }
              else
              {
                  SqlStr = string.Format(SqlStr, i_Tid, relrid, colid, rowid, postiltype, postilpieceId );
              }

              if (dtCheckPoint.Select(SqlStr).Length == 0)//批注信息不存在
              {
                  tidname = "表" + tiddsc;

                  // int.Parse needs RelRid, ColId and RowId to be numeric.
                  int relrid_int = int.Parse(relrid);
                  int colid_int = int.Parse(colid);
                  int rowid_int = int.Parse(rowid);
                  // Zero is looked up as 1, but the name leaves out any part whose raw value is
                  // "0". Example: colid 3 and rowid 0 give 表3.12列N应填报表说明, where N is the display
                  // column.
                  colid_int = colid_int == 0 ? 1 : colid_int;
                  rowid_int = rowid_int == 0 ? 1 : rowid_int;

                  //动态获取行列号
                  int colid_displayNum = getDisplayNum(relrid_int, colid_int, rowid_int, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "C");
                  int rowid_displayNum = getDisplayNum(relrid_int, colid_int, rowid_int, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "R");

                  if (colid != "0")
                  {
                      tidname += "列" + colid_displayNum;
                  }
                  if (rowid != "0")
                  {
                      tidname += "行" + rowid_displayNum;
                  }
                  tidname += "应填报表说明";

                  postilText = "EXEC Stat_PostilLJJH '{0}','{1}','{2}','{3}','{4}','{5}','@Unitid'";
                  if (postilpieceId != "")
                  {
                      postilText = string.Format(postilText,i_Tid, "", "", "", postiltype, postilpieceId);
                  }
                  else
                  {
                      postilText = string.Format(postilText, i_Tid, relrid, colid, rowid, postiltype, postilpieceId );
                  }
                  // id and orderId both get the new number, and SqlName and sqlDesc both get the
                  // name, because {0} and {3} each appear twice in the template.
                  orderId_mi = orderId_mi + 1;
                  string sql_N = " insert into Stat_RptCheckPoint(id,Tid,SqlStr,SqlName,sqlDesc,orderId) values('{0}','{1}','{2}','{3}','{3}','{0}') ";
                  // Quotes in postilText are doubled to fit inside the SQL literal. Statements
                  // pile up in strsql and run together below.
                  strsql += string.Format(sql_N, orderId_mi, i_Tid, postilText.Replace("'","''"), tidname);
              }
          }
          if (strsql != "")
          {
              try
              {
                  // All queued inserts run in one call. On failure, result holds the exception
                  // object itself rather than a message string.
                  DataSource.ExecuteNonQuery(strsql);
                  form.Ctx.Put("result", "success");
              }
              catch (Exception ex)
              {
                  form.Ctx.Put("result", ex);
              }
          }
          else
          {
              // When every annotation already has a check point, result still reports success.
              form.Ctx.Put("result", "success");
          }
      }

  
     
  
      // The page lists the template's check points, each with the SaveLjjhAction forms for its SQL and description.
      form.Ctx.Put("points", SolraDex.BAP.Util.SqlHelper.ExecuteDataset(DataSource.GetConnStr(), System.Data.CommandType.Text,
          "select Id, SqlName, SqlDesc, SqlStr from Stat_RptCheckPoint where Tid=@p0 order by OrderId", new System.Data.SqlClient.SqlParameter("@p0", i_Tid)).Tables[0]);
        return mapping.FindForward("success");
}
        //通过relrid,rowid,colid计算批注对应的行列号，
        //type判断是计算行号 R还是列号C
        public int getDisplayNum(int relrid,int colid,int rowid, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge,  string type)
     {
         // Same computation as in GetCheckDescAction. It returns the raw rowid or colid unless an
         // area containing the cell has a display row. In that case it returns the display start,
         // plus the offset into the area, minus the merge entries passed along that row or column.
         string sqlCondition = "";
         int DisplayData=0;
         if (type == "R")
             {
             DisplayData = rowid;
          }
          if (type == "C")
          {
             DisplayData = colid;
          }
         if (dtAreaDfn.Rows.Count>0)
          {
              sqlCondition = "relrid='" + relrid + "'";

              if (dtAreaDfn.Select(sqlCondition).Length > 0)
              {
                  foreach (DataRow dr in dtAreaDfn.Select(sqlCondition))
                  {
                      string itemvalue = dr["RelCol"].ToString();
                      int RelCol = int.Parse(itemvalue);
                      itemvalue = dr["RelRow"].ToString();
                      int RelRow = int.Parse(itemvalue);

                      itemvalue = dr["RowNum"].ToString();
                      int RowNum = int.Parse(itemvalue);
                      itemvalue = dr["ColNum"].ToString();
                      int ColNum = int.Parse(itemvalue);

                      // Areas are half-open ranges: RelRow 2 with RowNum 3 covers rows 2, 3 and 4.
                      if (rowid >= RelRow && rowid < (RelRow + RowNum) && colid >= RelCol && colid < (RelCol + ColNum))
                      {
                          sqlCondition = "relrid='" + relrid + "' AND RelRow='" + RelRow + "' AND RelCol='" + RelCol + "'";
                          if (dtAreaDfnDisplay.Select(sqlCondition).Length > 0)
                          {
                              DataRow dr2 = dtAreaDfnDisplay.Select(sqlCondition)[0];
                              itemvalue = dr2["displayColNum"].ToString();
                              int displayColNum = int.Parse(itemvalue);

                              itemvalue = dr2["displayRowNum"].ToString();
                              int displayRowNum = int.Parse(itemvalue);
                              if (type == "C")
                              {
                                  sqlCondition = "relrid='" + relrid + "' AND colid>='" + RelCol + "' AND rowid='" + rowid + "'  AND colid<='" + colid + "'";
                                  int isdispcell = dtCellMerge.Select(sqlCondition).Length;
                                  // Example: displayColNum 1, RelCol 1, colid 5 and merge entries
                                  // at columns 2 and 3 of that row give 1 + 5 - 1 - 2 = 3.
                                  DisplayData = displayColNum + colid - RelCol - isdispcell;
                              }
                              if (type == "R")
                              {
                                  sqlCondition = "relrid='" + relrid + "' AND colid='" + colid + "' AND rowid>='" + RelRow + "' AND rowid<='" + rowid + "'";
                                  int isdispcell = dtCellMerge.Select(sqlCondition).Length;
                                  DisplayData = displayRowNum + rowid - RelRow - isdispcell;
                              }
                          }

                      }

                  }
              }
          }

          return DisplayData;
      }
    #endregion
}
}
