/*
 * Holds a row, a column and a property id as public fields that the constructor sets together; the
 * class has no other behaviour.
 */
namespace com.fenterel.report.cellset
{
	/// <summary>
	/// Summary description for RelativeFreeze.
	/// </summary>
	public class RelativeFreeze
	{
		public int m_nRow = 0;
		public int m_nColumn = 0;
		public short m_nPropertyId = 0;

		public RelativeFreeze(int nRow, int nColumn, short nPropertyId)
		{
			m_nRow = nRow;
			m_nColumn = nColumn;
			m_nPropertyId = nPropertyId;
		}
	}
}
