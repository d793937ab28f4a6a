/*
 * Splits an expression into tokens kept in parts: whole quoted strings, identifiers, and single
 * other characters. Each public method then rewrites cell-reference tokens in place, checking them
 * against the cell set's row and column counts. move shifts references, honouring $ markers;
 * removeDollar strips the markers; replaceExcelNotation wraps references in template text; and
 * replaceParamExcelNotation turns them into form-field paths. ToString joins the tokens back
 * together, so any change made by these methods shows up in the returned text.
 */
using System;
using System.Collections;
using System.Text;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;

namespace com.fenterel.report.input
{
	/// <summary> 完成表达式保存格式 和编辑格式的转换
	/// 其中保存格式的表达式格式不受调整格式的影响
	/// 例如A($2001, A3)
	/// 而编辑格式表达式和实际现实在编辑框内的格式一至
	/// 如果$2001是rq001的rq号 转换成编辑格式就是
	/// A(A1, A3)
	/// 如果前面A1的rq号是rq002  "$rq002
	/// A($2002, A3)
	/// 用户选择不同的格式编辑就是不同格式的表达式
	/// 前两种格式的区别就在$符，没有则为调整格式
	/// </summary>
	public class ExpTransform
	{
		private CellSet cs;
		
		/// <summary>
		/// Tokens are stored in source order. Parts returns this live list, so edits made through
		/// it change later calls and ToString.
		/// </summary>
		private System.Collections.ArrayList parts = new System.Collections.ArrayList();
		virtual public System.Collections.ArrayList Parts
		{
			get
			{
				return parts;
			}
			
		}
		
		public ExpTransform(System.String exp, CellSet cs)
		{
			this.cs = cs;
			// A null expression is treated as empty and produces no tokens.
			if (exp == null)
				exp = "";
			System.Int32 end = exp.Length;
			System.Int32 i = 0;
			while (i < end)
			{
				System.Char ch = exp[i];
				if (ch == '\'' || ch == '\"')
				{
					// scanQuotation gives the index of the matching closing quote, with backslash
					// as the escape character, or a negative value when none exists. The token
					// keeps both quotes.
					System.Int32 k = Sentence.scanQuotation(exp, i, '\\');
					if (k < 0)
					{
						throw new System.Exception("表达式" + exp + "中引号不匹配！");
					}
					add(exp.Substring(i, k + 1 - i));
					i = k + 1;
					continue;
				}
				else if (com.fenterel.bases.util.Character.isJavaIdentifierStart(ch))
				{
					// The identifier runs from i through k inclusive. When k reaches the last
					// index or beyond, the rest of the string is taken instead, so Substring never
					// overruns.
					System.Int32 k = Sentence.scanIdentifier(exp, i);
					System.String word = "";
					if (k < end - 1)
					{
						word = exp.Substring(i, k + 1 - i);
					}
					else
						word = exp.Substring(i);
					add(word);
					i = k + 1;
				}
				else
				{
					// Every other character, such as '(', ',' or a space, becomes its own
					// one-character token.
					add(System.Convert.ToString(ch));
					i++;
					continue;
				}
			}
		}
		
		private void  add(System.String s)
		{
			parts.Add(s);
		}
		
