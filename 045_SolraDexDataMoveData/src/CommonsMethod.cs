/*
 * Gathers static helpers for the data transfer module: joining and splitting delimited strings,
 * quoting comma lists for SQL IN clauses, doubling quotes, parsing key=value text into a
 * Hashtable, and reading the module DLL's version. It also declares the BagSource enum of packet
 * origins. The helpers keep no state; GetLastSignDelete is the shared step that trims trailing
 * separators for AddSign, GetArraySerialization and GetDataFromDataTable.
 */
using System;

namespace SolraDex.DataMove.Data
{
    public class CommonsMethod
    {
        public enum BagSource
        {
            /// <summary>
            /// 报文有各种操条件，时正常上报
            /// </summary>
            NomalBag = 0,
            /// <summary>
            /// 报文中只有一个人员数据，为个人录入情况
            /// </summary>
            SinglePersonBag = 1,
            /// <summary>
            /// 频困报文
            /// </summary>
            PinKunBag = 2,
            /// <summary>
            /// 流人人员报文
            /// </summary>
            LiuruBag = 3,
            /// <summary>
            /// 流出人员报文
            /// </summary>
            LiuchuBag = 4,
            // Names 046 (another version) writes, joined to the values this version reads back
            // from ConfigFile.xml; WZZ (whole-organisation transfer) and ComeFromTop have values of their own.
            ZhengTiSource = NomalBag,
            DaoChuSource = SinglePersonBag,
            DangYuanSource = PinKunBag,
            DangYuanFlowInSource = LiuruBag,
            DangYuanFlowOutSource = LiuchuBag,
            /// <summary>
            /// Aliases compare equal to their targets, so DaoChuSource == SinglePersonBag. Calling
            /// ToString on a value that has two names can return either name.
            /// </summary>
            WZZ = 5,
            ComeFromTop = 6
        }

        /// <summary>
        /// 删除sign符号在最后一位的符合
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static string GetLastSignDelete(string Str, string sign)
        {
            // Removes at most one final character, and only when sign sits there. "a,b," becomes
            // "a,b", and "a,b,," becomes "a,b,". A longer sign cannot start at the last index, so
            // it is never removed. A null Str throws.
            if (Str.Length > 0)
            {
                if (Str.LastIndexOf(sign) == Str.Length - 1)
                {
                    Str = Str.Substring(0, Str.Length - 1);
                }
            }
            return Str;
        }
        /// <summary>
        /// Behaves like the returning overload but writes the result back through ref.
        /// </summary>
        public static void GetLastSignDelete(ref string Str, string sign)
        {
            if (Str.Length > 0)
            {
                if (Str.LastIndexOf(sign) == Str.Length - 1)
                {
                    Str = Str.Substring(0, Str.Length - 1);
                }
            }
        }
        /// <summary>
        /// 将用逗号分开的数据中的每一个加上单引号（管理员权限中用到）
        /// </summary>
        /// <param name="str"></param>
        public static string AddSign(string str)
        {
            // All single quotes are removed first, so "'a'" ends up as 'a' with no extra quotes.
            // Replace on null throws before the check below, so that check only guards "".
            str = str.Replace("'","");
            if (str != null && str != "")
            {
                //判断部门的个数
                string[] orgIdList = str.Split(',');
                // "a,b" is rebuilt as "'a','b',", and the call below trims the final comma.
                str = "";
                for (int i = 0; i < orgIdList.Length; i++)
                {
                    //把组合起来的处室ID放进去
                    str += "'" + orgIdList[i].ToString() + "',";
                }
                GetLastSignDelete(ref str, ",");
            }
            else
            {
                str = "";
            }
            return str;
        }
        /// <summary>
        /// 根据数组，获取字符，以用符号分割
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public static string GetArraySerialization(System.Collections.ArrayList ht ,string symbol )
        {
            string tempStr = "";
            if (ht.Count > 0)
            {
                // An empty list gives "". With a comma as symbol, three items 1, 2, 3 give "1,2,3".
                for (int i = 0; i < ht.Count; i++)
                {
                    System.Collections.ArrayList a = ht;
                    tempStr += a[i].ToString() + symbol;
                }

            }
            // Only a one-character symbol gets its trailing copy removed; with "||" the result
            // keeps a trailing "||".
            GetLastSignDelete(ref tempStr, symbol);
            return tempStr;
        }
        /// <summary>
        /// 根据字符串返回到数组中，每个数组是一个用符号分割的字符
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static System.Collections.ArrayList GetArrayFromString(string Str,char symbol)
        {
            System.Collections.ArrayList colArrAry = new System.Collections.ArrayList();
            // Whitespace-only input gives an empty list. Items are uppercased but not trimmed, so
            // "a, b" with ',' gives "A" and " B".
            if (Str.Trim().Length > 0)
            {
                string[] color = Str.Split(symbol);
                for (int i = 0; i < color.Length; i++)
                {
                    colArrAry.Add(color[i].ToUpper());

                }
            }
            return colArrAry;
        }
        /// <summary>
        /// 根据字符串得到对应的哈希表
        /// </summary>
        /// <param name="str"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static System.Collections.Hashtable GetHashTableFromString(string str ,char symbol)
        {
            System.Collections.Hashtable addHT = new System.Collections.Hashtable();
            if (str.Trim().Length > 0)
            {
                string[] arrayTemp = str.Split(symbol);
                for (int i = 0; i < arrayTemp.Length; i++)
                {
                    // Each piece needs an '='. Without one, Split(...)[1] throws
                    // IndexOutOfRangeException, and a repeated key makes Hashtable.Add throw.
                    // "a=1;b=2" with ';' gives a→1 and b→2, and in "k=v=w" the text after the
                    // second '=' is dropped.
                    addHT.Add(arrayTemp[i].Split('=')[0].ToString(), arrayTemp[i].Split('=')[1].ToString());
                }
            }
            return addHT;
        }

        /// <summary>
        /// 获得版本号
        /// </summary>
        /// <returns></returns>
        public static string GetVersonDataMove()
        {
            // The path is fixed beneath the application path, so the file must sit in
            // modules\datamove\bin or LoadFrom throws.
            string strModuleInstallPath = SolraDex.ezWeb.Constant.AppPath+"modules\\datamove\\bin\\";
            strModuleInstallPath +=  "SolraDex.DataMove.Data.dll";
            System.Reflection.Assembly lAssembly = System.Reflection.Assembly.LoadFrom(strModuleInstallPath);
            // The version is read from the loaded assembly's full name, not from file properties.
            System.Reflection.AssemblyName lAssemblyName = new System.Reflection.AssemblyName(lAssembly.FullName);
            return lAssemblyName.Version.ToString();
        }

        /// <summary>
        /// 单引号替换为两个单引号
        /// </summary>
        /// <param name="columnData"></param>
        /// <returns></returns>
        public static string GetSqlsData(string columnData)
        {
            // Returns the input unchanged when it has no quote; null input throws.
            if (columnData.IndexOf('\'') == -1)
            {
                return columnData;
            }
            else
            {
                return columnData.Replace("'", "''");
            }
        }
        /// <summary>
        /// 根据DataTable的某列返回某列集合
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static string GetDataFromDataTable(System.Data.DataTable dt,string columnName)
        {
            string tempStr = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Joins the named column of every row with commas; DBNull becomes "" and an empty
                // table gives "". A column name the table lacks throws.
                tempStr += dt.Rows[i][columnName].ToString() + ",";
            }
            tempStr = GetLastSignDelete(tempStr, ",");
            return tempStr;
        }

    }
}
