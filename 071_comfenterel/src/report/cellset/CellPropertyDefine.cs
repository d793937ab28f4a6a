/*
 * Holds the numeric codes for report, page, column, row and cell properties and the option values
 * each property can take, and converts those option values to and from their Chinese display
 * labels. Property ids are const shorts, so getPropertyTitle, E2C, C2E and getValues can switch on
 * them. Option codes are static readonly ints, so inside each case they are matched with if/else
 * chains. getValues builds the ordered option list for one property, E2C maps each code to its
 * label, and C2E maps a label back; for every listed option, E2C followed by C2E returns the
 * original code. CvtImgBArr separately serialises an image to bytes.
 */
namespace com.fenterel.report.cellset
{
	using System;
	
	/// <summary>
	/// Every member is static or const, so the class is used through its name and holds no
	/// per-instance state; the only shared data with writable contents are the three key arrays
	/// near the end, since readonly fixes just the array reference.
	/// </summary>
	public class CellPropertyDefine
	{
		/// <summary>
		/// Report-type codes for CELL_REPORT_TYPE. The CRT_ prefix is reused further down for row
		/// types, and CRT_CROSS = 1 equals CRT_TABLE_HEADER = 1, so a bare 1 has meaning only when
		/// paired with a property id.
		/// </summary>
		public static readonly int CRT_CROSS = 1;
		public static readonly int CRT_GRID = 2;
		public static readonly int CRT_COMPLEX = 3;
		public static readonly int CRT_INPUT = 4;
		/// <summary>
		/// Paper-size codes for CELL_PAGE_SIZE. A1 to A5 take 1 to 5 and B1 to B5 take 6 to 10,
		/// while A0, B0, user-defined and the two JIS sizes sit at 11 to 15, so numeric order is
		/// not size order and every method below names each code explicitly.
		/// </summary>
		public static readonly int CPS_A1 = 1;
		public static readonly int CPS_A2 = 2;
		public static readonly int CPS_A3 = 3;
		public static readonly int CPS_A4 = 4;
		public static readonly int CPS_A5 = 5;
		public static readonly int CPS_B1 = 6;
		public static readonly int CPS_B2 = 7;
		public static readonly int CPS_B3 = 8;
		public static readonly int CPS_B4 = 9;
		public static readonly int CPS_B5 = 10;
		public static readonly int CPS_A0 = 11;
		public static readonly int CPS_B0 = 12;
		public static readonly int CPS_USERDEFINED = 13;
		public static readonly int CPS_B4_JIS = 14;
		public static readonly int CPS_B5_JIS = 15;
		/// <summary>
		/// Orientation codes for CELL_PAGE_ORIENTATION; any other value, 0 included, has no label
		/// and E2C turns it into an empty string.
		/// </summary>
		public static readonly int CPO_LANDSCAPE = 1;
		public static readonly int CPO_PORTRAIT = 2;
		/// <summary>
		/// Unit codes for CELL_SIZE_UNIT, the property captioned as the unit for row heights and
		/// column widths.
		/// </summary>
		public static readonly int CSU_PIXEL = 1;
		public static readonly int CSU_MM = 2;
		public static readonly int CSU_INCH = 3;
		/// <summary>
		/// Pagination codes for CELL_PAGER_STYLE. They share the CPS_ prefix and the values 1 and 2
		/// with CPS_A1 and CPS_A2, so which meaning applies comes only from the property id passed
		/// alongside the value.
		/// </summary>
		public static readonly int CPS_PAPER = 1;
		public static readonly int CPS_ROWS = 2;
		/// <summary>
		/// Layout order for CELL_PRINT_LAYOUT_INDEX: row first or column first.
		/// </summary>
		public static readonly int CPLI_ROW = 1;
		public static readonly int CPLI_COL = 2;
		/// <summary>
		/// Header and footer printing choice for CELL_HEADERFOOTER_SETUP.
		/// </summary>
		public static readonly int CHS_ALL = 1;
		public static readonly int CHS_ONE = 2;
		/// <summary>
		/// Scaling modes for SCALED_PRINT: none, fit to report width, fit to report height.
		/// </summary>
		public static readonly int SP_NONE = 1;
		public static readonly int SP_WIDTH = 2;
		public static readonly int SP_HEIGHT = 3;
		/// <summary>
		/// Placement codes for PRINT_LOCATE; unlike most groups here they start at 0, with center
		/// as 0.
		/// </summary>
		public static readonly int PL_CENTER = 0;
		public static readonly int PL_LEFT = 1;
		public static readonly int PL_RIGHT = 2;
		/// <summary>
		/// Submission schemes for SUBMITABLE_CELLS, also starting at 0.
		/// </summary>
		public static readonly int SUBMIT_UPDATABLE = 0;
		public static readonly int SUBMIT_UPDATABLE_WRITABLE = 1;
		public static readonly int SUBMIT_ALL = 2;
		/// <summary>
		/// Column types for CELL_COL_TYPE; ordinary columns are 10 and header columns 0, matching
		/// the row-type numbering below where ordinary data rows are also 10.
		/// </summary>
		public static readonly int CCT_TABLE_HEADER = 0;
		public static readonly int CCT_NORMAL = 10;
		/// <summary>
		/// Row types for CELL_ROW_TYPE: the title, table and page regions take 0 to 4 and ordinary
		/// data rows take 10, so 5 to 9 have no meaning and E2C returns an empty string for them.
		/// </summary>
		public static readonly int CRT_TITLE = 0;
		public static readonly int CRT_TABLE_HEADER = 1;
		public static readonly int CRT_TABLE_FOOTER = 2;
		public static readonly int CRT_PAGE_HEADER = 3;
		public static readonly int CRT_PAGE_FOOTER = 4;
		public static readonly int CRT_NORMAL = 10;
		/// <summary>
		/// Content kinds for CELL_DATA_TYPE, 1 to 8.
		/// </summary>
		public static readonly int CDT_TEXT = 1;
		public static readonly int CDT_PIC_FILE = 2;
		public static readonly int CDT_PIC_DB = 3;
		public static readonly int CDT_GRAPH = 4;
		public static readonly int CDT_SUBREPORT = 5;
		public static readonly int CDT_BLANK = 6;
		public static readonly int CDT_HTML = 7;
		public static readonly int CDT_BARCODE = 8;
		/// <summary>
		/// Sizing behaviours for CELL_ADJUST_SIZE.
		/// </summary>
		public static readonly int CAS_EXTEND = 1;
		public static readonly int CAS_FIXED = 2;
		public static readonly int CAS_FILL = 3;
		public static readonly int CAS_SHRINK = 4;
		/// <summary>
		/// Horizontal alignment here and vertical alignment below both run 1 to 3, so the property
		/// id, CELL_ALIGN or CELL_VALIGN, decides which set a value belongs to.
		/// </summary>
		public static readonly int CA_LEFT = 1;
		public static readonly int CA_CENTER = 2;
		public static readonly int CA_RIGHT = 3;
		public static readonly int CVA_TOP = 1;
		public static readonly int CVA_MIDDLE = 2;
		public static readonly int CVA_BOTTOM = 3;
		/// <summary>
		/// Border line styles shared by all four CELL_*_BORDER_STYLE properties. CBS_NOTMODIFIED =
		/// 10 has no label in E2C and is not offered by getValues, so E2C turns it into an empty
		/// string.
		/// </summary>
		public static readonly int CBS_NONE = 1;
		public static readonly int CBS_DOTTED = 2;
		public static readonly int CBS_DASHED = 3;
		public static readonly int CBS_SOLID = 4;
		public static readonly int CBS_DOUBLE = 5;
		public static readonly int CBS_NOTMODIFIED = 10;
		/// <summary>
		/// Diagonal line choices for CELL_LEAN_LINE; each code other than none is labelled with a
		/// line width from 0.75 to 3.0.
		/// </summary>
		public static readonly int CLL_NONE = 1;
		public static readonly int CLL_075_LINE = 2;
		public static readonly int CLL_100_LINE = 3;
		public static readonly int CLL_150_LINE = 4;
		public static readonly int CLL_200_LINE = 5;
		public static readonly int CLL_300_LINE = 6;
		/// <summary>
		/// Extension directions for CELL_EXTENSIBLE; CEX_NONE is 0.
		/// </summary>
		public static readonly int CEX_NONE = 0;
		public static readonly int CEX_VERTICAL = 1;
		public static readonly int CEX_HORIZONTAL = 2;
		public static readonly int CEX_DEFAULT = 3;
		public static readonly int CEX_COL_HORIZONTAL = 4;
		/// <summary>
		/// Edit widgets for CELL_EDITSTYLE, 1 to 9.
		/// </summary>
		public static readonly int CES_EDITBOX = 1;
		public static readonly int CES_LISTBOX = 2;
		public static readonly int CES_DATAWIN = 3;
		public static readonly int CES_CHECKBOX = 4;
		public static readonly int CES_RADIO = 5;
		public static readonly int CES_CALENDAR = 6;
		//文件上传
		public static readonly int CES_UPLOAD = 7;
		//下拉树
		public static readonly int CES_TREE = 8;
		//密码框
		public static readonly int CES_PWD = 9;
		/// <summary>
		/// Input validation types for CELL_INPUT_DATATYPE, 1 to 6.
		/// </summary>
		public static readonly int CIDT_TEXT = 1;
		public static readonly int CIDT_NUMERIC = 2;
		public static readonly int CIDT_DATE = 3;
		public static readonly int CIDT_DIGITAL = 4;
		//email地址
		public static readonly int CIDT_EMAIL = 5;
		public static readonly int CIDT_INT = 6;
		
