/*
 * Builds the XML data strings that the FusionChart graphs read, and loads the HTML chart page that
 * displays them. A caller fills MakeChart's public fields first: chartType, caption,
 * analysisColumns, category, templatename and the size fields. It then calls one of the three XML
 * builders with parallel name and value arrays. Only after that should it read chartWidth, because
 * the column builders widen it when there are more than 30 names. getCommonPicConfigXml then reads
 * the HTML template chosen by templatename and chartType and evaluates it with NVelocity against
 * the context the caller supplies.
 */
using System;
using System.Data;

using SolraDex.BAP.Util;
using SolraDex.Report.Data;

using NVelocity;//Velocity

namespace SolraDex.Report.Data.FusionChart
{
    /// <summary>
    /// 柱状图，饼图类型
    /// </summary>
    public class ChartType
    {
        /// <summary>
        /// 饼图类型
        /// </summary>
        public const string Pie2D = "Pie2D";
        /// <summary>
        /// Each constant is meant to be stored in MakeChart.chartType, whose text is joined into
        /// the template file name in getCommonPicConfigXml. A value here therefore has to match the
        /// name of a template file on disk.
        /// </summary>
        public const string Pie3D = "Pie3D";
        /// <summary>
        /// 柱状图类型
        /// </summary>
        public const string Column2D = "Column2D";
        public const string Column3D = "Column3D";
        public const string MSColumn2D = "MSColumn2D";
        public const string MSColumn3D = "MSColumn3D";
        /// <summary>
        /// 雷达图
        /// </summary>
        public const string Radar = "Radar";

    }

    /// <summary>
    /// 使用Velocity生产图表XML数据文件类
    /// </summary>
    public class MakeChart
    {
        public const string DATASOURCE_POSTFIX = ".data.xml";
        public const string PICTURE_CONFIG_POSTFIX = ".html";

        /// <summary>
        /// Takes the place of templatename when the named template file is missing. It is joined
        /// straight to chartType with no dot, so a Pie2D chart falls back to DefaultPie2D.html.
        /// </summary>
        public const string DEFAULT_TEMPLATE_PREFIX = "Default";

        #region "public Property"
        /// <summary>
        /// 图表类型
        /// </summary>
        public string chartType = "";

        /// <summary>
        /// 显示字段集合 格式n1,n2,n3,n4,n5,n6
        /// </summary>
        public string analysisNames = "";

        /// <summary>
        /// 显示最终统计结果 格式v1,v2,v3,v4,v5,v6
        /// </summary>
        public string analysisValues = "";

        /// <summary>
        /// 多柱图时使用 格式col1,col2 col1指定分类字段，col2指定计量字段
        /// </summary>
        public string analysisColumns = "";

        /// <summary>
        /// 统计主题
        /// </summary>
        public string caption = "";

        /// <summary>
        /// 统计主题字体大小
        /// </summary>
        public string baseFontSize = "";


        /// <summary>
        /// Width and height are kept as strings, but chartWidth has to hold a whole number, because
        /// getColumnXml and getMSColumnXml run it through int.Parse to widen it.
        /// </summary>
        private string _chartWidth="760";
        private string _chartHeight="450";
      
        public string chartWidth
        {
            get { return _chartWidth; }
            set
            {
                // An empty string leaves the current width unchanged, so the default of 760, or a
                // width that has already been widened, is kept.
                if (value == "")
                    return;
                _chartWidth = value;
            }
        }

        public string chartHeight
        {
            get { return _chartHeight; }
            set
            {
                // An empty string leaves the current height unchanged, so the default of 450 is
                // kept.
                if (value == "")
                    return;
                _chartHeight = value;
            }
        }      
        
        /// <summary>
        /// 分类字段
        /// </summary>
        public int category = 0;

        /// <summary>
        /// 分类模板XML名称 templatename.pie.html
        /// </summary>
        public string templatename = "";
        #endregion


