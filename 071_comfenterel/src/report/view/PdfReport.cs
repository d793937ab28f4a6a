/*
 * Renders a report cell set to an encrypted PDF held in a MemoryStream using iTextSharp. The
 * constructor takes the column count, paper size and margins from CellSetParser, with zero
 * arguments meaning "use the parser's value". It then builds a PageBuilder that paginates the
 * cells into the area inside the margins. PutOut opens a Document of the scaled page size, applies
 * encryption from a cell-set property, and for each page calls outputPage. outputPage draws that
 * page's cells into a template through drawReport. drawReport turns column widths and row heights
 * into cumulative line positions, then lets PdfCell draw each visible cell.
 */
using System;
namespace com.fenterel.report.view
{
	public class PdfReport
	{
		private iTextSharp.text.Rectangle rect;
		private iTextSharp.text.pdf.IntHashtable firstProps;
		private com.fenterel.report.pager.PageBuilder pb;
		private int pageWidth;
		private int pageHeight;
		
		private int leftMargin;
		private int rightMargin;
		private int topMargin;
		private int bottomMargin;
		
		private com.fenterel.report.cellset.CellSet cellSet;
		
		public PdfReport(com.fenterel.report.cellset.CellSet cs):this(cs, 0, 0, 0)
		{
		}
		
		public PdfReport(com.fenterel.report.cellset.CellSet cs, int pageWidth, int pageHeight):this(cs, pageWidth, pageHeight, 0)
		{
		}
		
		private float rate = 0.7f; //JDK得到打印尺寸偏大，更正以保证打印值的正确性
		
		public PdfReport(com.fenterel.report.cellset.CellSet cs, int pageWidth, int pageHeight, int columns)
		{
			com.fenterel.report.cellset.CellSetParser parser = new com.fenterel.report.cellset.CellSetParser(cs);
			this.cellSet = cs;
			if (columns == 0)
				columns = parser.Columns;
			
			System.Drawing.Printing.PageSettings ps = parser.PageFormat;
			if (pageWidth == 0)
				pageWidth = ps.PaperSize.Width;
			if (pageHeight == 0)
				pageHeight = ps.PaperSize.Height;
			
			// The iText page is pageWidth and pageHeight times rate. The margins and the
			// PageBuilder area stay unscaled.
			rect = new iTextSharp.text.Rectangle(pageWidth * rate, pageHeight * rate);
			
			Exception exc;
			// Each margin is read separately; if reading it throws, that margin falls back to 5.
			try
			{
				this.leftMargin = ps.Margins.Left;
			}
			catch (Exception e)
			{
				exc = e;
				leftMargin = 5;
			}
			try
			{
				this.rightMargin = ps.Margins.Right;
			}
			catch (Exception e)
			{
				exc = e;
				rightMargin = 5;
			}
			try
			{
				this.topMargin = ps.Margins.Top;
			}
			catch (Exception e)
			{
				exc = e;
				topMargin = 5;
			}
			try
			{
				this.bottomMargin = ps.Margins.Bottom;
			}
			catch (Exception e)
			{
				exc = e;
				bottomMargin = 5;
			}
			try
			{
				// Pages are laid out in the area left after subtracting the margins. Any failure
				// is rethrown as ReportError.
				pb = new com.fenterel.report.pager.PageBuilder(cs, pageWidth - leftMargin - rightMargin, pageHeight - topMargin - bottomMargin, columns, false);
			}
			catch (Exception e)
			{
				exc = e;
				throw new com.fenterel.bases.util.ReportError(exc.Message, exc);
			}
			this.pageWidth = pageWidth;
			this.pageHeight = pageHeight;
		}
		
		public System.IO.MemoryStream PutOut()
		{
			// 构造一个iText document
			iTextSharp.text.Document document = new iTextSharp.text.Document(rect, 0, 0, 0, 0);
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			try
			{
				
				iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, ms);
				// With CloseStream false, closing the document leaves ms open for the caller who
				// receives it.
				writer.CloseStream = false;
				
				//在此添加文档加密处理
				System.String pdfPassword = (System.String) (cellSet.getPropertyValue(0, 0, (short) 1110));
				com.fenterel.bases.tool.Segment others;
				System.String userPassword;
				System.String ownerPassword;
				System.String permission;
				if (com.fenterel.bases.tool.Tools.isValidString(pdfPassword))
				{
					others = new com.fenterel.bases.tool.Segment(pdfPassword);
					userPassword = GetField(pdfPassword, "PDF_PASSWORD_USER").Trim();
					userPassword = com.fenterel.bases.util.PwdUtils.decrypt(userPassword);
					ownerPassword = GetField(pdfPassword, "PDF_PASSWORD_OWNER");
					ownerPassword = com.fenterel.bases.util.PwdUtils.decrypt(ownerPassword);
					permission = GetField(pdfPassword, "PDF_PERMISSION");
					// If the permission text is not an integer, Int32.Parse throws; the general
					// catch below wraps that as ReportError.
					writer.SetEncryption(true, userPassword, ownerPassword, (System.Int32.Parse(permission)));
				}
				else
				{
					// With no settings, the PDF is still encrypted, with empty passwords and
					// permission 0.
					writer.SetEncryption(true, "", "", 0); //默认禁止更改
				}
				
				document.Open();
				iTextSharp.text.pdf.PdfContentByte cb = writer.DirectContent;
				
				// PageBuilder pages are numbered from 1 to PageCount.
				for (int i = 1; i <= pb.PageCount; i++)
				{
					document.NewPage(); // 解决第一页空白的问题
					outputPage(i, cb);
				}
			}
			catch (com.fenterel.bases.util.ReportError e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new com.fenterel.bases.util.ReportError(e.Message, e);
			}
			finally
			{
				// The document is closed in every case, including after an exception, but only if
				// Open was reached.
				if (document.IsOpen())
					document.Close();
			}
			return ms;
		}
		
