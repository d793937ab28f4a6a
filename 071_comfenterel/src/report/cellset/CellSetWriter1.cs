/*
 * Writes a CellSet as line-based text: a version line, then the row and column counts, then one
 * <row-col> … </> block per cell. Row 0, column 0 and cell (1,1) are written in full. Every other
 * cell is compared with its left or upper neighbour, and only the properties that differ are
 * written, behind a reference line. Expression properties are always written in full on a 4: line.
 * A nested report found in a cell is written into sb_sub and emitted in a <sub> section before the
 * block closes. Before any cell is written, write stores a hex digest of cs.HashValue in A1 under
 * key 9998, which changes the cell set itself.
 */
namespace com.fenterel.report.cellset
{
	using System;
	using System.IO;
	using System.Text;
	
	using com.fenterel.bases.util;

	/// <summary> 报表集的序列化程序
	/// 
	/// </summary>
	public class CellSetWriter1
	{
		/// <summary>
		/// Holds the result of comparing one cell with a neighbour: refCount counts equal
		/// properties, selfKept lists the cell's own key=value pairs separated by ;, and cannotRef
		/// lists the neighbour-only keys separated by commas.
		/// </summary>
		private class RefResult
{
	public RefResult(CellSetWriter1 enclosingInstance)
	{
		InitBlock(enclosingInstance);
	}
	private void  InitBlock(CellSetWriter1 enclosingInstance)
	{
		this.enclosingInstance = enclosingInstance;
	}

	/// <summary>
	/// The caller compares refCount values to choose between the left and upper neighbours.
	/// </summary>
	public int refCount = 0; //引用属性个数

	//可以参照的属性和值
	//以“;”为分隔符
	//格式:   属性名=属性值;属性名=属性值......
	public System.String selfKept;

	//不可以参照的属性
	public System.String cannotRef;

	private CellSetWriter1 enclosingInstance;
	public CellSetWriter1 Enclosing_Instance
	{
		get
		{
			return enclosingInstance;
		}

	}

} //end of RefResult;
		
		private CellSet cs;
		private System.String prefix;
		/// <summary>
		/// Set to null at the start of each cell. writeSubReport replaces it, so only the last
		/// nested report found in a cell is emitted.
		/// </summary>
		private System.Text.StringBuilder sb_sub = null;


		public CellSetWriter1(CellSet cs)
		{
			this.cs = cs;
			prefix = "";
		}
		
		public CellSetWriter1(CellSet cs, System.String prefix)
		{
			this.cs = cs;
			this.prefix = prefix;
		}

		/// <summary>
		/// Turns the first 16 bytes into 32 uppercase hex characters: 48 + j gives 0 to 9 and 55 +
		/// j gives A to F. A byte of -1 gives FF, because masking with 0xF drops the sign bits. An
		/// array shorter than 16 bytes throws.
		/// </summary>
		private static System.String byteHEX(sbyte[] ib)
		{
			System.Text.StringBuilder hex = new System.Text.StringBuilder(32);
			for (int i = 0; i < 16; i++)
			{
				int j = (int) ((sbyte) (ib[i] >> 4 & 0xf));
				if (j < 10)
				{
					hex.Append((char) (48 + j));
				}
				else
				{
					hex.Append((char) (55 + j));
				}
				j = ib[i] & 0xF;
				if (j < 10)
				{
					hex.Append((char) (48 + j));
				}
				else
				{
					hex.Append((char) (55 + j));
				}
			}
			return hex.ToString();
		}

		
		/// <summary> 对报表内容进行序列化操作
		/// 
		/// </summary>
		public virtual void  write(TextWriter pw)
		{
			pw.WriteLine(prefix + "version=1.0");
			
			//得到报表的总行数和列数
			int rowCount = cs.Row;
			int colCount = cs.Column;

            // 将md5值写入A1单元格
            // 属性代号为9998
            Cell A1 = cs.getCell(0, 0);
            // The digest is stored before row 0 is written, so it appears in A1's 3: line.
            A1.setValue(9998, byteHEX(cs.HashValue));

			pw.WriteLine(prefix + rowCount + "," + colCount);

			//首行
			for (int col = 0; col < colCount; col++)
			{
				sb_sub = null;
				pw.WriteLine(prefix + "<0-" + col + ">");
				this.writeCell(0, col, false, pw);
				this.writeCell(0, col, true, pw);
				if (sb_sub!=null)
				{
					pw.WriteLine(prefix + "	<sub>");
					pw.Write(sb_sub.ToString());
					pw.WriteLine(prefix + "	</sub>");
				}
				pw.WriteLine(prefix + "</>");
			}
			
			//第二行到最后一行
			for (int row = 1; row < rowCount; row++)
			{
				//首列

				sb_sub = null;
				pw.WriteLine(prefix + "<" + row + "-0>");
				this.writeCell(row, 0, false, pw);
				this.writeCell(row, 0, true, pw);
				if (sb_sub!=null)
				{
					pw.WriteLine(prefix + "	<sub>");
					pw.Write(sb_sub.ToString());
					pw.WriteLine(prefix + "	</sub>");
				}
				pw.WriteLine(prefix + "</>");
				
				//第二列到最后一列

				for (int col = 1; col < colCount; col++)
				{
					sb_sub = null;
					pw.WriteLine(prefix + "<" + row + "-" + col + ">");
                    
                    // References are only made to cells in row 1 or below and column 1 or further
                    // right, so (1,1) has no neighbour to use and is written in full.
                    if (row == 1 && col == 1)
					{
						this.writeCell(row, col, false, pw);
					}
					else 
					{
						if (row == 1)
						{
							// In row 1 only the left neighbour can be used; refSource 1 marks left
							// and 0 marks above.
							RefResult refResult = getRefResult(row, col - 1, row, col);
							if (refResult == null)
							{
								this.writeCell(row, col, false, pw);
							}
							else 
							{
								writeRefResult(refResult, 1, pw);
							}
						}
						else if (col == 1)
						{
							RefResult refResult = getRefResult(row - 1, col, row, col);
							if (refResult == null)
							{
								this.writeCell(row, col, false, pw);
							}
							else 
							{
								writeRefResult(refResult, 0, pw);
							}
						}
						else
						{
							RefResult refLeft = getRefResult(row, col - 1, row, col);
							RefResult refJacent = getRefResult(row - 1, col, row, col);
							//属性都不参照时
							if (refLeft == null && refJacent == null)
							{
								this.writeCell(row, col, false, pw);
							}
							else 
							{
								if (refJacent == null)
								{
									writeRefResult(refLeft, 1, pw);
								}
								else if (refLeft == null)
								{
									writeRefResult(refJacent, 0, pw);
								}
								else if (refLeft.refCount > refJacent.refCount)
								{
									writeRefResult(refLeft, 1, pw);
								}
								else
								{
									writeRefResult(refJacent, 0, pw);
								}
							}
						}
					}
					
					//写入条件属性值信息
					this.writeCell(row, col, true, pw);
					if (sb_sub!=null)
					{
						pw.WriteLine(prefix + "	<sub>");
						pw.Write(sb_sub.ToString());
						pw.WriteLine(prefix + "	</sub>");
					}
					//结束单元格

					pw.WriteLine(prefix + "</>");
				}
			} // for
			pw.Flush();
		}

