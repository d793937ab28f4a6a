// DyExceptionalReceiveXml: receive side of a party-system (SystemID 2000) user-defined message, the
// party counterpart of the GBGL one: its caller ExceptionalReceiveXml's InvokeMethod calls the static
// method of this class named by UserDefinedFunction.
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.JalviRex.DYGL
{
    class DyExceptionalReceiveXml
    {
        DataTable InfoSetConfigDT;
        string functionName;
        public DyExceptionalReceiveXml(DataTable InfoSetConfigDT, string functionName)
        {
            this.InfoSetConfigDT = InfoSetConfigDT;
            this.functionName = functionName;
        }

        public ArrayList InvokeMethod(WriteLog log, SqlConnection conn)
        {
            return (ArrayList)typeof(DyExceptionalReceiveXml).InvokeMember(functionName,
                System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { InfoSetConfigDT, log, conn });
        }
    }
}