		/// <summary>
		/// From here on the property ids are const short, so they can be case labels; ids switched
		/// on within one method must keep distinct values or that switch no longer compiles.
		/// Leading digits group them: 11xx report settings, 12xx page and print settings, 21xx
		/// columns, 31xx rows, 4xxx cells.
		/// </summary>
		public const short CELL_REPORT_TYPE = 1101;
		public const short CELL_DATASET = 1102;
		public const short CELL_FILTER = 1103;
		public const short CELL_SORT = 1104;
		public const short CELL_ARGS = 1105;
		public const short CELL_COLUMNS = 1106;
		public const short CELL_MACROS = 1107;
		public const short CELL_SUBREPORT = 1108;
		public const short CELL_DRILLABLE = 1109;
		public const short EXPORT_PROP = 1110;

		/// <summary>
		/// Page, margin and print settings; the margin and custom paper captions in
		/// getPropertyTitle state millimetres.
		/// </summary>
		public const short CELL_PAGE_SIZE = 1201;
		public const short CELL_PAGE_ORIENTATION = 1202;
		public const short CELL_PAPER_WIDTH = 1203;
		public const short CELL_PAPER_LENGTH = 1204;
		public const short CELL_PAPER_MARGIN_LEFT = 1205;
		public const short CELL_PAPER_MARGIN_RIGHT = 1206;
		public const short CELL_PAPER_MARGIN_TOP = 1207;
		public const short CELL_PAPER_MARGIN_BOTTOM = 1208;
		public const short CELL_SIZE_UNIT = 1209;
		public const short CELL_PAGER_STYLE = 1210;
		public const short CELL_ROWS_PER_PAGE = 1211;
		public const short CELL_PRINT_LAYOUT_ROW = 1212;
		public const short CELL_PRINT_LAYOUT_COL = 1213;
		public const short CELL_PRINT_LAYOUT_INDEX = 1214;
		public const short CELL_HEADERFOOTER_SETUP = 1215;
		public const short NEW_INPUT_VERSION = 1216;
		public const short SCALED_PRINT = 1217;
		public const short IS_BIG = 1218;
		public const short PRINT_LOCATE = 1219;
		public const short DISPLAY_SCALE = 1220;
		public const short BACK_IMAGE_URL = 1221;
		public const short PRINT_BACK_IMAGE = 1222;
		public const short HTML_BACK_IMAGE = 1223;
		public const short SUBMITABLE_CELLS = 1224;
		public const short START_PAGENO = 1225;
		public const short APPEND_PAGES = 1226;
		
		
		/// <summary>
		/// Column-level ids.
		/// </summary>
		public const short CELL_WIDTH = 2101;
		public const short CELL_COL_TYPE = 2102;
		public const short CELL_PAGE_BREAK_COL = 2103;
		
		/// <summary>
		/// Row-level ids.
		/// </summary>
		public const short CELL_HEIGHT = 3101;
		public const short CELL_PAGE_BREAK_ROW = 3102;
		public const short CELL_ROW_TYPE = 3103;
		public const short CELL_HIDE_WHILE_FOLD = 3104;
		
		/// <summary>
		/// Cell content, display and visibility ids. CELL_VIRTUAL_PRINTER is numbered in this range
		/// but captioned with the print settings in getPropertyTitle.
		/// </summary>
		public const short CELL_DATA_TYPE = 4101;
		public const short CELL_DATA_VALUE = 4102;
		public const short CELL_MERGE = 4103;
		public const short CELL_DISP_STYLE = 4104;
		public const short CELL_DISP_VALUE = 4105;
		public const short CELL_VISIBLE = 4106;
		public const short CELL_WORDWRAP = 4107;
		public const short CELL_ALLOCATE_RIGHT = 4108;
		public const short CELL_ADJUST_SIZE = 4109;
		public const short CELL_VIRTUAL_PRINTER = 4110;
		public const short CELL_HIDE_ROW = 4111;
		public const short CELL_HIDE_COL = 4112;
		
		/// <summary>
		/// Alignment and indent ids; only the two alignment ids have option codes.
		/// </summary>
		public const short CELL_ALIGN = 4201;
		public const short CELL_VALIGN = 4202;
		public const short CELL_INDENT = 4203;
		
		/// <summary>
		/// Font ids; their values pass through E2C and C2E unchanged.
		/// </summary>
		public const short CELL_TEXT_FACE = 4301;
		public const short CELL_TEXT_SIZE = 4302;
		public const short CELL_TEXT_COLOR = 4303;
		public const short CELL_TEXT_BOLD = 4304;
		public const short CELL_TEXT_ITALIC = 4305;
		public const short CELL_TEXT_UNDERLINE = 4306;
		
		/// <summary>
		/// Border ids come as style, width and color triples per side from 4401 to 4412, followed
		/// by background and diagonal-line ids. Only the four style ids and CELL_LEAN_LINE have
		/// option codes; widths and colors pass through the converters untouched.
		/// </summary>
		public const short CELL_LEFT_BORDER_STYLE = 4401;
		public const short CELL_LEFT_BORDER_WIDTH = 4402;
		public const short CELL_LEFT_BORDER_COLOR = 4403;
		public const short CELL_RIGHT_BORDER_STYLE = 4404;
		public const short CELL_RIGHT_BORDER_WIDTH = 4405;
		public const short CELL_RIGHT_BORDER_COLOR = 4406;
		public const short CELL_TOP_BORDER_STYLE = 4407;
		public const short CELL_TOP_BORDER_WIDTH = 4408;
		public const short CELL_TOP_BORDER_COLOR = 4409;
		public const short CELL_BOTTOM_BORDER_STYLE = 4410;
		public const short CELL_BOTTOM_BORDER_WIDTH = 4411;
		public const short CELL_BOTTOM_BORDER_COLOR = 4412;
		public const short CELL_BACK_COLOR = 4413;
		public const short CELL_LEAN_LINE = 4414;
		public const short CELL_LEAN_LINE_COLOR = 4415;
		
