/*
 * Reads a cell set from GBK-encoded text and converts stored property strings into typed values.
 * read() looks at the first line: "error" turns the rest of the stream into an exception, version
 * "1.0" hands the same reader to CellSetReader1 to parse the body, and anything else throws. The
 * static transValue maps a numeric property key and its text to a string, boolean, int, float,
 * CellPropertyDefine constant or byte array, with fallbacks for unparsable text. Key 4102 instead
 * goes through getDataValue, which checks the segment's key-4101 entry. canRef reports false for
 * key 4102 and for keys named in a comma-separated exclusion list.
 */
using System;


namespace com.fenterel.report.cellset
{
	public class CellSetReader
	{
		//readingCached表示是读取的报表以及报表参数报表，当调用setReadingCached()方法后，就可以读取缓存的报表以及其参数报表
		private System.IO.TextReader inReader;
		/// <summary>
		/// Set only by setReadingCached, and passed on to CellSetReader1 only when read() finds
		/// version 1.0, so it must be set before read() is called.
		/// </summary>
		private bool readingCached = false;

		public CellSetReader(System.IO.Stream inStream)
		{
			try
			{
				// If creating the reader throws, the exception is printed to standard error and
				// inReader stays null, so a later read() throws NullReferenceException.
				inReader = new System.IO.StreamReader(inStream, System.Text.Encoding.GetEncoding("GBK"));
			}
			catch (Exception e)
			{
				SupportClass.WriteStackTrace(e, Console.Error);
			}
		}


		public CellSetReader(System.String fileName)
		{
			try
			{
				// Same handling as the stream constructor: a failure is printed and leaves
				// inReader null.
				inReader = new System.IO.StreamReader(fileName, System.Text.Encoding.GetEncoding("GBK"));
			}
			catch (Exception e)
			{
				SupportClass.WriteStackTrace(e, Console.Error);
			}
		}

		public CellSetReader(System.IO.TextReader reader)
		{
			// The given reader is used directly with no encoding applied here, and it must be
			// positioned at the header line.
			inReader = reader;
		}


		public virtual void  setReadingCached()
		{
			readingCached = true;
		}

		public virtual CellSet read()
		{
			// An empty source makes ReadLine return null, and the Equals call then throws
			// NullReferenceException.
			System.String line = inReader.ReadLine();
            if (line.Equals("error"))
            {
                String err = "";
                String tline = null;
                // Every remaining line is appended with "\n", so the thrown message is the rest of
                // the stream as written; for example, lines "bad" and "sql" give "bad\nsql\n".
                while ((tline = inReader.ReadLine()) != null)
                {
                    err += tline + "\n";
                }

                throw new Exception(err);
            }

			// Keeps the text after the first "=". With no "=", IndexOf gives -1 and +1 starts at
			// 0, so the whole line is kept; "version=1.0" and "1.0" both yield "1.0".
			line = line.Substring(line.IndexOf("=") + 1);
			line = line.Trim();
			if (line.Equals("1.0"))
			{
				// The shared reader is already past the header line, so CellSetReader1 starts
				// reading at the body.
				CellSetReader1 reader = new CellSetReader1(inReader);

				if (readingCached)
					reader.setReadingCached();
				return reader.read();
			}
            else
            {
                throw new System.Exception("文件没有指定版本号或版本号错误!");
            }
		}

		/// <summary>
		/// Builds an independent copy of a property value. Booleans, ints and floats are rebuilt by
		/// parsing their text; for example, true becomes "True", then "TRUE", then true. Sbyte
		/// arrays are copied element by element. Any other value comes back as its ToString text,
		/// so its type is lost, and null throws.
		/// </summary>
		private static System.Object cloneValue(System.Object value_Renamed)
		{
			if (value_Renamed is System.Boolean)
			{
				return (value_Renamed.ToString().ToUpper().Equals("TRUE"));
			}
			else if (value_Renamed is System.Int32)
			{
				return System.Int32.Parse(value_Renamed.ToString());
			}
			else if (value_Renamed is System.Single)
			{
				return System.Single.Parse(value_Renamed.ToString());
			}
			else if (value_Renamed is sbyte[])
			{
				sbyte[] obj = (sbyte[]) value_Renamed;
				sbyte[] objTemp = new sbyte[obj.Length];
				for (int i = 0; i < obj.Length; i++)
					objTemp[i] = obj[i];
				return objTemp;
			}
			else
				return value_Renamed.ToString();
		}

