/*
 * The exception keeps the cell where a circular reference was found, and its Message builds a
 * chain of SourceIds joined by dashes, starting from that cell. recursionCell and recursionNode
 * call each other. recursionCell follows a cell's expression tree and its left and top head cells.
 * recursionNode follows function parameters, cell variables and current-cell nodes back into
 * recursionCell. One visited-cell queue is shared across the whole walk, and cell (0,0) of the
 * cell set is never added to the chain.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;

namespace com.fenterel.report.engine
{
	/// <summary>
	/// 循环引用异常类
	/// </summary> 
	[ Serializable ] 
	public class CircularRefException : System.SystemException
	{
		private ExtCell cell;
		/// <summary>
		/// 返回产生异常的格子
		/// </summary>
		public virtual ExtCell Cell
		{
			get
			{
				return cell;
			}
		}

		/// <summary>
		/// 返回循环引用的格子链信息
		/// </summary>
		public override string Message
		{
			get
			{
				// A fresh queue on every read means each access to Message rebuilds the whole
				// chain. For example, if A1 references B1 and B1 references A1, with no head
				// cells, the text is A1-B1-A1- followed by the circular-reference wording.
				Queue qu = new Queue();
				return  cell.SourceId + "-" + recursionCell(cell, qu) + "存在循环引用";
			}
		}

		/// <summary>
		/// 构造一个 CircularRefException 类的实例
		/// </summary>
		/// <param name="cell"> 产生异常的格子 </param>
		public CircularRefException(ExtCell cell)
		{
			this.cell = cell;
		}
		
		/// <summary>
		/// 计算单元格时最后计算出错的格子表达式中使用的单元格名称，一级级递归回去的过程
		/// </summary>
		/// <param name="c"> 最后计算导致抛异常的格子 </param>
		/// <returns>cell所引用的 ExtCell 的SourceId</returns>
		private string recursionCell(ExtCell c, Queue list)
		{
			ExtCell cell2 = null;
			string strn = "";
			ExtCell rc0 = cell.CellSet.getCell(0, 0);

			// 检查有没有循环引用
			for (int i = 0, n = list.size(); i < n; i++)
			{
				// Returning an empty string for a cell already in the queue ends that branch,
				// which is what stops the walk from recursing forever around the cycle.
				if ((ExtCell) list.peek(i) == c)
					return strn;
			}
			
			// The cell is recorded before descending, so nested calls that reach it again stop at
			// the check above.
			list.put(c);

			// A null cell or the corner cell is still recorded as visited but adds nothing to the
			// chain.
			if (c != null && (c.Row != 0 || c.Col != 0) )
			{
				if (c.engine.expression != null)
				{
					strn += recursionNode(((Expression)c.engine.expression).Home, list) ;
				}
				cell2 = c.getLeftHead();
				if (cell2 != null && cell2 != rc0)
				{
					strn = strn + cell2.SourceId + "-";
					strn += recursionCell(cell2, list);
				}
				
				cell2 = c.getTopHead();
				if (cell2 != null && cell2 != rc0)
				{
					strn = strn + cell2.SourceId + "-";
					strn += recursionCell(cell2, list);
				}
			}
			return strn;
		}

		/// <summary>
		/// 递归查找表达式节点中引用的格子
		/// </summary>
		private string recursionNode(Node n, Queue list) 
		{
			string strn = "";
			ExtCell rc0 = cell.CellSet.getCell(0, 0);
			if (n != null)
			{
				if (n is Function)
				{
					for (int i = 0, n1 = ((Function)n).paramList.Count; i < n1; i++)
					{
						object obj = ((Function)n).paramList[i];
						if (obj != null && obj is Expression)
						{
							strn += recursionNode(((Expression)obj).Home, list);
						}
					}
				}
				else if (n is CSVariable)
				{
					// Each referenced cell contributes its SourceId and a dash, then its own
					// references are walked.
					ExtCell cel = ((CSVariable) n).Source;
					if (cel != rc0)
					{
						strn = strn + cel.SourceId + "-";
						strn += recursionCell(cel, list);
					}				
				}
				else if (n is CSCurrent)
				{
					ExtCell cel = ((CSCurrent) n).cs.Current;
					if (cel != rc0)
					{
						strn = strn + cel.SourceId + "-";
						strn += recursionCell(cel, list);
					}		
				}

				// Subtrees are walked after the node-specific handling, so operator nodes reach
				// the cells used in their operands.
				if (n.Left != null)
					strn += recursionNode(n.Left, list);
				if (n.Right != null)
					strn += recursionNode(n.Right, list);
			}
			return strn;
		}
	}
}
