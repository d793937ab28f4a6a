/*
 * Prepares the import navigation page from an unpacked upload whose folder name sits in the
 * FilePathname session value. It reads B01_Agent.xml and sets "btperson" when that yields no rows,
 * then loads A01Info_Agent.xml and B01Info_Agent.xml if they exist. Infosets of groups A and B
 * with iscandel 0 that are linked to the current system id are queried. The view receives the
 * comma-joined TblCod values found in both the file and the query. A failed read or query puts the
 * message under "err" and forwards to "success" at once.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;

using SolraDex.GBDataMove.Web;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
namespace SolraDex.GBDataMove.Web
{
	/// <summary>
	/// 导入干部信息数据
	/// </summary>	
	class ImportGBDataNavigationAction : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request,
			HttpResponse response,
			ActionForm form,
			ActionMapping mapping)
		{
			DataSet exportXMLUsedDataSetForImport = new DataSet();	//人员数据源
			DataTable exportXMLUsedDataTableForImport =new DataTable();	//改进的第一个子集
			DataSet exportXMLUsedDataSetForImportb = new DataSet();	//单位数据源
			DataTable exportXMLUsedDataTableForImportb =new DataTable();//改进的第一个子集
			
			//直接使用session读取数据
			string strFoldername  = Convert.ToString(System.Web.HttpContext.Current.Session["FilePathname"]);

			DataSet agentDataSet = new DataSet();	//代理文件数据源
			DataTable agentDataTable = new DataTable();

			string glcs = request["glcs"] ?? "";			//起始管理层
			string glcsDmcpt = request["glcsDmcpt"] ?? "";	//起始管理层名称

			form.Ctx.Put("glcs",glcs);
			form.Ctx.Put("glcsDmcpt",glcsDmcpt);

			string agentFileName="B01_Agent.xml";

			//获取代理ZIP程序解压后的临时文件夹
			string strDataZipFilePath= Constant.AppPath+"modules\\gbxxgl\\ZipFolder\\DataImport\\";
			// With no folder name the agent file is not read; agentDataTable stays empty and
			// btperson is set.
			if(strFoldername != null && strFoldername!="")
			{
				// Slashes in the folder name become backslashes here but not in the second path
				// built below.
				strDataZipFilePath = strDataZipFilePath + strFoldername.Replace("/","\\") + "\\" +agentFileName;
				try
				{
					agentDataSet.ReadXml(strDataZipFilePath, System.Data.XmlReadMode.Auto);
				}
				catch(Exception err)
				{
					form.Ctx.Put("err",(err.Message).ToString());
					return mapping.FindForward("success");
				}
			}

			// Only the first table of the agent file is used.
			if (agentDataSet.Tables.Count > 0)
			{
				agentDataTable = agentDataSet.Tables[0];
			}
			
			if(agentDataTable.Rows.Count==0)
			{
				string btperson="btperson";
				form.Ctx.Put("btperson",btperson);
			}
			
			//1.从dataset中取出人员，职位数据到dataset 
			//获取代理ZIP程序解压后的临时文件夹
			strDataZipFilePath=Constant.AppPath+"modules\\gbxxgl\\ZipFolder\\DataImport\\";
			try
			{
				if(strFoldername!=null && strFoldername!="")
				{
					// The base path was reset just above because the variable held the full agent
					// file path. A missing file is skipped, leaving its DataSet with no tables and
					// its TblCod string empty.
					strDataZipFilePath = strDataZipFilePath + strFoldername + "\\";
					if(File.Exists(strDataZipFilePath + "A01Info_Agent.xml"))
					{
						exportXMLUsedDataSetForImport.ReadXml(strDataZipFilePath + "A01Info_Agent.xml", System.Data.XmlReadMode.Auto);
					}

					if(File.Exists(strDataZipFilePath + "B01Info_Agent.xml"))
					{
						exportXMLUsedDataSetForImportb.ReadXml(strDataZipFilePath + "B01Info_Agent.xml", System.Data.XmlReadMode.Auto);
					}
				}
				else
				{
					// This is caught just below, so the same missing-archive text ends up appended
					// to its own message.
					throw new Exception("没有找到压缩包");
				} 
			}
			catch (Exception err)
			{
				form.Ctx.Put("err",(err.Message).ToString()+ "没有找到压缩包" );
				return mapping.FindForward("success");
			}
				
			//2.按改进查询库中信息集名称
			try{
                string systemId = string.Empty;

                // A SystemID request value takes precedence over the SYSTEM_ID session value.
                if (request["SystemID"] != null && request["SystemID"] != "")
                {
                    systemId = request["SystemID"];
                }
                else
                {
                    systemId = Convert.ToString(HttpContext.Current.Session["SYSTEM_ID"]);
                }
                // Quotes are doubled because the id is concatenated into both queries.
                string safeSystemId = systemId.Replace("'", "''");

				// This keeps group A infosets that own at least one field mapped to this system id
				// in S_FieldDefine_SysID.
				string sqlstrUsedInfsets = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'A' " +
					"and tblcod in (select distinct tblcod " +
					" from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + safeSystemId + "'))" +
					"  order by grpcod";  
				exportXMLUsedDataTableForImport=DataSource.ExecuteQuery(sqlstrUsedInfsets);


				//取出查询库中职位信息集名称
                sqlstrUsedInfsets = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'B' " +
					"and tblcod in (select distinct tblcod " +
                    " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + safeSystemId + "'))" +
					"  order by grpcod";  
				exportXMLUsedDataTableForImportb=DataSource.ExecuteQuery(sqlstrUsedInfsets);
			}
			catch(Exception err)
			{
				form.Ctx.Put("err",(err.Message).ToString()); 
				return mapping.FindForward("success");
			}

			#region 3.过滤1与2所交集合
			string strJJITableName="";
			// For each file row, every query row is compared, and each match appends the file's
			// TblCod, so a code repeated in either list is appended more than once. Example: file
			// A01,A02 and query A02,A03 give "A02".
			if((exportXMLUsedDataSetForImport.Tables.Count > 0) && (exportXMLUsedDataSetForImport.Tables[0].Rows.Count > 0) && (exportXMLUsedDataTableForImport.Rows.Count > 0))
			{
				int countJJI=0;
				for(int i=0;i<exportXMLUsedDataSetForImport.Tables[0].Rows.Count;i++)
				{
					for(int j=0;j<exportXMLUsedDataTableForImport.Rows.Count;j++)
					{
						string xmlTableColumnName = exportXMLUsedDataSetForImport.Tables[0].Rows[i]["TblCod"].ToString();
						string queryTableColumnName = exportXMLUsedDataTableForImport.Rows[j]["TblCod"].ToString();
						//如果数据库里的信息集与查询的信息集重复
						if(xmlTableColumnName == queryTableColumnName)
						{
							countJJI++;
							// countJJI only decides whether a comma goes before the name.
							if(countJJI==1) 
							{
								strJJITableName+=xmlTableColumnName;
							}
							else
							{
								strJJITableName+=","+xmlTableColumnName;
							}
						}
					}
				}
			}

			string strJJITableNameb="";
			// Same intersection for group B, written to a separate string.
			if((exportXMLUsedDataSetForImportb.Tables.Count > 0) && (exportXMLUsedDataSetForImportb.Tables[0].Rows.Count > 0) && (exportXMLUsedDataTableForImportb.Rows.Count > 0))
			{
				int countJJI=0;
				for(int i=0;i<exportXMLUsedDataSetForImportb.Tables[0].Rows.Count;i++)
				{
					for(int j=0;j<exportXMLUsedDataTableForImportb.Rows.Count;j++)
					{
						string xmlTableColumnName = exportXMLUsedDataSetForImportb.Tables[0].Rows[i]["TblCod"].ToString();
						string queryTableColumnName = exportXMLUsedDataTableForImportb.Rows[j]["TblCod"].ToString();
						//如果数据库里的信息集与查询的信息集重复
						if(xmlTableColumnName == queryTableColumnName)
						{
							countJJI++;
							if(countJJI==1) 
							{
								strJJITableNameb+=xmlTableColumnName;
							}
							else
							{
								strJJITableNameb+=","+xmlTableColumnName;
							}
						}
					}
				}
			}
			#endregion

			form.Ctx.Put("strTblCodb",strJJITableNameb);
			form.Ctx.Put("strTblCod",strJJITableName);

			//录入文件夹名称用于标识导入的文件
            form.Ctx.Put("foldername", HttpUtility.HtmlEncode(strFoldername));
			return mapping.FindForward("success");
		}
	}
} 
