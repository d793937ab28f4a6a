/*
 * Holds an empty internal class ErrorMessage that has only a default constructor.
 */
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// ErrorMessage 的摘要说明。
	/// </summary>
	internal class ErrorMessage
	{
		public ErrorMessage()
		{}
	}
}
