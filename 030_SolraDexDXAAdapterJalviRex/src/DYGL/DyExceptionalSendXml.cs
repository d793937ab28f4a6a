/*
 * Runs a static method of this class, picked by name at run time, and keeps the table it returns
 * in the inherited field, which the base class constructor then reads.
 */
using System;
namespace SolraDex.DXA.Adapter.JalviRex.DYGL
{
    internal class DyExceptionalSendXml : ExceptionalSendXml
    {
        public DyExceptionalSendXml()
        {
        }

        public DyExceptionalSendXml(string[] keys, string FunctionName, InfoSetConfigDT ConfigDataTable)
        {
            DyExceptionalSendXml dy = new DyExceptionalSendXml();
            Type thisType1 = dy.GetType();

            // The target is null, so the named method must be static, and its parameters must
            // accept the keys array and then the table, in that order.
            sendConfigXml = (InfoSetConfigDT)thisType1.InvokeMember(FunctionName, System.Reflection.BindingFlags.InvokeMethod, null, null, new object[2] { keys, ConfigDataTable });
        }

        /// <summary>
        /// 测试
        /// </summary>
        public static InfoSetConfigDT TestGetDtFunction(string keys, InfoSetConfigDT InfoSetConfigDT)
        {
            InfoSetConfigDT.GetTblToXMLString();

            return InfoSetConfigDT;
        }
        public static InfoSetConfigDT TestGetDtFunction1(string[] keys, InfoSetConfigDT InfoSetConfigDT)
        {
            InfoSetConfigDT.GetTblToXMLString();

            return InfoSetConfigDT;
        }
    }
}
