/*
 * Three string checks used before values are concatenated into SQL text.
 */
using System;

namespace SolraDex.Dyxxgl.Web
{
    internal static class SqlGuard
    {
        /// <summary>
        /// Accepts a non-empty string of letters, digits or underscores, judged per character by
        /// char.IsLetterOrDigit, which includes non-ASCII letters. A01_x passes and a.b fails.
        /// </summary>
        public static bool IsIdentifier(string value)
        {
            if (value == null || value == "")
            {
                return false;
            }
            foreach (char c in value)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts a non-empty string of ASCII digits 0–9 only, with no length limit; -1 and 1.5
        /// fail.
        /// </summary>
        public static bool IsNumber(string value)
        {
            if (value == null || value == "")
            {
                return false;
            }
            foreach (char c in value)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b. Null is returned as null.
        /// </summary>
        public static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
