namespace com.fenterel.report.engine.function.datetime
{
	/// <summary>
	/// Evaluated each time the node is calculated, so cells computed at different moments can
	/// differ.
	/// </summary>
	public class Now:Function
	{
		
		public Now():base()
		{
		}
		
		/// <returns> the value of this node.
		/// </returns>
		/// <exception cref="ReportError">if an evaluation error.
		/// </exception>
		public override System.Object calculate()
		{
			// Rebuilding from ticks gives a DateTime whose Kind is Unspecified, not Local.
			return new System.DateTime(System.DateTime.Now.Ticks);
		}
	}
}
