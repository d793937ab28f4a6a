/*
 * Turns named dataset configurations into report datasets. calcDataSets walks every configured
 * name and calls the instance calcDataSet, which looks up the config by name and passes it to the
 * static calcDataSet. That method picks a factory by the config's SQLType, fills the factory's
 * property table and wraps most factory failures in ReportError. calcDataSetColumns follows the
 * same path to read column names, first rewriting the SQL of type-1 configs on the stored config.
 */
using System;
using System.Collections;
using System.Data;
namespace com.fenterel.report.usermodel {
	/// <summary>
	/// classname:		ReportDataSetConfigs		    2002.09.29
	/// </summary>
	public class ReportDataSetConfigs:com.fenterel.bases.module.DataSetConfigs {
		public ReportDataSetConfigs(System.String cfgStr):base(cfgStr) {}
		
		/// <summary>* @param	env
		/// </summary>
		/// <summary>* @param	ecs
		/// </summary>
		/// <returns> name,value
		/// </returns>
		/// <summary>* @exception	ReportError
		/// </summary>
		public virtual System.Collections.IDictionary calcDataSets(Env env, com.fenterel.report.engine.ExtCellSet ecs) {
			System.String[] s = this.DataSetNames;
			// Sized to the name count, but a name whose dataset comes back null gets no key, so
			// callers must allow for missing names.
			System.Collections.Hashtable ds = new System.Collections.Hashtable(s.Length);
			for (int i = 0; i < s.Length; i++) {
				com.fenterel.report.dataset.DataSet dataSet = this.calcDataSet(env, s[i], ecs);
				if (dataSet == null)
					continue;
				ds[s[i]] = dataSet;
			}
			return ds;
		}
		
		/// <summary>* @param	env
		/// </summary>
		/// <summary>* @param	dsName
		/// </summary>
		/// <summary>* @param	ecs
		/// </summary>
		/// <summary>* @exception	ReportError
		/// </summary>
		public virtual com.fenterel.report.dataset.DataSet calcDataSet(Env env, System.String dsName, com.fenterel.report.engine.ExtCellSet ecs) {
			// A name with no config gives null to the static overload, which returns null.
			return ReportDataSetConfigs.calcDataSet(env, this.get_Renamed(dsName), ecs);
		}
		
		/// <summary>* @param	env
		/// </summary>
		/// <summary>* @param	DataSetConfig
		/// </summary>
		/// <summary>* @exception	ReportError
		/// </summary>
		public new static com.fenterel.report.dataset.DataSet calcDataSet(Env env, com.fenterel.bases.module.DataSetConfig dsc) {
			// Callers without a cell set get a fresh ExtCellSet for the same env, so the SQL and
			// procedure factories always receive a non-null "ecs".
			return ReportDataSetConfigs.calcDataSet(env, dsc, new com.fenterel.report.engine.ExtCellSet(env));
		}
		
