/*
 * Builds an XML package that says what text fills each bookmark of a Word template for one object.
 * The object ID and file name come from static fields of ViewWordAction. The template name is the
 * part of the file name before the first '$'. For each of the template's bookmarks, getSql reads
 * the bookmark's encoded definition and returns the resolved text. Definitions containing 'Ж' go
 * to getMultiData; all others go to CreateSingleTigSQL. The result is written to the response as
 * Root/Object/BindInfo elements.
 */
using System.Text;
using SolraDex.Report.Data;
using System.Xml;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Collections;
using System.Data;
using System;
using System.Data.SqlClient;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
/// <summary>
/// GetXmlAction 的摘要说明。
/// </summary>
/// 

//用于生成数据包方法

namespace SolraDex.Report.Web 
{
	public class GetXmlAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// getSql overwrites this field with the last raw bookmark definition it read; the builders
		/// below use their own local query strings.
		/// </summary>
		private string sql;

		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
		{    
			
			// These fields are static, so they are shared by every request in the process and hold
			// whatever was stored last.
			string _objectId = ViewWordAction._objectId.ToString();
			string fname = ViewWordAction.fname.ToString();
			
			string TigName = "";

			char[] split1 = {'$'};  //字符分割方法
			// Example: "Plan$2" gives the template name "Plan"; a name without '$' is used whole.
			string[] splits1 = fname.Split(split1);
			string templateName = splits1[0];
			
			
			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);	
			
			//得到一个指定名称的Word模板对应的全部标签
			SqlDataAdapter myDataAdapter = new SqlDataAdapter("select BmkName from s_Output_Bookmarks where TmpName =@tmpName", myConnection);  
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@tmpName", templateName);
			
