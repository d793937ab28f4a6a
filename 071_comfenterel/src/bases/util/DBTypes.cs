/*
 * Maps database kinds to integer codes and back to names, and renders values as SQL literal text
 * for a given kind. Codes and names are kept in two pairs of parallel arrays, one for relational
 * kinds and one for multidimensional ones, and both lookups search the relational pair first. The
 * literal builders pick a quote character or an Oracle to_date wrapper from the kind code.
 * getDBConst chooses among them by a DataTypes column type code.
 */
namespace com.fenterel.bases.util
{
	using System;
	using System.Text;
	
	/// <summary>
	/// 数据库种类定义类
	/// </summary>
	public class DBTypes
	{
        /// <summary>
        /// Returned by getDBType for a null or unmatched name; its name at dbNames[0] is what
        /// getDBTypeName falls back to.
        /// </summary>
        public const int UNKNOWN = 0;
        
        public const int ORACLE = 1;
        
        public const int SQLSVR = 2; //SQL Server

        public const int SYBASE = 3; //Sybase
        
        public const int SQLANY = 4; //ASA

        public const int INFMIX = 5; //Informix
        
        public const int FOXPRO = 6; //FOX  Visual Foxpro

        public const int ACCESS = 7; //Access

        public const int FOXBAS = 8;
        public const int DB2 = 9;
        public const int MYSQL = 10;
        public const int KINGBASE = 11;

        /// <summary>
        /// OLAP appears in neither lookup pair, so getDBType never returns it and
        /// getDBTypeName(OLAP) yields "UNKNOWN".
        /// </summary>
        public const int OLAP = 100;
        public const int ESSBASE = 101;

        /// <summary>
        /// Parallel with dbNames: entry i here pairs with entry i there, so both arrays must be
        /// edited together in the same order, and index 0 must stay UNKNOWN because getDBTypeName
        /// falls back to dbNames[0].
        /// </summary>
        private static readonly int[] dbTypes = { UNKNOWN, ORACLE, SQLSVR, SYBASE,
												  SQLANY, INFMIX, FOXPRO, ACCESS ,FOXBAS, DB2, MYSQL, KINGBASE};
        private static readonly String[] dbNames = { "UNKNOWN", "ORACLE", "SQLSVR", "SYBASE",
												  "SQLANY", "INFMIX", "FOXPRO", "ACCESS" ,"FOXBAS", "DB2", "MYSQL", "KINGBASE"};

        /// <summary>
        /// Multidimensional kinds, searched only after no relational name or code matched; the same
        /// parallel-array rule applies with mdbNames.
        /// </summary>
        private static readonly int[] mdbTypes = { ESSBASE };
        private static readonly String[] mdbNames = { "ESSBASE" };

        /// <summary>
        /// 根据字串名获取类型数值
        /// </summary>
        /// <param name="dbTypeName">dbTypeName class="text" 可以为空值</param>
        /// <returns>dbType int</returns>
        public static int getDBType(String dbTypeName)
		{
            // A null name yields UNKNOWN instead of throwing.
            if (dbTypeName == null) 
            {
              return (UNKNOWN);
            }
			// The input is trimmed and both sides are upper-cased before comparing, so " oracle "
			// gives ORACLE (1); an empty or blank name matches nothing and ends as UNKNOWN.
			String tmpDBType = dbTypeName.Trim();
			for (int i = 0; i < dbNames.Length; i++) {
				if (dbNames[i].ToUpper().Equals(tmpDBType.ToUpper())) {
					return dbTypes[i];
				}
			}
            for (int i = 0; i < mdbNames.Length; i++) {
              if (mdbNames[i].ToUpper().Equals(tmpDBType.ToUpper())) {
              return mdbTypes[i];
              }
            }

			return (UNKNOWN);
		}
        /// <summary>
        /// 根据类型数值获取类型名称(要与数据源中名称相同)
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static String getDBTypeName(int dbType)
		{
			// Linear search of the relational pair; a code found here is never looked up in the
			// multidimensional pair.
			for (int i = 0; i < dbTypes.Length; i++) {
				if (dbType == dbTypes[i]) {
					return dbNames[i];
				}
			}
            for (int i = 0; i < mdbTypes.Length; i++) {
              if (dbType == mdbTypes[i]) {
                return mdbNames[i];
              }
            }
			// Any unmatched code, for example 100 (OLAP), gives "UNKNOWN".
			return dbNames[0];
		}

        /// <summary>
        /// Access, FoxBase, FoxPro and Informix delimit character constants with a double quote and
        /// every other kind with a single quote; addQuotation makes the same choice.
        /// </summary>
        public static char getQuotation(int dbType)
        {
            switch (dbType)
            {
                case ACCESS:
                case FOXBAS:
                case FOXPRO:
                case INFMIX:
                    return '\"';
                default:
                    return '\'';
            }
        }

