/*
 * Doubles single quotes so that O'Neil becomes O''Neil inside a '...' literal. A null value stays
 * null.
 */
using System;

namespace SolraDex.Dyxxgl.Data
{
    internal static class SqlText
    {
        internal static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
