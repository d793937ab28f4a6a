/*
 * A DataSetFactory whose getDataSet ignores its properties and environment and always returns
 * null.
 */
using com.fenterel.report.usermodel;

namespace com.fenterel.report.dataset
{
	public class TextDataSetFactory:DataSetFactory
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
			return null;
		}
	}
}
