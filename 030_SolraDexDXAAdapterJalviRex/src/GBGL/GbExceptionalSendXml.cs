/*
 * Builds a GBGL send configuration by calling a method chosen by name.
 */
namespace SolraDex.DXA.Adapter.JalviRex.GBGL
{
	/// <summary>
	/// GbExceptionalSendXml 的摘要说明。
	/// </summary>
	internal class GbExceptionalSendXml : ExceptionalSendXml
	{
		public GbExceptionalSendXml() : base () {}
        /// <summary>
        /// Uses reflection on a null target to call the method named FunctionName with keys and
        /// ConfigDataTable, so that method must be static; its result is stored in sendConfigXml.
        /// </summary>
        public GbExceptionalSendXml(string[] keys, string FunctionName, InfoSetConfigDT ConfigDataTable)
        {
            GbExceptionalSendXml gbXmlSend = new GbExceptionalSendXml( );
            sendConfigXml = (InfoSetConfigDT)gbXmlSend.GetType( ).InvokeMember(FunctionName, System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { keys, ConfigDataTable });
        }
	}
}
