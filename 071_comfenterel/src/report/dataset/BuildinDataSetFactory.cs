/*
 * Builds an in-memory DataSet from text held in the SQL field of the DataSetConfig stored under
 * key "dsc". Properties must therefore be set before getDataSet is called. The text is read as a
 * Segment with "names", "types" and "data" parts. Names and types are tab-separated; data rows are
 * separated by newlines and their cells by tabs. Each cell is unescaped and converted with
 * ArgumentDataType.getProperData, using its column's type code.
 */
using System;
using com.fenterel.bases.module;
using com.fenterel.bases.tool;
using com.fenterel.bases.util;
using com.fenterel.report.usermodel;

namespace com.fenterel.report.dataset
{
	
	public class BuildinDataSetFactory:DataSetFactory
	{
		public virtual System.Collections.Hashtable Properties
		{
			set
			{
				prop = value;
			}
			
		}
		
		private System.Collections.Hashtable prop;
		
		public virtual DataSet getDataSet(Env env)
		{
			//get dsc
			DataSetConfig dsc = (DataSetConfig) prop["dsc"];
			//get SQL statement
			System.String className = dsc.Name;
			System.String sqlStr = dsc.SQL;
			
			Segment seg = new Segment(sqlStr);
			System.String colNames = seg.get_Renamed("names");
			System.String types = seg.get_Renamed("types");
			System.String dsStr = seg.get_Renamed("data");
			ArgumentTokenizer atRows = new ArgumentTokenizer(dsStr, '\n');
			ArgumentTokenizer atCols = new ArgumentTokenizer(colNames, '\t');
			ArgumentTokenizer atTypes = new ArgumentTokenizer(types, '\t');
			
			int colCount = atCols.countTokens();
			// Every data row is read for exactly colCount tokens, because the column count comes
			// from the names part and not from the row itself.
			int rowCount = atRows.countTokens();
			
			DataSet ds = new DataSet(rowCount, colCount);
			int[] type = new int[colCount];
			
			int i = 0;
			for (; i < colCount; i++)
			{
				System.String fieldName = atCols.nextToken();
				ds.addColumn(fieldName);
				// If parsing the matching types token throws for any reason, the column keeps type
				// code 6.
				type[i] = 6;
				try
				{
					type[i] = System.Int32.Parse(atTypes.nextToken());
				}
				catch (System.Exception)
				{
					type[i] = 6;
				}
			}
			// A FormatException while filling rows is printed to standard error, and the partly
			// filled DataSet is still returned, including the row that was being filled.
			try
			{
				for (int r = 0; r < rowCount; r++)
				{
					Row row = ds.addRow();
					System.String valueStr = atRows.nextToken();
					ArgumentTokenizer atValues = new ArgumentTokenizer(valueStr, '\t');
					
					for (i = 0; i < colCount; i++)
					{
						System.String tmpStr = atValues.nextToken();
						tmpStr = Escape.removeEscAndQuote(tmpStr);
						// setData takes 1-based column positions, so tokenizer column 0 goes to
						// column 1.
						row.setData(i + 1, ArgumentDataType.getProperData(type[i], tmpStr));
					}
				}
			}
			catch (System.FormatException e)
			{
				SupportClass.WriteStackTrace(e, Console.Error);
			}
			
			return ds;
		}
	}
}
