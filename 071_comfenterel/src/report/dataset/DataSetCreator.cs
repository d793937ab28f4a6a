/*
 * Picks a data set factory from the "type" entry of a configuration table, hands the whole table
 * to that factory and returns the data set it builds. The type match ignores case. "normal" and
 * "complex" both map to the SQL factory, and "self" creates, by reflection, the factory class
 * named by "className". Failures inside the try are rethrown as a ReportError that carries the
 * set's name.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.usermodel;

namespace com.fenterel.report.dataset
{
    /// <summary>
	/// 数据集创建的创建器
	/// </summary>
	public class DataSetCreator
	{
		
		/// <summary>
        /// 根据数据集的配置信息，创建对应的数据集
		/// </summary>
        /// <param name="env">环境变量</param>
        /// <param name="config">数据集配置信息，要求属性中必须包含类型(type)设置</param>
		/// <returns>创建后的数据集</returns>
		public virtual DataSet getDataSet(Env env, Hashtable config)
		{
			if (config == null) throw new ReportError("config is null");
			string type = (string) config["type"];
			try
			{
				DataSetFactory factory = null;

				// A missing "type" entry leaves type null, so ToUpper throws here and the catch
				// below turns it into a ReportError.
				if ("normal".ToUpper().Equals(type.ToUpper()))
				{
					factory = new SQLDataSetFactory();
				}
				else if ("complex".ToUpper().Equals(type.ToUpper()))
				{
					factory = new SQLDataSetFactory();
				}
				else if ("proc".ToUpper().Equals(type.ToUpper()))
				{
					factory = new ProcDataSetFactory();
				}
				else if ("text".ToUpper().Equals(type.ToUpper()))
				{
					factory = new TextDataSetFactory();
				}
				else if ("xml".ToUpper().Equals(type.ToUpper()))
				{
					factory = new XMLDataSetFactory();
				}
				else if ("self".ToUpper().Equals(type.ToUpper()))
				{
					string className = (string) config["className"];
					// If Type.GetType cannot resolve the name it returns null, CreateInstance then
					// throws, and the catch below reports it.
					factory = (DataSetFactory) System.Activator.CreateInstance(System.Type.GetType(className));
				}
				else
				{
					//数据集具有无法识别的类型
					//不能产生数据集
					throw new ReportError("数据集" + config["name"] + "具有无法识别的类型" + type);
				}

				// The factory gets the full configuration table before it builds, so every entry
				// besides "type" reaches it.
				factory.Properties = config;
				return factory.getDataSet(env);
			}
			catch (System.Exception e)
			{
				// The unrecognised-type ReportError thrown above is also caught here and wrapped
				// again, so callers see this message with the original as the inner exception.
				throw new ReportError("不能产生数据集" + config["name"], e);
			}
		}
	}
}
