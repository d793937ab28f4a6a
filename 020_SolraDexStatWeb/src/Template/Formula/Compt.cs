/*
 * Compt turns one compound formula into cells as soon as it is constructed. The text before the
 * first ';' becomes a FormulaCalculate, and any later ';' parts become replace formulas for a
 * FormulaReplace. With replace parts, GenCells expands the formula into one cell per substituted
 * position; without them, GenCell yields a single cell. For "[H,2]=[H,1];H=1...3" this gives cells
 * at rows 1, 2 and 3 of column 2, each reading column 1 of its own row.
 */
using System.Collections.Generic;
using System;
namespace SolraDex.Stat.Web.Template.Formula
{
    public class Compt
    {
        string compt;
        StatData statData;
        FormulaCalculate comptL;
        FormulaReplace comptR;
        bool hasReplaceFormula;
        IList<Cell> cells;

        public Compt(string compt, StatData statData)
        {
            this.compt = compt;
            this.statData = statData;
            cells = new List<Cell>();
            Init();
        }

        private void Init()
        {
            // Splitting non-null text always yields at least one element, so formulas[0] exists
            // even when there is no ';'.
            string[] formulas = compt.Split(new char[] { ';' });
            FormulaCalculate fc = new FormulaCalculate(formulas[0]);
            comptL = fc;

            FormulaReplace fr = new FormulaReplace(statData);
            // When true, the FormulaReplace built without a list just above is replaced by one
            // that holds the parts after the first ';'.
            hasReplaceFormula = formulas.Length > 1 ? true : false;
            if (hasReplaceFormula)
            {
                IList<string> formulaReplaceList = new List<string>();
                for (int i = 1; i < formulas.Length; i++)
                {
                    formulaReplaceList.Add(formulas[i]);
                }
                fr = new FormulaReplace(formulaReplaceList, statData);
            }
            comptR = fr;
            GenCell();
        }

        private void GenCell()
        {
            if (hasReplaceFormula)
            {
                cells = comptR.GenCells(comptL);
            }
            else
            {
                Cell cell = comptL.GenCell();
                cells.Add(cell);
            }
        }
        public IList<Cell> Cells
        {
            get
            {
                return cells;
            }
        }
    }
}
