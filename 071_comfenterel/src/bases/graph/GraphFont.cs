// GraphFont, read by GraphProperty.getFont: one chart font as the graph property string stores it
// (family,autoResize,size,bold,color,vertical,angle).
namespace com.fenterel.bases.graph
{
	public class GraphFont
	{
		public string Family;
		public bool AutoResize;
		public int Size;
		public bool Bold;
		public int Color;
		public bool VerticalText;
		public int Angle;
	}
}
