/*
 * Resolves a cell reference shifted by position parameters. The left operand must evaluate to a
 * CSVariable, and the result is a new CSVariable for the same source cell whose left head and top
 * head are replaced by moved cells; it is null when a move runs out of range. setParameter parses
 * a 'left;top' text in which each side is a ','-list of moves, each an optional source and a
 * position separated by ':'. A single sourceless relative move per side is reduced to plain
 * offsets, handled by cal and the recursive getLeftHead and getTopHead walk. Other forms walk the
 * head chain step by step in calculate.
 */
using System;
using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function
{
	
	/// <summary> 单元格位移函数
	/// </summary>
	[Serializable]
	public class Move:Function
	{
		/// <summary>
		/// Row and column offsets, used only when setParameter sets isAbbr.
		/// </summary>
		protected internal int leftMove;
		protected internal int topMove;
		/// <summary>
		/// Parsed ScopeMove lists for the left and top sides, in text order. calculate may fill in
		/// a missing source on first use, and that source then stays on the stored move.
		/// </summary>
		protected internal System.Collections.ArrayList leftMoveList;
		protected internal System.Collections.ArrayList topMoveList;
		
		public override System.String Exp
		{
			get
			{
				// Calculates the move and renders the target cell's expression. Anything other
				// than a CSVariable, including null from an out-of-range move, gives null.
				System.Object obj = calculate();
				
				if (obj is CSVariable)
					return Variant2.getExp(((CSVariable) obj).getCell());
				
				return null;
			}
			
		}
		public override bool Complicated
		{
			get
			{
				// 单元格位移函数不能优化
				return true;
			}
			
		}
		public Move()
		{
			// Construction throws when the cell set instance does not have layered coordinates
			// enabled.
			if (!(ExtCellSet.getInstance().layeredXYEnabled()))
			{
				throw new ReportError("\u672a\u5bf9\u5c42\u6b21\u5750\u6807\u8fdb\u884c\u6388\u6743");
			}
			priority = 14;
			leftMoveList = new System.Collections.ArrayList();
			topMoveList = new System.Collections.ArrayList();
		}
		
		/// <summary> 判断该坐标参数是否可简化成上下左右移动函数
		/// 判断逻辑：
		/// leftMoveList.size()==0,topMoveList.size()==1为上下移动
		/// leftMoveList.size()==1,topMoveList.size()==0为左右移动
		/// leftMoveList.size()==1,topMoveList.size()==1为单元格上下左右移动
		/// 并且leftMoveList.source=topMoveList.source=null,为当前单元格反应到第几格数,现版本
		/// 不支持这种移动格式
		/// </summary>
		protected internal bool isAbbr = false;
		
		
		public override void  setParameter(System.String param)
		{
			// Only the first two ';' tokens are read: the first is the left side and the second
			// the top side. Either may be missing or empty.
			ArgumentTokenizer tokenizer = new ArgumentTokenizer(param, ';');
			System.String leftStr = null;
			System.String topStr = null;
			if (tokenizer.hasMoreTokens())
			{
				leftStr = tokenizer.nextToken();
			}
			if (tokenizer.hasMoreTokens())
			{
				topStr = tokenizer.nextToken();
			}
			if (leftStr != null && leftStr.Length > 0)
			{
				tokenizer = new ArgumentTokenizer(leftStr, ',');
				System.String moveStr = null;
				while (tokenizer.hasMoreTokens())
				{
					moveStr = tokenizer.nextToken();
					if (moveStr.Length > 0)
					{
						leftMoveList.Add(getScopeMove(moveStr));
					}
				}
			}
			if (topStr != null && topStr.Length > 0)
			{
				tokenizer = new ArgumentTokenizer(topStr, ',');
				System.String moveStr = null;
				while (tokenizer.hasMoreTokens())
				{
					moveStr = tokenizer.nextToken();
					if (moveStr.Length > 0)
					{
						topMoveList.Add(getScopeMove(moveStr));
					}
				}
			}
			int leftSize = leftMoveList.Count;
			int topSize = topMoveList.Count;
			// The shorthand applies only when each non-empty side holds exactly one move with no
			// source and a relative type. For example, '+2;-1' gives leftMove 2 and topMove -1.
			// With both sides empty, with two moves on one side, or with a source cell, isAbbr
			// stays false.
			if (leftSize == 0)
			{
				if (topSize == 1)
				{
					ScopeMove move = (ScopeMove) topMoveList[0];
					if (move.source == null && move.type == ScopeMove.TYPE_RELATIVE)
					{
						isAbbr = true;
						leftMove = 0;
						topMove = move.position;
					}
				}
			}
			else if (leftSize == 1)
			{
				ScopeMove move = (ScopeMove) leftMoveList[0];
				if (move.source == null && move.type == ScopeMove.TYPE_RELATIVE)
				{
					if (topSize == 0)
					{
						isAbbr = true;
						leftMove = move.position;
						topMove = 0;
					}
					else if (topSize == 1)
					{
						ScopeMove top = (ScopeMove) topMoveList[0];
						if ((top.source == null) && (top.type == ScopeMove.TYPE_RELATIVE))
						{
							isAbbr = true;
							leftMove = move.position;
							topMove = top.position;
						}
					}
				}
			}
		}
		
		/// <summary> 获取以上下左右方式移动的参数配置move
		/// </summary>
		protected internal virtual ScopeMove getScopeMove(System.String moveStr)
		{
			
			// The text is split on ':' into source and position. When the first part is not a
			// known source name, it is taken as the position and the source stays null, so a bare
			// position parses the same as source:position.
			ArgumentTokenizer tokenizer2 = new ArgumentTokenizer(moveStr, ':');
			System.String sourceStr = null;
			System.String pos = null;
			if (tokenizer2.hasMoreTokens())
			{
				sourceStr = tokenizer2.nextToken();
				if (sourceStr != null)
					sourceStr = sourceStr.Trim();
			}
			if (tokenizer2.hasMoreElements())
			{
				pos = tokenizer2.nextToken();
			}
			if (!cs.isSource(sourceStr))
			{
				pos = sourceStr;
				sourceStr = null;
			}
			ScopeMove scopeM = new ScopeMove();
			if (sourceStr != null)
			{
				scopeM.source = cs.getSource(sourceStr);
				if (scopeM.source == null)
				{
					throw new ReportError("\u4e0d\u80fd\u8bc6\u522b\u7684\u5355\u5143\u683c" + sourceStr);
				}
			}
			if (pos != null)
			{
				try
				{
					// The first character picks the type. '+n' gives relative n, '-n' gives
					// relative -n, and a leading '0' gives relative 0, ignoring the rest. Any
					// other text is an absolute position made zero-based, so '3' becomes 2. A
					// parse failure becomes a ReportError, and a missing position gives
					// TYPE_NOPOSITION.
					switch (pos[0])
					{
						
						case '+': 
							scopeM.type = ScopeMove.TYPE_RELATIVE;
							scopeM.position = System.Int32.Parse(pos.Substring(1));
							break;
						
						case '-': 
							scopeM.type = ScopeMove.TYPE_RELATIVE;
							scopeM.position = -(System.Int32.Parse(pos.Substring(1)));
							break;
						
						case '0': 
							scopeM.type = ScopeMove.TYPE_RELATIVE;
							scopeM.position = 0;
							break;
						
						default: 
							scopeM.type = ScopeMove.TYPE_ABSOLUTE;
							scopeM.position = System.Int32.Parse(pos) - 1;
							break;
						
					}
				}
				catch (System.FormatException )
				{
					throw new ReportError("\u4f4d\u7f6e\u53c2\u6570\u683c\u5f0f\u4e0d\u6b63\u786e");
				}
			}
			else
			{
				scopeM.type = ScopeMove.TYPE_NOPOSITION;
			}
			return scopeM;
		}
		
		public override System.Object calculate()
		{
			if (left == null)
			{
				throw new ReportError("\u4f4d\u79fb\u51fd\u6570[]\u5de6\u64cd\u4f5c\u6570\u4e3a\u7a7a");
			}
			
			System.Object obj = left.calculate();
			if (!(obj is CSVariable))
			{
				throw new ReportError("\u4f4d\u79fb\u51fd\u6570[]\u5de6\u64cd\u4f5c\u6570\u5e94\u4e3a\u5355\u5143\u683c");
			}
			CSVariable v = (CSVariable) obj;
			ExtCell _source = v.Source;
			
			
			// Shorthand moves skip the head-chain walk below and go straight to the offset-based
			// cal.
			if (isAbbr)
				return cal(_source, leftMove, topMove);
			
			// Otherwise each move in the left list is applied in turn to the current cell's left
			// head, and then each move in the top list to its top head. Every step narrows to the
			// head that matches that move's source.
			int leftSize = leftMoveList.Count;
			int topSize = topMoveList.Count;
			ExtCell currentCell = cs.Current;
			ExtCell leftCell = currentCell.getLeftHead();
			ExtCell top = currentCell.getTopHead();
			
			// 左边的逻辑
			int targetPosition = 0;
			int tmpPosition = 0;
			int i = 0;
			for (; i < leftSize; i++)
			{
				ScopeMove move = (ScopeMove) leftMoveList[i];
				targetPosition = 0;
				// A move without a source borrows one from the operand. It uses the operand itself
				// if the operand has expanded cells after testValue, and otherwise the operand's
				// left head. The borrowed source is written onto the ScopeMove, so later
				// calculations reuse it.
				if (move.source == null)
				{
					_source.testValue();
					if (_source.ExtCells != null)
					{
						move.source = _source;
					}
					else
					{
						move.source = _source.getLeftHead();
					}
				}
				// How the target is computed depends on the move type. Absolute uses the parsed
				// index. Relative adds the offset to the position of the current cell's head for
				// that source, so a head at 4 with '-1' gives 3. No-position keeps that head's
				// position. Relative and no-position throw when the current cell has no such head.
				ExtCell moveSourceParentHead = currentCell.getLeftHead(move.source);
				switch (move.type)
				{
					
					case ScopeMove.TYPE_ABSOLUTE: 
						targetPosition = move.position;
						break;
					
					case ScopeMove.TYPE_RELATIVE: 
						if (moveSourceParentHead == null)
						{
							throw new ReportError("\u4f4d\u79fb\u5bf9\u8c61\u8d85\u51fa\u8303\u56f4");
						}
						targetPosition = moveSourceParentHead.Position + move.position;
						break;
					
					case ScopeMove.TYPE_NOPOSITION: 
						if (moveSourceParentHead == null)
						{
							throw new ReportError("\u4f4d\u79fb\u5bf9\u8c61\u8d85\u51fa\u8303\u56f4");
						}
						targetPosition = moveSourceParentHead.Position;
						break;
					}
				// When the source sits above the running head in its left-head chain, the walk
				// steps up to that ancestor; otherwise it steps down to the sub cell for that
				// source. After testValue, getExtCell picks the expansion at the target position.
				// A null at either step ends the whole move with null.
				if (move.source.isLeftHeadOf(leftCell.Source))
				{
					// left.head->两边的表头
					leftCell = leftCell.getLeftHead(move.source);
				}
				else
				{
					// left->左边的表头
					leftCell = leftCell.getLeftSubCell(move.source);
				}
				
				if (leftCell == null)
					// 超出范围
					return null;
				
				leftCell.testValue();
				leftCell = leftCell.getExtCell(targetPosition);
				
				if (leftCell == null)
				{
					return null;
				}
			}
			// 上边的逻辑
			i = 0;
			// This mirrors the left-side loop but uses top heads. It also calls testValue on
			// _source before reading ExtCells.
			for (; i < topSize; i++)
			{
				ScopeMove move = (ScopeMove) topMoveList[i];
                targetPosition = 0;

                if (move.source == null)
				{
					_source.testValue();
					if (_source.ExtCells != null)
					{
						move.source = _source;
					}
					else
					{
						move.source = _source.getTopHead();
					}
				}
				ExtCell moveSourceParentHead = currentCell.getTopHead(move.source);
				switch (move.type)
				{
					
					case ScopeMove.TYPE_ABSOLUTE: 
						targetPosition = move.position;
						break;
					
					case ScopeMove.TYPE_RELATIVE: 
						if (moveSourceParentHead == null)
						{
							throw new ReportError("\u4f4d\u79fb\u5bf9\u8c61\u8d85\u51fa\u8303\u56f4");
						}
						targetPosition = moveSourceParentHead.Position + move.position;
						break;
					
					case ScopeMove.TYPE_NOPOSITION: 
						if (moveSourceParentHead == null)
						{
							throw new ReportError("\u4f4d\u79fb\u5bf9\u8c61\u8d85\u51fa\u8303\u56f4");
						}
						targetPosition = moveSourceParentHead.Position;
						break;
					}
				if (move.source.isTopHeadOf(top.Source))
				{
					// left.head->两边的表头
					top = top.getTopHead(move.source);
				}
				else
				{
					// left->左边的表头
					top = top.getTopSubCell(move.source);
				}
				
				if (top == null)
					// 超出范围
					return null;
				
				top.testValue();
				top = top.getExtCell(targetPosition);
				
				if (top == null)
				{
					return null;
				}
			}
			
			// The result keeps the operand's source cell but carries the moved left and top heads.
			return new CSVariable(_source, leftCell, top);
		}
		/// <summary>
		/// Starts from the current cell's heads that match the heads the source shares with the
		/// current cell. When that lookup returns the current cell itself, the current cell's own
		/// head is used instead. Each non-zero offset is then walked with getLeftHead or
		/// getTopHead, and a null there means out of range.
		/// </summary>
		private System.Object cal(ExtCell source, int leftMove, int topMove)
		{
			ExtCell currentCell = cs.Current;
			ExtCell leftCell = source.getCommonLeftHead(currentCell.Source);
			leftCell = currentCell.getLeftHead(leftCell);
			if (leftCell == currentCell)
				leftCell = currentCell.getLeftHead();
			
			ExtCell top = source.getCommonTopHead(currentCell.Source);
			top = currentCell.getTopHead(top);
			if (top == currentCell)
				top = currentCell.getTopHead();
			
			try
			{
				if (leftMove != 0)
				{
					leftCell = getLeftHead(leftCell, leftCell.Source, leftMove);
					if (leftCell == null)
						return null;
				}
				if (topMove != 0)
				{
					top = getTopHead(top, top.Source, topMove);
					if (top == null)
						return null;
				}
			}
			catch (System.StackOverflowException tmp)
			{
				throw tmp;
			}
			// Both heads are value-tested before they go into the result.
			leftCell.testValue();
			top.testValue();
			return new CSVariable(source, leftCell, top);
		}

        /// <summary>
        /// Recursively moves leftMove steps across the expansions of headSource, crossing into
        /// neighbouring groups when the target lies outside the current one. Example: 5 siblings,
        /// position 3, move +4. Target 7 is out of range, so the remaining move becomes 4-(5-3)=2.
        /// getNextLeftHead then finds the next group, which is entered at its first expansion, and
        /// the walk lands on position 2 there. A head that is not an expansion of headSource is
        /// first replaced by its matching sub cell, entering at the first expansion for forward
        /// moves or the last for backward ones.
        /// </summary>
        private ExtCell getLeftHead(ExtCell head, ExtCell headSource, int leftMove)
        {
            if (head == null)
                return null;

            if (head.Source == headSource)
            {
                if (leftMove == 0)
                    return head;

                ExtCell[] subCells = head.ExtCells;
                // A head with no expansions, or only one, counts as a single step, so the move
                // shrinks by one toward zero; +3 becomes +2.
                if (subCells == null || subCells.Length == 1)
                {
                    leftMove += (leftMove > 0 ? -1 : 1);
                }
                else
                {
                    int pos = head.Position;
                    int target = pos + leftMove;
                    if (target >= 0 && target < subCells.Length)
                        return subCells[target];

                    if (leftMove > 0)
                    {
                        // 所有子行格数
                        leftMove -= subCells.Length - pos;
                    }
                    else
                    {
                        // Backward moves keep the same count. At position 1, a move of -3 becomes
                        // -3+2 = -1 after leaving this group, which lands on the second-to-last
                        // expansion of the previous group.
                        leftMove += pos + 1;
                    }
                }

                head = getNextLeftHead(head, leftMove);
                return getLeftHead(head, headSource, leftMove);
            }
            else
            {
                head = getLeftSubBySameSource(head, headSource);
                if (head == null)
                    return null;

                ExtCell[] subCells = head.ExtCells;
                if (subCells != null)
                {
                    head = leftMove > 0 ? subCells[0] : subCells[subCells.Length - 1];
                }

                return getLeftHead(head, headSource, leftMove);
            }
        }
        
		/// <summary>
		/// Climbs the left-head chain and returns the expansion one step in the move's direction
		/// from the first ancestor that has such a neighbour. It returns null once the chain ends.
		/// </summary>
		private ExtCell getNextLeftHead(ExtCell head, int leftMove)
		{
			int step = leftMove > 0?1:- 1;
			
			head = head.getLeftHead();
			while (head != null)
			{
				ExtCell[] subCells = head.ExtCells;
				if (subCells != null)
				{
					int target = head.Position + step;
					if (target >= 0 && target < subCells.Length)
						return subCells[target];
				}
				head = head.getLeftHead();
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns the first left sub cell whose source is a left head of headSource, or null when
		/// there is none.
		/// </summary>
		private ExtCell getLeftSubBySameSource(ExtCell head, ExtCell headSource)
		{
			System.Collections.IList subCells = head.getLeftSubCells();
			for (int i = 0, n = subCells.Count; i < n; i++)
			{
				ExtCell extCell = (ExtCell) subCells[i];
				if (extCell.Source.isLeftHeadOf(headSource))
					return extCell;
			}
			return null;
		}
		
		private ExtCell getTopSubBySameSource(ExtCell head, ExtCell headSource)
		{
			System.Collections.IList subCells = head.getTopSubCells();
			for (int i = 0, n = subCells.Count; i < n; i++)
			{
				ExtCell extCell = (ExtCell) subCells[i];
				if (extCell.Source.isTopHeadOf(headSource))
					return extCell;
			}
			return null;
		}
		
		/// <summary>
		/// Same walk as getLeftHead, over top heads, getNextTopHead and getTopSubBySameSource.
		/// </summary>
		private ExtCell getTopHead(ExtCell head, ExtCell headSource, int topMove)
		{
			if (head == null)
				return null;

            if (head.Source == headSource)
            {
                if (topMove == 0)
                    return head;

                ExtCell[] subCells = head.ExtCells;
                if (subCells == null || subCells.Length == 1)
                {
                    topMove += (topMove > 0 ? -1 : 1);
                }
                else
                {
                    int pos = head.Position;
                    int target = pos + topMove;
                    if (target >= 0 && target < subCells.Length)
                        return subCells[target];

                    if (topMove > 0)
                    {
                        // 所有子行格数
                        topMove -= subCells.Length - pos;
                    }
                    else
                    {
                        topMove += pos + 1;
                    }
                }

                head = getNextTopHead(head, topMove);
                return getTopHead(head, headSource, topMove);
            }
            else
            {
                head = getTopSubBySameSource(head, headSource);
                if (head == null)
                    return null;

                ExtCell[] subCells = head.ExtCells;
                if (subCells != null)
                {
                    head = topMove > 0 ? subCells[0] : subCells[subCells.Length - 1];
                }

                return getTopHead(head, headSource, topMove);
            }
		}

        private ExtCell getNextTopHead(ExtCell head, int topMove)
        {
            int step = topMove > 0 ? 1 : -1;

            head = head.getTopHead();
            while (head != null)
            {
                ExtCell[] subCells = head.ExtCells;
                if (subCells != null)
                {
                    int target = head.Position + step;
                    if (target >= 0 && target < subCells.Length)
                        return subCells[target];
                }
                head = head.getTopHead();
            }

            return null;
        }

        /// <summary>
        /// Besides refreshing both operands, rebinds every stored move source to the cell now found
        /// at the same row and column of its cell set. This keeps sources captured by setParameter
        /// or calculate pointing at current cell objects.
        /// </summary>
        public override void  updateExpression()
		{
			if (left != null)
			{
				left.updateExpression();
			}
			if (right != null)
			{
				right.updateExpression();
			}
			int n = leftMoveList.Count;
			for (int i = 0; i < n; i++)
			{
				ScopeMove move = (ScopeMove) leftMoveList[i];
				if (move.source != null)
				{
					move.source = move.source.CellSet.getCell(move.source.Row, move.source.Col);
				}
			}
			n = topMoveList.Count;
			for (int i = 0; i < n; i++)
			{
				ScopeMove move = (ScopeMove) topMoveList[i];
				if (move.source != null)
				{
					move.source = move.source.CellSet.getCell(move.source.Row, move.source.Col);
				}
			}
		}
		/// <summary> 位移参数</summary>
		protected internal class ScopeMove
		{
			public ScopeMove()
			{
			}
			
			
			
			
			/// <summary> 绝对位置，用数字表示，比如0,1,2,3
			/// </summary>
			public const int TYPE_ABSOLUTE = 0;
			
			/// <summary> 相对位置，由加减号组成，比如：+3,-4
			/// </summary>
			public const int TYPE_RELATIVE = 1;
			
			/// <summary> 没有具体位置，表示当前单元格的位置
			/// </summary>
			public const int TYPE_NOPOSITION = 2;
			
			/// <summary> 原始行或列</summary>
			public ExtCell source = null;
			
			/// <summary> 位移类型</summary>
			public int type;
			
			/// <summary> 具体位置</summary>
			public int position;
		}
	}
}
