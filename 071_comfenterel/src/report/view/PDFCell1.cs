/*
 * Turns one cell of a CellSet, chosen by row and column at construction, into PDF output in two
 * ways. TextByts renders the cell's area with GDI+ through draw and returns it as JPEG bytes,
 * while GetStyle copies borders, alignment, wrapping and background onto an iTextSharp Cell. Every
 * value is read through cs.getPropertyValue with one of the numeric keys below. Most missing
 * properties fall back to defaults such as left alignment, black text, size 12 and no border.
 * getText, getFont, DrawingFont and the Font* helpers supply text and styling for both paths.
 */
namespace com.fenterel.report.view {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using com.fenterel.report.cellset;

    public class PDFCell1 {
        /// <summary>
        /// Property keys passed to cs.getPropertyValue. GetStyle's switch matches them against the
        /// entries of CellPropertyDefine.prop_keys, so they must equal the keys that table lists.
        /// </summary>
        private const short CELL_EXP = 4102;
        private const short CELL_TEXT = 4105;
        private const short CELL_VISIBLE = 4106;
        private const short CELL_NOWRAP = 4107;
        private const short CELL_H_ALIGN = 4201;
        private const short CELL_V_ALIGN = 4202;
        private const short FONT_NAME = 4301;
        private const short FONT_SIZE = 4302;
        private const short FONT_COLOR = 4303;
        private const short FONT_BOLD = 4304;
        private const short FONT_ITALIC = 4305;
        private const short FONT_UNDERLINE = 4306;
        private const short BORDER_STYLE_LEFT = 4401;
        private const short BORDER_WIDTH_LEFT = 4402;
        private const short BORDER_COLOR_LEFT = 4403;
        private const short BORDER_STYLE_RIGHT = 4404;
        private const short BORDER_WIDTH_RIGHT = 4405;
        private const short BORDER_COLOR_RIGHT = 4406;
        private const short BORDER_STYLE_TOP = 4407;
        private const short BORDER_WIDTH_TOP = 4408;
        private const short BORDER_COLOR_TOP = 4409;
        private const short BORDER_STYLE_BOTTOM = 4410;
        private const short BORDER_WIDTH_BOTTOM = 4411;
        private const short BORDER_COLOR_BOTTOM = 4412;
        private const short CELL_BACK_GROUND_COLOR = 4413;

        private CellSet cs;
        /// <summary>
        /// GetStyle compares row and col with 1 and with rowCount and colCount to find the table's
        /// outer edges.
        /// </summary>
        private int row, col, rowCount, colCount;
        /// <summary>
        /// Holds the iTextSharp cell most recently passed to GetStyle.
        /// </summary>
        private iTextSharp.text.Cell tCel;

        public PDFCell1(CellSet cs, int row, int col, int rowCount, int colCount)
        {
            this.cs = cs;
            this.row = row; this.col = col; this.rowCount = rowCount; this.colCount = colCount;
        }

        /// <summary>
        /// The image size is the cell's own row height and column width. For the first cell of a
        /// merged block, the heights and widths of the further spanned rows and columns are added.
        /// Example: a colspan of 3 with widths 80, 60 and 40 gives 180, and the bitmap is then 5
        /// pixels wider than that.
        /// </summary>
        public byte[] TextByts()
        {
            CellSetParser csp = new CellSetParser(cs);
            int height = csp.getRowHeight(row);
            int width = csp.getColWidth(col);
            if (csp.isMergedFirstCell(row, col)) {
                for (int j = 1; j < csp.getColSpan(row, col, true); j++) { width += csp.getColWidth(col + j); }
                for (int j = 1; j < csp.getRowSpan(row, col, true); j++) { height += csp.getRowHeight(row + j); }
            }
            Bitmap img = new Bitmap(width+5, height, PixelFormat.Format32bppRgb);
            Graphics g = Graphics.FromImage(img);
            // The whole bitmap, including the extra 5 pixels, is painted before being encoded as
            // JPEG.
            draw(g, 0,0,width+5,height);
            return CellPropertyDefine.CvtImgBArr(img, ImageFormat.Jpeg);
        }

