/*
 * Turns one received message body into database changes, all inside the constructor. The XML and
 * its embedded schema are read into a DataSet, the first table is wrapped in InfoSetConfigDT, and
 * that table's name picks the handler. The user-defined name goes to ExceptionalReceiveXml; any
 * other name uses InfoSetConfigDT's own SQL generation and execution. Callers create the object
 * and then read receiveSuccessFlag.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using SolraDex.DXA.Adapter.Common;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public class FunctionTableRelationReceive
    {
        public InfoSetConfigDT InfoSetConfigDT;
        public bool receiveSuccessFlag = false;
        public System.Collections.ArrayList receiveSqls = new ArrayList();

        /// <summary>
        /// 新版本
        /// 实现消息接收功能(解析xml)
        /// </summary>
        /// <param name="MessageText">从z_receivequeue中获取出的消息正文</param>
        /// <param name="conn">数据库连接池conn</param>
        public FunctionTableRelationReceive(string MessageText, SqlConnection conn, WriteLog log)
        {

            // Because the field is per-thread, this points AppVariable.conn at the caller's
            // connection for the current thread only.
            AppVariable.conn = conn;
            log.WriteLoge("新版本");
            log.WriteLoge("FunctionTableRelationReceive方法开始，正在获取数据库连接字符串：" + AppVariable.conn.DataSource + "/" + AppVariable.conn.Database);
            
            TextReader tr = new StringReader(MessageText);
            log.WriteLoge("将MeesageText转化为TextReader成功");

            DataSet ds = new DataSet();
            // Tables[0] below needs at least one table in the message; a parse or indexing error
            // here is not caught and reaches the caller.
            ds.ReadXml(tr, XmlReadMode.ReadSchema);
            log.WriteLoge("继续转化为DataSet成功");
            this.InfoSetConfigDT = new InfoSetConfigDT(ds.Tables[0]);

            if (this.InfoSetConfigDT.TableName == "InfoSetConfigUserDefined")
            {
                //走不规律的字定义方法
                log.WriteLoge("走不规律的字定义方法");
                try
                {
                    // Only this branch catches exceptions, logging the message and reporting
                    // false; the instance is not kept after construction.
                    ExceptionalReceiveXml exceptionalReceiveXml = new ExceptionalReceiveXml(this.InfoSetConfigDT, log, conn);
                    receiveSuccessFlag = true;
                }
                catch (Exception ex)
                {
                    log.WriteLoge(ex.Message.ToString());
                    receiveSuccessFlag = false;
                }
                
                
            }
            else
            {
                //走规律的自动生成SQL并执行的方法
                log.WriteLoge("走规律的自动生成SQL并执行的方法");
                receiveSuccessFlag = this.InfoSetConfigDT.DoBusinessSqlOperate(log, conn);
            }
        }

    }

    
   
}
