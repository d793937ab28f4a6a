/*
 * A node of a tree rendered as nested HTML. addChild links a child to its parent, and generateHtml
 * writes this node as a one-row table, then recurses into the children inside a div. The leftSide
 * string carries the indentation images of the ancestors. The node with id "1" acts as root: it
 * gets no connector cell and no click handlers, and its div is shown while all others start
 * hidden.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
namespace com.fenterel.report.view.html
{
	/// <summary>
	/// Summary description for TreeNode.
	/// </summary>
	internal class TreeNode
	{
		private string id;     
		protected internal string code;   
		private string label;
		private string icon;

		private ArrayList children;
		
		protected internal TreeNode pNode;
		protected internal virtual TreeNode[] Children 
		{
			get 
			{
				// Returns a new array copy, so callers cannot change the child list through it.
				TreeNode[] children_array = new TreeNode[children.Count];
				for(int i=0;i<children_array.Length;i++)
				{
					children_array[i] =(TreeNode)children[i];
				}
				return children_array;
			}
		}
		protected internal virtual int ChildCount 
		{
			get 
			{
				return children.Count;
			}
		}
		protected internal TreeNode(string id,string code,string label) 
		{
			this.id =id;
			this.code=code;
			this.label = label;
			children = new ArrayList();
		}
		protected internal virtual void addChild( TreeNode node )
		{
			children.Add(node);
			node.pNode=this;
		}

		protected internal virtual void generateHtml( Tree tree, bool isLastNode, String leftSide, StringBuilder sb ) 
		{
			string display="none";
			if(id.Equals("1"))
				display="";
			
			sb.Append("<table id=_tbl_").Append(id).Append(" border=0 cellspacing=0 cellpadding=0");
			sb.Append("><tr>");
			if( leftSide == null )
				leftSide = "";
   
			int childCount = ChildCount;

			if(!id.Equals("1"))
			{			
				sb.Append("<td valign=middle nowrap>").Append(leftSide);
				// Children inherit image 6 after a last node and image 4 otherwise, so each tree
				// level adds one image to leftSide. The node's own connector uses images 7 or 5
				// when it is last, and 3 or 1 otherwise, depending on whether it has children.
				if( isLastNode ) 
				{
					leftSide = leftSide + "<img src='" + tree.getImage(6) + "'>";
					if(childCount > 0) 
					{
						sb.Append("<img src='").Append( tree.getImage(7) ).Append("' ");
						sb.Append("id=_img_").Append(id).Append(" nv=2 ");
						// With inNS set, the handler finds the div by getElementById; otherwise it
						// refers to the element id directly. The C# literal \\\" writes a
						// backslash and a quote into sb.
						if( tree.inNS ) 
						{
							sb.Append("onClick=\\\"parent.t_ic( this, document.getElementById( '_div_" + id + "' ) )\\\" >");
						}
						else
							sb.Append("onClick=\\\"parent.t_ic( this, _div_" + id + " )\\\" >");
					}
					else 
					{
						sb.Append("<img src='").Append( tree.getImage(5) ).Append("' ");
						sb.Append("id='_img_").Append(id).Append("'>");
					}
				}
				else 
				{
					leftSide = leftSide + "<img src='" + tree.getImage(4) + "' >";
					if(childCount > 0) 
					{
						sb.Append("<img src='").Append( tree.getImage(3) ).Append("' ");
						sb.Append("id=_img_").Append(id).Append(" nv=0 ");
						if( tree.inNS ) 
						{
							sb.Append("onClick=\\\"parent.t_ic( this, document.getElementById( '_div_" + id + "' ) )\\\" >");
						}
						else
							sb.Append("onClick=\\\"parent.t_ic( this, _div_" + id + " )\\\" >");
					}
					else 
					{
						sb.Append("<img src='").Append( tree.getImage(1) ).Append("' ");
						sb.Append("id=_img_").Append(id).Append(">");
					}
				}
				sb.Append("</td>");
			}

			sb.Append("<td nowrap class=TU>");
			
			// Icon choice: 10 by default, 12 for the root, and 11 for any node without children,
			// which takes effect last and so also applies to a childless root.
			String  imgUrl = tree.getImage(10);
			if(id.Equals("1"))imgUrl=tree.getImage(12);
			if(childCount==0)imgUrl=tree.getImage(11);
			sb.Append("<img src='").Append(imgUrl).Append("'></td>");

			sb.Append("<td id=id_").Append( id ).Append(" code='")
				.Append( code ).Append("' nowrap");

			if( !id.Equals("1") )
			{
				// Without leafOnly, or on a leaf, a click calls t_s with treeWinId. Otherwise a
				// click on an inner node toggles its children like the expander image.
				if(!tree.leafOnly || childCount==0)
					sb.Append(" onclick=\\\"parent.t_s( this, '" + tree.treeWinId + "' )\\\"");

				else
				{
					if(tree.inNS)
					{
						sb.Append(" onclick=\\\"parent.t_ic( document.getElementById( '_img_" + id + "' ), document.getElementById( '_div_" + id + "' ) )\\\"");
					}
					else
					{
						sb.Append(" onclick=\\\"parent.t_ic( _img_" + id+", _div_" + id + " )\\\"");
					}
				}

				sb.Append(" onmouseover='parent.t_mov( this )'"
						  + " onmouseout='parent.t_mou( this )'");
			}

			sb.Append(" class=L >")
				.Append( label ).Append("</td>");
			sb.Append("</tr></table>");
			
			if( childCount > 0 ) 
			{
				sb.Append("<div id=_div_").Append(id)
					.Append(" style='display:").Append(display).Append("'>");
				TreeNode[] children_array = Children;
				for (int i=0; i<childCount; i++) 
				{
					// Only the final child is passed isLastNode = true, which decides the
					// connector images it and its descendants draw.
					if( i == childCount - 1 ) 
					{
						children_array[i].generateHtml( tree, true, leftSide, sb );
					}
					else 
					{
						children_array[i].generateHtml( tree, false, leftSide, sb );
					}
				}
				sb.Append("</div>");
			}
		}
	}
}
