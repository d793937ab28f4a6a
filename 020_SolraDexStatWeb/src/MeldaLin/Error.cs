/*
 * Turns a numeric check-formula error code into its message text for display.
 */
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// Stateless, so it can be called from anywhere without setup.
    /// </summary>
    public static class Error
    {
        /// <summary>
        /// 设置验证信息
        /// </summary>
        /// <param name="errCheckTypeId">校核类型 0行 1列 2行列 3表间</param>
        /// <param name="errPlace">异常位置</param>
        /// <returns>错误原因</returns>
        public static string GetCheckError(int ErrCode, int errCheckTypeId, string errPlace)
        {
            string errorText = string.Empty;
            string errorCause = string.Empty;
            // Codes 0 to 21 each have a fixed message, and each case assigns one and breaks. Any
            // other code leaves errorCause empty, so the method returns an empty string.
            switch (ErrCode)
            {
                case 0: errorCause = "包含无效字符,无法解析。"; break;
                case 1: errorCause = "校核式中不包含或包含多个逻辑关系符号。"; break;
                case 2: errorCause = "一个校核式不能有多个逻辑关系符号。"; break;
                case 3: errorCause = "校核式中行、列号必须为正整数"; break;
                case 4: errorCause = "校核式中指定行（或列）范围应从小到大。"; break;
                case 5: errorCause = "校核式中指定行（或列）范围应为正整数。"; break;
                case 6: errorCause = "校核式中指定行（或列）范围不匹配。"; break;
                case 7: errorCause = "校核式中不允许同时指定行列为计算式。"; break;
                case 8: errorCause = "校核式左侧未定义。"; break;
                case 9: errorCause = "校核式右侧未定义。"; break;
                case 10: errorCause = "格式错误，分式应用“[]”标识。"; break;
                case 11: errorCause = "校核式中没有比较符，结构不完整。"; break;
                case 12: errorCause = "校核式中指定行（或列）范围应按从小到大顺序定义。"; break;
                case 13: errorCause = "套表、子表代号必须为整数。"; break;
                case 14: errorCause = "没有定义行（或列）替换式"; break;
                case 15: errorCause = "行、列位置错误。"; break;
                case 16: errorCause = "定义行（或列）范围不能包含替换符号。"; break;
                case 17: errorCause = "区域号定义必须以N(表内)或W（表外）为开头。(注意：N、W必须大写)"; break;
                case 18: errorCause = "替换符只能用“+”、“-”运算符。"; break;
                case 19: errorCause = "校核式中不能将行列同时作为计算式。"; break;
                case 20: errorCause = "定义替换式的校核式中，第一个成员必须包含替换式。"; break;
                case 21: errorCause = "SQL语句语法错误"; break;
            }
            errorText += errPlace + "|" + errorCause + ";  ";
            return errorCause;
        }
    }
}
