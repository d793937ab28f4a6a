/*
 * Renames the given table and passes it, with the keys and a method name, to a handler picked by
 * system id. It then writes the table that handler returns, schema included, as XML into
 * SendMsgText.
 */
using System.Data;
using System.IO;
namespace SolraDex.DXA.Adapter.JalviRex
{
    ///异常时进入的函数，用于处理字段名跟xml里字段名不一致.例如：跟短信网关对接 字段name值固定为distNum

    internal class ExceptionalSendXml
    {
        /// <summary>
        /// Protected so the handler subclasses can set it in their constructors and this
        /// constructor can copy it from those instances.
        /// </summary>
        protected InfoSetConfigDT sendConfigXml;

        // 给短信中此项赋值即可，name要服从短信内部表设置，异常情况时需要修改值时调用
        public string SendMsgText
        {
            set { sendMsgText = value; }
            get { return sendMsgText; }
        }

        private string sendMsgText = "";
        public ExceptionalSendXml()
        {
        }

        /// <summary>
        /// 为处理字段名跟xml里字段名不一致
        /// </summary>
        /// <param name="keys">发送的值</param>
        /// <param name="FunctionName">需要处理的函数名</param>
        /// <param name="ConfigDataTable">返回的dt</param>
        public ExceptionalSendXml(string[] keys, string FunctionName, InfoSetConfigDT ConfigDataTable, int Systemid)
        {
            ConfigDataTable.TableName = "InfoSetConfigUserDefined";
            // Id 2000 goes to the DYGL handler and 1011 to the GBGL one; each is a separate
            // instance whose resulting table is copied into this object.
            if (Systemid == 2000)
            {
                DYGL.DyExceptionalSendXml dy = new DYGL.DyExceptionalSendXml(keys, FunctionName, ConfigDataTable);
                sendConfigXml = dy.sendConfigXml;
            }
            if (Systemid == 1011)
            {
                GBGL.GbExceptionalSendXml gb = new GBGL.GbExceptionalSendXml(keys, FunctionName, ConfigDataTable);
                sendConfigXml = gb.sendConfigXml;
            }
            TextWriter strXml = new StringWriter();
            sendConfigXml.WriteXml(strXml, XmlWriteMode.WriteSchema);
            sendMsgText = strXml.ToString();
        }


    }
}