		private void  writeSubReport(CellSet sub)
		{
			StringWriter w = new StringWriter();
			CellSetWriter writer = new CellSetWriter(sub);
			// The nested report is written by CellSetWriter with two more tabs of indent, and the
			// result replaces sb_sub.
			writer.write(w,prefix+"		");
			sb_sub = w.GetStringBuilder();
		}

		private void  writeCell(int row, int col, bool isPropertyExpress, TextWriter pw)
		{
			System.Text.StringBuilder prop = new System.Text.StringBuilder();

			Cell c = cs.getCell(row, col);
			if (c == null)
			{
				return ;
			}
			
			com.fenterel.bases.util.ShortMap valuesMap = null;
			if (isPropertyExpress)
			{
				valuesMap = c.getExpressionsMap();
			}
			else
			{
				valuesMap = c.getValuesMap();
			}

			if (valuesMap == null)
			{
				return ;
			}
			
			// Null entries are skipped. A CellSet value goes to the <sub> section instead of the
			// key=value list.
			for (int i = 0; i < valuesMap.size(); i++)
			{
				Object oValues2 = valuesMap.getValue(i);
				if (oValues2 != null)
				{
					if (oValues2 is CellSet)
					{
						writeSubReport((CellSet) oValues2);
					}
					else
					{
						if (prop.Length > 0)
						{
							prop.Append(";");
						}
						
						System.String value;
						
						//进行XML字符允许性的转换
						value = transPropertyValue(oValues2);
						
						if ((System.Object) value != null)
							prop.Append(System.Convert.ToString((short) (System.Int16) valuesMap.getKey(i))).Append("=").Append(value);
					}
				}
			}

			if (prop.Length > 0)
			{
				// Type 3 marks a line of plain values and type 4 a line of expressions.
				System.String typeValue = "3";
				if (isPropertyExpress)
				{
					typeValue = "4";
				}
				pw.WriteLine(prefix + "	" + typeValue + ":" + prop);
			}
		}

		private System.String transPropertyValue(System.Object value_Renamed)
		{
			// Booleans become 1 or 0, byte arrays become __64__ followed by Base64, and anything
			// else goes through addTilde on its ToString.
			if ((value_Renamed is System.Boolean))
			{
				return ((System.Boolean) value_Renamed) ? "1" : "0";
			}
			else if ((value_Renamed is sbyte[]))
			{
				return ("__64__" + Base64.byteArrayToBase64((sbyte[]) value_Renamed));
			}

			return (CellSetWriter.addTilde(value_Renamed.ToString()));
		}

