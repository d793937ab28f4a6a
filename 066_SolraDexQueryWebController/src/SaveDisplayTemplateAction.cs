/*
 * Saves the column layout of the query display template whose id is in the session, and rebuilds
 * the SQL text stored on that template. The posted "para" string holds rows separated by '@', and
 * the piece before the first '@' is skipped. Each row's fields are separated by '*'. Stored
 * columns missing from the post are deleted first. A first pass over the rows then sets
 * cross-group and A02 flags, and a second pass checks each field, adds its select expression and
 * joins, and updates or inserts its column record. Finally the FROM clause, the fixed
 * A02/BJ76/G099 joins and the ORDER BY are added, and the three SQL texts are written back to the
 * template row.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;
using SolraDex.Commons.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 保存模板action
    /// </summary>
    internal class SaveDisplayTemplateAction : Action
    {
        /// <summary>
        /// Builds three strings: the select list with its FROM clause, the extra joins, and the
        /// order by. It also rewrites the template's column records, then puts a status text into
        /// the form context and returns the "success" forward.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
                                              ActionMapping mapping)
        {
            BAP_QUERY_DISPLAY_COLUMNS displayColumn = new BAP_QUERY_DISPLAY_COLUMNS();
            BAP_QUERY_DISPLAY_COLUMNS tempColumn = new BAP_QUERY_DISPLAY_COLUMNS();
            BAP_QUERY_DISPLAY_TEMPLATE tempDisplay = new BAP_QUERY_DISPLAY_TEMPLATE();
            BAP_QUERY_DISPLAY_COLUMNSDAO columnDAO = new BAP_QUERY_DISPLAY_COLUMNSDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO templateDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            s_FieldsDefine field = new s_FieldsDefine();
            s_FieldsDefineDao fieldDao = new s_FieldsDefineDao();

            StringBuilder sqlSelect = new StringBuilder();
            StringBuilder sqlJoin = new StringBuilder();
            StringBuilder sqlOrderBy = new StringBuilder();


            string fldCpt = "";

            string dmGrp = "";
            string fldTyp = "";
            string groupId = "";

            Guid columnId;
            Guid displayTemplateId;
            StringBuilder sbReturn = new StringBuilder();

            // A missing "para" becomes empty, and Split then yields one element that both loops
            // skip. In that case every stored column is deleted, and the template keeps only the
            // key column and the fixed joins.
            string colIdAndConStr = request.Form["para"] ?? "";

            // A null session value turns into "", so the Guid constructor throws a FormatException
            // here, outside the try block.
            displayTemplateId = new Guid(HttpContext.Current.Session["displayTemplateId"] + "");

            tempDisplay = templateDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(displayTemplateId);

            // Only "A" and "B" are handled by the switches below; they pick A01 or B01 as the main
            // table.
            groupId = tempDisplay.GroupId.ToString();

            string tblCod = ""; //表名
            string colCod = ""; //字段名
            string isFilter = ""; //是否作为条件查询
            string colVal = ""; //源列
            string link_event = ""; //链接事件

            string[] trs = colIdAndConStr.Split('@');
            string tr = "";
            // AIsForceCheck is set when an "A" template selects a B-prefixed table. BIsForceCheck
            // is set when a "B" template selects an A-prefixed table. IsForceNoCheckA02 is set
            // whenever A02 itself is selected.
            bool AIsForceCheck = false;
            bool BIsForceCheck = false;
            bool IsForceNoCheckA02 = false;

            // Holds the tables already joined, so a table with several selected fields is joined
            // only once.
            Hashtable tableNameSource = new Hashtable();
            s_TableLinkInf tableLinkInf = new s_TableLinkInf();
            s_TableLinkInf tableLinkInf2 = new s_TableLinkInf();
            s_TableLinkInfDAO tableLinkInfDAO = new s_TableLinkInfDAO();
            IList tableLinkList = new ArrayList();


            try
            {
                //删除数据库中已经不存在的行

                deleteNoExitColumns(trs, displayTemplateId);
                #region 对选择字段进行分析判断对信息集间关系进行处理

                // The flags must reflect the whole list before any join text is written. For
                // example, A02 posted in row 1 and a B table in row 3 still makes row 1 take the
                // forced form.
                for (int counter = 1; counter < trs.Length; counter++)
                {
                    tr = trs[counter].ToString();
                    string[] columns = tr.Split('*');
                    tblCod = columns[2].ToString();

                    if (tblCod == "A02")
                        IsForceNoCheckA02 = true;

                    // Substring(0,1) throws on an empty table code, which aborts the save.
                    if(groupId=="A" && tblCod.Substring(0,1)=="B")
                        AIsForceCheck =true;

                    if(groupId=="B" && tblCod.Substring(0,1)=="A")
                    BIsForceCheck =true;

                }
                // The key column always comes first, and KeyCount is later set to 1. Any groupId
                // other than "A" starts from B01.B00.
                if (groupId == "A")
                    sqlSelect.Append("Select A01.A00 ");
                else
                    sqlSelect.Append("Select B01.B00");
                #endregion

                for (int counter = 1; counter < trs.Length; counter++)
                {
                    tr = trs[counter].ToString();
                    string[] columns = tr.Split('*');
                    // Row layout: index 1 is the column id, 2 the table code, 3 the field code, 4
                    // the source function, 5 the filter flag and 6 the link event. Index 0 is not
                    // read. An empty id throws here, unlike in deleteNoExitColumns.
                    columnId = new Guid(columns[1].ToString());
                    tblCod = columns[2].ToString();
                    colCod = columns[3].ToString();
                    colVal = columns[4].ToString();
                    isFilter = columns[5].ToString();
                    link_event = columns[6].ToString();
                    // Each field must exist in s_FieldsDefine; an unknown one throws, and the
                    // catch below rethrows it.
                    field = fieldDao.Gets_FieldsDefine(tblCod, colCod);
                    if (field == null)
                    {
                        throw new ArgumentException("未定义的字段：" + tblCod + "." + colCod);
                    }
                    // A non-empty source column must match a FntName row in s_Qry_Function; the
                    // name is passed as a parameter.
                    if (colVal != "" && DataSource.ExecuteQuery("select FntName from s_Qry_Function where FntName = @fntname", System.Data.CommandType.Text, new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@fntname", colVal) }).Rows.Count == 0)
                    {
                        throw new ArgumentException("未定义的源列：" + colVal);
                    }
                    if (field != null)
                    {
                        fldCpt = field.FldCpt ?? "";
                        dmGrp = field.DmGrp ?? "";
                        fldTyp = field.FldTyp ?? "";
                    }

                    // The key column is already in the list, so every field is prefixed with a
                    // comma.
                    sqlSelect.Append(",");
                    // Example: a source "F" gives "F as Cap". Otherwise, table T1, field C1 with
                    // code group D1 gives "T1_C1_D1.dmcpt as Cap", and with no group it gives
                    // "T1.C1 as Cap". Cap is the field caption FldCpt.
                    if (colVal != "")
                        sqlSelect.Append(colVal + " as " + fldCpt);
                    else
                    {
                        if (dmGrp != "")
                        
                            sqlSelect.Append(tblCod + "_" + colCod + "_" + dmGrp + ".dmcpt as " + fldCpt);
                        
                        else
                            sqlSelect.Append(tblCod + "." + colCod + " as " + fldCpt);
                    }
                   
                    //判断信息集与主信息集间的相互关系
                    switch (groupId)
                    {
                        case "A":
                            // A01 and B01 are never joined here because the FROM clause supplies
                            // them.
                            if ((tblCod != "A01") && (tblCod != "B01"))
                            {
                                if (!tableNameSource.ContainsKey(tblCod))
                                {
                                    tableNameSource.Add(tblCod, tblCod);

                                    // This holds only when the session has no tableLinkObjs entry,
                                    // since a null cast to string still differs from "". The
                                    // default link is then fetched from A01 or B01 by the table's
                                    // first letter.
                                    if((HttpContext.Current.Session["tableLinkObjs"]==null) &&((string)HttpContext.Current.Session["tableLinkObjs"]!=""))
                                    {
                                        if (tblCod.Substring(0,1) == "A")
                                        {
                                            tableLinkInf = tableLinkInfDAO.GetBySrc_Des_Default("A01", tblCod);
                                
                                        }
                                        else
                                        {
                                            tableLinkInf = tableLinkInfDAO.GetBySrc_Des_Default("B01", tblCod);
                                        }
                                        // When the A02 join is forced, the FROM clause already
                                        // contains A02, so only the DesAggr=YesSgl condition is
                                        // appended instead of another join.
                                        if (tblCod == "A02" && AIsForceCheck)
                                        {
                                            sqlJoin.Append(" AND " + tblCod + "." + tableLinkInf.DesAggr + "='" + tableLinkInf.YesSgl + "'");
                                        }
                                        else
                                        {
                                            sqlJoin.Append(" Left Join " + tblCod + " ON " + tableLinkInf.CmpExpr + " AND " + tableLinkInf.DesAggr + "='" + tableLinkInf.YesSgl + "'");
                                        }
                                    }
                                    else
                                    {
                                        // Only links whose source is A01 and whose destination is
                                        // this table are used. Each match appends a join, and no
                                        // match appends nothing, so a B-prefixed table is joined
                                        // only if the list holds an A01 link to it.
                                        tableLinkList =(IList) HttpContext.Current.Session["tableLinkObjs"];
                                        for(int i=0;i<tableLinkList.Count;i++)
                                        {
                                            tableLinkInf2 =(s_TableLinkInf) tableLinkList[i];
                                            if((tableLinkInf2.SrcTbl == "A01") && (tableLinkInf2.DesTbl == tblCod))
                                            {
                                                if (tableLinkInf2.DesTbl == "A02" && AIsForceCheck)
                                                {
                                                    sqlJoin.Append(" AND " + tableLinkInf2.DesTbl + "." + tableLinkInf2.DesAggr + "='" + tableLinkInf2.YesSgl + "'");
                                                }
                                                else
                                                {
                                                    sqlJoin.Append(" Left Join " + tableLinkInf2.DesTbl + " ON " + tableLinkInf2.CmpExpr + " AND " + tableLinkInf2.DesAggr + "='" + tableLinkInf2.YesSgl + "'");
                                                }
                                            }
                                        }
                                       
                                    }
                                
                                }
                            }
                            break;
                        // Mirrors case "A" with the roles of A01 and B01 swapped and BIsForceCheck
                        // as the forcing flag.
                        case "B":
                            if ((tblCod != "B01") && (tblCod != "A01"))
                            {
                                if (!tableNameSource.ContainsKey(tblCod))
                                {
                                    tableNameSource.Add(tblCod, tblCod);
                            
                                    if((HttpContext.Current.Session["tableLinkObjs"]==null) &&((string)HttpContext.Current.Session["tableLinkObjs"]!=""))
                                    {
                                        if (tblCod.Substring(0,1) == "B")
                                        {
                                            tableLinkInf = tableLinkInfDAO.GetBySrc_Des_Default("B01", tblCod);
                                
                                        }
                                        else
                                        {
                                            tableLinkInf = tableLinkInfDAO.GetBySrc_Des_Default("A01", tblCod);
                                        }
                                        if (tblCod == "A02" && BIsForceCheck)
                                        {
                                            sqlJoin.Append(" AND " + tblCod + "." + tableLinkInf.DesAggr + "='" + tableLinkInf.YesSgl + "'");
                                        }
                                        else
                                        {
                                            sqlJoin.Append(" Left Join " + tblCod + " ON " + tableLinkInf.CmpExpr + " AND " + tableLinkInf.DesAggr + "='" + tableLinkInf.YesSgl + "'");
                                        }
                                    }
                                    else
                                    {
                                        // Only links whose source is B01 are matched here.
                                        tableLinkList =(IList) HttpContext.Current.Session["tableLinkObjs"];
                                        for(int i=0;i<tableLinkList.Count;i++)
                                        {
                                            tableLinkInf2 =(s_TableLinkInf) tableLinkList[i];
                                            if((tableLinkInf2.SrcTbl == "B01") && (tableLinkInf2.DesTbl == tblCod))
                                            {
                                                if (tableLinkInf2.DesTbl == "A02" && BIsForceCheck)
                                                {
                                                    sqlJoin.Append(" AND " + tableLinkInf2.DesTbl + "." + tableLinkInf2.DesAggr + "='" + tableLinkInf2.YesSgl + "'");
                                                }
                                                else
                                                {
                                                    sqlJoin.Append(" Left Join " + tableLinkInf2.DesTbl + " ON " + tableLinkInf2.CmpExpr + " AND " + tableLinkInf2.DesAggr + "='" + tableLinkInf2.YesSgl + "'");
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            break;
                    }
                    // This join goes with the dmcpt expression above, so it is added only when
                    // there is no source column. Example: " Left Join D1 T1_C1_D1 ON
                    // T1.C1=T1_C1_D1.dmCod". The alias includes table, field and group, so two
                    // fields using the same code table each get their own join.
                    if ((colVal == "")
                        &&
                        (dmGrp != ""))
                    {
                        sqlJoin.Append(" Left Join " + dmGrp + " " + tblCod + "_" + colCod + "_" + dmGrp + " ON " + tblCod + "." + colCod + "=" + tblCod + "_" + colCod + "_" + dmGrp + ".dmCod");
                    }
                    // An existing record is updated in place; otherwise a new one is inserted
                    // under the posted id.
                    displayColumn = columnDAO.GetBAP_QUERY_DISPLAY_COLUMNS(columnId);

                    if (displayColumn != null)
                    {
                        displayColumn.ColumnId = columnId;
                        displayColumn.DisplayTemplateId = displayTemplateId;
                        displayColumn.TblCod = tblCod;
                        displayColumn.FldCod = colCod;

                        //中文含义
                        displayColumn.ColumnName = fldCpt;

                        displayColumn.DataType = fldTyp;

                        displayColumn.DmGrp = dmGrp;

                        displayColumn.ColumnSource = colVal;
                        // PIndex is the 1-based position in the posted order, because element 0 is
                        // skipped.
                        displayColumn.PIndex = counter;
                        displayColumn.Link_Event = link_event;
                        displayColumn.IsVisible = true;

                        // Only the exact text "true" marks the column as a filter.
                        if (isFilter == "true")
                        {
                            displayColumn.IsFilter = true;
                        }
                        else
                        {
                            displayColumn.IsFilter = false;
                        }
                        columnDAO.Update(displayColumn, columnId);
                    }
                    else
                    {
                        // The same tempColumn instance is refilled for every new row before Save.
                        tempColumn.ColumnId = columnId;
                        tempColumn.DisplayTemplateId = displayTemplateId;
                        tempColumn.TblCod = tblCod;
                        tempColumn.FldCod = colCod;
                        tempColumn.ColumnName = fldCpt;
                        tempColumn.DataType = fldTyp;
                        tempColumn.DmGrp = dmGrp;
                        tempColumn.ColumnSource = colVal;
                        tempColumn.PIndex = counter;
                        tempColumn.Link_Event = link_event;
                        tempColumn.IsVisible = true;
                        if (isFilter == "true")
                        {
                            tempColumn.IsFilter = true;
                        }
                        else
                        {
                            tempColumn.IsFilter = false;
                        }
                        columnDAO.Save(tempColumn);
                    }
                }


                #region 对INNER JOIN 中A02后的关系进行处理
                // The FROM clause is appended after all the columns. When a cross-group table was
                // selected, A02 (with A0229='1') and the other main table are joined through A02,
                // so those columns can resolve.
                switch (groupId)
                {
                    case "A":
                        if (AIsForceCheck)
                        {
                            sqlSelect.Append(" From A01 Left Join A02 ON A01.A00=A02.A00 AND A02.A0229='1' Left Join B01 ON B01.B00=A02.A0201B");
                        }
                        else
                        {
                            sqlSelect.Append(" From A01 ");
                        }
                        break;
                    case "B":
                        if (BIsForceCheck)
                        {
                            sqlSelect.Append(" From B01 Left Join A02 ON B01.B00=A02.A0201B Left Join A01 ON A01.A00=A02.A00 ");
                        }
                        else
                        {
                            sqlSelect.Append(" From B01");
                        }
                        break;
                }
                // Every "A" and "B" branch joins BJ76 and G099, because the ORDER BY below sorts
                // on their dmorder. A02 is joined here only when it was neither selected nor added
                // by the forced FROM clause.
                switch (groupId)
                {
                    case "A":
                        // A02 was among the selected tables and handled in the per-table loop, so
                        // only the code-table joins are added.
                        if ((IsForceNoCheckA02))
                        {
                            sqlJoin.Append(" Left Join BJ76 ON A02.T0100= BJ76.dmcod Left Join G099 ON A02.A0201B = G099.dmcod ");
                            // Each branch ends with its own break, so the switch does not fall
                            // through.
                            break;
                        }
                        else
                        {
                            if (AIsForceCheck)
                            {
                                sqlJoin.Append(" Left Join BJ76 ON A02.T0100= BJ76.dmcod Left Join G099 ON A02.A0201B = G099.dmcod ");
                            }
                            else
                            {
                                // Same A02 join condition that the forced FROM clause uses,
                                // followed by the code-table joins.
                                sqlJoin.Append(" Left Join A02 ON A01.A00=A02.A00 AND A02.A0229='1' Left Join BJ76 ON A02.T0100= BJ76.dmcod Left Join G099 ON A02.A0201B = G099.dmcod ");
                            }
                            break;
                        }
                    case "B":
                        if (IsForceNoCheckA02)
                        {
                            sqlJoin.Append(" Left Join BJ76 ON A02.T0100= BJ76.dmcod Left Join G099 ON A02.A0201B = G099.dmcod ");
                            break;
                        }
                        else
                        {
                            if (BIsForceCheck)
                            {
                                sqlJoin.Append(" Left Join BJ76 ON A02.T0100= BJ76.dmcod Left Join G099 ON A02.A0201B = G099.dmcod ");
                            }
                            else
                            {
                                // For "B" templates A02 is reached from B01 through A0201B instead
                                // of through A00.
                                sqlJoin.Append(" Left Join A02 ON B01.B00=A02.A0201B Left Join BJ76 ON A02.T0100= BJ76.dmcod Left Join G099 ON A02.A0201B = G099.dmcod ");
                            }
                            break;
                        }
                }

                // The same ORDER BY is stored whatever the group.
                sqlOrderBy.Append(" Order By BJ76.dmorder ,G099.dmorder ,A02.A0225 ");

                #endregion

                // The three texts are stored separately on the template, along with a key count of
                // 1.
                tempDisplay.SqlSelect = sqlSelect.ToString();
                tempDisplay.SqlJoin = sqlJoin.ToString();
                tempDisplay.SqlOrderBy = sqlOrderBy.ToString();
                tempDisplay.KeyCount = 1;
                templateDAO.Update(tempDisplay, displayTemplateId);
                sbReturn.Append("保存成功！");
            }
            catch (Exception e)
            {
                // The exception is rethrown, so this text never reaches the context and the
                // forward below is not returned.
                sbReturn.Append("保存失败！");
                throw e;
            }
            // The status text is handed to the view under "HtmlText".
            form.Ctx.Put("HtmlText", sbReturn.ToString());
            return mapping.FindForward("success");
        }

       
        /// <summary>
        /// 删除数据库中已经不存在的行
        /// </summary>
        /// <param name="allTR"></param>
        /// <param name="displayTemplateId"></param>
        private void deleteNoExitColumns(string[] allTR, Guid displayTemplateId)
        {
            BAP_QUERY_DISPLAY_COLUMNS dColumn = new BAP_QUERY_DISPLAY_COLUMNS();
            BAP_QUERY_DISPLAY_COLUMNSDAO dColumnDAO = new BAP_QUERY_DISPLAY_COLUMNSDAO();

            Guid columnId;

            string tr = "";

            // A null list deletes nothing.
            IList displayColumnList = dColumnDAO.GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(displayTemplateId.ToString());

            if (displayColumnList != null)
            {
                for (int ilist = 0; ilist < displayColumnList.Count; ilist++)
                {
                    dColumn = (BAP_QUERY_DISPLAY_COLUMNS)displayColumnList[ilist];
                    bool found = false;
                    // Each stored column is compared with every posted row from index 1 on, and a
                    // column that matches none is deleted by its id.
                    for (int counter = 1; counter < allTR.Length; counter++)
                    {
                        tr = allTR[counter].ToString();

                        string[] cols = tr.Split('*');
                        // An empty posted id maps to Guid.Empty, which only keeps a stored column
                        // whose id is also empty.
                        if (cols[1].ToString() == "")
                            columnId = new Guid();
                        else
                            columnId = new Guid(cols[1].ToString());

                        if (columnId == dColumn.ColumnId)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        dColumnDAO.Delete(dColumn.ColumnId.ToString());
                    }
                }
            }

        }
    }
}