		//根据canRef返回true/false
		public static bool canRef(int key, System.String cannotRef)
		{
			// Key 4102 is always reported as not referable, whatever the list holds.
			if (key == 4102)
			{
				return false;
			}
			else
			{
				if (cannotRef == null)
					return true;
				// The first two characters are dropped before splitting, so a non-null list
				// shorter than two characters throws. For example, "ab1101,4201" returns false for
				// key 4201 and true for key 4202.
				cannotRef = cannotRef.Substring(2);

				SupportClass.Tokenizer tok = new SupportClass.Tokenizer(cannotRef, ",");
				while (tok.HasMoreTokens())
				{
					System.String tempStr = tok.NextToken();
					// Tokens that do not parse as integers are skipped without ending the check.
					try
					{
						int cannotRefKey = System.Int32.Parse(tempStr);
						if (cannotRefKey == key)
						{
							return false;
						}
					}
					catch (System.Exception e)
					{
					}
				}
				return true;
			}
		}

		public static System.Object transValue(int key, System.String value_Renamed, com.fenterel.bases.util.SegmentSet seg, System.Object refDataType)
		{
			// Dispatch depends on the key alone; keys not listed fall to the default branch and
			// keep their text unchanged.
			switch (key)
			{
				case 1102: 
				case 1103: 
				case 1104: 
				case 1105: 
				case 1107: 
				case 1108: 
				case 1110: 
				case 4103: 
				case 4104: 
				case 4110: 
				case 4301: 
				case 4502: 
				case 4503: 
				case 4701: 
				case 4702: 
				case 4703: 
				case 4704: 
				case 4705: 
				case 4706: 
				case 4801: 
				case 4802: 
				case 4803: 
				case 4806: 
				case 4807: 
				case 4808: 
				case 4809: 
				case 9001: 
					return value_Renamed;
				
				// For these keys only the exact text "1" is true; "true", " 1" and "0" all give
				// false, and null text throws.
				case 1109: 
				case 1216: 
				case 1218: 
				case 1222: 
				case 1223: 
				case 2103: 
				case 3102: 
				case 3104: 
				case 4106: 
				case 4107: 
				case 4108: 
				case 4111: 
				case 4112: 
				case 4304: 
				case 4305: 
				case 4306: 
				case 4601: 
				case 4602: 
				case 4804: 
					return value_Renamed.Equals("1");
				
				// Int32.Parse ignores surrounding whitespace, so " 12" gives 12, while unparsable
				// text such as "abc" or "" gives 0 instead of an error.
				case 1106: 
				case 1201: 
				case 1202: 
				case 1211: 
				case 1212: 
				case 1213: 
				case 1220: 
				case 1225: 
				case 1226: 
				case 4203: 
				case 4302: 
				case 4303: 
				case 4403: 
				case 4406: 
				case 4409: 
				case 4412: 
				case 4413: 
				case 4415: 
					try
					{
						return System.Int32.Parse(value_Renamed);
					}
					catch (System.Exception e)
					{
						return 0;
					}
				
				// Single.Parse reads the text with the current culture's number format, and
				// unparsable text falls back to 20.0f.
				case 1203: 
				case 1204: 
				case 1205: 
				case 1206: 
				case 1207: 
				case 1208: 
				case 2101: 
				case 3101: 
					try
					{
						return System.Single.Parse(value_Renamed);
					}
					catch (System.Exception e)
					{
						return (System.Single) 20.0;
					}
				
				// Same float parsing as above, but the fallback is 0.75f; for example, "x" gives
				// 0.75f.
				case 4402: 
				case 4405: 
				case 4408: 
				case 4411: 
					try
					{
						return System.Single.Parse(value_Renamed);
					}
					catch (System.Exception e)
					{
						return (System.Single) 0.75;
					}
				
				// Stored codes become CellPropertyDefine constants. toInt returns -1 for bad text,
				// which matches no case, so "2" gives CRT_GRID and "x" also falls to the default
				// CRT_GRID.
				case 1101: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CRT_CROSS;
						
						case 2: 
							return CellPropertyDefine.CRT_GRID;
						
						case 3: 
							return CellPropertyDefine.CRT_COMPLEX;
						
						case 4: 
							return CellPropertyDefine.CRT_INPUT;
						
						default: 
							return CellPropertyDefine.CRT_GRID;
						
					}
				
				case 1209: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CSU_PIXEL;
						
						case 2: 
							return CellPropertyDefine.CSU_MM;
						
						case 3: 
							return CellPropertyDefine.CSU_INCH;
						
						default: 
							return CellPropertyDefine.CSU_PIXEL;
						
					}
				
