/*
 * Converts a report GraphProperty's string settings into a GraphParam, then renders the chart with
 * StatisticGraph into memory. The image bytes are returned, and the image map text is appended to
 * the caller's StringBuilder. Optional settings are applied only when non-blank, which keeps the
 * GraphParam defaults. Several other settings are parsed unconditionally and throw if they are
 * missing or not numeric.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using com.fenterel.bases.graph;
using com.fenterel.report.graph;

namespace com.fenterel.report.engine
{
	/// <summary>
	/// graph-report graph transform class
	/// call bases-1.4 classes.
	/// </summary>
	public class TransGraphProperty
	{
		/// <summary>
		/// draw graph image and renturn its buffer
		/// </summary>
		/// <param name="gp">report Graph Property</param>
		/// <param name="dataSource">data for graph</param>
		/// <param name="width">graph width</param>
		/// <param name="height">graph height</param>
		/// <param name="sb">image map buffer</param>
		/// <returns>image buffer</returns>
		public static sbyte[] drawImage(GraphProperty gp, GraphDataSource dataSource, int width, int height, StringBuilder sb)
		{
			GraphParam gp_param = new GraphParam();
			// The type is parsed twice, once for GraphType and once for the switch, so a
			// non-numeric type throws here before anything else is set.
			gp_param.GraphType = System.Int32.Parse(gp.getPropertyValue("type"));

			switch (System.Int32.Parse(gp.getPropertyValue("type")))
			{			
				// Types 18, 23 and 25 share one setup. They take the data as a state source and
				// require numeric statusBarHeight and statusTimeType values.
				case 18 : 
				case 23 : 
				case 25 : 	
					gp_param.StateDataSource = dataSource;
					gp_param.StateBarH = System.Int32.Parse(gp.getPropertyValue("statusBarHeight"));
					gp_param.TimeScale = System.Int32.Parse(gp.getPropertyValue("statusTimeType"));	
					break;
				// Type 19 takes the data as a trend source, with the raw xValues string as its
				// time range.
				case 19 : 	
					gp_param.TimeRange = gp.getPropertyValue("xValues");
					gp_param.TrendDataSource = dataSource;
					break;
				default:	
					System.String useTopNStr = gp.getPropertyValue("useTopN");
					// A missing or blank useTopN is treated as "0" so it can be passed to
					// Int32.Parse.
					if (useTopNStr == null || useTopNStr.Trim().Length == 0)
					{
						useTopNStr = "0";
					}
					gp_param.setDataSource(dataSource,System.Int32.Parse(useTopNStr));
					break;
			}
			
			gp_param.setGraphExtent(width,height);			
			gp_param.ScaleMark = gp.getPropertyValue("yUnit");

			System.String paramStr = "";
            paramStr = gp.getPropertyValue("drawDot");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				// Flags like this one become true only when the value is exactly "1"; upper-casing
				// "1" changes nothing. Any other non-blank value sets false.
				gp_param.drawLineRect =  ((paramStr.ToUpper().Equals(("1").ToUpper())));
			}
			paramStr = gp.getPropertyValue("pieSpacing");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				gp_param.cutPie =  ((paramStr.ToUpper().Equals(("1").ToUpper())));
			}
			paramStr = gp.getPropertyValue("displayIntersection");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				gp_param.dispIntersectValue =  ((paramStr.ToUpper().Equals(("1").ToUpper())));
			}

			
			paramStr = gp.getPropertyValue("graphTitle");
			// Font keys "0" to "6" are paired with the same index as the third argument. Only the
			// title, x title and y title carry text; the legend, value and axis-label fonts get an
			// empty string.
			GraphFont tmpFont = gp.getFont("0");
			gp_param.GFV_TITLE = gp_param.getGraphFontView(tmpFont, paramStr, 0);
			
			paramStr = "";
			tmpFont = gp.getFont("5");
			gp_param.GFV_LEGEND = gp_param.getGraphFontView(tmpFont, paramStr, 5);


            paramStr = "";
			tmpFont = gp.getFont("6");
			gp_param.GFV_VALUE = gp_param.getGraphFontView(tmpFont, paramStr, 6);
			

			paramStr = gp.getPropertyValue("xTitle");
			tmpFont = gp.getFont("1");
			gp_param.GFV_XTITLE = gp_param.getGraphFontView(tmpFont, paramStr, 1);
			
			paramStr = gp.getPropertyValue("yTitle");
			tmpFont = gp.getFont("2");
			gp_param.GFV_YTITLE = gp_param.getGraphFontView(tmpFont, paramStr, 2);

			paramStr = "";
			tmpFont = gp.getFont("3");
			gp_param.GFV_XLABEL = gp_param.getGraphFontView(tmpFont, paramStr, 3);

			paramStr = "";
			tmpFont = gp.getFont("4");
			gp_param.GFV_YLABEL = gp_param.getGraphFontView(tmpFont, paramStr, 4);

			paramStr = gp.getPropertyValue("margin");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				gp_param.graphMargin = System.Int32.Parse(paramStr);
			}
			
			paramStr = gp.getPropertyValue("barDistance");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				// Double.Parse follows the current culture's decimal separator.
				gp_param.barDistance = System.Double.Parse((System.String)paramStr);
			}

			paramStr = gp.getPropertyValue("xInterval");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				gp_param.graphXInterval = System.Int32.Parse(paramStr);
			}

			paramStr = gp.getPropertyValue("barGradient");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
                gp_param.gradientColor =  ((paramStr.ToUpper().Equals(("1").ToUpper())));
			}

			paramStr = gp.getPropertyValue("legendBySery");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
                gp_param.legendOnSery =  ((paramStr.ToUpper().Equals(("1").ToUpper())));
				if (gp_param.legendOnSery)
				{
					//otherwise when all useTopN=0, may have bugs.
					gp_param.hasSeries = true;
				}
			}
			
			System.String paramVal = gp.getPropertyValue("axisColor");
			if (paramVal != null && paramVal.Trim().Length > 0)
			{
				// Color.FromArgb(int) reads the top byte as alpha. For example, 16711680
				// (0x00FF0000) gives red with alpha 0.
				gp_param.CoorColor = Color.FromArgb(System.Int32.Parse(paramVal));
			}
			paramVal = gp.getPropertyValue("gridLineColor");
			if (paramVal != null && paramVal.Trim().Length > 0)
			{
				gp_param.GridColor = Color.FromArgb(System.Int32.Parse(paramVal));
			}
			paramVal = gp.getPropertyValue("gridLineType");
			if (paramVal != null && paramVal.Trim().Length > 0)
			{
				gp_param.GridStyle = System.Int32.Parse(paramVal);
			}
            
	
			// DispValueOntop is true for any displayValue other than "1": "1" maps to 0, which
			// gives false, and "2" maps to 1, which gives true. displayValue must also be numeric
			// for the next line, and a null value throws here.
			gp_param.DispValueOntop = ((gp.getPropertyValue("displayValue").Equals("1")?0:1) != 0);
			gp_param.DispValueType = System.Int32.Parse(gp.getPropertyValue("displayValue"));
			gp_param.GraphTransparent = gp.getPropertyValue("graphTransparent").Equals("1");
			gp_param.ColorScheme = gp.getPropertyValue("colorConfig");
			gp_param.GRAPH_FORMAT = gp.getPropertyValue("graphFormat");
			// backColor is required and must be an integer; canvasColor is optional.
			gp_param.GraphBackColor =System.Int32.Parse(gp.getPropertyValue("backColor"));
			paramStr = gp.getPropertyValue("canvasColor");
			if (paramStr != null && paramStr.Trim().Length > 0)
			{
				gp_param.PanelBackColor = System.Int32.Parse(paramStr);
			}			
			gp_param.DataMarkFormat = gp.getPropertyValue("displayValueFormat");		
			gp_param.LegendPosition = gp.getPropertyValue("legendLocation");			

			System.String yStartStr = gp.getPropertyValue("yStartValue");
			System.String yEndStr = gp.getPropertyValue("yEndValue");
			System.String yIntervalStr = gp.getPropertyValue("yInterval");
			// The y-axis range is passed on as raw strings; their parsing is left to GraphParam.
			gp_param.setValueRange(yStartStr,yEndStr,yIntervalStr);
			
			System.String minTickStr = gp.getPropertyValue("yMinMarks");
			// A non-numeric yMinMarks is ignored, leaving MinTicknum unchanged.
			try
			{
				if (minTickStr != null && minTickStr.Trim().Length > 0)
				{
					gp_param.MinTicknum = System.Int32.Parse(minTickStr);
				}
			}
			catch (System.Exception) 
			{
			}

			System.String warnlines = gp.getPropertyValue("alarmLines");
			if (warnlines != null && warnlines.Trim().Length > 0)
			{
				gp_param.WarnLine = warnlines;
			}

			
			StatisticGraph graph = new StatisticGraph(gp_param);
			MemoryStream baos = new MemoryStream();
			// graphFormat is read again here for the output format, with link and linkTarget
			// passed along for the image map.
			graph.drawImage(baos,gp.getPropertyValue("graphFormat"),sb,gp.getPropertyValue("link"),gp.getPropertyValue("linkTarget"));					
			// Casting through Array reinterprets the byte[] as sbyte[] without copying, so bytes
			// above 127 read as negative values.
			return (sbyte[])(Array)baos.ToArray();
		}
	}
}
