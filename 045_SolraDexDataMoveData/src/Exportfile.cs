/*
 * Builds data-exchange packages for a chosen set of persons (A tables), units (B tables) and
 * organisations (D tables). For each area it queries the database and writes each result as a
 * schema-bearing XML file into a folder named after the export, copies or downloads person photos
 * into its pic subfolder, and usually zips that folder. A constructor fixes the ID lists, info-set
 * lists, SystemID and ForderName, either from its arguments or from the session's NODE_ID; the
 * caller then sets Path and calls one of the public export entry points. Each entry point runs a
 * fixed sequence of helpers that all write into Path\ForderName and share the instance fields. The
 * agent helpers fill PersonCount, OrganCount and UnitCount, which exportNODEInfo copies into
 * ConfigFile.xml, so that file is only complete when written after them. Overloads taking a
 * database-type string read from another configured SQL Server connection instead of the default
 * DataSource one.
 */
namespace SolraDex.DataMove.Data
{
    using SolraDex.ezWeb;
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Net;
    using System.Web;

    /// <summary>
    /// Keeps all per-export state in fields, and the entry points change ID lists, info-set lists
    /// and sometimes ForderName while they run. A second export on the same instance therefore
    /// starts from whatever the first one left behind, not from the constructor's values.
    /// </summary>
    public class ExportFile
    {
        /// <summary>
        /// When false, the entry points that test it skip photo copying:
        /// exportPersonForPinkunDyAll, exportPersonForLiuchuDyAll and exportWithoutPerson. Every
        /// other entry point copies photos regardless of this flag.
        /// </summary>
        private bool exportPic = true;
        /// <summary>
        /// Written into ConfigFile.xml by exportNODEInfo. exportPersonForPinkunDy also compares it
        /// with LiuruBag to decide whether the folder gets the flow-in name.
        /// </summary>
        private CommonsMethod.BagSource bagsource = CommonsMethod.BagSource.NomalBag;
        /// <summary>
        /// Holds SQL text that is spliced into "in (...)" clauses or handed to the B01 and code
        /// queries. It is either a list prepared by CommonsMethod.AddSign or, after the systemid
        /// constructors, a complete subquery. An empty value makes exportCodeAgent skip the ZB02
        /// file entirely.
        /// </summary>
        private string DanweiIDs = "";
        /// <summary>
        /// Target file names inside the export folder. The Info names receive info-set definitions
        /// and the others receive agent rows. They can be replaced through the underscore
        /// properties before an export starts.
        /// </summary>
        private string DanweiInfoAgentXMLName = "B01Info_Agent.xml";
        /// <summary>
        /// Comma-separated info-set table codes. Export methods strip quotes with Replace before
        /// splitting, so the parts become file names such as A01.xml. exportAllInfoStruct instead
        /// puts each raw part directly after "TblCod = ", so every part must carry its own quotes,
        /// as the systemid constructors produce ('A01','A02').
        /// </summary>
        private string DanweiInfos = "";
        private string DanweiXMLName = "B01_Agent.xml";
        /// <summary>
        /// Set only when the special person-detail export catches an exception. It is handed out
        /// through the out parameter of the exportOrganAgent(bool, ...) overloads and through _err,
        /// and is never reset by this class.
        /// </summary>
        private string err = string.Empty;
        /// <summary>
        /// Names both the export folder under path and the archive (ForderName + ".zip"). The photo
        /// helpers build their destination from it, so it must hold its final value before any
        /// photo step runs.
        /// </summary>
        private string ForderName = "";
        /// <summary>
        /// Display name of the session node. Every constructor that takes arguments reads it, and
        /// it is used in the default folder names.
        /// </summary>
        private string nodeName = "";
        /// <summary>
        /// The three count fields stay "" until the matching agent export stores its row count as
        /// text. exportNODEInfo copies whatever they hold when it runs.
        /// </summary>
        private string OrganCount = "";
        /// <summary>
        /// SQL text for organisation IN lists or for the D01 and PARTYMANA queries.
        /// exportPersonForPinkunDyAll appends it after "BJJA9017 = ", so for that flow it must be a
        /// single SQL value.
        /// </summary>
        private string OrganIDs = "";
        private string OrganInfoAgentXMLName = "D01Info_Agent.xml";
        private string OrganInfos = "";
        private string OrganXMLName = "D01_Agent.xml";
        /// <summary>
        /// Base directory for the folder and zip. It stays "" unless set through Path; in that case
        /// exportFolder becomes "\" followed by ForderName.
        /// </summary>
        private string path = "";
        private string PersonCount = "";
        /// <summary>
        /// Person IDs as an IN-list body or a subquery. It is used in "a00 in (...)" queries for
        /// photos, rights and node rows, and passed to the A01 agent SQL builders. Several entry
        /// points overwrite it partway through a run.
        /// </summary>
        private string PersonIDs = "";
        private string PersonInfoAgentXMLName = "A01Info_Agent.xml";
        private string PersonInfos = "";
        /// <summary>
        /// Written to ConfigFile.xml as PersonSingle. It is "0" unless exportPersonSingle sets "1".
        /// </summary>
        private string personsingle = "0";
        private string PersonXMLName = "A01_Agent.xml";
        private string SystemID = "";
        /// <summary>
        /// Set only by the two TSsige constructors; otherwise it stays false.
        /// </summary>
        private bool TSsige = false;
        private string UnitCount = "";
        private WriteLog movelog = new WriteLog();

        /// <summary>
        /// Leaves every field at its initializer, so ForderName, path and the ID lists must be set
        /// through the properties before exporting. exportPersonMoveFile sets its own folder name
        /// and IDs.
        /// </summary>
        public ExportFile()
        {
        }

        /// <summary>
        /// Prepares an export of explicit ID and info-set lists. Each list goes through
        /// CommonsMethod.AddSign before storage, while the folder-name test below looks at the raw
        /// arguments. HttpContext.Current must carry a NODE_ID session value, because the node name
        /// is read first.
        /// </summary>
        public ExportFile(string PersonIDs, string DanweiIDs, string OrganIDs, string PersonInfos, string DanweiInfos, string OrganInfos, string SystemID, string fordername, bool exportPic)
        {
            this.exportPic = exportPic;
            this.SystemID = SystemID;
            this.PersonIDs = CommonsMethod.AddSign(PersonIDs);
            this.DanweiIDs = CommonsMethod.AddSign(DanweiIDs);
            this.OrganIDs = CommonsMethod.AddSign(OrganIDs);
            this.PersonInfos = CommonsMethod.AddSign(PersonInfos);
            this.DanweiInfos = CommonsMethod.AddSign(DanweiInfos);
            this.OrganInfos = CommonsMethod.AddSign(OrganInfos);
            // string.Concat turns a null scalar (no z_nodetree row for the node) into "". A
            // missing node therefore gives an empty nodeName instead of an exception.
            this.nodeName = string.Concat(DataSource.ExecuteScalar("select name from z_nodetree where nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'"));
            // With no unit and no organisation IDs, the export is named after the first person.
            // Example: PersonIDs "p1,p2,p3" splits into 3 parts and yields "<name of p1>等3人 (" +
            // year.month.day + ")".
            if ((DanweiIDs == "") && (OrganIDs == ""))
            {
                string[] personIdArray = PersonIDs.Split(new char[] { ',' });
                string personName = "未知";
                // Any failure here is swallowed, including the NullReferenceException from
                // ToString on a null scalar, so the name stays "未知". An empty PersonIDs still
                // splits into one empty part and lands here.
                try
                {
                    // Quotes inside the id are doubled so they stay inside the SQL string literal.
                    personName = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + personIdArray[0].ToString().Replace("'", "''") + "'").ToString();
                }
                catch
                {
                }
                if (personIdArray.Length > 1)
                {
                    // Only this constructor appends a trailing space before "(" and uses the short
                    // year.month.day stamp. The other overloads wrap the name as "导出数据(...)" and
                    // add the full timestamp.
                    personName = personName + "等" + personIdArray.Length + "人 ";
                }
                else
                {
                    personName = personName + " ";
                }
                this.ForderName = personName + "(" + this.getNormalNowdateTimeString() + ")";
            }
            else if ((fordername == null) || (fordername.Trim() == ""))
            {
                // A null or blank folder argument falls back to the node name; otherwise the
                // caller's text is placed inside the brackets.
                this.ForderName = "导出数据(" + this.nodeName + ")" + this.getNowdateTimeString();
            }
            else
            {
                this.ForderName = "导出数据(" + fordername + ")" + this.getNowdateTimeString();
            }
        }

