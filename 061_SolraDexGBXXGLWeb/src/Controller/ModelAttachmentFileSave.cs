// ModelAttachmentFileSave: the attachment record AttachmentFileAction2 fills and turns into SQL. The
// caller joins the texts of several files into one batch, so each record names its values as parameters
// of its own (Parameters), which the caller runs with the batch. InsertX ties the file to its record: a
// row of the catalogue's set (A47 / A15 / A38b, whose RecordID is the XID, as GetMaxPoder reads them)
// and the XID link row.
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Data
{
    public class ModelAttachmentFileSave
    {
        public string A00, FID, Creator, UpdateDate, Comment, Porder, FilePath, ContentLength, ContentType,
            RelativePath, NodeID, FType, FileName, CID, XID, CreateDate, Beizhu;

        /// <summary>The values the texts below name.</summary>
        public readonly List<MySqlParameter> Parameters = new List<MySqlParameter>();
        private readonly string key = System.Guid.NewGuid().ToString("N");

        private string P(string name, string v)
        {
            string p = "@" + name + key;
            if (!Parameters.Exists(x => x.ParameterName == p)) Parameters.Add(new MySqlParameter(p, (object)v ?? System.DBNull.Value));
            return p;
        }

        public string GetSqlString_Insert()
        {
            return "INSERT INTO s_attachment_file (FID, UpdateDate, Comment, Porder, FilePath, ContentLength, ContentType, RelativePath,"
                + " NodeID, FType, FileName, CID, CreateDate, beizhu) VALUES (" + P("FID", FID) + ", " + P("UpdateDate", UpdateDate) + ", " + P("Comment", Comment) + ", "
                + P("Porder", Porder) + ", " + P("FilePath", FilePath) + ", " + P("ContentLength", ContentLength) + ", " + P("ContentType", ContentType) + ", "
                + P("RelativePath", RelativePath) + ", " + P("NodeID", NodeID) + ", " + P("FType", FType) + ", " + P("FileName", FileName) + ", "
                + P("CID", CID) + ", " + P("CreateDate", CreateDate) + ", " + P("Beizhu", Beizhu) + ");";
        }

        public string GetSqlString_InsertX(string catalogID, int index)
        {
            string table = null;
            switch ((catalogID ?? "").ToUpper())
            {
                case "6DA5BE2C-F17F-46AB-A859-AC7C9809B8F9": table = "A47"; break;
                case "DB5FA93E-7501-48F9-8DFC-27B9F47F109C": table = "A15"; break;
                case "BAF64B99-AA8C-4149-A951-1A256110A1F6": table = "A38b"; break;
            }
            string sql = table == null ? "" : "INSERT INTO " + table + " (RecordID, A00) VALUES (" + P("XID", XID) + ", " + P("A00", A00) + ");";
            return sql + "INSERT INTO S_Attachment_File_XID (RID, FID, XID) VALUES (UUID(), " + P("FID", FID) + ", " + P("XID", XID) + ");";
        }

        public string GetSqlString_Delete()
        {
            return "DELETE FROM S_Attachment_File_XID WHERE FID = " + P("FID", FID) + " AND XID = " + P("XID", XID) + ";"
                + "DELETE FROM s_attachment_file WHERE FID = " + P("FID", FID) + ";";
        }
    }
}
