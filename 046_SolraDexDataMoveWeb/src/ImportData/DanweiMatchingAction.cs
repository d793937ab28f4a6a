/*
 * Builds two unit lists for a matching page. One comes from an uploaded B01_Agent.xml and the
 * other from the database for the session's node. Execute reads the XML from the requested import
 * folder and turns its top rows into B01 items, filling each item's MatchDmcod and SameNode
 * through B01 lookups. It then loads the local top units and, through the database Traverse, one
 * layer of their children. Both lists are deduplicated by Dmcod through CheckListContain and
 * placed in the form context.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;

using SolraDex.DataMove.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using System.Web;
using System.Data.SqlClient;



using ICSharpCode.SharpZipLib;

using ICSharpCode.SharpZipLib.Zip;



namespace SolraDex.DataMove.Web.ImportData
{
    /// <summary>
    /// 单位对应的Action
    /// </summary>
    class DanweiMatchingAction:Action
    {
        string path = "B01_Agent.xml";
        /// <summary>
        /// This is read from session when the action object is built, so a missing NODE_ID fails at
        /// construction. Every local unit query is scoped by it.
        /// </summary>
        string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
        
       

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            IList newall = new ArrayList();
            IList localall = new ArrayList();
            DataSet danweiXML = new DataSet();
            string DWNode = "";
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string filepath = ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            string importRoot = filepath;
            if (foldername != null && foldername!="" )
            {
                // With no foldername nothing is read, and danweiXML stays without tables.
                filepath = filepath + foldername + "\\" + path;
                // A path outside the import root, or a file that does not exist, is skipped
                // silently.
                if (IsInsideFolder(importRoot, filepath) && File.Exists(filepath))
                {
                    danweiXML.ReadXml(filepath, XmlReadMode.Auto);
                }
            }
            try
            {
                // On an empty dataset Tables[0] throws, and the empty catch leaves newall empty.
                // The same catch also swallows any failure in the lookups below, keeping the items
                // already added.
                DataTable dt = danweiXML.Tables[0];
                // The top rows are those whose dmparentcod equals the converted GUID literal,
                // ordered by inpfrq.
                DataRow[] topdr = dt.Select("dmparentcod in (Convert('00000000-0000-0000-0000-000000000000', 'System.Guid'))", "inpfrq");
                if (topdr.Length > 0)
                {
                    foreach (DataRow dr in topdr)
                    {
                        B01 m_b01data = new B01();
                        
                        string guid = B01.GetUnitTopNodeGuid(dr["单位ID"].ToString());
                        
                        // MatchDmcod becomes "FALSE" when the lookup returns "false" in any case,
                        // or text containing "NOTNODE" in any case. Otherwise the returned guid is
                        // kept.
                        if (guid.ToUpper() == "FALSE")
                        {
                            m_b01data.MatchDmcod ="FALSE";
                        }
                        else if (guid.ToUpper().IndexOf("NOTNODE") != -1)
                        {
                            m_b01data.MatchDmcod = "FALSE";
                        }
                        else
                        {
                            m_b01data.MatchDmcod = guid;
                        }
                        // Concatenating "" turns DBNull into an empty string, so CheckListContain
                        // never meets a null Dmcod.
                        m_b01data.Dmcod = dr["单位ID"] + "";
                        m_b01data.Dmcpt = dr["单位名称"] + "";
                        m_b01data.ParentID = dr["dmparentcod"] + "";
                        m_b01data.DmLevCod = dr["DmLevCod"] + "";  
                        m_b01data.DmParentLev = 0;
                        // HasChild holds the child row count as text, for example "3".
                        m_b01data.HasChild = B01.GetByParentFromDataTable(dr["单位ID"].ToString(), dt).Length.ToString();
                        m_b01data.SameNode = B01.CheckSameNode("UNIT", m_b01data.Dmcod).ToString().ToUpper();
                        if (!CheckListContain(newall, m_b01data))
                        {
                            newall.Add(m_b01data);
                        }
                    }
                }
            }
            catch
            { }
            
            
            
            
            form.Ctx.Put("DWNode", DWNode);
            // The local side is built from the session node's top units, each followed by its
            // direct children.
            DataTable dt1 = B01.GetTopUnit(this.nodeid);
            

            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    B01 m_b01data = new B01();
                    m_b01data.Dmcod = dr["Dmcod"] + "";
                    m_b01data.Dmcpt = dr["Dmcpt"] + "";
                    m_b01data.ParentID = dr["ParentCod"] + "";
                    m_b01data.DmParentLev = 0;
                    m_b01data.DmLevCod = dr["DmLevCod"] + "";
                    
                    m_b01data.HasChild = B01.GetChildUnit(this.nodeid, m_b01data.Dmcod).Rows.Count.ToString();
                    localall.Add(m_b01data);
                    if (!CheckListContain(localall, m_b01data))
                    {
                        localall.Add(m_b01data);
                    }
                    
                    // Starting at level 0 adds exactly one layer. The call raises level to 1, so
                    // its nested calls return at once, and every child gets DmParentLev 1.
                    Traverse(dr["Dmcod"].ToString(), ref localall,0);
                }
            }

            form.Ctx.Put("NewDanweiall", newall);
            form.Ctx.Put("LocalDanweiall", localall);
            return mapping.FindForward("success");
        }


        /// <summary>
        /// This is the same one-level walk as the database overload, but over the XML table. It
        /// uses the XML column names and also fills SameNode.
        /// </summary>
        private void Traverse(string dmcod, ref IList all, int level, DataTable dt)
        {
            if (level < 1)
            {
                DataRow[] dr = B01.GetByParentFromDataTable(dmcod, dt);
                if (dr.Length > 0)
                {
                    level++;
                    foreach (DataRow d in dr)
                    {

                        B01 m_b01data = new B01();
                        m_b01data.Dmcod = d["单位ID"] + "";
                        m_b01data.Dmcpt = d["单位名称"] + "";
                        m_b01data.ParentID = d["dmparentcod"] + "";
                        m_b01data.DmLevCod = d["DmLevCod"] + "";
                        
                        m_b01data.HasChild = B01.GetByParentFromDataTable(d["单位ID"].ToString(), dt).Length.ToString();
                        m_b01data.DmParentLev = level;
                        m_b01data.SameNode = B01.CheckSameNode("UNIT", m_b01data.Dmcod).ToString().ToUpper();
                        if (!CheckListContain(all, m_b01data))
                        {
                            all.Add(m_b01data);
                        }            
                        Traverse(d["单位ID"].ToString(), ref all, level, dt);

                    }
                }
            }
        }


        /// <summary>
        /// Adds the children of dmcod read from the database under nodeid. Level caps the depth as
        /// traced at the call in Execute.
        /// </summary>
        private void Traverse(string dmcod, ref IList all, int level)
        {
            if (level < 1)
            {
                DataTable dt = B01.GetChildUnit(this.nodeid, dmcod);
                if (dt.Rows.Count > 0)
                {
                    level++;
                    foreach (DataRow dr in dt.Rows)
                    {
                        B01 m_b01data = new B01();
                        m_b01data.Dmcod = dr["Dmcod"] + "";
                        m_b01data.Dmcpt = dr["Dmcpt"] + "";
                        m_b01data.ParentID = dr["ParentCod"] + "";
                        m_b01data.DmLevCod = dr["DmLevCod"] + "";                        
                        m_b01data.HasChild = B01.GetChildUnit(this.nodeid, m_b01data.Dmcod).Rows.Count.ToString();
                        m_b01data.DmParentLev = level;
                        if (!CheckListContain(all, m_b01data))
                        {
                            all.Add(m_b01data);
                        }
                        Traverse(dr["Dmcod"].ToString(), ref all, level);
                    }
                }
            }
        }
        private static bool IsInsideFolder(string baseDir, string candidate)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(candidate);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Duplicates are judged by Dmcod alone, trimmed and case-insensitive. The loop keeps
        /// scanning after a match, so each check is a full pass over the list.
        /// </summary>
        private bool CheckListContain(IList list, B01 b01)
        {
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

    }
}
