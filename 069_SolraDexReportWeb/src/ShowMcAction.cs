/*
 * Runs a template-specific query for a list of people and returns the rows as DataSet XML. Execute
 * reads templateName and PersonList, then gets the template's SQL from templates.xml through
 * CreateSQL. BuildPersonParameters turns the person list into an IN clause of @person parameters.
 * Execute inserts "where A01.A00 in (...)" before any "Order By" and fills the User table through
 * the parameterized CreateDateSet overload.
 */
using SolraDex.Report.Data;
using System.Xml;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System;
using System.Data.SqlClient;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
/// <summary>
/// ShowMcAction 的摘要说明。
/// </summary>
namespace SolraDex.Report.Web
{
	public class ShowMcAction:SolraDex.ezWeb.Controller.Action

	{
		public ShowMcAction()
		{}

		/// <summary>
		/// Runs the given text as is, without parameters; Execute uses the overload below instead.
		/// </summary>
		public DataSet CreateDateSet(string strSQL)
		{
			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
			SqlDataAdapter myDataAdapter = new SqlDataAdapter(strSQL, myConnection);
			DataSet myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"User");
			return myDataSet;
			
		}

		private DataSet CreateDateSet(string strSQL, string[] persons)
		{
			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
			SqlDataAdapter myDataAdapter = new SqlDataAdapter(strSQL, myConnection);
			// persons[i] is bound to @person plus i, matching the names BuildPersonParameters puts
			// in the clause.
			for (int i = 0; i < persons.Length; i++)
				myDataAdapter.SelectCommand.Parameters.AddWithValue("@person" + i, persons[i]);
			DataSet myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"User");
			return myDataSet;
		}

		//将人员列表 ('id1','id2',...) 转换为参数列表
		private static string BuildPersonParameters(string personList, out string[] persons)
		{
			// Example: " ('a','b''c') " is trimmed, its outer parentheses are dropped, and it is
			// split on commas. The quotes are stripped and '' is unescaped, giving persons {a,
			// b'c} and "(@person0,@person1)". A comma inside a quoted id still splits it.
			string list = personList.Trim();
			if (list.StartsWith("(") && list.EndsWith(")"))
				list = list.Substring(1, list.Length - 2);
			string[] items = list.Split(',');
			persons = new string[items.Length];
			string inClause = "(";
			for (int i = 0; i < items.Length; i++)
			{
				string item = items[i].Trim();
				if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
					item = item.Substring(1, item.Length - 2).Replace("''", "'");
				persons[i] = item;
				inClause += (i > 0 ? "," : "") + "@person" + i;
			}
			return inClause + ")";
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//模板名字
			string templateName = request["templateName"].ToString();
			
			//人员列表
			string personList = request["PersonList"].ToString();
			
			string sqlFinal="";
			string strConnection="";
			
			//返回Sql语句
			out_SQLInfo sqlStruct = CreateSQL(templateName);
			
			sqlFinal = sqlStruct.strSQL;
			
			//标记的数量
			int outputColumnsNumber = sqlStruct.OutputColumns;
			
			
			string[] persons;
			string personParameters = BuildPersonParameters(personList, out persons);
			
			// The search is case-sensitive and needs "Order By" exactly; an index of 0 is treated
			// as absent. Since a where clause is appended, the template SQL must not already
			// contain one.
			int orderBy_indx = sqlFinal.IndexOf("Order By");
			if(orderBy_indx>0)    //当存在Orderby语句的时候
			{
				string sql1 = sqlFinal.Substring(0,orderBy_indx);
				strConnection = sql1 + " where A01.A00 in " + personParameters;

				string sql2 = sqlFinal.Substring(orderBy_indx);
				strConnection = strConnection + sql2;
			}
			else
			{
				strConnection = sqlFinal + " where A01.A00 in " + personParameters ;
			
			}
						
			// The User table name becomes the element name of each row in the XML.
			DataSet myDataSet = CreateDateSet(strConnection, persons);

			///采用xmlPackage方式直接传递数据，方便解析
			string doc= myDataSet.GetXml();

			response.Write(doc);
			response.End();
			
			return mapping.FindForward("second");
		}
		
		
		/// <summary>
		/// Copies the strSQL text and the outputColunms integer from the first templates child
		/// whose id equals the template name. Any exception is written to the console, and the
		/// partly filled result is returned; examples are a missing file, a missing templates root,
		/// or a child that is not an element and fails the cast.
		/// </summary>
		public out_SQLInfo CreateSQL(string templateName)
		{
			string sString = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" + templateName + ".xls";
			
			//访问指定文件夹下的编码配置文件得到SQL语句
			string strSQLFile = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" + "templates.xml";
			
			
			
			out_SQLInfo sqlInfo = new out_SQLInfo();
			
			bool bstrSQLField1 = false;
			try
			
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external references in the file are not resolved.
				xmlDoc.XmlResolver = null;
				
				xmlDoc.Load(strSQLFile);
				
				XmlNodeList tempNodeList = xmlDoc.SelectSingleNode("templates").ChildNodes;
				
				foreach (XmlNode tempNode in tempNodeList)
				{
					XmlElement temElem = (XmlElement)tempNode;
					
					if (temElem.GetAttribute("id") == templateName)
					{
						//首先得到所有子节点															
						XmlNodeList nodeList = temElem.ChildNodes;
						foreach (XmlNode tempSubNode in nodeList)
						{
							XmlElement elem = (XmlElement)tempSubNode;
							if (elem.Name == "strSQL")
							{
								sqlInfo.strSQL = elem.InnerText;
							}
							
							if (elem.Name =="outputColunms" )
							{
								sqlInfo.OutputColumns = int.Parse(elem.InnerText);
							}
							
						}
						bstrSQLField1 = true;
						break;
						
					}
					
					
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.Message);
			}
			
			return sqlInfo;
			
		}
	}
}
