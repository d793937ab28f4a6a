/*
 * An ASP.NET control that renders several reports as tabs in one div, with a function bar, a
 * client-side cross-sheet check and hidden forms that post back to reportHandler.aspx.
 * RenderContents first fills blank properties through initParameters and parses the sheets
 * attribute into parallel lists of files, report ids and tab names. It then calculates each
 * report, stores it in CachedReportPool and writes its HTML into its own div, leaving only the
 * first one visible. The submit form carries the file list, report ids and cached ids in the same
 * order, so the handler can pair the posted data with each sheet. Any failure is logged and passed
 * to toExceptionPage. Dispose runs in finally and clears every property, so each instance renders
 * once.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using com.fenterel.report;
using com.fenterel.report.cellset;
using com.fenterel.report.view;
using com.fenterel.report.pager;
using com.fenterel.report.util;
using com.fenterel.report.view.html;
using com.fenterel.report.input;
using com.fenterel.bases.util;

namespace com.fenterel.report.tag
{
	/// <summary>
	/// Every property is a plain string from markup; a null or blank value means the same thing,
	/// because initParameters swaps both for a default at render time.
	/// </summary>
	[ToolboxData("<{0}:SheetsTag runat=server></{0}:SheetsTag>")]
	public class SheetsTag : WebControl
	{
		private string name;
		/// <summary>
		/// Semicolon-separated entries, each in the form file,reportId[,tabName]; RenderContents
		/// needs at least two of them, with distinct ids.
		/// </summary>
		private string sheets;
		/// <summary>
		/// Semicolon-separated rules in the form expression@prompt, turned into the JavaScript
		/// function name_sheetsValid.
		/// </summary>
		private string sheetsRelation;
		/// <summary>
		/// Compared case-insensitively with top, bottom or both; any other value means the function
		/// bar is never written.
		/// </summary>
		private string funcBarLocation;
		private string separator;
		/// <summary>
		/// Semicolon-separated parameters parsed by SegmentSet. They are used only when the request
		/// has no reportParamsId.
		/// </summary>
		private string params_Renamed;
		private string saveAsName;
		private string tabBackColor;
		private string tabHLBackColor;
		private string tabFontColor;
		private string tabHLFontColor;
		private string tabFontName;
		private string tabFontSize;
		private string submit;
		/// <summary>
		/// Only "yes" (any case) adds the offline-save link and form, and only for browsers whose
		/// user agent contains msie.
		/// </summary>
		private string needOfflineInput;
		private string offline;
		private string border;
		private string margin;
		private string processor;
		private string backAndRefresh;
		private string selectText;
		private string promptAfterSave;
		private string exceptionPage;
		private string inputExceptionPage;

		public virtual string Name
		{
			get
			{
				return name;
			}
			
			set
			{
				this.name = value;
			}
			
		}

		public virtual string Sheets
		{
			get
			{
				return sheets;
			}
			
			set
			{
				this.sheets = value;
			}
			
		}

		public virtual string SheetsRelation
		{
			get
			{
				return sheetsRelation;
			}
			
			set
			{
				this.sheetsRelation = value;
			}
			
		}
		
		public virtual string FuncBarLocation
		{
			get
			{
				return funcBarLocation;
			}
			
			set
			{
				this.funcBarLocation = value;
			}
			
		}

		public virtual string Separator
		{
			get
			{
				return separator;
			}
			
			set
			{
				this.separator = value;
			}
			
		}

		public virtual string Params
		{
			get
			{
				return params_Renamed;
			}
			
			set
			{
				this.params_Renamed = value;
			}
			
		}

		public virtual string SaveAsName
		{
			get
			{
				return saveAsName;
			}
			
			set
			{
				this.saveAsName = value;
			}
			
		}

		public virtual string TabBackColor
		{
			get
			{
				return tabBackColor;
			}
			
			set
			{
				this.tabBackColor = value;
			}
			
		}

		public virtual string TabHLBackColor
		{
			get
			{
				return tabHLBackColor;
			}
			
			set
			{
				this.tabHLBackColor = value;
			}
			
		}

		public virtual string TabFontColor
		{
			get
			{
				return tabFontColor;
			}
			
			set
			{
				this.tabFontColor = value;
			}
			
		}
		
		public virtual string TabHLFontColor
		{
			get
			{
				return tabHLFontColor;
			}
			
			set
			{
				this.tabHLFontColor = value;
			}
			
		}
        
		public virtual string TabFontName
		{
			get
			{
				return tabFontName;
			}
			
			set
			{
				this.tabFontName = value;
			}
			
		}
        
		public virtual string TabFontSize
		{
			get
			{
				return tabFontSize;
			}
			
			set
			{
				this.tabFontSize = value;
			}
			
		}

		public virtual string Submit
		{
			get
			{
				return submit;
			}
			
			set
			{
				this.submit = value;
			}
			
		}

		public virtual string NeedOfflineInput
		{
			get
			{
				return needOfflineInput;
			}
			
			set
			{
				this.needOfflineInput = value;
			}
			
		}

		public virtual string Offline
		{
			get
			{
				return offline;
			}
			
			set
			{
				this.offline = value;
			}
			
		}

		public virtual string Border
		{
			get
			{
				return border;
			}
			
			set
			{
				this.border = value;
			}
			
		}
		
		public virtual string Margin
		{
			get
			{
				return margin;
			}
			
			set
			{
				this.margin = value;
			}
			
		}

		public virtual string Processor
		{
			get
			{
				return processor;
			}
			
			set
			{
				this.processor = value;
			}
			
		}

		public virtual string BackAndRefresh
		{
			get
			{
				return backAndRefresh;
			}
			
			set
			{
				this.backAndRefresh = value;
			}
			
		}

		public virtual string SelectText
		{
			get
			{
				return selectText;
			}
			
			set
			{
				this.selectText = value;
			}
			
		}

		public virtual string PromptAfterSave
		{
			get
			{
				return promptAfterSave;
			}
			
			set
			{
				this.promptAfterSave = value;
			}
			
		}

		public virtual string ExceptionPage
		{
			get
			{
				return exceptionPage;
			}
			
			set
			{
				this.exceptionPage = value;
			}
			
		}

		public virtual string InputExceptionPage
		{
			get
			{
				return inputExceptionPage;
			}
			
			set
			{
				this.inputExceptionPage = value;
			}
			
		}
		
        /// <summary>
        /// Everything starts as null; defaults are applied in initParameters during rendering, not
        /// here.
        /// </summary>
        public SheetsTag()
        {
            name = null;
            sheets = null;
            sheetsRelation = null;
            funcBarLocation = null;
            separator = null;
            params_Renamed = null;
            saveAsName = null;
            tabBackColor = null;
            tabHLBackColor = null;
            tabFontColor = null;
            tabHLFontColor = null;
            tabFontName = null;
            tabFontSize = null;
            submit = null;
            needOfflineInput = null;
            offline = null;
            border = null;
            margin = null;
            processor = null;
            backAndRefresh = null;
            selectText = null;
            promptAfterSave = null;
            exceptionPage = null;
            inputExceptionPage = null;
        }

        protected override void RenderContents(System.Web.UI.HtmlTextWriter output)
		{
			try
			{
				HttpRequest request = Context.Request;
				string urlPrefix = ReportHandler.getUrlPrefix( Context );
				string urlPrefixNoApplicationPath = ReportHandler.getUrlPrefixNoApplicationPath( Context );
				
				// The shared labels are resolved against the application path on the first render
				// in the process, and the flag then stops it from happening again.
				if( !DefaultTagProps.resolved )
				{
				    DefaultTagProps.resolve( request.ApplicationPath );
					DefaultTagProps.resolved = true;
				}
				// This has to run before any property is used below. name gets no default, so a
				// missing name makes the Trim throw, and that goes to the catch.
				initParameters();
			    
			    name = name.Trim();
				
			    // Any user agent without "msie" counts as non-IE. That choice decides whether the
			    // script uses getElementById or a bare element id.
			    bool inNS = request.Headers["user-agent"].ToLower().IndexOf("msie") < 0;
			    string currURL = HtmlTag.getCurrURL( request, name, urlPrefixNoApplicationPath );
				
				ArrayList files = new ArrayList();
                ArrayList cellIds = new ArrayList();
                ArrayList tabNames = new ArrayList();
                Hashtable cellIdsValid = new Hashtable();
                
                String sheetsFiles = "";
				String sheetsCellIds = "";
				String cachedIds = "";
				
                // Example: "a.raq,r1,First;dir/b.raq,r2" gives files [a.raq, dir/b.raq], ids [r1,
                // r2] and tab names [First, b]. Blank entries between semicolons are skipped.
                ArgumentTokenizer st = new ArgumentTokenizer( sheets, ';' );
                
                while( st.hasMoreTokens() )
                {
                    String report = st.nextToken();
                    if( report == null ) continue;
                    report = report.Trim();
                    if( report.Length == 0 ) continue;
                    
                    ArgumentTokenizer at = new ArgumentTokenizer( report, ',' );
                    
                    String file = at.nextToken();
                    file = file.Trim();
                    files.Add( file );
                    if( sheetsFiles.Length > 0 ) sheetsFiles += ",";
                    sheetsFiles += file;
                    
                    String cellId = at.nextToken();
                    // A missing report id stops rendering. The file and id lists must stay the
                    // same length, because later loops index them together.
                    if( cellId == null || cellId.Trim().Length == 0 )
                    {
                        throw new Exception( "sheets属性" + sheets + "配置错误！" );
                    }
                    cellId = cellId.Trim();
                    cellIds.Add( cellId );
                    cellIdsValid[cellId] = cellId;
                    if( sheetsCellIds.Length > 0 ) sheetsCellIds += ",";
                    sheetsCellIds += cellId;
                    
                    String tabName = "";
                    if( at.hasMoreTokens() ) tabName = at.nextToken();
                    // With no tab name given, the extension and directory are stripped from the
                    // file: "dir/b.raq" becomes "dir/b", then "b". A file with no dot after its
                    // first character leaves the name empty.
                    if( tabName == null || tabName.Trim().Length == 0 )
                    {
	                    int end = file.LastIndexOf( "." );
	                    if( end > 0 ) tabName = file.Substring( 0, end );
	                    end = tabName.LastIndexOf( "/" );
	                    if( end >= 0 )
	                        tabName = tabName.Substring( end + 1 );
                    }
                    tabNames.Add( tabName.Trim() );
                }
                if( files.Count < 2 )
                {
                    throw new Exception( "报表数少于两张，请重新设置sheets属性！" );
                }
                
                // The Hashtable keeps one entry per distinct id, so a smaller count means an id
                // appeared twice.
                if( cellIds.Count != cellIdsValid.Count )
                {
                    throw new Exception( "报表ID重复，请检查sheets属性！" );
                }
                
                // This keeps the control's div id apart from the report ids used for the tabs and
                // divs.
                if( cellIdsValid.Contains( name ) )
                {
                    throw new Exception( "name属性不能与sheets中的报表ID同名，请检查修改！" );
                }
                
                String inputFile = "input";
                if( inNS ) inputFile = "input4ns";
                
                output.Write( "<script language=javascript src=\"" + urlPrefix 
	    			+ "/reportHandler.aspx?action=" + 1
	    			+ "&file=" + inputFile + "\">\r\n" );
	   			output.Write( "</script>\r\n" );
				
				output.Write( "<div id=\"" + name + "\" tables=\"" + sheetsCellIds + "\">\r\n" );
                
				StringBuilder functionBar = new StringBuilder();
                functionBar.Append( "<div style=\"font-family:宋体;font-size:13px;color:blue;padding-top:10px\">" );
                // IE gets the bare name as a script reference to the div; other browsers look the
                // div up with getElementById.
                if( inNS )
                {
                    functionBar.Append( "<span id=fenterel_submit style=\"cursor:pointer\" onclick=\"_submitSheets( document.getElementById( '" + name + "' ) )\">" + submit + "</span>" );
                }
                else
                {
                    functionBar.Append( "<span id=fenterel_submit style=\"cursor:pointer\" onclick=\"_submitSheets( " + name + " )\">" + submit + "</span>" );
                }
                if( !inNS && needOfflineInput.ToUpper().Equals( "yes".ToUpper() ) )
				{
				    // The offline file name is saveAsName, or else the control name, plus ".html",
				    // e.g. name "sh" gives "sh.html".
				    String fileName = saveAsName;
                    if( fileName == null || fileName.Trim().Length == 0 )
                    {
                        fileName = name;
                    }
                    fileName += ".html";
                    if( inNS )
                    {
                        functionBar.Append( separator + "<span style=\"cursor:pointer\" onclick=\"_saveSheetsToLocal( document.getElementById( '" + name + "' ), '" + fileName + "' )\">" + offline + "</span>" );
                    }
                    else
                    {
                        functionBar.Append( separator + "<span style=\"cursor:pointer\" onclick=\"_saveSheetsToLocal( " + name + ", '" + fileName + "' )\">" + offline + "</span>" );
                    }
				}
                functionBar.Append( "</div>" );
                // The same function bar markup is written above the tabs here and/or below the
                // sheets later.
                if( funcBarLocation.ToUpper().Equals( "top".ToUpper() )
                    || funcBarLocation.ToUpper().Equals( "both".ToUpper() ) )
                {
                    output.Write( functionBar.ToString() + "\r\n" );
                }

				// output tabs
				StringBuilder tabsText = new StringBuilder();
				// The table attributes give the client script the current tab and both colour
				// pairs. currTab starts at the first report, which matches the highlighted first
				// cell.
				tabsText.Append( "<table id=\"tabs_" + name 
				            	+ "\" currTab=\"tab_" + (string)cellIds[0]
				            	+ "\" bkColor=\"" + tabBackColor
				            	+ "\" bkHLColor=\"" + tabHLBackColor
				            	+ "\" fontColor=\"" + tabFontColor
				            	+ "\" fontHLColor=\"" + tabHLFontColor
				            	+ "\" cellspacing=3 cellpadding=6 border=0><tr>\n" );
				
				for( int i = 0; i < files.Count; i ++ )
                {
                    string cellId = (string)cellIds[i];
                    string fontColor = tabFontColor;
                    string bkColor = tabBackColor;
                    if( i == 0 )
                    {
                        fontColor = tabHLFontColor;
                        bkColor = tabHLBackColor;
                    }
					tabsText.Append( "\t<td id=\"tab_" + cellId 
					    + "\" report=\"" + cellId + "\" style=\"cursor:default;color:" + fontColor
					    + ";background-color:" + bkColor
					    + ";font-family:" + tabFontName + ";font-size:" + tabFontSize
					    + "\" onclick=\"_tabClicked( this, '" + name + "' )\">"
					    + (string)tabNames[i] + "</td>\n" );
				}
				tabsText.Append( "</tr></table>" );
				output.Write( tabsText.ToString() + "\r\n" );
                
				// output param info for getting data when submit
                String reportParamsId = request["reportParamsId"];
                // A reportParamsId already on the request is reused as is, so the params attribute
                // is ignored on pages reached with one.
                if( reportParamsId != null )
				{
					currURL = currURL + "reportParamsId=" + reportParamsId + "&";
				}
				else
				{
					if( params_Renamed != null && params_Renamed.Trim().Length > 0 )
					{
				        // Each value is unescaped before it goes into the Hashtable. A new pool id
				        // then stands for the whole set, and later requests for these sheets pass
				        // that id instead of the raw values.
				        SegmentSet paramSet = new SegmentSet( this.params_Renamed, true, ';' );
				        
				        Hashtable paramsInSession = new Hashtable( paramSet.size() );
				        
				        IEnumerator keyEnum = paramSet.keySet().GetEnumerator();
				        while( keyEnum.MoveNext() )
				        {
				        	String key = (string)keyEnum.Current;
				        	String val = paramSet.get_Renamed(key);
					        val = Escape.removeEscAndQuote( val );
				        	paramsInSession[key] = val;
				        }
                        reportParamsId = ParamsPool.createParamsId();
                        ParamsPool.put( reportParamsId, paramsInSession );
                        // append it to navigate URL
                        currURL = currURL + "reportParamsId=" + reportParamsId + "&";
					}
				}
                
                // margin becomes the table cellpadding and border a CSS border value, e.g. the
                // default "4px double peachpuff".
                output.Write( "<table border=0 cellspacing=0 cellpadding=" + margin 
                    + "><tr><td style=\"border:" + border + "\">\r\n" );
				for( int i = 0; i < files.Count; i ++ )
	            {
	                string visibility = "none";
	                if( i == 0 ) visibility = "";
	                string file = (string)files[i];
	                
	                // Each sheet gets its own calculator, but all of them share the one
	                // reportParamsId, so every sheet sees the same parameters.
	                ReportCalculator rc = new ReportCalculator( Context );
	                rc.setParameter( "fileName", file );
	                if( reportParamsId != null )
	                {
	                    rc.setParameter( "reportParamsId", reportParamsId );
	                }
	
	                CellSet cellSet;
	                try
	                {
	                    cellSet = rc.calc();
	                }
	                catch( com.fenterel.report.view.LicenseException e )
	                {
	                    // Rewrapping as a plain Exception sends the licence failure through the
	                    // same outer catch as every other error.
	                    throw new Exception( e.Message, e );
	                }
                    
                    
                    // The cached ids are collected in sheet order, matching sheetsFiles and
                    // sheetsCellIds in the submit form.
                    string cachedId = CachedReportPool.put( cellSet );
                    if( cachedIds.Length > 0 ) cachedIds += ",";
                    cachedIds += cachedId;
                    
                    // Only page 1 is written out for each sheet.
                    PageBuilder pb = new PageBuilder( cellSet, 999999999, 999999999, 1 );
	                // The report id is used as the tab name, so the div id "div_" + id matches the
	                // report attribute of the tab cell.
	                String tabName = (string)cellIds[i];
					
					HtmlReport report = new HtmlReport( pb.getPage( 1 ), tabName
						, Context.Request.ApplicationPath, Context, true );
					report.ParamsId = reportParamsId;
					report.SelectText = selectText.ToUpper().Equals( "yes".ToUpper() );
					output.Write( "<div id=\"div_" + tabName + "\">\r\n" );
					output.Write( report.generateHtml() + "\r\n" );
					output.Write( "</div>\r\n" );
					// Each div is hidden by script right after it is written, except the first
					// one, whose visibility is an empty string.
					output.Write( "<script language=javascript>document.getElementById( \"div_"
							+ tabName + "\" ).style.display = \"" + visibility + "\";</script>\r\n" );
				}                
				output.Write( "</td></tr></table>\r\n" );
                
                if( funcBarLocation.ToUpper().Equals( "bottom".ToUpper() )
                        || funcBarLocation.ToUpper().Equals( "both".ToUpper() ) )
                {
                    output.Write( functionBar.ToString() );
                }

                // write sheets validate function
                if( sheetsRelation != null && sheetsRelation.Trim().Length > 0 )
                {
                    // The generated function checks the rules in order. It alerts the prompt of
                    // the first rule that fails and returns false; it returns true only if all of
                    // them pass.
                    output.Write( "<script language=javascript>\r\n" );
                    output.Write( "\tfunction " + name + "_sheetsValid() {\r\n" );
                    
                    ArgumentTokenizer vt = new ArgumentTokenizer( sheetsRelation.Trim(), ';' );
                    while( vt.hasMoreTokens() )
                    {
                        String rel = vt.nextToken();
                        if( rel == null ) continue;
                        rel = trim( rel );
                        if( rel.Length == 0 ) continue;
                        
                        // Example rule "r1_a1 = r2_b1@Totals differ" splits into the expression
                        // "r1_a1 = r2_b1" and the prompt "Totals differ". Without an @ the prompt
                        // is empty.
                        ArgumentTokenizer rt = new ArgumentTokenizer( rel, '@' );
                        
                        string jsValidExp = rt.nextToken().Trim();
                        jsValidExp = trim( jsValidExp );
                        string promptInfo = "";
                        if( rt.hasMoreTokens() ) promptInfo = rt.nextToken();
                        if( promptInfo == null ) promptInfo = "";
                        promptInfo = trim( promptInfo );
                        
                        // replaceCell turns the report cell references into script lookups. After
                        // that, <> becomes !=, and " and " / " or " become && / ||, but only when
                        // they have spaces on both sides.
                        ExpTransform et = new ExpTransform( jsValidExp, null );
                        replaceCell( et, cellIds, inNS );
                        jsValidExp = et.ToString();
                        jsValidExp = InputUtils.replaceEqual(jsValidExp, 0);
                        jsValidExp = Sentence.replace( jsValidExp, "<>", "!=", 2 );
                        jsValidExp = Sentence.replace( jsValidExp, " and ", " && ", 3 );
                        jsValidExp = Sentence.replace( jsValidExp, " or ", " || ", 3 );
                        output.Write( "\t\tif( ! ( " + jsValidExp + " ) ) {\r\n" );
                        // The prompt text is placed inside a double-quoted script string exactly
                        // as written.
                        output.Write( "\t\t\talert( \"" + promptInfo + "\" );\r\n" );
                        output.Write( "\t\t\treturn false;\r\n" );
                        output.Write( "\t\t}\r\n" );
                    }
                    
                    output.Write( "\t\treturn true;\r\n" );
                    output.Write( "\t}\r\n" );
                    output.Write( "</script>\r\n" );
                }
                
				// files, tables and cachedIds are three comma-separated lists in the same sheet
				// order. pageUrl lets the handler come back to this page after the post.
				String submitFormHTML = "<div style=\"display:none\"><form id=\"" + name 
					+ "_submitForm\" method=post action=\"" + urlPrefix 
					+ "/reportHandler.aspx?action=" 
					+ 15 + "\">\n";
                
				submitFormHTML += "\t<input type=hidden name=files value=\"" + sheetsFiles + "\">\n";
				submitFormHTML += "\t<input type=hidden name=tables value=\"" + sheetsCellIds + "\">\n";
				submitFormHTML += "\t<input type=hidden name=cachedIds value=\"" + cachedIds + "\">\n";
				submitFormHTML += "\t<input type=hidden name=pageUrl value=\"" + HttpUtility.HtmlAttributeEncode( currURL ) + "\">\n";
				submitFormHTML += "\t<input type=hidden name=backAndRefresh value=\"" + backAndRefresh + "\">\n";
				submitFormHTML += "\t<input type=hidden name=promptAfterSave value=\"" + promptAfterSave + "\">\n";
                if( inputExceptionPage != null )
                {
					submitFormHTML += "\t<input type=hidden name=inputExceptionPage value=\"" + inputExceptionPage + "\">\n";
                }
                
                // Two empty hidden fields per report, named id_data and id_originData, hold that
                // sheet's posted data.
                for( int i = 0; i < files.Count; i ++ )
                {
                    String cellId = (string)cellIds[i];
					
	                submitFormHTML += "\t<input type=hidden name=" + cellId + "_data>\n";
        			submitFormHTML += "\t<input type=hidden name=" + cellId + "_originData>\n";
        		}

 				// The pooled parameters are rebuilt as key=value pairs joined by semicolons, in
 				// Hashtable order, and attribute-encoded.
 				if( reportParamsId != null )
				{
					Hashtable paramsInSession = ParamsPool.getParams( reportParamsId );
					
					IEnumerator keys = paramsInSession.Keys.GetEnumerator();
					
                    String paramsStr = "";
                    while( keys.MoveNext() )
                    {
                    	string param = (string)keys.Current;
                    	string value_Renamed = (string)paramsInSession[param];
                        
                        if( paramsStr.Length > 0 ) paramsStr += ";";
                        
                        paramsStr += param + "=" + value_Renamed;
					}
                    submitFormHTML += "\t<input type=hidden name=params value=\"" + HttpUtility.HtmlAttributeEncode( paramsStr ) + "\">\n";
				}

                if( processor != null && processor.Trim().Length > 0 )
                {
                    submitFormHTML += "\t<input type=hidden name=processor value=\"" + processor + "\">\n";
                }

				submitFormHTML += "</form>";
				output.Write( submitFormHTML + "\r\n" );
				
				// The save form is written under the same condition as the offline link in the
				// function bar.
				if( !inNS && needOfflineInput.ToUpper().Equals( "yes".ToUpper() ) )
                {
                    String saveFormHTML = "<form id=\"" + name 
                        + "_saveToLocalForm\" method=post action=\"" + urlPrefix 
                        + "/reportHandler.aspx?action=" 
                        + 11 + "\">\n";
                    
                    saveFormHTML += "\t<input type=hidden name=fileContent>\n";
                    saveFormHTML += "\t<input type=hidden name=saveAsName>\n";
                    
                    saveFormHTML += "</form>";
                    output.Write( saveFormHTML + "\r\n" );
                }
                
				output.Write("</div>\r\n" );                
                
				output.Write( "</div>\r\n" );
			}   
			catch(Exception e)
			{ 
				// Logs the failure and then either transfers to the exception page or rethrows.
				Logger.error( "错误：", e );
			    toExceptionPage( e );
			}
			finally
			{
				// Runs after success and after failure alike, clearing every property through
				// Dispose.
				Dispose();
			}
		}
		
		/// <summary>
		/// With no exceptionPage, the error is rethrown wrapped. Otherwise a leading "/" is added
		/// if missing, the exception is stored under the "exception" key in Context.Items, and the
		/// request is transferred to that page. Items.Add throws if the key already exists.
		/// </summary>
		private void toExceptionPage( Exception e )
		{
			if( exceptionPage == null || exceptionPage.Trim().Length == 0 )
			{
				throw new Exception( e.Message, e );
			}
			
			if( !exceptionPage.StartsWith( "/" ) ) exceptionPage = "/" + exceptionPage;
			
			Context.Items.Add( "exception", e );
			try
			{
				Context.Server.Transfer( exceptionPage );
			}
			catch(Exception e1)
			{
				throw new Exception( e1.Message, e1 );
			}
		}
		
		/// <summary>
		/// Sets every property back to null, the constructor state, so a later render would work
		/// only from defaults and an unset name.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			
            name = null;
            sheets = null;
            sheetsRelation = null;
            funcBarLocation = null;
            separator = null;
            params_Renamed = null;
            saveAsName = null;
            tabBackColor = null;
            tabHLBackColor = null;
            tabFontColor = null;
            tabHLFontColor = null;
            tabFontName = null;
            tabFontSize = null;
            submit = null;
            needOfflineInput = null;
            offline = null;
            border = null;
            margin = null;
            processor = null;
            backAndRefresh = null;
            selectText = null;
            promptAfterSave = null;
            exceptionPage = null;
            inputExceptionPage = null;
		}
        
		/// <summary>
		/// Fills blank properties with defaults. A bare number for the tab font size gets "px"
		/// added, so "12" becomes "12px", while "12pt" fails the parse and stays as it is.
		/// Properties defaulted to null keep their optional feature off.
		/// </summary>
		private void initParameters()
		{
			tabFontName = getDefaultParam( tabFontName, "宋体" );
			tabFontSize = getDefaultParam( tabFontSize, "15px" );
			try
			{
				int.Parse( tabFontSize );
				tabFontSize = tabFontSize + "px";
			}
			catch( Exception )
			{
			}
			
			tabFontColor = getDefaultParam( tabFontColor, "white" );
			tabHLFontColor = getDefaultParam( tabHLFontColor, "red" );
			tabBackColor = getDefaultParam( tabBackColor, "lightskyblue" );
			tabHLBackColor = getDefaultParam( tabHLBackColor, "peachpuff" );
			
			sheetsRelation = getDefaultParam( sheetsRelation, null );
			
			separator = getDefaultParam( separator, DefaultTagProps.separator );
			funcBarLocation = getDefaultParam( funcBarLocation, "bottom" );
			
			params_Renamed = getDefaultParam( params_Renamed, null );
			saveAsName = getDefaultParam( saveAsName, null );
			submit = getDefaultParam( submit, DefaultTagProps.submit );
			needOfflineInput = getDefaultParam( needOfflineInput, "no" );
			offline = getDefaultParam( offline, DefaultTagProps.offline );
			
			border = getDefaultParam( border, "4px double peachpuff" );
			margin = getDefaultParam( margin, "8" );
			processor = getDefaultParam( processor, null );
			backAndRefresh = getDefaultParam( backAndRefresh, "yes" );
			selectText = getDefaultParam( selectText, "no" );
			promptAfterSave = getDefaultParam( promptAfterSave, "yes" );
			exceptionPage = getDefaultParam( exceptionPage, null );
			inputExceptionPage = getDefaultParam( inputExceptionPage, null );
				
		}
		
		/// <summary>
		/// Returns def for null, empty or whitespace-only input, and otherwise returns param
		/// untrimmed.
		/// </summary>
		private string getDefaultParam(string param, string def)
		{
			if( param == null || param.Trim().Length == 0 )
			{
			    return def;
			}
			else return param;
		}
        
        /// <summary>
        /// Rewrites in place each expression part that is a valid report cell reference. A part
        /// followed by a "." part gets ".value" added; any other part is wrapped in _parseValue.
        /// For IE and ids [r1], the part "r1_b2" becomes "_parseValue( r1_B2 )". For other browsers
        /// the reference is first wrapped in getElementById.
        /// </summary>
        private void replaceCell( ExpTransform et, ArrayList ids, bool inNS )
        {
            ArrayList parts = et.Parts;
            for( int i = 0; i < parts.Count; i ++ )
            {
                String s = (String)parts[i];
                s = getValidCellName( s, ids );
                if( s != null )
                {
                    if( inNS ) s = "document.getElementById( \"" + s + "\" )"; 
                    if( i < parts.Count - 1 && ".".Equals( (string)parts[i+1] ) )
                    {
                        s = s + ".value";
                    }
                    else s = "_parseValue( " + s + " )";
                    
                    parts[i] = s;
                }
            }
        }
        
        /// <summary>
        /// Checks the ids in list order and returns the first id_AXIS match whose remainder is
        /// valid Excel notation, with the axis in upper case. Returns null for anything else, such
        /// as a part with no matching id prefix.
        /// </summary>
        private String getValidCellName( String cellName, ArrayList ids )
        {
            for( int i = 0; i < ids.Count; i ++ )
            {
                String id = (String)ids[i];
                String prefix = id + "_";
                if( cellName.StartsWith( prefix ) )
                {
                    String axis = cellName.Substring( prefix.Length );
                    if( ExcelNotation.isValidExcelNotation( axis ) ) return prefix + axis.ToUpper();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Strips leading and trailing tabs, newlines and spaces; null input throws at the first
        /// Trim.
        /// </summary>
        private String trim( String src )
        {
            src = src.Trim();
            while( src.StartsWith( "\t" ) || src.StartsWith( "\n" ) || src.StartsWith( " " ) )
            {
                src = src.Substring( 1 );
            }
            while( src.EndsWith( "\t" ) || src.EndsWith( "\n" ) || src.EndsWith( " " ) )
            {
                src = src.Substring( 0, src.Length - 1 );
            }
            return src;
        }
	}
}