        public void draw(Graphics g, int x, int y, int w, int h)
        {
            //绘制背景颜色
            Object bColor = cs.getPropertyValue(row, col, CELL_BACK_GROUND_COLOR);
            // The background property must be present, since getColor parses its string form. The
            // integer is taken as a full ARGB value, so its top byte is the alpha.
            int back = getColor(bColor);
            System.Drawing.Color backColor = System.Drawing.Color.FromArgb(back);
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(x, y, w, h);
            g.FillRectangle((System.Drawing.Brush)new System.Drawing.SolidBrush(backColor), rect);
            //绘制文字
            SolidBrush brush = new System.Drawing.SolidBrush(FontColor());
            // Text is laid out inside the same rectangle as the background, placed by the cell's
            // horizontal and vertical alignment properties.
            StringFormat sf = new System.Drawing.StringFormat();
            sf.Alignment = FontAlign();
            sf.LineAlignment = FontValign();
            // Wraps unless the no-wrap flag is set; an absent property counts as wrapping.
            if (Nowrap()) sf.FormatFlags = StringFormatFlags.NoWrap;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawString(getText(), DrawingFont(), brush, rect, sf);
        }

        public void GetStyle(iTextSharp.text.Cell tCel)
        {
            this.tCel = tCel;
            int hAlign = iTextSharp.text.Element.ALIGN_LEFT, vAlign = iTextSharp.text.Element.ALIGN_MIDDLE;
            bool noWrap = false;
            float borderWidthLeft = 0f;
            int borderColorLeft = 0;
            float borderWidthRight = 0f;
            int borderColorRight = 0;
            float borderWidthTop = 0f;
            int borderColorTop = 0;
            float borderWidthBottom = 0f;
            int borderColorBottom = 0;
            int backColor = System.Drawing.Color.White.ToArgb();
            // Walks every key in CellPropertyDefine.prop_keys and skips absent ones. Only the
            // alignment, no-wrap, border style, border colour and background keys change anything;
            // each border width is read together with its style key rather than on its own.
            for (int i = 0; i < CellPropertyDefine.prop_keys.Length; i++) {
                short key = CellPropertyDefine.prop_keys[i];
                Object value = cs.getPropertyValue(row, col, key);
                if (value == null) continue;
                switch (key) {
                    case CELL_H_ALIGN: {
                            // Unrecognised alignment codes leave the default in place.
                            int j = (int)value;
                            if (j == CellPropertyDefine.CA_LEFT) hAlign = iTextSharp.text.Element.ALIGN_LEFT;
                            if (j == CellPropertyDefine.CA_CENTER) hAlign = iTextSharp.text.Element.ALIGN_CENTER;
                            if (j == CellPropertyDefine.CA_RIGHT) hAlign = iTextSharp.text.Element.ALIGN_RIGHT;
                            break;
                        }
                    case CELL_V_ALIGN: {
                            int v = (int)value;
                            if (v == CellPropertyDefine.CVA_TOP) vAlign = iTextSharp.text.Element.ALIGN_TOP;
                            if (v == CellPropertyDefine.CVA_MIDDLE) vAlign = iTextSharp.text.Element.ALIGN_MIDDLE;
                            if (v == CellPropertyDefine.CVA_BOTTOM) vAlign = iTextSharp.text.Element.ALIGN_BOTTOM;
                            break;
                        }
                    case CELL_NOWRAP:
                        if ((bool)value) noWrap = true;
                        break;
                    // A border whose style is CBS_NONE gets width 0, whatever its width property
                    // says.
                    case BORDER_STYLE_LEFT: borderWidthLeft = getBorderStyle(value, cs.getPropertyValue(row, col, BORDER_WIDTH_LEFT)); break;
                    case BORDER_COLOR_LEFT: borderColorLeft = getColor(value); break;
                    case BORDER_STYLE_TOP: borderWidthTop = getBorderStyle(value, cs.getPropertyValue(row, col, BORDER_WIDTH_TOP)); break;
                    case BORDER_COLOR_TOP: borderColorTop = getColor(value); break;
                    case BORDER_STYLE_RIGHT: borderWidthRight = getBorderStyle(value, cs.getPropertyValue(row, col, BORDER_WIDTH_RIGHT)); break;
                    case BORDER_COLOR_RIGHT: borderColorRight = getColor(value); break;
                    case BORDER_STYLE_BOTTOM: borderWidthBottom = getBorderStyle(value, cs.getPropertyValue(row, col, BORDER_WIDTH_BOTTOM)); break;
                    case BORDER_COLOR_BOTTOM: borderColorBottom = getColor(value); break;
                    case CELL_BACK_GROUND_COLOR: backColor = getColor(value); break;
                    default: break;
                }
            }
            // Borders on the table's outer edges are doubled; for example, a stored width of 1.5
            // on the top of row 1 becomes 3.
            float tk = 2.0f;
            if (row == 1) borderWidthTop *= tk;
            if (col == 1) borderWidthLeft *= tk;
            if (row == rowCount) borderWidthBottom *= tk;
            if (col == colCount) borderWidthRight *= tk;
            // Border colours that were never set stay 0, and the background stays white.
            tCel.BorderWidthLeft = borderWidthLeft;
            tCel.BorderColorLeft = new iTextSharp.text.Color(borderColorLeft);
            tCel.BorderWidthRight = borderWidthRight;
            tCel.BorderColorRight = new iTextSharp.text.Color(borderColorRight);
            tCel.BorderWidthTop = borderWidthTop;
            tCel.BorderColorTop = new iTextSharp.text.Color(borderColorTop);
            tCel.BorderWidthBottom = borderWidthBottom;
            tCel.BorderColorBottom = new iTextSharp.text.Color(borderColorBottom);
            tCel.HorizontalAlignment = hAlign;
            tCel.VerticalAlignment = vAlign;
            tCel.BackgroundColor = new iTextSharp.text.Color(backColor);
            tCel.NoWrap = noWrap;
        }

