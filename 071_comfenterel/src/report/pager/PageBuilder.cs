/*
 * Splits a cell set into pages through a SimplePager that init creates and runs once. Every
 * constructor calls init last, after storing its flags, so the pages exist as soon as construction
 * finishes. Page size defaults come from the cell set's paper size and margins, read by
 * CellSetParser. The other members then read pages and counts from that pager.
 */
using System;
namespace com.fenterel.report.pager
{
	
	public class PageBuilder
	{
		virtual public int PageCount
		{
			get
			{
				return pager.PageCount;
			}
			
		}
		/// <summary>
		/// Page extent used when a width or height is negative, which means no limit in that
		/// direction.
		/// </summary>
		public const int UNLIMITED_PAGESIZE = 999999999;
		virtual public Object[] AllPages
		{
			get
			{
				Object[] allPages;
				// When the pager caches pages they are returned as strings from its cache;
				// otherwise each page is fetched as a CellSet.
				if (pager.needCache)
					allPages = new string[PageCount];
				else
					allPages = new com.fenterel.report.cellset.CellSet[PageCount];
				for (int i = 0; i < allPages.Length; i++)
				{
					if (pager.needCache)
						allPages[i] = (String) pager.cachedPages[i];
					else
						allPages[i] = pager.getPage(i);
				}
				return allPages;
			}
		}
		virtual public int Columns
		{
			get
			{
				return columns;
			}
			
		}
		virtual public com.fenterel.report.cellset.CellSet CellSet
		{
			get
			{
				return cs;
			}
			
		}
		virtual public int PapersCount
		{
			get
			{
				com.fenterel.report.cellset.CellSetParser parser = new com.fenterel.report.cellset.CellSetParser(cs);
				// Counts the sheets needed when LayoutRows by LayoutCols pages share one sheet: 10
				// pages on a 2 by 2 layout give ceil(10 / 4.0) = 3.
				int count = (int) System.Math.Ceiling(PageCount * 1.0 / (parser.LayoutRows * parser.LayoutCols));
				return count;
			}
			
		}
		
		private Pager pager;
		private com.fenterel.report.cellset.CellSet cs;
		private int columns;
		private bool isInEditor = false;
		private bool processLeanLine = true;
		private bool inApplet = false;
		
		public PageBuilder(com.fenterel.report.cellset.CellSet cellset)
		{
			init(cellset, 0, 0, 0);
		}
		
		public PageBuilder(com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight)
		{
			init(cellset, pageWidth, pageHeight, 0);
		}
		
		public PageBuilder(com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight, bool isInEditor, bool processLeanLine)
		{
			// Flags are set before init because init passes them to the pager.
			this.isInEditor = isInEditor;
			this.processLeanLine = processLeanLine;
			init(cellset, pageWidth, pageHeight, 0);
		}
		
		public PageBuilder(com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight, int columns)
		{
			init(cellset, pageWidth, pageHeight, columns);
		}
		
		public PageBuilder(com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight, int columns, bool processLeanLine)
		{
			this.processLeanLine = processLeanLine;
			init(cellset, pageWidth, pageHeight, columns);
		}
		
		public PageBuilder(bool inApplet, com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight, int columns, bool processLeanLine)
		{
			this.inApplet = inApplet;
			this.processLeanLine = processLeanLine;
			init(cellset, pageWidth, pageHeight, columns);
		}
		
		private void  init(com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight, int columns)
		{
			cs = cellset;
			com.fenterel.report.cellset.CellSetParser parser = new com.fenterel.report.cellset.CellSetParser(cellset);
			// A column count of 0 means the count stored in the cell set is used.
			if(columns == 0)
			{
				columns = parser.Columns;
			}
			System.Drawing.Printing.PaperSize paperSize = parser.PapeSize;
			if (pageWidth == 0)
				pageWidth = paperSize.Width * 72 / 100;
			if (pageHeight == 0)
				pageHeight = paperSize.Height * 72 / 100;
			if (pageWidth < 0)
				pageWidth = UNLIMITED_PAGESIZE;
			if (pageHeight < 0)
				pageHeight = UNLIMITED_PAGESIZE;
			// Margins are subtracted only when at least one direction is limited, and then they
			// are taken off both sizes.
			if (pageWidth == UNLIMITED_PAGESIZE && pageHeight == UNLIMITED_PAGESIZE)
			{
				pager = new SimplePager(cellset, pageWidth, pageHeight, processLeanLine);
			}
			else
			{
				pager = new SimplePager(cellset, pageWidth - parser.LeftMargin - parser.RightMargin, pageHeight - parser.TopMargin - parser.BottomMargin, processLeanLine);
			}
			pager.Columns = columns;
			this.columns = columns;
			pager.isInEditor = this.isInEditor;
			((SimplePager) pager).inApplet = this.inApplet;
			pager.createPages();
		}
		
		public virtual com.fenterel.report.cellset.CellSet getPage(int pageNo)
		{
			if (pageNo < 1 || pageNo > PageCount)
			{
				throw new System.Exception("页号无效");
			}
			// Page numbers are 1-based here, while the pager counts from 0.
			return pager.getPage(pageNo - 1);
		}
	}
}