        /// <summary>
        /// Same steps as the first constructor, but both scalar queries go to the connection chosen
        /// by strDBType. Person-only exports are named "导出数据(name等N人)" plus the full timestamp.
        /// Example: two IDs give "导出数据(name等2人)" followed by the year-month-day-hour-minute-second
        /// stamp.
        /// </summary>
        public ExportFile(string PersonIDs, string DanweiIDs, string OrganIDs, string PersonInfos, string DanweiInfos, string OrganInfos, string SystemID, string fordername, bool exportPic, string strDBType)
        {
            this.exportPic = exportPic;
            this.SystemID = SystemID;
            this.PersonIDs = CommonsMethod.AddSign(PersonIDs);
            this.DanweiIDs = CommonsMethod.AddSign(DanweiIDs);
            this.OrganIDs = CommonsMethod.AddSign(OrganIDs);
            this.PersonInfos = CommonsMethod.AddSign(PersonInfos);
            this.DanweiInfos = CommonsMethod.AddSign(DanweiInfos);
            this.OrganInfos = CommonsMethod.AddSign(OrganInfos);
            this.nodeName = string.Concat(DataSource.ExecuteScalar("select name from z_nodetree where nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'", strDBType));
            if ((DanweiIDs == "") && (OrganIDs == ""))
            {
                string[] personIdArray = PersonIDs.Split(new char[] { ',' });
                string personName = "未知";
                try
                {
                    personName = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + personIdArray[0].ToString().Replace("'", "''") + "'", strDBType).ToString();
                }
                catch
                {
                }
                if (personIdArray.Length > 1)
                {
                    personName = "(" + personName + "等" + personIdArray.Length + "人)";
                }
                else
                {
                    personName = "(" + personName + ")";
                }
                this.ForderName = "导出数据" + personName + this.getNowdateTimeString();
            }
            else if ((fordername == null) || (fordername.Trim() == ""))
            {
                this.ForderName = "导出数据(" + this.nodeName + ")" + this.getNowdateTimeString();
            }
            else
            {
                this.ForderName = "导出数据(" + fordername + ")" + this.getNowdateTimeString();
            }
        }

        /// <summary>
        /// Same as the first constructor except that it records TSsige and names person-only
        /// exports the way the strDBType overload does.
        /// </summary>
        public ExportFile(string PersonIDs, string DanweiIDs, string OrganIDs, string PersonInfos, string DanweiInfos, string OrganInfos, string SystemID, string fordername, bool exportPic, bool TSsige)
        {
            this.exportPic = exportPic;
            this.TSsige = TSsige;
            this.SystemID = SystemID;
            this.PersonIDs = CommonsMethod.AddSign(PersonIDs);
            this.DanweiIDs = CommonsMethod.AddSign(DanweiIDs);
            this.OrganIDs = CommonsMethod.AddSign(OrganIDs);
            this.PersonInfos = CommonsMethod.AddSign(PersonInfos);
            this.DanweiInfos = CommonsMethod.AddSign(DanweiInfos);
            this.OrganInfos = CommonsMethod.AddSign(OrganInfos);
            // Unlike the string.Concat used in the other overloads, .ToString() here throws
            // NullReferenceException when the node has no z_nodetree row.
            this.nodeName = DataSource.ExecuteScalar("select name from z_nodetree where nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'").ToString();
            if ((DanweiIDs == "") && (OrganIDs == ""))
            {
                string[] personIdArray = PersonIDs.Split(new char[] { ',' });
                string personName = "未知";
                try
                {
                    personName = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + personIdArray[0].ToString().Replace("'", "''") + "'").ToString();
                }
                catch
                {
                }
                if (personIdArray.Length > 1)
                {
                    personName = "(" + personName + "等" + personIdArray.Length + "人)";
                }
                else
                {
                    personName = "(" + personName + ")";
                }
                this.ForderName = "导出数据" + personName + this.getNowdateTimeString();
            }
            else if ((fordername == null) || (fordername.Trim() == ""))
            {
                this.ForderName = "导出数据(" + this.nodeName + ")" + this.getNowdateTimeString();
            }
            else
            {
                this.ForderName = "导出数据(" + fordername + ")" + this.getNowdateTimeString();
            }
        }

        /// <summary>
        /// Combines the TSsige flag with the strDBType connection choice; apart from that it
        /// matches the strDBType overload.
        /// </summary>
        public ExportFile(string PersonIDs, string DanweiIDs, string OrganIDs, string PersonInfos, string DanweiInfos, string OrganInfos, string SystemID, string fordername, bool exportPic, bool TSsige, string strDBType)
        {
            this.exportPic = exportPic;
            this.TSsige = TSsige;
            this.SystemID = SystemID;
            this.PersonIDs = CommonsMethod.AddSign(PersonIDs);
            this.DanweiIDs = CommonsMethod.AddSign(DanweiIDs);
            this.OrganIDs = CommonsMethod.AddSign(OrganIDs);
            this.PersonInfos = CommonsMethod.AddSign(PersonInfos);
            this.DanweiInfos = CommonsMethod.AddSign(DanweiInfos);
            this.OrganInfos = CommonsMethod.AddSign(OrganInfos);
            this.nodeName = string.Concat(DataSource.ExecuteScalar("select name from z_nodetree where nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'", strDBType));
            if ((DanweiIDs == "") && (OrganIDs == ""))
            {
                string[] personIdArray = PersonIDs.Split(new char[] { ',' });
                string personName = "未知";
                try
                {
                    personName = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + personIdArray[0].ToString().Replace("'", "''") + "'", strDBType).ToString();
                }
                catch
                {
                }
                if (personIdArray.Length > 1)
                {
                    personName = "(" + personName + "等" + personIdArray.Length + "人)";
                }
                else
                {
                    personName = "(" + personName + ")";
                }
                this.ForderName = "导出数据" + personName + this.getNowdateTimeString();
            }
            else if ((fordername == null) || (fordername.Trim() == ""))
            {
                this.ForderName = "导出数据(" + this.nodeName + ")" + this.getNowdateTimeString();
            }
            else
            {
                this.ForderName = "导出数据(" + fordername + ")" + this.getNowdateTimeString();
            }
        }

        /// <summary>
        /// Prepares a whole-node export. Instead of explicit ID lists it stores subqueries
        /// selecting the node's units (BJXB0198=1), persons (bjxa0111 P1–P4) and organisations. It
        /// also lists every info set that InfsetDefineDao.GetInfSets returns for A, B and D. The ID
        /// fields are complete selects, so they can be spliced straight into "in (...)".
        /// </summary>
        public ExportFile(string systemid, string fordername)
        {
            this.SystemID = systemid;
            // .ToString() throws when the session node has no z_nodetree row.
            this.nodeName = DataSource.ExecuteScalar("select name from z_nodetree where nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'").ToString();
            if ((fordername == null) || (fordername.Trim() == ""))
            {
                this.ForderName = "导出数据(" + this.nodeName + ")" + DateTime.Now.ToShortDateString();
                // Overwrites the short-date name from the previous line, so the folder name ends
                // with the full timestamp.
                this.ForderName = "导出数据(" + this.nodeName + ")" + this.getNowdateTimeString();
            }
            else
            {
                this.ForderName = "导出数据(" + fordername + ")" + DateTime.Now.ToShortDateString();
                this.ForderName = "导出数据(" + fordername + ")" + this.getNowdateTimeString();
            }
            this.DanweiIDs = " select b01.b00 from b01 inner join b01_node_r on  b01_node_r.b00=b01.b00 and  BJXB0198=1  and nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'";
            this.PersonIDs = " select a01.a00 from a01 inner join A01_Node_R on A01_Node_R.a00=a01.a00 and bjxa0111 in ('P1','P2','P3','P4') and nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'";
            this.OrganIDs = " select d01.d00 from d01 inner join D01_node_r on D01_node_r.d00=d01.d00 and nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'";
            DataTable table = InfsetDefineDao.GetInfSets("A");
            this.PersonInfos = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                // Each code is quoted and followed by a comma; rows A01 and A02 build
                // "'A01','A02',". GetLastSignDelete is then given "," for the trailing separator.
                this.PersonInfos = this.PersonInfos + "'" + table.Rows[i]["tblcod"].ToString() + "',";
            }
            this.PersonInfos = CommonsMethod.GetLastSignDelete(this.PersonInfos, ",");
            table = InfsetDefineDao.GetInfSets("B");
            this.DanweiInfos = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                this.DanweiInfos = this.DanweiInfos + "'" + table.Rows[i]["tblcod"].ToString() + "',";
            }
            this.DanweiInfos = CommonsMethod.GetLastSignDelete(this.DanweiInfos, ",");
            table = InfsetDefineDao.GetInfSets("D");
            this.OrganInfos = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                this.OrganInfos = this.OrganInfos + "'" + table.Rows[i]["tblcod"].ToString() + "',";
            }
            this.OrganInfos = CommonsMethod.GetLastSignDelete(this.OrganInfos, ",");
        }

        /// <summary>
        /// Same as the systemid constructor, but each subquery also matches every node for which
        /// dbo.IsParentChildNode(session node, node) returns 1, in addition to the session node
        /// itself.
        /// </summary>
        public ExportFile(string systemid, string fordername, string Flag)
        {
            this.SystemID = systemid;
            this.nodeName = DataSource.ExecuteScalar("select name from z_nodetree where nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'").ToString();
            if ((fordername == null) || (fordername.Trim() == ""))
            {
                this.ForderName = "导出数据(" + this.nodeName + ")" + this.getNowdateTimeString();
            }
            else
            {
                this.ForderName = "导出数据(" + fordername + ")" + this.getNowdateTimeString();
            }
            this.DanweiIDs = " select b01.b00 from b01 inner join b01_node_r on  b01_node_r.b00=b01.b00 and  BJXB0198=1  inner join  z_nodetree  on z_nodetree.nodeid =b01_node_r .nodeid and (z_nodetree. nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'  or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "',z_nodetree.nodeid)=1 )";
            // Unlike the unit and organisation values, PersonIDs here is not a select. It is a
            // join fragment starting with "inner join A01_Node_R" that refers to A01, so it only
            // forms valid SQL when appended after a FROM on A01.
            this.PersonIDs = "  inner join A01_Node_R on A01_Node_R.a00=A01.a00 and A01.bjxa0111 in ('P1','P2','P3','P4')  inner join  z_nodetree  on z_nodetree.nodeid =A01_Node_R .nodeid and (z_nodetree. nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'  or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "',z_nodetree.nodeid)=1 )";
            this.OrganIDs = " select d01.d00 from d01 inner join D01_node_r on D01_node_r.d00=d01.d00 inner join  z_nodetree  on z_nodetree.nodeid =D01_node_r .nodeid and (z_nodetree. nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'  or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "',z_nodetree.nodeid)=1 )";
            DataTable table = InfsetDefineDao.GetInfSets("A");
            this.PersonInfos = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                this.PersonInfos = this.PersonInfos + "'" + table.Rows[i]["tblcod"].ToString() + "',";
            }
            this.PersonInfos = CommonsMethod.GetLastSignDelete(this.PersonInfos, ",");
            table = InfsetDefineDao.GetInfSets("B");
            this.DanweiInfos = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                this.DanweiInfos = this.DanweiInfos + "'" + table.Rows[i]["tblcod"].ToString() + "',";
            }
            this.DanweiInfos = CommonsMethod.GetLastSignDelete(this.DanweiInfos, ",");
            table = InfsetDefineDao.GetInfSets("D");
            this.OrganInfos = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                this.OrganInfos = this.OrganInfos + "'" + table.Rows[i]["tblcod"].ToString() + "',";
            }
            this.OrganInfos = CommonsMethod.GetLastSignDelete(this.OrganInfos, ",");
        }

        /// <summary>
        /// Full export: unit, person and organisation agent and info-set files, one detail XML per
        /// info set in each area, the ZB02 and PARTYMANA code files, field definitions and
        /// ConfigFile.xml. It then copies photos by person ID, zips the folder and returns the
        /// zip's file name, not its full path.
        /// </summary>
        public string exportAll()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            // CreateDirectory does not fail when the folder already exists, so rerunning with the
            // same ForderName writes over the earlier files.
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgent(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            // The info-set lists keep their quotes for SQL use, so the quotes are stripped here to
            // turn each part into a plain file name; 'A01' becomes A01.xml.
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            // Must follow all agent exports, because ConfigFile.xml records the PersonCount,
            // OrganCount and UnitCount they have just set.
            this.exportNODEInfo(exportFolder);
            this.exportPhone(Constant.AppPath + @"\照片\");
            // CompressData.ZipFileMain receives the source folder and the target zip path as a
            // two-element array.
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Runs the exportAll sequence with three differences. Persons come from the inner-join
        /// agent query, the A-area details come from GetInfDetailsForDyAll, and photos are chosen
        /// by organisation membership (bjxa0112) rather than by person ID.
        /// </summary>
        public string exportAllForDy()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgentForDyAll(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportOrganDetailForDyAll(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            this.exportPhoneForOrgan(Constant.AppPath + @"\照片\");
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Runs the exportAll sequence. SystemID "1011" additionally writes the person right and
        /// node files and copies photos by person ID; any other system copies photos of the
        /// organisations' members.
        /// </summary>
        public string exportOrganAgent()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgent(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            // the cadre import (ImportShowWindow, stage 2) reads A01_JB01_R/A01_JB03_R.xml: written by ExportPersonRight
            if (this.SystemID == "1011") this.ExportPersonRight(exportFolder);
            if (this.SystemID == "1011")
            {
                this.exportPhone(Constant.AppPath + @"\照片\");
            }
            else
            {
                this.exportPhoneForOrgan(Constant.AppPath + @"\照片\");
            }
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Runs the exportAll sequence with every query sent to the "qy" connection, and photos are
        /// downloaded by exportPhone4OtherDB. exportNODEInfo still reads only the session.
        /// </summary>
        public string exportOrganAgent_1()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder, "qy");
            this.exportPersonAgent(exportFolder, "qy");
            this.exportDanweiInfoAgent(exportFolder, "qy");
            this.exportPersonInfoAgent(exportFolder, "qy");
            this.exportOrganInfoAgent(exportFolder, "qy");
            this.exportOrganAgent(exportFolder, "qy");
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs, "qy");
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs, "qy");
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs, "qy");
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs, "qy");
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs, "qy");
            this.exportAllInfoStruct(exportFolder, "qy");
            this.exportNODEInfo(exportFolder);
            this.exportPhone4OtherDB("qy");
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Identical to exportOrganAgent_1 up to the photos, but it makes no CompressData call.
        /// Only the folder is written, while the returned name still ends in ".zip".
        /// </summary>
        public string exportOrganAgent_2()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder, "qy");
            this.exportPersonAgent(exportFolder, "qy");
            this.exportDanweiInfoAgent(exportFolder, "qy");
            this.exportPersonInfoAgent(exportFolder, "qy");
            this.exportOrganInfoAgent(exportFolder, "qy");
            this.exportOrganAgent(exportFolder, "qy");
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs, "qy");
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs, "qy");
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs, "qy");
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs, "qy");
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs, "qy");
            this.exportAllInfoStruct(exportFolder, "qy");
            this.exportNODEInfo(exportFolder);
            this.exportPhone4OtherDB("qy");
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Exports against the connection named by databaseType and does not zip. tbls_A00s can
        /// restrict which persons each A info set covers, in the form "table:id,id;table:id". An
        /// empty string falls back to PersonIDs and PersonInfos for every A set; a null one throws
        /// on .Length.
        /// </summary>
        public string exportOrganAgent_3(string databaseType, string isSyn, string tbls_A00s)
        {
            string[] tableAndIds;
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder, databaseType);
            // Example: "A01:x,y;A05:z" gives htable {A01 → "x,y", A05 → "z"}. A repeated table
            // name makes Hashtable.Add throw, and an entry without ':' fails on tableAndIds[1].
            if (tbls_A00s.Length > 0)
            {
                Hashtable htable = new Hashtable();
                string[] tableEntries = tbls_A00s.Split(new char[] { ';' });
                tableAndIds = null;
                int index = 0;
                int length = tableEntries.Length;
                while (index < length)
                {
                    tableAndIds = tableEntries[index].Split(new char[] { ':' });
                    htable.Add(tableAndIds[0], tableAndIds[1]);
                    index++;
                }
                // Passes the table filter so that each person row also lists the tables containing
                // that person.
                this.exportPersonAgent1(exportFolder, databaseType, htable);
            }
            else
            {
                this.exportPersonAgent(exportFolder, databaseType);
            }
            this.exportDanweiInfoAgent(exportFolder, databaseType);
            this.exportPersonInfoAgent(exportFolder, databaseType);
            this.exportOrganInfoAgent(exportFolder, databaseType);
            this.exportOrganAgent(exportFolder, databaseType);
            if (tbls_A00s.Length > 0)
            {
                string[] tableEntries = tbls_A00s.Split(new char[] { ';' });
                tableAndIds = null;
                int index = 0;
                int length = tableEntries.Length;
                while (index < length)
                {
                    tableAndIds = tableEntries[index].Split(new char[] { ':' });
                    // Each listed table gets its own ID list, quoted per item: "x,y" becomes
                    // "'x','y'". In this branch only the listed tables are written for area A.
                    this.exportOrganDetail(exportFolder, tableAndIds[0], "A00", "'" + tableAndIds[1].Replace(",", "','") + "'", databaseType);
                    index++;
                }
            }
            else
            {
                this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs, databaseType);
            }
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs, databaseType);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs, databaseType);
            // Places the isSyn flag beside the data files as IsDoSyn.xml.
            this.exportpersonIsDoSyn(exportFolder, isSyn);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs, databaseType);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs, databaseType);
            this.exportAllInfoStruct(exportFolder, databaseType);
            this.exportNODEInfo(exportFolder);
            // Downloads photos into pic, so ForderName and path must already hold their final
            // values.
            this.exportPhone4OtherDB(databaseType);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Writes a one-row table with a single column, isSyn, to IsDoSyn.xml through the default
        /// DataSource connection. Null becomes "", and quotes are doubled so the value stays inside
        /// the SQL literal: O'K is sent as 'O''K' and read back as O'K.
        /// </summary>
        public void exportpersonIsDoSyn(string path, string isSyn)
        {
            DataSource.ExecuteQuery("select '" + (isSyn ?? "").Replace("'", "''") + "' as isSyn").WriteXml(path + "/IsDoSyn.xml", XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Same as exportOrganAgent_1() except that sDBType picks the connection instead of the
        /// fixed "qy".
        /// </summary>
        public string exportOrganAgent_1(string sDBType)
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder, sDBType);
            this.exportPersonAgent(exportFolder, sDBType);
            this.exportDanweiInfoAgent(exportFolder, sDBType);
            this.exportPersonInfoAgent(exportFolder, sDBType);
            this.exportOrganInfoAgent(exportFolder, sDBType);
            this.exportOrganAgent(exportFolder, sDBType);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs, sDBType);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs, sDBType);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs, sDBType);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs, sDBType);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs, sDBType);
            this.exportAllInfoStruct(exportFolder, sDBType);
            this.exportNODEInfo(exportFolder);
            this.exportPhone4OtherDB(sDBType);
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Narrower export: person agent, person and organisation info sets, organisation agent,
        /// and A-area details through the special overload. It then writes field definitions,
        /// ConfigFile.xml and photos, and zips the folder. No unit agent runs, so UnitCount keeps
        /// its earlier value, normally "". err receives this.err, which is filled only when the
        /// special detail export caught an exception.
        /// </summary>
        public string exportOrganAgent(bool TSsige, out string err)
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportPersonAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            // The bool argument only selects the private overload that builds an R_R and routes
            // a01 and a02 through GetInfDetailsTS.
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs, this.TSsige);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            if (this.SystemID == "1011")
            {
                this.exportPhone(Constant.AppPath + @"\照片\");
            }
            else
            {
                this.exportPhoneForOrgan(Constant.AppPath + @"\照片\");
            }
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            err = this.err;
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Same as the bool-only overload but also runs exportDanweiAgent, so unit agent rows and
        /// UnitCount are included. strFlag only selects this overload.
        /// </summary>
        public string exportOrganAgent(bool TSsige, string strFlag, out string err)
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportPersonAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportDanweiAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs, this.TSsige);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            if (this.SystemID == "1011")
            {
                this.exportPhone(Constant.AppPath + @"\照片\");
            }
            else
            {
                this.exportPhoneForOrgan(Constant.AppPath + @"\照片\");
            }
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            err = this.err;
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Exports every info set registered for system "2000" via InfsetDefineDao.GetAllInfsets,
        /// replacing the constructor's info-set lists, and copies photos by person ID.
        /// </summary>
        public string exportPersonSingle()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.PersonInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("A", "2000"));
            this.DanweiInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("B", "2000"));
            this.OrganInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("D", "2000"));
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgent(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            this.exportPhone(Constant.AppPath + @"\照片\");
            // Must be set before the second exportNODEInfo, which overwrites the first
            // ConfigFile.xml so the package records PersonSingle "1". The change also stays on the
            // instance for later exports.
            this.PersonSingle = "1";
            this.exportNODEInfo(exportFolder);
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Like exportPersonSingle, but for BagSource LiuruBag the folder name includes "节点流入党员".
        /// ConfigFile.xml is written once, as the last file before zipping.
        /// </summary>
        public string exportPersonForPinkunDy()
        {
            // The rename must come before CreateDirectory and the photo copy, because both build
            // their paths from ForderName.
            if (this.bagsource == CommonsMethod.BagSource.LiuruBag)
            {
                this.ForderName = "导出数据(" + this.nodeName + "节点流入党员)" + this.getNowdateTimeString();
            }
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.PersonInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("A", "2000"));
            this.DanweiInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("B", "2000"));
            this.OrganInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("D", "2000"));
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgent(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            this.exportPhone(Constant.AppPath + @"\照片\");
            this.exportNODEInfo(exportFolder);
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Writes organisation agent rows for every organisation attached to the session node, or
        /// to a node for which dbo.IsParentChildNode(session node, node) = 1, without using
        /// OrganIDs. Sets OrganCount; path is the folder and gets OrganXMLName appended here.
        /// </summary>
        public void exportOrganAgentForPinkunAll(string path)
        {
            string organIdSql = "select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00 where ( d01_node_r.nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)";
            string cmdstr = D01.getOrganAgentSql(organIdSql);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
            DataTable src = table.getdatatable();
            path = path + "/" + this.OrganXMLName;
            this.OrganCount = src.Rows.Count.ToString();
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Whole-subtree export whose person set depends on OrganIDs. DanweiIDs is cleared first,
        /// so the unit agent receives an empty list and exportCodeAgent writes no ZB02 file.
        /// PersonIDs is rebuilt only after the agent files, so A01_Agent.xml comes from
        /// exportPersonAgentWithOutPersonForPinKun while the detail files and photos use the new
        /// subquery.
        /// </summary>
        public string exportPersonForPinkunDyAll()
        {
            this.DanweiIDs = "";
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.PersonInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("A", "2000"));
            this.DanweiInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("B", "2000"));
            this.OrganInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("D", "2000"));
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgentWithOutPersonForPinKun(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgentForPinkunAll(exportFolder);
            // Selects P1 persons of subtree organisations who have a BJJA90 row with BJJA9014 = 1
            // and BJJA9017 equal to OrganIDs. OrganIDs is appended after "=" with no quotes or
            // brackets, so it must already be one SQL value, such as a quoted literal.
            this.PersonIDs = "  Select distinct A01.A00   From A01      inner join BJJA90 on BJJA90.a00=a01.a00    where       (a01.BJXA0112 in (select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00  where ( d01_node_r.nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1))        )  and A01.BJXA0111 = 'P1' and BJJA90.BJJA9014 = 1  and BJJA90.BJJA9017 = " + this.OrganIDs;
            // GetInfDetailsWithoutPersonAll receives the session node id as an extra filter, and
            // the D sets reuse OrganIDs as their id argument.
            this.exportOrganDetailWithoutPersonAll(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetailWithoutPersonAll(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            string users = "select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00 where ( d01_node_r.nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)";
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            // The PARTYMANA codes come from the subtree organisation select, not from OrganIDs.
            this.exportCodeAgent(exportFolder, "PARTYMANA", users);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            if (this.exportPic)
            {
                this.exportPhone(Constant.AppPath + @"\照片\");
            }
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Writes person agent rows chosen through
        /// A01.getPersonAgentSqlWithOutPersonForPinKun(OrganIDs) to PersonXMLName and sets
        /// PersonCount. path is the export folder.
        /// </summary>
        public void exportPersonAgentWithOutPersonForPinKun(string path)
        {
            string cmdstr = string.Empty;
            DataTable src = new DataTable();
            cmdstr = A01.getPersonAgentSqlWithOutPersonForPinKun(this.OrganIDs);
            src = DataSource.ExecuteQuery(cmdstr);
            path = path + "/" + this.PersonXMLName;
            this.PersonCount = src.Rows.Count.ToString();
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Same as the PinKun variant but uses the Liuchu SQL builder.
        /// </summary>
        public void exportPersonAgentWithOutPersonForLiuchu(string path)
        {
            string cmdstr = string.Empty;
            DataTable src = new DataTable();
            cmdstr = A01.getPersonAgentSqlWithOutPersonForLiuchu(this.OrganIDs);
            src = DataSource.ExecuteQuery(cmdstr);
            path = path + "/" + this.PersonXMLName;
            this.PersonCount = src.Rows.Count.ToString();
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Writes one XML file per table code, like exportOrganDetail, but each table comes from
        /// GetInfDetailsWithoutPersonAll with the session node id added. Whitespace-only tblcods
        /// writes nothing.
        /// </summary>
        public void exportOrganDetailWithoutPersonAll(string path, string tblcods, string X00, string ids)
        {
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            if (tblcods.Trim().Length != 0)
            {
                string[] tableCodes = tblcods.Split(new char[] { ',' });
                for (int i = 0; i < tableCodes.Length; i++)
                {
                    DataTable infDetailsWithoutPersonAll = InfsetDefineDao.GetInfDetailsWithoutPersonAll(tableCodes[i].ToString(), X00, ids, nodeid);
                    infDetailsWithoutPersonAll.WriteXml(path + "/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Variant of exportPersonForPinkunDy that first writes A01_Node_R.xml for PersonIDs and
        /// never renames the folder.
        /// </summary>
        public string exportPersonForLiuruDy()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.ExportA01NodeR(exportFolder);
            this.PersonInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("A", "2000"));
            this.DanweiInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("B", "2000"));
            this.OrganInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("D", "2000"));
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgent(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            this.exportPhone(Constant.AppPath + @"\照片\");
            this.exportNODEInfo(exportFolder);
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Whole-subtree export of P4 persons who have a bjja98 row. It sets its own folder name,
        /// then sets PersonIDs before ExportA01NodeR, so the node-relation file, agent rows,
        /// details and photos all cover the same people.
        /// </summary>
        public string exportPersonForLiuruDyAll()
        {
            this.ForderName = "导出数据(" + this.nodeName + "节点流入党员)" + this.getNowdateTimeString();
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            this.PersonIDs = "select a01.a00 from a01 inner join bjja98  on  bjja98.a00=a01.a00 inner join a01_node_r r  on r.a00=a01.a00 where a01.BJXA0111 = 'P4' and (r.NodeID = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "',r.NodeID) = 1) ";
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.ExportA01NodeR(exportFolder);
            this.PersonInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("A", "2000"));
            this.DanweiInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("B", "2000"));
            this.OrganInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("D", "2000"));
            this.OrganIDs = "select dmparentcod from (select dmparentcod from partymana_hiber inner join d01_node_r on partymana_hiber.dmparentcod=d01_node_r.d00 and  (d01_node_r.NodeID ='" + HttpContext.Current.Session["NODE_ID"].ToString() + "'   or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)\twhere dmcod in (select BJXA0112  from a01 where a00 in (" + this.PersonIDs + "))  union select BJXA0112  as dmparentcod from a01 where a00 in (" + this.PersonIDs + ")) a ";
            // Organisations of all P4 persons (their BJXA0112) plus those persons' parent
            // organisations from partymana_hiber, kept only when attached to the session node or a
            // node matched by dbo.IsParentChildNode. The P4 filter here is not limited to
            // PersonIDs. This value replaces the one assigned just above, and it is what the agent
            // exports use.
            this.OrganIDs = " select d01.d00      from d01      inner join (     select a.D00    from D01_node_r as r,    (select distinct a01.BJXA0112 as D00    from A01    where a01.BJXA0111 = 'P4'     and Not a01.BJXA0112 Is Null     UNION    select distinct D01.D00    from D01    inner join partymana_hiber c on c.DmParentCod = D01.D00    inner join (select distinct a01.BJXA0112   from A01    where a01.BJXA0111 = 'P4'    and Not a01.BJXA0112 Is Null   ) as d on c.DmCod = d.BJXA0112   ) as a    where r.D00 = a.D00   and (r.NodeID = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + @"',r.NodeID) = 1)    ) as org_D01 on d01.D00 = org_D01.D00";
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgent(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganDetail(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            // The same organisation set as a bare "inner join (...) as org_D01" fragment. It
            // serves callers that append it after a table name and add their own ON clause, as
            // exportCodeAgentForLiuRu does.
            string ORGANIDS = "    inner join (     select a.D00    from D01_node_r as r,    (select distinct a01.BJXA0112 as D00    from A01    where a01.BJXA0111 = 'P4'     and Not a01.BJXA0112 Is Null     UNION    select distinct D01.D00    from D01    inner join partymana_hiber c on c.DmParentCod = D01.D00    inner join (select distinct a01.BJXA0112   from A01    where a01.BJXA0111 = 'P4'    and Not a01.BJXA0112 Is Null   ) as d on c.DmCod = d.BJXA0112   ) as a    where r.D00 = a.D00   and (r.NodeID = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + @"',r.NodeID) = 1)    ) as org_D01 ";
            // The D details come through GetInfDetailsForLiudong with the join fragment, not with
            // OrganIDs.
            this.exportOrganDetailForLiuru(exportFolder, this.OrganInfos.Replace("'", ""), "D00", ORGANIDS);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgentForLiuRu(exportFolder, "PARTYMANA", ORGANIDS);
            this.exportAllInfoStruct(exportFolder);
            this.exportPhone(Constant.AppPath + @"\照片\");
            this.exportNODEInfo(exportFolder);
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Whole-subtree export of P1 persons who have a bjja95 row with bjja9521 null, in
        /// organisations of the session node subtree. DanweiIDs is cleared, so no ZB02 file is
        /// written. Organisation agent rows and PARTYMANA codes cover every organisation in the
        /// subtree.
        /// </summary>
        public string exportPersonForLiuchuDyAll()
        {
            this.ForderName = "导出数据(" + this.nodeName + "节点流出党员)" + this.getNowdateTimeString();
            this.DanweiIDs = "";
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            string organIdSql = "select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00 where ( d01_node_r.nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1)";
            this.PersonInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("A", "2000"));
            this.DanweiInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("B", "2000"));
            this.OrganInfos = CommonsMethod.AddSign(InfsetDefineDao.GetAllInfsets("D", "2000"));
            this.exportDanweiAgent(exportFolder);
            // Runs while PersonIDs still holds the constructor value; the agent rows are chosen
            // through OrganIDs.
            this.exportPersonAgentWithOutPersonForLiuchu(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgentForPinkunAll(exportFolder);
            // Replaced after the agent files are written, so the detail files and photos follow
            // this subquery.
            this.PersonIDs = "   Select distinct A01.A00  From A01    inner join bjja95  on a01.A00 = bjja95.A00   and bjja9521 is  null    where       (a01.BJXA0112 in (select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00  where ( d01_node_r.nodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "' or dbo.IsParentChildNode('" + HttpContext.Current.Session["NODE_ID"].ToString() + "' ,d01_node_r.NodeID) = 1))        )  and A01.BJXA0111 = 'P1' ";
            this.exportOrganDetailWithoutPersonAll(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.PersonIDs);
            this.exportOrganDetailWithoutPersonAll(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", organIdSql);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            if (this.exportPic)
            {
                this.exportPhone(Constant.AppPath + @"\照片\");
            }
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Writes every a01_node_r row whose a00 is in PersonIDs to A01_Node_R.xml. PersonIDs must
        /// be a valid IN-list body or a subquery.
        /// </summary>
        public void ExportA01NodeR(string path)
        {
            string cmdstr = string.Empty;
            path = path + @"\A01_Node_R.xml";
            DataTable src = new DataTable();
            cmdstr = "select * from a01_node_r where a00 in (" + this.PersonIDs + ")";
            src = DataSource.ExecuteQuery(cmdstr);
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Produces the same A01_Node_R.xml as ExportA01NodeR.
        /// </summary>
        public void ExportA01NodeRAll(string path)
        {
            string cmdstr = string.Empty;
            path = path + @"\A01_Node_R.xml";
            DataTable src = new DataTable();
            cmdstr = "select * from a01_node_r where a00 in (" + this.PersonIDs + ")";
            src = DataSource.ExecuteQuery(cmdstr);
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Export driven by organisations: person agent rows, A-area details and photos (when
        /// exportPic is true) are chosen through OrganIDs, not PersonIDs.
        /// </summary>
        public string exportWithoutPerson()
        {
            string exportFolder = this.path + @"\" + this.ForderName;
            Directory.CreateDirectory(exportFolder);
            Directory.CreateDirectory(exportFolder + @"\pic");
            this.exportDanweiAgent(exportFolder);
            this.exportPersonAgentWithOutPerson(exportFolder);
            this.exportDanweiInfoAgent(exportFolder);
            this.exportPersonInfoAgent(exportFolder);
            this.exportOrganInfoAgent(exportFolder);
            this.exportOrganAgent(exportFolder);
            this.exportOrganDetailWithoutPerson(exportFolder, this.PersonInfos.Replace("'", ""), "A00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.OrganInfos.Replace("'", ""), "D00", this.OrganIDs);
            this.exportOrganDetail(exportFolder, this.DanweiInfos.Replace("'", ""), "B00", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "ZB02", this.DanweiIDs);
            this.exportCodeAgent(exportFolder, "PARTYMANA", this.OrganIDs);
            this.exportAllInfoStruct(exportFolder);
            this.exportNODEInfo(exportFolder);
            if (this.exportPic)
            {
                this.exportPhoneForOrgan(Constant.AppPath + @"\照片\");
            }
            string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
            CompressData compressData = new CompressData();
            compressData.ZipFileMain(patharr);
            return (this.ForderName + ".zip");
        }

        /// <summary>
        /// Collects field definitions into one table named infoStruct and writes it to
        /// infoStruct.xml. For each comma part of PersonInfos, OrganInfos and DanweiInfos it
        /// queries s_FieldsDefine and merges the rows in. Empty lists contribute nothing.
        /// </summary>
        public void exportAllInfoStruct(string path)
        {
            ArrayList list = new ArrayList();
            DataTable table = new DataTable("infoStruct");
            if (((this.PersonInfos != "") && (this.PersonInfos != null)))
            {
                string[] personTables = this.PersonInfos.Split(new char[] { ',' });
                list.AddRange(personTables);
                for (int i = 0; i < personTables.Length; i++)
                {
                    // DataTable.Merge on a table without a primary key appends the rows; the first
                    // merge also brings in the column set.
                    table.Merge(DataSource.ExecuteQuery("select * from s_FieldsDefine where TblCod = " + personTables[i].ToString()));
                }
            }
            if (((this.OrganInfos != "") && (this.OrganInfos != null)))
            {
                string[] organTables = this.OrganInfos.Split(new char[] { ',' });
                list.AddRange(organTables);
                for (int i = 0; i < organTables.Length; i++)
                {
                    table.Merge(DataSource.ExecuteQuery("select * from s_FieldsDefine where TblCod = " + organTables[i].ToString()));
                }
            }
            if (((this.DanweiInfos != "") && (this.DanweiInfos != null)))
            {
                string[] unitTables = this.DanweiInfos.Split(new char[] { ',' });
                list.AddRange(unitTables);
                for (int i = 0; i < unitTables.Length; i++)
                {
                    table.Merge(DataSource.ExecuteQuery("select * from s_FieldsDefine where TblCod = " + unitTables[i].ToString()));
                }
            }
            path = path + "/infoStruct.xml";
            table.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Same as exportAllInfoStruct(path), but every query runs on the connection picked by
        /// strDbType.
        /// </summary>
        public void exportAllInfoStruct(string path, string strDbType)
        {
            SqlConnection selectConnection;
            // All strDbType overloads share this connection choice. "sg", "gzw" and "Remote" each
            // use their ezWeb.Constant.s_ConstantHashtable entry when present, else the matching
            // AppSettings key. "qy", null and any other value use AppSettings "DBConStrQY". The
            // new connection is handed to DataSource.ExecuteQuery.
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            ArrayList list = new ArrayList();
            DataTable table = new DataTable("infoStruct");
            if (((this.PersonInfos != "") && (this.PersonInfos != null)))
            {
                string[] personTables = this.PersonInfos.Split(new char[] { ',' });
                list.AddRange(personTables);
                for (int i = 0; i < personTables.Length; i++)
                {
                    table.Merge(DataSource.ExecuteQuery("select * from s_FieldsDefine where TblCod = " + personTables[i].ToString(), selectConnection));
                }
            }
            if (((this.OrganInfos != "") && (this.OrganInfos != null)))
            {
                string[] organTables = this.OrganInfos.Split(new char[] { ',' });
                list.AddRange(organTables);
                for (int i = 0; i < organTables.Length; i++)
                {
                    table.Merge(DataSource.ExecuteQuery("select * from s_FieldsDefine where TblCod = " + organTables[i].ToString(), selectConnection));
                }
            }
            if (((this.DanweiInfos != "") && (this.DanweiInfos != null)))
            {
                string[] unitTables = this.DanweiInfos.Split(new char[] { ',' });
                list.AddRange(unitTables);
                for (int i = 0; i < unitTables.Length; i++)
                {
                    table.Merge(DataSource.ExecuteQuery("select * from s_FieldsDefine where TblCod = " + unitTables[i].ToString(), selectConnection));
                }
            }
            path = path + "/infoStruct.xml";
            table.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Writes organisation agent rows for OrganIDs, built by D01.getOrganAgentSql and passed
        /// through MyDataTable.getdatatable, and sets OrganCount.
        /// </summary>
        public void exportOrganAgent(string path)
        {
            string cmdstr = D01.getOrganAgentSql(this.OrganIDs);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
            DataTable src = table.getdatatable();
            path = path + "/" + this.OrganXMLName;
            this.OrganCount = src.Rows.Count.ToString();
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// strDbType variant of exportOrganAgent; it closes the chosen connection after writing the
        /// file.
        /// </summary>
        public void exportOrganAgent(string path, string strDbType)
        {
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = D01.getOrganAgentSql(this.OrganIDs);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr, selectConnection));
            DataTable src = table.getdatatable();
            path = path + "/" + this.OrganXMLName;
            this.OrganCount = src.Rows.Count.ToString();
            src.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        /// <summary>
        /// Writes the D info-set rows from InfsetDefineDao.GetInfSql("D", OrganInfos) to
        /// OrganInfoAgentXMLName.
        /// </summary>
        public void exportOrganInfoAgent(string path)
        {
            string cmdstr = InfsetDefineDao.GetInfSql("D", this.OrganInfos);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
            DataTable src = table.getdatatable();
            path = path + "/" + this.OrganInfoAgentXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// strDbType variant of exportOrganInfoAgent.
        /// </summary>
        public void exportOrganInfoAgent(string path, string strDbType)
        {
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = InfsetDefineDao.GetInfSql("D", this.OrganInfos);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr, selectConnection));
            DataTable src = table.getdatatable();
            path = path + "/" + this.OrganInfoAgentXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        /// <summary>
        /// Writes one detail file per table code. Example: "A01,A02" with X00 "A00" writes A01.xml
        /// and A02.xml, each from InfsetDefineDao.GetInfDetails(code, "A00", ids). Whitespace-only
        /// tblcods writes nothing, and a null value throws.
        /// </summary>
        public void exportOrganDetail(string path, string tblcods, string X00, string ids)
        {
            if (tblcods.Trim().Length != 0)
            {
                string[] tableCodes = tblcods.Split(new char[] { ',' });
                for (int i = 0; i < tableCodes.Length; i++)
                {
                    DataTable infDetails = InfsetDefineDao.GetInfDetails(tableCodes[i].ToString(), X00, ids);
                    infDetails.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Same as the four-argument overload, with strDBType passed on to GetInfDetails.
        /// </summary>
        public void exportOrganDetail(string path, string tblcods, string X00, string ids, string strDBType)
        {
            if (tblcods.Trim().Length != 0)
            {
                string[] tableCodes = tblcods.Split(new char[] { ',' });
                for (int i = 0; i < tableCodes.Length; i++)
                {
                    DataTable infDetails = InfsetDefineDao.GetInfDetails(tableCodes[i].ToString(), X00, ids, strDBType);
                    infDetails.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Detail export used by the TSsige flows. Once r exists, a01 and a02 go through
        /// GetInfDetailsTS with r and every other set goes through GetInfDetails. An exception
        /// stops the loop and leaves later files unwritten, and its text is stored in this.err. The
        /// log file is written in every case.
        /// </summary>
        private void exportOrganDetail(string path, string tblcods, string X00, string ids, bool TSsige)
        {
            string datadictPath = Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataExport_R\R_R!.xls";
            // Colons are removed from the timestamp because Windows file names cannot contain
            // them.
            string Logname = "特殊导出处理日志" + DateTime.Now.ToString().Replace(":", "") + ".txt";
            R_R r = null;
            try
            {
                // Built from the R_R!.xls path under Constant.AppPath with 0, 1, 3. If this
                // throws, the failure is logged and the method ends without writing any detail
                // file.
                r = new R_R(datadictPath, 0, 1, 3);
            }
            catch (Exception ex)
            {
                new WriteLog(Logname, "加载对应关系文件失败！加载路径：" + datadictPath + "::::" + ex.Message.ToString());
            }
            if (r != null)
            {
                try
                {
                    try
                    {
                        r.Log = "特殊处理人员开始：";
                        try
                        {
                            // A failure here only changes the log text; the export continues with
                            // whatever r holds.
                            r.GetAL(1, 0);
                        }
                        catch
                        {
                            r.Log = "读取映射文件出错！";
                        }
                        r.Log = "找映射文件完毕，找映射关系完毕！";
                        int count = r.Table.Count;
                        r.Log = "找到映射关系" + count + "条！";
                        r.GetA01_node_r(ids);
                        r.Log = "缓存加载" + ids + "对应的nodeid结束.";
                        if (tblcods.Trim().Length != 0)
                        {
                            string[] tableCodes = tblcods.Split(new char[] { ',' });
                            DataTable detailTable = new DataTable();
                            r.Log = "需要导出的信息集：" + tblcods;
                            for (int i = 0; i < tableCodes.Length; i++)
                            {
                                r.Log = "开始导出信息集：" + tableCodes[i].ToString().ToLower();
                                // Codes are compared in lower case, so "A01" and "a01" both take
                                // the GetInfDetailsTS path.
                                if ((tableCodes[i].ToString().ToLower() == "a01") || (tableCodes[i].ToString().ToLower() == "a02"))
                                {
                                    detailTable = InfsetDefineDao.GetInfDetailsTS(tableCodes[i].ToString(), X00, ids, r);
                                    detailTable.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                                }
                                else
                                {
                                    detailTable = InfsetDefineDao.GetInfDetails(tableCodes[i].ToString(), X00, ids);
                                    detailTable.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        r.Log = "出错原因：" + ex.Message.ToString();
                        this.err = r.Log;
                    }
                }
                finally
                {
                    // Runs even after an exception, so the log file receives r.Log as it stands at
                    // the end.
                    WriteLog log = new WriteLog(Logname, r.Log);
                }
            }
        }

        /// <summary>
        /// Writes detail files for the flow-in export. ids is the org_D01 join fragment and is
        /// passed to GetInfDetailsForLiudong.
        /// </summary>
        public void exportOrganDetailForLiuru(string path, string tblcods, string X00, string ids)
        {
            if (tblcods.Trim().Length != 0)
            {
                string[] tableCodes = tblcods.Split(new char[] { ',' });
                for (int i = 0; i < tableCodes.Length; i++)
                {
                    DataTable infDetailsForLiudong = InfsetDefineDao.GetInfDetailsForLiudong(tableCodes[i].ToString(), X00, ids);
                    infDetailsForLiudong.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Writes detail files through GetInfDetailsForDyAll; exportAllForDy uses it for area A.
        /// </summary>
        public void exportOrganDetailForDyAll(string path, string tblcods, string X00, string ids)
        {
            if (tblcods.Trim().Length != 0)
            {
                string[] tableCodes = tblcods.Split(new char[] { ',' });
                for (int i = 0; i < tableCodes.Length; i++)
                {
                    DataTable infDetailsForDyAll = InfsetDefineDao.GetInfDetailsForDyAll(tableCodes[i].ToString(), X00, ids);
                    infDetailsForDyAll.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Writes detail files through GetInfDetailsWithoutPerson; exportWithoutPerson passes
        /// OrganIDs as ids for the A sets.
        /// </summary>
        public void exportOrganDetailWithoutPerson(string path, string tblcods, string X00, string ids)
        {
            if (tblcods.Trim().Length != 0)
            {
                string[] tableCodes = tblcods.Split(new char[] { ',' });
                for (int i = 0; i < tableCodes.Length; i++)
                {
                    DataTable infDetailsWithoutPerson = InfsetDefineDao.GetInfDetailsWithoutPerson(tableCodes[i].ToString(), X00, ids);
                    infDetailsWithoutPerson.WriteXml(path + @"/" + tableCodes[i].ToString() + ".xml", XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Writes ConfigFile.xml, a one-row table describing the package. It holds NODEID from the
        /// session, DataMoveVersion from CommonsMethod.GetVersonDataMove, BagSource, SystemID, the
        /// three counts and PersonSingle. DataBaseVersion is always blank. Called before the agent
        /// exports, it records the counts as "".
        /// </summary>
        public void exportNODEInfo(string path)
        {
            DataTable table = new DataTable("ConfigFile");
            DataColumn column = new DataColumn("NODEID");
            table.Columns.Add(column);
            column = new DataColumn("DataBaseVersion");
            table.Columns.Add(column);
            column = new DataColumn("DataMoveVersion");
            table.Columns.Add(column);
            column = new DataColumn("BagSource");
            table.Columns.Add(column);
            column = new DataColumn("SystemID");
            table.Columns.Add(column);
            column = new DataColumn("PersonCount");
            table.Columns.Add(column);
            column = new DataColumn("OrganCount");
            table.Columns.Add(column);
            column = new DataColumn("UnitCount");
            table.Columns.Add(column);
            column = new DataColumn("PersonSingle");
            table.Columns.Add(column);
            DataRow row = table.NewRow();
            row["NODEID"] = HttpContext.Current.Session["NODE_ID"].ToString();
            row["DataBaseVersion"] = "";
            row["DataMoveVersion"] = CommonsMethod.GetVersonDataMove();
            // The enum is stored through GetHashCode as text, not by its name.
            row["BagSource"] = this.bagsource.GetHashCode().ToString();
            row["SystemID"] = this.SystemID;
            row["PersonCount"] = this.PersonCount;
            row["OrganCount"] = this.OrganCount;
            row["UnitCount"] = this.UnitCount;
            row["PersonSingle"] = this.PersonSingle;
            table.Rows.Add(row);
            path = path + "/ConfigFile.xml";
            table.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Writes unit agent rows for DanweiIDs. SystemID "1011" uses B01.getGBDanweiAgentSql and
        /// any other system uses getDanweiAgentSql. UnitCount becomes the row count as text.
        /// </summary>
        public void exportDanweiAgent(string path)
        {
            string cmdstr = string.Empty;
            if (this.SystemID == "1011")
            {
                cmdstr = B01.getGBDanweiAgentSql(this.DanweiIDs);
            }
            else
            {
                cmdstr = B01.getDanweiAgentSql(this.DanweiIDs);
            }
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
            DataTable src = table.getdatatable();
            this.UnitCount = src.Rows.Count.ToString();
            path = path + "/" + this.DanweiXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// strDbType variant of exportDanweiAgent, with the same SystemID choice.
        /// </summary>
        public void exportDanweiAgent(string path, string strDbType)
        {
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = string.Empty;
            if (this.SystemID == "1011")
            {
                cmdstr = B01.getGBDanweiAgentSql(this.DanweiIDs);
            }
            else
            {
                cmdstr = B01.getDanweiAgentSql(this.DanweiIDs);
            }
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr, selectConnection));
            DataTable src = table.getdatatable();
            this.UnitCount = src.Rows.Count.ToString();
            path = path + "/" + this.DanweiXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        public void exportDanweiInfoAgent(string path)
        {
            string cmdstr = InfsetDefineDao.GetInfSql("B", this.DanweiInfos);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
            DataTable src = table.getdatatable();
            path = path + "/" + this.DanweiInfoAgentXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        public void exportDanweiInfoAgent(string path, string strDbType)
        {
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = InfsetDefineDao.GetInfSql("B", this.DanweiInfos);
            MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr, selectConnection));
            DataTable src = table.getdatatable();
            path = path + "/" + this.DanweiInfoAgentXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        /// <summary>
        /// Writes person agent rows for PersonIDs and sets PersonCount. For SystemID "1011" a 单位
        /// column is appended and filled from each person's a02 rows, which costs one extra query
        /// per person.
        /// </summary>
        public void exportPersonAgent(string path)
        {
            string cmdstr = string.Empty;
            DataTable src = new DataTable();
            if (this.SystemID == "1011")
            {
                cmdstr = A01.getGBPersonAgentSql(this.PersonIDs);
                src = DataSource.ExecuteQuery(cmdstr);
                src.Columns.Add("单位");
                for (int i = 0; i < src.Rows.Count; i++)
                {
                    string unitNames = "";
                    // The person's id is read from the 编码 column, so the GB agent SQL has to
                    // return that column.
                    string a02Sql = "select * from a02 where a02.a00 = '" + src.Rows[i]["编码"].ToString() + "'";
                    DataTable a02Table = DataSource.ExecuteQuery(a02Sql);
                    foreach (DataRow row in a02Table.Rows)
                    {
                        // ToString on DBNull gives "", so null A0201B values are skipped. Rows
                        // "X", null, "Y" produce "X,Y".
                        if ((row["A0201B"].ToString() ?? "") != "")
                        {
                            if (unitNames != "")
                            {
                                unitNames = unitNames + "," + row["A0201B"].ToString();
                            }
                            else
                            {
                                unitNames = row["A0201B"].ToString() ?? "";
                            }
                        }
                    }
                    src.Rows[i]["单位"] = unitNames;
                }
            }
            else
            {
                cmdstr = A01.getPersonAgentSql(this.PersonIDs);
                src = DataSource.ExecuteQuery(cmdstr);
            }
            this.PersonCount = src.Rows.Count.ToString();
            path = path + "/" + this.PersonXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Person agent export used by exportOrganAgent_3 with a table filter. For SystemID "1011"
        /// it adds 单位 as exportPersonAgent does, plus an importTables column naming the htable keys
        /// whose ID text mentions the person.
        /// </summary>
        public void exportPersonAgent1(string path, string strDbType, Hashtable htable)
        {
            bool useLocalAgentSql = true;
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                        // "gzw" and "Remote" switch the "1011" agent SQL to its remote form; "sg"
                        // and the QY cases keep the local one.
                        useLocalAgentSql = false;
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                        useLocalAgentSql = false;
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = string.Empty;
            DataTable table = new DataTable();
            if (this.SystemID == "1011")
            {
                if (useLocalAgentSql)
                {
                    cmdstr = A01.getGBPersonAgentSql(this.PersonIDs);
                }
                else
                {
                    cmdstr = A01.getGBPersonAgentSqlForRemote(this.PersonIDs);
                }
                table = DataSource.ExecuteQuery(cmdstr, selectConnection);
                table.Columns.Add("单位");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string unitNames = "";
                    string a02Sql = "select * from a02 where a02.a00 = '" + table.Rows[i]["编码"].ToString() + "'";
                    DataTable a02Table = DataSource.ExecuteQuery(a02Sql, selectConnection);
                    foreach (DataRow row in a02Table.Rows)
                    {
                        if ((row["A0201B"].ToString() ?? "") != "")
                        {
                            if (unitNames != "")
                            {
                                unitNames = unitNames + "," + row["A0201B"].ToString();
                            }
                            else
                            {
                                unitNames = row["A0201B"].ToString() ?? "";
                            }
                        }
                    }
                    table.Rows[i]["单位"] = unitNames;
                }
                table.Columns.Add("importTables");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string personId = table.Rows[i]["编码"].ToString().ToUpper();
                    string importTables = "";
                    foreach (DictionaryEntry entry in htable)
                    {
                        // Both sides are upper-cased, and the test is a substring search in the
                        // raw ID text, not a split. Example: htable {A01 → "x,y", A05 → "y"} gives
                        // person Y "A01,A05,". Hashtable enumeration order is unspecified, so the
                        // order of names may vary.
                        if (entry.Value.ToString().ToUpper().IndexOf(personId) != -1)
                        {
                            importTables = importTables + entry.Key + ",";
                        }
                    }
                    if (importTables.Length > 0)
                    {
                        // Drops the trailing comma; a person found in no list keeps an empty
                        // string.
                        importTables = importTables.Substring(0, importTables.Length - 1);
                    }
                    table.Rows[i]["importTables"] = importTables;
                }
            }
            else
            {
                cmdstr = A01.getPersonAgentSql(this.PersonIDs);
                table = DataSource.ExecuteQuery(cmdstr, selectConnection);
            }
            this.PersonCount = table.Rows.Count.ToString();
            path = path + "/" + this.PersonXMLName;
            table.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        /// <summary>
        /// strDbType variant of exportPersonAgent. For SystemID "1011" it also adds importTables,
        /// always empty here because no table filter is given.
        /// </summary>
        public void exportPersonAgent(string path, string strDbType)
        {
            bool useLocalAgentSql = true;
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                        useLocalAgentSql = false;
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                        useLocalAgentSql = false;
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = string.Empty;
            DataTable table = new DataTable();
            if (this.SystemID == "1011")
            {
                if (useLocalAgentSql)
                {
                    cmdstr = A01.getGBPersonAgentSql(this.PersonIDs);
                }
                else
                {
                    cmdstr = A01.getGBPersonAgentSqlForRemote(this.PersonIDs);
                }
                table = DataSource.ExecuteQuery(cmdstr, selectConnection);
                table.Columns.Add("单位");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string unitNames = "";
                    string a02Sql = "select * from a02 where a02.a00 = '" + table.Rows[i]["编码"].ToString() + "'";
                    DataTable a02Table = DataSource.ExecuteQuery(a02Sql, selectConnection);
                    foreach (DataRow row in a02Table.Rows)
                    {
                        if ((row["A0201B"].ToString() ?? "") != "")
                        {
                            if (unitNames != "")
                            {
                                unitNames = unitNames + "," + row["A0201B"].ToString();
                            }
                            else
                            {
                                unitNames = row["A0201B"].ToString() ?? "";
                            }
                        }
                    }
                    table.Rows[i]["单位"] = unitNames;
                }
                table.Columns.Add("importTables");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string personId = table.Rows[i]["编码"].ToString();
                    table.Rows[i]["importTables"] = "";
                }
            }
            else
            {
                cmdstr = A01.getPersonAgentSql(this.PersonIDs);
                table = DataSource.ExecuteQuery(cmdstr, selectConnection);
            }
            this.PersonCount = table.Rows.Count.ToString();
            path = path + "/" + this.PersonXMLName;
            table.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        /// <summary>
        /// Writes person agent rows from A01.getPersonAgentSqlInnerJoin(PersonIDs); no 单位 column is
        /// added even for "1011".
        /// </summary>
        public void exportPersonAgentForDyAll(string path)
        {
            string cmdstr = string.Empty;
            DataTable src = new DataTable();
            cmdstr = A01.getPersonAgentSqlInnerJoin(this.PersonIDs);
            src = DataSource.ExecuteQuery(cmdstr);
            this.PersonCount = src.Rows.Count.ToString();
            path = path + "/" + this.PersonXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Writes person agent rows selected through OrganIDs, not PersonIDs.
        /// </summary>
        public void exportPersonAgentWithOutPerson(string path)
        {
            string cmdstr = string.Empty;
            DataTable src = new DataTable();
            cmdstr = A01.getPersonAgentSqlWithOutPerson(this.OrganIDs);
            src = DataSource.ExecuteQuery(cmdstr);
            path = path + "/" + this.PersonXMLName;
            this.PersonCount = src.Rows.Count.ToString();
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Writes A info-set definitions for PersonInfos. Unlike the B and D variants, the result
        /// does not pass through MyDataTable.
        /// </summary>
        public void exportPersonInfoAgent(string path)
        {
            string cmdstr = InfsetDefineDao.GetInfSql("A", this.PersonInfos);
            DataTable src = DataSource.ExecuteQuery(cmdstr);
            path = path + "/" + this.PersonInfoAgentXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// strDbType variant of exportPersonInfoAgent.
        /// </summary>
        public void exportPersonInfoAgent(string path, string strDbType)
        {
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string cmdstr = InfsetDefineDao.GetInfSql("A", this.PersonInfos);
            DataTable src = DataSource.ExecuteQuery(cmdstr, selectConnection);
            path = path + "/" + this.PersonInfoAgentXMLName;
            src.WriteXml(path, XmlWriteMode.WriteSchema);
            selectConnection.Close();
        }

        /// <summary>
        /// Writes the a01_jb01_r, a01_jb03_r and a01_node_r rows for PersonIDs to three files named
        /// after those tables. It is skipped when PersonIDs is null or empty.
        /// </summary>
        public void ExportPersonRight(string filePath)
        {
            if ((this.PersonIDs ?? "") != "")
            {
                string cmdstr = "select * from a01_jb01_r where a00 in (" + this.PersonIDs + ")";
                DataTable src = DataSource.ExecuteQuery(cmdstr);
                string path = filePath + "/A01_JB01_R.xml";
                src.WriteXml(path, XmlWriteMode.WriteSchema);
                cmdstr = "select * from a01_jb03_r where a00 in (" + this.PersonIDs + ")";
                src = DataSource.ExecuteQuery(cmdstr);
                path = filePath + "/A01_JB03_R.xml";
                src.WriteXml(path, XmlWriteMode.WriteSchema);
                cmdstr = "select * from a01_node_r where a00 in (" + this.PersonIDs + ")";
                src = DataSource.ExecuteQuery(cmdstr);
                path = filePath + "/A01_Node_R.xml";
                src.WriteXml(path, XmlWriteMode.WriteSchema);
            }
        }

        /// <summary>
        /// Exports code rows from table X00: those whose dmcod is in Codes, or whose parent in
        /// X00_hiber is in Codes. Example: X00 "PARTYMANA" reads PARTYMANA and PARTYMANA_hiber and
        /// writes PARTYMANA_Agent.xml. Blank Codes writes nothing, and only ZB02 and PARTYMANA get
        /// a file name appended.
        /// </summary>
        public void exportCodeAgent(string path, string X00, string Codes)
        {
            if (Codes.Trim().Length != 0)
            {
                string hiberTable = X00 + "_hiber";
                string cmdstr = " select * from " + X00 + " where dmcod in (  select dmcod from " + hiberTable + "  where dmParentcod in (" + Codes + ")  )  or (dmcod in (" + Codes + ")  )";
                MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
                DataTable src = table.getdatatable();
                if (X00.Trim().ToUpper() == "ZB02")
                {
                    path = path + "/ZB02_Agent.xml";
                }
                if (X00.Trim().ToUpper() == "PARTYMANA")
                {
                    path = path + "/PARTYMANA_Agent.xml";
                }
                src.WriteXml(path, XmlWriteMode.WriteSchema);
            }
        }

        /// <summary>
        /// strDbType variant of exportCodeAgent; the connection is created only when Codes is not
        /// blank.
        /// </summary>
        public void exportCodeAgent(string path, string X00, string Codes, string strDbType)
        {
            if (Codes.Trim().Length != 0)
            {
                SqlConnection selectConnection;
                if (strDbType != null)
                {
                    if (strDbType != "qy")
                    {
                        if (strDbType == "sg")
                        {
                            if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                            {
                                selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                            }
                            else
                            {
                                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                            }
                        }
                        else if (strDbType == "gzw")
                        {
                            if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                            {
                                selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                            }
                            else
                            {
                                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                            }
                        }
                        else if (strDbType == "Remote")
                        {
                            if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                            {
                                selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                            }
                            else
                            {
                                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                            }
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
                string hiberTable = X00 + "_hiber";
                string cmdstr = " select * from " + X00 + " where dmcod in (  select dmcod from " + hiberTable + "  where dmParentcod in (" + Codes + ")  )  or (dmcod in (" + Codes + ")  )";
                MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr, selectConnection));
                DataTable src = table.getdatatable();
                if (X00.Trim().ToUpper() == "ZB02")
                {
                    path = path + "/ZB02_Agent.xml";
                }
                if (X00.Trim().ToUpper() == "PARTYMANA")
                {
                    path = path + "/PARTYMANA_Agent.xml";
                }
                src.WriteXml(path, XmlWriteMode.WriteSchema);
                selectConnection.Close();
            }
        }

        /// <summary>
        /// Builds "select X00.* from X00" + Codes + " on X00.dmcod = org_D01.D00", so Codes must be
        /// a join fragment ending in the alias org_D01. For PARTYMANA this reads "select
        /// PARTYMANA.* from PARTYMANA inner join (...) as org_D01 on PARTYMANA.dmcod =
        /// org_D01.D00".
        /// </summary>
        public void exportCodeAgentForLiuRu(string path, string X00, string Codes)
        {
            if (Codes.Trim().Length != 0)
            {
                string cmdstr = " select " + X00 + ".* from " + X00 + Codes + "  on " + X00 + ".dmcod = org_D01.D00";
                MyDataTable table = new MyDataTable(DataSource.ExecuteQuery(cmdstr));
                DataTable src = table.getdatatable();
                if (X00.Trim().ToUpper() == "ZB02")
                {
                    path = path + "/ZB02_Agent.xml";
                }
                if (X00.Trim().ToUpper() == "PARTYMANA")
                {
                    path = path + "/PARTYMANA_Agent.xml";
                }
                src.WriteXml(path, XmlWriteMode.WriteSchema);
            }
        }

        /// <summary>
        /// Copies photos of persons whose bjxa0112 is in OrganIDs from the source folder path into
        /// this.path\ForderName\pic. File choice and error handling follow exportPhone.
        /// </summary>
        public void exportPhoneForOrgan(string path)
        {
            DataTable dt = new DataTable();
            try
            {
                string cmdstr = "select * from a01 where bjxa0112 in (" + this.OrganIDs + ")";
                dt = DataSource.ExecuteQuery(cmdstr);
            }
            catch
            {
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string guidPhotoName = "{" + dt.Rows[i]["a00"].ToString() + "}.jpg";
                    try
                    {
                        if (File.Exists(path + dt.Rows[i]["BJXA0106"].ToString()))
                        {
                            string sourceFileName = path + dt.Rows[i]["BJXA0106"].ToString();
                            File.Copy(sourceFileName, string.Concat(new string[] { this.path, @"\", this.ForderName, @"\pic\", dt.Rows[i]["BJXA0106"].ToString() }), true);
                        }
                        else if (File.Exists(path + guidPhotoName))
                        {
                            string sourceFileName = path + guidPhotoName;
                            File.Copy(sourceFileName, string.Concat(new string[] { this.path, @"\", this.ForderName, @"\pic\", guidPhotoName }), true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Copies photos of the persons in PersonIDs. path is the source folder (callers pass the
        /// 照片 folder under Constant.AppPath), and the destination is this.path\ForderName\pic,
        /// which must already exist.
        /// </summary>
        public void exportPhone(string path)
        {
            DataTable dt = new DataTable();
            try
            {
                // A failed query is swallowed and leaves the table empty, so no photo is copied.
                string cmdstr = "select * from a01 where a00 in (" + this.PersonIDs + ")";
                dt = DataSource.ExecuteQuery(cmdstr);
            }
            catch
            {
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Fallback name "{a00}.jpg", used only when the file named in BJXA0106 does
                    // not exist.
                    string guidPhotoName = "{" + dt.Rows[i]["a00"].ToString() + "}.jpg";
                    try
                    {
                        if (File.Exists(path + dt.Rows[i]["BJXA0106"].ToString()))
                        {
                            string sourceFileName = path + dt.Rows[i]["BJXA0106"].ToString();
                            // The copy keeps the source file name and overwrites an existing file.
                            // A failure on one person is ignored and the loop goes on.
                            File.Copy(sourceFileName, string.Concat(new string[] { this.path, @"\", this.ForderName, @"\pic\", dt.Rows[i]["BJXA0106"].ToString() }), true);
                        }
                        else if (File.Exists(path + guidPhotoName))
                        {
                            string sourceFileName = path + guidPhotoName;
                            File.Copy(sourceFileName, string.Concat(new string[] { this.path, @"\", this.ForderName, @"\pic\", guidPhotoName }), true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Downloads photos of the persons in PersonIDs with WebClient into the pic folder. The
        /// base address is picked by strDbType, and the person query uses the same connection
        /// choice as the other strDbType overloads.
        /// </summary>
        public void exportPhone4OtherDB(string strDbType)
        {
            SqlConnection selectConnection;
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBCONSTRSG"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrGZW"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrGZW"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("DBConStrRemote"))
                        {
                            selectConnection = new SqlConnection(ezWeb.Constant.s_ConstantHashtable["DBConStrRemote"].ToString());
                        }
                        else
                        {
                            selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrRemote"]);
                        }
                    }
                    else
                    {
                        selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                    }
                }
                else
                {
                    selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
                }
            }
            else
            {
                selectConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrQY"]);
            }
            string picPath = string.Empty;
            // Base address: "sg", "gzw" and "Remote" use their s_ConstantHashtable key or
            // AppSettings key, while "qy", null and other values use AppSettings "QYPicPath". A
            // missing setting yields "" or null; C# concatenation treats null as "", so the
            // address is then the bare file name.
            if (strDbType != null)
            {
                if (strDbType != "qy")
                {
                    if (strDbType == "sg")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("SGPICPATH"))
                        {
                            picPath = ezWeb.Constant.s_ConstantHashtable["SGPICPATH"].ToString();
                        }
                        else
                        {
                            picPath = ConfigurationSettings.AppSettings["SGPicPath"] ?? "";
                        }
                    }
                    else if (strDbType == "gzw")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("GZWPICPATH"))
                        {
                            picPath = ezWeb.Constant.s_ConstantHashtable["GZWPICPATH"].ToString();
                        }
                        else
                        {
                            picPath = ConfigurationSettings.AppSettings["GZWPICPATH"] ?? "";
                        }
                    }
                    else if (strDbType == "Remote")
                    {
                        if (ezWeb.Constant.s_ConstantHashtable.Contains("RemotePICPATH"))
                        {
                            picPath = ezWeb.Constant.s_ConstantHashtable["RemotePICPATH"].ToString();
                        }
                        else
                        {
                            picPath = ConfigurationSettings.AppSettings["RemotePicPath"] ?? "";
                        }
                    }
                    else
                    {
                        picPath = ConfigurationSettings.AppSettings["QYPicPath"] ?? "";
                    }
                }
                else
                {
                    picPath = ConfigurationSettings.AppSettings["QYPicPath"];
                }
            }
            else
            {
                picPath = ConfigurationSettings.AppSettings["QYPicPath"] ?? "";
            }
            WebClient webClient = new WebClient();
            DataTable table = new DataTable();
            try
            {
                string cmdstr = "select * from a01 where a00 in (" + this.PersonIDs + ")";
                table = DataSource.ExecuteQuery(cmdstr, selectConnection);
            }
            catch
            {
            }
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string fileName = table.Rows[i]["BJXA0106"].ToString();
                    string address = picPath + fileName;
                    string fileSave = string.Concat(new string[] { this.path, @"\", this.ForderName, @"\pic\", fileName });
                    try
                    {
                        // Each download failure is caught and discarded, so a missing photo leaves
                        // no record.
                        webClient.DownloadFile(address, fileSave);
                    }
                    catch (Exception exception)
                    {
                        string errorMessage = exception.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Edits one person's photo field in path\A01.xml. A guid starting with "*" clears BJXA0106
        /// on the row whose A00 equals the rest (case-sensitive). Otherwise the case-insensitive
        /// match gets "\pic\" + guid + ".jpg". Only the first match changes, and the file is
        /// rewritten even when nothing matched. An empty guid makes Substring throw.
        /// </summary>
        public void UpdatePhoneInfo(string path, string guid)
        {
            DataTable table = new DataTable();
            table.ReadXml(path + @"\A01.xml");
            int index = 0;
            if (guid.Substring(0, 1) == "*")
            {
                for (index = 0; index < table.Rows.Count; index++)
                {
                    if (table.Rows[index]["A00"].ToString() == guid.Substring(1, guid.Length - 1))
                    {
                        table.Rows[index]["BJXA0106"] = "";
                        break;
                    }
                }
            }
            else
            {
                for (index = 0; index < table.Rows.Count; index++)
                {
                    if (table.Rows[index]["A00"].ToString().ToUpper() == guid.ToUpper())
                    {
                        table.Rows[index]["BJXA0106"] = @"\pic\" + guid + ".jpg";
                        break;
                    }
                }
            }
            table.WriteXml(path + @"\A01.xml", XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// SQL for the move-file person list, ordered by 姓名: 编码, 姓名, 性别 through GB22611, and 出生日期
        /// in style 20 cut to 10 characters. per is inserted into the IN list as given.
        /// </summary>
        public static string getPersonAgentSqlForMove(string per)
        {
            return ("Select distinct A01.A00 as [编码], A01.A0101 as [姓名], GB22611_A0104.DmCpt as [性别], CONVERT(varchar(10),A0107, 20) as [出生日期]  From A01    Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   where a01.a00 in (" + per + ") Order By [姓名]");
        }

        /// <summary>
        /// Writes A01_Agent.xml for the move file: the person list plus seven added columns (学历,
        /// 学位, 党费截止日期, 民族, 调出时间, 调出组织, 调出组织电话). Each column is filled by one query per person,
        /// joining non-empty values with commas, so N persons cost 7N extra queries.
        /// </summary>
        private void exportRymd(string path, string PersonIDs)
        {
            string cmdstr = string.Empty;
            // The whole ID string gets a single pair of quotes: a becomes 'a'.
            string quotedPersonIds = "'" + PersonIDs + "'";
            cmdstr = getPersonAgentSqlForMove(quotedPersonIds);
            DataTable src = new DataTable();
            src = DataSource.ExecuteQuery(cmdstr);
            src.Columns.Add("学历");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string education = "";
                string educationSql = "select A01_Function.BJJA08_BJJA0801_Closed as BJJA0801 from a01 left join A01_Function on a01.A00 = A01_Function.A00 where a01.a00 = '" + src.Rows[m]["编码"].ToString() + "'";
                DataTable educationTable = DataSource.ExecuteQuery(educationSql);
                foreach (DataRow row in educationTable.Rows)
                {
                    if ((row["BJJA0801"].ToString() ?? "") != "")
                    {
                        if (education != "")
                        {
                            education = education + "," + row["BJJA0801"].ToString();
                        }
                        else
                        {
                            education = row["BJJA0801"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["学历"] = education;
            }
            src.Columns.Add("学位");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string degree = "";
                string degreeSql = "select A01_Function.BJJA08_BJJA0830_Closed as BJJA0830 from a01 left join A01_Function on a01.A00 = A01_Function.A00 where a01.a00 = '" + src.Rows[m]["编码"].ToString() + "'";
                DataTable degreeTable = DataSource.ExecuteQuery(degreeSql);
                foreach (DataRow row in degreeTable.Rows)
                {
                    if ((row["BJJA0830"].ToString() ?? "") != "")
                    {
                        if (degree != "")
                        {
                            degree = degree + "," + row["BJJA0830"].ToString();
                        }
                        else
                        {
                            degree = row["BJJA0830"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["学位"] = degree;
            }
            src.Columns.Add("党费截止日期");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string duesEndDate = "";
                // Takes, per person, the c04 row with the highest id and formats its C0411 in
                // style 20 cut to 10 characters.
                string duesEndDateSql = "select CONVERT(varchar(10) ,b.c0411, 20) as C0411 from a01 left join ( select c04.a00,C0411  from c04 inner join (select max(id) as  id ,a00 from c04   group by a00   ) c04b  on c04b.id=c04.id and c04b.a00=c04.a00  )  b on b.a00=a01.a00  where a01.a00 = '" + src.Rows[m]["编码"].ToString() + "'";
                DataTable duesEndDateTable = DataSource.ExecuteQuery(duesEndDateSql);
                foreach (DataRow row in duesEndDateTable.Rows)
                {
                    if ((row["C0411"].ToString() ?? "") != "")
                    {
                        if (duesEndDate != "")
                        {
                            duesEndDate = duesEndDate + "," + row["C0411"].ToString();
                        }
                        else
                        {
                            duesEndDate = row["C0411"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["党费截止日期"] = duesEndDate;
            }
            src.Columns.Add("民族");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string ethnicity = "";
                string ethnicitySql = "select GB3304.Dmcpt as A0117 from a01 left join GB3304 on GB3304.Dmcod = A01.A0117 where a01.a00 = '" + src.Rows[m]["编码"].ToString() + "'";
                DataTable ethnicityTable = DataSource.ExecuteQuery(ethnicitySql);
                foreach (DataRow row in ethnicityTable.Rows)
                {
                    if ((row["A0117"].ToString() ?? "") != "")
                    {
                        if (ethnicity != "")
                        {
                            ethnicity = ethnicity + "," + row["A0117"].ToString();
                        }
                        else
                        {
                            ethnicity = row["A0117"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["民族"] = ethnicity;
            }
            src.Columns.Add("调出时间");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string transferOutDate = "";
                string transferOutDateSql = "select CONVERT(varchar(10) ,C03.C0317, 20) as C0317 from C03 where C03.a00 = '" + src.Rows[m]["编码"].ToString() + "'";
                DataTable transferOutDateTable = DataSource.ExecuteQuery(transferOutDateSql);
                foreach (DataRow row in transferOutDateTable.Rows)
                {
                    if ((row["C0317"].ToString() ?? "") != "")
                    {
                        if (transferOutDate != "")
                        {
                            transferOutDate = transferOutDate + "," + row["C0317"].ToString();
                        }
                        else
                        {
                            transferOutDate = row["C0317"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["调出时间"] = transferOutDate;
            }
            src.Columns.Add("调出组织");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string transferOutOrgan = "";
                string transferOutOrganSql = "select dbo.D01_D0101_FullName(partymana.dmcod) as BJXA0112 from a01 left join partymana on partymana.dmcod = a01.bjxa0112 where a01.a00 = '" + src.Rows[m]["编码"].ToString() + "'";
                DataTable transferOutOrganTable = DataSource.ExecuteQuery(transferOutOrganSql);
                foreach (DataRow row in transferOutOrganTable.Rows)
                {
                    if ((row["BJXA0112"].ToString() ?? "") != "")
                    {
                        if (transferOutOrgan != "")
                        {
                            transferOutOrgan = transferOutOrgan + "," + row["BJXA0112"].ToString();
                        }
                        else
                        {
                            transferOutOrgan = row["BJXA0112"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["调出组织"] = transferOutOrgan;
            }
            src.Columns.Add("调出组织电话");
            for (int m = 0; m < src.Rows.Count; m++)
            {
                string transferOutOrganPhone = "";
                // The "=" subquery needs at most one a01_node_r row for the person; with more, SQL
                // Server raises an error, which is not caught in this method.
                string transferOutOrganPhoneSql = "select contactphone from z_nodetree where nodeid = (select nodeid from a01_node_r where a00 = '" + src.Rows[m]["编码"].ToString() + "')";
                DataTable transferOutOrganPhoneTable = DataSource.ExecuteQuery(transferOutOrganPhoneSql);
                foreach (DataRow row in transferOutOrganPhoneTable.Rows)
                {
                    if ((row["contactphone"].ToString() ?? "") != "")
                    {
                        if (transferOutOrganPhone != "")
                        {
                            transferOutOrganPhone = transferOutOrganPhone + "," + row["contactphone"].ToString();
                        }
                        else
                        {
                            transferOutOrganPhone = row["contactphone"].ToString() ?? "";
                        }
                    }
                }
                src.Rows[m]["调出组织电话"] = transferOutOrganPhone;
            }
            path = path + "/A01_Agent.xml";
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Selects persons rather than organisations: 编码, 姓名, and 变动类别 from zb60b through the
        /// person's c03 row with c0399 = 1.
        /// </summary>
        public static string getOrganAgentSql(string per)
        {
            return ("Select distinct A01.A00 as [编码], A01.A0101 as [姓名], Zb60b.Dmcpt as [变动类别] From A01  left join c03 on c03.a00 = a01.a00 and c0399 = 1 left join zb60b on zb60b.dmcod = c03.c0321  where a01.a00 in (" + per + ") Order By [姓名]");
        }

        /// <summary>
        /// Writes DwxxXML.xml: the person rows from getOrganAgentSql plus three added columns, and
        /// one extra row at the end holding only zwzz, dwrq and nodeid.
        /// </summary>
        public void exportDwxx(string path, string PersonIDs, string zwzz, string dwrq, string nodeid)
        {
            string cmdstr = string.Empty;
            string quotedPersonIds = "'" + PersonIDs + "'";
            cmdstr = getOrganAgentSql(quotedPersonIds);
            DataTable src = new DataTable("Dwxx");
            src = DataSource.ExecuteQuery(cmdstr);
            DataColumn column = new DataColumn("转往组织");
            src.Columns.Add(column);
            column = new DataColumn("调往日期");
            src.Columns.Add(column);
            column = new DataColumn("节点号");
            src.Columns.Add(column);
            DataRow row = src.NewRow();
            row["转往组织"] = zwzz;
            row["调往日期"] = dwrq;
            row["节点号"] = nodeid;
            src.Rows.Add(row);
            path = path + "/DwxxXML.xml";
            src.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Builds a person move package. The folder name is Fordername plus a name part plus the
        /// timestamp. It then writes DwxxXML.xml, A01_Agent.xml, ConfigFile.xml, one detail file
        /// per system "2000" A info set, the photos and the A info-set agent file, then zips the
        /// folder. Any exception returns null instead of the zip name.
        /// </summary>
        public string exportPersonMoveFile( string Fordername, string PersonIDs, string zwzz, string dwrq, string nodeid)
        {
            try
            {
                this.SystemID = "2000";
                string[] personIdArray = PersonIDs.Split(new char[] { ',' });
                string fordername = "未知";
                string firstPersonId = personIdArray[0].ToString();
                // The multi-person branch looks up the first id without its last character, while
                // the single-person branch uses it whole.
                string strA00 = firstPersonId.Substring(0, firstPersonId.Length-1);
                if (personIdArray.Length > 1)
                {
                    try
                    {
                        fordername = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + strA00.Replace("'", "''") + "'").ToString();
                    }
                    catch
                    {
                    }
                    fordername = "(" + fordername + "等人)";
                }
                else
                {
                    // No inner catch here, so a missing name fails the whole method through the
                    // outer catch.
                    fordername = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + firstPersonId.Replace("'", "''") + "'").ToString();
                    fordername = "(" + fordername + ")";
                }
                Fordername = Fordername + fordername + this.getNowdateTimeString();
                string exportFolder = this.path + @"\" + Fordername;
                Directory.CreateDirectory(exportFolder);
                Directory.CreateDirectory(exportFolder + @"\pic");
                string personInfos = InfsetDefineDao.GetAllInfsets("A", "2000");
                this.exportDwxx(exportFolder, PersonIDs, zwzz, dwrq, nodeid);
                this.exportRymd(exportFolder, PersonIDs);
                personInfos = personInfos.Replace("'", "");
                this.PersonInfos = CommonsMethod.AddSign(personInfos);
                // Quotes are removed before AddSign, after exportDwxx and exportRymd have already
                // used the raw string.
                PersonIDs = PersonIDs.Replace("'", "");
                this.PersonIDs = CommonsMethod.AddSign(PersonIDs);
                // Runs before any agent export in this flow, so ConfigFile.xml records whatever
                // counts the instance held, normally "".
                this.exportNODEInfo(exportFolder);
                this.exportOrganDetail(exportFolder, personInfos, "A00", this.PersonIDs);
                // Must come before exportPhone, which builds the pic destination from ForderName;
                // the files above were written through the local exportFolder instead.
                this.ForderName = Fordername;
                this.exportPhone(Constant.AppPath + @"\照片\");
                this.exportPersonInfoAgent(exportFolder);
                string[] patharr = new string[] { exportFolder, this.path + @"\" + this.ForderName + ".zip" };
                CompressData compressData = new CompressData();
                compressData.ZipFileMain(patharr);
                return (this.ForderName + ".zip");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Exposes the same field as MoveLog.
        /// </summary>
        public WriteLog _movelog
        {
            get
            {
                return this.movelog;
            }
            set
            {
                this.movelog = value;
            }
        }

        public string _DanweiIDs
        {
            get
            {
                return this.DanweiIDs;
            }
            set
            {
                this.DanweiIDs = value;
            }
        }

        public string _DanweiInfoAgentXMLName
        {
            get
            {
                return this.DanweiInfoAgentXMLName;
            }
            set
            {
                this.DanweiInfoAgentXMLName = value;
            }
        }

        public string _DanweiInfos
        {
            get
            {
                return this.DanweiInfos;
            }
            set
            {
                this.DanweiInfos = value;
            }
        }

        public string _DanweiXMLName
        {
            get
            {
                return this.DanweiXMLName;
            }
            set
            {
                this.DanweiXMLName = value;
            }
        }

        /// <summary>
        /// Last error text from the special detail export; this class never clears it.
        /// </summary>
        public string _err
        {
            get
            {
                return this.err;
            }
            set
            {
                this.err = value;
            }
        }

        /// <summary>
        /// Changing this after an export has started separates later files and the zip name from
        /// the folder already created.
        /// </summary>
        public string _ForderName
        {
            get
            {
                return this.ForderName;
            }
            set
            {
                this.ForderName = value;
            }
        }

        public string _nodeName
        {
            get
            {
                return this.nodeName;
            }
            set
            {
                this.nodeName = value;
            }
        }

        public string _OrganCount
        {
            get
            {
                return this.OrganCount;
            }
            set
            {
                this.OrganCount = value;
            }
        }

        public string _OrganIDs
        {
            get
            {
                return this.OrganIDs;
            }
            set
            {
                this.OrganIDs = value;
            }
        }

        public string _OrganInfoAgentXMLName
        {
            get
            {
                return this.OrganInfoAgentXMLName;
            }
            set
            {
                this.OrganInfoAgentXMLName = value;
            }
        }

        public string _OrganInfos
        {
            get
            {
                return this.OrganInfos;
            }
            set
            {
                this.OrganInfos = value;
            }
        }

        public string _OrganXMLName
        {
            get
            {
                return this.OrganXMLName;
            }
            set
            {
                this.OrganXMLName = value;
            }
        }

        public string _PersonCount
        {
            get
            {
                return this.PersonCount;
            }
            set
            {
                this.PersonCount = value;
            }
        }

        /// <summary>
        /// Raw SQL text; setting it replaces the whole IN-list body or subquery used by the export
        /// methods.
        /// </summary>
        public string _PersonIDs
        {
            get
            {
                return this.PersonIDs;
            }
            set
            {
                this.PersonIDs = value;
            }
        }

        public string _PersonInfoAgentXMLName
        {
            get
            {
                return this.PersonInfoAgentXMLName;
            }
            set
            {
                this.PersonInfoAgentXMLName = value;
            }
        }

        public string _PersonInfos
        {
            get
            {
                return this.PersonInfos;
            }
            set
            {
                this.PersonInfos = value;
            }
        }

        public string _PersonXMLName
        {
            get
            {
                return this.PersonXMLName;
            }
            set
            {
                this.PersonXMLName = value;
            }
        }

        public string _SystemID
        {
            get
            {
                return this.SystemID;
            }
            set
            {
                this.SystemID = value;
            }
        }

        public bool _TSsige
        {
            get
            {
                return this.TSsige;
            }
            set
            {
                this.TSsige = value;
            }
        }

        public string _UnitCount
        {
            get
            {
                return this.UnitCount;
            }
            set
            {
                this.UnitCount = value;
            }
        }


        /// <summary>
        /// Stored in ConfigFile.xml and checked by exportPersonForPinkunDy to pick the flow-in
        /// folder name.
        /// </summary>
        public CommonsMethod.BagSource BagSource
        {
            get
            {
                return this.bagsource;
            }
            set
            {
                this.bagsource = value;
            }
        }

        /// <summary>
        /// Checked only by the entry points listed at the exportPic field.
        /// </summary>
        public bool ExportPic
        {
            get
            {
                return this.exportPic;
            }
            set
            {
                this.exportPic = value;
            }
        }

        public WriteLog MoveLog
        {
            get
            {
                return this.movelog;
            }
            set
            {
                this.movelog = value;
            }
        }

        /// <summary>
        /// Must be set before any export, because every folder, photo and zip path starts from it.
        /// </summary>
        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        /// <summary>
        /// Value written to ConfigFile.xml; exportPersonSingle sets it to "1".
        /// </summary>
        public string PersonSingle
        {
            get
            {
                return this.personsingle;
            }
            set
            {
                this.personsingle = value;
            }
        }
        /// <summary>
        /// Timestamp used in folder names: year-month-day-hour-minute-second, joined by "-" without
        /// zero padding. Hour 9 and minute 5 appear as "-9-5-".
        /// </summary>
        public string getNowdateTimeString()
        {
            return (DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second);
        }

        /// <summary>
        /// Short year.month.day stamp, also unpadded; only the first argument-taking constructor
        /// uses it.
        /// </summary>
        public string getNormalNowdateTimeString()
        {
            return (DateTime.Now.Year + "." + DateTime.Now.Month + "." + DateTime.Now.Day);
        }
   
    }
}
