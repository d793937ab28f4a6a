/*
 * Provides the overlap tests CreateAreaAction runs before it stores a new report area. CheckClash1
 * compares the new area's sheet rectangle with every stored area on the same template sheet
 * through CheckClash0. CheckClash2 compares the new area's relative row or column span with stored
 * areas that share its number. Both read Stat_RptAreaDfn afresh and return true on the first
 * overlap they find.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using System.Data;

/*声明：

第一套方案ExtendType=0
x1，y1，w1，h1是范围1的左上角坐标，宽,高
x2，y2，w2，h2是范围2的左上角坐标，宽,高

*/

namespace SolraDex.Stat.Web.DingZhi
{
    class DealAreaAction
    {
        /// <summary>
        /// Returns true when the rectangle starting at absRow, absCol with rowNum rows and colNum
        /// columns shares any cell with a stored area. A MingCe rectangle is taken as 1000 rows
        /// tall.
        /// </summary>
        public static bool CheckClash1(string tid, int sheetId, int absRow, int absCol, int rowNum, int colNum, bool isMingCe)
        {
            int i, x1, y1, w1, h1;
            bool bl_ret = false;

            if (isMingCe) h1 = 1000; else h1 = rowNum;

            x1 = absRow;
            y1 = absCol;
            w1 = colNum;

            int rel_x, rel_y, rel_x_n, rel_y_n;
            int colNumTmp;

            string sql = "select * from Stat_RptAreaDfn where tid='" + tid.Replace("'", "''") + "' and ShId=" + sheetId;
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            if (dt1.Rows.Count > 0)
            {
                for (i = 0; i < dt1.Rows.Count; i++)
                {
                    rel_x = int.Parse(dt1.Rows[i]["relrid"].ToString());
                    rel_x_n = int.Parse(dt1.Rows[i]["rownum"].ToString());
                    colNumTmp = int.Parse(dt1.Rows[i]["colnum"].ToString());
                    rel_y_n = int.Parse(dt1.Rows[i]["abscol"].ToString());
                    rel_y = int.Parse(dt1.Rows[i]["absrow"].ToString());
                    if (int.Parse(dt1.Rows[i]["shid"].ToString()) == sheetId)
                    {
                        // A stored area whose relrid is above 200 is also treated as 1000 rows
                        // tall, so it blocks every row from its start row downward.
                        if (rel_x > 200)
                            rel_x_n = 1000;

                        // CheckClash0 takes width before height, so the row counts go into the
                        // width slots; on both sides, rows pair with absrow and columns with
                        // abscol.
                        if (CheckClash0(x1, y1, h1, w1, rel_y, rel_y_n, rel_x_n, colNumTmp) == true)
                        {
                            bl_ret = true;
                            return bl_ret;
                        }
                    }
                }
            }

            bl_ret = false;
            return bl_ret;
        }
        /// <summary>
        /// Two inclusive spans overlap when each starts no later than the other ends. Example: rows
        /// 3 to 5 (x1 3, w1 3) and rows 5 to 6 (x2 5, w2 2) give 3 &lt;= 6 and 5 &lt;= 5, so they
        /// overlap on row 5. Both axes must overlap for the result to be true.
        /// </summary>
        private static bool CheckClash0(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {//x1,y1,w1,h1:比较区域
            //x2,y2,w2,h2:不动区域
            //判断 范围1 与 范围2 是否有重叠部分
            bool bl_ret = false;

            bl_ret = (x1 <= x2 + w2 - 1 && x2 <= x1 + w1 - 1 &&//判断两区域在x方向上是否重叠
                    y1 <= y2 + h2 - 1 && y2 <= y1 + h1 - 1);//判断两区域在y方向上是否重叠
            return bl_ret;
        }

        /// <summary>
        /// Returns true when a stored area with the same relrid overlaps the new one along a single
        /// axis: columns when strExtend is "1", rows otherwise. The other axis is not compared.
        /// </summary>
        public static bool CheckClash2(string tid, int sheetId, int relrid, int relRow, int relCol, int rowNum, int colNum, string strExtend)
        {
            bool bl_ret = false;
            int i;

            int rel_x = relRow;
            int rel_y = relCol;
            int h2 = rowNum;
            int w2 = colNum;
            int tmpA, tmpB, tmpC, tmpD;

            string sql = "select * from Stat_RptAreaDfn where tid='" + tid.Replace("'", "''") + "' and ShId=" + sheetId;
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            if (dt1.Rows.Count > 0)
            {
                for (i = 0; i < dt1.Rows.Count; i++)
                {
                    if (int.Parse(dt1.Rows[i]["relrid"].ToString()) == relrid)
                    {
                        tmpA = int.Parse(dt1.Rows[i]["relCol"].ToString());
                        tmpB = int.Parse(dt1.Rows[i]["colnum"].ToString());
                        tmpC = int.Parse(dt1.Rows[i]["RelRow"].ToString());
                        tmpD = int.Parse(dt1.Rows[i]["rownum"].ToString());
                        if (strExtend == "1")
                        {
                            // Each half tests whether one span's start lies inside the other span,
                            // and together they catch any overlap. Example: new columns 4 to 6
                            // (rel_y 4, w2 3) against stored columns 6 to 7 finds tmpA 6 inside
                            // 4..6.
                            if ((tmpA >= rel_y && tmpA <= rel_y + w2 - 1) || (rel_y >= tmpA && rel_y <= tmpA + tmpB - 1))
                            {
                                bl_ret = true;
                                return bl_ret;
                            }
                        }
                        else
                        {
                            if ((tmpC >= rel_x && tmpC <= rel_x + h2 - 1) || (rel_x >= tmpC && rel_x <= tmpC + tmpD - 1))
                            {
                                bl_ret = true;
                                return bl_ret;
                            }
                        }
                    }
                }
            }

            return bl_ret;
        }
    }
}