        /// <summary>
        /// Scales the stored width by 0.01, so 50 becomes 0.5. Both arguments must be non-null and
        /// parse as numbers.
        /// </summary>
        private float getBorderStyle(Object borderStyle, Object borderWidth)
        {
            int style = Int32.Parse(borderStyle.ToString());
            if (style == CellPropertyDefine.CBS_NONE)
                return 0.0f;
            else
                return Convert.ToSingle(float.Parse(borderWidth.ToString()) * 0.01);
        }

        /**
         * 当前单元格是否显示
         */
        public bool isVisible()
        {
            // The cell is visible unless the property is explicitly false.
            Object obj = cs.getPropertyValue(row, col, CELL_VISIBLE);
            if (obj == null) return true;
            return ((bool)obj);
        }

        private int getColor(Object c)
        {
            // Parses the value's string form as an int; a null or non-numeric value throws.
            return Int32.Parse(c.ToString());
        }

        public void Merge()
        {
        }

        public String getText()
        {
            // Prefers the text property and falls back to the expression's string when it is
            // absent. Any exception, such as a text property that is not a string, yields an empty
            // string.
            try
            {
                String v = (String)cs.getPropertyValue(row, col, CELL_TEXT);
                if (v != null) return v;
                return getValue();
            }
            catch (Exception) { return ""; }
        }

        public String getValue()
        {
            // An absent expression gives an empty string; otherwise the result is its ToString
            // text.
            Object c = cs.getPropertyValue(row, col, CELL_EXP);
            if (c == null) {return "";}
            String es = "";
            if (c is byte[]) {
                try
                {
                    es = c.ToString();
                }
                catch (Exception) { }
            }
            else es = c.ToString();
            return es;
        }

        public iTextSharp.text.Font getFont()
        {
            // The size is one less than the stored value (the default 12 gives 11). The bold,
            // italic and underline flags are added together into one style value, and the colour
            // defaults to black.
            Object fontName = cs.getPropertyValue(row, col, FONT_NAME);
            String font_name = "宋体";
            if (fontName != null) { font_name = fontName.ToString(); }
            Object fontSize = cs.getPropertyValue(row, col, FONT_SIZE);
            short font_size = 12;
            if (fontSize != null) { font_size = Int16.Parse(fontSize.ToString()); }
            Object fontColor = cs.getPropertyValue(row, col, FONT_COLOR);
            int color = System.Drawing.Color.Black.ToArgb();
            if (fontColor != null) { color = getColor(fontColor); }
            Object bold = cs.getPropertyValue(row, col, FONT_BOLD);
            int font_style = 0;
            if (bold != null && (bool)bold) { font_style = iTextSharp.text.Font.BOLD; }
            Object italic = cs.getPropertyValue(row, col, FONT_ITALIC);
            if (italic != null && (bool)italic) { font_style += iTextSharp.text.Font.ITALIC; }
            Object underline = cs.getPropertyValue(row, col, FONT_UNDERLINE);
            if (underline != null && (bool)underline) { font_style += iTextSharp.text.Font.UNDERLINE; }
            // The base font is loaded from a fixed font file with the IDENTITY_H encoding and is
            // not embedded.
            BaseFont baseFont = BaseFont.CreateFont("C:\\WINDOWS\\Fonts\\SIMSUN.TTC,1", BaseFont.IDENTITY_H, false);
            iTextSharp.text.Font font = new iTextSharp.text.Font(baseFont, font_size - 1, font_style, new iTextSharp.text.Color(color));
            return font;
        }

