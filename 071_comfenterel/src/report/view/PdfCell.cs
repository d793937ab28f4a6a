/*
 * Draws one report cell onto an iTextSharp PDF template. drawCell takes its position from
 * precomputed column and row coordinate arrays and its size from the parser's merged width and
 * height. It then renders text, an image or a nested sub-report according to the cell's data type.
 * A sub-report gets a new parser and fresh coordinate arrays inside the host cell, plus one
 * PdfCell per visible inner cell, so drawing recurses through nested reports. Text styling comes
 * from the cell set's font properties.
 */
using System;
using System.Drawing;
using System.IO;
using com.fenterel.bases.util;
using com.fenterel;
using com.fenterel.report.cellset;
using com.fenterel.report.resources;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Xml.XPath;
 

namespace com.fenterel.report.view {

	public class PdfCell {

		private CellSet cs;
		private CellSetParser cp;

		private int row;
		private int col;
		/// <summary>
		/// rowCount flips row indexes when the y array is read.
		/// </summary>
		private int rowCount;

		public PdfCell(CellSet cs, int row, int col, CellSetParser cp, int rowCount) {
			this.cs = cs;
			this.cp = cp;
			this.row = row;
			this.col = col;
			this.rowCount = rowCount;
		}

		/// <summary>
		/// Display text is preferred over the raw value. Byte arrays are decoded with the system
		/// default encoding, and null gives an empty string.
		/// </summary>
		private string getText() {
			object v = cs.getPropertyValue(row, col, CellSet.CELL_TEXT);
			if (v == null) {
				v = cs.getPropertyValue(row, col, CellSet.CELL_VALUE);
			}
			if (v == null) {
              return "";
			}
			else {
				string value;         
                if (v is byte[])
                    value = System.Text.Encoding.Default.GetString((byte[])v);                   
                else
                   value = v.ToString();
              return value;
            }
		}

		/// <summary>
		/// Uses the image size the parser reports, which may be scaled, and offsets it inside the
		/// cell by alignment. For example, w 100 with image width 40 centred gives startX = x + 30.
		/// Nothing is drawn when the value is null.
		/// </summary>
		public static void drawImage(PdfTemplate g2, CellSetParser cp, int row, int col, float x, float y, float w, float h, int hAlign, int vAlign) {
			byte[] oldImg = (byte[])cp.getPropertyValue(row, col, CellSet.CELL_VALUE);
			if (oldImg == null) {
				return;
			}
            MemoryStream m = new MemoryStream(oldImg);
            iTextSharp.text.Image img = iTextSharp.text.Image .GetInstance(m);
           
				float startX, startY;
				// 显示的位置
                int[] wh = cp.getImageWH(row, col, 1); //资源文件里面的图片的实际大小可能放大或缩小过，此时取放大或缩小后的大小；
                                                     
				int imgW = wh[0];
				int imgH = wh[1];
				startX = x;
				if (hAlign.Equals(CellPropertyDefine.CA_CENTER)) {
					startX = x + (w - imgW) / 2;
				} else if (hAlign.Equals(CellPropertyDefine.CA_RIGHT)) {
					startX = x + (w - imgW);
				}
				startY = y;
				if (vAlign.Equals(CellPropertyDefine.CVA_MIDDLE)) {
					startY = y + (h - imgH) / 2;
				} else if (vAlign.Equals(CellPropertyDefine.CVA_BOTTOM)) {
					startY = y + (h - imgH);
				}
                g2.AddImage(img, imgW, 0, 0, imgH, (int)startX, (int)startY); 
        }