			DataSet myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"bmkname");
			DataTable dt = new DataTable();
			dt = myDataSet.Tables["bmkname"];
	
			XmlDocument doc = new XmlDocument();
			XmlNode node = doc.CreateNode(XmlNodeType.Element,"Root","");
			doc.AppendChild(node);
			
			StringBuilder sbF = new StringBuilder();  
			StringBuilder stringf = new StringBuilder();  
  			
			//  对XmlDocument进行节点内容的定义操作
			stringf.Append("<Object ObjectID='"+_objectId.ToString()+"'>");
            
			int count = dt.Rows.Count;     //获取行数  
			
				for(int i=0;i<count;i++)
				{     
					 
					 TigName = dt.Rows[i][0].ToString();
					 
					 string tigsql = getSql(TigName,_objectId); 
					// Both the bookmark name and the resolved text are escaped because the string
					// is parsed as markup by InnerXml below.
					stringf.Append("<BindInfo FieldName='"+System.Security.SecurityElement.Escape(TigName)+"'>"+ System.Security.SecurityElement.Escape(tigsql) +"</BindInfo>");					
				}
			
			
			stringf.Append("</Object>");
			
			sbF.Append(stringf.ToString());
		  
			// Setting InnerXml parses the whole string, so malformed content throws here before
			// any output is written.
			node.InnerXml = sbF.ToString();
		
			// The document is saved straight to the output stream, and the request ends before the
			// "se" forward is used.
			doc.Save(response.OutputStream);
			
			response.End();
			
						
			return mapping.FindForward("se");
		}
		
		
		/// <summary>
		/// The lookup uses the bookmark name alone, not the template, and reads only the first row;
		/// if no row exists, Rows[0] throws. Despite the method's name, it returns data values, not
		/// SQL.
		/// </summary>
		public string getSql(string TigName,string sCondition)
		{
			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
			SqlDataAdapter myDataAdapter = new SqlDataAdapter("select BmkValue from s_Output_Bookmarks where BmkName = @bmkName", myConnection);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@bmkName", TigName);
			DataSet myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"BmkValue");
			DataTable dt = new DataTable();
			dt = myDataSet.Tables["BmkValue"];
			string BmkValue = dt.Rows[0][0].ToString();
			
			sql = BmkValue;
			// 'Ж' separates a header from the per-field segments of a multi-field definition.
			if (sql.Contains("Ж"))      //一组数据 处理方式
			{
				return getMultiData(TigName,sCondition,BmkValue,myConnection);
			}
			else
			{
				return CreateSingleTigSQL(TigName, sCondition,BmkValue, myConnection);
			}

			
		}

		/// <summary>
		/// Splits the definition on '￡' and needs at least ten parts: [1] table.column, [2]
		/// optional code table, [3] optional flag column with [4] its mode, [5] optional select
		/// expression, [6] optional '§' order spec, [7] empty-marker flag, [8] spacing flag, [9]
		/// extra condition. It then runs the built query for the object and joins the values it
		/// gets back.
		/// </summary>
		public string CreateSingleTigSQL(string TigName, string sCondition,string BmkValue, SqlConnection myConnection)
		{
			char[] split1 = {'￡'};
			char[] split2 = {'§'};
			char[] split3 = {'.'};
			
			string[] splits1 = BmkValue.Split(split1);
			string cond = splits1[9];        //要加入的条件       
			string flag =splits1[7];    //是否需要加入未填写标记

			string White = splits1[8];    //是否需要加入空格标记
			// [1] must contain a '.': "A05.X" gives the table A05 and the column X.
			string[] splits_T = splits1[1].Split(split3);  // 对名字
			string tname = splits_T[0];           //得到表名
			string col = splits_T[1];             //得到字段名
			
			string sql = "Select" ;     //构造一个选择条件
			
			string tigsql = "";			//构造一个SQL标签实体

			int i =0;
			//表名部分，包含有转代码部分
			if(splits1[5]!="")     //如果指定一个语句，那么这个标签就简单了。
				tigsql = tigsql + splits1[5];
			else
			{
				// Without [5], the output is the raw column [1], or, when [2] names a code table,
				// that table's dmabr1 read through an alias.
				if(splits1[2]=="")					//输出为代码
					tigsql = tigsql + splits1[1] ;
				
				else                                        //输出为转换码
					tigsql = tigsql + splits1[2] +"_" + col + ".dmabr1";

			}

			
			
			//构造表连接字符串
			string table_Link = "";
			if (splits1[2]!="")
			{
				
				// Example: code table DM on column B0110 gives the alias DM_B0110, joined on [1] =
				// DM_B0110.dmcod. Different columns using the same code table therefore get
				// different aliases.
				string zm = splits1[2] + "_" + col;//注意别名经常容易发生冲突。
				table_Link = table_Link + " LEFT OUTER JOIN " + splits1[2] + "  " + zm + " ON " + splits1[1] + " = " + zm + ".dmcod";
			}
			
			string table_Link1="";
			SqlDataAdapter myDataAdapter;
			DataSet myDataSet;
			DataTable dt;
		//当指定的表不是A01的时候。
		//处理代码
			if(tname!="A01")
			{
				// Tables starting with "A" (other than A01) are joined with FULL JOIN on their
				// CmpExpr from s_TableLinkInf; the first row is used, and a missing row throws.
				// Any other non-empty table is joined to A01 on a00.
				if(tname.IndexOf("A")==0)
				{
					
					myDataAdapter = new SqlDataAdapter("select CmpExpr from s_TableLinkInf where destbl =@destbl", myConnection);
					myDataAdapter.SelectCommand.Parameters.AddWithValue("@destbl", tname);
					myDataSet = new DataSet();
					myDataAdapter.Fill(myDataSet,"CmpExpr");
					dt = new DataTable();
					dt = myDataSet.Tables["CmpExpr"];
					
					string aa= dt.Rows[0][0].ToString();	
                   
					
					table_Link1 = table_Link1 + "  FULL JOIN  " + tname + " on " + aa ;
					
				}
				else
				{
					if(tname!="")
						table_Link1 = " left outer join " + tname + " on a01.a00 =" + tname + ".a00 ";
				}
			
			}
			else
			{
				table_Link1 = "";
			}
				//处理代码结束	
			
			sql = " select " + tigsql + "  from A01 " + table_Link1 + " " + table_Link + "  where a01.a00=@a00";
			
			if(cond!="")
			{
				sql = sql + " and " + cond;
			}
			
			// row_col "0" means all rows are concatenated; a positive value picks that 1-based
			// row.
			string row_col = "0";      //行列信息
			string kind_info = "Asc";  //排序信息
			string Cond_col = "";      //根据列信息排序
			
			if (splits1[6] != "")					//有行列信息
			{
				
				// [6] splits by '§' into column, row number and direction: "A05.D§2§Desc" orders
				// by A05.D Desc and selects the second row.
				string[] splits_col = splits1[6].Split(split2);
				row_col = splits_col[1];
				kind_info = splits_col[2];
				Cond_col = splits_col[0];
				
			}
			
			if(splits1[3]!="")
			{
				// When [3] is set, [4] must parse as an integer. Mode 1 filters on [3] = 1; any
				// other mode orders by tname.ID when all rows are wanted.
				if(int.Parse(splits1[4])==1)                   //如果是跳票子的内容
					sql = sql + " and " + splits1[3] + " = 1"  ;
					
				else
				{
					if(int.Parse(row_col) == 0)           //如果不是单值
						sql = sql + " order by " + tname + ".ID ";
				}
			}
			
			// This order by and the one above never both apply: the one above needs row_col 0,
			// this one needs row_col above 0.
			if(int.Parse(row_col)>0 && Cond_col != "")
				sql = sql + " order by " + Cond_col + " " + kind_info  ;

			string Tig = "";
            string tiginfo = "";

			myDataAdapter = new SqlDataAdapter(sql, myConnection);
			// Only the object ID is bound; the rest of the statement comes from the stored
			// definition.
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@a00", sCondition);
			myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"Data1");
			dt = new DataTable();
			dt = myDataSet.Tables["Data1"];
			if (dt.Rows.Count > 0)
			{

				// Every column of every row is concatenated; when [8] is "0", 16 spaces follow
				// each row. Example: rows "a" and "b" give "a", 16 spaces, "b", 16 spaces.
				if (int.Parse(row_col)==0)   //计算要显示的行数
				{
					Tig = "";
					for (i=0;i<dt.Rows.Count;i++)
					{
						for (int j=0;j<dt.Columns.Count;j++)
						{
							tiginfo = dt.Rows[i][j].ToString();
							if (Tig == "")
								Tig = tiginfo;
							else
								Tig = Tig + tiginfo;

						}
						if (White == "0")
							Tig = Tig + "                ";   //如果不需要空格
					}
				} 
				else
				{
					// A row number past the end of the result gives empty text; otherwise row
					// row_col-1 is concatenated across its columns.
					if (int.Parse(row_col) > dt.Rows.Count)
					{
						Tig = "";		//超过记录数

					} 
					else
					{
						int i2 = int.Parse(row_col)-1;
						int colIndex = 0;
						for (colIndex =0;colIndex<dt.Columns.Count;colIndex++)
						{
							tiginfo = dt.Rows[i2][colIndex].ToString();
							if (Tig == "") 
								Tig = tiginfo;
							else 
								Tig = Tig + tiginfo;
						}
					}
				}

			}
			

			// Flag [7] "1" turns empty text into "无", including when no rows matched.
			if(flag == "1" && Tig=="" )
				Tig = "无";
			return Tig;
		}
		/////////////////////////////单值处理代码完毕


		public string getMultiData(string TigName,string sCondition,string BmkValue, SqlConnection myConnection)
		{
			// The part before the first 'Ж' is a '￡' header: [1]/[2] flag column and mode, [3] '§'
			// order spec, [4] empty-marker flag, [5] spacing flag, [6] extra condition. Each later
			// part is a field spec: [0] table.column, [1] optional code table, [2] text appended
			// after the value, [3] optional select expression.
			string tig = "";
			string sql_child = "";
			string foot = "", foot1 = "", foot2 = "";
			string chs="";  //存储最终的返回值
			char[] split1 = {'Ж'};
			char[] split2 = {'￡'};
			char[] split3 = {'§'};
			char[] split4 = {'.'};
			ArrayList ar1 = new ArrayList();     //用于表名的存储
			ArrayList ar3 = new ArrayList();     //用于各字段后缀的存储

			string[] splits1 = BmkValue.Split(split1);
			string[] splits2 = splits1[0].Split(split2);
			
			// splits3 is split even when [3] is empty, but it is only read when [3] is set; it
			// then needs column, row number and direction.
			string[] splits3 = splits2[3].Split(split3);
			string row_col = "0";      //要显示的第几个
			string tname;
			int m1 = 0;

			if(splits2[3] != "")
			{
				row_col = splits3[1];
			}

			int sgt_type = 1;

            SqlDataAdapter myDataAdapter;
            DataSet myDataSet;
            DataTable dt;
			
			// Index 0 is the header, so the field specs are read from index 1 to the end.
			while(sgt_type < splits1.GetLength(0))
			{

				string[] splits01 = splits1[sgt_type].Split(split2);

				string[] splits02 = splits01[0].Split(split4);
				ar3.Add(splits01[2]);
				tname = splits02[0];
				string column = splits02[1];
				
				if(tname != "A01")
				{
					// ar1 collects the distinct tables other than A01 in first-seen order, and m1
					// is its count; finding a match sets flg to -1 so the table is not added
					// twice.
					if(m1 == 0)
					{
						ar1.Add(tname); //存储数据
						m1 = m1 + 1;
					}
					else       //判断有没有相同元素
					{   
						int flg = 0;
						for(flg =0;flg<m1;flg++)
						{
							if(ar1[flg].ToString() == tname)
							{
								flg = -1;
								break;
							}
						}
						if(flg!=-1)
						{	
							ar1.Add(tname); //存储数据
							m1	= m1 +1;
						}
					}
				}



				// With no [3], the field contributes its raw column or its code-table dmabr1.
				// Code-table joins go into foot1 using the same table_column alias scheme as the
				// single-field case.
				if(splits01[3] == "")
				{
					if(splits01[1] == "")
					{
						if(foot == "")
							foot = splits01[0];
						else
							foot = foot + " , " + splits01[0];
					}
					else 
					{
						if(foot == "")
							foot = splits01[1] + "_" + column + ".dmabr1";  
						else
							foot = foot + " , " + splits01[1] + "_" + column + ".dmabr1";
							
						foot1 = foot1  + " Left Outer JOIN " + splits01[1] + " " + splits01[1] + "_" + column + " on " + splits01[0] + " = " + splits01[1] + "_" + column + ".dmcod ";
					}
				}
				else 
				{
					if(foot == "") 

						foot = splits01[3];
					else
						foot = foot + "," + splits01[3];

				}
				sgt_type = sgt_type + 1;

			}

			//把表连接找上来。
			if (m1 >= 0)

			{
				// m1 never drops below 0, so this block always runs; with no extra tables, foot2
				// stays empty.
				sgt_type= 0;
				while(sgt_type < ar1.Count)
				{   
					string table_a1 = ar1[sgt_type].ToString();

					// The join rule matches the single-field case: tables starting with "A" use
					// FULL JOIN on CmpExpr, all others join on a00.
					if(table_a1.IndexOf("A")==0 )//保证以A开头
					{
						myDataAdapter  = new SqlDataAdapter("select CmpExpr from s_TableLinkInf where destbl =@destbl", myConnection);
						myDataAdapter.SelectCommand.Parameters.AddWithValue("@destbl", table_a1);
						myDataSet = new DataSet();
						myDataAdapter.Fill(myDataSet,"CmpExpr");
						dt = new DataTable();
						dt = myDataSet.Tables["CmpExpr"];
					
						string mm = dt.Rows[0][0].ToString();	
						
						foot2 = foot2 + "  FULL JOIN  " + table_a1 + " on " + mm;
						
					}
					else{

						if(table_a1!="")
							foot2 = foot2 + " left outer join "  + table_a1 + " on a01.a00 =" + table_a1+".a00 ";  
						
					}

					sgt_type = sgt_type + 1;
				}


			}

			//生成sql语句


			sql_child = " select " + foot + "  from A01 " + foot2 + " " + foot1 + "  where a01.a00=@a00";

			if (splits2[6]!="")
			{
				sql_child = sql_child + " and " + splits2[6];
			}
			
			if(splits2[1] != "")
			{
				
				// When [1] is set, [2] must be an integer. Only mode 1 adds a filter; unlike the
				// single-field case, there is no ID ordering.
				if(int.Parse(splits2[2]) ==1)
					sql_child = sql_child + " and " + splits2[1] + " = 1";
			}
				
			// row_col stays "0" when the header has no order spec, so no order by is added.
			if(int.Parse(row_col)>0)
                sql_child = sql_child + " order by " + splits3[0] + " " + splits3[2];  
			
			myDataAdapter = new SqlDataAdapter(sql_child, myConnection);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@a00", sCondition);
			myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"Data1");
			dt = new DataTable();

			dt = myDataSet.Tables["Data1"];
			
			
			if (dt.Rows.Count>0)
			{

				// Each value is followed by the suffix from ar3 at the same column index, so the
				// result may not have more columns than there are field specs. Example: values "X"
				// and "Y" with suffixes "/" and "" give "X/Y".
				if (int.Parse(row_col) ==0)   //显示所有
				{
					
					chs = "";
					for (int c=0;c<dt.Rows.Count;c++)
					{
						for(int count1 = 0;count1<dt.Columns.Count;count1++)
						{
							tig = dt.Rows[c][count1].ToString();
							if(chs =="") 
								chs = tig+ar3[count1]; 
							else
								chs= chs + tig + ar3[count1];						
						}
						if (splits2[5] == "0")
							chs = chs + "                ";   //如果不需要空格
							
					}
				}
				else
				{
					// A row number past the result count gives empty text; otherwise only that
					// 1-based row is used.
					if (int.Parse(row_col) > dt.Rows.Count)
					{
						chs = "";		//超过记录数

					} 
					else
					{
						int i22 = int.Parse(row_col)-1;

                        int col = 0;
						for (col =0;col<dt.Columns.Count;col++)
						{
							tig = dt.Rows[i22][col].ToString();
							if(chs =="") 
								chs = tig + ar3[col]; 
							else
								chs= chs + tig + ar3[col];						
						}
					}
				}

			}
			// Header flag [4] "1" replaces empty text with "无".
			if(splits2[4] == "1" && chs=="" )
				chs = "无";
			return chs;
		}
		

		public GetXmlAction()
		{}
	}
	
}
