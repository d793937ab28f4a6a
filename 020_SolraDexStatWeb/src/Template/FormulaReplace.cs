/*
 * FormulaReplace expands one template formula into many cells by putting integers from a range in
 * place of placeholder text. Each replace entry "KEY=min...max" is applied in list order: the
 * first entry writes one target-to-expression pair per value into a Hashtable. Each later entry
 * rewrites the stored pairs whose target contains its key. The remaining pairs are then turned
 * into Cell objects, parsing each target the way FormulaCalculate.GenCell does.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using SolraDex.Stat.Web.Template.Formula;
namespace SolraDex.Stat.Web.Template
{
    public class FormulaReplace
    {
        StatData statData;
        /// <summary>
        /// Starts empty, so the single-argument constructor or a null list gives GenCells nothing
        /// to expand and returns an empty result.
        /// </summary>
        IList<string> listReplaceFormula = new List<string>();
        public FormulaReplace(IList<string> listReplaceFormula, StatData statData)
        {
            if (listReplaceFormula != null)
            {
                this.listReplaceFormula = listReplaceFormula;
            }
            this.statData = statData;
        }
        public FormulaReplace(StatData statData)
        {
            this.statData = statData;
        }

        /// <param name="fc">计算公式</param>
        public IList<SolraDex.Stat.Web.Template.Formula.Cell> GenCells(FormulaCalculate fc)
        {
            IList<SolraDex.Stat.Web.Template.Formula.Cell> result = new List<SolraDex.Stat.Web.Template.Formula.Cell>();
            Hashtable htFormula = new Hashtable();

            bool hasReplaceFormula;

            foreach (string item in listReplaceFormula)
            {
                // An entry without '=' or without "..." leaves formulas[1] or values[1] missing
                // and throws; bounds that are not integers become 0.
                string[] formulas = item.Split('=');
                string key = formulas[0];

                string[] values = formulas[1].Split(new string[] { "..." }, StringSplitOptions.RemoveEmptyEntries);
                int min;
                int.TryParse(values[0], out min);
                int max;
                int.TryParse(values[1],out max);
                // Only the first entry makes new keys. Later entries rewrite every stored key
                // that contains their own key text.
                bool HasSequence = listReplaceFormula.IndexOf(item) > 0;//判断表达式是否有顺序的，有顺序的替换公式才有效
                // Matching keys are collected before the loop, so the Hashtable is never
                // enumerated while it changes and keys written by this entry are not matched
                // again.
                List<string> matchedKeys = new List<string>();
                if (HasSequence)
                {
                    foreach (string htkey in htFormula.Keys)
                    {
                        if (htkey.Contains(key))
                        {
                            matchedKeys.Add(htkey);
                        }
                    }
                }
                for (int i = min; i <= max; i++)
                {
                    // Replace swaps every occurrence of the key on both sides, so "[H,2]=[H,1]"
                    // with H=3 gives key "[3,2]" and value "[3,1]".
                    string strFormula = fc.Formula.Replace(key, i.ToString());

                    string[] formulasNew = strFormula.Split('=');
                    string strKey = formulasNew[0];
                    string strValue = formulasNew[1];

                    if (HasSequence)
                    {
                        foreach (string htkey in matchedKeys)
                        {
                            // With a first entry H=1...2 and a second entry L=3...4 on
                            // "[H,L]=[H,L]", the stored key "[1,L]" yields "[1,3]" and "[1,4]",
                            // each with its value rewritten the same way, leaving four pairs in
                            // the end.
                            strValue = htFormula[htkey].ToString().Replace(key, i.ToString());
                            strKey = htkey.Replace(key, i.ToString());
                            // Removing the rewritten key first keeps Hashtable.Add from throwing on a
                            // duplicate. The matched key is removed after its last value.
                            htFormula.Remove(strKey);
                            htFormula.Add(strKey, strValue);
                            if (i == max && strKey != htkey)
                            {
                                htFormula.Remove(htkey);
                            }
                        }
                        // Later entries only rewrite pairs already stored; the freshly substituted
                        // template is not added.
                        continue;
                    }
                    // Add throws ArgumentException on a repeated target, e.g. when the key never
                    // appears in the target, so every value produces the same target.
                    htFormula.Add(strKey, strValue);
                }
            }
            // Any replace entry marks every cell, so Parser resolves operator units by looking up
            // each index separately.
            hasReplaceFormula = listReplaceFormula.Count > 0;
            // Hashtable enumeration order is not guaranteed, so the returned cells follow no set
            // order.
            foreach (string item in htFormula.Keys)
            {
                // As in FormulaCalculate.GenCell, the last two values are row and column, and a
                // four-part target also supplies tID.
                string[] values = Regex.Replace(item, @"\[|\]", string.Empty).Split(',');
                int _length = values.Length;
                string tID = string.Empty;
                string areaID = string.Empty;
                string strRowID;
                string strColID;
                if (_length == 4)
                {
                    tID = values[0];
                }
                if (_length == 3)
                {
                    areaID = values[1];
                }
                strRowID = values[_length - 2];
                strColID = values[_length - 1];
                SolraDex.Stat.Web.Template.Formula.Cell c = new SolraDex.Stat.Web.Template.Formula.Cell(tID, areaID, strRowID, strColID, htFormula[item].ToString(), hasReplaceFormula);
                result.Add(c);
            }
            return result;
        }
    }
}
