/*
 * Builds a drop-down selection tree from database queries and renders it as HTML plus a script
 * that fills a hidden iframe. The constructor reads a config segment, opens one connection and
 * command per distinct data source, and calls createSubNode, which queries each level's table and
 * recurses into every new child. Level conditions are filled in by resolveArgument from ancestor
 * node codes ($n) or caller parameters. Connections are closed in the constructor's finally block,
 * so generateHtml only walks the finished TreeNode structure built at construction time.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Text;
using com.fenterel.bases.tool;
using com.fenterel.bases.util;

namespace com.fenterel.report.view.html
{
	public class Tree
	{
		private const System.String node = "node.gif";
		private const System.String vertLine = "vertline.gif";
		private const System.String lastNode = "lastnode.gif";
		private const System.String blank = "blank.gif";
		private const System.String plus = "plus.gif";
		private const System.String minus = "minus.gif";
		private const System.String lastPlus = "lastplus.gif";
		private const System.String lastMinus = "lastminus.gif";
        private const System.String nodeImage = "treenode.gif";
		private const System.String lastNodeImage = "lasttreenode.gif";
		private const System.String rootNodeImage = "roottreenode.gif";
		
		/// <summary>
		/// Image indexes handled by getImage; ROOTICON has no case there, so it yields an empty
		/// string.
		/// </summary>
		protected internal const int NODE = 1;
		protected internal const int MINUS = 2;
		protected internal const int PLUS = 3;
		protected internal const int VERTLINE = 4;
		protected internal const int LASTNODE = 5;
		protected internal const int BLANK = 6;
		protected internal const int LASTPLUS = 7;
		protected internal const int LASTMINUS = 8;
		protected internal const int ROOTICON = 9;
		protected internal const int NODEIMAGE = 10;
		protected internal const int LASTNODEIMAGE = 11;
		protected internal const int ROOTNODEIMAGE = 12;
		
		private TreeNode rootNode;
		private System.String appRoot;
		/// <summary>
		/// Used as the outer div id and, with "_Iframe" appended, as the iframe name the generated
		/// script looks up.
		/// </summary>
		protected internal System.String treeWinId;
		private System.String config;
		
		/// <summary>
		/// 因为Netscape 6.0和IE都支持用对象的id来访问该对象
		/// 但是IE6.0以后的处理中将配置的对象id也作为对象的name来处理
		/// Netscape 6.0则不这样处理, 所以添加该属性来标志
		/// </summary>
		protected internal bool inNS;
		public virtual bool InNS
		{
			set
			{
				inNS = value;
			}
			
		}
		private System.String labelColor = "#000000";
		private System.String labelFont = "宋体";
		private System.String labelSize = "13px";
		/// <summary>
		/// Next id handed to a TreeNode; the root takes 1, so ids grow in creation order across the
		/// whole tree.
		/// </summary>
		private int currNodeId = 1;
		/// <summary>
		/// True only when the config's "leafonly" value is exactly "1".
		/// </summary>
		internal bool leafOnly = false;
		
		//注意:当有依赖参数时,条件中应使用$i而不是@i
		
		public Tree( String config, Hashtable params_Renamed, System.String appRoot, System.String treeWinId )
		{
			this.config = config;
			this.appRoot = appRoot;
			this.treeWinId = treeWinId;
			
			// The config is parsed into a Segment whose keys carry a level suffix, e.g. "table0",
			// "code1".
			com.fenterel.bases.tool.Segment segment = new com.fenterel.bases.tool.Segment( config );
			System.String rootName = segment.get_Renamed( "name" );
			
			System.String leafOnlyVal = segment.get_Renamed( "leafonly" );
			if ( ( ( System.Object ) leafOnlyVal ) != null ) leafOnly = leafOnlyVal.Equals( "1" );
			
			// The root gets code "0" and the configured name; its code is what $1 yields for
			// first-level conditions.
			rootNode = new TreeNode( ( currNodeId ) + "", "0", rootName );
			currNodeId++;
			
			// A missing or non-numeric "count" makes Int32.Parse throw before any connection is
			// opened.
			int loopCount = System.Int32.Parse( segment.get_Renamed( "count" ) );
			
			System.Collections.Hashtable dbos = System.Collections.Hashtable.Synchronized( new System.Collections.Hashtable() );
			System.Collections.Hashtable stmts = System.Collections.Hashtable.Synchronized( new System.Collections.Hashtable() );
			System.String ds;
			DBObject dbo;
			try
			{
				for ( int i = 0; i < loopCount; i++ )
				{
					ds = segment.get_Renamed( "ds" + i );
					// A blank data source name is stored under the key " ", and createSubNode
					// applies the same mapping so its lookups match.
					if ( !isValid( ds ) ) ds = " ";
					
					dbo = ( DBObject ) dbos[ ds ];
					
					// Levels sharing a data source reuse one DBObject and one command, so each
					// distinct source is opened once.
					if ( dbo == null )
					{
						dbo = ReportCalculator.getDBObject( ds );
						OleDbCommand stmt = SupportClass.TransactionManager.manager.CreateStatement( dbo.Connection );
						
						dbos.Add( ds, dbo );
						stmts.Add( ds, stmt );
					}
				}
				createSubNode( config, params_Renamed, rootNode, dbos, stmts, 0 );
			}
			finally
			{
				// Every opened connection is closed here even if building failed; close errors are
				// swallowed so the original exception still propagates.
				try
				{
					System.Collections.IEnumerator enu = new SupportClass.HashSetSupport( dbos ).GetEnumerator();
					while ( enu.MoveNext() )
					{
						ds = ( System.String ) enu.Current;
						dbo = ( DBObject ) dbos[ ds ];
						try
						{
							if ( dbo.Connection.State != System.Data.ConnectionState.Closed )
								SupportClass.TransactionManager.manager.Close( dbo.Connection );
						}
						catch ( System.Exception e )
						{
						}
					}
				}
				catch
				{
				}
			}
		}
		
		/// <summary>
		/// Fills pNode with one child per row of this level's query, then recurses depth-first into
		/// each child. Past the last configured level, it repeats the last level's settings only
		/// when "loop" is "1", so the recursion ends when a query returns no rows.
		/// </summary>
		private void  createSubNode( System.String config, Hashtable params_Renamed, TreeNode pNode, Hashtable dbos, Hashtable stmts, int level )
		{
			com.fenterel.bases.tool.Segment segment = new com.fenterel.bases.tool.Segment( config );
			System.String ds = "";
			System.String table = "";
			System.String code = "";
			System.String disp = "";
			System.String where = "";
			
			int loopCount = System.Int32.Parse( segment.get_Renamed( "count" ) );
			if ( level < loopCount )
			{
				ds = segment.get_Renamed( "ds" + level );
				table = segment.get_Renamed( "table" + level );
				code = segment.get_Renamed( "code" + level );
				disp = segment.get_Renamed( "disp" + level );
				where = segment.get_Renamed( "where" + level );
			}
			else
			{
				System.String loop = segment.get_Renamed( "loop" );
				if ( !"1".Equals( loop ) ) return ;
				
				ds = segment.get_Renamed( "ds" + ( loopCount - 1 ) );
				table = segment.get_Renamed( "table" + ( loopCount - 1 ) );
				code = segment.get_Renamed( "code" + ( loopCount - 1 ) );
				disp = segment.get_Renamed( "disp" + ( loopCount - 1 ) );
				where = segment.get_Renamed( "where" + ( loopCount - 1 ) );
			}
			
			// Table, code column and display column are required at every level; only ds and where
			// are optional.
			if ( !isValid( table ) || !isValid( code ) || !isValid( disp ) )
			{
				throw new System.Exception( "下拉树第" + ( level + 1 ) + "层的配置中没有指定数据表名、真实值列或显示值列!" );
			}
			
			where = resolveArgument( where, params_Renamed, pNode, level + 1 );
			
			if ( !isValid( ds ) ) ds = " ";
			// Shares the command opened in the constructor, so CommandText is overwritten for each
			// query and the reader is closed before recursing.
			OleDbCommand stmt = ( OleDbCommand ) stmts[ ds ];
			System.String encode = ( ( DBObject ) dbos[ ds ] ).DbEncode;
			
			// Column 0 is the node code and column 1 its label, matching the rs[0] and rs[1] reads
			// below.
			System.String sql = "select distinct " + code + ", " + disp + " from " + table;
			if ( isValid( where ) ) sql += " where " + where;
			
			stmt.CommandText = sql;
			OleDbDataReader rs = stmt.ExecuteReader();
			while ( rs.Read() )
			{
				System.String codeVal = System.Convert.ToString( rs[ 0 ] );
				System.String dispVal = System.Convert.ToString( rs[ 1 ] );
				
				// Rows whose code or label is null or whitespace are skipped and produce no node.
				if ( !isValid( codeVal ) || !isValid( dispVal ) )
				{
					continue;
				}
				
				// Re-encodes the text into bytes with the data source's DbEncode, then reads those
				// bytes back as GBK through SupportClass conversions.
				codeVal = System.Text.Encoding.GetEncoding( "GBK" ).GetString( SupportClass.ToByteArray( SupportClass.ToSByteArray( System.Text.Encoding.GetEncoding( encode ).GetBytes( codeVal ) ) ) );
				dispVal = System.Text.Encoding.GetEncoding( "GBK" ).GetString( SupportClass.ToByteArray( SupportClass.ToSByteArray( System.Text.Encoding.GetEncoding( encode ).GetBytes( dispVal ) ) ) );
				
				TreeNode tmpNode = new TreeNode( ( currNodeId ) + "", codeVal, dispVal );
				currNodeId++;
				
				pNode.addChild( tmpNode );
			}
			rs.Close();
			
			
			// Children are expanded only after the reader is closed, because the same command is
			// reused by the recursive calls.
			TreeNode[] children = pNode.Children;
			for ( int i = 0; i < children.Length; i++ )
			{
				createSubNode( config, params_Renamed, children[ i ], dbos, stmts, level + 1 );
			}
		}
		
		/// <summary>
		/// Replaces $ and @ references in a level's condition and returns the finished text, or ""
		/// when the condition is null or blank. Each reference replaces the first occurrence of its
		/// text, and the loop repeats until no marker remains.
		/// </summary>
		private System.String resolveArgument( System.String where, Hashtable params_Renamed, TreeNode pNode, int level )
		{
			if ( ( ( System.Object ) where ) == null || where.Trim().Length == 0 ) return "";
			
			int findPos = - 1;
			int pos;
			System.String argStr;
			System.String argVal;
			System.String argName;
			while ( ( findPos = where.IndexOf( ( ( System.Char ) '$' ) ) ) >= 0 )
			{
				// pos is treated as the index of the reference's last character, so the substring
				// spans findPos through pos; here the scan starts at the $ itself.
				pos = Sentence.scanIdentifier( where, findPos );
				argStr = "";
				if ( pos < where.Length - 1 )
				{
					argStr = where.Substring( findPos, ( pos + 1 ) - ( findPos ) );
				}
				else argStr = where.Substring( findPos );
				
				argVal = "";
				argName = argStr.Substring( 1 );
				
				try
				{
					// A numeric $n names an ancestor: $1 is pNode, $2 its parent, and so on. E.g.
					// "pid='$1'" with pNode code "A01" becomes "pid='A01'".
					int id = Int32.Parse( argName );
					if ( id < 1 )
					{
						throw new System.Exception( "下拉树第" + level + "层的条件中有不认识的符号" + argStr );
					}
					
					TreeNode tmpNode = pNode;
					for ( int i = 0; i < id - 1; i++ )
					{
						tmpNode = tmpNode.pNode;
						if ( tmpNode == null )
						{
							throw new System.Exception( "下拉树第" + level + "层的条件中所指的上层节点" + argStr + "不存在!" );
						}
					}
					
					argVal = tmpNode.code;
				}
				catch ( System.Exception e )
				{
					// Non-numeric names land here, and so do numeric ones that throw above (below
					// 1 or missing ancestor); all of them are then looked up in the caller's
					// parameters.
					if ( params_Renamed != null ) argVal = ( System.String ) params_Renamed[ argName ];
					if ( !isValid( argVal ) )
					{
						throw new System.Exception( "没有为下拉树第" + level + "层的条件中所引用的参数" + argStr + "传递值!" );
					}
					// Single quotes in parameter values are doubled; ancestor codes are inserted
					// as they are.
					argVal = argVal.Replace( "'", "''" );
				}
				
				where = where.Substring( 0, ( where.IndexOf( argStr ) ) - ( 0 ) ) + argVal + where.Substring( where.IndexOf( argStr ) + argStr.Length );
			}
			
			// @name references only come from the caller's parameters; the identifier scan starts
			// after the @ sign.
			while ( ( findPos = where.IndexOf( ( ( System.Char ) '@' ) ) ) >= 0 )
			{
				pos = Sentence.scanIdentifier( where, findPos + 1 );
				argStr = "";
				if ( pos < where.Length - 1 )
				{
					argStr = where.Substring( findPos, ( pos + 1 ) - ( findPos ) );
				}
				else argStr = where.Substring( findPos );
				
				argVal = "";
				argName = argStr.Substring( 1 );
				
				if ( params_Renamed != null ) argVal = ( System.String ) params_Renamed[ argName ];
				if ( !isValid( argVal ) )
				{
					throw new System.Exception( "没有为下拉树第" + level + "层的条件中所引用的参数" + argStr + "传递值!" );
				}
				argVal = argVal.Replace( "'", "''" );
				
				where = where.Substring( 0, ( where.IndexOf( argStr ) ) - ( 0 ) ) + argVal + where.Substring( where.IndexOf( argStr ) + argStr.Length );
			}
			return where;
		}
		
		/// <summary>
		/// Null or whitespace-only strings count as absent throughout this class.
		/// </summary>
		private bool isValid( System.String src )
		{
			if ( ( ( System.Object ) src ) == null ) return false;
			else if ( src.Trim().Length == 0 ) return false;
			else return true;
		}
		
		/// <summary>
		/// Maps an image index to a URL under appRoot/treeimages; unknown indexes give "".
		/// </summary>
		protected internal virtual System.String getImage( int imageIndex )
		{
			switch ( imageIndex )
			{
				
				case LASTPLUS: 
					return appRoot + "/treeimages/lastplus.gif";
				
				case PLUS: 
					return appRoot + "/treeimages/plus.gif";
				
				case MINUS: 
					return appRoot + "/treeimages/minus.gif";
				
				case LASTMINUS: 
					return appRoot + "/treeimages/lastminus.gif";
				
				case NODE: 
					return appRoot + "/treeimages/node.gif";
				
				case VERTLINE: 
					return appRoot + "/treeimages/vertline.gif";
				
				case LASTNODE: 
					return appRoot + "/treeimages/lastnode.gif";
				
				case BLANK: 
					return appRoot + "/treeimages/blank.gif";
				
				case NODEIMAGE: 
					return appRoot + "/treeimages/treenode.gif";
				
				case LASTNODEIMAGE: 
					return appRoot + "/treeimages/lasttreenode.gif";
				
				case ROOTNODEIMAGE: 
					return appRoot + "/treeimages/roottreenode.gif";
				
				default: 
					return "";
				
			}
		}
		
		public virtual void  setLabelFace( System.String font, System.String color, System.String size )
		{
		}
		
		/// <summary>
		/// Returns the default label font, size or colour for the LABEL_ constants below, or "" for
		/// any other value.
		/// </summary>
		protected internal virtual System.String getLabelFace( int property )
		{
			switch ( property )
			{
				
				case LABEL_FONT: 
					return labelFont;
				
				case LABEL_SIZE: 
					return labelSize;
				
				case LABEL_COLOR: 
					return labelColor;
				
				default:
					return "";
				
			}
		}
		
		protected internal const int LABEL_FONT = 1;
		protected internal const int LABEL_SIZE = 2;
		protected internal const int LABEL_COLOR = 3;

		/// <summary>
		/// Emits a hidden outer div holding an empty iframe, followed by a script that writes the
		/// whole tree page into that iframe.
		/// </summary>
		public virtual System.String generateHtml()
		{
			StringBuilder htmlBuffer = new StringBuilder();
			
			com.fenterel.bases.tool.Segment segment = new com.fenterel.bases.tool.Segment( config );
			int width = 200;
			int height = 250;
			try
			{
				// A missing or unparsable "w" or "h" leaves the 200 by 250 pixel default.
				width = Int32.Parse( segment.get_Renamed( "w" ) );
			}
			catch ( System.Exception e )
			{
			}
			try
			{
				height = Int32.Parse( segment.get_Renamed( "h" ) );
			}
			catch ( System.Exception e )
			{
			}
			
			htmlBuffer.Append( "<div id=\"" ).Append( treeWinId ).Append( "\" style='position: absolute; z-index: 997; border: 2px solid #fa8072; width: " );
			htmlBuffer.Append( width ).Append( "px; height: " ).Append( height ).Append( "px; background-color:#ffe4e1; padding-top:2px; display: none'>" );
			htmlBuffer.Append( "<iframe name=\"" ).Append( treeWinId ).Append( "_Iframe\" src=\"a.html\" frameborder=0 width=100% height=100%></iframe></div>" );
			
			StringBuilder treeHtml = new StringBuilder();
			treeHtml.Append( "<table width=100%><tr>" );
			// The triple-escaped quotes become \" in the output, because this markup ends up
			// inside a double-quoted JavaScript string.
			treeHtml.Append( "<td align=center style='cursor:pointer;font-family:宋体; font-size:12px;' onclick=\\\"parent.tree_clearSelect( '" + treeWinId + "' )\\\">(点此清空选择)</td>" );
			treeHtml.Append( "<td align=right style='width:25px'><img src='" ).Append( appRoot ).Append( "/treeimages/close.gif'" );
			treeHtml.Append( " border=no style='cursor:pointer;vertical-align:middle' onclick='parent.tree_hide()'></td>" );
			treeHtml.Append( "</tr></table>" );
			// Leaves 27 pixels for the header row; with the default height of 250 the scroll area
			// is 223px.
			treeHtml.Append( "<div style='overflow:auto;width:100%;height:" ).Append( height - 27 ).Append( "px'>" );
			// The root renders itself and its descendants into treeHtml.
			rootNode.generateHtml( this, false, "", treeHtml );
			treeHtml.Append( "</div>" );
			
			System.String treeHtmlStr = treeHtml.ToString();
			// The body's key handler stops Backspace everywhere except text, file and password
			// inputs and textareas.
			treeHtmlStr = "<html><head><meta http-equiv='Content-Type' content='text/html; charset=GBK'></head>" +
				"<body topMargin=0 rightMargin=0 leftMargin=0 bottomMargin=0 " +
				"onkeydown=\\\"if( event.keyCode == 8 && !( event.srcElement.tagName == 'INPUT' && ( event.srcElement.type == 'text' || event.srcElement.type == 'file' || event.srcElement.type == 'password' ) ) && event.srcElement.tagName != 'TEXTAREA'" +
				" ) return false;\\\" style='overflow:hidden'>" +
				"<style>TD{font-size:13px}.L{cursor:default; padding-left: 5px;vertical-align:middle;text-align:left}" +
				".TU{vertical-align:middle;text-align:left}</style>" +
				treeHtmlStr + "</body></html>";
			
			htmlBuffer.Append( "<script language=javascript>\n" );
			
			// inNS picks bracket indexing of window.frames; otherwise the call syntax is emitted.
			if ( inNS ) htmlBuffer.Append( "    var treeFrame = window.frames[ \"" ).Append( treeWinId ).Append( "_Iframe\" ];\n" );
			else htmlBuffer.Append( "    var treeFrame = window.frames( \"" ).Append( treeWinId ).Append( "_Iframe\" );\n" );
			// The whole tree page goes in as one string literal, which is why its inner quotes
			// were escaped above.
			htmlBuffer.Append( "    treeFrame.document.writeln( \"" ).Append( treeHtmlStr ).Append( "\" );\n" );
			htmlBuffer.Append( "    treeFrame.document.body.style.backgroundColor = \"#ffe4e1\";\n" );
			htmlBuffer.Append( "    treeFrame.document.close();\n" );
			
			htmlBuffer.Append( "</script>\n" );
			return htmlBuffer.ToString();
		}
	}
}
