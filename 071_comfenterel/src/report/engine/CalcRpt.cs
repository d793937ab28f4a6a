/*
 * Calculates a report in two steps. prepareCalculate first resolves macros whose value starts with
 * "=" and stores each configured data set in the environment, and then calcRpt runs the cell set's
 * own calculation. calcRpt always performs the preparation before ecs.calculate.
 */
using System.Collections;
using System.Drawing.Imaging;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.dataset;
using com.fenterel.report.usermodel;

namespace com.fenterel.report.engine
{
	public class CalcRpt
	{
		public CalcRpt()
		{
		}

		/// <summary>
		/// 根据数据集计算报表，无图形报表显示，ifCoverUserDataSet确定是否使用用户提供的
		/// 数据集，ecs的数据部分计算完毕。
		/// </summary>
		/// <param name="rDef"></param>
		/// <param name="ifCoverUserDataSet"></param>
		/// <param name="ecs"></param>
		public static void calcRpt(ReportDefine rDef, 
			bool ifCoverUserDataSet, ExtCellSet ecs) {

			prepareCalculate(rDef,ifCoverUserDataSet, ecs);
			Logger.debug("取数完毕，开始计算......");

			ecs.calculate();
		}

		/// <summary>
		/// for better performance, to facilitate cached dataset.
		/// report define include subreports.
		/// </summary>
		/// <param name="rDef">report define</param>
		/// <param name="ifCoverUserDataSet">is user's dataset can cover </param>
		/// <param name="ecs">ecs, include env, and ecs without data values</param>
		public static void prepareCalculate(ReportDefine rDef, 
			bool ifCoverUserDataSet, ExtCellSet ecs) 
		{
			Env env = ecs.Env;
			// When AutoCalcDataSet is off, nothing is prepared: neither macros nor data sets.
			if (env.AutoCalcDataSet) {
				NStringMap macroMap = env.MacrosMap;
				//宏定义
				if (macroMap != null )
				{
					try
					{
						// Results are gathered first and written back after the loop, so the map
						// is not changed while its enumerator is in use.
						ArrayList calcKeys = new ArrayList();
						ArrayList calcValues = new ArrayList();
						System.Collections.IDictionaryEnumerator ide = macroMap.GetEnumerator();
						while(ide.MoveNext())
						{
							string key = (string)ide.Key;
							string exp = (string)ide.Value;
							// Only values starting with "=" are evaluated: "=expr" is replaced by
							// the string form of expr's result, and a null result leaves the macro
							// as it was.
							if (exp != null && exp.Length > 0 && exp[0] == '=')
							{
								Expression prog = new Expression(env, exp.Substring(1));
								object obj = prog.calculate();
								if (obj != null)
								{
									obj = Variant2.getValue(obj);
									calcKeys.Add(key);
									calcValues.Add(obj.ToString());
								}
							}
						}
						for (int k = 0; k < calcKeys.Count; k++)
						{
							macroMap[(string)calcKeys[k]] = (string)calcValues[k];
						}
					}
					catch
					{
						throw;
					}
				}

				ReportDataSetConfigs reportDsCfg = rDef.DataSetConfigs;
				string[] names = reportDsCfg.DataSetNames;
				for (int i = 0; i < names.Length; i++) {
					// A data set already in the environment is kept unless ifCoverUserDataSet is
					// true, in which case it is recomputed and replaced.
					if (env.getDataSet(names[i]) == null || ifCoverUserDataSet) {
						env.putDataSet(names[i], 
							reportDsCfg.calcDataSet(env, names[i], ecs));
					}
				}
			}
		}

	}
}
