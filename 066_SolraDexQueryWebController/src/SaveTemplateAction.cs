/*
 * Saves a query template designed on the client, which arrives as three form fields: the template
 * XML, the parameter XML and the parameter HTML. Execute first saves the template record to obtain
 * its ID. It then stores the raw XML and rebuilds the template's condition rows and parameter
 * rows. Only when all three steps report success does it compile the select, join and where
 * clauses from the stored conditions and write them back onto the template. An alert script
 * reporting the outcome is placed in the form context under "HtmlText".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Web;
using System.Web.Mail;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Xml;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
	public class SaveTemplateAction : Action
	{
		public SaveTemplateAction()
		{

		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// A missing field becomes an empty string, but LoadXml throws on empty input, so
			// tempxml and paraxml must both be posted as well-formed XML.
			string paraxml = request.Form["paraxml"] == null ? "" : request.Form["paraxml"];
			string tempxml = request.Form["tempxml"] == null ? "" : request.Form["tempxml"];
			string parahtml = request.Form["parahtml"] == null ? "" : request.Form["parahtml"];

			BAP_QUERY_TEMPLATE TempInfo = SaveTemplate(tempxml, parahtml);

			// SaveTemplateXml catches its own errors and returns false, whereas SaveTempItems and
			// SaveParaItems either return true or throw.
			bool result0 = SaveTemplateXml(TempInfo.TemplateID, tempxml, paraxml);
			
			bool result1 = SaveTempItems(tempxml, TempInfo.TemplateID);
			
			bool result2 = SaveParaItems(paraxml, TempInfo.TemplateID);

			System.Text.StringBuilder strJS = new System.Text.StringBuilder();
			
			if (result0 && result1 && result2)
			{
				// GetSQL reads the conditions back from the database, so it must run after
				// SaveTempItems has rewritten them.
				SQLClause myClause = GetSQL(TempInfo.TemplateID.ToString());
				TempInfo.TemplateSQL = myClause.SqlClause();
				TempInfo.WhereSQL = myClause.WhereClause;
				TempInfo.JoinSQL = myClause.JoinClause;
				SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO myDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO();
				myDAO.Update(TempInfo, TempInfo.TemplateID.ToString());
				strJS.Append("alert('保存成功!');");
			}
			else
			{
				strJS.Append("alert('保存失败!');");
			}
			// The forward is always "success"; failure is reported only through the alert text.
			form.Ctx.Put("HtmlText", strJS.ToString());

			return mapping.FindForward("success");
		}

		/// <summary>
		/// 保存模板
		/// </summary>
		/// <param name="tempxml"></param>
		/// <param name="parahtml"></param>
		/// <returns></returns>
		private BAP_QUERY_TEMPLATE SaveTemplate(string tempxml, string parahtml)
		{
			// Setting XmlResolver to null means external resources referenced by the document are
			// not resolved while it loads.
			XmlDocument myXml = new XmlDocument();
			myXml.XmlResolver = null;
			myXml.LoadXml(tempxml);
			// The root must be a template element with name, description, group, maintable and
			// mainfield children; if any is absent, SelectSingleNode returns null and reading
			// InnerText throws.
			XmlElement tempNode = (XmlElement)myXml.SelectSingleNode("/template");
			BAP_QUERY_TEMPLATE TempInfo = new BAP_QUERY_TEMPLATE();
			SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO myDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO();
			TempInfo.TemplateName = tempNode.SelectSingleNode("name").InnerText;
			TempInfo.Template_Desc = tempNode.SelectSingleNode("description").InnerText;
			string group = tempNode.SelectSingleNode("group").InnerText;
			string maintable = tempNode.SelectSingleNode("maintable").InnerText;
			string mainfield = tempNode.SelectSingleNode("mainfield").InnerText;

			// An empty group leaves GroupId unset, and MainTable and MainField are set only when
			// both are non-empty.
			if ((group ?? "") != "")
			{
				TempInfo.GroupId = group;
			}
			if (maintable != "" && mainfield != "")
			{
				TempInfo.MainTable = maintable;
				TempInfo.MainField = mainfield;
			}
			//修改
			if ((tempNode.GetAttribute("id") ?? "") != "")
			{
				// GetAttribute returns an empty string for a missing attribute, so this branch
				// runs only when the XML carries an id, and that id must parse as a GUID.
				System.Guid tempid = new System.Guid(tempNode.GetAttribute("id"));
				TempInfo.TemplateID = tempid;
				// The parameters element's id is made unique per template: the exact text "
				// id='parameters' ", spaces included, becomes " id='parameters_<guid>'
				// tempid='<guid>' ".
				TempInfo.ParamHtml = parahtml.Replace(" id='parameters' ", " id='parameters_" + TempInfo.TemplateID.ToString() + "' tempid='" + TempInfo.TemplateID.ToString() + "' ");
				//修改
				if ((myDAO.GetBAP_QUERY_TEMPLATE(tempid) != null))
				{
					// An id that is not yet in the database is inserted with that same id rather
					// than with a fresh one.
					TempInfo = myDAO.Update(TempInfo, TempInfo.TemplateID);
				}
				else //添加
				{
					TempInfo = myDAO.Save(TempInfo);
				}
			}
			else //添加
			{
				TempInfo.TemplateID = System.Guid.NewGuid();
				TempInfo.ParamHtml = parahtml.Replace(" id='parameters' ", " id='parameters_" + TempInfo.TemplateID.ToString() + "' tempid='" + TempInfo.TemplateID.ToString() + "' ");
				TempInfo = myDAO.Save(TempInfo);
			}

		 	
			return TempInfo;
		}

		/// <summary>
		/// 保存条件中的项目
		/// </summary>
		/// <param name="tempxml"></param>
		/// <param name="tempid"></param>
		/// <returns></returns>
		private bool SaveTempItems(string tempxml, System.Guid tempid)
		{
			try
			{
				XmlDocument myXml = new XmlDocument();
				myXml.XmlResolver = null;
				myXml.LoadXml(tempxml);
			    BAP_QUERY_TEMPLATEDESCDAO myTempDescDAO = new BAP_QUERY_TEMPLATEDESCDAO();
				// All condition rows for the template are deleted before re-inserting, so ItemID
				// numbering restarts at 1 on every save.
				myTempDescDAO.DeletebyTempId(tempid);
				// Only the first items element found anywhere in the document is read.
				if (myXml.GetElementsByTagName("items").Count > 0)
				{
					XmlNode items = myXml.GetElementsByTagName("items")[0];
					XmlElement myItems = (XmlElement)items;
					XmlNodeList myItem = myItems.GetElementsByTagName("item");
					for (int i = 0; i < myItem.Count; i++)
					{
						
						BAP_QUERY_TEMPLATEDESC myTempDesc = new BAP_QUERY_TEMPLATEDESC();
						XmlNode item = myItem[i];
						myTempDesc.TemplateID = tempid;
						// ItemID follows document order, so the third item element gets ItemID 3.
						myTempDesc.ItemID = i + 1;
						myTempDesc.QuerySubID = System.Guid.NewGuid();
						myTempDesc.DmGrp = item.SelectSingleNode("dmgrp").InnerText;
						myTempDesc.TblCod = item.SelectSingleNode("tblcod").InnerText;
						myTempDesc.FldCod = item.SelectSingleNode("fldcod").InnerText;
						myTempDesc.DataType =item.SelectSingleNode("datatype").InnerText;
						myTempDesc.FldCpt = item.SelectSingleNode("fldcpt").InnerText;
						XmlNode myFormula = item.SelectSingleNode("formula");
						// Two consecutive double quotes are stripped from the brackets and logic
						// values, so a value sent as "" is stored as an empty string.
						myTempDesc.Bracket_Left = myFormula.SelectSingleNode("bracket_left").InnerText.Replace("\"\"","");
						myTempDesc.Bracket_Right = myFormula.SelectSingleNode("bracket_right").InnerText.Replace("\"\"", "");
						myTempDesc.IsNot = myFormula.SelectSingleNode("not").InnerText;
						myTempDesc.And_Or = myFormula.SelectSingleNode("logic").InnerText.Replace("\"\"","");
						XmlNode Lfirst = myFormula.SelectSingleNode("formula_left");
						myTempDesc.LeftTerm_Name = Lfirst.SelectSingleNode("name").InnerText;
						myTempDesc.LeftTerm_Value = Lfirst.SelectSingleNode("value").InnerText;
						myTempDesc.LeftTerm_DataType = Lfirst.SelectSingleNode("datatype").InnerText;
						XmlNode tmpcompare = myFormula.SelectSingleNode("compare");
						myTempDesc.Operator_Id = tmpcompare.SelectSingleNode("compareid").InnerText;
						myTempDesc.Operator_Name = tmpcompare.SelectSingleNode("name").InnerText;
						myTempDesc.Operator_Value = tmpcompare.SelectSingleNode("value").InnerText;
						myTempDesc.Operator_Element = tmpcompare.SelectSingleNode("element").InnerText;
						// value1 and value2 are optional and their fields stay unset when absent;
						// every other child read here is required.
						XmlNode v1node = myFormula.SelectSingleNode("value1");
						if (v1node != null)
						{
							myTempDesc.Value1_Name = v1node.SelectSingleNode("name").InnerText;
							myTempDesc.Value1_Value = v1node.SelectSingleNode("value").InnerText;
							myTempDesc.Value1_DataType = v1node.SelectSingleNode("datatype").InnerText;
							myTempDesc.Value1_IsParameter = v1node.SelectSingleNode("isparameter").InnerText;
						}
						XmlNode v2node = myFormula.SelectSingleNode("value2");
						if (v2node != null)
						{
							myTempDesc.Value2_Name = v2node.SelectSingleNode("name").InnerText;
							myTempDesc.Value2_Value = v2node.SelectSingleNode("value").InnerText;
							myTempDesc.Value2_DataType = v2node.SelectSingleNode("datatype").InnerText;
							myTempDesc.Value2_IsParameter = v2node.SelectSingleNode("isparameter").InnerText;

						}
						myTempDescDAO.Save(myTempDesc);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure propagates to Execute, so this method never returns false.
				throw e;
				
			}
			return true;
		}

		/// <summary>
		/// 保存参数中的条件项,BAP_QUERY_PARAMETER
		/// </summary>
		/// <param name="paraxml"></param>
		/// <param name="tempid"></param>
		/// <returns></returns>
		private bool SaveParaItems(string paraxml, System.Guid tempid)
		{
			XmlDocument myXml = new XmlDocument();
			myXml.XmlResolver = null;
			myXml.LoadXml(paraxml);
			BAP_QUERY_PARAMETERDAO myParaDAO = new BAP_QUERY_PARAMETERDAO();
			// Existing parameter rows for the template are deleted first, and PIndex is then
			// assigned from 1 in document order.
			myParaDAO.DeletebyTempId(tempid);
			
			XmlNode query = myXml.SelectSingleNode("parameters/templateid");
			query.InnerText = tempid.ToString();
			XmlNode items = myXml.SelectSingleNode("parameters/items");
			if (items.SelectNodes("parameter").Count > 0)
			{
				for (int i = 0; i < items.SelectNodes("parameter").Count; i++)
				{
					BAP_QUERY_PARAMETER myPara = new BAP_QUERY_PARAMETER();
					//查询条件
					XmlElement mixinfo = (XmlElement)items.SelectNodes("parameter")[i];
					myPara.TemplateID = tempid;
					myPara.PIndex = i + 1;
					myPara.CName = mixinfo.SelectSingleNode("cname").InnerText;
					myPara.ParaName = mixinfo.SelectSingleNode("paraname").InnerText;
					myPara.ParaDesc = mixinfo.SelectSingleNode("paradesc").InnerText;
					XmlElement paratype = (XmlElement)(mixinfo.SelectSingleNode("paratype"));
					
					myPara.ParaType = paratype.SelectSingleNode("value").InnerText;

					paratype = (XmlElement)mixinfo.SelectSingleNode("dmgrp");
					// Concatenating the node with "" yields a non-empty string whenever the value
					// node exists, so CodeTableName is set only when dmgrp has a value child.
					if ((paratype.SelectSingleNode("value") + "")!="")
					{
						myPara.CodeTableName = paratype.SelectSingleNode("value").InnerText;
					}
					myPara.CodeType = mixinfo.SelectSingleNode("opttype").InnerText;
					// When a parameter carries a paraid, that GUID is reused, and any row still
					// stored under it is deleted before Save so the insert does not collide.
					if ((mixinfo.GetAttribute("paraid") ?? "") != "")
					{
						myPara.ParaID = new Guid(mixinfo.GetAttribute("paraid"));
						if ((myParaDAO.GetBAP_QUERY_PARAMETER(myPara.ParaID)) + "" != "")
						{
							myParaDAO.Delete(myPara.ParaID.ToString());
						}
					}
					myParaDAO.Save(myPara);
				}
			}
			return true;
		}

		/// <summary>
		/// 保存xmltext到数据库中,BAP_QUERY_TEMPLATE_XML
		/// </summary>
		/// <param name="TemplateId"></param>
		/// <param name="FieldXml"></param>
		/// <param name="ParaXml"></param>
		/// <returns></returns>
		private bool SaveTemplateXml(System.Guid TemplateId, string FieldXml, string ParaXml)
		{

			// Any exception in parsing or in the database calls is caught and reported as false.
			try
			{
				//標記id
				XmlDocument xml = new XmlDocument();
				xml.XmlResolver = null;
				xml.LoadXml(FieldXml);
				XmlElement temp = (XmlElement)xml.SelectSingleNode("/template");
				// The root is stamped with the template's ID, so a later save of the same XML
				// takes the update path in SaveTemplate.
				temp.SetAttribute("id", TemplateId.ToString());
				FieldXml = xml.InnerXml;
				
				BAP_QUERY_TEMPLATE_XMLDAO myXmlDAO = new BAP_QUERY_TEMPLATE_XMLDAO();

				// The row is deleted, inserted with only its ID, and then filled by two separate
				// updates, each with its single quotes doubled.
				myXmlDAO.Delete(TemplateId.ToString());
				DataSource.ExecuteNonQuery("insert into BAP_QUERY_TEMPLATE_XML(templateid) values('" + TemplateId.ToString() + "')");
				DataSource.ExecuteNonQuery("update BAP_QUERY_TEMPLATE_XML set fieldxml='" + FieldXml.Replace("'", "''") + "' where templateid ='" + TemplateId.ToString() + "'");
				DataSource.ExecuteNonQuery("update BAP_QUERY_TEMPLATE_XML set ParaXml='" + ParaXml.Replace("'", "''") + "' where templateid ='" + TemplateId.ToString() + "'");
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}
		
		//获得模板的SQL语句
		//返回集合
		private SQLClause GetSQL(string TempId)
		{
			// The select and from parts come from the stored template record, so the template must
			// already be saved under TempId.
			SQLClause mySqlClause = new SQLClause();
			SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO myDAO = new SolraDex.Query.Data.BAP_QUERY_TEMPLATEDAO();
			SolraDex.Query.Data.BAP_QUERY_TEMPLATE templateInfo = myDAO.GetBAP_QUERY_TEMPLATE(TempId);
			//字段条件
			mySqlClause.SelectClause = templateInfo.MainField;
			mySqlClause.FromClause = templateInfo.MainTable;
			string joinClause = "";
			string whereClause = "";
			
			IList myList = new BAP_QUERY_TEMPLATEDESCDAO().GetByTemplateID(TempId.ToString());
			
			int myCount = myList.Count;
			//去掉重复的表
			string splitClause = "";
			System.Collections.IList tableList = new System.Collections.ArrayList();
			
			for (int j = 0; j < myCount; j++)
			{
				BAP_QUERY_TEMPLATEDESC myDesc = myList[j] as BAP_QUERY_TEMPLATEDESC;
				
				// Table codes are deduplicated case-insensitively through a "|code|" marker
				// string; for example A01, a01 and B02 produce the table list a01, b02.
				if (splitClause.IndexOf("|"+myDesc.TblCod.ToLower()+"|") < 0)
				{
					splitClause = splitClause + "|" + myDesc.TblCod.ToLower() + "|";
					tableList.Add(myDesc.TblCod.ToLower());
				}
				
				// The where clause is the concatenation of each condition's fragment, in the order
				// the DAO returns them.
				whereClause += myDesc.GetValueWithSplitStr();
			}
			if (tableList.Count>0)
			{
				//获得join字符串
				joinClause = SQLClause.GetJoinString(templateInfo.MainTable, tableList, true);
			}
			mySqlClause.JoinClause = joinClause;
			mySqlClause.WhereClause = whereClause;
			return mySqlClause;
			
		}

		
	}
}
