/*
 * Finds which stored area on a template sheet holds a given cell. It replies with that area's
 * number and the cell's position translated into the area's relative coordinates, as
 * "relrid|relrow|relcol".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using System.Data;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 查找当前区域,得到当前单元格的数据关联信息
    /// </summary>
    class GetCurrentRangeAction : Action
    {
        public GetCurrentRangeAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
             int sCol = 0;
             int sRow = 0;
             string curTid = "";
             int curShId = 0;
             int absRow = 0;
             int absCol = 0;
             int rowNum = 0;
             int colNum = 0;
             int relcol = 0;
             int relrow = 0;
             int relrid = 0;
             int i = 0;

             // Missing parameters keep their 0 or empty defaults; any parameter that is present
             // must parse as an integer.
             if (request["col"] != null)
                 sCol = int.Parse(request["col"].ToString());
             if (request["row"] != null)
                 sRow = int.Parse(request["row"].ToString());
             if (request["tid"] != null)
                 curTid = request["tid"].ToString();
             if (request["sheet"] != null)
                 curShId = int.Parse(request["sheet"].ToString());
            
             string sql = "select * from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and ShId=" + curShId ;
             DataTable shuzuO = DataSource.ExecuteQuery(sql);
             if (shuzuO.Rows.Count > 0)
             {
                 for (i = 0; i < shuzuO.Rows.Count; i++)
                 {                    
                     absCol = int.Parse(shuzuO.Rows[i]["abscol"].ToString());
                     absRow = int.Parse(shuzuO.Rows[i]["absrow"].ToString());
                     rowNum = int.Parse(shuzuO.Rows[i]["rownum"].ToString());
                     colNum = int.Parse(shuzuO.Rows[i]["colnum"].ToString());
                     // The first area for which CommonDealCell.TestIn returns true is used, and
                     // the loop stops there.
                     if (CommonDealCell.TestIn(sRow, sCol, absRow, absCol, rowNum, colNum))
                     {
                         relrid = int.Parse(shuzuO.Rows[i]["Relrid"].ToString());
                         // The cell's offset from the area's top-left corner is added to the
                         // stored relative start. Example: absRow 10, relrow 1 and cell row 12
                         // give relrow 3.
                         relrow = sRow + int.Parse(shuzuO.Rows[i]["relrow"].ToString()) - absRow;
                         relcol = sCol + int.Parse(shuzuO.Rows[i]["relcol"].ToString()) - absCol;
                          
                         break;
                     }
                 }
             }
             string strSendRow = "";
             // A zero in any of the three values yields an empty reply, which is also what a cell
             // outside every area produces.
             if (relcol != 0 && relrid !=0 && relrow!=0)
                strSendRow=relrid.ToString()+"|"+relrow.ToString()+"|"+relcol.ToString();
      
             response.Write(strSendRow);
             response.End();
          
            return mapping.FindForward("succe");
        }
    
    }
}
