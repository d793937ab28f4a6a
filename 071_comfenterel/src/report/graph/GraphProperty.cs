/*
 * Holds a chart's settings as one SegmentSet of string key/value pairs, parsed from and written
 * back to a comma-separated string. setPropertyValue escapes and quotes non-blank values, and
 * getPropertyValue removes that escaping, so structured values can sit inside one property.
 * Categories, series, alarm lines, x-axis ranges and fonts use their own inner separators ('|',
 * '&', '=', ',', '/', tab). They are parsed again from props on every read, with nothing cached,
 * and the setters rebuild the inner strings.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.bases.graph;
namespace com.fenterel.report.graph
{
	
	/// <summary> 报表中统计图的属性类。
	/// 例如统计图的大小、各种颜色、图的标题/坐标轴标题等。
	/// 该属性以SegmentSet的形式表达，其Key字段包括图属性中的种种名英文名称，参见以本类中定义的常量字段。
	/// 每个Key对应的值应该为字符串类型。
	/// </summary>
	public class GraphProperty
	{
		virtual public SegmentSet Properties
		{
			get
			{
				return props;
			}
			
		}
		/// <summary> 获取统计图的分类项</summary>
		/// <returns> 一维数组，分类项数组
		/// </returns>
		virtual public string[] Categories
		{
			get
			{
				// For example "East|West" gives {"East","West"}, and a missing or blank value
				// gives an empty array.
				string categs = getPropertyValue(GraphProperty.CATEGORY_EXP);
				if (categs == null || categs.Trim().Length == 0)
				{
					return new string[0];
				}
				
				ArgumentTokenizer t = new ArgumentTokenizer(categs, '|');
				string[] cgs = new string[t.countTokens()];
				int i = 0;
				while (t.hasNext())
				{
					cgs[i] = t.nextToken();
					i++;
				}
				return cgs;
			}
			
		}
		
		/// <summary> 获取或设置图形元素值所对应的辅助报警线。
		/// 序列化后的格式如下：line1=报警值,线型,颜色&line2=报警值,线型,颜色。
		/// </summary>
		virtual public System.Collections.ArrayList AlarmLines
		{
			get
			{
			    System.Collections.ArrayList al = new System.Collections.ArrayList();
				string string_Renamed = getPropertyValue(GraphProperty.ALARM_LINES);
				if (string_Renamed != null && string_Renamed.Trim().Length > 0)
				{
					// Each '&' segment becomes one name=value entry, and lines are added in the
					// order keySet returns their names.
					SegmentSet result = new SegmentSet(string_Renamed, '&');
					System.Collections.IEnumerator iter = result.keySet().GetEnumerator();
					while (iter.MoveNext())
					{
						string key = (string) iter.Current;
						
						SupportClass.Tokenizer t = new SupportClass.Tokenizer(result.get_Renamed(key) ,",");
						
						AlarmLine line = new AlarmLine();
						
						line.Name = key;
						line.AlarmValue = t.NextToken();
						line.LineType = t.NextToken();
						// For example "line1=80,dash,255" gives Name "line1", AlarmValue "80",
						// LineType "dash" and Color 255. A colour that is not an integer string
						// makes Int32.Parse throw out of the getter.
						line.Color = Int32.Parse(t.NextToken());
						
						al.Add(line);
					}
				}
				
				return al;
			}
			
			set
			{
			    // Writes the same name=value,lineType,color form, joined with '&'. An empty list
			    // stores an empty string, which setPropertyValue stores without escaping.
			    string props = "";
			    for(int i =0;i<value.Count;i++)
			    {
			        AlarmLine line = (AlarmLine)value[i];
			        string tempStr =  line.Name+"=";
			        tempStr+=line.AlarmValue;
			        tempStr+= ","+line.LineType;
			        tempStr += ","+line.Color;
                    
			        if(props.Length>0)
			        {
			            props += "&";
			        }
			        
			        props += tempStr;
                    
			    }
                
                setPropertyValue(GraphProperty.ALARM_LINES, props);
			}
			
		}
		/// <summary> 获取或设置按时间顺序的数据项
		/// 对应的格式：开始时间【TAB键】终止时间【TAB键】采样类型（按时间还是上一个时间的差异）【TAB键】采样时间间隔【TAB键】标注类型（按时间还是值的差异）【TAB键】标注值间隔【/】
		/// </summary>
		/// <returns> XAxisValue的数组
		/// </returns>
		virtual public System.Collections.ArrayList XAxisValues
		{
			get
			{
			    System.Collections.ArrayList al = new System.Collections.ArrayList();
				string string_Renamed = getPropertyValue(GraphProperty.TIMETREND_XVALUES);
				if (string_Renamed != null && string_Renamed.Trim().Length > 0)
				{
					ArgumentTokenizer at = new ArgumentTokenizer(string_Renamed, '/');
					while (at.hasMoreTokens())
					{
						string line = at.nextToken();
						ArgumentTokenizer token = new ArgumentTokenizer(line, '\t');
						// Two layouts are accepted. A four-field line holds start, end, sample
						// interval and mark interval, and the two type fields are derived from
						// those. Any other count is read as six fields in order.
						int tokenCount = token.countTokens();
						XAxisValue item = new XAxisValue();
						item.StartValue = token.nextToken();
						item.EndValue = token.nextToken();
						if (tokenCount == 4)
						{
							string sampleByInterval = token.nextToken();
							//if sample interval is custom, set to "Sample on regular time" as default
							item.SampleValue = "7".Equals(sampleByInterval) ? "5" : "1";
							item.SampleInterval = sampleByInterval;
							string markByinterval = token.nextToken();
							//if mark interval is custom, set to "Sample on regular time" as default
							item.MarkValue = "7".Equals(markByinterval) ? "5" : "1";
							item.MarkInterval = markByinterval;
						}
						else
						{
							item.SampleValue = token.nextToken();
							item.SampleInterval = token.nextToken();
							item.MarkValue = token.nextToken();
							item.MarkInterval = token.nextToken();
						}
						
						al.Add(item);
					}
				}
				return al;
			}
			
			
			set
			{   
			    // The setter always writes the six-field form, so a four-field value that is read
			    // and saved comes back as six fields.
			    string props = "";
			    for(int i =0;i<value.Count;i++)
			    {
			        XAxisValue xValue = (XAxisValue)value[i];
			        string tempStr =  xValue.StartValue;
			        tempStr+="\t"+xValue.EndValue;
			        tempStr+= "\t"+xValue.SampleValue;
			        tempStr+= "\t"+xValue.SampleInterval;
			        tempStr+= "\t"+xValue.MarkValue;
			        tempStr+= "\t"+xValue.MarkInterval;
			        
			        if(props.Length>0)
			        {
			            props += "/";
			        }
			        
			        props += tempStr;
			        
			    }
			    setPropertyValue(GraphProperty.TIMETREND_XVALUES,props);
			}
			
		}
		/// <summary> 构造函数。采用","分隔的字符串创建一个图形属性集合。</summary>
		/// <param name="propsString">属性值的序列化表达，序列化后用","分隔
		/// </param>
		public GraphProperty(string propsString)
		{
			if (propsString != null && propsString.Trim().Length > 0)
			{
				// Escaping is removed from the whole string before it is split on ',' into
				// entries.
				props = new SegmentSet(Escape.removeEscAndQuote(propsString), true, ',');
			}
			else
			{
				props = new SegmentSet("", true, ',');
			}
		}
		
		/// <summary> 设置指定key的属性的值。</summary>
		/// <param name="key">key值
		/// </param>
		/// <param name="value_Renamed">属性值
		/// </param>
		public virtual void  setPropertyValue(string key, string value_Renamed)
		{
			// Null or blank values are stored without escaping, and getPropertyValue likewise
			// removes escaping only from non-blank values.
			if (value_Renamed != null && value_Renamed.Trim().Length > 0)
			{
				value_Renamed = Escape.addEscAndQuote(value_Renamed, true);
			}
			
			props.put(key, value_Renamed);
		}
		
		/// <summary> 获取指定Key的属性值</summary>
		/// <param name="key">
		/// </param>
		/// <returns> 属性值
		/// </returns>
		public virtual string getPropertyValue(string key)
		{
			string result = props.get_Renamed(key);
			if (result != null && result.Trim().Length > 0)
			{
				result = Escape.removeEscAndQuote(result);
			}
			return result;
		}
		
		public override string ToString()
		{
			return props.toString(",");
		}
		
		/// <summary>
		/// 获取第category个分类对应的所有系列。
		/// 返回的String[]结构是：
		/// {(name1, y1), (name2, y2), ...},其中每一项中，name是系列名称，y是系列数值。
		/// </summary>
		/// <returns></returns>
		public virtual string[][] getSeries(string category )
		{
			// A null category gives an empty array.
			if (category == null)
			{
				return new string[0][];
			}
			
			string[] categs = this.Categories;
			
			int index = -1;
			for (int i = 0; i < categs.Length; i ++)
			{
				// Categories are matched ignoring case, and the first match decides which '|'
				// segment of the series value is used.
				if (category.ToUpper().Equals(categs[i].ToUpper()))
				{
					index = i;
					break;
				}
			}
			
			if (index == -1)
			{
                // An unmatched category returns an empty array; the loop never runs.
                string[][] tmp = new string[0][]; for (int i = 0; i < 0; i++) tmp[i] = new string[2];return tmp;
			}
			
			string serie = this.getPropertyValue(GraphProperty.SERIES_VALUES_EXP);
			if (serie == null || serie.Trim().Length == 0)
			{
                string[][] tmp = new string[0][]; for (int i = 0; i < 0; i++) tmp[i] = new string[2]; return tmp; ;
			}
			
			
			ArgumentTokenizer cgT = new ArgumentTokenizer(serie, '|');
			try
			{
				// Skip the segments of the earlier categories. Any exception from the tokenizer
				// here is caught and gives an empty array. For example, with categories "Q1|Q2"
				// and series "a=1&b=2|a=3&b=4", getSeries("q2") returns {{"a","3"},{"b","4"}}.
				for (int i = 0; i < index; i++)
				{
					cgT.nextToken();
				}
				cgT = new ArgumentTokenizer(cgT.nextToken(), '&');
			}
			catch (System.Exception)
			{
                string[][] tmp = new string[0][]; for (int i = 0; i < 0; i++) tmp[i] = new string[2]; return tmp;
			}
			
			
			string[][] result = new string[cgT.countTokens()][];
            for (int i = 0; i < cgT.countTokens(); i++) result[i] = new string[2];
			int k = 0;
			while (cgT.hasNext())
			{
				string s = cgT.next();
				ArgumentTokenizer t = new ArgumentTokenizer(s, '=');
				// Each '&' pair is split on '=', with the series name stored at [0] and its value
				// at [1].
				result[k][0] = t.nextToken();
				result[k][1] = t.nextToken();
				k++;
			}
			return result;
		}
		/// <summary>获取以key为关键字的报表字体属性</summary>
		/// <param name="fontKey">FONT_TITLE或FONT_XTITLE或FONT_YTITLE或FONT_XLABEL或FONT_YLABEL或FONT_LEGEND或FONT_DISPLAY_VALUE
		/// </param>
		/// <returns>
		/// </returns>
		public virtual GraphFont getFont(string fontKey)
		{
			// All seven font slots, "0" to "6" to match the FONT_ constants, are built on every
			// call. Each starts as a default GraphFont, and a slot with no attributes keeps those
			// defaults.
			Hashtable fontSet = (Hashtable) Hashtable.Synchronized(new Hashtable());
			string fonts = this.getPropertyValue(GraphProperty.GRAPH_FONTS);
			if (fonts == null)
				fonts = "";
			SegmentSet segFonts = new SegmentSet(fonts, '&');
			for (int i = 0; i < 7; i++)
			{
				GraphFont font = new GraphFont();
				fontSet[System.Convert.ToString(i)] = (object) font;
				
				string attrs = segFonts.get_Renamed(System.Convert.ToString(i));
				if (attrs == null || attrs.Trim().Length == 0)
					continue;
				ArgumentTokenizer at = new ArgumentTokenizer(attrs, ',');
				// The fields are, in order: family, auto-resize, size, bold, colour, vertical text
				// and angle, and the flags are true only for "1". For example
				// "Arial,0,12,1,255,0,90" gives size 12, bold, colour 255 and angle 90.
				font.Family = at.nextToken();
				font.AutoResize = at.nextToken().Equals("1");
				font.Size = Int32.Parse(at.nextToken());
				font.Bold = at.nextToken().Equals("1");
				font.Color = Int32.Parse(at.nextToken());
				font.VerticalText = at.nextToken().Equals("1");
				font.Angle = Int32.Parse(at.nextToken());
			}
            // A key outside "0"–"6" finds no slot and returns null.
            return (GraphFont)fontSet[fontKey];
		}
		
		/// <summary>
		/// Keys of the top-level property set; each value is stored as an escaped string.
		/// </summary>
		public const string GRAPH_TYPE = "type";
		public const string AXIS_COLOR = "axisColor";
		public const string CANVAS_COLOR = "canvasColor";
		public const string BACK_COLOR = "backColor";
		public const string CATEGORY_EXP = "categoryExp";
		public const string SERIES_VALUES_EXP = "seriesValuesExp";
		public const string X_TITLE = "xTitle";
		public const string Y_TITLE = "yTitle";
		public const string GRAPH_TITLE = "graphTitle";
		public const string GRID_LINE_TYPE = "gridLineType";
		public const string GRID_LINE_COLOR = "gridLineColor";
		public const string BAR_DISTANCE = "barDistance";
		public const string GRAPH_FORMAT = "graphFormat";
		public const string GRAPH_TRANSPARENT = "graphTransparent";
		public const string BAR_GRADIENT = "barGradient";
		public const string BACK_TRANSPARENT = "backTransparent";
		public const string USE_TOP_N = "useTopN";

		public const string STATUS_STARTTIME = "statusStartTime";
		public const string STATUS_ENDTIME = "statusEndTime";
		public const string STATUS_CATEGERY = "statusCategery";
		public const string STATUS_STATE = "statusState";
		public const string STATUS_BARHEIGHT = "statusBarHeight";
		public const string STATUS_TIMETYPE = "statusTimeType";

		public const string GRAPH_FONTS = "fonts";
		public const string ALARM_LINES = "alarmLines";
		public const string GRAPH_DISPLAY_VALUE = "displayValue";
		public const string GRAPH_DISPLAY_VALUE_FORMAT = "displayValueFormat";
		public const string GRAPH_LINK = "link";
		public const string GRAPH_LINK_TARGET = "linkTarget";
		public const string GRAPH_LEGEND_LOCATION = "legendLocation";
		public const string DRAW_LEGEND_BY_SERY = "legendBySery";
		public const string GRAPH_COLOR_CONFIG = "colorConfig";
		public const string GRAPH_YSTARTVALUE = "yStartValue";
		public const string GRAPH_YENDVALUE = "yEndValue";
		public const string GRAPH_YINTERVAL = "yInterval";
		public const string GRAPH_YUNIT = "yUnit";
		public const string GRAPH_YMINMARKS = "yMinMarks";

		public const string GRAPH_MARGIN = "margin";

		public const string LINE_DRAW_DOT = "drawDot";
		public const string DISPLAY_INTERSECTION = "displayIntersection";
		public const string GRAPH_XINTERVAL = "xInterval";

		public const string GRAPH_PIE_SPACING = "pieSpacing";

		public const string TIMETREND_XVALUES = "xValues";


		/// <summary>
		/// These are slot keys inside the "fonts" property value, not top-level property keys.
		/// </summary>
		public const string FONT_TITLE = "0";
		public const string FONT_XTITLE = "1";
		public const string FONT_YTITLE = "2";
		public const string FONT_XLABEL = "3";
		public const string FONT_YLABEL = "4";
		public const string FONT_LEGEND = "5";
		public const string FONT_DISPLAY_VALUE = "6";
		
		/// <summary>
		/// The only backing store; every getter and setter reads or writes it directly.
		/// </summary>
		private SegmentSet props;
	}
}