        public static String addQuotation(int dbType, String value)
        {
            // Both null and "" become the unquoted keyword null, so an empty string cannot be
            // written as a quoted empty literal here.
            if (value == null || value.Length == 0)
                return "null";

            char qc = '\'';
            switch (dbType)
            {
                case ACCESS:
                case FOXBAS:
                case FOXPRO:
                case INFMIX:
                    qc = '\"';
                    break;
            }

            // Each occurrence of the chosen quote character is doubled and any other character is
            // copied as is. For ORACLE, O'Neil becomes 'O''Neil'; for ACCESS, a"b becomes "a""b".
            int len = value.Length;
            StringBuilder output = new StringBuilder(len + 10);
            output.Append(qc);
            for (int i = 0; i < len; i++)
            {
                char ch = value[i];
                if (ch == qc)
                    output.Append(ch);
                output.Append(ch);
            }
            output.Append(qc);
            return output.ToString();
        }
       
        public static String getCharConst(int dbType, String value)
        {
            return addQuotation(dbType, value);
        }
        public static String getDateConst(int dbType, String value)
        {
            if (value == null || value.Length == 0)
                return "null";
            // Unlike addQuotation, these builders always double single quotes and always delimit
            // with single quotes, whatever the kind.
            value = value.Replace("'", "''");
            // Only Oracle gets the to_date wrapper with a date mask; a value X becomes
            // to_date('X','yyyy-mm-dd'), and other kinds get the plain literal 'X'.
            switch (dbType)
            {
                case DBTypes.ORACLE:
                    return "to_date('" + value + "','yyyy-mm-dd')";
                default:
                    return "'" + value + "'";
            }
        }
        public static String getTimeConst(int dbType, String value)
        {
            if (value == null || value.Length == 0)
                return "null";
            // Same scheme as getDateConst, with an hour-minute-second mask for Oracle.
            value = value.Replace("'", "''");
            switch (dbType)
            {
                case DBTypes.ORACLE:
                    return "to_date('" + value + "','hh24:mi:ss')";
                default:
                    return "'" + value + "'";
            }
        }
        public static String getTimestampConst(int dbType, String value)
        {
            if (value == null || value.Length == 0)
                return "null";
            // Same scheme as getDateConst, with a combined date and time mask for Oracle.
            value = value.Replace("'", "''");
            switch (dbType)
            {
                case DBTypes.ORACLE:
                    return "to_date('" + value + "','yyyy-mm-dd hh24:mi:ss')";
                default:
                    return "'" + value + "'";
            }
        }

        /**
        * 根据不同的数据库和数据类型获得数据库中的值
        * @param dbType 数据类型
        * @param value 值
        * @param datatype 字段类型
        * @return 返回根据数据库类型和字段类型转换后的值
        */
        public static String getDBConst(int dbType, Object value, int datatype)
        {
            // Only a null object becomes the keyword here; every other value is rendered from its
            // ToString text by the branch chosen for datatype.
            if (value == null)
                return "null";
            switch (datatype)
            {
                case DataTypes.STRING:
                case DataTypes.CHARACTER:
                case DataTypes.VARCHAR:
                case DataTypes.LONGVARCHAR:
                    // Character column types go through addQuotation, so the quote character
                    // depends on the database kind.
                    return getCharConst(dbType, value.ToString());
                case DataTypes.DATE:
                    return getDateConst(dbType, value.ToString());
                case DataTypes.TIME:
                    if (value is DateTime)
                        SupportClass.GetDateTimeFormatInstance(-1, 2, System.Globalization.CultureInfo.CurrentCulture);
                    // The value reaches getTimeConst only as its ToString text, so a DateTime is
                    // rendered in the current culture's default format.
                    return getTimeConst(dbType, value.ToString());
                case DataTypes.TIMESTAMP:
                    if (value is DateTime)
                        SupportClass.GetDateTimeFormatInstance(2, 2, System.Globalization.CultureInfo.CurrentCulture);
                    return getTimestampConst(dbType, value.ToString());
                case DataTypes.NUMERIC:
                case DataTypes.DECIMAL:
                    // Numeric values are emitted unquoted as their ToString text; text that is
                    // empty becomes null.
                    String vStr = value.ToString();
                    return vStr.Length == 0 ? "null" : vStr;
                case DataTypes.INTEGER:
                case DataTypes.BIGINT:
                case DataTypes.SMALLINT:
                case DataTypes.TINYINT:
                case DataTypes.REAL:
                case DataTypes.FLOAT: //单精度浮点
                case DataTypes.DOUBLE:
                    String sStr = value.ToString();
                    return sStr.Length == 0 ? "null" : sStr;
                default:
                    // Any datatype code not listed above throws ArgumentException.
                    throw new ArgumentException();
            }
        }
	}
}
