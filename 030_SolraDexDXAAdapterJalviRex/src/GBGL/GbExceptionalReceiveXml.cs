/*
 * Dispatches a step by name: the constructor stores a configuration table and a method name, and
 * InvokeMethod finds that method on this class by reflection and calls it with the table, the log
 * and the connection, returning the result as an ArrayList. No target object is passed to the
 * call, so the named method has to be static.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace SolraDex.DXA.Adapter.JalviRex.GBGL
{
    class GbExceptionalReceiveXml
    {
         DataTable InfoSetConfigDT;
         string functionName;
        public GbExceptionalReceiveXml(DataTable InfoSetConfigDT,string functionName)
        {
            this.InfoSetConfigDT = InfoSetConfigDT;
            this.functionName = functionName;
        }
        public GbExceptionalReceiveXml()
        {
        }

        public ArrayList InvokeMethod(WriteLog log, System.Data.SqlClient.SqlConnection conn)
        {
            GbExceptionalReceiveXml gberx=new GbExceptionalReceiveXml();
            ArrayList returnal = (ArrayList)gberx.GetType().InvokeMember(this.functionName,
               System.Reflection.BindingFlags.InvokeMethod,
               null, null, new object[] { this.InfoSetConfigDT,log,conn });
            return returnal;
        }

        public static bool TestFunction(InfoSetConfigDT InfoSetConfigDT, WriteLog log, System.Data.SqlClient.SqlConnection conn)
        {
            return true;
        }

    }
}
