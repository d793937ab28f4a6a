/*
 * Creates, edits or clones query templates that belong to a tree node, with the path chosen by the
 * request's "type" value. Add inserts a new template, links it to the node group with the next
 * position number, and for option types "1" and "4" also registers it as a scheme resource for the
 * session's node. Modify rewrites the name, description and group while keeping the stored SQL and
 * position. Save, the learning mode, copies an existing template under a new ID, gives every
 * parameter a new ID and rewrites that ID wherever the copied SQL and conditions refer to it, then
 * runs all of the copy statements as one batch.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Mail;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Query.Data;
using SolraDex.Query.Web;
using SolraDex.ezWeb.Util;

namespace SolraDex.Query.Web.Controller
{
	public class SaveTemplateDesignQueryAction : Action
	{
		public SaveTemplateDesignQueryAction()
		{
			
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			BAP_QUERY_TEMPLATE myBAP_QUERY_TEMPLATE = new BAP_QUERY_TEMPLATE();
			BAP_QUERY_TEMPLATEDAO myDAO = new BAP_QUERY_TEMPLATEDAO();
			//模板名称
			 string templateName= request["TemplateName"].ToString().Trim();
			 //表达式说明
			 string templateDesc= request["TemplateDesc"].ToString().Trim();
			//所属分类 ID
			 string GroupID= request["GroupID"].ToString().Trim();
			 //树节点ID
			 string nodeid=request["nodeid"].ToString().Trim();
			//设置类型，主要用于表达式学习中如果是学习的则不能传显示模版，直接将模版数据复制
			string OptionType = QueryWebCommon.GetContextValue(form,request,"optiontype");
			// All of these request fields are read with ToString before any branch is chosen, so
			// each must be present for every type, Delete included.
			string templateid =  request["TemplateID"].ToString().Trim();
			if(request["type"].ToString()!="Delete"&&request["type"].ToString()!="Save")
			{
				myBAP_QUERY_TEMPLATE.TemplateName = templateName;
				myBAP_QUERY_TEMPLATE.Template_Desc = templateDesc;
				myBAP_QUERY_TEMPLATE.GroupId = GroupID;
		
				if(GroupID != "")
				{
					// The group ID is used as a prefix; for example GroupID "A" gives field "A00"
					// and table "A01", and an empty GroupID leaves both unset.
					myBAP_QUERY_TEMPLATE.MainField = GroupID+"00";
					myBAP_QUERY_TEMPLATE.MainTable = GroupID+"01";
				}
		
				if(request["type"].ToString()=="Add")//添加
				{
					//取得序号
					string strSQL ="select count(*)+1 from BAP_Query_Template_Group_R where groupid='"+SqlEscape(nodeid)+"'";
					// The new template's position is one more than the number of templates already
					// in the node; with 3 present it gets PIndex 4.
					int tPIndex = int.Parse(DataSource.ExecuteScalar(strSQL).ToString());
					myBAP_QUERY_TEMPLATE.PIndex = tPIndex;
					myBAP_QUERY_TEMPLATE.TemplateID = System.Guid.NewGuid();
					myBAP_QUERY_TEMPLATE = myDAO.Save(myBAP_QUERY_TEMPLATE);
					
					//建立模板与分组的关系
					strSQL = "insert into BAP_Query_Template_Group_R values(newid(),'"+myBAP_QUERY_TEMPLATE.TemplateID+"','"+SqlEscape(nodeid)+"')";
					DataSource.ExecuteNonQuery(strSQL);
						
					if(OptionType=="1"||OptionType=="4")
					{
						// The option type selects which of two fixed point IDs the new resource is
						// attached to.
						string strpoint=OptionType=="1"?"42B07EEA-19B8-441F-8873-DEC8AB786544":"93E39E34-21F3-4CFE-B98B-7281A4A6AA30";
						// string.Concat turns a missing NODE_ID session value into an empty string
						// rather than null.
						string localnodeid= string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
						string strSel=" select nodetype from z_nodetree where nodeid='{0}' ";
						string localnodetype=string.Concat(DataSource.ExecuteScalar(string.Format(strSel,localnodeid)));
						
						string uidresource= System.Guid.NewGuid().ToString();
						string uidpoint= System.Guid.NewGuid().ToString();
						
						
						// One batch of four inserts creates the resource, its point link, its
						// node-type link and its node link; the placeholders are {0} escaped name,
						// {1} resource ID, {2} node type, {3} node ID, {4} point-resource ID and
						// {5} template ID.
						string strInsertResourceTree=
"insert into s_scheme_resource(id,[name],pdesc,[type],value1,value2) values('{1}','{0}','{0}','0004','{5}','') "
+" insert into s_scheme_point_resource_r(rid,pointid,resourceid) "
+" select '{4}' as rid,'"+strpoint+"' as pointid,'{1}' as resourceid "
+" insert into s_scheme_resource_nodetype_r(rid,nodetypeid,resourceid,porder) "
+" select newid() as rid,'{2}' as nodetypeid,'{1}' as resourceid,'0' as porder "
+" insert into s_scheme_node_r(rid,nodeid,point_resource,porder,point_resourcename) "
+" select newid() as rid,'{3}' as nodeid,'{4}' as point_resource,'0' as porder,'{0}' as  point_resourcename ";
						DataSource.ExecuteNonQuery(string.Format(strInsertResourceTree,SqlEscape(myBAP_QUERY_TEMPLATE.TemplateName),
							uidresource,localnodetype,localnodeid,uidpoint ,myBAP_QUERY_TEMPLATE.TemplateID));
					}
				}else if(request["type"].ToString() == "Modify")//修改时
				{
					// Modify copies the compiled SQL, parameter HTML, IsAdvanced and PIndex from
					// the stored record so that updating only the name, description and group does
					// not blank them.
					if(templateid !="")
					{
						BAP_QUERY_TEMPLATE TemplateInfo = myDAO.GetBAP_QUERY_TEMPLATE(templateid);
						myBAP_QUERY_TEMPLATE.TemplateSQL = TemplateInfo.TemplateSQL;
						myBAP_QUERY_TEMPLATE.WhereSQL = TemplateInfo.WhereSQL;
						myBAP_QUERY_TEMPLATE.JoinSQL=TemplateInfo.JoinSQL;
						myBAP_QUERY_TEMPLATE.ParamHtml= TemplateInfo.ParamHtml;
						myBAP_QUERY_TEMPLATE.IsAdvanced = TemplateInfo.IsAdvanced;
						myBAP_QUERY_TEMPLATE.PIndex = TemplateInfo.PIndex;
						myBAP_QUERY_TEMPLATE = myDAO.Update(myBAP_QUERY_TEMPLATE,new System.Guid(templateid));
					}
					else
					{
						return mapping.FindForward("failure");
					}	
				}
				
			}else if(request["type"].ToString()=="Save") //学习模式下的保存操作
			{
				// Learning-mode save clones the template given by TemplateID under NewTemplateid;
				// without a TemplateID nothing happens and the result is still "success".
				if(templateid!="")
				{
					BAP_QUERY_TEMPLATE myTemplateinfo = new BAP_QUERY_TEMPLATE();
					BAP_QUERY_TEMPLATEDAO myTemplateDAO = new BAP_QUERY_TEMPLATEDAO();		
					System.Guid NewTemplateid = System.Guid.NewGuid();
					myTemplateinfo = myTemplateDAO.GetBAP_QUERY_TEMPLATE(templateid);
					
					myBAP_QUERY_TEMPLATE.TemplateName = templateName;
					myBAP_QUERY_TEMPLATE.Template_Desc = templateDesc;
					if(OptionType=="2")//---从数据维护人学习表达台进来
					{
						// For option type "2", the source template's description replaces the one
						// typed in the form.
						myBAP_QUERY_TEMPLATE.Template_Desc = myTemplateinfo.Template_Desc;
					}
					myBAP_QUERY_TEMPLATE.TemplateID = NewTemplateid;
					myBAP_QUERY_TEMPLATE.GroupId = myTemplateinfo.GroupId;
					myBAP_QUERY_TEMPLATE.MainTable = myTemplateinfo.MainTable;
					myBAP_QUERY_TEMPLATE.MainField = myTemplateinfo.MainField;
					myBAP_QUERY_TEMPLATE.JoinSQL = myTemplateinfo.JoinSQL;
					myBAP_QUERY_TEMPLATE.IsAdvanced = myTemplateinfo.IsAdvanced;
					//建立模板与分组的关系
					
					//取得序号
					
					string strSQL ="select count(*)+1 from BAP_Query_Template_Group_R where groupid='"+SqlEscape(nodeid)+"'";
					int tPIndex = int.Parse(DataSource.ExecuteScalar(strSQL).ToString());
					myBAP_QUERY_TEMPLATE.PIndex = tPIndex;
					//取得有多少个参数，如果有参数的是这里面的oldguid 是原来的参数guid,newguid 是新生成的参数guid
					strSQL = "select distinct  ParaID from BAP_QUERY_PARAMETER where templateid='"+SqlEscape(templateid)+"'";
					DataTable DoParaTable = DataSource.ExecuteQuery(strSQL);
					// Both SQL strings are lowercased so that the lowercased parameter GUIDs match
					// during Replace, which means the clone stores its SQL in lowercase.
					string newWhereSQL = myTemplateinfo.WhereSQL.ToLower();
					string newTemplateSQL = myTemplateinfo.TemplateSQL.ToLower();
					string querySubIdInParams = "";
					// strSQL becomes a batch that starts with the group link and accumulates every
					// copy statement; nothing in it runs until the single ExecuteNonQuery below.
					strSQL = "insert into BAP_Query_Template_Group_R values(newid(),'"+myBAP_QUERY_TEMPLATE.TemplateID+"','"+SqlEscape(nodeid)+"');";
						
					for(int iParaIndex=0;iParaIndex<DoParaTable.Rows.Count;iParaIndex++)
					{
						string oldguid = DoParaTable.Rows[iParaIndex][0].ToString();
						oldguid = oldguid.ToLower();
						string newguid = System.Guid.NewGuid().ToString().ToLower();
						
						// Each old parameter ID is replaced by its new ID throughout both SQL
						// strings; for example a where clause that mentions old ID p1 will mention
						// the new ID n1 instead.
						newWhereSQL = newWhereSQL.Replace(oldguid,newguid);
						newTemplateSQL = newTemplateSQL.Replace(oldguid,newguid);
						
						//插入参数信息
						strSQL+="insert into BAP_QUERY_PARAMETER(ParaID,TemplateID,PIndex, CName, ParaName, ParaDesc, ParaType, DefaultValue, CodeTableName, CodeType, CodeEnumXML ) ";
						// The parameter row is copied with the new ID and the new template ID, and
						// every other column is taken unchanged from the source row.
						strSQL = strSQL + "select '"+newguid +"' as  ParaID,'"+myBAP_QUERY_TEMPLATE.TemplateID.ToString()+"' as TemplateID,PIndex, CName, ParaName, ParaDesc, ParaType, DefaultValue, CodeTableName, CodeType, CodeEnumXML FROM BAP_QUERY_PARAMETER WHERE  (TemplateID='"+ myTemplateinfo.TemplateID.ToString() +"' and paraid='"+SqlEscape(oldguid)+"');";
						//通过 oldguid 取得相关的条件信息
						string strGetSubCon = "select distinct querysubid,SubCondition,value1_value from BAP_QUERY_TEMPLATEDESC where templateid='"+SqlEscape(templateid)+"' and (SubCondition like '%"+SqlEscape(oldguid)+"%' or value1_value='"+SqlEscape(oldguid)+"') ";
						DataTable DoSubConTable = DataSource.ExecuteQuery(strGetSubCon);
						for(int iSubConIndex = 0;iSubConIndex < DoSubConTable.Rows.Count;iSubConIndex++)
						{
							string querySubId = DoSubConTable.Rows[iSubConIndex][0].ToString();
							string subcondition = DoSubConTable.Rows[iSubConIndex][1].ToString();
							string value1_value = DoSubConTable.Rows[iSubConIndex][2].ToString();
							subcondition = subcondition.ToLower().Replace(oldguid,newguid);
							value1_value = value1_value.ToLower().Replace(oldguid,newguid);
							// The IDs of conditions copied here are collected as a quoted list,
							// for example 'a','b', so the general copy below can exclude them.
							querySubIdInParams = querySubIdInParams=="" ? "'"+SqlEscape(querySubId)+"'" : querySubIdInParams+",'"+SqlEscape(querySubId)+"'";
							//插入处理过的条件
							strSQL+="insert into BAP_QUERY_TEMPLATEDESC( QuerySubID, TemplateID, ItemID, TblCod, FldCod, FldCpt, DmGrp, DataType, IsNot, LeftTerm_Name, LeftTerm_Value, LeftTerm_DataType, Operator_Id, Operator_Name, Operator_Value, Operator_Element, Value1_IsParameter, Value2_IsParameter, Value1_Name, Value2_Name, Value1_Value, Value2_Value, Value1_DataType, Value2_DataType, And_Or, Bracket_Left, Bracket_Right, SubCondition, SubConDesc, Bracket) ";
							// The copied condition gets a new QuerySubID and carries the rewritten
							// Value1_Value and SubCondition.
							strSQL = strSQL + "select newid() as QuerySubID,'"+myBAP_QUERY_TEMPLATE.TemplateID.ToString()+"' as TemplateID,ItemID, TblCod, FldCod, FldCpt, DmGrp, DataType, IsNot, LeftTerm_Name, LeftTerm_Value, LeftTerm_DataType, Operator_Id, Operator_Name, Operator_Value, Operator_Element, Value1_IsParameter, Value2_IsParameter, Value1_Name, Value2_Name, '"+SqlEscape(value1_value)+"', Value2_Value, Value1_DataType, Value2_DataType, And_Or, Bracket_Left, Bracket_Right, '"+SqlEscape(subcondition)+"' as SubCondition, SubConDesc, Bracket from BAP_QUERY_TEMPLATEDESC where (templateid='"+myTemplateinfo.TemplateID.ToString()+"' and QuerySubID='"+SqlEscape(querySubId)+"');";
						
						}
					}
					myBAP_QUERY_TEMPLATE.TemplateSQL=newTemplateSQL;
					myBAP_QUERY_TEMPLATE.WhereSQL=newWhereSQL;
					
					//存储表达式数据
					myBAP_QUERY_TEMPLATE = myDAO.Save(myBAP_QUERY_TEMPLATE);
					
					//建立新模板新增/修改的条件 , 不包含在参数里的condition
					{
						strSQL+="insert into BAP_QUERY_TEMPLATEDESC( QuerySubID, TemplateID, ItemID, TblCod, FldCod, FldCpt, DmGrp, DataType, IsNot, LeftTerm_Name, LeftTerm_Value, LeftTerm_DataType, Operator_Id, Operator_Name, Operator_Value, Operator_Element, Value1_IsParameter, Value2_IsParameter, Value1_Name, Value2_Name, Value1_Value, Value2_Value, Value1_DataType, Value2_DataType, And_Or, Bracket_Left, Bracket_Right, SubCondition, SubConDesc, Bracket) ";
						// All remaining conditions of the source template are copied unchanged;
						// with a collected list 'a','b' the filter adds "and querysubid not in
						// ('a','b')", and with none every condition is copied.
						strSQL = strSQL + "select newid() as QuerySubID,'"+myBAP_QUERY_TEMPLATE.TemplateID.ToString()+"' as TemplateID,ItemID, TblCod, FldCod, FldCpt, DmGrp, DataType, IsNot, LeftTerm_Name, LeftTerm_Value, LeftTerm_DataType, Operator_Id, Operator_Name, Operator_Value, Operator_Element, Value1_IsParameter, Value2_IsParameter, Value1_Name, Value2_Name, Value1_Value, Value2_Value, Value1_DataType, Value2_DataType, And_Or, Bracket_Left, Bracket_Right, SubCondition, SubConDesc, Bracket from BAP_QUERY_TEMPLATEDESC where (templateid='"+myTemplateinfo.TemplateID.ToString()+"'"+(querySubIdInParams=="" ? "" : " and querysubid not in ("+querySubIdInParams+")")+");";
						
					}
					
					DataSource.ExecuteNonQuery(strSQL);
					// Only option type "1" registers the clone as a scheme resource, and it always
					// uses the first of the two point IDs used by Add.
					if(OptionType == "1")
					{
						string localnodeid= string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
						string strSel=" select nodetype from z_nodetree where nodeid='{0}' ";
						string localnodetype=string.Concat(DataSource.ExecuteScalar(string.Format(strSel,localnodeid)));
						
						string uidresource= System.Guid.NewGuid().ToString();
						string uidpoint= System.Guid.NewGuid().ToString();
						
						string strInsertResourceTree=
						"insert into s_scheme_resource(id,[name],pdesc,[type],value1,value2) values('{1}','{0}','{0}','0004','{5}','') "
						+" insert into s_scheme_point_resource_r(rid,pointid,resourceid) "
						+" select '{4}' as rid,'42B07EEA-19B8-441F-8873-DEC8AB786544' as pointid,'{1}' as resourceid "
						+" insert into s_scheme_resource_nodetype_r(rid,nodetypeid,resourceid,porder) "
						+" select newid() as rid,'{2}' as nodetypeid,'{1}' as resourceid,'0' as porder "
						+" insert into s_scheme_node_r(rid,nodeid,point_resource,porder,point_resourcename) "
						+" select newid() as rid,'{3}' as nodeid,'{4}' as point_resource,'0' as porder,'{0}' as  point_resourcename ";
						
						DataSource.ExecuteNonQuery(string.Format(strInsertResourceTree,SqlEscape(myBAP_QUERY_TEMPLATE.TemplateName),
							uidresource,localnodetype,localnodeid,uidpoint ,myBAP_QUERY_TEMPLATE.TemplateID));
					}
				}	

			}else if(request["type"].ToString()=="Delete")//删除模板
			{
			}
			return mapping.FindForward("success");
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted SQL literal, and turns
		/// null into an empty string; for example a'b becomes a''b.
		/// </summary>
		private static string SqlEscape(string value)
		{
			return value==null?"":value.Replace("'","''");
		}
	}
}