		/// <summary>
		/// Extension direction and header-cell ids; only CELL_EXTENSIBLE has option codes.
		/// </summary>
		public const short CELL_EXTENSIBLE = 4501;
		public const short CELL_LEFT_HEAD = 4502;
		public const short CELL_TOP_HEAD = 4503;
		
		/// <summary>
		/// Page-break handling and web display ids.
		/// </summary>
		public const short REPEAT_WHILE_PAGEBREAK = 4601;
		public const short MERGE_CELL_PAGEBREAK = 4602;
		public const short CELL_HTML_LINK = 4701;
		public const short CELL_WEBREF_VAR = 4702;
		public const short CELL_HTML_LINK_TARGET = 4703;
		public const short CELL_HIDEROWS_WHILE_FOLD = 4704;
		public const short CELL_TIPS = 4705;

		public const short CELL_NOTES = 4706;

		/// <summary>
		/// Data-entry ids. Of these, only CELL_EDITSTYLE and CELL_INPUT_DATATYPE have option codes
		/// in E2C, C2E and getValues.
		/// </summary>
		public const short CELL_UPDATE = 4801;
		public const short CELL_UPDATE_REF = 4802;
		public const short CELL_VALIDITY = 4803;
		public const short CELL_WRITABLE = 4804;
		public const short CELL_EDITSTYLE = 4805;
		public const short CELL_EDITCONFIG = 4806;
		//单元格内容根据表达式运算后填入
		public const short CELL_AUTOCALC = 4807;
		//数据有效性参照
		public const short CELL_VALIDITY_REF = 4808;
		public const short CELL_AUTOCALC_REF = 4809;
		//数据校验类型
		public const short CELL_INPUT_DATATYPE = 4810;

		/// <summary>
		/// These share the short type of the property ids but are 0 and 1, outside every id range
		/// above, so getPropertyTitle returns an empty string for them.
		/// </summary>
		public const short CELL_TOP_REF = 0;
		public const short CELL_LEFT_REF = 1;

		/// <summary>
		/// 9001 lies outside the grouped ranges and fits in short, whose maximum is 32767.
		/// </summary>
		public const short ORIGIN_PAGENO = (short)9001;

		public const int PROPERTY_COUNT = 15;
		public const System.String DEFAULT_FONT_NAME = "宋体";

		/// <summary>
		/// ToArgb packs alpha, red, green and blue into one signed 32-bit int: opaque white is
		/// 0xFFFFFFFF, read as -1, and opaque black is 0xFF000000, read as -16777216. These are
		/// static readonly rather than const because ToArgb runs at type initialisation.
		/// </summary>
		public static readonly int COLOR_WHITE = System.Drawing.Color.White.ToArgb();
		public static readonly int COLOR_BLACK = System.Drawing.Color.Black.ToArgb();
		/// <summary>
		/// Default font size, border width and indent for new cells.
		/// </summary>
		public static readonly int DEFAULT_FONT_SIZE = 12;
		public static readonly float DEFAULT_BORDER_WIDTH = 0.75f;
		public static readonly int DEFAULT_INDENT = 0;

		/// <summary>
		/// Default row height and column width as floats; this class does not tie them to any
		/// CELL_SIZE_UNIT code.
		/// </summary>
		public static readonly float DEFAULT_ROW_HEIGHT = 20.0f;
		public static readonly float DEFAULT_COL_WIDTH = 72.0f;

		/// <summary>
		/// prop_keys mixes ids from several groups, not only 4xxx cell ids: it includes CELL_WIDTH
		/// (2101), CELL_HEIGHT (3101), CELL_ROW_TYPE (3103) and page settings such as
		/// CELL_SIZE_UNIT (1209). Element order and contents are shared by every reader of the
		/// array.
		/// </summary>
		public static readonly short[] prop_keys = new short[]{CELL_ALIGN, CELL_ALLOCATE_RIGHT, CELL_BACK_COLOR, CELL_BOTTOM_BORDER_COLOR, CELL_BOTTOM_BORDER_STYLE, CELL_BOTTOM_BORDER_WIDTH, CELL_COL_TYPE, CELL_DATA_TYPE, CELL_DATA_VALUE, CELL_DISP_STYLE, CELL_DISP_VALUE, CELL_HEIGHT, CELL_HTML_LINK, CELL_HTML_LINK_TARGET, CELL_INDENT, CELL_LEFT_BORDER_COLOR, CELL_LEFT_BORDER_STYLE, CELL_LEFT_BORDER_WIDTH, CELL_RIGHT_BORDER_COLOR, CELL_RIGHT_BORDER_STYLE, CELL_RIGHT_BORDER_WIDTH, CELL_ROW_TYPE, CELL_TEXT_BOLD, CELL_TEXT_COLOR, CELL_TEXT_FACE, CELL_TEXT_ITALIC, CELL_TEXT_SIZE, CELL_TEXT_UNDERLINE, CELL_TOP_BORDER_COLOR, CELL_TOP_BORDER_STYLE, CELL_TOP_BORDER_WIDTH, CELL_LEAN_LINE, CELL_LEAN_LINE_COLOR, CELL_VALIGN, CELL_VISIBLE, CELL_HIDE_ROW, CELL_HIDE_COL, CELL_WEBREF_VAR, CELL_WIDTH, CELL_WORDWRAP, CELL_SIZE_UNIT, CELL_PAGER_STYLE, CELL_ROWS_PER_PAGE, CELL_PRINT_LAYOUT_ROW, CELL_PRINT_LAYOUT_COL, CELL_PRINT_LAYOUT_INDEX, CELL_HEADERFOOTER_SETUP, CELL_ADJUST_SIZE, CELL_PAGE_BREAK_ROW, CELL_PAGE_BREAK_COL, CELL_UPDATE, CELL_UPDATE_REF, CELL_VALIDITY, CELL_WRITABLE, CELL_EDITSTYLE, CELL_VALIDITY_REF, CELL_AUTOCALC_REF, CELL_AUTOCALC, CELL_DRILLABLE, CELL_HIDE_WHILE_FOLD, CELL_HIDEROWS_WHILE_FOLD};
		/// <summary>
		/// Eleven ids, including CELL_LEFT_HEAD and CELL_TOP_HEAD, which prop_keys does not
		/// contain.
		/// </summary>
		public static readonly short[] searchValueKeys = new short[]{CELL_DATA_VALUE, CELL_DISP_STYLE, CELL_DISP_VALUE, CELL_HTML_LINK, CELL_HTML_LINK_TARGET, CELL_WEBREF_VAR, CELL_LEFT_HEAD, CELL_TOP_HEAD, CELL_UPDATE, CELL_VALIDITY, CELL_AUTOCALC};
		/// <summary>
		/// Five ids, each of which also appears in prop_keys.
		/// </summary>
		public static readonly short[] searchExpKeys = new short[]{CELL_BACK_COLOR, CELL_DATA_VALUE, CELL_DISP_VALUE, CELL_TEXT_COLOR, CELL_VISIBLE};

