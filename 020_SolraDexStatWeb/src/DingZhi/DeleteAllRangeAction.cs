/*
 * Deletes every stored area on one sheet of a template and writes back the removed areas'
 * positions and sizes.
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
    ///  删除工作表中的所有区域
    /// </summary>
    class DeleteAllRangeAction : Action
    {
        public DeleteAllRangeAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curTid = "";
            string curShId = "";
            string strResponse = "";

            if (request["tid"] != null)
                curTid = request[ "tid" ];
            if (request["sheet"] != null)
                curShId = request[ "sheet" ];

            // A missing sheet parameter leaves curShId empty, and int.Parse throws before any
            // query runs.
            string sql = "select AbsRow,AbsCol,RowNum,ColNum,ShId  from Stat_RptAreaDfn where  tid='" + curTid.Replace("'", "''") + "'  and ShId=" + int.Parse(curShId);
            

            DataTable shuzuO = DataSource.ExecuteQuery(sql);
            if (shuzuO.Rows.Count > 0)
            {
                // Each area becomes "AbsRow;AbsCol;RowNum;ColNum;" and areas are joined by "|";
                // two areas give, for example, "1;1;2;3;|5;1;1;4;". ShId is selected but not
                // written.
                strResponse = shuzuO.Rows[0][0] + ";" + shuzuO.Rows[0][1] + ";" + shuzuO.Rows[0][2] + ";" + shuzuO.Rows[0][3] + ";";
                for (int i = 1; i < shuzuO.Rows.Count; i++)
                    strResponse = strResponse + "|" + shuzuO.Rows[i][0] + ";" + shuzuO.Rows[i][1] + ";" + shuzuO.Rows[i][2] + ";" + shuzuO.Rows[i][3] + ";";
                
                // The delete runs only when areas were found, and it uses the same template and
                // sheet filter as the select.
                sql = "delete from Stat_RptAreaDfn where tid='" + curTid.Replace("'", "''") + "'  and ShId=" + int.Parse(curShId);
                DataSource.ExecuteNonQuery(sql);
            }
            // An empty body means the sheet had no areas.
            response.Write(strResponse);
            response.End();
          
            return mapping.FindForward("succe");
        }
    }
}
