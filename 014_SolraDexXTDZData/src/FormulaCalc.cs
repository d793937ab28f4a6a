/*
 * Parses a formula text into two parts. The text is split on ";": the first section becomes a
 * FormulaCalcUnit, and a second section, if present, becomes a FormulaReplace. Any later sections
 * are ignored. The H and L range getters fall back to a one-item list when the formula has no
 * replacement part.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.XTDZ.Data
{
    public class FormulaCalc : Formula
    {
        public const string Spliter = ";";

        private FormulaCalcUnit fcu;
        private FormulaReplace formulaReplace;

        public FormulaCalc(string expression) : base(expression)
        {

            // This splits the Expression inherited from Formula. Text with no ";" yields one
            // section, so only the calculation unit is built.
            string[] sections = this.Expression.Split(Spliter.ToCharArray());
            fcu = new FormulaCalcUnit(sections[0]);
            if(sections.Length>1)
            {
                formulaReplace = new FormulaReplace(sections[1]);
            }
        }

        public FormulaCalcUnit FCU
        {
            get { return fcu; }
        }

        public FormulaReplace FReplacement
        {
            get
            {
                // The constructor has already done this same split, so this lazy path still gives
                // null when the expression has no second section.
                if (formulaReplace == null)
                {
                    string[] sections = this.Expression.Split(Spliter.ToCharArray());
                    if (sections.Length > 1)
                    {
                        FormulaReplace replace = new FormulaReplace(sections[1]);
                        this.formulaReplace = replace;
                    }

                }

                
                return formulaReplace;
            }
        }

        public List<string> GetHReplaceRgange()
        {
            if (formulaReplace == null)
            {
                // With no replacement section, the method returns a list holding one empty string,
                // not an empty list. A caller looping over the range therefore still runs once,
                // with nothing to substitute.
                List<string> hRange = new List<string>();
                hRange.Add(string.Empty);
                return hRange;
            }
            else
            {
                return formulaReplace.GetHReplaceRgange();
            }
        }

        public List<string> GetLReplaceRgange()
        {
            if (formulaReplace == null)
            {
                List<string> lRange = new List<string>();
                lRange.Add(string.Empty);
                return lRange;
            }
            else
            {
                return formulaReplace.GetLReplaceRgange();
            }
        }

    }

}
