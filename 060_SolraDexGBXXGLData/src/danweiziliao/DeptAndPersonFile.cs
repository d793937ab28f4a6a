/*
 * Builds SQL fragments selecting DeptAndPersonFile record IDs by group, embedding inputs as string
 * literals after doubling their single quotes.
 */
using System;
using NHibernate;

using NHibernate.Type;
using NHibernate.Dialect;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Data.danweiziliao
{
    public class DeptAndPersonFile
    {

        public static string GetGroupIDSql(string ParentId,string GroupId)
        {
            // Starts with inner join and ends with ON dap.RecordID, so it must follow a FROM that
            // aliases DeptAndPersonFile as dap.
            string with = "inner join(select dap.RecordID from DeptAndPersonFile dap inner join DeptAndPersonFile_Relation dr on dap.RecordID=dr.FRecID where  dr.parentfrecid ='"+ EscapeSqlLiteral(ParentId) + "' and(dap.GroupID='"+EscapeSqlLiteral(GroupId)+"' or dap.GroupID ='00000000-0000-0000-0000-000000000000')) AS newtable ON dap.RecordID=newtable.RecordID ";
            return with;
        }


        public static string GetGroupIDSql(string GroupID)
        {
            string with = " SELECT DISTINCT RecordID FROM DeptAndPersonFile WHERE GroupID='00000000-0000-0000-0000-000000000000' OR GroupID='" + EscapeSqlLiteral(GroupID) + "' ";
            return with;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Example: a'b becomes a''b; null stays null and concatenates as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
