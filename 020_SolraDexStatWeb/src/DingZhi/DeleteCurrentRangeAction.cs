/*
 * Deletes the area that covers one clicked cell of a template sheet. It writes back that area's
 * position and size as "AbsRow;AbsCol;RowNum;ColNum;", or nothing when no area covers the cell.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    ///  删除当前区域
    /// </summary>
    class DeleteCurrentRangeAction : Action
    {
        public DeleteCurrentRangeAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sCol = "";
            string sRow = "";
            string curTid = "";
            string sResponse = "";
            string curShId = "";
            if (request["col"] != null)
                sCol = request["col"];
            if (request["row"] != null)
                sRow = request["row"];
            if (request["tid"] != null)
                curTid = request[ "tid" ];
            if (request["sheet"] != null)
                curShId = request[ "sheet" ];

            // An area covers the cell when AbsRow <= row < AbsRow+RowNum, and likewise for
            // columns; an area at row 3 with RowNum 2 covers rows 3 and 4 only.
            string sql = "select AbsRow,AbsCol,RowNum,ColNum,ShId  from Stat_RptAreaDfn where AbsRow<=" + int.Parse(sRow) + " and (AbsRow+RowNum)>" + int.Parse(sRow) + " and AbsCol<=" + int.Parse(sCol) + " and (AbsCol+ColNum)>" + int.Parse(sCol) + "  and tid='" + curTid.Replace("'", "''") + "'  and ShId=" + int.Parse(curShId);

            DataTable shuzuO = DataSource.ExecuteQuery(sql);
            if (shuzuO.Rows.Count > 0)
            {
                // Only the first matching area is reported and used for the delete.
                sResponse = shuzuO.Rows[0][0] + ";" + shuzuO.Rows[0][1] + ";" + shuzuO.Rows[0][2] + ";" + shuzuO.Rows[0][3] + ";";
                // The delete matches by template, top-left corner and sheet, so every stored row
                // sharing that corner is removed, not only the one reported.
                sql = "delete from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and AbsRow=" + shuzuO.Rows[0][0] + " and AbsCol=" + shuzuO.Rows[0][1] + " and ShId=" + shuzuO.Rows[0][4];            
                DataSource.ExecuteNonQuery(sql);
            }

           
            response.Write(sResponse);
            response.End();
           
            return mapping.FindForward("succe");
        }
    }
}
