using System;

namespace SolraDex.BAP.Util
{
		/// <summary>
		/// Cache item Value and Expire date.
		/// </summary>
		public class CacheItem 
		{
			private object itemValue;
			private System.DateTime dtExpired;

			/// <summary>
			/// CacheItem
			/// </summary>
			public CacheItem(object Value, System.TimeSpan tsExpired)
			{
				itemValue = Value;
				// Expiry is fixed at creation from local time. Changing Value does not extend it.
				dtExpired = DateTime.Now.Add(tsExpired);
			}
			/// <summary>
			/// Value
			/// </summary>
			public object Value
			{
				get{ return itemValue;}
				set
				{
					try
					{
						itemValue=value;
					}
					catch(Exception e)
					{
						throw e ;
					}
				}
			}
			/// <summary>
			/// HasExpired
			/// </summary>
			/// <returns></returns>
			public bool HasExpired()
			{
				// The item counts as expired strictly after the deadline.
				return dtExpired<DateTime.Now;
			}

		}
}
