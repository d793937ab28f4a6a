/*
 * Turns a category code into its name by querying one of two code tables, chosen by the object
 * class, and reading the Dmcpt column of the first matching row; a missing code yields a fixed
 * default name and any other class yields an empty string.
 */
using System;
using System.Data;
using System.Linq;

namespace SolraDex.Dyxxgl.Data.s_Input_Template
{
    public class s_Input_Template
    {
        #region 类别基础代码管理
        /// <summary>
        /// 根据类别代码获取类别名称
        /// </summary>
        /// <param name="strTypeID">类别代码</param>
        /// <returns>类别名称</returns>
        public static string GetTypeDescByTypeID(string strObjectClass, string strTypeID)
        {
            string strQuery;
            DataTable dt;
            // The match ignores case, so "Organ" also takes this branch; a null strObjectClass
            // throws here.
            if (strObjectClass.ToLower() == "organ")
            {
                // A null code becomes empty, and each single quote is doubled so the code stays
                // inside the SQL literal, e.g. O'1 becomes O''1.
                strQuery = @"select * from JB006 WHERE Dmcod='" + (strTypeID ?? "").Replace("'", "''") + "'";
                dt = DataSource.ExecuteQuery(strQuery);
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read if several rows share the code.
                    return dt.Rows[0]["Dmcpt"].ToString();
                }
                else
                {
                    return @"组织基本信息集";
                }
            }
            else if (strObjectClass.ToLower() == "unit")
            {
                strQuery = @"select * from JB005 WHERE Dmcod='" + (strTypeID ?? "").Replace("'", "''") + "'";
                dt = DataSource.ExecuteQuery(strQuery);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Dmcpt"].ToString();
                }
                else
                {
                    return @"单位基本信息集";
                }
            }
            else
            {
                return "";
            }

        }
        #endregion
    }
}
