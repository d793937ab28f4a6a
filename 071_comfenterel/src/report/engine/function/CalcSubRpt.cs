/*
 * Evaluates a sub-report function. It requires the current cell set to have a sub-report list and
 * three or four parameters. The first parameter must be a string alias, which the list resolves to
 * an address and an address type. A ReportDefine is then loaded from an absolute path, a path
 * relative to the environment's main directory, or a URL. Optional parameter name and value lists
 * are put into the environment, and the report is computed into a new ExtCellSet, which is
 * returned. The fourth parameter selects embedding when it is 0 and importing otherwise.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.usermodel;


namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 子报表引用函数，格式为 calcSubRpt(引入报表名， List1， List2，0/1)【原来是calcRpt，改成这个名字是为了和表达式中的换页函数区分开】
	/// 分为两种情况，一个是underroot，另外一个是 undercurrent，以前一个优先
	/// </summary>
	public class CalcSubRpt : Function
	{
		/// <summary> 构造函数 </summary>
		public CalcSubRpt()
		{
		}

		/// <summary> 计算表达式的值 </summary>
		public override object calculate()
		{
			SubRptList rptList = cs.SubRptList;
			if (rptList == null) // 如果没有定义子报表引入列表
			{
				throw new ReportError("当前报表没有引入子报表，不能进行子报表运算");
			}
			// Only calls with three or four parameters are accepted; any other count is rejected
			// before anything is evaluated.
			if (paramList.Count < 3 || paramList.Count > 4)
			{
				throw new ReportError("子报表运算函数的参数格式应为calcSubRpt(rpt, List1, List2) 或者 calcSubRpt(rpt, List1, List2,importOrEmbed)");
			}
			Expression rptId = (Expression)paramList[0];
			if (rptId == null)
			{
				throw new ReportError("子报表运算函数出现无效参数");
			}
			// 获得Id号
			object o = Variant2.getValue(rptId.calculate());

			int importOrEmbed = 0;
			if (paramList.Count == 4)
			{
				Expression ie = (Expression)paramList[3];
				if (ie == null)
				{
					throw new ReportError("子报表运算函数出现无效参数");
				}
				object obj = Variant2.getValue(ie.calculate());

				// The cast only unboxes a boxed int. A null, a long, a double or any other value
				// throws, and the catch turns that into 0, which means embed.
				try
				{
					importOrEmbed = (int)obj;
				}
				catch (Exception)
				{
					importOrEmbed = 0;
				}
			}
			// 如果是字符串类型，当作别名来处理
			if (o is System.String)
			{
				// The alias is looked up twice in the sub-report list, once for the address and
				// once for the address type.
				String address = rptList.getAddress((String)o);
				String type = rptList.getType((String)o);
				ReportDefine rd = readRpt(address, type);
				Expression paramName = (Expression)paramList[1];
				Expression paramValue = (Expression)paramList[2];
				if (paramName != null && paramValue != null)
				{
					object pn = Variant2.getValue(paramName.calculate());
					object pv = Variant2.getValue(paramValue.calculate());
					// Both values must be lists; otherwise the parameters are ignored and the
					// sub-report is computed without any.
					if (pn is System.Collections.IList && pv is System.Collections.IList)
					{
						return calcRpt(rd, (System.Collections.IList)pn, (System.Collections.IList)pv, importOrEmbed);
					}
					else
						return calcRpt(rd, null, null, importOrEmbed);
				}
				else
					return calcRpt(rd, null, null, importOrEmbed);
			}
			else
			{
				throw new ReportError("子报表运算函数第一个参数应为引入的子报表名");
			}
		}

		/// <summary>
		/// 读入报表定义对象
		/// </summary>
		/// <param name="address">子报表地址</param>
		/// <param name="type">地址类型</param>
		/// <returns>报表定义对象</returns>
		private ReportDefine readRpt(String address, String type)
		{
			ReportDefine rd = null;
			// The type is compared case-insensitively, and the branches are tried in order:
			// absolute path, relative path, then URL.
			if ("绝对路径".ToUpper().Equals(type.ToUpper()))
			{
				System.IO.FileStream fileIn = null;
				try
				{
					// An address without a colon is joined directly to the configured report home,
					// with no separator added, so the home path has to supply its own trailing
					// separator.
					if (address.IndexOf(":") == -1)
					{
						string homePath = Context.ReportConfig.ReportFileHome;						
						address = homePath + address;
					}
					fileIn = new System.IO.FileStream(address, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				}
				catch (System.IO.FileNotFoundException)
				{
					throw new ReportError("没有找到子报表指定目录下的文件");
				}

				try
				{
					rd = new ReportDefine(fileIn);
				}
				catch (Exception e)
				{
					throw new ReportError("从子报表指定目录下的文件创建报表定义时出错：" + e.Message);
				}
				finally
				{
					// The stream is closed whether or not the definition was built.
					if (fileIn != null) fileIn.Close();
				}
			}
			// 相对路径
			else if ("相对路径".ToUpper().Equals(type.ToUpper()))
			{
				System.IO.Stream fileIn = null;
				String appReportMainDir = cs.Env.MainDir;
				
				// Backslashes become slashes and a leading slash is ensured before the main
				// directory is prepended. For example, sub\a.rpt becomes the main directory
				// followed by /sub/a.rpt, and AppUtils then resolves that to a real path.
				address = address.Replace("\\", "/");
				if (!address.StartsWith("/")) address  = "/" + address;
				
				address = appReportMainDir + address;
				address = AppUtils.getRealPath(address);

				// Checking that the file exists first gives a report-specific error instead of a
				// file-system exception.
				if (!System.IO.File.Exists(address)) {
				    throw new ReportError( "报表文件不存在" );
				}	
                						
				fileIn = new System.IO.FileStream(address, System.IO.FileMode.Open);
				 
		 								
				try
				{
					rd = new ReportDefine(fileIn);
				}
				catch (Exception e)
				{
					throw new ReportError("从子报表指定目录下的文件创建报表定义时出错：" + e.Message);
				}
				finally
				{
					if (fileIn != null) fileIn.Close();
				}
			}
			else if ("url".ToUpper().Equals(type.ToUpper()))
			{
				Uri f = null;
				try
				{
					f = new System.Uri(address);
				}
				catch (UriFormatException)
				{
					throw new ReportError("子报表的url格式不正确");
				}
				try
				{
					// The using blocks dispose of both the response and its stream after the
					// definition is read.
					using (System.Net.WebResponse resp = System.Net.WebRequest.Create(f).GetResponse())
					using (System.IO.Stream rs = resp.GetResponseStream())
					{
						rd = new ReportDefine(rs);
					}
				}
				catch (System.IO.IOException)
				{
					throw new ReportError("子报表的url访问被拒绝或出错");
				}
				catch (Exception e)
				{
					throw new ReportError("从子报表的url读入并创建报表定义的时候出错：" + e.Message);
				}
			}
			// If the type matches none of the three branches, rd is still null when it is
			// returned.
			return rd;
		}

		/// <summary>
		/// 计算子报表
		/// </summary>
		/// <param name="rd">报表定义对象</param>
		/// <param name="nameList">参数名列表</param>
		/// <param name="expList">参数值列表</param>
		/// <param name="importOrEmbed">0为嵌入，其他为引入</param>
		/// <returns>计算后的格子集</returns>
		private object calcRpt(ReportDefine rd, System.Collections.IList nameList, System.Collections.IList expList, int importOrEmbed)
		{
			// Parameters are written into the current cell set's environment, the same Env that
			// the new cell set is built with, so the sub-report sees them.
			Env env = cs.Env;
			if (nameList!=null && expList!=null)
			{
				// The name and value lists must have the same length; entries with a null name are
				// skipped.
				if (!(nameList.Count == expList.Count) )
				{
					throw new ReportError("子报表参数名列表和参数表达式列表个数不一致");
				}
				for (int i = 0, n = nameList.Count; i < n; i++)
				{
					string name = (string) nameList[i];
					object v = expList[i];
					if (name != null)
					{
						env.putParam(name, v);
					}
				}					
			}

			ExtCellSet dumCellSet = new ExtCellSet(env);
			if (importOrEmbed == 0)
				dumCellSet.SubRptType = ExtCellSet.SRT_EMBED;
			else
				dumCellSet.SubRptType = ExtCellSet.SRT_IMPORT;

			// The definition's cells are read into the new cell set before CalcRpt computes it,
			// and the computed cell set becomes the function's value.
			dumCellSet.read(rd.CellSet);

			CalcRpt.calcRpt(rd, true ,dumCellSet);

			return dumCellSet;
		}

		/// <summary>
		/// 设置是否可以优化标志，数据集函数不能优化
		/// </summary>
		protected internal override bool canOptimized()
		{
			return false;
		}
	}
}