		/// <summary>
		/// Only the first cell of a merged block draws, and it uses the merged width and height to
		/// cover the whole block.
		/// </summary>
		public void drawCell(PdfTemplate g2, int[] xx, int[] yy) {
			// 先判断被合并情况，被合并的非首单元格不绘制
			if (cp.isMerged(row, col) && !cp.isMergedFirstCell(row, col)) {
				return;
			}
			int x1 = xx[col];
			// y is read from the flipped index, so with rowCount 10, row 3 reads yy[7].
			int y1 = yy[rowCount - row];
			int w = cp.getMergedWidth(row, col, false, 1);
			int h = cp.getMergedHeight(row, col, false, 1);

			drawBackground(g2, x1, y1, w, h);
			// 数据类型
			object o = cp.getPropertyValue(row, col, CellSet.CELL_DATATYPE);
			if (o == null) {
				o = CellPropertyDefine.CDT_TEXT;
			}
			// Data type defaults to text when unset. This parse runs before the try block, so a
			// non-numeric value propagates.
			int dataType = int.Parse(o.ToString());

			try {
				if (dataType == CellPropertyDefine.CDT_TEXT) {
					object mask = cp.getPropertyValue(row, col, CellSet.CELL_MASK);
					// Text draws only when the cell is visible and has no mask or the mask is
					// CLL_NONE.
					if (mask == null || ((int)mask) == CellPropertyDefine.CLL_NONE) {
						// 判断一下如果是光标的部分则不显示
						if (cp.isCellVisible(row, col)) {
							drawText(g2, x1, y1, w, h);
						}
					}
				} else if (dataType == CellPropertyDefine.CDT_SUBREPORT) {
					object obj = cp.getPropertyValue(row, col, CellSet.CELL_VALUE);
					if (obj is CellSet) {
                      if (cp.isCellVisible(row, col)) {
						drawSubReport((CellSet)obj, g2, x1, y1, w, h);
                       }
					}
				} else if (cp.isMerged(row, col) == false || (cp.isMergedFirstCell(row, col))) { // 非文本处理合并单元格时，
					// Graphs, barcodes and both picture kinds all render through drawImage, using
					// the cell's alignment.
					if (dataType == CellPropertyDefine.CDT_GRAPH || dataType == CellPropertyDefine.CDT_BARCODE
						|| dataType == CellPropertyDefine.CDT_PIC_DB || dataType == CellPropertyDefine.CDT_PIC_FILE) {
						int hAlign = (int)cp.getPropertyValue(row, col, CellSet.CELL_ALIGN);
						int vAlign = (int)cp.getPropertyValue(row, col, CellSet.CELL_VALIGN);
                      
						if (cp.isCellVisible(row, col)) {
							drawImage(g2, cp, row, col, x1, y1, w, h, hAlign, vAlign);
						}
					}
				}
			} catch (Exception) {
            }
            // This runs even when content drawing threw, because the catch above absorbs every
            // exception.
            drawBorder(g2, x1, y1, w, h);

		}

        //完成文本绘制
        private void drawText(iTextSharp.text.pdf.PdfTemplate g2, int x1, int y1, int w , int h) {
            iTextSharp.text.pdf.ColumnText ct = new iTextSharp.text.pdf.ColumnText(g2); 
            // Text fills the cell rectangle with a fixed leading of 15 and centred alignment,
            // whatever the cell's own align properties say.
            ct.SetSimpleColumn(x1, y1, x1 + w, y1 + h, 15, Element.ALIGN_CENTER);
            Paragraph p = new Paragraph(new Chunk(getText(), getFont()));
            ct.AddText(p);
            ct.Go();
            }

		private void drawBackground(iTextSharp.text.pdf.PdfTemplate  g2, int x1, int y1, int w, int h) {
		}