        /// <summary>
        /// 生成饼图XML数据源
        /// </summary>
        /// <param name="names">统计汇总字段</param>
        /// <param name="values">统计汇总结果</param>
        /// <returns>字符串XML</returns>
        public string getPieXml(string[] names,string[] values)
        {
            string chart = "";
            chart = "";
            // When baseFontSize is empty, the size comes from how many slices there are: 31 or
            // more names give "16" and 30 or fewer give "20". A non-empty baseFontSize is used
            // exactly as given.
            chart += "<graph  decimalPrecision='0' formatNumberScale='0' baseFont='宋体' caption='"+caption+"' baseFontSize='"+ (baseFontSize == "" ? (names.Length>30?"16":"20"):baseFontSize)+"'>";
            for (int i = 0; i < names.Length; i++)
            {
                // values[i] is paired with names[i], so values must have at least as many entries
                // as names. Both strings go between single quotes without any escaping.
                chart += "<set name='" + names[i] + "' value='" + values[i] + "'/>";
            }
            chart += "</graph>";

            return chart;

        }

        /// <summary>
        /// 生成柱状图XML数据源
        /// </summary>
        /// <param name="names">统计汇总字段</param>
        /// <param name="values">统计汇总结果</param>
        /// <returns>字符串XML</returns>
        public string getColumnXml(string[] names, string[] values)
        {
            string chart = "";
            chart = "";
            chart += "<graph  xAxisName='分类' yAxisName='数据' decimalPrecision='0' formatNumberScale='0' baseFont='宋体' caption='" + caption + "' baseFontSize='" + (baseFontSize == "" ? (names.Length > 30 ? "16" : "20") : baseFontSize) + "'>";
            for (int i = 0; i < names.Length; i++)
            {
                chart += "<set name='" + names[i] + "' value='" + values[i] + "' />";
            }
            chart += "</graph>";

            // Each call rescales from the current width, using integer division. For 40 names, 760
            // / 30 = 25 and 25 * 40 = 1000. A second call would then compute 1000 / 30 * 40 =
            // 1320.
            if (names.Length > 30)
                chartWidth = ((int.Parse(chartWidth) / 30) * names.Length).ToString();

            return chart;
        }

