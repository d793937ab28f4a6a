/*
 * Converts a dotted IPv4 address to its 32-bit numeric value, returned as a long.
 */
using System;
using System.Net;

namespace SolraDex.ezWeb.Extentions
{
    public static class IP
    {
        public static long ToInt(this IPAddress ipAddress)
        {
            string s = ipAddress.ToString();
            string[] ss = s.Split('.');
            long res = 0;
            long i = 256;
            res += int.Parse(ss[0]) * i * i * i;
            res += int.Parse(ss[1]) * i * i;
            res += int.Parse(ss[2]) * i;
            res += int.Parse(ss[3]);
            return res;
        }
    }
}
