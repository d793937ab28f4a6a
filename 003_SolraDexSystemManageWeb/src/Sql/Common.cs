/*
 * SQL helper methods that each return an empty string whatever SQL text is passed in, null
 * included.
 */
using System;

namespace SolraDex.SystemManage.Web.Sql
{
    public class Common
	{
        public static String GetCondition(String SQL)
		{
            return "";
		}

        public static String GetOrder(String SQL)
        {
            return "";
        }

        public static String GetFld(String SQL)
        {
            return "";
        }

        public static String GetTbl(String SQL)
        {
            return "";
        }
	}
}
