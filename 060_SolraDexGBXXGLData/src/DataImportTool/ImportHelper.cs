// ImportHelper: 061's ExcelImportCS hands each uploaded cadre form (.xls/.xlsx) to
// ImportHelper.ImportExcelFile(path), shows the returned text, then lists the people logged under
// OP_NAME 'excelImport' in BAP_OP_LOG (OP_PK_VALUE = A00) and reads ImportHelper.A00, the last one
// imported; photos are matched to A01 by A0101 and A0184. The first sheet is read as a form, each label
// below taking the first filled cell to its right; the unit under 工作单位 must be a B01 name
// (ExceptionNoneB00 otherwise). The person goes to A01, the post to A02, and the import to BAP_OP_LOG.
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using NPOI.SS.UserModel;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Data.DataImportTool
{
    public static class ImportHelper
    {
        public static Guid A00 = Guid.Empty;

        private static readonly string[] Labels = { "姓名", "性别", "出生年月", "民族", "身份证号", "参加工作时间", "入党时间", "工作单位", "现任职务" };

        public static string ImportExcelFile(string path)
        {
            string file = Path.GetFileName(path);
            try
            {
                string[] v = ReadForm(path);
                if (v[0] == "") return file + "：未找到姓名<br/>";
                object b00 = Scalar("select B00 from B01 where B0101 = @u or B0104 = @u", new SqlParameter("@u", v[7]));
                if (b00 == null) throw new ExceptionNoneB00("单位“" + v[7] + "”不存在");
                Guid a00 = Guid.NewGuid();
                DataSource.ExecuteSql("insert into A01(A00,A0101,A0104,A0107,A0117,A0184,A0134,A0144,A0157B) values(@a00,@name,"
                    + "(select DmCod from GB22611 where DmCpt = @sex),@birth,@nation,@id,@work,@party,@b00);"
                    + "insert into A02(RecordID,A00,A0201B,A0215A,A0223,A0255) values(@rec,@a00,@b00,@post,1,'1');"
                    + "insert into BAP_OP_LOG(LOG_ID,LOG_DATE,OP_NAME,OP_TABLE,OP_PK_VALUE,OP_USER_ID,NODEID) values(@log,getdate(),'excelImport','A01',@a00,@user,@node)",
                    new SqlParameter[] {
                        new SqlParameter("@a00", a00.ToString()), new SqlParameter("@name", v[0]), new SqlParameter("@sex", v[1]),
                        new SqlParameter("@birth", Date(v[2])), new SqlParameter("@nation", v[3]), new SqlParameter("@id", v[4]),
                        new SqlParameter("@work", Date(v[5])), new SqlParameter("@party", Date(v[6])), new SqlParameter("@b00", b00.ToString()),
                        new SqlParameter("@rec", Guid.NewGuid().ToString()), new SqlParameter("@post", v[8]),
                        new SqlParameter("@log", Guid.NewGuid().ToString()), new SqlParameter("@user", Session("USER_ID")), new SqlParameter("@node", Session("NODE_ID")) });
                A00 = a00;
                return file + "：导入 " + v[0] + "<br/>";
            }
            catch (ExceptionNoneB00 e)
            {
                return file + "：" + e.GetError() + "<br/>";
            }
        }

        // values of Labels, in order; "" where the form has no such label
        private static string[] ReadForm(string path)
        {
            string[] v = new string[Labels.Length];
            for (int i = 0; i < v.Length; i++) v[i] = "";
            IWorkbook book;
            using (FileStream fs = File.OpenRead(path)) book = WorkbookFactory.Create(fs);
            DataFormatter fmt = new DataFormatter();
            ISheet sheet = book.GetSheetAt(0);
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                for (int c = row.FirstCellNum; c >= 0 && c < row.LastCellNum; c++)
                {
                    int k = Array.IndexOf(Labels, fmt.FormatCellValue(row.GetCell(c)).Replace(" ", "").Trim());
                    if (k < 0 || v[k] != "") continue;
                    for (int n = c + 1; n < row.LastCellNum && v[k] == ""; n++)
                        v[k] = fmt.FormatCellValue(row.GetCell(n)).Trim();
                }
            }
            return v;
        }

        // "1970.05", "1970-05-01", "1970年5月" → the first day named; empty or unreadable → NULL
        private static object Date(string s)
        {
            string[] p = s.Replace("年", ".").Replace("月", ".").Replace("日", "").Replace("-", ".").Replace("/", ".").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            int y, m = 1, d = 1;
            if (p.Length == 0 || !int.TryParse(p[0], out y) || (p.Length > 1 && !int.TryParse(p[1], out m)) || (p.Length > 2 && !int.TryParse(p[2], out d)))
                return DBNull.Value;
            try { return new DateTime(y, m, d); } catch (ArgumentOutOfRangeException) { return DBNull.Value; }
        }

        private static object Scalar(string sql, SqlParameter p)
        {
            return SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql, p);
        }

        private static object Session(string key)
        {
            HttpContext ctx = HttpContext.Current;
            return ctx == null || ctx.Session == null ? (object)DBNull.Value : ctx.Session[key] + "";
        }
    }
}