		//返回与指定属性标识对应的属性显示字符串
		public static System.String getPropertyTitle(short propertyId)
		{
			// Looks up the caption by direct case match on the id. Ids without a case, such as
			// NEW_INPUT_VERSION, DISPLAY_SCALE, APPEND_PAGES and CELL_SUBREPORT, fall to default,
			// so the result is never null. Callers holding an int id must cast it to short first.
			switch (propertyId)
			{
				
				// Report-level settings from the 11xx group.
				case CELL_REPORT_TYPE:  return "报表类型";
				
				case CELL_DATASET:  return "数据集";
				
				case CELL_FILTER:  return "过滤条件";
				
				case CELL_SORT:  return "排序";
				
				case CELL_ARGS:  return "报表参数";
				
				case CELL_MACROS:  return "宏";
				
				case CELL_COLUMNS:  return "分栏数";
				
				
				// Paper size, orientation and margin captions.
				case CELL_PAGE_SIZE:  return "纸张尺寸";
				
				case CELL_PAGE_ORIENTATION:  return "纸张方向";
				
				case CELL_PAPER_WIDTH:  return "自定义纸张宽(mm)";
				
				case CELL_PAPER_LENGTH:  return "自定义纸张高(mm)";
				
				case CELL_PAPER_MARGIN_LEFT:  return "左边距(mm)";
				
				case CELL_PAPER_MARGIN_RIGHT:  return "右边距(mm)";
				
				case CELL_PAPER_MARGIN_TOP:  return "上边距(mm)";
				
				case CELL_PAPER_MARGIN_BOTTOM:  return "下边距(mm)";
				
				case CELL_SIZE_UNIT:  return "行高列宽单位";
				
				case CELL_PAGER_STYLE:  return "报表分页方式";
				
				case CELL_ROWS_PER_PAGE:  return "每页显示数据行数";
				
				case CELL_PRINT_LAYOUT_ROW:  return "打印布局行数";
				
				case CELL_PRINT_LAYOUT_COL:  return "打印布局列数";
				
				case CELL_PRINT_LAYOUT_INDEX:  return "打印布局顺序";
				
				case CELL_HEADERFOOTER_SETUP:  return "页眉页脚打印设置";
					
				// This 41xx id is captioned among the print settings; case order has no effect on
				// the lookup.
				case CELL_VIRTUAL_PRINTER:  return "虚拟打印机名";
				
				case SCALED_PRINT:  return "缩放打印";
				
				case IS_BIG:  return "是否大报表";
				
				case PRINT_LOCATE:  return "打印定位";
				
				case SUBMITABLE_CELLS:  return "填报数据提交方案";
				
				
				// Column-level captions.
				case CELL_WIDTH:  return "单元格宽";
				
				case CELL_COL_TYPE:  return "列类型";
				
				case CELL_PAGE_BREAK_COL:  return "列后分页";
				
				
				// Row-level captions.
				case CELL_HEIGHT:  return "单元格高";
				
				case CELL_PAGE_BREAK_ROW:  return "行后分页";
				
				case CELL_ROW_TYPE:  return "行类型";
				
				case CELL_HIDE_WHILE_FOLD:  return "主格收缩时是否隐藏";
				
				// Cell content and display captions.
				case CELL_DATA_TYPE:  return "数据类型";
				
				case CELL_DATA_VALUE:  return "数据值";
				
				case CELL_MERGE:  return "合并属性";
				
				case CELL_DISP_STYLE:  return "显示格式";
				
				case CELL_DISP_VALUE:  return "显示值";
				
				case CELL_VISIBLE:  return "是否可见";
				
				case CELL_HIDE_ROW:  return "是否隐藏本行";
				
				case CELL_HIDE_COL:  return "是否隐藏本列";
				
				case CELL_WORDWRAP:  return "自动换行";
				
				case CELL_ALLOCATE_RIGHT:  return "相对表右边位置固定";
				
				case CELL_ADJUST_SIZE:  return "尺寸调整";
				
				
				// Alignment and indent captions.
				case CELL_ALIGN:  return "水平对齐";
				
				case CELL_VALIGN:  return "垂直对齐";
				
				case CELL_INDENT:  return "缩进";
				
				
				// Font captions.
				case CELL_TEXT_FACE:  return "字体";
				
				case CELL_TEXT_SIZE:  return "字大小";
				
				case CELL_TEXT_COLOR:  return "前景色";
				
				case CELL_TEXT_BOLD:  return "粗体";
				
				case CELL_TEXT_ITALIC:  return "斜体";
				
				case CELL_TEXT_UNDERLINE:  return "下划线";
				
				
				// Border, background and diagonal-line captions, in the same side order as the id
				// numbering.
				case CELL_LEFT_BORDER_STYLE:  return "左边框线型";
				
				case CELL_LEFT_BORDER_WIDTH:  return "左边框宽度";
				
				case CELL_LEFT_BORDER_COLOR:  return "左边框颜色";
				
				case CELL_RIGHT_BORDER_STYLE:  return "右边框线型";
				
				case CELL_RIGHT_BORDER_WIDTH:  return "右边框宽度";
				
				case CELL_RIGHT_BORDER_COLOR:  return "右边框颜色";
				
				case CELL_TOP_BORDER_STYLE:  return "上边框线型";
				
				case CELL_TOP_BORDER_WIDTH:  return "上边框宽度";
				
				case CELL_TOP_BORDER_COLOR:  return "上边框颜色";
				
				case CELL_BOTTOM_BORDER_STYLE:  return "下边框线型";
				
				case CELL_BOTTOM_BORDER_WIDTH:  return "下边框宽度";
				
				case CELL_BOTTOM_BORDER_COLOR:  return "下边框颜色";
				
				case CELL_BACK_COLOR:  return "背景色";
				
				case CELL_LEAN_LINE:  return "单元格斜线";
				
				case CELL_LEAN_LINE_COLOR:  return "单元格斜线颜色";
				
				
				// Extension and header-cell captions.
				case CELL_EXTENSIBLE:  return "扩展方向";
				
				case CELL_LEFT_HEAD:  return "左主格";
				
				case CELL_TOP_HEAD:  return "上主格";
				
				
				// CELL_DRILLABLE belongs to the 11xx report-level group but is captioned here.
				case CELL_DRILLABLE:  return "是否可伸缩";
				
				
				case EXPORT_PROP:  return "导出属性";
				
				
				case BACK_IMAGE_URL:  return "背景图URL";
				
				case PRINT_BACK_IMAGE:  return "是否打印背景图";
				
				case HTML_BACK_IMAGE:  return "HTML中是否显示背景图";
				
				case START_PAGENO:  return "报表起始页号";
				
				
				// Page-break and web captions.
				case REPEAT_WHILE_PAGEBREAK:  return "分页断开时文本值拆分";
				
				case MERGE_CELL_PAGEBREAK:  return "合并格可分两页显示";
				
				
				case CELL_HTML_LINK:  return "超链接";
				
				case CELL_HTML_LINK_TARGET:  return "超链接目标窗口";
				
				case CELL_WEBREF_VAR:  return "参数名/JSP引用变量名";
				
				case CELL_TIPS:  return "WEB中的提示信息";

				case CELL_NOTES:  return "备注信息";
				
				
				// Data-entry captions for the 48xx group.
				case CELL_UPDATE:  return "更新设置";
				
				case CELL_UPDATE_REF:  return "更新设置引用";
				
				case CELL_VALIDITY:  return "数据有效性";
				
				case CELL_WRITABLE:  return "是否可写";
				
				case CELL_EDITSTYLE:  return "编辑方式";
				
				case CELL_EDITCONFIG:  return "编辑方式配置";
				
				case CELL_AUTOCALC:  return "填写时计算表达式";
				
				case CELL_AUTOCALC_REF: return "填写时计算表达式引用";
				
				case CELL_VALIDITY_REF:  return "数据有效性引用";
				
				case CELL_INPUT_DATATYPE:  return "数据校验类型";
				
				
				// Any id not matched above, including CELL_TOP_REF and CELL_LEFT_REF, yields an
				// empty string.
				default:  return "";
				
			}
		}
		
		
		//属性值的英-中转换
		public static System.Object E2C(short propertyId, System.Object propValue)
		{
			// Converts only a boxed int: null, strings and boxed shorts or longs all fail this
			// test and come back as given, so a code stored as another numeric type is never
			// translated.
			if (!(propValue is int))
				return propValue;
			
			// This cast cannot fail, because the test above already confirmed a boxed int.
			int val = (int) propValue;
			// The result depends on both arguments: 1 gives 交叉报表 under CELL_REPORT_TYPE but 左对齐
			// under CELL_ALIGN. Under a known id, an int with no branch yields an empty string; an
			// unknown id returns the original boxed int.
			switch (propertyId)
			{
				
				// Option codes are static readonly ints, not constants, so they are compared with
				// if/else instead of nested case labels.
				case CELL_REPORT_TYPE:
					if (val == CRT_GRID)
						return "普通报表";
					else if (val == CRT_CROSS)
						return "交叉报表";
					else if (val == CRT_COMPLEX)
						return "复合报表";
					else if (val == CRT_INPUT)
						return "填报报表";
					else
						return "";
					
				// Example: 11 is CPS_A0 and gives A0, 1 gives A1, and 16 or 0 fall through to the
				// empty string.
				case CELL_PAGE_SIZE:
					if (val == CPS_A0)
						return "A0";
					else if (val == CPS_A1)
						return "A1";
					else if (val == CPS_A2)
						return "A2";
					else if (val == CPS_A3)
						return "A3";
					else if (val == CPS_A4)
						return "A4";
					else if (val == CPS_A5)
						return "A5";
					else if (val == CPS_B0)
						return "B0";
					else if (val == CPS_B1)
						return "B1";
					else if (val == CPS_B2)
						return "B2";
					else if (val == CPS_B3)
						return "B3";
					else if (val == CPS_B4)
						return "B4";
					else if (val == CPS_B5)
						return "B5";
					else if (val == CPS_B4_JIS)
						return "B4(JIS)";
					else if (val == CPS_B5_JIS)
						return "B5(JIS)";
					else if (val == CPS_USERDEFINED)
						return "自定义";
					else
						return "";
					
				case CELL_PAGE_ORIENTATION:
					if (val == CPO_LANDSCAPE)
						return "横向";
					else if (val == CPO_PORTRAIT)
						return "竖向";
					else
						return "";
					
				case CELL_SIZE_UNIT:
					if (val == CSU_PIXEL)
						return "象素";
					else if (val == CSU_MM)
						return "毫米";
					else if (val == CSU_INCH)
						return "英寸";
					else
						return "";
					
				case CELL_PAGER_STYLE:
					if (val == CPS_PAPER)
						return "按纸张尺寸分页";
					else if (val == CPS_ROWS)
						return "按数据行数分页";
					else
						return "";
					
				case CELL_PRINT_LAYOUT_INDEX:
					if (val == CPLI_ROW)
						return "先行后列";
					else if (val == CPLI_COL)
						return "先列后行";
					else
						return "";
					
				case CELL_HEADERFOOTER_SETUP:
					if (val == CHS_ALL)
						return "每页都打";
					else if (val == CHS_ONE)
						return "每打印纸一次";
					else
						return "";
					
				case SCALED_PRINT:
					if (val == SP_NONE)
						return "不缩放";
					else if (val == SP_WIDTH)
						return "按报表宽度";
					else if (val == SP_HEIGHT)
						return "按报表高度";
					else
						return "";
					
				// The 0 code here is labelled 居中, the same text CELL_VALIGN uses for CVA_MIDDLE =
				// 2; the two stay apart only because each sits under its own property id.
				case PRINT_LOCATE:
					if (val == PL_CENTER)
						return "居中";
					else if (val == PL_LEFT)
						return "靠左";
					else if (val == PL_RIGHT)
						return "靠右";
					else
						return "";
					
				case SUBMITABLE_CELLS:
					if (val == SUBMIT_UPDATABLE)
						return "需保存单元格";
					else if (val == SUBMIT_UPDATABLE_WRITABLE)
						return "需保存及可写单元格";
					else if (val == SUBMIT_ALL)
						return "所有单元格";
					else
						return "";
					
				case CELL_COL_TYPE:
					if (val == CCT_NORMAL)
						return "常规列";
					else if (val == CCT_TABLE_HEADER)
						return "表头列";
					else
						return "";
					
				// 10 gives the data-area label, and 0 to 4 give the title, table and page region
				// labels.
				case CELL_ROW_TYPE:
					if (val == CRT_NORMAL)
						return "数据区";
					else if (val == CRT_PAGE_FOOTER)
						return "页脚区";
					else if (val == CRT_PAGE_HEADER)
						return "页眉区";
					else if (val == CRT_TABLE_FOOTER)
						return "表尾区";
					else if (val == CRT_TABLE_HEADER)
						return "表头区";
					else if (val == CRT_TITLE)
						return "标题区";
					else
						return "";
					
				case CELL_DATA_TYPE:
					if (val == CDT_TEXT)
						return "普通文本";
					else if (val == CDT_PIC_FILE)
						return "图片文件";
					else if (val == CDT_PIC_DB)
						return "图片字段";
					else if (val == CDT_GRAPH)
						return "统计图";
					else if (val == CDT_SUBREPORT)
						return "子报表";
					else if (val == CDT_BLANK)
						return "空白单元格";
					else if (val == CDT_HTML)
						return "HTML文本";
					else if (val == CDT_BARCODE)
						return "条形码";
					else
						return "";
					
				case CELL_ADJUST_SIZE:
					if (val == CAS_EXTEND)
						return "按单元格内容扩大";
					else if (val == CAS_FIXED)
						return "设计尺寸不变";
					else if (val == CAS_FILL)
						return "图片填满单元格";
					else if (val == CAS_SHRINK)
						return "缩小字体填充";
					else
						return "";
					
				case CELL_ALIGN:
					if (val == CA_LEFT)
						return "左对齐";
					else if (val == CA_CENTER)
						return "中对齐";
					else if (val == CA_RIGHT)
						return "右对齐";
					else
						return "";
					
				case CELL_VALIGN:
					if (val == CVA_TOP)
						return "靠上";
					else if (val == CVA_MIDDLE)
						return "居中";
					else if (val == CVA_BOTTOM)
						return "靠下";
					else
						return "";
					
				// All four border-style ids fall into one shared branch, so every side uses the
				// same table: 4 gives 实线 on any side, and CBS_NOTMODIFIED (10) gives an empty
				// string.
				case CELL_LEFT_BORDER_STYLE:
				case CELL_RIGHT_BORDER_STYLE:
				case CELL_TOP_BORDER_STYLE:
				case CELL_BOTTOM_BORDER_STYLE:
					if (val == CBS_NONE)
						return "无线";
					else if (val == CBS_SOLID)
						return "实线";
					else if (val == CBS_DASHED)
						return "虚线";
					else if (val == CBS_DOTTED)
						return "点划线";
					else if (val == CBS_DOUBLE)
						return "双线";
					else
						return "";
					
				case CELL_LEAN_LINE:
					if (val == CLL_NONE)
						return "无";
					else if (val == CLL_075_LINE)
						return "线宽0.75";
					else if (val == CLL_100_LINE)
						return "线宽1.0";
					else if (val == CLL_150_LINE)
						return "线宽1.5";
					else if (val == CLL_200_LINE)
						return "线宽2.0";
					else if (val == CLL_300_LINE)
						return "线宽3.0";
					else
						return "";
					
				// CEX_NONE is 0, so a zero under CELL_EXTENSIBLE gets a real label rather than the
				// empty string.
				case CELL_EXTENSIBLE:
					if (val == CEX_NONE)
						return "不可扩展";
					else if (val == CEX_HORIZONTAL)
						return "横向扩展";
					else if (val == CEX_VERTICAL)
						return "纵向扩展";
					else if (val == CEX_DEFAULT)
						return "默认";
					else if (val == CEX_COL_HORIZONTAL)
						return "同列横向扩展";
					else
						return "";
					
				// Each of the nine edit-style codes, 1 to 9, has a label here, CES_RADIO included.
				case CELL_EDITSTYLE:
					if (val == CES_EDITBOX)
						return "编辑框";
					else if (val == CES_LISTBOX)
						return "下拉列表框";
					else if (val == CES_DATAWIN)
						return "下拉数据窗口";
					else if (val == CES_CHECKBOX)
						return "复选框";
					else if (val == CES_RADIO)
						return "单选框";
					else if (val == CES_CALENDAR)
						return "下拉日历";
					//文件上传
					else if (val == CES_UPLOAD)
						return "上载文件";
					//下拉树
					else if (val == CES_TREE)
						return "下拉树";
					//密码框
					else if (val == CES_PWD)
						return "密码框";
					else
						return "";
					
				case CELL_INPUT_DATATYPE:
					if (val == CIDT_TEXT)
						return "字符串";
					else if (val == CIDT_NUMERIC)
						return "数值型";
					else if (val == CIDT_DATE)
						return "日期型";
					else if (val == CIDT_DIGITAL)
						return "数字串";
					//email地址
					else if (val == CIDT_EMAIL)
						return "Email地址";
					else if (val == CIDT_INT)
						return "整数型";
					else
						return "";
					
				// Ids without option codes, such as widths, colors and font sizes, return the
				// boxed int untouched.
				default:
					return propValue;
				
			}
		}
		
