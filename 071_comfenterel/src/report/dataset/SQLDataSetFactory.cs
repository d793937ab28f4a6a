/*
 * Turns one configured SQL query into a report data set over OLE DB. Properties must first hold a
 * DataSetConfig under "dsc" and an ExtCellSet under "ecs". getDataSet then picks a connection,
 * substitutes macros, evaluates argument expressions against the cell set, widens list arguments
 * into several placeholders and binds each value through addParam. An optional listener named in
 * the config runs before the query and after the data set is built, and the command is disposed in
 * every case.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using com.fenterel.report.engine;
using com.fenterel.report.usermodel;
using com.fenterel.bases.util;
using com.fenterel.bases.module;


namespace com.fenterel.report.dataset
{
	/// <summary>
	/// 构造数据集的sql 语句
	/// </summary>
	public class SQLDataSetFactory:DataSetFactory
	{
		
		/// <summary>
		/// The factory's only state; getDataSet casts prop["dsc"] and prop["ecs"] directly, so a
		/// missing or mistyped entry fails right at the start.
		/// </summary>
		private Hashtable prop;
		
		public virtual Hashtable Properties
		{
			set
			{
				
				this.prop = value;
			}
			
		}
		/// <summary>
		/// True only for a string that is not blank and does not equal "null" ignoring case; e.g.
		/// "Null", "" and "   " give false, as does any non-string object.
		/// </summary>
		public static bool isValidString(System.Object str)
		{
			if (str == null)
				return false;
			if (!(str is System.String))
				return false;
			System.String s = (System.String) str;
			if (s.Trim().Length == 0 || s.ToUpper().Equals("null".ToUpper()))
				return false;
			return true;
		}
		
		public virtual DataSet getDataSet(Env env)
		{
			DataSetConfig dsCfg = (DataSetConfig) prop["dsc"];
			com.fenterel.report.engine.ExtCellSet externalCs = 
				(com.fenterel.report.engine.ExtCellSet) prop["ecs"];

			string dsName = dsCfg.Name;
 
			OleDbCommand mStatement = null;
			OleDbDataReader rs = null; 
			OleDbConnection conn = null;
 
			try
			{
				string consName = dsCfg.DataSourceName;
				if (consName == null || consName.Trim().Length == 0) {
					conn = env.getConnection();
				}
				else {
					conn = env.getConnection(consName);
				}

				if (conn == null ||conn.State==ConnectionState.Closed )
					throw new System.Exception("没找到数据源连接或连接已被关闭！");

				// Charset and database type are looked up for the named source first, and fall
				// back to the defaults when the charset is blank or the type is -1.
				string dbCharset = env.getDBCharset(consName);
				if (dbCharset == null || dbCharset.Trim().Length == 0) {
					dbCharset = env.getDBCharset();
				}
				
                int dbType = env.getDBType(consName);
				if (dbType == -1) {
					dbType = env.getDBType();
				}
				
				string sql = dsCfg.SQL;
				sql = MacroResolver.replaceMacros(sql, env.MacrosMap);

				//sql中有字符串参数，而且来自本地数据库
				bool transSQLcode;
				if (consName == null || consName.Trim().Length == 0) {
					transSQLcode = env.getNeedTransSQLcode();
				}
				else {
					//自定义数据库连接，对sql及参数的转码由用户处理
					transSQLcode = true;
				}
			
				if (transSQLcode) {
				}
				
				String[] sqlArgs = dsCfg.SqlArguments;
				int[] argumentTypes = dsCfg.ArgumentTypes;
 
				Object[] paras = null;
				// Each argument is evaluated in order and matched with the next "?" after the
				// previous position, so arguments must be listed in placeholder order.
				if (sqlArgs != null) {
					paras = new Object[sqlArgs.Length];
					int pos = 0;
					for (int i = 0; i < sqlArgs.Length; i++) { 
						pos = Sentence.indexOf(sql, "?", pos+1, 18);
						//计算参数
                        Expression prog = new Expression(externalCs, sqlArgs[i]);
						paras[i] = Variant2.getValue(prog.calculate());//参数值为list，组成in
						if (paras[i] != null && paras[i] is System.Collections.ArrayList)
						{
							paras[i] = ((System.Collections.ArrayList)paras[i]).ToArray();
						}
						else if (paras[i] is System.String && transSQLcode)
						{
						}

						// Widens one "?" into one per value: for three values temp becomes "?,?,?"
						// and replaces the placeholder at pos, and pos moves by 5 so the next
						// search begins past the inserted text. A single value gives "?", which
						// needs no replacement.
						if (paras[i] != null && paras[i].GetType().IsArray) {
							int argsLen = ((System.Object[])paras[i]).Length;
							System.Text.StringBuilder temp = new System.Text.StringBuilder(2 * argsLen);
						    for (int j = 0; j < argsLen; j++) { 
								temp.Append("?,");
							}
						    if (temp.Length > 0 && temp[temp.Length - 1] == ',') {
								temp.Remove(temp.Length - 1, 1);
							}
						    if (temp.Length > 1) {
						    	sql = sql.Substring(0, pos) + temp + sql.Substring(pos+1);
						    }
						    pos += temp.Length;
						} 
					}
				}


				Logger.debug("下面开始打出sql");
 
 
				int argLen = 0;
				try {
 
					Logger.debug(dsName + "=" + sql);
					// OLE DB parameters are positional, so the order of the addParam calls below
					// must match the order of "?" marks in the widened sql.
					mStatement = new OleDbCommand(sql, conn);

				}
				catch (OleDbException e)
				{
					throw new ReportError("数据集" + dsName + " sql异常:" + e.Message, e);
				}
				
				if (paras != null && paras.Length > 0) {
 
 
					for (int i = 0; i < paras.Length; i++) {
						try {
							if (paras[i] != null && paras[i].GetType().IsArray) {
								System.String info = "第" + i + "个参数组： ";
								for (int j = 0; j < ((System.Object[]) paras[i]).Length; j++) {
									info = info + ((System.Object[]) paras[i])[j];
									info += ",";
									addParam(mStatement, ((System.Object[]) paras[i])[j]);
								}
								Logger.debug(info);
							}
							else
							{
								Logger.debug("第"+i+"个参数： " + paras[i]);
								addParam(mStatement, paras[i]);
							}
						}
						catch (Exception e) {							
							throw new ReportError("数据集" + dsName + "的sql第" + (i + 1) + "个参数异常:" + e.Message, e);
						}
					}
 
 

				} 
				
				// The configured class is created through Type.GetType and must implement
				// DataSetListener; a separate instance is created again after population, so it
				// cannot keep state between the two calls.
				String beforeDsccn = dsCfg.ClassName;
				if (isValidString(beforeDsccn)) {
					object o = Activator.CreateInstance(Type.GetType(beforeDsccn));
					if (o is DataSetListener) {
						((DataSetListener) o).beforeDataSetCreated(env);
					}
					else
					{
						throw new ReportError(beforeDsccn + "没有实现 DataSetListener接口。");
					}
				} 
				
				try {
					rs = mStatement.ExecuteReader();
				}
				catch (OleDbException e) {				
					throw new ReportError("数据集" + dsName + "的 sql异常:" + e.Message, e);
				}
				

				// Blank or "null" row limits become "0". After macro substitution both are
				// evaluated as expressions and used only if both yield an int; otherwise both stay
				// 0.
				string bs = dsCfg.BeginRow;
				string es = dsCfg.EndRow;
				
				if (bs == null || bs.Trim().Length == 0 || 
					bs.Trim().ToUpper().Equals("null".ToUpper()))
				{
					bs = "0";
				}
				if (es == null || es.Trim().Length == 0 ||
					es.Trim().ToUpper().Equals("null".ToUpper()))
				{
					es = "0";
				}
          
				bs = MacroResolver.replaceMacros(bs, env.MacrosMap);
				es = MacroResolver.replaceMacros(es, env.MacrosMap);

				int beginRow = 0,endRow = 0;
				try
				{
					com.fenterel.report.engine.Expression prog 
						= new com.fenterel.report.engine.Expression(env, bs);
					object obj = com.fenterel.report.engine.Variant2.getValue(prog.calculate());
					prog = new com.fenterel.report.engine.Expression(env, es);
					object ob = com.fenterel.report.engine.Variant2.getValue(prog.calculate());
					if (obj is int && ob is int)
					{
						beginRow = (int)obj;
						endRow = (int)ob;
					}
				}
				catch (System.Exception e1)
				{
					throw new ReportError("数据集的起始行或者结束行设置有误。");
				}

				
        
				// The open reader, row limits, charset, configured field texts and database type
				// go to DataSetTool.populate, which builds the result.
				ArrayList fields = dsCfg.getFieldTextList();
				DataSet ds = DataSetTool.populate(null, 
					rs, beginRow, endRow, dbCharset, fields, dbType);
 
				if (isValidString(beforeDsccn)) {
					object o = Activator.CreateInstance(Type.GetType(beforeDsccn));
					if (o is DataSetListener) {
						((DataSetListener) o).afterDataSetCreated(env, ds);
					}
					else
					{
						throw new ReportError(beforeDsccn + "没有实现 DataSetListener接口。");
					}
				}
				rs.Close();
				return ds;
 
			}
			finally {
				// Runs on success and on failure; an error from disposing the command is ignored,
				// so it cannot replace the outcome already under way.
				try {
					if (mStatement != null) mStatement.Dispose();
				}
				catch (System.Exception exc) {
				}
			}
		}
 
		/// <summary>
		/// Adds an unnamed parameter in call order; a null value is sent as DBNull.Value because
		/// OLE DB needs DBNull to pass a SQL NULL.
		/// </summary>
		private void  addParam(OleDbCommand command, System.Object pvalue)
		{
			OleDbParameter param = new OleDbParameter();
			param.Value=pvalue;
			if (pvalue == null)
				param.Value=System.DBNull.Value;
	        command.Parameters.Add(param);
		}
	}
}
