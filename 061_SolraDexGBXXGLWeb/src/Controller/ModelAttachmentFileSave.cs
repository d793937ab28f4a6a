// Missing from the code: the attachment record AttachmentFileAction2 fills and turns into SQL.
// Written from that caller. The caller joins the texts of several files into one batch, so values
// go in as escaped literals. InsertX ties the file to its record: a row of the catalogue's set
// (A47 / A15 / A38b, whose RecordID is the XID, as GetMaxPoder reads them) and the XID link row.
namespace SolraDex.GBXXGL.Data
{
    public class ModelAttachmentFileSave
    {
        public string A00, FID, Creator, UpdateDate, Comment, Porder, FilePath, ContentLength, ContentType,
            RelativePath, NodeID, FType, FileName, CID, XID, CreateDate, Beizhu;

        private static string Q(string v)
        {
            return v == null ? "NULL" : "'" + v.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        public string GetSqlString_Insert()
        {
            return "INSERT INTO s_attachment_file (FID, UpdateDate, Comment, Porder, FilePath, ContentLength, ContentType, RelativePath,"
                + " NodeID, FType, FileName, CID, CreateDate, beizhu) VALUES (" + Q(FID) + ", " + Q(UpdateDate) + ", " + Q(Comment) + ", "
                + Q(Porder) + ", " + Q(FilePath) + ", " + Q(ContentLength) + ", " + Q(ContentType) + ", " + Q(RelativePath) + ", "
                + Q(NodeID) + ", " + Q(FType) + ", " + Q(FileName) + ", " + Q(CID) + ", " + Q(CreateDate) + ", " + Q(Beizhu) + ");";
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
            string sql = table == null ? "" : "INSERT INTO " + table + " (RecordID, A00) VALUES (" + Q(XID) + ", " + Q(A00) + ");";
            return sql + "INSERT INTO S_Attachment_File_XID (RID, FID, XID) VALUES (UUID(), " + Q(FID) + ", " + Q(XID) + ");";
        }

        public string GetSqlString_Delete()
        {
            return "DELETE FROM S_Attachment_File_XID WHERE FID = " + Q(FID) + " AND XID = " + Q(XID) + ";"
                + "DELETE FROM s_attachment_file WHERE FID = " + Q(FID) + ";";
        }
    }
}