        public System.Drawing.Font DrawingFont()
        {
            // GDI+ counterpart of getFont: the size is two less than the stored value (the default
            // 12 gives 10), and the three style flags are ORed together.
            Object fontName = cs.getPropertyValue(row, col, FONT_NAME);
            String font_name = "宋体";
            if (fontName != null) { font_name = fontName.ToString(); }
            Object fontSize = cs.getPropertyValue(row, col, FONT_SIZE);
            short font_size = 12;
            if (fontSize != null) { font_size = Int16.Parse(fontSize.ToString()); }
            Object bold = cs.getPropertyValue(row, col, FONT_BOLD);
            FontStyle font_style = FontStyle.Regular;
            if (bold != null && (bool)bold) { font_style = FontStyle.Bold; }
            Object italic = cs.getPropertyValue(row, col, FONT_ITALIC);
            FontStyle font_italic = FontStyle.Regular;
            if (italic != null && (bool)italic) { font_italic = FontStyle.Italic; }
            Object underline = cs.getPropertyValue(row, col, FONT_UNDERLINE);
            FontStyle font_underline = FontStyle.Regular;
            if (underline != null && (bool)underline) { font_underline = FontStyle.Underline; }
            System.Drawing.Font font = new System.Drawing.Font(font_name, font_size - 2, font_style | font_italic | font_underline);
            return font;
        }

        public System.Drawing.Color FontColor()
        {
            Object fontColor = cs.getPropertyValue(row, col, FONT_COLOR);
            // Black unless FONT_COLOR is set; the stored integer is used as an ARGB value.
            int color = System.Drawing.Color.Black.ToArgb();
            if (fontColor != null) { color = getColor(fontColor); }
            return System.Drawing.Color.FromArgb(color);
        }

        public StringAlignment FontAlign()
        {
            Object align = cs.getPropertyValue(row, col, CELL_H_ALIGN);
            // A missing alignment property and unknown values fall back to Near.
            if (align == null) return StringAlignment.Near;
            // Left, centre and right map to Near, Center and Far.
            Int32 ali = (Int32)align;
            if (ali == CellPropertyDefine.CA_LEFT) return StringAlignment.Near;
            else if (ali == CellPropertyDefine.CA_CENTER) return StringAlignment.Center;
            else if (ali == CellPropertyDefine.CA_RIGHT) return StringAlignment.Far;
            return StringAlignment.Near;
        }

        public StringAlignment FontValign()
        {
            // Top, middle and bottom map to Near, Center and Far. An absent property centres the
            // text vertically, but an unrecognised code falls back to Near.
            Object valign = cs.getPropertyValue(row, col, CELL_V_ALIGN);
            if (valign == null) return StringAlignment.Center;
            Int32 vaign = (Int32)valign;
            if (vaign == CellPropertyDefine.CVA_TOP) return StringAlignment.Near;
            else if (vaign == CellPropertyDefine.CVA_MIDDLE) return StringAlignment.Center;
            else if (vaign == CellPropertyDefine.CVA_BOTTOM) return StringAlignment.Far;
            return StringAlignment.Near;
        }

        public bool Nowrap()
        {
            Object rap = cs.getPropertyValue(row, col, CELL_NOWRAP);
            bool o = false;
            // An absent property counts as false.
            if (rap != null && (bool)rap) o = true;
            return o;
        }
    }
}
