/*
 * Turns user-entered text into a database literal through DBTypes.getDBConst. A null or blank
 * value becomes the literal null. Type 135 values are first normalized to a date-and-time form:
 * slashes become dashes, missing parts are filled in, and fractional seconds are cut off.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.input
{
	
	public class DataTypes
	{
		public static System.String getDBConst(int dbType, System.String value_Renamed, int type)
		{
			int pos;
			System.String dateStr;
			if (value_Renamed == null || value_Renamed.Trim().Length == 0)
				return "null";
			// 修改Sybase的bug，Sybase中的date和timestamp类型没有时间
			if (dbType == 1)
			{
				if (type == 7 || type == 134)
					type = 135;
			}
			// end

			if (type == 135)
			{
				// For type 135, slashes become dashes before the space and colon checks.
				value_Renamed = com.fenterel.bases.util.StringUtils.replace(value_Renamed, "/", "-");
				pos = value_Renamed.Trim().IndexOf(" ");
				// With no space, a value without a colon is treated as a date and gets " 00:00:00"
				// appended. A value with a colon is treated as a time and gets a fixed date
				// prefix.
				if (pos < 0)
				{
					pos = value_Renamed.IndexOf(":");
					if (pos < 0)
						value_Renamed = value_Renamed.Trim() + " 00:00:00";
					else
					{
						pos = value_Renamed.LastIndexOf(".");
						// Text from the last '.' onward is removed, so "10:20:30.5" becomes
						// "10:20:30".
						if (pos > 0)
							value_Renamed = value_Renamed.Substring(0, (pos) - (0));
						value_Renamed = "1970-01-01 " + value_Renamed;
					}
				}
				else
				{
					pos = value_Renamed.LastIndexOf(".");
					if (pos > 0)
						value_Renamed = value_Renamed.Substring(0, (pos) - (0));
				}
			}
			else if (type == 7)
			{
				
				// Type 7 values only have slashes replaced before conversion.
				value_Renamed = com.fenterel.bases.util.StringUtils.replace(value_Renamed, "/", "-");
				dateStr = DBTypes.getDBConst(dbType, value_Renamed, type);
				return dateStr;
			}
			return DBTypes.getDBConst(dbType, value_Renamed, type);
		}
	}
}