        // 完成子报表绘制
		private void drawSubReport(CellSet cs, PdfTemplate g, int x1, int y1, int w, int h) {
			// A parser is built for the nested cell set, while this.cp still supplies the host
			// cell's alignment below.
			CellSetParser cp = new CellSetParser(cs);

			try {
				// 计算报表的填充高度和宽度
				int th = cp.CellSetHeight;
				int tw = cp.CellSetWidth;

				// 如果宽度比显示宽度大，则取显示宽度
				tw = (tw > w) ? w : tw;
				// 如果高度比显示高度大，则取显示高度
				th = (th > h) ? h : th;
				// The sub-report, clamped to the cell size, is shifted inside the cell. For
				// example, w 200 and tw 120 centred moves x1 by 40.
				do {
					// 横向对齐方式
					int hAlign = (int)this.cp.getPropertyValue(row, col, CellSet.CELL_ALIGN);
					if (hAlign == CellPropertyDefine.CA_CENTER) {
						x1 += (w - tw) / 2;
					} else if (hAlign == CellPropertyDefine.CA_RIGHT) {
						x1 = x1 + w - tw;
					}

					// 纵向对齐方式
					int vAlign = (int)this.cp.getPropertyValue(row, col, CellSet.CELL_VALIGN);
					if (vAlign == CellPropertyDefine.CVA_MIDDLE) {
						y1 += (h - th) / 2;
					} else if (vAlign == CellPropertyDefine.CVA_BOTTOM) {
						y1 = y1 + h - th;
					}
				} while (false);
				// 覆盖原始宽高
				w = tw;
				h = th;
				// ////////////////////////计算表格行高列宽 BEGIN
				int cols = cp.ColCount;// 列数量
				int rows = cp.RowCount;// 行数量

				// newXX[i] is x1 plus the widths of columns 1 through i, with hidden columns
				// adding nothing. For example, x1 10 and widths 20 and 30 give [10, 30, 60].
				int[] newXX = new int[cols];// 以第一个单元格左端x坐标为起点，得到每一列单元格左端x坐标。

				int startX = x1;
				newXX[0] = startX;

				for (int i = 1; i < cols; i++) {
					int colWidth = cp.getColWidth(i);
					if (cp.isColVisible(i) == false) {
						colWidth = 0; // 此列不可见
					}
					startX = startX + colWidth;
					newXX[i] = startX;
				}
				newXX[cols - 1] = startX;// 总宽度

				int[] newYY = new int[rows];
				// 计算y坐标
				int startY = (int)y1;

				int prStartR = 0;
				int prEndR = 0;
				int pfStartR = 0;
				int pfEndR = 0;

				// 页眉
				Field prField = cp.PageHeader;
				// Header rows are laid out by subtracting row heights from y1, never going below
				// 0. This fills entries prEndR-1 down to prStartR-1 and happens only when the
				// header spans more than one row.
				if (prField != null) {
					prStartR = prField.StartRow;
					prEndR = prField.EndRow;
					if (prStartR != prEndR) {
						newYY[prEndR - 1] = startY;
						for (int i = prEndR-1  ; i >= prStartR; i--) {
							int rowHeight = cp.getRowHeight(i);
							if (cp.isRowVisible(i) == false) {
								rowHeight = 0; // 此行不可见
							}
							startY -= rowHeight;
							if (startY < 0) {
								startY = 0;
							}
							newYY[i - 1] = startY;
						}
					}
				}
				// 页脚
				Field pfField = cp.PageFooter;
				// Footer rows start at y1 + h and add row heights, filling entries pfStartR
				// through pfEndR.
				startY = (int)(h + y1);
				if (pfField != null) {
					pfStartR = pfField.StartRow;
					pfEndR = pfField.EndRow;
					if (pfStartR != pfEndR) {
						for (int i = pfStartR + 1; i <= pfEndR; i++) {
							newYY[i - 1] = startY;
							int rowHeight = cp.getRowHeight(i);
							if (cp.isRowVisible(i) == false) {
								rowHeight = 0; // 此行不可见
							}
							startY += rowHeight;
						}
						newYY[pfEndR] = startY;
					}
				}
				// 数据集
				startY = (int)y1;
				newYY[prEndR] = startY;
				int size = rows;
				for (int i = 1; i < size; i++) {
					if ((i >= prStartR && i <= prEndR) || (i >= pfStartR && i <= pfEndR)) {
						continue;
					}
					int rowHeight = cp.getRowHeight(i);
					if (cp.isRowVisible(i) == false) {
						rowHeight = 0; // 此行不可见
					}
					startY += rowHeight;
					newYY[i] = startY;
				}

				// ///////////////////////////// 计算表格行高列宽 END
				for (int r = 1; r < rows; r++) {
					if (!cp.isRowVisible(r))
						continue;
					for (int c = 1; c < cols; c++) {
						if (!cp.isColVisible(c))
							continue;
						if (!cp.isCellVisible(r, c))
							continue;// 去掉合并光标的invisible该为true时。
                        // Each visible inner cell becomes its own PdfCell with rows as its
                        // rowCount, so deeper sub-reports recurse through drawCell.
                        PdfCell gc = new PdfCell(cs, r, c, cp, rows);
						gc.drawCell(g, newXX, newYY);
					}
				}
			} catch (Exception e) {
				// Failures are wrapped in ReportError, which the calling drawCell then absorbs in
				// its catch.
				throw new ReportError (e.Message, e);
			}
		}

