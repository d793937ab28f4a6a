/*
 * Holds a rectangular cell range as four independent integer bounds, start and end row and column,
 * behind virtual properties; nothing is checked, so a start may exceed its end or be negative.
 */
namespace com.fenterel.report.cellset
{
	/// <summary>
	/// 字段，关联数据集。
	/// </summary>
	public class Field
	{
		public Field()
		{
		}

		private int startRow;
		public virtual int StartRow {
			get {
				return startRow;
			}
			set {
				startRow = value;
			}
		}

	
		private int endRow;
		public virtual int EndRow {
			get {
				return endRow;
			}
			set {
				endRow = value;
			}
		}

		private int startColumn;
		public virtual int StartColumn {
			get {
				return startColumn;
			}
			set {
				startColumn = value;
			}
		}
	
		private int endColumn;
		public virtual int EndColumn {
			get {
				return endColumn;
			}
			set {
				endColumn = value;
			}
		}
	}
}
