/*
 * Finds table formula calls such as &=$Orders_Count(...) in a text and evaluates each one by
 * calling the same-named method on the ReportDataTable through reflection. The constructor
 * registers each supported formula name with its parameter types, keyed by argument count.
 * AnalysisFormula returns a map from each matched formula text to its result as a string.
 */
using System;
using System.Collections.Generic;
using System.Security;
using SolraDex.Report.ExcelReport.DataEngine;
using SolraDex.Framework;
using SolraDex.Framework.Text.RegularExpressions;
using SolraDex.Framework.Collections.Generic;
using SolraDex.Framework.Reflection;
using SolraDex.Framework.Logging;

namespace SolraDex.Report.ExcelReport.Formula
{
    /// <summary>
    /// 数据表公式
    /// </summary>
    public class TableFormula
    {
        /// <summary>
        /// 公式集合
        /// </summary>
        private Dictionary<string, Dictionary<int, Type[]>> _formulas;

        /// <summary>
        /// 声明参数列表
        /// </summary>
        private Dictionary<int, Type[]> _parameters;

        /// <summary>
        /// 声明 ReportDataTable 对象
        /// </summary>
        private ReportDataTable _reportDataTable = null;

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="reportDataTable">ReportDataTable 对象</param>
        public TableFormula(ReportDataTable reportDataTable)
        {
            _reportDataTable = reportDataTable;

            _formulas = new Dictionary<string, Dictionary<int, Type[]>>();
            _parameters = new Dictionary<int, Type[]>();

            // Count is registered with a one-string and a two-string signature; both entries share
            // the same _parameters dictionary.
            _parameters.Add(1, new Type[] {typeof(string)});
            _parameters.Add(2, new Type[] { typeof(string), typeof(string) });
            _formulas.Add("Count", _parameters);
        }

        /// <summary>
        /// 分析公式
        /// </summary>
        /// <param name="formulaStr">要分析的公式</param>
        /// <returns>返回分析后的即时值</returns>
        public Dictionary<string, string> AnalysisFormula(string formulaStr)
        {
            Dictionary<string, string> instantValues = new Dictionary<string, string>();

            try
            {
                List<string> formulaList = new List<string>();
                string param = "";
                string regStr;


                foreach (string formula in _formulas.Keys)
                {
                    regStr = @"&=\$" + _reportDataTable.Name + "_";
                    // Arguments are quoted runs of word characters, '=' or '|', or single bare
                    // word characters, separated by commas.
                    regStr += formula + @"\((\u0022{1}[\w=\|]+\u0022{1}|[\w]?)*(,\u0022{1}[\w=\|]+\u0022{1}|,[\w]?)*\)";
                    // Distinct collapses repeated occurrences, so instantValues.Add does not throw
                    // on the same formula text appearing twice.
                    formulaList = ListExtension.Distinct(RegularExpression.Matches(regStr, formulaStr));
                    if (formulaList.Count > 0)
                    {
                        foreach (string tFormula in formulaList)
                        {
                            // Strips the prefix, the parentheses and the quotes; for example,
                            // &=$Orders_Count("Status=1") leaves Status=1.
                            param = tFormula.Replace("&=$" + _reportDataTable.Name + "_" + formula,"").Replace("(","").Replace(")","").Replace("\"","");
                            object[] target = StringExtensions.ToArray(param);
                            // target.Length selects the signature. An argument count with no entry
                            // throws KeyNotFoundException, which the ApplicationException catch
                            // below does not log.
                            instantValues.Add(tFormula, Reflector.Invoke(_reportDataTable as Object, formula, _formulas[formula][target.Length], target).ToString());
                        }
                    }
                }
            }
            catch (ApplicationException ex)
            {
                Logger.Instance().Error("公式计算过程中发生错误！错误信息：" + System.Environment.NewLine + ex.ToString());
                throw ex;
            }
            return instantValues;
        }
    }
}
