/*
 * Resolves a reference to a template cell (source) of an extended cell set into concrete extended
 * cells. calculate reads the cell set's current or saved current cell and stores the left and top
 * head instances that cell shares with source. getCell and getCells then walk down from those two
 * heads, through sub cells and extended copies, to the copies of source lying under both. Exp
 * turns the located cell into expression text, and updateExpression rebinds source by position.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;

namespace com.fenterel.report.engine {
	
	///<summary> 扩展格变量
	///</summary>
	public class CSVariable:Node, Variable {
		virtual public ExtCell Source {
			get {
				return source;
			}
			
		}
		virtual public ExtCell LeftHead {
			get {
				return leftHead;
			}
			
			set {
				leftHead = value;
			}
			
		}
		virtual public ExtCell TopHead {
			get {
				return topHead;
			}
			
			set {
				topHead = value;
			}
			
		}
		/// <summary>
		/// Built from the located cell's start and end rows and columns, so getCell must find a
		/// cell.
		/// </summary>
		virtual public CellRegion Region {
			get {
				ExtCell d = getCell();
				return new CellRegion(d.Row, d.Col, d.EndRow, d.EndCol);
			}
			
		}
		protected internal override bool Extended {
			get {
				return false;
			}
			
		}
		/// <summary>
		/// Runs calculate first, so the heads are refreshed from the current cell before the cell
		/// is located; the result is null when source is null.
		/// </summary>
		public override String Exp {
			get {
				Object obj = calculate();
				if (obj == null) {
					return null;
				}
				else {
					CSVariable var = (CSVariable) obj;
					ExtCell c = var.getCell();
					return Variant2.getExp(c);
				}
			}
			
		}
		private ExtCell source;
		private ExtCellSet cs;
		
		private String sourceId;
		private ExtCell leftHead;
		private ExtCell topHead;
		/// <summary>
		/// Selects whether calculate reads the cell set's SavedCurrent or Current cell.
		/// </summary>
		private bool isSaved;
		
		/// <summary>
		/// This constructor leaves source null, so calculate and Exp return null.
		/// </summary>
		public CSVariable(ExtCellSet cs, String sourceId) {
			this.cs = cs;
			this.sourceId = sourceId;
		}
		
		public CSVariable(ExtCell source, bool isSaved) {
			this.source = source;
			this.isSaved = isSaved;
		}
		
		public CSVariable(ExtCell source) : this(source, false) {
		}
		
		/// <summary>
		/// Heads given here are overwritten by the next calculate.
		/// </summary>
		public CSVariable(ExtCell source, ExtCell leftHead, ExtCell topHead) {
			this.source = source;
			this.leftHead = leftHead;
			this.topHead = topHead;
		}

		/// <summary>
		/// Returns this after overwriting leftHead and topHead, so later getCell and getCells calls
		/// use the heads of the cell that was current at that moment; the result is null only when
		/// source is null.
		/// </summary>
		public override object calculate() {
			ExtCell curCell = null;
			
			if (source == null) {
				return null;
			}
			ExtCellSet cellSet = source.CellSet;
			if (isSaved) {
				curCell = cellSet.SavedCurrent;
			}
			else {
				curCell = cellSet.Current;
			}
			
			// The head that source and the current cell's template share is found first, and the
			// current cell's own instance at that head becomes leftHead; the top side follows the
			// same steps.
			ExtCell commonLeft = source.getCommonLeftHead(curCell.Source);
			leftHead = curCell.getLeftHead(commonLeft);
			
			ExtCell commonTop = source.getCommonTopHead(curCell.Source);
			topHead = curCell.getTopHead(commonTop);
			
			return this;
		}
		
		/// <summary>
		/// Scans left's left sub cells whose template is source and returns the first extended copy
		/// whose top head is top, or null if none matches.
		/// </summary>
		private ExtCell getDirectLeftCell(ExtCell left, ExtCell top) {
			int llSize = left.LeftSubSize;
			for (int i = 0; i < llSize; i++) {
				ExtCell ll = left.getLeftSubCell(i);
				if (ll.Source == source) {
					int extCount = ll.extCellSize();
					for (int k = 0; k < extCount; k++) {
						ExtCell dest = ll.getExtCell(k);
						if (top.isTopHeadOf(dest)) {
							return dest;
						}
					}
				}
			}
			return null;
		}

		private ExtCell getDirectTopCell(ExtCell left, ExtCell top) {
			int tlSize = top.TopSubSize;
			for (int i = 0; i < tlSize; i++) {
				ExtCell tl = top.getTopSubCell(i);
				if (tl.Source == source) {
					int extCount = tl.extCellSize();
					for (int k = 0; k < extCount; k++) {
						ExtCell dst = tl.getExtCell(k);
						if (left.isLeftHeadOf(dst)) {
							return dst;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Branches are tried in order. A head that is itself a copy of source is returned. If a
		/// left head sits above source but is not its immediate left head, the search recurses
		/// through each sub cell whose template is also a left head of source, trying every
		/// extended copy against the same top; the top side works the same way. Immediate heads
		/// other than the corner cell (0,0) use the direct searches. When both heads are that
		/// corner cell, vertical extension searches under left and anything else searches under
		/// top. Otherwise the result is null.
		/// </summary>
		private ExtCell getCell(ExtCell left, ExtCell top) {
			ExtCell leftS = left.Source;
			ExtCell topS = top.Source;
			ExtCell common = source.CellSet.getCell(0, 0);
			if (leftS == source) {
				return left;
			}
			else if (topS == source) {
				return top;
			}
			else if (leftS.isLeftHeadOf(source) && leftS != source.getLeftHead()) {
				int llSize = left.LeftSubSize;
				for (int i = 0; i < llSize; i++) {
					ExtCell ll = left.getLeftSubCell(i);
					if (ll.Source.isLeftHeadOf(source)) {
						int extCount = ll.extCellSize();
						for (int k = 0; k < extCount; k++) {
							ExtCell cur = ll.getExtCell(k);
							// The first non-null result wins, so later copies are not tried once
							// one matches.
							cur = getCell(cur, top);
							if (cur != null) return cur;
						}
					}
				}
			}
			else if (topS.isTopHeadOf(source) && topS != source.getTopHead()) {
				int tlSize = top.TopSubSize;
				for (int i = 0; i < tlSize; i++) {
					ExtCell tl = top.getTopSubCell(i);
					if (tl.Source.isTopHeadOf(source)) {
						int extCount = tl.extCellSize(); for (int k = 0; k < extCount; k++) {
							ExtCell cur = tl.getExtCell(k);
							cur = getCell(left, cur);
							if (cur != null) return cur;
						}
					}
				}
			}
            else if (leftS.isDirectLeftHeadOf(source) && leftS != common) {
				return getDirectLeftCell(left, top);
			}
            else if (topS.isDirectTopHeadOf(source) && topS != common) {
				return getDirectTopCell(left, top);
			}
			else if (leftS == common && topS == common) {
                if (CellPropertyDefine.CEX_VERTICAL.Equals(source.Extensible))
                    return getDirectLeftCell(left, top);
				return getDirectTopCell(left, top);
			}
			return null;
		}
		
		public virtual ExtCell getCell() {
			return getCell(leftHead, topHead);
		}
		
		/// <summary>
		/// Returns null when no cell matches; otherwise testValue runs before the value is read,
		/// with dispValue passed through.
		/// </summary>
		public virtual Object getValue(bool dispValue) {
			ExtCell v = getCell();
			if (v == null) return null;
			v.testValue();
			return v.getValue(dispValue);
		}
		
		/// <summary>
		/// Same search as getDirectLeftCell, but every matching copy is added to list instead of
		/// only the first being returned.
		/// </summary>
		private void getDirectLeftCells(ExtCell left, ExtCell top, IList list) {
			int llSize = left.LeftSubSize;
			for (int i = 0; i < llSize; i++) {
				ExtCell ll = left.getLeftSubCell(i);
				if (ll.Source == source) {
					int extCount = ll.extCellSize();
					for (int k = 0; k < extCount; k++) {
						ExtCell dest = ll.getExtCell(k);
						if (top.isTopHeadOf(dest)) {
							list.Add(dest);
						}
					}
				}
			}
		}
    
		private void getDirectTopCells(ExtCell left, ExtCell top, IList list) {
			int tlSize = top.TopSubSize;
			for (int i = 0; i < tlSize; i++) {
				ExtCell tl = top.getTopSubCell(i);
				if (tl.Source == source) {
					int extCount = tl.extCellSize();
					for (int k = 0; k < extCount; k++) {
						ExtCell dst = tl.getExtCell(k);
						if (left.isLeftHeadOf(dst)) {
							list.Add(dst);
						}
					}
				}
			}
		}
    
		/// <summary>
		/// Uses the same branch order as getCell but collects every matching copy into list,
		/// creating an ArrayList when list is null.
		/// </summary>
		public virtual IList getCells(ExtCell leftHead, ExtCell topHead, IList list) {
			ExtCell leftS = leftHead.Source;
			ExtCell topS = topHead.Source;
			ExtCell common = source.CellSet.getCell(0, 0);
			if (list == null) {
				list = new ArrayList();
			}
			if (leftS == source) {
				list.Add(leftHead);
			}
			else if (topS == source) {
				list.Add(topHead);
			}
			else if (leftS.isLeftHeadOf(source) && leftS != source.getLeftHead()) {
				int llSize = leftHead.LeftSubSize;
				for (int i = 0; i < llSize; i++) {
					ExtCell ll = leftHead.getLeftSubCell(i);
					if (ll.Source.isLeftHeadOf(source)) {
						int extCount = ll.extCellSize();
						for (int k = 0; k < extCount; k++) {
							ExtCell cur = ll.getExtCell(k);
							getCells(cur, topHead, list);
						}
						// Stops after the first sub cell whose template is a left head of source,
						// whereas getCell moves on to later sub cells when that one yields
						// nothing.
						break;
					}
				}
			}
			else if (topS.isTopHeadOf(source) && topS != source.getTopHead()) {
				int tlSize = topHead.TopSubSize;
				for (int i = 0; i < tlSize; i++) {
					ExtCell tl = topHead.getTopSubCell(i);
					if (tl.Source.isTopHeadOf(source)) {
						int extCount = tl.extCellSize();
						for (int k = 0; k < extCount; k++) {
							ExtCell cur = tl.getExtCell(k);
							getCells(leftHead, cur, list);
						}
						break;
					}
				}
			}
            else if (leftS.isDirectLeftHeadOf(source) && leftS != common) {
				getDirectLeftCells(leftHead, topHead, list);
			}
            else if (topS.isDirectTopHeadOf(source) && topS != common) {
				getDirectTopCells(leftHead, topHead, list);
			}
			else if (leftS == common && topS == common) {
                if (CellPropertyDefine.CEX_VERTICAL.Equals(source.Extensible))
                    getDirectLeftCells(leftHead, topHead, list);
				else
					getDirectTopCells(leftHead, topHead, list);
			}
			
			return list;
		}
		
		/// <summary>
		/// Uses the heads stored by the last calculate or by a constructor.
		/// </summary>
		public virtual IList getCells(IList list) {
			return getCells(leftHead, topHead, list);
		}
		
		protected internal override bool canOptimized() {
			return false;
		}
		
		/// <summary>
		/// Replaces source with the cell that now sits at its row and column in the same cell set.
		/// </summary>
		public override void updateExpression() {
			source = source.CellSet.getCell(source.Row, source.Col);
		}
	}
}
