/*
 * Base for report pagers. The constructor preprocesses the source cell set in place. It loads
 * watermark and picture files as bytes, pages subreports, copies cell flags onto row and column
 * headers, and grows rows and columns so that wrapped text, images, subreports and extending text
 * fit. A second pass then renders cells marked with property 4414 as images and shrinks fonts for
 * shrink-mode text. Subclasses implement createPages to fill either pages, holding CellSet
 * objects, or cachedPages, holding keys into CachedReportPool, depending on needCache. getPage
 * reads from that same list and fills page-number placeholders in the header, title, footer and
 * page-footer bands.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using com.fenterel.report;
using com.fenterel.report.cellset;

namespace com.fenterel.report.pager
{
	/// <summary>
	/// Subclasses must set needCache consistently with the list that createPages fills, because
	/// PageCount and getPage both branch on it.
	/// </summary>
	internal abstract class Pager
	{
		protected internal CellSet inCellSet;
		protected internal CellSetParser parser;
		protected internal CellSetOperator operator_Renamed;

		/// <summary>
		/// Counts whichever list matches needCache; the other list stays empty.
		/// </summary>
		protected internal virtual int PageCount
		{
			get
			{
				if (needCache)
					return cachedPages.Count;
				else
					return pages.Count;
			}
			
		}

		/// <summary>
		/// Only stores the value; any use of columns is left to subclasses.
		/// </summary>
		protected internal virtual int Columns
		{
			set
			{
				columns = value;
			}
			
		}

		/// <summary>
		/// Expected to fill pages or cachedPages; the constructor does not call it.
		/// </summary>
		internal abstract void  createPages();
		
		/// <param name="cellset">子表原式报表</param>
		/// <param name="pageWidth">子表所占空间宽度</param>
		/// <param name="pageHeight">子表所占空间高度</param>
		public Pager(CellSet cellset, int pageWidth, int pageHeight):this(cellset, pageWidth, pageHeight, true)
		{
		}

		protected internal int pageWidth = 0;
		protected internal int pageHeight = 0;
		protected internal int columns = 1;
		/// <summary>
		/// Holds CellSet objects indexed from zero; used when needCache is false.
		/// </summary>
		protected internal System.Collections.ArrayList pages;
		/// <summary>
		/// Holds String keys that getPage resolves through CachedReportPool; used when needCache is
		/// true.
		/// </summary>
		protected internal ArrayList cachedPages;
		/// <summary>
		/// Records page indexes, stored as strings, whose placeholders have already been replaced
		/// in non-cached mode, so each page is rewritten only once.
		/// </summary>
		private ArrayList pageGetted = new ArrayList();
		public bool isInEditor = false;
		public bool needCache = false;

		/// <summary>
		/// Every adjustment below writes straight into cellset. The parser and operator read the
		/// same, already modified, object, so later checks see earlier changes.
		/// </summary>
		public Pager(CellSet cellset, int pageWidth, int pageHeight, bool processLeanLine)
		{
			this.pageHeight = pageHeight;
			this.pageWidth = pageWidth;
			inCellSet = cellset;
			parser = new CellSetParser(cellset);
			operator_Renamed = new CellSetOperator(cellset);
			pages = new ArrayList();
			cachedPages = new ArrayList();
			
			bool hasShrink = false;
			bool needLeanLine = false;
			//页面水印设置
			System.Object waterMark = cellset.getPropertyValue(0, 0, 1221);
			// A non-blank string watermark is treated as a file path and replaced by the file's
			// bytes. If the read fails, the path string is left as it is.
			if (waterMark != null && waterMark is System.String && waterMark.ToString().Trim().Length > 0)
			{
				try
				{
					Stream fis = new FileStream(waterMark.ToString().Trim(), FileMode.Open, FileAccess.Read);
					cellset.setPropertyValue(0, 0, 1221, com.fenterel.bases.util.PagerUtils.getStreamBytes(fis));
					fis.Close();
				}
				catch (System.Exception e)
				{
				}
			}
			// Index 0 of rows and columns holds row- and column-level properties: row heights are
			// written at column 0 and column widths at row 0. Cell loops therefore start at 1.
			int rows = cellset.Row;
			int cols = cellset.Column;
			//调整单元格
			for (int i = 1; i < rows; i++)
			{
				for (int j = 1; j < cols; j++)
				{
					//去掉已合并，非真格
					if (parser.isMerged(i, j))
					{
						// Only the first cell of a merged range is processed; the other cells of
						// the range are skipped.
						if (!parser.isMergedFirstCell(i, j))
						{
							continue;
						}
					}
					
					//子表分页
					System.Object subreport = cellset.getPropertyValue(i, j, 4102);
					if (subreport != null && subreport is CellSet)
					{
						CellSet subcs = (CellSet) subreport;
						try
						{
							// An effectively unlimited page size makes page 1 hold the whole
							// subreport. If paging fails, the error is logged and the unpaged
							// subreport is written back.
							PageBuilder pb = new PageBuilder(subcs, 999999999, 999999999);
							subcs = pb.getPage(1);
						}
						catch (System.Exception e)
						{
							com.fenterel.bases.util.Logger.info("子报表在分页处理时遇到了问题：", e);
						}
						cellset.setPropertyValue(i, j, 4102, subcs);
					}
					
					//省略打印
					System.Object r1 = cellset.getPropertyValue(i, j, 4111);
					// When 4111 is set on a cell, 4106 is cleared on that row's header (column 0).
					// When 4112 is set, it is cleared on the column header (row 0).
					if (r1 != null && (((System.Boolean) r1) == true))
					{
						if (parser.isMerged(i, j))
						{
							if (parser.isMergedFirstCell(i, j))
							{
								cellset.setPropertyValue(i, 0, 4106, false);
							}
						}
						else
						{
							cellset.setPropertyValue(i, 0, 4106, false);
						}
					}
					r1 = cellset.getPropertyValue(i, j, 4112);
					if (r1 != null && (((System.Boolean) r1) == true))
					{
						if (parser.isMerged(i, j))
						{
							if (parser.isMergedFirstCell(i, j))
							{
								cellset.setPropertyValue(0, j, 4106, false);
							}
						}
						else
						{
							cellset.setPropertyValue(0, j, 4106, false);
						}
					}

                    //单元格宽度/高度自适应
					r1 = cellset.getPropertyValue(i, j, 4107);
					// Runs only for text cells whose 4109 mode is not shrink. The text comes from
					// 4105, falling back to 4102, and a non-string value counts as empty.
					if (r1 != null && (((System.Boolean) r1) == true))
					{
						System.Object r2 = cellset.getPropertyValue(i, j, 4109);
						if ((int) r2 != CellPropertyDefine.CAS_SHRINK)
						{
							System.Object cellDataType = cellset.getPropertyValue(i, j, 4101);
							if ((int) cellDataType == CellPropertyDefine.CDT_TEXT)
							{
								if ((int) r2 == CellPropertyDefine.CAS_EXTEND)
								{
									//如果即选中自动调整高度又选中自动调整宽度，则认为高度自适应
									cellset.setPropertyValue(i, j, 4109, CellPropertyDefine.CAS_FIXED);
								}
								String text = "";
								System.Object value_Renamed = parser.getPropertyValue(i, j, 4105);
								if (value_Renamed != null && value_Renamed is System.String)
								{
									text = (System.String) value_Renamed;
								}
								if (text.Length == 0)
								{
									value_Renamed = parser.getPropertyValue(i, j, 4102);
									if (value_Renamed != null && value_Renamed is System.String)
									{
										text = (System.String) value_Renamed;
									}
								}
								if (text.Length > 0)
									adjustRowHeight(i, j, text);
							}
						}
					}
					// A 3102 flag is moved to the row header. For a merged cell this is the last
					// row of the merge, so the flag is attached to the row where the merged block
					// ends.
					r1 = cellset.getPropertyValue(i, j, 3102);
					if (r1 != null && (((System.Boolean) r1) == true))
					{
						if (parser.isMerged(i, j))
						{
							if (parser.isMergedFirstCell(i, j))
							{
								int first = parser.getMergedEndRow(i, j);
								cellset.setPropertyValue(first, 0, 3102, true);
							}
						}
						else
						{
							cellset.setPropertyValue(i, 0, 3102, true);
						}
					}
					// Same as above for columns: 2103 is set on the header of the merged range's
					// last column.
					r1 = cellset.getPropertyValue(i, j, 2103);
					if (r1 != null && (((System.Boolean) r1) == true))
					{
						if (parser.isMerged(i, j))
						{
							if (parser.isMergedFirstCell(i, j))
							{
								int first = parser.getMergedEndCol(i, j);
								cellset.setPropertyValue(0, first, 2103, true);
							}
						}
						else
						{
							cellset.setPropertyValue(0, j, 2103, true);
						}
					}
					
					// The cast assumes every cell has an int 4101 type; a null value would throw
					// here.
					int type = (int) cellset.getPropertyValue(i, j, 4101);

					//如果是图片，但载入的图片数据为空，则载入默认的缺省图片
					if (type == CellPropertyDefine.CDT_PIC_FILE)
					{
						// A picture path is replaced by the file's bytes. If the path does not
						// exist, the provider logo resource is used, or "app_logo" when none is
						// set, as JPEG bytes. Any exception leaves the path string in place.
						System.Object value_Renamed = cellset.getPropertyValue(i, j, 4102);
						if (value_Renamed != null && value_Renamed is System.String)
						{
							System.IO.FileInfo file = new System.IO.FileInfo(value_Renamed.ToString());
							
							try
							{
								Stream fis = null;
								if (System.IO.File.Exists(file.FullName) || System.IO.Directory.Exists(file.FullName))
								{
									fis = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
									cellset.setPropertyValue(i, j, 4102, com.fenterel.bases.util.PagerUtils.getStreamBytes(fis));
									fis.Close();
								}
								else
								{
									//在缺省的文件中没有找到图片，则导入默认的缺省图片
									System.String defImage = com.fenterel.report.engine.ExtCellSet.getInstance().ProviderLogo;
									if (defImage == null)
										defImage = "app_logo";
									
									byte[] bts = new com.fenterel.report.resources.ResReader().readImage(defImage, ImageFormat.Jpeg);
									//儲存讀取到的資料
									cellset.setPropertyValue(i, j, 4102, bts);
								}
							}
							catch (System.Exception e)
							{
							}
						}
					}
					
					if (type == CellPropertyDefine.CDT_PIC_FILE || type == CellPropertyDefine.CDT_PIC_DB || type == CellPropertyDefine.CDT_BARCODE)
					{
						System.Object value_Renamed = parser.getPropertyValue(i, j, 4102);
						if (value_Renamed is sbyte[] || value_Renamed is byte[])
						{
							// If the image cannot be decoded, its size stays 0x0 and the cell is
							// never resized. Barcodes are enlarged even without extend mode, with
							// one extra pixel of height.
							int mergeW = parser.getMergedWidth(i, j, false);
							int mergeH = parser.getMergedHeight(i, j, false);
							int imageW = 0;
							int imageH = 0;
							try
							{
								System.Drawing.Image image = com.fenterel.bases.util.ImageUtils.bytesToImage((byte[]) value_Renamed);
								imageW = image.Width;
								imageH = image.Height;
							}
							catch (System.Exception e)
							{
							}
							//如果显示区域比图片小，并且需要扩展
							
							System.Object r2 = parser.getPropertyValue(i, j, 4109);
							if (imageW > mergeW || imageH > mergeH)
							{
								if ((int) r2 == CellPropertyDefine.CAS_EXTEND || type == CellPropertyDefine.CDT_BARCODE)
								{
									adjustCellSize(i, j, imageW, imageH + 1);
								}
							}
						}
					}
					else if (type == CellPropertyDefine.CDT_SUBREPORT)
					{
						// A subreport larger than its cell either grows the cell (extend mode) or
						// has its visible rows and columns scaled down (fixed mode); other modes
						// leave it unchanged.
						System.Object value_Renamed = parser.getPropertyValue(i, j, 4102);
						if (value_Renamed is CellSet)
						{
							CellSet subcs = (CellSet) value_Renamed;
							int mergeW = parser.getMergedWidth(i, j, false);
							int mergeH = parser.getMergedHeight(i, j, false);
							CellSetParser subsetParser = new CellSetParser(subcs);
							int subW = subsetParser.CellSetWidth;
							int subH = subsetParser.CellSetHeight;
							//如果显示区域比子表小 
							if (subW > mergeW || subH > mergeH)
							{
								System.Object r2 = parser.getPropertyValue(i, j, 4109);
								if ((int) r2 == CellPropertyDefine.CAS_EXTEND)
								{//扩展
									adjustCellSize(i, j, subW, subH);
								}
								else if ((int) r2 == CellPropertyDefine.CAS_FIXED)
								{//固定
									//缩放子报表的行列，使子报表的大小适合于显示区域
									if (subH > mergeH)
									{
										int rs = subsetParser.RowCount;
										for (int rn = 1; rn < rs; rn++)
										{
											if (subsetParser.isRowVisible(rn))
											{
												int v = subsetParser.getRowHeight(rn);
												// Integer scaling truncates. For example, with
												// mergeH 200 and subH 400, a 30-pixel row becomes
												// 30*200/400 = 15. Rows that were odd-sized can end
												// up summing to slightly less than mergeH.
												int subV = v * mergeH / subH;
												subcs.setPropertyValue(rn, 0, 3101, subV);
											}
										}
									}
									if (subW > mergeW)
									{
										int cs = subsetParser.ColCount;
										for (int cn = 1; cn < cs; cn++)
										{
											if (subsetParser.isColVisible(cn))
											{
												int v = subsetParser.getColWidth(cn);
												int subV = v * mergeW / subW;
												subcs.setPropertyValue(0, cn, 2101, subV);
											}
										}
									}
								}
							}
						}
					}
					
					//如果有扩展或压缩的文本，需要查找是否其中有需要断行扩展的单元格
					else if (type == CellPropertyDefine.CDT_TEXT)
					{
						System.Object mla = cellset.getPropertyValue(i, j, 4414);
						// These flags only accumulate across all cells and decide whether the
						// second pass below runs.
						needLeanLine = (mla == null || (int) mla <= 1)?needLeanLine:true;
						
						System.Object r2 = parser.getPropertyValue(i, j, 4109);
						hasShrink = ((int) r2 == CellPropertyDefine.CAS_SHRINK)?true:hasShrink;
						if ((int) r2 == CellPropertyDefine.CAS_EXTEND)
						{
							//扩展
							Font font = getFont(parser, i, j);
							// Extend-mode text widens the cell to the measured text width plus the
							// indent and 4 pixels; the height is passed unchanged, so only the
							// width can grow. Centred text counts the indent twice. Example: text
							// 80 wide with indent 3, centred, gives 80 + 6 + 4 = 90.
							String text = "";
							System.Object value_Renamed = parser.getPropertyValue(i, j, 4105);
							if (value_Renamed != null)
							{
								text = value_Renamed.ToString();
							}
							if (text.Length == 0)
							{
								value_Renamed = parser.getPropertyValue(i, j, 4102);
								if (value_Renamed != null)
								{
									text = value_Renamed.ToString();
								}
							}
							int mergeW = com.fenterel.bases.util.PagerUtils.getStringWidth(text, font);
							int indent = (int) parser.getPropertyValue(i, j, 4203);
							int ha = (int) parser.getPropertyValue(i, j, 4201);
							if (ha == CellPropertyDefine.CA_CENTER)
								indent *= 2;
							int mergeH = parser.getMergedHeight(i, j, false);
							adjustCellSize(i, j, mergeW + indent + 4, mergeH);
						}
					}
				}
			}
			
			// Since && binds tighter than ||, this reads (processLeanLine && needLeanLine) ||
			// hasShrink. Shrink handling therefore always runs when needed, and when hasShrink is
			// true 4414 cells are rendered even if processLeanLine is false.
			if (processLeanLine && needLeanLine || hasShrink)
			{
				//处理扩展时行间距问题
				
				for (int i = 1; i < rows; i++)
				{
					for (int j = 1; j < cols; j++)
					{
						//去掉已合并，非真格
						if (parser.isMerged(i, j))
						{
							if (!parser.isMergedFirstCell(i, j))
							{
								continue;
							}
						}
						
						System.Object r2 = cellset.getPropertyValue(i, j, 4414);
						// Cells whose 4414 value is above 1 and whose 4102 is a string or null are
						// drawn by LeanLine onto a bitmap of the merged size, two pixels taller,
						// and stored as JPEG bytes in 4105. Zero-sized areas are skipped, because
						// a Bitmap needs positive dimensions.
						if (r2 != null && (((System.Int32) r2) > 1))
						{
							r2 = parser.getPropertyValue(i, j, 4102);
							if (r2 is System.String || r2 == null)
							{
								int mergeW = parser.getMergedWidth(i, j, false);
								int mergeH = parser.getMergedHeight(i, j, false);
								if (mergeW == 0 || mergeH == 0)
									continue;
								System.Drawing.Bitmap bi = new Bitmap(mergeW, mergeH + 2, PixelFormat.Format32bppRgb);
								LeanLine leanLine = new LeanLine(parser, i, j);
								leanLine.draw(Graphics.FromImage(bi), 0, 0, mergeW, mergeH + 2);
								MemoryStream bo = new MemoryStream();
								//儲存讀取到的資料
								try
								{
									cellset.setPropertyValue(i, j, 4105, CellPropertyDefine.CvtImgBArr(bi, System.Drawing.Imaging.ImageFormat.Jpeg));
								}
								catch (System.Exception e)
								{
									if (e is com.fenterel.bases.util.ReportError)
										((com.fenterel.bases.util.ReportError) e).printStackTrace();
									else
										SupportClass.WriteStackTrace(e, Console.Error);
								}
							}
						}
						System.Object cellDataType = cellset.getPropertyValue(i, j, 4101);
						if ((int) cellDataType == CellPropertyDefine.CDT_TEXT)
						{
							System.Object r3 = cellset.getPropertyValue(i, j, 4109);
							// The shrunken font size is written to 4302, which getFont reads, so
							// later rendering uses the smaller size. The width available is the
							// merged width minus the indent, doubled for centred text, and
							// wrapping follows the 4107 flag.
							if ((int) r3 == CellPropertyDefine.CAS_SHRINK)
							{
								//需要缩小文字以显示全
								String text = "";
								System.Object value_Renamed = parser.getPropertyValue(i, j, 4105);
								if (value_Renamed != null)
								{
									text = value_Renamed.ToString();
								}
								if (text.Length == 0)
								{
									value_Renamed = parser.getPropertyValue(i, j, 4102);
									if (value_Renamed != null)
									{
										text = value_Renamed.ToString();
									}
								}
								int w = parser.getMergedWidth(i, j, false);
								int indent = (int) parser.getPropertyValue(i, j, 4203);
								int ha = (int) parser.getPropertyValue(i, j, 4201);
								if (ha == CellPropertyDefine.CA_CENTER)
									indent *= 2;
								w -= indent;
								int h = parser.getMergedHeight(i, j, false);
								r2 = parser.getPropertyValue(i, j, 4107);
								bool wrap = (r2 != null && (((System.Boolean) r2) == true));
								int fs = shrinkFontSize(text, w, h, wrap, getFont(parser, i, j));
								cellset.setPropertyValue(i, j, 4302, fs);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// pageNo is zero-based, and the page shown to users is pageNo + 1. In cached mode the page
		/// is fetched by key and an exception is thrown if the pool has evicted it. Cached pages
		/// are rewritten on every call because each fetch returns a stored object; in non-cached
		/// mode pageGetted makes the rewrite happen once.
		/// </summary>
		protected internal virtual CellSet getPage(int pageNo)
		{
			CellSet pageCellSet = null;
			//cached report,every page report is an independent report object
			if (needCache)
			{
				String today = (String) cachedPages[pageNo];
				pageCellSet = (CellSet) com.fenterel.report.view.CachedReportPool.getReport(today);
				if (pageCellSet == null)
				{
					throw new System.Exception("缓冲池中的报表分页已被清除，请从此报表的显示页面重新访问!");
				}
			}
			else
				pageCellSet = (CellSet) pages[pageNo];

			if (needCache || !pageGetted.Contains(System.Convert.ToString(pageNo)))
			{
				CellSetParser pageParser = new CellSetParser(pageCellSet);
				Field pageHeader = pageParser.PageHeader;
				replacePageNo(pageHeader, pageCellSet, pageNo + 1);
				Field titleField = pageParser.TitleField;
				replacePageNo(titleField, pageCellSet, pageNo + 1);
				Field summaryField = pageParser.FooterField;
				replacePageNo(summaryField, pageCellSet, pageNo + 1);
				Field pageFooter = pageParser.PageFooter;
				replacePageNo(pageFooter, pageCellSet, pageNo + 1);
				pageGetted.Add(Convert.ToString(pageNo));
			}
			return pageCellSet;
		}
		
		/// <summary>
		/// Only text cells in the band's rows are scanned; a null field is ignored.
		/// </summary>
		private void replacePageNo(Field field, CellSet cs, int pageNo)
		{
			if (field != null)
			{
				int start = field.StartRow;
				int end = field.EndRow;
				//报表编排的起始页
				int startPageCount = (int) cs.getPropertyValue(0, 0, 1225);
				//总编排的结束页
				pageNo = pageNo + startPageCount - 1;
				//报表编排的起始合计页
				int startTotalPageCount = (int) cs.getPropertyValue(0, 0, 1226);
				//总编排的结束页
				int tp = PageCount;
				// Numbers are offset by the starting page (1225) and the total offset (1226).
				// Example: start 3, total offset 0, 5 pages: page 2 shows 2+3-1 = 4 and the total
				// shows 5+0+3-1 = 7.
				tp += startTotalPageCount + startPageCount - 1;
				
				for (int i = start; i <= end; i++)
				{
					for (int j = 1; j < cs.Column; j++)
					{
						int type = (int) cs.getPropertyValue(i, j, 4101);
						if (type != CellPropertyDefine.CDT_TEXT)
							continue;
						// 9001 holds the cell's template text once placeholders have been
						// replaced. Reading it first means later calls replace from the template
						// instead of from numbers already filled in. Otherwise the text comes from
						// 4105, or from 4102 when 4105 is blank.
						System.Object value_Renamed = cs.getPropertyValue(i, j, 9001);
						if (value_Renamed == null || value_Renamed.ToString().Length == 0)
						{
							value_Renamed = cs.getPropertyValue(i, j, 4105);
							if (value_Renamed == null || value_Renamed.ToString().Trim().Length == 0)
								value_Renamed = cs.getPropertyValue(i, j, 4102);
						}
						if (value_Renamed != null && value_Renamed is System.String)
						{
							System.String newValue = (System.String) value_Renamed;
							// The template is saved to 9001 only before the first replacement in a
							// cell. The Chinese-numeral placeholders are checked before the plain
							// ones, and matching uses a lowercased copy of the text.
							bool saveOriginal = false;
							if (newValue.ToLower().IndexOf((System.String) ("{currpage_cn}")) >= 0)
							{
								if (!saveOriginal)
								{
									cs.setPropertyValue(i, j, 9001, newValue);
									saveOriginal = true;
								}
								newValue = com.fenterel.bases.util.Sentence.replace(newValue, "{currpage_cn}", com.fenterel.bases.util.StringUtils.toChinese(pageNo, true, false), 0x13);
							}
							if (newValue.ToLower().IndexOf((System.String) ("{totalpage_cn}")) >= 0)
							{
								if (!saveOriginal)
								{
									cs.setPropertyValue(i, j, 9001, newValue);
									saveOriginal = true;
								}
								newValue = com.fenterel.bases.util.Sentence.replace(newValue, "{totalpage_cn}", com.fenterel.bases.util.StringUtils.toChinese(tp, true, false), 0x13);
							}
							if (newValue.ToLower().IndexOf((System.String) ("{currpage}")) >= 0)
							{
								if (!saveOriginal)
								{
									cs.setPropertyValue(i, j, 9001, newValue);
									saveOriginal = true;
								}
								newValue = com.fenterel.bases.util.Sentence.replace(newValue, "{currpage}", System.Convert.ToString(pageNo), 0x13);
							}
							if (newValue.ToLower().IndexOf((System.String) ("{totalpage}")) >= 0)
							{
								if (!saveOriginal)
								{
									cs.setPropertyValue(i, j, 9001, newValue);
									saveOriginal = true;
								}
								newValue = com.fenterel.bases.util.Sentence.replace(newValue, "{totalpage}", System.Convert.ToString(tp), 0x13);
							}
							// The result is written to both the value and the display properties,
							// even when no placeholder was found.
							cs.setPropertyValue(i, j, 4102, newValue);
							cs.setPropertyValue(i, j, 4105, newValue);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Grows rows only when the text wraps onto at least two lines. The width is reduced by the
		/// indent on both sides. Line height is ceil(size * 1.28): for size 12 that is 16, so 3
		/// lines need 48 pixels. A merged cell spreads the shortfall over its row span and adds it
		/// to visible rows; a single cell's row is set to the full text height.
		/// </summary>
		private void adjustRowHeight(int row, int col, String text)
		{
			if (text.Trim().Length == 0)
			{
				return ;
			}
			if (parser.isMerged(row, col) && !parser.isMergedFirstCell(row, col))
			{
				return ;
			}
			int w = parser.getMergedWidth(row, col, false);
			w -= (((int) parser.getPropertyValue(row, col, 4203)) * 2);
			if (w <= 0)
				return ;
			Font f = getFont(parser, row, col);
			ArrayList l = com.fenterel.bases.util.PagerUtils.wrapString(text, f, w);
			if (l.Count < 2)
				return ;
			int lineH = (int) System.Math.Ceiling((int) f.Size * 1.28);
			int textH = lineH * l.Count;
			int mergeH = parser.getMergedHeight(row, col, false);
			if (mergeH < textH)
			{
				if (parser.isMerged(row, col))
				{
					int rs = parser.getRowSpan(row, col, false);
					// Example: text 48 high, merged height 30 over 4 rows, gives ceil(18 / 4) = 5
					// pixels added to each visible row.
					int subH = (int) System.Math.Ceiling((textH - mergeH) * 1.0 / rs);
					int rowBegin = parser.getMergedStartRow(row, col);
					int rowEnd = parser.getMergedEndRow(row, col);
					for (int rn = rowBegin; rn <= rowEnd; rn++)
					{
						if (parser.isRowVisible(rn))
						{
							int v = parser.getRowHeight(rn);
							v += subH;
							inCellSet.setPropertyValue(rn, 0, 3101, v);
						}
					}
				}
				else
				{
					inCellSet.setPropertyValue(row, 0, 3101, textH);
				}
			}
		}
		
		/// <summary>
		/// Returns the largest integer size found by these searches, never below 1; blank text
		/// keeps the current size.
		/// </summary>
		private int shrinkFontSize(String text, int w, int h, bool wrap, Font font)
		{
			if (text == null || text.Trim().Length == 0)
				return (int) font.Size;
			int s = (int) font.Size;
			if (s < 2)
				return 1;
			// Wrapped mode steps the size down by 1 until the wrapped line count times ceil(s *
			// 1.28), plus 5 pixels, fits within h.
			if (wrap)
			{
				while (true)
				{
					ArrayList l = com.fenterel.bases.util.PagerUtils.wrapString(text, font, w);
					int lineH = (int) System.Math.Ceiling(s * 1.28);
					int textH = lineH * l.Count + 5;
					if (textH <= h)
						return s;
					s--;
					if (s < 2)
						return 1;
					System.Drawing.FontStyle Temp_Enum;
					Temp_Enum = font.Style;
					font = new Font(font.Name, s, Temp_Enum, font.Unit);
				}
			}
			else
			{
				int textW = com.fenterel.bases.util.PagerUtils.getStringWidth(text, font);
				if (textW > w)
				{
					// Single-line mode first estimates the size proportionally, then steps up
					// until the text overflows and returns the last size that fitted. Example:
					// size 12, text 200 wide, w 150 gives 9; if 10 overflows the result is 9. If
					// the estimate itself overflows, s - 1 is returned.
					s = (int) (s * 1.0 * w / textW);
					if (s < 2)
						return 1;
					while (true)
					{
						System.Drawing.FontStyle Temp_Enum2;
						Temp_Enum2 = font.Style;
						font = new Font(font.Name, s, Temp_Enum2, font.Unit);
						textW = com.fenterel.bases.util.PagerUtils.getStringWidth(text, font);
						if (textW > w)
							return s - 1;
						s++;
					}
				}
				return s;
			}
		}

		/// <summary>
		/// Missing properties fall back to a fixed default font name and size 12. The size is
		/// measured in pixels, and a non-integer 4302 value makes Int32.Parse throw.
		/// </summary>
		internal static Font getFont(CellSetParser parser, int row, int col)
		{
			System.Object value_Renamed = parser.getPropertyValue(row, col, 4301);
			System.String name = "宋体";
			if (value_Renamed != null)
			{
				name = value_Renamed.ToString();
			}
			value_Renamed = parser.getPropertyValue(row, col, 4302);
			int size = 12;
			if (value_Renamed != null)
			{
				size = System.Int32.Parse(value_Renamed.ToString());
			}
			System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
			value_Renamed = parser.getPropertyValue(row, col, 4304);
			if (value_Renamed != null && (((System.Boolean) value_Renamed) == true))
			{
				style |= System.Drawing.FontStyle.Bold;
			}
			value_Renamed = parser.getPropertyValue(row, col, 4305);
			if (value_Renamed != null && (((System.Boolean) value_Renamed) == true))
			{
				style |= System.Drawing.FontStyle.Italic;
			}
			value_Renamed = parser.getPropertyValue(row, col, 4306);
			if (value_Renamed != null && (((System.Boolean) value_Renamed) == true))
			{
				style |= System.Drawing.FontStyle.Underline;
			}
			Font font = new Font(name, size, style, GraphicsUnit.Pixel);
			return font;
		}
		
		/// <summary>
		/// Only ever enlarges a cell. A merged cell shares the shortfall over its span, rounding
		/// up, and adds it to each visible column or row. Example: toWidth 100, mergeW 70, span 4
		/// gives ceil(7.5) = 8 each. A single cell's column or row is set directly to the target.
		/// </summary>
		private void adjustCellSize(int row, int col, int toWidth, int toHeight)
		{
			int mergeW = parser.getMergedWidth(row, col, false);
			int mergeH = parser.getMergedHeight(row, col, false);
			if (toWidth > mergeW)
			{
				if (parser.isMerged(row, col))
				{
					int cs = parser.getColSpan(row, col, false);
					int subW = (int) System.Math.Ceiling((toWidth - mergeW) * 1.0 / cs);
					int colBegin = parser.getMergedStartCol(row, col);
					int colEnd = parser.getMergedEndCol(row, col);
					for (int cn = colBegin; cn <= colEnd; cn++)
					{
						if (parser.isColVisible(cn))
						{
							int v = parser.getColWidth(cn);
							v += subW;
							inCellSet.setPropertyValue(0, cn, 2101, v);
						}
					}
				}
				else
				{
					inCellSet.setPropertyValue(0, col, 2101, toWidth);
				}
			}
			if (toHeight > mergeH)
			{
				if (parser.isMerged(row, col))
				{
					int rs = parser.getRowSpan(row, col, false);
					int subH = (int) System.Math.Ceiling((toHeight - mergeH) * 1.0 / rs);
					int rowBegin = parser.getMergedStartRow(row, col);
					int rowEnd = parser.getMergedEndRow(row, col);
					for (int rn = rowBegin; rn <= rowEnd; rn++)
					{
						if (parser.isRowVisible(rn))
						{
							int v = parser.getRowHeight(rn);
							v += subH;
							inCellSet.setPropertyValue(rn, 0, 3101, v);
						}
					}
				}
				else
				{
					inCellSet.setPropertyValue(row, 0, 3101, toHeight);
				}
			}
		}
	}
}
