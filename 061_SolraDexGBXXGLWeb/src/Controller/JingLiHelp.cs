/*
 * Rearranges the rows of an experience table into a fixed display sequence of category names,
 * inserting blank filler rows where the sequence has empty entries, and then appends source rows
 * from a fixed index onward. The two public methods each supply their own category sequence and a
 * type tag, and transFormDataTable does the reordering. Rows are matched by column 1 (the category
 * name), and column 4 holds the ordering number.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class JingLiHelp
    {
        /// <summary>
        /// 转换工作经历为学习经历的显示格式
        /// </summary>
        /// <param name="dtTable">经历记录</param>
        /// <returns></returns>
        public DataTable TransFormGzjlDataTable(DataTable dtTable)
        {
            // Each non-empty entry pulls the matching source row; each empty string becomes a
            // blank filler row at that position.
            List<string> newOrderList = new List<string>() { "乡镇党政正职", "乡镇党政班子", "乡镇", "", "", "街道党政正职", "街道党政班子", "街道", "", "", "乡镇街道党政正职", "乡镇街道党政班子", "乡镇街道", "", "", "区党政部门正职", "区党政部门班子", "", "", "", "企业中层以上", "企业", "", "", "", "高校中层以上", "高校", "", "", "", "基层", "基层领导", "", "", "", "共青团", "对口支援", "海外工作", "秘书" };

            return transFormDataTable(newOrderList, dtTable, "gongzuo");
        }
        
        /// <summary>
        /// 转换学习经历为学习经历的显示格式
        /// </summary>
        /// <param name="dtTable">学习记录</param>
        /// <returns></returns>
        public DataTable TransFormXxjlDataTable(DataTable dtTable)
        {
            List<string> newOrderList = new List<string>() { "规划类", "建筑类", "城市管理类", "文化类", "金融类", "环境类", "外语类", "国际关系类", "生物科技类", "新能源类", "航空航天类", "轨道交通类", "信息技术类", "", "", "海外留学" };

            return transFormDataTable(newOrderList, dtTable, "xuexi");
        }

        /// <summary>
        /// 转换学习经历为学习经历的显示格式
        /// </summary>
        /// <param name="dtTable">学习记录</param>
        /// <returns></returns>
        private DataTable transFormDataTable(List<string> newOrderList, DataTable dtTable, string otype)
        {
            DataTable newTable = new DataTable();
            //复制表头
            for (int i = 0; i < dtTable.Columns.Count; i++)
            {
                // Columns are copied by name only, so every column in the new table has the
                // default string type.
                newTable.Columns.Add(dtTable.Columns[i].ColumnName);
            }

            // Blank rows are numbered on from the ordering value (column 4) of the last source
            // row; for example, 40 gives 41, 42 and so on. An empty source table or a non-numeric
            // value throws.
            int currOrder = Convert.ToInt32(dtTable.Rows[dtTable.Rows.Count - 1][4].ToString());
            //排序
            for (int i = 0; i < newOrderList.Count; i++)
            {
                string name = newOrderList[i];
                if (string.IsNullOrEmpty(name))
                {
                    //添加空行
                    DataRow newRow = newTable.NewRow();
                    // Filler rows fill seven fixed positions, so the source table needs at least
                    // seven columns.
                    newRow[0] = "00000000-0000-0000-0000-000000000000";
                    newRow[1] = "";
                    newRow[2] = "";
                    newRow[3] = "";
                    newRow[4] = ++currOrder;
                    newRow[5] = "-1";
                    newRow[6] = "";
                    newTable.Rows.Add(newRow);
                }
                else
                {
                    foreach (DataRow row in dtTable.Rows)
                    {
                        // Only the first row with a matching name is copied; a name that has no
                        // row adds nothing at its position.
                        if (name == row[1].ToString())
                        {
                            DataRow newRow = newTable.NewRow();
                            newRow.ItemArray = row.ItemArray;
                            newTable.Rows.Add(newRow);
                            break;
                        }
                    }
                }
            }

            int startIdx = 0;
            //不需要的部分
            if (otype == "gongzuo")
            {
                // Source rows from index 21 (work) or 14 (study) onward are appended unchanged
                // after the ordered section.
                startIdx = 21;
            }
            else //xuexi
            {
                startIdx = 14;
            }
            for (int i = startIdx; i < dtTable.Rows.Count; i++)
            {
                DataRow newRow = newTable.NewRow();
                newRow.ItemArray = dtTable.Rows[i].ItemArray;
                newTable.Rows.Add(newRow);
            }
            return newTable;
        }


    }




 
}