		/// <summary>* @param	env
		/// </summary>
		/// <summary>* @param	dsc
		/// </summary>
		/// <summary>* @param	ecs
		/// </summary>
		/// <summary>* @exception	ReportError
		/// </summary>
		public new static com.fenterel.report.dataset.DataSet calcDataSet(Env env, com.fenterel.bases.module.DataSetConfig dsc, com.fenterel.report.engine.ExtCellSet ecs) {
			if (dsc == null)
				return null;
			
			int SQLType = dsc.SQLType;
			com.fenterel.report.dataset.DataSet ds = null;
			
			switch (SQLType) {
				
				// Text and XML sources both take the config's SQL text as the "fileName" property
				// and ignore ecs.
				case 5: 
					System.String TextPara = dsc.SQL;
					System.Collections.Hashtable Textp = new System.Collections.Hashtable();
					Textp["fileName"] = TextPara;
					com.fenterel.report.dataset.TextDataSetFactory TextF = new com.fenterel.report.dataset.TextDataSetFactory();
					TextF.Properties = Textp;
					
					try {
						ds = TextF.getDataSet(env);
					}
					catch (System.Exception e) {
						throw new com.fenterel.bases.util.ReportError(e.Message, e);
					}
					break;
				
				
				case 6:
					System.String XMLPara = dsc.SQL;
					System.Collections.Hashtable XMLp = new System.Collections.Hashtable();
					XMLp["fileName"] = XMLPara;
					com.fenterel.report.dataset.XMLDataSetFactory XMLF = new com.fenterel.report.dataset.XMLDataSetFactory();
					XMLF.Properties = XMLp;
					
					try {
						ds = XMLF.getDataSet(env);
					}
					catch (System.Exception e) {
						throw new com.fenterel.bases.util.ReportError(e.Message, e);
					}
					break;
				
				
				
				
				case 7:
					System.String para = dsc.SQL;
					com.fenterel.bases.util.SegmentSet seg = new com.fenterel.bases.util.SegmentSet(para, ';');
					System.String args = seg.get_Renamed("args");
					args = com.fenterel.bases.util.Escape.removeEscAndQuote(args);
					System.String xclass = seg.get_Renamed("class");
					xclass = com.fenterel.bases.util.Escape.removeEscAndQuote(xclass);
					
					com.fenterel.report.dataset.DataSetFactory cf;
					try {
						System.String xclasspath = System.Configuration.ConfigurationManager.AppSettings["DataClass"];
						// Only the part of the DataClass setting before its first dot is loaded as
						// the assembly, e.g. "Reports.Custom" gives "Reports". A setting with no
						// dot makes Substring throw, and a missing setting gives null. Both are
						// caught below and reported as ReportError.
						xclasspath = xclasspath.Substring(0, (xclasspath.IndexOf('.')) - (0));
						System.Reflection.Assembly asm = System.Reflection.Assembly.Load(xclasspath);
						
						// The class name comes from the "class" segment and is looked up in that
						// assembly. A name that is not found yields null from GetType, which makes
						// CreateInstance throw, and that is caught as well.
						cf = (com.fenterel.report.dataset.DataSetFactory) System.Activator.CreateInstance(asm.GetType(xclass));
					}
					catch (System.Exception e) {
						throw new com.fenterel.bases.util.ReportError("找不到[自定义]类型数据集的类：" + xclass, e);
					}
					
					
					// Each ';'-separated token is split at its first comma, so "rows,10" sets key
					// "rows" to "10". Tokens with no comma or a leading comma are dropped, and a
					// repeated key keeps its last value.
					com.fenterel.bases.util.ArgumentTokenizer st = new com.fenterel.bases.util.ArgumentTokenizer(args, ';');
					System.Collections.Hashtable argValues = new System.Collections.Hashtable();
					while (st.hasMoreTokens()) {
						System.String tok = (System.String) st.nextToken();
						int k = tok.IndexOf(",");
						if (k > 0) {
							argValues[tok.Substring(0, (k)-(0))] = tok.Substring(k + 1);
						}
					}
					
					cf.Properties = argValues;
					
					try {
						ds = cf.getDataSet(env);
					}
					catch (System.Exception e) {
						throw new com.fenterel.bases.util.ReportError(e.Message, e);
					}
					break;
				
				
				// The built-in and procedure factories get the whole config under "dsc". Only the
				// procedure and default SQL factories also receive the cell set.
				case 8:
					System.Collections.Hashtable ep = new System.Collections.Hashtable();
					ep["dsc"] = dsc;
					
					com.fenterel.report.dataset.BuildinDataSetFactory ef = new com.fenterel.report.dataset.BuildinDataSetFactory();
					ef.Properties = ep;
					
					try {
						ds = ef.getDataSet(env);
					}
					catch (System.Exception e) {
						throw new com.fenterel.bases.util.ReportError(e.Message, e);
					}
					break;
				
				
				case 3:
					System.Collections.Hashtable Pp = new System.Collections.Hashtable();
					Pp["dsc"] = dsc;
					Pp["ecs"] = ecs;
					com.fenterel.report.dataset.ProcDataSetFactory PF = new com.fenterel.report.dataset.ProcDataSetFactory();
					PF.Properties = Pp;
					
					try {
						ds = PF.getDataSet(env);
					}
					catch (System.Exception e) {
						throw new com.fenterel.bases.util.ReportError(e.Message, e);
					}
					break;
				
				// Unlike the other cases, this call has no try, so whatever the SQL factory throws
				// reaches the caller unwrapped.
				default: // SQL
					System.Collections.Hashtable sp = new System.Collections.Hashtable();
					sp["dsc"] = dsc;
					sp["ecs"] = ecs;
					
					com.fenterel.report.dataset.SQLDataSetFactory sf = new com.fenterel.report.dataset.SQLDataSetFactory();
					sf.Properties = sp;
					ds = sf.getDataSet(env);
					break;
				
			}
			return ds;
		}
		
		/// <summary>* @param	ds
		/// </summary>
		/// <summary>* @exception	ReportError
		/// </summary>
		private System.Collections.ArrayList getDataSetColumns(com.fenterel.report.dataset.DataSet ds) {
			if (ds == null)
				return (System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10)));
			
			// Column names are read with indices 1 through ColumnCount.
			int count = ds.ColumnCount;
			System.Collections.ArrayList lstColumns = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			System.String column;
			for (int i = 1; i <= count; i++) {
				column = ds.getColumnName(i);
				lstColumns.Add(column);
			}
			
			return lstColumns;
		}
		
		/// <summary>* @param	env
		/// </summary>
		/// <summary>* @param	dsName
		/// </summary>
		/// <summary>* @exception	ReportError
		/// </summary>
		public virtual System.Collections.ArrayList calcDataSetColumns(Env env, System.String dsName) {
			// A config found under dsName always yields a list here, empty on failure, while an
			// unknown name returns null.
			System.Collections.ArrayList lstColumns = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			try {
				com.fenterel.bases.module.DataSetConfig ds = this.get_Renamed(dsName);
				if (ds == null)
					return null;
				
				int dstype = ds.SQLType;
				if (dstype == 1) {
					System.String sql = ds.SQL;
					if (sql == null || sql.Trim().Length == 0)
						return lstColumns;
					
					// The SQL is rewritten through SQLParser.modify with the condition 1=0, so the
					// dataset read for its columns comes from the rewritten text rather than the
					// original query.
					System.String newSql = com.fenterel.bases.util.SQLParser.modify(sql, 2, "1=0");
					
					
					// calcDataSet looks the config up again by name, so the new SQL has to be
					// stored on this config before that call. The config's old arguments are
					// cleared at the same step.
					ds.clearArguments();
					ds.SQL = newSql;
				}
				
				
				com.fenterel.report.engine.ExtCellSet cst = new com.fenterel.report.engine.ExtCellSet(env);
				lstColumns = getDataSetColumns(calcDataSet(env, dsName, cst));
			}
			catch (System.Exception e) {
				// Any failure is printed to the error stream and swallowed, so callers see an
				// empty column list rather than an exception.
				if (e is com.fenterel.bases.util.ReportError)
					((com.fenterel.bases.util.ReportError) e).printStackTrace();
				else
                    SupportClass.WriteStackTrace(e, Console.Error);
				
				lstColumns = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			}
			
			return lstColumns;
		}
	} // end class ReportDataSetConfigs
}
