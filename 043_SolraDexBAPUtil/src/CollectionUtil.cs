/*
 * Static helpers that join list elements into one delimited string, test membership, and build the
 * intersection or difference of two lists. The set builders compare through IndexOfString, so
 * elements of different types match when their ToString text is equal, and their results hold
 * strings rather than the original objects.
 */
using System;

using System.Text;
using System.Collections;



namespace SolraDex.BAP.Util
{
    public class CollectionUtil
    {
        public CollectionUtil()
        {
        }
        /// <summary>
        /// Each element is written followed by sep, and for a non-empty list one more sep is added
        /// so that the final doubled pair can be removed. Example: ["a","b"] with "," becomes
        /// "a,b,," and then "a,b". An empty list returns "".
        /// </summary>
        public static string Arrayl2String(IList ary, string sep, string enclose)
        {
            string result = "";
            StringBuilder s =new StringBuilder() ;
            foreach (object o in ary)
            {
                s.Append(o.ToString() + sep);
            }
            if ((ary.Count >0))
            {
                s.Append(sep);
                result = s.ToString();
                result = result.Replace(sep + sep, "");
            }
            return result;

        }

        public static string Collection2String(ref ArrayList objCollection,string  strSplit)
        {
            string strResults = "";
            for(int i =0;i<objCollection.Count;i++)
            {
                // While the result is still empty, the next element is taken without a separator,
                // so leading elements whose text is empty leave no separator behind.
                if(strResults =="")
                {
                    strResults = objCollection[i].ToString();
                }
                else
                {
                    strResults = strResults + strSplit +  objCollection[i].ToString();
                }
            }

            return strResults;
        }

        public static bool IsExistItemOfCol(ref ArrayList objCollection,string strValue)
        {
            bool blnResult = false;
            // IndexOf compares with Equals, so only elements equal to the string itself match,
            // unlike the text comparison in IndexOfString.
            if(objCollection.IndexOf(strValue)>=0)
            {
                blnResult = true;
            }

            return blnResult;
        }

        private static int IndexOfString(ArrayList objCollection, string strValue)
        {
            for (int j = 0; j < objCollection.Count; j++)
            {
                if (objCollection[j] != null && objCollection[j].ToString() == strValue)
                {
                    return j;
                }
            }
            return -1;
        }

        public static void GetTogetherCol(ref ArrayList objCollection1, ref ArrayList objCollection2, ref ArrayList objNewCollection)
        {
            string strValue = "";
            ArrayList objFinalCol = new ArrayList();
            for(int i = 0;i < objCollection1.Count;i++)
            {
                strValue = objCollection1[i].ToString();
                if(IndexOfString(objCollection2, strValue)>=0)
                {
                    objFinalCol.Add(strValue);
                }
            }

            // Order and duplicates follow the first list. The caller's variable is replaced by a
            // new list, and neither input list is changed.
            objNewCollection = objFinalCol;
        }

        public static void GetComplementCol(ref ArrayList objCollection1, ref ArrayList objCollection2, ref ArrayList objNewCollection)
        {
            string strValue = "";
            ArrayList objFinalCol = new ArrayList();
            for(int i = 0;i < objCollection1.Count;i++)
            {
                strValue = objCollection1[i].ToString();
                if(IndexOfString(objCollection2, strValue)<0)
                {
                    objFinalCol.Add(strValue);
                }
            }

            objNewCollection = objFinalCol;
        }

    }
}
