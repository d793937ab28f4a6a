/*
 * Holds an empty internal class Common that has only a default constructor.
 */
using System.Data.SqlClient;
namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// Common 的摘要说明。
	/// </summary>
	internal class Common
	{
		public Common()
		{}
	}
}
