/*
 * Turns one cell of a CellSet, fixed at construction by row and column, into what an HTML renderer
 * needs: a CSS declaration string, a font-only link style, visibility, a resolved link URL and
 * display text. Every value is read through cs.getPropertyValue or a CellSetParser made per call.
 * scale multiplies pixel sizes such as font size, indent, width and height. IsParamCell and
 * HasBackImage must be set before Style is read, because they change the border and background
 * output. getText prefers the cell's VTEXT over its Value, wraps text to the cell width using Font
 * when auto-wrap is on, and HTML-encodes by default.
 */
using System;
using System.Collections;
using System.Text;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.engine;
using com.fenterel.report.util;
using System.Drawing;

namespace com.fenterel.report.view.html
{
	public class HtmlCell
	{
		/// <summary>
		/// Write-only. When true, Style leaves out every border declaration.
		/// </summary>
		public virtual bool IsParamCell
		{
			set
			{
				isParamCell = value;
			}
		}
		/// <summary>
		/// Write-only. When true, the background colour is emitted as transparent.
		/// </summary>
		public virtual bool HasBackImage
		{
			set
			{
				hasBackImage = value;
			}
		}
		/// <summary>
		/// Declarations follow the order of CellPropertyDefine.prop_keys, and null properties are
		/// skipped. In row 0 only the width is emitted. In column 0 below row 0 only the height is
		/// emitted.
		/// </summary>
		public virtual String Style
		{
			get
			{
				
				CellSetParser cp = new CellSetParser(cs);
				StringBuilder sb = new StringBuilder(500);
				Object prop;
				for(int propi = 0; propi < CellPropertyDefine.prop_keys.Length; propi++)
				{
					short key = CellPropertyDefine.prop_keys[propi];
					prop = cs.getPropertyValue(row, col, key);
					if(prop == null) continue;
					//if behaivor is ROW
					if(row == 0 && key != CellPropertyDefine.COL_WIDTH)
					{
						continue;
					}
					//if behaivor is COL
					if(col == 0 && row != 0 && key != CellPropertyDefine.ROW_HEIGHT)
					{
						continue;
					}
					switch(key)
					{
						case CellPropertyDefine.H_ALIGN : 
							sb.Append("text-align:");
							// H_ALIGN, V_ALIGN and the colour keys must hold boxed ints, otherwise
							// the cast throws.
							int h_align =((System.Int32) prop);
							if(h_align == CellPropertyDefine.CA_LEFT)
							{
								sb.Append("left;");
							}
							if(h_align == CellPropertyDefine.CA_CENTER)
							{
								sb.Append("center;");
							}
							if(h_align == CellPropertyDefine.CA_RIGHT)
							{
								sb.Append("right;");
							}
							break;
						case CellPropertyDefine.V_ALIGN :
							sb.Append("vertical-align:");
							int v_align = ((System.Int32) prop);
							if(v_align == CellPropertyDefine.CVA_TOP)
							{
								sb.Append("top;");
							}
							if(v_align == CellPropertyDefine.CVA_MIDDLE)
							{
								sb.Append("middle;");
							}
							if(v_align == CellPropertyDefine.CVA_BOTTOM)
							{
								sb.Append("bottom;");
							}
							break;
						case CellPropertyDefine.INDENT :
							// The indent is scaled and rounded, for example 4 at scale 1.5 gives
							// 6px. Centred cells are padded on both sides, left-aligned on the
							// left and right-aligned on the right. H_ALIGN must be present for the
							// cast.
							int indent = Variant2.Round(int.Parse(prop.ToString()) * scale);
							System.Int32 halign =((System.Int32) cs.getPropertyValue(row, col, CellPropertyDefine.H_ALIGN));
							if(halign == CellPropertyDefine.CA_CENTER)
							{
								sb.Append("padding-left:").Append(indent).Append("px;");
								sb.Append("padding-right:").Append(indent).Append("px;");
							}
							else if(halign == CellPropertyDefine.CA_LEFT)
							{
								sb.Append("padding-left:").Append(indent).Append("px;");
							}
							else if(halign == CellPropertyDefine.CA_RIGHT)
							{
								sb.Append("padding-right:").Append(indent).Append("px;");
							}
							break;
						case CellPropertyDefine.FONT_NAME :
							if(!isValidString(prop))
							{
								break;
							}
							sb.Append("font-family:").Append(prop.ToString()).Append(";");
							break;
						case CellPropertyDefine.FONT_SIZE :
							// The scaled font size is truncated, not rounded: 11 at scale 1.5
							// gives 16px.
							int font_size = (int)(int.Parse(prop.ToString()) * scale);
							sb.Append("font-size:").Append(font_size).Append("px;");
							break;
						case CellPropertyDefine.FONT_COLOR :
							sb.Append("color:");
							HtmlColor.appendTo(sb, ((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.IS_FONT_BOLD :
							String font_weight =((System.Boolean) prop) ? "bold" : "normal";
							sb.Append("font-weight:").Append(font_weight).Append(";");
							break;
						case CellPropertyDefine.IS_FONT_ITALIC :
							String font_style =((System.Boolean) prop) ? "italic" : "normal";
							sb.Append("font-style:").Append(font_style).Append(";");
							break;
						case CellPropertyDefine.IS_FONT_UNDERLINE :
							String text_decoration =((System.Boolean) prop) ? "underline" : "none";
							sb.Append("text-decoration:").Append(text_decoration).Append(";");
							break;
						case CellPropertyDefine.L_BORDER_STYLE :
							// Each border branch returns nothing for parameter cells.
							if(isParamCell)
							{
								break;
							}
							sb.Append("border-left-style:").Append(getBorderStyle(prop)).Append(";");
							break;
						case CellPropertyDefine.L_BORDER_WIDTH :
							if(isParamCell)
							{
								break;
							}
							sb.Append("border-left-width:").Append(getBorderWidth(prop)).Append("px;");
							break;
						case CellPropertyDefine.L_BORDER_COLOR :
							if(isParamCell)
							{
								break;
							}
							sb.Append("border-left-color:");
							HtmlColor.appendTo(sb, ((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.T_BORDER_STYLE :
							if(isParamCell)
							{
								break;
							}
							sb.Append("border-top-style:").Append(getBorderStyle(prop)).Append(";");
							break;
						case CellPropertyDefine.T_BORDER_WIDTH :
							if(isParamCell)
							{
								break;
							}
							sb.Append("border-top-width:").Append(getBorderWidth(prop)).Append("px;");
							break;
						case CellPropertyDefine.T_BORDER_COLOR :
							if(isParamCell)
							{
								break;
							}
							sb.Append("border-top-color:");
							HtmlColor.appendTo(sb, ((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.R_BORDER_STYLE :
							if(isParamCell)
							{
								break;
							}
							// For a merged cell, the right edge takes its value from the merge's
							// last column, and the bottom edge from its last row, since that cell
							// owns the visible edge.
							if(cp.isMerged(row, col))
							{
								prop = cs.getPropertyValue(row, cp.getMergedEndCol(row, col), key);
							}
							if(prop == null) break;
							sb.Append("border-right-style:").Append(getBorderStyle(prop)).Append(";");
							break;
						case CellPropertyDefine.R_BORDER_WIDTH :
							if(isParamCell)
							{
								break;
							}
							if(cp.isMerged(row, col))
							{
								prop = cs.getPropertyValue(row, cp.getMergedEndCol(row, col), key);
							}
							// If the merged end cell has no width, getBorderWidth turns null into
							// 1px.
							sb.Append("border-right-width:").Append(getBorderWidth(prop)).Append("px;");
							break;
						case CellPropertyDefine.R_BORDER_COLOR :
							if(isParamCell)
							{
								break;
							}
							if(cp.isMerged(row, col))
							{
								prop = cs.getPropertyValue(row, cp.getMergedEndCol(row, col), key);
							}
							if(prop == null) break;
							sb.Append("border-right-color:");
							HtmlColor.appendTo(sb, ((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.B_BORDER_STYLE :
							if(isParamCell)
							{
								break;
							}
							if(cp.isMerged(row, col))
							{
								prop = cs.getPropertyValue(cp.getMergedEndRow(row, col), col, key);
							}
							if(prop == null) break;
							sb.Append("border-bottom-style:").Append(getBorderStyle(prop)).Append(";");
							break;
						case CellPropertyDefine.B_BORDER_WIDTH :
							if(isParamCell)
							{
								break;
							}
							if(cp.isMerged(row, col))
							{
								prop = cs.getPropertyValue(cp.getMergedEndRow(row, col), col, key);
							}
							sb.Append("border-bottom-width:").Append(getBorderWidth(prop)).Append("px;");
							break;
						case CellPropertyDefine.B_BORDER_COLOR :
							if(isParamCell)
							{
								break;
							}
							if(cp.isMerged(row, col))
							{
								prop = cs.getPropertyValue(cp.getMergedEndRow(row, col), col, key);
							}
							if(prop == null) break;
							sb.Append("border-bottom-color:");
							HtmlColor.appendTo(sb, ((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.BG_COLOR :
							sb.Append("background-color:");
							if(hasBackImage)//背影有图片,要求页面要透明化
								sb.Append("transparent");
							else
								HtmlColor.appendTo(sb,((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.COL_WIDTH :
							// The corner cell (0,0) sums the scaled widths of all visible columns
							// from 1 onward, which gives the total table width.
							int w = cp.getColWidth(col, scale);
							if(row == 0 && col == 0)
							{
								w = 0;
								for(int i = 1; i < cp.ColCount; i++)
								{
									if(cp.isColVisible(i))
									{
										w +=  cp.getColWidth(i, scale);
									}
								}
							}
							sb.Append("width:").Append(w).Append("px;");
							break;
						case CellPropertyDefine.ROW_HEIGHT :
							int h = cp.getRowHeight(row, scale);
							sb.Append("height:").Append(h).Append("px;");
							
							break;
						case CellPropertyDefine.AUTO_WRAP :
							// When wrapping is on, line-height is ceil(scaled font size × 1.28),
							// for example 12 at scale 1 gives ceil(15.36) = 16px. FONT_SIZE must
							// then be present. keep-all is appended whenever the property exists,
							// true or false.
							if(prop is System.Boolean && ((System.Boolean)prop))
							{
								int size = (int)cp.getPropertyValue(row, col, CellPropertyDefine.FONT_SIZE);
								size = (int)(size * scale);
								
								int lineHeight =  (int)Math.Ceiling(size *1.28);
								sb.Append("line-height:").Append(lineHeight).Append("px;");
							}
							sb.Append("word-break:keep-all;");
							break;
					}
				}
				
				return sb.ToString();
			}
			
		}
		/// <summary>
		/// Only font declarations, with no row or column filtering and no borders, for styling a
		/// link inside the cell.
		/// </summary>
		public virtual String LinkStyle
		{
			get
			{
				
				CellSetParser cp = new CellSetParser(cs);
				StringBuilder sb = new StringBuilder(100);
				Object prop;
				for(int propi = 0; propi < CellPropertyDefine.prop_keys.Length; propi++)
				{
					short key = CellPropertyDefine.prop_keys[propi];
					prop = cs.getPropertyValue(row, col, key);
					if(prop == null) continue;
					switch(key)
					{
						case CellPropertyDefine.FONT_NAME :
							if(!isValidString(prop))
							{
								break;
							}
							sb.Append("font-family:").Append(prop.ToString()).Append(";");
							break;
						case CellPropertyDefine.FONT_SIZE :
							int font_size = (int)(int.Parse(prop.ToString()) * scale);
							sb.Append("font-size:").Append(font_size).Append("px;");
							break;
						case CellPropertyDefine.FONT_COLOR :
							sb.Append("color:");
							
							HtmlColor.appendTo(sb, ((System.Int32) prop));
							sb.Append(";");
							break;
						case CellPropertyDefine.IS_FONT_BOLD :
							String font_weight =((System.Boolean) prop) ? "bold" : "normal";
							sb.Append("font-weight:").Append(font_weight).Append(";");
							break;
						case CellPropertyDefine.IS_FONT_ITALIC :
							String font_style =((System.Boolean) prop) ? "italic" : "normal";
							sb.Append("font-style:").Append(font_style).Append(";");
							break;
						case CellPropertyDefine.IS_FONT_UNDERLINE :
							String text_decoration =((System.Boolean) prop) ? "underline" : "none";
							sb.Append("text-decoration:").Append(text_decoration).Append(";");
							break;
					}
				}
				
				return sb.ToString();
			}
			
		}
		/// <summary>
		/// A missing VISIBLE property counts as visible.
		/// </summary>
		public virtual bool Visible
		{
			get
			{
				
				Object prop = cs.getPropertyValue(row, col, CellPropertyDefine.VISIBLE);
				if(prop == null)
				{
					return true;
				}
				return ((System.Boolean) prop);
			}
			
		}
		public virtual String Link
		{
			get
			{
				
				Object prop = cs.getPropertyValue(row, col, CellPropertyDefine.LINK);
				if(prop == null)
				{
					return null;
				}
				String link = prop.ToString();
				if(link.Trim().Length == 0)
				{
					return null;
				}
				int findSchema = link.IndexOf(":");
				if(findSchema > 0)//link contains http:// OR x?x=x... 
				{
					if(link.Substring(0, findSchema).IndexOf("?") < 0) return link;
				}
				if(!link.StartsWith("/"))
				{
					link = "/" + link;
				}
				link = appmap + link;
				
				return link;
			}
			
		}
		/// <summary>
		/// CVALUE as text: sbyte arrays are decoded as GBK, falling back to one char per byte if
		/// that fails. DateTime values are formatted as date, time or timestamp by DateTool.
		/// Whitespace-only results become "".
		/// </summary>
		public virtual String Value
		{
			get
			{
				
				Object prop = cs.getPropertyValue(row, col, CellPropertyDefine.CVALUE);
				if(prop == null)
				{
					return "";
				}
				String cValue = prop.ToString();
				if(prop is sbyte[])
				{
					try
					{
						cValue = System.Text.Encoding.GetEncoding("GBK").GetString(SupportClass.ToByteArray((sbyte[])prop));
					}
					catch (System.Exception)
					{
						cValue = new String(SupportClass.ToCharArray(SupportClass.ToByteArray((sbyte[])prop)));
					}
					
				}
				else if(prop is DateTime)
				{
					DateTime	t = (DateTime)prop;
					if(DateTool.isDate(t))
						cValue = DateTool.formatDate(t);
					else if(DateTool.isTime(t))
						cValue = DateTool.formatTime(t);
					else
						cValue = DateTool.formatTimestamp(t);
				}
				if(cValue.Trim().Length == 0)
				{
					cValue = "";
				}
				return cValue;
			}
			
		}
		/// <summary>
		/// Builds a pixel-unit font from the cell, with a fixed default face and 12px when unset,
		/// and with bold, italic and underline OR'd into the style. The size is not multiplied by
		/// scale.
		/// </summary>
		private System.Drawing.Font Font
		{
			get
			{
				
				Object prop;
				prop = cs.getPropertyValue(row, col, CellPropertyDefine.FONT_NAME);
				System.String fontName = "宋体";
				
				if(prop != null)
				{
					fontName = prop.ToString();
				}
				prop = cs.getPropertyValue(row, col, CellPropertyDefine.FONT_SIZE);
				
				int fontsize = 12;
				if(prop != null)
				{
					fontsize = int.Parse(prop.ToString());
				}
				int style = (int)FontStyle.Regular;
				prop = cs.getPropertyValue(row, col, CellPropertyDefine.IS_FONT_BOLD);
				if(prop != null && ((System.Boolean) prop))
				{
					style |= (int)FontStyle.Bold;
				}
				prop = cs.getPropertyValue(row, col, CellPropertyDefine.IS_FONT_ITALIC);
				if(prop != null && ((System.Boolean) prop))
				{
					style |= (int)FontStyle.Italic;
				}
				prop = cs.getPropertyValue(row, col, CellPropertyDefine.IS_FONT_UNDERLINE);
				if(prop != null && ((System.Boolean) prop))
				{
					style |= (int)FontStyle.Underline;
				}
				System.Drawing.Font font = new System.Drawing.Font(fontName, (float)fontsize, (FontStyle) style, GraphicsUnit.Pixel);
				return font;
			}
			
		}
		private com.fenterel.report.cellset.CellSet cs;
		private int row;
		private int col;
		private bool isParamCell = false;
		private String appmap;
		/// <summary>
		/// Overwritten by the constructor.
		/// </summary>
		private float scale = 1f;
		private bool hasBackImage = false;
		
		/// <summary>
		/// Stores the references as given; nothing is checked here.
		/// </summary>
		public HtmlCell(CellSet cs, int row, int col, String appmap, float scale)
		{
			this.cs = cs;
			this.row = row;
			this.col = col;
			this.appmap = appmap;
			this.scale = scale;
		}
		
		/// <summary>
		/// Same as getText(true), so the result is HTML-encoded.
		/// </summary>
		public virtual String getText()
		{
			return getText(true);
		}
		
		public virtual String getText(bool htmlEncode)
		{
			
			
			
			// VTEXT must be a string or null; null falls back to Value.
			String text = (System.String) cs.getPropertyValue(row, col, CellPropertyDefine.VTEXT);
			
			
			if(text == null)
			{
				text = Value;
			}
			
			if(text == null || text.Length == 0) return "";
			// DATATYPE must be present. HTML cells are returned raw, neither wrapped nor encoded.
			int dataType = ((System.Int32) cs.getPropertyValue(row, col, CellPropertyDefine.DATATYPE));
			
			if(dataType == CellPropertyDefine.CDT_HTML) return text;
			
			Object autoWrap = cs.getPropertyValue(row, col, CellPropertyDefine.AUTO_WRAP);
			
			if(autoWrap != null && ((System.Boolean) autoWrap))
			{
				CellSetParser cp = new CellSetParser(cs);
				int width = cp.getMergedWidth(row, col, false);
				// A missing INDENT counts as 0, but H_ALIGN must be present.
				int indent = (int)(cp.getPropertyValue(row, col, CellPropertyDefine.INDENT) ?? 0);
				int halign = (int)cp.getPropertyValue(row, col, CellPropertyDefine.H_ALIGN);
				if(halign == CellPropertyDefine.CA_CENTER)//居中时前缩进相当于后缩进
					indent *= 2;
				width -= indent;
				// Each wrapped line except the last gets a trailing newline unless it already ends
				// with one, so existing breaks are not doubled.
				ArrayList al = PagerUtils.wrapString(text, Font, width);
				text = "";
				for(int i = 0; i < al.Count; i++)
				{
					String append = (String)al[i];
					if(i < al.Count-1 && !(append.EndsWith("\n"))) append += "\n";
					text += append;
				}
				
			}
			
			if(htmlEncode) return HtmlEncoder.encode(text);
			else return text;
		}
		
		/// <summary>
		/// False for null or an empty ToString result; whitespace-only still passes.
		/// </summary>
		private bool isValidString(Object obj)
		{
			if(obj == null)
			{
				return false;
			}
			if(obj.ToString().Length == 0)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// A missing width gives "1"; otherwise the value is parsed as a double and rounded by
		/// Variant2.Round.
		/// </summary>
		private String getBorderWidth(System.Object w)
		{
			
			if(w == null) return "1";
			
			int width = Variant2.Round(System.Convert.ToDouble(w.ToString()));
			return System.Convert.ToString(width);
		}
		
		/// <summary>
		/// Matches by the string forms of the CBS constants; any other value becomes solid. Callers
		/// only pass non-null values.
		/// </summary>
		private String getBorderStyle(System.Object prop)
		{
			
			if(prop.ToString().Equals(CellPropertyDefine.CBS_SOLID.ToString()))
			{
				return "solid";
			}
			else if(prop.ToString().Equals(CellPropertyDefine.CBS_NONE.ToString()))
			{
				return "none";
			}
			else if(prop.ToString().Equals(CellPropertyDefine.CBS_DOUBLE.ToString()))
			{
				return "double";
			}
			else if(prop.ToString().Equals(CellPropertyDefine.CBS_DOTTED.ToString()))
			{
				return "dotted";
			}
			else if(prop.ToString().Equals(CellPropertyDefine.CBS_DASHED.ToString()))
			{
				return "dashed";
			}
			return "solid";
		}
	}
}