		private RefResult getRefResult(int refRow, int refCol, int row, int col)
		{
			// Compares cell (row,col) with the neighbour at (refRow,refCol). A missing cell or
			// values map on either side returns null, and the caller then writes the cell in full.
			RefResult refResult = new RefResult(this);

			//默认要引用的单元格的属性值
			Cell c1 = cs.getCell(row, col);
			if (c1 == null)
				return null;
			com.fenterel.bases.util.ShortMap valuesMap1 = c1.getValuesMap();
			if (valuesMap1 == null)
				return null;

			//本单元格的属性和属性值
			Cell c = cs.getCell(refRow, refCol);
			if (c == null)
				return null;
			com.fenterel.bases.util.ShortMap valuesMap = c.getValuesMap();
			if (valuesMap == null)
				return null;
			// A clone is used so the removals below do not change the neighbour's own map.
			com.fenterel.bases.util.ShortMap valuesMap_Copy = (com.fenterel.bases.util.ShortMap) valuesMap.Clone();

			//用来生成refResult的StringBuilder对象
			int refCount = 0;
			StringBuilder sb = new StringBuilder();
			StringBuilder sbcr = new StringBuilder();

			//记录本单元格属性值的相同个数
			// 对于valuesMap_Copy来说，只要遍历一次即可了
			for (int i = 0; i < valuesMap1.size(); i++)
			{
				// 属性key号
                short k = (short) valuesMap1.getKey(i);
				// 被参照属性值
                Object oValues1 = valuesMap1.getValue(i);
				// 要写入序列化文件的属性值
                Object oValues = valuesMap_Copy.get_Renamed((short) k);

				// 被参照属性值为空时
				if (oValues1 == null)
				{
					// A key that is null on both sides counts as matched, but it does not add to
					// refCount.
					if (oValues == null) // 两个属性值都为空，属于参照成功
					{
					}
					else
					{
						//属性不能参照
						add2Buffer(sbcr, (System.Convert.ToString(k) as System.String), ",");

						valuesMap_Copy.remove((short) k);
					}
					continue;
				}

				// 被参照的属性值不为空时
				if (oValues == null)
				{
					//属性不能参照
					if (oValues1 is CellSet)
					{
						// A nested report that cannot be referenced is routed to sb_sub rather
						// than to selfKept.
						writeSubReport((CellSet) oValues1);
					}
					else
					{
						add2Buffer(sb, k + "=" + transPropertyValue(oValues1), ";");
					}
				}
				else
				{
					//属性可以参照
					if (k == (short) 4102 || !(isPropertyValueEqual(oValues1, oValues)))
					{
						//属性不能参照,保存在sb中
						if (oValues1 is CellSet)
						{
							writeSubReport((CellSet) oValues1);
						}
						else
						{
							add2Buffer(sb, k + "=" + transPropertyValue(oValues1), ";");
						}
					}
					else
					{
						//属性可以参照 不进行任何操作
						refCount++;
					}
					valuesMap_Copy.remove((short) k);
				}
			}

			// Keys still left in the copy exist only on the neighbour, so they are listed as
			// cannotRef and the reader does not inherit them.
			for (int i = 0; i < valuesMap_Copy.size(); i++)
			{
				add2Buffer(sbcr, System.Convert.ToString((short) (System.Int16) valuesMap_Copy.getKey(i)), ",");
			} // for
			
			//设置变量
			refResult.refCount = refCount;
			refResult.selfKept = sb.ToString();
			refResult.cannotRef = sbcr.ToString();
			
			return refResult;
		}
		
		/// <summary> 把value用delim做分隔符加入StringBuffer
		/// 
		/// </summary>
		private void  add2Buffer(System.Text.StringBuilder sb, System.String value_Renamed, System.String delim)
		{
			if (sb.Length > 0)
			{
				sb.Append(delim);
			}
			
			sb.Append(value_Renamed);
		}

		private bool isPropertyValueEqual(Object value_Renamed, Object refValue)
		{
			if (refValue == null)
				return false;

			// Values are compared by their serialized text, so two values that serialize the same
			// count as equal.
			if (transPropertyValue(value_Renamed).Equals(transPropertyValue(refValue)))
				return true;
			else
				return false;
		}

		private void  writeRefResult(RefResult result, int refSource, TextWriter pw)
		{
			// With refCount 0 no 1: or 2: line is written, so the neighbour is not used and only
			// the cell's own 3: pairs appear.
			if (result.refCount > 0)
			{
				String typeValue = "1";
				pw.WriteLine(prefix + "	" + typeValue + ':' + refSource);
				if (result.cannotRef.Length>0)
				{
					typeValue = "2";
					pw.WriteLine(prefix + "	" + typeValue + ":" + result.cannotRef);
				}
			}
			if (result.selfKept != null)
			{
				if (result.selfKept.Length > 0)
				{
					String typeValue = "3";
					pw.WriteLine(prefix + "	" + typeValue + ":" + result.selfKept);
				}
			}
		}
	} // end of CellSetWriter1
}
