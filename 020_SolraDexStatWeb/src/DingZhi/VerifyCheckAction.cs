/*
 * Checks the syntax of posted check conditions and returns ModVerify's messages. Each
 * "#"-separated entry is split into elements, and brace elements have their if and then parts
 * taken apart. Every part is normalized and passed to mv.G_CheckSeparator1 with the entry's index,
 * and the resulting ResultString is appended to the reply.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.DingZhi
{
    class VerifyCheckAction : Action
    {
        public VerifyCheckAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = request["Check"];
            string scrNum = request["TextPageNum"];
            string responseString = "";

            ModVerify mv = new ModVerify();

            
            // The loop reads entries 0 to TextPageNum-1, so Check must have at least TextPageNum
            // parts; with TextPageNum 2 and Check "a", reading the second entry throws.
            string[] stethManyCmp = Regex.Split(str, "#", RegexOptions.IgnoreCase);
            for (int i = 0; i < int.Parse(scrNum); i++)
            {
                // G_ArySeparator1[2] is used as a regular expression pattern here but as literal
                // text in the Replace calls below.
                string[] elements = Regex.Split(stethManyCmp[i], mv.G_ArySeparator1[2], RegexOptions.IgnoreCase);
                for (int c = 0; c < elements.Length; c++)
                {
                    string strCmp = elements[c];
                    // An element that holds "{" but lacks if or then produces no check at all.
                    if (strCmp.IndexOf("{") >= 0)
                    {
                        if ((strCmp.IndexOf("if") >= 0) && (strCmp.IndexOf("then") >= 0))
                        {
                            int substrtmp = strCmp.IndexOf("if");//长度为2,取得关键短语if的下标

                            strCmp = strCmp.Substring(substrtmp + 2);//短语if,前必须有空格，故下标后移2位,得到if to 两中间的内容
                            // The element's final character is dropped before the text is split on
                            // then.
                            strCmp = strCmp.Substring(0, strCmp.Length - 1);

                            // The condition before then and the part after it are checked as
                            // separate parts, each with the same entry index.
                            string[] if_then = Regex.Split(strCmp, "then", RegexOptions.IgnoreCase);

                            for (int a = 0; a < if_then.Length; a++)
                            {
                                string stringCmp = if_then[a];
                                if (stringCmp.Trim() != "")
                                {
                                    // Remaining G_ArySeparator1[2] occurrences become
                                    // G_ArySeparator1[0], so the loops below only need to tidy one
                                    // separator.
                                    stringCmp = stringCmp.Replace(mv.G_ArySeparator1[2], mv.G_ArySeparator1[0]);
                                    if (stringCmp.Trim() != "")
                                    {
                                        // This repeats until no doubled separator remains: with S
                                        // standing for the separator, SSS becomes SS and then S.
                                        while (stringCmp.IndexOf(mv.G_ArySeparator1[0] + mv.G_ArySeparator1[0]) >= 0)
                                            stringCmp = stringCmp.Replace(mv.G_ArySeparator1[0] + mv.G_ArySeparator1[0], mv.G_ArySeparator1[0]);
                                        // Removes a G_ArySeparator1[0] that directly precedes
                                        // G_Separator2.
                                        while (stringCmp.IndexOf(mv.G_ArySeparator1[0] + mv.G_Separator2) >= 0)
                                            stringCmp = stringCmp.Replace(mv.G_ArySeparator1[0] + mv.G_Separator2, mv.G_Separator2);
                                        if (stringCmp.Substring(0, 1) == "")
                                            stringCmp = stringCmp.Substring(1);
                                        if (stringCmp.Substring(stringCmp.Length - 1) == "")
                                            stringCmp = stringCmp.Substring(0, stringCmp.Length - 1);
                                        if (stringCmp != "")
                                        {
                                            // ResultString is appended after every call, so the
                                            // reply collects one result per checked part, in
                                            // order.
                                            mv.G_CheckSeparator1(i, stringCmp); responseString += mv.ResultString;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else//没有if then 的大括号形式
                    {
                        // Elements without braces are normalized the same way and checked whole.
                        string stringCmp = strCmp;
                        if (stringCmp.Trim() != "")
                        {
                            stringCmp = stringCmp.Replace(mv.G_ArySeparator1[2], mv.G_ArySeparator1[0]);
                            if (stringCmp.Trim() != "")
                            {
                                while (stringCmp.IndexOf(mv.G_ArySeparator1[0] + mv.G_ArySeparator1[0]) >= 0)
                                    stringCmp = stringCmp.Replace(mv.G_ArySeparator1[0] + mv.G_ArySeparator1[0], mv.G_ArySeparator1[0]);
                                while (stringCmp.IndexOf(mv.G_ArySeparator1[0] + mv.G_Separator2) >= 0)
                                    stringCmp = stringCmp.Replace(mv.G_ArySeparator1[0] + mv.G_Separator2, mv.G_Separator2);
                                if (stringCmp.Substring(0, 1) == "")
                                    stringCmp = stringCmp.Substring(1);
                                if (stringCmp.Substring(stringCmp.Length - 1) == "")
                                    stringCmp = stringCmp.Substring(0, stringCmp.Length - 1);
                                if (stringCmp != "")
                                {
                                    mv.G_CheckSeparator1(i, stringCmp); responseString += mv.ResultString;
                                }
                            }
                        }
                    }
                }
                
            }
            // An empty reply means no call added any text.
            response.Write(responseString);
            response.End();

            return mapping.FindForward("success");
        }
    }
}
