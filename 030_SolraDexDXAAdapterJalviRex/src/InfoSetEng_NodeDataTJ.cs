/*
 * Exports and imports rows of Z_NodeDataTJLog. ToXml reads the log rows for the node ids in Key
 * and serialises them with their schema. GetSqlFromXmlData turns the received rows in DataTableXml
 * into SQL statements, using the update template, field order and type map of an ImportRuleSpecial
 * built from this object, filled row by row through ImportRule.ReplaceSql. For the log table, a
 * delete for the first row's node is queued before the row statements. The members are declared
 * with new and so hide any same-named base members.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.Common;
using System.Collections;
using System.IO;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public class InfoSetEng_NodeDataTJ : IBSMessage
    {
        private new WriteLog log;
        public new WriteLog Log
        {
            get { return log; }
            set { log = value; }
        }
        protected new DataSet infostruct;
        public new DataSet Infostruct
        {
            get { return infostruct; }
            set { infostruct = value; }
        }

        protected new SqlConnection conn;
        public new SqlConnection Conn
        {
            get { return conn; }
            set { conn = value; }
        }
        private int _SystemID;
        public new int SystemID
        {
            get { return _SystemID; }
            set { _SystemID = value; }
        }
        private EnumCommon.HandleTypes _OperateType;
        public new EnumCommon.HandleTypes OperateType
        {
            get { return _OperateType; }
            set { _OperateType = value; }
        }
        private Guid _UserNodeID;
        public new Guid UserNodeID
        {
            get { return _UserNodeID; }
            set { _UserNodeID = value; }
        }
        private string _Key;
        public new string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        private string _TableName;
        public new string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }
        private string _RecordKey;
        public new string RecordKey
        {
            get { return _RecordKey; }
            set { _RecordKey = value; }
        }
        private EnumCommon.TableOperateTypes _InfoGroupName;
        public new EnumCommon.TableOperateTypes InfoGroupName
        {
            get { return _InfoGroupName; }
            set { _InfoGroupName = value; }
        }

        private DataTable _DataTableXml;
        public new DataTable DataTableXml
        {
            get { return _DataTableXml; }
            set { _DataTableXml = value; }
        }

        /// <summary>
        /// The name is wrapped in commas so that a whole-name containment test, like those in
        /// Tbl.SpecialTbl, can match it.
        /// </summary>
        public new string ContainTblcods
        {
            get
            {
                return ",z_nodedatatjlog,";//20061218
            }
        }


        /// <summary>
        /// 转化为xml文本
        /// </summary>
        public new virtual string ToXml()
        {

            string toxml = "";
            // Turning each comma in the key into "','" makes a comma-separated key list compare
            // against several node ids. For example, n1,n2 gives nodeid in ('n1','n2').
            string sql = "select * from Z_NodeDataTJLog where nodeid in ('" + _Key.Replace("'", "''").Replace(",", "','").ToString() + "')";

            if (sql != "")
            {
                // When no row matches, the method returns an empty string rather than empty XML.
                DataSet temp_source_ds = DataSource.ExecuteDataSet(conn, sql);
                if (temp_source_ds.Tables[0].Rows.Count > 0)
                {
                    MyDataTable mdt = new MyDataTable(temp_source_ds.Tables[0]);
                    DataTable dt = mdt.getdatatable();
                    TextWriter outXml = new StringWriter();
                    // WriteSchema embeds the table schema in the text, so a reader can rebuild the
                    // column types from the XML alone.
                    dt.WriteXml(outXml, XmlWriteMode.WriteSchema);
                    toxml = outXml.ToString();
                }
            }

            return toxml;
        }


        /// <summary>
        /// 根据接收的XML数据获取SQL
        /// </summary>
        public new virtual ArrayList GetSqlFromXmlData()
        {

            
            
                
            ArrayList al = new ArrayList();
            string rule = "";
           
            ImportRuleSpecial irs = new ImportRuleSpecial(this);
            log.WriteLoge("规则为:\n" + irs);
            
            // A delete operation produces no statements, so the returned list is empty.
            if (_OperateType == EnumCommon.HandleTypes.Delete)
            {
                if (_DataTableXml.Rows.Count > 0)
                {
                }
            }
            else
            {
                string sqlDel_extra;
                // The table name is compared case-insensitively. The delete uses the NodeID of the
                // first row only and throws when DataTableXml has no rows. Because it is added
                // first, it precedes every row statement in the list.
                if (TableName.ToLower()=="z_nodedatatjlog")
                {
                    sqlDel_extra="delete from z_nodedatatjlog where nodeid ='"+_DataTableXml.Rows[0]["NodeID"].ToString().Replace("'", "''")+"'";
                    al.Add(sqlDel_extra);
                    log.WriteLoge("先删除记录"+sqlDel_extra);
                }
                
                rule = irs.UpdateRule;
                // Uppercasing the whole template makes its placeholders match the uppercased names
                // passed to ReplaceSql, and it also uppercases any literal text in the template.
                rule = rule.ToUpper();
                for (int i = 0; i < _DataTableXml.Rows.Count; i++)
                {
                    try
                    {
                        string sql = rule;
                        // Each UpdateSort field is read from the row by its uppercased name, and
                        // DataTable column lookup falls back to a case-insensitive match. Its
                        // SortType code then decides the literal.
                        for (int p = 0; p < irs.UpdateSort.Count; p++)
                        {

                            ImportRule.ReplaceSql(ref sql, _DataTableXml.Rows[i][irs.UpdateSort[p].ToString().ToUpper()],
                                irs.SortType[irs.UpdateSort[p].ToString().ToUpper()].ToString(), irs.UpdateSort[p].ToString().ToUpper());
                        }
                        log.WriteLoge("获取最后SQL:" + sql);
                        // One statement is produced per received row, in row order.
                        al.Add(sql);
                        

                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                }
                

            }

            return al;
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public new virtual string GetInfostruct()
        {
            string xml = "";
            return xml;
        }
    }
}