		private void  outputPage(int page, iTextSharp.text.pdf.PdfContentByte pcb)
		{
			// Each page's template has the same scaled size as the page and is placed at the
			// origin.
			iTextSharp.text.pdf.PdfTemplate tp = pcb.CreateTemplate(pageWidth * rate, pageHeight * rate);
			drawReport(tp, pb.getPage(page), leftMargin, topMargin, rightMargin, bottomMargin, pageHeight);
			pcb.AddTemplate(tp, 0, 0);
		}
		
		private void  drawReport(iTextSharp.text.pdf.PdfTemplate g2, com.fenterel.report.cellset.CellSet cs, int leftMargin, int topMargin, int rightMargin, int bottomMargin, int pageHeight)
		{
			int g = 0;
			
			com.fenterel.report.cellset.CellSetParser parser = new com.fenterel.report.cellset.CellSetParser(cs);
			
			try
			{
				int nCols = parser.ColCount;
				int nRows = parser.RowCount;
				
				// 计算每列列线位置
				int[] nColWidth = new int[nCols];
				// nColWidth[g] is the right-edge x of column g, built up from leftMargin, and
				// hidden columns add 0. Example: leftMargin 20 and widths 50 and 30 give [20, 70,
				// 100].
				int colWidth = leftMargin;
				nColWidth[0] = colWidth;
				for (g = 1; g < nCols; g++)
				{
					int width = parser.getColWidth(g);
					if (!parser.isColVisible(g))
						width = 0;
					colWidth += width;
					nColWidth[g] = colWidth;
				}
				nColWidth[nCols - 1] = colWidth;
				
				// 计算每行行线位置
				int[] nRowHeigth = new int[nRows];
				int rowHeight = topMargin;
				
				int headerStart = 0;
				int headerEnd = 0;
				int footerStart = 0;
				int footerEnd = 0;
				
				com.fenterel.report.cellset.Field header = parser.PageHeader;
				if (header != null)
				{
					headerStart = header.StartRow;
					headerEnd = header.EndRow;
					if ((headerStart != headerEnd))
					{
						// Header rows are stacked upward so that the last one ends at topMargin,
						// clamped at 0. Example: topMargin 40 and header rows 1 and 2 of height 15
						// give row 1 from 10 to 25 and row 2 from 25 to 40.
						nRowHeigth[headerEnd - 1] = rowHeight;
						for (g = headerEnd - 1; g >= headerStart; g--)
						{
							int height = parser.getRowHeight(g);
							if (!parser.isRowVisible(g))
								height = 0;
							rowHeight -= height;
							if (rowHeight < 0)
								rowHeight = 0;
							nRowHeigth[g - 1] = rowHeight;
						}
					}
				}
				com.fenterel.report.cellset.Field footer = parser.PageFooter;
				// Footer rows are stacked downward from pageHeight - bottomMargin.
				rowHeight = pageHeight - bottomMargin;
				if (footer != null)
				{
					footerStart = footer.StartRow;
					footerEnd = footer.EndRow;
					if ((footerStart != footerEnd))
					{
						for (g = footerStart + 1; g <= footerEnd; g++)
						{
							nRowHeigth[g - 1] = rowHeight;
							int height = parser.getRowHeight(g);
							if (!parser.isRowVisible(g))
								height = 0;
							rowHeight += height;
						}
						nRowHeigth[footerEnd] = rowHeight;
					}
				}
				
				// Body rows outside the header and footer ranges accumulate from topMargin. With
				// no header or footer, all ranges are 0 and only row 0 is skipped.
				rowHeight = topMargin;
				nRowHeigth[headerEnd] = rowHeight;
				for (g = 1; g < nRows; g++)
				{
					if ((g >= headerStart && g <= headerEnd) || (g >= footerStart && g <= footerEnd))
						continue;
					int height = parser.getRowHeight(g);
					if (!parser.isRowVisible(g))
						height = 0;
					rowHeight += height;
					nRowHeigth[g] = rowHeight;
				}
				
				// Row 0, column 0, hidden rows and hidden columns are never drawn.
				for (g = 1; g < nRows; g++)
				{
					if (!parser.isRowVisible(g))
						continue;
					for (int c = 1; c < nCols; c++)
					{
						if (!parser.isColVisible(c))
							continue;
						PdfCell cell = new PdfCell(cs, g, c, parser, nRows);
						cell.drawCell(g2, nColWidth, nRowHeigth);
					}
				}
			}
			catch (Exception e)
			{
				throw new com.fenterel.bases.util.ReportError(e.Message, e);
			}
		}
		
		
		/// <summary>
		/// Finds the key case-insensitively and skips it plus the two characters after it. It then
		/// returns the text up to one character before the next ';', or without the last character
		/// if there is no ';'. Example: in KEY="abc"; the result is abc. Returns null when the key
		/// is absent.
		/// </summary>
		private System.String GetField(System.String pwd, System.String excel_pwd)
		{
			int index = pwd.ToLower().IndexOf(excel_pwd.ToLower());
			if (index == - 1)
			{
				return null;
			}
			int temp = index + excel_pwd.Length + 1 + 1;
			System.String temp2 = pwd.Substring(temp);
			int pwdLen = temp2.IndexOf(';') - 1;
			if (pwdLen > - 2)
			{
				return temp2.Substring(0, (pwdLen) - (0));
			}
			else
			{
				pwdLen = temp2.Length - 1;
				return temp2.Substring(0, (pwdLen) - (0));
			}
		}
	}
}
