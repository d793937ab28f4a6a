/*
 * Routes received record-set messages to a handler chosen by the SystemID of the first
 * configuration row. Both constructors do all the work at construction: "2000" goes to
 * DyExceptionalReceiveXml, "1011" goes to GbExceptionalReceiveXml, and any other ID does nothing.
 * The chosen handler gets the table and the first row's UserDefinedFunction value, and then runs
 * InvokeMethod with the caller's log and connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using SolraDex.DXA.Adapter.JalviRex.GBGL;


namespace SolraDex.DXA.Adapter.JalviRex
{
	internal class ExceptionalReceiveXml
	{
		/// <summary>
		/// Only row zero decides the handler, but the whole table is passed on, so all rows should
		/// belong to the same system.
		/// </summary>
		public ExceptionalReceiveXml(DataTable InfoSetConfigDT, WriteLog log, System.Data.SqlClient.SqlConnection conn)
		{
			
			this.InfoSetConfigDT = InfoSetConfigDT;

            if (this.InfoSetConfigDT.Rows.Count > 0)
            {
                if (this.InfoSetConfigDT.Rows[0]["SystemID"].ToString () == "2000")
                {
                    DyExceptionalReceiveXml dyReceveXml = new DyExceptionalReceiveXml(this.InfoSetConfigDT, this.InfoSetConfigDT.Rows[0]["UserDefinedFunction"].ToString());
                    dyReceveXml.InvokeMethod(log, conn);
                }

                if (this.InfoSetConfigDT.Rows[0]["SystemID"].ToString () == "1011")
                {
                    GbExceptionalReceiveXml gbReceveXml = new GbExceptionalReceiveXml(this.InfoSetConfigDT, this.InfoSetConfigDT.Rows[0]["UserDefinedFunction"].ToString());
                    gbReceveXml.InvokeMethod(log, conn);
                }
            }
            else
            {
                // An empty table is treated as an empty message and raises an exception instead of
                // being ignored.
                throw new Exception("接受到空消息!");

            }
		}

        public ExceptionalReceiveXml(DataRow InfoSetDR, WriteLog log, System.Data.SqlClient.SqlConnection conn)
        {

            this.InfoSetDR = InfoSetDR;
            // Clone copies only the schema, and ImportRow then copies this one row into it. This
            // lets the handlers receive a DataTable with the same shape as in the table
            // constructor.
            this.InfoSetConfigDT = InfoSetDR.Table.Clone();
            this.InfoSetConfigDT.ImportRow(InfoSetDR);

            if (this.InfoSetConfigDT.Rows.Count > 0)
            {
                if (this.InfoSetConfigDT.Rows[0]["SystemID"].ToString() == "2000")
                {
                    DyExceptionalReceiveXml dyReceveXml = new DyExceptionalReceiveXml(this.InfoSetConfigDT, this.InfoSetConfigDT.Rows[0]["UserDefinedFunction"].ToString());
                    dyReceveXml.InvokeMethod(log, conn);
                }

                if (this.InfoSetConfigDT.Rows[0]["SystemID"].ToString() == "1011")
                {
                    GbExceptionalReceiveXml gbReceveXml = new GbExceptionalReceiveXml(this.InfoSetConfigDT, this.InfoSetConfigDT.Rows[0]["UserDefinedFunction"].ToString());
                    gbReceveXml.InvokeMethod(log, conn);
                }
            }
            else
            {
                throw new Exception("接受到空消息!");

            }
        }
		
		/// <summary>
		/// This holds the table handed to the handler, whichever constructor was used.
		/// </summary>
		public DataTable InfoSetConfigDT;
		
		/// <summary>
		/// This is set only by the DataRow constructor and stays null when the table constructor is
		/// used.
		/// </summary>
		public DataRow InfoSetDR;
	}
}
