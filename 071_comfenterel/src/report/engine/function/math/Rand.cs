namespace com.fenterel.report.engine.function.math
{
	/// <summary>
	/// Returns a double in [0, 1) from the shared SupportClass generator; the result differs on
	/// each evaluation.
	/// </summary>
	public class Rand:Function
	{
		
		public Rand():base()
		{
		}
		
		/// <returns> the value of this function object.
		/// </returns>
		/// <exception cref="ReportError">if an evaluation error occur.
		/// </exception>
		public override System.Object calculate()
		{
			return (double)(SupportClass.Random.NextDouble());
		}
	}
}
