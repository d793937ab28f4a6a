/*
 * Check runs a formula through four pattern checkers in a fixed order and accepts it as soon as
 * one matches. It returns false only when none matches, and it builds the checker list anew on
 * each call.
 */
using System.Collections.Generic;

namespace SolraDex.Stat.Web.Template.Formula
{
    public class Checker
    {
        public bool Check(string formula)
        {
            List<ICheck> checkerList = new List<ICheck>();
            checkerList.Add(new CheckerCalculate());
            checkerList.Add(new CheckerRowOrCol());
            checkerList.Add(new CheckerRowAndCol());
            checkerList.Add(new Checker2Template());

            for (int i = 0; i < checkerList.Count; i++)
            {
                ICheck check = checkerList[i];
                if(check.Check(formula))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
