/*
 * Renders a calculated cell set to a PDF in memory with iTextSharp. The constructor derives page
 * size, margins and column count from the cell set, builds a PageBuilder and stores one cell set
 * per page. createPDF, also reached through PutOut, opens a Document over a MemoryStream, applies
 * encryption and writes each page as one iTextSharp Table through createAPage. RowAjustspanCount
 * and RowAjustspan shorten row spans so that merged cells do not reach past rows that are emitted.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Web;
namespace com.fenterel.report.view
{
	public class PDFReport1
	{
        /// <summary>
        /// Page size in points, built in the constructor and used by createPDF as the Document's
        /// page rectangle.
        /// </summary>
        iTextSharp.text.Rectangle rect;
        /// <summary>
        /// The builder's PageCount bounds both the filling loop in initPages and the page loop in
        /// createPDF, so those two counts must agree.
        /// </summary>
        com.fenterel.report.pager.PageBuilder pb;
        String password;
        System.DateTime beforeTime;
        System.DateTime afterTime;
        com.fenterel.report.cellset.CellSet cellSet;

        /// <summary>
        /// Set only after the PageBuilder succeeds; createAPage divides the cell set width by
        /// pageWidth to get the table's width percentage.
        /// </summary>
        int pageWidth, pageHeight;
        /// <summary>
        /// Margins in points, defaulting to 25 and replaced by cell set properties in the
        /// constructor.
        /// </summary>
        float leftMargin, rightMargin, topMargin, bottomMargin;

        int pageWidth1, pageHeight1;


        public PDFReport1(com.fenterel.report.cellset.CellSet cs)
            : this(cs, 0, 0, 0)
        {
        }

        public PDFReport1(com.fenterel.report.cellset.CellSet cs, int pageWidth, int pageHeight)
            : this(cs, pageWidth, pageHeight, 0)
        {
        }

        /// <summary>
        /// Per-page cell sets: index i holds page i+1 of the builder, filled once by initPages at
        /// the end of construction.
        /// </summary>
        ArrayList pages = new ArrayList();

        /// <summary>
        /// A zero pageWidth, pageHeight or columns means the value is taken from the CellSetParser
        /// instead.
        /// </summary>
        public PDFReport1(com.fenterel.report.cellset.CellSet cs, int pageWidth, int pageHeight, int columns)
        {
            com.fenterel.report.cellset.CellSetParser p = new com.fenterel.report.cellset.CellSetParser(cs);

            cellSet = cs;
            if (columns == 0)
            {
                columns = p.Columns;
            }

            PaperSize ps = p.PapeSize;
            if (pageWidth == 0)
            {
                // PaperSize dimensions are in hundredths of an inch; multiplying by 72 and
                // dividing by 100 gives points with integer division, so a width of 827 becomes
                // 595.
                pageWidth = ps.Width * 72 / 100;
            }
            if (pageHeight == 0)
            {
                pageHeight = ps.Height * 72 / 100;
            }
            rect = new iTextSharp.text.Rectangle(pageWidth, pageHeight);

            Object o = null;
            leftMargin = 25;
            rightMargin = 25;
            topMargin = 25;
            bottomMargin = 25;
            // Each margin property read from cell (0,0), when present, is treated as millimetres
            // and converted to points: 10 becomes 10 * 72 / 25.4, about 28.35; a value that is not
            // numeric makes Convert.ToSingle throw.
            o = cs.getPropertyValue(0, 0, 1205);
            if (o != null)
            {
                leftMargin = Convert.ToSingle(o) * 72 / 25.4f;
            }
            o = cs.getPropertyValue(0, 0, 1206);
            if (o != null)
            {
                rightMargin = Convert.ToSingle(o) * 72 / 25.4f;
            }
            o = cs.getPropertyValue(0, 0, 1207);
            if (o != null)
            {
                topMargin = Convert.ToSingle(o) * 72 / 25.4f;
            }
            o = cs.getPropertyValue(0, 0, 1208);
            if (o != null)
            {
                bottomMargin = Convert.ToSingle(o) * 72 / 25.4f;
            }
            try
            {
                pb = new com.fenterel.report.pager.PageBuilder(cs, pageWidth, pageHeight, columns, true);
            }
            catch (Exception e)
            {
                // Any failure building the pages is rethrown as ReportError with the original kept
                // as inner exception.
                throw new com.fenterel.bases.util.ReportError(e.Message, e);
            }
            this.pageWidth = pageWidth;
            this.pageHeight = pageHeight;


            // Must run last, because it reads pages from pb.
            initPages();
        }


        public System.IO.MemoryStream createPDF()
        {
            // Top and bottom margins are passed at half their computed size; left and right are
            // passed unchanged.
            iTextSharp.text.Document document = new iTextSharp.text.Document(rect, leftMargin, rightMargin, topMargin * 0.5f, bottomMargin * 0.5f);
            MemoryStream stream = new MemoryStream();

            try
            {
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                // Keeps the MemoryStream open when document.Close in the finally block finishes
                // the writer, so the returned stream can still be read.
                writer.CloseStream = false;

                // The property is a text of named fields read by GetField; user and owner
                // passwords go through PwdUtils.decrypt, and the permission field must parse as an
                // integer or the FormatException is wrapped as ReportError.
                String pwd = (String)cellSet.getPropertyValue(0, 0, 1110);
                if (com.fenterel.bases.tool.Tools.isValidString(pwd))
                {
                    com.fenterel.bases.tool.Segment segment = new com.fenterel.bases.tool.Segment(pwd);
                    String user = com.fenterel.bases.util.PwdUtils.decrypt(GetField(pwd, "PDF_PASSWORD_USER").Trim());
                    String owner = com.fenterel.bases.util.PwdUtils.decrypt(GetField(pwd, "PDF_PASSWORD_OWNER"));
                    String permission = GetField(pwd, "PDF_PERMISSION");

                    writer.SetEncryption(true, user, owner, Int32.Parse(permission));
                }
                else
                {
                    // Without a valid password string the writer is still encrypted, with empty
                    // user and owner passwords and permission value 0.
                    writer.SetEncryption(true, "", "", 0);
                }

                // Encryption has to be configured on the writer before the document is opened,
                // which is why this call follows the branch above.
                document.Open();

                com.fenterel.report.cellset.CellSet tmp = (com.fenterel.report.cellset.CellSet)pages[0];
                Hashtable formats = new Hashtable();
                ArrayList fonts = new ArrayList();
                ArrayList styles = new ArrayList();

                com.fenterel.report.cellset.CellSetParser p = new com.fenterel.report.cellset.CellSetParser(tmp);
                int pagerStyle = p.PagerStyle;

                // Each page starts with NewPage and is written from pages[i], so pages must hold
                // at least PageCount entries.
                for (int i = 0; i < pb.PageCount; i++)
                {
                    document.NewPage();
                    com.fenterel.report.cellset.CellSet temp1 = (com.fenterel.report.cellset.CellSet)(pages[i]);
                    createAPage(document, writer, temp1, fonts, styles, 0, 0, formats);


                }

            }
            catch (com.fenterel.bases.util.ReportError e)
            {
                // ReportError passes through unchanged while any other exception from the try
                // block is wrapped, so callers catch a single exception type.
                throw e;
            }
            catch (Exception e)
            {
                throw new com.fenterel.bases.util.ReportError(e.Message, e);
            }
            finally
            {
                // Closing only an opened document avoids a second error when the failure happened
                // before Open.
                if (document.IsOpen())
                {
                    document.Close();
                }

            }
            return stream;
        }

        private void initPages()
        {

            try
            {
                // Builder pages are numbered from 1 and stored from 0; an exception ends the loop
                // with no report, keeping the pages already added.
                for (int i = 0; i < pb.PageCount; ++i)
                {
                    pages.Add(pb.getPage(i + 1));

                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Writes one page as a single table. Only rows between the page header and footer fields
        /// are emitted, and row and column indexes start at 1 and stop one short of RowCount and
        /// ColCount.
        /// </summary>
        private int[] createAPage(iTextSharp.text.Document document, iTextSharp.text.pdf.PdfWriter writer, com.fenterel.report.cellset.CellSet cellset, ArrayList fonts, ArrayList styles, short firstRow, short firstCol, Hashtable formats)
        {
            PDFCell1 cell = null;

            com.fenterel.report.cellset.CellSetParser p = new com.fenterel.report.cellset.CellSetParser(cellset);
            int rowCount = p.RowCount;
            int colCount = p.ColCount;


            int startrow = 1;
            int endrow = rowCount - 1;
            com.fenterel.report.cellset.Field pageHeader = p.PageHeader;
            com.fenterel.report.cellset.Field pageFooter = p.PageFooter;
            if (pageHeader != null)
            {
                // A header ending at row 2 makes the body start at row 3; a footer starting at row
                // 20 makes it end at row 19.
                startrow = pageHeader.EndRow + 1;
            }
            if (pageFooter != null)
            {
                endrow = pageFooter.StartRow - 1;
            }

            bool xspans = false;
            bool yspans = false;
            int j;
            float pageW1 = p.CellSetWidth;
            // Each visible column gets its width as a percentage of the whole cell set width: 100
            // out of 400 gives 25; a hidden column keeps 0, since the array starts zeroed.
            float[] widths = new float[colCount - 1];
            for (int i = 1; i < colCount; i++)
            {
                float w1 = p.getColWidth(i);

                w1 = (Convert.ToSingle(w1 / pageW1) * 100);
                if (!p.isColVisible(i))
                {
                    continue;
                }
                j = i - 1;
                widths[j] = w1;

            }

            iTextSharp.text.Table t = new iTextSharp.text.Table(colCount - 1);
            t.Border = iTextSharp.text.Rectangle.NO_BORDER;
            t.Widths = widths;
            // Table width is a percentage of the page width in points, e.g. a cell set 400 wide on
            // a 595-point page gives about 67.2.
            t.Width = (pageW1 / pageWidth) * 100;
            t.Alignment = iTextSharp.text.Element.ALIGN_LEFT;
            t.Cellpadding = 1;
            // Computed once per page, then used by RowAjustspan for every merged first cell.
            int ajustspancount = RowAjustspanCount(cellset, rowCount, colCount);

            short m0 = firstRow; //当前单元格在原格中的行号
            float manImage = 1.4f;
            for (int row = startrow; row <= endrow; row++)
            {
                if (!p.isRowVisible(row))
                    continue;


                for (int col = 1; col < colCount; col++)
                {
                    iTextSharp.text.Cell iTextCell = new iTextSharp.text.Cell();

                    cell = new PDFCell1(cellset, row, col, rowCount, colCount);

                    if (cell.isVisible())
                    {


                        // Property 4101 must be present and parse as an integer; it is compared
                        // with CDT_TEXT, while property 4414 above 1 sets the colspan flag, which
                        // sends text cells to the other branch and selects property 4105 instead
                        // of 4102.
                        Object oo = p.getPropertyValue(row, col, 4101);
                        int exp = Int32.Parse(oo.ToString());
                        Object cellStyle = p.getPropertyValue(row, col, 4414);
                        bool colspan = (cellStyle == null || ((int)cellStyle <= 1)) ? false : true;
                        if (exp == com.fenterel.report.cellset.CellPropertyDefine.CDT_TEXT && colspan == false)
                        {

                            if (p.isColVisible(col))
                            {
                                // The bytes from TextByts are read as an image and scaled to 1/1.4
                                // of its pixel size, so 140 by 70 becomes 100 by 50.
                                byte[] strbyts = cell.TextByts();

                                System.Drawing.Image rimg = null;
                                if (rimg == null)
                                {
                                    //读原对象	
                                    MemoryStream p1 = new MemoryStream(strbyts);

                                    rimg = System.Drawing.Image.FromStream(p1);
                                }

                                iTextSharp.text.Image image1 = iTextSharp.text.Image.GetInstance(strbyts);
                                float imiageWeight = float.Parse((Convert.ToDouble(rimg.Width) / manImage).ToString());
                                float imageHeight = float.Parse((Convert.ToDouble(rimg.Height) / manImage).ToString());
                                image1.ScaleAbsolute(imiageWeight, imageHeight);

                                iTextCell = new iTextSharp.text.Cell(image1);
                            }
                        }
                        else
                        {
                            if (colspan)
                            {
                                oo = p.getPropertyValue(row, col, 4105);
                            }
                            else
                            {
                                oo = p.getPropertyValue(row, col, 4102);
                            }

                            if (oo != null && oo is byte[])
                            {
                                byte[] imagebs = (byte[])oo;

                                int colSpan = (short)(col + p.getColSpan(row, col, yspans) - 2);
                                int rowSpan = row + p.getRowSpan(row, col, xspans) - 2;

                                int sc = (int)p.getPropertyValue(row, col, 4109);
                                System.Drawing.Image rimg = null;
                                // The picture is placed only when property 4109 equals CAS_FIXED;
                                // otherwise iTextCell stays the empty cell made at the start of
                                // the column loop.
                                if (sc == com.fenterel.report.cellset.CellPropertyDefine.CAS_FIXED)
                                {
                                    int width = p.getMergedWidth(row, col, yspans);
                                    int height = p.getMergedHeight(row, col, xspans);

                                    if (rimg == null)
                                    {
                                        //读原对象	
                                        MemoryStream p1 = new MemoryStream(imagebs);

                                        rimg = System.Drawing.Image.FromStream(p1);
                                    }

                                    Object tempS;
                                    tempS = cellset.getPropertyValue(row, col, 4414);
                                    float imiageWeight = float.Parse((Convert.ToDouble(rimg.Width) / manImage).ToString());
                                    float imageHeight = float.Parse((Convert.ToDouble(rimg.Height) / manImage).ToString());
                                    // With property 4414 above 1 the width keeps the full pixel
                                    // width while the height is still divided by 1.4.
                                    if (tempS != null && (int)tempS > 1) //有colsp的情况
                                    {
                                        imiageWeight = (rimg.Width);
                                    }
                                    iTextSharp.text.Image image1 = iTextSharp.text.Image.GetInstance(imagebs);
                                    image1.ScaleAbsolute(imiageWeight, imageHeight);
                                    iTextCell = new iTextSharp.text.Cell(image1);
                                }
                            }
                        }

                        if (p.isMerged(row, col))
                        {
                            // Cells covered by a merge are skipped entirely, because the first
                            // cell's Rowspan and Colspan already take their place in the table.
                            if (!p.isMergedFirstCell(row, col))
                            {
                                continue;
                            }

                            int colspan1 = p.getColSpan(row, col, true);
                            int rowspan = p.getRowSpan(row, col, true);
                            // The row span is cut by the rows it would reach past the last counted
                            // row, as traced in RowAjustspan.
                            iTextCell.Rowspan = rowspan - RowAjustspan(rowCount, row, col, rowspan, ajustspancount);
                            iTextCell.Colspan = colspan1;
                        }

                        cell.GetStyle(iTextCell);
                        t.AddCell(iTextCell);

                    }


                }

                // m0 starts at firstRow, 0 from createPDF, and grows by one per row that is not
                // hidden; the row loop stops early only when it equals -1.
                if (m0 == -1)
                {
                    break;
                }
                m0++;

            }
            // Each call adds exactly one table to the document.
            document.Add(t);

            int[] tx = new int[2];

            return tx;
        }

        /// <summary>
        /// Counts trailing rows made only of the lower parts of vertical merges. It returns 0
        /// unless every cell of the last row is such a part, then climbs upward until a row holds a
        /// single-row cell or a merge's first cell. If merges covering rows 5 to 8 span every
        /// column and rowCount is 9, rows 8, 7 and 6 are counted and the result is 3.
        /// </summary>
        public int RowAjustspanCount(com.fenterel.report.cellset.CellSet cellset, int rowCount, int colCount)
        {
            int tempspan = 1;
            com.fenterel.report.cellset.CellSetParser p = new com.fenterel.report.cellset.CellSetParser(cellset);
            for (int i = 1; i < colCount; i++)
            {
                // Any last-row cell that is not merged, is merged in a single row, or begins its
                // merge ends the count at 0.
                if (p.isMerged(rowCount - 1, i))
                {
                    if (p.getRowSpan(rowCount - 1, i, false) > 1)
                    {
                        if (p.isMergedFirstCell(rowCount - 1, i))
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }

            }

            // tempspan starts at 1 for the last row and grows once per further row above it that
            // qualifies.
            for (int i = rowCount - 2; i > 0; i--)
            {
                bool m = false;
                for (int j = colCount - 1; j > 0; j--)
                {
                    if (p.getRowSpan(i, j, false) <= 1 || p.isMergedFirstCell(i, j))
                    {
                        m = true;
                        break;
                    }
                }
                if (m)
                {
                    break;
                }
                tempspan++;
            }


            return tempspan;
        }

        /// <summary>
        /// Returns how many rows of a span fall past rowCount - 1 - RowAjustspanCount, never below
        /// 0. With rowCount 9 and a count of 3, a cell at row 5 spanning 4 rows reaches row 8,
        /// which is 3 rows too far, leaving a span of 1.
        /// </summary>
        public int RowAjustspan(int rowCount, int row, int col, int rowSpan, int RowAjustspanCount)
        {
            int span = 0;
            int resultrow = rowCount - 1 - RowAjustspanCount;

            int forCount = row + rowSpan - 1;
            span = forCount - resultrow;
            if (span < 0)
            {
                span = 0;
            }
            return span;
        }
        /// <summary>
        /// Counts entries in a semicolon-separated list of column numbers that lie in col to col +
        /// colSpanCount - 1: for "2;5;;9", col 4 and span 3, only 5 falls in 4 to 6, giving 1; an
        /// empty list gives 0 and empty entries are skipped.
        /// </summary>
        public int ColAjust(int col, int colSpanCount, String Colspans)
        {

            if (Colspans == String.Empty)
            {
                return 0;
            }

            String[] ss = Colspans.Split(new char[] { ';' });
            int tempWidth = 0;
            int colAjust = (col + colSpanCount - 1);
            for (int j = 0; j < ss.Length; j++)
            {
                if (ss[j] == String.Empty)
                {
                    continue;
                }
                int temp = Int32.Parse(ss[j]);
                if (temp >= col && temp <= colAjust)
                {
                    tempWidth++;
                }
            }

            return tempWidth;

        }


        /// <summary>
        /// Builds a one-page PDF at the Document's default size, holding only the current date and
        /// time as a paragraph, and leaves the stream open for the caller.
        /// </summary>
        public System.IO.MemoryStream loadDocument()
        {
            MemoryStream stream = new MemoryStream();

            iTextSharp.text.Document document = new iTextSharp.text.Document();

            iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
            writer.CloseStream = false;

            document.Open();

            document.Add(new iTextSharp.text.Paragraph(DateTime.Now.ToString()));

            document.Close();
            return stream;
        }

        /// <summary>
        /// Alias for createPDF, returning the same stream.
        /// </summary>
        public MemoryStream PutOut()
        {
            MemoryStream stream = createPDF();
            return stream;
        }


        /// <summary>
        /// Returns the text after a named key, matched without regard to case, or null when the key
        /// is absent.
        /// </summary>
        private String GetField(String pwd, String excel_pwd)
        {
            int a = pwd.ToLower().IndexOf(excel_pwd.ToLower());
            if (a == -1)
                return null;
            else
            {
                // Skips the key and the two characters that follow it: for "k=(7);" and key "k",
                // reading starts at "7);".
                int b = a + excel_pwd.Length + 1 + 1;
                String subString = pwd.Substring(b);
                // The result stops one character before the next semicolon, giving "7" above; with
                // no semicolon, the text's last character is dropped instead.
                int c = subString.IndexOf(";") - 1;
                if (c > -2)
                {
                    return subString.Substring(0, c);
                }
                else
                {
                    c = subString.Length - 1;
                    return subString.Substring(0, c);
                }
            }
        }

        /// <summary>
        /// Returns the largest number of rows that are not hidden between the page header and
        /// footer across the given cell sets, skipping null entries; an empty array gives 0.
        /// </summary>
        private short lookupMaxRows(com.fenterel.report.cellset.CellSet[] css)
        {
            short result = 0;

            for (int i = 0; i < css.Length; i++)
            {
                if (css[i] == null)
                    continue;
                com.fenterel.report.cellset.CellSetParser p = new com.fenterel.report.cellset.CellSetParser(css[i]);
                int startrow = 1;
                int endrow = p.RowCount - 1;
                com.fenterel.report.cellset.Field pageHeader = p.PageHeader;
                com.fenterel.report.cellset.Field pageFooter = p.PageFooter;
                if (pageHeader != null)
                {
                    startrow = pageHeader.EndRow + 1;
                }
                if (pageFooter != null)
                {
                    endrow = pageFooter.StartRow - 1;
                }

                short rows = 0;

                for (int row = startrow; row <= endrow; row++)
                {
                    if (p.isRowVisible(row))
                    {

                        rows++;
                    }
                }

                if (rows > result)
                {
                    result = rows;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the largest count of columns that are not hidden across the given cell sets,
        /// starting at column 1 and skipping null entries.
        /// </summary>
        private short lookupMaxCols(com.fenterel.report.cellset.CellSet[] css)
        {
            short result = 0;

            for (int i = 0; i < css.Length; i++)
            {
                if (css[i] == null)
                    continue;
                com.fenterel.report.cellset.CellSetParser p = new com.fenterel.report.cellset.CellSetParser(css[i]);
                short cols = 0;
                for (int col = 1; col < p.ColCount; col++)
                {

                    if (p.isColVisible(col))
                    {
                        cols++;
                    }

                }
                if (cols > result)
                    result = cols;
            }
            return result;
        }
    }
}
