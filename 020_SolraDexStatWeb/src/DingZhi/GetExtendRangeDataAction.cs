/*
 * Works out where the next block of an extending area starts and replies with the position just
 * past it as "row$col". For the given template, area number and ExtendType it takes the stored
 * block with the highest orderId, or the base ExtendType 0 block when none exists. Type 1 steps
 * down by the block's row count and type 2 steps right by its column count.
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
    /// 判断方向扩充时,下个区域的坐标
    /// </summary>
    class GetExtendRangeDataAction : Action
    {
        public GetExtendRangeDataAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curTid = "";
            string curExtendType = "";
            string curRangeId = "";

            if (request["tid"] != null)
                curTid = request[ "tid" ];
            if (request["ExtendType"] != null)
                curExtendType = request[ "ExtendType" ];
            if (request["RangeId"] != null)
                curRangeId = request[ "RangeId" ];

            // All three parameters must be non-empty, and RangeId and ExtendType must also parse
            // as integers.
            if (curTid != "" && curRangeId != "" && curExtendType != "")
            {
                string sql = "select RelRow,RelCol,RowNum,ColNum from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and RelRid=" + int.Parse(curRangeId) + " and ExtendType=" + int.Parse(curExtendType) + " order by orderId";
                DataTable shuzuO = DataSource.ExecuteQuery(sql);

                if (shuzuO.Rows.Count > 0)
                {
                    // Because the query orders by orderId, the last row is the block with the
                    // highest orderId, and that block is the one extended from.
                    int relRow = int.Parse(shuzuO.Rows[shuzuO.Rows.Count - 1][0].ToString());
                    int relCol = int.Parse(shuzuO.Rows[shuzuO.Rows.Count - 1][1].ToString());
                    int rowNum = int.Parse(shuzuO.Rows[shuzuO.Rows.Count - 1][2].ToString());
                    int colNum = int.Parse(shuzuO.Rows[shuzuO.Rows.Count - 1][3].ToString());
                    string strPosition = "";
                    if (curExtendType == "1")
                    {
                        // Example: relRow 1, rowNum 3 and relCol 2 give "4$2", the row right below
                        // the block.
                        strPosition = (relRow + rowNum) + "$" + relCol;
                        response.Write(strPosition);
                        response.End();
                    }
                    else if (curExtendType == "2")
                    {
                        // Example: relRow 1, relCol 2 and colNum 4 give "1$6", the column right
                        // after the block.
                        strPosition = relRow + "$" + (relCol + colNum);
                        response.Write(strPosition);
                        response.End();
                    }
                }
                else
                {
                    // With no extension blocks yet, the first extension is placed next to the
                    // area's own ExtendType 0 block.
                    sql = "select RelRow,RelCol,RowNum,ColNum from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "' and RelRid=" + int.Parse(curRangeId) +" and ExtendType=0";
                    DataTable shuzuO1 = DataSource.ExecuteQuery(sql);
                    if (shuzuO1.Rows.Count > 0)
                    {
                        int relRow = int.Parse(shuzuO1.Rows[0][0].ToString());
                        int relCol = int.Parse(shuzuO1.Rows[0][1].ToString());
                        int rowNum = int.Parse(shuzuO1.Rows[0][2].ToString());
                        int colNum = int.Parse(shuzuO1.Rows[0][3].ToString());
                        string strPosition1 = "";
                        if (curExtendType == "1")
                        {
                            strPosition1 = (relRow + rowNum) + "$" + relCol;
                            response.Write(strPosition1);
                            response.End();
                        }
                        else if (curExtendType == "2")
                        {
                            strPosition1 = relRow + "$" + (relCol + colNum);
                            response.Write(strPosition1);
                            response.End();
                        }
                    }
                    else
                    {
                        // Neither an extension block nor a base block exists for this number.
                        string strPosition1 = "This Area dosen't exist. So you can't extend it!";
                        response.Write(strPosition1);
                        response.End();
                    }
                }
            }
            // Every earlier reply ends the response, so this message is sent only when a parameter
            // is empty or ExtendType is neither 1 nor 2.
            string strPosition2 = "Please examine your parms! There are some parms mey be blank.";
            response.Write(strPosition2);
            response.End();
          
            return mapping.FindForward("success1");
        }
    }
}
