/*
 * Checks whether point X,Y lies inside the inclusive block x0..x0+dx-1 by y0..y0+dy-1.
 */
using System;

namespace SolraDex.Stat.Web
{
    class CommonDealCell//公用处理单元格的方法
    {
        // 判断数据坐标是否是在源文件中
        public static Boolean TestIn(int X, int Y, int x0, int y0, int dx, int dy)
        {
            return X >= x0 && X <= x0 + dx - 1 && Y >= y0 && Y <= y0 + dy - 1;
        }

    }
}
