/*
 * Parses a text report description into a CellSet. A header line gives the row and column counts,
 * then each cell follows in row-major order. Each cell has an opening line, then prefixed property
 * lines and optional <sub> blocks, ending at "</>". Prefixed lines drive reference copying,
 * property values and property expressions, and each <sub> block is parsed by a separate
 * CellSetReader and stored in the cell. setReadingCached must be called before read to make errors
 * throw instead of only being logged.
 */
namespace com.fenterel.report.cellset
{
	using System;
	using com.fenterel.bases.util;
	public class CellSetReader1
	{
		
		/// <summary>
		/// Read line by line from the header onward; read closes it after a complete parse.
		/// </summary>
		private System.IO.TextReader inReader;
		
		/// <summary> 标记这个reader读入的东西是下级单元格中的子报表，
		/// 此时读入出错会抛出异常
		/// </summary>
		private bool readingCached = false;
		
		public CellSetReader1(System.IO.TextReader reader)
		{
			inReader = reader;
		}
		
		
		/// <summary> 标记这个reader读入的东西是下级单元格中的子报表
		/// </summary>
		virtual public void  setReadingCached()
		{
			readingCached = true;
		}

		/// <summary>
		/// 读入报表；未标记readingCached时，错误只记录日志，不向上抛出异常
		/// </summary>
		/// <returns></returns>
		public virtual CellSet read()
		{
			// Stays null if the header fails; in logging mode a partly filled CellSet is returned
			// after later errors.
			CellSet cs1 = null;
			try
			{
				string line = inReader.ReadLine();
				SupportClass.Tokenizer ht = new SupportClass.Tokenizer(line.Trim(), ",");
				int row = int.Parse(ht.NextToken());
				int col = int.Parse(ht.NextToken());
				cs1 = new CellSet(row, col);
    
				// 开始处理具体某格子的属性
				for (int i = 0; i < row; i++)
				{
					for (int j = 0; j < col; j++)
					{
						string[] codeTabs = new string[4];
						
						// Consumes the cell's opening line, whose content is never examined; only
						// end of input is checked, and then the cell is skipped.
						line = inReader.ReadLine();
						if (line == null)
						{
							if (readingCached)
								throw new System.Exception("报表行列数与文件第二行指定的行列数不符！");
							Logger.info("报表行列数与文件第二行指定的行列数不符！");
							continue;
						}
						
						string sub = ""; 
						while (true)
						{
							line = inReader.ReadLine();
							if (line == null)
							{  //读到文件尾，还没碰到</>
								if (readingCached)
									throw new System.Exception("文件尾部被破坏，数据不全！");
								Logger.info("文件尾部被破坏，数据不全！");
								break;
							}
							
							line = this.trimSpace(line);
							
							if (line.Equals("</>"))
								break;    // while
								// 为了解决一个格子引入另外一个表的问题
							else if (line.ToUpper().Equals("<sub>".ToUpper()))
							{
								// Depth of further nested <sub> tags. For the lines <sub>, </sub>,
								// </sub> the depth goes to 1, then back to 0, and the second
								// </sub> ends the block.
								int index = 0;
								
								while (true)
								{
									line = inReader.ReadLine();
									line = this.trimSpace(line);
									
									if (line.ToUpper().Equals("<sub>".ToUpper()))
									{
										index++;
									}
									if (line.ToUpper().Equals("</sub>".ToUpper()))
									{
										if (index == 0)
										{
											break;
										}
										else
											index--;
									}
									// Lines are stored trimmed. The closing tag that ends the
									// block is not appended because the loop breaks before this
									// step.
									sub = sub + line + "\n";
								}
							}
							else
							{
								// 可确认该行不为null
								// 先看该行是否以1:或2:或3:开头
								bool b = false;
								// Accepts prefixes "1:" to "4:" and stores the whole line in slot
								// k-1, so a repeated prefix replaces the earlier line.
								for (int k = 1; k < 5; k++)
								{
									if (line.StartsWith(k + ":"))
									{
										codeTabs[k - 1] = line;
										b = true;
										break;
									}
								}
								
								// 走到这里，说明该行不以1:或2:或3:开头
								if (b == false)
								{
									if (readingCached)
										throw new System.Exception("" + i + "行" + j + "列(<" + i + "-" + j + ">)标签中某行数据开头有错！");
									Logger.info("" + i + "行" + j + "列(<" + i + "-" + j + ">)标签中某行数据开头有错！");
								}
								else
								{
									// 说明该行正常
								}
							}
						}
						
						// 处理code和tag1
						if (codeTabs[0] != null)
						{
							// The number after "1:" sets the reference direction: 0 copies from
							// the cell above, any other value from the cell to the left. The whole
							// "2:" line is passed on as the exclusion list.
							int refType = int.Parse(codeTabs[0].Substring(2));
							
							// 证明从code中已经解析到参照信息
							if (refType == 0)
							{
								// 上引用
								setRefProperty(cs1, i - 1, j, i, j, codeTabs[1]);
							}
							else
							{
								// 左引用
								setRefProperty(cs1, i, j - 1, i, j, codeTabs[1]);
							}
						}
						
						if (codeTabs[2] != null)
						{
							// codeTabs[2] holds the line that began with "3:", whose segments map
							// property IDs to values.
							line = codeTabs[2].Substring(2); // 去掉"2:"
							
							SegmentSet ss = new SegmentSet(line, ';');
							System.Collections.IEnumerator it = ss.keySet().GetEnumerator();
							// Property 4102 is held back and set only after all other properties
							// of this cell.
							System.Object codeExp = null;
							while (it.MoveNext())
							{
								System.String key = (System.String) it.Current;
								System.String value_Renamed = ss.get_Renamed(key);
								if (value_Renamed == null)
									// 说明该属性取值缺省
									continue;
								value_Renamed = com.fenterel.report.cellset.CellSetReader.removeTilde(value_Renamed);
								int propID = System.Int32.Parse(key);
								
								try
								{
									// 用getPropertyValue方法取属性值时，如果属性没有设置，
									//   那么就会一层一层往上去寻找
									System.Object cellType = cs1.getPropertyValue(i, j, (short) 4101);
									// The cell type (property 4101) is looked up again for every
									// property, so a 4101 value set earlier in this loop applies
									// to the properties converted after it.
									System.Object propValue = com.fenterel.report.cellset.CellSetReader.transValue(propID, value_Renamed, ss, cellType);
									
									if (propID == 4102) 
										codeExp = propValue;
									else
										cs1.setPropertyValue(i, j, (short) propID, propValue);
								}
								catch (System.Exception e)
								{
									if (readingCached)
										throw new System.Exception("" + i + "行" + j + "列" + propID + "属性值\"" + value_Renamed + "\"错误!");
									Logger.info("" + i + "行" + j + "列" + propID + "属性值\"" + value_Renamed + "\"错误!", e);
								}
							}
							if (codeExp != null)
								cs1.setPropertyValue(i, j, (short) 4102, codeExp);
						}
						
						// The "4:" line holds expressions, which are stored per property ID
						// without conversion.
						if (codeTabs[3] != null)
						{
							// 去掉3:
							line = codeTabs[3].Substring(2);
							
							SegmentSet ss = new SegmentSet(line, ';');
							System.Collections.IEnumerator it = ss.keySet().GetEnumerator();
							while (it.MoveNext())
							{
								System.String key = (System.String) it.Current;
								System.String value_Renamed = ss.get_Renamed(key);
								if (value_Renamed == null)
									continue;
								value_Renamed = com.fenterel.report.cellset.CellSetReader.removeTilde(value_Renamed);
								int propID = System.Int32.Parse(key);
								
								cs1.setPropertyExpression(i, j, (short) propID, value_Renamed);
							}
						}
						
						if (sub.Length > 0)
						{
							// 说明该格子中的报表数据存在子报表
							System.IO.TextReader innerReader = new System.IO.StringReader(sub);
							// The nested block is parsed by a separate CellSetReader, and its
							// result replaces any 4102 value set above.
							CellSet cs2 = new CellSetReader(innerReader).read();
							cs1.setPropertyValue(i, j, (short) 4102, cs2);
						}
					}
				}

				inReader.Close();
			}
			catch (System.Exception e)
			{
				// Only in cached mode does the error propagate; otherwise it is logged and read
				// returns what was built so far.
				if (readingCached)
					throw e;
				Logger.error(e.Message,e);
			}

			return cs1;
		}

		/// <summary>
		/// 去掉两端的空白以及开头的所有制表符
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		private String trimSpace(String src)
		{
			src = src.Trim();
			while (src.StartsWith("\t"))
			{
				src = src.Substring(1);
			}
			return src;
		}

		private void  setRefProperty(CellSet cs, int refRow, int refCol, int row, int col, string cannotRef)
		{
			Cell srcCell = cs.getCell(refRow, refCol);
			// If there is no source cell or value map, the target cell is left unchanged.
			if (srcCell == null)
				return;
			com.fenterel.bases.util.ShortMap smap = srcCell.getValuesMap();
			if (smap == null)
				return;

			for (int k = 0; k < smap.size(); k++)
			{
				short propId = smap.getKey(k);
				// Each stored property is copied unless CellSetReader.canRef rejects it for the
				// exclusion list or its value is null.
				if (CellSetReader.canRef(propId, cannotRef)
					&& smap.getValue(k) != null)
					cs.setPropertyValue(row, col, propId, smap.getValue(k), false);
				else
				{
				}
			}

			return;
		}
	}
}
