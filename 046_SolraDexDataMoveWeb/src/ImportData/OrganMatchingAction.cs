/*
 * Builds two organisation lists for a matching page. The first comes from the imported
 * D01_Agent.xml tree in the chosen upload folder, and the second from the top organisations of the
 * current node in the database. Execute takes the imported root rows whose dmparentcod is the
 * all-zero GUID and wraps each in a B01 with match, child-count and same-node values. For each
 * database root it records whether the node may hold a next level. Both lists are deduplicated by
 * Dmcod through CheckListContain before going to the view, and the Traverse and HaveUnit overloads
 * add child rows below a given code in the same shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;
using System.IO;
using SolraDex.DataMove.Data;

namespace SolraDex.DataMove.Web.ImportData
{
    class OrganMatchingAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// This is read when the action instance is created, so the session must already hold
        /// NODE_ID; every database lookup in this class uses it.
        /// </summary>
        string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        /// <summary>
        /// These are file names inside the upload folder; Execute declares its own local path, so
        /// it reaches them through this.path and this.pathUnit.
        /// </summary>
        string path = "D01_Agent.xml";
        string pathUnit = "B01_Agent.xml";
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            // localorgans collects root organisations from the imported XML, and unitorgans
            // collects roots from the database.
            IList localorgans = new ArrayList();
            IList unitorgans = new ArrayList();
            DataSet dsOrgan = new DataSet();
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string path = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";
            // dtOrgan and dtUnit stay column-less when the folder name is empty or a file is
            // absent; a later Select on dtOrgan then throws, and the surrounding catch leaves
            // localorgans empty.
            DataTable dtOrgan = new DataTable();
            DataTable dtUnit = new DataTable();
            if (foldername != null&&foldername!="")
            {
                string xmlOrganPath = path + foldername + "\\" + this.path;
                // A file is read only when it exists and its full path stays inside the DataImport
                // folder; a folder name that climbs out with ".." fails the check, and the file is
                // skipped.
                if (File.Exists(xmlOrganPath) && IsUnderFolder(path, xmlOrganPath))
                {
                    dsOrgan.ReadXml(xmlOrganPath, XmlReadMode.Auto);
                    dtOrgan = dsOrgan.Tables[0];                
                }
                xmlOrganPath = path + foldername + "\\" + this.pathUnit;
                if (File.Exists(xmlOrganPath) && IsUnderFolder(path, xmlOrganPath))
                {
                    // A fresh DataSet is needed because the first one already holds the D01 table,
                    // and Tables[0] must be the B01 table here.
                    dsOrgan = new DataSet();
                    dsOrgan.ReadXml(xmlOrganPath, XmlReadMode.Auto);
                    dtUnit = dsOrgan.Tables[0];
                }
            }
            // units is a comma-separated list of tokens whose part after the first underscore is a
            // GUID; when it is present, only this branch builds localorgans.
            string units = WebCommon.GetContextValue(form, request, "units");
            string exp = "";
            if (units != null && units != "")
            {
                try
                {
                    string[] s = units.Split(',');
                    for (int i = 0; i < s.Length; i++)
                    {
                        // Example: units "u_aa,u_bb" gives "Convert('aa',
                        // 'System.Guid'),Convert('bb', 'System.Guid'),", a list for an IN clause;
                        // a token without an underscore throws here, and the empty catch leaves
                        // localorgans empty.
                        exp += "Convert('" + s[i].Split('_')[1].ToString() + "', 'System.Guid'),";
                    }
                    // The loop leaves one trailing comma, and exp is handed with "," to
                    // GetLastSignDelete before it is used as a filter.
                    exp = CommonsMethod.GetLastSignDelete(exp, ",");
                    // Root rows are those whose dmparentcod is the all-zero GUID, ordered by
                    // inpfrq; the else branch repeats this selection without the unit filter.
                    DataRow[] tops = dtOrgan.Select("dmparentcod='00000000-0000-0000-0000-000000000000'", "inpfrq");
                    if (tops.Length > 0)
                    {
                        foreach (DataRow dr in tops)
                        {
                            B01 d = new B01();

                            // The returned string decides the match: "FALSE" is stored as is,
                            // "NOTNODE" ends the request, and anything else is kept as the matched
                            // code.
                            string dmcodguid = SolraDex.DataMove.Data.D01.GetOrganTopNodeGuid(dr["D00"].ToString());
                            if (dmcodguid.ToUpper() == "FALSE")
                            {
                                d.MatchDmcod = "FALSE";
                            }
                            else if (dmcodguid.ToUpper() == "NOTNODE")
                            {
                                // Returning here skips the database list and both list context
                                // entries, so the view only receives flagNOTNODE.
                                form.Ctx.Put("flagNOTNODE", "NOTNODE");
                                return mapping.FindForward("success");
                            }
                            else
                                d.MatchDmcod = dmcodguid;
                          
                            
                            d.Dmcod = dr["D00"].ToString();
                            d.Dmcpt = dr["D0101"].ToString();
                            d.ParentID = dr["dmparentcod"].ToString();
                            d.DmLevCod = dr["DmLevCod"].ToString();
                            d.DmParentLev = 0;
                            // HasChild is the number of child rows of this organisation in the
                            // imported table, filtered by exp and stored as text such as "0" or
                            // "3".
                            d.HasChild = SolraDex.DataMove.Data.B01.GetByParentFromDataTableOrgan(dr["D00"].ToString(), dtOrgan, exp).Length.ToString();
                            d.SameNode = SolraDex.DataMove.Data.B01.CheckSameNode("ORGAN", d.Dmcod).ToString().ToUpper();
                            // Rows whose D00 values match after trimming and ignoring case are
                            // added only once.
                            if (!CheckListContain(localorgans, d))
                            {
                                localorgans.Add(d);
                            }
                        }
                    }
                }
                catch
                {

                } 
            }
            else
            {
                // Without units, imported roots are listed only when B01_Agent.xml has no rows; if
                // it has rows, localorgans stays empty.
                DataSet dsB01 = new DataSet();

                try
                {
                    string unitFile = path + foldername + "\\B01_Agent.xml";
                    // If the path check fails, nothing is read, Tables[0] below throws, and the
                    // catch leaves localorgans empty; a missing file also ends in that catch.
                    if (IsUnderFolder(path, unitFile))
                        dsB01.ReadXml(unitFile, XmlReadMode.Auto);
                    if (dsB01.Tables[0].Rows.Count>0)
                    {
                    }
                    else
                    {
                        exp = "";
                        DataRow[] tops = dtOrgan.Select("dmparentcod='00000000-0000-0000-0000-000000000000'", "inpfrq");
                        if (tops.Length > 0)
                        {
                            foreach (DataRow dr in tops)
                            {
                                B01 d = new B01();

                                string dmcodguid = SolraDex.DataMove.Data.D01.GetOrganTopNodeGuid(dr["D00"].ToString());
                                if (dmcodguid.ToUpper() == "FALSE")
                                {
                                    d.MatchDmcod = "FALSE";
                                }
                                else if (dmcodguid.ToUpper() == "NOTNODE")
                                {
                                    form.Ctx.Put("flagNOTNODE", "NOTNODE");
                                    return mapping.FindForward("success");
                                }
                                else
                                    d.MatchDmcod = dmcodguid;


                                d.Dmcod = dr["D00"].ToString();
                                d.Dmcpt = dr["D0101"].ToString();
                                d.ParentID = dr["dmparentcod"].ToString();
                                d.DmLevCod = dr["DmLevCod"].ToString();
                                d.DmParentLev = 0;
                                // This matches the units branch except that the child count uses
                                // the overload without a unit filter.
                                d.HasChild = SolraDex.DataMove.Data.B01.GetByParentFromDataTableOrgan(dr["D00"].ToString(), dtOrgan).Length.ToString();
                                d.SameNode = SolraDex.DataMove.Data.B01.CheckSameNode("ORGAN", d.Dmcod).ToString().ToUpper();
                                if (!CheckListContain(localorgans, d))
                                {
                                    localorgans.Add(d);
                                }

                            }
                        }
                    } 
                }
                catch
                {

                }
            }
            
            // The database list is built for the current node regardless of which import folder
            // was chosen.
            DataTable dt = Organ.GetTopOrgan(nodeid);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    B01 d = new B01();
                    d.Dmcod = dr["Dmcod"].ToString();
                    d.Dmcpt = dr["Dmcpt"].ToString();
                    d.ParentID = dr["ParentCod"].ToString();
                    d.DmLevCod = dr["DmLevCod"].ToString();
                    d.DmParentLev = 0;
                    d.HasChild = Organ.GetChildOrgan(nodeid, d.Dmcod).Rows.Count.ToString();
                    if (
                        (dr["D0121"].ToString().Trim()=="631"||
                        dr["D0121"].ToString().Trim()=="632")
                        )// 不可以有下一级的节点
                    {
                        // Rows with D0121 equal to "631" or "632" get CanHaveNextLevel false;
                        // every other value, including an empty one, gets true.
                        d.CanHaveNextLevel = false;
                    }
                    else { d.CanHaveNextLevel = true;
                    }
                    if (!CheckListContain(unitorgans, d))
                        unitorgans.Add(d);
                }
                
            }
            // The list from the imported XML is stored under NewOrganall, and the database list is
            // stored under LocalOrganall.
            form.Ctx.Put("NewOrganall", localorgans);
            form.Ctx.Put("LocalOrganall", unitorgans);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 判断是否有报送单位
        /// </summary>
        /// <param name="organid"></param>
        /// <returns></returns>
        private   bool HaveUnit(string organid,DataTable dt,string exps)
        { 
            // Example: organid "X" with exps "Convert('a', 'System.Guid')" gives d00='X' and
            // ([单位ID] in (Convert('a', 'System.Guid')) or [单位ID] is null); the method returns true
            // when at least one row matches.
            DataRow[] tops = dt.Select("d00='"+organid+"' and ([单位ID] in ("+exps+") or [单位ID] is null)");
            if (tops.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private bool HaveUnit(string organid, DataTable dt)
        {
            DataRow[] tops = dt.Select("d00='" + organid + "' ");
            if (tops.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Adds the children of dmcod that HaveUnit accepts to all, with DmParentLev set. The level
        /// &lt; 1 guard limits depth: called with level 0, children get DmParentLev 1 and the
        /// recursive calls receive 1, so they return at once; a start of 1 or more adds nothing.
        /// </summary>
        private void Traverse(string dmcod, ref IList all,int level,DataTable dt,string exp,DataTable unittable)
        {

            if (level < 1)
            {
                DataRow[] children = B01.GetByParentFromDataTableOrgan(dmcod, dt, exp);
                if (children.Length > 0)
                {
                    level++;
                    foreach (DataRow dr in children)
                    {
                        if (HaveUnit(dr["D00"].ToString(), dt, exp))
                        {
                            B01 d = new B01();

                            d.Dmcod = dr["D00"].ToString();
                            d.Dmcpt = dr["D0101"].ToString();
                            d.ParentID = dr["dmparentcod"].ToString();
                            d.DmLevCod = dr["DmLevCod"].ToString();
                            d.HasChild = SolraDex.DataMove.Data.B01.GetByParentFromDataTableOrgan(dr["D00"].ToString(), dt, exp).Length.ToString();
                            d.SameNode = SolraDex.DataMove.Data.B01.CheckSameNode("ORGAN", d.Dmcod).ToString().ToUpper();
                            d.DmParentLev = level;
                            if (!CheckListContain(all, d))
                                all.Add(d);
                            Traverse(dr["D00"].ToString(), ref all,level,dt,exp,unittable);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This is the same one-level walk as the overload above, using the unfiltered child lookup
        /// and HaveUnit.
        /// </summary>
        private void Traverse(string dmcod, ref IList all, int level, DataTable dt,  DataTable unittable)
        {

            if (level < 1)
            {
                DataRow[] children = B01.GetByParentFromDataTableOrgan(dmcod, dt);
                if (children.Length > 0)
                {
                    level++;
                    foreach (DataRow dr in children)
                    {
                        if (HaveUnit(dr["D00"].ToString(), dt))
                        {
                            B01 d = new B01();

                            d.Dmcod = dr["D00"].ToString();
                            d.Dmcpt = dr["D0101"].ToString();
                            d.ParentID = dr["dmparentcod"].ToString();
                            d.DmLevCod = dr["DmLevCod"].ToString();
                            d.HasChild = SolraDex.DataMove.Data.B01.GetByParentFromDataTableOrgan(dr["D00"].ToString(), dt).Length.ToString();
                            d.SameNode = SolraDex.DataMove.Data.B01.CheckSameNode("ORGAN", d.Dmcod).ToString().ToUpper();
                            d.DmParentLev = level;
                            if (!CheckListContain(all, d))
                                all.Add(d);
                            Traverse(dr["D00"].ToString(), ref all, level, dt, unittable);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks the database tree under dmcod for the current node with no depth limit, so each
        /// descendant gets DmParentLev equal to its depth; starting at 0, children get 1 and
        /// grandchildren get 2.
        /// </summary>
        private void Traverse(string dmcod, ref IList all,int level)
        {
            DataTable dt= Organ.GetChildOrgan(nodeid, dmcod);
            if (dt.Rows.Count > 0)
            {
                level++;
                foreach (DataRow dr in dt.Rows)
                {
                    B01 d = new B01();

                    d.Dmcod = dr["Dmcod"].ToString();
                    d.Dmcpt = dr["Dmcpt"].ToString();
                    d.ParentID = dr["ParentCod"].ToString();
                    d.HasChild = SolraDex.DataMove.Data.Organ.GetChildOrgan(nodeid, d.Dmcod).Rows.Count.ToString();
                    d.DmLevCod = dr["DmLevCod"].ToString();
                    d.DmParentLev = level;
                    if(!CheckListContain(all, d))
                    all.Add(d);
                    Traverse(dr["Dmcod"].ToString(), ref all,level);
                }
            }
        }
        /// <summary>
        /// Returns true only when filePath resolves inside baseFolder. The added trailing separator
        /// keeps a sibling such as "DataImportX" from passing the prefix test, case is ignored, and
        /// any exception from GetFullPath yields false.
        /// </summary>
        private static bool IsUnderFolder(string baseFolder, string filePath)
        {
            try
            {
                string root = Path.GetFullPath(baseFolder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;
                return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 检查类表中是否存在元素
        /// </summary>
        /// <param name="list">需要检索的表</param>
        /// <param name="b01">元素</param>
        /// <returns></returns>
        private bool CheckListContain(IList list,B01 b01)
        {
            bool result = false;
            // The scan does not stop at the first match, so it makes one comparison for every
            // entry in the list.
            foreach (B01 b in list)
            {
                if (b.Dmcod.ToUpper().Trim() == b01.Dmcod.ToUpper().Trim())
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
