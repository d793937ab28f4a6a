/*
 * Builds editable agent XML tables from the exported data XML files in one folder and merges the
 * edited values back. FromXML derives A01_Agent, B01_Agent, ZB02_Agent, PARTYMANA_Agent and
 * D01_Agent from A01/A02, B01/B99 and D01, skipping any agent file that already exists, and it
 * runs PartyMana_Agent before D01_Agent because the latter reads PARTYMANA_Agent.xml. The
 * string[,] mapping fields drive both directions: each row pairs an agent column caption with a
 * data column and a code dictionary, and getDmcod turns codes into captions by querying that
 * dictionary. ToXML and ToXMLWithOutPerson read agent files back and overwrite matching rows in
 * A01.xml, B01.xml and B99.xml, while ChengeXml rewrites date, boolean and string values in every
 * file of the folder. All methods share the folder path, the FileName list and the log opened on
 * agent.txt.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using System.Xml.Schema;
using Microsoft.Win32;
using NHibernate;
using NHibernate.Cfg;
using System.IO;
namespace SolraDex.DataMove.Data 
{
    /// <summary>
    /// Holds no database connection of its own; every dictionary lookup goes through
    /// DataSource.ExecuteQuery, and every file is addressed relative to path.
    /// </summary>
    public class CheckAgent
    {
        /// <summary>
        /// Folder holding both the data XML files and the agent files; FileEXT and every read and
        /// write combine bare file names with it.
        /// </summary>
        string path = null;
        /// <summary>
        /// Agent file names indexed by kind: 0 A01, 1 B01, 2 D01, 3 ZB02, 4 PARTYMANA. The
        /// generators use each name both as the output file name and as the written table name.
        /// </summary>
        string[] FileName = null;
        /// <summary>
        /// Stays empty unless the two-argument constructor sets it; getDmcod's "jb03" branch
        /// returns an empty string while it is empty, and otherwise filters the dictionary by
        /// NodeID equal to this value.
        /// </summary>
        string sesstionID = "";
        /// <summary>
        /// Each row is {agent caption, A01 column, dictionary table}. A row whose column is empty
        /// is a display column: A01_Agent fills it with getDmcod(previous row's dictionary,
        /// previous row's value), so the "性别" row looks up the A0104 value in GB22611. Length/3
        /// gives the row count, since a [n,3] array has Length 3n.
        /// </summary>
        string[,] Aa01 = { /*补录的字段，理睬数据库中的字段。临时表中如果是字典表需要再加注释*/ 
                            {"编码","A00",""},
                            { "姓名", "A0101",""},
                            { "性别代码", "A0104","GB22611"},
                            { "性别", "","" },
                            { "出生日期", "A0107","" },
                            {"民族代码","A0117","GB3304"},
                            { "民族", "","" },
                            { "工作岗位代码","BJXA0101","ZB80"},
                            { "工作岗位", "","" },
                            { "政治面貌代码", "A0141","GB4762"},
                            { "政治面貌", "","" },
                            { "参加组织日期", "A0144","" },
                            {"BJXA0112","BJXA0112","PartyMana"},
                            { "原党组织名称", "",""},
                            {"BJXA0111","BJXA0111","JB007"},
                            { "党员管理分类", "",""},
                            {"支部内人员排序","BJXA0113",""},
                            { "干部类别代码", "BJXA0109","BJ015"},
                            { "干部类别", "","" },
                            { "人员管理分类代码", "BJXA0110","JB03"},
                            { "人员管理分类", "","" },
                            { "主要任职单位代码", "BJXA0118","ZB02"},
                            { "主要任职单位", "","" },
                            { "人事关系所在单位代码", "A0157B","ZB02"},
                            { "人事关系所在单位", "","" } 
                        };
        /// <summary>
        /// Same layout as Aa01 for the A02 columns appended to A01_Agent; A01_Agent fills these
        /// from the person's first matching A02 row only.
        /// </summary>
        string[,] Aa02 = {
                            { "任职机构代码", "A0201B","ZB02"},
                            { "任职机构", "","" },
                            { "职务代码", "A0221","ZB09"},
                            { "职务", "","" },
                            { "任职状态代码", "A0255","ZB14"},
                            { "任职状态", "","" }
                        };
        /// <summary>
        /// Same layout, mapping B01 columns into B01_Agent; each of the three code rows that names
        /// a dictionary is followed by its display row.
        /// </summary>
        string[,] Ab01 = {
                            { "单位ID", "B00","" },
                            { "单位编码", "B0114","" },
                            { "单位名称", "B0101","" },
                            { "单位简称", "B0104",""},
                            { "任免表中单位名称", "B0107","" },
                            { "单位常用缩名", "B0108",""},
                            { "上级单位代码", "B0157B","ZB02"},
                            { "上级单位名称", "","" },
                            { "单位性质类别代码", "B0131","ZB04"},
                            { "单位性质类别", "","" },
                            { "党管单位标示", "BJXB0198",""},
                            { "隶属单位代码", "B0144B","ZB02"},
                            { "隶属单位", "","" },
                           };
        /// <summary>
        /// Rows of {ZB02_Agent column, B01 column, third slot}; ZB02_Agent reads only the first two
        /// slots.
        /// </summary>
        string[,] Azb02 = {
                            {"DmCod","B00",""},
                            {"DmCpt","B0101",""},
                            {"DmAbr1","B0104",""},
                            {"DmAbr2","B0107",""},
                            {"InpAbr","B0108",""}
                        };
        /// <summary>
        /// Rows of {PARTYMANA_Agent column, D01 column, third slot}; the lowercase "d00" still
        /// resolves because DataRow lookup by column name falls back to a case-insensitive match.
        /// </summary>
        string[,] Aparty = {
                            {"DmCod","d00",""},
                            {"DmCpt","D0101",""},
                            {"DmAbr1","D0104",""}
                        };
        /// <summary>
        /// B99 columns appended to B01_Agent after the Ab01 columns; B01_Agent takes them from the
        /// first B99 row with the same B00.
        /// </summary>
        string[,] Ab99 = {
                            { "控制控股情况代码", "B9907","ZB90"},
                            { "控制控股情况", "","" },
                            { "城市街道社区镇乡建制村标识代码", "B9917","BJ520"},
                            { "城市街道社区镇乡建制村标识", "","" }
                        };
        /// <summary>
        /// D01 columns for D01_Agent in the same layout; the two display rows resolve the D0127 and
        /// D0114 codes through their dictionaries.
        /// </summary>
        string[,] Ad01 = {
                            { "组织ID", "D00","" },
                            { "党组织名称", "D0101","" },
                            { "党组织简称", "D0104",""},
                            { "上一级党组织代码", "D0127","PartyManaA"},
                            { "上一级党组织", "","" },
                            { "组织类别代码", "D0121","ZB62"},
                            { "组织类别", "","" },
                            { "党组织所在单位代码", "D0114","ZB02A"},
                            { "党组织所在单位", "","" }
                        };

        /// <summary>
        /// Merge map for A01_AgentToxml: {agent caption, A01 column, scratch}. The third slot
        /// starts with a dictionary name but is overwritten with the current agent row's value
        /// during a merge, and the column slot is blanked for captions the agent file lacks.
        /// Because this is an instance field, both changes persist into later calls on the same
        /// object.
        /// </summary>
        string[,] Ba01 = {  /*临时表中需要存在的字段，待补充。发给代理的字段。及补录信息中的字段*/ 
                            { "BJXA0111", "BJXA0111","JB007"},
                            { "BJXA0112","BJXA0112","PartyMana"},
                            { "干部类别代码", "BJXA0109","BJ015"},
                            { "人员管理分类代码", "BJXA0110","JB03"},
                            { "主要任职单位代码", "BJXA0118","ZB02"},
                            { "人事关系所在单位代码", "A0157B","ZB02"},
                        };
        string[,] Ba02 = {
                            { "任职机构代码", "A0201B","ZB02"},
                            { "职务代码", "A0221","ZB09"},
                            { "任职状态代码", "A0255","ZB14"}
                        };
        /// <summary>
        /// Merge map for B01_AgentToxml: {agent caption, B01 column, value}. The third slot is
        /// overwritten with each agent row's value before it is written to B01, so the dictionary
        /// names are gone after the first merged row.
        /// </summary>
        string[,] Bb01 = {
                            { "单位编码", "B0114",""},
                            { "上级单位代码", "B0157B","ZB02"},
                            { "单位性质类别代码", "B0131","ZB04"},
                            { "党管单位标示", "BJXB0198",""},
                            { "隶属单位代码", "B0144B","ZB02"}
                        };
        /// <summary>
        /// Used like Bb01, but its values go into the matching B99 row.
        /// </summary>
        string[,] Bb99 = {
                            { "控制控股情况代码", "B9907","ZB90"},
                            { "城市街道社区镇乡建制村标识代码", "B9917","BJ520"}
                        };
        /// <summary>
        /// Log opened on agent.txt by both constructors; every method reports progress and caught
        /// exceptions through it instead of throwing.
        /// </summary>
        private WriteLog log;
 
        /// <summary>
        /// A missing folder is only logged; the object is still built, and later calls then find
        /// none of their files and log each one as absent.
        /// </summary>
        public CheckAgent(string path)
        {
            log = new WriteLog("agent.txt");
            this.path = path;
            FileName = new String[5];
            FileName[0] = "A01_Agent.xml";
            FileName[1] = "B01_Agent.xml";
            FileName[2] = "D01_Agent.xml";
            FileName[3] = "ZB02_Agent.xml";
            FileName[4] = "PARTYMANA_Agent.xml";

            if (!Directory.Exists(path)) log.WriteLoge("传入的路径信息错误");          
        }
        /// <summary>
        /// Same as the one-argument constructor, plus the session id used by the "jb03" dictionary
        /// lookup.
        /// </summary>
        public CheckAgent(string path, string SesstionID)
        {
            log = new WriteLog("agent.txt");
            this.path = path;
            FileName = new String[5];
            FileName[0] = "A01_Agent.xml";
            FileName[1] = "B01_Agent.xml";
            FileName[2] = "D01_Agent.xml";
            FileName[3] = "ZB02_Agent.xml";
            FileName[4] = "PARTYMANA_Agent.xml";
            sesstionID = SesstionID;
            if (!Directory.Exists(path)) log.WriteLoge("传入的路径信息错误");
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        private bool FileEXT(string filename)
        {
            // Checks a bare file name inside path; all callers pass bare names such as "B01.xml".
            return File.Exists(Path.Combine(path, filename));
        }

        /// <summary>
        /// Merges each edited agent file back into its data file, in the order A01, B01, D01. A
        /// missing agent file is logged and counts as success, so the result is false only when a
        /// merge method reports failure or an exception escapes to the catch below.
        /// </summary>
        public bool ToXML()
        { 
            // Flags start true so that a skipped kind does not turn the combined result false.
            bool value1=true, value2=true, value3=true;
            try
            {
                /*思路分别执行a01,b01,d01的agent_toxml功能*/
                log.WriteLoge("现在开始从代理补录信息到数据xml。");
                if (FileEXT(FileName[0]))
                {
                    value1 = A01_AgentToxml();
                    if(!value1){}
                }
                else { log.WriteLoge(FileName[0]+" 不存在 "); }
                if (FileEXT(FileName[1]))
                {
                    value2 = B01_AgentToxml();
                    if (!value2) { }
                }
                else { log.WriteLoge(FileName[1] + "不存在 "); }
                if (FileEXT(FileName[2]))
                {
                    value3 = D01_AgentToxml();
                    if (!value3) { }
                }
                else { log.WriteLoge(FileName[2] + " 不存在 "); }
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message.ToString());
                return false;
            }
            return value1 & value2 & value3;
        }

        /// <summary>
        /// Same as ToXML without the A01 merge, so A01.xml is left untouched.
        /// </summary>
        public bool ToXMLWithOutPerson()
        {
            bool value2 = true, value3 = true;
            try
            {
                /*思路分别执行b01,d01的agent_toxml功能*/
                log.WriteLoge("现在开始从代理补录信息到数据xml。");
                if (FileEXT(FileName[1]))
                {
                    value2 = B01_AgentToxml();
                    if (!value2) { }
                }
                else { log.WriteLoge(FileName[1] + "不存在 "); }
                if (FileEXT(FileName[2]))
                {
                    value3 = D01_AgentToxml();
                    if (!value3) { }
                }
                else { log.WriteLoge(FileName[2] + " 不存在 "); }
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message.ToString());
                return false;
            }
            return  value2 & value3;
        }
        
        /// <summary>
        /// Generates every agent file that is not yet present; an existing agent file is never
        /// overwritten, only logged. ZB02 and PARTYMANA are built before D01 because D01_Agent
        /// reads PARTYMANA_Agent.xml and gives up when it is missing.
        /// </summary>
        public bool FromXML()
        {
            bool value1 = true, value2 = true, value3 = true,value4=true,value5=true;
            try
            {
                // Deleting an agent file makes the next call regenerate it from the current data
                // files.
                if (!FileEXT(FileName[0]))
                {
                    value1 = A01_Agent();
                    if (!value1) { }
                }
                else { log.WriteLoge(FileName[0] + " 已经存在 "); }
                if (!FileEXT(FileName[1]))
                {
                    value2 = B01_Agent();
                    if (!value2) { }
                }
                else { log.WriteLoge(FileName[1] + " 已经存在 "); }
                if (!FileEXT(FileName[3]))
                {
                    value4 = ZB02_Agent();
                    if (!value4) { }
                }
                else { log.WriteLoge(FileName[3] + " 已经存在 "); }
                if (!FileEXT(FileName[4]))
                {
                    value5 = PartyMana_Agent();
                    if (!value5) { }
                }
                else { log.WriteLoge(FileName[4] + " 已经存在 "); }
                if (!FileEXT(FileName[2]))
                {
                    value3 = D01_Agent();
                    if (!value3) {  }
                }
                else { log.WriteLoge(FileName[2] + " 已经存在 "); }
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message.ToString());
                return false;
            }
            return value1 & value2 & value3 & value4 & value5;
        }
        /// <summary>
        /// 生产zb02_agent基础数据
        /// </summary>
        public bool ZB02_Agent()
        {

            // Builds ZB02_Agent.xml as a code dictionary with one row per B01 unit. The five Azb02
            // columns come from B00, B0101, B0104, B0107 and B0108, and any of them that is empty
            // falls back to the unit name in B0101; a unit with an empty B0104 gets its B0101 text
            // as DmAbr1. The seven columns added after them receive fixed values in declaration
            // order.
            log.WriteLoge("ZB02_Agent生成开始");
            bool value = false;
            if (!FileEXT("B01.xml"))
            {
                log.WriteLoge("B01.XML的数据文件不存在，ZB02_agent生成失败");
                return false;
            }             

            try
            {
                #region zb02_agent
                //把B01转换成datasource
                DataTable dtAgent = new DataTable();
                DataSet dsB01 = new DataSet();
                DataTable dtB01 = new DataTable();
                // ReadSchema applies the schema embedded in the file, so column types follow what
                // was written with WriteSchema; only the first table of the set is used.
                dsB01.ReadXml(Path.Combine(path, "B01.xml"), XmlReadMode.ReadSchema);
                dtB01 = dsB01.Tables[0];
                int i;
                for (i = 0; i < Azb02.Length / 3; i++)
                {
                    dtAgent.Columns.Add(Azb02[i, 0]);
                }
                dtAgent.Columns.Add("DmHnd");
                dtAgent.Columns.Add("InpFrq");
                dtAgent.Columns.Add("YesPrv");
                dtAgent.Columns.Add("Attribute");
                dtAgent.Columns.Add("IsCanUse");
                dtAgent.Columns.Add("DmGrp");
                dtAgent.Columns.Add("DmLevCod");
                
                // One array is reused for every row; Rows.Add copies its values into a new row, so
                // overwriting the array on the next pass does not change rows already added.
                string[] saColumn = new string[dtAgent.Columns.Count];
                foreach (DataRow dr in dtB01.Rows)
                {
                    i = 0;
                    for (int j = 0; j < Azb02.Length / 3; j++)
                    {
                        // The fallback also applies to DmCod: an empty B00 is replaced by the unit
                        // name.
                        if (dr[Azb02[j, 1]].ToString() == "")
                        {
                            saColumn[i++] = dr["B0101"].ToString();
                        }
                        else
                        {
                            saColumn[i++] = dr[Azb02[j, 1]].ToString();
                        }
                    }

                    // These seven values must stay in the same order as the Columns.Add calls
                    // above because the row is filled by position: DmHnd "", InpFrq "0", YesPrv
                    // "1", Attribute "7", IsCanUse "1", DmGrp "zb02", DmLevCod "".
                    saColumn[i++] = "";
                    saColumn[i++] = "0";
                    saColumn[i++] = "1";
                    saColumn[i++] = "7";
                    saColumn[i++] = "1";
                    saColumn[i++] = "zb02";
                    saColumn[i++] = "";
                    dtAgent.Rows.Add(saColumn);
                }

                // Rows are written as elements named after TableName, here the agent file name
                // itself.
                dtAgent.TableName = FileName[3];
                dtAgent.WriteXml(Path.Combine(path, FileName[3]), XmlWriteMode.WriteSchema);
                log.WriteLoge("zb02_agent生成成功！");
                value = true;
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure, such as a B01 column named in Azb02 being absent, is logged and the
                // method returns false; nothing is written when it happens before WriteXml.
                log.WriteLoge("zb02_agent生成失败" + ex.Message.ToString());
            }
            finally { }
            return value;
        }
        /// <summary>
        /// 生产PARTYMANA_agent基础数据，和a01_agent/b01_agent不同，这个单独处理
        /// </summary>
        public bool PartyMana_Agent()
        {
            // Builds PARTYMANA_Agent.xml as a dictionary with one row per D01 organisation: DmCod,
            // DmCpt and DmAbr1 come from D00, D0101 and D0104 with no fallback, and the eleven
            // columns after them get fixed values except Flag.
            log.WriteLoge("PartyMana_Agent生成开始");
            bool value = false;
            if (!FileEXT("D01.xml"))
            {
                log.WriteLoge("D01.XML的数据文件不存在，PartyMana_Agent生成失败");
                return false;
            }

            try
            {
                #region partymana_agent
                //把D01转换成datasource
                DataTable dtAgent = new DataTable();
                DataSet dsD01 = new DataSet();
                DataTable dtD01 = new DataTable();
                dsD01.ReadXml(Path.Combine(path, "D01.xml"), XmlReadMode.ReadSchema);
                dtD01 = dsD01.Tables[0];
                int i;
                for (i = 0; i < Aparty.Length / 3; i++)
                {
                    dtAgent.Columns.Add(Aparty[i, 0]);
                }
                dtAgent.Columns.Add("DmLevCod");
                dtAgent.Columns.Add("DmGrp");
                dtAgent.Columns.Add("DmAbr2");
                dtAgent.Columns.Add("InpAbr");
                dtAgent.Columns.Add("DmHnd");
                dtAgent.Columns.Add("InpFrq");
                dtAgent.Columns.Add("IsCanUse");
                dtAgent.Columns.Add("YesPrv");
                dtAgent.Columns.Add("Flag");
                dtAgent.Columns.Add("Attribute");
                dtAgent.Columns.Add("CanMana");
                
                // Shared row buffer, refilled in full on every pass before Rows.Add copies it.
                string[] dr1 = new string[dtAgent.Columns.Count];
                foreach (DataRow dr in dtD01.Rows)
                {
                    i = 0;
                    for (int j = 0; j < Aparty.Length / 3; j++)
                    {

                        dr1[i++] = dr[Aparty[j, 1]].ToString();
                    }


                    // Positional values for DmLevCod, DmGrp, DmAbr2, InpAbr, DmHnd, InpFrq,
                    // IsCanUse and YesPrv, in declaration order.
                    dr1[i++] = "";
                    dr1[i++] = "PartyMana";
                    dr1[i++] = "";
                    dr1[i++] = "";
                    dr1[i++] = "";
                    dr1[i++] = "0";
                    dr1[i++] = "1";
                    dr1[i++] = "1";
                    // Flag is "1" only when D0121 is exactly "631" or "632"; any other value,
                    // including an empty one, gives "0". "d0121" resolves to D0121 through the
                    // case-insensitive fallback of the column lookup.
                    if (dr["d0121"].ToString() == "631" || dr["d0121"].ToString() == "632")
                    {
                        dr1[i++] = "1";
                    }
                    else
                    {
                        dr1[i++] = "0";
                    }
                    // Attribute and CanMana, the last two declared columns.
                    dr1[i++] = "7";
                    dr1[i++] = "1";
                    dtAgent.Rows.Add(dr1);
                }

                dtAgent.TableName = FileName[4];
                dtAgent.WriteXml(Path.Combine(path, FileName[4]), XmlWriteMode.WriteSchema);
                log.WriteLoge("PartyMana_Agent生成成功！");
                value = true;
                #endregion
            }
            catch (Exception ex)
            {
                log.WriteLoge("PartyMana_Agent生成失败" + ex.Message.ToString());
            }
            finally { }
            return value;
        }
        /// <summary>
        /// 把导出的xml文件中各种类型的值符合sqlserver数据库中的标准。
        /// </summary>
        public bool ChengeXml()
        {
            // For each file it first streams the content to collect the names of elements declared
            // as xs:dateTime, xs:boolean or xs:string, then loads the whole file into an
            // XmlDocument, changes every element with one of those names and saves it over the
            // original. Errors are logged per name or per file and never stop the loop; the method
            // returns true whenever it gets past listing the folder.
            bool value = false;
            string strDateTime = "",strBool="", strString = "", strGuid = "";
            string[] xmlPath = null;
            string[] datatimearray = null;
            // Every file in the folder is processed regardless of extension, including agent
            // files; a file that is not XML fails to load and only produces a log entry.
            xmlPath = Directory.GetFiles(path);
            if (xmlPath != null && xmlPath.Length > 0)
            {
                #region 开始转换数据
                foreach (string fileName in xmlPath)
                {
                    try
                    {
                        // The name lists are reset per file, since each file carries its own
                        // schema.
                        strDateTime = ""; strBool = ""; strString = ""; strGuid = "";
                        log.WriteLoge("正在验证："+fileName);
                        XmlTextReader xr = new XmlTextReader(fileName);
                        xr.XmlResolver = null;

                        while (xr.Read())
                        {
                            try
                            {
                                XmlNodeType xt = xr.NodeType;
                                if (xt == XmlNodeType.Element)
                                {
                                    // Only elements carrying a type attribute are considered, such
                                    // as the xs:element declarations of an embedded schema; their
                                    // name attribute is the column name later used as a tag.
                                    if (xr.GetAttribute("type") != null)
                                    {
                                        // The type is lower-cased, so "xs:dateTime" matches the
                                        // "xs:datetime" case. Names are collected as a
                                        // comma-terminated list such as "A,B,".
                                        switch (xr.GetAttribute("type").ToLower())
                                        {
                                            case "xs:datetime":
                                                strDateTime += xr.GetAttribute("name").ToString() + ",";
                                                break;
                                            case "xs:boolean":
                                                strBool += xr.GetAttribute("name").ToString() + ",";
                                                break;
                                            case "xs:string":
                                                strString += xr.GetAttribute("name").ToString() + ",";
                                                break;
                                            case "xs:guid":
                                                strGuid += xr.GetAttribute("name").ToString() + ",";
                                                break;

                                        }
                                    }
                                }
                            }
                            catch (Exception ex) { log.WriteLoge(ex.Message.ToString()); }

                        }
                        // The file is read a second time as a full DOM while the streaming reader
                        // is still open.
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        xDoc.Load(fileName);
                        // Length - 1 > 0 holds once at least one name and its trailing comma were
                        // collected; the trailing comma is cut off before splitting.
                        if (strDateTime.Length - 1 > 0)
                        {
                            #region 转换时间类型
                            strDateTime = strDateTime.Substring(0, strDateTime.Length - 1);
                            for (int j = 0; j < strDateTime.Split(',').Length; j++)
                            {
                                try
                                {
                                    // GetElementsByTagName matches by element name across the
                                    // whole document, so every row's value for that column is
                                    // visited.
                                    XmlNodeList xnl = xDoc.GetElementsByTagName(strDateTime.Split(',')[j].ToString());
                                    foreach (XmlNode xnd in xnl)
                                    {
                                        // Values already containing "T" are taken as full
                                        // date-times and left alone. Others are split on "-",
                                        // month and day are padded to two digits and a midnight
                                        // time is appended: "2001-3-5" becomes
                                        // "2001-03-05T00:00:00". A value with fewer than three
                                        // parts throws, the catch below logs it, and the remaining
                                        // elements of that name stay as they are.
                                        if (xnd.InnerText != "" && xnd.InnerText.ToString().IndexOf("T") < 0)
                                        {
                                            datatimearray = xnd.InnerText.Split('-');
                                            if (datatimearray != null)
                                            {
                                                if (datatimearray[1].Length < 2)
                                                    datatimearray[1] = "0" + datatimearray[1].ToString();
                                                if (datatimearray[2].Length < 2)
                                                    datatimearray[2] = "0" + datatimearray[2].ToString();
                                            }
                                            xnd.InnerText = datatimearray[0] + "-" + datatimearray[1] + "-" + datatimearray[2] + "T00:00:00";                                            
                                        }
                                    }
                                }
                                catch (Exception ex) { log.WriteLoge(ex.Message.ToString()); }
                            }
                            #endregion
                        }
                        if (strBool.Length - 1 > 0)
                        {
                            #region 转换bool类型
                            strBool = strBool.Substring(0, strBool.Length - 1);
                            for (int j = 0; j < strBool.Split(',').Length; j++)
                            {
                                try
                                {
                                    XmlNodeList xnl = xDoc.GetElementsByTagName(strBool.Split(',')[j].ToString());
                                    foreach (XmlNode xnd in xnl)
                                    {
                                        // Only the exact lowercase "true" and "false" are kept,
                                        // with the first letter raised to give "True" and "False";
                                        // every other value, including "True" or "1", is cleared
                                        // to empty.
                                        if (xnd.InnerText != "" && (xnd.InnerText == "true" || xnd.InnerText == "false"))
                                        {
                                            // Replacing every 't' and 'f' touches only the first
                                            // letter here, because "true" holds one 't' and no
                                            // 'f', and "false" holds one 'f' and no 't'.
                                            xnd.InnerText = xnd.InnerText.Replace("t".ToCharArray()[0], "T".ToUpper().ToCharArray()[0]);
                                            xnd.InnerText = xnd.InnerText.Replace("f".ToCharArray()[0], "F".ToUpper().ToCharArray()[0]);
                                        }
                                        else
                                        {
                                            xnd.InnerText = "";
                                        }
                                    }
                                }
                                catch (Exception ex) { log.WriteLoge(ex.Message.ToString()); }
                            }
                            #endregion
                        }
                        if (strString.Length - 1 > 0)
                        {
                            #region 转换string类型
                            strString = strString.Substring(0, strString.Length - 1);
                            for (int j = 0; j < strString.Split(',').Length; j++)
                            {
                                try
                                {
                                    XmlNodeList xnl = xDoc.GetElementsByTagName(strString.Split(',')[j].ToString());
                                    foreach (XmlNode xnd in xnl)
                                    {
                                        // Removes ASCII and full-width round brackets, angle
                                        // brackets, book-title marks, and the listed full stop,
                                        // exclamation mark, enumeration comma and full-width comma
                                        // characters from non-empty text; ASCII commas and all
                                        // other characters are kept.
                                        if (xnd.InnerText != "")
                                        {
                                            xnd.InnerText = xnd.InnerText.Replace("(", "").Replace(")", "").Replace("（", "").Replace("）", "");
                                            xnd.InnerText = xnd.InnerText.Replace("<", "").Replace(">", "").Replace("《", "").Replace("》", "");
                                            xnd.InnerText = xnd.InnerText.Replace("。", "").Replace("!", "").Replace("、", "").Replace("，", "").Replace("！", "");
                                        }
                                        else
                                        {
                                            xnd.InnerText = "";
                                        }
                                    }
                                }
                                catch (Exception ex) { log.WriteLoge(ex.Message.ToString()); }
                            }
                            #endregion
                        }
                        // The reader must be closed before saving, because it still holds the same
                        // file open and the save writes over it.
                        xr.Close();
                        xDoc.Save(fileName);
                    }
                    catch (Exception ex)
                    {
                        log.WriteLoge(ex.Message.ToString());
                    }
                }
                #endregion
            }
           
            return true;
        }
        /// <summary>
        /// 从agent格式转换到数据xml
        /// </summary>
        private bool A01_AgentToxml()
        {
            // Merges A01_Agent.xml back into A01.xml: each agent row is matched to the A01 row
            // whose A00 equals its "编码" value, and the Ba01 columns are copied into it with
            // per-column rules. A01.xml is rewritten once after all rows, so a failure before that
            // leaves the file unchanged and returns false.
            log.WriteLoge("A01_Agent补录开始");
            bool value = false;
            if (!FileEXT("A01.xml"))
            {
                log.WriteLoge("a01的数据文件不存在，a01_agent补录失败");
                return false;
            }
            
            try
            {
                #region a01_agent
                DataTable dtAgent = new DataTable();
                DataSet dsA01 = new DataSet();
                DataTable dtA01 = new DataTable();
                dsA01.ReadXml(Path.Combine(path, "A01.xml"), XmlReadMode.ReadSchema);
                dtA01 = dsA01.Tables[0];

                DataSet dsA01_Agent = new DataSet();
                dsA01_Agent.ReadXml(Path.Combine(path, "A01_Agent.xml"), XmlReadMode.ReadSchema);
                dtAgent = dsA01_Agent.Tables[0];
                int num = 0;
                num =  Ba01.Length / 3;
                // Captions missing from the agent file get an empty target column, which makes
                // every later branch skip them.
                for (int j = 0; j < num; j++)
                {
                    if (!dtAgent.Columns.Contains(Ba01[j, 0]))
                    { 
                        Ba01[j, 1] = "";
                        Ba01[j, 2] = "";
                    }
                }
                foreach (DataRow dr1 in dtAgent.Rows)
                {
                    string code = dr1["编码"].ToString();

                    // Loads the current row's values into the scratch slots; entries blanked above
                    // keep an empty value.
                    for (int j = 0; j < Ba01.Length / 3; j++)
                    {
                        if (Ba01[j, 1] != "")
                            Ba01[j, 2] = dr1[Ba01[j, 0]].ToString();
                    }

                    // Only an exact single match is updated; zero or several matches are logged
                    // with the code and name and the row is skipped.
                    DataRow[] dr_a01 = dtA01.Select("a00 ='" + code + "'");
                    
                    if (dr_a01.Length == 1)
                    {
                        for (int j = 0; j < Ba01.Length / 3; j++)
                        {
                            // An empty BJXA0112 value is not written, so an existing value in A01
                            // survives a blank cell.
                            if (Ba01[j, 1] == "BJXA0112" && Ba01[j, 2] == "") 
                            { 
                                
                            }else if (Ba01[j, 1] == "BJXA0110")
                            {
                                // BJXA0110 is stored with every "|" turned into ",", so "1|3"
                                // becomes "1,3"; an empty value is written as empty.
                                dtA01.Select("a00='" + code + "'")[0][Ba01[j, 1]] = Ba01[j, 2].Replace("|", ",");
                            }else if( Ba01[j,1] =="A0157B" || Ba01[j,1] == "BJXA0118" )
                            {
                                // A0157B and BJXA0118 are written only when non-empty, keeping the
                                // A01 value otherwise.
                                if( Ba01[j,2].Length > 0 )
                                    dtA01.Select("a00='" + code + "'")[0][Ba01[j, 1]] = Ba01[j, 2];
                            }
                            else if (Ba01[j, 1] != "")
                            {    
                                // All remaining mapped columns overwrite A01 unconditionally,
                                // including with an empty string.
                                dtA01.Select("a00='" + code + "'")[0][Ba01[j, 1]] = Ba01[j, 2];
                            }
                            
                        }
                    }
                    else
                    {
                        log.WriteLoge(code + dr1["姓名"] + "在a01中没有找到");
                    }

                }
                // WriteSchema keeps the column types in the file, so the next ReadSchema and
                // ChengeXml see them.
                dtA01.WriteXml(Path.Combine(path, "A01.xml"), XmlWriteMode.WriteSchema);
                log.WriteLoge("a01_agent补录成功！");
                value = true;
                #endregion
            }
            catch (Exception ex)
            {
                log.WriteLoge("A01_agent补录失败，" + ex.Message.ToString());
            }
            return value;
        }
        /// <summary>
        /// 从b01_agent补录到b01、b99数据xml
        /// </summary>
        private bool B01_AgentToxml()
        {
            // Merges B01_Agent.xml into B01.xml and, when present, B99.xml, matching rows on B00
            // against the agent's "单位ID". B01.xml is rewritten at the end; B99.xml is updated and
            // rewritten only under the row-count test below.
            log.WriteLoge("B01_Agent补录开始");
            bool value = false;
            if (!FileEXT("B01.xml"))
            {
                log.WriteLoge("B01数据文件不存在，B01_agent补录失败");
                return false;
            }

            try
            {
                #region b01_agent
                DataTable dtAgent = new DataTable();
                DataSet dsB01 = new DataSet();
                DataTable dtB01 = new DataTable();
                dsB01.ReadXml(Path.Combine(path, "B01.xml"), XmlReadMode.ReadSchema);
                dtB01 = dsB01.Tables[0];

                DataSet dsA01_Agent = new DataSet();
                dsA01_Agent.ReadXml(Path.Combine(path, "B01_Agent.xml"), XmlReadMode.ReadSchema);
                dtAgent = dsA01_Agent.Tables[0];

                DataTable dtB99 = new DataTable();
                DataSet dsB99 = new DataSet();
                // Without B99.xml dtB99 stays an empty table, so the B99 branches below are
                // skipped.
                if (FileEXT("B99.xml")) {
                    dsB99.ReadXml(Path.Combine(path, "B99.xml"), XmlReadMode.ReadSchema);
                    dtB99 = dsB99.Tables[0];
                }
                foreach (DataRow dr1 in dtAgent.Rows)
                {
                    string b00 = dr1["单位ID"].ToString();
                    // Every Bb01 and Bb99 caption must exist in the agent file; a missing one
                    // throws and the whole merge fails before anything is written.
                    for (int j = 0; j < Bb01.Length / 3; j++)
                    {
                        Bb01[j, 2] = dr1[Bb01[j, 0]].ToString();                        
                    }
                    for (int j = 0; j < Bb99.Length / 3; j++)
                    {
                        Bb99[j, 2] = dr1[Bb99[j, 0]].ToString();
                    }
                    DataRow[] dr_a01 = dtB01.Select("b00 ='" + b00 + "'");
                    
                    if (dr_a01.Length == 1)
                    {
                        for (int j = 0; j < Bb01.Length / 3; j++)
                        {
                            // B0157B, BJXB0198 and B0144B keep their B01 value when the agent cell
                            // is empty; B0114 and every non-empty value are written. && binds
                            // tighter than ||, so each pair is tested as one condition.
                            if (Bb01[j, 1]=="B0157B" && Bb01[j,2]=="" || Bb01[j, 1] == "BJXB0198" && Bb01[j, 2] == "" || Bb01[j, 1] == "B0144B" && Bb01[j, 2] == "")
                            {

                            }
                            else
                            {
                                dtB01.Select("b00='" + b00 + "'")[0][Bb01[j, 1]] = Bb01[j, 2];
                            }
                        }
                        // These three name columns are copied straight from the agent row without
                        // going through Bb01, so an empty agent cell clears them.
                        dtB01.Select("b00='" + b00 + "'")[0]["B0104"] = dr1["单位简称"];
                        dtB01.Select("b00='" + b00 + "'")[0]["B0107"] = dr1["任免表中单位名称"];
                        dtB01.Select("b00='" + b00 + "'")[0]["B0108"] = dr1["单位常用缩名"];
                    }
                    else
                    {
                        log.WriteLoge(b00 + dr1["单位名称"] + "在b01中没有找到");
                    }
                    // B99 rows are matched and updated only when dtB99 has more than one row; the
                    // same test guards the write of B99.xml below.
                    if (dtB99.Rows.Count > 1)
                    {
                        DataRow[] dr_b99 = dtB99.Select("b00 ='" + b00 + "'");
                        if (dr_b99.Length == 1)
                        {
                            for (int j = 0; j < Bb99.Length / 3; j++)
                            {
                                // Both Bb99 values are written unconditionally, even when empty.
                                dtB99.Select("b00='" + b00 + "'")[0][Bb99[j, 1]] = Bb99[j, 2];

                            }
                        }
                        else
                        {
                            log.WriteLoge(b00 + dr1["单位名称"] + "在b99中没有找到");
                        }
                    }
                }
                dtB01.WriteXml(Path.Combine(path, "B01.xml"), XmlWriteMode.WriteSchema);
                if (dtB99.Rows.Count > 1)
                {
                    dtB99.WriteXml(Path.Combine(path, "B99.xml"), XmlWriteMode.WriteSchema);
                }
                log.WriteLoge("b01_agent补录成功！");
                value = true;
                #endregion
            }
            catch (Exception ex)
            {
                log.WriteLoge("b01_agent补录失败，" + ex.Message.ToString());
            }
            return value;
        }
        private bool D01_AgentToxml()
        {
            return true;
        }
        /// <summary>
        /// 生产a01_agent基础数据 (one row per A01 person with the Aa01
        /// headers, a display column taking its caption from the previous row's dictionary, then
        /// the Aa02 headers from the person's first A02.XML row when the package has one).
        /// </summary>
        private bool A01_Agent()
        {
            // Columns absent from A01 or A02 produce empty cells instead of failing, and the A02
            // match doubles single quotes in A00 so the filter expression stays valid. Any
            // exception while reading or writing is logged and returns false.
            log.WriteLoge("A01_Agent开始生成");
            if (!FileEXT("A01.xml"))
            {
                log.WriteLoge("a01的数据文件不存在，A01_agent生成失败");
                return false;
            }
            try
            {
                DataSet dsA01 = new DataSet();
                dsA01.ReadXml(Path.Combine(path, "A01.xml"), XmlReadMode.ReadSchema);
                DataTable dtA01 = dsA01.Tables[0];
                DataTable dtA02 = null;
                if (FileEXT("A02.xml"))
                {
                    DataSet dsA02 = new DataSet();
                    dsA02.ReadXml(Path.Combine(path, "A02.xml"), XmlReadMode.ReadSchema);
                    if (dsA02.Tables.Count > 0) dtA02 = dsA02.Tables[0];
                }
                DataTable dtAgent = new DataTable();
                for (int j = 0; j < Aa01.Length / 3; j++) dtAgent.Columns.Add(Aa01[j, 0]);
                for (int j = 0; j < Aa02.Length / 3; j++) dtAgent.Columns.Add(Aa02[j, 0]);
                foreach (DataRow dr in dtA01.Rows)
                {
                    // A fresh array per person, so no value carries over between rows.
                    string[] dr1 = new string[dtAgent.Columns.Count];
                    int i = 0;
                    for (int j = 0; j < Aa01.Length / 3; j++)
                    {
                        // The i != 0 test keeps the first row from reading index -1; a display row
                        // resolves the preceding code, so the "民族" row calls getDmcod("GB3304",
                        // value of A0117).
                        if (Aa01[j, 1] == "" && i != 0)
                            dr1[i++] = getDmcod(Aa01[j - 1, 2], dtA01.Columns.Contains(Aa01[j - 1, 1]) ? dr[Aa01[j - 1, 1]].ToString() : "");
                        else
                            dr1[i++] = dtA01.Columns.Contains(Aa01[j, 1]) ? dr[Aa01[j, 1]].ToString() : "";
                    }
                    // Without A02 data, or without an A00 column in it, an empty match list is
                    // used and every Aa02 cell becomes empty.
                    DataRow[] drA02 = dtA02 == null || !dtA02.Columns.Contains("A00") ? new DataRow[0] : dtA02.Select("A00='" + dr["A00"].ToString().Replace("'", "''") + "'");
                    for (int j = 0; j < Aa02.Length / 3; j++)
                    {
                        if (drA02.Length == 0) dr1[i++] = "";
                        else if (Aa02[j, 1] == "")
                            dr1[i++] = getDmcod(Aa02[j - 1, 2], dtA02.Columns.Contains(Aa02[j - 1, 1]) ? drA02[0][Aa02[j - 1, 1]].ToString() : "");
                        else
                            dr1[i++] = dtA02.Columns.Contains(Aa02[j, 1]) ? drA02[0][Aa02[j, 1]].ToString() : "";
                    }
                    dtAgent.Rows.Add(dr1);
                }
                dtAgent.TableName = FileName[0];
                dtAgent.WriteXml(Path.Combine(path, FileName[0]), XmlWriteMode.WriteSchema);
                log.WriteLoge("A01_agent生成成功！");
                return true;
            }
            catch (Exception ex)
            {
                log.WriteLoge("A01_agent生成失败" + ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// 生产b01_agent基础数据
        /// </summary>
        private bool B01_Agent()
        {
            // Builds B01_Agent.xml with one row per B01 unit: the Ab01 columns from B01, the Ab99
            // columns from the first B99 row with the same B00, then five extra columns. Unlike
            // A01_Agent, every column named in Ab01 or Ab99 must exist in its source table, or the
            // exception ends generation and the method returns false.
            log.WriteLoge("B01_Agent开始生成");
            bool value = false;
            bool issort = false;
            if (!FileEXT("B01.xml"))
            {
                log.WriteLoge("b01的数据文件不存在，B01_agent生成失败");
                return false;
            }
            
            try
            {
                #region b01_agent
                //把B01转换成datasource
                DataTable dtAgent = new DataTable();
                DataSet dsB01 = new DataSet();
                DataTable dtB01 = new DataTable();
                dsB01.ReadXml(Path.Combine(path, "B01.xml"), XmlReadMode.ReadSchema);
                dtB01 = dsB01.Tables[0];

                //把扩展信息，转换成datatsource
                DataSet dsB99 = new DataSet();
                DataTable dtB99 = new DataTable();

                // Any failure to read B99.xml, whether the file is absent or holds no table, only
                // turns off the B99 columns; issort records whether dtB99 is usable.
                try
                {
                    dsB99.ReadXml(Path.Combine(path, "B99.xml"), XmlReadMode.ReadSchema);
                    dtB99 = dsB99.Tables[0];
                    issort = true;
                }
                catch { log.WriteLoge("b99.xml 不存在。"); }
                //b01_agent的表头
                int i;
                for (i = 0; i < Ab01.Length / 3; i++)
                {
                    dtAgent.Columns.Add(Ab01[i, 0]);
                }
                for (i = 0; i < Ab99.Length / 3; i++)
                {
                    dtAgent.Columns.Add(Ab99[i, 0]);
                }
                dtAgent.Columns.Add("单位排序");
                dtAgent.Columns.Add("单位所属管理处室代码");
                dtAgent.Columns.Add("单位所属归口代码");
                dtAgent.Columns.Add("inpfrq");
                dtAgent.Columns.Add("dmparentcod");
                
                //插入数据
                string[] dr1 = new string[dtAgent.Columns.Count];
                foreach (DataRow dr in dtB01.Rows)
                {
                    i = 0;
                    //插入b01表数据
                    for (int j = 0; j < Ab01.Length / 3; j++)
                    {
                        if (Ab01[j, 1] == "" && i != 0)
                        {
                            dr1[i++] = getDmcod(Ab01[j - 1, 2], dr[Ab01[j - 1, 1]].ToString());
                        }
                        else
                        {
                            dr1[i++] = dr[Ab01[j, 1]].ToString();
                        }
                    }

                    // 插入b99表数据
                    if (issort)
                    {
                        // When no B99 row matches, each B99 cell is empty; when several match, the
                        // first is used.
                        DataRow[] dr_b99 = dtB99.Select("B00='" + dr["B00"].ToString() + "'");
                        for (int j = 0; j < Ab99.Length / 3; j++)
                        {                            
                            if (dr_b99.Length > 0)
                            {
                                if (Ab99[j, 1] == "" && i != 0)
                                {
                                    dr1[i++] = getDmcod(Ab99[j - 1, 2], dr_b99[0][Ab99[j - 1, 1]].ToString());
                                }
                                else
                                {
                                    dr1[i++] = dr_b99[0][Ab99[j, 1]].ToString();
                                }
                            }
                            else
                            {
                                dr1[i++] = "";
                            }
                        }
                    }else
                    {
                        for (int j = 0; j < Ab99.Length / 3; j++){                            
                            dr1[i++] = "";                     
                        }
                    }
                    // Empty values for the first three of the five extra columns, in declaration
                    // order.
                    dr1[i++] = "";
                    dr1[i++] = "";
                    dr1[i++] = "";
                    dtAgent.Rows.Add(dr1);
                }

                dtAgent.TableName = FileName[1];
                dtAgent.WriteXml(Path.Combine(path, FileName[1]), XmlWriteMode.WriteSchema);
                log.WriteLoge("B01_agent生成成功！");
                value = true;
                #endregion
            }
            catch (Exception ex)
            {
                log.WriteLoge("B01_agent生成失败" + ex.Message.ToString());
            }
            finally { }
            return value;
        }
        /// <summary>
        /// 生产D01_agent基础数据
        /// </summary>
        private bool D01_Agent()
        {
            // Builds D01_Agent.xml with one row per D01 organisation: the Ad01 columns, then
            // "党组织编码" taken from DmLevCod of the PARTYMANA_Agent row whose dmcod equals D00, then
            // an empty "组织排序". When D01.xml or PARTYMANA_Agent.xml is missing it logs and returns
            // true, so FromXML's combined result is unaffected by the skip.
            log.WriteLoge("D01_Agent开始生成");
            bool value = false;
            if (!FileEXT("D01.xml") || !FileEXT("PARTYMANA_Agent.xml"))
            {
                log.WriteLoge("D01或者PartyMana的数据文件不存在，D01_agent生成失败");                
                return true;
            }

            try
            {
                #region d01_agent
                //生成组织类别字典
                DataTable dtAgent = new DataTable();
                DataSet dsD01 = new DataSet();
                DataTable dtD01 = new DataTable();
                dsD01.ReadXml(Path.Combine(path, "D01.xml"), XmlReadMode.ReadSchema);
                dtD01 = dsD01.Tables[0];

                DataSet dsPART_Agent = new DataSet();
                DataTable dtPART_Agent = new DataTable();
                dsPART_Agent.ReadXml(Path.Combine(path, "PARTYMANA_Agent.xml"), XmlReadMode.ReadSchema);
                dtPART_Agent = dsPART_Agent.Tables[0];
                
                //插入表头
                int i;
                for (i = 0; i < Ad01.Length / 3; i++)
                {
                    dtAgent.Columns.Add(Ad01[i, 0]);
                }
                dtAgent.Columns.Add("党组织编码");
                dtAgent.Columns.Add("组织排序");
                
                //插入数据
                string[] dr1 = new string[dtAgent.Columns.Count];
                foreach (DataRow dr in dtD01.Rows)
                {
                    i = 0;
                    for (int j = 0; j < Ad01.Length / 3; j++)
                    {
                        // Same display-column rule as A01_Agent: an empty column name resolves the
                        // previous row's code through its dictionary, so the "组织类别" row looks up
                        // D0121 in ZB62.
                        if (Ad01[j, 1] == "" && i != 0)
                        {
                            dr1[i++] = getDmcod(Ad01[j - 1, 2], dr[Ad01[j - 1, 1]].ToString());
                        }
                        else
                        {
                            dr1[i++] = dr[Ad01[j, 1]].ToString();
                        }
                    }
                    // PartyMana_Agent writes DmLevCod as empty, so this column holds a value only
                    // if PARTYMANA_Agent.xml carries one when it is read.
                    DataRow[] drD01 = dtPART_Agent.Select("dmcod='" + dr["D00"].ToString() + "'");
                    if (drD01.Length > 0)
                    {
                        dr1[i++] = drD01[0]["DmLevCod"].ToString();
                    }
                    else
                    {
                        dr1[i++] = "";
                    }
                    dr1[i++] = "";
                    dtAgent.Rows.Add(dr1);
                }

                dtAgent.TableName = FileName[2];
                dtAgent.WriteXml(Path.Combine(path, FileName[2]), XmlWriteMode.WriteSchema);
                log.WriteLoge("d01_agent生成成功！");
                value = true;
                #endregion
            }
            catch (Exception ex)
            {
                log.WriteLoge("d01_agent生成失败" + ex.Message.ToString());
            }
            finally { }
            return value;
        }
        /// <summary>
        /// 根据dmcod返回编码dmcod的中文内容
        /// </summary>
        public string getDmcod(string tablename, string dmcod)
        {
            // Returns the caption (dmcpt) for a code from the dictionary table named by tablename,
            // or an empty string for an empty or null code and when nothing is found. Only the
            // exact name "jb03" takes the multi-code branch; the comparison is case-sensitive.
            if (tablename == "jb03")
            {
                // The multi-code branch also needs a session id; while sesstionID is empty it
                // returns an empty string without querying.
                if (dmcod != "" && dmcod != null && sesstionID != "")
                {
                    string strdmcod = "";
                    string cods = "";
                    // The value is a comma list; each code is quoted with its single quotes
                    // doubled, so "1,2" becomes "'1','2'" inside the IN clause.
                    string[] codes = dmcod.Split(',');
                    foreach (string str in codes)
                    {
                        strdmcod += strdmcod == "" ? "'" + str.Replace("'", "''") + "'" : ",'" + str.Replace("'", "''") + "'";
                    }
                    string strSql = "select dmcpt from " + tablename + " where dmcod in ( " + strdmcod + ") and NodeID='" + (sesstionID ?? "").Replace("'", "''") + "'";
                    DataTable dt = DataSource.ExecuteQuery(strSql);
                    if (dt != null)
                    {
                        // Captions are joined with commas in the order the query returns them,
                        // which need not match the input order; codes without an entry are simply
                        // absent, and no rows at all give an empty string.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            cods += cods == "" ? dt.Rows[i][0].ToString() : "," + dt.Rows[i][0].ToString();
                        }
                        return cods;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                if (dmcod != "" && dmcod != null)
                {
                    // Single-code lookup: only the first returned caption is used, and a null
                    // result or no rows give an empty string.
                    string strSql = "select dmcpt from " + tablename + " where dmcod='" + dmcod.Replace("'", "''") + "'";
                    DataTable dt = DataSource.ExecuteQuery(strSql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return dt.Rows[0][0].ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }
    } 

}
