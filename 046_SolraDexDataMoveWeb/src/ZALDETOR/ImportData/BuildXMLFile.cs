/*
 * Writes metadata about one table to XML files in a given folder. Each constructor does all its
 * work when called. The two-argument form writes the s_InfsetDefine rows for the table code to
 * A01Info_Agent.xml. The three-argument form writes the s_FieldsDefine rows for the columns of the
 * supplied DataTable to infoStruct.xml. Both files include the schema.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;


using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    public class BuildXmlFile
    {
        DataTable xmldt;
        string tblcod;
        string filePath;
        string agentXMLName = "A01Info_Agent.xml";
        string infoStructXMLName = "infoStruct.xml";
        public BuildXmlFile(string tbl, string path)
        {
            tblcod = tbl;
            filePath = path;
            string sql = "select * from s_InfsetDefine where tblcod in('" + tblcod + "')";
            DataTable dt = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
            // The file name is fixed, so each call replaces the file already in that folder.
            dt.WriteXml(filePath + "/" + agentXMLName, XmlWriteMode.WriteSchema);
        }

        public BuildXmlFile(string tbl, DataTable dt, string path)
        {
            tblcod = tbl;
            xmldt = dt;
            filePath = path;
            {
                string sqlfields = "";
                if (xmldt.Columns.Count > 0)
                {
                    for (int i = 0; i < xmldt.Columns.Count; i++)
                    {
                        // Builds a quoted, comma-separated list of column names. For example,
                        // columns A00 and A0101 give 'A00','A0101', so only field definitions for
                        // columns present in dt are written.
                        sqlfields = sqlfields == "" ? "'" + xmldt.Columns[i].ColumnName.ToString() + "'" : sqlfields + ",'" + xmldt.Columns[i].ColumnName.ToString() + "'";
                    }
                }
                string sql = "select * from s_FieldsDefine where tblcod ='" + tblcod + "' and fldcod in (" + sqlfields + ")";
                DataTable dtA01Info_SysInfo = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
                dtA01Info_SysInfo.WriteXml(filePath + "/" + infoStructXMLName, XmlWriteMode.WriteSchema);
            }
        }
    }
}