				case 1210: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CPS_PAPER;
						
						case 2: 
							return CellPropertyDefine.CPS_ROWS;
						
						default: 
							return CellPropertyDefine.CPS_PAPER;
						
					}
				
				case 1214: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CPLI_ROW;
						
						case 2: 
							return CellPropertyDefine.CPLI_COL;
						
						default: 
							return CellPropertyDefine.CPLI_ROW;
						
					}
				
				case 1215: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CHS_ALL;
						
						case 2: 
							return CellPropertyDefine.CHS_ONE;
						
						default: 
							return CellPropertyDefine.CHS_ALL;
						
					}
				
				case 1217: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.SP_NONE;
						
						case 2: 
							return CellPropertyDefine.SP_WIDTH;
						
						case 3: 
							return CellPropertyDefine.SP_HEIGHT;
						
						default: 
							return CellPropertyDefine.SP_NONE;
						
					}
				
				// Codes here start at 0, and both 0 and any unknown code give PL_CENTER.
				case 1219: 
					switch (toInt(value_Renamed))
					{
						
						case 0: 
							return CellPropertyDefine.PL_CENTER;
						
						case 1: 
							return CellPropertyDefine.PL_LEFT;
						
						case 2: 
							return CellPropertyDefine.PL_RIGHT;
						
						default: 
							return CellPropertyDefine.PL_CENTER;
						
					}
				
				case 1224: 
					switch (toInt(value_Renamed))
					{
						
						case 0: 
							return CellPropertyDefine.SUBMIT_UPDATABLE;
						
						case 1: 
							return CellPropertyDefine.SUBMIT_UPDATABLE_WRITABLE;
						
						case 2: 
							return CellPropertyDefine.SUBMIT_ALL;
						
						default: 
							return CellPropertyDefine.SUBMIT_UPDATABLE;
						
					}
				
				case 4501: 
					switch (toInt(value_Renamed))
					{
						
						case 0: 
							return CellPropertyDefine.CEX_NONE;
						
						case 1: 
							return CellPropertyDefine.CEX_VERTICAL;
						
						case 2: 
							return CellPropertyDefine.CEX_HORIZONTAL;
						
						case 3: 
							return CellPropertyDefine.CEX_DEFAULT;
						
						case 4: 
							return CellPropertyDefine.CEX_COL_HORIZONTAL;
						
						default: 
							return CellPropertyDefine.CEX_DEFAULT;
						
					}
				
				// Codes 0 to 4 map to distinct constants; every other code, including -1 from bad
				// text, gives CRT_NORMAL, which no listed code produces.
				case 3103: 
					switch (toInt(value_Renamed))
					{
						
						case 0: 
							return CellPropertyDefine.CRT_TITLE;
						
						case 1: 
							return CellPropertyDefine.CRT_TABLE_HEADER;
						
						case 2: 
							return CellPropertyDefine.CRT_TABLE_FOOTER;
						
						case 3: 
							return CellPropertyDefine.CRT_PAGE_HEADER;
						
						case 4: 
							return CellPropertyDefine.CRT_PAGE_FOOTER;
						
						default: 
							return CellPropertyDefine.CRT_NORMAL;
						
					}
				
				// Only code 0 is singled out, and any other value gives CCT_NORMAL.
				case 2102: 
					switch (toInt(value_Renamed))
					{
						
						case 0: 
							return CellPropertyDefine.CCT_TABLE_HEADER;
						
						default: 
							return CellPropertyDefine.CCT_NORMAL;
						
					}
				
				case 4101: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CDT_TEXT;
						
						case 2: 
							return CellPropertyDefine.CDT_PIC_FILE;
						
						case 3: 
							return CellPropertyDefine.CDT_PIC_DB;
						
						case 4: 
							return CellPropertyDefine.CDT_GRAPH;
						
						case 5: 
							return CellPropertyDefine.CDT_SUBREPORT;
						
						case 6: 
							return CellPropertyDefine.CDT_BLANK;
						
						case 7: 
							return CellPropertyDefine.CDT_HTML;
						
						case 8: 
							return CellPropertyDefine.CDT_BARCODE;
						
						default: 
							return CellPropertyDefine.CDT_TEXT;
						
					}
				
				case 4109: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CAS_EXTEND;
						
						case 2: 
							return CellPropertyDefine.CAS_FIXED;
						
						case 3: 
							return CellPropertyDefine.CAS_FILL;
						
						case 4: 
							return CellPropertyDefine.CAS_SHRINK;
						
						default: 
							return CellPropertyDefine.CAS_FIXED;
						
					}
				
				case 4201: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CA_LEFT;
						
						case 2: 
							return CellPropertyDefine.CA_CENTER;
						
						case 3: 
							return CellPropertyDefine.CA_RIGHT;
						
						default: 
							return CellPropertyDefine.CA_LEFT;
						
					}
				
				case 4202: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CVA_TOP;
						
						case 2: 
							return CellPropertyDefine.CVA_MIDDLE;
						
						case 3: 
							return CellPropertyDefine.CVA_BOTTOM;
						
						default: 
							return CellPropertyDefine.CVA_MIDDLE;
						
					}
				
				// Four keys share one border-style mapping, and unknown codes give CBS_NONE.
				case 4401: 
				case 4404: 
				case 4407: 
				case 4410: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CBS_NONE;
						
						case 2: 
							return CellPropertyDefine.CBS_DOTTED;
						
						case 3: 
							return CellPropertyDefine.CBS_DASHED;
						
						case 4: 
							return CellPropertyDefine.CBS_SOLID;
						
						case 5: 
							return CellPropertyDefine.CBS_DOUBLE;
						
						default: 
							return CellPropertyDefine.CBS_NONE;
						
					}
				
				case 4414: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CLL_NONE;
						
						case 2: 
							return CellPropertyDefine.CLL_075_LINE;
						
						case 3: 
							return CellPropertyDefine.CLL_100_LINE;
						
						case 4: 
							return CellPropertyDefine.CLL_150_LINE;
						
						case 5: 
							return CellPropertyDefine.CLL_200_LINE;
						
						case 6: 
							return CellPropertyDefine.CLL_300_LINE;
						
						default: 
							return CellPropertyDefine.CLL_NONE;
						
					}
				
				case 4805: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CES_EDITBOX;
						
						case 2: 
							return CellPropertyDefine.CES_LISTBOX;
						
						case 3: 
							return CellPropertyDefine.CES_DATAWIN;
						
						case 4: 
							return CellPropertyDefine.CES_CHECKBOX;
						
						case 5: 
							return CellPropertyDefine.CES_RADIO;
						
						case 6: 
							return CellPropertyDefine.CES_CALENDAR;
						
						case 7: 
							return CellPropertyDefine.CES_UPLOAD;
						
						case 8: 
							return CellPropertyDefine.CES_TREE;
						
						case 9: 
							return CellPropertyDefine.CES_PWD;
						
						default: 
							return CellPropertyDefine.CES_EDITBOX;
						
					}
				
				case 4810: 
					switch (toInt(value_Renamed))
					{
						
						case 1: 
							return CellPropertyDefine.CIDT_TEXT;
						
						case 2: 
							return CellPropertyDefine.CIDT_NUMERIC;
						
						case 3: 
							return CellPropertyDefine.CIDT_DATE;
						
						case 4: 
							return CellPropertyDefine.CIDT_DIGITAL;
						
						case 5: 
							return CellPropertyDefine.CIDT_EMAIL;
						
						case 6: 
							return CellPropertyDefine.CIDT_INT;
						
						default: 
							return CellPropertyDefine.CIDT_TEXT;
						
					}
				
				// Text starting with the six characters "__64__" has that prefix removed and the
				// rest decoded from Base64 into a byte array; other text stays a string.
				case 1221: 
				case 4105: 
					{
						if (value_Renamed.StartsWith("__64__"))
							return com.fenterel.bases.util.Base64.base64ToByteArray(value_Renamed.Substring(6));
						else
							return value_Renamed;
					}
				
				
				// The result depends on the cell's data type rather than on the key alone, so the
				// segment and the referenced type are passed on.
				case 4102: 
					{
					//需要判断数据集里字段的数据类型是否是二进制，是二进制，要进行堆货
						return getDataValue(value_Renamed, seg, refDataType);
					}
				
				
				default: 
					return value_Renamed;
				
			}
		}

		private static System.Object getDataValue(System.String value_Renamed, com.fenterel.bases.util.SegmentSet seg, System.Object refDataType)
		{
			// The data type is looked up in the segment under the string key "4101". If it is
			// absent, refDataType's text is used, and with neither the raw value is returned.
			System.String val = seg.get_Renamed(System.Convert.ToString((short) 4101));
			if (val == null)
			{
				if (refDataType == null)
				{
					return value_Renamed;
				}
				val = refDataType.ToString();
			}

			// The type text is unescaped and must parse as an integer; a parse failure here is not
			// caught and propagates to the caller of transValue.
			int type = System.Int32.Parse(CellSetReader.removeTilde(val));
			// Text and HTML cells decode only values that carry the "__64__" prefix, and plain
			// text stays a string.
			if (type == CellPropertyDefine.CDT_TEXT || type == CellPropertyDefine.CDT_HTML)
			{
				if (value_Renamed.StartsWith("__64__"))
					return com.fenterel.bases.util.Base64.base64ToByteArray(value_Renamed.Substring(6));
				else
					return value_Renamed;
			}

			// Every other type is decoded as Base64 whether or not the prefix is present; if
			// decoding throws, the original string is returned unchanged.
			try
			{
				if (value_Renamed.StartsWith("__64__"))
                {
                    return com.fenterel.bases.util.Base64.base64ToByteArray(value_Renamed.Substring(6));
                }

                return com.fenterel.bases.util.Base64.base64ToByteArray(value_Renamed);
			}
			catch (System.Exception e1)
			{
			}

			return value_Renamed;
		}
        /// <summary>
        /// Returns -1 for text that is not an integer, null included, so the callers' switches fall
        /// to their default branch.
        /// </summary>
        private static int toInt(String value_Renamed)
        {
            int i = -1;
            try
            {
                i = System.Int32.Parse(value_Renamed);
            }
            catch (Exception e) { }
            return i;
        }
		/// <summary>
		/// Null and blank text are returned as they are; other text goes through
		/// Escape.removeEscAndQuote.
		/// </summary>
		static internal System.String removeTilde(System.String src)
		{
			if (src == null || src.Trim().Length == 0)
				return src;

			src = com.fenterel.bases.util.Escape.removeEscAndQuote(src);
			return src;
		}
	}
}