		private void drawBorder(PdfTemplate g2, int x1, int y1, int w, int h) {
		}

		private int getHAlign() {
			// Unset alignment defaults to left horizontally and middle vertically.
			object o = cs.getPropertyValue(row, col, CellSet.CELL_ALIGN);
			if (o == null) {
				return CellPropertyDefine.CA_LEFT;
			} else
				return (int)o;
		}

		private int getVAlign() {
			object o = cs.getPropertyValue(row, col, CellSet.CELL_VALIGN);
			if (o == null) {
				return CellPropertyDefine.CVA_MIDDLE;
			} else
				return (int)o;
		}

        public iTextSharp.text.Font getFont()
        {       
            // Defaults are the fixed font name, size 12 and black. Bold, italic and underline are
            // OR-ed into one style, and the size is reduced by three, so 12 becomes 9.
            object o = cs.getPropertyValue(row, col, CellSet.CELL_FONT_NAME);
            string name = "宋体";
            if (o != null)
                {
                    name = o.ToString();
                }
            o = cs.getPropertyValue(row, col, CellSet.CELL_FONTSIZE);
            Int16 size = 12;
            if (o != null)
               {
                  size = Int16.Parse(o.ToString());
                }
            o = cs.getPropertyValue(row, col, CellSet.CELL_FONTCOLOR);
            int FontColor = System.Drawing.Color.Black.ToArgb();
            if (o != null)
               {
                  FontColor = int.Parse(o.ToString());
               }
            o = cs.getPropertyValue(row, col, CellSet.CELL_BOLD);
            int b = iTextSharp.text.Font.NORMAL;
            if (o != null && ((bool)o))
                {
                  b = iTextSharp.text.Font.BOLD;
                }
            o = cs.getPropertyValue(row, col, CellSet.CELL_ITALIC);
            int i = iTextSharp.text.Font.NORMAL;
            if (o != null && ((bool)o))
                {
                   i = iTextSharp.text.Font.ITALIC;
                }
          o = cs.getPropertyValue(row, col, CellSet.CELL_UNDERLINE);
          int u = iTextSharp.text.Font.NORMAL;
          if (o != null && ((bool)o))
              {
                  u = iTextSharp.text.Font.UNDERLINE;
              }
		  // The base font is loaded from a fixed Windows font collection path with Identity-H
		  // encoding, so that file must exist where this runs.
		  BaseFont bfChineseUnderline = BaseFont.CreateFont("C:\\WINDOWS\\Fonts\\SIMSUN.TTC,1",
                                                  BaseFont.IDENTITY_H, false);
          iTextSharp.text.Font fontx = new iTextSharp.text.Font(bfChineseUnderline, size - 3 , b | i | u, new iTextSharp.text.Color(FontColor));
          return fontx;
        }

		private iTextSharp.text.Color getFontColor() {
			object o = cs.getPropertyValue(row, col, CellSet.CELL_FONTCOLOR);
			if (o != null) {
                // The colour property's text is parsed as an integer, and black is used when it is
                // unset.
                return new iTextSharp.text.Color(int.Parse(o.ToString()));

			} else
				return iTextSharp.text.Color.BLACK;
		}

		private bool getUnderLine() {
			object o = cs.getPropertyValue(row, col, CellSet.CELL_UNDERLINE);
			if (o == null) {
				return false;
			} else {
				return (bool)o;
			}
		}

		private bool getWordWrap() {
			bool rtn = false;
			object o = cs.getPropertyValue(row, col, CellSet.CELL_TEXTWRAP);
			if (o != null && (bool)o) {
				rtn = true;
			}
			return rtn;
		}

		private int getIndent() {
			int rtn = 0;
			// Indent defaults to 0, and a set value is parsed from its text.
			object o = cs.getPropertyValue(row, col, CellSet.CELL_INDENT);
			if (o != null) {
				rtn = int.Parse(o.ToString());
			}
			return rtn;

		}
    }

}
