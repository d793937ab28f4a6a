/*
 * Static helpers that read string properties of a CellSet for data-entry reports and either
 * rewrite them in place or turn them into JavaScript for the input page. Most scans walk every row
 * and column and skip merged cells other than the first of their area. Formulas can be copied and
 * shifted from referenced cells, and update descriptions are parsed into UpdateProp objects and
 * name lists. Auto-calc expressions are put in dependency order and emitted as recalculation code.
 * Validity descriptions become script conditions, which the check-script builders wrap in
 * alert-and-return-false blocks.
 */
namespace com.fenterel.report.input {
	using com.fenterel.report.cellset;
	using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;
	using ExpTransform = com.fenterel.report.input.ExpTransform;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Sentence = com.fenterel.bases.util.Sentence;
	using UnrepeatList = com.fenterel.bases.util.UnrepeatList;
	using System;
	using System.Text;
	using System.Collections;

	public class InputUtils {
		/// <summary>
		/// Runs two passes over the key property. First, a cell with an empty key but a refKey
		/// naming another cell receives that cell's formula, with ${n} numbers shifted and
		/// references moved by the distance between the two cells. Second, every non-empty key
		/// formula has its dollar signs removed. Cell sets flagged NewInputVersion are left
		/// untouched. The scan is row-major and writes immediately, so a cell can copy a formula
		/// that an earlier cell has just received.
		/// </summary>
		public static void resolvePropertyRef(CellSet cs, short key, short refKey, System.String refPropName) {
			if (cs.NewInputVersion)
				return;
			CellSetParser parser = new CellSetParser(cs);
			for (int i = 0; i < cs.Row; i ++) {
				for (int j = 0; j < cs.Column; j ++) { // 进行单元格指向关系的转换
					// Cells inside a merged area other than its first are skipped, here and in the
					// later scans that repeat this test.
					if (parser.isMerged(i, j) && !parser.isMergedFirstCell(i, j))
						continue;
					System.String ref_e = (System.String)cs.getPropertyValue(i, j, refKey);
					if (ref_e == null || ref_e.Trim().Length == 0)
						continue;
					else {
						
						System.String formula = (System.String)cs.getPropertyValue(i, j, key);
						if (formula == null || formula.Trim().Length == 0) {
							// 分析指向的单元格
							CellPosition cp = getRefCell(cs, ref_e); // cp不能什么都不引用，#REF!除外
							// A bad or out-of-range reference is fatal; the message shows the
							// zero-based i and j.
							if (cp == null) {
								throw new System.Exception("第" + i + "行第" + j + "列的" + refPropName + ref_e + "不正确！");
							}
							formula = (System.String)cs.getPropertyValue(cp.Row, cp.Column, key);
							if (formula == null || formula.Trim().Length == 0)
								continue;
							// 替换表达式中的引用符号
							formula = resolveDollarBrace(formula, i - cp.Row, j - cp.Column);
							ExpTransform et = new ExpTransform(formula, cs);
							et.move(i - cp.Row, j - cp.Column); // 修改引用的坐标
							cs.setPropertyValue(i, j, key, et.ToString());
						}
					}
				} // end for j
			} // end for i
			// 替换表达式中的引用符号／去符号
			for (int i = 0; i < cs.Row; i ++) {
				for (int j = 0; j < cs.Column; j ++) {
					System.String exp = (System.String)cs.getPropertyValue(i, j, key);
					if (exp == null || exp.Trim().Length == 0)
						continue;
					ExpTransform et = new ExpTransform(exp, cs);
					et.removeDollar();
					cs.setPropertyValue(i, j, key, et.ToString());
				}
			}
		}
		/// <summary>
		/// Resolves a reference string to a position inside the sheet, or returns null. After
		/// trimming and uppercasing, "#REF!" gives null and a bare integer N gives CellPosition(N,
		/// 0). An all-letter name gets "0" appended before parsing, and anything else is parsed as
		/// cell notation with parse errors swallowed. A position beyond the sheet's row or column
		/// count is also null.
		/// </summary>
		private static CellPosition getRefCell(CellSet cs, System.String _ref) {
			CellPosition cp = null;
			_ref = _ref.Trim().ToUpper();
			if (_ref.StartsWith("#REF!"))
				return null;
			try {
				cp = new CellPosition(System.Int32.Parse(_ref), 0);
			}
			catch (System.Exception) {
				if (isAllLetter(_ref))
					cp = new CellPosition(_ref + "0");
				else {
					try {
						cp = new CellPosition(_ref);
					}
					catch (System.Exception) {
					}
				}
			}
			if (cp != null && (cp.Row >= cs.Row || cp.Row < 0 || cp.Column >= cs.Column || cp.Column < 0))
			{
				cp = null;
			}
			return cp;
		}
		private static bool isAllLetter(System.String s) {
			int length = s.Length;
			for (int i = 0; i < length; ++ i) {
				char c = s[i];
				if (!System.Char.IsLetter(c))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Collects an UpdateProp for each non-empty update description in row-major order. A
		/// description starting with "#REF!" aborts the whole scan with an exception.
		/// </summary>
		public static System.Collections.ArrayList getUpdates(CellSet cs) {
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			CellSetParser parser = new CellSetParser(cs);
			for (int i = 0; i < cs.Row; i ++) {
				for (int j = 0; j < cs.Column; j ++) {
					if (parser.isMerged(i, j) && !parser.isMergedFirstCell(i, j))
						continue;
					System.String updateDescription = (System.String)cs.getPropertyValue(i, j, CellSet.UPDATE_DESCRIPTION);
					if (updateDescription == null || updateDescription.Trim().Length == 0)
						continue;
					// 分析更新属性
					UpdateProp up;
					if (updateDescription.StartsWith("#REF!")) {
						throw new System.Exception("第" + i + "行第" + j + "列的更新设置" + updateDescription + "不正确！");
					}
					
					{
						up = new UpdateProp(updateDescription);
						list.Add(up);
						com.fenterel.bases.util.Logger.debug("第" + i + "行第" + j + "列的更新属性：" + updateDescription);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Gathers the comma-separated key values of every update entry into the returned
		/// UnrepeatList, trimmed and uppercased, e.g. " a1 , b2" adds "A1" and "B2". Each cell's
		/// description is handed to UpdateProp without an emptiness check, and its UpdateCount
		/// decides how many entries are read.
		/// </summary>
		public static UnrepeatList getKeyCells(CellSet cellset) {
			UnrepeatList al = new UnrepeatList();
			CellSetParser parser = new CellSetParser(cellset);
			for (int i = 0; i < cellset.Row; i ++) {
				for (int j = 0; j < cellset.Column; j ++) {
					if (parser.isMerged(i, j) && !parser.isMergedFirstCell(i, j))
						continue;
					System.String updateDescription = (System.String)cellset.getPropertyValue(i, j, CellSet.UPDATE_DESCRIPTION);
					UpdateProp up = new UpdateProp(updateDescription);
					int count = up.UpdateCount;
					for (int k = 0; k < count; k ++) {
						ArgumentTokenizer at = new ArgumentTokenizer(up.getKeyValue(k), ',');
						while (at.hasMoreTokens()) {
							al.Add(at.nextToken().Trim().ToUpper());
						}
					}
				}
			}
			return al;
		}
		/// <summary>
		/// Same walk as getKeyCells, but reads each entry's update values instead of its key
		/// values.
		/// </summary>
		public static UnrepeatList getUpdatableCells(CellSet cellset) {
			UnrepeatList al = new UnrepeatList();
			CellSetParser parser = new CellSetParser(cellset);
			for (int i = 0; i < cellset.Row; i ++) {
				for (int j = 0; j < cellset.Column; j ++) {
					if (parser.isMerged(i, j) && !parser.isMergedFirstCell(i, j))
						continue;
					System.String updateDescription = (System.String)cellset.getPropertyValue(i, j, CellSet.UPDATE_DESCRIPTION);
					UpdateProp up = new UpdateProp(updateDescription);
					int count = up.UpdateCount;
					for (int k = 0; k < count; k ++) {
						ArgumentTokenizer at = new ArgumentTokenizer(up.getUpdateValue(k), ',');
						while (at.hasMoreTokens()) {
							al.Add(at.nextToken().Trim().ToUpper());
						}
					}
				}
			}
			return al;
		}
		/// <summary>
		/// Returns one string per auto-calc cell, in the form "CELL=expression||||,,DEP1,DEP2,". A
		/// cell is placed after any other calculated cell it reads. Its dependency list holds the
		/// direct references plus, through Cells_Cells, the lists already built for cells it reads,
		/// so dependencies of earlier-emitted cells are included transitively.
		/// </summary>
		public static System.Collections.ArrayList getAutoCalcList(CellSet cellset) {
			System.Collections.ArrayList cells = new System.Collections.ArrayList();
			System.Collections.ArrayList calcs = new System.Collections.ArrayList();
			CellSetParser parser = new CellSetParser(cellset);
			// 获得所有设置自动计算表达式的单元格
			for (int i = 1; i < cellset.Row; i ++) {
				for (int j = 1; j < cellset.Column; j ++) {
					if (parser.isMerged(i, j) && !parser.isMergedFirstCell(i, j))
						continue;
					System.String calcExp = (System.String)cellset.getPropertyValue(i, j, CellSet.AUTO_CALC_EXP);
					if (calcExp == null || calcExp.Trim().Length == 0)
						continue;
					if (calcExp.StartsWith("#REF!")) {
						throw new System.Exception("第" + i + "行第" + j + "列的填报时计算表达式" + calcExp + "不正确！");
					}
					calcExp = calcExp.Trim();
					cells.Add(ExcelNotation.toExcelNotation(i, j));
					calcs.Add(calcExp);
				}
			}
			System.Collections.ArrayList ret = new System.Collections.ArrayList(cells.Count);
			System.Collections.Hashtable Cells_Cells = new System.Collections.Hashtable(cells.Count); // 考虑性能，借助hashtable暂存相关性   //对每一个单元格CELL_1设定一个值（个数）CELL_2,内容为CELL_2所引用的所有单元格,如果CELL_1的内容有修改,则说明单元格CELL_2本身就不需要排序,直接顺次计算即可.此值主要是在用到循环引用的时候判断！

			// 注意循环引用的处理
			int itr = 0;
			// Works as a queue: the head is emitted if none of the calculated cells it reads is
			// still queued, otherwise it moves to the tail. Example: with B2 = B3*2, B3 = C3+1 and
			// C3 plain, B2 goes to the back, B3 is emitted with ",,C3,", then B2 with ",,B3,C3,".
			while (cells.Count > 0) {
				// A cycle never empties the queue, so after 20000 iterations the remaining cell =
				// expression pairs are reported in the exception. The head is still in cells while
				// its references are checked, so a cell that reads itself also ends here.
				if (itr > 20000) { // 执行过程中的死循环，无法执行
					System.String cellExps = "";
					for (int i = 0; i < calcs.Count; i ++) {
						cellExps += (System.String)cells[i] + " = " + (System.String)calcs[i] + ",";
					}
					cellExps = cellExps.Substring(0, (cellExps.Length - 1) - (0));
					throw new System.Exception("填报时计算表达式" + cellExps + "中有循环引用！");
				}
				System.String ecell = (System.String)cells[0];
				System.String exp = (System.String)calcs[0];
				// The list starts with ",," so stored lists can be appended after Substring(2)
				// drops their own prefix.
				System.String expCells = ",,";
				ExpTransform et = new ExpTransform(exp, cellset); // 取得表达式中的所依赖的单元格 Excel标记法
				System.Collections.ArrayList parts = et.Parts;
				bool circle = false;
				for (int i = 0; i < parts.Count; i ++) {
					if (!et.isValidCell(i))
						continue;
					System.String part = (System.String)parts[i];
					part = part.ToUpper();
					expCells = expCells + part + ",";
					System.String xCell = (System.String)Cells_Cells[part];	// 表达式xCell的内容
					if (xCell != null)
						expCells += xCell.Substring(2);
					// 判断引用的单元格中是否设置了计算表达式
					CellPosition cp = new CellPosition(part);
					System.String partCalcExp = (System.String)cellset.getPropertyValue(cp.Row, cp.Column, CellSet.AUTO_CALC_EXP);
					if (partCalcExp != null && partCalcExp.Trim().Length > 0) {
						// 判断引用单元格是否被排在本单元格之前
						if (cells.Contains(part)) {
							circle = true;
							break;
						}
					}
				}
				cells.RemoveAt(0);
				calcs.RemoveAt(0);
				if (circle) {
					cells.Add(ecell);
					calcs.Add(exp);
				}
				else {
					ret.Add(ecell + "=" + exp + "||||" + expCells);
					Cells_Cells[ecell] = expCells;
				}
				itr ++;
			}
			return ret;
		}
		/// <summary>
		/// Turns each getAutoCalcList entry into a JavaScript block. When the changed cell's name,
		/// held in the script variable cellName, appears in the entry's dependency list, the block
		/// recomputes the expression into value and writes it to the target element, swallowing
		/// script errors. Blocks keep the dependency order, so a calculated input is refreshed
		/// before the cells that read it.
		/// </summary>
		public static System.String createAutoCalcScript(CellSet cellset, System.String reportName, bool inNS) {
			System.Collections.ArrayList cells = getAutoCalcList(cellset);
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			buf.Append("\t\tvar value, cells;\n");
			for (int i = 0; i < cells.Count; i ++) {
				System.String ecellexpAndCells = (System.String)cells[i];
				// The cell name ends at the first "=" and the expression ends at "||||", matching
				// the string built in getAutoCalcList.
				int start = ecellexpAndCells.IndexOf("=");
				System.String ecell = ecellexpAndCells.Substring(0, (start) - (0));
				ecellexpAndCells = ecellexpAndCells.Substring(start + 1);
				start = ecellexpAndCells.IndexOf("||||");
				System.String expCells = ecellexpAndCells.Substring(start + 4);
				ecellexpAndCells = ecellexpAndCells.Substring(0, (start) - (0));
				buf.Append("\t\tcells = \"" + expCells + "\";\n");
				// Wrapping cellName in commas matches whole names only: ",A1," is found in
				// ",,A1,B2," but not in ",,A10,".
				buf.Append("\t\tif( cells.indexOf( ',' + cellName + ',' ) >= 0 ) {\n");
				
				buf.Append("\t\t\ttry { value = ");
				ExpTransform et = new ExpTransform(ecellexpAndCells, cellset);
				// inNS selects element access through document.getElementById on reportName_CELL
				// ids; otherwise elements are addressed by the global name reportName_CELL. In
				// both templates [EXCELNOTATION] stands for each referenced cell name.
				if (inNS) {
					et.replaceExcelNotation("_parseValue( document.getElementById( '" + reportName + "_[EXCELNOTATION]' ) )", "document.getElementById( '" + reportName + "_[EXCELNOTATION]' ).value");
					buf.Append(et.ToString() + ";\n");
					buf.Append("\t\t\t\tdocument.getElementById( '" + reportName + "_" + ecell + "' ).attributes.getNamedItem( 'value' ).value = value + \"\";\n");
					buf.Append("\t\t\t\tdocument.getElementById( '" + reportName + "_" + ecell + "' ).innerHTML = value + \"\";\n");
					buf.Append("\t\t\t\t_formatCalcValue( document.getElementById( '" + reportName + "_" + ecell + "' ) );\n");
				}
				else {
					et.replaceExcelNotation("_parseValue( " + reportName + "_[EXCELNOTATION] )", reportName + "_[EXCELNOTATION].value");
					buf.Append(et.ToString() + ";\n");
					buf.Append("\t\t\t\t" + reportName + "_" + ecell + ".value = value + \"\";\n");
					buf.Append("\t\t\t\t" + reportName + "_" + ecell + ".innerText = value;\n");
					buf.Append("\t\t\t\t_formatCalcValue( " + reportName + "_" + ecell + " );\n");
				}
				
				buf.Append("\t\t\t}catch(e1){}\n");
				buf.Append("\t\t}\n");
			}
			return buf.ToString();
		}
		
		public static System.Collections.Hashtable getValidInfo(CellSet cellset) {
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			CellSetParser parser = new CellSetParser(cellset);
			for (int i = 0; i < cellset.Row; i ++) {
				for (int j = 0; j < cellset.Column; j ++) {
					if (parser.isMerged(i, j) && !parser.isMergedFirstCell(i, j))
						continue;
					System.String validDesc = (System.String)cellset.getPropertyValue(i, j, CellSet.VALID_DESCRIPTION);
					if (validDesc == null || validDesc.Trim().Length == 0) {
						continue;
					}
					if (validDesc.StartsWith("#REF!")) {
						throw new System.Exception("第" + i + "行第" + j + "列的数据有效性表达式" + validDesc + "不正确！");
					}
					validDesc = resolveDollarBrace(validDesc, 0, 0);
					
					ArgumentTokenizer at = new ArgumentTokenizer(validDesc, '\u0001');
					while (at.hasMoreTokens()) {
						ArgumentTokenizer subAt = new ArgumentTokenizer(at.nextToken(), '\0');
						System.String exp = subAt.nextToken();
						System.String description = subAt.nextToken();
						
						exp = replaceEqual(exp, 0);
						exp = Sentence.replace(exp, "<>", "!=", 2);
						exp = Sentence.replace(exp, " and ", " && ", 3);
						exp = Sentence.replace(exp, " or ", " || ", 3);
						hash[exp] = description;
					}
				}
			}
			return hash;
		}
		/// <summary>
		/// Returns a JavaScript function body with one if-block per condition from getValidInfo,
		/// followed by a final return true. Each block alerts the description when its condition is
		/// false and returns false. Block order follows Hashtable enumeration, not cell order.
		/// </summary>
		public static System.String createCheckValidScript(CellSet cellset, System.String reportName, bool inNS) {
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			System.Collections.Hashtable hash = getValidInfo(cellset);
			System.Collections.IEnumerator iterator = hash.GetEnumerator();
			while (iterator.MoveNext()) {
				System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)iterator.Current;
				System.String expression = (System.String)de.Key;
				System.String desc = (System.String)hash[(System.Object)expression];
				ExpTransform et = new ExpTransform(expression, cellset);
				if (inNS) {
					et.replaceExcelNotation("_parseValue( document.getElementById( '" + reportName + "_[EXCELNOTATION]' ) )", "document.getElementById( '" + reportName + "_[EXCELNOTATION]' ).attributes.getNamedItem( \"value\" ).value");
				}
				else {
					et.replaceExcelNotation("_parseValue( " + reportName + "_[EXCELNOTATION] )", reportName + "_[EXCELNOTATION].value");
				}
				buf.Append("\t\tif( ! ( " + et.ToString() + " ) ) {\n");
				if (desc.Trim().Length > 0)
					buf.Append("\t\t\talert( '" + desc.Replace("\\", "\\\\").Replace("'", "\\'") + "' );\n");
				buf.Append("\t\t\treturn false;\n");
				buf.Append("\t\t}\n");
			}
			buf.Append("\t\treturn true;\n");
			return buf.ToString();
		}
		
		/// <summary>
		/// Doubles each lone "=" from start onward and leaves "==", "!=", "&gt;=" and "&lt;="
		/// alone, recursing once per "=" found. Example: "A1=B1 or C1&gt;=2" becomes "A1==B1 or
		/// C1&gt;=2". In "==" the first sign is kept because of the character after it and the
		/// second because of the character before it.
		/// </summary>
		public static System.String replaceEqual(System.String exp, int start) {
			int ndx = Sentence.indexOf(exp, "=", start, 2);
			if (ndx >= 0) {
				System.Boolean pd = true;
				if (ndx > 0) {
					char cBefore = exp[ndx - 1];
					if (cBefore == '=' || cBefore == '!' || cBefore == '>' || cBefore == '<')
						pd = false;
				}
				if (ndx < exp.Length - 1) {
					char cAfter = exp[ndx + 1];
					if (cAfter == '=')
						pd = false;
				}
				if (pd) {
					exp = exp.Substring(0, (ndx) - (0)) + "==" + exp.Substring(ndx + 1);
					// Resuming past the inserted pair keeps the new second "=" from being examined
					// again.
					start = ndx + 2;
					return replaceEqual(exp, start);
				}
				else {
					start = ndx + 1;
					return replaceEqual(exp, start);
				}
			}
			else
				return exp;
		}
		
		/// <summary>
		/// Replaces each ${n} holding an integer with n plus the offset. The offset is rowMove, or
		/// colMove when rowMove is zero, so only one of them applies. Example: "${3}+1" with
		/// rowMove 2 gives "5+1", and with both zero it gives "3+1". Non-integer content is left in
		/// place and the search resumes after its brace; an unclosed "${" ends the scan.
		/// </summary>
		private static System.String resolveDollarBrace(System.String src, int rowMove, int colMove) {
			int move = rowMove;
			if (move == 0)
				move = colMove;
			int from = 0;
			while (true) {
				int start = src.IndexOf("${", from);
				if (start < 0)
					return src;
				int end = src.IndexOf("}", start);
				if (end < 0)
					return src;
				System.String s = src.Substring(start + 2, (end) - (start + 2));
				try {
					int i = System.Int32.Parse((System.String)s.Trim());
					i += move;
					src = src.Substring(0, (start) - (0)) + (System.Int32)i + src.Substring(end + 1);
					from = start;
				}
				catch (System.Exception) {
					from = end + 1;
				}
			}
		}
		/// <summary>
		/// Single-cell variant of getValidInfo that reads only the given cell and does not check
		/// for merging. It keeps only entries whose third '\0'-separated part equals "1". An empty
		/// or missing description gives an empty map.
		/// </summary>
		public static System.Collections.Hashtable getValidInfo(CellSet cellset, int row, int col) {
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			CellSetParser parser = new CellSetParser(cellset);
			System.String validDesc = (System.String)cellset.getPropertyValue(row, col, CellSet.VALID_DESCRIPTION);
			if (validDesc == null || validDesc.Trim().Length == 0) {
				return hash;
			}
			if (validDesc.StartsWith("#REF!")) {
				throw new System.Exception("第" + row + "行第" + col + "列的数据有效性表达式" + validDesc + "不正确！");
			}
			validDesc = resolveDollarBrace(validDesc, 0, 0);
			
			ArgumentTokenizer at = new ArgumentTokenizer(validDesc, '\u0001');
			while (at.hasMoreTokens()) {
				ArgumentTokenizer subAt = new ArgumentTokenizer(at.nextToken(), '\0');
				System.String exp = subAt.nextToken();
				System.String description = subAt.nextToken();
				if (!subAt.hasMoreTokens())
					continue;
				System.String flag = subAt.nextToken();
				if (!flag.Equals("1"))
					continue;
				
				exp = replaceEqual(exp, 0);
				exp = Sentence.replace(exp, "<>", "!=", 2);
				exp = Sentence.replace(exp, " and ", " && ", 3);
				exp = Sentence.replace(exp, " or ", " || ", 3);
				hash[exp] = description;
			}
			
			return hash;
		}
		/// <summary>
		/// Builds the same script as the sheet-wide overload for one cell, except that a cell with
		/// no conditions yields an empty string instead of a lone return true.
		/// </summary>
		public static System.String createCheckValidScript(CellSet cellset, System.String reportName, int row, int col, bool inNS) {
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			System.Collections.Hashtable hash = getValidInfo(cellset, row, col);
			if (hash.Count == 0)
				return "";
			System.Collections.IEnumerator iterator = hash.GetEnumerator();
			while (iterator.MoveNext()) {
				System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)iterator.Current;
				System.String expression = (System.String)de.Key;
				System.String desc = (System.String)hash[(System.Object)expression];
				ExpTransform et = new ExpTransform(expression, cellset);
				if (inNS) {
					et.replaceExcelNotation("_parseValue( document.getElementById( '" + reportName + "_[EXCELNOTATION]' ) )", "document.getElementById( '" + reportName + "_[EXCELNOTATION]' ).attributes.getNamedItem( \"value\" ).value");
				}
				else {
					et.replaceExcelNotation("_parseValue( " + reportName + "_[EXCELNOTATION] )", reportName + "_[EXCELNOTATION].value");
				}
				buf.Append("\t\tif( ! ( " + et.ToString() + " ) ) {\n");
				if (desc.Trim().Length > 0)
					buf.Append("\t\t\talert( '" + desc.Replace("\\", "\\\\").Replace("'", "\\'") + "' );\n");
				buf.Append("\t\t\treturn false;\n");
				buf.Append("\t\t}\n");
			}
			buf.Append("\t\treturn true;\n");
			return buf.ToString();
		}
		/// <summary>
		/// Like createCheckValidScript, but cell references are rewritten by
		/// ExpTransform.replaceParamExcelNotation with formName instead of the element templates.
		/// </summary>
		public static System.String createParamCheckValidScript(CellSet cellset, System.String formName) {
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			System.Collections.Hashtable hash = getValidInfo(cellset);
			System.Collections.IEnumerator iterator = hash.GetEnumerator();
			while (iterator.MoveNext()) {
				System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)iterator.Current;
				System.String expression = (System.String)de.Key;
				System.String desc = (System.String)hash[(System.Object)expression];
				ExpTransform et = new ExpTransform(expression, cellset);
				et.replaceParamExcelNotation(formName);
				buf.Append("\t\tif( ! ( " + et.ToString() + " ) ) {\n");
				if (desc.Trim().Length > 0)
					buf.Append("\t\t\talert( '" + desc.Replace("\\", "\\\\").Replace("'", "\\'") + "' );\n");
				buf.Append("\t\t\treturn false;\n");
				buf.Append("\t\t}\n");
			}
			buf.Append("\t\treturn true;\n");
			return buf.ToString();
		}
		/// <summary>
		/// Single-cell form of createParamCheckValidScript; it returns an empty string when the
		/// cell has no flagged conditions.
		/// </summary>
		public static System.String createParamCheckValidScript(CellSet cellset, System.String formName, int row, int col) {
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			System.Collections.Hashtable hash = getValidInfo(cellset, row, col);
			if (hash.Count == 0)
				return "";
			System.Collections.IEnumerator iterator = hash.GetEnumerator();
			while (iterator.MoveNext()) {
				System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)iterator.Current;
				System.String expression = (System.String)de.Key;
				System.String desc = (System.String)hash[(System.Object)expression];
				ExpTransform et = new ExpTransform(expression, cellset);
				et.replaceParamExcelNotation(formName);
				buf.Append("\t\tif( ! ( " + et.ToString() + " ) ) {\n");
				if (desc.Trim().Length > 0)
					buf.Append("\t\t\talert( '" + desc.Replace("\\", "\\\\").Replace("'", "\\'") + "' );\n");
				buf.Append("\t\t\treturn false;\n");
				buf.Append("\t\t}\n");
			}
			buf.Append("\t\treturn true;\n");
			return buf.ToString();
		}
	}
}