		public virtual void  move(System.Int32 deltaRow, System.Int32 deltaCol)
		{
			// The counts are turned into the largest valid indexes, so references must stay within
			// 0..Row-1 and 0..Column-1.
			System.Int32 rowCount = cs.Row - 1;
			System.Int32 colCount = cs.Column - 1;
			for (System.Int32 i = 0; i < parts.Count; i++)
			{
				System.String excelNotation = (System.String) parts[i];
				// A token that starts with $ is never moved.
				if (excelNotation.StartsWith("$"))
				{
					continue;
				}
				
				System.Boolean rowFixed = false;
				System.Boolean columnFixed = false;
				
				System.Int32 dollarPos = excelNotation.IndexOf("$");
				// A $ at the end of the token fixes the row, and a $ elsewhere after the first
				// character fixes the column. The marker is removed before validation, so the
				// rewritten reference is written back without it.
				if (dollarPos > 0)
				{
					if (dollarPos == excelNotation.Length - 1)
						rowFixed = true;
					else
						columnFixed = true;
					excelNotation = removeDollar(excelNotation);
				}
				
				if (ExcelNotation.isValidExcelNotation(excelNotation))
				{
					CellPosition pos = ExcelNotation.toCellPosition(excelNotation);
					// A reference already outside the cell set is skipped. One that the shift
					// would push outside is left as originally written, not clamped.
					if (pos.Row > rowCount || pos.Column > colCount)
						continue; // 说明这个元素根本不在这个范围内
					if (!rowFixed)
						pos.addRow(deltaRow);
					if (!columnFixed)
						pos.addColumn(deltaCol);
					if (pos.Row < 0 || pos.Column < 0 || pos.Row > rowCount || pos.Column > colCount)
						continue;
					parts[i] = ExcelNotation.toExcelNotation(pos.Row, pos.Column);
				}
			}
		}
		
		public virtual void  removeDollar()
		{
			for (System.Int32 i = 0; i < parts.Count; i++)
			{
				System.String excelNotation = (System.String) parts[i];
				
				System.Int32 dollarPos = excelNotation.IndexOf("$");
				// Every $ is stripped, leading ones included. The result is kept only if it is a
				// valid cell notation; otherwise the token stays as it was.
				if (dollarPos >= 0)
				{
					excelNotation = removeDollar(excelNotation);
					if (ExcelNotation.isValidExcelNotation(excelNotation))
					{
						parts[i] = excelNotation;
					}
				}
			}
		}
		
		private System.String removeDollar(System.String src)
		{
			src = StringUtils.replace(src, "$", "");
			return src;
		}
		
		public virtual void  replaceExcelNotation(System.String str, System.String dotEndStr)
		{
			for (System.Int32 i = 0; i < parts.Count; i++)
			{
				System.String excelNotation = (System.String) parts[i];
				// Only in-range cell tokens are replaced. If the next token is ".", dotEndStr is
				// used instead of str, and "[EXCELNOTATION]" in the chosen template becomes the
				// upper-cased reference.
				if (isValidCell(i))
				{
					System.String s = str;
					if (i < parts.Count - 1 && ".".Equals((System.String) parts[i + 1]))
					{
						s = dotEndStr;
					}
					s = Sentence.replace(s, "[EXCELNOTATION]", excelNotation.ToUpper(), 19);
					parts[i] = s;
				}
			}
		}
		
		public virtual void  replaceParamExcelNotation(System.String formName)
		{
			System.Int32 i = 0;
			while (i < parts.Count)
			{
				System.String excelNotation = (System.String) parts[i];
				if (isValidCell(i))
				{
					CellPosition pos = ExcelNotation.toCellPosition(excelNotation);
					// The cell's property 4702 supplies the field name; a null or blank value
					// leaves the token unchanged.
					System.String name = (System.String) cs.getPropertyValue(pos.Row, pos.Column, (short) 4702);
					if (name == null || name.Trim().Length == 0)
					{
						i++;
						continue;
					}
					// For formName "f1" and a name of " qty ", the token becomes
					// "document.f1.qty.value".
					parts[i] = "document." + formName + "." + name.Trim() + ".value";
				}
				i++;
			}
		}
		
		public override System.String ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (System.Int32 i = 0; i < parts.Count; i++)
			{
				sb.Append((System.String) parts[i]);
			}
			return sb.ToString();
		}
		
		public virtual System.Boolean isValidCell(System.Int32 partIndex)
		{
			System.String excelNotation = (System.String) parts[partIndex];
			if (!ExcelNotation.isValidExcelNotation(excelNotation))
				return false;
			CellPosition pos = new CellPosition(excelNotation);
			// Row and Column act as exclusive upper bounds here, the same range that move checks
			// with Row-1 and Column-1.
			return pos.Row >= 0 && pos.Row < cs.Row && pos.Column >= 0 && pos.Column < cs.Column;
		}
	}
}
