/*
 * Builds the context for the import navigation page from a package folder under
 * ZipFolder\DataImport. After checking that foldername stays inside that folder, it reads the
 * package's A01Info, B01Info and D01Info agent files and ConfigFile.xml for the source system id
 * and the PersonSingle flag. It keeps only the listed table codes that the database configures for
 * the session's SYSTEM_ID, as one comma list each for groups A and C, B and D. It then reads
 * B01_Agent.xml and D01_Agent.xml to list top-level units and organisations with
 * New_id>Local_target rules. Results go into form.Ctx, and every path forwards to success.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System.Web;
using SolraDex.DataMove.Data;
using System.IO;
using System.Collections.Generic;
using System.Collections;


namespace SolraDex.DataMove.Web
{
    class ImportDataZjzNavigationAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// File name joined to the package folder path when the top-level B01 list is built; the
        /// file need not exist.
        /// </summary>
        private string path_B01_Agent = "B01_Agent.xml";
        /// <summary>
        /// Read when the instance is created, so a session holding NODE_ID must exist at
        /// construction; otherwise ToString on null throws before Execute runs.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string Zb02_toLocalOrgan = WebCommon.GetContextValue(form, request, "toLocalOrgan");
            string organ_value = WebCommon.GetContextValue(form, request, "toLocalOrgan_value");//导入单位
            string moveInDate = WebCommon.GetContextValue(form, request, "MoveInDate");//导入时间
            string path = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            string D01_path = "D01_Agent.xml";
            DataSet A01InfoDs = new DataSet();
            DataTable A01InfoDtCheckSubTable = new DataTable();

            DataSet B01InfoDs = new DataSet();
            DataTable B01InfoDtCheckSubTable = new DataTable();

            DataSet D01InfoDs = new DataSet();
            DataTable D01InfoDtCheckSubTable = new DataTable();
            DataSet configDs = new DataSet();
            // Every path that gets past the folder checks overwrites systemId, with either the
            // config value or NotOutSystemData. personSingle keeps 0 unless the config table has a
            // PersonSingle column.
            string systemId = "2000";
            string personSingle = "0";
            // A null or empty foldername returns before anything is put in the context, so the
            // view then gets none of the keys set below.
            if (foldername != null && foldername != "")
            {
                // Rejects names that resolve outside the import folder, such as ..\other, with the
                // same early forward and no context values.
                if (!IsInsideFolder(path, foldername))
                {
                    return mapping.FindForward("success");
                }
                path = path + foldername + "\\";
                try
                {
                    // The three agent files are read in order inside one try. If B01Info fails,
                    // A01InfoDs keeps what it already read, B01 and D01 stay empty, and systemId
                    // becomes NotOutSystemData. Empty data sets simply make the table-code lists
                    // below empty.
                    A01InfoDs.ReadXml(path + "A01Info_Agent.xml", XmlReadMode.Auto);
                    B01InfoDs.ReadXml(path + "B01Info_Agent.xml", XmlReadMode.Auto);
                    D01InfoDs.ReadXml(path + "D01Info_Agent.xml", XmlReadMode.Auto);
                    try
                    {
                        // A missing or unreadable ConfigFile.xml, or one that loads no table so
                        // that Tables[0] throws, is caught here and gives NotOutSystemData without
                        // touching the data already read.
                        configDs.ReadXml(path + "ConfigFile.xml", XmlReadMode.Auto);
                        if (configDs.Tables[0].Rows.Count > 0)
                        {
                            systemId = configDs.Tables[0].Rows[0]["SystemID"].ToString();
                            // PersonSingle is read only when the column exists. Concatenating with
                            // an empty string turns a DBNull cell into an empty string instead of
                            // throwing.
                            if (configDs.Tables[0].Columns.IndexOf("PersonSingle") != -1) personSingle = "" + configDs.Tables[0].Rows[0]["PersonSingle"];
                        }//判断导出文件是否存在该字段
                        else
                        {
                            systemId = "NotOutSystemData";
                        }
                    }
                    catch
                    {
                        systemId = "NotOutSystemData";
                    }
                    
                }
                catch
                {
                    systemId = "NotOutSystemData";
                }
            }
            else
            {
                return mapping.FindForward("success");
            }
            form.Ctx.Put("InputDataSystem", systemId);
            form.Ctx.Put("PersonSingle", personSingle);

            #region  对需要判断有无人数的表进行选择(副表)
            // Table codes of groups A and C with iscandel = 0 and at least one field linked to the
            // session's SYSTEM_ID; ordering by grpcod puts A codes before C codes. The B and D
            // queries below differ only in the group filter.
            string sqlte = "select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = 'A' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + @"'))  order by grpcod";//人员配置表
            A01InfoDtCheckSubTable = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqlte);//人员配置表

            string sqltecb = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'B' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + @"'))  order by grpcod";//单位配置表 
            B01InfoDtCheckSubTable = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqltecb);

            string sqltec = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'D' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + @"'))  order by grpcod";//组织机构表
            D01InfoDtCheckSubTable = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqltec);
            #endregion

            #region 人员子表选择
            string strTblCod = "";
            // Collects each package TblCod that also appears in the configured list; k counts
            // matches so only the first goes in without a leading comma. Example: package rows
            // A01, A05, X9 and configured A05, A01 give A01,A05, in package order. A code listed
            // twice in either table is added twice. The package table must have a TblCod column,
            // and this loop is outside any try.
            if (A01InfoDs.Tables.Count > 0 && A01InfoDs.Tables[0].Rows.Count > 0 && A01InfoDtCheckSubTable.Rows.Count > 0)
            {
                int k = 0;
                for (int i = 0; i < A01InfoDs.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < A01InfoDtCheckSubTable.Rows.Count; j++)
                    {
                        string a = A01InfoDs.Tables[0].Rows[i]["TblCod"].ToString();
                        string b = A01InfoDtCheckSubTable.Rows[j]["TblCod"].ToString();
                        if (a == b)
                        {
                            k++;
                            if (k == 1)
                            {
                                strTblCod += a;
                            }
                            else
                            {
                                strTblCod += "," + a;
                            }
                        }
                    }
                }

            }
            #endregion

            #region 单位配置表选择
            string strTblCodb = "";
            // Same intersection for group B, giving strTblCodb.
            if (B01InfoDs.Tables.Count > 0 && B01InfoDs.Tables[0].Rows.Count > 0 && B01InfoDtCheckSubTable.Rows.Count > 0)
            {
                int k = 0;
                for (int i = 0; i < B01InfoDs.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < B01InfoDtCheckSubTable.Rows.Count; j++)
                    {
                        string a = B01InfoDs.Tables[0].Rows[i]["TblCod"].ToString();
                        string b = B01InfoDtCheckSubTable.Rows[j]["TblCod"].ToString();
                        if (a == b)
                        {
                            k++;
                            if (k == 1)
                            {
                                strTblCodb += a;
                            }
                            else
                            {
                                strTblCodb += "," + a;
                            }
                        }
                    }
                }

            }
            #endregion

            #region 组织机构表选择
            string strTblCodd = "";
            // Same intersection for group D, giving strTblCodd.
            if (D01InfoDs.Tables.Count > 0 && D01InfoDs.Tables[0].Rows.Count > 0 && D01InfoDtCheckSubTable.Rows.Count > 0)
            {
                int k = 0;
                for (int i = 0; i < D01InfoDs.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < D01InfoDtCheckSubTable.Rows.Count; j++)
                    {
                        string a = D01InfoDs.Tables[0].Rows[i]["TblCod"].ToString();
                        string b = D01InfoDtCheckSubTable.Rows[j]["TblCod"].ToString();
                        if (a == b)
                        {
                            k++;
                            if (k == 1)
                            {
                                strTblCodd += a;
                            }
                            else
                            {
                                strTblCodd += "," + a;
                            }
                        }
                    }
                }

            }
            // Rotates the D list so D01 comes first. For D05,D01,D02 the index is 3, so the result
            // is D01,D02 plus D05, that is D01,D02,D05. The search needs commas on both sides, so
            // a D01 that is already first, or last with no trailing comma, is left as it is.
            int indexD01 = strTblCodd.IndexOf(",D01,");
            if (indexD01 > 0)
            {
                strTblCodd = strTblCodd.Substring(indexD01 + 1) + "," + strTblCodd.Substring(0, indexD01);
            }
            #endregion

            ArrayList node_id = new ArrayList();
            ArrayList node_idNoReference = new ArrayList();
            //读取导入B01数据文件生成二级组织ID数组
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            string DWNode = "";
            string B01_ids = "";
            string B01_ids_Rule = "";
            if (foldername != null && foldername != "")
            {
                // Without B01_Agent.xml, dt stays an empty table and Select throws on the unknown
                // dmparentcod column. The catch swallows that and both B01 strings stay empty.
                if (File.Exists(path + path_B01_Agent))
                {
                    ds.ReadXml(path + path_B01_Agent, XmlReadMode.Auto);
                }
            }
            try
            {
                dt = new DataTable();
                if (ds != null && ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
                // Picks rows whose dmparentcod is the empty Guid, ordered by inpfrq. Convert turns
                // the text into a Guid so the comparison matches a Guid-typed column.
                DataRow[] datarow = dt.Select("dmparentcod in (Convert('" + System.Guid.Empty.ToString() + "', 'System.Guid'))", "inpfrq");
                if (datarow.Length > 0)
                {
                    foreach (DataRow row in datarow)
                    {
                        // Each unit id is listed once, as New_ plus the id and a trailing comma.
                        if (!(B01_ids.Contains(string.Format("New_{0}", row["单位ID"]))))
                        {
                            B01_ids += string.Format("New_{0},", row["单位ID"]);
                        }
                        //当前层级的top NodeGuid
                        string flag = GetUnitTopNodeGuid(row["单位ID"].ToString());
                        //为FALSE 为 全局角色
                        if (flag.ToUpper() == "FALSE" || flag.ToUpper().IndexOf("NOTNODE") != -1)
                        {

                            //如果当前层级的组织机构是应用级本地
                            if (!(B01_ids_Rule.Contains(string.Format("New_{0}>Local_{1}", row["单位ID"], System.Guid.Empty))))
                            {
                                // A mapping to the empty local Guid is added only when
                                // GetUnitTopNodeGuid returns false (unit not in the local
                                // hierarchy) or a NOTNODE| value (unit bound to a node that is
                                // neither this one nor related to it by dbo.IsParentChildNode).
                                // Units placed under this node get an id but no rule.
                                B01_ids_Rule += string.Format("New_{0}>Local_{1},", row["单位ID"], System.Guid.Empty);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the loop; ids and rules added before it are kept and passed on
                // as they are.
                string strOutMsg = ex.Message;
            }
            form.Ctx.Put("B01_ids", CommonsMethod.GetLastSignDelete(B01_ids, ","));
            form.Ctx.Put("B01_ids_Rule", CommonsMethod.GetLastSignDelete(B01_ids_Rule, ","));
            form.Ctx.Put("DWNode", DWNode);

            ArrayList d01_node_id = new ArrayList();
            //导入D01时判断哪些数据能导入哪些不能导入
            string D01_ids = "";
            string D01_ids_Rule = "";
            // D01InfoDs is reused for D01_Agent.xml, so the D01Info data read earlier is dropped
            // here; strTblCodd was already built from it.
            D01InfoDs = new DataSet();
            dt = new DataTable();
            if (foldername != null && foldername != "")
            {
                string path_D01 = path + D01_path;
                if (File.Exists(path_D01))
                {
                    D01InfoDs.ReadXml(path_D01, XmlReadMode.Auto);
                    // D01_Agent.xml must load at least one table, since this line is outside the
                    // try below.
                    dt = D01InfoDs.Tables[0];
                }
            }
            try
            {
                // Unlike the B01 case, the empty Guid is compared as text. Every top-level
                // organisation gets a rule mapping it to organ_value, the target organ from the
                // request; a null organ_value leaves the rule ending in Local_. A missing file
                // leaves dt without columns, so Select throws and the empty catch leaves both
                // strings empty.
                DataRow[] datarow = dt.Select(@"dmparentcod='" + System.Guid.Empty.ToString() + @"'", "inpfrq");
                if (datarow.Length > 0)
                {
                    foreach (DataRow row in datarow)
                    {
                        if (!(D01_ids.Contains(string.Format("New_{0}", row["D00"]))))
                        {
                            D01_ids += string.Format("New_{0},", row["D00"]);
                        }
                        if (!(D01_ids_Rule.Contains(string.Format("New_{0}>Local_{1}", row["D00"], organ_value))))
                        {
                            D01_ids_Rule += string.Format("New_{0}>Local_{1},", row["D00"], organ_value);
                        }

                    }
                }
            }
            catch
            { }

            form.Ctx.Put("D01_ids", CommonsMethod.GetLastSignDelete(D01_ids, ","));
            form.Ctx.Put("D01_ids_Rule", CommonsMethod.GetLastSignDelete(D01_ids_Rule, ","));

            // Puts TRUE or FALSE from the s_Constant check.
            form.Ctx.Put("FlagTopAllow", FlagTopAllow().ToString().ToUpper());
            form.Ctx.Put("foldername", foldername);
            form.Ctx.Put("strTblCodb", strTblCodb);
            form.Ctx.Put("strTblCodd", strTblCodd);
            form.Ctx.Put("strTblCod", strTblCod);
            form.Ctx.Put("toLocalOrgan", Zb02_toLocalOrgan);
            form.Ctx.Put("toLocalOrgan_value", organ_value);
            form.Ctx.Put("MoveInDate", moveInDate);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Resolves both paths to full form and accepts folderName only if the result starts with
        /// the base path plus a trailing separator, ignoring case. The added separator stops a
        /// sibling such as DataImport2 from passing as inside DataImport. Names like ..\x and
        /// rooted paths resolve elsewhere and fail. Invalid path characters make GetFullPath throw,
        /// which also gives false.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string folderName)
        {
            try
            {
                string baseFull = Path.GetFullPath(basePath);
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }
                string folderFull = Path.GetFullPath(Path.Combine(baseFull, folderName + "\\"));
                return folderFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when s_Constant holds a row named Import_IsNot_Parent_Dygl with cvalue = 1;
        /// the table name is the two joined literals s_ and Constant.
        /// </summary>
        private bool FlagTopAllow()
        {

            DataTable dt = DataSource.ExecuteQuery(@"select * from  s_" + @"Constant where cname='Import_IsNot_Parent_Dygl' and cvalue=1 ");
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else { return false; }

        }

        /// <summary>
        /// 检查列表是否含有
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="b01">所查询的单位</param>
        /// <returns></returns>
        private bool CheckListContain(IList list, B01 b01)
        {
            // Returns true when any element's Dmcod equals b01's after trimming and uppercasing,
            // so ' abc' matches 'ABC'; the loop does not stop at the first match. Every element
            // must cast to B01.
            bool flag = false;

            foreach (B01 b in list)
            {
                if (b.Dmcod.ToUpper().Trim() == b01.Dmcod.ToUpper().Trim())
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// 取得组织机构的当前树形节点Top根节点GUID
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GetUnitTopNodeGuid(string guid)
        {
            // Quotes are doubled so the guid can sit inside the SQL literals below; a null guid
            // becomes an empty string.
            string safeGuid = (guid ?? "").Replace("'", "''");
            // dt holds the unit's Zb02_hiber rows that also have a b01_node_r entry, and dtparent
            // the same rows without that join. Both sort by dmparentlev descending, so row 0 has
            // the highest dmparentlev.
            DataTable dt = DataSource.ExecuteQuery("select * ,b01_node_r.nodeid  from  Zb02_hiber inner join b01_node_r on  b01_node_r.b00=Zb02_hiber.dmcod where Zb02_hiber.dmcod='" + safeGuid + "' order by Zb02_hiber.dmparentlev desc");
            DataTable dtparent = DataSource.ExecuteQuery("select *  from  Zb02_hiber where dmcod='" + safeGuid + "' order by dmparentlev desc");
            // Known in the hierarchy but bound to no node: its dmparentcod is returned.
            if (dtparent != null && dtparent.Rows.Count > 0 && dt.Rows.Count == 0)
            {
                return dtparent.Rows[0]["dmparentcod"].ToString();
            }
            // Not found by either query: returns false, which the caller treats as needing a
            // mapping to the local root.
            if (dt.Rows.Count == 0)
            {
                return "false";
            }
            // A dmparentcod is returned when the node id is blank, when it equals the session
            // NODE_ID ignoring case, or when dbo.IsParentChildNode returns 1 for the pair.
            // Otherwise the result is NOTNODE| followed by the node's FullName.
            if (dt.Rows[0]["nodeid"].ToString().Trim().Length > 0)
            {
                //若为本级的节点
                if (dt.Rows[0]["nodeid"].ToString().Trim().ToUpper() == System.Web.HttpContext.Current.Session["NODE_ID"].ToString().ToUpper())
                {
                    return dt.Rows[0]["dmparentcod"].ToString(); ;
                }
                else
                {
                    //最上级节点带过来的数据
                    if (Convert.ToInt16(DataSource.ExecuteScalar("select  dbo.IsParentChildNode('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "','" + dt.Rows[0]["nodeid"].ToString() + "')")) == 1)
                    {
                        return dt.Rows[0]["dmparentcod"].ToString(); ;
                    }
                    // Needs a z_nodetree row for the node id; the caller checks only for the
                    // NOTNODE prefix, not the name after it.
                    DataTable dt1 = DataSource.ExecuteQuery("select * from z_nodetree where nodeid='" + dt.Rows[0]["nodeid"].ToString() + "'");
                    return "NOTNODE|" + dt1.Rows[0]["FullName"].ToString();
                }
            }
            else
            {
                return dt.Rows[0]["dmparentcod"].ToString();
            }
        }
    }
}