		//属性值的中-英转换
		public static System.Object C2E(short propertyId, System.Object value_Renamed)
		{
			// Works in the opposite direction from E2C and acts only on strings; null and any
			// non-string value are returned as given.
			if (!(value_Renamed is System.String))
				return value_Renamed;
			
			// Equals here is exact and case-sensitive, so a4 or a label with extra spaces does not
			// match. An unmatched string under a known id comes back unchanged rather than as an
			// empty string, so the result is an int only when a label was recognised.
			switch (propertyId)
			{
				
				// Example: 交叉报表 returns a boxed 1 (CRT_CROSS), and E2C on that 1 gives the same
				// label back.
				case CELL_REPORT_TYPE:
					if (value_Renamed.Equals("普通报表"))
						return CRT_GRID;
					else if (value_Renamed.Equals("交叉报表"))
						return CRT_CROSS;
					else if (value_Renamed.Equals("复合报表"))
						return CRT_COMPLEX;
					else if (value_Renamed.Equals("填报报表"))
						return CRT_INPUT;
					else
						return value_Renamed;
					
				// B4(JIS) and B5(JIS) must include the parentheses exactly as E2C writes them.
				case CELL_PAGE_SIZE:
					if (value_Renamed.Equals("A0"))
						return CPS_A0;
					else if (value_Renamed.Equals("A1"))
						return CPS_A1;
					else if (value_Renamed.Equals("A2"))
						return CPS_A2;
					else if (value_Renamed.Equals("A3"))
						return CPS_A3;
					else if (value_Renamed.Equals("A4"))
						return CPS_A4;
					else if (value_Renamed.Equals("A5"))
						return CPS_A5;
					else if (value_Renamed.Equals("B0"))
						return CPS_B0;
					else if (value_Renamed.Equals("B1"))
						return CPS_B1;
					else if (value_Renamed.Equals("B2"))
						return CPS_B2;
					else if (value_Renamed.Equals("B3"))
						return CPS_B3;
					else if (value_Renamed.Equals("B4"))
						return CPS_B4;
					else if (value_Renamed.Equals("B5"))
						return CPS_B5;
					else if (value_Renamed.Equals("B4(JIS)"))
						return CPS_B4_JIS;
					else if (value_Renamed.Equals("B5(JIS)"))
						return CPS_B5_JIS;
					else if (value_Renamed.Equals("自定义"))
						return CPS_USERDEFINED;
					else
						return value_Renamed;
					
				case CELL_PAGE_ORIENTATION:
					if (value_Renamed.Equals("横向"))
						return CPO_LANDSCAPE;
					else if (value_Renamed.Equals("竖向"))
						return CPO_PORTRAIT;
					else
						return value_Renamed;
					
				case CELL_SIZE_UNIT:
					if (value_Renamed.Equals("象素"))
						return CSU_PIXEL;
					else if (value_Renamed.Equals("毫米"))
						return CSU_MM;
					else if (value_Renamed.Equals("英寸"))
						return CSU_INCH;
					else
						return value_Renamed;
					
				case CELL_PAGER_STYLE:
					if (value_Renamed.Equals("按纸张尺寸分页"))
						return CPS_PAPER;
					else if (value_Renamed.Equals("按数据行数分页"))
						return CPS_ROWS;
					else
						return value_Renamed;
					
				case CELL_PRINT_LAYOUT_INDEX:
					if (value_Renamed.Equals("先行后列"))
						return CPLI_ROW;
					else if (value_Renamed.Equals("先列后行"))
						return CPLI_COL;
					else
						return value_Renamed;
					
				case CELL_HEADERFOOTER_SETUP:
					if (value_Renamed.Equals("每页都打"))
						return CHS_ALL;
					else if (value_Renamed.Equals("每打印纸一次"))
						return CHS_ONE;
					else
						return value_Renamed;
					
				case SCALED_PRINT:
					if (value_Renamed.Equals("不缩放"))
						return SP_NONE;
					else if (value_Renamed.Equals("按报表宽度"))
						return SP_WIDTH;
					else if (value_Renamed.Equals("按报表高度"))
						return SP_HEIGHT;
					else
						return value_Renamed;

				// 居中 maps to PL_CENTER (0) here but to CVA_MIDDLE (2) under CELL_VALIGN, so the id
				// passed must match the one the label came from.
				case PRINT_LOCATE:
					if (value_Renamed.Equals("居中"))
						return PL_CENTER;
					else if (value_Renamed.Equals("靠左"))
						return PL_LEFT;
					else if (value_Renamed.Equals("靠右"))
						return PL_RIGHT;
					else
						return value_Renamed;
					
				case SUBMITABLE_CELLS:
					if (value_Renamed.Equals("需保存单元格"))
						return SUBMIT_UPDATABLE;
					else if (value_Renamed.Equals("需保存及可写单元格"))
						return SUBMIT_UPDATABLE_WRITABLE;
					else if (value_Renamed.Equals("所有单元格"))
						return SUBMIT_ALL;
					else
						return value_Renamed;
					
				case CELL_COL_TYPE:
					if (value_Renamed.Equals("常规列"))
						return CCT_NORMAL;
					else if (value_Renamed.Equals("表头列"))
						return CCT_TABLE_HEADER;
					else
						return value_Renamed;
					
				case CELL_ROW_TYPE:
					if (value_Renamed.Equals("数据区"))
						return CRT_NORMAL;
					else if (value_Renamed.Equals("页脚区"))
						return CRT_PAGE_FOOTER;
					else if (value_Renamed.Equals("页眉区"))
						return CRT_PAGE_HEADER;
					else if (value_Renamed.Equals("表尾区"))
						return CRT_TABLE_FOOTER;
					else if (value_Renamed.Equals("表头区"))
						return CRT_TABLE_HEADER;
					else if (value_Renamed.Equals("标题区"))
						return CRT_TITLE;
					else
						return value_Renamed;
					
				case CELL_DATA_TYPE:
					if (value_Renamed.Equals("普通文本"))
						return CDT_TEXT;
					else if (value_Renamed.Equals("图片文件"))
						return CDT_PIC_FILE;
					else if (value_Renamed.Equals("图片字段"))
						return CDT_PIC_DB;
					else if (value_Renamed.Equals("统计图"))
						return CDT_GRAPH;
					else if (value_Renamed.Equals("子报表"))
						return CDT_SUBREPORT;
					else if (value_Renamed.Equals("空白单元格"))
						return CDT_BLANK;
					else if (value_Renamed.Equals("HTML文本"))
						return CDT_HTML;
					else if (value_Renamed.Equals("条形码"))
						return CDT_BARCODE;
					else
						return value_Renamed;
					
				case CELL_ADJUST_SIZE:
					if (value_Renamed.Equals("按单元格内容扩大"))
						return CAS_EXTEND;
					else if (value_Renamed.Equals("设计尺寸不变"))
						return CAS_FIXED;
					else if (value_Renamed.Equals("图片填满单元格"))
						return CAS_FILL;
					else if (value_Renamed.Equals("缩小字体填充"))
						return CAS_SHRINK;
					else
						return value_Renamed;
					
				case CELL_ALIGN:
					if (value_Renamed.Equals("左对齐"))
						return CA_LEFT;
					else if (value_Renamed.Equals("中对齐"))
						return CA_CENTER;
					else if (value_Renamed.Equals("右对齐"))
						return CA_RIGHT;
					else
						return value_Renamed;
					
				case CELL_VALIGN:
					if (value_Renamed.Equals("靠上"))
						return CVA_TOP;
					else if (value_Renamed.Equals("居中"))
						return CVA_MIDDLE;
					else if (value_Renamed.Equals("靠下"))
						return CVA_BOTTOM;
					else
						return value_Renamed;
					
				// One shared branch for all four sides, mirroring E2C, so a style label converts
				// to the same code whichever side it belongs to.
				case CELL_LEFT_BORDER_STYLE:
				case CELL_RIGHT_BORDER_STYLE:
				case CELL_TOP_BORDER_STYLE:
				case CELL_BOTTOM_BORDER_STYLE:
					if (value_Renamed.Equals("无线"))
						return CBS_NONE;
					else if (value_Renamed.Equals("实线"))
						return CBS_SOLID;
					else if (value_Renamed.Equals("虚线"))
						return CBS_DASHED;
					else if (value_Renamed.Equals("点划线"))
						return CBS_DOTTED;
					else if (value_Renamed.Equals("双线"))
						return CBS_DOUBLE;
					else
						return value_Renamed;
					
				case CELL_LEAN_LINE:
					if (value_Renamed.Equals("无"))
						return CLL_NONE;
					else if (value_Renamed.Equals("线宽0.75"))
						return CLL_075_LINE;
					else if (value_Renamed.Equals("线宽1.0"))
						return CLL_100_LINE;
					else if (value_Renamed.Equals("线宽1.5"))
						return CLL_150_LINE;
					else if (value_Renamed.Equals("线宽2.0"))
						return CLL_200_LINE;
					else if (value_Renamed.Equals("线宽3.0"))
						return CLL_300_LINE;
					else
						return value_Renamed;
					
				// 同列横向扩展 still converts to CEX_COL_HORIZONTAL, though getValues does not list that
				// code.
				case CELL_EXTENSIBLE:
					if (value_Renamed.Equals("不可扩展"))
						return CEX_NONE;
					else if (value_Renamed.Equals("横向扩展"))
						return CEX_HORIZONTAL;
					else if (value_Renamed.Equals("纵向扩展"))
						return CEX_VERTICAL;
					else if (value_Renamed.Equals("默认"))
						return CEX_DEFAULT;
					else if (value_Renamed.Equals("同列横向扩展"))
						return CEX_COL_HORIZONTAL;
					else
						return value_Renamed;
					
				case CELL_EDITSTYLE:
					if (value_Renamed.Equals("编辑框"))
						return CES_EDITBOX;
					else if (value_Renamed.Equals("下拉列表框"))
						return CES_LISTBOX;
					else if (value_Renamed.Equals("下拉数据窗口"))
						return CES_DATAWIN;
					else if (value_Renamed.Equals("复选框"))
						return CES_CHECKBOX;
					else if (value_Renamed.Equals("单选框"))
						return CES_RADIO;
					else if (value_Renamed.Equals("下拉日历"))
						return CES_CALENDAR;
					//文件上传
					else if (value_Renamed.Equals("上载文件"))
						return CES_UPLOAD;
					//下拉树
					else if (value_Renamed.Equals("下拉树"))
						return CES_TREE;
					//密码框
					else if (value_Renamed.Equals("密码框"))
						return CES_PWD;
					else
						return value_Renamed;
					
				case CELL_INPUT_DATATYPE:
					if (value_Renamed.Equals("字符串"))
						return CIDT_TEXT;
					else if (value_Renamed.Equals("数值型"))
						return CIDT_NUMERIC;
					else if (value_Renamed.Equals("日期型"))
						return CIDT_DATE;
					else if (value_Renamed.Equals("数字串"))
						return CIDT_DIGITAL;
					//email地址
					else if (value_Renamed.Equals("Email地址"))
						return CIDT_EMAIL;
					else if (value_Renamed.Equals("整数型"))
						return CIDT_INT;
					else
						return value_Renamed;
					
				// Labels for ids without option codes stay strings.
				default:
					return value_Renamed;
				
			}
		}
		