        /// <summary>
        /// 生成多柱图XML数据源
        /// </summary>
        /// <param name="names">统计汇总数据集</param>
        /// <param name="values">统计汇总结果</param>
        /// <returns>字符串XML</returns>
        public string getMSColumnXml(string[] names, string[] values)
        {
            string chart = "";
            string chartTmp = "";
            chart = "";

            // This header has its own fixed styling and ignores baseFontSize, unlike the pie and
            // column headers.
            chart += "<graph xaxisname='分类' yaxisname='人数' rotateYAxisName='0' hovercapbg='DEDEBE' hovercapborder='889E6D' rotateNames='0' numdivlines='9' divLineColor='CCCCCC' divLineAlpha='80' decimalPrecision='0' showAlternateHGridColor='1' AlternateHGridAlpha='30' AlternateHGridColor='CCCCCC' caption='" + this.caption + "' subcaption='' baseFont='宋体' outCnvBaseFontSize ='12' formatNumberScale='0'>";
            //categoryDt是不重复统计分类
            DataTable categoryDt = new DataTable();
            categoryDt.Columns.Add("categoryOne");
            // The unique constraint makes Rows.Add throw when a category value is already present.
            // The empty catch skips that duplicate, so categoryDt ends up holding each category
            // once, in the order it was first seen.
            UniqueConstraint unique = new UniqueConstraint(categoryDt.Columns[0]);
            categoryDt.Constraints.Add(unique);

            DataRow dr;
            for (int i = 0; i < names.Length; i++)
            {
                try
                {
                    //insert middle table
                    dr = categoryDt.NewRow();
                    // Each names[i] is a comma-separated list of fields, and the field at position
                    // category is the category. For example, "A,M" with category 0 gives "A". An
                    // index past the end of the list also throws and is skipped in the same way.
                    dr.ItemArray = new object[] { names[i].Split(',')[this.category] };

                    categoryDt.Rows.Add(dr);
                }
                catch (Exception)
                { 
                }
            }

            DataTable dt = new DataTable();  //统计汇总后的结果集
            string[] columnlst;
            // Whenever names is not empty, analysisColumns must be set, with one column name per
            // field in names plus one for the value. The steps after this index dt's columns, and
            // with no columns those lookups fail.
            if (this.analysisColumns != "")
            {
                columnlst = analysisColumns.Split(',');
                //build table sturction
                for (int i = 0; i < columnlst.Length; i++)
                {
                    dt.Columns.Add(columnlst[i]);
                }
                string dataStr = "";
                for (int i = 0; i < names.Length; i++)
                {
                    // Every name gets its value appended as a last field, and the rows are joined
                    // with "^". With analysisColumns "dept,sex,count", names "A,M" and values "5"
                    // give the row (A, M, 5). The value is always the last column of dt.
                    dataStr += names[i] + "," + values[i];
                    if (i < names.Length - 1)
                    {
                        dataStr += "^";
                    }
                }
                string[] data = dataStr.Split('^');
                for (int i = 0; i < values.Length; i++)
                {
                    dt.Rows.Add((Object[])data[i].Split(','));
                }
            }
            double names_sum = 0, v_sum = 0;
            foreach (string s in values)
            {	
                    // The grand total is the base for every percentage below. Every value must
                    // parse as an int here, even though later steps read the same values as
                    // doubles.
                    names_sum += int.Parse(s);
            }
            string sumpercent = "";
            #region 生成category结点
            chart += "<categories font='Arial' fontSize='18' fontColor='000000'>";
            //统计dt中分类各有多少对象
            for (int i = 0; i < categoryDt.Rows.Count; i++)
            {
                v_sum = 0;
                // The filter uses dt's first column, not the column at index category. The sum of
                // the last column over the matching rows becomes the percentage in the label. For
                // example, 5 out of a total of 20 gives "（25.00％）".
                DataRow[] drs = dt.Select(dt.Columns[0].ColumnName+"='"+categoryDt.Rows[i].ItemArray[0].ToString()+"'");
                foreach (DataRow row in drs)
                {
                    v_sum += double.Parse(row[dt.Columns.Count-1].ToString());
                }
                sumpercent = "（" + (v_sum * 100.0 / names_sum).ToString("#0.00") + "％）";
                chart += "<category name='" + categoryDt.Rows[i].ItemArray[0].ToString() + sumpercent + "' /> ";
            }
            
            chart += "</categories>";
            #endregion
            //dt copy
            DataTable dt_1 = dt.Copy();
            // Dropping the category column leaves the series columns, followed by the value
            // column. For dept,sex,count with category 0, that leaves sex,count.
            dt_1.Columns.Remove(dt_1.Columns[this.category]);

            //生成去重结果集
            DataTable newdt = dt_1.Clone();  //去重后的结果集
            string colstr = "";
            for (int i = 0; i < newdt.Columns.Count; i++)
            {
                if (i < newdt.Columns.Count - 1)
                {
                    colstr += newdt.Columns[i].ColumnName + ",";
                }
                else
                {
                    colstr += newdt.Columns[i].ColumnName;
                }
            }
            string[] colstrlst = colstr.Split(',');
            // The unique key covers every column except the last one, which is the value. This
            // makes newdt keep one row per distinct series, such as one row for M and one for F.
            DataColumn[] dc_list = new DataColumn[colstrlst.Length - 1];
            for (int i = 0; i < colstrlst.Length - 1; i++)
            {
                dc_list.SetValue(newdt.Columns[i], i);
            }
            unique = new UniqueConstraint(dc_list);
            newdt.Constraints.Add(unique);
            for (int i = 0; i < dt_1.Rows.Count; i++)
            {
                try
                {
                    //insert middle table
                    dr = newdt.NewRow();
                    dr.ItemArray = dt_1.Rows[i].ItemArray;

                    // A repeated series combination breaks the constraint, and the empty catch
                    // drops it, so each series produces exactly one dataset.
                    newdt.Rows.Add(dr);
                }
                catch (Exception)
                {
                    
                }
            }
            #region 生成dataset结点
            string serRowValue = "";
            string serRow = "";

            for (int i = 0; i < newdt.Rows.Count; i++)//dataset结点
            {
                serRowValue = "";
                serRow = "";
                //dt间去重，获取去重过滤条件
                for (int j = 0; j < newdt.Columns.Count - 1; j++)
                {
                    if (j < newdt.Columns.Count - 2)
                    {
                        serRowValue += newdt.Rows[i].ItemArray[j] + ",";
                        // Builds a filter that matches every series column and a comma-joined
                        // series name. For sex = M, the filter is "sex='M'" and the name is "M".
                        serRow += newdt.Columns[j].ColumnName + "='" + newdt.Rows[i].ItemArray[j] + "' and ";
                    }
                    else
                    {
                        serRowValue += newdt.Rows[i].ItemArray[j];
                        serRow += newdt.Columns[j].ColumnName + "='" + newdt.Rows[i].ItemArray[j] + "'";
                    }
                }
                DataRow[] drs = dt.Select(serRow);
                v_sum = 0;
                foreach (DataRow row in drs)
                {
                    v_sum += double.Parse(row[dt.Columns.Count - 1].ToString());
                }
                sumpercent = "（" + (v_sum * 100.0 / names_sum).ToString("#0.00") + "％）";
                chart += "<dataset seriesname='" + serRowValue + sumpercent + "'  >";
                // Writes one set per category, in the same order as the categories node, so the
                // bars line up with their categories. When a category has no row for this series,
                // an empty set keeps its slot.
                for (int z = 0; z < categoryDt.Rows.Count; z++)
                {
                    DataRow[] drv = dt.Select(dt.Columns[this.category].ColumnName + "='" + categoryDt.Rows[z].ItemArray[0].ToString() + "' and " + serRow);
                    if (drv.Length != 0)
                    {
                        // Only the first matching row is used. Any further rows with the same
                        // category and series are counted in the percentages but do not appear as
                        // bars.
                        chart += "<set value='" + drv[0].ItemArray[dt.Columns.Count - 1].ToString() + "'/>";
                    }
                    else
                    {
                        chart += "<set />";
                    }
                }
                chart += "</dataset>";
            }
            #endregion

            chart += "</graph>";

            // This applies the same widening as getColumnXml, so chartWidth should be read only
            // after this call.
            if (names.Length > 30)
                chartWidth = ((int.Parse(chartWidth) / 30) * names.Length).ToString();

            return chart;
        }


        /// <summary>
        /// 生成统一的图表配置HTML文件
        /// </summary>
        /// <param name="vctx">模板上下文</param>
        /// <returns>图表配置HTML文件内容</returns>
        public string getCommonPicConfigXml(VelocityContext vctx)
        {
            // The path is AppPath\Resource\AnalysisTemplate\templatename.chartType.html. For
            // example, templatename "sales" with Pie2D gives sales.Pie2D.html.
            string picConfigFile = ezWeb.Constant.AppPath  + "\\Resource\\AnalysisTemplate\\" + templatename + "." + chartType + PICTURE_CONFIG_POSTFIX;
            string front = "";

            if (!System.IO.File.Exists(picConfigFile))
            {
                picConfigFile = ezWeb.Constant.AppPath  + "\\Resource\\AnalysisTemplate\\" + DEFAULT_TEMPLATE_PREFIX + chartType + PICTURE_CONFIG_POSTFIX;
            }

            // The fallback path is used without checking that it exists. The template text is
            // evaluated against vctx, so every variable it refers to must already be in the
            // context.
            front = FileUtil.GetFile(picConfigFile);
            front = ezWeb.Template.VelocityHelper.EvaluateString(vctx, front);
            return front;
        }
    }
}
