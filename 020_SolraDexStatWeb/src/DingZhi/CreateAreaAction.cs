/*
 * Handles the request that adds one report area to a template sheet. It reads the area's position,
 * size, number and kind from request fields, then asks DealAreaAction.CheckClash1 whether the
 * area's sheet cells overlap an existing area. For a KuangNei area with an existing number it also
 * asks CheckClash2 whether the relative coordinates overlap. On a clash it writes a message and
 * ends the response; otherwise it inserts one Stat_RptAreaDfn row whose values depend on the range
 * kind and writes an empty reply.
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
    /// 创建报表区域
    /// </summary>
    class CreateAreaAction : Action
    {
        public CreateAreaAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Every field defaults to an empty string. The numeric fields go through int.Parse
            // later, so a missing value throws FormatException instead of becoming zero.
            string strRange = "";
            string strSelect = "";
            string startRow = "";
            string startCol = "";
            string rowNum = "";
            string colNum = "";
            string bianhao = "";
            string selectBianHao = "";
            string RelRow = "";
            string RelCol = "";
            string TitleRow = "";
            string TitleCol = "";
            string curTid = "";
            string SheetIdtmp = "";
            string strExtend = "";

            if (request["tid"] != null)
                curTid = request["tid"];
            if (request["Range"] != null)
                strRange = request["Range"];
            if (request["select"] != null)
                strSelect = request["select"];
            if (request["startRow"] != null)
                startRow = request["startRow"];
            if (request["startCol"] != null)
                startCol = request["startCol"];
            if (request["Rnum"] != null)
                rowNum = request["Rnum"];
            if (request["Cnum"] != null)
                colNum = request["Cnum"];
            if (request["BianHao"] != null)
                bianhao = request["BianHao"];
            if (request["SelectBianHao"] != null)
                selectBianHao = request["SelectBianHao"];
            if (request["RelRow"] != null)
                RelRow = request["RelRow"];
            if (request["RelCol"] != null)
                RelCol = request["RelCol"];
            if (request["TitleRow"] != null)
                TitleRow = request["TitleRow"];
            if (request["TitleCol"] != null)
                TitleCol = request["TitleCol"];
            if (request["sheet"] != null)
                SheetIdtmp = request["sheet"];
            if (request["extend"] != null)
                strExtend = request["extend"];

            // The row count of the whole table, read before the insert, becomes the last value of
            // the new row; with 7 rows stored, the new row gets 7.
            string sql1 = "select count(*) from Stat_RptAreaDfn";
            DataTable shuzuO1 = DataSource.ExecuteQuery(sql1);
            string aryindex = shuzuO1.Rows[0][0].ToString();

            string stRetn = "";
            // MingCe areas are checked as 1000 rows tall. The sheet, start and size values are all
            // parsed in this call, so non-numeric input throws here, before any insert is reached.
            bool checkClassBool1 = DealAreaAction.CheckClash1(curTid, int.Parse(SheetIdtmp), int.Parse(startRow), int.Parse(startCol), int.Parse(rowNum), int.Parse(colNum), strRange == "MingCe");
            if (checkClassBool1)
            {
                stRetn = "区域范围冲突！";
                response.Write(stRetn);
                // HttpResponse.End aborts the request, so nothing after this runs once a clash
                // message is written.
                response.End();
            }
            // CheckClash2 compares only against stored areas that carry the same number, so it is
            // skipped when the number is NewBianHao.
            if (strRange == "KuangNei" && bianhao != "NewBianHao")
            {
                bool checkClassBool2 = DealAreaAction.CheckClash2(curTid, int.Parse(SheetIdtmp), int.Parse(selectBianHao), int.Parse(RelRow), int.Parse(RelCol), int.Parse(rowNum), int.Parse(colNum), strExtend);
                if (checkClassBool2)
                {
                    stRetn = "坐标引用范围冲突！";
                    response.Write(stRetn);
                    response.End();
                }
            }
            if (strRange == "KuangNei")
            {
                // The three KuangNei inserts differ only in the value just before the row count: 0
                // for a new number, 1 when extend is "1", and 2 for any other extend value.
                if (bianhao == "NewBianHao")
                {
                    string sql = "insert into Stat_RptAreaDfn values('" + curTid.Replace("'", "''") + "'," + int.Parse(selectBianHao) + ",''," + SheetIdtmp + "," + int.Parse(TitleRow) + "," + int.Parse(TitleCol) + "," + startRow + "," + startCol + "," + int.Parse(RelRow) + "," + int.Parse(RelCol) + "," + rowNum + "," + colNum + ",0," + aryindex + ")";
                    DataSource.ExecuteNonQuery(sql);
                }
                else
                {
                    if (strExtend == "1")
                    {
                        string sql = "insert into Stat_RptAreaDfn values('" + curTid.Replace("'", "''") + "'," + int.Parse(selectBianHao) + ",''," + SheetIdtmp + "," + int.Parse(TitleRow) + "," + int.Parse(TitleCol) + "," + startRow + "," + startCol + "," + int.Parse(RelRow) + "," + int.Parse(RelCol) + "," + rowNum + "," + colNum + ",1," + aryindex + ")";
                        DataSource.ExecuteNonQuery(sql);
                    }
                    else
                    {
                        string sql = "insert into Stat_RptAreaDfn values('" + curTid.Replace("'", "''") + "'," + int.Parse(selectBianHao) + ",''," + SheetIdtmp + "," + int.Parse(TitleRow) + "," + int.Parse(TitleCol) + "," + startRow + "," + startCol + "," + int.Parse(RelRow) + "," + int.Parse(RelCol) + "," + rowNum + "," + colNum + ",2," + aryindex + ")";
                        DataSource.ExecuteNonQuery(sql);
                    }
                }
            }
            else if (strRange == "KuangWai" || strRange == "MingCe")
            {
                // KuangWai and MingCe areas are stored with 0 in that position and take their
                // number from SelectBianHao.
                string sql = "insert into Stat_RptAreaDfn values('" + curTid.Replace("'", "''") + "'," + int.Parse(selectBianHao) + ",''," + SheetIdtmp + "," + int.Parse(TitleRow) + "," + int.Parse(TitleCol) + "," + startRow + "," + startCol + "," + int.Parse(RelRow) + "," + int.Parse(RelCol) + "," + rowNum + "," + colNum + ",0," + aryindex + ")";
                DataSource.ExecuteNonQuery(sql);
            }
            else if (strRange == "Special")
            {
                // Special areas take their number from the select field instead of SelectBianHao.
                string sql = "insert into Stat_RptAreaDfn values('" + curTid.Replace("'", "''") + "'," + int.Parse(strSelect) + ",''," + SheetIdtmp + "," + int.Parse(TitleRow) + "," + int.Parse(TitleCol) + "," + startRow + "," + startCol + "," + int.Parse(RelRow) + "," + int.Parse(RelCol) + "," + rowNum + "," + colNum + ",0," + aryindex + ")";
                DataSource.ExecuteNonQuery(sql);
            }
          
            // stRetn is still empty at this point, so a successful insert is reported by an empty
            // body.
            response.Write(stRetn);
            response.End();
           
            return mapping.FindForward("success");
        }
    }
}