		//返回与某种属性对应的所有英文值
		public static System.Collections.ArrayList getValues(short propertyId, bool getChinese)
		{
			// The order of the Add calls below is the order the caller receives. The
			// ArrayList.Synchronized wrapper locks each single call, but enumerating the list
			// still needs the caller's own lock. The page-size case adds fifteen items, so the
			// list grows past its initial capacity of 10.
			System.Collections.ArrayList vs = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			
			// Ids with option codes fill the list; any other id reaches default and leaves it
			// empty.
			switch (propertyId)
			{
				
				// Three report types are offered: grid, cross and input. CRT_COMPLEX converts in
				// E2C and C2E but is not listed here.
				case CELL_REPORT_TYPE:
					vs.Add(CRT_GRID); vs.Add(CRT_CROSS); vs.Add(CRT_INPUT);
					break;
				
				case CELL_PAGE_SIZE:
					// Fifteen sizes in size order rather than code order: A0 to A5, B0 to B5, the
					// two JIS sizes, then user-defined.
					vs.Add(CPS_A0); vs.Add(CPS_A1); vs.Add(CPS_A2); vs.Add(CPS_A3); vs.Add(CPS_A4); vs.Add(CPS_A5); vs.Add(CPS_B0); vs.Add(CPS_B1); vs.Add(CPS_B2); vs.Add(CPS_B3); vs.Add(CPS_B4); vs.Add(CPS_B5); vs.Add(CPS_B4_JIS); vs.Add(CPS_B5_JIS); vs.Add(CPS_USERDEFINED);
					break;
				
				case CELL_PAGE_ORIENTATION:
					vs.Add(CPO_LANDSCAPE); vs.Add(CPO_PORTRAIT);
					break;
				
				case CELL_SIZE_UNIT:
					vs.Add(CSU_PIXEL); vs.Add(CSU_MM); vs.Add(CSU_INCH);
					break;
				
				case CELL_PAGER_STYLE:
					vs.Add(CPS_PAPER); vs.Add(CPS_ROWS);
					break;
				
				case CELL_PRINT_LAYOUT_INDEX:
					vs.Add(CPLI_ROW); vs.Add(CPLI_COL);
					break;
				
				case CELL_HEADERFOOTER_SETUP:
					vs.Add(CHS_ALL); vs.Add(CHS_ONE);
					break;
				
				case SCALED_PRINT:
					vs.Add(SP_NONE); vs.Add(SP_WIDTH); vs.Add(SP_HEIGHT);
					break;
				
				case PRINT_LOCATE:
					// PL_CENTER, which is 0, comes first.
					vs.Add(PL_CENTER);vs.Add(PL_LEFT); vs.Add(PL_RIGHT);
					break;
				
				case SUBMITABLE_CELLS:
					vs.Add(SUBMIT_UPDATABLE); vs.Add(SUBMIT_UPDATABLE_WRITABLE); vs.Add(SUBMIT_ALL);
					break;
				
				case CELL_COL_TYPE:
					vs.Add(CCT_NORMAL); vs.Add(CCT_TABLE_HEADER);
					break;
				
				case CELL_ROW_TYPE:
					// All six row types, data area first, then the regions from 4 down to 0.
					vs.Add(CRT_NORMAL); vs.Add(CRT_PAGE_FOOTER); vs.Add(CRT_PAGE_HEADER); vs.Add(CRT_TABLE_FOOTER); vs.Add(CRT_TABLE_HEADER); vs.Add(CRT_TITLE);
					break;
				
				case CELL_DATA_TYPE:
					vs.Add(CDT_TEXT); vs.Add(CDT_PIC_FILE); vs.Add(CDT_PIC_DB); vs.Add(CDT_GRAPH); vs.Add(CDT_SUBREPORT); vs.Add(CDT_BLANK); vs.Add(CDT_HTML); vs.Add(CDT_BARCODE);
					break;
				
				case CELL_ADJUST_SIZE:
					// CAS_FIXED comes before CAS_EXTEND, the reverse of their code order.
					vs.Add(CAS_FIXED); vs.Add(CAS_EXTEND); vs.Add(CAS_FILL); vs.Add(CAS_SHRINK);
					break;
				
				case CELL_ALIGN:
					vs.Add(CA_LEFT); vs.Add(CA_CENTER); vs.Add(CA_RIGHT);
					break;
				
				case CELL_VALIGN:
					vs.Add(CVA_TOP); vs.Add(CVA_MIDDLE); vs.Add(CVA_BOTTOM);
					break;
				
				case CELL_LEFT_BORDER_STYLE:
				case CELL_RIGHT_BORDER_STYLE:
				case CELL_TOP_BORDER_STYLE:
				case CELL_BOTTOM_BORDER_STYLE:
					// The same five styles serve every side; CBS_NOTMODIFIED is not offered.
					vs.Add(CBS_NONE); vs.Add(CBS_SOLID); vs.Add(CBS_DASHED); vs.Add(CBS_DOTTED); vs.Add(CBS_DOUBLE);
					break;
				
				case CELL_LEAN_LINE:
					vs.Add(CLL_NONE);vs.Add(CLL_075_LINE); vs.Add(CLL_100_LINE); vs.Add(CLL_150_LINE); vs.Add(CLL_200_LINE); vs.Add(CLL_300_LINE);
					break;
				
				case CELL_EXTENSIBLE:
					// Four directions, with CEX_DEFAULT first; CEX_COL_HORIZONTAL is not among
					// them.
					vs.Add(CEX_DEFAULT); vs.Add(CEX_NONE);vs.Add(CEX_HORIZONTAL);vs.Add(CEX_VERTICAL);
					break;
				
				case CELL_EDITSTYLE:
					// Eight edit styles, with CES_PWD second. CES_RADIO has labels in E2C and C2E
					// but is not offered here.
					vs.Add(CES_EDITBOX);vs.Add(CES_PWD); vs.Add(CES_LISTBOX);vs.Add(CES_DATAWIN);vs.Add(CES_CHECKBOX);vs.Add(CES_CALENDAR);vs.Add(CES_TREE);vs.Add(CES_UPLOAD);
					break;
				
				case CELL_INPUT_DATATYPE:
					// All six input types, with CIDT_INT placed second.
					vs.Add(CIDT_TEXT);vs.Add(CIDT_INT); vs.Add(CIDT_NUMERIC);vs.Add(CIDT_DATE);vs.Add(CIDT_DIGITAL);vs.Add(CIDT_EMAIL);
					break;
				
				
				default:
					break;
				
			}
			
			//转换成中文值表
			if (getChinese)
			{
				// Each code passes through E2C in the same order into a second synchronized list
				// sized to the first, so index i in both lists refers to the same option. Every
				// listed code has an E2C branch, so each entry becomes a non-empty label, and an
				// empty code list gives an empty label list.
				System.Collections.ArrayList vs_chinese = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(vs.Count));
				int len = vs.Count;
				for (int i = 0; i < len; i++)
				{
					vs_chinese.Add(E2C(propertyId, vs[i]));
				}
				return vs_chinese;
			}
			else
				return vs;
		}
		
		/// <summary> 将一个Image类型的图象转换为字节数组.
		/// </summary>
		/// <param name="imageToConvert">待转换的Image类型
		/// </param>
		/// <param name="formatOfImage">图象类型
		///
		/// </param>
		/// <returns> 转换完成的字节数组
		/// </returns>
		public static byte[] CvtImgBArr(System.Drawing.Image imageToConvert, System.Drawing.Imaging.ImageFormat formatOfImage)
		{
			// Saves the image into an in-memory stream using the requested encoder and returns the
			// bytes it wrote, for example PNG data when ImageFormat.Png is passed.
			byte[] returnByteArray;
			try
			{
                // The using block disposes the stream whether Save succeeds or throws.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    imageToConvert.Save(ms, formatOfImage);
                    // ToArray copies the stream contents into a new array of exactly the written
                    // length, so the result stays valid after the stream is disposed.
                    returnByteArray = ms.ToArray();
                }
			}
			catch (System.Exception)
			{
				// A bare throw rethrows the caught exception with its original stack trace, so
				// failures from Save, including a null image reference, reach the caller
				// unchanged.
				throw;
			}
			return returnByteArray;
		}
	}
}
