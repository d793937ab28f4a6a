/*
 * Holds the GraphParam given at construction behind the same drawGraph(sb, link, target) entry
 * point the other chart drawers expose.
 */
using System;
using System.Drawing.Drawing2D;
namespace com.fenterel.bases.graph
{
	
	public class DrawPie3DObj1:DrawBase
	{
		internal GraphParam gp;
		public DrawPie3DObj1(GraphParam graphParam)
		{
            gp = graphParam;
		}
		public void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			
		}
	}
}
