/*
 * Declares the contract for a business message tied to a system, key, table and operation type. It
 * holds its rows as a DataTable and its structure as a DataSet, plus a connection and a log.
 * Implementations render the message as XML, describe its structure as text, and build SQL
 * statements from the XML data.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.Common;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public interface IBSMessage
    {
        int SystemID
        {
            get;
            set;
        }

        string Key
        {
            get;
            set;
        }

        string TableName
        {
            get;
            set;
        }

        EnumCommon.HandleTypes OperateType
        {
            get;
            set;
        }

        SqlConnection Conn
        {
            get;
            set;
        }

        EnumCommon.TableOperateTypes InfoGroupName
        {
            get;
            set;
        }

        string RecordKey
        {
            get;
            set;
        }

        DataTable DataTableXml
        {
            get;
            set;
        }

        /// <summary>
        /// The one member without a setter, so callers can only read it.
        /// </summary>
        string ContainTblcods
        {
            get;
        }

        DataSet Infostruct
        {
            get;
            set;
        }

        Guid UserNodeID
        {
            get;
            set;
        }

        /// <summary>
        /// 日志
        /// </summary>
        WriteLog Log
        {
            get;
            set;
        }

        string ToXml();

        string GetInfostruct();
       
        ArrayList GetSqlFromXmlData();

    }
}
