/*
 * FormulaCalculate holds one "target=expression" formula, which FormulaReplace also reads as its
 * template through Formula. GenCell strips the brackets from the target, splits it on ',', takes
 * the last two values as row and column ids, and uses the first value as tID when there are four.
 * For "[T1,A1,3,4]=[1,2]" the cell gets tID "T1", row "3", column "4" and formula "[1,2]".
 */
using System.Text.RegularExpressions;
namespace SolraDex.Stat.Web.Template
{
    public class FormulaCalculate
    {
        string formula;
        public FormulaCalculate(string strCalculateFormula)
        {
            formula = strCalculateFormula;
        }
        public SolraDex.Stat.Web.Template.Formula.Cell GenCell()
        {
            SolraDex.Stat.Web.Template.Formula.Cell c = null;
            // A formula without '=' leaves strFormula with a single element, so reading
            // strFormula[1] throws IndexOutOfRangeException.
            string[] strFormula = formula.Split('=');
            string[] values= Regex.Replace(strFormula[0], @"\[|\]", string.Empty).Split(',');
            int _length = values.Length;
            string tID = string.Empty;
            string areaID = string.Empty;
            string strRowID;
            string strColID;
            if(_length==4){
                tID = values[0];
            }
            if(_length==3){
                areaID = values[1];
            }
            strRowID = values[_length-2];
            strColID = values[_length-1];
            c = new SolraDex.Stat.Web.Template.Formula.Cell(tID, areaID, strRowID, strColID, strFormula[1], false);
            return c;
        }
        public string Formula
        {
            get
            {
                return formula;
            }
        }
    }
}
