/*
 * Base InputProcessor whose process returns true and whose processAfterSave does nothing. It holds
 * the context given by setContext: the HttpContext, the Env and the SegmentSet of submitted cell
 * data. Its helpers read and write that shared data. SQL text added with addSql is collected for
 * Sqls, and Updates are derived from the cellset through InputUtils.getUpdates.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;

namespace com.fenterel.report.input
{
	
	public class AbstractProcessor : InputProcessor
	{
		
		protected internal virtual System.String[] Sqls
		{
			get
			{
				// Each call copies the collected statements into a new array in the order they
				// were added.
				System.String[] vsqls = new System.String[sqls.Count];
				for (int i = 0; i < vsqls.Length; i++)
				{
					vsqls[i] = (System.String) sqls[i];
				}
				return vsqls;
			}
			
		}
		public virtual UpdateProp[] Updates
		{
			get
			{
				// CellSet must be set first, or getUpdates receives null.
				System.Collections.ArrayList list = InputUtils.getUpdates(cellset);
				UpdateProp[] ups = new UpdateProp[list.Count];
				for (int i = 0; i < ups.Length; i++)
				{
					ups[i] = (UpdateProp) list[i];
				}
				return ups;
			}
			
		}
		public virtual CellSet CellSet
		{
			set
			{
				this.cellset = value;
			}
			
		}
		public virtual System.String TableId
		{
			set
			{
				tableId = value;
			}
			
		}
		protected internal System.Web.HttpContext httpContext;
		protected internal System.String tableId;
		protected internal com.fenterel.report.usermodel.Env env;
		protected internal CellSet cellset;
		
		
		private System.Collections.ArrayList sqls = new System.Collections.ArrayList();
		private SegmentSet data;
		
		private System.String errorMsg;
		
		public virtual bool process()
		{
			return true;
		}
		
		/// <summary>
		/// Must be called before getConnection, getCellData, setCellData or getReportParam, which
		/// read env, data and httpContext.
		/// </summary>
		public virtual void  setContext(System.Web.HttpContext httpContext, com.fenterel.report.usermodel.Env env, SegmentSet data)
		{
			this.httpContext = httpContext;
			this.env = env;
			this.data = data;
		}
		
		public virtual System.Data.OleDb.OleDbConnection getConnection()
		{
			return env.getConnection();
		}
		
		public virtual System.Data.OleDb.OleDbConnection getConnection(System.String dsn)
		{
			return env.getConnection(dsn);
		}
		
		public virtual System.String getCellData(System.String cellName)
		{
			// Cell names are upper-cased, so "a1" and "A1" address the same entry. A null name
			// reads as "".
			if (cellName == null)
				return "";
			cellName = cellName.ToUpper();
			return Escape.removeEscAndQuote(data.get_Renamed(cellName));
		}
		
		public virtual void  setCellData(System.String cellName, System.String cellValue)
		{
			if (cellName == null)
				return ;
			cellName = cellName.ToUpper();
			// Values are escaped and quoted on write and unescaped on read, so getCellData returns
			// the plain text given here.
			data.put(cellName, Escape.addEscAndQuote(cellValue));
		}
		
		public virtual System.String getErrorMsg()
		{
			return errorMsg;
		}
		
		public virtual void  setErrorMsg(System.String msg)
		{
			errorMsg = msg;
		}
		
		public virtual void  processAfterSave()
		{
		}
		
		internal virtual void  addSql(System.String sql)
		{
			sqls.Add(sql);
		}
		
		public virtual System.String getReportParam(System.String paramName)
		{
			// A request with no "params" field yields "" for every name.
			System.String paramStr = httpContext.Request["params"];
			if (paramStr == null)
				return "";
			// The parameter string is re-parsed as a ';'-separated SegmentSet on every call.
			return new SegmentSet(paramStr, true, ';').get_Renamed(paramName);
		}
	}
}
