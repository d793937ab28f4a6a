/*
 * Declares a web page type whose only member, a static DeleteFolder taking a directory string,
 * contains no statements.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace com.fenterel.report.view
{
	public class ExcelDel : System.Web.UI.Page
	{


        public static void DeleteFolder(String dir) {

           
                    
        }
 
        }
}
