/*
 * tran returns every value unchanged, whatever its OLE DB type.
 */
using System;

namespace com.fenterel.report.dataset
{
   internal class Utils
   {
		public static Object tran(System.Data.OleDb.OleDbType type, Object val){
			return val;	
		}

	}
}
